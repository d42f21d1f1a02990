using UnityEngine;

/// <summary>
/// The machine's powder drawer: a Shuffle that a tap slides out. Once it is fully out, the powder
/// shows in it; after timeToFill seconds the drawer slides back in and powderFull is set.
/// </summary>
public class PowderShuffle : Shuffle {

	public GameObject powderObj;
	public float timeToFill = 1f;
	private float timerToFill;

	void Update ()
	{
		if (WashingSceneStates.instance != null && !WashingSceneStates.instance.powderFull && shuffleObj.transform.localPosition == endPosition) {
			if (!powderObj.activeSelf) {
				powderObj.SetActive (true);
			}

			timerToFill += Time.deltaTime;

			if (timerToFill >= timeToFill) {
				WashingSceneStates.instance.powderFull = true;
				Close ();
			}
		}
	}
}
