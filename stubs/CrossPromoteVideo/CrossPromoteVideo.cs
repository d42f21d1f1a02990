// Stand-in for the game's cross-promotion video (an ad), which is not rebuilt: no video plays and none
// ends by itself; only the host's own StandInVideoEnded stands for the video played to its end.
using System;
using UnityEngine;

/// <summary>
/// The cross-promotion video, offered at most once a day in place of a rewarded ad. Play records the
/// day it was offered; the finish action runs when the host reports the video's end.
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

	/// <summary>Stand-in only: the video played to its end; runs the finish action once.</summary>
	public void StandInVideoEnded()
	{
		Action action = m_FinishAction;
		m_FinishAction = null;
		if (action != null)
			action();
	}
}
