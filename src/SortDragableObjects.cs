using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the draggable objects' drawing order: the last one handled is drawn on top of the others.
/// Toys are ordered by their lowest point instead, the lower one drawn in front.
/// </summary>
public class SortDragableObjects : MonoBehaviour
{
	public static SortDragableObjects instance;

	public List<GameObject> dragableObjects = new List<GameObject>();
	public int startSortingOrder = 1;
	public List<GameObject> toys = new List<GameObject>();
	public int toysStartSortingOrder = 1;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}

	public void AddToReorderList(GameObject obj)
	{
		if(!dragableObjects.Contains(obj))
		{
			dragableObjects.Add(obj);
		}
	}

	public void RemoveFromReorderList(GameObject obj)
	{
		dragableObjects.Remove(obj);
	}

	public void Reorder(GameObject obj)
	{
		dragableObjects.Remove(obj);
		dragableObjects.Add(obj);
		dragableObjects.RemoveAll(o => o == null);
		for(int i = 0; i < dragableObjects.Count; i++)
		{
			SetSortingOrder(dragableObjects[i], startSortingOrder + i);
		}
	}

	public void ReorderToys(GameObject toy)
	{
		if(!toys.Contains(toy))
		{
			toys.Add(toy);
		}
		toys.RemoveAll(o => o == null);
		toys.Sort((a, b) => LowestY(b).CompareTo(LowestY(a)));
		for(int i = 0; i < toys.Count; i++)
		{
			SetSortingOrder(toys[i], toysStartSortingOrder + i);
		}
	}

	float LowestY(GameObject obj)
	{
		SortingOrderLowestPos lowest = obj.GetComponent<SortingOrderLowestPos>();
		return lowest != null ? lowest.LowestPosition.y : obj.transform.position.y;
	}

	void SetSortingOrder(GameObject obj, int order)
	{
		Renderer objRenderer = obj.GetComponent<Renderer>();
		if(objRenderer != null)
		{
			objRenderer.sortingOrder = order;
		}
	}
}
