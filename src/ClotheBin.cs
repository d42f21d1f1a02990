/*
 * Controls the clothes bin: it slides up into view once the machine is dried, counts clothes
 * placed inside, and opens or closes its lid with HOTween on a tap. When the count reaches
 * WashingM's required number, it flags allClothesInBin once with a thank animation, then closes
 * the lid and the washing machine doors.
 */
using UnityEngine;
using Holoville.HOTween;

public class ClotheBin : MonoBehaviour, TouchableInterface
{
	/// <summary>
	/// Set in Start and cleared in OnDestroy only if it still points to this bin.
	/// </summary>
	public static ClotheBin instance;
	public Vector3 startPosition;
	private Vector3 endPosition;
	public float speed = 0.3f;
	public WashingMashineDoors washingMashineDoors;
	/// <summary>
	/// Raised only by PlaceClotheInsideToBin, which returns the new count.
	/// </summary>
	private int howManyInside;
	public GameObject binLidObj;
	public Vector3 closedLidPosition;
	public Vector3 openedLidPosition;
	public Vector3 closedLidRotation;
	public Vector3 openedLidRotation;
	public float timeOfLidMovement = 1;
	public bool needToOpenLid;
	public bool needToCloseLid;
	public bool opened;

    public void MouseOver(Vector3 InputPosition)
    {

    }
    public void MouseExit(Vector3 InputPosition)
    {

    }
    void Start()
    {
		instance = this;
		Vector3 cameraBottomLeft = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
		Vector3 tmpPosition = gameObject.transform.position;
		// The bin is parked 3 units below the camera's bottom edge, and its end point is 5 units
		// higher, so it finishes 2 units inside the view.
		tmpPosition.y = cameraBottomLeft.y -3;
		gameObject.transform.position = tmpPosition;
		startPosition = gameObject.transform.position;
		endPosition = startPosition;
		endPosition.y = startPosition.y +5f;
    }
	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}
	void Update()
	{
		CameIn();
		CheckSceneStates();
		if(needToOpenLid)
		{
			OpenLid();
		}
		else if(needToCloseLid)
		{
			CloseLid();
		}
		// CloseLid clears opened, so this closes the lid and the doors once per opening rather
		// than every frame.
		if(WashingM.instance !=null && howManyInside >= WashingM.instance.howManyMustBeInside)
		{
			if(opened)//if clothe bin lid was opened
			{
				CloseLid();
				washingMashineDoors.SetClose();
			}
		}
	}
	private void CameIn()
	{
		if(WashingSceneStates.instance != null && WashingSceneStates.instance.mashineDried)
		{
			if(gameObject.transform.position != endPosition)
			{
				gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, endPosition, speed *Time.deltaTime);
			}
		}
	}
	public int PlaceClotheInsideToBin()
	{
		howManyInside ++;
		return howManyInside;
	}
	private void CheckSceneStates()
	{
		if(WashingSceneStates.instance !=null && WashingM.instance !=null)
		{
			// allClothesInBin is set only once, so the thank animation plays a single time.
			if(howManyInside >= WashingM.instance.howManyMustBeInside)
			{
				if(!WashingSceneStates.instance.allClothesInBin)
				{
					WashingSceneStates.instance.allClothesInBin = true;
					//Character make thank sound
					if(CharacterAnimationManager.instance !=null)
					{
						CharacterAnimationManager.instance.MakeThank(0.2f);
					}
				}
			}
		}
	}
	public void SetOpenBin()
	{
		needToOpenLid = true;
	}
	public void SetCloseBin()
	{
		needToCloseLid =true;
	}
	public void OpenLid()
	{
		if(!opened)
		{
			// Lid targets are offsets from the bin's position at the moment of the call. opened
			// flips at tween start, not when the tween ends.
			Vector3 lidEndPosition =  gameObject.transform.position + openedLidPosition;
			HOTween.To(binLidObj.transform, timeOfLidMovement, new TweenParms().Prop("position", lidEndPosition).Prop("rotation", openedLidRotation).Ease(EaseType.EaseInStrong));
			opened = true;
		}
		needToOpenLid = false;
	}
	public void CloseLid()
	{
		if(opened)
		{
			Vector3 lidEndPosition =  gameObject.transform.position + closedLidPosition;
			HOTween.To(binLidObj.transform, timeOfLidMovement, new TweenParms().Prop("position", lidEndPosition).Prop("rotation", closedLidRotation).Ease(EaseType.EaseInStrong));
			opened = false;
		}
		needToCloseLid = false;
	}

    /// <summary>
    /// Each tap queues the opposite of the current lid state; Update runs it on the next frame,
    /// with open taking priority over close.
    /// </summary>
    public void MouseDown(Vector3 inputPosition)
    {
        if (!opened)
        {
			SetOpenBin();
        }
		else
		{
			SetCloseBin();
		}
    }
    public void MouseDrag(Vector3 inputPosition)
    {
        
    }
    public void MouseUp(Vector3 inputPosition)
    {
       
    }

}
