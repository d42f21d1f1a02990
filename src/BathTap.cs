/*
 * Toggles a tap on each press. It tweens the tap top between the start and end poses and starts or
 * stops a looping water sound on the audio player's second loop channel. While the tap is open, it
 * shows the water object and spawns ripple copies at a fixed interval. A static instance points at
 * the live component and is cleared on destroy. Disabling the tap stops its loop sound and snaps
 * it shut without a tween.
 */
using Holoville.HOTween;
using UnityEngine;


[RequireComponent(typeof(Touch))]
public class BathTap : MonoBehaviour, TouchableInterface {
	public static BathTap instance;

	public AudioClip waterRunning;
	public GameObject waterAnimationObj;
	public int rippleSortingOrder;
	public float rippleScale;

	public bool opened;
	public GameObject sinkTapTop;
	public Vector3 startPosition;
	public Vector3 startRotation;
	public Vector3 endPosition;
	public Vector3 endRotation;
	public float duration = 0.3f;

	private float waveTimer;
	public float timeToNextWave;

	public GameObject ripplePrefab;
	public GameObject ripplePlace;

	private bool firstUpdate = true;


	public void MouseOver(Vector3 InputPosition) {
	}

	public void MouseExit(Vector3 InputPosition) {
	}

	void Start() {
		if (GetComponent<Touch>() == null)
			print("TOUCHABLEINTERFACE: " + gameObject.name);
		if (gameObject.layer != LayerMask.NameToLayer("Touch"))
			print("LAYER NOT \"TOUCH\": " + gameObject.name);

		instance = this;
		waterAnimationObj.SetActive(false);
		// Only x and y of the configured poses come from the inspector; z is copied from the tap
		// top, so tweening never moves it in depth.
		startPosition.z = sinkTapTop.transform.position.z;
		endPosition.z = sinkTapTop.transform.position.z;

		// Sorting order and scale are written onto ripplePrefab itself, so every copy instantiated
		// from it later inherits them.
		ripplePrefab.GetComponent<SpriteRenderer>().sortingOrder = rippleSortingOrder;
		ripplePrefab.transform.localScale = new Vector3(rippleScale, rippleScale, 1);
	}

	private void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	private void OnDisable() {
		if (AudioPlayer.instance != null && waterRunning != null) {
			// The loop is stopped only while the channel still holds this tap's clip, so a sound
			// another object started on the same channel is left playing.
			if (AudioPlayer.instance.sfxLoopingPlayer2.clip == waterRunning) {
				AudioPlayer.instance.StopPlayingSfxLoop2();
				AudioPlayer.instance.sfxLoopingPlayer2.loop = false;
			}
		}

		// Snaps to the start pose instead of tweening and leaves opened false, so the tap comes
		// back closed on the next enable.
		ForceSetClose();
	}

	private void ForceSetClose() {
		if (opened) {
			sinkTapTop.transform.position = startPosition;
			sinkTapTop.transform.eulerAngles = startRotation;
			opened = false;
		}
	}

	// Update is called once per frame
	void Update() {
		if (firstUpdate) {
			firstUpdate = false;
			if (waterRunning == null) {
				Debug.LogWarning("No Sound");
			}
		}

		if (opened) {

			if (!waterAnimationObj.activeInHierarchy) {
				waterAnimationObj.SetActive(true);
			}

			GenerateWaterRipples();

		} else {
			if (waterAnimationObj.activeInHierarchy) {
				waterAnimationObj.SetActive(false);
			}

		}
	}

	public void MouseDown(Vector3 inputPosition) {
		if (opened) {
			Close();
		} else {
			Open();
		}
	}

	public void MouseDrag(Vector3 inputPosition) {
	}

	public void MouseUp(Vector3 inputPosition) {
	}

	public void Open() {
		HOTween.To(sinkTapTop.transform, duration,
			new TweenParms().Prop("position", endPosition).Prop("rotation", endRotation).Ease(EaseType.EaseInStrong));
		opened = true;
		if (AudioPlayer.instance != null && waterRunning != null) {
			// Skips the call when the clip is already assigned, so a repeated open does not
			// restart the loop.
			if (AudioPlayer.instance.sfxLoopingPlayer2.clip != waterRunning) {
				AudioPlayer.instance.PlaySfxLoop2(waterRunning, 0.0f);
				AudioPlayer.instance.sfxLoopingPlayer2.loop = true;
			}
		}
	}

	public void Close() {
		HOTween.To(sinkTapTop.transform, duration,
			new TweenParms().Prop("position", startPosition).Prop("rotation", startRotation)
				.Ease(EaseType.EaseInStrong));
		opened = false;
		if (AudioPlayer.instance != null && waterRunning != null) {
			if (AudioPlayer.instance.sfxLoopingPlayer2.clip == waterRunning) {
				AudioPlayer.instance.StopPlayingSfxLoop2();
				AudioPlayer.instance.sfxLoopingPlayer2.loop = false;
			}
		}
	}

	private void GenerateWaterRipples() {
		waveTimer += Time.deltaTime;
		// Strict comparison: with timeToNextWave 0.5 at 60 fps, the timer first exceeds 0.5 around
		// the 31st frame. It is then reset to 0, and any overshoot is dropped.
		if (waveTimer > timeToNextWave) {
			Instantiate(ripplePrefab, ripplePlace.transform.position,
				ripplePlace.transform.rotation);
			waveTimer = 0;
		}
	}
}
