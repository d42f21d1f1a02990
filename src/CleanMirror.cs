using UnityEngine;

/// <summary>
/// The steamed-up mirror. SinkTap shows it after the water has run long enough, zeroing
/// timerToShowMirror first. Each showing starts the off-screen mirror effect anew; after
/// timeToShowMirror seconds the steam is gone and the object hides until the tap shows it again.
/// </summary>
public class CleanMirror : MonoBehaviour
{
	public float timerToShowMirror;
	public float timeToShowMirror = 10f;
	public OffSceenCamera offSceenCamera;

	void OnEnable()
	{
		if (offSceenCamera != null)
		{
			offSceenCamera.SetNewMirrorEfect();
		}
	}

	void Update()
	{
		timerToShowMirror += Time.deltaTime;
		if (timerToShowMirror >= timeToShowMirror)
		{
			gameObject.SetActive(false);
		}
	}
}
