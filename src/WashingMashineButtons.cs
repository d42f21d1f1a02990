/*
 * Base for the machine buttons. Start records the resting scale and hides the active sprite, and
 * each Update runs the subclass's CheckSceneStates hook and then ButtonReminder. While the
 * reminder flag is set, the button pulses between its resting scale and maxButtonScale as the
 * active sprite fades in and out; once the flag is cleared, the scale returns to rest.
 */
using UnityEngine;

public class WashingMashineButtons : MonoBehaviour {

	public AudioClip bypSound;
	public AudioClip actionSound;

	protected Vector3 minButtonScale;
	public Vector3 maxButtonScale;
	public float timeToScale = 0.5f;
	protected float timerToScale;
	protected bool raise = true;
	public SpriteRenderer activeSpriteRenderer;

	public bool isInActionNow;
	protected bool needToActivateButtonReminder;

	public virtual void Start ()
	{
		minButtonScale = gameObject.transform.localScale;

		Color colorNow = activeSpriteRenderer.color;
		colorNow.a = 0f;
		activeSpriteRenderer.color = colorNow;
	}

	public virtual void Update ()
	{
		CheckSceneStates ();
		ButtonReminder ();


		// Eases back to the resting scale at 5 units per second once the reminder stops.
		if (!needToActivateButtonReminder && gameObject.transform.localScale != minButtonScale) {
			gameObject.transform.localScale = Vector3.MoveTowards (gameObject.transform.localScale, minButtonScale, 5f * Time.deltaTime);
		}
	}

	public virtual void CheckSceneStates ()
	{
		
	}

	public virtual void SetStartButtonReminder ()
	{
		needToActivateButtonReminder = true;
	}

	public virtual void ButtonReminder ()
	{
		if (needToActivateButtonReminder) {

			timerToScale += Time.deltaTime;

			// Each half of a pulse lasts timeToScale. With 0.5 s, the button grows and fades in
			// over 0.5 s, then shrinks and fades out over 0.5 s, and bypSound plays at every peak.
			if (raise) {
				gameObject.transform.localScale = Vector3.Lerp (minButtonScale, maxButtonScale, timerToScale / timeToScale);

				Color colorNow = activeSpriteRenderer.color;
				colorNow.a = Mathf.Lerp (0f, 1f, Mathf.SmoothStep (0f, 1f, timerToScale / timeToScale));
				activeSpriteRenderer.color = colorNow;
			} else {
				gameObject.transform.localScale = Vector3.Lerp (maxButtonScale, minButtonScale, timerToScale / timeToScale);

				Color colorNow = activeSpriteRenderer.color;
				colorNow.a = Mathf.Lerp (1f, 0f, Mathf.SmoothStep (0f, 1f, timerToScale / timeToScale));
				activeSpriteRenderer.color = colorNow;
			}

			if (timerToScale >= timeToScale) {
				timerToScale = 0f;

				if (raise) {
					raise = false;

					if (AudioPlayer.instance != null && bypSound != null) {
						AudioPlayer.instance.PlayOneShot (bypSound);
					}
				} else {
					raise = true;
				}	
			} 
		} else {
			if (isInActionNow) {

				// While in action, the timer keeps counting from wherever the pulse left it, so
				// the sprite fades in and then stays opaque because the lerp clamps.
				timerToScale += Time.deltaTime;

				Color colorNow = activeSpriteRenderer.color;
				colorNow.a = Mathf.Lerp (0f, 1f, Mathf.SmoothStep (0f, 1f, timerToScale / timeToScale));
				activeSpriteRenderer.color = colorNow;
			} else {
				if (activeSpriteRenderer.color.a != 0f) {
					Color colorNow = activeSpriteRenderer.color;
					colorNow.a = 0f;
					activeSpriteRenderer.color = colorNow;
				}
			}
		}

	}

}
