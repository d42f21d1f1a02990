using System.Collections;
using UnityEngine;

/// <summary>
/// The bath room's chore flags, set by the room's tools. It readies the hair for washing once the
/// hair morpher has started, and offers the exit once the hair is wet and clean and the legs are
/// clean, when nothing is being touched.
/// </summary>
public class BathStates : MonoBehaviour
{
	public static BathStates instance;

	public bool hairWet;
	public bool hairClean;
	public bool legsClean;

	private bool hairReadyForWashing;
	private bool endStateChanged;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void Update()
	{
		// The shower wets the hair only while the morpher is in its Washing state.
		if (!hairReadyForWashing && CharacterHairMorpher.instance != null)
		{
			CharacterHairMorpher.instance.currHairState = CharacterHairMorpher.HairState.Washing;
			hairReadyForWashing = true;
		}

		if (hairWet && hairClean && legsClean && !endStateChanged && !InAirChecker.instance.isTouchingSomethingNow)
		{
			if (ExitButton.instance != null)
			{
				StartCoroutine(ReadyToExitAfter(1f));
			}
			else
			{
				Debug.LogWarning("No End Sound");
			}

			endStateChanged = true;
		}
	}

	private IEnumerator ReadyToExitAfter(float time)
	{
		yield return new WaitForSeconds(time);

		ExitButton.instance.ReadyForExit();
	}
}
