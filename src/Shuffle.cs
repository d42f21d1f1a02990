/*
 * A drawer that slides its shuffleObj with a tween between endPosition and the local position it
 * had at Start. Drawers in otherShuffles behave as a group: opening one closes any other that is
 * open, and the Disable variants lock or unlock the whole group. A tap toggles the drawer, but it
 * only counts when the press began on it and the release lands inside its 2D collider.
 */
using Holoville.HOTween;
using UnityEngine;

public class Shuffle : MonoBehaviour, TouchableInterface
{
    public AudioClip openDrawSound;
    public AudioClip closeDrawSound;
    public Shuffle[] otherShuffles;
    public GameObject shuffleObj;
    private Vector3 startPosition;
    public Vector3 endPosition;
    public float duration = 0.5f;
    public bool canBeOpenedNClosed = true;
    private bool opened;
    private bool pressed;

    public void MouseOver(Vector3 InputPosition)
    {
    }

    public void MouseExit(Vector3 InputPosition)
    {
    }

    void Start()
    {
        startPosition = shuffleObj.transform.localPosition;
    }

    public void Open()
    {
        // A locked drawer ignores Open, so OpenNDisable on a locked drawer only reapplies the
        // lock.
        if (!opened && canBeOpenedNClosed)
        {
            bool otherWasOpen = false;
            foreach (Shuffle shuffle in otherShuffles)
            {
                if (shuffle.opened)
                {
                    otherWasOpen = true;
                    shuffle.Close();
                }
            }
            opened = true;

	        // The open sound is skipped when another drawer was open, leaving only that drawer's
	        // close sound.
	        if (!otherWasOpen)
		        if ( AudioPlayer.instance != null && openDrawSound != null )
		        {
			        AudioPlayer.instance.PlayOneShot ( openDrawSound );
		        }
            HOTween.To(shuffleObj.transform, duration,
                new TweenParms().Prop("localPosition", endPosition).Ease(EaseType.EaseInStrong));
        }
    }

    public void OpenNDisable()
    {
        Open();
        canBeOpenedNClosed = false;
        foreach (Shuffle shuffle in otherShuffles)
        {
            shuffle.canBeOpenedNClosed = false;
        }
    }

    public void Close()
    {
        if (opened && canBeOpenedNClosed)
        {
            opened = false;

		    if (AudioPlayer.instance != null && closeDrawSound != null)
		    {
			    AudioPlayer.instance.PlayOneShot(closeDrawSound);
		    }
		    HOTween.To(shuffleObj.transform, duration,
                new TweenParms().Prop("localPosition", startPosition).Ease(EaseType.EaseInStrong));
        }
    }

    public void CloseNDisable()
    {
        // Despite the name, this unlocks this drawer and every other in the group before closing;
        // the lock must be lifted first because Close does nothing while locked.
        canBeOpenedNClosed = true;
        foreach (Shuffle shuffle in otherShuffles)
        {
            shuffle.canBeOpenedNClosed = true;
        }
        Close();
    }

    public void MouseDown(Vector3 inputPosition)
    {
        pressed = true;
    }

    public void MouseDrag(Vector3 inputPosition)
    {
    }

    public void MouseUp(Vector3 inputPosition)
    {
        Vector3 pointInWorldSpace = Camera.main.ScreenToWorldPoint(inputPosition);
        // z is set to the drawer's own depth so the bounds test depends on x and y only; a
        // Collider2D must be present.
        pointInWorldSpace.z = gameObject.transform.position.z;
        if (!gameObject.transform.GetComponent<Collider2D> ().bounds.Contains(pointInWorldSpace))
        {
            pressed = false;
        }
        if (pressed)
        {
            if (opened)
            {
                Close();
            }
            else
            {
                Open();
            }
        }
    }
}
