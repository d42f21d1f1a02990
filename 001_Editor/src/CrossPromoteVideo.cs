using System;
using UnityEngine;

/// <summary>
/// Stand-in for the game's cross-promotion video, offered at most once a day in place of a rewarded
/// ad. Play records the day it was offered. It is an ad: there is no video player here, so nothing
/// plays to its end and the finish action never runs.
/// </summary>
public class CrossPromoteVideo : MonoBehaviour
{
	public static CrossPromoteVideo m_Instance;

	const string ShowedDayKey = "CrossPromoteVideoDay";

	Action m_FinishAction;

	void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
		}
	}

	public bool IsShowedToday()
	{
		return PlayerPrefs.GetString(ShowedDayKey) == DateTime.Now.ToString("yyyy-MM-dd");
	}

	public void SetFinishAction(Action action)
	{
		m_FinishAction = action;
	}

	public void Play()
	{
		PlayerPrefs.SetString(ShowedDayKey, DateTime.Now.ToString("yyyy-MM-dd"));
	}
}
