/*
 * Runs the fill step: once clothes are in and the powder is full, the button pulses. A tap then
 * closes the door fully, starts a looping sound, sets pressedToFillWater, and raises waterObj from
 * its starting offset to endWaterPositionOffset over timeToPressButton. When filling completes it
 * sets mashineFullOfWater, which starts the wash button's reminder.
 */
using UnityEngine;

[RequireComponent (typeof (Touch))]
public class WaterButton : WashingMashineButtons, TouchableInterface {

	public float timeToPressButton;
	private float timerToPressButton;

	private bool startToIndicate;

	public GameObject waterObj;
	private Vector3 startWaterPositionOffset;
	public Vector3 endWaterPositionOffset;
	private Vector3 endWaterPosition;
	private Vector3 startWaterPosition;

	private bool pressed;


	public WashingMashineDoors washingMashineDoors;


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

		// The starting offset is kept relative to the parent, so waterObj needs a parent.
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


		if (pressed) {

			timerToPressButton += Time.deltaTime;

			// Both ends are rebuilt from the parent each frame with the current z kept. Lerp
			// clamps, so with timeToPressButton 3 the water is halfway at 1.5 s and holds at the
			// end afterwards.
			startWaterPosition = waterObj.transform.parent.position + startWaterPositionOffset;
			startWaterPosition.z = waterObj.transform.position.z;
			endWaterPosition = waterObj.transform.parent.position + endWaterPositionOffset;
			endWaterPosition.z = waterObj.transform.position.z;

			waterObj.transform.position = Vector3.Lerp (startWaterPosition, endWaterPosition, timerToPressButton/timeToPressButton);

			// Completion also needs both scene instances and a machine not yet full. Until then
			// pressed stays true and the water holds at its end position.
			if (timerToPressButton >= timeToPressButton && WashingSceneStates.instance != null && CharacterAnimationManager.instance != null && !WashingSceneStates.instance.mashineFullOfWater) {
				WashingSceneStates.instance.mashineFullOfWater = true;
				pressed = false;
				isInActionNow = false;



				if (AudioPlayer.instance != null && actionSound != null) {
					AudioPlayer.instance.StopPlayingSfxLoop ();
					AudioPlayer.instance.sfxLoopingPlayer.loop = false;
				}
			}

		}

	}

	public override void CheckSceneStates ()
	{
		base.CheckSceneStates ();

		if (WashingSceneStates.instance != null) {

			if (WashingSceneStates.instance.clothesInMashine && WashingSceneStates.instance.powderFull && !startToIndicate) {
				startToIndicate = true;
				SetStartButtonReminder ();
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


		if (needToActivateButtonReminder) {
			// The door is closed fully before filling, and the pressedToFillWater flag set below
			// locks the door's tap toggle until drying.
			washingMashineDoors.SetFullClose ();


			pressed = true;
			needToActivateButtonReminder = false;
			isInActionNow = true;

			if (AudioPlayer.instance != null && actionSound != null && AudioPlayer.instance.sfxLoopingPlayer.clip != actionSound) {
				AudioPlayer.instance.PlaySfxLoop (actionSound);
				AudioPlayer.instance.sfxLoopingPlayer.loop = true;
			}

			if (WashingSceneStates.instance != null && !WashingSceneStates.instance.pressedToFillWater) {
				WashingSceneStates.instance.pressedToFillWater = true;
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
