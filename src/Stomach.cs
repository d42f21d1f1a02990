/*
 * Drives a two-stage toilet interaction on a touchable stomach. The first press starts a pee
 * animation, and once it ends each further press plays a push sound, schedules a drop sound and
 * starts a shitting animation. Presses are taken only while playReminderAnimation is true, and
 * Update sets that flag again when the pee timer, or the current push sound and the shitting loop,
 * have ended. While the flag is on, the stomach sprite pulses in scale. Once pressCounter reaches
 * pressCount and the last push sound has ended, the shared toilet state switches to Paper, and a
 * growl repeats while that state is still Stomach.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Touch))]
public class Stomach : MonoBehaviour, TouchableInterface
{
	public AudioClip stomachGrowling;
	public AudioClip pooDropBig;
	public AudioClip[] stomachPushSounds;
	
	public float timeToShit = 1.5f;
	
	public Sprite sprite;
	
	/// <summary>
	/// Number of pushes needed before the state moves to Paper; it is compared for equality with
	/// pressCounter.
	/// </summary>
	public int pressCount;
	
	/// <summary>
	/// Interval in seconds between growls in PlayReminderAudio.
	/// </summary>
	public float stomachReminterTime = 7f;
	
	private SpriteRenderer spriteRenderer;
	
	private float soundTimer;
	/// <summary>
	/// Length of the scene's push clip for the latest press, which Update and ChangeState wait for
	/// soundTimer to reach. It stays 0 until the first push, so before then those waits pass at
	/// once.
	/// </summary>
	private float timeOfCurrentSound;
	
	private float timerToShit;
	
	public int pressCounter;
	
	private bool donePeeing;
	
	private float timeToPee;
	private float timerToPee;
	private bool peeingNow;
	
	private float stomachReminderTimer;
	
	/// <summary>
	/// Gates both presses and the pulsing: MouseDown clears it, and Update sets it again when the
	/// pee time, or the push sound and the shitting loop, are over.
	/// </summary>
	private bool playReminderAnimation = true;
	
	private bool pressedStomach;
	
	private Vector3 minScale;
	public Vector3 maxScale;
	public float timeToScale;
	private float timerToScale;
	private bool raise = true;
	
	private bool stateChanged;
	
	public void MouseOver(Vector3 InputPosition)
	{
		return;
	}
	
	public void MouseExit(Vector3 InputPosition)
	{
	}
	
	
	private void Start()
	{
		if(GetComponent<Touch>() == null)
		{
			print("TOUCHABLEINTERFACE: " + this.gameObject.name);
		}
		
		if(this.gameObject.layer != LayerMask.NameToLayer("Touch"))
		{
			print("LAYER NOT \"TOUCH\": " + this.gameObject.name);
		}
		
		if(stomachGrowling == null)
		{
			Debug.LogWarning("No Sound " + this.gameObject.name);
		}
		
		if(pooDropBig == null)
		{
			Debug.LogWarning("No Sound " + this.gameObject.name);
		}
		
		if(stomachPushSounds.Length == 0)
		{
			Debug.LogWarning("No Sound " + this.gameObject.name);
		}
		
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = sprite;
			
		pressCounter = 0;
		
		// Starting one second short of the interval makes the first growl come about one second
		// after start; for example, a 7 s interval gives a timer of 6.
		stomachReminderTimer = stomachReminterTime - 1;
		// The starting scale is the rest size that the pulse grows from and returns to.
		minScale = gameObject.transform.localScale;
		
	}
	
	//PRESS
	public void MouseDown(Vector3 inputPosition)
	{
		if(donePeeing == false)
		{
			if ( playReminderAnimation )
			{
				playReminderAnimation = false;
				
				if (CharacterAnimationManager.instance != null)
				{
					peeingNow = true;
					
					CharacterAnimationManager.instance.MakePeeLOOP(0.2f, true);
					
					playReminderAnimation = false;
					
					spriteRenderer.sprite = null;
					
					timerToPee = 0;
					
					// The pee animation runs for a third of the scene's pee clip, timed in Update.
					timeToPee = SceneSounds.instance.pee.length/3f;
					
					soundTimer = 0;
				}
			}
		}
		else if ( playReminderAnimation )
		{
			// Wraps a copy of the counter to index the scene's push clips, so the counter itself can
			// reach pressCount; stomachPushSounds on this object is wrapped again with its own length.
			int pushSound = pressCounter;
			if(pushSound >= SceneSounds.instance.stomachPushSounds.Length)
			{
				pushSound = pushSound % SceneSounds.instance.stomachPushSounds.Length;
			}
			
			// The wait uses the scene clip's length, even though the clip played below comes from
			// this object's own array.
			timeOfCurrentSound = SceneSounds.instance.stomachPushSounds[pushSound].length;
			
			soundTimer = 0;
			if (AudioPlayer.instance != null && stomachPushSounds.Length > 0)
			{
				AudioPlayer.instance.PlayOneShot(stomachPushSounds[pressCounter % stomachPushSounds.Length], 0f);
				
				// The drop sound is delayed by the push clip's length so it follows the push.
				StartCoroutine(PlayPooDropsAudio(stomachPushSounds[pressCounter % stomachPushSounds.Length].length, pressCounter));
			}
			pressCounter++;
			
			
			spriteRenderer.sprite = null;
			
			// Lets Update re-enable presses only after a press made here.
			pressedStomach = true;
			
			timerToShit = 0;
			
			playReminderAnimation = false;
			if (CharacterAnimationManager.instance != null)
			{
				CharacterAnimationManager.instance.MakeShitLOOP(0.2f, true);
				
				timerToShit = 0;
			}
			
			
		}
		
		
	}
	
	public void MouseDrag(Vector3 InputPosition)
	{
	}
	
	//AtLAIŽ
	public void MouseUp(Vector3 InputPosition)
	{
	}
	
	private IEnumerator PlayPooDropsAudio(float time, int counter)
	{
		yield return new WaitForSeconds(time);
		
		if (AudioPlayer.instance != null && pooDropBig != null)
		{
			AudioPlayer.instance.PlayOneShot(pooDropBig, 0f, 1f);
		}
	}
	
	//REFRESH
	private void Update()
	{
		PlayReminderAudio();
		PlayReminderAnimation();
		
		if(donePeeing == false)
		{
			if(peeingNow)
			{
				timerToPee += Time.deltaTime;
				if(timerToPee >= timeToPee)
				{
					if (CharacterAnimationManager.instance != null)
					{
						CharacterAnimationManager.instance.MakeIdle(0.5f, true);
						CharacterAnimationManager.instance.MakeSmile(0.5f, true);
					}
					
					// Peeing is finished, so from now on presses go to the push branch in
					// MouseDown.
					playReminderAnimation = true;
					
					donePeeing = true;
					
					timerToPee = 0;
					
					peeingNow = false;
				}
			}
		}
		else
		{
			soundTimer += Time.deltaTime;
			
			ChangeState();
			
			// Presses come back only after the push sound has run its length and the shitting loop
			// has stopped.
			if (CharacterAnimationManager.instance != null && pressedStomach && soundTimer >= timeOfCurrentSound && !CharacterAnimationManager.instance.IsShittingLOOP())
			{
				playReminderAnimation = true;
				pressedStomach = false;
			}
			
			
			if (CharacterAnimationManager.instance != null && CharacterAnimationManager.instance.IsShittingLOOP())
			{
				timerToShit += Time.deltaTime;
				// While the shitting loop lasts, a smile is requested every timeToShit seconds.
				if(timerToShit >= timeToShit)
				{
					if(pressCounter == pressCount)
					{
						CharacterAnimationManager.instance.MakeSmile(0.5f, true);
					}
					else
					{
						CharacterAnimationManager.instance.MakeSmile(0.5f, true);
					}
					
					timerToShit = 0;
				}
			}
			
			// In the Paper state the stomach sprite stays hidden and a big stomach is made small.
			if (CurrentToiletState.instance != null && CurrentToiletState.instance.state == CurrentToiletState.stateEnum.Paper)
			{
				spriteRenderer.sprite = null;
			}
			
			
			if (CurrentToiletState.instance != null && CurrentToiletState.instance.state == CurrentToiletState.stateEnum.Paper
					&& CharacterAnimationManager.instance.IsStomachBig())
			{
				CharacterAnimationManager.instance.MakeStomachSmall();
			}
			
			
		}
		
	}
	
	private void ChangeState()
	{
		// Moves to Paper once, when the last push sound has ended after pressCount presses.
		if(pressCounter == pressCount && soundTimer >= timeOfCurrentSound && !stateChanged)
		{
			CurrentToiletState.instance.state = CurrentToiletState.stateEnum.Paper;
			stateChanged = true;
		}
	}
	
	private void PlayReminderAudio()
	{
		// Growls wait for any push sound to finish and stop once the state leaves Stomach.
		if(CurrentToiletState.instance.state == CurrentToiletState.stateEnum.Stomach && soundTimer >= timeOfCurrentSound)
		{
			
			stomachReminderTimer += Time.deltaTime;
			if(stomachReminderTimer >= stomachReminterTime)
			{
				stomachReminderTimer = 0;
				AudioPlayer.instance.PlayOneShot(stomachGrowling, 0f);
			}
			
		}
	}
	
	private void PlayReminderAnimation()
	{
		if(playReminderAnimation)
		{
			// The sprite shows only while presses remain.
			if(pressCounter < pressCount)
			{
				if(spriteRenderer.sprite != sprite)
				{
					spriteRenderer.sprite = sprite;
				}
			}
			else
			{
				if(spriteRenderer.sprite != null)
				{
					spriteRenderer.sprite = null;
				}
			}
			
			// Ping-pongs the scale: over timeToScale seconds it goes from min to max, then back,
			// and raise flips each time the timer passes the period. Lerp clamps the fraction, so
			// a frame that overshoots lands exactly on the end scale.
			timerToScale += Time.deltaTime;
			if(raise)
			{
				gameObject.transform.localScale = Vector3.Lerp(minScale, maxScale, timerToScale/timeToScale);
			}
			else
			{
				gameObject.transform.localScale = Vector3.Lerp(maxScale, minScale, timerToScale/timeToScale);
			}
			
			if(timerToScale >= timeToScale)
			{
				timerToScale = 0;
				if(raise)
				{
					raise = false;
				}
				else
				{
					raise = true;
				}
			}
		}
		else
		{
			// While pulsing is off, the scale eases back to minScale at 50 units per second.
			if (gameObject.transform.localScale != minScale)
			{
				gameObject.transform.localScale = Vector3.MoveTowards(gameObject.transform.localScale, minScale, 50 * Time.deltaTime);
			}
		}
	}			
}
