/*
 * Attaches marker objects to target transforms on the character: wet spots, dirt, face features,
 * body points, teeth dirt and dyes. Each one is reparented and placed at its target's world
 * position plus an offset. Start does this once for every pair, and Update repeats it each frame
 * for the dirt objects so they stay pinned.
 */
using UnityEngine;

public class DragObjectToCharacterPrefab : MonoBehaviour
{
	public GameObject[] wetPlaces;
	public GameObject[] placesForWetPlaces;
	public Vector3[] wetPlacesOffsets;

	public GameObject[] dirtPlaces;
	public GameObject[] placesForDirtPlaces;
	public Vector3[] dirtPlacesOffsets;
	
	public GameObject head;
	public GameObject placeForHead;
	public Vector3 headOffset;
	
	public GameObject leftEye;
	public GameObject placeForLeftEye;
	public Vector3 leftEyeOffset;
	
	public GameObject rightEye;
	public GameObject placeForRightEye;
	public Vector3 rightEyeOffset;
	
	public GameObject nose;
	public GameObject placeForNose;
	public Vector3 noseOffset;
	
	public GameObject mouth;
	public GameObject placeForMouth;
	public Vector3 mouthOffset;
	
	public GameObject centerOfCharacter;
	public GameObject placeForCenterOfCharacter;
	public Vector3 centerOfCharacterOffset;

	public GameObject stomach;
	public GameObject placeForStomach;
	public Vector3 stomachOffset;

	public GameObject ass;
	public GameObject placeForAss;
	public Vector3 assOffset;

	public GameObject leftArm;
	public GameObject placeForLeftArm;
	public GameObject rightArm;
	public GameObject placeForRightArm;

	public GameObject[] teethForDirt;
	public GameObject[] placeForTeethForDirt;
	public Vector3[] teethForDirtOffset;

	public GameObject[] bodyDyes;
	public GameObject[] placeForBodyDyes;
	public Vector3[] bodyDyesOffset;

	/// <summary>
	/// The arrays in each group are matched by index, so target and offset arrays must be at least
	/// as long as the object array. For example, three wetPlaces need three placesForWetPlaces and
	/// three wetPlacesOffsets, or indexing throws.
	/// </summary>
	void Start()
	{
		for (int i = 0; i < wetPlaces.Length; i++)
		{
			wetPlaces[i].transform.parent = placesForWetPlaces[i].transform;
			// The offset is added in world space after reparenting, so it does not rotate or scale
			// with the target.
			wetPlaces[i].transform.position = placesForWetPlaces[i].transform.position + wetPlacesOffsets[i];
		}
		for (int i = 0; i < dirtPlaces.Length; i++)
		{
			dirtPlaces[i].transform.parent = placesForDirtPlaces[i].transform;
			dirtPlaces[i].transform.position = placesForDirtPlaces[i].transform.position + dirtPlacesOffsets[i];
		}
		head.transform.parent = placeForHead.transform;
		head.transform.position = placeForHead.transform.position + headOffset;
		
		leftEye.transform.parent = placeForLeftEye.transform;
		leftEye.transform.position = placeForLeftEye.transform.position + leftEyeOffset;
		
		rightEye.transform.parent = placeForRightEye.transform;
		rightEye.transform.position = placeForRightEye.transform.position + rightEyeOffset;
		
		nose.transform.parent = placeForNose.transform;
		nose.transform.position = placeForNose.transform.position + noseOffset;
		
		mouth.transform.parent = placeForMouth.transform;
		mouth.transform.position = placeForMouth.transform.position + mouthOffset;
		
		centerOfCharacter.transform.parent = placeForCenterOfCharacter.transform;
		centerOfCharacter.transform.position = placeForCenterOfCharacter.transform.position + centerOfCharacterOffset;
		
		// Stomach and ass are the only single references checked for null; every other single
		// object and target must be assigned.
		if ((stomach != null) && (placeForStomach != null))
		{
			stomach.transform.parent = placeForStomach.transform;
			stomach.transform.position = placeForStomach.transform.position + stomachOffset;
		}

		if ((ass != null) && (placeForAss != null))
		{
			ass.transform.parent = placeForAss.transform;
			ass.transform.position = placeForAss.transform.position + assOffset;
		}

		// Arms are only reparented and keep their current world position, with no offset.
		leftArm.transform.parent = placeForLeftArm.transform;
		rightArm.transform.parent = placeForRightArm.transform;

		for (int i = 0; i < teethForDirt.Length; i++)
		{
			teethForDirt[i].transform.parent = placeForTeethForDirt[i].transform;
			teethForDirt[i].transform.position = placeForTeethForDirt[i].transform.position + teethForDirtOffset[i];
		}

		for (int i = 0; i < bodyDyes.Length; i++)
		{
			bodyDyes[i].transform.parent = placeForBodyDyes[i].transform;
			bodyDyes[i].transform.position = placeForBodyDyes[i].transform.position + bodyDyesOffset[i];
		}
	}

	void Update()
	{
		// This runs every frame and overwrites any position the dirt objects took since the last
		// frame.
		for (int i = 0; i < dirtPlaces.Length; i++)
		{
			dirtPlaces[i].transform.parent = placesForDirtPlaces[i].transform;
			dirtPlaces[i].transform.position = placesForDirtPlaces[i].transform.position + dirtPlacesOffsets[i];
		}
	}
}
