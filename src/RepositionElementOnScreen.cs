using UnityEngine;

/// <summary>
/// Keeps a menu element at the same place on screens of any shape: Start puts it at viewportPosition
/// (0 to 1 across and up the screen), keeping its z. When the element drives in (DriveInMenuObjects),
/// that place is where it drives in to.
/// </summary>
public class RepositionElementOnScreen : MonoBehaviour
{
	public Vector2 viewportPosition = new Vector2(0.5f, 0.5f);

	public void Start()
	{
		Vector3 place = Camera.main.ScreenToWorldPoint(new Vector3(viewportPosition.x * Screen.width, viewportPosition.y * Screen.height, 0f));
		place.z = transform.position.z;

		DriveInMenuObjects driveIn = GetComponent<DriveInMenuObjects>();
		if (driveIn != null)
		{
			driveIn.driveInEndPosition = place;
		}
		else
		{
			transform.position = place;
		}
	}
}
