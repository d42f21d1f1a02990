/*
 * Passes 2D collision entries on to the bottle, once per contact: after one entry nothing is
 * forwarded again until an exit has been seen.
 */
using UnityEngine;

public class CollisionCacher : MonoBehaviour {

	public BottleOfSpray bottleOfSpray;
	private bool isExited = true;

	public void OnCollisionEnter2D(Collision2D coll)
	{
		if (isExited) {
			isExited = false;
			bottleOfSpray.OnCollisionEnter2D (coll);
		}
	}

	public void OnColiisionExit2D(Collision2D coll)
	{
		isExited = true;
	}

	void OnCollisionExit2D(Collision2D coll)
	{
		OnColiisionExit2D (coll);
	}
}
