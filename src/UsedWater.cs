/*
 * Scene-wide access to the list of unused water particle objects, cleared when this instance is
 * destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UsedWater : MonoBehaviour {
	
	public static UsedWater instance;
	public List<GameObject> notUsedWaterParticles;

	void Start ()
	{
		instance = this;
	}
	
	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
