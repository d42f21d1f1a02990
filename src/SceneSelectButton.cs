/*
 * Extends Button with optional IAP locking. A lockable button can load only if everything or its
 * own lock ID is unlocked; otherwise it shows its IAP_Lock child at half alpha. Pressing a locked
 * button opens the purchase dialog instead of loading.
 */
using UnityEngine;

public class SceneSelectButton : Button
{
	public bool m_CanBeLocked = false;
	public string m_LockID = string.Empty;

	public GameObject loadObj;

	public bool bathScene = false;
	public bool bathMode = false;

	/// <summary>
	/// Checked in order: not lockable, then "unlock_all", then the button's own ID. For example, a
	/// lockable button whose m_LockID is locked still loads once unlock_all is unlocked.
	/// </summary>
	public bool CanLoad
	{
		get
		{
			// Can load, if it can't be locked
			if (m_CanBeLocked == false)
			{
				return true;
			}

			// Check unlocked all
			if (IAP.m_Instance.IsLevelLocked("unlock_all") == false)
			{
				return true;
			}

			// Can't load if the level is locked
			if (IAP.m_Instance.IsLevelLocked(m_LockID) == true)
			{
				return false;
			}

			return true;
		}
	}

	public override void Start()
	{
		// Locks are applied before base.Start runs.
		ActivateLocks();

		base.Start();
	}

	public void ActivateLocks()
	{
		Debug.Log("activating locks");

		if (m_CanBeLocked)
		{
			if(transform.Find("IAP_Lock") != null)
			{
				transform.Find("IAP_Lock").gameObject.SetActive(!CanLoad);
            }

			GetComponent<SpriteRenderer>().color = CanLoad ? Color.white : new Color(1, 1, 1, 0.5f);
        }
	}

	public override void OnPressEnd()
	{
		// A locked button skips analytics and the drive-out and falls through to LoadLevel or
		// LoadInSameScene. LoadLevel then opens the IAP dialog instead of loading.
		if(CanLoad == true)
		{
			GatherAnalytics();

			if (needToDriveOutButtons)
			{
				// Button.Update loads once the drive-out has ended.
				DriveOutButtons();
				return;
			}
			else
			{
				foreach (Button btn in allButtons)
				{
					btn.pressable = true;
				}
			}
		}

		if (changeScene)
		{
			LoadLevel();
		}
		else
		{
			LoadInSameScene();
		}
	}

	public override void LoadLevel()
	{
		if (CanLoad == true)
		{
			if (m_CanBeLocked && AdsController.m_Instance.IsUnlockedWithAds())
			{
				AdsController.m_Instance.AdsUnlockLevel();
			}

			if (bathScene)
			{
				if (bathMode)
				{
					NextLevelName.bathMode = true;
				}
				else
				{
					NextLevelName.bathMode = false;
				}
			}
			loadObj.SetActive(true);

			base.LoadLevel();
		}
		else
		{
			// Should display IAP
			IAPController.m_Instance.OpenDialog(this);
		}
	}
}
