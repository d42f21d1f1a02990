using UnityEngine;

/// <summary>
/// The touch receiver of an object on layer "Touch", driven by MultiTouch. It hands the finger's
/// screen position on to every TouchableInterface on its object; the scripts map it into the world
/// at their own depth (ScreenToWorldPoint). A touch object with no TouchableInterface of its own
/// (the touchObj of a garment or a robe) hands on to its nearest parent that has one. CurrentTouch
/// is the id of the finger holding it, -1 when none; a finger that stops being over it sends
/// MouseExit.
/// </summary>
public class Touch : MonoBehaviour
{
	public int CurrentTouch = -1;
	public bool isToy;

	bool overThisFrame;
	bool wasOver;
	Vector3 lastPosition;

	TouchableInterface[] Receivers()
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			TouchableInterface[] receivers = t.GetComponents<TouchableInterface>();
			if (receivers.Length > 0)
				return receivers;
		}
		return new TouchableInterface[0];
	}

	Vector3 ScreenPosition(UnityEngine.Touch touch)
	{
		lastPosition = new Vector3(touch.position.x, touch.position.y, 0f);
		return lastPosition;
	}

	public void MouseDown(UnityEngine.Touch touch)
	{
		CurrentTouch = touch.fingerId;
		Vector3 pos = ScreenPosition(touch);
		foreach (TouchableInterface t in Receivers())
			t.MouseDown(pos);
	}

	public void MouseDrag(UnityEngine.Touch touch)
	{
		Vector3 pos = ScreenPosition(touch);
		foreach (TouchableInterface t in Receivers())
			t.MouseDrag(pos);
	}

	public void MouseUp(UnityEngine.Touch touch)
	{
		CurrentTouch = -1;
		Vector3 pos = ScreenPosition(touch);
		foreach (TouchableInterface t in Receivers())
			t.MouseUp(pos);
	}

	public void MouseOver(UnityEngine.Touch touch)
	{
		overThisFrame = true;
		Vector3 pos = ScreenPosition(touch);
		foreach (TouchableInterface t in Receivers())
			t.MouseOver(pos);
	}

	void LateUpdate()
	{
		if (wasOver && !overThisFrame)
		{
			foreach (TouchableInterface t in Receivers())
				t.MouseExit(lastPosition);
		}
		wasOver = overThisFrame;
		overThisFrame = false;
	}
}
