/*
 * Controls a draggable pasta tube, building on the return-to-place behaviour of
 * Returnable2DObject. While the toothbrush is being dragged without pasta on it, the tube shakes
 * every 3 seconds and clinks. While the tube is dragged, a ray from pastaEntry checks whether the
 * brush head is under it. If so, the tube puts pasta on the brush and tilts toward
 * rotationToPlacePasta; if not, it tilts back. Pressing closes the sink tap and hides the top
 * object, and releasing shows it again.
 */
using UnityEngine;
using System.Collections;

public class Pasta : Returnable2DObject, TouchableInterface {

	public float speedToPartialyBack = 1;
	public float speedToBack = 1;
	public float partialBackPositionY;
	private Vector3 partialBackPosition;

	public GameObject leftEye;
	public GameObject rightEye;
	public GameObject toothBrush;
	public GameObject toothBrushForPasta;
	public GameObject pastaEntry;
	private float timeToDragToothbrush = 3f;
	private float timerToDragToothbrush;
	private ToothBrush toothBrushScr;
	public GameObject pastaTopObj;
	public Vector3 rotationToPlacePasta;
	public float rotationSpeedToBrush;
	// Use this for initialization
	public override void Start () {
		base.Start ();
		toothBrushScr = toothBrush.GetComponent<ToothBrush> ();
	}

	// Update is called once per frame
	public override void Update () {
		base.Update ();
		// The timer runs only while the brush is held with no pasta on it. Any other frame resets
		// it.
		if ((toothBrushScr.isDraggingNow)&&(!toothBrushScr.isPastaOnIt)) {
			timerToDragToothbrush += Time.deltaTime;
			// The shake moves the tube left by 0.3, right to +0.1, left again, and then back home.
			// The four tweens start at 0, 0.2, 0.3 and 0.4 s, so the whole shake ends by 0.5 s.
			// Each tween start has its own clink.
			if (timerToDragToothbrush >= timeToDragToothbrush) {
				timerToDragToothbrush = 0;
				Vector3 startPosition = this.gameObject.transform.localPosition;
				Vector3 firstPosition = this.gameObject.transform.localPosition;
				firstPosition.x += -0.3f;
				Vector3 secondPosition = this.gameObject.transform.localPosition;
				secondPosition.x += 0.1f;
				StartCoroutine (PlayGlassSoundAfter (0.0f));
				Holoville.HOTween.HOTween.To (this.transform, 0.2f, new Holoville.HOTween.TweenParms ().Prop ("localPosition", firstPosition).Ease (Holoville.HOTween.EaseType.EaseOutBack));
				StartCoroutine (PlayGlassSoundAfter (0.2f));
				Holoville.HOTween.HOTween.To (this.transform, 0.1f, new Holoville.HOTween.TweenParms ().Delay (0.2f).Prop ("localPosition", secondPosition).Ease (Holoville.HOTween.EaseType.EaseOutBack));
				StartCoroutine (PlayGlassSoundAfter (0.3f));
				Holoville.HOTween.HOTween.To (this.transform, 0.1f, new Holoville.HOTween.TweenParms ().Delay (0.3f).Prop ("localPosition", firstPosition).Ease (Holoville.HOTween.EaseType.EaseOutBack));
				StartCoroutine (PlayGlassSoundAfter (0.4f));
				Holoville.HOTween.HOTween.To (this.transform, 0.1f, new Holoville.HOTween.TweenParms ().Delay (0.4f).Prop ("localPosition", startPosition).Ease (Holoville.HOTween.EaseType.EaseOutBack));
			}
		} else {
			timerToDragToothbrush = 0;
		}
	}

	/// <summary>
	/// Playback is skipped quietly if the player, the scene sounds or the clip is missing.
	/// </summary>
	IEnumerator PlayGlassSoundAfter(float delayTime){
		yield return new WaitForSeconds(delayTime);
		if (AudioPlayer.instance != null && SceneSounds.instance!=null && SceneSounds.instance.toothbrushToGlass!=null)
			AudioPlayer.instance.PlayOneShot (SceneSounds.instance.toothbrushToGlass, 0.0f);
	}
	public override void MouseDown(Vector3 inputPosition)
	{
		base.MouseDown (inputPosition);
		if (SinkTap.instance != null) {
			SinkTap.instance.Close ();
		}
		pastaTopObj.SetActive (false);
	}
	public override void MouseDrag (Vector3 inputPosition)
	{
		base.MouseDrag (inputPosition);
		// This runs on every drag frame, so TurnOnPasta and the smile repeat for as long as the
		// tube's entry stays over the brush.
		PlacePastaOnToothbrush ();
		RotateOnDrag ();
	}
	void RotateOnDrag(){
		bool toothBrushIsUnderPasta = false;
		// Casts through the tube's entry point, not through the input position.
		RaycastHit2D[] raycast = Physics2D.RaycastAll(pastaEntry.transform.position, Camera.main.transform.forward);
		foreach(RaycastHit2D hit in raycast){
			if (hit) {
				if (hit.collider != null) {
					if (hit.collider.gameObject == toothBrushForPasta) {
						toothBrushIsUnderPasta = true;
					}
				}
			}
		}
		if (toothBrushIsUnderPasta) {
			// This stops the base class's press-time smoothing, so the tilt below is the only one
			// applied.
			rotateSmoothlyOnMouseDownNow = false;
			if (this.gameObject.transform.eulerAngles != rotationToPlacePasta) {
				this.gameObject.transform.eulerAngles = Vector3.MoveTowards (this.gameObject.transform.eulerAngles, rotationToPlacePasta, rotationSpeedToBrush * Time.deltaTime);
			}
		} else {
			// Between 0 and 3 units from the brush, the tilt is left as it is. It tilts back only
			// once the tube is more than 3 units away.
			if ((Vector2.Distance (pastaEntry.transform.position, toothBrushForPasta.transform.position) > 3f) && (this.gameObject.transform.eulerAngles != rotationOnMouseDown)) {
				this.gameObject.transform.eulerAngles = Vector3.MoveTowards (this.gameObject.transform.eulerAngles, rotationOnMouseDown, rotationSpeedToBrush * Time.deltaTime);
			}
		}
	}
	void PlacePastaOnToothbrush(){
		RaycastHit2D[] raycast = Physics2D.RaycastAll(pastaEntry.transform.position, Camera.main.transform.forward);
		foreach(RaycastHit2D hit in raycast){
			if (hit) {
				if (hit.collider != null) {
					if (hit.collider.gameObject == toothBrushForPasta) {
						toothBrushScr.TurnOnPasta ();
						if (CharacterAnimationManager.instance != null) {
							CharacterAnimationManager.instance.MakeSmile (0.2f, true);
						}
					} else if (hit.collider.gameObject == leftEye) {

					} else if (hit.collider.gameObject == rightEye) {

					}
				}
			}
		}
	}
	public override void MouseUp(Vector3 inputPosition)
	{
		base.MouseUp (inputPosition);
		pastaTopObj.SetActive (true);
	}
	public override void AfterDefaultSortingOrderAppliedAction(){
		base.AfterDefaultSortingOrderAppliedAction ();
		// Makes sure the clink plays only once when the tube settles back into place.
		if (playedSoundOnFullBack == false) {
			StartCoroutine (PlayGlassSoundAfter (0.0f));
			playedSoundOnFullBack = true;
		}
	}
}
