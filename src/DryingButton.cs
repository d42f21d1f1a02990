/*
 * Drives the dryer button of the washing machine: CheckSceneStates starts its reminder once after
 * WashingSceneStates reports the wash done, a press while that reminder is pending starts drying,
 * and each Update then turns dryingObj until timeToDry has passed and mashineDried is set. Press
 * and release also raise and lower the shared InAirChecker flag for a held UI element.
 */
using UnityEngine;

/// <summary>
/// The machine's third button. Once the wash is done it pulses; pressed, it spins the drum for
/// timeToDry seconds and then sets mashineDried, after which the door opens by itself.
/// </summary>
[RequireComponent (typeof (Touch))]
public class DryingButton : WashingMashineButtons, TouchableInterface {

	public float timeToDry;
	private float timerToDry;

	private bool startToIndicate;

	public GameObject dryingObj;
	public float rotationSpeed = 5f;

	private bool needToDry;

	#region TouchableInterface implementation

	public void MouseOver (Vector3 InputPosition)
	{

	}

	public void MouseExit (Vector3 InputPosition)
	{

	}
	#endregion

	public override void Update ()
	{
		base.Update ();

		Dry ();
	}

	public override void CheckSceneStates ()
	{
		base.CheckSceneStates ();

		if (WashingSceneStates.instance != null) {

			// startToIndicate keeps the reminder from being started again on later checks.
			if (WashingSceneStates.instance.mashineWashed && !startToIndicate) {
				startToIndicate = true;
				SetStartButtonReminder ();
			}
		}
	}

	void Dry ()
	{
		if (needToDry && WashingSceneStates.instance != null) {

			timerToDry += Time.deltaTime;

			// Rotate works in degrees, so with rotationSpeed 5 and timeToDry 4 the drum turns 20
			// degrees in all.
			dryingObj.transform.Rotate (0, 0, rotationSpeed * Time.deltaTime);

			if (timerToDry >= timeToDry) {
				needToDry = false;
				isInActionNow = false;
				WashingSceneStates.instance.mashineDried = true;

				if (AudioPlayer.instance != null && actionSound != null) {
					AudioPlayer.instance.StopPlayingSfxLoop ();
					AudioPlayer.instance.sfxLoopingPlayer.loop = false;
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

		// A press only counts while the reminder is pulsing.
		if (needToActivateButtonReminder) {

			needToDry = true;
			needToActivateButtonReminder = false;
			isInActionNow = true;

			// Comparing the looping player's clip skips a restart when the action sound is already
			// running.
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
}
