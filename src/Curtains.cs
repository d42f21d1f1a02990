using UnityEngine;
using System.Collections;

/// <summary>
/// The curtains in front of the room. SetClose draws both halves to their closed positions, and
/// once they meet the room is left for the level named levelName.
/// </summary>
public class Curtains : MonoBehaviour
{
	public GameObject leftCurtain;
	public GameObject rightCurtain;
	public Vector3 leftClosedPosition;
	public Vector3 rightClosedPosition;
	public float speed = 10f;
	public string levelName = "SinkScene";

	public bool closing;
	public bool closed;

	public void SetClose()
	{
		closing = true;
	}

	void Update()
	{
		if (closing && !closed)
		{
			leftCurtain.transform.position = Vector3.MoveTowards(leftCurtain.transform.position, leftClosedPosition, speed * Time.deltaTime);
			rightCurtain.transform.position = Vector3.MoveTowards(rightCurtain.transform.position, rightClosedPosition, speed * Time.deltaTime);
			if (leftCurtain.transform.position == leftClosedPosition && rightCurtain.transform.position == rightClosedPosition)
			{
				closed = true;
				StartCoroutine(LoadLevelAsync(levelName));
			}
		}
	}

	IEnumerator LoadLevelAsync(string levelName)
	{
		AsyncOperation async = Application.LoadLevelAsync(levelName);
		yield return async;
	}
}
