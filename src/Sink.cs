/*
 * Implements a touchable sink or button that closes the curtains and gives hand-washing reminders.
 * In button mode (scriptForButton), pressing shrinks it with a tween and plays a click. Releasing
 * inside its own collider while pressed closes the curtains and blocks presses for the animation
 * time. Update sets readyForExit, for the button, after paper, flush and spray are done while any
 * hand is still unwashed or wet, and pulses the scale meanwhile. The same condition switches drop
 * particles on, emitted one at a time with a delayed drip sound that cycles through the waterDrop
 * clips.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

[RequireComponent(typeof(Touch))]
public class Sink : MonoBehaviour, TouchableInterface {
	public AudioClip buttonPress;
	private int lastWaterDrop;
	public AudioClip[] waterDrop;

	public GameObject curtainsObj;
	private Curtains curtainsScr;

	public bool scriptForButton;
	private bool onButtonNow;

	public float timeBeetweenDrops;
	private float timerBeetweenDrops;

	public bool button;
	public bool readyForExit;

	//Animation vars
	public Vector3 minScale;
	public Vector3 maxScale;
	public float timeToScale;
	private float timerToScale;
	/// <summary>
	/// Direction of the pulse: true grows from minScale to maxScale, false shrinks back.
	/// </summary>
	private bool raise = true;

	public ParticleSystem particleSys;

	public bool pressable = true;
	public float onMouseDownAnimationDuration = 0.5f;
	public bool needToDrop = true;

	public void MouseOver(Vector3 InputPosition)
	{
	}

	void Start()
	{
		if (GetComponent<Touch>() == null) {
			print("TOUCHABLEINTERFACE: " + gameObject.name);
		}
		if (gameObject.layer != LayerMask.NameToLayer("Touch")) {
			print("LAYER NOT \"TOUCH\": " + gameObject.name);
		}

		if (waterDrop.Length == 0) {
			Debug.LogWarning ("No Sound " + gameObject.name);
		}
		curtainsScr = curtainsObj.GetComponent<Curtains>();
		// Starting the timer full makes the first drop come on the first frame emission is on.
		timerBeetweenDrops = timeBeetweenDrops;
		// Outside button mode onButtonNow never goes false, so any release over the collider
		// closes the curtains and the exit pulse never runs.
		if (!scriptForButton) {
			onButtonNow = true;
		}
	}

	public void MouseDown(Vector3 inputPosition)
	{
		if (pressable) {
			if (InAirChecker.instance != null) {
				if (!InAirChecker.instance.isTouchingUIElement) {
					InAirChecker.instance.isTouchingUIElement = true;
				}
			}

			if (scriptForButton) {
				onButtonNow = true;
				HOTween.To (gameObject.transform, onMouseDownAnimationDuration, new TweenParms ()
					.Prop ("localScale", new Vector3 (0.8f, 0.8f, 0.8f))
					.Ease (EaseType.EaseOutBack));
				
				if ((AudioPlayer.instance != null) && (buttonPress != null)) {
					AudioPlayer.instance.PlayOneShot (buttonPress);
				}
			}
		}
	}

	public void MouseDrag(Vector3 inputPosition)
	{
	}

	public void MouseExit(Vector3 InputPosition){

		if (scriptForButton) {
			onButtonNow = false;
			HOTween.To (gameObject.transform, onMouseDownAnimationDuration, new TweenParms ()
				.Prop ("localScale", new Vector3 (1f, 1f, 1f))
				.Ease (EaseType.EaseOutBack));
		}
	}

	public void MouseUp(Vector3 inputPosition)
	{
		if (pressable) {
			if (AudioPlayer.instance != null) {
				AudioPlayer.instance.StopAllSounds ();
			}

			if (InAirChecker.instance != null) {
				if (InAirChecker.instance.isTouchingUIElement) {
					InAirChecker.instance.isTouchingUIElement = false;
				}
			}
				
			//find if exit or on sink pressable script
			bool releasedOnThis = false;
			// The release point gets the collider's center depth, so Contains tests only x and y;
			// a 2D collider is checked before a 3D one.
			Vector3 releasePoint = Camera.main.ScreenToWorldPoint (inputPosition);
			if (GetComponent<Collider2D> () != null) {
				releasePoint.z = GetComponent<Collider2D> ().bounds.center.z;
				if (GetComponent<Collider2D> ().bounds.Contains (releasePoint) == true) {
					releasedOnThis = true;
				}
			} else if(GetComponent<Collider>() != null) {

				releasePoint.z = GetComponent<Collider> ().bounds.center.z;
				if (GetComponent<Collider> ().bounds.Contains (releasePoint) == true) {
					releasedOnThis = true;
				}
			}

			//close curtains
			if (releasedOnThis && onButtonNow) {
				// Presses stay blocked until MakePressableAfter runs; OnDisable resets the flag
				// because Unity stops coroutines when the object is deactivated.
				pressable = false;
				StartCoroutine (MakePressableAfter (onMouseDownAnimationDuration));
				curtainsScr.SetClose ();
			}

			if (scriptForButton) {
				onButtonNow = false;
				HOTween.To (gameObject.transform, onMouseDownAnimationDuration, new TweenParms ()
					.Prop ("localScale", new Vector3 (1f, 1f, 1f))
					.Ease (EaseType.EaseOutBack));
			}
		}
	}

	void OnDisable()
	{
		pressable = true;
	}

	IEnumerator MakePressableAfter(float delayTime)
	{
		yield return new WaitForSeconds (delayTime);
		pressable = true;
	}

	void Update()
	{		
		if (CurrentToiletState.instance != null) {
			if (button) {
				if ((CurrentToiletState.instance.state == CurrentToiletState.stateEnum.Paper) && (CurrentToiletState.instance.paper == true) &&
				   (CurrentToiletState.instance.toiletFlush == true) && (CurrentToiletState.instance.spray == true)) {
					if (CurrentToiletState.instance.leftHandIsWahsed == false ||
					    CurrentToiletState.instance.rightHandIsWashed == false ||
					    CurrentToiletState.instance.leftHandIsDry == false ||
					    CurrentToiletState.instance.rightHandIsDry == false) {
						if (readyForExit == false) {
							readyForExit = true;
						}
					} else {
						if (readyForExit == true) {
							readyForExit = false;
						}
					}
				} else {
					if (readyForExit == true) {
						readyForExit = false;
					}
				}
			}
		}

		// The exit pulse runs only while the button is not held.
		if(onButtonNow == false)
		{
			PlayExitAnimation ();
		}

		//play particle animation
		if (needToDrop) {
			// Without a toilet state there is nothing to remind of, so no drops are shown.
			if ((CurrentToiletState.instance != null) && (CurrentToiletState.instance.state == CurrentToiletState.stateEnum.Paper) && (CurrentToiletState.instance.paper == true) &&
			   (CurrentToiletState.instance.toiletFlush == true) && (CurrentToiletState.instance.spray == true)) {
				if (CurrentToiletState.instance.leftHandIsWahsed == false ||
				    CurrentToiletState.instance.rightHandIsWashed == false ||
				    CurrentToiletState.instance.leftHandIsDry == false ||
				    CurrentToiletState.instance.rightHandIsDry == false) {
					PlayReminderAnimation ();
				} else {
					NotPlayReminderAnimation ();
				}
			} else {
				NotPlayReminderAnimation ();
			}
			//play water drop sound
			if (particleSys.enableEmission) {
				// Emission being on is used as the switch; drops are emitted by hand here, one per
				// interval.
				timerBeetweenDrops += Time.deltaTime;

				if (timerBeetweenDrops >= timeBeetweenDrops) {
					timerBeetweenDrops = 0;
					particleSys.Emit (1);
					// The drip sound comes halfway through the drop's lifetime, e.g. 0.5 s for a 1
					// s lifetime.
					StartCoroutine (PlaySoundAfter (particleSys.startLifetime / 2));
				}
			}
		}
	}

	void PlayExitAnimation()
	{
		if (readyForExit && button) {
			timerToScale += Time.deltaTime;

			if (raise) {
				gameObject.transform.localScale = Vector3.Lerp (minScale, maxScale, timerToScale / timeToScale);
			} else {
				// The timer resets at timeToScale and the direction flips, so one grow-and-shrink
				// cycle takes twice timeToScale.
				gameObject.transform.localScale = Vector3.Lerp (maxScale, minScale, timerToScale / timeToScale);
			}

			if (timerToScale >= timeToScale) {
				timerToScale = 0;
				if (raise) {
					raise = false;
				} else {
					raise = true;
				}
			}
		}
	}

	void PlayReminderAnimation()
	{
		if (!particleSys.enableEmission) {
			particleSys.enableEmission = true;
		}
	}

	IEnumerator PlaySoundAfter(float time)
	{
		yield return new WaitForSeconds (time);
		if ((AudioPlayer.instance != null) && (waterDrop.Length > 0)) {
			AudioPlayer.instance.PlayOneShot (waterDrop[lastWaterDrop]);
			lastWaterDrop++;
			// Wraps the clip index, so three clips play in the order 0, 1, 2, 0.
			lastWaterDrop = lastWaterDrop % waterDrop.Length;
		}
		yield return null;
	}

	void NotPlayReminderAnimation()
	{
		if (particleSys.enableEmission) {
			particleSys.enableEmission = false;
		}
	}
}
