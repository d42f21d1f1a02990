using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Marks a part that the listed characters (CharacterCreator.whichToCreate, 1-based) do not have:
/// for them it is switched off at start, and WaterParticleCollisionHandler stops counting it.
/// </summary>
public class DeleteForCharacters : MonoBehaviour
{
	public List<int> charactersToDelete = new List<int>();

	void Start()
	{
		if (CharacterCreator.instance != null && charactersToDelete.Contains(CharacterCreator.instance.whichToCreate))
		{
			gameObject.SetActive(false);
		}
	}
}
