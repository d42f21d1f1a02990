using UnityEngine;

public class AmazonStoreChecker : MonoBehaviour
{
	public bool amazonStore;

	/// <summary>
	/// Writes the store flag in Awake, so it is stored before other scene objects' Start runs.
	/// </summary>
	void Awake()
	{
		if (amazonStore)
		{
			PlayerPrefs.SetInt("amazon", 1);
		}
		else
		{
			PlayerPrefs.SetInt("amazon", 0);
		}
	}
}
