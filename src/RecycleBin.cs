using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The bin used wool and tissues go into. Its lid tweens open and shut (like ClotheBin's lid); a
/// delayed open waits openDelay seconds and is asked for only once while it waits.
/// </summary>
public class RecycleBin : MonoBehaviour
{
	public bool opened;
	public GameObject binLidObj;
	public Vector3 closedLidPosition;
	public Vector3 openedLidPosition;
	public Vector3 closedLidRotation;
	public Vector3 openedLidRotation;
	public float timeOfLidMovement = 0.3f;
	public float openDelay = 0.5f;
	bool waitingToOpen;

	public void Open()
	{
		CancelInvoke("Open");
		waitingToOpen = false;
		if (!opened)
		{
			opened = true;
			HOTween.To(binLidObj.transform, timeOfLidMovement, new TweenParms().Prop("localPosition", openedLidPosition).Prop("localRotation", openedLidRotation).Ease(EaseType.EaseOutBack));
		}
	}

	public void OpenWithDelay()
	{
		if (!opened && !waitingToOpen)
		{
			waitingToOpen = true;
			Invoke("Open", openDelay);
		}
	}

	public void Close()
	{
		CancelInvoke("Open");
		waitingToOpen = false;
		if (opened)
		{
			opened = false;
			HOTween.To(binLidObj.transform, timeOfLidMovement, new TweenParms().Prop("localPosition", closedLidPosition).Prop("localRotation", closedLidRotation).Ease(EaseType.EaseInStrong));
		}
	}
}
