/*
 * Scales this object into a square two orthographic sizes wide: a size of 5 gives a scale of (10,
 * 10, 1).
 */
using UnityEngine;

public class ResizerOfView : MonoBehaviour {

	public Camera cam;
	public CameraController cameraController;
	public bool needToChangeOnUpdate = false;
	public bool firstChangeDone = false;
	
	// Update is called once per frame
	void Update () {
		// Checks at least until a change has been applied, or every frame if needToChangeOnUpdate
		// is set. firstChangeDone is set only when the scale actually differed.
		if (needToChangeOnUpdate || !firstChangeDone) {
			float currentOrthographicValue = cam.orthographicSize;
			if (this.gameObject.transform.localScale != new Vector3 (currentOrthographicValue * 2, currentOrthographicValue * 2, 1)) {
				this.gameObject.transform.localScale = new Vector3 (currentOrthographicValue * 2, currentOrthographicValue * 2, 1);
				firstChangeDone = true;
			}
		}
	}
}
