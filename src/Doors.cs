/*
 * Sliding cupboard doors and the cupboard behind them, both moved a little each frame with
 * MoveTowards. A touch toggles them: closed doors open and drive the cupboard in, and open doors
 * close and drive it out. needToOpen and needToClose steer the doors, and needToDriveIn and
 * needToDriveOut steer the cupboard. Door targets are rebuilt every frame from the parent's
 * position plus relative offsets. firstTimeOpen turns true 0.2 s after Open and is read by
 * DressCupboard; DriveOut is also called from outside when the comb is picked up.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Touch))]

public class Doors : MonoBehaviour, TouchableInterface
{
	public AudioClip openNCloseDoorsSound;
	public static Doors instance;

	public float speed = 0.4f;
	public bool canBeOpened;
	public bool isOpened;
	public GameObject cupboardObj;
	public Collider2D closedDoorsCollider;
	public Collider2D openedDoorsCollider;
	private bool needToClose;
	private bool needToOpen;
	public bool firstTimeOpen;
	private bool needToDriveIn;
	private bool needToDriveOut;
	public Vector3 closedCupboardPos;
	public Vector3 openedCupboardPos;
	public Vector3 relevantOpenedPosition;
	public Vector3 relevantClosedPosition;
	private Vector3 openedPosition;
	private Vector3 closedPosition;
	private float doorSpeed;

	public void MouseOver(Vector3 InputPosition){}
	
	public void MouseExit(Vector3 InputPosition){}

	private void Start()
	{
		if (GetComponent<Touch>() == null)
		{
			// Only logs a setup problem and does not stop the component.
			print("TOUCHABLEINTERFACE: "+gameObject.name);
		}
		if (gameObject.layer != LayerMask.NameToLayer("Touch"))
		{
			print("LAYER NOT \"TOUCH\": " +gameObject.name);
		}

		instance = this;
		// Only z is fixed here; x and y of both door targets are filled in every Update by
		// SetOpenedDoorsPosition.
		openedPosition.z = gameObject.transform.position.z;
		closedPosition.z = gameObject.transform.position.z;
		// Cupboard targets keep their inspector x and y but take the cupboard's current z, so
		// moving toward them never shifts depth and can end exactly on the target.
		closedCupboardPos.z = cupboardObj.gameObject.transform.position.z;
		openedCupboardPos.z = cupboardObj.gameObject.transform.position.z;
	}
 
	private void OnDestroy()
	{
		if (Doors.instance == this)
		{
			Doors.instance = null;
		}
	}
 
	public void MouseDown(Vector3 inputPosition)
	{
		if (SkinDyes.instance != null)
		{
			SkinDyes.instance.TellToDie();
		}
		if (canBeOpened)
		{
			if (isOpened)
			{
				Close();
				DriveOut();
			}
			else
			{
				Open();
				DriveIn();
			}
		}
	}

	public void MouseDrag(Vector3 inputPosition){}
	
	public void  MouseUp(Vector3 inputPosition){}

	private void Close()
	{
		isOpened = false;
		// needToOpen is not cleared here, and MoveDoors checks needToOpen first, so an opening
		// already under way finishes before any close movement.
		needToClose = true;
		closedDoorsCollider.enabled = true;
		openedDoorsCollider.enabled = false;

		if (AudioPlayer.instance != null)
		{
			if (openNCloseDoorsSound != null)
			{
				AudioPlayer.instance.PlayOneShot(openNCloseDoorsSound,0);
			}
		}
	}

	public void Open()
	{
		StartCoroutine(SetOpenedAfter(0.2f));
		isOpened = true;
		needToOpen = true;
		needToClose = false;
		closedDoorsCollider.enabled = false;
		openedDoorsCollider.enabled = true;


		if (AudioPlayer.instance != null)
		{
			if (openNCloseDoorsSound != null)
			{
				AudioPlayer.instance.PlayOneShot(openNCloseDoorsSound,0);
			}
		}
	}
 
	private IEnumerator SetOpenedAfter(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		firstTimeOpen = true;
	}
 
	private void Update()
	{
		MoveCupboard();
		// Targets are refreshed before MoveDoors, so the doors follow a parent that moved in the
		// same frame.
		SetOpenedDoorsPosition();
		MoveDoors();
	}

	private void SetOpenedDoorsPosition()
	{
		if (openedPosition != gameObject.transform.parent.gameObject.transform.position+relevantOpenedPosition)
		{
			openedPosition = gameObject.transform.parent.gameObject.transform.position+relevantOpenedPosition;
		}
		if (closedPosition != gameObject.transform.parent.gameObject.transform.position+relevantClosedPosition)
		{
			closedPosition = gameObject.transform.parent.gameObject.transform.position+relevantClosedPosition;
		}
	}

	public void DriveIn()
	{
		needToDriveIn = true;
		needToDriveOut = false;
	}
 
	public void DriveOut()
	{
		if (DressStates.instance != null)
		{
			// Does nothing until both are dry, or when the doors already sit at closedPosition.
			// A close already under way is not started again.
			if (gameObject.transform.position != closedPosition && DressStates.instance.dryBody && DressStates.instance.dryHairs)
			{
				if (!needToClose)
				{
					Close();
				}
				needToDriveIn = false;
				needToDriveOut = true;
			}
		}
	}
 
	private void MoveCupboard()
	{
		if (needToDriveIn)
		{
			// Unity compares Vector3 values approximately, and MoveTowards lands exactly on its
			// target, so this branch ends and the flag clears.
			if (cupboardObj.transform.position != openedCupboardPos)
			{
				cupboardObj.transform.position = Vector3.MoveTowards(cupboardObj.transform.position,openedCupboardPos,speed*Time.deltaTime);
			}
			else
			{
				needToDriveIn = false;
			}
		}
		else if (needToDriveOut)
		{
			if (cupboardObj.transform.position != closedCupboardPos)
			{
				cupboardObj.transform.position = Vector3.MoveTowards(cupboardObj.transform.position,closedCupboardPos,speed*Time.deltaTime);
			}
			else
			{
				needToDriveOut = false;
			}
		}
	}
 
	private void MoveDoors()
	{
		if (needToDriveIn || needToDriveOut)
		{
			// Doors move at double speed while the cupboard is moving; with the default 0.4 they
			// cover 0.8 units per second.
			doorSpeed = speed*2;
		}
		else
		{
			doorSpeed = speed;
		}
		if (needToOpen)
		{
			if (gameObject.transform.position != openedPosition)
			{
				gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position,openedPosition,doorSpeed*Time.deltaTime);
			}
			else
			{
				needToOpen = false;
			}
		}
		else if (needToClose)
		{
			if (gameObject.transform.position != closedPosition)
			{
				gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position,closedPosition,doorSpeed*Time.deltaTime);
			}
			else
			{
				needToClose = false;
			}
		}
	}
}
