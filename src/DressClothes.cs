/*
 * Moves one draggable garment sprite through pick-up, drag, drop and return. MouseDown takes the
 * garment in the matching body slot off, raises the sorting order and starts scaling up; MouseDrag
 * moves the garment under the finger, eased at first. MouseUp starts scaling down, and
 * ReleasedMouse raycasts for the character center. Update then runs flag-driven motions in a fixed
 * order: scaling, drag easing, the return to a reserved cupboard place, and the flight onto the
 * body. That flight ends by handing the garment to BodyClothes and hiding its sprite.
 */
using UnityEngine;

public class DressClothes : MonoBehaviour, TouchableInterface
{
    public AudioClip pickUpDressSound;
    public AudioClip PutDownDressSound;
    public GameObject objectCenter;

    public GameObject[] shadowObjs;

    public GameObject touchObj;

    /// <summary>
    /// Sorting order used while the garment is held. inCupboardSortingOrder is replaced in Start
    /// with the sprite's own order and restored when the garment is back in the cupboard.
    /// </summary>
    public int inAirSortingOrder = 200;
    public int inCupboardSortingOrder;
    /// <summary>
    /// Scale the garment shrinks toward during its flight to the body; BodyClothes resets it to
    /// startScale on arrival.
    /// </summary>
    private Vector3 onBodyScale = new Vector3(0.5f, 0.5f, 0.5f);
    private Vector3 lastPositionOnHand = Vector3.zero;
    /// <summary>
    /// Together with the distance, sets the flight time: the flight takes distance divided by this
    /// value, e.g. 0.2 seconds for 2 units at 10.
    /// </summary>
    private float returnMultiplyer = 10;
    /// <summary>
    /// World units per second toward the cupboard place; the first leg of a two-leg return uses two
    /// thirds of it.
    /// </summary>
    public float comeBackSpeed = 0.8f;
    /// <summary>
    /// yOffset is added to the touch point while dragging, and zOffset becomes the held garment's
    /// world z.
    /// </summary>
    public float yOffset = 1.5f;
    public float zOffset = -2;

    /// <summary>
    /// Matched against PlaceInCupboard.clotheType when a cupboard place is picked.
    /// </summary>
    public int clotheType;

    /// <summary>
    /// top and bottom together mean a one-piece outfit. MouseDown and the arrival code test top
    /// only, top and bottom, bottom only, socks, then boots, so top and bottom win over socks and
    /// boots.
    /// </summary>
    public bool top;
    public bool bottom;
    public bool socks;
    public bool boots;
    public Texture textureOnBody;

    private SpriteRenderer spriteRenderer;

    private Sprite imageOfClothe;

    private float startZPosition;

    /// <summary>
    /// Written by BodyClothes when the garment is put on or taken off.
    /// </summary>
    public bool onBodyNow;
    public Vector3 startScale;

    /// <summary>
    /// Point the garment flies to after release. The raycast in ReleasedMouse tests against
    /// CharacterCreator.characterCenter instead, so these can be two different objects.
    /// </summary>
    public GameObject characterCenterAcctual;

    private float returnTimer = 0;

    private bool needToPutClothes = false;
    private bool releasedMouse = false;

    /// <summary>
    /// Keeps the needToTeleport argument until the frame the flight ends and the Remove call is
    /// made.
    /// </summary>
    private bool needToTeleport2 = false;

    private bool needToComeBackToCupboard = false;
    /// <summary>
    /// Reserved cupboard hanging point. It is set to null on arrival, which ends the return on the
    /// following frame.
    /// </summary>
    private GameObject placeToComeBack = null;

    /// <summary>
    /// Set when the reserved place lies above or below the cupboard bounds. The garment then first
    /// moves to the cupboard's bounds object before heading to the place.
    /// </summary>
    private bool needToPartialyReturn = false;

    private float x;
    private float y;
    private float z;
    private Vector3 tmpPosition;
    public float xOffset;
    private Vector3 minXYZ;
    private Vector2 maxXYZ;
    /// <summary>
    /// True from MouseDown until the eased move first catches up with the finger; while it is true,
    /// drags only update the target.
    /// </summary>
    public bool needToFollowSmoothly = false;
    private bool needToSmoothPositionChange = false;

    /// <summary>
    /// Target scale while held, used only when isScalingOnPressNRelease is set; onGroundScale is
    /// the scale recorded in Start.
    /// </summary>
    public Vector3 inAirScale;
    private Vector3 onGroundScale;
    public float scaleSpeed = 0.4f;
    public bool isScalingOnPressNRelease;
    protected bool needToScaleUp;
    protected bool needToScaleDown;

    private Vector3 LastPositionOnHandToComeSmoothly;
    /// <summary>
    /// Reset to scaleSpeed on press and on release, and multiplied by 1.2 on each eased frame.
    /// </summary>
    public float smoothMoveSpeed;
    public bool isLerpingOnPositionChange = true;

    public void MouseOver(Vector3 InputPosition)
    {
    }

    public void MouseExit(Vector3 InputPosition)
    {
    }

    /// <summary>
    /// Records the garment's cupboard look: sorting order, sprite, scale and z. The rest of the
    /// class restores these after the sprite is nulled or the order is raised.
    /// </summary>
    void Start()
    {
        spriteRenderer = this.GetComponent<SpriteRenderer>();

        inCupboardSortingOrder = spriteRenderer.sortingOrder;

        imageOfClothe = spriteRenderer.sprite;

        onGroundScale = this.gameObject.transform.localScale;

        startZPosition = this.gameObject.transform.position.z;

        startScale = this.gameObject.transform.localScale;
    }

    public void SetInAirSortingOrder()
    {
        spriteRenderer.sortingOrder = inAirSortingOrder;
    }

    /// <summary>
    /// Does nothing until ReleasedMouse sets releasedMouse. If the character center was hit, the
    /// flight is animated every frame until arrival; otherwise the cupboard return is started in
    /// this same frame and the flag is cleared.
    /// </summary>
    private void ReleasedMouseUpdate()
    {
        if (releasedMouse)
        {
            if (needToPutClothes)
            {
                returnTimer += Time.deltaTime;
                // Keeps the garment's own z, so only x and y move toward the character center.
                Vector3 targetPosition = new Vector3(characterCenterAcctual.transform.position.x, characterCenterAcctual.transform.position.y, this.gameObject.transform.position.z);
                // At returnTimer 0 the SmoothStep input is 0.5, giving 0.5, and 0.5*2-1 is 0, so
                // the garment starts at lastPositionOnHand. The input reaches 1 when returnTimer
                // equals distance/10, giving t = 1 and the exact target. With zero distance, the
                // first frame's division gives infinity, which clamps to 1, so the garment lands
                // at once.
                this.gameObject.transform.position = Vector3.Lerp(lastPositionOnHand, targetPosition, Mathf.SmoothStep(0,1,(returnTimer / Vector2.Distance(lastPositionOnHand, targetPosition)) * returnMultiplyer * 0.5f + 0.5f) * 2 - 1);

                // Steps by scaleSpeed per frame, not per second, so at 0.4 the scale reaches
                // onBodyScale within a few frames.
                this.gameObject.transform.localScale = Vector3.MoveTowards(this.gameObject.transform.localScale, onBodyScale, scaleSpeed);

                // Exact arrival is reachable because the clamped t reaches 1, and Lerp then
                // returns targetPosition itself.
                if (this.gameObject.transform.position == targetPosition)
                {
                    needToPutClothes = false;
                    releasedMouse = false;
                    // Without a body texture or BodyClothes, the flight still ends, but the
                    // garment stays at the character center with its sprite showing and no slot
                    // taken.
                    if (textureOnBody != null && BodyClothes.instance != null)
                    {
                        if (top && !bottom)
                        {
                            // The Remove call resets the previous garment's flags, scale and
                            // texture before this one replaces it; needToTeleport2 decides whether
                            // that garment is sent back to the cupboard.
                            BodyClothes.instance.RemoveTop(needToTeleport2);
                            BodyClothes.instance.PutTop(textureOnBody, this.gameObject);
                        }
                        else if (top && bottom)
                        {
                            BodyClothes.instance.RemoveTopNBottom(needToTeleport2);
                            BodyClothes.instance.PutTopNBottom(textureOnBody, this.gameObject);
                        }
                        else if (!top && bottom)
                        {
                            BodyClothes.instance.RemoveBottom(needToTeleport2);
                            BodyClothes.instance.PutBottom(textureOnBody, this.gameObject);
                        }
                        else if (socks)
                        {
                            BodyClothes.instance.RemoveSocks(needToTeleport2);
                            BodyClothes.instance.PutSocks(textureOnBody, this.gameObject);
                        }
                        else if (boots)
                        {
                            BodyClothes.instance.RemoveBoots(needToTeleport2);
                            BodyClothes.instance.PutBoots(textureOnBody, this.gameObject);
                        }

                        // The body texture now shows the garment, so its sprite is hidden;
                        // SetComeBackToCupboard, SetTeleportToCupboard and MouseDown bring
                        // imageOfClothe back.
                        if (spriteRenderer.sprite != null)
                        {
                            spriteRenderer.sprite = null;
                        }
                    }
                }
            }
            else
            {
                releasedMouse = false;

                // Reserves a cupboard place and parents to it now; the movement itself runs in
                // ComeBackToCupboard on later frames.
                SetComeBackToCupboard();

                if (DressCupboard.instance != null && placeToComeBack != null)
                {
                    // Only the vertical extent of the cupboard renderer is checked; a place above
                    // or below it starts the two-leg return.
                    if (DressCupboard.instance.boundsOfCupboard.GetComponent<Renderer>().bounds.min.y > placeToComeBack.transform.position.y ||
                        DressCupboard.instance.boundsOfCupboard.GetComponent<Renderer>().bounds.max.y < placeToComeBack.transform.position.y)
                    {
                        needToPartialyReturn = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// MouseUp calls this with false. It only decides whether the drop is on the character, and the
    /// motion starts in the next ReleasedMouseUpdate. Clearing needToPutClothes first makes a
    /// missed drop, or one without CharacterCreator, fall back to the cupboard return.
    /// </summary>
    public void ReleasedMouse(bool needToTeleport)
    {
        lastPositionOnHand = this.gameObject.transform.position;
        returnTimer = 0;
        needToPutClothes = false;
        releasedMouse = true;

        if (AudioPlayer.instance != null && PutDownDressSound != null)
        {
            AudioPlayer.instance.PlayOneShot(PutDownDressSound, 0, 1);
        }

        if (CharacterCreator.instance != null)
        {
            // Collects the 2D colliders the cast from the garment's position passes within 10
            // units, then stops at the first hit that is the character center.
            RaycastHit2D[] hits = Physics2D.RaycastAll(this.gameObject.transform.position, Camera.main.transform.forward, 10.0f);
            for (int i = 0; i < hits.Length; i++)
            {
                RaycastHit2D hit = hits[i];
                if (hit.collider.gameObject == CharacterCreator.instance.characterCenter)
                {
                    needToPutClothes = true;
                    needToTeleport2 = needToTeleport;
                    // Detaching from the cupboard place makes the flight run in plain world space,
                    // free of any parent's motion.
                    this.gameObject.transform.parent = null;

                    // Stopping the named coroutine before starting it again leaves one pending
                    // run, restarted with 0.5 on each drop onto the character.
                    DressStates.instance.StopCoroutine("MakeAmazedOrThankYouAfter");
                    DressStates.instance.StartCoroutine("MakeAmazedOrThankYouAfter", 0.5f);

                    break;
                }
            }
        }
    }

    /// <summary>
    /// If no free place of this clotheType exists, placeToComeBack stays null, and the next
    /// ComeBackToCupboard call ends the return at once. The garment is then left where it was
    /// dropped, with its cupboard sorting order restored. Otherwise the in-air order is kept until
    /// arrival.
    /// </summary>
    public void SetComeBackToCupboard()
    {
        needToComeBackToCupboard = true;

        if (DressCupboard.instance != null)
        {
            placeToComeBack = SelectPlaceToComeBack();

            if (placeToComeBack != null)
            {
                // Only the parent changes here; Unity keeps the world position, so
                // ComeBackToCupboard can animate from the drop point.
                this.gameObject.transform.parent = placeToComeBack.transform;
            }
        }

        if (spriteRenderer.sprite != imageOfClothe)
        {
            spriteRenderer.sprite = imageOfClothe;
        }

        touchObj.SetActive(false);
    }

    /// <summary>
    /// Instant form of the return, called by BodyClothes when a worn garment is removed with
    /// teleport. It reserves a place, snaps there, and restores the cupboard sprite, sorting order
    /// and shadows in one call; touchObj is turned off only when a place was found.
    /// </summary>
    public void SetTeleportToCupboard()
    {
        if (DressCupboard.instance != null)
        {
            placeToComeBack = SelectPlaceToComeBack();

            if (placeToComeBack != null)
            {
                this.gameObject.transform.parent = placeToComeBack.transform;
                this.gameObject.transform.position = placeToComeBack.transform.position;

                touchObj.SetActive(false);
            }
        }

        if (spriteRenderer.sprite != imageOfClothe)
        {
            spriteRenderer.sprite = imageOfClothe;
        }

        if (spriteRenderer.sortingOrder != inCupboardSortingOrder)
        {
            spriteRenderer.sortingOrder = inCupboardSortingOrder;
        }

        foreach (GameObject go in shadowObjs)
        {
            go.SetActive(true);
        }
    }

    /// <summary>
    /// Takes the first entry in placesForClothes whose clotheType matches and which is not
    /// occupied, skipping entries without PlaceInCupboard. The place is marked occupied at once so
    /// a later call here skips it. Returns its placeToHang, or null when none is free.
    /// </summary>
    private GameObject SelectPlaceToComeBack()
    {
        GameObject returnPlaceToCameBack = null;

        foreach (GameObject go in DressCupboard.instance.placesForClothes)
        {
            if (go.GetComponent<PlaceInCupboard>())
            {
                PlaceInCupboard placeInCupboard = go.GetComponent<PlaceInCupboard>();
                if (placeInCupboard.clotheType == clotheType &&
                    !placeInCupboard.isSomethingOnIt)
                {
                    returnPlaceToCameBack = placeInCupboard.placeToHang;
                    placeInCupboard.isSomethingOnIt = true;

                    break;
                }
            }
        }

        return returnPlaceToCameBack;
    }

    // Update is called once per frame
    void Update()
    {
        // Order matters within a frame: a return started by ReleasedMouseUpdate runs after
        // ComeBackToCupboard has already been called, so its movement begins on the next frame.
        Scale();

        PositionScaleSmoothly();

        if (needToComeBackToCupboard)
        {
            ComeBackToCupboard();
        }

        ReleasedMouseUpdate();

        // touchObj follows the garment's x and y but keeps its own z.
        Vector3 tTargetPosition = this.gameObject.transform.position;
        tTargetPosition.z = touchObj.transform.position.z;
        touchObj.transform.position = tTargetPosition;
    }

    /// <summary>
    /// While a place is reserved, the garment moves toward the cupboard bounds object if
    /// needToPartialyReturn is set, otherwise toward the place. On reaching the place it drops
    /// placeToComeBack and shows the shadows. The next call then ends the return and restores the
    /// cupboard sorting order, one frame after arrival.
    /// </summary>
    private void ComeBackToCupboard()
    {
        if (placeToComeBack != null)
        {
            if (needToPartialyReturn)
            {
                if (DressCupboard.instance != null)
                {
                    // The target includes the bounds object's z. Example: with comeBackSpeed 0.8
                    // this leg moves about 0.53 units per second.
                    this.gameObject.transform.position = Vector3.MoveTowards(this.gameObject.transform.position, DressCupboard.instance.boundsOfCupboard.transform.position, (comeBackSpeed/1.5f) * Time.deltaTime);
                    if (this.gameObject.transform.position == DressCupboard.instance.boundsOfCupboard.transform.position)
                    {
                        needToPartialyReturn = false;
                    }
                }
                else
                {
                    needToPartialyReturn = false;
                }
            }
            else if (this.gameObject.transform.position == placeToComeBack.transform.position)
            {
                placeToComeBack = null;

                foreach (GameObject go in shadowObjs)
                {
                    go.SetActive(true);
                }
            }
            else
            {
                this.gameObject.transform.position = Vector3.MoveTowards(this.gameObject.transform.position, placeToComeBack.transform.position, comeBackSpeed * Time.deltaTime);
            }
        }
        else if (needToComeBackToCupboard)
        {
            needToComeBackToCupboard = false;

            spriteRenderer.sortingOrder = inCupboardSortingOrder;
        }
    }

    /// <summary>
    /// A press clears the body slot that this garment's flags point to, whichever garment is in it,
    /// without teleporting that garment.
    /// </summary>
    public void MouseDown(Vector3 inputPosition)
    {
        smoothMoveSpeed = scaleSpeed;

        // Easing is armed only when isLerpingOnPositionChange is set, and smoothMoveSpeed restarts
        // from scaleSpeed for the new catch-up.
        needToFollowSmoothly = isLerpingOnPositionChange;

        if (SkinDyes.instance != null)
        {
            SkinDyes.instance.TellToDie();
        }

        if (Doors.instance != null && !Doors.instance.isOpened)
        {
            Doors.instance.Open();
            Doors.instance.DriveIn();
        }

        if (CharacterCreator.instance != null && BodyClothes.instance != null)
        {
            if (top && !bottom)
            {
                BodyClothes.instance.RemoveTop(false);
            }
            else if (top && bottom)
            {
                BodyClothes.instance.RemoveTopNBottom(false);
            }
            else if (!top && bottom)
            {
                BodyClothes.instance.RemoveBottom(false);
            }
            else if (socks)
            {
                BodyClothes.instance.RemoveSocks(false);
            }
            else if (boots)
            {
                BodyClothes.instance.RemoveBoots(false);
            }

            // The sprite nulled here is set back to imageOfClothe by the next check, so after a
            // press the cupboard image shows.
            if (spriteRenderer.sprite != null)
            {
                spriteRenderer.sprite = null;
            }
        }

        if (spriteRenderer.sprite != imageOfClothe)
        {
            spriteRenderer.sprite = imageOfClothe;
        }
        
        // The raised order makes the held garment draw above the cupboard and the body.
        if (spriteRenderer.sortingOrder != inAirSortingOrder)
        {
            spriteRenderer.sortingOrder = inAirSortingOrder;
        }

        SetScaleUp();

        if (AudioPlayer.instance != null && pickUpDressSound != null)
        {
            AudioPlayer.instance.PlayOneShot(pickUpDressSound, 0, 1);
        }
    }

    public void MouseDrag(Vector3 inputPosition)
    {
        PositionChange(inputPosition);
    }

    /// <summary>
    /// Converts the touch point to world space at the garment's depth from the camera and shifts it
    /// by xOffset and yOffset; the final z is zOffset. Example: with yOffset 1.5 the garment sits
    /// 1.5 units above the finger.
    /// </summary>
    public void PositionChange(Vector3 inputPosition)
    {
        x = inputPosition.x;
        y = inputPosition.y;
        z = Camera.main.transform.position.z - this.gameObject.transform.position.z;
        tmpPosition = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));
        tmpPosition.z = startZPosition;
        tmpPosition.x += xOffset;
        tmpPosition.y += yOffset;
        tmpPosition.z = zOffset;

        // x and y are clamped to the world positions of the screen's corners, so the garment stays
        // on screen.
        minXYZ = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
        maxXYZ = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        if (tmpPosition.x < minXYZ.x) tmpPosition.x = minXYZ.x;
        else if (tmpPosition.x > maxXYZ.x) tmpPosition.x = maxXYZ.x;
        if (tmpPosition.y < minXYZ.y) tmpPosition.y = minXYZ.y;
        else if (tmpPosition.y > maxXYZ.y) tmpPosition.y = maxXYZ.y;

        SetPositionChangeSmooth(tmpPosition);
    }

    /// <summary>
    /// While needToFollowSmoothly is set, only the target is updated and PositionScaleSmoothly
    /// moves the garment; once the first catch-up ends, each drag places the garment directly.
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
            this.gameObject.transform.position = tmpPosition;
        }
    }

    /// <summary>
    /// Clearing needToFollowSmoothly ends any easing in progress, so the garment drops where it is
    /// rather than at the last drag target.
    /// </summary>
    public void MouseUp(Vector3 inputPosition)
    {
        smoothMoveSpeed = scaleSpeed;

        needToFollowSmoothly = false;
        lastPositionOnHand = this.gameObject.transform.position;
        returnTimer = 0;

        SetScaleDown();

        ReleasedMouse(false);
    }

    /// <summary>
    /// Scale-up wins over scale-down. SetScaleDown does not clear needToScaleUp, so a garment
    /// released before reaching inAirScale finishes growing first and shrinks afterwards.
    /// </summary>
    public void Scale()
    {
        if (isScalingOnPressNRelease)
        {
            if (needToScaleUp)
            {
                // scaleSpeed is per second here, unlike the per-frame step used during the flight
                // to the body.
                this.gameObject.transform.localScale = Vector3.MoveTowards(this.gameObject.transform.localScale, inAirScale, scaleSpeed * Time.deltaTime);
                if (this.gameObject.transform.localScale == inAirScale)
                {
                    needToScaleUp = false;
                }
            }
            else if (needToScaleDown)
            {
                this.gameObject.transform.localScale = Vector3.MoveTowards(this.gameObject.transform.localScale, onGroundScale, scaleSpeed * Time.deltaTime);
                if (this.gameObject.transform.localScale == onGroundScale)
                {
                    needToScaleDown = false;
                }
            }
        }
    }

    /// <summary>
    /// The speed grows by a factor of 1.2 each frame, so the catch-up accelerates. With scaleSpeed
    /// 0.4, the first three frames move at 0.4, 0.48 and 0.576 units per second.
    /// </summary>
    public void PositionScaleSmoothly()
    {
        if(isLerpingOnPositionChange && needToFollowSmoothly && needToSmoothPositionChange)
        {
            this.gameObject.transform.position = Vector3.MoveTowards(this.gameObject.transform.position, LastPositionOnHandToComeSmoothly, smoothMoveSpeed * Time.deltaTime);
            smoothMoveSpeed *= 1.2f;

            if (this.gameObject.transform.position == LastPositionOnHandToComeSmoothly)
            {
                needToSmoothPositionChange = false;
                needToFollowSmoothly = false;
            }
        }
    }

    /// <summary>
    /// Clearing needToScaleDown makes a press during shrinking switch straight back to growing.
    /// </summary>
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
}
