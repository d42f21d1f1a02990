/*
 * Touchable object that plays the angry animation when pressed. Start only prints a warning if the
 * object lacks a Touch component or is not on the "Touch" layer, and the other touch callbacks do
 * nothing.
 */
using UnityEngine;

[RequireComponent(typeof(Touch))]
public class Trousers : MonoBehaviour, TouchableInterface {
	public void MouseOver(Vector3 InputPosition)
	{
	}

	public void MouseExit(Vector3 InputPosition)
	{
	}
	// Use this for initialization
	void Start () {
		if (this.GetComponent<Touch> () == null) 
		{
			print ("TOUCHABLEINTERFACE: " + gameObject.name);
		}
		if (gameObject.layer != LayerMask.NameToLayer("Touch")) 
		{
			print ("LAYER NOT \"TOUCH\": " + gameObject.name);
		}
	}

	public void MouseDown(Vector3 inputPosition)
	{
		if (CharacterAnimationManager.instance != null) 
		{
			CharacterAnimationManager.instance.MakeAngry(0.2f,true);
		}
	}

	public void MouseDrag(Vector3 inputPosition)
	{
	}

	public void MouseUp(Vector3 inputPosition)
	{
	}
}
