/*
 * A shower head that sprays while held. Pressing sets needToShower and tells ToyFollow that
 * another item was picked up. Releasing clears it, returns blinded or tongue animations to idle
 * and tells ToyFollow the item was put down. Each Update switches the water particles and a
 * looping shower sound from needToShower and forces the start rotation back. When the shower is
 * not running, Update moves the character's reactions on one step per frame.
 */
using UnityEngine;

public class Shower : MovableObject2D, TouchableInterface {

	public AudioClip showerRunning;
	public GameObject water;
	public bool needToShower;
	bool animationForHairClean;

	private bool firstUpdate = true;
	public override void Start()
	{
		base.Start();
		// The water particles draw with sorting order 10.
		water.GetComponent<Renderer>().sortingOrder=10;
	}

	private float waterDropsTimer;

	public override void Update()
	{
		base.Update();

		if (this.firstUpdate)
		{
			this.firstUpdate = false;

			if (this.showerRunning == null)
			{
				Debug.LogWarning("No Sound");
			}
		}

		if (needToShower)
		{
			water.GetComponent<ParticleSystem>().enableEmission=true;
			if (AudioPlayer.instance != null && showerRunning != null)
			{
				// Comparing the looping player's clip keeps the sound from restarting every frame,
				// and the stop branch acts only when this shower's clip is the one looping.
				if (AudioPlayer.instance.sfxLoopingPlayer.clip != showerRunning)
				{
					AudioPlayer.instance.PlaySfxLoop(showerRunning, 0.0f);
					AudioPlayer.instance.sfxLoopingPlayer.loop = true;
				}
			}
		}
		else
		{
			water.GetComponent<ParticleSystem>().enableEmission=false;

			if (AudioPlayer.instance != null && showerRunning != null)
			{
				if (AudioPlayer.instance.sfxLoopingPlayer.clip == showerRunning)
				{
					AudioPlayer.instance.StopPlayingSfxLoop();
					AudioPlayer.instance.sfxLoopingPlayer.loop = false;
				}
			}
		}

		// Reapplied every frame, so the shower never keeps a tilt.
		this.transform.rotation=startRotation;


		if (CharacterCreator.instance!=null && BathStates.instance != null && CharacterAnimationManager.instance != null)
		{
			if (!needToShower)
			{
				// These checks form an else chain, so marking the hair wet and the thanks both
				// wait until the blinded or tongue animation has ended. The blinded animation ends
				// only when nothing is held.
				if (((CharacterAnimationManager.instance.IsBlindedAndMouthShutedLOOP() && !InAirChecker.instance.isSomethingInAirNow) || CharacterAnimationManager.instance.IsDogTongueLoop()))
				{
					CharacterAnimationManager.instance.MakeIdle(0.2f, true);
				}
				else
					if (CharacterCreator.instance.characterHairMorpher.currHairState == CharacterHairMorpher.HairState.Wet && !BathStates.instance.hairWet)
				{
						BathStates.instance.hairWet = true;
				}
				else
					if (BathStates.instance.hairClean && !animationForHairClean)
				{
						// Never reset, so the thanks for clean hair plays once per shower object.
						animationForHairClean=true;
					if (CharacterAnimationManager.instance !=null)
					{
						CharacterAnimationManager.instance.MakeThank(0.2f, true);
					}
				}
			}
		}
	}

	public override void MouseDown(Vector3 inputPosition)
	{
		base.MouseDown (inputPosition);

		if (ToyFollow.instance != null)
		{
			ToyFollow.instance.OtherItemPickedUp(this.gameObject);
		}

		needToShower=true;
		InAirChecker.instance.isSomethingInAirNow = true;
	}

	public override void MouseUp(Vector3 inputPosition)
	{
		base.MouseUp(inputPosition);
		needToShower=false;

		InAirChecker.instance.isSomethingInAirNow = false;

		if (CharacterAnimationManager.instance !=null)
		{
			if ((CharacterAnimationManager.instance.IsBlindedAndMouthShutedLOOP() || CharacterAnimationManager.instance.IsDogTongueLoop()))
			{
				CharacterAnimationManager.instance.MakeIdle(0.2f, true);
			}
		}

		if (ToyFollow.instance != null)
		{
			ToyFollow.instance.OtherItemPutDown(this.gameObject);
		}
	}

	public override void MouseDrag(Vector3 inputPosition)
	{
		base.MouseDrag(inputPosition);
	}
}
