/*
 * Holds the menu button clips and exposes the latest started instance through a static field,
 * which is cleared when that instance is destroyed.
 */
using UnityEngine;

public class MenuSounds : MonoBehaviour
{
	public static MenuSounds instance;
	public AudioClip buttonPress;
	public AudioClip buttonDriveIn;
	public AudioClip buttonDriveOut;

	void Start()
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
