/*
 * Runs the wash step: once the scene reports the machine full of water, the button pulses through
 * its base class, and a tap spins washingObj at a speed that ramps up, holds and ramps down over
 * timeToWash. The drum then keeps turning until its angles are back near zero, the water is
 * lowered back over timeToLowerWater, and mashineWashed is set. The needToWash and
 * needToLowerWater flags hand control from Wash to LowerWater, and Update calls both each frame.
 */
using UnityEngine;

[RequireComponent (typeof (Touch))]
public class WashingButton : WashingMashineButtons, TouchableInterface {

	public float timeToWash;
	private float timerToWash;

	private bool startToIndicate;

	public GameObject washingObj;
	private float rotationSpeed;
	public float minRotationSpeed;
	public float maxRotationSpeed = 5f;
	public float minRotationBeforeEnd = 50f;

	private bool needToWash;

	private bool needToLowerWater;
	public float timeToLowerWater;
	private float timerToLowerWater;
	public GameObject waterObj;
	private Vector3 startWaterPositionOffset;
	public Vector3 endWaterPositionOffset;
	private Vector3 endWaterPosition;
	private Vector3 startWaterPosition;

	private bool firstUpdate = true;

	#region TouchableInterface implementation

	public void MouseOver (Vector3 InputPosition)
	{

	}

	public void MouseExit (Vector3 InputPosition)
	{

	}
	#endregion

	public override void Start ()
	{
		if (GetComponent<Touch>() == null) {
			print ("TOUCHABLEINTERFACE: " + gameObject.name);
		}
		if (gameObject.layer != LayerMask.NameToLayer ("Touch")) {
			print ("LAYER NOT \"TOUCH\": " + gameObject.name);
		}

		base.Start ();

		// The start point is kept relative to the parent so LowerWater can rebuild it each frame,
		// which means waterObj needs a parent.
		startWaterPositionOffset = waterObj.transform.position - waterObj.transform.parent.position;
	}

	public override void Update ()
	{
		base.Update ();

		if (firstUpdate)
		{
			firstUpdate = false;

			if (actionSound == null)
			{
				Debug.LogWarning ("No Sound");
			}
		}


		Wash ();
		LowerWater ();
	}

	public override void CheckSceneStates ()
	{
		base.CheckSceneStates ();

		if (WashingSceneStates.instance != null) {

			// startToIndicate makes the reminder start only once, however long mashineFullOfWater
			// stays true.
			if (WashingSceneStates.instance.mashineFullOfWater && !startToIndicate) {
				startToIndicate = true;
				SetStartButtonReminder ();
			}
		}
	}

	void Wash ()
	{
		if (needToWash) {

			timerToWash += Time.deltaTime;

			// With timeToWash 8, the speed lerps from minRotationSpeed to maxRotationSpeed over 0
			// to 2 s, holds at maxRotationSpeed from 2 to 6 s, then lerps to minRotationBeforeEnd
			// from 6 to 8 s. At exactly 2 or 6 s no branch matches, so the last speed is kept.
			if (timerToWash < timeToWash / 4) {
				rotationSpeed = Mathf.Lerp (minRotationSpeed, maxRotationSpeed, timerToWash / (timeToWash / 4));
			} else if (timerToWash > timeToWash / 4 && timerToWash < timeToWash * 3 / 4) {
				rotationSpeed = Mathf.Lerp (maxRotationSpeed, maxRotationSpeed, timerToWash / (timeToWash * 3 / 4));
			} else if (timerToWash > timeToWash * 3 / 4) {
				rotationSpeed = Mathf.Lerp (maxRotationSpeed, minRotationBeforeEnd, (timerToWash - timeToWash * 3 / 4) / (timeToWash / 4));
			}

			if (timerToWash < timeToWash) {
				washingObj.transform.Rotate (0, 0, rotationSpeed * Time.deltaTime);
			} else {
				// Past the timer the speed equals minRotationBeforeEnd, because the lerp factor
				// clamps at 1. z is moved toward 360 until the angles come within 10 of zero, so z
				// 200 at speed 50 takes 3.2 s, and an angle already at 5 ends at once.
				if (Vector3.Distance (washingObj.transform.rotation.eulerAngles, Vector3.zero) > 10f) {
					Quaternion to = washingObj.transform.rotation;
					Vector3 vTo = new Vector3 (0, 0, 360);
					to.eulerAngles = Vector3.MoveTowards (washingObj.transform.rotation.eulerAngles, vTo, rotationSpeed * Time.deltaTime);
					washingObj.transform.rotation = to;
				} else {
					needToWash = false;
					needToLowerWater = true;

					if (CharacterAnimationManager.instance != null) {
						CharacterAnimationManager.instance.MakeAmazed (0.2f);
					}

					if (AudioPlayer.instance != null && actionSound != null) {
						AudioPlayer.instance.StopPlayingSfxLoop ();
						AudioPlayer.instance.sfxLoopingPlayer.loop = false;
					}
				}
			}

		}
	}

	#region TouchableInterface implementation

	public void MouseDown (Vector3 inputPosition)
	{
		if (InAirChecker.instance != null && !InAirChecker.instance.isTouchingUIElement)
		{
			InAirChecker.instance.isTouchingUIElement = true;
		}


		// Only a tap while the reminder pulses starts the wash. Clearing the reminder makes later
		// taps do nothing, and isInActionNow keeps the active sprite lit in the base class.
		if (needToActivateButtonReminder) {

			needToWash = true;
			needToActivateButtonReminder = false;
			isInActionNow = true;
			
			// The loop is not restarted if this clip is already the one playing.
			if (AudioPlayer.instance != null && actionSound != null && AudioPlayer.instance.sfxLoopingPlayer.clip != actionSound) {
				AudioPlayer.instance.PlaySfxLoop (actionSound);
				AudioPlayer.instance.sfxLoopingPlayer.loop = true;
			}
		}
	}

	public void MouseDrag (Vector3 inputPosition)
	{

	}

	public void MouseUp (Vector3 inputPosition)
	{
		if (InAirChecker.instance != null && InAirChecker.instance.isTouchingUIElement)
		{
			InAirChecker.instance.isTouchingUIElement = false;
		}
	}
	#endregion

	void LowerWater ()
	{
		if (WashingSceneStates.instance != null && needToLowerWater) {

			timerToLowerWater += Time.deltaTime;

			// Both ends are rebuilt from the parent each frame with the water's current z kept.
			// The lerp runs from end back to start and clamps, so the water rests at the start
			// once the timer passes timeToLowerWater.
			startWaterPosition = waterObj.transform.parent.position + startWaterPositionOffset;
			startWaterPosition.z = waterObj.transform.position.z;
			endWaterPosition = waterObj.transform.parent.position + endWaterPositionOffset;
			endWaterPosition.z = waterObj.transform.position.z;

			waterObj.transform.position = Vector3.Lerp (endWaterPosition, startWaterPosition, timerToLowerWater/timeToLowerWater);

			if (timerToLowerWater >= timeToLowerWater) {
				needToLowerWater = false;
				// Clearing isInActionNow lets the base class hide the active sprite.
				isInActionNow = false;

				if (!WashingSceneStates.instance.mashineWashed) {
					WashingSceneStates.instance.mashineWashed = true;
				}
			}
		}
	}

}
