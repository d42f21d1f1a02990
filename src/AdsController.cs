using UnityEngine;

/// <summary>
/// Counts the level unlocks that a watched video granted. While any is left, IAP counts every level
/// as unlocked; each lockable level that loads uses one.
/// </summary>
public class AdsController : MonoBehaviour
{
	public static AdsController m_Instance;

	int m_AdsCount;

	void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
		}
	}

	public void SetAdsCount(int count)
	{
		m_AdsCount = count;
	}

	public void AdsUnlockLevel()
	{
		if (m_AdsCount > 0)
		{
			m_AdsCount--;
		}
	}

	public bool IsUnlockedWithAds()
	{
		return m_AdsCount > 0;
	}
}
