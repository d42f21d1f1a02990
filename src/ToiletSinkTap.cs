using UnityEngine;

/// <summary>
/// The tap of the toilet room's sink, toggled by touch like SinkTap and BathTap: while it is open
/// the water stream shows and the running-water loop plays. The hand towel shuts it through
/// SetClose.
/// </summary>
[RequireComponent(typeof(Touch))]
public class ToiletSinkTap : MonoBehaviour, TouchableInterface
{
	public static ToiletSinkTap instance;

	public AudioClip waterRunning;
	public GameObject waterStreamObj;
	public bool opened;

	public void MouseOver(Vector3 InputPosition)
	{
	}

	public void MouseExit(Vector3 InputPosition)
	{
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		waterStreamObj.SetActive(opened);
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void MouseDown(Vector3 inputPosition)
	{
		if (opened)
		{
			SetClose();
		}
		else
		{
			SetOpen();
		}
	}

	public void MouseDrag(Vector3 inputPosition)
	{
	}

	public void MouseUp(Vector3 inputPosition)
	{
	}

	public void SetOpen()
	{
		opened = true;
		waterStreamObj.SetActive(true);
		if (AudioPlayer.instance != null && waterRunning != null && AudioPlayer.instance.sfxLoopingPlayer2.clip != waterRunning)
		{
			AudioPlayer.instance.PlaySfxLoop2(waterRunning, 0f);
			AudioPlayer.instance.sfxLoopingPlayer2.loop = true;
		}
	}

	public void SetClose()
	{
		opened = false;
		waterStreamObj.SetActive(false);
		// Only this tap's own loop is stopped.
		if (AudioPlayer.instance != null && waterRunning != null && AudioPlayer.instance.sfxLoopingPlayer2.clip == waterRunning)
		{
			AudioPlayer.instance.StopPlayingSfxLoop2();
			AudioPlayer.instance.sfxLoopingPlayer2.loop = false;
		}
	}
}
