/*
 * Drives one draggable wool piece that wipes dirt off a set of places and is then dropped into a
 * recycle bin. MouseDown, MouseDrag and MouseUp lift it out of physics, move it toward a clamped
 * touch point and release it. Update then runs easing, wiping, bin checks and falling each frame.
 * CleanHead and Fall compare the current position with lastPosition, which Update records only
 * after them, so both see movement since the previous frame. Wiping lowers durabilityOfWool
 * through Dirt, which darkens the overlay. When durability reaches zero the wool is marked dirty
 * and the bin opens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

//for every wool object
public class SinkWool : MonoBehaviour, TouchableInterface
{
	public float                       brushingSoundLastTime;
	public AudioClip					brushingSound;
	public bool needToPlayBrushingSound = true;

	public AudioClip					pickUpItemSound;
	public bool needToPlayPickUpItemSound = true;
	public AudioClip					putDownItemSound;
	public bool needToPlayPutDownItemSound = true;
	public AudioClip					toiletPaperFall;
	/// <summary>
	/// Makes the clip fallback in Update run once, on the first frame.
	/// </summary>
	bool firstTimeForAudio = true;

	public Sprite                      inAirSprite;
	private SpriteRenderer             spriteRenderer;
	public SpriteRenderer              dirtOnWoolSpirteRenderer;
	private int                        defaultSortingOrder;
	public List<GameObject>            dirtyPlaces;
    private List<GameObject>           placesUnderWool = new List<GameObject>();
	public WoolBox                     woolBox;
	public RecycleBin                  recycleBin;
	public GameObject                  recycleBinCollider;
	public GameObject                  recycleBinDestroyer;
	private float                      touchYOffset;
	private bool                       dirty = false;
    private bool                       allClean = false;
    /// <summary>
    /// Captured from durabilityOfWool in Start as the full-strength value used to turn the
    /// remaining durability into overlay opacity.
    /// </summary>
    private float                      maxDurability;

	/// <summary>
	/// Chooses between z position and sortingOrder for depth on every lift, release and bin step.
	/// </summary>
	public bool                        sortJustZOrder=false;
	public float                       inAirZOrder;
	public float                       onGroundZOrder;
	public float                       beforeDeleteZOrder;

	public Vector3                     inAirScale;
	private Vector3                    onGroundScale;
	public float                       scaleSpeed=0.4f;

	public bool                        isScalingOnPressNRelease;
	public bool                        needToScaleUp;
	public bool                        needToScaleDown;


	//smooth positioning
	private									Vector3 LastPositionOnHandToComeSmoothly;
	private float							timeToSmoothFollow=0.1f;
	private float							timerToSmoothFollow=0f;

	public bool							isEnabledControl=true;
	/// <summary>
	/// Counts wipe passes over still-dirty places. It must exceed
	/// wipeCountsForOneTransparencyLevel, so with 4 the fifth pass spends one durability step and
	/// resets the count.
	/// </summary>
	private int							wipeCounter;
	public int							wipeCountsForOneTransparencyLevel=4;

	public float						durabilityOfWool=0.75f;
	public float						oneDurabilityWoolLevel;

	bool								needToPlayCleaningAnimation=false;

	public bool							firstTime=true;
	float								timeToEndBlindedLoop=0.5f;
	float								timerToEndBlindedLoop;

    bool                                needToClean = false;

	public bool                       	isLerpingOnPositionChange=true;

	void Start()
	{
		spriteRenderer=GetComponent<SpriteRenderer>();
		defaultSortingOrder=spriteRenderer.sortingOrder;
		// Ground scale is cached before any scaling so Scale can return to it.
		onGroundScale=gameObject.transform.localScale;
		maxDurability = durabilityOfWool;
	}

	public void MouseOver(Vector3 InputPosition)
	{
	}

	public void MouseExit(Vector3 InputPosition)
	{
	}

    /// <summary>
    /// Drag distance over dirt, in world units, that must build up before a wipe pass is counted.
    /// </summary>
    float distanceNeededToAccumulate = 2f;
    float distanceAccumulated = 0f;
    public float yOffset=1f;
    public float colliderYOffset=-1f;

    Vector3 tmpPos;

    public int sortingOrderBeforeDestroy=0;
    public int onGroundLayer = 9;

    public bool needToMoveToDestroyer = false;
	public bool inAir=false;

	void Update()
	{
		// Fills missing pick-up and put-down clips from the scene's shared sounds when they exist.
		if(firstTimeForAudio)
		{
			firstTimeForAudio=false;

			if(brushingSound==null)
				Debug.LogWarning("No Sound");

			if(pickUpItemSound==null&&SceneSounds.instance!=null&&SceneSounds.instance.burpSound!=null)
				pickUpItemSound=SceneSounds.instance.burpSound;

			if(putDownItemSound==null&&needToPlayPutDownItemSound&&SceneSounds.instance!=null&&SceneSounds.instance.placeObject!=null)
				putDownItemSound=SceneSounds.instance.placeObject;
			
			if(toiletPaperFall==null)
				Debug.LogWarning("No Sound "+gameObject.name);
		}
		Scale();
		PositionScaleSmoothly();

		x=inputPosition.x;
		y=inputPosition.y;

		// Order matters: CleanHead lowers durability, and CheckDirty and CheckMaxCurrentDurability
		// read the new value in this same frame; Fall may destroy the wool.
		CleanHead();
		CheckDirty();
		CheckIfAllPlacesClean();
		Fall();
        CheckMaxCurrentDurability();
        // Set by Fall once the wool is in an open bin with sortJustZOrder. It slides x toward the
        // destroyer at 20 units per second until Fall hits the destroyer collider.
        if (needToMoveToDestroyer)
        {
            Vector3 tmp = gameObject.transform.position;
            tmp.x = Mathf.MoveTowards(gameObject.transform.position.x,recycleBinDestroyer.transform.position.x, (20 * Time.deltaTime));
            gameObject.transform.position = tmp;
        }

		// Recorded after CleanHead and Fall so the next frame measures movement from here.
		lastPosition = gameObject.transform.position;//lastPosition

		if (inAir)
		{
			// Holding the wool over the bin collider opens the bin whatever the dirt state.
			RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, Camera.main.transform.forward);
			foreach (RaycastHit2D hit in hits)
			{
				if (hit.collider != null && hit.collider.gameObject == recycleBinCollider.gameObject)
				{
					recycleBin.Open();
				}
			}
		}
	}

    /// <summary>
    /// Example: with full durability 0.75 and 0.375 left, overlay alpha is 1 - 0.5 = 0.5; with 0
    /// left it is fully opaque.
    /// </summary>
    void CheckMaxCurrentDurability()
    {
        Color color = dirtOnWoolSpirteRenderer.color;
        color.a =  1 - (durabilityOfWool / maxDurability);
        dirtOnWoolSpirteRenderer.color = color;
    }

	/// <summary>
	/// needToScaleUp is checked first, so a scale-down from SetScaleDown, which leaves
	/// needToScaleUp set, waits until the scale-up reaches inAirScale. MoveTowards moves at most
	/// scaleSpeed units per second and lands exactly on the target, so the equality check
	/// eventually clears each flag.
	/// </summary>
	public void Scale()
	{
		if (isScalingOnPressNRelease)
		{
			if (needToScaleUp)
			{
				gameObject.transform.localScale = Vector3.MoveTowards(gameObject.transform.localScale, inAirScale, scaleSpeed * Time.deltaTime);
				if (gameObject.transform.localScale == inAirScale)
				{
					needToScaleUp = false;
				}
			}
			else if (needToScaleDown)
			{
				gameObject.transform.localScale = Vector3.MoveTowards(gameObject.transform.localScale, onGroundScale, scaleSpeed * Time.deltaTime);
				if (gameObject.transform.localScale == onGroundScale)
				{
					needToScaleDown = false;
				}
			}
		}
	}

	/// <summary>
	/// Eases from the press position toward the latest drag target over timeToSmoothFollow (0.1 s),
	/// so after 0.05 s the wool is halfway. When the time is up both flags clear, and
	/// SetPositionChangeSmooth snaps directly from then on.
	/// </summary>
	public void PositionScaleSmoothly()
	{
		if(isLerpingOnPositionChange&&needToFollowSmoothly&&needToSmoothPositionChange)
		{
			timerToSmoothFollow+=Time.deltaTime;
			gameObject.transform.position=Vector3.Lerp(positionOnMouseDown,LastPositionOnHandToComeSmoothly,timerToSmoothFollow/timeToSmoothFollow);
			if(timerToSmoothFollow>=timeToSmoothFollow)
			{
				needToSmoothPositionChange=false;
				needToFollowSmoothly=false;
			}
		}
	}

	public void SetScaleUp()
	{
		if (isScalingOnPressNRelease)
		{
			needToScaleUp = true;
			needToScaleDown = false;
		}
	}

	public void SetScaleDown()
	{
		if (isScalingOnPressNRelease)
		{
			needToScaleDown = true;
		}
	}

	/// <summary>
	/// Runs only while the bin is closed and a sprite is set. Places without a Dirt component are
	/// skipped, so an empty list, or one with no dirty Dirt, counts as clean and opens the bin.
	/// </summary>
	void CheckIfAllPlacesClean()
	{
		if (recycleBin.opened == false&&spriteRenderer.sprite!=null)
		{
			allClean = true;
			foreach (var place in dirtyPlaces)
			{
				if (place.GetComponent<Dirt>())
				{
					Dirt dirt = place.GetComponent<Dirt>();
					if (dirt.dirty)
						allClean = false;
				}
			}
			if (allClean)
			{
				recycleBin.Open();
			}
		}
	}

	/// <summary>
	/// Only a held wool that is not worn out wipes. Each frame it rebuilds placesUnderWool from a
	/// ray along the camera's forward axis, keeping only hits that belong to dirtyPlaces.
	/// </summary>
	void CleanHead()
	{
		needToPlayCleaningAnimation = false;

		if ( inAir && dirty == false)
		{
			placesUnderWool.Clear();
			needToClean = false;
			RaycastHit2D[] hits = Physics2D.RaycastAll(gameObject.transform.position, Camera.main.transform.forward);
			foreach (RaycastHit2D hit in hits)
			{
				if (hit.collider != null)
				{
					foreach (var dirtyPlace in dirtyPlaces)
					{
						if (hit.collider.gameObject == dirtyPlace.gameObject)
						{
							needToPlayCleaningAnimation = true;
                            needToClean = true;
                        placesUnderWool.Add(hit.collider.gameObject);
						}
					}
				}
			}

			if(needToClean)
			{
                // Example: dragging 0.8 units per frame over dirt crosses the threshold of 2 on
                // the third frame (2.4). The total then resets to 0 and one pass is counted per
                // still-dirty place under the wool.
                distanceAccumulated += Vector2.Distance(lastPosition, gameObject.transform.position);
                if (distanceAccumulated > distanceNeededToAccumulate)
                {
                    distanceAccumulated = 0;                    
                    foreach (var dirtyPlace in placesUnderWool)
                    {
                        Dirt dirt;
                                dirt = dirtyPlace.GetComponent<Dirt>();
                                if (dirt.dirty)
                                {
                                    wipeCounter++;
                                    if (wipeCounter > wipeCountsForOneTransparencyLevel)
                                    {
                                        wipeCounter = 0;
                                        // The returned value becomes the durability that
                                        // CheckDirty and CheckMaxCurrentDurability read later in
                                        // this Update.
                                        durabilityOfWool = dirt.SetFadeWithValue(durabilityOfWool, oneDurabilityWoolLevel);
                                    }
                                }
                    }
                }
            }
            

            // While over dirt the character plays the blinded, mouth-shut loop. After more than
            // timeToEndBlindedLoop (0.5 s) off dirt it returns to idle unless thanking.
            // readyForIdleAnim makes that idle call happen once.
            if (needToPlayCleaningAnimation)
			{
				if(CharacterAnimationManager.instance!=null)
				{
					CharacterAnimationManager.instance.MakeBlindAndMouthShutLOOP(0.2f, true);
					timerToEndBlindedLoop=0f;
					readyForIdleAnim=true;
				}
			}
			else if(readyForIdleAnim)
			{
				timerToEndBlindedLoop+=Time.deltaTime;
				if(timerToEndBlindedLoop>timeToEndBlindedLoop)
				{
					readyForIdleAnim=false;
					if(CharacterAnimationManager.instance!=null&&CharacterAnimationManager.instance.IsThanking()==false)
					{
						CharacterAnimationManager.instance.MakeIdle(0.2f, true);
					}
				}
			}

		}

		// The brushing sound runs while the held wool moved this frame within 2 units of the
		// nearest dirty place. Cancelling the pending stop first keeps continuous brushing from
		// being cut off by an earlier StopBrushingSound.
		if(inAir&&Vector3.Distance(lastPosition, gameObject.transform.position)>0f&&DistanceFromDirtyPlaces()<2f)
		{
			StopCoroutine("StopBrushingSoundAfter");
			StartBrushingSound();
		}
		else if(inAir)
		{
			StopBrushingSound(0.1f);
		}
			
			
	}

    /// <summary>
    /// Positions are compared with z set to the wool's own z, so only x and y count. With no places
    /// it returns 100, which keeps the brushing sound off.
    /// </summary>
    float DistanceFromDirtyPlaces()
    {
        float nearestDistance = 100;
        foreach (var place in dirtyPlaces)
        { 
                Vector3 placePosition = place.transform.position;
                placePosition.z = gameObject.transform.position.z;
                if (Vector3.Distance(gameObject.transform.position, placePosition) < nearestDistance)
                    nearestDistance = Vector3.Distance(gameObject.transform.position, placePosition);
        }
        return nearestDistance;
    }

    IEnumerator MakeIdleAnimationAfter(float time)
	{
				yield return new WaitForSeconds(time);
		if(timerToEndBlindedLoop>timeToEndBlindedLoop)
		{
		if(CharacterAnimationManager.instance!=null)
		{
			Debug.Log("IDLE");
			CharacterAnimationManager.instance.MakeIdle(0.2f, true);
				
		}
		}
		yield return null;
	}

	/// <summary>
	/// Once durability reaches 0 the wool stays dirty. This stops wiping in CleanHead and makes
	/// MouseDown reopen the bin. OpenWithDelay is called every frame from then on.
	/// </summary>
	void CheckDirty()
	{
		if (durabilityOfWool <= 0)
		{
			recycleBin.OpenWithDelay();
			dirty = true;
		}
	}

	/// <summary>
	/// Only an unheld wool that moved since the last frame is checked, such as one falling under
	/// physics. The ray is 10 units long along the camera's forward axis.
	/// </summary>
	void Fall()
	{
		if (inAir == false)
		{
			if (lastPosition != gameObject.transform.position)
			{
				RaycastHit2D[] hits = Physics2D.RaycastAll(gameObject.transform.position, Camera.main.transform.forward,10);
				if (hits != null && hits.Length > 0)
				{
					foreach (RaycastHit2D hit in hits)
					{
						if (hit.collider != null)
						{
							// Reaching the open bin disables control, so the input handlers ignore
							// the wool. Depth is then set either by z position, which also starts
							// the slide to the destroyer, or by sorting order.
							if (hit.collider.gameObject == recycleBinCollider && recycleBin.opened)
							{
                                //Set Sorting Layer To Mach With Destroyer
                                if (sortJustZOrder)
                                {
                                    tmpPos = gameObject.transform.position;
                                    tmpPos.z = beforeDeleteZOrder;
                                    gameObject.transform.position = tmpPos;
                                    needToMoveToDestroyer = true;
                                }
                                else
                                {
                                    spriteRenderer.sortingOrder = sortingOrderBeforeDestroy;
                                }
								isEnabledControl = false;
							}
							// Only a wool already disabled at the bin collider is destroyed. It
							// closes the bin and removes itself from the reorder list and from the
							// box's woolObjects before Destroy, so WoolBox's piece count drops.
							if (hit.collider.gameObject == recycleBinDestroyer && isEnabledControl == false)
							{
								recycleBin.Close();
								SortDragableObjects.instance.RemoveFromReorderList(gameObject);
								woolBox.woolObjects.Remove(gameObject);

								if(AudioPlayer.instance!=null&&toiletPaperFall!=null)
								{
									AudioPlayer.instance.PlayOneShot(toiletPaperFall,0);
								}

								if(CharacterAnimationManager.instance!=null&&CharacterAnimationManager.instance.IsBlindedAndMouthShutedLOOP())
								{
									CharacterAnimationManager.instance.MakeIdle(0.2f, true);
								}

								Destroy(gameObject);

							}
						}
					}
				}
			}
		}



	}

    bool readyForIdleAnim = true;

	//take it
	public void MouseDown(Vector3 inputPosition)
	{
		// The in-air sprite is swapped in on the first pickup only. lastPosition and
		// positionOnMouseDown are reset to the current spot, so the first frame's wipe distance
		// excludes the jump to the finger and easing starts here. PositionChange runs last to set
		// the target.
		if (isEnabledControl)
		{
			// Set before PositionChange so the first target eases in instead of snapping, unless
			// lerping is off.
			needToFollowSmoothly=isLerpingOnPositionChange;

			if (firstTime)
			{
				firstTime = false;
				spriteRenderer.sprite=inAirSprite;
				MouseDown2();
			}
			else
			{
				MouseDown2();
			}
			SetScaleUp();

			if(AudioPlayer.instance!=null&&pickUpItemSound!=null&&needToPlayPickUpItemSound)
			{
				AudioPlayer.instance.PlayOneShot(pickUpItemSound,0f,1f);
			}

			if (dirty)
			{
				recycleBin.Open();
			}

			lastPosition=gameObject.transform.position;
			positionOnMouseDown=gameObject.transform.position;
			timerToSmoothFollow=0;

			PositionChange(inputPosition);
		}
	}

	/// <summary>
	/// Takes the wool out of physics while dragged and raises it above other objects (z to
	/// inAirZOrder or sorting order 10). It moves to layer 9, tells the box a piece is held and
	/// marks every dirty place ready for cleaning. It also closes the sink tap.
	/// </summary>
	void MouseDown2()
	{
		transform.GetComponent<Rigidbody2D>().isKinematic = true;

        if (sortJustZOrder)
        {
            tmpPos = gameObject.transform.position;
            tmpPos.z = inAirZOrder;
            gameObject.transform.position = tmpPos;
        }
        else
        {
            spriteRenderer.sortingOrder = 10;
        }

		inAir = true;
		woolBox.isAtLeastOneInAir = true;
		gameObject.layer = 9;

		foreach (var place in dirtyPlaces)
		{
				tmpDirt = place.GetComponent<Dirt>();
				tmpDirt.SetReadyForCleaning();
		}
		SinkTap.instance.Close();
	}

	Dirt tmpDirt;

	Vector3 lastPosition;

	Vector3 inputPosition;


	Vector3 positionOnMouseDown;

	/// <summary>
	/// While lerping is on, stores the target for PositionScaleSmoothly. While no ease is running
	/// the wool jumps straight to the target, so after the first 0.1 s the drag follows the finger
	/// directly.
	/// </summary>
	public void SetPositionChangeSmooth(Vector3 tmpPosition)
	{
		if(isLerpingOnPositionChange)
		{
			needToSmoothPositionChange=true;
			LastPositionOnHandToComeSmoothly=tmpPosition;
		}
		if(needToFollowSmoothly==false)
		{
			gameObject.transform.position=tmpPosition;
		}
	}

	bool needToSmoothPositionChange=false;

	public void MouseDrag(Vector3 inputPosition)
	{
		if (isEnabledControl)
		{
			PositionChange(inputPosition);
		}
	}

	/// <summary>
	/// Example: a touch at the screen's bottom-left maps to the world corner, yOffset lifts y by 1,
	/// and the result is clamped inside the screen bounds. z stays the wool's own so depth is
	/// unchanged.
	/// </summary>
	void PositionChange(Vector3 inputPosition)
	{
		this.inputPosition=inputPosition;
		x = inputPosition.x;
		y = inputPosition.y;
		z=Camera.main.transform.position.z - gameObject.transform.position.z;
		tmpPosition= Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));
		tmpPosition.z=gameObject.transform.position.z;
		tmpPosition.y+=yOffset;
		minXYZ=Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
		maxXYZ=Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		if(tmpPosition.x<minXYZ.x)
		{
			tmpPosition.x=minXYZ.x;
		}
		else if(tmpPosition.x>maxXYZ.x)
		{
			tmpPosition.x=maxXYZ.x;
		}
		if(tmpPosition.y<minXYZ.y)
		{
			tmpPosition.y=minXYZ.y;
		}
		else if(tmpPosition.y>maxXYZ.y)
		{
			tmpPosition.y=maxXYZ.y;
		}
		SetPositionChangeSmooth(tmpPosition);
	}

	Vector3 tmpPosition;
	float x;
	float y;
	float z;

	Vector3 rayPosition;

	Vector3 minXYZ;
	Vector2 maxXYZ;

	bool needToFollowSmoothly=false;

	/// <summary>
	/// Release ends easing, hands the wool back to physics, and restores ground z or sorting order
	/// and layer. It marks dirt unready, then PlaceOnGround may freeze the wool again.
	/// </summary>
	public void MouseUp(Vector3 inputPosition)
	{
		if (isEnabledControl)
		{
			needToFollowSmoothly=false;
			SortDragableObjects.instance.Reorder(gameObject);
			transform.GetComponent<Rigidbody2D>().isKinematic = false;

            if (sortJustZOrder)
            {
                tmpPos = gameObject.transform.position;
                tmpPos.z = onGroundZOrder;
                gameObject.transform.position = tmpPos;
            }
            else
            {
                spriteRenderer.sortingOrder = defaultSortingOrder;
            }
			gameObject.layer = onGroundLayer;
			inAir = false;
			foreach (var place in dirtyPlaces)
			{
					tmpDirt = place.GetComponent<Dirt>();
					tmpDirt.SetUnReadyForCleaning();
			}


			PlaceOnGround();
			SetScaleDown();
			StopBrushingSound(0.1f);
			if(CharacterAnimationManager.instance!=null&&CharacterAnimationManager.instance.IsThanking()==false)
			{
				CharacterAnimationManager.instance.MakeIdle(0.2f, true);
			}
			
			timerToSmoothFollow=0;
		}
	}

	void PlaceOnGround()
	{
		// Casts from colliderYOffset (-1 by default) below the centre. A hit on layer 10, 11 or 13
		// makes the wool kinematic again, so it stays where it was dropped instead of falling.
		rayPosition=transform.position;
		rayPosition.y += colliderYOffset;
		RaycastHit2D[] hits = Physics2D.RaycastAll(rayPosition, Camera.main.transform.forward);
		foreach (RaycastHit2D hit in hits)
		{
			if (hit)
			{
				if (hit.collider != null)
				{
					if (hit.collider.gameObject.layer == 10|| hit.collider.gameObject.layer == 11||
						hit.collider.gameObject.layer == 13)
					{
						transform.GetComponent<Rigidbody2D>().isKinematic = true;
						woolBox.isAtLeastOneInAir = false;

						if(AudioPlayer.instance!=null&&putDownItemSound!=null&&needToPlayPutDownItemSound)
						{
							AudioPlayer.instance.PlayOneShot(putDownItemSound,0f,1);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Any collision counts as landing: it clears the box's held flag and plays the put-down sound.
	/// </summary>
	public void OnCollisionEnter2D(Collision2D coll)
	{
		woolBox.isAtLeastOneInAir = false;

		if(AudioPlayer.instance!=null&&putDownItemSound!=null&&needToPlayPutDownItemSound)
		{
			AudioPlayer.instance.PlayOneShot(putDownItemSound,0f,1);
		}

	}

	public void StopBrushingSound(float delayTime)
	{
		// Only acts when the shared looping player holds brushingSound, so another loop is left
		// alone. The delayed stop can still be cancelled by CleanHead.
		if(AudioPlayer.instance!=null&&brushingSound!=null&&needToPlayBrushingSound&&AudioPlayer.instance.sfxLoopingPlayer.clip==brushingSound)
		{
			StartCoroutine("StopBrushingSoundAfter",0.1f);
		}
	}

	IEnumerator StopBrushingSoundAfter(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		if(AudioPlayer.instance!=null&&brushingSound!=null&&needToPlayBrushingSound&&AudioPlayer.instance.sfxLoopingPlayer.clip==brushingSound)
		{
			// Saves the playback point so StartBrushingSound resumes mid-clip instead of
			// restarting.
			brushingSoundLastTime=AudioPlayer.instance.sfxLoopingPlayer.time;
			AudioPlayer.instance.StopPlayingSfxLoop();
			AudioPlayer.instance.sfxLoopingPlayer.loop=false;
		}
	}

	public void StartBrushingSound()
	{
		// The clip check keeps a loop that is already playing from restarting each frame CleanHead
		// calls this.
		if(AudioPlayer.instance!=null&&brushingSound!=null&&needToPlayBrushingSound&&AudioPlayer.instance.sfxLoopingPlayer.clip!=brushingSound)
		{
			AudioPlayer.instance.PlaySfxLoop(brushingSound);
			AudioPlayer.instance.sfxLoopingPlayer.time=brushingSoundLastTime;
			AudioPlayer.instance.sfxLoopingPlayer.loop=true;
		}
	}
}
