/*
 * Runs one foam bubble from spawn to removal. Awake shrinks the sprite to a speck, and Update
 * first grows it to startScale. After that, each frame either moves it up one step (after
 * SetScaleUp) or shrinks it toward endScale. When lifeCycleTime has passed, the bubble removes
 * itself from its MouthSoaps list, fades out and destroys itself. MouthSoaps fills in the scale
 * fields and the mouthSoaps back-reference right after Instantiate, before the first Update uses
 * them.
 */
using UnityEngine;

public class MouthFoams : MonoBehaviour {

	public GameObject spritePlace;
	public float startScaleSpeed = 0.5f;
	public MouthSoaps mouthSoaps;
	private bool needToStartScale = true;

	private SpriteRenderer spriteRenderer;
	private Color startColor;

	public float lifeCycleTime = 1;
	public Vector3 startScale;
	public Vector3 endScale;
	public Vector3 uberScale;
	public Vector3 oneScaleUpLevel = new Vector3 (0.1f, 0.1f, 1f);
	private Vector3 lastScale;
	private bool isAtMaximumScale;
	public float scaleSpeed = 0.1f;
	public float timeToDestruction = 0.3f;
	private Vector3 killScalse = new Vector3 (0f, 0f, 0f);
	/// <summary>
	/// The kill divider is picked between these two values, so the bubble reaches zero scale 9 to
	/// 12 times faster than its fade finishes.
	/// </summary>
	private float minimumRandomKillSpeedDivider = 9f;
	private float maximumRandomKillSpeedDivider = 12f;
	private float lifeCycleTimer=0;
	private bool needToScaleUp = false;
	private float timerToDestruction = 0;
	private bool needToSelfDestruct = false;
	private Vector3 lastScaleBeforeKill;
	private float randomKillSpeedDivider;

	// Use this for initialization
	void Start () {
		spriteRenderer = spritePlace.GetComponent<SpriteRenderer> ();
		startColor = spriteRenderer.color;
	}
	public bool IsAtMaximumScale(){
		return isAtMaximumScale;
	}
	void Awake(){
		spritePlace.transform.localScale = new Vector3 (0.01f, 0.01f, 1f);
		// Picked once per bubble, so bubbles do not all vanish in step.
		randomKillSpeedDivider = Random.Range (minimumRandomKillSpeedDivider, maximumRandomKillSpeedDivider);
	}
	void StartScaleUp(){
		// MoveTowards lands exactly on its target, so this exact compare does end the growth
		// phase.
		if (spritePlace.transform.localScale.x != startScale.x) {
			spritePlace.transform.localScale = Vector3.MoveTowards (spritePlace.transform.localScale, startScale, startScaleSpeed * Time.deltaTime);
		}
		else {
			needToStartScale = false;
		}
	}
	// Update is called once per frame
	void Update () {
		if (needToStartScale) {
			StartScaleUp();
		} else {
			if (needToScaleUp) {
				ScaleUp ();
			} else {
				ScaleDownToEndScale ();
			}
		}
		// This turns true on the first frame with no step-up pending, growth phase included. No
		// shown code sets it back to false.
		if (!needToScaleUp && !isAtMaximumScale) {
			isAtMaximumScale = true;
		}

		lifeCycleTimer += Time.deltaTime;
		// The timer is reset, and SetToSelfDestruct ignores repeat calls, so later expiries do
		// nothing.
		if (lifeCycleTimer > lifeCycleTime) {
			lifeCycleTimer = 0;
			SetToSelfDestruct ();
		}
		SelfDestruct ();
	}
	/// <summary>
	/// The request is ignored while a step is running or once the sprite's x scale reaches
	/// uberScale.x. Each call allows at most one step of oneScaleUpLevel.
	/// </summary>
	public void SetScaleUp(){
		if (!needToScaleUp) {
			if (spritePlace.transform.localScale.x < uberScale.x) {
				needToScaleUp = true;
				// The step target is based on this snapshot: from 0.5 with a level of 0.1, the
				// sprite grows to 0.6. Afterward, ScaleDownToEndScale pulls it back toward
				// endScale.
				lastScale = spritePlace.transform.localScale;
			}
		}
	}
	void ScaleUp(){
		if (spritePlace.transform.localScale.x < (lastScale + oneScaleUpLevel).x) {
			spritePlace.transform.localScale = Vector3.MoveTowards (spritePlace.transform.localScale, lastScale + oneScaleUpLevel, scaleSpeed * Time.deltaTime);
		}
		if (spritePlace.transform.localScale.x >= (lastScale + oneScaleUpLevel).x) {
			needToScaleUp = false;
		}
	}
	void ScaleDownToEndScale(){
		if (spritePlace.transform.localScale.x > endScale.x) {
			spritePlace.transform.localScale = Vector3.MoveTowards (spritePlace.transform.localScale, endScale, scaleSpeed * Time.deltaTime);
		}
	}
	public void SetToSelfDestruct(){
		if (!needToSelfDestruct) {
			// This reads the root object's scale, not spritePlace's scale. The kill shrink works
			// on the root.
			lastScaleBeforeKill = this.gameObject.transform.localScale;
			needToSelfDestruct = true;
			// The bubble is removed from the list straight away, though it stays visible while it
			// fades.
			mouthSoaps.DeleteFoam (this.gameObject);
		}
	}
	void SelfDestruct()
	{
		if(needToSelfDestruct)
		{
			timerToDestruction += Time.deltaTime;
			if (timerToDestruction <= timeToDestruction) {
				Color fadingColor = spriteRenderer.color;
				// Alpha goes from its starting value to 0 over timeToDestruction.
				fadingColor.a = Mathf.Lerp (this.startColor.a, 0, timerToDestruction / timeToDestruction);
				spriteRenderer.color = fadingColor;
				// The divisor makes t reach 1 early, and Lerp clamps it. With 0.3 s and a divider
				// of 10, the scale is zero after 0.03 s while the fade carries on.
				this.gameObject.transform.localScale = Vector3.Lerp (lastScaleBeforeKill, killScalse, timerToDestruction / (timeToDestruction / randomKillSpeedDivider));	
			} else {
				this.gameObject.transform.localScale = Vector3.zero;
				timerToDestruction = 0;
				Destroy (this.gameObject);
			}
		}
	}
}
