/*
 * A persistent singleton that turns a drive-out request into a delayed loading signal. When
 * another script changes needToDriveOut, Update sees the difference from lastNeedToDriveOut and
 * starts a coroutine that sets needToStartLoading 0.2 s later. The requester reads that flag and
 * clears it. The handler destroys itself when one of the listed scenes is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DriveOutHandler : MonoBehaviour
{
	public static DriveOutHandler instance;
	public bool needToDriveOut;
	public bool needToStartLoading;
	public bool lastNeedToDriveOut;

	void Awake()
	{
		// A later copy destroys its own GameObject, so only the first instance persists.
		if(instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}

	void OnEnable ()
	{
		needToDriveOut = false;
		needToStartLoading = false;
	}

	void Update ()
	{
		if(Application.loadedLevelName.Equals("ToiletScene") || Application.loadedLevelName.Equals("SinkScene") || Application.loadedLevelName.Equals("BathroomScene") || Application.loadedLevelName.Equals("DressScene") || Application.loadedLevelName.Equals("Washing") || Application.loadedLevelName.Equals("Ironing"))
		{
			Destroy(gameObject);
		}
		// Any change counts, including true to false, and each change starts its own delayed
		// signal.
		if(needToDriveOut != lastNeedToDriveOut)
		{
			StartCoroutine(WaitFor(0.2f));
		}
		lastNeedToDriveOut = needToDriveOut;
	}



	IEnumerator WaitFor(float time)
	{
		yield return new WaitForSeconds(time);
		needToStartLoading = true;
		yield return null;
	}
}
