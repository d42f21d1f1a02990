/*
 * Animates a menu element into place when the shared SceneDivider.whichScreen matches its own
 * whichScreen, and animates it out again on request. Start records the starting position and
 * scale; Reset restores them, and they also serve as the default drive-out target. Update triggers
 * the drive-in once per match, guarded by updatedScreen. More-apps elements also require
 * MoreAppsButton.needMoreAppsButton and are repositioned first. DriveOutScaleOut, called from
 * Button, tweens the element toward its drive-out position and/or down to zero scale.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class DriveInMenuObjects : MonoBehaviour
{
	private Vector3 startPosition;
	private Vector3 startScale;
	private GameObject movableObject;
	
	public bool needToDriveIn = true;
	public float driveInDelayTime;
	public float driveInDuration;
	public Vector3 driveInEndPosition;
	
	public bool needToScaleIn;
	public float scaleInDelayTime;
	public float scaleInDuration;
	public Vector3 scaleInEndScale;
	
	public bool mainForSounds;
	public AudioClip driveInSound;
	public bool needToPlaySoundOnDriveIn = true;
	public AudioClip driveOutSound;
	public bool needToPlaySOundOnDriveOut = false;
	
	public string whichScreen;
	public bool moreAppsButton = false;
	/// <summary>
	/// Makes the drive-in happen once per screen match; only Reset clears it.
	/// </summary>
	public bool updatedScreen = false;
	
	
	public bool needToDriveOut = true;
	public float driveOutDelayTime;
	public float driveOutDuration;
	public bool overrideDriveOutPosition = false;
	public Vector3 driveOutEndPosition;
	
	public bool needToScaleOut;
	public float scaleOutDelayTime;
	public float scaleOutDuration;

	public void Reset()
	{
		updatedScreen = false;
		movableObject.transform.position = startPosition;
		movableObject.transform.localScale = startScale;
	}

	// Use this for initialization
	void Start ()
	{
		movableObject = gameObject;
		startPosition = movableObject.transform.position;
		startScale = movableObject.transform.localScale;
		
		if (!overrideDriveOutPosition)
		{
			// Without an override, driving out returns the object to the position it had in the
			// scene at Start.
			driveOutEndPosition = startPosition;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// Every instance compares against the same static value, so changing
		// SceneDivider.whichScreen drives in all matching elements at once.
		if ((!updatedScreen) && whichScreen.Equals(SceneDivider.whichScreen))
		{
			if (!moreAppsButton)
			{
				updatedScreen = true;
				DriveInScaleIn();
			}
			else if (MoreAppsButton.needMoreAppsButton)
			{
				// The reposition component's Start is called directly before the drive-in
				// animation begins.
				GetComponent<RepositionElementOnScreen>().Start();
				updatedScreen = true;
				DriveInScaleIn();
			}
		}
	}
	
	private void DriveInScaleIn()
	{
		if (needToDriveIn || needToScaleIn)
		{
			// A sound plays only when this element is flagged mainForSounds, and driveInDelayTime
			// is passed as the second argument.
			if (AudioPlayer.instance != null && driveInSound != null && (mainForSounds == true) && needToPlaySoundOnDriveIn)
			{
				AudioPlayer.instance.PlayOneShot(driveInSound, driveInDelayTime);
			}
		}
	
		if (needToDriveIn)
		{
		HOTween.To (movableObject.transform, driveInDuration, new TweenParms().Delay(driveInDelayTime).Prop("position", driveInEndPosition).Ease(EaseType.EaseOutBack));
		}
		
		if (needToScaleIn)
		{
		HOTween.To (movableObject.transform, scaleInDuration, new TweenParms().Delay(scaleInDelayTime).Prop("localScale", scaleInEndScale).Ease(EaseType.EaseOutBack));
		}
	}

	public void DriveOutScaleOut()
	{
		if (needToDriveOut || needToScaleOut)
		{
			if (AudioPlayer.instance != null && driveOutSound != null && (mainForSounds == true) && needToPlaySOundOnDriveOut)
			{
				AudioPlayer.instance.PlayOneShot(driveOutSound, driveOutDelayTime);
			}
		}
		DriveOut();
		ScaleOut();
	}

	private void DriveOut()
	{
		if (needToDriveOut)
		{
			HOTween.To (movableObject.transform, driveOutDuration, new TweenParms().Delay(driveOutDelayTime).Prop("position", driveOutEndPosition).Ease(EaseType.EaseOutBack));
		}
	}

	private void ScaleOut()
	{
		if (needToScaleOut)
		{
			HOTween.To (movableObject.transform, scaleOutDuration, new TweenParms().Delay(scaleOutDelayTime).Prop("localScale", new Vector3(0f, 0f, 0f)).Ease(EaseType.EaseInStrong));
			// The coroutine waits delay plus duration, for example 0.2 + 0.5 = 0.7 s, and then
			// sets the scale exactly to zero.
			StartCoroutine(ForseZeroScale(scaleOutDelayTime + scaleOutDuration));
		}
	}
	IEnumerator ForseZeroScale(float time) 
	{
		yield return new WaitForSeconds(time);
		movableObject.transform.localScale = new Vector3(0f, 0f, 0f);
		yield return null;
   	}
}
