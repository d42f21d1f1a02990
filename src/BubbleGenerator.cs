/*
 * Spawns bubbles in bursts along a horizontal line at this object's height. Update adds up frame
 * time, and each time it reaches timeBeetweenGenerations it creates generationRate copies of
 * bubblePrefab. Each copy gets a random x, a random rotation about the x axis and zero scale, and
 * is parented under bubbleParent.
 */
using UnityEngine;
using Holoville.HOTween;

public class BubbleGenerator : MonoBehaviour
{
	public float xMinPos = -8f;
	public float xMaxPos = 8f;
	public float zPos = -1f;
	public GameObject bubblePrefab;
	public GameObject bubbleParent;
	public float timeBeetweenGenerations = 0.2f;
	public int generationRate = 1;

	private float xPos;
	private float yPos;
	private GameObject currentBubble;
	private float timer;

	// Use this for initialization
	void Start ()
	{
		yPos = gameObject.transform.position.y;
	}

	// Update is called once per frame
	void Update ()
	{
		timer += Time.deltaTime;
		// The timer is set back to zero rather than reduced by the interval, so time past the
		// interval is dropped. For example, with a 0.2 s interval and 0.15 s frames, bursts come
		// every 0.3 s.
		if(timer >= timeBeetweenGenerations)
		{
			timer = 0f;
			for(int a = 0; a < generationRate; a++)
			{
				xPos = Random.Range(xMinPos, xMaxPos);
				// Only the x Euler angle is random (0 to 360). The y and z angles are forced to
				// zero.
				Quaternion newQuaternion = new Quaternion();
				Vector3 newVector3 = newQuaternion.eulerAngles;
				newVector3.x = Random.Range(0,360f);
				newVector3.y = 0f;
				newVector3.z = 0f;
				newQuaternion.eulerAngles = newVector3;
				currentBubble = Instantiate(bubblePrefab, new Vector3(xPos, yPos, zPos), newQuaternion);
				currentBubble.transform.localScale = new Vector3(0f, 0f, 0f);
				currentBubble.transform.parent = bubbleParent.transform;
			}
		}
	}
}
