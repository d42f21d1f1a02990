/*
 * Drives a character's face and body animations on an Animator and pairs most of them with voice
 * clips played through AudioPlayer. Each emotion has an Is* check and a Make* method. The check
 * looks at both the animationState string and the animator's current layer-0 state. Make* acts
 * only when that check is false: it sets animator.speed, records the state name, cross-fades to it
 * and, when newSounds and its sound flag are set, plays the next clip from the matching
 * CharacterSounds array in rotation. Update clears the recorded name of one-shot states once the
 * animator is back in "IdleAnimations", and inspector force* flags trigger states by hand, while
 * the stomach methods work apart from all this on layer 1 through triggers.
 */
using UnityEngine;

public class CharacterAnimationManager : MonoBehaviour 
{
	/// <summary>
	/// Set in both OnEnable and Start, so it points at the most recently enabled manager; OnDestroy
	/// clears it only when it still points at the object being destroyed.
	/// </summary>
	public static CharacterAnimationManager instance;

	/// <summary>
	/// Overwritten in Start with the Animator on the same GameObject, so that component must exist
	/// there; every Is* and Make* call reads it, and the stomach methods also need a second layer
	/// (index 1).
	/// </summary>
	public Animator animator;

	/// <summary>
	/// Gates voice playback in every Make* and Force* method that plays a clip; when false the
	/// animation still cross-fades but no clip starts. MakeIdle, MakeIdle3, MakeStopTeehtBrush and
	/// the lean and point methods stop the voice without looking at it.
	/// </summary>
	public bool newSounds;

	/// <summary>
	/// Name of the last state requested through a Make* or Force* call, read by the Is* checks as
	/// an early answer because a new cross-fade is not yet visible in GetCurrentAnimatorStateInfo.
	/// Loop states keep their name here until another Make* call replaces it.
	/// </summary>
	public string animationState = "IdleAnimations";

	/// <summary>
	/// Each speed below is written to animator.speed just before its state is cross-faded, so it
	/// sets the playback rate of the whole Animator until the next Make* call changes it; the lean
	/// and point methods write none and keep whatever rate was last set.
	/// </summary>
	public float idleAnimationSpeed = 1f;
	public float idle2AnimationSpeed = 1f;
	public float idle3AnimationSpeed = 1f;
	public float smileAnimationSpeed = 1f;
	public float dogTongueAnimationSpeed = 1f;
	public float miauAnimationSpeed = 1f;
	public float thankYouAnimationSpeed = 1f;
	public float laughAnimationSpeed = 1f;
	public float amazedAnimationSpeed = 1f;
	public float amazed2AnimationSpeed = 1f;
	public float angryAnimationSpeed = 1f;
	public float shakeAnimationSpeed = 1f;
	public float blowAnimationSpeed = 1f;
	public float windAnimationSpeed = 1f;
	public float blindedAnimationSpeed = 1f;
	public float blindedStrongAnimationSpeed = 1f;
	public float teethAnimationSpeed = 1f;
	public float smellAnimationSpeed = 1f;
	public float shitAnimationSpeed = 1f;
	public float peeAnimationSpeed = 1f;

	/// <summary>
	/// Inspector switches polled by ForceAnimations every frame; a set flag is cleared and fires
	/// its Make* call once, which still does nothing if that state's Is* check is already true.
	/// </summary>
	public bool forceIdleNow = false;
	public bool forceIdle2Now = false;
	public bool forceIdle3Now = false;
	public bool forceSmileNow = false;
	public bool forceDogTongueNow = false;
	public bool forceMiauNow = false;
	public bool forceThankNow = false;
	public bool forceLaughNow = false;
	public bool forceAmazedNow = false;
	public bool forceAngryNow = false;
	public bool forceShakeNow = false;
	public bool forceBlowNow = false;
	public bool forceWindNow = false;
	public bool forceBlindedNow = false;
	public bool forceBlindedStrongNow = false;
	public bool forceTeethNow = false;
	public bool forceSmellNow = false;
	public bool forceShitNow = false;
	public bool forcePeeNow = false;

	/// <summary>
	/// Rotating clip indices, one per sound array. Each is reduced modulo its array length before
	/// use and incremented after playing, so with three clips it yields 0, 1, 2, 0; the stored
	/// value can equal the length between calls, and the next modulo brings it back to 0.
	/// </summary>
	private int lastIdle2Animation = 0;
	private int lastSmileAnimation = 0;
	private int lastDogTongueAnimation = 0;
	private int lastMiauAnimation = 0;
	private int lastThankAnimation = 0;
	private int lastLaughAnimation = 0;
	private int lastAmazedAnimation = 0;
	private int lastAmazed2Animation = 0;
	/// <summary>
	/// Alternation counter for MakeAmazed: an even value picks "Wow", an odd one "Wow2". It is kept
	/// apart from the two clip indices above it, which only rotate sounds.
	/// </summary>
	private int lastAmazedAnimationGeneral = 0;
	private int lastAngryAnimation = 0;
	private int lastShakeAnimation = 0;
	private int lastWindAnimation = 0;
	private int lastBlowAnimation = 0;
	private int lastTeethAnimation = 0;
	private int lastBlindedAnimation = 0;
	private int lastBlindedStrongAnimation = 0;
	private int lastSmellAnimation = 0;
	private int lastShitAnimation = 0;
	private int lastPeeAnimation = 0;

	// animationState as the previous Update left it.
	private string lastCheckedAnimationState = "IdleAnimations";

	// Use this for initialization
	void Start () 
	{
		instance = this;
		// Replaces any Animator assigned in the inspector. Because OnEnable runs before Start,
		// instance can already be set while animator still holds the inspector value.
		animator = this.GetComponent<Animator>();
	}

	void OnEnable() 
	{
		// Runs before Start and again after every re-enable, so the last manager enabled takes
		// over instance.
		instance = this;
	}

	void OnDestroy()
	{
		// Checked first so that destroying an older manager does not clear a newer one that has
		// already taken over instance.
		if(instance == this)
			instance = null;
	}

	/// <summary>
	/// Flags are handled in a fixed order, so if several are set in one frame each matching Make*
	/// runs and animationState ends with the name from the last one that passed its Is* check. Most
	/// use a 0.2 s fade with sound on. Dog tongue uses 0.1 s, and the methods that take a loopSound
	/// argument get false, so their voice clip does not repeat.
	/// </summary>
	void ForceAnimations()
	{
		if(forceIdleNow)
		{
			// Cleared before the call so the request fires only once, even when MakeIdle does
			// nothing because the character is already idle.
			forceIdleNow = false;
			MakeIdle(0.2f, true);
		}
		if(forceIdle2Now)
		{
			forceIdle2Now = false;
			MakeIdle2(0.2f, true);
		}
		if(forceIdle3Now)
		{
			forceIdle3Now = false;
			MakeIdle3(0.2f, true);
		}
		if(forceSmileNow)
		{
			forceSmileNow = false;
			MakeSmile(0.2f, true);
		}
		if(forceDogTongueNow)
		{
			forceDogTongueNow = false;
			MakeDogTongueLoop(0.1f, true, false);
		}
		if(forceMiauNow)
		{
			forceMiauNow = false;
			MakeMiauLoop(0.2f, true, false);
		}
		if(forceThankNow)
		{
			forceThankNow = false;
			MakeThank(0.2f, true);
		}
		if(forceLaughNow)
		{
			forceLaughNow = false;
			MakeLaugh(0.2f, true);
		}
		if(forceAmazedNow)
		{
			forceAmazedNow = false;
			MakeAmazed(0.2f, true);
		}
		if(forceAngryNow)
		{
			forceAngryNow = false;
			MakeAngry(0.2f, true);
		}
		if(forceShakeNow)
		{
			forceShakeNow = false;
			MakeShakingLOOP(0.2f, true);
		}
		if(forceBlowNow)
		{
			forceBlowNow = false;
			MakeBlowAirBubblesLOOP(0.2f, true, false);
		}
		if(forceWindNow)
		{
			forceWindNow = false;
			MakeWindBlowIntoFaceLOOP(0.2f, true);
		}
		if(forceBlindedNow)
		{
			forceBlindedNow = false;
			MakeBlindAndMouthShutLOOP(0.2f, true, false);
		}
		if(forceBlindedStrongNow)
		{
			forceBlindedStrongNow = false;
			MakeBlindAndMouthShutStrongLOOP(0.2f, true, false);
		}
		if(forceTeethNow)
		{
			forceTeethNow = false;
			MakeStartTeethBrushLOOP(0.2f, true);
		}
		if(forceSmellNow)
		{
			forceSmellNow = false;
			MakeSmell(0.2f, true);
		}
		if(forceShitNow)
		{
			forceShitNow = false;
			MakeShitLOOP(0.2f, true);
		}
		if(forcePeeNow)
		{
			forcePeeNow = false;
			MakePeeLOOP(0.2f, true);
		}
	}

	// Update is called once per frame
	void Update () 
	{
		// Runs first, so a state forced this frame changes animationState before the comparison
		// below and is skipped by the reset for this frame like any other new request.
		ForceAnimations();
		// One-shot states are listed here so that animationState is reset once the animator has
		// returned to "IdleAnimations" on its own. Without the reset, the field would keep the old
		// name and the matching Is* check would block the next Make* call for that state. Loop
		// states such as "Shaking" or "SmileStart" are not listed, so they are left only through
		// another Make* call. A state requested since the previous Update is left for a frame: the
		// animator starts its cross-fade only after this frame's scripts have run.
		if( animationState.Equals(lastCheckedAnimationState) && ( animationState.Equals("Laugh") || animationState.Equals("ThankYou") || animationState.Equals("Smile") || animationState.Equals("Wow2") ||  animationState.Equals("Wow") 
			|| animationState.Equals("Angry") || animationState.Equals("EndTeethBrush") || animationState.Equals("Idle2") || animationState.Equals("LeanBackwards") ) )
		{
			// During a fade GetCurrentAnimatorStateInfo still reports the source state, which can
			// be "IdleAnimations" while the animator moves into the requested state; skipping
			// transitions keeps the name from being cleared at that moment.
			if( ! animator.IsInTransition(0) )
			{
				if(animator.GetCurrentAnimatorStateInfo(0).IsName("IdleAnimations"))
				{
					animationState = "IdleAnimations";
				}
			} 
		}
		// Stored every frame, so a name set between two Updates differs from this value for
		// exactly one frame.
		lastCheckedAnimationState = animationState;
	}
		
//----------------------------------- IDLE
	public bool IsIdle()
	{
		// True once idle has been requested, and also when the animator sits in "IdleAnimations"
		// while animationState still names a loop state. In that second case MakeIdle does
		// nothing, so animationState keeps the old name.
		if(animationState.Equals("IdleAnimations") || animator.GetCurrentAnimatorStateInfo(0).IsName("IdleAnimations"))
		{
			return true;
		}
		return false;
	}

	public void MakeIdle(float duration, bool needToDisableSound = true)
	{
		// The voice is stopped only when an idle change actually happens, AudioPlayer exists and
		// needToDisableSound is true (its default); newSounds plays no part here.
		if( ! IsIdle() )
		{
			animator.speed = idleAnimationSpeed;
			animationState = "IdleAnimations";
			animator.CrossFade("IdleAnimations", duration);
			if(AudioPlayer.instance != null)
			{
				if(needToDisableSound)
				{
					if(AudioPlayer.instance.IsPlayingVoise())
					{
						AudioPlayer.instance.StopPlayingVoice();
						// Resets the loop flag that looping Make* calls leave set on voicePlayer.
						AudioPlayer.instance.voicePlayer.loop = false;
					}
				}
			}
		}
	}

	public bool IsIdle2()
	{
		if(animationState.Equals("Idle2") || animator.GetCurrentAnimatorStateInfo(0).IsName("Idle2"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// "Idle2" is one of the one-shot names Update resets, so a later MakeIdle2 can run again once
	/// the animator has returned to idle by itself.
	/// </summary>
	public void MakeIdle2(float duration, bool needToPlaySound)
	{
		if( ! IsIdle2() )
		{
			animator.speed = idle2AnimationSpeed;
			animationState = "Idle2";
			animator.CrossFade("Idle2", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							// The length check keeps the modulo below from dividing by zero.
							// idle2Delay is indexed with the same value, so it needs at least as
							// many entries as idle02.
							if(CharacterSounds.instance.idle02.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.idle02.Length;
								// For example, with two clips and a stored value of 5, the index
								// becomes 1, that clip plays and 2 is stored.
								lastIdle2Animation = lastIdle2Animation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.idle02[lastIdle2Animation], CharacterSounds.instance.idle2Delay[lastIdle2Animation] );
								AudioPlayer.instance.voicePlayer.loop = false;
								lastIdle2Animation++;
							}
						}
					}
				}
			}
		}
	}

	public bool IsIdle3()
	{
		if(animationState.Equals("Idle3") || animator.GetCurrentAnimatorStateInfo(0).IsName("Idle3"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// "Idle3" is not in Update's reset list, so animationState stays "Idle3" and IsIdle3 keeps
	/// returning true until another Make* call changes the name.
	/// </summary>
	public void MakeIdle3(float duration, bool needToDisableSound)
	{
		if( ! IsIdle3() )
		{
			animator.speed = idle3AnimationSpeed;
			animationState = "Idle3";
			animator.CrossFade("Idle3", duration);
			if(AudioPlayer.instance != null)
			{
				// The voice is stopped only when SceneSounds.instance also exists, besides
				// AudioPlayer and the flag.
				if(SceneSounds.instance != null)
				{
					if(needToDisableSound)
					{
						if(AudioPlayer.instance.IsPlayingVoise())
						{
							AudioPlayer.instance.StopPlayingVoice();
							AudioPlayer.instance.voicePlayer.loop = false;
						}
					}						
				}
			}
		}
	}

//----------------------------------- SMILE
	public bool IsSmiling()
	{
		if(animationState.Equals("Smile") || animator.GetCurrentAnimatorStateInfo(0).IsName("Smile"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unlike MakeSmile this skips the IsSmiling check, so it restarts the cross-fade and plays the
	/// next smile clip even while already smiling. All smile methods share lastSmileAnimation, so
	/// the rotation continues across them.
	/// </summary>
	public void ForceSmile(float duration, bool needToPlaySound)
	{
		animator.speed = smileAnimationSpeed;
		animationState = "Smile";
		animator.CrossFade("Smile", duration);
		if(newSounds)
		{
			if(needToPlaySound)
			{
				if(AudioPlayer.instance != null)
				{
					if(CharacterSounds.instance != null)
					{
						if(CharacterSounds.instance.smile.Length > 0)
						{
							int usedAmount = CharacterSounds.instance.smile.Length;
							lastSmileAnimation = lastSmileAnimation % usedAmount;
							AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.smile[lastSmileAnimation], CharacterSounds.instance.smileDelay[lastSmileAnimation] );
							AudioPlayer.instance.voicePlayer.loop = false;
							lastSmileAnimation++;
						}
					}						
				}
			}
		}
	}

	/// <summary>
	/// Skips IsSmilingLoop, so it always restarts "SmileStart" and its clip. That name is not in
	/// Update's reset list, so it stays in animationState until another Make* call replaces it.
	/// </summary>
	public void ForceSmileLoop(float duration, bool needToPlaySound, bool loopSound)
	{
		animator.speed = smileAnimationSpeed;
		animationState = "SmileStart";
		animator.CrossFade("SmileStart", duration);
		if(newSounds)
		{
			if(needToPlaySound)
			{
				if(AudioPlayer.instance != null)
				{
					if(CharacterSounds.instance != null)
					{
						if(CharacterSounds.instance.smile.Length > 0)
						{
							int usedAmount = CharacterSounds.instance.smile.Length;
							lastSmileAnimation = lastSmileAnimation % usedAmount;
							AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.smile[lastSmileAnimation], CharacterSounds.instance.smileDelay[lastSmileAnimation] );
							if(loopSound)
							{
								AudioPlayer.instance.voicePlayer.loop = true;
							}
							else
							{
								AudioPlayer.instance.voicePlayer.loop = false;
							}
							lastSmileAnimation++;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Chooses the loop by CharacterCreator.instance.whichToCreate: 3 goes to MakeMiauLoop, 4 to
	/// MakeDogTongueLoop with half the fade (0.4 becomes 0.2), any other value to MakeSmileLoop.
	/// The eye-scale flag is then set in every case, even when the chosen Make* did nothing because
	/// its loop was already running. Both CharacterCreator.instance and
	/// CharacterAnimationHandler.instance are dereferenced without a null check.
	/// </summary>
	public void MakeSmileWithEyeScaleLoop(float duration, bool needToPlaySound, bool loopSound = false)
	{
		if(CharacterCreator.instance.whichToCreate == 3)
		{
			MakeMiauLoop(duration, needToPlaySound, loopSound);
		}
		else if(CharacterCreator.instance.whichToCreate == 4)
		{
			MakeDogTongueLoop(duration/2f, needToPlaySound, loopSound);
		}
		else
		{
			MakeSmileLoop(duration, needToPlaySound, loopSound);
		}
		CharacterAnimationHandler.instance.needToScaleEyesOnEmotion = true;
	}

	public void MakeSmile(float duration, bool needToPlaySound = true)
	{
		if( ! IsSmiling() )
		{
			animator.speed = smileAnimationSpeed;
			animationState = "Smile";
			animator.CrossFade("Smile", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.smile.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.smile.Length;
								lastSmileAnimation = lastSmileAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.smile[lastSmileAnimation], CharacterSounds.instance.smileDelay[lastSmileAnimation] );
								AudioPlayer.instance.voicePlayer.loop = false;
								lastSmileAnimation++;
							}
						}						
					}
				}
			}
		}
	}

	public bool IsSmilingLoop()
	{
		// Also true while the miau or dog-tongue loop is active, so MakeSmileLoop will not cut
		// into either. "SmileLoop" is never written to animationState by this class, so it counts
		// only when the animator itself is in that state.
		if(animationState.Equals("SmileStart") || animationState.Equals("SmileLoop") || animator.GetCurrentAnimatorStateInfo(0).IsName("SmileStart") || animator.GetCurrentAnimatorStateInfo(0).IsName("SmileLoop") || IsMiauLoop() || IsDogTongueLoop())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same steps as ForceSmileLoop, guarded by IsSmilingLoop. When loopSound is true the smile
	/// clip repeats until another Make* call resets voicePlayer.loop or stops the voice.
	/// </summary>
	public void MakeSmileLoop(float duration, bool needToPlaySound, bool loopSound)
	{
		if( ! IsSmilingLoop() )
		{
			animator.speed = smileAnimationSpeed;
			animationState = "SmileStart";
			animator.CrossFade("SmileStart", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.smile.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.smile.Length;
								lastSmileAnimation = lastSmileAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.smile[lastSmileAnimation], CharacterSounds.instance.smileDelay[lastSmileAnimation] );
								if(loopSound)
								{
									AudioPlayer.instance.voicePlayer.loop = true;
								}
								else
								{
									AudioPlayer.instance.voicePlayer.loop = false;
								}
								lastSmileAnimation++;
							}
						}
					}
				}
			}
		}
	}


	public bool IsDogTongueLoop()
	{
		// "DogTongueStart" is accepted here, but MakeDogTongueLoop writes and fades straight to
		// "DogTongue".
		if(animationState.Equals("DogTongueStart") || animationState.Equals("DogTongue") || animator.GetCurrentAnimatorStateInfo(0).IsName("DogTongueStart") || animator.GetCurrentAnimatorStateInfo(0).IsName("DogTongue") )
		{
			return true;
		}
		return false;
	}

	public void MakeDogTongueLoop(float duration, bool needToPlaySound, bool loopSound)
	{
		if( ! IsDogTongueLoop() )
		{
			animator.speed = dogTongueAnimationSpeed;
			animationState = "DogTongue";
			animator.CrossFade("DogTongue", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.dogTongue.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.dogTongue.Length;
								lastDogTongueAnimation = lastDogTongueAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.dogTongue[lastDogTongueAnimation], CharacterSounds.instance.dogTongueDelay[lastDogTongueAnimation] );
								if(loopSound)
								{
									AudioPlayer.instance.voicePlayer.loop = true;
								}
								else
								{
									AudioPlayer.instance.voicePlayer.loop = false;
								}
								lastDogTongueAnimation++;
							}
						}
					}
				}
			}
		}
	}

	public bool IsMiauLoop()
	{
		// True only for "Miau", either as the requested name or as the animator's current layer-0
		// state.
		if(animationState.Equals("Miau") || animationState.Equals("Miau") || animator.GetCurrentAnimatorStateInfo(0).IsName("Miau") || animator.GetCurrentAnimatorStateInfo(0).IsName("Miau") )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Neither "Miau" nor "DogTongue" is in Update's reset list, so once started these loops block
	/// their own Make* call, and MakeSmileLoop, until another state is requested.
	/// </summary>
	public void MakeMiauLoop(float duration, bool needToPlaySound, bool loopSound)
	{
		if( ! IsMiauLoop() )
		{
			animator.speed = miauAnimationSpeed;
			animationState = "Miau";
			animator.CrossFade("Miau", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.miau.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.miau.Length;
								lastMiauAnimation = lastMiauAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.miau[lastMiauAnimation], CharacterSounds.instance.miauDelay[lastMiauAnimation] );
								if(loopSound)
								{
									AudioPlayer.instance.voicePlayer.loop = true;
								}
								else
								{
									AudioPlayer.instance.voicePlayer.loop = false;
								}
								lastMiauAnimation++;
							}
						}
					}
				}
			}
		}
	}

//----------------------------------- THANK YOU
	public bool IsThanking()
	{
		if(animationState.Equals("ThankYou") || animator.GetCurrentAnimatorStateInfo(0).IsName("ThankYou"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unlike MakeThank this skips the IsThanking check, so it always restarts "ThankYou" and plays
	/// the next clip from the shared lastThankAnimation rotation.
	/// </summary>
	public void ForceThanking(float duration, bool needToPlaySound)
	{
		animator.speed = thankYouAnimationSpeed;
		animationState = "ThankYou";
		animator.CrossFade("ThankYou", duration);
		if(newSounds)
		{
			if(needToPlaySound)
			{
				if(AudioPlayer.instance != null)
				{
					if(CharacterSounds.instance != null)
					{
						if(CharacterSounds.instance.thankYou.Length > 0)
						{
							int usedAmount = CharacterSounds.instance.thankYou.Length;
							lastThankAnimation = lastThankAnimation % usedAmount;
							AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.thankYou[lastThankAnimation], CharacterSounds.instance.thankYouDelay[lastThankAnimation] );
							AudioPlayer.instance.voicePlayer.loop = false;
							lastThankAnimation++;
						}
					}						
				}
			}
		}
	}

	/// <summary>
	/// "ThankYou" is a one-shot in Update's list, so after the animator returns to idle by itself
	/// the name is reset and MakeThank can run again.
	/// </summary>
	public void MakeThank(float duration, bool needToPlaySound = true)
	{
		if( ! IsThanking() )
		{
			animator.speed = thankYouAnimationSpeed;
			animationState = "ThankYou";
			animator.CrossFade("ThankYou", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.thankYou.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.thankYou.Length;
								lastThankAnimation = lastThankAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.thankYou[lastThankAnimation], CharacterSounds.instance.thankYouDelay[lastThankAnimation] );
								AudioPlayer.instance.voicePlayer.loop = false;
								lastThankAnimation++;
							}
						}						
					}
				}
			}
		}
	}

//----------------------------------- LAUGH
	public bool IsLaughting()
	{
		if(animationState.Equals("Laugh") || animator.GetCurrentAnimatorStateInfo(0).IsName("Laugh"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// "Laugh" is reset by Update like the other one-shots, and the clip is played with looping
	/// off.
	/// </summary>
	public void MakeLaugh(float duration, bool needToPlaySound)
	{
		if( ! IsLaughting() )
		{
			animator.speed = laughAnimationSpeed;
			animationState = "Laugh";
			animator.CrossFade("Laugh", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.laugh.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.laugh.Length;
								lastLaughAnimation = lastLaughAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.laugh[lastLaughAnimation], CharacterSounds.instance.laughDelay[lastLaughAnimation] );
								AudioPlayer.instance.voicePlayer.loop = false;
								lastLaughAnimation++;
							}
						}						
					}
				}
			}
		}
	}

	public bool IsLaughtingLOOP()
	{
		// Separate from IsLaughting, so a running one-shot "Laugh" does not block starting the
		// loop, and a running loop does not block MakeLaugh.
		if( animationState.Equals("LaughLoop") || animationState.Equals("LaughLoopStart") || animator.GetCurrentAnimatorStateInfo(0).IsName("LaughLoop") || animator.GetCurrentAnimatorStateInfo(0).IsName("LaughLoopStart") )
		{
			return true;
		}
		return false;
	}

	public void MakeLaughLOOP(float duration, bool needToPlaySound)
	{
		if( ! IsLaughtingLOOP() )
		{
			animator.speed = laughAnimationSpeed;
			animationState = "LaughLoopStart";
			animator.CrossFade("LaughLoopStart", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.laugh.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.laugh.Length;
								lastLaughAnimation = lastLaughAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.laugh[lastLaughAnimation], CharacterSounds.instance.laughDelay[lastLaughAnimation] );
								// The voice always loops here, unlike the methods with a loopSound
								// argument; it repeats until something stops the voice or a later
								// Make* call resets the flag.
								AudioPlayer.instance.voicePlayer.loop = true;
								lastLaughAnimation++;
							}
						}
					}
				}
			}
		}
	}

//----------------------------------- AMAZED
	public bool IsAmazed()
	{
		// "Wow" and "Wow2" count as one amazed state, so neither variant can interrupt the other.
		if(animationState.Equals("Wow") || animator.GetCurrentAnimatorStateInfo(0).IsName("Wow") || animationState.Equals("Wow2") || animator.GetCurrentAnimatorStateInfo(0).IsName("Wow2"))
		{
			return true;
		}
		return false;
	}

	public void MakeAmazed(float duration, bool needToPlaySound = true)
	{
		if( ! IsAmazed() )
		{
			// Reduced to 0 or 1 first, so the counter never holds more than 2 between calls.
			lastAmazedAnimationGeneral = lastAmazedAnimationGeneral % 2;
			if(CharacterCreator.instance != null)
			{
				// Sitting always picks "Wow", and creation types 3 and 4 below do the same.
				if(CharacterCreator.instance.isSitting)
				{
					lastAmazedAnimationGeneral = 0;
				}
			}
			if(CharacterCreator.instance != null)
			{
				if(CharacterCreator.instance.whichToCreate == 3 || CharacterCreator.instance.whichToCreate == 4)
				{
					lastAmazedAnimationGeneral = 0;
				}
			}
			// Starting from 0 with no override, call one plays "Wow" and stores 1, call two plays
			// "Wow2" and stores 2, and call three reduces 2 to 0 and plays "Wow" again. After an
			// override forces 0, the stored value is 1, so the next call without an override plays
			// "Wow2".
			if(lastAmazedAnimationGeneral == 0)
			{
				animator.speed = amazedAnimationSpeed;
				animationState = "Wow";
				animator.CrossFade("Wow", duration);
				if(newSounds)
				{
					if(needToPlaySound)
					{
						if(AudioPlayer.instance != null)
						{
							if(CharacterSounds.instance != null)
							{
								if(CharacterSounds.instance.amazed.Length > 0)
								{
									int usedAmount = CharacterSounds.instance.amazed.Length;
									lastAmazedAnimation = lastAmazedAnimation % usedAmount;
									AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.amazed[lastAmazedAnimation], CharacterSounds.instance.amazedDelay[lastAmazedAnimation] );
									AudioPlayer.instance.voicePlayer.loop = false;
									lastAmazedAnimation++;
								}
							}						
						}
					}
				}
			}
			else
			{
				animator.speed = amazed2AnimationSpeed;
				animationState = "Wow2";
				animator.CrossFade("Wow2", duration);
				if(newSounds)
				{
					if(needToPlaySound)
					{
						if(AudioPlayer.instance != null)
						{
							if(CharacterSounds.instance != null)
							{
								if(CharacterSounds.instance.amazed2.Length > 0)
								{
									int usedAmount = CharacterSounds.instance.amazed2.Length;
									lastAmazed2Animation = lastAmazed2Animation % usedAmount;
									AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.amazed2[lastAmazed2Animation], CharacterSounds.instance.amazed2Delay[lastAmazed2Animation] );
									AudioPlayer.instance.voicePlayer.loop = false;
									lastAmazed2Animation++;
								}
							}						
						}
					}
				}
			}
			// Incremented after either branch, but only when a new amazed state was actually
			// started.
			lastAmazedAnimationGeneral++;
		}
	}

//----------------------------------- ANGRY
	public bool IsAngry()
	{
		if(animationState.Equals("Angry") || animator.GetCurrentAnimatorStateInfo(0).IsName("Angry"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// "Angry" is reset by Update once the animator is back in idle, and its clip plays with
	/// looping off.
	/// </summary>
	public void MakeAngry(float duration, bool needToPlaySound)
	{
		if( ! IsAngry() )
		{
			animator.speed = angryAnimationSpeed;
			animationState = "Angry";
			animator.CrossFade("Angry", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.angry.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.angry.Length;
								lastAngryAnimation = lastAngryAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.angry[lastAngryAnimation], CharacterSounds.instance.angryDelay[lastAngryAnimation] );
								AudioPlayer.instance.voicePlayer.loop = false;
								lastAngryAnimation++;
							}
						}						
					}
				}
			}
		}
	}

//----------------------------------- ShakingLOOP
	public bool IsShakingLOOP()
	{
		if( animationState.Equals("Shaking") || animator.GetCurrentAnimatorStateInfo(0).IsName("Shaking") )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The voice always loops. "Shaking" is not in Update's reset list, so the state and its sound
	/// last until another Make* call changes them.
	/// </summary>
	public void MakeShakingLOOP(float duration, bool needToPlaySound)
	{
		if( ! IsShakingLOOP() )
		{
			animator.speed = shakeAnimationSpeed;
			animationState = "Shaking";
			animator.CrossFade("Shaking", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.shaking.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.shaking.Length;
								lastShakeAnimation = lastShakeAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.shaking[lastShakeAnimation], CharacterSounds.instance.shakeDelay[lastShakeAnimation] );
								AudioPlayer.instance.voicePlayer.loop = true;
								lastShakeAnimation++;
							}
						}						
					}
				}
			}
		}
	}

//----------------------------------- WindBlowIntoFaceLOOP
	public bool IsWindBlowIntoFaceLOOP()
	{
		if( animationState.Equals("Wind") || animator.GetCurrentAnimatorStateInfo(0).IsName("Wind") )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same pattern as shaking: the voice loops, and "Wind" stays in animationState until another
	/// Make* call replaces it.
	/// </summary>
	public void MakeWindBlowIntoFaceLOOP(float duration, bool needToPlaySound)
	{
		if( ! IsWindBlowIntoFaceLOOP() )
		{
			animator.speed = windAnimationSpeed;
			animationState = "Wind";
			animator.CrossFade("Wind", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.windBlowIntoFace.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.windBlowIntoFace.Length;
								lastWindAnimation = lastWindAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.windBlowIntoFace[lastWindAnimation], CharacterSounds.instance.windDelay[lastWindAnimation] );
								AudioPlayer.instance.voicePlayer.loop = true;
								lastWindAnimation++;
							}
						}						
					}
				}
			}
		}
	}

//----------------------------------- BlowBubblesLOOP
	public bool IsBlowingAirBubblesLOOP()
	{
		if( animationState.Equals("Blow") || animator.GetCurrentAnimatorStateInfo(0).IsName("Blow") )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unlike shaking and wind, looping of the voice follows the loopSound argument;
	/// ForceAnimations passes false.
	/// </summary>
	public void MakeBlowAirBubblesLOOP(float duration, bool needToPlaySound, bool loopSound)
	{
		if( ! IsBlowingAirBubblesLOOP() )
		{
			animator.speed = blowAnimationSpeed;
			animationState = "Blow";
			animator.CrossFade("Blow", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.blowBubbles.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.blowBubbles.Length;
								lastBlowAnimation = lastBlowAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.blowBubbles[lastBlowAnimation], CharacterSounds.instance.blowDelay[lastBlowAnimation] );
								if(loopSound)
								{
									AudioPlayer.instance.voicePlayer.loop = true;
								}
								else
								{
									AudioPlayer.instance.voicePlayer.loop = false;
								}
								lastBlowAnimation++;
							}
						}
					}
				}
			}
		}
	}

//----------------------------------- TEETH BRUSH LOOP
	public bool IsTeethBrushingLOOP()
	{
		// Counts the whole begin, perform and end sequence by animator state, but by name only
		// begin and end, since "PerformTeethBrush" is never written to animationState here.
		// Because "EndTeethBrush" counts, MakeStartTeethBrushLOOP cannot restart brushing until
		// Update has reset the name after the animator returns to idle.
		if( animator.GetCurrentAnimatorStateInfo(0).IsName("BeginTeethBrush") || 
			animator.GetCurrentAnimatorStateInfo(0).IsName("PerformTeethBrush") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("EndTeethBrush") ||
			animationState.Equals("BeginTeethBrush") ||
			animationState.Equals("EndTeethBrush")
			)
		{
			return true;
		}
		return false;
	}

	public void MakeStartTeethBrushLOOP(float duration, bool needToPlaySound)
	{
		if( ! IsTeethBrushingLOOP() )
		{
			animator.speed = teethAnimationSpeed;
			animationState = "BeginTeethBrush";
			animator.CrossFade("BeginTeethBrush", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.teethBrushing.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.teethBrushing.Length;
								lastTeethAnimation = lastTeethAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.teethBrushing[lastTeethAnimation], CharacterSounds.instance.teethDelay[lastTeethAnimation] );
								// The brushing clip loops until MakeStopTeehtBrush or another call
								// stops the voice or changes the flag.
								AudioPlayer.instance.voicePlayer.loop = true;
								lastTeethAnimation++;
							}
						}						
					}
				}
			}
		}
	}

	/// <summary>
	/// Acts only while brushing, including while already ending, so a second call fades into
	/// "EndTeethBrush" again. The voice is stopped only when SceneSounds.instance also exists and
	/// needToDisableSound is true.
	/// </summary>
	public void MakeStopTeehtBrush(float duration, bool needToDisableSound)
	{
		if( IsTeethBrushingLOOP() )
		{
			animator.speed = teethAnimationSpeed;
			animationState = "EndTeethBrush";
			animator.CrossFade("EndTeethBrush", duration);
			if(AudioPlayer.instance != null)
			{
				if(SceneSounds.instance != null)
				{
					if(needToDisableSound)
					{
						if(AudioPlayer.instance.IsPlayingVoise())
						{
							AudioPlayer.instance.StopPlayingVoice();
							AudioPlayer.instance.voicePlayer.loop = false;
						}
					}						
				}
			}
		}
	}

//----------------------------------- BLINDED AND MOUTH SHUT LOOP
	public bool IsBlindedAndMouthShutedLOOP()
	{
		// Also counts the target of a running transition, so while the animator is already fading
		// into "ShutEyesAndMouth" no second cross-fade is started, even if animationState names
		// something else.
		if( animationState.Equals("ShutEyesAndMouth") || animator.GetCurrentAnimatorStateInfo(0).IsName("ShutEyesAndMouth") || animator.GetNextAnimatorStateInfo(0).IsName("ShutEyesAndMouth") )
		{
			return true;
		}
		return false;
	}

	public void MakeBlindAndMouthShutLOOP(float duration, bool needToPlaySound, bool loopSound = false)
	{
		if( ! IsBlindedAndMouthShutedLOOP() )
		{
			animator.speed = blindedAnimationSpeed;
			animationState = "ShutEyesAndMouth";
			animator.CrossFade("ShutEyesAndMouth", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.blindedNMouthShuted.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.blindedNMouthShuted.Length;
								lastBlindedAnimation = lastBlindedAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.blindedNMouthShuted[lastBlindedAnimation], CharacterSounds.instance.blindedDelay[lastBlindedAnimation] );
								if(loopSound)
								{
									AudioPlayer.instance.voicePlayer.loop = true;
								}
								else
								{
									AudioPlayer.instance.voicePlayer.loop = false;
								}
								lastBlindedAnimation++;
							}
						}						
					}
				}
			}
		}
	}

//----------------------------------- BLINDED AND MOUTH SHUT STRONG LOOP
	public bool IsBlindedAndMouthShutedStrongLoop()
	{
		// Checked apart from the weaker variant and without the next-state test, so the two can
		// replace each other.
		if( animationState.Equals("ShutEyesAndMouthStrong") || animator.GetCurrentAnimatorStateInfo(0).IsName("ShutEyesAndMouthStrong") )
		{
			return true;
		}
		return false;
	}

	public void MakeBlindAndMouthShutStrongLOOP(float duration, bool needToPlaySound, bool loopSound)
	{
		if( ! IsBlindedAndMouthShutedStrongLoop() )
		{
			animator.speed = blindedStrongAnimationSpeed;
			animationState = "ShutEyesAndMouthStrong";
			animator.CrossFade("ShutEyesAndMouthStrong", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.blindedNMouthShutedStrong.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.blindedNMouthShutedStrong.Length;
								lastBlindedStrongAnimation = lastBlindedStrongAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.blindedNMouthShutedStrong[lastBlindedStrongAnimation], CharacterSounds.instance.blindedStrongDelay[lastBlindedStrongAnimation] );
								if(loopSound)
								{
									AudioPlayer.instance.voicePlayer.loop = true;
								}
								else
								{
									AudioPlayer.instance.voicePlayer.loop = false;
								}
								lastBlindedStrongAnimation++;
							}
						}						
					}
				}
			}
		}
	}

//----------------------------------- Smelling

	public bool IsSmelling()
	{
		if(animationState.Equals("Smelling") || animator.GetCurrentAnimatorStateInfo(0).IsName("Smelling"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The smelling clip always loops, and "Smelling" is not in Update's reset list, so both last
	/// until another Make* call changes them.
	/// </summary>
	public void MakeSmell(float duration, bool needToPlaySound = true)
	{
		if( ! IsSmelling() )
		{
			animator.speed = smellAnimationSpeed;
			animationState = "Smelling";
			animator.CrossFade("Smelling", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.smelling.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.smelling.Length;
								lastSmellAnimation = lastSmellAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.smelling[lastSmellAnimation], CharacterSounds.instance.smellDelay[lastSmellAnimation] );
								AudioPlayer.instance.voicePlayer.loop = true;
								lastSmellAnimation++;
							}
						}						
					}
				}
			}
		}
	}

//----------------------------------- LeanForward
	public bool IsLeanForward()
	{
		if(animationState.Equals("LeanForward") || animator.GetCurrentAnimatorStateInfo(0).IsName("LeanForward"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sets no speed, so the fade plays at the rate of the last Make* call. AudioPlayer.instance is
	/// dereferenced without a null check, and the voice is stopped on every actual change whatever
	/// needToPlaySound holds.
	/// </summary>
	public void MakeLeanForward(float duration, bool needToPlaySound)
	{
		if( ! IsLeanForward() )
		{
			animationState = "LeanForward";
			animator.CrossFade("LeanForward", duration);
			AudioPlayer.instance.StopPlayingVoice();
			AudioPlayer.instance.voicePlayer.loop = false;
		}
	}

//----------------------------------- LeanBackwards
	public bool IsLeanBackwards()
	{
		// "LeanBackwards" is in Update's reset list, so unlike "LeanForward" its name returns to
		// "IdleAnimations" once the animator goes back to idle by itself.
		if(animationState.Equals("LeanBackwards") || animator.GetCurrentAnimatorStateInfo(0).IsName("LeanBackwards"))
		{
			return true;
		}
		return false;
	}

	public void MakeLeanBackwards(float duration, bool needToPlaySound)
	{
		if( ! IsLeanBackwards() )
		{
			animationState = "LeanBackwards";
			animator.CrossFade("LeanBackwards", duration);
			AudioPlayer.instance.StopPlayingVoice();
			AudioPlayer.instance.voicePlayer.loop = false;
		}
	}

//----------------------------------- PointToAss
	public bool IsPointingToAssLOOP()
	{
		if(animationState.Equals("PointToAss") || animator.GetCurrentAnimatorStateInfo(0).IsName("PointToAss"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same steps as the lean methods: no speed change, voice stopped, AudioPlayer.instance
	/// expected to exist; the name stays until another Make* call.
	/// </summary>
	public void MakePointToAssLOOP(float duration, bool needToPlaySound)
	{
		if( ! IsPointingToAssLOOP() )
		{
			animationState = "PointToAss";
			animator.CrossFade("PointToAss", duration);
			AudioPlayer.instance.StopPlayingVoice();
			AudioPlayer.instance.voicePlayer.loop = false;
		}
	}

//----------------------------------- PointToToilet
	public bool IsPointingToToiletLOOP()
	{
		// Same check as the others with the two tests in the opposite order, which does not change
		// the result.
		if(animator.GetCurrentAnimatorStateInfo(0).IsName("PointToToilet") || animationState.Equals("PointToToilet"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Works like MakePointToAssLOOP: no speed change, and the voice is always stopped when the
	/// state changes.
	/// </summary>
	public void MakePointToToiletLOOP(float duration, bool needToPlaySound)
	{
		if( ! IsPointingToToiletLOOP() )
		{
			animationState = "PointToToilet";
			animator.CrossFade("PointToToilet", duration);
			AudioPlayer.instance.StopPlayingVoice();
			AudioPlayer.instance.voicePlayer.loop = false;
		}
	}
	
//----------------------------------- Shit
	public bool IsShittingLOOP()
	{
		if(animationState.Equals("Shit") || animator.GetCurrentAnimatorStateInfo(0).IsName("Shit"))
		{
			return true;
		}
		return false;
	}

	public void MakeShitLOOP(float duration, bool needToPlaySound)
	{
		if( ! IsShittingLOOP() )
		{
			animator.speed = shitAnimationSpeed;
			animationState = "Shit";
			animator.CrossFade("Shit", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.shitting.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.shitting.Length;
								lastShitAnimation = lastShitAnimation % usedAmount;
								// Uses PlayOneShot with the clip's delay instead of
								// PlayForcedVoiceOneShot and leaves voicePlayer.loop as earlier
								// calls set it.
								AudioPlayer.instance.PlayOneShot( CharacterSounds.instance.shitting[lastShitAnimation], CharacterSounds.instance.shitDelay[lastShitAnimation] );
								lastShitAnimation++;
							}
						}						
					}
				}
			}
		}
	}

//----------------------------------- PEE
	public bool IsPeeingLOOP()
	{
		// Pee uses the same "Shit" animator state, so the two share one check.
		return IsShittingLOOP();
	}

	public void MakePeeLOOP(float duration, bool needToPlaySound)
	{
		// Uses the shit check and state, so pee and shit block each other; only the speed, the
		// clips and the rotation index differ, and the pee clip always loops.
		if( ! IsShittingLOOP() )
		{
			animator.speed = peeAnimationSpeed;
			animationState = "Shit";
			animator.CrossFade("Shit", duration);
			if(newSounds)
			{
				if(needToPlaySound)
				{
					if(AudioPlayer.instance != null)
					{
						if(CharacterSounds.instance != null)
						{
							if(CharacterSounds.instance.pee.Length > 0)
							{
								int usedAmount = CharacterSounds.instance.pee.Length;
								lastPeeAnimation = lastPeeAnimation % usedAmount;
								AudioPlayer.instance.PlayForcedVoiceOneShot( CharacterSounds.instance.pee[lastPeeAnimation], CharacterSounds.instance.peeDelay[lastPeeAnimation] );
								AudioPlayer.instance.voicePlayer.loop = true;
								lastPeeAnimation++;
							}
						}
					}
				}
			}
		}
	}

//----------------------------------- STOMACH BIG
	public bool IsStomachBig()
	{
		// Reads layer 1, so the stomach state is independent of animationState, the layer-0 Is*
		// checks and Update's reset.
		if(animator.GetCurrentAnimatorStateInfo(1).IsName("StomachBig"))
		{
			return true;
		}
		return false;
	}

	public void MakeStomachBig()
	{
		if( ! IsStomachBig() )
		{
			// Only sets the trigger; the controller on layer 1 decides the transition. During a
			// transition the current state is still the old one, so repeated calls can set the
			// trigger again.
			animator.SetTrigger("StomachBig");
		}
	}

//----------------------------------- STOMACH SMALL
	public bool IsStomachSmall()
	{
		if(animator.GetCurrentAnimatorStateInfo(1).IsName("StomachSmall"))
		{
			return true;
		}
		return false;
	}

	public void MakeStomachSmall()
	{
		if( ! IsStomachSmall() )
		{
			// Mirrors MakeStomachBig with the "StomachSmall" trigger on layer 1.
			animator.SetTrigger("StomachSmall");
		}
	}


	
}
