using UnityEngine;

/// <summary>
/// The room's own sound clips, set in the scene and read through instance.
/// </summary>
public class SceneSounds : MonoBehaviour
{
	public static SceneSounds instance;
	public AudioClip bubblePop;
	public AudioClip burpSound;
	public AudioClip pee;
	public AudioClip placeObject;
	public AudioClip[] stomachPushSounds;
	public AudioClip toothbrushToGlass;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}
}
