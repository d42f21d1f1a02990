/*
 * Holds the scene's progress flags on a static instance. Each frame it checks whether all eight
 * flags are set and nothing is being touched. The first time both hold, it waits 1.5 seconds and
 * then calls ExitButton.instance.ReadyForExit.
 */
using UnityEngine;
using System.Collections;

public class WashingSceneStates : MonoBehaviour {

	public static WashingSceneStates instance;

	public bool clothesInMashine;
	public bool powderFull;
	public bool mashineFullOfWater;
	public bool pressedToFillWater;
	public bool mashineWashed;
	public bool mashineDried;
	public bool allClothesInBin;
	public bool childInChalat;

	private bool endStateChanged;

	// Use this for initialization
	void Start () {
		instance = this;
	}

	void OnDestroy ()
	{
		if (instance == this) {
			instance = null;
		}
	}

	// Update is called once per frame
	void Update () {

		if (clothesInMashine && 
		 powderFull && 
		 mashineFullOfWater && 
		 mashineWashed && 
		 mashineDried && 
		 allClothesInBin && 
		 childInChalat && 
		 !endStateChanged && InAirChecker.instance.isTouchingSomethingNow == false) {

			if (ExitButton.instance != null) {
				StartCoroutine (ReadyForExitAfter (1.5f));
			} else {
				Debug.LogWarning ("No End Sound");
			}

			// The flag is set even without an ExitButton, so the check never fires twice.
			endStateChanged = true;
		}
	}


	private IEnumerator ReadyForExitAfter (float time)
	{
		yield return new WaitForSeconds (time);
		ExitButton.instance.ReadyForExit ();
		yield return null;
	}
}
