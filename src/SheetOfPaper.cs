/*
 * A toilet-paper sheet first glides and spins from where it spawns to a resting spot, then can be
 * picked up, dragged across a target to wipe it, and dropped. Each frame Update runs that intro,
 * the scaling and smoothed following from Gravity2DObject, the wipe check while dragging, and a
 * downward ray that locks the sheet on one trigger and destroys it on another. MouseDown and
 * MouseUp do nothing until the intro ends; they switch the sheet between kinematic dragging and
 * falling, and ask CharacterAnimationManager for reactions. The owning ToiletPaperRoll sets the
 * scene references and lists the sheet, and Fall removes it from that list before destroying it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SheetOfPaper : Gravity2DObject, TouchableInterface {

	/// <summary>
	/// When false, MouseDown no longer starts dragging and Update stops wipe checks. Fall clears it
	/// when the sheet lands on triggerToLock, and the destroyer acts only on sheets in that state.
	/// </summary>
	public bool isEnabledControl = true;
	public AudioClip firstPickUpSound;
	public AudioClip toiletPaperUsedSound;
	public AudioClip toiletPaperFall;
	public ParticleSystem brushingParticleEffect;

	public GameObject paperHolder;
	/// <summary>
	/// Start adds targetToClean to this list, so it holds whatever the roll assigned before Start
	/// ran; CheckWipe and RayWipeAction take the list form.
	/// </summary>
	private List<GameObject> targetToCleanList = new List<GameObject>();
	public GameObject targetToClean;
	public GameObject triggerToLock;
	public GameObject paperDestroyer;

	public int startingSortingOrder;

	public GameObject shelf;
	private Animator animator;

	public Vector3 startAfterPartialCompleteRotation;
	public bool initialCompleted;
	public bool partialInitialCompleted;
	public Vector3 startAfterInitialPosition;
	public Vector3 startAfterPartialComplete;
	public float initialMoveSpeed;
	public float zPosition;
	public float rotationSpeed;
	/// <summary>
	/// Degrees turned per frame during the second intro phase, not scaled by frame time.
	/// </summary>
	public float rotationAngle=1.0f;
	public float afterInitialSpeed;

	public bool firstTake;

	public int gravityScale=3;
	public int sortingOrderInToilet=-3;

	public GameObject sinkCenterObj;
	public float sinkDiameter;
	public RoomBorders roomBorders;

	/// <summary>
	/// Set when a drop ends overlapping the shelf; while set, Update keeps the sheet on the in-air
	/// layer until the bounds stop overlapping.
	/// </summary>
	private bool inAirOnCollisionIgnore;

	/// <summary>
	/// Lets RayWipeAction tell whether the sheet moved since its last call, so the brushing sound
	/// starts only on real motion.
	/// </summary>
	private Vector3 lastPosition;

	public override void Start () {
		base.Start ();
		// Particles stay off until a drag passes over the target.
		brushingParticleEffect.enableEmission = false;

		// With no dedicated first-pick-up clip, the first take reuses the normal pick-up clip.
		if(firstPickUpSound==null)
		{
			if (pickUpItemSound != null) {
				firstPickUpSound=pickUpItemSound;
			}
		}
		if(toiletPaperUsedSound==null)
		{
			Debug.LogWarning("No Sound");
		}
		if(toiletPaperFall==null)
		{
			Debug.LogWarning("No Sound");
		}
		animator=gameObject.GetComponent<Animator>();
		// Copying the current z into both intro targets keeps MoveTowards from moving in z, so the
		// x/y equality checks in InitialMoving can succeed.
		startAfterInitialPosition.z=gameObject.transform.position.z;
		startAfterPartialComplete.z=gameObject.transform.position.z;
		targetToCleanList.Add (targetToClean);
		spriteRenderer.sortingOrder = startingSortingOrder;
	}
	public override void Update ()
	{
		base.Update ();

		// Current input is read before the helpers run and stored as old values at the end, so the
		// next frame sees this frame's input as the previous one.
		x=inputPosition.x;
		y=inputPosition.y;
		InitialMoving ();
		Scale ();
		PositionScaleSmoothly ();

		if (isDraggingNow&&isEnabledControl) {
				CheckWipe(this.gameObject,targetToCleanList);
		}
		Fall (this.gameObject);
		// After a drop onto the shelf, overlap is rechecked every frame until the sheet has fallen
		// clear and goes onto the ground layer.
		if (inAirOnCollisionIgnore) {
			if (GetComponent<Renderer>().bounds.Intersects(shelf.GetComponent<Renderer>().bounds)) {
					ChangeLayer (this.gameObject, inAirLayerNumber);
					inAirOnCollisionIgnore = true;
				} else {
					ChangeLayer (this.gameObject, onGroundLayerNumber);
					inAirOnCollisionIgnore = false;
				}
		}
		// Once the used-paper animation state plays, the animator stops and the box collider is
		// swapped for the circle collider.
		if (animator.GetCurrentAnimatorStateInfo (0).IsName ("UsedToiletPaper")) {
			animator.enabled=false;
			BoxCollider2D boxCollider2D=GetComponent<BoxCollider2D>();
			boxCollider2D.enabled=false;
			CircleCollider2D circleCollider2D=GetComponent<CircleCollider2D>();
			circleCollider2D.enabled=true;
		}
		oldX=inputPosition.x;
		oldY=inputPosition.y;
		
	}
	

	/// <summary>
	/// Two phases: first the sheet moves at initialMoveSpeed to startAfterInitialPosition, then it
	/// moves at afterInitialSpeed to startAfterPartialComplete while turning rotationAngle degrees
	/// each frame. Exact equality works because MoveTowards returns the target itself once it is
	/// within one step; at speed 2 and 60 fps a step is about 0.033 units. On arrival z is set to
	/// zPosition and input is accepted.
	/// </summary>
	private void InitialMoving()
	{
		if (!initialCompleted) {
			if (!partialInitialCompleted) {
				if (gameObject.transform.position==new Vector3 (startAfterInitialPosition.x,startAfterInitialPosition.y,gameObject.transform.position.z)) {
					partialInitialCompleted=true;
				}
				else{
					gameObject.transform.position = Vector3.MoveTowards (gameObject.transform.position,startAfterInitialPosition,initialMoveSpeed*Time.deltaTime);
				}
			} else {
				if (gameObject.transform.position!=new Vector3 (startAfterPartialComplete.x,startAfterPartialComplete.y,gameObject.transform.position.z)) {
					gameObject.transform.position = Vector3.MoveTowards (gameObject.transform.position,startAfterPartialComplete, afterInitialSpeed * Time.deltaTime);
				}
				gameObject.transform.RotateAround(gameObject.transform.position,new Vector3(0f,0f,-1f),rotationAngle);
				if (gameObject.transform.position==new Vector3 (startAfterPartialComplete.x,startAfterPartialComplete.y,gameObject.transform.position.z)) {
					initialCompleted=true;
					Vector3 tmp=gameObject.transform.position;
					tmp.z=zPosition;
					gameObject.transform.position=tmp;
				}
			}
		}
	}

	public override void MouseDown(Vector3 inputPosition)
	{
		if (initialCompleted) {
						// The sound also needs pickUpItemSound, even on the first take.
						if (AudioPlayer.instance != null && firstPickUpSound != null && pickUpItemSound != null && needToPlayPickUpItemSound) {
								if (!firstTake) {
										AudioPlayer.instance.PlayOneShot (firstPickUpSound, 0, 1);
								} else {
										AudioPlayer.instance.PlayOneShot (pickUpItemSound, 0, 1);
								}
						}
						needToFollowSmoothly = true;
						if (!firstTake) {
								firstTake = true;
						}
						SetScaleUp ();
						// A Rigidbody2D is added only on the first pick-up, and ToiletPaperRoll
						// checks for it before allowing another sheet.
						if (!objectWithRigidbody.GetComponent<Rigidbody2D> ()) {
								objectWithRigidbody.AddComponent<Rigidbody2D> ();
								objectWithRigidbody.GetComponent<Rigidbody2D> ().gravityScale = gravityScale;
						}
						if (isEnabledControl && objectWithRigidbody.GetComponent<Rigidbody2D> ()) {
								isDraggingNow = true;
								// The body is kinematic while held, so gravity does not pull
								// against the drag until MouseUp releases it.
								objectWithRigidbody.GetComponent<Rigidbody2D> ().isKinematic = true;
								spriteRenderer.sortingOrder = inAirSortingOrder;
						}
						// The lean-forward request is delayed and rechecked so it does not
						// override a reaction already playing.
						StartCoroutine (MakeLeanForwardAfter (0.1f));
						positionOnMouseDown = gameObject.transform.position;
				
						timerToSmoothFollow = 0;
						PositionChange2 (inputPosition);
				}
	}
	
	public override void MouseDrag(Vector3 inputPosition)
	{
		if (initialCompleted) {
						if (objectWithRigidbody.GetComponent<Rigidbody2D> () && isEnabledControl) {
								PositionChange2 (inputPosition);
								// Lean forward is requested only when the character is in none of
								// the listed states, so dragging does not interrupt reactions.
								if (!CharacterAnimationManager.instance.IsLeanForward () && !CharacterAnimationManager.instance.IsPointingToAssLOOP () && !CharacterAnimationManager.instance.IsLaughtingLOOP () && !CharacterAnimationManager.instance.IsSmelling () && !CharacterAnimationManager.instance.IsSmiling () && !CharacterAnimationManager.instance.IsAngry () && !CharacterAnimationManager.instance.IsAmazed () && !CharacterAnimationManager.instance.IsLeanBackwards ()) {
										CharacterAnimationManager.instance.MakeLeanForward (0.2f, true);
								}
						}
		}
						// This part runs even before the intro ends. The ray goes from the sheet
						// along the camera's view, so it finds what lies under the sheet.
						brushingParticleEffect.enableEmission = false;
						RaycastHit2D[] hits = Physics2D.RaycastAll (gameObject.transform.position, Camera.main.transform.forward);
				
						bool targetBrush = false;
						foreach (RaycastHit2D hit in hits) {
				
								if (hit.collider.gameObject == targetToClean) {
										targetBrush = true;
								}
						}
				
						if (targetBrush) {
								brushingParticleEffect.enableEmission = true;
								if (CharacterAnimationManager.instance != null) {
										// Unity's string form of StopCoroutine stops only
										// coroutines started by name, which is why the delayed
										// point is started with a string.
										StopCoroutine ("MakePointToAssAfter");
										CharacterAnimationManager.instance.MakeLaughLOOP (0.2f, true);
								}
						} else {
				
								if (CharacterAnimationManager.instance != null && CharacterAnimationManager.instance.IsLaughtingLOOP ()) {
										// Each off-target drag frame while laughing starts another
										// delayed check; returning over the target stops them all.
										StartCoroutine ("MakePointToAssAfter", 1.5f);
								}
						}
	}
	private void PositionChange2 (Vector3 inputPosition)
	{
		x = inputPosition.x;
		y = inputPosition.y;
		// Only x and y of the converted point matter, because z is replaced with the sheet's own
		// depth next.
		z = Camera.main.transform.position.z - gameObject.transform.position.z;
		tmpPosition = Camera.main.ScreenToWorldPoint (new Vector3 (x, y, z));
		tmpPosition.z = gameObject.transform.position.z;
		tmpPosition.x += (xOffsetOnMouseDrag);
		tmpPosition.y += (yOffsetOnMouseDrag );
		//BORDERS
		
		minXYZ = Camera.main.ScreenToWorldPoint (new Vector3 (0, 0, 0));
		maxXYZ = Camera.main.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, 0));
		if (tmpPosition.x < minXYZ.x)
		{
			tmpPosition.x = minXYZ.x;
		} else if (tmpPosition.x > maxXYZ.x) {
			tmpPosition.x = maxXYZ.x;
		}
		
		if (tmpPosition.y < minXYZ.y)
		{
			tmpPosition.y = minXYZ.y;
		} else if (tmpPosition.y > maxXYZ.y) {
			tmpPosition.y = maxXYZ.y;
		}
		tmpPosition = OnSinkZone (tmpPosition);
		SetPositionChangeSmooth (tmpPosition);
	}
	/// <summary>
	/// After the delay, laughing turns into pointing only if the sheet is still being dragged and
	/// the character is still laughing.
	/// </summary>
	private IEnumerator MakePointToAssAfter(float time){
		yield return new WaitForSeconds(time);
		if (!isDraggingNow) {
			
			yield return null;
		} else if (CharacterAnimationManager.instance != null && CharacterAnimationManager.instance.IsLaughtingLOOP()) {
			CharacterAnimationManager.instance.MakePointToAssLOOP(0.2f,true);	
		}
		yield return null;
	}
	private IEnumerator MakeLeanBackwardsAfter(float time){
		yield return new WaitForSeconds(time);
		if (CharacterAnimationManager.instance != null) {
			CharacterAnimationManager.instance.MakeLeanBackwards(0.2f,true);	
		}
		yield return null;
	}
	private IEnumerator MakeLeanForwardAfter(float time){
		yield return new WaitForSeconds(time);
		if (CharacterAnimationManager.instance != null&&!CharacterAnimationManager.instance.IsLeanForward()&&!CharacterAnimationManager.instance.IsPointingToAssLOOP()&&!CharacterAnimationManager.instance.IsLaughtingLOOP()) {
			CharacterAnimationManager.instance.MakeLeanForward(0.2f,true);	
		}
		yield return null;
	}
	/// <summary>
	/// A point closer than sinkDiameter to the sink center is pushed out to that distance along the
	/// same direction. With the center at (0,0), sinkDiameter 2 and point (1,0), the direction is
	/// (1,0) and the result is (0,0) - 2*(-1,0) = (2,0). If that lands past the inner edge of the
	/// left or bottom room border, it is snapped to that edge and to the circle's top or right
	/// point.
	/// </summary>
	Vector3 OnSinkZone (Vector3 tmpPosition)
	{
		Vector3 finalVector3;
		if (Vector3.Distance (new Vector3 (sinkCenterObj.transform.position.x, sinkCenterObj.transform.position.y, gameObject.transform.position.z), tmpPosition) < sinkDiameter) {//if inside the radius
			Vector3 directionVector = new Vector3(tmpPosition.x,tmpPosition.y,sinkCenterObj.transform.position.z)- sinkCenterObj.transform.position;
			finalVector3=sinkCenterObj.transform.position - sinkDiameter*new Vector3(directionVector.normalized.x*-1f,directionVector.normalized.y*-1f,directionVector.normalized.z);
				finalVector3.z=gameObject.transform.position.z;
				if(finalVector3.x<(roomBorders.leftBorder.transform.position.x+roomBorders.leftBorder.GetComponent<BoxCollider2D>().size.x/2)){
					finalVector3.x=roomBorders.leftBorder.transform.position.x+roomBorders.leftBorder.GetComponent<BoxCollider2D>().size.x/2;
					finalVector3.y=sinkCenterObj.transform.position.y+sinkDiameter;
				}
				if(finalVector3.y<(roomBorders.bottomBorder.transform.position.y+roomBorders.bottomBorder.GetComponent<BoxCollider2D>().size.y/2)){
					finalVector3.x=sinkCenterObj.transform.position.x+sinkDiameter;
					finalVector3.y=roomBorders.bottomBorder.transform.position.y+roomBorders.bottomBorder.GetComponent<BoxCollider2D>().size.y/2;
				}
		} else {
			finalVector3 = tmpPosition;
		}
		return finalVector3;
	}
	
	public override void MouseUp(Vector3 inputPosition)
	{
		if (initialCompleted) {
						brushingParticleEffect.enableEmission = false;
		
						needToFollowSmoothly = false;
						// Reordering, scaling down and releasing physics happen before grounding,
						// so the shelf test sees the final resting position.
						SortDragableObjects.instance.Reorder (this.gameObject);
						SetScaleDown ();
						if (GetComponent<Rigidbody2D> ()) {
								transform.GetComponent<Rigidbody2D> ().isKinematic = false;
						}
						PlaceOnGround (this.gameObject, collidableLayerNumbers);
						CheckIfStillOnShelf (gameObject, shelf, inAirLayerNumber, onGroundLayerNumber);
						if (isEnabledControl) {
								isDraggingNow = false;
						}
						StopBrushingSound (0.1f);
						timerToSmoothFollow = 0f;
				}
	}
	/// <summary>
	/// Overlapping the shelf's bounds sends the object to the in-air layer and sets the flag Update
	/// uses to keep checking; otherwise it goes onto the ground layer.
	/// </summary>
	void CheckIfStillOnShelf (GameObject checkingObject, GameObject target, int inAirLayerNumber, int onGroundLayerNumber)
	{
			if (checkingObject.GetComponent<Renderer>().bounds.Intersects(target.GetComponent<Renderer>().bounds)) {
				ChangeLayer (checkingObject, inAirLayerNumber);
				inAirOnCollisionIgnore = true;
			} else {
				ChangeLayer (checkingObject, onGroundLayerNumber);
				inAirOnCollisionIgnore = false;
			}
	}
	
	public override void CheckWipe (GameObject entryObject, List<GameObject> targetObjects)
	{
		base.CheckWipe (entryObject, targetObjects);
	}
	
	/// <summary>
	/// State 1 plays the used-paper animation, whose end in Update swaps the colliders.
	/// </summary>
	public override void CheckWipeAction (GameObject target)
	{
		base.CheckWipeAction (target);
		animator.enabled = true;
		animator.SetInteger ("State", 1);
		if (AudioPlayer.instance != null && toiletPaperUsedSound != null) {
			AudioPlayer.instance.PlayOneShot (toiletPaperUsedSound, 0);
		}
	}
	
	/// <summary>
	/// The brushing sound runs only while a ray hits a cleaning target and the sheet has moved
	/// since the previous call; otherwise it is stopped after 0.1 s. Stopping the named coroutine
	/// cancels any stop started by that name, so the sound is not cut off mid-stroke.
	/// </summary>
	public override void RayWipeAction (RaycastHit2D ray)
	{
		base.RayWipeAction (ray);
		bool isTarget = false;

		foreach (GameObject item in targetToCleanList) {
			if(ray.collider.gameObject==item){isTarget=true;}
		}
		if (isTarget&&Vector3.Distance(lastPosition,gameObject.transform.position ) > 0) {
			StopCoroutine("StopBrushingSoundAfter");
			StartBrushingSound ();
		} else {
			StopBrushingSound (0.1f);
		}
		lastPosition = gameObject.transform.position;
	}
	/// <summary>
	/// Only a sheet that is not being dragged is tested, with a ray up to 10 units along the
	/// camera's view. The lock trigger sends it behind the toilet and disables control; the
	/// destroyer then removes it.
	/// </summary>
	void Fall (GameObject fallingObject)
	{
		if (!isDraggingNow) {
			RaycastHit2D[] hits = Physics2D.RaycastAll (fallingObject.transform.position, Camera.main.transform.forward, 10);
			if (hits != null && hits.Length > 0) {
				foreach (RaycastHit2D hit in hits) {
					if(hit.collider!=null){
					if (hit.collider.gameObject == triggerToLock) {
							spriteRenderer.sortingOrder = sortingOrderInToilet;
							isEnabledControl = false;
					}
					if(hit.collider.gameObject==paperDestroyer&&!isEnabledControl)
							{
								if (CharacterAnimationManager.instance != null) {
									// Outside the paper state, or with at most one sheet ever
									// taken, the character leans back; if it points at the toilet
									// and at most one used sheet remains, it points instead.
									if(CurrentToiletState.instance.state!=CurrentToiletState.stateEnum.Paper){
										if(CurrentToiletState.instance!=null){
											CharacterAnimationManager.instance.MakeLeanBackwards(0.1f,true);
										}
									}
									else if(paperHolder.GetComponent<ToiletPaperRoll>().HowMany()<=1){
										CharacterAnimationManager.instance.MakeLeanBackwards(0.1f,true);
									}
									else if(CharacterAnimationManager.instance.IsPointingToToiletLOOP() && paperHolder.GetComponent<ToiletPaperRoll>().howManyUsed()<=1){
										CharacterAnimationManager.instance.MakePointToAssLOOP(0.2f,true);
									}
								}
								// This counter drives the roll's completion: only used sheets
								// destroyed during the paper state count.
								if(isUsed&&paperHolder.GetComponent<ToiletPaperRoll>()&&CurrentToiletState.instance.state==CurrentToiletState.stateEnum.Paper)
								{
									ToiletPaperRoll paperRoll=paperHolder.GetComponent<ToiletPaperRoll>();
									paperRoll.paperSheetCounter++;
									
								}
					
								// It is removed from both lists before Destroy, so the roll's
								// loops never reach a destroyed sheet.
								SortDragableObjects.instance.RemoveFromReorderList(this.gameObject);
								paperHolder.GetComponent<ToiletPaperRoll>().paperSheetList.Remove(this.gameObject);
								if (AudioPlayer.instance != null && toiletPaperFall != null) {
									AudioPlayer.instance.PlayOneShot (toiletPaperFall, 0);
								}
									StopBrushingSound(0.1f);
									Destroy (this.gameObject);
							}
						}
				}
			}
		}
	}
	/// <summary>
	/// Any collision restores the starting sort order and triggers a reaction: pointing during the
	/// paper state, otherwise leaning back.
	/// </summary>
	public override void OnCollisionEnter2D(Collision2D coll)
	{
		base.OnCollisionEnter2D (coll);
		spriteRenderer.sortingOrder=startingSortingOrder;
		if(CurrentToiletState.instance.state==CurrentToiletState.stateEnum.Paper){
			CharacterAnimationManager.instance.MakePointToAssLOOP(0.2f,true);
		}
		else if(CharacterAnimationManager.instance != null){
			CharacterAnimationManager.instance.MakeLeanBackwards(0.2f,true);
		}
	}
}
