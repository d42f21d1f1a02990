using UnityEngine;

/// <summary>
/// What the player is doing right now: whether a finger is on the screen (kept from MultiTouch each
/// frame), whether something is being carried, and whether a UI button is being pressed.
/// </summary>
public class InAirChecker : MonoBehaviour
{
	public static InAirChecker instance;

	public bool isSomethingInAirNow;
	public bool isTouchingSomethingNow;
	public bool isTouchingUIElement;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}

	void Update()
	{
		isTouchingSomethingNow = MultiTouch.instance != null && MultiTouch.instance.IsTouchingSomething();
	}
}
