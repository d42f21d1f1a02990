/*
 * Sizes this object's RectTransform, used as scroll content, to the vertical distance between
 * firstGameObject and lastGameObject. It is made at least as tall as its parent and exactly as
 * wide. The content is then shifted so its top lines up with the parent's top. Passing true only
 * sets updateNow, so the sizing runs in the next Update.
 */
using UnityEngine;

public class ScrollableAreaAttach : MonoBehaviour
{
	public bool updateNow = false;
	public float allHeight = 0f;
	public RectTransform content;
	public GameObject firstGameObject;
	public GameObject lastGameObject;

	// Use this for initialization
	void Start ()
	{
		ScrollableAreaResizer (false);
	}

	// Update is called once per frame
	void Update ()
	{
		if(updateNow == true)
		{
			updateNow = false;
			ScrollableAreaResizer(false);
		}
	}

	public void ScrollableAreaResizer(bool needToRecalculateOnUpdate)
	{
		print ("resize");
		if(needToRecalculateOnUpdate)
		{
			needToRecalculateOnUpdate = false;
			updateNow = true;
		}
		else
		{
			float firstGameObjectYPos = firstGameObject.GetComponent<RectTransform>().position.y;
			float lastGameObjectYPos = lastGameObject.GetComponent<RectTransform>().position.y;

			RectTransform contentComp = gameObject.GetComponent<RectTransform>();
			Vector2 sizeDelta = contentComp.sizeDelta;
			sizeDelta.x = contentComp.parent.GetComponent<RectTransform> ().sizeDelta.x;
			sizeDelta.y = Mathf.Abs (lastGameObjectYPos - firstGameObjectYPos);
			if (sizeDelta.y < contentComp.parent.GetComponent<RectTransform> ().sizeDelta.y) {
				sizeDelta.y = contentComp.parent.GetComponent<RectTransform> ().sizeDelta.y;
			}
			contentComp.sizeDelta = sizeDelta;

			Vector2 position = contentComp.localPosition;
			float contentParentHeight = contentComp.parent.GetComponent<RectTransform> ().sizeDelta.y;
			// Example: content 1000 high in a parent 600 high gives y = -500 + 300 = -200. With
			// centred pivots, both top edges then sit at 300.
			position.y = -1f * (sizeDelta.y / 2f) + (contentParentHeight / 2f);
			contentComp.localPosition = position;
		}
	}
}
