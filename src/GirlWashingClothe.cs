/*
 * Moves one draggable garment through a laundry cycle. It starts on the body, is dragged into the
 * washing machine while dirty, and is dragged out clean into the bin once the machine has dried.
 * Touch callbacks set one of three movement flags (body, machine, bin), and Update advances the
 * active one each frame, calling BodyClothesWashing to paint or clear the garment on the
 * character. Start picks the garment's textures and sprites from CharacterCreator by garment kind
 * and whichToCreate. Update switches isWetNClean on once WashingSceneStates reports mashineDried.
 * Scaling toward inAirScale on press, and back on release, runs alongside the movement.
 */
using UnityEngine;

public class GirlWashingClothe : MonoBehaviour, TouchableInterface 
{
    public GameObject touchObj;
    /// <summary>
    /// Sorting order while held; inMashineSortingOrder and inBinSortingOder take over once it lands
    /// in the machine or the bin.
    /// </summary>
    public int inAirSortingOrder = 200;
    public int inMashineSortingOrder;
    public int inBinSortingOder;

    public float distanceToBin = 5f;
    /// <summary>
    /// Starts true and is cleared by SetComeToMashine at the moment of release, so a garment
    /// dropped on the machine can no longer go back to the body.
    /// </summary>
    public bool isDirty = true;
    /// <summary>
    /// Garment kind flags; top and bottom together mean a combined garment. Start tests them in the
    /// order top, bottom, socks, boots, so only the first matching kind picks the assets.
    /// </summary>
    public bool top;
    public bool bottom;
    public bool socks;
    public bool boots;
	public Texture textureOnBody;
    public GameObject placeOnBody;
    public GameObject placeInBin;
    public GameObject placeInMashine;
	/// <summary>
	/// World units per second for MoveTowards; at 0.3 a garment 3 units from its target takes 10
	/// seconds to arrive.
	/// </summary>
	public float speed = 0.3f;
    /// <summary>
    /// Added to the dragged world y, so the garment is drawn that many units above the touch point.
    /// </summary>
    public float yOffset = 2f;

    public bool isWetNClean = false;
    public Sprite dirtyClotheImage;
    public Sprite inMashineClotheImage;
    public Sprite cleanClotheImage;
    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// Captured in Start; movement targets and drags reuse it, so the garment keeps its original
    /// depth until it is parented into the machine.
    /// </summary>
    private float startZPosition;
    private Vector3 newPosition;
    private bool needToComeToBody;
    private bool needToComeToMashine;
    private bool needToComeToBin;
    /// <summary>
    /// Stays false until PutClotheOnBody succeeds, and Update retries it every frame, so the
    /// garment appears on the body as soon as textureOnBody and BodyClothesWashing.instance are
    /// both available.
    /// </summary>
    private bool firstPutting; 
    /// <summary>
    /// Makes the mashineDried check a one-way switch that fires at most once.
    /// </summary>
    private bool clotheAlreadyBecameWetNClean;

    private float x, y;
    private Vector3 tmpPosition;

    public WashingMashineDoors washingMashineDoors;

    //Scaling
    public Vector3 inAirScale;
    /// <summary>
    /// The starting localScale, recorded in Start as the target for scaling down.
    /// </summary>
    private Vector3 onGroundScale;
    public bool isScalingOnPressNRelease;
    public float scaleSpeed = 0.4f;
    protected bool needToScaleUp;
    protected bool needToScaleDown;


    #region touch

    public void MouseOver(Vector3 InputPosition)
    {
    }

    public void MouseExit(Vector3 InputPosition)
    {
    }
    #endregion

    #region salient functions

    void Start()
    {
        this.spriteRenderer = this.GetComponent<SpriteRenderer>();

        this.onGroundScale = base.gameObject.transform.localScale;

        this.startZPosition = base.gameObject.transform.position.z;
        if (CharacterCreator.instance != null)
        {
            if (this.top)
            {
                // whichToCreate is used as 1-based: a value of 1 reads index 0 of each
                // CharacterCreator array, and 0 would index out of range.
                textureOnBody = CharacterCreator.instance.topDirtyClotheT[CharacterCreator.instance.whichToCreate - 1];
                this.dirtyClotheImage = CharacterCreator.instance.topDirtyClotheInAir[CharacterCreator.instance.whichToCreate - 1];
                this.inMashineClotheImage = CharacterCreator.instance.topDirtyClotheInside[CharacterCreator.instance.whichToCreate - 1];
                this.cleanClotheImage = CharacterCreator.instance.topCleanClotheInAir[CharacterCreator.instance.whichToCreate - 1];
            }
            else if (this.bottom)
            {
                textureOnBody = CharacterCreator.instance.bottomDirtyClotheT[CharacterCreator.instance.whichToCreate - 1];
                this.dirtyClotheImage = CharacterCreator.instance.bottomDirtyClotheInAir[CharacterCreator.instance.whichToCreate - 1];
                this.inMashineClotheImage = CharacterCreator.instance.bottomDirtyClotheInside[CharacterCreator.instance.whichToCreate - 1];
                this.cleanClotheImage = CharacterCreator.instance.bottomCleanClotheInAir[CharacterCreator.instance.whichToCreate - 1];
            }
            else if (this.socks)
            {
                textureOnBody = CharacterCreator.instance.socksDirtyClotheT[CharacterCreator.instance.whichToCreate - 1];
                this.dirtyClotheImage = CharacterCreator.instance.socksDirtyClotheInAir[CharacterCreator.instance.whichToCreate - 1];
                this.inMashineClotheImage = CharacterCreator.instance.socksDirtyClotheInside[CharacterCreator.instance.whichToCreate - 1];
                this.cleanClotheImage = CharacterCreator.instance.socksCleanClotheInAir[CharacterCreator.instance.whichToCreate - 1];
            }
            else if (this.boots)
            {
                textureOnBody = CharacterCreator.instance.bootsDirtyClotheT[CharacterCreator.instance.whichToCreate - 1];
                this.dirtyClotheImage = CharacterCreator.instance.bootsDirtyClotheInAir[CharacterCreator.instance.whichToCreate - 1];
                this.inMashineClotheImage = CharacterCreator.instance.bootsDirtyClotheInside[CharacterCreator.instance.whichToCreate - 1];
                this.cleanClotheImage = CharacterCreator.instance.bootsCleanClotheInAir[CharacterCreator.instance.whichToCreate - 1];
            }
        }
    }

    void SetComeToBody()
    {
        this.needToComeToBody = true;
        this.needToComeToMashine = false;
        this.needToComeToBin = false;
    }

    void ComeToBody()
    {
        if (needToComeToBody)
        {
            // Unity's Vector3 inequality is approximate, and MoveTowards returns the exact target
            // once it is within one step, so this branch ends on arrival.
            if (base.gameObject.transform.position != new Vector3(this.placeOnBody.transform.position.x, this.placeOnBody.transform.position.y, startZPosition))
            {
                newPosition = new Vector3(placeOnBody.transform.position.x, placeOnBody.transform.position.y, startZPosition);
                base.gameObject.transform.position = Vector3.MoveTowards(base.gameObject.transform.position, newPosition, speed * Time.deltaTime);
            }
            else
            {
                needToComeToBody = false;
                // The garment is painted back on the body only on arrival, and PutClotheOnBody
                // then hides its sprite.
                PutClotheOnBody();
                if (AudioPlayer.instance != null)
                    if (SceneSounds.instance != null)
                        if (SceneSounds.instance.burpSound != null)
                            AudioPlayer.instance.PlayOneShot(SceneSounds.instance.burpSound, 0, 1);
            }
        }
    }

    void SetComeToMashine()
    {
        this.needToComeToMashine = true;
        this.needToComeToBin = false;
        this.needToComeToBody = false;
        this.isDirty = false;
    }

    void ComeToMashine()
    {
        if (needToComeToMashine)
        {
            if (base.gameObject.transform.position != new Vector3(this.placeInMashine.transform.position.x, this.placeInMashine.transform.position.y, startZPosition))
            {
                newPosition = new Vector3(placeInMashine.transform.position.x, placeInMashine.transform.position.y, startZPosition);
                base.gameObject.transform.position = Vector3.MoveTowards(base.gameObject.transform.position, newPosition, speed * Time.deltaTime);
            }
            else
            {
                needToComeToMashine = false;
                // On arrival, the in-machine sprite and sorting order replace the in-air ones.
                if (this.spriteRenderer.sprite != this.inMashineClotheImage)
                    this.spriteRenderer.sprite = this.inMashineClotheImage;

                if (this.spriteRenderer.sortingOrder != this.inMashineSortingOrder)
                    this.spriteRenderer.sortingOrder = this.inMashineSortingOrder;

                // Reparenting keeps the world position; the z is then taken from the anchor so the
                // garment sits at the machine's depth.
                base.gameObject.transform.parent = this.placeInMashine.transform;

                tmpPosition = base.gameObject.transform.position;
                tmpPosition.z = this.placeInMashine.transform.position.z;
                base.gameObject.transform.position = tmpPosition;

                // Clears this garment's body slot again now that it rests in the machine.
                RemoveClotheOffBody();
                if (AudioPlayer.instance != null)
                    if (SceneSounds.instance != null)
                        if (SceneSounds.instance.burpSound != null)
                            AudioPlayer.instance.PlayOneShot(SceneSounds.instance.burpSound, 0, 1);
            }
        }
    }

    void SetComeToBin()
    {
        needToComeToBin = true;
        needToComeToMashine = false;
        needToComeToBody = false;
    }

    void ComeToBin()
    {
        if (needToComeToBin)
        {
            // Finishes in a single frame rather than gliding: the touch object is disabled, the
            // sprite is hidden and the garment jumps straight to placeInBin, z included.
            this.touchObj.SetActive(false);
            if (spriteRenderer.sprite != null)
            {
                this.spriteRenderer.sprite = null;
            }

            if (this.spriteRenderer.sortingOrder != this.inBinSortingOder)
                this.spriteRenderer.sortingOrder = this.inBinSortingOder;

            needToComeToBin = false;

            tmpPosition = this.placeInBin.transform.position;
            tmpPosition.z = this.placeInBin.transform.position.z;
            base.gameObject.transform.position = tmpPosition;
        }
    }


    /// <summary>
    /// Does nothing until both textureOnBody and BodyClothesWashing.instance exist. Each branch
    /// clears the slot first and then puts this garment in it, so a garment already there is
    /// removed from the flags before the new texture is applied.
    /// </summary>
    void PutClotheOnBody()
    {
        if (textureOnBody != null)
        {
            if (BodyClothesWashing.instance != null)
            {
                //Top only
                if (top && !bottom)
                {
                    BodyClothesWashing.instance.RemoveTop(false);
                    BodyClothesWashing.instance.PutTop(textureOnBody, base.gameObject);
                }
                //Top + Bottom
                else if (top && bottom)
                {
                    BodyClothesWashing.instance.RemoveTopNBottom(false);
                    BodyClothesWashing.instance.PutTopNBottom(textureOnBody, base.gameObject);
                }
                //Bottom only
                else if (!top && bottom)
                {
                    BodyClothesWashing.instance.RemoveBottom();
                    BodyClothesWashing.instance.PutBottom(textureOnBody, base.gameObject);
                }
                //Socks
                else if (socks)
                {
                    BodyClothesWashing.instance.RemoveSocks();
                    BodyClothesWashing.instance.PutSocks(textureOnBody, base.gameObject);
                }
                //Boots
                else if (boots)
                {
                    BodyClothesWashing.instance.RemoveBoots();
                    BodyClothesWashing.instance.PutBoots(textureOnBody, base.gameObject);
                }

                // The garment is now drawn by the body renderer, so its own sprite is hidden.
                if (this.spriteRenderer.sprite != null)
                {
                    this.spriteRenderer.sprite = null;
                }

                // Marks success, which stops Update from retrying this call.
                if (!this.firstPutting) 
                {
                    this.firstPutting = true;
                }
            }
        }
    }

    /// <summary>
    /// Unlike PutClotheOnBody it also requires CharacterCreator, so without it the slot flags stay
    /// set.
    /// </summary>
    void RemoveClotheOffBody()
    {
        if (CharacterCreator.instance != null)
        {
            if (BodyClothesWashing.instance != null)
            {
                //Top only
                if (top && !bottom)
                {
                    BodyClothesWashing.instance.RemoveTop(false);
                }
                //Top + Bottom
                else if (top && bottom)
                {
                    BodyClothesWashing.instance.RemoveTopNBottom(false);
                }
                //Bottom only
                else if (!top && bottom)
                {
                    BodyClothesWashing.instance.RemoveBottom();
                }
                //Socks
                else if (socks)
                {
                    BodyClothesWashing.instance.RemoveSocks();
                }
                //Boots
                else if (boots)
                {
                    BodyClothesWashing.instance.RemoveBoots();
                }
            }
        }
    }

    /// <summary>
    /// Used when a worn dirty garment is picked up: it shows the dirty in-air sprite above other
    /// sprites.
    /// </summary>
    void ApplyRemovedClotheMode()
    {
        if (this.spriteRenderer.sprite != dirtyClotheImage)
            this.spriteRenderer.sprite = dirtyClotheImage;

        if (this.spriteRenderer.sortingOrder != this.inAirSortingOrder)
            this.spriteRenderer.sortingOrder = this.inAirSortingOrder;
    }

	/// <summary>
	/// Order per frame: retry the first placement, scale, advance at most one movement (body, then
	/// machine, then bin), then check whether the machine has dried.
	/// </summary>
	void Update () 
	{
        if (!this.firstPutting)
        {
            PutClotheOnBody();
        }

        Scale();

        if (needToComeToBody)
        {
            ComeToBody();
        }
        else if (needToComeToMashine)
        {
            ComeToMashine();
        }
        else if (needToComeToBin)
        {
            ComeToBin();
        }
        CheckSceneStates();
    }

    void CheckSceneStates()
    {
        // Once mashineDried is seen, every garment becomes draggable toward the bin on its next
        // press.
        if (!this.clotheAlreadyBecameWetNClean && WashingSceneStates.instance != null && WashingSceneStates.instance.mashineDried)
        {
            isWetNClean = true;
            this.clotheAlreadyBecameWetNClean = true;
        }
    }

    #endregion

    #region Dragging Mouse
    /// <summary>
    /// A garment with both isDirty and isWetNClean false, as after it was sent to the machine and
    /// before drying, only plays the sound.
    /// </summary>
    public void MouseDown(Vector3 inputPosition)
    {
        if (isDirty)
        {
            RemoveClotheOffBody();
            ApplyRemovedClotheMode();
        }
        else if (isWetNClean)
        {
            this.spriteRenderer.sprite = this.cleanClotheImage;
            this.spriteRenderer.sortingOrder = this.inAirSortingOrder;
        }

        if (isDirty || isWetNClean)
        {
            SetScaleUp();
            // washingMashineDoors must be assigned on any garment that can be picked up.
            washingMashineDoors.SetOpen();
        }

        if (AudioPlayer.instance != null)
            if (SceneSounds.instance != null)
                if (SceneSounds.instance.burpSound != null)
                    AudioPlayer.instance.PlayOneShot(SceneSounds.instance.burpSound, 0, 1);

        if (isWetNClean)
        {
            // placeInBin must have a parent; a ClotheBin on it is opened while a clean garment is
            // held and closed on release.
            if (this.placeInBin.transform.parent.GetComponent<ClotheBin>())
            {
                this.placeInBin.transform.parent.GetComponent<ClotheBin>().SetOpenBin();
            }
        }
    }

    public void MouseDrag(Vector3 inputPosition)
    {
        if (isWetNClean || isDirty)
        {
            x = inputPosition.x;
            y = inputPosition.y;
            // Converts the screen position to world space, raises it by yOffset and forces the
            // starting depth.
            tmpPosition = Camera.main.ScreenToWorldPoint(new Vector3(x, y, 0));
            tmpPosition.y = tmpPosition.y + this.yOffset;
            tmpPosition.z = this.startZPosition;
            base.gameObject.transform.position = tmpPosition;
        }
    }

    public void MouseUp(Vector3 inputPosition)
    {
        if (isWetNClean)
        {
            if (this.placeInBin.transform.parent.GetComponent<ClotheBin>())
            {
                this.placeInBin.transform.parent.GetComponent<ClotheBin>().SetCloseBin();
            }
        }

        // ReleasedMouse can clear isDirty through SetComeToMashine, so the flags are read again
        // afterwards. A dirty garment dropped on the machine closes the doors here, and one sent
        // back to the body closes them in the check below. A clean garment closes them in neither.
        if (isWetNClean || isDirty)
        {
            SetScaleDown();
            ReleasedMouse();
            if (!isDirty && !isWetNClean)
                washingMashineDoors.SetClose();
        }

        if (!isWetNClean && isDirty)
        {
            washingMashineDoors.SetClose();
        }
    }

    public void ReleasedMouse()
    {
        if (isDirty)
        {
            bool collideWithMashine = false;
            // Casts along the camera's forward axis from the garment's position and collects every
            // 2D collider hit, not just the nearest.
            RaycastHit2D[] hits = Physics2D.RaycastAll(base.gameObject.transform.position, Camera.main.transform.forward);
            for (int i = 0; i < hits.Length; i++)
            {
                // The machine is recognised by the collider on placeInMashine's parent object.
                if (hits[i].collider.gameObject == placeInMashine.transform.parent.gameObject)
                {
                    collideWithMashine = true;
                    break;
                }
            }
            // A dirty garment that misses the machine glides back to the body and is re-worn on
            // arrival.
            if (collideWithMashine)
            {
                SetComeToMashine();

                if (WashingM.instance != null)
                {
                    // Notified once per accepted drop, at release rather than on arrival.
                    WashingM.instance.PlaceClotheInside();
                }
            }
            else
            {
                SetComeToBody();
            }
        }
        else if (isWetNClean)
        {
            bool collideWithBin = false;
            RaycastHit2D[] hits = Physics2D.RaycastAll(base.gameObject.transform.position, Camera.main.transform.forward);
            for (int i = 0; i < hits.Length; i++)
            {
                // The bin is recognised by the collider on placeInBin itself; the first such hit
                // triggers the smile and ends the search.
                if (hits[i].collider.gameObject == placeInBin)
                {
                    if (CharacterAnimationManager.instance != null)
                    {
                        CharacterAnimationManager.instance.MakeSmile(0.2f, true);
                    }
                    collideWithBin = true;
                    break;
                }
            }
            if (collideWithBin)
            {
                SetComeToBin();

                if (ClotheBin.instance != null)
                {
                    ClotheBin.instance.PlaceClotheInsideToBin();
                }
            }
            else
            {
                // A clean garment that misses the bin glides back into the machine.
                SetComeToMashine();
            }
        }
    }
	#endregion

    /// <summary>
    /// Only one direction runs per frame, and scaling up wins. MoveTowards limits the whole
    /// vector's step, so going from (1,1,1) to (1.4,1.4,1.4) covers about 0.69 units and takes
    /// about 1.7 seconds at scaleSpeed 0.4.
    /// </summary>
    public void Scale()
    {
        if (this.isScalingOnPressNRelease)
        {
            if (this.needToScaleUp)
            {
                base.gameObject.transform.localScale = Vector3.MoveTowards(base.gameObject.transform.localScale, this.inAirScale, this.scaleSpeed * Time.deltaTime);
                if (base.gameObject.transform.localScale == this.inAirScale)
                {
                    this.needToScaleUp = false;
                }
            }
            else if (this.needToScaleDown)
            {
                base.gameObject.transform.localScale = Vector3.MoveTowards(base.gameObject.transform.localScale, this.onGroundScale, this.scaleSpeed * Time.deltaTime);
                if (base.gameObject.transform.localScale == this.onGroundScale)
                {
                    this.needToScaleDown = false;
                }
            }
        }
    }

    public void SetScaleUp()
    {
        if (this.isScalingOnPressNRelease)
        {
            this.needToScaleUp = true;
            this.needToScaleDown = false;
        }
    }

    /// <summary>
    /// Leaves needToScaleUp as it is, and Scale checks up first, so a release during growth lets it
    /// finish growing before it shrinks.
    /// </summary>
    public void SetScaleDown()
    {
        if (this.isScalingOnPressNRelease)
        {
            this.needToScaleDown = true;
        }
    }
}
