using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A part of the body (its 2D collider) where soap or shampoo makes foam. It spawns Foams from
/// foamPrefab and keeps the ones still stuck on the body in foamList.
/// </summary>
public class FoamsOnBodyGenerator : MonoBehaviour
{
	public GameObject foamPrefab;
	public GameObject parentObject;
	public float foamZOrder;
	public float positionRandomRange = 0.3f;
	public float generatedFoamStartingScale = 1f;
	public float generatedFoamUberScale = 1.5f;
	public float generatedFoamRandomOffset = 0.1f;
	public float oneScaleUpLevel = 0.1f;

	public List<GameObject> foamList = new List<GameObject>();

	/// <summary>
	/// Spawns one foam near position (jittered by up to positionRandomRange on x and y, at
	/// foamZOrder), with scales randomised by plus or minus generatedFoamRandomOffset.
	/// </summary>
	public List<GameObject> GenerateFoam(Vector3 position, Vector3 rotationEuler)
	{
		List<GameObject> returnValue = new List<GameObject>();
		Vector3 generatePosition = position;
		generatePosition.z = foamZOrder;
		generatePosition.x += Random.Range(-positionRandomRange, positionRandomRange);
		generatePosition.y += Random.Range(-positionRandomRange, positionRandomRange);

		GameObject currentFoam = Instantiate(foamPrefab, generatePosition, Quaternion.Euler(rotationEuler));
		currentFoam.transform.parent = (parentObject != null ? parentObject : gameObject).transform;

		Foams currentFoamScript = currentFoam.GetComponent<Foams>();
		currentFoamScript.generator = this;
		float startingScale = Random.Range(generatedFoamStartingScale - generatedFoamRandomOffset, generatedFoamStartingScale + generatedFoamRandomOffset);
		float uberScale = Random.Range(generatedFoamUberScale - generatedFoamRandomOffset, generatedFoamUberScale + generatedFoamRandomOffset);
		currentFoamScript.startScale = new Vector3(startingScale, startingScale, 1);
		currentFoamScript.uberScale = new Vector3(uberScale, uberScale, 1);
		currentFoamScript.oneScaleUpLevel = new Vector3(oneScaleUpLevel, oneScaleUpLevel, 0f);

		foamList.Add(currentFoam);
		returnValue.Add(currentFoam);
		return returnValue;
	}

	/// <summary>
	/// Drops a foam that leaves the body (washed off) from foamList.
	/// </summary>
	public void DeleteFoam(GameObject targetFoam)
	{
		foamList.Remove(targetFoam);
	}
}
