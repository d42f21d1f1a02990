/*
 * Dresses the character once: on its first Update it takes the texture for the CharacterCreator's
 * current pick and sets it as the main texture of one body part. The flags choose the part in
 * priority order: top whenever set, bottom only without top, then socks, then boots. At most one
 * part changes per object, and nothing happens when the picked texture is null.
 */
using UnityEngine;

public class ClothesOnBody : MonoBehaviour
{
    public Texture[] textureOnBody;
    public bool top, bottom, socks, boots;
    private bool firstPutting;

    /// <summary>
    /// Guarded by firstPutting, this runs on the first frame only; the flag is set even when
    /// nothing was applied, so there is no retry.
    /// </summary>
    void Update()
    {
        if (!firstPutting)
        {
            PutClotheOnBody();
            firstPutting = true;
        }
    }

    void PutClotheOnBody()
    {
        // Nothing is put on without a CharacterCreator. whichToCreate is 1-based, e.g. 1 picks
        // element 0.
        if (CharacterCreator.instance != null && textureOnBody[CharacterCreator.instance.whichToCreate - 1] != null)
        {
            // This branch and the next both write the top, so with top and bottom both true only
            // the top is dressed and the bottom is left unchanged.
            if (top && !bottom)
            {
                if (CharacterCreator.instance != null)
                {
                    CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture =
                        textureOnBody[CharacterCreator.instance.whichToCreate - 1];
                }
            }
            else if (top && bottom)
            {
                if (CharacterCreator.instance != null)
                {
                    CharacterCreator.instance.top.GetComponent<Renderer>().material.mainTexture =
                        textureOnBody[CharacterCreator.instance.whichToCreate - 1];
                }
            }
            else if (!top && bottom)
            {
                if (CharacterCreator.instance != null)
                {
                    CharacterCreator.instance.bottom.GetComponent<Renderer>().material.mainTexture =
                        textureOnBody[CharacterCreator.instance.whichToCreate - 1];
                }
            }
            else if (socks)
            {
                if (CharacterCreator.instance != null)
                {
                    CharacterCreator.instance.socks.GetComponent<Renderer>().material.mainTexture =
                        textureOnBody[CharacterCreator.instance.whichToCreate - 1];
                }
            }
            else if (boots)
            {
                if (CharacterCreator.instance != null)
                {
                    CharacterCreator.instance.boots.GetComponent<Renderer>().material.mainTexture =
                        textureOnBody[CharacterCreator.instance.whichToCreate - 1];
                }
            }
        }
    }


}
