using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A 2D object that the finger carries. While it is dragged, the finger's screen position is turned
/// into a point on the object's own plane, kept on screen, and the object goes there (easing over
/// timeToSmoothFollow when needToFollowSmoothly is set). Released, it stays where it is;
/// Gravity2DObject and Returnable2DObject decide what happens next. Also holds the wipe check and
/// the brushing sound shared by the draggable tools.
/// </summary>
public class MovableObject2D : MonoBehaviour, TouchableInterface
{
	public SpriteRenderer spriteRenderer;
	public int defaultSortingOrder;
	public int inAirSortingOrder = 200;

	public bool isDraggingNow;
	public bool isUsed;

	public Vector3 startPosition;
	public Quaternion startRotation;
	public Vector3 onGroundScale;

	public float xOffsetOnMouseDrag;
	public float yOffsetOnMouseDrag;

	/// <summary>
	/// Wipe distance, in world units, moved over targets before each CheckWipeAction.
	/// </summary>
	public float distanceNeededToAccumulate = 2f;
	float distanceAccumulated;
	Vector3 lastWipePosition;

	/// <summary>
	/// Playback position saved when the brushing loop stops, so the next start resumes from there.
	/// </summary>
	public float brushingSoundLastTime;
	public AudioClip brushingSound;
	public bool needToPlayBrushingSound = true;

	protected Vector3 inputPosition;
	protected float x, y, z;
	protected float oldX, oldY;
	protected Vector3 tmpPosition;
	protected Vector3 minXYZ;
	protected Vector3 maxXYZ;

	protected bool needToFollowSmoothly;
	protected Vector3 positionOnMouseDown;
	protected float timerToSmoothFollow;
	float timeToSmoothFollow = 0.1f;
	bool needToSmoothPositionChange;
	Vector3 LastPositionOnHandToComeSmoothly;

	bool started;

	public virtual void Start()
	{
		if (spriteRenderer == null)
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
		}
		startPosition = transform.position;
		startRotation = transform.rotation;
		onGroundScale = transform.localScale;
		SetDefaultSortingOrder();
		started = true;
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Only a re-enable after Start counts, so the start values are set before OnEnableAction uses
	/// them.
	/// </summary>
	public virtual void OnEnable()
	{
		if (started)
		{
			OnEnableAction();
		}
	}

	public virtual void OnEnableAction()
	{
		isDraggingNow = false;
		needToFollowSmoothly = false;
	}

	public void MouseOver(Vector3 InputPosition)
	{
	}

	public void MouseExit(Vector3 InputPosition)
	{
	}

	public virtual void MouseDown(Vector3 inputPosition)
	{
		isDraggingNow = true;
		positionOnMouseDown = transform.position;
		lastWipePosition = transform.position;
		timerToSmoothFollow = 0;
		this.inputPosition = inputPosition;
		ApplyInAirSortingOrder();
	}

	public virtual void MouseDrag(Vector3 inputPosition)
	{
		PositionChange(inputPosition);
	}

	public virtual void MouseUp(Vector3 inputPosition)
	{
		this.inputPosition = inputPosition;
		isDraggingNow = false;
		needToFollowSmoothly = false;
		timerToSmoothFollow = 0;
	}

	/// <summary>
	/// The finger's screen point on the object's plane, moved by the drag offsets and kept inside
	/// the screen's world bounds.
	/// </summary>
	public virtual void PositionChange(Vector3 inputPosition)
	{
		this.inputPosition = inputPosition;
		x = inputPosition.x;
		y = inputPosition.y;
		z = Camera.main.transform.position.z - transform.position.z;
		tmpPosition = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));
		tmpPosition.z = transform.position.z;
		tmpPosition.x += xOffsetOnMouseDrag;
		tmpPosition.y += yOffsetOnMouseDrag;

		minXYZ = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
		maxXYZ = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		tmpPosition.x = Mathf.Clamp(tmpPosition.x, minXYZ.x, maxXYZ.x);
		tmpPosition.y = Mathf.Clamp(tmpPosition.y, minXYZ.y, maxXYZ.y);

		SetPositionChangeSmooth(tmpPosition);
	}

	/// <summary>
	/// While the grab eases in, the target is only stored and PositionScaleSmoothly moves there;
	/// otherwise the object goes straight to it.
	/// </summary>
	public void SetPositionChangeSmooth(Vector3 tmpPosition)
	{
		needToSmoothPositionChange = true;
		LastPositionOnHandToComeSmoothly = tmpPosition;
		if (!needToFollowSmoothly)
		{
			transform.position = tmpPosition;
		}
	}

	public void PositionScaleSmoothly()
	{
		if (needToFollowSmoothly && needToSmoothPositionChange)
		{
			timerToSmoothFollow += Time.deltaTime;
			transform.position = Vector3.Lerp(positionOnMouseDown, LastPositionOnHandToComeSmoothly, timerToSmoothFollow / timeToSmoothFollow);
			if (timerToSmoothFollow >= timeToSmoothFollow)
			{
				needToSmoothPositionChange = false;
				needToFollowSmoothly = false;
			}
		}
	}

	/// <summary>
	/// Every collider under entryObject gets RayWipeAction. Targets under it get CheckWipeAction
	/// each time the object has moved distanceNeededToAccumulate over targets.
	/// </summary>
	public virtual void CheckWipe(GameObject entryObject, List<GameObject> targetObjects)
	{
		List<GameObject> targetsHit = new List<GameObject>();
		RaycastHit2D[] hits = Physics2D.RaycastAll(entryObject.transform.position, Camera.main.transform.forward);
		foreach (RaycastHit2D hit in hits)
		{
			if (hit.collider != null)
			{
				RayWipeAction(hit);
				if (targetObjects.Contains(hit.collider.gameObject))
				{
					targetsHit.Add(hit.collider.gameObject);
				}
			}
		}
		if (targetsHit.Count > 0)
		{
			distanceAccumulated += Vector2.Distance(lastWipePosition, transform.position);
			if (distanceAccumulated > distanceNeededToAccumulate)
			{
				distanceAccumulated = 0;
				foreach (GameObject target in targetsHit)
				{
					CheckWipeAction(target);
				}
			}
		}
		lastWipePosition = transform.position;
	}

	public virtual void CheckWipeAction(GameObject targetObject)
	{
		isUsed = true;
	}

	public virtual void RayWipeAction(RaycastHit2D ray)
	{
	}

	public void ChangeLayer(GameObject changingObject, int layerNumber)
	{
		changingObject.layer = layerNumber;
	}

	protected virtual void SetDefaultSortingOrder()
	{
		if (spriteRenderer != null)
		{
			defaultSortingOrder = spriteRenderer.sortingOrder;
		}
	}

	protected virtual void ApplyDefaultSortingOrder()
	{
		if (spriteRenderer != null)
		{
			spriteRenderer.sortingOrder = defaultSortingOrder;
		}
	}

	protected virtual void ApplyInAirSortingOrder()
	{
		if (spriteRenderer != null)
		{
			spriteRenderer.sortingOrder = inAirSortingOrder;
		}
	}

	public void StartBrushingSound()
	{
		// The clip comparison keeps the loop from restarting every frame.
		if (AudioPlayer.instance != null && brushingSound != null && needToPlayBrushingSound && AudioPlayer.instance.sfxLoopingPlayer.clip != brushingSound)
		{
			AudioPlayer.instance.PlaySfxLoop(brushingSound);
			AudioPlayer.instance.sfxLoopingPlayer.time = brushingSoundLastTime;
			AudioPlayer.instance.sfxLoopingPlayer.loop = true;
		}
	}

	public void StopBrushingSound(float delayTime)
	{
		if (AudioPlayer.instance != null && brushingSound != null && needToPlayBrushingSound && AudioPlayer.instance.sfxLoopingPlayer.clip == brushingSound)
		{
			// Started by name, so that moving again can cancel it with StopCoroutine by name.
			StartCoroutine("StopBrushingSoundAfter", delayTime);
		}
	}

	IEnumerator StopBrushingSoundAfter(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		if (AudioPlayer.instance != null && brushingSound != null && needToPlayBrushingSound && AudioPlayer.instance.sfxLoopingPlayer.clip == brushingSound)
		{
			brushingSoundLastTime = AudioPlayer.instance.sfxLoopingPlayer.time;
			AudioPlayer.instance.StopPlayingSfxLoop();
			AudioPlayer.instance.sfxLoopingPlayer.loop = false;
		}
	}
}
