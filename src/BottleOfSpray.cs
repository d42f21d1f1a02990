/*
 * Implements a draggable spray bottle, built on Gravity2DObject, that sprays particles while held,
 * stays out of a circular sink zone, and reports spraying to the toilet state and the character.
 * MouseDown moves the bottle and its three collider objects to the in-air layer and spawns two
 * particle objects under it. MouseDrag moves it through OnSinkZone, adds frame time to the main
 * bottle's spray timer in the Paper state, loops the aerosol sound and asks the character to
 * smell. MouseUp picks the layers by shelf overlap, lets the particles run out and stops the
 * sound. Update sets the spray flag once enough time has built up, and it returns the character to
 * smile or idle when no bottle in the group is held.
 */
using UnityEngine;
using System.Collections.Generic;

public class BottleOfSpray : Gravity2DObject, TouchableInterface {
	public AudioClip aerosolSound;

	public GameObject entryObject;
	public List<GameObject> targetObjects;

	/// <summary>
	/// Collider rotation captured in Start; RotateColliderInAir adds it to the bottle's own
	/// rotation while the bottle is above yToRotateCollider.
	/// </summary>
	Vector3 initialColliderRotation;
	public GameObject shelfCollider;

	public int onShelfSortingOrder = -1;

	/// <summary>
	/// Only the bottle with mainSpray set turns the timer into CurrentToiletState.spray; other
	/// bottles add their drag time to mainSprayBottle.toSprayTimer.
	/// </summary>
	public bool mainSpray;
	public BottleOfSpray mainSprayBottle;
	public float toSprayTime;
	public float toSprayTimer;

	/// <summary>
	/// Makes the smile request happen at most once; nothing in this class clears it again.
	/// </summary>
	private bool smiledAlready;

	public BottleOfSpray[] otherBottles;

	public GameObject rotateColliderObject;
	public GameObject collider1;
	public GameObject collider2;
	public float yToRotateCollider;
	public float yToChange;
	private GameObject spray;
	private GameObject sprayBig;
	public GameObject sprayParticlesPrefab;
	public GameObject sprayParticlesPrefabBig;
	public GameObject sprayEntry;
	Quaternion sprayRotationQ;
	public Vector3 sprayRotation;
	public int spraySortingOrder;

	public GameObject sinkCenterObj;
	public float sinkDiameter;

	public RoomBorders roomBorders;

	public GameObject shelf;

	/// <summary>
	/// Set by PlaceOnMiddleOfShelf when the bottle is released overlapping the shelf; while it is
	/// true, CheckIfStillIntersectsWithObject keeps checking and clears it once the overlap ends.
	/// </summary>
	bool inAirOnCollisionIgnore;
		
	public override void Start()
	{
		base.Start ();
		if (aerosolSound == null) {
			Debug.LogWarning ("No Sound");
		}

		// Converts the Euler angles set in the inspector once, so each MouseDown can spawn
		// particles with a ready quaternion.
		sprayRotationQ.eulerAngles = sprayRotation;

		initialColliderRotation = rotateColliderObject.transform.rotation.eulerAngles;
	}

	public override void OnCollisionEnter2D(Collision2D coll)
	{
		base.OnCollisionEnter2D (coll);

		// Landing on the shelf collider switches to the shelf sorting order; Update switches back
		// to inAirSortingOrder once the bottle falls below yToChange.
		if (coll.gameObject == shelfCollider) {
			spriteRenderer.sortingOrder = onShelfSortingOrder;
		}
	}

	public override void Update()
	{
		bool needToSmile = false;

		base.Update ();
		RotateColliderInAir ();
		if(spriteRenderer.sortingOrder == onShelfSortingOrder)
		{
			if (gameObject.transform.position.y < yToChange) {
				spriteRenderer.sortingOrder = inAirSortingOrder;
			}
		}

		if (mainSpray) {
			// The timer only grows during drags, but the flag is raised only on a frame with no
			// active touch, so spraying counts after release.
			if (!InAirChecker.instance.isTouchingSomethingNow) {
				if (toSprayTimer >= toSprayTime) {
					CurrentToiletState.instance.spray = true;
					if (CharacterAnimationManager.instance != null && !smiledAlready)
                    {
						needToSmile = true;
						smiledAlready = true;
                    }
				}

			}
		}

        //check on getting in need to be
        CheckIfStillIntersectsWithObject(inAirLayerNumber, onGroundLayerNumber);

		//ray casting test
		RaycastHit2D[] hits = Physics2D.RaycastAll(entryObject.transform.position, Camera.main.transform.forward);
		if(targetObjects.Count > 0)
		{
		foreach (RaycastHit2D hit in hits) {
			foreach (GameObject go in targetObjects) {
				if (hit.collider.gameObject == go) {
				}
			}
		}
	}
		// Character reactions here wait until no bottle in the group is held; a pending smile wins
		// over idle, and idle is skipped while the character is thanking.
		if (CharacterAnimationManager.instance != null && CharacterAnimationManager.instance.IsSmelling () && !IsInUseAnyBottles ()) {
			if (needToSmile) {
				CharacterAnimationManager.instance.MakeSmile (0.2f, true);
			} 
			else if (!CharacterAnimationManager.instance.IsThanking ()) {
				CharacterAnimationManager.instance.MakeIdle (0.2f, true);
			}
		}
	}

	/// <summary>
	/// True if this bottle or any bottle in otherBottles is being dragged; with an empty array only
	/// this bottle counts.
	/// </summary>
	bool IsInUseAnyBottles()
	{
		if (isDraggingNow) {
			return true;
		}
		foreach (BottleOfSpray bottle in otherBottles) {
			if (bottle.isDraggingNow) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// While the released bottle still overlaps the shelf renderer it stays on the in-air layer;
	/// once it clears, all four objects go to the ground layer and the flag drops, so the check
	/// stops running.
	/// </summary>
	void CheckIfStillIntersectsWithObject(int inAirLayerNumber, int onGroundLayerNumber)
	{
		if (inAirOnCollisionIgnore) {
			if (GetComponent<Renderer> ().bounds.Intersects (shelf.GetComponent<Renderer> ().bounds)) {
				ChangeLayer (gameObject, inAirLayerNumber);
				ChangeLayer (collider1, inAirLayerNumber);
				ChangeLayer (collider2, inAirLayerNumber);
				ChangeLayer (rotateColliderObject, inAirLayerNumber);
				inAirOnCollisionIgnore = true;
			} else {
				ChangeLayer (gameObject, onGroundLayerNumber);
				ChangeLayer (collider1, onGroundLayerNumber);
				ChangeLayer (collider2, onGroundLayerNumber);
				ChangeLayer (rotateColliderObject, onGroundLayerNumber);
				inAirOnCollisionIgnore = false;
			}
		}
	}

	void RotateColliderInAir()
	{
		// Above the height the collider follows the bottle plus the captured offset, below it
		// matches the bottle; e.g. bottle z 30 and offset z 90 give 120 above and 30 below.
		if (gameObject.transform.position.y > yToRotateCollider) {
			Quaternion tmpQ = rotateColliderObject.transform.rotation;
			tmpQ.eulerAngles = gameObject.transform.rotation.eulerAngles + initialColliderRotation;
			rotateColliderObject.transform.rotation = tmpQ;
		} else {
			Quaternion tmpQ = rotateColliderObject.transform.rotation;
			tmpQ.eulerAngles = gameObject.transform.rotation.eulerAngles + new Vector3(0, 0, 0);
			rotateColliderObject.transform.rotation = tmpQ;
		}

	}

	/// <summary>
	/// When not dragged, picks the shelf order at or above yToChange and the default order below
	/// it, writing only when the value differs.
	/// </summary>
	void ChangeSortingOrderInAir()
	{
		if (!isDraggingNow) {
			if (gameObject.transform.position.y >= yToChange) {
				if (spriteRenderer.sortingOrder != onShelfSortingOrder) {
					spriteRenderer.sortingOrder = onShelfSortingOrder;
				}
			} else {
				if (spriteRenderer.sortingOrder != defaultSortingOrder) {
					spriteRenderer.sortingOrder = defaultSortingOrder;
				}
			}
		}
	}

	public override void MouseDown(Vector3 inputPosition)
	{
		base.MouseDown (inputPosition);
		// All four objects change layer together so the held bottle and its colliders collide as
		// one in-air body.
		ChangeLayer (gameObject, inAirLayerNumber);
		ChangeLayer (collider1, inAirLayerNumber);
		ChangeLayer (collider2, inAirLayerNumber);
		ChangeLayer (rotateColliderObject, inAirLayerNumber);

		//instantiate spray
		spray = Instantiate (sprayParticlesPrefab, sprayEntry.transform.position, sprayRotationQ);
		// Parenting makes the particles follow the bottle; the reference is kept so
		// DestroySprayParticles can end them on release.
		spray.transform.parent = gameObject.transform;
		spray.GetComponent<Renderer>().sortingOrder = spraySortingOrder;
		//bigger
		sprayBig = Instantiate (sprayParticlesPrefabBig, sprayEntry.transform.position, sprayRotationQ);
		sprayBig.transform.parent = gameObject.transform;
		sprayBig.GetComponent<Renderer>().sortingOrder = spraySortingOrder;

		if (CharacterAnimationManager.instance != null) {
			// Only these poses are interrupted by leaning backwards; any other animation is left
			// running.
			if (CharacterAnimationManager.instance.IsLeanForward () || CharacterAnimationManager.instance.IsPointingToAssLOOP () || CharacterAnimationManager.instance.IsPointingToToiletLOOP () || CharacterAnimationManager.instance.IsLaughtingLOOP () || CharacterAnimationManager.instance.IsLeanBackwards ()) {
				CharacterAnimationManager.instance.MakeLeanBackwards (0.2f, true);
			}
		}
	}

	public void MouseDrag(Vector3 inputPosition) {
		
		base.MouseDrag (inputPosition);
		// base.MouseDrag fills tmpPosition from the input, then OnSinkZone pushes it out of the
		// sink circle before it is applied.
		tmpPosition = OnSinkZone (tmpPosition);
		gameObject.transform.position = tmpPosition;

		// Each drag frame in the Paper state adds its frame time, so with toSprayTime 2 about two
		// seconds of spraying in total, spread over any number of drags, are needed.
		if ((CurrentToiletState.instance.state == CurrentToiletState.stateEnum.Paper) && (mainSprayBottle != null)) {
			mainSprayBottle.toSprayTimer += Time.deltaTime;
		}

		if (AudioPlayer.instance != null) {
			// Comparing the current clip keeps the sound from restarting every drag frame; looping
			// is switched on after PlaySfx starts it.
			if ((aerosolSound != null) && (AudioPlayer.instance.sfxPlayer.clip != aerosolSound)) {
				AudioPlayer.instance.PlaySfx (aerosolSound);
				AudioPlayer.instance.sfxPlayer.loop = true;
			}
		}

		if (CharacterAnimationManager.instance != null) {
			if (!CharacterAnimationManager.instance.IsAngry () && !CharacterAnimationManager.instance.IsShittingLOOP ()) {
				CharacterAnimationManager.instance.MakeSmell (0.2f, true);
			}
		}
	}

	/// <summary>
	/// Treats sinkDiameter as a radius around the sink center, with z taken from the bottle. A
	/// point inside is moved to the circle edge along the line from the center; e.g. center (0,0),
	/// sinkDiameter 2, input (0.5,0) gives (2,0).
	/// </summary>
	Vector3 OnSinkZone(Vector3 tmpPosition){
		Vector3 ret;
		if (Vector3.Distance (new Vector3 (sinkCenterObj.transform.position.x, sinkCenterObj.transform.position.y, gameObject.transform.position.z), tmpPosition) >= sinkDiameter) {
			ret = tmpPosition;
		} else {
			//find vector from center of the circle to new cordinates
			ret = new Vector3(tmpPosition.x, tmpPosition.y, sinkCenterObj.transform.position.z) - sinkCenterObj.transform.position;
			//at this moment it doesn't matter what is z
			ret = sinkCenterObj.transform.position - sinkDiameter*new Vector3(ret.normalized.x * -1f, ret.normalized.y * -1f, ret.normalized.z);
			// The projected point's z came from the sink, so the bottle's own depth is restored.
			ret.z = gameObject.transform.position.z;

			// If the edge point lies left of the left border's inner face (position plus half the
			// box width), x is clamped there and y is moved to the top of the circle.
			if (ret.x < roomBorders.leftBorder.transform.position.x + roomBorders.leftBorder.GetComponent<BoxCollider2D>().size.x / 2f) {
				ret.x = roomBorders.leftBorder.transform.position.x + roomBorders.leftBorder.GetComponent<BoxCollider2D>().size.x / 2f;
				ret.y = sinkCenterObj.transform.position.y + sinkDiameter;
			}
			// Checked after the left border, so when both apply this one decides: the bottle goes
			// to the circle's right edge, at the bottom border's inner face.
			if (ret.y < roomBorders.bottomBorder.transform.position.y + roomBorders.bottomBorder.GetComponent<BoxCollider2D>().size.y / 2f) {
				ret.x = sinkCenterObj.transform.position.x + sinkDiameter;
				ret.y = roomBorders.bottomBorder.transform.position.y + roomBorders.bottomBorder.GetComponent<BoxCollider2D>().size.y / 2f;
			}
		}
		return ret;
	}

	public void MouseUp(Vector3 inputPosition)
	{
		base.MouseUp (inputPosition);
		PlaceOnMiddleOfShelf ();
		DestroySprayParticles();

		if (AudioPlayer.instance != null) {
			// The sound is stopped only if the aerosol clip is still the one playing, so a
			// different effect started meanwhile is not cut off.
			if ((aerosolSound != null) && (AudioPlayer.instance.sfxPlayer.clip == aerosolSound)) {
				AudioPlayer.instance.StopPlayingSfx ();
			}
		}

		if (CharacterAnimationManager.instance != null) {
			if (CharacterAnimationManager.instance.IsSmelling () && !IsInUseAnyBottles ()) { 
				CharacterAnimationManager.instance.MakeIdle (0.2f, true);
			}
		}
	}

	void PlaceOnMiddleOfShelf(){
		if (GetComponent<Renderer> ().bounds.Intersects (shelf.GetComponent<Renderer> ().bounds)) {
			ChangeLayer (gameObject, inAirLayerNumber);
			ChangeLayer (collider1, inAirLayerNumber);
			ChangeLayer (collider2, inAirLayerNumber);
			ChangeLayer (rotateColliderObject, inAirLayerNumber);
			inAirOnCollisionIgnore = true;
		} else {
			ChangeLayer (gameObject, onGroundLayerNumber);
			ChangeLayer (collider1, onGroundLayerNumber);
			ChangeLayer (collider2, onGroundLayerNumber);
			ChangeLayer (rotateColliderObject, onGroundLayerNumber);
			inAirOnCollisionIgnore = false;
		}
	}

	/// <summary>
	/// Turns off looping and destroys each spray object after its particle lifetime, so particles
	/// already emitted can fade out; the checks skip objects that are missing or have no
	/// ParticleSystem.
	/// </summary>
	void DestroySprayParticles()
	{
		if(spray && spray.GetComponent<ParticleSystem>()){
			ParticleSystem pS = spray.GetComponent<ParticleSystem> ();
			pS.loop = false;
			Destroy (spray, pS.startLifetime);
		}

		if(sprayBig && sprayBig.GetComponent<ParticleSystem>()){
			ParticleSystem pS = sprayBig.GetComponent<ParticleSystem> ();
			pS.loop = false;
			Destroy (sprayBig, pS.startLifetime);
		}
	}

	public override void OnEnable()
	{
		base.OnEnable ();
	}

	public override void OnEnableAction()
	{
		base.OnEnableAction ();
		// Whenever the base class runs its enable action, the bottle returns to the start pose
		// stored by the base class.
		gameObject.transform.position = startPosition;
		gameObject.transform.rotation = startRotation;
	}
}
