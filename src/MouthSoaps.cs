/*
 * Spawns foam bubbles and keeps a list of the live ones. FlowShampoo casts a ray through the given
 * point along the camera's forward direction. If the ray hits an existing foam, no new foam is
 * made. If it hits no foam but does hit an object carrying MouthSoaps, that object's GenerateFoam
 * makes one bubble. GenerateFoam places the bubble, randomizes its scales and links it back to the
 * spawner. Each bubble later calls DeleteFoam to leave the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class MouthSoaps : MonoBehaviour {

	public AudioClip bubblePop;

	public GameObject foamPrefab;
	public float foamSortingOrder;
	public float foamZOrder;
	public bool needToPlayBubblePop = true;

	private Vector3 generatePosition;
	private Quaternion rotation;

	public float generatedFoamStartingScale;
	public float generatedFoamEndScale;
	public float generatedFoamUberScale;
	public float generatedFoamRandomOffset;
	public float oneScaleUpLevel;
	private float currentGeneratedFoamStartingScale;
	private float currentGeneratedFoamEndScale;
	private float currentGeneratedFoamUberScale;

	public List<GameObject> foamList = new List<GameObject>();
	public GameObject parentObject;
	public float positionRandomRange = 0.3f;
	void Start(){
		// An empty clip slot falls back to the scene-wide bubble sound, if one exists.
		if (bubblePop == null && SceneSounds.instance!=null && SceneSounds.instance.bubblePop!=null) {
			bubblePop = SceneSounds.instance.bubblePop;
		}
	}
	/// <summary>
	/// Returns a list holding exactly one new foam.
	/// </summary>
	public List<GameObject> GenerateFoam (Vector3 position, Vector3 rotationEuler){
		List<GameObject> returnValue = new List<GameObject>();
		generatePosition = position;
		// The caller's z is replaced so that every bubble sits at the same depth.
		generatePosition.z = foamZOrder;
		rotation.eulerAngles = rotationEuler;
		Vector3 randomVector;
		randomVector = new Vector3 ();
		// The jitter is on x and y only, each within plus or minus positionRandomRange.
		randomVector.x = Random.Range (-positionRandomRange, positionRandomRange);
		randomVector.y = Random.Range (-positionRandomRange, positionRandomRange);
		GameObject currentFoam = Instantiate (foamPrefab, generatePosition+randomVector, rotation);
				currentFoam.transform.parent = parentObject.transform;
				// The bubble's Awake has already run inside Instantiate, but its Update has not.
				// So the link and the scales below are set before it starts growing.
				currentFoam.GetComponent<MouthFoams>().mouthSoaps = this;
		returnValue.Add(currentFoam);
				MouthFoams currentFoamScript = currentFoam.GetComponent<MouthFoams> ();
		// Each of the three scales is drawn on its own within plus or minus the offset. A base of
		// 1 with an offset of 0.1 gives 0.9 to 1.1. Start, end and uber are not kept in order
		// relative to each other.
		currentGeneratedFoamStartingScale = Random.Range(generatedFoamStartingScale-generatedFoamRandomOffset, generatedFoamStartingScale+generatedFoamRandomOffset);
		currentGeneratedFoamEndScale = Random.Range(generatedFoamEndScale-generatedFoamRandomOffset, generatedFoamEndScale+generatedFoamRandomOffset);
		currentGeneratedFoamUberScale = Random.Range(generatedFoamUberScale-generatedFoamRandomOffset, generatedFoamUberScale+generatedFoamRandomOffset);
		currentFoamScript.startScale = new Vector3(currentGeneratedFoamStartingScale, currentGeneratedFoamStartingScale, 1);
		currentFoamScript.endScale = new Vector3 (currentGeneratedFoamEndScale, currentGeneratedFoamEndScale, 1);
		currentFoamScript.uberScale = new Vector3 (currentGeneratedFoamUberScale, currentGeneratedFoamUberScale, 1);
		// z is 0, so a scale step grows the bubble only on x and y.
		currentFoamScript.oneScaleUpLevel = new Vector3 (oneScaleUpLevel, oneScaleUpLevel, 0f);
				foamList.Add(currentFoam);
		return returnValue;
	}

	/// <summary>
	/// A foam that is not in the list leaves the list unchanged.
	/// </summary>
	public void DeleteFoam(GameObject targetFoam){
		GameObject foamToDelete=null;
		foreach (GameObject currentFoam in foamList) {
			if (currentFoam == targetFoam) {
				foamToDelete = targetFoam;
			}
		}
		if (foamToDelete != null) {
			foamList.Remove (targetFoam);
		}
	}
	public void FlowShampoo (Vector3 positionWithRandom){
		// Nothing happens unless both character singletons exist.
		if (CharacterCreator.instance != null && CharacterAnimationHandler.instance != null) {
			bool isBreak = false;
			GameObject parentShampoo = null;
			List<GameObject> raycastedFoams = new List<GameObject>();
			// This collects every 2D collider under the point, not just the nearest one.
			RaycastHit2D[] raycast = Physics2D.RaycastAll(positionWithRandom, Camera.main.transform.forward);
			foreach(RaycastHit2D hit in raycast){
				if (hit.collider != null) {
						if (hit.collider.gameObject.GetComponent<MouthSoaps> ()) {
							parentShampoo = hit.collider.gameObject;
						}
						if (hit.collider.gameObject.GetComponent<MouthFoams> ()) {
							raycastedFoams.Add(hit.collider.gameObject);
							// Any foam hit blocks spawning, so bubbles are not stacked on top of
							// each other.
							isBreak = true;
						}
				}
			}
			if (!isBreak) {
				if (parentShampoo != null) {
					List<GameObject> generatedFoams = new List<GameObject>();
					Quaternion currentQuit = Random.rotation;
					// Only the random rotation's z angle is kept, so the bubble spins in the 2D
					// plane only.
					currentQuit.eulerAngles = new Vector3(0, 0, currentQuit.eulerAngles.z);
					// The foam is spawned by the MouthSoaps that was hit, which may not be this
					// component. The sound below still uses this component's clip.
					generatedFoams = parentShampoo.GetComponent<MouthSoaps> ().GenerateFoam (positionWithRandom, currentQuit.eulerAngles);
					if((AudioPlayer.instance != null) && (bubblePop !=null) && needToPlayBubblePop)
						AudioPlayer.instance.PlayOneShot (bubblePop, 0.0f, 1);
					foreach(GameObject currentFoam in generatedFoams){
						raycastedFoams.Add(currentFoam);
					}
				}
			}
	}
	}

	// Update is called once per frame
	void Update () {
	
	}

}
