using UnityEngine;
using System.Collections;

/// <summary>
/// A draggable tool that eases to the finger when picked up, follows it, and on release flies back
/// to where it started, easing out. returnMultiplyer is the return speed in units per second. Back
/// at its start, the default sorting order is applied again (or on release, with
/// needToRestoreSortingOrderOnMouseUp) and the shadow shows again.
/// </summary>
public class Returnable2DObject : MovableObject2D
{
	public float returnMultiplyer = 10;
	public GameObject shadowObj;
	public bool justZSortingOrder;
	public bool needToRestoreSortingOrderOnMouseUp;

	/// <summary>
	/// The angle at grab time; subclasses that tilt the object while held turn it back there.
	/// </summary>
	protected Vector3 rotationOnMouseDown;
	protected bool rotateSmoothlyOnMouseDownNow;

	protected float returnTimer;
	protected bool lerpEnd = true;
	protected bool playedSoundOnFullBack;
	protected Vector3 lastPositionOnHand;
	Quaternion lastRotationOnHand;

	public override void Update()
	{
		base.Update();
		PositionScaleSmoothly();
		ReturnToStart();
	}

	/// <summary>
	/// The factor starts at 0 and reaches 1 when returnTimer equals distance / returnMultiplyer;
	/// SmoothStep eases it out.
	/// </summary>
	void ReturnToStart()
	{
		if (isDraggingNow || lerpEnd)
		{
			return;
		}
		returnTimer += Time.deltaTime;
		float distance = Vector2.Distance(lastPositionOnHand, startPosition);
		float factor = distance > 0 ? Mathf.SmoothStep(0, 1, (returnTimer / distance) * returnMultiplyer * 0.5f + 0.5f) * 2 - 1 : 1;
		transform.position = Vector3.Lerp(lastPositionOnHand, startPosition, factor);
		transform.rotation = Quaternion.Lerp(lastRotationOnHand, startRotation, factor);
		if (factor >= 1)
		{
			lerpEnd = true;
			transform.position = startPosition;
			transform.rotation = startRotation;
			if (shadowObj != null)
			{
				shadowObj.SetActive(true);
			}
			if (!needToRestoreSortingOrderOnMouseUp)
			{
				RestoreSortingOrder();
			}
		}
	}

	void RestoreSortingOrder()
	{
		if (!justZSortingOrder)
		{
			ApplyDefaultSortingOrder();
		}
		AfterSpriteRendererApplied();
	}

	public override void MouseDown(Vector3 inputPosition)
	{
		lerpEnd = true;
		needToFollowSmoothly = true;
		rotateSmoothlyOnMouseDownNow = true;
		rotationOnMouseDown = transform.eulerAngles;
		if (shadowObj != null)
		{
			shadowObj.SetActive(false);
		}
		base.MouseDown(inputPosition);
		PositionChange(inputPosition);
	}

	public override void MouseUp(Vector3 inputPosition)
	{
		base.MouseUp(inputPosition);
		lastPositionOnHand = transform.position;
		lastRotationOnHand = transform.rotation;
		returnTimer = 0;
		lerpEnd = false;
		playedSoundOnFullBack = false;
		if (needToRestoreSortingOrderOnMouseUp)
		{
			RestoreSortingOrder();
		}
	}

	protected override void ApplyInAirSortingOrder()
	{
		if (!justZSortingOrder)
		{
			base.ApplyInAirSortingOrder();
		}
	}

	public virtual void AfterSpriteRendererApplied()
	{
		AfterDefaultSortingOrderAppliedAction();
	}

	public virtual void AfterDefaultSortingOrderAppliedAction()
	{
	}

	public IEnumerator ChangeSpriteAfter(Sprite sprite, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		spriteRenderer.sprite = sprite;
	}
}
