/*
 * Spawns wool pieces at the entry point and gives each the shared dirty-place list and bin
 * references. When the current piece leaves the entry, Update spawns a fresh one. While a piece is
 * held, it checks whether all dirt is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class WoolBox : MonoBehaviour 
{
	public List<GameObject>            dirtyPlaces;
	public RecycleBin                  recycleBin;
	public GameObject                  recycleBinCollider;
	public GameObject                  recycleBinDestroyer;
	public GameObject                  entry;
	public List<GameObject> woolObjects = new List<GameObject>();
	public GameObject                  woolObjectPrefab;
	private GameObject                 woolObject;

	private SinkWool                   sinkWool;

	private Dirt tmpDirt;
	private bool allClean = false;
	private bool cleaned = false;
	private bool onHeadWoolNow = false;


	void Start()
	{
		woolObject = Instantiate(woolObjectPrefab, entry.transform.position, entry.transform.rotation);
		sinkWool = woolObject.GetComponent<SinkWool>();
		sinkWool.woolBox=this;
		// Passes the same list object, so trimming it below also affects this piece.
		sinkWool.dirtyPlaces = dirtyPlaces;
		sinkWool.recycleBin = recycleBin;
		sinkWool.recycleBinCollider = recycleBinCollider;
		sinkWool.recycleBinDestroyer = recycleBinDestroyer;
		woolObject.GetComponent<Rigidbody2D>().isKinematic = true;
		woolObjects.Add(woolObject);
		
		// With a CharacterCreator present, the last two dirty places are removed and destroyed;
		// this needs at least two.
		if(CharacterCreator.instance!=null)
		{
		GameObject tmpDirtObj;
		
		
		tmpDirtObj=dirtyPlaces[dirtyPlaces.Count-1];
		dirtyPlaces.Remove(tmpDirtObj);
		Destroy(tmpDirtObj);
		
		tmpDirtObj=dirtyPlaces[dirtyPlaces.Count-1];
		dirtyPlaces.Remove(tmpDirtObj);
		Destroy(tmpDirtObj);
		}
	}

	public GameObject head;
	public bool isAtLeastOneInAir;
	void Update()
	{
		// Exact comparison: any movement away from the entry spawns a replacement.
		if (woolObject.transform.position != entry.transform.position)
		{
			woolObject = Instantiate(woolObjectPrefab, entry.transform.position, entry.transform.rotation);
			sinkWool = woolObject.GetComponent<SinkWool>();
			sinkWool.woolBox=this;
			sinkWool.dirtyPlaces = dirtyPlaces;
			sinkWool.recycleBin = recycleBin;
			sinkWool.recycleBinCollider = recycleBinCollider;
			sinkWool.recycleBinDestroyer = recycleBinDestroyer;
			woolObject.GetComponent<Rigidbody2D>().isKinematic = true;
			woolObjects.Add(woolObject);
		}

		if (cleaned == false&&isAtLeastOneInAir)
		{
			allClean = true;
			foreach (var place in dirtyPlaces)
			{
				tmpDirt = place.GetComponent<Dirt>();
				if (tmpDirt.dirty)
				{
					allClean = false;
					break;
				}
			}
			onHeadWoolNow = false;
			// A count of 1 or less means only the piece waiting at the entry remains. cleaned
			// makes this run once.
			if (allClean&&onHeadWoolNow==false&&woolObjects.Count<=1)
			{
				SinkSceneStates.instance.washedFace = true;
				cleaned = true;
				SinkSceneStates.instance.noWool = true;
				if(CharacterAnimationManager.instance!=null)
				{
					CharacterAnimationManager.instance.MakeThank(0.2f, true);
				}
			}
		}
	}
}
