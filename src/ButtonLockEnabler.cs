/*
 * Sends a press through a lock object instead of acting on it at once. OnPressEnd sets the
 * goToLevel pref to 1, restarts lockObj and registers itself with its KidLock. KidLock then calls
 * AccessGranted or AccessDenied, and either one re-enables the group (directly, or after a
 * drive-out). On grant it also clears the pref, optionally logs analytics, and opens the url or
 * drives out or loads the level.
 */
using UnityEngine;

public class ButtonLockEnabler : Button {
	public GameObject lockObj;
	public string goToLevel;
	
	public bool needToGoToWebPage;

	public bool needToGatherCustomAnalytics = false;

	
	public string url = "https://apps.example/us/artist/kids-studio/id000000000";
	
	public override void Start ()
	{
		base.Start();
		PlayerPrefs.SetInt(goToLevel,0);	
	}
	
	public override void OnPressEnd ()
	{
			PlayerPrefs.SetInt(goToLevel,1);

			// Turning the object off and then on makes its OnDisable/OnEnable callbacks run again,
			// even if it was already active.
			lockObj.SetActive(false);
			lockObj.SetActive(true);
			lockObj.GetComponent<KidLock>().activeLockEnabler = this;
	}
	
	public void AccessGranted()
	{
		PlayerPrefs.SetInt(goToLevel,0);
		GatherAnalyticsCustom();
		if (!needToGoToWebPage)
		{
			if (needToDriveOutButtons)
			{
				DriveOutButtons();
			}
			else
			{
				foreach (Button b in allButtons)
				{
					b.pressable = true;
				}
				
				LoadLevel();
			}
		}
		else
		{
			foreach (Button b in allButtons)
			{
				b.pressable = true;
			}		
			Application.OpenURL(url);
		}
	}
	
	public void AccessDenied()
	{
		foreach (Button b in allButtons)
		{
			b.pressable = true;
		}
	}

	private void GatherAnalyticsCustom()
	{
		if (needToGatherCustomAnalytics && FlurryAnalyticsSender.instance != null)
		{
			FlurryAnalyticsSender.instance.LogEvent(analyticsEventId, analyticsKeys, analyticsKeysValues);
		}
	}

}
