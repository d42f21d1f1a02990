/*
 * Drives a character's eyes and idle variety from its Animator every frame. Update first advances
 * the random idle choice, then, depending on which of the boy, girl, cat or dog flags is set,
 * shows or hides sets of eye renderers according to the current or next state on layer 0.
 * LateUpdate then runs the timed blink and the emotion squint, both by changing the y scale of
 * leftEye and rightEye. It then forces the eyeballs back to the world-space scale recorded by
 * SetStartScaleForEyes. The flip choice in Update reads the eye scales left by the previous frame,
 * so blinks decide which renderer set is visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterAnimationHandler : MonoBehaviour {


	/// <summary>
	/// Set in Start and OnEnable, so it refers to the last handler to start or be enabled;
	/// OnDestroy clears it only if it still points at this one.
	/// </summary>
	public static CharacterAnimationHandler instance;

	public Animator animator;

	/// <summary>
	/// Character kind flags; Update checks them in the order boy, girl, cat, dog and uses only the
	/// first that is true, and with none set no eye renderers are switched.
	/// </summary>
	public bool boy;
	public bool girl;
	public bool cat;
	public bool dog;

	/// <summary>
	/// When true, Randomize never resets the idle counter itself, so once maxIdle0InARow is reached
	/// every later pick calls MakeIdle2 until RandomIdleAnimations sees a state other than
	/// IdleAnimations and resets it.
	/// </summary>
	public bool sitting;

	public GameObject leftEye;
	public GameObject rightEye;

	/// <summary>
	/// Eyeballs whose scale is pinned each LateUpdate; Start replaces them by name lookup when a
	/// created character exists. Both must have a parent, since SetStartScaleForEyes and LateUpdate
	/// read transform.parent.gameObject.
	/// </summary>
	public GameObject leftEyeBall;
	public GameObject rightEyeBall;

	/// <summary>
	/// Parents saved while the eyeballs are detached, so they can be reattached afterwards.
	/// </summary>
	private GameObject parentOfLeftEye;
	private GameObject parentOfRightEye;

	/// <summary>
	/// Three renderer sets: FlipOnUp shows only flipUpEyesUp, FlipOnDown shows only flipUpEyesDown,
	/// and FlipOff enables flipDownEyes and hides the other two. FlipOnUp and FlipOnDown index the
	/// first entry of their list, so those lists must not be empty when they run.
	/// </summary>
	public List<GameObject> flipUpEyesUp = new List<GameObject>();
	public List<GameObject> flipUpEyesDown = new List<GameObject>();

	public List<GameObject> flipDownEyes = new List<GameObject>();

	/// <summary>
	/// Both eyes' y scales must be strictly below this for the conditional flips; with the default
	/// 0.4, a y of exactly 0.4, where the emotion squint stops, does not count.
	/// </summary>
	public float minimumYEyeScaleBeforeFlip = 0.4f;

	/// <summary>
	/// Eyeball scales captured while detached from their parents, that is in world terms, and
	/// written back every LateUpdate.
	/// </summary>
	private Vector3 leftEyeStartScale;
	private Vector3 rightEyeStartScale;

	/// <summary>
	/// Open and closed eye scales for the current blink: the open scale is resampled every frame
	/// until the blink starts, and the end scale is whatever the closing half reached on its last
	/// frame.
	/// </summary>
	private Vector3 leftEyeIdleStartScale;
	private Vector3 rightEyeIdleStartScale;
	private Vector3 endLeftEyeIdleScale;
	private Vector3 endRightEyeIdleScale;

	/// <summary>
	/// Blink timing in seconds: a blink fires after a random wait between 2 and 5 seconds in
	/// IdleAnimations and lasts 0.25 seconds, half closing and half opening.
	/// </summary>
	private float timerBeetweenEyesFlipping;
	private float timerForEyesFlipping;
	private float timeForEyesFlipping = 0.25f;
	private float minimumTimeBeetweenEyesFlipping = 2f;
	private float maximumTimeBeetweenEyesFlipping = 5f;
	private float acctualTimeBeetweenEyesFlipping;

	/// <summary>
	/// Squint timing: the timer counts up while an emotion state is current or next, and the
	/// duration is recomputed each frame as half the length of the current state.
	/// </summary>
	private float timerToMakeEyesScale;
	private float timeToMakeEyesScale;

	/// <summary>
	/// Public switch for the squint; ScaleEyes clears it on the first frame with no emotion state,
	/// so it stays off until other code sets it again.
	/// </summary>
	public bool needToScaleEyesOnEmotion = true;

	/// <summary>
	/// Eye scales sampled every frame with no emotion state, used as the squint's start and as the
	/// target when the eyes reopen.
	/// </summary>
	private Vector3 startedLeftEyeScalePosition;
	private Vector3 startedRightEyeScalePosition;

	/// <summary>
	/// Squinted scales reached so far; with justPlayerAnimation they let ScaleEyes reopen the eyes
	/// after needToScaleEyesOnEmotion goes false.
	/// </summary>
	private Vector3 endLeftEyeScale;
	private Vector3 endRightEyeScale;

	bool justPlayerAnimation;

	/// <summary>
	/// Left eye scale from the previous squint frame; keeps the squinted y from growing back.
	/// </summary>
	private Vector3 lastScaleHack;

	/// <summary>
	/// Reopen duration after a squint, 0.2 seconds.
	/// </summary>
	private float timerToOpenEyes;
	private float timeToOpenEyes = 0.2f;

	/// <summary>
	/// Idle loop tracking: restoredAnimation marks that the loop count has been seen unchanged for
	/// a frame, and readyForNewIdle that a loop boundary followed.
	/// </summary>
	private bool restoredAnimation;

	private bool readyForNewIdle;

	/// <summary>
	/// Whole loops completed in IdleAnimations this frame and last frame, from the integer part of
	/// normalizedTime.
	/// </summary>
	private int lastLoop;
	private int currentLoop;

	/// <summary>
	/// MakeIdle picks in a row; reset when RandomIdleAnimations sees a state other than
	/// IdleAnimations, and by the standing branch after a MakeIdle2 pick.
	/// </summary>
	private int howManyIdle0InARow;

	/// <summary>
	/// With 7, the standing path calls MakeIdle seven times, then MakeIdle2 once, then starts over.
	/// </summary>
	public int maxIdle0InARow = 7;

	// Use this for initialization
	void Start () {

		instance = this;

		// First blink wait, a random value between 2 and 5 seconds.
		acctualTimeBeetweenEyesFlipping = Random.Range (minimumTimeBeetweenEyesFlipping,maximumTimeBeetweenEyesFlipping);

		// Only when a character has been created are the eyeballs looked up by name, replacing the
		// field values; GameObject.Find returns null if no active object has that name.
		if (CharacterCreator.instance != null && CharacterCreator.instance.character != null) {
			
			leftEyeBall = GameObject.Find ("bone_vyzdys_L_01");

			rightEyeBall = GameObject.Find ("bone_vyzdys_R_01");

		}

		// A multiplier of 1 records the eyeballs' world scale unchanged.
		SetStartScaleForEyes (1f,true);

	}

	void OnEnable () {

		// Re-registering on enable lets a re-enabled handler become the instance again.
		instance = this;

	}

	/// <summary>
	/// Records the eyeballs' scale, multiplied or divided by mult, as the value LateUpdate will
	/// enforce. Detaching first makes localScale equal the world scale, since setting the parent
	/// property keeps the world transform; reattaching afterwards leaves the eyeballs where they
	/// were. Example: a world scale of (2, 2, 2) with mult 0.5 gives (1, 1, 1) when multiplying and
	/// (4, 4, 4) when dividing.
	/// </summary>
	public void SetStartScaleForEyes (float mult,bool isMultiply) {

		parentOfLeftEye = leftEyeBall.transform.parent.gameObject;
		parentOfRightEye = rightEyeBall.transform.parent.gameObject;

		leftEyeBall.transform.parent = null;
		rightEyeBall.transform.parent = null;

		if (isMultiply) {
			
			leftEyeStartScale = leftEyeBall.transform.localScale * mult;
			rightEyeStartScale = rightEyeBall.transform.localScale * mult;

		} else {
			
			leftEyeStartScale = leftEyeBall.transform.localScale / mult;
			rightEyeStartScale = rightEyeBall.transform.localScale / mult;

		}

		leftEyeBall.transform.parent = parentOfLeftEye.transform;
		rightEyeBall.transform.parent = parentOfRightEye.transform;

	}

	void OnDestroy () {
		
		// Another handler may already have replaced the static reference; clearing only when it is
		// this one leaves that handler registered.
		if (instance == this) {
			instance = null;
		}

	}

	void Update () {

		RandomIdleAnimations ();

		// Only the first true flag is used; with none set the eye renderers stay as they are.
		if (boy) {

			DoEyeFlipsForBoy ();

		} else if (girl) {

			DoEyeFlipsForGirl ();

		} else if (cat) {

			DoEyeFlipsForCat ();

		} else if (dog) {

			DoEyeFlipsForDog ();

		}

		//Блинкание глаз 
		//Загоняем анимацию глаз в LateUpdate потому что иначе анимации глаз будут обрабатываться после LateUpdate и все перемещения
		//глаза по позиции в LateUpdate перепишут атнимацию

	}

	void LateUpdate () {

		// The eyeballs stay detached through Blink and ScaleEyes, so whatever scale their parents
		// get in between does not reach them, and their localScale can be set in world terms
		// before they are reattached.
		parentOfLeftEye = leftEyeBall.transform.parent.gameObject;
		parentOfRightEye = rightEyeBall.transform.parent.gameObject;

		leftEyeBall.transform.parent = null;
		rightEyeBall.transform.parent = null;

		Blink ();

		ScaleEyes ();

		// With the eyeballs unparented this fixes their world scale to the recorded start scale;
		// reattaching below keeps it, so blink and squint never stretch them.
		leftEyeBall.transform.localScale = leftEyeStartScale;
		rightEyeBall.transform.localScale = rightEyeStartScale;

		leftEyeBall.transform.parent = parentOfLeftEye.transform;
		rightEyeBall.transform.parent = parentOfRightEye.transform;

	}

	/// <summary>
	/// Timed blink in IdleAnimations only: wait a random interval, squash both eyes' y to 0 over
	/// the first half of timeForEyesFlipping, restore over the second half, then pick a new
	/// interval. Leaving the state resets the wait, so the interval restarts on the next visit.
	/// Example with 0.25 seconds: 0.0625 seconds into the blink t is 0.5 and a y of 1 becomes 0.5.
	/// </summary>
	private void Blink () {

		if (!animator.GetCurrentAnimatorStateInfo(0).IsName("IdleAnimations")) {

			timerBeetweenEyesFlipping = 0f;

		}

		if (animator.GetCurrentAnimatorStateInfo(0).IsName("IdleAnimations")) {

			timerBeetweenEyesFlipping += Time.deltaTime;

			if (timerBeetweenEyesFlipping < acctualTimeBeetweenEyesFlipping) {

				// Before the blink starts the open scale is resampled every frame, so it follows
				// any change made to the eyes meanwhile.
				timerForEyesFlipping = 0f;

				leftEyeIdleStartScale = leftEye.transform.localScale;
				rightEyeIdleStartScale = rightEye.transform.localScale;

			} else {

				timerForEyesFlipping += Time.deltaTime;

				if (timerForEyesFlipping <= timeForEyesFlipping / 2) {

					//Крмоим вниз по Y

					Vector3 temp = leftEye.transform.localScale;
					// Only y closes; x and z come from the current scale, so Lerp leaves them as
					// they are while they match the open scale.
					temp.y = 0f;
					leftEye.transform.localScale = Vector3.Lerp (leftEyeIdleStartScale, temp, timerForEyesFlipping / (timeForEyesFlipping / 2));

					temp = rightEye.transform.localScale;
					temp.y = 0f;
					rightEye.transform.localScale = Vector3.Lerp (rightEyeIdleStartScale, temp, timerForEyesFlipping / (timeForEyesFlipping / 2));

					// Saved every closing frame, so the opening half starts from wherever closing
					// actually stopped, even if a long frame skipped past the halfway point.
					endLeftEyeIdleScale = leftEye.transform.localScale;
					endRightEyeIdleScale = rightEye.transform.localScale;

				} else if (timerForEyesFlipping <= timeForEyesFlipping) {

					//Поднимаем по Y 
					leftEye.transform.localScale = Vector3.Lerp (endLeftEyeIdleScale, leftEyeIdleStartScale, (timerForEyesFlipping - timeForEyesFlipping / 2) / (timeForEyesFlipping / 2));

					// Opening t runs from 0 at half time to 1 at the full time: at 0.1875 seconds
					// it is (0.1875 - 0.125) / 0.125 = 0.5.
					rightEye.transform.localScale = Vector3.Lerp (endRightEyeIdleScale, rightEyeIdleStartScale, (timerForEyesFlipping - timeForEyesFlipping / 2) / (timeForEyesFlipping / 2));

				} else {

					// The opening half's last frame stops short of 1, so the eyes are set fully
					// open here; otherwise each blink would leave them a little smaller.
					leftEye.transform.localScale = leftEyeIdleStartScale;
					rightEye.transform.localScale = rightEyeIdleStartScale;

					timerForEyesFlipping = 0f;
					timerBeetweenEyesFlipping = 0f;

					// A fresh random wait for the next blink.
					acctualTimeBeetweenEyesFlipping = Random.Range (minimumTimeBeetweenEyesFlipping, maximumTimeBeetweenEyesFlipping);

				}

			}

		} else {

			timerBeetweenEyesFlipping = 0f;

		}

	}

	/// <summary>
	/// Squint for the SmileLoop, DogTongue and Miau states, each counted as current or next on
	/// layer 0. While none is active the start scales are resampled; once one is active both eyes'
	/// y moves toward 0.4 over half the current state's length, then is held there. Example: a
	/// current state 2 seconds long gives 1 second, and after 0.5 seconds a y of 1 has become 0.7.
	/// On the first frame with none active the switch is cleared and the lower block reopens the
	/// eyes.
	/// </summary>
	private void ScaleEyes () {

		if (needToScaleEyesOnEmotion) {
			
			if (!animator.GetCurrentAnimatorStateInfo (0).IsName ("SmileLoop")) {
				if (!animator.GetNextAnimatorStateInfo (0).IsName ("SmileLoop")) {
					if (!animator.GetCurrentAnimatorStateInfo (0).IsName ("DogTongue")) {
						if (!animator.GetNextAnimatorStateInfo (0).IsName ("DogTongue")) {
							if (!animator.GetCurrentAnimatorStateInfo (0).IsName ("Miau")) {
								if (!animator.GetNextAnimatorStateInfo (0).IsName ("Miau")) {

									// Resampled every frame with no emotion state, so the squint
									// starts from the latest scale.
									startedLeftEyeScalePosition = leftEye.transform.localScale;
									startedRightEyeScalePosition = rightEye.transform.localScale;

									timerToMakeEyesScale = 0f;

									lastScaleHack = leftEye.transform.localScale;

								}
							}
						}
					}
				}
			}
			
			if (animator.GetCurrentAnimatorStateInfo (0).IsName ("SmileLoop") || animator.GetNextAnimatorStateInfo (0).IsName ("SmileLoop") || animator.GetCurrentAnimatorStateInfo (0).IsName ("DogTongue") || animator.GetNextAnimatorStateInfo (0).IsName ("DogTongue") || animator.GetCurrentAnimatorStateInfo (0).IsName ("Miau") || animator.GetNextAnimatorStateInfo (0).IsName ("Miau")) {

				timerToMakeEyesScale += Time.deltaTime;
				// Recomputed each frame, so a current state of different length changes the pace
				// mid-squint; while only the next state matches, the length is that of the state
				// being left.
				timeToMakeEyesScale = animator.GetCurrentAnimatorStateInfo (0).length / 2f;

				if (timerToMakeEyesScale < timeToMakeEyesScale) {
					Vector3 temp = leftEye.transform.localScale;
					temp.y = 0.4f;
					leftEye.transform.localScale = Vector3.Lerp (startedLeftEyeScalePosition, temp, timerToMakeEyesScale / timeToMakeEyesScale);

					temp = rightEye.transform.localScale;
					temp.y = 0.4f;
					rightEye.transform.localScale = Vector3.Lerp (startedRightEyeScalePosition, temp, timerToMakeEyesScale / timeToMakeEyesScale);

					// Keeps the squint from opening: if either eye's y rose above the last frame's
					// left-eye y, both eyes are set back to that previous scale, x and z included.
					if (lastScaleHack.y < leftEye.transform.localScale.y || lastScaleHack.y < rightEye.transform.localScale.y) {

						leftEye.transform.localScale = lastScaleHack;
						rightEye.transform.localScale = lastScaleHack;

					}

					lastScaleHack = leftEye.transform.localScale;

					endLeftEyeScale = leftEye.transform.localScale;
					endRightEyeScale = rightEye.transform.localScale;

					// Marks that a squint ran and holds the reopen timer at zero until the emotion
					// ends.
					justPlayerAnimation = true;

					timerToOpenEyes = 0f;
				} else {

					// After half the state length the y is pinned at exactly 0.4 rather than
					// lerped.
					Vector3 temp = leftEye.transform.localScale;
					temp.y = 0.4f;
					leftEye.transform.localScale = temp;

					temp = rightEye.transform.localScale;
					temp.y = 0.4f;
					rightEye.transform.localScale = temp;

					endLeftEyeScale = leftEye.transform.localScale;
					endRightEyeScale = rightEye.transform.localScale;

					justPlayerAnimation = true;

					timerToOpenEyes = 0f;

				}

			} else {

				// Reached only on a frame with no emotion state; clearing the switch means
				// ScaleEyes will not squint again until it is set from outside.
				timerToMakeEyesScale = 0f;

				needToScaleEyesOnEmotion = false;

				lastScaleHack = leftEye.transform.localScale;

			}

		}

		// Runs once after a squint: Lerp clamps t, so on the last frame the eyes land exactly on
		// the start scales before the flag is cleared. Example: 0.1 seconds in, t is 0.5.
		if (!needToScaleEyesOnEmotion && justPlayerAnimation) {

			timerToOpenEyes += Time.deltaTime;

			leftEye.transform.localScale = Vector3.Lerp (endLeftEyeScale, startedLeftEyeScalePosition, timerToOpenEyes / timeToOpenEyes);

			rightEye.transform.localScale = Vector3.Lerp (endRightEyeScale, startedRightEyeScalePosition, timerToOpenEyes / timeToOpenEyes);

			if (timerToOpenEyes >= timeToOpenEyes) {

				justPlayerAnimation = false;

				timerToOpenEyes = 0f;

			}

		}

	}

	/// <summary>
	/// Requests a new idle each time IdleAnimations completes a loop, only while InAirChecker
	/// exists and its isTouchingSomethingNow is false. A pick needs one frame with an unchanged
	/// loop count and then a frame where the count has moved on. Example: with lastLoop 3 from an
	/// earlier stay and restoredAnimation false, entering at loop 0 only updates lastLoop; the next
	/// frame at 0 arms the flag, and reaching 1 triggers Randomize.
	/// </summary>
	private void RandomIdleAnimations () {

		if (InAirChecker.instance != null && !InAirChecker.instance.isTouchingSomethingNow) {

			if (animator.GetCurrentAnimatorStateInfo (0).IsName ("IdleAnimations")) {

				// normalizedTime holds completed loops in its integer part, so the cast gives the
				// loop number, for example 2.4 becomes 2.
				currentLoop = (int)animator.GetCurrentAnimatorStateInfo(0).normalizedTime;

				if (!restoredAnimation && currentLoop == lastLoop) {

					restoredAnimation = true;

				}

				if (restoredAnimation && currentLoop != lastLoop) {

					readyForNewIdle = true;

					restoredAnimation = false;

				}

				// Both flags are cleared so the next pick again needs a stable frame and then a
				// new loop.
				if (readyForNewIdle) {

					readyForNewIdle = false;

					restoredAnimation = false;

					Randomize ();

				}

				lastLoop = currentLoop;

			} else {

				// Any state other than IdleAnimations ends the run of MakeIdle picks.
				if (howManyIdle0InARow != 0) {

					howManyIdle0InARow = 0;

				} 

			}

		}

	}

	/// <summary>
	/// Chooses between the manager's MakeIdle and MakeIdle2, both called with 0.2 and true; with no
	/// manager instance nothing is called, though the counter still changes. Up to maxIdle0InARow
	/// picks go to MakeIdle; after that the sitting path keeps calling MakeIdle2 until the counter
	/// is reset elsewhere, while the standing path resets it itself.
	/// </summary>
	void Randomize () {

		if (animator.GetCurrentAnimatorStateInfo (0).IsName ("IdleAnimations")) {

			if (sitting) {

				if (howManyIdle0InARow < maxIdle0InARow) {

					howManyIdle0InARow++;

					if (CharacterAnimationManager.instance != null) {

						CharacterAnimationManager.instance.MakeIdle (0.2f, true);

					}

				} else {

					if (CharacterAnimationManager.instance != null) {

						CharacterAnimationManager.instance.MakeIdle2 (0.2f, true);

					}

				}

			} else {

				if (howManyIdle0InARow < maxIdle0InARow) {

					howManyIdle0InARow++;

					if (CharacterAnimationManager.instance != null) {

						CharacterAnimationManager.instance.MakeIdle (0.2f, true);

					}

				} else {

					howManyIdle0InARow = 0;

					if (CharacterAnimationManager.instance != null) {

						CharacterAnimationManager.instance.MakeIdle2 (0.2f, true);

					}

				}

			}

		}

	}

	/// <summary>
	/// Girl: in most listed states the eyes flip up only while both y scales are below the
	/// threshold, as during a blink, and FlipOff runs otherwise; Blow, both ShutEyesAndMouth states
	/// and Shit always show the down set, and unlisted states run FlipOff. States count as current
	/// or next, and branches are tried in order, so during a transition between two listed states
	/// the earlier branch wins.
	/// </summary>
	private void DoEyeFlipsForGirl () {

		if (animator.GetCurrentAnimatorStateInfo(0).IsName("IdleAnimations") || animator.GetNextAnimatorStateInfo(0).IsName("IdleAnimations")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Smile") || animator.GetNextAnimatorStateInfo(0).IsName("Smile")) {


			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Laugh") || animator.GetNextAnimatorStateInfo(0).IsName("Laugh") || animator.GetCurrentAnimatorStateInfo(0).IsName("LaughLoopStart") || animator.GetNextAnimatorStateInfo(0).IsName("LaughLoopStart") || animator.GetCurrentAnimatorStateInfo(0).IsName("LaughLoop") || animator.GetNextAnimatorStateInfo(0).IsName("LaughLoop")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Angry") || animator.GetNextAnimatorStateInfo(0).IsName("Angry")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}
					
		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle02") || animator.GetNextAnimatorStateInfo(0).IsName("Idle02")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Blow") || animator.GetNextAnimatorStateInfo(0).IsName("Blow")) {

			FlipOnDown ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("ShutEyesAndMouth") || animator.GetNextAnimatorStateInfo(0).IsName("ShutEyesAndMouth")) {

			FlipOnDown ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("ShutEyesAndMouthStrong") || animator.GetNextAnimatorStateInfo(0).IsName("ShutEyesAndMouthStrong")) {

			FlipOnDown ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("BeginPointingToilet") || animator.GetNextAnimatorStateInfo(0).IsName("BeginPointingToilet")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Shit") || animator.GetNextAnimatorStateInfo(0).IsName("Shit")) {

			FlipOnDown ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle04") || animator.GetNextAnimatorStateInfo(0).IsName("Idle04")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Smelling") || animator.GetNextAnimatorStateInfo(0).IsName("Smelling")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else {

			FlipOff ();

		}

	}

	/// <summary>
	/// Boy: same layout as the girl's, but Blow, both ShutEyesAndMouth states and Shit show the up
	/// set unconditionally instead of the down set.
	/// </summary>
	private void DoEyeFlipsForBoy () {

		if (animator.GetCurrentAnimatorStateInfo(0).IsName("IdleAnimations") || animator.GetNextAnimatorStateInfo(0).IsName("IdleAnimations")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		}  else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Smile") || animator.GetNextAnimatorStateInfo(0).IsName("Smile")) {


			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Laugh") || animator.GetNextAnimatorStateInfo(0).IsName("Laugh") || animator.GetCurrentAnimatorStateInfo(0).IsName("LaughLoopStart") || animator.GetNextAnimatorStateInfo(0).IsName("LaughLoopStart") || animator.GetCurrentAnimatorStateInfo(0).IsName("LaughLoop") || animator.GetNextAnimatorStateInfo(0).IsName("LaughLoop")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Angry") || animator.GetNextAnimatorStateInfo(0).IsName("Angry")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle02") || animator.GetNextAnimatorStateInfo(0).IsName("Idle02")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Blow") || animator.GetNextAnimatorStateInfo(0).IsName("Blow")) {

			FlipOnUp ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("ShutEyesAndMouth") || animator.GetNextAnimatorStateInfo(0).IsName("ShutEyesAndMouth")) {

			FlipOnUp ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("ShutEyesAndMouthStrong") || animator.GetNextAnimatorStateInfo(0).IsName("ShutEyesAndMouthStrong")) {

			FlipOnUp ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("BeginPointingToilet") || animator.GetNextAnimatorStateInfo(0).IsName("BeginPointingToilet")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Shit") || animator.GetNextAnimatorStateInfo(0).IsName("Shit")) {

			FlipOnUp ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle04") || animator.GetNextAnimatorStateInfo(0).IsName("Idle04")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Smelling") || animator.GetNextAnimatorStateInfo(0).IsName("Smelling")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else {

			FlipOff ();

		}

	}

	/// <summary>
	/// Cat: no Smile or Angry branch, so those states fall to FlipOff. Blow and Shit show the up
	/// set and both ShutEyesAndMouth states the down set. The three teeth brush states are matched
	/// only as the current state and use fractions of normalizedTime.
	/// </summary>
	private void DoEyeFlipsForCat () {

		if (animator.GetCurrentAnimatorStateInfo(0).IsName("IdleAnimations") || animator.GetNextAnimatorStateInfo(0).IsName("IdleAnimations")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle02") || animator.GetNextAnimatorStateInfo(0).IsName("Idle02")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Laugh") || animator.GetNextAnimatorStateInfo(0).IsName("Laugh") || animator.GetCurrentAnimatorStateInfo(0).IsName("LaughLoopStart") || animator.GetNextAnimatorStateInfo(0).IsName("LaughLoopStart") || animator.GetCurrentAnimatorStateInfo(0).IsName("LaughLoop") || animator.GetNextAnimatorStateInfo(0).IsName("LaughLoop")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Blow") || animator.GetNextAnimatorStateInfo(0).IsName("Blow")) {

			FlipOnUp ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("ShutEyesAndMouth") || animator.GetNextAnimatorStateInfo(0).IsName("ShutEyesAndMouth")) {

			FlipOnDown ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("ShutEyesAndMouthStrong") || animator.GetNextAnimatorStateInfo(0).IsName("ShutEyesAndMouthStrong")) {

			FlipOnDown ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Smelling") || animator.GetNextAnimatorStateInfo(0).IsName("Smelling")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Shit") || animator.GetNextAnimatorStateInfo(0).IsName("Shit")) {

			FlipOnUp ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("BeginPointingToilet") || animator.GetNextAnimatorStateInfo(0).IsName("BeginPointingToilet")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("BeginTeethBrush")) {

			// The up set shows from that fraction of the clip through the end of its first pass;
			// once normalizedTime passes 1 on a repeat the eyes flip off.
			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0.23809524f && animator.GetCurrentAnimatorStateInfo (0).normalizedTime <= 1f) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("PerformTeethBrush")) {

			FlipOnUp ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("EndTeethBrush")) {

			// Up set only for the start of the clip's first pass, up to that fraction.
			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0f && animator.GetCurrentAnimatorStateInfo (0).normalizedTime <= 0.5555556f) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle04") || animator.GetNextAnimatorStateInfo(0).IsName("Idle04")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else {

			FlipOff ();

		}

	}

	/// <summary>
	/// Dog: like the cat's but with no Smelling branch; Blow and ShutEyesAndMouthStrong show the
	/// down set, ShutEyesAndMouth the up set, and DogTongue, which also drives the squint in
	/// ScaleEyes, shows the down set only while both y scales are under the threshold.
	/// </summary>
	private void DoEyeFlipsForDog () {

		if (animator.GetCurrentAnimatorStateInfo(0).IsName("IdleAnimations") || animator.GetNextAnimatorStateInfo(0).IsName("IdleAnimations")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle02") || animator.GetNextAnimatorStateInfo(0).IsName("Idle02")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Laugh") || animator.GetNextAnimatorStateInfo(0).IsName("Laugh") || animator.GetCurrentAnimatorStateInfo(0).IsName("LaughLoopStart") || animator.GetNextAnimatorStateInfo(0).IsName("LaughLoopStart") || animator.GetCurrentAnimatorStateInfo(0).IsName("LaughLoop") || animator.GetNextAnimatorStateInfo(0).IsName("LaughLoop")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Blow") || animator.GetNextAnimatorStateInfo(0).IsName("Blow")) {

			FlipOnDown ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("ShutEyesAndMouth") || animator.GetNextAnimatorStateInfo(0).IsName("ShutEyesAndMouth")) {

			FlipOnUp ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("ShutEyesAndMouthStrong") || animator.GetNextAnimatorStateInfo(0).IsName("ShutEyesAndMouthStrong")) {

			FlipOnDown ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Shit") || animator.GetNextAnimatorStateInfo(0).IsName("Shit")) {

			FlipOnUp ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("BeginPointingToilet") || animator.GetNextAnimatorStateInfo(0).IsName("BeginPointingToilet")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("BeginTeethBrush")) {

			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0.23809524f && animator.GetCurrentAnimatorStateInfo (0).normalizedTime <= 1f) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("PerformTeethBrush")) {

			FlipOnUp ();

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("EndTeethBrush")) {

			if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0f && animator.GetCurrentAnimatorStateInfo (0).normalizedTime <= 0.5555556f) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle04") || animator.GetNextAnimatorStateInfo(0).IsName("Idle04")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnUp ();

			} else {

				FlipOff ();

			}

		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("DogTongue") || animator.GetNextAnimatorStateInfo(0).IsName("DogTongue")) {

			if (leftEye.transform.localScale.y < minimumYEyeScaleBeforeFlip && rightEye.transform.localScale.y < minimumYEyeScaleBeforeFlip) {

				FlipOnDown ();

			} else {

				FlipOff ();

			}

		} else {

			FlipOff ();

		}

	}

	/// <summary>
	/// Shows only the up set. It acts only when the first up renderer is not visible to any camera,
	/// so once shown it is not re-applied every frame; a disabled renderer counts as not visible.
	/// </summary>
	private void FlipOnUp () {

		if (!flipUpEyesUp [0].GetComponent<Renderer> ().isVisible) {

			foreach (GameObject child in flipUpEyesUp) {

				child.GetComponent<Renderer> ().enabled = true;

			}

			foreach (GameObject child in flipUpEyesDown) {

				child.GetComponent<Renderer> ().enabled = false;

			}

			foreach (GameObject child in flipDownEyes) {

				child.GetComponent<Renderer> ().enabled = false;

			}

		}

	}

	/// <summary>
	/// Mirror of FlipOnUp for the down set, gated on the first down renderer.
	/// </summary>
	private void FlipOnDown () {

		if (!flipUpEyesDown [0].GetComponent<Renderer> ().isVisible) {

			foreach (GameObject child in flipUpEyesUp) {

				child.GetComponent<Renderer> ().enabled = false;

			}

			foreach (GameObject child in flipUpEyesDown) {

				child.GetComponent<Renderer> ().enabled = true;

			}

			foreach (GameObject child in flipDownEyes) {

				child.GetComponent<Renderer> ().enabled = false;

			}

		}

	}

	/// <summary>
	/// Restores flipDownEyes. If any up or down entry is visible, or has an inactive GameObject,
	/// the flipDownEyes renderers are enabled; then each flip list is hidden if its first renderer
	/// is visible. With both flip lists empty nothing changes.
	/// </summary>
	private void FlipOff () {

		if (flipUpEyesUp.Count > 0 || flipUpEyesDown.Count > 0) { 
			
			bool hasvisible = false;

			foreach (GameObject child in flipUpEyesUp) {

				// Once a match is found the remaining checks are skipped; the same guard ends the
				// second loop at once.
				if (hasvisible) {

					break;

				}

				if (child.GetComponent<Renderer> ().isVisible) {

					hasvisible = true;

					break;

				} else {

					// An inactive object counts like a visible one here, so flipDownEyes are
					// enabled in that case too.
					if (!child.gameObject.activeSelf) {

						hasvisible = true;

						break;

					}

				}

			}

			foreach (GameObject child in flipUpEyesDown) {

				if (hasvisible) {

					break;

				}

				if (child.GetComponent<Renderer> ().isVisible) {

					hasvisible = true;

					break;

				} else {

					if (!child.gameObject.activeSelf) {

						hasvisible = true;

						break;

					}

				}

			}

			if (hasvisible) {

				foreach (GameObject child in flipDownEyes) {

					child.GetComponent<Renderer> ().enabled = true;

				}

			}

		}

		// Hiding is gated on the first entry being visible, so lists already hidden are left
		// untouched.
		if (flipUpEyesUp.Count > 0 && flipUpEyesUp [0].GetComponent<Renderer> ().isVisible) {
			
			foreach (GameObject child in flipUpEyesUp) {

				child.GetComponent<Renderer> ().enabled = false;

			}

		}

		if (flipUpEyesDown.Count > 0 && flipUpEyesDown [0].GetComponent<Renderer> ().isVisible) {

			foreach (GameObject child in flipUpEyesDown) {

				child.GetComponent<Renderer> ().enabled = false;

			}

		}

	}

}
