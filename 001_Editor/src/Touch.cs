using UnityEngine;

/// <summary>
/// The touch receiver of an object on layer "Touch", driven by MultiTouch. It hands the finger's
/// screen position on to every TouchableInterface on its object (they turn it into a world position
/// themselves with Camera.ScreenToWorldPoint).
/// CurrentTouch is the id of the finger holding it, -1 when none; a finger that stops being over it
/// sends MouseExit.
/// </summary>
public class Touch : MonoBehaviour
{
	public int CurrentTouch = -1;
	public bool isToy;

	bool overThisFrame;
	bool wasOver;
	Vector3 lastPosition;

	Vector3 ScreenPosition(UnityEngine.Touch touch)
	{
		lastPosition = touch.position;
		return lastPosition;
	}

	public void MouseDown(UnityEngine.Touch touch)
	{
		CurrentTouch = touch.fingerId;
		Vector3 pos = ScreenPosition(touch);
		foreach (TouchableInterface t in GetComponents<TouchableInterface>())
			t.MouseDown(pos);
	}

	public void MouseDrag(UnityEngine.Touch touch)
	{
		Vector3 pos = ScreenPosition(touch);
		foreach (TouchableInterface t in GetComponents<TouchableInterface>())
			t.MouseDrag(pos);
	}

	public void MouseUp(UnityEngine.Touch touch)
	{
		CurrentTouch = -1;
		Vector3 pos = ScreenPosition(touch);
		foreach (TouchableInterface t in GetComponents<TouchableInterface>())
			t.MouseUp(pos);
	}

	public void MouseOver(UnityEngine.Touch touch)
	{
		overThisFrame = true;
		Vector3 pos = ScreenPosition(touch);
		foreach (TouchableInterface t in GetComponents<TouchableInterface>())
			t.MouseOver(pos);
	}

	void LateUpdate()
	{
		if (wasOver && !overThisFrame)
		{
			foreach (TouchableInterface t in GetComponents<TouchableInterface>())
				t.MouseExit(lastPosition);
		}
		wasOver = overThisFrame;
		overThisFrame = false;
	}
}
