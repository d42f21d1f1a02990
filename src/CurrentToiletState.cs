using UnityEngine;

/// <summary>
/// The toilet room's progress: the step it is in (the belly first, then the paper step, in which
/// the paper, the flush and the spray are done) and the hand flags the way out checks.
/// </summary>
public class CurrentToiletState : MonoBehaviour
{
	public enum stateEnum { Stomach, Paper }

	public static CurrentToiletState instance;

	public stateEnum state = stateEnum.Stomach;
	public bool paper;
	public bool toiletFlush;
	public bool spray;
	public bool leftHandIsWahsed;
	public bool rightHandIsWashed;
	public bool leftHandIsDry;
	public bool rightHandIsDry;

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
}
