/*
 * Makes a star pop in and out at random intervals. After a random wait between minTimeRange and
 * maxTimeRange it tweens up to maximumScale, then after timeToShow seconds tweens down to
 * minimumScale and picks a new wait. With needToRandomizePos set, each appearance moves it to a
 * random point within x and y of its start position.
 */
using UnityEngine;
using Holoville.HOTween;

public class StarBlink : MonoBehaviour
{
	/// <summary>
	/// Before Start these are half-widths of the random area; afterwards they hold the chosen
	/// position. Example: a start x of 2 with x = 1 gives positions between 1 and 3.
	/// </summary>
	public float x;
	public float y;

	public float minTimeRange = 5f;
	public float maxTimeRange = 10f;
	public float timeToScale = 1f;
	public float timeToShow = 2f;
	public Vector3 minimumScale = new Vector3 (0f, 0f, 1f);
	public Vector3 maximumScale = new Vector3 (1f, 1f, 1f);
	public bool needToRandomizePos = true;

	private Vector3 startPos;
	private float startX;
	private float startY;


	private float timeRangeTimer;
	private float actualTimeRange;
	private float timer;
	private bool showed;

	// Use this for initialization
	void Start ()
	{
		actualTimeRange = Random.Range (minTimeRange, maxTimeRange);
		if(needToRandomizePos)
		{
			startPos = gameObject.transform.position;
			startX = x;
			startY = y;
			x = Random.Range (startPos.x - startX, startPos.x + startX);
			y = Random.Range (startPos.y - startY, startPos.y + startY);
		}
	}

	// Update is called once per frame
	void Update ()
	{

		timeRangeTimer += Time.deltaTime;
		if(timeRangeTimer >= actualTimeRange)
		{
			if(!showed)
			{
				showed = true;
				if(needToRandomizePos)
				{
					gameObject.transform.position = new Vector3 (x, y, gameObject.transform.position.z);
				}
				HOTween.To (transform, timeToScale, new TweenParms ().Prop ("localScale", maximumScale).Ease(EaseType.EaseOutBack));
			}
			// The timer starts in the same frame as the scale-up. With timeToScale 1 and
			// timeToShow 2, the star stays at full size for about one second.
			timer += Time.deltaTime;

			if(timer >= timeToShow && showed)
			{
				showed = false;
				timer = 0f;
				timeRangeTimer = 0f;
				actualTimeRange = Random.Range (minTimeRange, maxTimeRange);
				if(needToRandomizePos)
				{
					x = Random.Range (startPos.x - startX, startPos.x + startX);
					y = Random.Range (startPos.y - startY, startPos.y + startY);
				}
				HOTween.To (transform, timeToScale, new TweenParms ().Prop ("localScale", minimumScale).Ease(EaseType.EaseOutBack));
			}
		}
	}
}
