/*
 * Makes a draggable towel that dries hands. Picking it up closes an open sink tap and swaps in the
 * in-air sprite and collider, and dropping it swaps them back. Each drag step measures how far the
 * towel's two entry points are from each hand. As drag distance builds up, it wears down the
 * emission of hands that are close enough, and it drives a looping brushing sound and a smiling
 * animation. On release the towel reorders itself in front of a paired soap object, stops the loop
 * and returns the character to idle after a short delay.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ToiletTowel : Returnable2DObject, TouchableInterface
{
	public Sprite onGroundSprite;
	public Sprite inAirSprite;
	public GameObject onGroundCollider;
	public GameObject inAirCollider;
    public float startZPositionOffset = -0.01f;
    public float startZPosition;

    public float maxDistanceToReachWetPlace = 1f;
	/// <summary>
	/// Drag distance that must build up near a hand before each LowerEmission call.
	/// </summary>
	private float distanceAccumulationToLowerEmission = 2f;
    private Vector3 lastPosition;
	private Vector3 wetPlacePos;
	public GameObject entryObjNew;
	public GameObject entryObjNew2;
	private float distanceAccumulated2;
	
	public List<GameObject> hands;
	
	private List<GameObject> tmpWetPlaces = new List<GameObject>();

	private SoapCommon otherScript;
	public SpriteRenderer otherSpriteRenderer;
	
	public override void Start ()
	{
		base.Start();
		// Start depth used by ResortSortingOrderWithOtherObjects to layer the towel against the
		// soap.
		startZPosition = transform.position.z;
	}
	
	
	public override void Update ()
	{
		base.Update();
	}
	
	public override void OnEnable ()
	{
		base.OnEnable();
	}
	
	public override void OnEnableAction ()
	{
		base.OnEnableAction();
		// Each enable puts the towel back at its start pose.
		gameObject.transform.position = startPosition;
		gameObject.transform.rotation = startRotation;
	}
	
	public override void MouseDown (Vector3 inputPosition)
	{
		base.MouseDown(inputPosition);

        if (ToiletSinkTap.instance != null && ToiletSinkTap.instance.opened)
        {
            ToiletSinkTap.instance.SetClose();
        }
        
		StartCoroutine(ChangeSpriteAfter(inAirSprite, 0f));
		onGroundCollider.SetActive(false);
		inAirCollider.SetActive(true);

		// Baseline for the movement check in the first drag step.
		lastPosition = gameObject.transform.position;
	}
	
	 
	public override void MouseDrag (Vector3 inputPosition)
	{
		base.MouseDrag(inputPosition);
		
		DryWetPlaces();
       
		
		lastPosition = gameObject.transform.position;
	}
	
	private void DryWetPlaces()
	{
		bool lowerEmissionRate = false;
		bool nearHand = false;
		bool haveToSetIdle = true;
		
		
		tmpWetPlaces.Clear();
		foreach (GameObject hand in hands)
		{
			// The hand's depth is replaced, but the distances are taken as Vector2, so only x and
			// y count.
			wetPlacePos = new Vector3(hand.transform.position.x, hand.transform.position.y, entryObjNew.transform.position.z);
			// A hand within maxDistanceToReachWetPlace of either entry point is being dried in
			// this step.
			if (Vector2.Distance(entryObjNew.transform.position, wetPlacePos) <= maxDistanceToReachWetPlace ||
					Vector2.Distance(entryObjNew2.transform.position, wetPlacePos) <= maxDistanceToReachWetPlace) 
			{
				nearHand = true;
				tmpWetPlaces.Add(hand);
			}
		
			// A wider band keeps the character out of idle: four times the range for the first
			// entry point, and the plain range for the second. For example, with a range of 1, a
			// hand 3 units from entryObjNew stops the idle reset and, if the towel moved, starts
			// the brushing sound without drying the hand.
			if (Vector2.Distance(entryObjNew.transform.position, wetPlacePos) <= maxDistanceToReachWetPlace * 4 ||
					Vector2.Distance(entryObjNew2.transform.position, wetPlacePos) <= maxDistanceToReachWetPlace) 
			{
				haveToSetIdle = false;
				if (Vector3.Distance(lastPosition, gameObject.transform.position) > 0) 
				{
					lowerEmissionRate = true;
				}
			}
	    
        }

		if(nearHand)
		{
			// Movement counts toward drying only while a hand is close. Each time the sum passes 2
			// it restarts at 0, and every close hand gets one LowerEmission call, which needs an
			// EmissionDisabler on that hand.
			distanceAccumulated2 += Vector2.Distance(lastPosition, gameObject.transform.position);
			
			if(distanceAccumulated2 > distanceAccumulationToLowerEmission)
			{
				distanceAccumulated2 = 0;
				foreach(GameObject go in tmpWetPlaces)
				{
					go.GetComponent<EmissionDisabler>().LowerEmission();
				}
			}
		}
        
        if (haveToSetIdle && CharacterAnimationManager.instance != null && CharacterAnimationManager.instance.IsSmilingLoop())
        {
            CharacterAnimationManager.instance.MakeIdle(0.2f, true);
        }
        
        // The loop starts only if it isn't already the current clip, so repeated drag steps don't
        // restart it.
        if (AudioPlayer.instance != null && brushingSound != null 
				&& brushingSound != null)
        {
            if (lowerEmissionRate)
            {
                if (AudioPlayer.instance.sfxLoopingPlayer.clip != brushingSound)
                {
                    AudioPlayer.instance.PlaySfxLoop(brushingSound, 0f);
                    AudioPlayer.instance.sfxLoopingPlayer.loop = true;
                }

                if (CharacterAnimationManager.instance != null)
                {
                    CharacterAnimationManager.instance.MakeSmileWithEyeScaleLoop(0.2f, true);
                }
            }
            else
            {
                if (AudioPlayer.instance.sfxLoopingPlayer.clip == brushingSound)
                {
                    AudioPlayer.instance.StopPlayingSfxLoop();
                    AudioPlayer.instance.sfxLoopingPlayer.loop = false;
                }
            }
        }

		lastPosition = gameObject.transform.position;
	}
	
	
	public override void MouseUp(Vector3 inputPosition)
	{
		base.MouseUp(inputPosition);
		
		StartCoroutine(ChangeSpriteAfter(onGroundSprite, 0f));
		onGroundCollider.SetActive(true);
		inAirCollider.SetActive(false);

		// Sorting and depth are settled on drop so that the towel lies on top of the soap.
		ResortSortingOrderWithOtherObjects();
		
		{
			if (AudioPlayer.instance != null && brushingSound != null && brushingSound != null && AudioPlayer.instance.sfxLoopingPlayer.clip == brushingSound)
			{
				AudioPlayer.instance.StopPlayingSfxLoop();
                AudioPlayer.instance.sfxLoopingPlayer.loop = false;
            }
		}
		
		// Idle comes after 0.3 s, and only if the smile loop is still on.
		StartCoroutine(EndAnimationAfter(0.3f));
		
	}
	
	private IEnumerator EndAnimationAfter(float time)
    {
        yield return new WaitForSeconds(time);

        if ( CharacterAnimationManager.instance != null && CharacterAnimationManager.instance.IsSmilingLoop())
        {
            CharacterAnimationManager.instance.MakeIdle(0.2f, true);
        }

       yield return null;
    }

    private void ResortSortingOrderWithOtherObjects()
	{
		// The other renderer's object must carry SoapCommon, whose start depth is read below.
		otherScript = otherSpriteRenderer.gameObject.GetComponent<SoapCommon>();

		spriteRenderer.sortingOrder = defaultSortingOrder;
		
		// If the soap draws at or above the towel, both are reset so the towel is one order
		// higher; for example, a default of 5 gives the soap 5 and the towel 6.
		if(otherSpriteRenderer.sortingOrder >= spriteRenderer.sortingOrder)
		{
			otherSpriteRenderer.sortingOrder = defaultSortingOrder;
			spriteRenderer.sortingOrder = defaultSortingOrder + 1;
		}
		
		// When the soap started at or behind the towel's depth, the soap moves to the towel's
		// start z and the towel to that z plus the offset, for example 0 and -0.01, so the towel
		// sits slightly in front.
		if(otherScript.startZPosition >= startZPosition)
		{
			Vector3 newPosition = otherScript.gameObject.transform.position;
			newPosition.z = startZPosition;
			otherScript.transform.position = newPosition;
			newPosition = gameObject.transform.position;
			newPosition.z = startZPosition + startZPositionOffset;
			gameObject.transform.position = newPosition;
		}
	}
}
