/*
 * Drives a draggable bath toy. It rises into view on start, and while dragged it loops its
 * animation, particles and action sound. On release it falls under restored gravity to a computed
 * water line, where it floats, rocks, may splash and emits ripples. A release below the allowed
 * band, or a floating toy whose lowest point sinks too deep, removes it from the shared toy
 * tracker and destroys it later; the drowning case also tweens it down first. Each frame, Update
 * runs physics, drowning, landing, destruction and ripple steps in that order, and sprite sorting
 * orders switch between an air set and a water set.
 */
using System;
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class Toy : Gravity2DObject, TouchableInterface, SortingOrderLowestPos {
	public AudioClip inActionSound;
	public AudioClip waterSplash;
	public ParticleSystem toyParticles;
	public ParticleSystem ripples;
	public ParticleSystem splashParticles;
	public Animation toyAnimation;
	public int toyType;
	private bool isActive = false;
	private int timeRand;

	public float showUpYOnStart = 1f;
	private float startGravityScale;

	/// <summary>
	/// Serves both as the sink tween duration and as the delay before isActive is cleared.
	/// </summary>
	private float drownTime = 2f;
	public float drownYAmount = -3.5f;
	public bool needToDrown = false;
	public GameObject spriteParent;
	private Vector3 lastPosition;
	public bool inWater = false;
	private bool needToFallInWater = false;
	public GameObject touchObj;

	/// <summary>
	/// Water band for a released toy. Landing heights are clamped to minY..maxY, a release below
	/// minY destroys the toy, and a floating toy whose lowest point reaches minYToBeginDrown
	/// drowns.
	/// </summary>
	private float toFallInWaterY = 0;
	private float minY = -7f;
	private float maxY = 2.3f;
	private float minYToBeginDrown = -7.3f;

	/// <summary>
	/// Armed when the toy is dragged or released above maxY and cleared on every grab; when armed,
	/// the landing plays a splash scaled by fall height.
	/// </summary>
	private bool needToSplash = false;
	private bool needFallAndDestroy = false;
	public SpriteRenderer[] toySpriteRenderers;
	/// <summary>
	/// Indexed in parallel with toySpriteRenderers, so both order arrays must be at least as long
	/// as the renderer array.
	/// </summary>
	public int[] inAirSortingOrders;
	public int[] inWaterSortingOrders;

	public bool needToPlayWithLoop = true;

	public bool newToy = true;

	#region AddedForChild
	public GameObject _lowestPositionGameObject;
	public Vector3 LowestPosition
	{
		get
		{
			return _lowestPositionGameObject.transform.position;
		}
	}

	#endregion

	// Use this for initialization
	void Awake() {
		if (toyParticles != null) {
			toyParticles.enableEmission = false;
		}

		if (toyAnimation != null) {
			toyAnimation.Stop();
		}
	}


	void OnEnable() {
		if (toyAnimation != null) {
			toyAnimation.Stop();
		}
	}

	public override void Start() {
		// Restores onGroundZOrder after the base Start, so any value the base assigns there is
		// discarded and the field's own value is kept.
		float holdDefaultZ = onGroundZOrder;
		base.Start();
		onGroundZOrder = holdDefaultZ;


		// Integer phase offset from 0 to 19 (upper bound excluded) for the in-water rocking, so
		// several toys do not sway in step.
		timeRand = UnityEngine.Random.Range(0, 20);
		startGravityScale = GetComponent<Rigidbody2D>().gravityScale;
		// Gravity stays off until the first release, when CalculateFallInWaterY restores the saved
		// scale.
		GetComponent<Rigidbody2D>().gravityScale = 0;

		if (waterSplash == null)
		{
		    Debug.LogWarning("No Sound");
		}

		if (toyParticles != null) {
			toyParticles.enableEmission = false;
		}

		if (toyAnimation != null) {
			toyAnimation.Stop();
		}

		// Tweens to y = showUpYOnStart in local space, so the toy pops up relative to its parent.
		HOTween.To(gameObject.transform, 0.4f,
			new TweenParms().Prop("localPosition", new Vector3(0, showUpYOnStart, 0)).
				Ease(EaseType.EaseOutBack));
	}

	public override void Update() {
		base.Update();
		PhysicsInWater();
		DoDrowning();
		FallInWater();
		FallAndDestroy();
		Ripples();
	}

	private void PhysicsInWater() {
		if (inWater == true) {
			// The rotation is overwritten before Rotate, so the tilt does not accumulate; it
			// swings between -5 and 5 degrees at 5 radians per second plus the phase.
			objectWithSprite.transform.rotation = new Quaternion();
			objectWithSprite.transform.Rotate(0, 0,
				Mathf.Sin(timeRand + Time.realtimeSinceStartup * 5) * 5);
		}
	}

	private void Ripples() {
		if (ripples != null) {
			if (isActive == true) {
				if (isDraggingNow == true) {
					// A dragged toy inside the band and not armed for a splash emits 5 ripples per
					// second; a floating toy emits 2, and everything else emits 0.
					if ((gameObject.transform.position.y > minY) &&
						(gameObject.transform.position.y < maxY)
					    && needToSplash == false) {
						ripples.emissionRate = 5;
					} else {
						if (inWater == true) {
							ripples.emissionRate = 2;
						} else {
							ripples.emissionRate = 0;
						}
					}
				} else {
					if (inWater == true) {
						ripples.emissionRate = 2;
					} else {
						ripples.emissionRate = 0;
					}
				}
			} else {
				ripples.emissionRate = 0;
			}
		}
	}

	private void MakeSplash() {
		if (AudioPlayer.instance != null && waterSplash != null) {
			AudioPlayer.instance.PlayOneShot(waterSplash);
		}

		// The splash is placed at the ripple emitter's x and y, half a unit in front of the toy in
		// z.
		ParticleSystem splash = Instantiate<ParticleSystem>( splashParticles, new Vector3( ripples.gameObject.transform.position.x, ripples.gameObject.transform.position.y, gameObject.transform.position.z-0.5f ), Quaternion.Euler( new Vector3( -79, -180f, -180f)));
		// Splash strength grows with fall height. Dropping from y 4 to y 1 gives (3 + 3) / 8 =
		// 0.75, which scales start speed and lifetime; a 5 unit fall gives exactly 1.
		float fallenPosTempY = lastPosition.y - gameObject.transform.position.y;
		fallenPosTempY += 3f;
		fallenPosTempY /= 8f;

		splash.startSpeed *= fallenPosTempY;
		splash.startLifetime *= fallenPosTempY;

		splash.Emit(20);


		// The splash object is removed one second after its burst.
		Destroy(splash.gameObject, 1);
	}


	private void DoDrowning() {
		// Velocity is zeroed before drowning so physics does not fight the sink tween.
		// SetDrown switches touchObj off, so a sinking toy starts drowning only once.
		if (LowestPosition.y <= minYToBeginDrown && inWater == true && touchObj.activeSelf)	{
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
		    SetDrown();
		}
		if (needToDrown == true)
		{
			needToDrown = false;
		    // Sinks only the sprite parent, so the root transform that DoDrowning checks stays
		    // put.
		    HOTween.To(spriteParent.transform, drownTime,
		        new TweenParms().Prop("localPosition", new Vector3(0, drownYAmount, 0)).
		            Ease(EaseType.EaseInStrong));
		    // Clearing isActive after the sink turns ripple emission off.
		    StartCoroutine(Deactivate(drownTime));
		}
	}

	IEnumerator Deactivate(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
        isActive = false;
    }

	private void FallInWater() {
		if (inWater == false) {
			// Landing needs physics running and a prior release that set needToFallInWater; the
			// toy falls until its y reaches the computed water line.
			if (GetComponent<Rigidbody2D>().isKinematic == false) {
				if (needToFallInWater == true) {
					if (gameObject.transform.position.y <= toFallInWaterY) {
						inWater = true;
						tmpPosition = gameObject.transform.position;
						tmpPosition.z = onGroundZOrder;
					    gameObject.transform.position = tmpPosition;
						needToFallInWater = false;
						// Zeroing gravity and velocity makes the toy rest at that height instead
						// of falling further.
						GetComponent<Rigidbody2D>().gravityScale = 0;
						GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
						InWaterSortingOrder();

				        if (needToSplash == true)
						{
							MakeSplash();
						}
				        if (SortDragableObjects.instance != null)
				        {
				            // Lets the shared sorter reorder toys now that this one sits in the
				            // water.
				            SortDragableObjects.instance.ReorderToys(gameObject);
				        }
					}
				}
			}
		}
	}

	public override void MouseDown(Vector3 inputPosition) {
		base.MouseDown(inputPosition);
		// Registers this toy with the shared tracker so it can be picked as the main dragging toy
		// for sound and emotion.
		ToyFollow.instance.RegisterForMainToy(gameObject);

		// Every grab resets the splash and water state, so each throw is judged from scratch.
		needToSplash = false;
		tmpPosition = gameObject.transform.position;
		tmpPosition.z = inAirZOrder;
	    gameObject.transform.position = tmpPosition;

		// Only the first grab wakes the body from kinematic mode; later grabs leave it as is.
		if (isActive == false) {
			isActive = true;
			GetComponent<Rigidbody2D>().isKinematic = false;
		}

		if (InAirChecker.instance != null) {
			InAirChecker.instance.isSomethingInAirNow = true;
		}

		toFallInWaterY = 1000; //if i will drop water in any place it will splash
		needToFallInWater = false;
		inWater = false;

		if (toyParticles != null) {
			toyParticles.enableEmission = true;
		}

		if (toyAnimation != null) {
			toyAnimation.wrapMode = WrapMode.Loop;
			toyAnimation.Play();
		}
		// Set here and cleared in MouseUp for the duration of the drag.
		ToyFollow.instance.mouseBusy = true;
		InAirSortingOrder();

	}



	/// <summary>
	/// Plays the action sound only for the main dragging toy; it is reached through
	/// AnimationParticle's animation hook.
	/// </summary>
	public void PlayNowSoundIfMain() {
		if (ToyFollow.instance.FindMainDraggingToy() == gameObject) {
			AudioPlayer.instance.PlayOneShot2(inActionSound);
		}
	}
	public override void MouseDrag(Vector3 inputPosition) {
		base.MouseDrag(inputPosition);
		if (inWater == true && needToSplash == false) {
			ripples.emissionRate = 5;
		}

		// Rising above maxY while dragged arms the splash and records the height from which the
		// fall is measured.
		if (gameObject.transform.position.y > maxY) {
			needToSplash = true;
			lastPosition = gameObject.transform.position;
		}

		if (ToyFollow.instance != null) {
			if (needToPlayWithLoop) {
				if (ToyFollow.instance.FindMainDraggingToy() == this.gameObject) {
					if (AudioPlayer.instance != null && inActionSound != null) {
						// The loop is assigned only when missing, so calling this on every drag
						// frame does not restart the sound.
						if (AudioPlayer.instance.sfxLoopingPlayer2.clip != inActionSound) {
							AudioPlayer.instance.sfxLoopingPlayer2.clip = inActionSound;
							AudioPlayer.instance.PlaySfxLoop2(inActionSound);
						}
					}

				}
			}

			ToyFollow.instance.ApplyToyEmotion(this);
		}
	}

	public override void MouseUp(Vector3 inputPosition) {
		base.MouseUp(inputPosition);
		if (InAirChecker.instance != null) {
			InAirChecker.instance.isSomethingInAirNow = false;
		}

		if (newToy) {
			newToy = false;
		}
		// Restores gravity and picks either a landing line or destruction from the release height.
		CalculateFallInWaterY();
		if (toyParticles != null) {
			toyParticles.enableEmission = false;
		}

		if (toyAnimation != null) {
			toyAnimation.wrapMode = WrapMode.Once;
		}

		ToyFollow.instance.mouseBusy = false;

		if (ToyFollow.instance != null) {
			if (ToyFollow.instance.FindMainDraggingToy() == this.gameObject) {
				if (AudioPlayer.instance != null && inActionSound != null) {
					if (AudioPlayer.instance.sfxLoopingPlayer2.clip == inActionSound) {
						if (AudioPlayer.instance.sfxLoopingPlayer2.isPlaying) {
							AudioPlayer.instance.StopPlayingSfxLoop2();
						}
					}
				}
			}
		}
		// Stops the emotion and removes the toy from the main list 0.3 seconds after release.
		StartCoroutine(MakeStopCharAnimationAfter(0.3f));
	}

	IEnumerator MakeStopCharAnimationAfter(float time)
    {
        yield return new WaitForSeconds(time);
        if ( ToyFollow.instance != null )
	    {
	        ToyFollow.instance.StopToyEmotion(this);
	    }


	    ToyFollow.instance.DeleteFromMainToysList(this.gameObject);
	    yield return null;
	}

	public void SetDrown() {
		if ( ToyFollow.instance != null )
		{
		    ToyFollow.instance.DeleteOneToy(gameObject);
		}

	    needToDrown = true;
		// Turning touchObj off keeps DoDrowning from calling this again and stops further input.
		touchObj.SetActive(false);

		// Destruction waits for toyParticles' start lifetime, independent of the drownTime sink
		// tween.
		StartCoroutine( DestroyAfter(toyParticles.startLifetime) );
	}

	public void WaterForce(Vector3 collisionPos) {
		if (inWater == true) {
			// Pushes a floating toy down with a force of 30 for each shower particle hit reported
			// by the water collision handler.
			GetComponent<Rigidbody2D>().AddForce(Vector2.up * -30f);
		}
	}

	/// <summary>
	/// Released at y 1 with the splash armed, 1 lies in -7..2.3, so the line becomes 1 - 2 = -1 and
	/// the toy visibly drops. Unarmed at y 3, the splash is armed and the toy lands at 2.3. Unarmed
	/// at y 1, the line is 1 and the toy lands at once.
	/// </summary>
	private void CalculateFallInWaterY() {
		GetComponent<Rigidbody2D>().gravityScale = startGravityScale;
		if (gameObject.transform.position.y < minY) {
			needToFallInWater = false;
			needFallAndDestroy = true;
		} else {
			needToFallInWater = true;
			needFallAndDestroy = false;
			toFallInWaterY = gameObject.transform.position.y;
			if (needToSplash == true) {
				// Re-records the fall start at the release point, overriding the height stored
				// during the drag.
				lastPosition = gameObject.transform.position;
				if (toFallInWaterY > maxY) {
					toFallInWaterY = maxY;
				} else if (toFallInWaterY < minY) {
					toFallInWaterY = minY;
				} else {
					toFallInWaterY = toFallInWaterY - 2;
				}
			}
			else
			{
				if (toFallInWaterY > maxY)
				{
					needToSplash = true;
					lastPosition = gameObject.transform.position;
					toFallInWaterY = maxY; //so i can reuse needToSplash logic
				}
				if (toFallInWaterY < minY)
				{
					toFallInWaterY = minY;
				}
			}
		}
	}

	/// <summary>
	/// Handles a release below minY: the toy leaves the tracker immediately and is destroyed
	/// without a sink tween.
	/// </summary>
	private void FallAndDestroy() {
		if (needFallAndDestroy == true) {
			needFallAndDestroy = false;
			if ( ToyFollow.instance != null )
			{
			    ToyFollow.instance.DeleteOneToy(gameObject);
			}
			StartCoroutine( DestroyAfter(toyParticles.startLifetime) );
		}
	}

	private IEnumerator DestroyAfter(float time) {
		yield return new WaitForSeconds(time);
		if ( SortDragableObjects.instance != null )
		{
		    // Drops the toy from the sorter's list before destroying it, so the sorter does not
		    // keep a destroyed object.
		    SortDragableObjects.instance.RemoveFromReorderList(this.gameObject);
		}

	    Destroy(this.gameObject);
		yield return null;
	}

	#region#InAir//AddedForChild

	/// <summary>
	/// Empty overrides: this toy sets sorting through InWaterSortingOrder and InAirSortingOrder
	/// below.
	/// </summary>
	protected override void SetDefaultSortingOrder()
    {
    }

	protected override void ApplyDefaultSortingOrder()
	{
	}

	protected override void ApplyInAirSortingOrder()
	{
	}

	void InWaterSortingOrder()
	{
		// Applies each renderer's water order, writing only those that differ, then moves the toy
		// to the on-ground depth.
		for (int i = 0; i < toySpriteRenderers.Length; i++)
		{
			if (toySpriteRenderers[i].sortingOrder != inWaterSortingOrders[i])
			{
				toySpriteRenderers[i].sortingOrder = inWaterSortingOrders[i];
			}
		}

		tmpPosition = gameObject.transform.position;
		tmpPosition.z = onGroundZOrder;
		gameObject.transform.position = tmpPosition;
	}

	void InAirSortingOrder()
	{
		// Applies each renderer's air order, writing only those that differ, then moves the toy to
		// the in-air depth.
		for (int i = 0; i < toySpriteRenderers.Length; i++)
		{
			if (toySpriteRenderers[i].sortingOrder != inAirSortingOrders[i])
			{
				toySpriteRenderers[i].sortingOrder = inAirSortingOrders[i];
			}
		}

		tmpPosition = gameObject.transform.position;
		tmpPosition.z = inAirZOrder;
		gameObject.transform.position = tmpPosition;
	}
    #endregion
}
