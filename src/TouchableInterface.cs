using UnityEngine;

/// <summary>
/// What a script on a touchable object receives from its Touch component: the finger's position in
/// the world.
/// </summary>
public interface TouchableInterface
{
	void MouseOver(Vector3 InputPosition);
	void MouseExit(Vector3 InputPosition);
	void MouseDown(Vector3 InputPosition);
	void MouseDrag(Vector3 InputPosition);
	void MouseUp(Vector3 InputPosition);
}
