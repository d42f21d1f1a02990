/*
 * A character-select button for touch input: a press shrinks it with a bouncing tween, and a
 * release restores the scale. A release inside its own collider picks its character and level. The
 * choice is handed on through the static NextLevelName fields, and the "Loading" scene is then
 * loaded. When a DriveOutHandler exists at Start, loading is deferred: MouseUp only asks the
 * handler to drive out, and Update loads once the handler raises needToStartLoading. MouseDown
 * must come before MouseUp for a press to count, since onButtonNow is set only there.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

[RequireComponent(typeof (Touch))]
public class CharSelectButton : MonoBehaviour, TouchableInterface
{
    public string levelName;
    public int characterNumber;
    public bool checkOnUpdate;
    private bool thisButton;
    private bool onButtonNow;
    public float onMouseDownAnimationDuration = 0.5f;

    public void MouseOver(Vector3 InputPosition)
    {
    }

	/// <summary>
	/// Only logs setup problems; a missing Touch component or a layer other than "Touch" does not
	/// stop the button from working.
	/// </summary>
	private void Start()
	{
		if(this.GetComponent<Touch>() == null){
			print ("TOUCHABLEINTERFACE: " + this.gameObject.name);
		}
		if(this.gameObject.layer != LayerMask.NameToLayer("Touch")){
			print ("LAYER NOT \"TOUCH\": " + this.gameObject.name);
		}
		// The deferred path is chosen once, here, for the whole life of the button; the handler is
		// not checked again on each release.
		if (DriveOutHandler.instance != null)
        {
            checkOnUpdate = true;
        }
    }

    public void MouseDown(Vector3 inputPosition)
    {
        if (InAirChecker.instance != null && !InAirChecker.instance.isTouchingUIElement)
        {
                InAirChecker.instance.isTouchingUIElement = true;
        }
        if (SkinDyes.instance != null)
        {
            SkinDyes.instance.TellToDie();
        }

        onButtonNow = true;
        HOTween.To(gameObject.transform, onMouseDownAnimationDuration,
                new TweenParms().Prop("localScale", new Vector3(0.8f, 0.8f, 0.8f)).Ease(EaseType.EaseOutBounce));
    }

    public void MouseDrag(Vector3 inputPosition)
    {
    }

    public void MouseExit(Vector3 InputPosition)
    {
        onButtonNow = false;
        HOTween.To(gameObject.transform, onMouseDownAnimationDuration,
                new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutBounce));
    }

    public void MouseUp(Vector3 inputPosition)
    {
        if (InAirChecker.instance != null && InAirChecker.instance.isTouchingUIElement)
        {
            InAirChecker.instance.isTouchingUIElement = false;
        }
        bool isTouchingThis = false;
        Vector3 touchPos = Camera.main.ScreenToWorldPoint(inputPosition);
        if (GetComponent<Collider2D>() != null)
        {
            // z is set to the collider's centre so the 3D bounds test decides only on x and y.
            touchPos.z = GetComponent<Collider2D>().bounds.center.z;
            if (GetComponent<Collider2D>().bounds.Contains(touchPos))
            {
                isTouchingThis = true;
            }
        }
        else if (GetComponent<Collider>() != null)
        {
            touchPos.z = GetComponent<Collider>().bounds.center.z;
            if (GetComponent<Collider>().bounds.Contains(touchPos))
            {
                isTouchingThis = true;
            }
        }
        // MouseExit clears onButtonNow and nothing sets it back, so a press that slid off the
        // button and came back still fails here.
        if (isTouchingThis && onButtonNow)
        {
            // Marks this button as the one that asked for the drive-out, so only its Update reacts
            // when loading may start.
            thisButton = true;
            if (!checkOnUpdate)
            {
                NextLevelName.character = characterNumber;
                NextLevelName.nextLevelName = levelName;
                StartCoroutine(LoadLevelAsync("Loading"));
            }
            else
            {
                if (DriveOutHandler.instance != null)
                {
                    DriveOutHandler.instance.needToDriveOut = true;
                }
            }
        }
        onButtonNow = false;

        HOTween.To(gameObject.transform, onMouseDownAnimationDuration,
                new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutBounce));
    }

    void Update()
    {
        if (checkOnUpdate)
        {
            if (thisButton)
            {
                if (DriveOutHandler.instance != null)
                {
                    if (DriveOutHandler.instance.needToStartLoading)
                    {
                        // Clears the request here and all of the handler's flags in the same step,
                        // so later frames do not start a second load.
                        thisButton = false;
                        DriveOutHandler.instance.needToStartLoading = false;
                        DriveOutHandler.instance.needToDriveOut = false;
                        DriveOutHandler.instance.lastNeedToDriveOut = false;
                        NextLevelName.character = characterNumber;
                        NextLevelName.nextLevelName = levelName;
                        StartCoroutine(LoadLevelAsync("Loading"));
                    }
                }
            }
        }
    }

    /// <summary>
    /// The parameter hides the levelName field, so the scene loaded is always the one passed in
    /// ("Loading" at both call sites); the chosen level travels only through NextLevelName.
    /// </summary>
    IEnumerator LoadLevelAsync(string levelName)
    {
        AsyncOperation async = UnityEngine.Application.LoadLevelAsync(levelName);
        yield return async;
    }
}
