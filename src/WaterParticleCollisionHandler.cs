/*
 * Handles collisions of shower water particles. Each hit event, up to a randomized cap, either
 * knocks a foam patch loose and may count a wash, marks a ripple point on the water surface, or
 * pushes a floating toy down. Ripple points are stored on collision and consumed on a randomized
 * timer in Update, which moves pooled particle objects there. Update also marks the hair clean
 * once enough washes have landed and every foam spot is empty. Head hits switch the character to a
 * showering face and bend the hair, and sustained misses revert it to idle.
 */
using UnityEngine;

public class WaterParticleCollisionHandler : MonoBehaviour {
	public static WaterParticleCollisionHandler instance;
	public GameObject head;
	public GameObject water;
	private ParticleSystem partSystem;
	public int defaultSortingOrder;


	public float maxTimeBeetweenRipples = 0.5f;
	public float minTimeBeetweenRipples = 0.1f;
	private float timeBeetweenRipples;
	private float timerBeetweenRipples;

	/// <summary>
	/// Counts hits on fully grown foam; the hair is marked clean only once this reaches
	/// needToWashCount and every foam list is empty.
	/// </summary>
	public int needToWashCount = 10;
	public int howManyWashed;
	#region

	public Shampoo shampoo;

	public System.Collections.Generic.List<FoamsOnBodyGenerator> foamGenerationPlaces;
	public bool isAtLeastOneFoamOnHead = false;

	#endregion



	#region Partile System

	private ParticleCollisionEvent[] collisionEvents;
	private GameObject particleForWater;

	private System.Collections.Generic.List<Vector3> rippleGenerationPlaces =
		new System.Collections.Generic.List<Vector3>();

	/// <summary>
	/// Cap on events handled per collision callback, redrawn from 2 to 7 inclusive.
	/// </summary>
	public int maxIterationCount = 7;
	public int minIterationCount = 2;
	private int userIterationCount;
	private int iterationCount;

	public Shower shower;
	public float timeBeetweenAnimationChange = 1;
	private float timerBeetweenAnimationChange;
	#endregion

	private bool firstEnable = true;
	private void Start() {

		instance = this;

		partSystem = GetComponent<ParticleSystem>();
		GetComponent<Renderer>().sortingOrder = defaultSortingOrder;
		timeBeetweenRipples = Random.Range(minTimeBeetweenRipples, maxTimeBeetweenRipples);
		// Integer Range excludes its upper bound, hence the + 1 to make maxIterationCount
		// reachable.
		userIterationCount = Random.Range(minIterationCount, maxIterationCount + 1);

		// Spots flagged for the current character are collected first and removed afterwards,
		// because removing inside the foreach would break the enumeration.
		var toRemove = new System.Collections.Generic.List<GameObject>();
		foreach (var foamsOnBodyGenerator in foamGenerationPlaces) {
			if (foamsOnBodyGenerator.gameObject.GetComponent<DeleteForCharacters>() != null) {
				foreach (var character in foamsOnBodyGenerator.GetComponent<DeleteForCharacters>().charactersToDelete) {
					if (CharacterCreator.instance.whichToCreate == character) {
						toRemove.Add(foamsOnBodyGenerator.gameObject);
					}
				}
			}
		}

		foreach (var go in toRemove) {
			foamGenerationPlaces.Remove(go.GetComponent<FoamsOnBodyGenerator>());
		}


	}


	private void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	private void OnEnable() {
		if (firstEnable) {
			firstEnable = false;
		} else {
			// Clears leftover particles on every re-enable except the first, so old drops do not
			// reappear.
			partSystem.Clear();
		}
	}


	void Update() {
		if (GetComponent<ParticleSystem>().enableEmission == true) {
			timerBeetweenRipples += Time.deltaTime;
			// On each trigger, both the interval (0.1 to 0.5 s by default) and the event cap are
			// redrawn.
			if (timerBeetweenRipples >= timeBeetweenRipples) {
				timerBeetweenRipples = 0.0f;
				timeBeetweenRipples = Random.Range(minTimeBeetweenRipples, maxTimeBeetweenRipples);
				userIterationCount = Random.Range(minIterationCount, maxIterationCount + 1);
				EnableRipples();
			}
		}

		CheckSceneStates();
		CheckIfIsFoamsOnHead();

	}

	private void CheckIfIsFoamsOnHead()
	{
		isAtLeastOneFoamOnHead = false;

		foreach (var foamGenerationPlace in foamGenerationPlaces)
		{
			if (foamGenerationPlace.foamList.Count>0 && !isAtLeastOneFoamOnHead)
			{
				isAtLeastOneFoamOnHead = true;
			}
		}
	}

	private void CheckSceneStates()
	{
		if (BathStates.instance != null && howManyWashed >= needToWashCount && !BathStates.instance.hairClean) {
			bool allClean = true;
			// A single spot that still has foam is enough to keep the hair unclean.
			foreach (var foamGenerationPlace in foamGenerationPlaces) {
				if (foamGenerationPlace.foamList.Count > 0) {
					allClean = false;
				}
			}

			if (allClean) {
				BathStates.instance.hairClean = true;
			}
		}
	}

	private void EnableRipples() {
		foreach (var ripplePlace in rippleGenerationPlaces) {
			if (UsedWater.instance.notUsedWaterParticles.Count > 0) {
				particleForWater = UsedWater.instance.notUsedWaterParticles[0];
				var pos = ripplePlace;
				// Each point reuses the first unused pooled particle, placed at the hit's x and y
				// but at the pooled object's own z.
				pos.z = UsedWater.instance.notUsedWaterParticles[0].transform.position.z;

				particleForWater.transform.position = pos;
				particleForWater.SetActive(true);
			}
		}
	}

	private void OnParticleCollision(GameObject other) {
		// Drops points from the previous callback, so only the latest collision's hits can spawn
		// ripples.
		rippleGenerationPlaces.Clear();

		int numCollisionEvents = partSystem.GetSafeCollisionEventSize();
		// The buffer starts at 16 entries and grows to the safe event count when that is larger.
		collisionEvents = new ParticleCollisionEvent[16];
		if (collisionEvents.Length < numCollisionEvents) {
			collisionEvents = new ParticleCollisionEvent[numCollisionEvents];
		}

		int safeLength = partSystem.GetCollisionEvents(other, collisionEvents);

		int i = 0;

		// Handles min(event count, cap) events, so 12 events with a cap of 4 handle only the first
		// 4.
		if (safeLength <= userIterationCount) {
			iterationCount = safeLength;
		}
		else {
			iterationCount = userIterationCount;
		}

		while (i < iterationCount) {
			if (collisionEvents[i].colliderComponent.gameObject.GetComponent<Foams3DTrigger>()) {
				collisionEvents[i].colliderComponent.gameObject.GetComponent<Foams3DTrigger>().TurnOnGravity();

				// A hit counts as a wash only when the parent Foams is at maximum scale.
				if (collisionEvents[i].colliderComponent.gameObject.transform.parent.gameObject
					.GetComponent<Foams>().IsAtMaximumScale()) {

					howManyWashed++;
				}
			} else if (collisionEvents[i].colliderComponent.gameObject == water) {
				rippleGenerationPlaces.Add(collisionEvents[i].intersection);
			} else if (collisionEvents[i].colliderComponent.gameObject.name.Equals("3DCollider") &&
			           collisionEvents[i].colliderComponent.gameObject.transform.parent.gameObject.GetComponent<Toy>() != null) {
				collisionEvents[i].colliderComponent.gameObject.transform.parent.gameObject.GetComponent<Toy>()
					.WaterForce(collisionEvents[i].intersection);
			}

			if (CharacterAnimationManager.instance != null) {
				if (collisionEvents[i].colliderComponent.gameObject == head || collisionEvents[i].colliderComponent.gameObject.GetComponent<Foams3DTrigger>()) {
					if (CharacterAnimationManager.instance.IsIdle() || CharacterAnimationManager.instance.IsIdle2()) {
						if (shower.needToShower) {

							// Type 4 gets the tongue loop and every other type gets the shut eyes
							// and mouth loop, in both cases only from idle while showering.
							if (CharacterCreator.instance.whichToCreate == 4) {
								CharacterAnimationManager.instance.MakeDogTongueLoop(0.1f, true, false);

							} else {
								CharacterAnimationManager.instance.MakeBlindAndMouthShutLOOP(0.2f, true, false);

							}
						}
					}

					timerBeetweenAnimationChange = 0.0f;
					if (CharacterCreator.instance != null) {
						CharacterCreator.instance.characterHairMorpher.ShowerHit(
							collisionEvents[i].intersection);
					}

				} else {
					// The timer grows once per non-head event, so several misses in one frame
					// advance it faster; any head hit resets it.
					timerBeetweenAnimationChange += Time.deltaTime;
					if (timerBeetweenAnimationChange >= timeBeetweenAnimationChange) {
						if (CharacterAnimationManager.instance.IsBlindedAndMouthShutedLOOP() ||
						    CharacterAnimationManager.instance.IsDogTongueLoop()) {
							CharacterAnimationManager.instance.MakeIdle(0.2f, true);
						}

					}
				}
			}

			i++;
		}
	}

}
