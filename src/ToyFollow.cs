using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps which toy the character follows: toys register when they are picked up, and the last one
/// still held (or just released) is the main toy. Only the main toy plays its sound, and while it is
/// played with the character smiles, unless another item (the shower) is held.
/// </summary>
public class ToyFollow : MonoBehaviour
{
	public static ToyFollow instance;

	public bool mouseBusy;
	public List<GameObject> mainToys = new List<GameObject>();
	public List<GameObject> otherItems = new List<GameObject>();

	void Awake()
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

	public void RegisterForMainToy(GameObject toy)
	{
		mainToys.Remove(toy);
		mainToys.Add(toy);
	}

	public GameObject FindMainDraggingToy()
	{
		mainToys.RemoveAll(toy => toy == null);
		if (mainToys.Count > 0)
		{
			return mainToys[mainToys.Count - 1];
		}
		return null;
	}

	public void DeleteFromMainToysList(GameObject toy)
	{
		mainToys.Remove(toy);
	}

	/// <summary>
	/// A toy that leaves the game (drowned or dropped out) is no longer followed.
	/// </summary>
	public void DeleteOneToy(GameObject toy)
	{
		DeleteFromMainToysList(toy);
	}

	public void OtherItemPickedUp(GameObject item)
	{
		if (!otherItems.Contains(item))
		{
			otherItems.Add(item);
		}
	}

	public void OtherItemPutDown(GameObject item)
	{
		otherItems.Remove(item);
	}

	public void ApplyToyEmotion(Toy toy)
	{
		if (CharacterAnimationManager.instance != null && otherItems.Count == 0 && FindMainDraggingToy() == toy.gameObject)
		{
			CharacterAnimationManager.instance.MakeSmileLoop(0.2f, true, false);
		}
	}

	/// <summary>
	/// The smile ends once no toy is held any more.
	/// </summary>
	public void StopToyEmotion(Toy toy)
	{
		if (CharacterAnimationManager.instance != null && !mouseBusy && otherItems.Count == 0)
		{
			if (CharacterAnimationManager.instance.IsSmilingLoop())
			{
				CharacterAnimationManager.instance.MakeIdle(0.2f, true);
			}
		}
	}
}
