/*
 * Keeps the one record of which garment is worn in each body slot (top, bottom, socks, boots) and
 * paints the matching character renderer. DressClothes calls a Remove method and then the matching
 * Put method when a garment lands on the character, and a Remove method alone when one is picked
 * up. With CharacterCreator present, each Put stores the garment, parents it under the slot's
 * anchor and sets the slot's body texture. Each Remove clears the slot flags, restores the
 * garment's scale and swaps the texture for transparentTex. While DressStates exists, the flags
 * are copied into it every frame.
 */
using UnityEngine;

public class BodyClothes : MonoBehaviour
{

    /// <summary>
    /// Set in Start, not at creation, so it stays null until this object's first Start has run;
    /// DressClothes checks it for null before each use.
    /// </summary>
    public static BodyClothes instance;

    /// <summary>
    /// Texture put on a body renderer whenever its slot is emptied, which hides that slot's
    /// clothing on the character.
    /// </summary>
    public Texture transparentTex;
    public bool top;
    /// <summary>
    /// topNBottom marks a one-piece outfit. It is stored only in topObj and drawn only on the top
    /// renderer, but top and bottom are set true with it, so bottomObj is not used for it.
    /// </summary>
    public bool topNBottom;
    /// <summary>
    /// A Remove call with needToTeleport false keeps this reference; it is nulled only when the
    /// garment is teleported back to the cupboard.
    /// </summary>
    public GameObject topObj;
    /// <summary>
    /// Anchor for the worn top or one-piece outfit; the bottom, socks and boots each have their own
    /// anchor below.
    /// </summary>
    public GameObject topClotheParentPlace;
    public bool bottom;
    public GameObject bottomObj;
    public GameObject bottomClotheParentPlace;
    public bool socks;
    public GameObject socksObj;
    public GameObject socksClotheParentPlace;
    public bool boots;
    public GameObject bootsObj;
    public GameObject bootsClotheParentPlace;

	void Start () 
	{
        instance = this;
	}

    /// <summary>
    /// Clears the static reference only when it still points at this object, so a newer BodyClothes
    /// that has already registered is left in place.
    /// </summary>
    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

	void Update () 
	{
        ChangeSceneState();
	}

    private void ChangeSceneState()
    {
        // Does nothing while DressStates has no instance. Each check compares the current state
        // rather than tracking changes, so flags set meanwhile are copied on the first frame it
        // exists.
        if (DressStates.instance != null)
        {
            // The per-slot checks below then write dressTop and dressBottom from top and bottom
            // alone, so this block is overwritten on the same frame. PutTopNBottom sets both flags
            // true, so a worn one-piece outfit still ends with both dress states true.
            if (topNBottom)
            {
                if (!DressStates.instance.dressTop)
                {
                    DressStates.instance.dressTop = true;
                }
                if (!DressStates.instance.dressBottom)
                {
                    DressStates.instance.dressBottom = true;
                }
            }
            else if (!topNBottom)
            {
                if (DressStates.instance.dressTop)
                {
                    DressStates.instance.dressTop = false;
                }
                if (DressStates.instance.dressBottom)
                {
                    DressStates.instance.dressBottom = false;
                }
            }

            // Each pair of checks assigns only when the stored state differs, so DressStates is
            // written only on a change.
            if (top && !DressStates.instance.dressTop)
            {
                DressStates.instance.dressTop = true;
            }
            else if (!top && DressStates.instance.dressTop)
            {
                DressStates.instance.dressTop = false;
            }

            if (bottom && !DressStates.instance.dressBottom)
            {
                DressStates.instance.dressBottom = true;
            }
            else if (!bottom && DressStates.instance.dressBottom)
            {
                DressStates.instance.dressBottom = false;
            }

            if (socks && !DressStates.instance.dressSocks)
            {
                DressStates.instance.dressSocks = true;
            }
            else if (!socks && DressStates.instance.dressSocks)
            {
                DressStates.instance.dressSocks = false;
            }

            if (boots && !DressStates.instance.dressBoots)
            {
                DressStates.instance.dressBoots = true;
            }
            else if (!boots && DressStates.instance.dressBoots)
            {
                DressStates.instance.dressBoots = false;
            }

            // A top whose DressClothes has clotheType 7 or 2 also marks dressBottom as worn while
            // no bottom is on. The bottom flag in this class is left false.
            if (top && !bottom && topObj != null && topObj.GetComponent<DressClothes>() != null)
            {
                if (topObj.GetComponent<DressClothes>().clotheType == 7 ||
                    topObj.GetComponent<DressClothes>().clotheType == 2)
                {
                    if (!bottom && !DressStates.instance.dressBottom)
                    {
                        DressStates.instance.dressBottom = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// With a one-piece outfit on, removing the top takes off the whole outfit and clears bottom
    /// too. Otherwise only the top slot is cleared, and the call does nothing when no top is worn.
    /// With needToTeleport the garment is sent to a free cupboard place and the reference is
    /// dropped.
    /// </summary>
    public void RemoveTop(bool needToTeleport)
    {
        if (topNBottom)
        {
            top = false;
            topNBottom = false;
            bottom = false;

            if (topObj.GetComponent<DressClothes>())
            {
                topObj.GetComponent<DressClothes>().onBodyNow = false;
                topObj.transform.localScale = topObj.GetComponent<DressClothes>().startScale;
            }

            if (needToTeleport && topObj.GetComponent<DressClothes>())
            {
                topObj.GetComponent<DressClothes>().SetTeleportToCupboard();
                topObj = null;
            }

            if (CharacterCreator.instance != null)
            {
                // Only the top renderer is cleared, also for a one-piece outfit, because
                // PutTopNBottom paints only that renderer.
                CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture = transparentTex;
            }
        }
        else if (top)
        {
            top = false;
            topNBottom = false;

            if (topObj.GetComponent<DressClothes>())
            {
                topObj.GetComponent<DressClothes>().onBodyNow = false;
                topObj.transform.localScale = topObj.GetComponent<DressClothes>().startScale;
            }

            if (needToTeleport && topObj.GetComponent<DressClothes>())
            {
                topObj.GetComponent<DressClothes>().SetTeleportToCupboard();
                topObj = null;
            }

            if (CharacterCreator.instance != null)
            {
                CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture = transparentTex;
            }
        }
    }

    /// <summary>
    /// Flags and the reference are set even without CharacterCreator; the texture and parenting are
    /// then skipped. Clearing topNBottom stops a later RemoveBottom from treating this top as covering
    /// the bottom.
    /// </summary>
    public void PutTop(Texture textureOnBody, GameObject dressObj)
    {
        top = true;
        topNBottom = false;
        topObj = dressObj;
        if (CharacterCreator.instance != null)
        {
            CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture = textureOnBody;

            // The garment is parented to the anchor and moved onto it. DressClothes nulls its
            // sprite after this call, so the body texture set above is what shows.
            dressObj.transform.parent = topClotheParentPlace.transform;
            dressObj.transform.position = topClotheParentPlace.transform.position;

            if (dressObj.GetComponent<DressClothes>())
            {
                // touchObj is turned back on so the worn garment can be grabbed off the body;
                // SetComeBackToCupboard and SetTeleportToCupboard turn it off.
                dressObj.GetComponent<DressClothes>().touchObj.SetActive(true);
                dressObj.GetComponent<DressClothes>().onBodyNow = true;
                // Resetting to startScale undoes the shrink toward onBodyScale that DressClothes
                // applies during its flight to the body.
                dressObj.transform.localScale = dressObj.GetComponent<DressClothes>().startScale;
            }
        }
    }

    /// <summary>
    /// Called before a one-piece outfit is put on. Unlike RemoveTop, it also clears a separate
    /// bottom, so the outfit replaces both a worn top and a worn bottom. When a one-piece outfit is
    /// already on, only topObj is handled, because that is where it is stored.
    /// </summary>
    public void RemoveTopNBottom(bool needToTeleport)
    {
        if (topNBottom)
        {
            top = false;
            topNBottom = false;
            bottom = false;

            if (topObj.GetComponent<DressClothes>())
            {
                topObj.GetComponent<DressClothes>().onBodyNow = false;
                topObj.transform.localScale = topObj.GetComponent<DressClothes>().startScale;
            }

            if (needToTeleport && topObj.GetComponent<DressClothes>())
            {
                topObj.GetComponent<DressClothes>().SetTeleportToCupboard();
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
                top = false;
                topNBottom = false;

                if (topObj.GetComponent<DressClothes>())
                {
                    topObj.GetComponent<DressClothes>().onBodyNow = false;
                    topObj.transform.localScale = topObj.GetComponent<DressClothes>().startScale;
                }

                if (needToTeleport && topObj.GetComponent<DressClothes>())
                {
                    topObj.GetComponent<DressClothes>().SetTeleportToCupboard();
                    topObj = null;
                }

                if (CharacterCreator.instance != null)
                {
                    CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture = transparentTex;
                }
            }

            // Runs independently of the top branch, so a separate top and bottom are both cleared
            // in one call.
            if (bottom)
            {
                bottom = false;

                if (bottomObj.GetComponent<DressClothes>())
                {
                    bottomObj.GetComponent<DressClothes>().onBodyNow = false;
                    bottomObj.transform.localScale = bottomObj.GetComponent<DressClothes>().startScale;
                }

                if (needToTeleport && bottomObj.GetComponent<DressClothes>())
                {
                    bottomObj.GetComponent<DressClothes>().SetTeleportToCupboard();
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
    /// Sets all three flags, so RemoveTop, RemoveBottom and RemoveTopNBottom each treat the outfit
    /// as filling both slots. bottomObj and the bottom renderer are left as they are.
    /// </summary>
    public void PutTopNBottom(Texture textureOnBody, GameObject dressObj)
    {
        top = true;
        topNBottom = true;
        bottom = true;
        topObj = dressObj;
        if (CharacterCreator.instance != null)
        {
            CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture = textureOnBody;

            dressObj.transform.parent = topClotheParentPlace.transform;
            dressObj.transform.position = topClotheParentPlace.transform.position;

            if (dressObj.GetComponent<DressClothes>())
            {
                dressObj.GetComponent<DressClothes>().touchObj.SetActive(true);
                dressObj.GetComponent<DressClothes>().onBodyNow = true;
                dressObj.transform.localScale = dressObj.GetComponent<DressClothes>().startScale;
            }
        }
    }

    /// <summary>
    /// With a one-piece outfit on, removing the bottom takes the whole outfit off through topObj
    /// and clears top as well. Otherwise only a separate bottom is cleared, and with none worn the
    /// call does nothing.
    /// </summary>
    public void RemoveBottom(bool needToTeleport)
    {
        if (topNBottom)
        {
            top = false;
            topNBottom = false;
            bottom = false;

            if (topObj.GetComponent<DressClothes>())
            {
                topObj.GetComponent<DressClothes>().onBodyNow = false;
                topObj.transform.localScale = topObj.GetComponent<DressClothes>().startScale;
            }

            if (needToTeleport && topObj.GetComponent<DressClothes>())
            {
                topObj.GetComponent<DressClothes>().SetTeleportToCupboard();
                topObj = null;
            }

            if (CharacterCreator.instance != null)
            {
                // The outfit's texture sits on the top renderer, so that renderer, not the bottom
                // one, is made transparent here.
                CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture = transparentTex;
            }
        }
        else if (bottom)
        {
            bottom = false;

            if (bottomObj.GetComponent<DressClothes>())
            {
                bottomObj.GetComponent<DressClothes>().onBodyNow = false;
                bottomObj.transform.localScale = bottomObj.GetComponent<DressClothes>().startScale;
            }

            if (needToTeleport && bottomObj.GetComponent<DressClothes>())
            {
                bottomObj.GetComponent<DressClothes>().SetTeleportToCupboard();
                bottomObj = null;
            }

            if (CharacterCreator.instance != null)
            {
                CharacterCreator.instance.bottom.GetComponent<Renderer>().material.mainTexture = transparentTex;
            }
        }
    }

    /// <summary>
    /// Leaves topNBottom untouched. RemoveBottom, which DressClothes calls first, has already
    /// cleared a one-piece outfit along with its top flag.
    /// </summary>
    public void PutBottom(Texture textureOnBody, GameObject dressObj)
    {
        bottom = true;
        bottomObj = dressObj;
        if (CharacterCreator.instance != null)
        {
            CharacterCreator.instance.bottom.GetComponent<Renderer>().material.mainTexture = textureOnBody;

            dressObj.transform.parent = bottomClotheParentPlace.transform;
            dressObj.transform.position = bottomClotheParentPlace.transform.position;

            if (dressObj.GetComponent<DressClothes>())
            {
                dressObj.GetComponent<DressClothes>().touchObj.SetActive(true);
                dressObj.GetComponent<DressClothes>().onBodyNow = true;
                dressObj.transform.localScale = dressObj.GetComponent<DressClothes>().startScale;
            }
        }
    }

    /// <summary>
    /// Socks share no state with the other slots, so this touches only its own flag, object and
    /// renderer; it is a no-op when the slot is empty.
    /// </summary>
    public void RemoveSocks(bool needToTeleport)
    {
        if (socks)
        {
            socks = false;

            if (socksObj.GetComponent<DressClothes>())
            {
                socksObj.GetComponent<DressClothes>().onBodyNow = false;
                socksObj.transform.localScale = socksObj.GetComponent<DressClothes>().startScale;
            }

            if (needToTeleport && socksObj.GetComponent<DressClothes>())
            {
                socksObj.GetComponent<DressClothes>().SetTeleportToCupboard();
                socksObj = null;
            }

            if (CharacterCreator.instance != null)
            {
                CharacterCreator.instance.socks.GetComponent<Renderer>().material.mainTexture = transparentTex;
            }
        }
    }

    /// <summary>
    /// Overwrites socksObj without touching the previous pair; the preceding RemoveSocks call has
    /// already reset that pair's flags, scale and texture.
    /// </summary>
    public void PutSocks(Texture textureOnBody, GameObject dressObj)
    {
        socks = true;
        socksObj = dressObj;
        if (CharacterCreator.instance != null)
        {
            CharacterCreator.instance.socks.GetComponent<Renderer>().material.mainTexture = textureOnBody;

            dressObj.transform.parent = socksClotheParentPlace.transform;
            dressObj.transform.position = socksClotheParentPlace.transform.position;

            if (dressObj.GetComponent<DressClothes>())
            {
                dressObj.GetComponent<DressClothes>().touchObj.SetActive(true);
                dressObj.GetComponent<DressClothes>().onBodyNow = true;
                dressObj.transform.localScale = dressObj.GetComponent<DressClothes>().startScale;
            }
        }
    }

    /// <summary>
    /// Same flow as RemoveSocks, against the boots flag, object and renderer.
    /// </summary>
    public void RemoveBoots(bool needToTeleport)
    {
        if (boots)
        {
            boots = false;

            if (bootsObj.GetComponent<DressClothes>())
            {
                bootsObj.GetComponent<DressClothes>().onBodyNow = false;
                bootsObj.transform.localScale = bootsObj.GetComponent<DressClothes>().startScale;
            }

            if (needToTeleport && bootsObj.GetComponent<DressClothes>())
            {
                bootsObj.GetComponent<DressClothes>().SetTeleportToCupboard();
                bootsObj = null;
            }

            if (CharacterCreator.instance != null)
            {
                CharacterCreator.instance.boots.GetComponent<Renderer>().material.mainTexture = transparentTex;
            }
        }
    }

    public void PutBoots(Texture textureOnBody, GameObject dressObj)
    {
        boots = true;
        bootsObj = dressObj;
        if (CharacterCreator.instance != null)
        {
            CharacterCreator.instance.boots.GetComponent<Renderer>().material.mainTexture = textureOnBody;

            dressObj.transform.parent = bootsClotheParentPlace.transform;
            dressObj.transform.position = bootsClotheParentPlace.transform.position;

            if (dressObj.GetComponent<DressClothes>())
            {
                dressObj.GetComponent<DressClothes>().touchObj.SetActive(true);
                dressObj.GetComponent<DressClothes>().onBodyNow = true;
                dressObj.transform.localScale = dressObj.GetComponent<DressClothes>().startScale;
            }
        }
    }
}
