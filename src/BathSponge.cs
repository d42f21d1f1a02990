/*
 * A draggable sponge that cleans the character's feet and shows foam while rubbing. Each drag step
 * clears its flags, runs the inherited wipe check against dirtyFootPlaces, and the two wipe-action
 * overrides set needToLaught and needToActivateMousse for that step. A foot hit fades a dirty foot
 * one level, turns on particles and makes the character laugh. Update shows or hides the foam
 * animation and keeps the brushing sound running only while the sponge is moving. Once every foot
 * is clean and the sponge is not held, the character thanks once. Releasing stops particles and
 * sound and ends a looping laugh after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BathSponge : Returnable2DObject, TouchableInterface {

	public GameObject spongeAnimationObj;

	public GameObject entryObj;
	public Sprite idleSpongeSprite;
	public Sprite inAirSpongeSprite;
	public ParticleSystem brushingParticleEffect;
	public bool needToShowMousse;
	public List<GameObject> dirtyFootPlaces;
	public List<GameObject> areasForMousse;

	/// <summary>
	/// Saved on press and at the end of each Update; comparing it with the current position tells
	/// whether the sponge moved since then.
	/// </summary>
	Vector3 lastPosition;

	bool needToLaught;
	private float timerOfLaugh=0.0f;

	bool needToActivateMousse;

	#region implemented abstract members of Returnable2DObject



	public override void Start ()
	{
		base.Start();
		brushingParticleEffect.enableEmission=false;
	}

	public override void Update ()
	{
		base.Update ();

		// Runs once: legsClean is set right after. It also waits until the sponge is let go.
		if (!BathStates.instance.legsClean && CheckIfLegsIsClean() && !BathStates.instance.legsClean && !isDraggingNow)
		{
			if (CharacterAnimationManager.instance !=null)
			{
				CharacterAnimationManager.instance.MakeThank(0.2f, true);
			}
		
			BathStates.instance.legsClean=true;
		}

		ShowMousse ();

		lastPosition = this.gameObject.transform.position;
	}

	void ShowMousse()
	{
		bool needToShowBrushing =false;
		if (isDraggingNow)
		{
			if (needToActivateMousse)
			{
				if (!spongeAnimationObj.activeInHierarchy && needToShowMousse)
				{
					spongeAnimationObj.SetActive(true);
				}
				needToShowBrushing=true;
			}
			else
			{ 
				if (spongeAnimationObj.activeInHierarchy && needToShowMousse)
				{
					spongeAnimationObj.SetActive(false);
				}
			}
		}
		else
		{
			if (spongeAnimationObj.activeInHierarchy)
			{
				spongeAnimationObj.SetActive(false);
			}
		}

		if (needToShowBrushing)
		{
			// Any movement cancels a pending delayed stop and keeps the sound going; standing
			// still calls StopBrushingSound with 0.1.
			if ((Vector3.Distance(lastPosition, this.gameObject.transform.position)>0f))
			{
				StopCoroutine("StopBrushingSoundAfter");
				StartBrushingSound();
			}
			else
			{
				StopBrushingSound(0.1f);
			}
		}
		else
		{
			StopBrushingSound(0.1f);
		}

	}

	bool CheckIfLegsIsClean()
	{
		bool allClean=true;
		// An empty list counts as clean.
		for (int i=0; dirtyFootPlaces.Count>i; i++)
		{
			if (!dirtyFootPlaces[i].GetComponent<Feet>().clean)
			{
				allClean=false;
			}
		}
		return allClean;
	}

	public override void MouseDown (Vector3 inputPosition)
	{
		needToLaught = false;
		base.MouseDown (inputPosition);

		InAirChecker.instance.isSomethingInAirNow = true;

		lastPosition = this.gameObject.transform.position;
	}

	public override void MouseDrag (Vector3 inputPosition)
	{
		base.MouseDrag (inputPosition);
		// Cleared before the wipe check so they describe only this drag step.
		brushingParticleEffect.enableEmission=false;
		needToActivateMousse=false;
		needToLaught = false;

		CheckWipe(entryObj, dirtyFootPlaces);

		if (needToLaught)
		{
			timerOfLaugh = 0.0f;
			if (CharacterAnimationManager.instance !=null)
			{
				CharacterAnimationManager.instance.MakeLaughLOOP(0.2f, true);
			} 

		}
		else
		{
			// This timer advances only in drag steps with no foot contact; after 1.5 seconds of
			// them, a looping laugh is turned back to idle.
			timerOfLaugh+=Time.deltaTime;
			if (timerOfLaugh>1.5f)
			{
				timerOfLaugh = 0.0f;
				if (CharacterAnimationManager.instance !=null)
				{
					if ( CharacterAnimationManager.instance.IsLaughtingLOOP())
					{
						CharacterAnimationManager.instance.MakeIdle(0.2f, true);
					}

				}
			}
		}

	}

	public override void CheckWipe (GameObject entryObject, List<GameObject> targetObjects)
	{
		base.CheckWipe (entryObject, targetObjects);
	}

	public override void CheckWipeAction (GameObject targetObject)
	{
		base.CheckWipeAction (targetObject);
	
		// Any foot hit sets the laugh flag, but only a dirty foot fades and emits particles.
		if (targetObject.GetComponent<Feet>())
		{
			if (!targetObject.GetComponent<Feet>().clean)
			{
				brushingParticleEffect.enableEmission=true;
				targetObject.GetComponent<Feet>().FadeOneLevel();
			}

			needToLaught=true;
		}
	}

	public override void RayWipeAction (RaycastHit2D ray)
	{
		base.RayWipeAction (ray);
		if (ray.collider != null)
		{
			foreach (GameObject go in areasForMousse)
			{
				if (ray.collider.gameObject==go)
				{
					needToActivateMousse =true;
				}
			}
		}
	}

	public override void MouseUp (Vector3 inputPosition)
	{
		base.MouseUp (inputPosition);
		brushingParticleEffect.enableEmission=false;
		needToActivateMousse = false;

		InAirChecker.instance.isSomethingInAirNow = false;

		StopBrushingSound(0.1f);

		// A short delay lets the laugh play on briefly after release.
		StartCoroutine(MakeStopLaughAfter(0.3f));
	}

	IEnumerator MakeStopLaughAfter(float time)
	{
		yield return new WaitForSeconds(time);

		if (CharacterAnimationManager.instance !=null)
		{
			if ( CharacterAnimationManager.instance.IsLaughtingLOOP())
			{
				CharacterAnimationManager.instance.MakeIdle(0.2f, true);
			}
			
		}

		yield return null;
	}


	#endregion

}
