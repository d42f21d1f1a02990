/*
 * Marks its object to survive scene loads once Start runs.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
	void Start ()
	{
		DontDestroyOnLoad (this);
	}
}
