/*
 * Controls a notification object: Reset replays "NotificationEnd" from its start, and TurnOff
 * tells the linked BendIronedItem the reminder ended before hiding itself.
 */
using UnityEngine;

public class NotificationEvent : MonoBehaviour
{
    public BendIronedItem bendIronedItem;

    public void Reset()
    {
        if (gameObject.GetComponent<Animator>() != null)
        {
            gameObject.GetComponent<Animator>().Play("NotificationEnd", 0, 0);
        }
    }

    public void TurnOff()
    {
        bendIronedItem.ReminderEnd();
        gameObject.SetActive(false);
    }
}
