/*
 * A component whose Start and LateUpdate methods have empty bodies.
 */
using UnityEngine;

public class TestDepthChanger : MonoBehaviour
{
	void Start()
	{
	}
	void LateUpdate ()
	{
	}
}
