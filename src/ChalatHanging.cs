/*
 * Slides the object toward endPosition at speed units per second once WashingSceneStates reports
 * all clothes in the bin. The trigger latches, so the move carries on even if the flag later
 * clears.
 */
using UnityEngine;

public class ChalatHanging : MonoBehaviour {

	public Vector3 endPosition;
	private bool needToMove;
	public float speed = 0.3f;

	// Use this for initialization
	void Start ()
	{
		// Keeps the move in the object's own plane, so the target can be reached exactly and
		// movement stops.
		endPosition.z = gameObject.transform.position.z;
	}
	
	// Update is called once per frame
	void Update ()
	{
		CheckSceneState ();
		Move ();
	}

	void CheckSceneState()
	{
		if (WashingSceneStates.instance != null) {
			if (WashingSceneStates.instance.allClothesInBin && !needToMove) {
				needToMove = true;
			}
		}
	}

	void Move()
	{
		if (needToMove && gameObject.transform.position != endPosition) {
			gameObject.transform.position = Vector3.MoveTowards (gameObject.transform.position, endPosition, speed * Time.deltaTime);
		}
	}
}
