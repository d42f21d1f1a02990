/*
 * Scrollable rack of clothes inside the cupboard that responds to touch only while the doors are
 * open, since CheckDoors copies isOpened into canBeDragedClothes on each FixedUpdate. A press is
 * at first undecided. Once the pointer's summed travel passes xyMouseOffset, a mostly horizontal
 * move near a free garment drags that garment out, and any other move scrolls every place for
 * clothes vertically. Holding longer than timeToDecideIfDragging forces a drag. Vertical travel
 * builds up in swipeSpeed, and after release or the first door opening the rack keeps scrolling at
 * a decaying speed. Each FixedUpdate pulls the rack back inside the cupboard's renderer bounds.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Touch))]

public class DressCupboard : MonoBehaviour, TouchableInterface
{
	public AudioClip pickUpDressSound;
	public static DressCupboard instance;
	public float maxSwipeSpeed = 0.3f;
	public float swipeSpeedLoweringMultiplayer;
	private float swipeSpeed;
	public List<GameObject> placesForClothes;
	public List<GameObject> clothes;
	private bool firstFrame = true;
	private bool firstTimeOpen;
	public Doors cupboardDoors;
	public bool canBeDragedClothes;
	private bool needToAutoScroll;
	private float x;
	private float y;
	private float z;
	private Vector3 mousePosition;
	private Vector3 oldMousePosition;
	public float xyMouseOffset = 0.5f;
	private bool selectedIfScrollOrDrag;	
	private bool selectedDragOut;
	private bool selectedScroll;
	private bool decisionMadeIfScrollOrDrag;
	private float xMouseOffset;
	private float yMouseOffset;
	public float timeToDecideIfDragging = 1f;
	private float timerToDecideIfDragging;
	public float maxClothesReachDistance = 1f;
	private GameObject selectedClothe;
	private Vector3 mouseDirection;
	public GameObject boundsOfCupboard;
	public GameObject firstHangling;
	public GameObject lastHangling;
	
	public void MouseOver(Vector3 InputPosition){}
	
	public void MouseExit(Vector3 InputPosition){}
 
	private void Start()
	{
		if (GetComponent<Touch>() == null)
		{
			print("TOUCHABLEINTERFACE: "+gameObject.name);
		}
		if (gameObject.layer != LayerMask.NameToLayer("Touch"))
		{
			print("LAYER NOT \"TOUCH\": " +gameObject.name);
		}

		instance = this;
	}
 
	private void OnDestroy()
	{
		if (DressCupboard.instance == this)
		{
			DressCupboard.instance = null;
		}
	}
	
	private void FixedUpdate()
	{
		// Runs once, the first time the doors report firstTimeOpen while clothes are usable: a
		// downward scroll starting at maxSwipeSpeed.
		if (cupboardDoors.firstTimeOpen && !firstTimeOpen && canBeDragedClothes)
		{
			firstTimeOpen = true;
			swipeSpeed = maxSwipeSpeed;
			mouseDirection = new Vector3(0,1,0);

			if (Mathf.Abs(swipeSpeed) > 0)
			{
				SetAutoScroll();
			}
		}
		CheckDoors();

		if (needToAutoScroll)
		{
			// A positive direction moves the rack down, which is allowed only while the first
			// hanging sticks out above the top limit; a negative direction needs the last hanging
			// below the bottom limit.
			if ((CanScrollDown2() && mouseDirection.y > 0) || (CanScrollUp2() && mouseDirection.y < 0))
			{
				// The direction carries the sign, so only the magnitude is kept here and capped at
				// maxSwipeSpeed.
				swipeSpeed = Mathf.Abs(swipeSpeed);
				if (swipeSpeed > maxSwipeSpeed)
				{
					swipeSpeed = maxSwipeSpeed;
				}
				Vector3 position;
				foreach (GameObject placeForClothes in placesForClothes)
				{
					position = placeForClothes.gameObject.transform.position;
					position.y = position.y - (mouseDirection.y*swipeSpeed);
					placeForClothes.gameObject.transform.position = position;
				}
				
				// Decays each physics step. With a divisor of 1.1 the steps go 0.3, 0.273, 0.248
				// and so on until the speed drops below 0.001; a divisor of 1 or less never
				// shrinks it.
				swipeSpeed = swipeSpeed / swipeSpeedLoweringMultiplayer;
				if (Mathf.Abs(swipeSpeed) < 0.001f)
				{
					needToAutoScroll = false;
				}
			}
		}

		// Clamp: the first hanging's top may not drop below 4 units under the cupboard top.
		// Example: cupboard top 10, limit 6, hanging top 5.5 gives offset 0.5, so every place
		// moves up 0.5 and auto-scroll stops.
		if (firstHangling.transform.gameObject.GetComponent<Renderer>().bounds.max.y < boundsOfCupboard.GetComponent<Renderer>().bounds.max.y-4f)
		{
			swipeSpeed = 0;
			Vector3 position;
			float offset = (boundsOfCupboard.GetComponent<Renderer>().bounds.max.y-4f) - firstHangling.transform.gameObject.GetComponent<Renderer>().bounds.max.y ;

			foreach (GameObject placeForClothes in placesForClothes)
			{
				position = placeForClothes.gameObject.transform.position;
				position.y = position.y + offset;
				placeForClothes.gameObject.transform.position = position;
			}
		}
		else if (lastHangling.gameObject.GetComponent<Renderer>().bounds.min.y > boundsOfCupboard.GetComponent<Renderer>().bounds.min.y+1)
		{
			swipeSpeed = 0;
			Vector3 position;
			float offset = lastHangling.transform.gameObject.GetComponent<Renderer>().bounds.min.y - (boundsOfCupboard.GetComponent<Renderer>().bounds.min.y+1);

			foreach (GameObject placeForClothes in placesForClothes)
			{
				position = placeForClothes.gameObject.transform.position;
				position.y = position.y - offset;
				placeForClothes.gameObject.transform.position = position;
			}
		}
	}

	private void CheckDoors()
	{
		if (cupboardDoors.isOpened && !canBeDragedClothes)
		{
			canBeDragedClothes = true;
		}
		else if (!cupboardDoors.isOpened && canBeDragedClothes)
		{
			canBeDragedClothes = false;
		}
	}

	public void MouseDown(Vector3 inputPosition)
	{
		if (canBeDragedClothes)
		{
			needToAutoScroll = false;
			swipeSpeed = 0;
			mouseDirection = Vector3.zero;
		}
		DragAction(inputPosition);
	}
	
	public void MouseDrag(Vector3 inputPosition)
	{
		DragAction(inputPosition);
	}

	private void DragAction(Vector3 inputPosition)
	{
		if (canBeDragedClothes)
		{
			MousePosition(inputPosition);
			SelectDragOrScroll();
			DragOrScroll();
			// swipeSpeed was zeroed in MouseDown, so it holds the signed vertical travel of the
			// pointer since the press, in world units.
			swipeSpeed = swipeSpeed+(mousePosition.y-oldMousePosition.y);
			oldMousePosition = mousePosition;
		}
	}
	
	public void MouseUp(Vector3 inputPosition)
	{
		if (canBeDragedClothes)
		{
			selectedIfScrollOrDrag = false;
			selectedDragOut = false;
			selectedScroll = false;
			
			if (selectedClothe != null && selectedClothe.GetComponent<DressClothes>())
			{
				DressClothes dressClothes = selectedClothe.GetComponent<DressClothes>();
				dressClothes.SetScaleDown();
				dressClothes.ReleasedMouse(true);
				selectedClothe = null;
			}
			
			decisionMadeIfScrollOrDrag = false;
			xMouseOffset = 0;
			yMouseOffset = 0;
			// Makes the next press reset oldMousePosition in MousePosition, so the jump between
			// two touches is not counted as movement.
			firstFrame = true;
			timerToDecideIfDragging = 0;
		}

		if (Mathf.Abs(swipeSpeed) > 0)
		{
			SetAutoScroll();
		}
	}
	
	private void SetAutoScroll()
	{
		needToAutoScroll = true;
	}
	
	private void MousePosition(Vector3 inputPosition)
	{
		x = inputPosition.x;
		y = inputPosition.y;
		z = 	gameObject.transform.position.z;
		// The screen point is converted using the cupboard's z, and the result is then forced onto
		// that same z plane.
		mousePosition = Camera.main.ScreenToWorldPoint(new Vector3(x,y,z));
		mousePosition.z = z;
		if (firstFrame)
		{
			oldMousePosition = mousePosition;
			firstFrame = false;
		}
	}
	
	private void SelectDragOrScroll()
	{
		if (!selectedIfScrollOrDrag)
		{
			// Adds the frame time once per drag call; after timeToDecideIfDragging (default 1 s) a
			// drag-out is forced.
			timerToDecideIfDragging = timerToDecideIfDragging+Time.deltaTime;
			if (timerToDecideIfDragging > timeToDecideIfDragging)
			{
				selectedDragOut = true;
				selectedScroll = false;
				selectedIfScrollOrDrag = true;
			}
			if (decisionMadeIfScrollOrDrag)
			{
				// Horizontal wins only when x travel is strictly greater than y travel; ties
				// scroll.
				if (Mathf.Abs(xMouseOffset) > Mathf.Abs(yMouseOffset))
				{
					float minDist = 100;
					bool anythingClose = false;
					foreach (GameObject oneClothes in clothes)
					{
						// Only vertical distance counts here, and the loop stops at the first
						// garment within maxClothesReachDistance that is not on the body.
						float dist = Mathf.Abs(mousePosition.y-oneClothes.transform.position.y);
						if (dist < minDist && dist <= maxClothesReachDistance && !oneClothes.GetComponent<DressClothes>().onBodyNow)
						{
							minDist = dist;
							anythingClose = true;
							break;
						}
					}

					if(anythingClose)
					{
						selectedDragOut = true;
						selectedScroll = false;
						selectedIfScrollOrDrag = true;
						selectedIfScrollOrDrag = true;
					}
					else
					{
						selectedDragOut = false;
						selectedScroll = true;
						selectedIfScrollOrDrag = true;
						selectedIfScrollOrDrag = true;
					}
				}
				else
				{
					selectedDragOut = false;
					selectedScroll = true;
					selectedIfScrollOrDrag = true;
					selectedIfScrollOrDrag = true;
				}
			}
			else
			{
				xMouseOffset = xMouseOffset+(mousePosition.x-oldMousePosition.x);
				yMouseOffset = yMouseOffset+(mousePosition.y-oldMousePosition.y);
				// Travel sums over several calls. Example with the default 0.5: x 0.6 and y 0.2
				// passes the threshold, and on the next call the move counts as horizontal.
				if (Mathf.Abs(xMouseOffset) > xyMouseOffset || (Mathf.Abs(yMouseOffset) > xyMouseOffset))
				{
					decisionMadeIfScrollOrDrag = true;
				}
			}
		}
	}
	
	private void DragOrScroll()
	{
		if (selectedIfScrollOrDrag)
		{
			if (SkinDyes.instance != null)
			{
				SkinDyes.instance.TellToDie();
			}
			if (selectedDragOut)
			{
				SelectClothe();
				DragOut();
			}
			else if (selectedScroll)
			{
				Scroll();
			}
		}
	}
	
	private void SelectClothe()
	{
		if (selectedClothe == null)
		{
			// Picks the garment nearest in 2D that is not on the body; one 100 or more units away
			// is never picked, and then selectedClothe stays null.
			float minDist = 100;
			foreach (GameObject oneClothes in clothes)
			{
				float dist = Vector2.Distance(mousePosition,oneClothes.transform.position);
				if (dist < minDist && !oneClothes.GetComponent<DressClothes>().onBodyNow)
				{
					minDist = dist;
					selectedClothe = oneClothes;
				}
			}
			PrepareForDrag();
		}
	}
	
	private void PrepareForDrag()
	{
		if (selectedClothe != null)
		{
			if (selectedClothe.GetComponent<DressClothes>())
			{
				selectedClothe.GetComponent<DressClothes>().SetInAirSortingOrder();
				selectedClothe.GetComponent<DressClothes>().SetScaleUp();
				foreach (GameObject shadowObj in selectedClothe.GetComponent<DressClothes>().shadowObjs)
				{
					shadowObj.SetActive(false);
				}
				// The garment's grandparent is the hanging slot it came from, which is marked free
				// once the garment is lifted.
				if (selectedClothe.transform.parent.parent.gameObject.GetComponent<PlaceInCupboard>())
				{
					selectedClothe.transform.parent.parent.gameObject.GetComponent<PlaceInCupboard>().isSomethingOnIt = false;
				}

				if (AudioPlayer.instance != null)
				{
					if (pickUpDressSound != null)
					{
						AudioPlayer.instance.PlayOneShot(pickUpDressSound,0,1);
					}
				}
			}
		}
	}
	
	private void DragOut()
	{
		if (selectedClothe != null)
		{
			Vector3 position = mousePosition;
			// Sets mousePosition's z, but the garment's z comes from its own zOffset when it has
			// DressClothes, otherwise from the pointer.
			mousePosition.z = selectedClothe.gameObject.transform.position.z;
			if (selectedClothe.GetComponent<DressClothes>())
			{
				position.x = position.x + selectedClothe.GetComponent<DressClothes>().xOffset;
				position.y = position.y + selectedClothe.GetComponent<DressClothes>().yOffset;
				position.z = selectedClothe.GetComponent<DressClothes>().zOffset;
			}
			selectedClothe.gameObject.transform.position = position;
		}

	}
	
	private void Scroll()
	{
		// Old minus new, so subtracting it below moves every place by the pointer's y change and
		// the rack follows the finger.
		mouseDirection = oldMousePosition-mousePosition;
		if (CanScrollDown() || CanScrollUp())
		{
			Vector3 position;
			foreach (GameObject placeForClothes in placesForClothes)
			{
				position = placeForClothes.gameObject.transform.position;
				position.y = position.y-mouseDirection.y;
				placeForClothes.gameObject.transform.position = position;
			}
		}
	}

	/// <summary>
	/// True only when the pointer moved down this call and the first hanging is still above the top
	/// limit.
	/// </summary>
	private bool CanScrollDown()
	{
		bool canScrollDown = false;
		if (mousePosition.y-oldMousePosition.y < 0)
		{
			canScrollDown = CanScrollDown2();
		}
		return canScrollDown;
	}
	
	private bool CanScrollDown2()
	{
		bool canScrollDown = false;
		if (firstHangling.transform.gameObject.GetComponent<Renderer>().bounds.max.y > boundsOfCupboard.GetComponent<Renderer>().bounds.max.y-4)
		{
			canScrollDown = true;
		}
		return canScrollDown;
	}
	
	private bool CanScrollUp()
	{
		bool canScrollUp = false;
		if (mousePosition.y-oldMousePosition.y > 0)
		{
			canScrollUp = CanScrollUp2();
		}
		return canScrollUp;
	}
	
	private bool CanScrollUp2()
	{
		bool canScrollUp = false;
		if (lastHangling.gameObject.GetComponent<Renderer>().bounds.min.y < boundsOfCupboard.GetComponent<Renderer>().bounds.min.y+1)
		{
			canScrollUp = true;
		}
		return canScrollUp;
	}
}
