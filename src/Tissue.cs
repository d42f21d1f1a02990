/*
 * Drives one draggable tissue from the box through wiping the nose to disposal in the recycle bin.
 * The touch callbacks lift the tissue and move it to a clamped, offset world point, easing in over
 * the first 0.1 s. Release hands it back to physics and may pin it on a surface. Each frame Update
 * raycasts along the camera's forward axis to find the nose or the bin, and reads the Animator
 * state to switch in-use behaviour. At the destroyer the tissue removes itself from the tissue box
 * list and the reorder list before it is destroyed.
 */
using UnityEngine;

public class Tissue : MonoBehaviour, TouchableInterface
{
    public AudioClip pickUpSound;
    public bool needToPlayPickUpSound = true;

    public AudioClip putDownSound;
    public bool needToPlayPutDownSound = true;

    public AudioClip toiletPaperUsedSound;
    public bool needToPlayPaperUsedSound = true;

    public AudioClip toiletPaperFall;
    public bool needToPlayPaperFallSound = true;

    public TissueBox tissueBox;

    public RecycleBin recycleBin;
    public GameObject recycleBinCollider;
    public GameObject recycleBinDestroyer;

    SpriteRenderer spriteRenderer;
    int defaultSortingOrder;

    public GameObject animatorObj;
    Animator animator;

    public GameObject noseObj;
    Nose nose;

    CircleCollider2D circleCollider;
    BoxCollider2D boxCollider;

    float x, y, z;
    Vector3 tmpPosition;

    bool firstUpdate = true;

    public float timeToMouthShutAnimation = 1.5f;
    public float lowestPositionUnderSoapBox;

    /// <summary>
    /// Set when the held tissue first reaches the nose, and never cleared in this class, so each
    /// tissue wipes the nose at most once.
    /// </summary>
    bool dirty;
    bool isInUseAnimaionPlaying;

    public bool sortJustZOrder;
    public float inAirZOrder;
    public float onGroundZOrder;
    public float beforeDeleteZOrder;

    /// <summary>
    /// Seconds since the nose hit; reaching timeToMouthShutAnimation ends the mouth-shut animation.
    /// </summary>
    float timerToMouthShutAnimation = 0.0f;
    bool needToResetMouthShutedAnimation;
    bool playedAfterUseSound;

    public bool isScalingOnPressNRelease = true;
    public Vector3 inAirScale;
    Vector3 onGroundScale;
    public float scaleSpeed = 0.4f;
    /// <summary>
    /// Scale-up has priority in Scale, and SetScaleDown leaves needToScaleUp set. A release during
    /// the grow therefore finishes growing to inAirScale before shrinking back to onGroundScale.
    /// </summary>
    public bool needToScaleUp, needToScaleDown;

    public bool isLerpingOnPositionChange = true;
    Vector3 LastPositionOnHandToComeSmoothly;
    /// <summary>
    /// Length of the grab easing in seconds. With 0.1, a frame 0.05 s into the grab places the
    /// tissue halfway between positionOnMouseDown and the latest target.
    /// </summary>
    float timeToSmoothFollow = 0.1f;
    float timerToSmoothFollow;

    Vector3 tmpPos;

    public int sortingOrderBeforeDestroy;
    public bool needToMoveToDestroyer;
    Vector3 lastPos;
    public bool inAir;
    Vector3 inputPosition;

    Vector3 positionOnMouseDown;
    bool needToSmoothPositionChange;

    public bool isEnabledControl = true;

    public float yOffset = 1.0f;
    public float xOffset;

    public float yOffsetAfterUse;
    public float xOffsetAfterUse = 0.5f;

    /// <summary>
    /// World-space screen corners, recomputed in every PositionChange; maxXYZ is a Vector2 because
    /// only x and y are compared.
    /// </summary>
    Vector3 minXYZ;
    Vector2 maxXYZ;

    bool needToFollowSmoothly;

    public bool firstTime = true;

    public int onGroundLayer = 9;

    /// <summary>
    /// Vertical offsets to the start point of the PlaceOnGround ray; the second applies once the
    /// circle collider is enabled after use.
    /// </summary>
    public float colliderYOffset = -1f;
    public float colliderYOffsetAfterCollider = -0.6f;
    Vector3 rayPosition;

    public void MouseOver(Vector3 InputPosition)
    {

    }

    public void MouseExit(Vector3 InputPosition)
    {

    }

    void Start()
    {
        // Rendering and animation live on the child animatorObj, so sorting order and animator
        // state are read from it. defaultSortingOrder is the value that release and the end of use
        // restore.
        spriteRenderer = animatorObj.GetComponent<SpriteRenderer>();
        defaultSortingOrder = spriteRenderer.sortingOrder;

        animator = animatorObj.GetComponent<Animator>();

        nose = noseObj.GetComponent<Nose>();

        circleCollider = GetComponent<CircleCollider2D>();
        boxCollider = GetComponent<BoxCollider2D>();

        onGroundScale = this.gameObject.transform.localScale;
    }

    void Update()
    {
        // On the first frame, any unset pick-up or put-down clip is filled from the scene-wide
        // SceneSounds clips. The used and fall clips have no fallback: they only log a warning,
        // and their playback is skipped while null.
        if (firstUpdate)
        {
            firstUpdate = false;

            if (!pickUpSound && SceneSounds.instance != null && SceneSounds.instance.burpSound != null)
            {
                pickUpSound = SceneSounds.instance.burpSound;
            }

            if (!putDownSound && SceneSounds.instance != null && SceneSounds.instance.placeObject != null)
            {
                putDownSound = SceneSounds.instance.placeObject;
            }

            if (!toiletPaperUsedSound)
            {
                Debug.LogWarning("No Sound " + gameObject.name);
            }

            if (!toiletPaperFall)
            {
                Debug.LogWarning("No Sound " + gameObject.name);
            }
        }

        Scale();
        PositionScaleSmoothly();

        // To calculate z axis position of object on B2D...
        x = inputPosition.x;
        y = inputPosition.y;
        z = Mathf.Abs(Camera.main.transform.position.z - gameObject.transform.position.z);

        tmpPosition = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));

        // The animator object being destroyed is taken as the end of this tissue; it is dropped
        // from the reorder list and the box's list first so neither keeps a dead reference. The
        // rest of the frame reads the animator, so it is skipped.
        if (!animatorObj)
        {
            SortDragableObjects.instance.RemoveFromReorderList(gameObject);
            tissueBox.woolObjects.Remove(gameObject);
            Destroy(gameObject);
            return;
        }

        CleanNose();

        UsingTissueNow();

        Fall();

        // Stored after Fall runs, so the next frame's Fall compares against this frame's position
        // and only raycasts while the tissue is moving.
        lastPos = gameObject.transform.position;

        PlayAfterUseSound();

        // Only set in z-order mode over an open bin. Slides x toward the destroyer at 20 units per
        // second (0.4 units in a 0.02 s frame) and leaves y and z untouched here.
        if (needToMoveToDestroyer)
        {
            Vector3 pos = gameObject.transform.position;
            pos.x = Mathf.MoveTowards(gameObject.transform.position.x, recycleBinDestroyer.transform.position.x, 20 * Time.deltaTime);
            gameObject.transform.position = pos;
        }

        // Whenever the bin has closed while a used tissue is still controllable, a delayed open is
        // requested again.
        if (dirty && !recycleBin.opened && isEnabledControl)
        {
            recycleBin.OpenWithDelay();
        }

        // Started by the nose hit in CleanNose. After timeToMouthShutAnimation seconds (1.5 by
        // default), the character goes idle, but only if it is still in the blinded, mouth-shut
        // loop.
        if (needToResetMouthShutedAnimation)
        {
            timerToMouthShutAnimation += Time.deltaTime;

            if (timerToMouthShutAnimation >= timeToMouthShutAnimation)
            {
                if (CharacterAnimationManager.instance != null && CharacterAnimationManager.instance.IsBlindedAndMouthShutedStrongLoop())
                {
                    CharacterAnimationManager.instance.MakeIdle(0.2f, true);
                }

                timerToMouthShutAnimation = 0.0f;
                needToResetMouthShutedAnimation = false;
            }
        }

        // Hovering a held tissue over the bin's collider opens the bin at once, unlike the delayed
        // open used for a dirty tissue.
        if (inAir)
        {
            RaycastHit2D[] layerHits = Physics2D.RaycastAll(transform.position, Camera.main.transform.forward);
            foreach (RaycastHit2D hit in layerHits)
            {
                if (hit.collider != null)
                {
                    if (hit.collider.gameObject == recycleBinCollider.gameObject)
                    {
                        recycleBin.Open();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the used sound once per tissue, on the first frame the base layer is in
    /// AfterUseAnimation.
    /// </summary>
    void PlayAfterUseSound()
    {
        if (!playedAfterUseSound)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("AfterUseAnimation"))
            {
                playedAfterUseSound = true;

                if (AudioPlayer.instance != null && toiletPaperUsedSound != null && needToPlayPaperUsedSound)
                {
                    AudioPlayer.instance.PlayOneShot(toiletPaperUsedSound, 0f);
                }
            }
        }
    }

    /// <summary>
    /// MoveTowards limits the change to scaleSpeed per second of vector distance. For example,
    /// (1,1,1) to (1.2,1.2,1) is about 0.28 apart, so at 0.4 the grow takes about 0.7 s.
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
    /// Eases from positionOnMouseDown toward the latest target for timeToSmoothFollow seconds, then
    /// clears both flags so later targets are applied directly. Lerp clamps the ratio, so the final
    /// frame lands exactly on the target.
    /// </summary>
    public void PositionScaleSmoothly()
    {
        if (isLerpingOnPositionChange)
        {
            if (needToFollowSmoothly)
            {
                if (needToSmoothPositionChange)
                {
                    timerToSmoothFollow += Time.deltaTime;

                    gameObject.transform.position = Vector3.Lerp(positionOnMouseDown, LastPositionOnHandToComeSmoothly, timerToSmoothFollow / timeToSmoothFollow);

                    if (timerToSmoothFollow >= timeToSmoothFollow)
                    {
                        needToSmoothPositionChange = false;
                        needToFollowSmoothly = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts only for a held tissue that has not yet wiped, whose ray hits the nose while the nose
    /// is not in use. The hit sets animator State to 1, starts the idle timer, requests a delayed
    /// bin open and cleans the nose. It also marks the tissue dirty, so the check never repeats.
    /// </summary>
    void CleanNose()
    {
        if (inAir && !dirty)
        {
            RaycastHit2D[] layerHits = Physics2D.RaycastAll(transform.position, Camera.main.transform.forward);
            foreach (RaycastHit2D hit in layerHits)
            {
                if (hit.collider != null)
                {
                    if (hit.collider.gameObject == noseObj && !nose.isInUse)
                    {
                        if (CharacterAnimationManager.instance != null)
                        {
                            CharacterAnimationManager.instance.MakeBlindAndMouthShutStrongLOOP(0.1f, true, false);

                            needToResetMouthShutedAnimation = true;

                            timerToMouthShutAnimation = 0.0f;
                        }

                        animator.SetInteger("State", 1);

                        recycleBin.OpenWithDelay();

                        nose.SetCleanNose();

                        dirty = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// While UsingAnimation plays, the body is kinematic and the nose is marked in use. On the
    /// first frame after it ends, physics and ground depth or sorting order return, and the box
    /// collider is swapped for the circle collider.
    /// </summary>
    void UsingTissueNow()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("UsingAnimation"))
        {
            GetComponent<Rigidbody2D>().isKinematic = true;
            isInUseAnimaionPlaying = true;
            nose.isInUse = true;
        }
        else if (isInUseAnimaionPlaying)
        {
            GetComponent<Rigidbody2D>().isKinematic = false;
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
            isInUseAnimaionPlaying = false;
            nose.isInUse = false;
            circleCollider.enabled = true;
            boxCollider.enabled = false;
        }
    }

    /// <summary>
    /// Only a released tissue that moved since the last frame casts, up to 10 units. Over an open
    /// bin it loses control; over the destroyer, once control is lost, it is cleaned up and
    /// destroyed.
    /// </summary>
    void Fall()
    {
        if (!inAir)
        {
            if (gameObject.transform.position != lastPos)
            {
                RaycastHit2D[] layerHits = Physics2D.RaycastAll(gameObject.transform.position, Camera.main.transform.forward, 10);
                if (layerHits != null && layerHits.Length > 0)
                {
                    foreach (RaycastHit2D hit in layerHits)
                    {
                        if (hit.collider != null)
                        {
                            if (hit.collider.gameObject == recycleBinCollider && recycleBin.opened)
                            {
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

                            // Both checks share one loop, so if the bin collider comes first in
                            // the hit array, control is lost and the tissue destroyed in the same
                            // frame.
                            if (hit.collider.gameObject == recycleBinDestroyer && !isEnabledControl)
                            {
                                recycleBin.Close();

                                SortDragableObjects.instance.RemoveFromReorderList(gameObject);
                                tissueBox.woolObjects.Remove(gameObject);

                                if (AudioPlayer.instance != null && toiletPaperFall != null && needToPlayPaperFallSound)
                                {
                                    AudioPlayer.instance.PlayOneShot(toiletPaperFall, 0f);
                                }

                                if (CharacterAnimationManager.instance != null && CharacterAnimationManager.instance.IsBlindedAndMouthShutedStrongLoop())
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

    /// <summary>
    /// Lifting makes the body kinematic so it does not fall while held, and raises it to in-air
    /// depth or sorting order 10. The nose is marked dirty only if neither the tissue nor the nose
    /// is in use. The sink tap is closed even when control is disabled.
    /// </summary>
    public void MouseDown(Vector3 inputPosition)
    {
        if (isEnabledControl)
        {
            if (firstTime)
            {
                firstTime = false;
            }

            needToFollowSmoothly = isLerpingOnPositionChange;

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

            gameObject.layer = 9;

            if (!dirty && !nose.isInUse)
            {
                nose.SetDirtyNose();
            }

            // Use next 2 lines to show tissue even nose is blind, that is why there is 3 state animations...
            if (!animatorObj.activeInHierarchy)
            {
                animatorObj.SetActive(true);
            }

            SetScaleUp();

            // 2- TISSUE SOUND - PICK
            if (AudioPlayer.instance != null && pickUpSound != null && needToPlayPickUpSound)
            {
                AudioPlayer.instance.PlayOneShot(pickUpSound, 0f, 1f);
            }

            // Recorded before PositionChange, so the easing starts from where the tissue lay
            // rather than from the new target.
            positionOnMouseDown = gameObject.transform.position;
            timerToSmoothFollow = 0;

            PositionChange(inputPosition);
        }

        if (SinkTap.instance != null)
        {
            SinkTap.instance.Close();
        }
    }

    /// <summary>
    /// During the grab easing the target is only stored for PositionScaleSmoothly; afterwards, or
    /// with lerping off, the position is set directly.
    /// </summary>
    public void SetPositionChangeSmooth(Vector3 tmpPosition)
    {
        if (isLerpingOnPositionChange)
        {
            needToSmoothPositionChange = true;
            LastPositionOnHandToComeSmoothly = tmpPosition;
        }

        if (!needToFollowSmoothly)
        {
            gameObject.transform.position = tmpPosition;
        }
    }

    public void MouseDrag(Vector3 inputPosition)
    {
        if (isEnabledControl)
        {
            this.inputPosition = inputPosition;

            PositionChange(inputPosition);
        }
    }

    /// <summary>
    /// The screen point is converted at the tissue's own camera distance, keeping its z, and x and
    /// y are clamped to the screen corners. An offset is then added by animator state, and nothing
    /// moves during UsingAnimation. For example, an unused tissue whose input lands at (2,3) gets a
    /// target of (2,4) with the default offsets. Because the offset is added after the clamp, the
    /// target can pass the screen edge.
    /// </summary>
    void PositionChange(Vector3 inputPosition)
    {
        this.inputPosition = inputPosition;

        x = inputPosition.x;
        y = inputPosition.y;
        z = Mathf.Abs(Camera.main.transform.position.z - gameObject.transform.position.z);

        tmpPosition = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));
        tmpPosition.z = gameObject.transform.position.z;

        minXYZ = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
        maxXYZ = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));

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

        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("UsingAnimation"))
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("NotUsedTissue"))
            {
                tmpPosition.x += xOffsetAfterUse;
                tmpPosition.y += yOffsetAfterUse;
            }
            else
            {
                tmpPosition.x += xOffset;
                tmpPosition.y += yOffset;
            }

            SetPositionChangeSmooth(tmpPosition);
        }
    }

    /// <summary>
    /// Stops the easing and re-sorts the object, then returns it to physics at ground depth, layer
    /// and sorting order. PlaceOnGround may then pin it, and the shrink starts.
    /// </summary>
    public void MouseUp(Vector3 inputPosition)
    {
        if(isEnabledControl)
        {
            needToFollowSmoothly = false;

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

            PlaceOnGround();

            SetScaleDown();
            timerToSmoothFollow = 0;
        }
    }

    /// <summary>
    /// The ray starts below the tissue: 1 unit lower before use, 0.6 after the circle collider is
    /// enabled (defaults). Each hit on layer 10, 11 or 13 makes the body kinematic again, so it
    /// stays where dropped, and plays the put-down sound once per such hit.
    /// </summary>
    void PlaceOnGround()
    {
        rayPosition = transform.position;

        if (circleCollider.enabled)
        {
            rayPosition.y = rayPosition.y + colliderYOffsetAfterCollider;
        }
        else
        {
            rayPosition.y = rayPosition.y + colliderYOffset;
        }

        RaycastHit2D[] layerHits = Physics2D.RaycastAll(rayPosition, Camera.main.transform.forward);
        foreach (RaycastHit2D hit in layerHits)
        {
            if (hit)
            {
                if (hit.collider != null)
                {
                    if (hit.collider.gameObject.layer == 10 || hit.collider.gameObject.layer == 11 || hit.collider.gameObject.layer == 13)
                    {
                        GetComponent<Rigidbody2D>().isKinematic = true;

                        // 2- TISSUE SOUND - PUT DOWN
                        if (AudioPlayer.instance != null && putDownSound != null && needToPlayPutDownSound)
                        {
                            AudioPlayer.instance.PlayOneShot(putDownSound, 0f, 1f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A falling tissue that hits layer 11, 12, 13 or 16 plays the put-down sound; layer 10 counts
    /// in PlaceOnGround but not here.
    /// </summary>
    public void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.layer == 11 || coll.gameObject.layer == 12 || coll.gameObject.layer == 13 || coll.gameObject.layer == 16)
        {
            // 2- TISSUE SOUND - PUT DOWN
            if (AudioPlayer.instance != null && putDownSound != null && needToPlayPutDownSound)
            {
                AudioPlayer.instance.PlayOneShot(putDownSound, 0f, 1f);
            }
        }
    }
}
