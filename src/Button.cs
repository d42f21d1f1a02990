/*
 * Makes a UI element pressable: it shrinks on touch-down and springs back on release or exit, and
 * it fires a press only when the release lands inside its own collider after a touch that began on
 * it. MouseUp locks every button in allButtons and sets a pressed flag. Update then waits until no
 * listed button (or its drive-in component) is tweening before OnPressEnd runs. OnPressEnd logs
 * analytics, then either starts a drive-out of the listed buttons or re-enables them and moves on.
 * After a drive-out, Update waits again for tweens to finish before re-enabling the buttons and
 * loading a scene or switching the in-scene screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

[RequireComponent (typeof(Touch))]
public class Button : MonoBehaviour, TouchableInterface
{
	public Vector3 onMouseDownSize = new Vector3(0.8f, 0.8f, 0.8f);
	public Vector3 normalSize = new Vector3(1.0f, 1.0f, 1.0f);
	/// <summary>
	/// Shared duration for both the shrink tween and the tween back to normal size.
	/// </summary>
	private float onMouseDownAnimationDuration = 0.5f;
	/// <summary>
	/// Set on touch-down and cleared on exit or release; MouseUp fires a press only while this is
	/// still true, so a touch that began elsewhere or was dragged off does nothing.
	/// </summary>
	private bool onButtonNow = false;
	
	
	public bool pressable = true;
	public bool needToCheckForCollider = true;

	/// <summary>
	/// The fallback press sound is resolved once, on the first Update, not in Start.
	/// </summary>
	private bool firstUpdate = true;
	
	public AudioClip buttonPress;
	
	public GameObject buttonObject;
	public DriveInMenuObjects driveInMenuComp;


	private bool pressed = false;
	public bool needToDriveOutButtons = false;
	public bool changeScene = true;
	public bool needToSendAnalytics;
	public string analyticsEventId;

//this variable is used for ShopButtons. If another shoButton is tweening somewhere - we should wait untill
//tweenings stop and than load new level
	public bool checkForOtherTweenings = true;

	private bool drivingOutButtonsNow = false;

	public void MouseOver(Vector3 InputPosition)
	{
	}
	
	/// <summary>
	/// The group that is locked together during a press; IsTweaningAnything scans this list, and
	/// drive-out and LoadInSameScene act on it.
	/// </summary>
	public List<Button> allButtons = new List<Button>();
	

	
	/// <summary>
	/// Paired by index with analyticsKeysValues, and both are passed together to the event log.
	/// </summary>
	public List<string> analyticsKeys = new List<string>();
	public List<string> analyticsKeysValues = new List<string>();

	public virtual void Start ()
	{
		// By default the scaling and the collider checks act on this object itself.
		if (buttonObject == null )
		{
			buttonObject = gameObject;
		}
		
		if (driveInMenuComp == null && buttonObject.GetComponent<DriveInMenuObjects>() != null)
		{
			driveInMenuComp = buttonObject.GetComponent<DriveInMenuObjects>();
		}
		
		
		// Diagnostics only: prints a message when a 2D collider exists but the Touch component is
		// missing or the layer is not "Touch"; nothing else changes.
		if ((gameObject.GetComponent<CircleCollider2D>() != null || gameObject.GetComponent<BoxCollider2D>() != null))
		{
				if (gameObject.GetComponent<Touch>() == null)
				{
					print("TOUCHABLEINTERFACE: " + buttonObject.name);
				}
				if (buttonObject.layer != LayerMask.NameToLayer("Touch"))
				{
					print("LAYER NOT \"TOUCH\": " + buttonObject.name);
				}
			
		}
	}
	
	public void MouseDrag()
	{
		// The parameterless overloads forward a zero position.
		MouseDrag(new Vector3(0f, 0f, 0f));
	}
	
	public void MouseDrag(Vector3 inputPosition)
	{
	}

	public void MouseDown()
	{
		MouseDown(new Vector3(0f, 0f, 0f));
	}
	
	public void MouseDown(Vector3 inputPosition)
	{
		if (pressable)
		{
			PlayMouseDownSound();
			// Flags that a UI element is being touched; MouseUp clears the flag again.
			if (InAirChecker.instance != null && !InAirChecker.instance.isTouchingUIElement)
				InAirChecker.instance.isTouchingUIElement = true;
			onButtonNow = true;
			HOTween.To(buttonObject.transform, onMouseDownAnimationDuration, new TweenParms().Prop("localScale",onMouseDownSize).Ease(EaseType.EaseOutBack));
		}
	}

	public void PlayMouseDownSound()
	{
		if (AudioPlayer.instance != null && buttonPress != null)
		{
			AudioPlayer.instance.PlayOneShot(buttonPress, 0f);
		}
	}

	public void MouseExit()
	{
		MouseExit(new Vector3(0f, 0f, 0f));
	}
	
	public void MouseExit(Vector3 InputPosition)
	{
		// Clearing this means a later MouseUp will not fire a press, even if the release lands
		// over the button.
		onButtonNow = false;
		HOTween.To(buttonObject.transform, onMouseDownAnimationDuration, new TweenParms().Prop("localScale",normalSize).Ease(EaseType.EaseOutBack));
	}
	
	public void MouseUp()
	{
		MouseUp(new Vector3(0f, 0f, 0f));
	}

	public void MouseUp(Vector3 inputPosition)
	{
		if (pressable)
		{
			HOTween.To(buttonObject.transform, onMouseDownAnimationDuration, new TweenParms().Prop("localScale",normalSize).Ease(EaseType.EaseOutBack));

			
			if (InAirChecker.instance != null && InAirChecker.instance.isTouchingUIElement)
				InAirChecker.instance.isTouchingUIElement = false;
			
			// When needToCheckForCollider is false, any release counts as a hit.
			bool collidedWithMe = true;
			
			if (needToCheckForCollider)
			{
				collidedWithMe = false;
				// inputPosition is treated as screen coordinates; z is replaced by the collider
				// centre's depth so that Contains effectively tests x and y only.
				Vector3 touchPos = Camera.main.ScreenToWorldPoint(inputPosition);
				// A 2D collider is checked first; if neither kind of collider exists,
				// collidedWithMe stays false.
				if (buttonObject.GetComponent<Collider2D>() != null)
				{
					touchPos.z = buttonObject.GetComponent<Collider2D>().bounds.center.z;
					
					if (buttonObject.GetComponent<Collider2D>().bounds.Contains(touchPos))
					{
						collidedWithMe = true;
					}
				}
				else if (buttonObject.GetComponent<Collider>() != null)
				{
					touchPos.z = buttonObject.GetComponent<Collider>().bounds.center.z;
					
					if (buttonObject.GetComponent<Collider>().bounds.Contains(touchPos))
					{
						collidedWithMe = true;
					}
				}
				
			}
			
			if (collidedWithMe && onButtonNow)
			{
				// Locks the whole group so no other button can start a press; pressable is
				// restored in Update, OnPressEnd or the subclass callbacks.
				foreach (Button b in allButtons)
				{
					b.pressable = false;
				}
				// Only sets a flag; the real work is deferred to Update.
				OnPressAction();
			}
			onButtonNow = false;
		}
	}

	public void OnPressAction()
	{
		pressed = true;
	}

	public virtual void Update()
	{
		if (firstUpdate)
		{
			firstUpdate = false;
			
			if (buttonPress == null)
			{
				if (MenuSounds.instance != null && MenuSounds.instance.buttonPress != null)
				{
					buttonPress = MenuSounds.instance.buttonPress;
				}
			}
		}


		if (pressed)
		{
			// With checkForOtherTweenings false, OnPressEnd runs on the next Update even while
			// animations are still playing.
			if (!checkForOtherTweenings || !IsTweaningAnything())
			{
			pressed = false;
			OnPressEnd();
			}
		}
			
		
		// drivingOutButtonsNow is set by DriveOutButtons; this branch waits until every listed
		// element has stopped tweening.
		if (drivingOutButtonsNow && !IsTweaningAnything())
		{
			foreach (Button b in allButtons)
			{
				b.pressable = true;
			}
	
			drivingOutButtonsNow = false;
			if (changeScene)
			{
				LoadLevel();
			}
			else
			{
				LoadInSameScene();
			}
		}
	}

	/// <summary>
	/// Returns true at the first listed button whose transform, buttonObject transform or drive-in
	/// component transform has an active tween; an empty list gives false.
	/// </summary>
	private bool IsTweaningAnything()
	{
		bool result = false;
		foreach (Button b in allButtons)
		{
			if (HOTween.IsTweening(b.gameObject.transform) || HOTween.IsTweening(b.buttonObject.transform))
			{
				result = true;
				break;
			}
			else if (b.driveInMenuComp != null && HOTween.IsTweening(b.driveInMenuComp.transform))
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Virtual, so a subclass can replace the whole post-press sequence.
	/// </summary>
	public virtual void OnPressEnd()
	{
		GatherAnalytics();
		if (needToDriveOutButtons)
		{
			DriveOutButtons();
		}
		else
		{
			foreach (Button b in allButtons)
			{
				b.pressable = true;
			}	
	
			if (changeScene)
			{
				LoadLevel();
			}
			else
			{
				LoadInSameScene();
			}
		}
	}
	
	protected void GatherAnalytics()
	{
		if (needToSendAnalytics && FlurryAnalyticsSender.instance != null)
		{
			FlurryAnalyticsSender.instance.LogEvent(analyticsEventId, analyticsKeys, analyticsKeysValues);
		}
	}

	public void DriveOutButtons()
	{
		drivingOutButtonsNow = true;
		foreach (Button b in allButtons)
		{
			// Buttons without a drive-in component are skipped and do not animate out.
			if (b.driveInMenuComp != null)
			b.driveInMenuComp.DriveOutScaleOut();
		}
	}

	public bool needToGoToLoadingScreen = false;
	public string levelName;

	public virtual void LoadLevel()
	{
		// The target name is stored in the static field before either load path runs.
		NextLevelName.nextLevelName = levelName;

		// When the flag is set, the "Loading" scene is loaded instead of levelName.
		if (needToGoToLoadingScreen)
		{
			StopAllSounds();
			StartCoroutine(LoadLevelAsync("Loading"));
		}
		else
		{
			StopAllSounds();
			StartCoroutine(LoadLevelAsync(levelName));
		}

	}
	IEnumerator LoadLevelAsync(string levelName) 
	{
		AsyncOperation async = Application.LoadLevelAsync(levelName);
		yield return async;
	}

	private void StopAllSounds()
	{
		if (AudioPlayer.instance != null)
			AudioPlayer.instance.StopAllSounds();
	}
	
	/// <summary>
	/// Resets each drive-in component to its start position and scale and clears its updatedScreen,
	/// then sets SceneDivider.whichScreen, which DriveInMenuObjects.Update matches to drive the
	/// matching elements in again.
	/// </summary>
	public virtual void LoadInSameScene()
	{
		foreach (Button b in allButtons)
		{
			if (b.driveInMenuComp != null)
			b.driveInMenuComp.Reset();
		}
		SceneDivider.whichScreen = levelName;
	}
}
