using UnityEngine;

/// <summary>
/// The shower's target on a foam: a child of the Foams object whose collider the water particles
/// hit. A hit lets the foam fall.
/// </summary>
public class Foams3DTrigger : MonoBehaviour
{
	public void TurnOnGravity()
	{
		transform.parent.GetComponent<Foams>().TurnOnGravity(true);
	}
}
