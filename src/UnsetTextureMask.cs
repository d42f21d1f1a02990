/*
 * On Start, clears the _MaskAlphaTex texture slot of two assigned materials by setting it to null.
 */
using UnityEngine;

public class UnsetTextureMask : MonoBehaviour
{
    public Material materialForMask;
    public Material materialForMask2;
	void Start ()
    {
        materialForMask.SetTexture("_MaskAlphaTex", null);
        materialForMask2.SetTexture("_MaskAlphaTex", null);
	}
}
