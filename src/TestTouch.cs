/*
 * Implements TouchableInterface with empty handlers, so each callback is accepted and does
 * nothing.
 */
using UnityEngine;

public class TestTouch : MonoBehaviour, TouchableInterface
{
	
	public void MouseDown(Vector3 InputPosition)
	{
	}
	
	public void MouseDrag(Vector3 InputPosition)
	{
	}
	
	public void MouseUp(Vector3 InputPosition)
	{
	}
	
	public void MouseOver(Vector3 InputPosition)
	{
	}
	
	public void MouseExit(Vector3 InputPosition)
	{
	}
}
