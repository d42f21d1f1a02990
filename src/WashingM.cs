/*
 * Counts clothes placed in the machine and, once the count reaches the target for the created
 * character, sets clothesInMashine on the scene states a single time and plays a thank animation.
 * A static instance lets other scripts reach the count.
 */
using UnityEngine;

public class WashingM : MonoBehaviour {

	public static WashingM instance;

	public WaterButton waterButton;
	public DryingButton dryingButton;
	public WashingButton washingButton;

	public PowderShuffle powderShuffle;

	public int howManyInside;
	public int[] howManyMustBeInsideForDifferentChars;
	public int howManyMustBeInside;

	// Use this for initialization
	void Start () {
		instance = this;

		if (CharacterCreator.instance != null) {
			// whichToCreate is used as a 1-based index, so 2 picks element 1. Without a
			// CharacterCreator, the inspector value stays.
			howManyMustBeInside = howManyMustBeInsideForDifferentChars [CharacterCreator.instance.whichToCreate - 1];
		}
	}

	void OnDestroy  ()
	{
		if (instance == this) {
			instance = null;
		}
	}


	public int PlaceClotheInside ()
	{
		howManyInside++;
		return howManyInside;
	}



	// Update is called once per frame
	void Update () {

		CheckStateChange ();

	}

	void CheckStateChange ()
	{
		if (WashingSceneStates.instance != null) {

			// Checking the flag first keeps the thank animation from repeating every frame.
			if (!WashingSceneStates.instance.clothesInMashine && howManyInside >= howManyMustBeInside) {
				WashingSceneStates.instance.clothesInMashine = true;

				if (CharacterAnimationManager.instance != null) {
					CharacterAnimationManager.instance.MakeThank (0.2f);
				}
			}
		}
	}
}
