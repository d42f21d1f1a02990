using UnityEngine;

/// <summary>
/// The room's way out. It stays hidden until the room's state class calls ReadyForExit; then it
/// appears with the end sound, and pressing it leaves the room through the SceneChangeButton on
/// the same object.
/// </summary>
public class ExitButton : MonoBehaviour
{
	public static ExitButton instance;

	public AudioClip endSound;
	public bool readyForExit;

	void Awake()
	{
		instance = this;
		if(!readyForExit)
		{
			gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}

	public void ReadyForExit()
	{
		if(readyForExit)
		{
			return;
		}
		readyForExit = true;
		gameObject.SetActive(true);
		if(AudioPlayer.instance != null && endSound != null)
		{
			AudioPlayer.instance.PlayOneShot(endSound);
		}
	}
}
