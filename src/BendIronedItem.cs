using UnityEngine;

/// <summary>
/// A part of an ironed garment that the player folds with a tap. Until it is folded, a reminder
/// (NotificationEvent) shows after timeToRemind seconds; the reminder calls ReminderEnd when it is
/// done, and the wait starts again.
/// </summary>
public class BendIronedItem : MonoBehaviour, TouchableInterface
{
    public bool bended;
    public Animator bendAnimator;
    public AudioClip bendSound;
    public GameObject reminder;
    public float timeToRemind = 3f;

    private float timerToRemind;
    private bool reminding;

    public void MouseOver(Vector3 InputPosition)
    {
    }

    public void MouseExit(Vector3 InputPosition)
    {
    }

    void OnEnable()
    {
        timerToRemind = 0;
    }

    void Update()
    {
        if (!bended && !reminding && reminder != null)
        {
            timerToRemind += Time.deltaTime;
            if (timerToRemind >= timeToRemind)
            {
                reminding = true;
                reminder.SetActive(true);
            }
        }
    }

    public void ReminderEnd()
    {
        reminding = false;
        timerToRemind = 0;
    }

    public void MouseDown(Vector3 inputPosition)
    {
        if (!bended)
        {
            bended = true;
            if (bendAnimator != null)
            {
                bendAnimator.Play("Bend", 0, 0);
            }
            if (AudioPlayer.instance != null && bendSound != null)
            {
                AudioPlayer.instance.PlayOneShot(bendSound);
            }
            if (reminder != null)
            {
                reminder.SetActive(false);
            }
        }
    }

    public void MouseDrag(Vector3 inputPosition)
    {
    }

    public void MouseUp(Vector3 inputPosition)
    {
    }
}
