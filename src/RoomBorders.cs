using UnityEngine;

/// <summary>
/// The room's left and bottom walls; each carries a BoxCollider2D, whose inner edge is as far as a
/// dragged object may be pushed out of the sink circle.
/// </summary>
public class RoomBorders : MonoBehaviour
{
	public GameObject leftBorder;
	public GameObject bottomBorder;
}
