using UnityEngine;

public class SideCameraResizer : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Copies the main camera's orthographic size once at Start. Later changes to it are not
		// followed.
		GetComponent<Camera>().orthographicSize = Camera.main.orthographicSize;
	}
}
