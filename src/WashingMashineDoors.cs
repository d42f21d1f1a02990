/*
 * Opens and closes the machine door through the animator's State integer: 2 for open, 0 for fully
 * closed and 1 for partly closed, with a sound for each change. The opened flag makes repeated
 * calls in the same direction do nothing. Taps toggle the door, the scene states open it once
 * after drying, and LateUpdate shifts the touch area to match.
 */
using UnityEngine;

public class WashingMashineDoors : MonoBehaviour, TouchableInterface {

	public AudioClip washinMashineDoorsOpen;
	public AudioClip washingMashineDoorsClose;

	public Animator animator;
	private bool opened;
	private bool openedAfterSceneStates;

	public GameObject touchObj;
	private Vector3 positionOfTouchObj;
	private bool touchObjMoved;
	public float xAdditionAfterOpening;

	private bool firstUpdate = true;

	#region TouchableInterface implementation

	public void MouseOver (Vector3 InputPosition)
	{

	}

	public void MouseExit (Vector3 InputPosition)
	{

	}
	#endregion

	public void SetOpen ()
	{
		SetFullOpen ();
	}

	public void SetClose ()
	{
		if (WashingM.instance != null) {

			// The door closes fully only once enough clothes are inside; otherwise the partial
			// state is used. Nothing happens without a WashingM instance.
			if (WashingM.instance.howManyInside >= WashingM.instance.howManyMustBeInside) {
				SetFullClose ();
			} else {
				SetPartialClose ();
			}
		}
	}

	public void SetFullClose ()
	{
		if (opened) {
			AudioClose ();

			animator.SetInteger ("State", 0);
			opened = false;
		}
	}

	public void SetPartialClose ()
	{
		if (opened) {
			AudioClose ();

			animator.SetInteger ("State", 1);
			opened = false;
		}
	}

	public void SetFullOpen ()
	{
		if (!opened) {
			AudioOpen ();

			animator.SetInteger ("State", 2);
			opened = true;
		}
	}

	void Update ()
	{
		if (firstUpdate) {
			firstUpdate = false;

			if (washinMashineDoorsOpen == null) {
				Debug.LogWarning ("No Sound");
			}
			if (washingMashineDoorsClose == null) {
				Debug.LogWarning ("No Sound");
			}
		}

		CheckSceneStates ();
	}


	void CheckSceneStates ()
	{
		if (!openedAfterSceneStates && WashingSceneStates.instance != null) {

			// openedAfterSceneStates limits this to one opening, so the player can still close the
			// door afterwards.
			if (WashingSceneStates.instance.mashineDried) {
				openedAfterSceneStates = true;
				SetOpen ();
			}
		}
	}

	#region TouchableInterface implementation

	public void MouseDown (Vector3 inputPosition)
	{
		if (WashingSceneStates.instance != null) {

			// This equals "not pressedToFillWater or mashineDried": the door can be toggled before
			// filling starts and after drying, and it is locked in between.
			if (!WashingSceneStates.instance.pressedToFillWater || (WashingSceneStates.instance.pressedToFillWater && WashingSceneStates.instance.mashineDried)) {
				if (!opened) {
					SetFullOpen ();
				} else {
					SetFullClose ();
				}
			}

		}
	}

	public void MouseDrag (Vector3 inputPosition)
	{

	}

	public void MouseUp (Vector3 inputPosition)
	{

	}
	#endregion

	void AudioOpen ()
	{
		if (AudioPlayer.instance != null && washinMashineDoorsOpen != null) {
			AudioPlayer.instance.PlayOneShot (washinMashineDoorsOpen);
		}
	}

	void AudioClose ()
	{
		if (AudioPlayer.instance != null && washingMashineDoorsClose != null) {
			AudioPlayer.instance.PlayOneShot (washingMashineDoorsClose);
		}
	}

	/// <summary>
	/// The touch area follows the door: the offset is added to touchObj's x once when the door
	/// opens and taken off again when it closes.
	/// </summary>
	void LateUpdate ()
	{
		if (opened != touchObjMoved) {
			touchObjMoved = opened;
			positionOfTouchObj = touchObj.transform.position;
			positionOfTouchObj.x += opened ? xAdditionAfterOpening : -xAdditionAfterOpening;
			touchObj.transform.position = positionOfTouchObj;
		}
	}
}
