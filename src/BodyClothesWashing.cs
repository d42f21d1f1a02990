/*
 * Tracks which garment slots the character wears (top, combined top-and-bottom, bottom, socks,
 * boots) and keeps the body renderers on CharacterCreator in step with them. Put methods set the
 * slot flags, paint the given texture on that body part, reparent the garment object under the
 * slot's anchor and enable its touch object. Remove methods clear the flags and paint
 * transparentTex instead. Garments reach it through the static instance. Each Update drives a
 * shiver animation once all clothes are in the bin and childInChalat has been false for
 * timeToFreeze seconds, and returns to idle when childInChalat becomes true.
 */
using UnityEngine;

public class BodyClothesWashing : MonoBehaviour
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy only while it still points at this component, so
    /// destroying an older copy does not wipe a newer one.
    /// </summary>
    public static BodyClothesWashing instance;
    /// <summary>
    /// Painted onto a body renderer to hide a slot when its garment is removed.
    /// </summary>
    public Texture transparentTex;
    public bool top;
    /// <summary>
    /// True while one worn garment fills both top and bottom; the remove methods then clear top,
    /// bottom and this flag together.
    /// </summary>
    public bool topNBottom;
    public GameObject topObj;
    public GameObject topClotheParentPlace;
    public bool top2;
    public GameObject topObj2;
    public GameObject topClotheParentPlace2;
    public bool bottom;
    public GameObject bottomObj;
    public GameObject bottomClotheParentPlace;
    public bool socks;
    public GameObject socksObj;
    public GameObject socksClotheParentPlace;
    public bool boots;
    public GameObject bootsObj;
    public GameObject bootsClotheParentPlace;
    /// <summary>
    /// Seconds of uninterrupted exposure before shaking starts; with the default 3 at 60 frames per
    /// second that is about 180 frames.
    /// </summary>
    public float timeToFreeze = 3;
    private float timerToFreeze;
    /// <summary>
    /// Keeps the shaking loop from being restarted every frame; it is cleared only when
    /// childInChalat turns true.
    /// </summary>
    public bool isFreezingNow;
    private bool lastFrameWithChalat;


    #region salient functions

    void Start()
    {
        instance = this;
    }

    void OnDestroy()
    {
        // The identity check stops a component that is being destroyed from nulling a reference
        // another one has already taken over.
        if (instance == this)
            instance = null;
    }

    void Update()
    {
        FreezingAnimationHandler();
	}

    void FreezingAnimationHandler()
    {
        // CharacterAnimationManager is null-checked, but WashingSceneStates.instance is read
        // directly, so it must exist whenever this component updates.
        if (CharacterAnimationManager.instance != null && WashingSceneStates.instance.allClothesInBin && !WashingSceneStates.instance.childInChalat)
        {
            // The timer is not reset when shaking starts, so it keeps growing for as long as the
            // condition holds.
            this.timerToFreeze = this.timerToFreeze + Time.deltaTime;
            if (this.timerToFreeze >= this.timeToFreeze && !this.isFreezingNow)
            {
                // While the character smiles or thanks, the shake waits; because the timer is
                // already past the threshold, it starts on the first frame neither animation is
                // playing.
                if (!CharacterAnimationManager.instance.IsSmiling() && !CharacterAnimationManager.instance.IsThanking())
                {
                    CharacterAnimationManager.instance.MakeShakingLOOP(0.2f, true);
                    this.isFreezingNow = true;
                }
            }
        }
        else
        {
            // The timer counts only while she is without the robe, so once it is taken off the
            // full timeToFreeze runs again before shaking.
            this.timerToFreeze = 0;
        }
        // Checked outside the timer branch so the return to idle happens on the same frame
        // childInChalat becomes true. The manager is only dereferenced here after it was present
        // when isFreezingNow was set.
        if (this.isFreezingNow && WashingSceneStates.instance.childInChalat)
        {
            this.isFreezingNow = false;
            CharacterAnimationManager.instance.MakeIdle(0.2f, true);
        }
    }

    void CheckSceneStates()
    {
        if (WashingSceneStates.instance != null)
        {
            if (this.lastFrameWithChalat != WashingSceneStates.instance.childInChalat)
                this.lastFrameWithChalat = WashingSceneStates.instance.childInChalat;
        }

        if (WashingSceneStates.instance != null && WashingSceneStates.instance.allClothesInBin)
        {

            if (this.topNBottom)
            {
                if (!WashingSceneStates.instance.childInChalat)
                    WashingSceneStates.instance.childInChalat = true;
            }
            else
            {
                if (WashingSceneStates.instance.childInChalat)
                {
                    WashingSceneStates.instance.childInChalat = false;
                    this.timerToFreeze = 0;
                }
            }
        }
    }

	#endregion

	/// <summary>
	/// Acts only when topNBottom or top is set. With isForChalats true, a garment carrying a
	/// Chalats component is sent to its hanging spot and topObj is dropped, so topObj must not be
	/// null then. With false, the reference is kept, as garments do when they re-wear themselves. A
	/// combined garment clears all three flags but only the top renderer goes transparent, because
	/// PutTopNBottom paints it on the top renderer alone.
	/// </summary>
	public void RemoveTop (bool isForChalats)
	{
        if (topNBottom)
        {
            this.top = false;
            this.topNBottom = false;
            this.bottom = false;
            if (isForChalats && this.topObj.GetComponent<Chalats>())
            {
                this.topObj.GetComponent<Chalats>().SetTeleportToHanging();
                topObj = null;
            }
            if (CharacterCreator.instance != null) 
            {
                CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture = transparentTex;
            }
        }
        else
        {
            if (top)
            {
                this.top = false;
                this.topNBottom = false;
                if (isForChalats && this.topObj.GetComponent<Chalats>())
                {
                    this.topObj.GetComponent<Chalats>().SetTeleportToHanging();
                    topObj = null;
                }
                if (CharacterCreator.instance != null) 
                {
                    CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture = transparentTex;
                }
            }
        }
	}

	/// <summary>
	/// Clears topNBottom but leaves bottom as it is; callers in this code run RemoveTop first,
	/// which has already cleared bottom if a combined garment was worn.
	/// </summary>
	public void PutTop (Texture textureOnBody, GameObject dressObj)
	{
		this.top = true;
        this.topNBottom = false;
		// The flag is set even without CharacterCreator, but texture, reference, reparenting and
		// touch object are only handled when it exists.
		if(CharacterCreator.instance != null)
		{
			CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture = textureOnBody;
            topObj = dressObj;
            dressObj.transform.parent = topClotheParentPlace.transform;
            // Snaps x and y to the anchor but keeps the garment's own z, so its depth is
            // unchanged.
            dressObj.transform.position = new Vector3(topClotheParentPlace.transform.position.x,topClotheParentPlace.transform.position.y,dressObj.transform.position.z);
            if (dressObj.GetComponent<WashingClothe>())
            {
                // Only garments with a WashingClothe component get their touch object switched on.
                dressObj.GetComponent<WashingClothe>().touchObj.SetActive(true);
            }
       }
	}

    /// <summary>
    /// Unlike RemoveTop, when topNBottom is false it clears a separate top and a separate bottom
    /// independently, each with its own renderer and Chalats handling.
    /// </summary>
    public void RemoveTopNBottom (bool isForChalats)
    {
        if (topNBottom)
        {
            this.top = false;
            this.topNBottom = false;
            this.bottom = false;
            if (isForChalats && this.topObj.GetComponent<Chalats>())
            {
                this.topObj.GetComponent<Chalats>().SetTeleportToHanging();
                topObj = null;
            }
            if (CharacterCreator.instance != null) 
            {
                CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture = transparentTex;
            }
        }
        else
        {
            if (top)
            {
                this.top = false;
                this.topNBottom = false;
                if (isForChalats && this.topObj.GetComponent<Chalats>())
                {
                    this.topObj.GetComponent<Chalats>().SetTeleportToHanging();
                    topObj = null;
                }
                if (CharacterCreator.instance != null) 
                {
                    CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture = transparentTex;
                }
            }
            // Not an else branch, so a top and a bottom worn separately are both cleared in one
            // call.
            if (bottom)
            {
                this.bottom = false;
                if (isForChalats && this.bottomObj.GetComponent<Chalats>())
                {
                    this.bottomObj.GetComponent<Chalats>().SetTeleportToHanging();
                    bottomObj = null;
                }
                if (CharacterCreator.instance != null) 
                {
                    CharacterCreator.instance.bottom.GetComponent<Renderer>().material.mainTexture = transparentTex;
                }
            }
        }
    }

    /// <summary>
    /// Sets all three flags but paints only the top renderer; the bottom renderer and bottomObj are
    /// left untouched.
    /// </summary>
    public void PutTopNBottom (Texture textureOnBody, GameObject dressObj)
	{
		this.top = true;
        this.topNBottom = true;
        this.bottom = true;
		if(CharacterCreator.instance != null)
		{
			CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture = textureOnBody;
            topObj = dressObj;
            dressObj.transform.parent = topClotheParentPlace.transform;
            dressObj.transform.position = new Vector3(topClotheParentPlace.transform.position.x,topClotheParentPlace.transform.position.y,dressObj.transform.position.z);
            if (dressObj.GetComponent<WashingClothe>())
            {
                dressObj.GetComponent<WashingClothe>().touchObj.SetActive(true);
            }
        }
    }

	/// <summary>
	/// Takes no isForChalats argument, so a removed bottom is never sent to hanging and bottomObj
	/// is kept. If a combined garment is worn, it clears all three flags and hides the top
	/// renderer, where that garment is drawn.
	/// </summary>
	public void RemoveBottom ()
	{
        if (topNBottom)
        {
            this.top = false;
            this.topNBottom = false;
            this.bottom = false;
            if (CharacterCreator.instance != null)
            {
                CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture = transparentTex;
            }
        }
        else if (bottom) {
			this.bottom = false;
			if (CharacterCreator.instance != null)
			{
				CharacterCreator.instance.bottom.GetComponent<Renderer>().material.mainTexture = transparentTex;			
			}
		}
	}

	/// <summary>
	/// Changes neither top nor topNBottom, so a separate top stays worn alongside it.
	/// </summary>
	public void PutBottom (Texture textureOnBody, GameObject dressObj)
	{
		this.bottom = true;
		if(CharacterCreator.instance != null)
		{
			CharacterCreator.instance.bottom.GetComponent<Renderer>().material.mainTexture = textureOnBody;
            bottomObj = dressObj;
            dressObj.transform.parent = bottomClotheParentPlace.transform;
            dressObj.transform.position = new Vector3(bottomClotheParentPlace.transform.position.x,bottomClotheParentPlace.transform.position.y,dressObj.transform.position.z);
            if (dressObj.GetComponent<WashingClothe>())
            {
                dressObj.GetComponent<WashingClothe>().touchObj.SetActive(true);
            }
        }
	}

	/// <summary>
	/// Does nothing when socks is already false, so repeated calls leave the renderer alone.
	/// </summary>
	public void RemoveSocks ()
	{
		if (socks) {
			this.socks = false;
			if (CharacterCreator.instance != null)
			{
				CharacterCreator.instance.socks.GetComponent<Renderer>().material.mainTexture = transparentTex;			
			}
		}
	}

	/// <summary>
	/// Follows the same pattern as PutBottom, using the socks renderer and anchor.
	/// </summary>
	public void PutSocks (Texture textureOnBody, GameObject dressObj)
	{
		this.socks = true;
		if(CharacterCreator.instance != null)
		{
			CharacterCreator.instance.socks.GetComponent<Renderer>().material.mainTexture = textureOnBody;
            socksObj = dressObj;
            dressObj.transform.parent = socksClotheParentPlace.transform;
            dressObj.transform.position = new Vector3(socksClotheParentPlace.transform.position.x,socksClotheParentPlace.transform.position.y,dressObj.transform.position.z);
            if (dressObj.GetComponent<WashingClothe>())
            {
                dressObj.GetComponent<WashingClothe>().touchObj.SetActive(true);
            }
        }
	}

	/// <summary>
	/// Does nothing when boots is already false.
	/// </summary>
	public void RemoveBoots ()
	{
		if (boots) {
			this.boots = false;
			if (CharacterCreator.instance != null)
			{
				CharacterCreator.instance.boots.GetComponent<Renderer>().material.mainTexture = transparentTex;			
			}
		}
	}

	/// <summary>
	/// Follows the same pattern as PutBottom, using the boots renderer and anchor.
	/// </summary>
	public void PutBoots (Texture textureOnBody, GameObject dressObj)
	{
		this.boots = true;
		if(CharacterCreator.instance != null)
		{
			CharacterCreator.instance.boots.GetComponent<Renderer>().material.mainTexture = textureOnBody;
            bootsObj = dressObj;
            dressObj.transform.parent = bootsClotheParentPlace.transform;
            dressObj.transform.position = new Vector3(bootsClotheParentPlace.transform.position.x, bootsClotheParentPlace.transform.position.y, dressObj.transform.position.z);
            if (dressObj.GetComponent<WashingClothe>()) 
            {
                dressObj.GetComponent<WashingClothe>().touchObj.SetActive(true);
            }
        }
	}
}
