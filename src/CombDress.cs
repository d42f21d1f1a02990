/*
 * Draggable comb that stays hidden until DressStates reports both body and hair dry, then pops
 * into view after appearDelayTime. While it is dragged, each pointer position goes to the
 * character's hair morpher, offset to the comb's entry point; the comb plays a brushing sound
 * while it moves over the character and keeps the character smiling while it is near. On release
 * the morpher is told the comb was let go. If the hair is Tidy, needThankYou is set, and the next
 * Update marks hairCombed and schedules a single thank-you.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class CombDress : Returnable2DObject, TouchableInterface
{
	public float apearSpeed = 0.05f;
	protected float normalReturnMultiplayer;
	private float maxEmotionReachDistance = 6;
	private bool needThankYou;
	private bool needToApear;
	public GameObject touchObj;
	private bool apeared;
	public float appearDelayTime;
	public float apearTime;
	public GameObject entryObj;
	private Vector3 lastPosition;

	public override void Start ()
	{
		base.Start ();
		// Keeps the inspector value so MouseDown can restore it after ApearAfter halves it.
		normalReturnMultiplayer = returnMultiplyer;
		// Shrinks x and y to 0.05 and keeps z, so the comb starts almost invisible until
		// ApearAfter tweens it up to onGroundScale.
		gameObject.transform.localScale = new Vector3(0.05f,0.05f,gameObject.transform.localScale.z);
	}
	
	public override void Update ()
	{
		base.Update();

		// Runs at most once per hairCombed reset, because the body sets hairCombed to true;
		// needThankYou comes from MouseUp.
		if (CharacterCreator.instance != null && DressStates.instance != null && 
			CharacterAnimationManager.instance != null && 
		    needThankYou && CharacterCreator.instance.characterHairMorpher.currHairState == CharacterHairMorpher.HairState.Tidy && !DressStates.instance.hairCombed) 
		{
			DressStates.instance.hairCombed = true;
			StartCoroutine(ThankYouAfter(0.3f));
		}
		
		CheckIfNeedToApear();
		Apear();
	}
	
	private IEnumerator ThankYouAfter(float time)
	{
		yield return new WaitForSeconds(time);

		if (CharacterAnimationManager.instance != null)
		{
			CharacterAnimationManager.instance.MakeThank(0.2f,true);
		}
		yield return null;
	}

 
	private IEnumerator ApearAfter(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		if (!touchObj.activeInHierarchy)
		{
			touchObj.SetActive(true);
		}

		if (!shadowObj.activeInHierarchy)
		{
			shadowObj.SetActive(true);
		}

		if (!spriteRenderer.enabled)
		{
			spriteRenderer.enabled = true;
		}

		// Halved only for the appear animation; the next MouseDown puts back the value captured in
		// Start.
		returnMultiplyer = returnMultiplyer / 2;
		returnTimer = 0;
		playedSoundOnFullBack = false;
		lerpEnd = false;
		// Lifts the comb 2 units and records that as the hand position, then runs MouseUp so the
		// release handling starts from the raised point.
		gameObject.transform.position = gameObject.transform.position+new Vector3(0,2,0);
		lastPositionOnHand = gameObject.transform.position;
		MouseUp(inputPosition);
		HOTween.To(gameObject.transform,apearTime,new TweenParms().Prop("localScale",onGroundScale).Ease(EaseType.EaseOutBack));
	}
 
	/// <summary>
	/// Latches needToApear once both dry flags are true; until then it keeps the shadow switched
	/// off.
	/// </summary>
	private void CheckIfNeedToApear()
	{
		if (DressStates.instance != null)
		{
			if (!needToApear)
			{
				if (DressStates.instance.dryHairs && DressStates.instance.dryBody)
				{
					needToApear = true;
				}
				else if (shadowObj.activeInHierarchy)
				{
					shadowObj.SetActive(false);
				}
			}
		}
	}
 
	private void Apear()
	{
		// apeared makes sure ApearAfter is started only once, even though Update calls this every
		// frame.
		if (needToApear && !apeared)
		{
			apeared = true;

			StartCoroutine(ApearAfter(appearDelayTime));
		}
	}
	
	public override void MouseDown(Vector3 inputPosition)
	{
		if (returnMultiplyer != normalReturnMultiplayer)
		{
			returnMultiplyer = normalReturnMultiplayer;
		}
		base.MouseDown(inputPosition);
		
		if (SkinDyes.instance != null)
		{
			SkinDyes.instance.TellToDie();
		}

		x = inputPosition.x;
		y = inputPosition.y;
		oldX = x;
		oldY = y;
		if (CharacterCreator.instance != null)
		{
			if (CharacterCreator.instance.characterHairMorpher.isHairDry)
			{
				if (CharacterCreator.instance.characterHairMorpher.currHairState == CharacterHairMorpher.HairState.Drying && CharacterCreator.instance.characterHairMorpher.currHairState != CharacterHairMorpher.HairState.None)
				{
					CharacterCreator.instance.characterHairMorpher.currHairState = CharacterHairMorpher.HairState.Brushing;
				}
			}
			if (CharacterCreator.instance.characterHairMorpher.isHairDry)
			{
				// The offset is the entry point's position relative to the comb plus the drag
				// offsets, so the morpher works at the comb's teeth rather than at its pivot.
				CharacterCreator.instance.characterHairMorpher.CombPickedUp(inputPosition,entryObj.transform.position-gameObject.transform.position+new Vector3(xOffsetOnMouseDrag,yOffsetOnMouseDrag,0));
			}
			else if (CharacterAnimationManager.instance != null)
			{
				CharacterAnimationManager.instance.MakeAngry(0.2f,true);
			}
		}
		if (Doors.instance != null)
		{
			Doors.instance.DriveOut();
		}

		lastPosition = gameObject.transform.position;
	}

	public override void MouseDrag(Vector3 inputPosition)
	{
		base.MouseDrag(inputPosition);
		if (CharacterCreator.instance != null && CharacterCreator.instance.characterHairMorpher.isHairDry)
		{
			CharacterCreator.instance.characterHairMorpher.CombMouseOver(inputPosition,entryObj.transform.position-gameObject.transform.position+new Vector3(xOffsetOnMouseDrag,yOffsetOnMouseDrag,0));
		}
		
		if (CharacterPlaces.instance != null && CharacterPlaces.instance.characterHairMorpher != null)
		{
			bool movingCombOnCharacter = false;
			// Casts from the entry point along the camera's forward axis to find what lies under
			// the comb's teeth.
			RaycastHit2D[] raycastHits = Physics2D.RaycastAll(entryObj.transform.position,Camera.main.transform.forward);
		
			bool closeToBodyDistance = false;
			foreach (RaycastHit2D raycastHit in raycastHits)
			{
				if (raycastHit.collider.gameObject == CharacterPlaces.instance.characterHairMorpher.gameObject)
				{
					// Counts as brushing only if the comb moved since the previous drag call;
					// lastPosition is refreshed at the end of each MouseDown and MouseDrag.
					if (Vector3.Distance(lastPosition,gameObject.transform.position) > 0)
					{
						movingCombOnCharacter = true;
					}
					// Within 6 world units of the morpher's transform counts as close enough for
					// the smile loop.
					if (Vector2.Distance(entryObj.transform.position,raycastHit.collider.gameObject.transform.position) <= maxEmotionReachDistance)
					{
						closeToBodyDistance = true;
					}
				}
			}


			if (movingCombOnCharacter)
			{
				StopCoroutine("StopBrushingSoundAfter");
				StartBrushingSound();
			}
			else
			{
				StopBrushingSound(0.1f);
			}


			if (closeToBodyDistance)
			{
				if (CharacterAnimationManager.instance != null)
				{
					CharacterAnimationManager.instance.MakeSmileWithEyeScaleLoop(0.2f,true,false);
				}
			}
			else
			{
				if (CharacterAnimationManager.instance != null && CharacterAnimationManager.instance.IsSmilingLoop())
				{
					CharacterAnimationManager.instance.MakeIdle(0.2f,false);
				}
			}
		}

		lastPosition = gameObject.transform.position;
	}
	
	public override void MouseUp(Vector3 inputPosition)
	{
		base.MouseUp(inputPosition);
		if (CharacterCreator.instance != null)
		{
			CharacterCreator.instance.characterHairMorpher.CombReleased();
		}
		StopBrushingSound(0.1f);

		// The else branch covers hair that is not yet tidy or a thank-you that is already pending,
		// and only ends a smile loop 0.3 s later.
		if (CharacterCreator.instance != null && CharacterCreator.instance.characterHairMorpher.currHairState == CharacterHairMorpher.HairState.Tidy && !needThankYou)
		{
			needThankYou = true;
		}
		else
		{
			StartCoroutine(EndAnimationAfter(0.3f));
		}
	}

	private IEnumerator EndAnimationAfter(float time)
	{
		yield return new WaitForSeconds(time);

		if (CharacterAnimationManager.instance != null && CharacterAnimationManager.instance.IsSmilingLoop())
		{
			CharacterAnimationManager.instance.MakeIdle(0.2f,true);
		}
		yield return null;
	}
}
