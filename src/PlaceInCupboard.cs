using UnityEngine;

/// <summary>
/// A wardrobe hook. A garment of the same clotheType hangs on placeToHang (a child of this object,
/// so the garment sits two levels below it); isSomethingOnIt marks the hook as taken.
/// </summary>
public class PlaceInCupboard : MonoBehaviour
{
	public int clotheType;
	public bool isSomethingOnIt;
	public GameObject placeToHang;
}
