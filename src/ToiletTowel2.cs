/*
 * Makes a draggable towel that dries the character's wet spots, each a particle system whose
 * emission rate stands for how wet it is. During a drag, rays cast from two entry points find
 * which spots lie under the towel. Moving over those spots drives particles, a brushing sound, a
 * smile and the hair's drying state, and enough drag distance lowers their emission. Each frame,
 * Update checks whether the wettest spot has fallen to the dry threshold; if so, it clears all
 * spots once and marks body and hair dry in DressStates. Releasing the towel or holding it still
 * winds the sound, particles and smile back down.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ToiletTowel2 : Returnable2DObject, TouchableInterface {
	
	public Sprite inAirSprite;
	
	private Sprite onGroundSprite;
	public CharacterCreator characterCreator;
	
	
	public ParticleSystem brushingParticleEffect;
	private float startingEmmisionRate; 

    public float startZPosition;
   

    private Vector3 lastPosition;
	private Vector3 wetPlacePos;
    public List<GameObject> wetPlaces = new List<GameObject>();
	public GameObject entryObj;
	public GameObject entryObj2;
	 
	private bool wet = true;

	public float percentageToBeDry = 0.8f;
    public float maxDistanceToReachWetPlace = 1f;
    public float distanceAccumulationToLowerEmission = 1f;
    public float distanceAccumulated2;
    private List<GameObject> tmpWetPlaces = new List<GameObject>();
	
	public void Awake()
	{
		foreach (GameObject go in wetPlaces)
		{
			if(go.GetComponent<ParticleSystem>() != null)
			{
				// One baseline rate is kept for all spots: the last spot with a ParticleSystem
				// sets it, and IsDry divides every spot's rate by it.
				startingEmmisionRate = go.GetComponent<ParticleSystem>().emissionRate;
			}
		}
		brushingParticleEffect.enableEmission = false;
	}
	
	public override void Start ()
	{
		base.Start();
		// The sprite shown at start is remembered as the on-ground look.
		onGroundSprite = spriteRenderer.sprite;
		startZPosition = gameObject.transform.position.z;
	}
	
	
	public override void Update ()
	{
		base.Update();
		
		// The wet field makes SetDry run only once.
		if(IsDry() && wet)
		{
			SetDry();
		}
		
		// The ground sprite comes back only when the towel is not being dragged and sits exactly
		// at its start position.
		if(!isDraggingNow && Vector3.Distance(gameObject.transform.position, startPosition) <= 0f && spriteRenderer.sprite != onGroundSprite)
		{
			spriteRenderer.sprite = onGroundSprite;
		}
	}
	
	public bool IsDry()
	{
		float allEmissionRate = 0f;
		foreach (GameObject go in wetPlaces)
		{
			// The wettest spot decides IsDry; every spot here needs a ParticleSystem.
			allEmissionRate = Mathf.Max(allEmissionRate, go.GetComponent<ParticleSystem>().emissionRate/startingEmmisionRate);
		}
		// For example, a baseline of 10 with spots at 5 and 9 gives 0.9, which is above 0.8, so
		// the towel is still wet; once the wettest spot drops to 8 or below, it counts as dry.
		if(allEmissionRate > percentageToBeDry )
		{	
			return false;
		}
		return true;
	}
	
	
	public void SetDry()
	{
		foreach (GameObject go in wetPlaces)
		{
			if(go.GetComponent<ParticleSystem>())
			{
				go.GetComponent<ParticleSystem>().emissionRate = 0;
			}
		}
		wet = false;
		if(DressStates.instance != null)
		{
			DressStates.instance.dryBody = true;
			DressStates.instance.dryHairs = true;
		}

	
	}
	
	public override void MouseDown (Vector3 inputPosition)
	{
		base.MouseDown(inputPosition);

        if (ToiletSinkTap.instance != null && ToiletSinkTap.instance.opened)
        {
            ToiletSinkTap.instance.SetClose();
        }

        StartCoroutine(ChangeSpriteAfter(inAirSprite, 0f));
		// Picking up the towel also calls DriveOut on the doors.
		if(Doors.instance != null)
		{
			Doors.instance.DriveOut();
		}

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
		// This local only records whether a ray touched a spot in this step; the wet field used by
		// Update is not affected.
		bool wet = false;
		
		tmpWetPlaces.Clear();
		brushingParticleEffect.enableEmission = false;
		
		foreach (GameObject go in wetPlaces)
		{
			// Rays go from each entry point along the camera's forward direction, so they find the
			// colliders under that screen point.
			RaycastHit2D[] hits = Physics2D.RaycastAll(entryObj.transform.position, Camera.main.transform.forward);
			RaycastHit2D[] hits2 = Physics2D.RaycastAll(entryObj2.transform.position, Camera.main.transform.forward);
			
			foreach (RaycastHit2D raycastHit2D in hits)
			{
				if(raycastHit2D.collider.gameObject == go)
				{
					wet = true;
					// Each spot is listed once, even if both rays hit it.
					if(!tmpWetPlaces.Contains(go))
					{
						tmpWetPlaces.Add(go);
					}

					if(Vector3.Distance(lastPosition, gameObject.transform.position) > 0)
					{
						lowerEmissionRate = true;
					}
				
				}
			}
			foreach (RaycastHit2D raycastHit2D in hits2)
			{
				if(raycastHit2D.collider.gameObject == go)
				{
					wet = true;
					if(!tmpWetPlaces.Contains(go))
					{
						tmpWetPlaces.Add(go);
					}

					if(Vector3.Distance(lastPosition, gameObject.transform.position) > 0)
					{
						lowerEmissionRate = true;
					}
				
				}
			}
		}
       

		if(wet)
		{
			
			// Movement while over any spot builds up. Past distanceAccumulationToLowerEmission it
			// restarts at 0, and each touched spot gets one LowerEmission call, which needs an
			// EmissionDisabler on that spot.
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

		if(lowerEmissionRate)
		{
			brushingParticleEffect.enableEmission = true;
			// Coroutines started by name are stopped here, so a delayed idle or sound stop from an
			// earlier still step does not cut into the rubbing.
			StopCoroutine("EndAnimationAfter");
			StopCoroutine("StopBrushingSoundAfter");
				
			StartBrushingSound();
			// Rubbing with the towel dries the hair too (and musses it once combed).
			characterCreator.characterHairMorpher.currHairState = CharacterHairMorpher.HairState.DryingActive;
			
			if(CharacterAnimationManager.instance != null)
			{
				CharacterAnimationManager.instance.MakeSmileWithEyeScaleLoop(0.2f, true);
			}
		}
		else
		{
            // Started by name so that the moving branch above can stop it.
            StartCoroutine("EndAnimationAfter", 0.3f);
			StopBrushingSound(0.1f);
			characterCreator.characterHairMorpher.currHairState = CharacterHairMorpher.HairState.Drying;
		}


		lastPosition = gameObject.transform.position;
	}
	
	
	public override void MouseUp(Vector3 inputPosition)
	{
		base.MouseUp(inputPosition);
       
		brushingParticleEffect.enableEmission = false;
		StopBrushingSound(0.1f);
		// Dropping the towel puts the hair back into the passive drying state.
		characterCreator.characterHairMorpher.currHairState = CharacterHairMorpher.HairState.Drying;

		StartCoroutine("EndAnimationAfter", 0.3f);
		
	}
	
	private IEnumerator EndAnimationAfter(float time)
    {
        yield return new WaitForSeconds(time);

        if (CharacterAnimationManager.instance != null && CharacterAnimationManager.instance.IsSmilingLoop())
        {
            CharacterAnimationManager.instance.MakeIdle(0.2f, true);
        }

        yield return null;
    }

    public override void AfterDefaultSortingOrderAppliedAction ()
    {
        base.AfterDefaultSortingOrderAppliedAction ();
    }
}
