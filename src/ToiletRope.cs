/*
 * Implements a draggable flush rope that turns each frame to face ropeEntry. Drags are held within
 * ropeReachRadius of radiusCenterObj, and the flush sound plays once per drag after the rope moves
 * distanceToPlaySound from the center. Releasing in the Paper state sets toiletFlush and makes the
 * character smile; otherwise the character looks amazed. While the flush is still pending after
 * paper, a reminder stretches the spring joint every timeBeetweenAnimations seconds of not
 * dragging.
 */
using UnityEngine;

public class ToiletRope : Gravity2DObject, TouchableInterface {
	private SpringJoint2D springJoint;
	public float ropeDistance;

	public float timerBeetweenAnimations;
	public float timeBeetweenAnimations = 3f;
	private bool firstTimeAnimation = true;
	public GameObject ropeEntry;
	private float tmpAngle;
	private Vector3 tmpRotation;
	private Vector3 offset;
	private float currentXAmplitude;
	private float currentYAmplitude;
	public GameObject radiusCenterObj;
	public float ropeReachRadius;
	public float distanceToPlaySound;
	private bool playerSoundOnThisDrag = false;
	public AudioClip toiletFlushSound;

	public override void Start () {
		base.Start();
		springJoint = GetComponent<SpringJoint2D>();
		// The joint's starting length is kept so the reminder can restore it after each stretch.
		ropeDistance = springJoint.distance;

		if(toiletFlushSound == null)
		{
			Debug.LogWarning("No Sound");
		}
	}

	public override void Update()
	{
		base.Update();
		RotateToRopeEntry();

		if ((CurrentToiletState.instance.state == CurrentToiletState.stateEnum.Paper) && (CurrentToiletState.instance.paper == true) && (CurrentToiletState.instance.toiletFlush == false))
		{
			if(firstTimeAnimation)
			{
				// On the first reminder frame the timer starts full, so the first stretch comes at
				// once.
				timerBeetweenAnimations = timeBeetweenAnimations;
				firstTimeAnimation = false;
			}
			PlayReminderAnimation();
		}

		if (isDraggingNow == true)
		{
			timerBeetweenAnimations = 0f;
		}
	}

	private void PlayReminderAnimation()
	{
		if(isDraggingNow == false)
		{
			timerBeetweenAnimations += Time.deltaTime;

			if (timerBeetweenAnimations >= timeBeetweenAnimations)
			{
				timerBeetweenAnimations = 0f;
				// The extra 3 units last one frame; the next frame's else branch restores
				// ropeDistance. With a 3 s interval, stretches come at 3 s, 6 s and so on.
				springJoint.distance += 3f;
			}
			else
			{
				springJoint.distance = ropeDistance;
			}
		}
	}

	private void RotateToRopeEntry()
	{
		// Vector3.Angle gives an unsigned 0 to 180 degrees, so the sign is chosen by which side
		// ropeEntry is on: left or straight above gives positive z.
		tmpAngle = Vector3.Angle(Vector3.up, ropeEntry.transform.position - transform.position);
		if(ropeEntry.transform.position.x - transform.position.x <= 0)
		{
			tmpRotation = new Vector3(0, 0, tmpAngle);
		}
		else{
			tmpRotation = new Vector3(0, 0, -1f*tmpAngle);
		}

		Quaternion tmpQ = transform.rotation;
		tmpQ.eulerAngles = tmpRotation;
		transform.rotation = tmpQ;
	}

	public override void MouseDown(Vector3 inputPosition)
	{
		base.MouseDown (inputPosition);
		PositionChange(inputPosition);
		//set offset
		offset = tmpPosition - gameObject.transform.position;

		if (CharacterAnimationManager.instance != null) {
			if (CharacterAnimationManager.instance.IsLeanForward () || CharacterAnimationManager.instance.IsPointingToAssLOOP () || CharacterAnimationManager.instance.IsPointingToToiletLOOP () || CharacterAnimationManager.instance.IsLaughtingLOOP () || CharacterAnimationManager.instance.IsLeanBackwards ()) {
				CharacterAnimationManager.instance.MakeLeanBackwards (0.2f, true);
			}
		}
	}
		
	public override void MouseDrag(Vector3 inputPosition) {
		base.MouseDrag (inputPosition);
		//calculate the lenth between user's input and how far rope can go
		currentYAmplitude = tmpPosition.y - offset.y;
		currentXAmplitude = tmpPosition.x - offset.x;

		//place an object as close as possible to the amplitude
		Vector3 newPosition;
		if (Vector3.Distance (new Vector3(currentXAmplitude, currentYAmplitude, radiusCenterObj.transform.position.z), radiusCenterObj.transform.position) < ropeReachRadius) {
			newPosition = new Vector3 (currentXAmplitude, currentYAmplitude, gameObject.transform.position.z);
		} else {
			//find vector from center of the circle to new cordinates
			newPosition = new Vector3(currentXAmplitude, currentYAmplitude, radiusCenterObj.transform.position.z) - radiusCenterObj.transform.position;
			//at this moment it doesn't matter what is z
			newPosition = radiusCenterObj.transform.position + ropeReachRadius*newPosition.normalized;
			newPosition.z = gameObject.transform.position.z;
		}

		gameObject.transform.position = newPosition;

		if(playerSoundOnThisDrag == false)
		{
			if(Vector3.Distance(gameObject.transform.position, new Vector3(radiusCenterObj.transform.position.x, radiusCenterObj.transform.position.y, gameObject.transform.position.z)) >= distanceToPlaySound)
			{
				playerSoundOnThisDrag = true;
				if ((AudioPlayer.instance != null) && (toiletFlushSound != null)) 
				{
					AudioPlayer.instance.PlayOneShot (toiletFlushSound);
				}
			}
		}
	}

	public override void MouseUp(Vector3 inputPosition) 
	{
		base.MouseUp (inputPosition);

		if(CurrentToiletState.instance.state == CurrentToiletState.stateEnum.Paper)
		{
			CurrentToiletState.instance.toiletFlush = true;

			if (CharacterAnimationManager.instance != null) {
				CharacterAnimationManager.instance.MakeSmile (0.2f, true);
			}
		}
		else{
			if (CharacterAnimationManager.instance != null) {
				CharacterAnimationManager.instance.MakeAmazed (0.2f, true);
			}
		}

		// Cleared on release so the next drag can play the flush sound again.
		playerSoundOnThisDrag = false;
	}
}
