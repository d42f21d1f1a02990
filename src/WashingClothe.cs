/*
 * A draggable piece of laundry for a washing scene. It starts drawn on the character's body, can
 * be dragged into the washing machine while dirty, and once the scene reports the machine dried it
 * can be dragged from the machine into a bin. The touch callbacks only set flags, targets and
 * sprites; Update acts on them each frame to move, scale and snap the object. The state lives in
 * isDirty, isWetNClean and the needToComeTo* flags. On release, ReleasedMouse raycasts at the
 * clothe's position to choose the machine or bin, or else sends it back to the body or machine.
 * Start picks this character's textures and sprites from CharacterCreator and destroys items that
 * do not apply to it.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

/// <summary>
/// Touch input arrives through MouseDown, MouseDrag and MouseUp; the movement they request is
/// carried out in Update.
/// </summary>
public class WashingClothe : MonoBehaviour, TouchableInterface{

	public AudioClip burpSound;
	public AudioClip putDownInBinSound;
	public AudioClip putDownInMashineSound;
	public AudioClip putDownOnBodySound;
	
	/// <summary>
	/// Holds the BoxCollider2D/CircleCollider2D that Update switches on and off; it is deactivated
	/// partway through the drop into the bin.
	/// </summary>
	public GameObject touchObj;
	public int inAirSortingOrder = 200;
	public int inMashineSortingOrder;
	public int inBinSortingOder;
	public float distanceToBin = 5f;
	/// <summary>
	/// With isWetNClean this gives three states: dirty on the body (true/false), waiting in the
	/// machine (false/false, untouchable), and washed (false/true). SetComeToMashine clears it.
	/// </summary>
	public bool isDirty = true;

	/// <summary>
	/// Kind flags. top and bottom together mean one garment covering both; Start and
	/// PutClotheOnBody test the kinds in a fixed order.
	/// </summary>
	public bool top = false;
	public bool secondTopForGirl = false;
	public bool bottom = false;
	public bool socks = false;
	public bool boots = false;

	public Texture textureOnBody;
	public GameObject placeOnBody;
	public GameObject placeInBin;
	public GameObject placeInMashine;
	public bool isWetNClean = false;

	public Sprite dirtyClotheImage;
	public Sprite inMashineClotheImage;
	public Sprite cleanClotheImage;
	
	private	SpriteRenderer spriteRenderer;

	public float speed = 0.3f;
	public float inAirZOrder;
	public bool onBodyNow = true;
	public bool justForGirl = false;
	
	/// <summary>
	/// Start point of the eased return moves, captured in MouseUp at the release position.
	/// </summary>
	private Vector3 lastPositionOnHand = Vector3.zero;
	private Vector3 newPosition;
	private bool needToComeToBody;
	private float returnTimer = 0f;
	private float returnMultiplyer = 10f;
	/// <summary>
	/// Indexed by whichToCreate-1, so a value of 1 uses element 0.
	/// </summary>
	public GameObject[] characterCenterAcctual;
	
	private bool needToComeToMashine = false;
	private bool needToComeToBin = false;
	public bool inMachineNow;
	private bool firstUpdate = true;
	/// <summary>
	/// Stays false until PutClotheOnBody succeeds, and Update retries it every frame until then.
	/// </summary>
	private bool firstPutting = false;

	/// <summary>
	/// When set, this item reacts to touch only once upperClothe is in the machine. While this item
	/// is on the body and upperClothe is not, Update puts this item back on every frame.
	/// </summary>
	public bool needUpperClothe = false;
	public WashingClothe upperClothe;
	private bool clotheAlreadyBecameWetNClean = false;

	public WashingMashineDoors washingMashineDoors;
	private	float x;
	private	float y;
	private	Vector3 tmpPosition;
	
	/// <summary>
	/// Visible screen corners in world units, recomputed on each drag to clamp the position.
	/// </summary>
	private	Vector3 minXYZ;
	private	Vector2 maxXYZ;
	/// <summary>
	/// Bin drop: 0.3 s lift, then 0.5 s fall, 0.8 s in total.
	/// </summary>
	private	float toUpperBinTime = 0.3f;
	private float toLowerBinTime = 0.5f;
	public float yOffset = 2f;
	public bool isLerpingOnPositionChange = true;

	private bool needToFollowSmoothly;
	private bool needToSmoothPositionChange;
	private Vector3 LastPositionOnHandToComeSmoothly;
  	private float smoothMoveSpeed;
  	public float scaleSpeed = 0.4f;

  	public Vector3 inAirScale;
	private Vector3 onGroundScale;
	public bool isScalingOnPressNRelease = false;
	protected bool needToScaleUp;
	protected bool needToScaleDown;

	void Start(){
		if(CharacterCreator.instance != null){
			// Kept if it is not girl-only, or if whichToCreate is 2. Every other item is
			// destroyed.
			if((!justForGirl) || (justForGirl && CharacterCreator.instance.whichToCreate == 2) || (needUpperClothe && CharacterCreator.instance.whichToCreate == 2)){
				spriteRenderer = GetComponent<SpriteRenderer>();
				onGroundScale = gameObject.transform.localScale; // actual scale

				if(CharacterCreator.instance != null){

					if(top){
						// whichToCreate is 1-based, so whichToCreate 1 reads index 0 of each
						// CharacterCreator array.
						textureOnBody = CharacterCreator.instance.topDirtyClotheT[CharacterCreator.instance.whichToCreate-1];
						dirtyClotheImage = CharacterCreator.instance.topDirtyClotheInAir[CharacterCreator.instance.whichToCreate-1];
						inMashineClotheImage = CharacterCreator.instance.topDirtyClotheInside[CharacterCreator.instance.whichToCreate-1];
						cleanClotheImage = CharacterCreator.instance.topCleanClotheInAir[CharacterCreator.instance.whichToCreate-1];
					}
					else if(bottom){
						textureOnBody = CharacterCreator.instance.bottomDirtyClotheT[CharacterCreator.instance.whichToCreate-1];
						dirtyClotheImage = CharacterCreator.instance.bottomDirtyClotheInAir[CharacterCreator.instance.whichToCreate-1];
						inMashineClotheImage = CharacterCreator.instance.bottomDirtyClotheInside[CharacterCreator.instance.whichToCreate-1];
						cleanClotheImage = CharacterCreator.instance.bottomCleanClotheInAir[CharacterCreator.instance.whichToCreate-1];
					}
					else if(socks){
						textureOnBody = CharacterCreator.instance.socksDirtyClotheT[CharacterCreator.instance.whichToCreate-1];
						dirtyClotheImage = CharacterCreator.instance.socksDirtyClotheInAir[CharacterCreator.instance.whichToCreate-1];
						inMashineClotheImage = CharacterCreator.instance.socksDirtyClotheInside[CharacterCreator.instance.whichToCreate-1];
						cleanClotheImage = CharacterCreator.instance.socksCleanClotheInAir[CharacterCreator.instance.whichToCreate-1];
					}
					else if(boots){
						textureOnBody = CharacterCreator.instance.bootsDirtyClotheT[CharacterCreator.instance.whichToCreate-1];
						dirtyClotheImage = CharacterCreator.instance.bootsDirtyClotheInAir[CharacterCreator.instance.whichToCreate-1];
						inMashineClotheImage = CharacterCreator.instance.bootsDirtyClotheInside[CharacterCreator.instance.whichToCreate-1];
						cleanClotheImage = CharacterCreator.instance.bootsCleanClotheInAir[CharacterCreator.instance.whichToCreate-1];
					}

					// Checked after the kind chain and always reads index 0, so it overrides
					// whatever that chain assigned.
					if(secondTopForGirl){
						textureOnBody = CharacterCreator.instance.topDirtyClotheT2[0];
						dirtyClotheImage = CharacterCreator.instance.topDirtyClotheInAir2[0];
						inMashineClotheImage = CharacterCreator.instance.topDirtyClotheInside2[0];
						cleanClotheImage = CharacterCreator.instance.topCleanClotheInAir2[0];
					}
				}				
			}
			else{
				Destroy(gameObject);
			}
		}
	}
	
	
	private void SetComeToBody(){
		needToComeToBody = true;
		needToComeToMashine = false;
		needToComeToBin = false;
	}
	private void ComeToBody(){
		if(needToComeToBody){
			returnTimer += Time.deltaTime;
			// Vector2.Distance later ignores z, so only the x/y gap to the character centre sets
			// the pace.
			Vector3 newPos = new Vector3(characterCenterAcctual[CharacterCreator.instance.whichToCreate-1].transform.position.x,
			                             characterCenterAcctual[CharacterCreator.instance.whichToCreate-1].transform.position.y,
			                             inAirZOrder);
			// The eased fraction is SmoothStep(0,1,t)*2-1 with t = returnTimer*5/distance + 0.5.
			// At returnTimer 0, t is 0.5, which gives 0 and keeps the start point. SmoothStep
			// clamps t at 1, which gives 1 and lands on newPos. A 5-unit gap therefore takes 0.5 s
			// and uses only the decelerating half of the curve.
			gameObject.transform.position = Vector3.Lerp(lastPositionOnHand, newPos,  Mathf.SmoothStep(0f, 1f, returnTimer / Vector2.Distance(lastPositionOnHand, newPos) * returnMultiplyer * 0.5f + 0.5f) * 2f - 1f);
			
			// The clamped lerp yields newPos exactly, so this fires on the frame the move ends.
			if(gameObject.transform.position == newPos){
				needToComeToBody = false;
				PutClotheOnBody();
			}
		}
	}

	
	private void SetComeToMashine(){
		needToComeToMashine = true;
		needToComeToBin = false;
		needToComeToBody = false;
		// The clothe stops being dirty as soon as it is sent to the machine, not when it arrives.
		isDirty = false;
	}
	
	private void ComeToMashine(){
		if(needToComeToMashine){
			returnTimer += Time.deltaTime;

			Vector3 newPos = new Vector3(placeInMashine.transform.position.x,
			                             placeInMashine.transform.position.y,
			                             inAirZOrder);

			// Same easing as ComeToBody: travel time is distance/10 seconds.
			gameObject.transform.position = Vector3.Lerp(lastPositionOnHand, newPos,  Mathf.SmoothStep(0f, 1f, returnTimer / Vector2.Distance(lastPositionOnHand, newPos) * returnMultiplyer * 0.5f + 0.5f) * 2f - 1f);
			if(gameObject.transform.position == newPos){
				needToComeToMashine = false;
				inMachineNow = true;
				if(spriteRenderer.sprite != inMashineClotheImage){
					spriteRenderer.sprite = inMashineClotheImage;
				}
				if (spriteRenderer.sortingOrder != inMashineSortingOrder){
					spriteRenderer.sortingOrder = inMashineSortingOrder;
				}
				// Parenting to the slot makes the clothe follow the machine. z then drops from the
				// in-air depth to the slot's depth.
				gameObject.transform.parent = placeInMashine.transform;
				tmpPosition = gameObject.transform.position;
				tmpPosition.z = placeInMashine.transform.position.z;
				gameObject.transform.position = tmpPosition;
				RemoveClotheOffBody();

				if(AudioPlayer.instance != null && putDownInMashineSound != null){
					AudioPlayer.instance.PlayOneShot(putDownInMashineSound, 0f, 1f);
				}
				// isDirty is already false here, so the doors close for an unwashed item arriving.
				// A washed item returning after a missed bin drop arrives with isWetNClean true
				// and leaves the doors alone.
				if(!isDirty && !isWetNClean){
					washingMashineDoors.SetClose();
				}
			}
		}
	}

	
	private void SetComeToBin(){
		needToComeToBin = true;
		needToComeToMashine = false;
		needToComeToBody = false;
		
		Vector3 newPos = placeInBin.transform.position;
		newPos.y += 4f;
		
		// Two HOTween tweens on the same transform: rise to 4 above the bin slot over 0.3 s, then,
		// after a 0.3 s delay, fall to 2 below it over 0.5 s. The coroutines below fire at the
		// same 0.3 s and 0.8 s marks.
		HOTween.To(gameObject.transform, toUpperBinTime, new TweenParms().Prop("position", newPos).Ease(EaseType.EaseOutSine));
		StartCoroutine(BeetweenMovementAction(toUpperBinTime));

		newPos = placeInBin.transform.position;
		newPos.y -= 2f;
		HOTween.To(gameObject.transform, toLowerBinTime, new TweenParms().Delay(toUpperBinTime).Prop("position", newPos).Ease(EaseType.EaseOutSine));
		StartCoroutine(AfterMovementAction(toUpperBinTime+toLowerBinTime));
	}
	/// <summary>
	/// Runs at the top of the lift: disables touch and switches to the bin sorting order before the
	/// fall begins.
	/// </summary>
	private IEnumerator BeetweenMovementAction(float time){
		yield return new WaitForSeconds(time);
		touchObj.SetActive(false);
		if (spriteRenderer.sortingOrder != inBinSortingOder){
			spriteRenderer.sortingOrder = inBinSortingOder;
		}
		needToComeToBin = false;
		yield return null;
	}
	
	/// <summary>
	/// After the fall ends the sprite is cleared, leaving the clothe invisible, and the bin sound
	/// plays.
	/// </summary>
	private IEnumerator AfterMovementAction(float time){
		yield return new WaitForSeconds(time);
		if(spriteRenderer.sprite != null){
			spriteRenderer.sprite = null;
		}
		if(AudioPlayer.instance != null && putDownInBinSound != null){
			AudioPlayer.instance.PlayOneShot(putDownInBinSound, 0f, 1f);
		}
		yield return null;
	}
	
	
	private void ComeToBin(){
		if(needToComeToBin){
		
		}
	}

	private void PutClotheOnBody(){
		// If either is missing nothing changes and firstPutting stays false, so Update tries again
		// next frame.
		if(textureOnBody != null && BodyClothesWashing.instance != null){
			onBodyNow = true;
			// top&&!bottom, top&&bottom and bottom-only come first, so socks or boots are reached
			// only when top and bottom are both false. Each branch clears its body slot before
			// putting this texture in it.
			if(top && !bottom){
				BodyClothesWashing.instance.RemoveTop(false);
				BodyClothesWashing.instance.PutTop(textureOnBody, gameObject);
			}
			else if(top && bottom){
				BodyClothesWashing.instance.RemoveTopNBottom(false);
				BodyClothesWashing.instance.PutTopNBottom(textureOnBody, gameObject);
			}
			else if(!top && bottom){
				BodyClothesWashing.instance.RemoveBottom();
				BodyClothesWashing.instance.PutBottom(textureOnBody, gameObject);
			}
			else if(socks){
				BodyClothesWashing.instance.RemoveSocks();
				BodyClothesWashing.instance.PutSocks(textureOnBody, gameObject);
			}
			else if(boots){
				BodyClothesWashing.instance.RemoveBoots();
				BodyClothesWashing.instance.PutBoots(textureOnBody, gameObject);
			}
		
			// The body texture now shows the garment, so the loose sprite is hidden.
			if(spriteRenderer.sprite != null){
				spriteRenderer.sprite = null;
			}
			if(!firstPutting){
				firstPutting = true;
			}
		}
	}
	
	private void RemoveClotheOffBody(){
		// Clears the same body slot that PutClotheOnBody fills, using the same branch order.
		if(CharacterCreator.instance != null && BodyClothesWashing.instance != null){
			onBodyNow = false;
			if(top && !bottom){
				BodyClothesWashing.instance.RemoveTop(false);
			}
			else if(top && bottom){
				BodyClothesWashing.instance.RemoveTopNBottom(false);
			}
			else if(!top && bottom){
				BodyClothesWashing.instance.RemoveBottom();
			}
			else if(socks){
				BodyClothesWashing.instance.RemoveSocks();
			}
			else if(boots){
				BodyClothesWashing.instance.RemoveBoots();
			}
		}
	}

	private void ApplyRemovedClotheMode(){
		if(spriteRenderer.sprite != dirtyClotheImage){
			spriteRenderer.sprite = dirtyClotheImage;
		}
		if (spriteRenderer.sortingOrder != inAirSortingOrder){
			spriteRenderer.sortingOrder = inAirSortingOrder;
		}
	}

	
	void Update(){
		if(firstUpdate){
			firstUpdate = false;
			// Sounds left unassigned fall back to SceneSounds once, on the first frame.
			if(burpSound == null && SceneSounds.instance != null && SceneSounds.instance.burpSound != null){
				burpSound = SceneSounds.instance.burpSound;
			} 
			if(putDownInBinSound == null && SceneSounds.instance != null && SceneSounds.instance.placeObject != null){
				putDownInBinSound = SceneSounds.instance.placeObject;
			}
			if(putDownInMashineSound == null && SceneSounds.instance != null && SceneSounds.instance.placeObject != null){
				putDownInMashineSound = SceneSounds.instance.placeObject;
			}
			if(putDownOnBodySound == null && SceneSounds.instance != null && SceneSounds.instance.placeObject != null){
				putDownOnBodySound = SceneSounds.instance.placeObject;
			}
		}
		
		// Colliders are off only in the waiting-in-machine state (neither dirty nor washed), so
		// such items cannot be picked up.
		if(!isDirty && !isWetNClean){
			if(touchObj.GetComponent<BoxCollider2D>() != null && touchObj.GetComponent<BoxCollider2D>().enabled){
				touchObj.GetComponent<BoxCollider2D>().enabled = false;
			}
			if(touchObj.GetComponent<CircleCollider2D>() != null && touchObj.GetComponent<CircleCollider2D>().enabled){
				touchObj.GetComponent<CircleCollider2D>().enabled = false;
			}
		}
		else{
			if(touchObj.GetComponent<BoxCollider2D>() != null && !touchObj.GetComponent<BoxCollider2D>().enabled){
				touchObj.GetComponent<BoxCollider2D>().enabled = true;
			}
			if(touchObj.GetComponent<CircleCollider2D>() != null && !touchObj.GetComponent<CircleCollider2D>().enabled){
				touchObj.GetComponent<CircleCollider2D>().enabled = true;
			}
		}
		if(!firstPutting){
			PutClotheOnBody();
		}

		// Scaling and drag smoothing run every frame, before the release moves below.
		Scale();
		PositionScaleSmoothly();
		
		// The SetComeTo* methods keep these flags exclusive, so at most one release move advances
		// per frame.
		if(needToComeToBody){
			ComeToBody();
		}
		else if(needToComeToMashine){
			ComeToMashine();
		}
		else if(needToComeToBin){
			ComeToBin();
		}

		CheckSceneStates();

		if(onBodyNow && needUpperClothe){
			if(!upperClothe.onBodyNow) {
				PutClotheOnBody();
			}
		}
	}
	
	private void CheckSceneStates(){
		// Latches once: after the scene reports mashineDried, every item not yet latched becomes
		// washed, whether or not it was in the machine.
		if(!clotheAlreadyBecameWetNClean && WashingSceneStates.instance != null && WashingSceneStates.instance.mashineDried){
			isWetNClean = true;
			clotheAlreadyBecameWetNClean = true;
		}
	}
	

	
	public void MouseDown(Vector3 inputPosition)
	{
		if(!needUpperClothe || (needUpperClothe && upperClothe.inMachineNow)){
			if(AudioPlayer.instance != null && burpSound != null){
				AudioPlayer.instance.PlayOneShot(burpSound, 0f, 1f);
			}

			// Each drag restarts the smoothing speed at scaleSpeed, and PositionScaleSmoothly then
			// accelerates it.
			smoothMoveSpeed = scaleSpeed;
			needToFollowSmoothly = isLerpingOnPositionChange;

			if(isDirty){
				RemoveClotheOffBody();
				// Stopping by name cancels a pending reaction from an earlier press, so only one
				// fires 0.5 s after the latest press.
				StopCoroutine("MakeAmazedAfter");
				StartCoroutine("MakeAmazedAfter", 0.5f);
				ApplyRemovedClotheMode();
			}
			else if(isWetNClean){
				// A washed item shows its clean sprite while carried.
				spriteRenderer.sprite = cleanClotheImage;
				spriteRenderer.sortingOrder = inAirSortingOrder;
			}
			
			if(isDirty || isWetNClean){
				SetScaleUp();
				washingMashineDoors.SetOpen();
			}
			
			// Opens the bin, which MouseUp closes again, so it is open only while a washed item is
			// held.
			if(isWetNClean){
				if (placeInBin.transform.parent.GetComponent<ClotheBin>()){
					placeInBin.transform.parent.GetComponent<ClotheBin>().SetOpenBin();
				}
			}
		}
	}
	private IEnumerator MakeAmazedAfter(float delayTime){
		yield return new WaitForSeconds(delayTime);
		
		if(CharacterAnimationManager.instance != null && !CharacterAnimationManager.instance.IsAmazed()){
			CharacterAnimationManager.instance.MakeAmazed(0.2f, true);
		}
	}
	
	public void MouseDrag(Vector3 inputPosition){
		if(!needUpperClothe || (needUpperClothe && upperClothe.inMachineNow)){
			if(isWetNClean || isDirty){
				PositionChange(inputPosition);
				washingMashineDoors.SetOpen();
			}
		}
	}

	public void PositionChange(Vector3 inputPosition){
		x = inputPosition.x;
		y = inputPosition.y;
		// Touch position in screen pixels becomes world space. The result is then lifted by
		// yOffset so the clothe sits above the finger.
		tmpPosition = Camera.main.ScreenToWorldPoint(new Vector2(x, y));
		tmpPosition.z = inAirZOrder;
		tmpPosition.y += yOffset;

		// sinirlar icin
		minXYZ = Camera.main.ScreenToWorldPoint(new Vector3 (0,0,0));
		maxXYZ = Camera.main.ScreenToWorldPoint(new Vector3 (Screen.width,Screen.height,0));
		if (tmpPosition.x < minXYZ.x){
			tmpPosition.x = minXYZ.x;
		}
		else if (tmpPosition.x > maxXYZ.x){
			tmpPosition.x = maxXYZ.x;
		}
		
		if (tmpPosition.y < minXYZ.y){
			tmpPosition.y = minXYZ.y;
		}
		else if (tmpPosition.y > maxXYZ.y){
			tmpPosition.y = maxXYZ.y;
		}

		// After clamping, a drag at the screen's left edge gives x = minXYZ.x.
		SetPositionChangeSmooth(tmpPosition);
	}

  	public void SetPositionChangeSmooth(Vector3 tmpPosition){
  		// The clamped target is stored for PositionScaleSmoothly. The object snaps straight to it
  		// only once the smooth catch-up begun in MouseDown has finished.
  		if(isLerpingOnPositionChange){
  			needToSmoothPositionChange = true;
			LastPositionOnHandToComeSmoothly = tmpPosition;
		}
	
		if(!needToFollowSmoothly){
			gameObject.transform.position = tmpPosition;
		}
	}	
	
	public void MouseUp(Vector3 inputPosition){
		if(!needUpperClothe || (needUpperClothe && upperClothe.inMachineNow)){
			if(AudioPlayer.instance != null && putDownOnBodySound != null){
				AudioPlayer.instance.PlayOneShot(putDownOnBodySound, 0f, 1f);
			}
			
			// The release point becomes the start of any eased return, and the timer restarts so
			// that easing begins at fraction 0.
			lastPositionOnHand = gameObject.transform.position;
			returnTimer = 0f;
			
			smoothMoveSpeed = scaleSpeed;
			// Ends any smooth catch-up still running, so the eased return moves are not fought by
			// it.
			needToFollowSmoothly = false;
				
			if(isWetNClean){
				if (placeInBin.transform.parent.GetComponent<ClotheBin>()){
					placeInBin.transform.parent.GetComponent<ClotheBin>().SetCloseBin();
				}
			}
			
			if(isWetNClean || isDirty){
				SetScaleDown();
				ReleasedMouse();
			}
			// A dirty item closes the doors on release. If it lands in the machine, ComeToMashine
			// closes them again on arrival.
			if(!isWetNClean && isDirty){
				washingMashineDoors.SetClose();
			}
		}
	}

	public void PositionScaleSmoothly(){
		if(isLerpingOnPositionChange && needToFollowSmoothly){
		  	if(needToSmoothPositionChange){
			  	// Speed is multiplied by 1.2 each frame (0.4, 0.48, 0.576 … units/s), so the
			  	// object gains on the finger. Both flags clear once it reaches the latest target.
			  	gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, LastPositionOnHandToComeSmoothly, smoothMoveSpeed*Time.deltaTime);
			  	smoothMoveSpeed *= 1.2f;
			 
				if(gameObject.transform.position == LastPositionOnHandToComeSmoothly){
					needToSmoothPositionChange = false;
					needToFollowSmoothly = false;
				}
			}
		}
	}

	
	public void ReleasedMouse(){
		if(isDirty){
			RaycastHit2D[] hits;
			bool foundedInMashine = false;
			// Every collider at the clothe's position is collected. A machine hit means a collider
			// on the parent of placeInMashine; a bin hit means placeInBin itself.
			hits = Physics2D.RaycastAll(gameObject.transform.position, Camera.main.transform.forward);
			foreach(RaycastHit2D hit in hits){
				if(hit.collider.gameObject == placeInMashine.transform.parent.gameObject){
					foundedInMashine = true;
					break;
				}
			}									
			
			// Dirty items go into the machine on a hit and back to the body on a miss. Washed
			// items go into the bin on a hit and back to the machine on a miss.
			if(foundedInMashine){
				SetComeToMashine();

				if(WashingM.instance != null){
					WashingM.instance.PlaceClotheInside();
				}
			}
			else{
				SetComeToBody();
			}
		}
		else if(isWetNClean){
			RaycastHit2D[] hits;
			bool foundedInBin = false;
			hits = Physics2D.RaycastAll(gameObject.transform.position, Camera.main.transform.forward);
			foreach(RaycastHit2D hit in hits){
				if(hit.collider.gameObject == placeInBin){
					foundedInBin = true;
					break;
				}
			}									
			
			if(foundedInBin){
				SetComeToBin();
				
				if(ClotheBin.instance != null){
					ClotheBin.instance.PlaceClotheInsideToBin();
				}
			}
			else{
				SetComeToMashine();
			}
		}
	}
	
	public void Scale(){
		if(isScalingOnPressNRelease){
			// Scale moves linearly at scaleSpeed per second. Up takes priority, and SetScaleDown
			// does not clear needToScaleUp. A quick tap therefore finishes growing to inAirScale
			// before shrinking back to the scale captured in Start.
			if(needToScaleUp){
				gameObject.transform.localScale = Vector3.MoveTowards(gameObject.transform.localScale, inAirScale, scaleSpeed*Time.deltaTime);
				if(gameObject.transform.localScale == inAirScale){
					needToScaleUp = false;
				}
			}
			else if(needToScaleDown){
				gameObject.transform.localScale = Vector3.MoveTowards(gameObject.transform.localScale, onGroundScale, scaleSpeed*Time.deltaTime);
				if(gameObject.transform.localScale == onGroundScale){
					needToScaleDown = false;
				}
			}
		}
	}
	
	public void SetScaleUp(){
		if(isScalingOnPressNRelease){
			needToScaleUp = true;
			needToScaleDown = false;
		}
	}

	public void SetScaleDown(){
		if(isScalingOnPressNRelease){
			needToScaleDown = true;
		}
	}
	
	
	public void MouseOver(Vector3 InputPosition){
	}

	public void MouseExit(Vector3 InputPosition){
	}
}
