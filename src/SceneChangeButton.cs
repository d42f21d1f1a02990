/*
 * A touch button that shrinks while pressed and acts on a release inside its collider. Without a
 * DriveOutHandler it stores levelName in NextLevelName.nextLevelName and loads the "Loading"
 * scene. With a handler, MouseUp sets needToDriveOut and the handler sets needToStartLoading 0.2 s
 * later. Update on the button that was pressed (thisButton) then clears all three handler flags
 * and loads the level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

[RequireComponent (typeof (Touch))]
public class SceneChangeButton : MonoBehaviour, TouchableInterface
{
	public string levelName;
	public bool checkOnUpdate = false;
	private bool thisButton = false;
	private bool onButtonNow = false;
	public float onMouseDownAnimationDuration = 0.5f;

	public bool needToGoToLoadingSceen = false;

	#region TouchableInterface
	public void MouseOver (Vector3 InputPosition)
	{

	}
	#endregion

	void Start()
	{
		if (GetComponent<Touch>() == null)
		{
			print ("TOUCHABLEINTERFACE: " + gameObject.name);
		}
		if (gameObject.layer != LayerMask.NameToLayer("Touch"))
		{
			print ("LAYER NOT \"TOUCH\": " + gameObject.name);
		}
		// checkOnUpdate is forced on whenever a handler exists at start, whatever the inspector
		// value.
		if(DriveOutHandler.instance != null)
		{
			checkOnUpdate = true;
		}
	}

	#region TouchableInterface

	public void MouseDown (Vector3 inputPosition)
	{
		// Sets the shared flag on InAirChecker while the button is held; MouseUp clears it.
		if(InAirChecker.instance != null && !InAirChecker.instance.isTouchingUIElement)
		{
			InAirChecker.instance.isTouchingUIElement = true;
		}
		// Records that the press began on this button. MouseExit clears it, so dragging off and
		// then releasing does nothing.
		onButtonNow = true;
		HOTween.To (gameObject.transform, onMouseDownAnimationDuration, new TweenParms ().Prop ("localScale", new Vector3 (0.8f, 0.8f, 0.8f)).Ease(EaseType.EaseOutBounce));
	}

	public void MouseDrag (Vector3 inputPosition)
	{

	}

	public void MouseExit (Vector3 InputPosition)
	{
		onButtonNow = false;
		HOTween.To (gameObject.transform, onMouseDownAnimationDuration, new TweenParms ().Prop ("localScale", new Vector3 (1f, 1f, 1f)).Ease(EaseType.EaseOutBounce));
	}

	public void MouseUp (Vector3 inputPosition)
	{
		HOTween.To (gameObject.transform, onMouseDownAnimationDuration, new TweenParms ().Prop ("localScale", new Vector3 (1f, 1f, 1f)).Ease(EaseType.EaseOutBounce));
		if(InAirChecker.instance != null && InAirChecker.instance.isTouchingUIElement)
		{
			InAirChecker.instance.isTouchingUIElement = false;
		}

		bool inObj = false;
		// The release point's z is replaced by the collider's centre z, so the bounds test depends
		// only on x and y. Collider2D is tried first. With neither collider, inObj stays false and
		// the release has no effect.
		Vector3 coord = Camera.main.ScreenToWorldPoint(inputPosition);
		if (GetComponent<Collider2D>() != null)
		{
			coord.z = GetComponent<Collider2D>().bounds.center.z;
			if (GetComponent<Collider2D>().bounds.Contains(coord))
			{
				inObj = true;
			}
		}
		else if (GetComponent<Collider>() != null)
		{
			coord.z = GetComponent<Collider>().bounds.center.z;
			if (GetComponent<Collider>().bounds.Contains(coord))
			{
				inObj = true;
			}
		}
		if (inObj && onButtonNow)
		{
			// Called without arguments, this stops all running HOTween tweens, not only this
			// button's.
			HOTween.Kill ();
			thisButton = true;
			if(!checkOnUpdate)
			{
				NextLevelName.nextLevelName = levelName;
				StartCoroutine (LoadLevelAsync ("Loading"));
			}
			else if(DriveOutHandler.instance != null)
			{
				DriveOutHandler.instance.needToDriveOut = true;
			}
		}
		onButtonNow = false;
	}

	void Update()
	{
		// thisButton limits loading to the pressed button when several buttons share the handler.
		if (checkOnUpdate && thisButton && DriveOutHandler.instance != null && DriveOutHandler.instance.needToStartLoading)
		{
			thisButton = false;
			DriveOutHandler.instance.needToStartLoading = false;
			DriveOutHandler.instance.needToDriveOut = false;
			// Clearing lastNeedToDriveOut as well means the handler sees no change next frame and
			// does not signal again.
			DriveOutHandler.instance.lastNeedToDriveOut = false;
			NextLevelName.nextLevelName = levelName;
			// In either case nextLevelName is already set. This flag only chooses between the
			// loading scene and levelName directly.
			if (needToGoToLoadingSceen)
			{
				StartCoroutine (LoadLevelAsync ("loading"));
			}
			else
			{
				StartCoroutine (LoadLevelAsync (levelName));
			}
		}
	}

	IEnumerator LoadLevelAsync (string levelName)
	{
		AsyncOperation async = Application.LoadLevelAsync (levelName);
		yield return async;
	}
	#endregion
}
