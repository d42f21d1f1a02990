using System;
using UnityEngine;

/// <summary>
/// The game's cross-promotion video, offered at most once a day in place of a rewarded ad. Play
/// starts it; the video player reports its end through OnVideoEnd, which runs the finish action. It
/// is an ad: without a device's video player nothing plays to its end here.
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

	/// <summary>Called by the video player once the video has played to its end.</summary>
	public void OnVideoEnd()
	{
		Action action = m_FinishAction;
		m_FinishAction = null;
		if (action != null)
		{
			action();
		}
	}
}
