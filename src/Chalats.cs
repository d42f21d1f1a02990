/*
 * Drives one draggable piece of clothing that starts on a hanging place and can be dragged onto
 * the character's body or back. The item fades in once SetToAppear is called or WashingSceneStates
 * reports all clothes in the bin, and only then reacts to touch. A press lifts it above other
 * sprites and takes it off the body. A drag follows the input inside the camera view. On release a
 * raycast at its position decides whether it glides to the hanging place or the body. Reaching the
 * body swaps in textureOnBody through BodyClothesWashing and hides this sprite until the next
 * press or teleport.
 */
using UnityEngine;
using System.Collections;

public class Chalats : MonoBehaviour, TouchableInterface
{
	public AudioClip burpSound;
	public AudioClip putDownSound;
	public GameObject shadowObj;
	public int inAirSortingOrder = 200;
	/// <summary>
	/// Captured from the renderer in Start; restored whenever the item is back on the hanging
	/// place.
	/// </summary>
	private int onWallSortingOrder;
	/// <summary>
	/// PutClotheOnBody and RemoveClotheOffBody pick the body slot from these flags in this order:
	/// top alone, top with bottom, bottom alone, then socks, then boots. Socks and boots are only
	/// reached when neither top nor bottom is set.
	/// </summary>
	public bool top;
	public bool bottom;
	public bool socks;
	public bool boots;
	public Texture textureOnBody;
	private bool onBody;

	private SpriteRenderer spriteRenderer;
	/// <summary>
	/// onHanging and onBody record where the item belongs. ReleasedMouse uses them to choose which
	/// target a drop is tested against.
	/// </summary>
	private bool onHanging = true;
	/// <summary>
	/// The original sprite, put back on press or teleport after PutClotheOnBody clears it.
	/// </summary>
	private Sprite imageOfClothe;
	private float startZPosition;

	private bool appeared;
	public GameObject hangingPlace;
	public float timeToAppear = 2;
	/// <summary>
	/// Hanging is checked before body in Update, so if both flags are set only the hanging return
	/// runs.
	/// </summary>
	private bool needToComeBackToHanging;	 
	public float comeBackSpeed = 0.8f;
	private bool needToComeBackToBody;	 
	public GameObject bodyPlace;
	public Vector3 lastPositionOnHand = Vector3.zero;
	private bool needToAppear;
	private float timerToAppear = 0;
	public SpriteRenderer hangingFront;
	public SpriteRenderer hangingBack;
	
	public GameObject touchObj;
	private BoxCollider2D touchBoxCollider;
	/// <summary>
	/// Hanging collider size and offset read in Start. ChangeTouchCollider swaps between these and
	/// onBodySize/onBodyCenter.
	/// </summary>
	private Vector2 onHangingSize;
	private Vector2 onHangingCenter;
	public Vector2 onBodySize;
	public Vector2 onBodyCenter;
	
	private Vector3 newPosition;
	public GameObject characterCenterAcctual;
	private float returnTimer = 0;
	/// <summary>
	/// Sets the return speed: a glide over distance d (x and y only) lasts d / returnMultiplyer
	/// seconds, so 5 units take 0.5 s.
	/// </summary>
	private float returnMultiplyer = 10;
	 

	private bool onMouseDownPressed;
	/// <summary>
	/// Scratch values reused by PositionChange on every drag.
	/// </summary>
	float x;
    float y;
	Vector3 tmpPosition;
	Vector3 minXYZ;
	Vector2 maxXYZ;
	public float yOffset = 2;
	public float xOffset;
	private bool needToFollowSmoothly;
	/// <summary>
	/// Set by each drag when lerping is on. PositionScaleSmoothly acts on it only while
	/// needToFollowSmoothly is also true.
	/// </summary>
	private bool needToSmoothPositionChange;
	public bool isLerpingOnPositionChange = true;
	
	public Vector3 inAirScale;
	private Vector3 onGroundScale;
	public float scaleSpeed = 0.4f;
	public bool isScalingOnPressNRelease;
	protected bool needToScaleUp;
	protected bool needToScaleDown;
	private Vector3 LastPositionOnHandToComeSmoothly;
	/// <summary>
	/// Starts at scaleSpeed on each press and release and grows by 1.2x every frame of smooth
	/// following.
	/// </summary>
	private float smoothMoveSpeed;

    public void MouseOver(Vector3 InputPosition)
    {

    }
    public void MouseExit(Vector3 InputPosition)
    {

    }

    /// <summary>
    /// touchObj must carry a BoxCollider2D. Sounds left empty fall back to the SceneSounds clips
    /// when those exist.
    /// </summary>
    void Start()
    {
		if(burpSound == null && SceneSounds.instance!=null && SceneSounds.instance.burpSound !=null)
		{
			burpSound = SceneSounds.instance.burpSound;
		}
		if(putDownSound == null && SceneSounds.instance!=null && SceneSounds.instance.placeObject != null)
		{
			putDownSound = SceneSounds.instance.placeObject;
		}
		// Sorting order, sprite, scale and z are captured once here as the resting values the
		// other methods return to.
		spriteRenderer = GetComponent<SpriteRenderer>();
		onWallSortingOrder = spriteRenderer.sortingOrder;
		imageOfClothe = spriteRenderer.sprite;
		onGroundScale = gameObject.transform.localScale;
		startZPosition = gameObject.transform.position.z;
		
		touchBoxCollider = touchObj.GetComponent<BoxCollider2D>();
		onHangingSize = touchBoxCollider.size;
		onHangingCenter = touchBoxCollider.offset;
    }
	/// <summary>
	/// Snaps the item to the hanging place in one step, parenting it there and restoring sprite,
	/// sorting order and shadow. Pending return flags are not cleared.
	/// </summary>
	public void SetTeleportToHanging()
	{
		if(hangingPlace !=null)
		{
			gameObject.transform.parent = hangingPlace.transform;
			gameObject.transform.position = hangingPlace.transform.position;
		}
		if(spriteRenderer.sprite != imageOfClothe)
		{
			spriteRenderer.sprite = imageOfClothe;
		}
		if(spriteRenderer.sortingOrder != onWallSortingOrder)
		{
			spriteRenderer.sortingOrder = onWallSortingOrder;
		}
		shadowObj.SetActive(true);
		onBody = false;
		onHanging = true;
	}
	public void SetComeBackToHanging()
	{
		needToComeBackToHanging = true;
	}
	public void SetComeBackToBody()
	{
		needToComeBackToBody = true;
	}
	public void SetToAppear()
	{
		if(!needToAppear)
		{
			needToAppear = true;
		}
	}
	/// <summary>
	/// Scale and smooth following run first each frame, then any return glide, the fade-in, and
	/// finally the collider swap for the current onBody state.
	/// </summary>
	void Update()
	{
		Scale();
		PositionScaleSmoothly();
		
		if(needToComeBackToHanging)
		{
			ComeBackToHanging();
		}
		else if(needToComeBackToBody)
		{
			ComeBackToBody();
		}
		// While the bin stays full this re-raises needToAppear every frame. After the fade, the
		// else branch then just keeps alpha at 1.
		if(WashingSceneStates.instance !=null && WashingSceneStates.instance.allClothesInBin)//if all clothes are in bin
		{
			if(!needToAppear)
			{
				needToAppear = true;
			}
		}
		if(needToAppear)
		{
			timerToAppear += Time.deltaTime;
			// Alpha is the elapsed share of timeToAppear: with timeToAppear 2, after 0.5 s the
			// item, shadow and both hanging sprites are at 0.25.
			if(timerToAppear <= timeToAppear)
			{
				float a = Mathf.Lerp(0, 1, timerToAppear/timeToAppear);
				var color = spriteRenderer.color;
				color.a = a;
				spriteRenderer.color = color;
				color = shadowObj.GetComponent<SpriteRenderer>().color;
				color.a = a;
				shadowObj.GetComponent<SpriteRenderer>().color = color;
				
				color = hangingFront.color;
				color.a = a;
				hangingFront.color = color;
				color = hangingBack.color;
				color.a = a;
				hangingBack.color = color;
			}
			else{
				// Past the duration, alpha is forced to exactly 1 and appeared is set, which is
				// what enables MouseDown, MouseDrag and MouseUp.
				var color = spriteRenderer.color;
				color.a = 1;
				spriteRenderer.color = color;
				needToAppear = false;
				appeared = true;

				color = shadowObj.GetComponent<SpriteRenderer>().color;
				color.a = 1;
				shadowObj.GetComponent<SpriteRenderer>().color = color;

				color = hangingFront.color;
				color.a = 1;
				hangingFront.color = color;
				color = hangingBack.color;
				color.a = 1;
				hangingBack.color = color;
			}
		}
		
		ChangeTouchCollider();
	}
	
	/// <summary>
	/// Only size is compared, but size and offset are always written together.
	/// </summary>
	private void ChangeTouchCollider()
	{
		if(onBody)
		{
			if(touchBoxCollider.size != onBodySize)
			{
				touchBoxCollider.size = onBodySize;
				touchBoxCollider.offset = onBodyCenter;
			}
		}
		else{
			if(touchBoxCollider.size != onHangingSize)
			{
				touchBoxCollider.size = onHangingSize;
				touchBoxCollider.offset = onHangingCenter;
			}
		}
	}
	
	/// <summary>
	/// The Lerp factor is SmoothStep(0, 1, 0.5 + 5 * returnTimer / d) * 2 - 1, i.e. the upper half
	/// of the curve, so motion starts fast and eases in. At returnTimer 0 it gives 0; at
	/// returnTimer = d/10 the input reaches 1 and the factor is exactly 1.
	/// </summary>
	private void ComeBackToHanging()
	{
		if(needToComeBackToHanging)
		{
			returnTimer += Time.deltaTime;
			Vector3 LastPosition = hangingPlace.transform.position;
			gameObject.transform.position = Vector3.Lerp(lastPositionOnHand, LastPosition, Mathf.SmoothStep(0, 1, returnTimer/Vector2.Distance(lastPositionOnHand, LastPosition)*returnMultiplyer *0.5f + 0.5f)*2 - 1);
			
			// The factor lands exactly on 1, so the position equals the target and the glide ends
			// here with shadow, wall sorting order and the put-down sound.
			if(gameObject.transform.position == hangingPlace.transform.position)
			{
				shadowObj.SetActive(true);
				needToComeBackToHanging = false;
				spriteRenderer.sortingOrder = onWallSortingOrder;
				
				if(AudioPlayer.instance !=null && putDownSound != null)
				{
					AudioPlayer.instance.PlayOneShot(putDownSound);
				}
			}
		}
	}
	private void ComeBackToBody()
	{
		if(needToComeBackToBody)
		{
			returnTimer += Time.deltaTime;
			// The target uses the character's x and y but keeps the item's own starting z.
			Vector3 LastPosition = new Vector3(characterCenterAcctual.transform.position.x,
																		characterCenterAcctual.transform.position.y, 
																		startZPosition);
			gameObject.transform.position = Vector3.Lerp(lastPositionOnHand, LastPosition, Mathf.SmoothStep(0, 1, returnTimer/Vector2.Distance(lastPositionOnHand, LastPosition)*returnMultiplyer *0.5f + 0.5f)*2 - 1);
			
			// Arrival hands the item to PutClotheOnBody, which replaces this sprite with the body
			// texture.
			if(gameObject.transform.position == LastPosition)
			{
				needToComeBackToBody = false;
				PutClotheOnBody();
			}
		}
	}
    public void MouseDown(Vector3 inputPosition)
    {
        if (appeared)
        {
			onMouseDownPressed = true;
			smoothMoveSpeed = scaleSpeed;
			// With lerping on, drag positions are chased with an accelerating MoveTowards until it
			// catches up. After that, or with lerping off, they are set directly.
			needToFollowSmoothly = isLerpingOnPositionChange;
			// A press stops any return still under way, and the reaction to a drop on the body.
			needToComeBackToHanging = false;
			needToComeBackToBody = false;
			StopCoroutine("MakeThankOrSmileAfter");
			
			// Taking a worn item off clears childInChalat and removes its texture from the body. A
			// hanging item only hides its shadow.
			if(onBody)
			{
				WashingSceneStates.instance.childInChalat = false;
				RemoveClotheOffBody();
			}
			else if(onHanging)
			{
				shadowObj.SetActive(false);
			}
			
			// Restores the sprite PutClotheOnBody cleared and lifts the item to inAirSortingOrder
			// while held.
			if(spriteRenderer.sprite != imageOfClothe)
			{
				spriteRenderer.sprite = imageOfClothe;
			}
			if(spriteRenderer.sortingOrder != inAirSortingOrder)
			{
				spriteRenderer.sortingOrder = inAirSortingOrder;
			}
			SetScaleUp();
			
			if(AudioPlayer.instance !=null && burpSound != null)
			{
				AudioPlayer.instance.PlayOneShot(burpSound);
			}
		}
    }
    public void MouseDrag(Vector3 inputPosition)
    {
        if (appeared)
        {
			if(onMouseDownPressed)
			{
				PositionChange(inputPosition);
			}
		}
    }
	/// <summary>
	/// Converts the screen point to world space at the item's z, adds the offsets, then clamps to
	/// the camera view so the held item cannot leave the screen.
	/// </summary>
	public void PositionChange(Vector3 inputPosition)
	{
		x = inputPosition.x;
		y = inputPosition.y;
		tmpPosition = Camera.main.ScreenToWorldPoint(new Vector2(x, y));
		tmpPosition.z = startZPosition;
		tmpPosition.x += xOffset;
		tmpPosition.y += yOffset;
		
		// Screen corners in world space give the visible bounds. maxXYZ is a Vector2, so only its
		// x and y are used.
		minXYZ = Camera.main.ScreenToWorldPoint(new Vector3(0f, 0f, 0f));
        maxXYZ = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
	    if (tmpPosition.x < minXYZ.x)
	    {
	        tmpPosition.x = minXYZ.x;
	    }
	    else if (tmpPosition.x > maxXYZ.x)
	    {
	        tmpPosition.x = maxXYZ.x;
	    }
	    if (tmpPosition.y < minXYZ.y)
	    {
	        tmpPosition.y = minXYZ.y;
	    }
	    else if (tmpPosition.y > maxXYZ.y)
	    {
	        tmpPosition.y = maxXYZ.y;
	    }
		
		SetPositionChangeSmooth(tmpPosition);
	}
	/// <summary>
	/// The target is always recorded when lerping is on. The position is set directly only once
	/// smooth following has caught up, or when lerping is off.
	/// </summary>
	public void SetPositionChangeSmooth(Vector3 tmpPosition)
	{
		if(isLerpingOnPositionChange)
		{
			needToSmoothPositionChange = true;
			LastPositionOnHandToComeSmoothly = tmpPosition;
		}
		if(!needToFollowSmoothly)
		{
			gameObject.transform.position = tmpPosition;
		}
	}
    /// <summary>
    /// The release point becomes the start of the return glide, and the timer is reset so the glide
    /// duration is measured from here.
    /// </summary>
    public void MouseUp(Vector3 inputPosition)
    {
        if (appeared)
        {
			lastPositionOnHand = gameObject.transform.position;
			returnTimer = 0;
			smoothMoveSpeed = scaleSpeed;
			needToFollowSmoothly = false;
			SetScaleDown();
			ReleasedMouse();

		}

    }
	public void ReleasedMouse()
	{
		// Everything within 10 units along the camera's forward axis from the item counts as the
		// drop target.
		RaycastHit2D[] hits = Physics2D.RaycastAll(gameObject.transform.position, Camera.main.transform.forward, 10);
		bool returnBack = false;

		if(AudioPlayer.instance !=null && putDownSound != null)
		{
			AudioPlayer.instance.PlayOneShot(putDownSound);
		}
		
		if(onBody)
		{
			// Without a CharacterCreator no hits are examined, so a worn item returns to the body
			// and a hanging item returns to the hanging place.
			if(CharacterCreator.instance != null)
			{
				foreach(RaycastHit2D hit in hits)
				{
					if(hit.collider.gameObject == hangingPlace)
					{
						returnBack = true;
						break;
					}
				}
			}
			if(returnBack)
			{
				SetComeBackToHanging();
				onBody = false;
				onHanging = true;
			}
			else{//if not hit on hanging, go to body
				SetComeBackToBody();
				// Worn again: the press cleared the flag, and no reaction restores it on this path.
				WashingSceneStates.instance.childInChalat = true;
			}
		}
		else if(onHanging)
		{
			if(CharacterCreator.instance != null)
			{
				foreach(RaycastHit2D hit in hits)
				{
					// Dropping a hanging item on the character's center switches it to the body.
					// BodyClothesWashing freezing is cleared, and a reaction is queued 0.5 s
					// later, replacing any pending one.
					if(hit.collider.gameObject == CharacterCreator.instance.characterCenter)
					{
						returnBack = true;
						break;
					}
				}
			}
			if(returnBack)
			{
				SetComeBackToBody();
				onBody = true;
				onHanging = false;
				if(BodyClothesWashing.instance !=null)
				{
					BodyClothesWashing.instance.isFreezingNow = false;
				}
				CharacterAnimationManager.instance.MakeIdle(0.2f);
				StopCoroutine("MakeThankOrSmileAfter");
				StartCoroutine("MakeThankOrSmileAfter", 0.5f);
			}
			else{//if not hit on body, go to hanging
				SetComeBackToHanging();
			}
		}
	}
	/// <summary>
	/// After the delay the character smiles if childInChalat is already set, otherwise thanks. The
	/// flag is then set either way, so only the first wearing gets a thank.
	/// </summary>
	IEnumerator MakeThankOrSmileAfter(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		if(WashingSceneStates.instance !=null && CharacterAnimationManager.instance !=null)
		{
			if(WashingSceneStates.instance.childInChalat)
			{
				CharacterAnimationManager.instance.MakeSmile(0.2f);
			}
			else{
				CharacterAnimationManager.instance.MakeThank(0.2f);
			}
			WashingSceneStates.instance.childInChalat = true;
		}
	}
	/// <summary>
	/// Clears the slot's current clothing and puts this texture on. The sprite is nulled only when
	/// both textureOnBody and BodyClothesWashing exist.
	/// </summary>
	private void PutClotheOnBody()
	{
		if(textureOnBody !=null && BodyClothesWashing.instance !=null)
		{
			if(top && !bottom)
			{
				BodyClothesWashing.instance.RemoveTop(true);
				BodyClothesWashing.instance.PutTop(textureOnBody, gameObject);
			}
			else if(top && bottom)
			{
				BodyClothesWashing.instance.RemoveTopNBottom(true);
				BodyClothesWashing.instance.PutTopNBottom(textureOnBody, gameObject);
			}
			else if(!top && bottom)
			{
				BodyClothesWashing.instance.RemoveBottom();
				BodyClothesWashing.instance.PutBottom(textureOnBody, gameObject);
			}
			else if(socks)
			{
				BodyClothesWashing.instance.RemoveSocks();
				BodyClothesWashing.instance.PutSocks(textureOnBody, gameObject);
			}
			else if(boots)
			{
				BodyClothesWashing.instance.RemoveBoots();
				BodyClothesWashing.instance.PutBoots(textureOnBody, gameObject);
			}
			if(spriteRenderer.sprite != null)
			{
				spriteRenderer.sprite = null;
			}
		}
	}
	/// <summary>
	/// Removes only the slot's body texture; position and sprite are handled by MouseDown.
	/// </summary>
	private void RemoveClotheOffBody()
	{
		if(CharacterCreator.instance !=null && BodyClothesWashing.instance !=null)
		{
			
			if(top && !bottom)
			{
				BodyClothesWashing.instance.RemoveTop(false);
			}
			else if(top && bottom)
			{
				BodyClothesWashing.instance.RemoveTopNBottom(false);
			}
			else if(!top && bottom)
			{
				BodyClothesWashing.instance.RemoveBottom();
			}
			else if(socks)
			{
				BodyClothesWashing.instance.RemoveSocks();
			}
			else if(boots)
			{
				BodyClothesWashing.instance.RemoveBoots();
			}
		}
	}
	/// <summary>
	/// Scaling up is checked first, so a release during growth lets the item finish reaching
	/// inAirScale before it shrinks back.
	/// </summary>
	public void Scale()
	{
		if(isScalingOnPressNRelease)
		{
			if(needToScaleUp)
			{
				gameObject.transform.localScale = Vector3.MoveTowards(gameObject.transform.localScale, inAirScale, scaleSpeed*Time.deltaTime);
				
				if(gameObject.transform.localScale == inAirScale)
				{
					needToScaleUp = false;
				}
			}
			else if(needToScaleDown)
			{
				gameObject.transform.localScale = Vector3.MoveTowards(gameObject.transform.localScale, onGroundScale, scaleSpeed*Time.deltaTime);
				
				if(gameObject.transform.localScale == onGroundScale)
				{
					needToScaleDown = false;
				}
			}
		}
	}
	public void SetScaleUp()
	{
		if(isScalingOnPressNRelease)
		{
			needToScaleUp = true;
			needToScaleDown = false;
		}
	}
	/// <summary>
	/// Unlike SetScaleUp, this leaves the opposite flag untouched.
	/// </summary>
	public void SetScaleDown()
	{
		if(isScalingOnPressNRelease)
		{
			needToScaleDown = true;
		}
	}
	/// <summary>
	/// Chases the latest drag target with MoveTowards. Following stops for the rest of the press
	/// once the target is reached exactly.
	/// </summary>
	public void PositionScaleSmoothly()
	{
		if(isLerpingOnPositionChange)
		{
			if(needToFollowSmoothly)
			{
				if(needToSmoothPositionChange)
				{
					gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, LastPositionOnHandToComeSmoothly, smoothMoveSpeed*Time.deltaTime);
					// Speed grows geometrically: with scaleSpeed 0.4, after 10 frames it is about
					// 0.4 * 6.19 = 2.48 units per second.
					smoothMoveSpeed *= 1.2f;
					if(gameObject.transform.position == LastPositionOnHandToComeSmoothly)
					{
						needToSmoothPositionChange = false;
						needToFollowSmoothly = false;
					}
				}
			}
		}
	}
}
