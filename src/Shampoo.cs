/*
 * A draggable shampoo bottle that puts foam on the character. While dragged, FlowShampoo casts
 * rays from entryObj along the camera's forward direction. A FoamsOnBodyGenerator hit turns on the
 * flowing particles and becomes the place where foam is generated, existing Foams hits are
 * collected, and resting on an eye collider builds a timer that makes the character angry. With no
 * foam under the bottle a first batch is generated at once; once foam exists, every 0.2 seconds
 * TurnOnGravity(false) is called on the collected foam and another batch is generated. Each spawn
 * plays the bubble sound. Update copies needToFlowParticle onto the flow emitter, and
 * PositionChange keeps the drag point on screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shampoo : Returnable2DObject, TouchableInterface {

	public AudioClip bubblePop;
	private float beetweenAmazmentTimer=0.0f;
	public float beetweenAmazmentTime=2.0f;
	public GameObject entryObj;
	public GameObject [] eyePlaces;
	private float timerToBecomeAngryForShampooInEyes=0.0f;
	public float timeToBecomeAngryForShampooInEyes=2.0f;
 
	public ParticleSystem particleFlow;
	bool needToFlowParticle;
	
	private float timerBeetweenChangePortionOfFoams=0.0f;
	private float timeBeetweenChangePortionOfFoams=0.2f;

	public ParticleSystem bubbleEmiterSystem;
	private float acctualTimeBeetweenBubbles; //how long wait until spawn next bubble
	private float timerBeetweenBubbles=0;
	private float minimumTimeBeetweenBubbles = 0.25f; //minimum time beetween bubbles
	private float maximumTimeBeetweenBubbles=0.5f;

	private bool firstUpdate = true;

	public void Awake()
	{
		particleFlow.enableEmission=false;
	}

	public override void Start()
	{
		base.Start();
		beetweenAmazmentTimer = beetweenAmazmentTime; //для того, чтобы активировать задачу с самого начала
		acctualTimeBeetweenBubbles = Random.Range(minimumTimeBeetweenBubbles, maximumTimeBeetweenBubbles);
	}

	public override void Update()
	{
		base.Update();

		// Done once, in the first Update rather than in Start: a missing bubblePop clip is taken
		// from SceneSounds when one is available.
		if (this.firstUpdate)
		{
			this.firstUpdate = false;
			if(this.bubblePop == null && SceneSounds.instance != null && SceneSounds.instance.bubblePop != null)
			{
				this.bubblePop = SceneSounds.instance.bubblePop;
			}
		}

		beetweenAmazmentTimer+=Time.deltaTime;
		if (needToFlowParticle)
		{
			if (!particleFlow.enableEmission)
			{
				particleFlow.enableEmission=true;
			}
		}
		else
		{
			if (particleFlow.enableEmission)
			{
				particleFlow.enableEmission=false;
			}
		}
	}

	void FlowShampoo()
	{
		// Cleared every drag step, so emission stops as soon as no generator lies under the
		// bottle.
		needToFlowParticle=false;
		if (isDraggingNow)
		{
			if (CharacterCreator.instance != null && CharacterAnimationHandler.instance != null)
			{
				bool theFirstNewDroletSpawnedBool = false;
				GameObject generatorObject=null;
				List<GameObject> listOfDropletsForApply = new List<GameObject>();

				RaycastHit2D[] rays = Physics2D.RaycastAll (entryObj.transform.position, Camera.main.transform.forward);
				foreach (RaycastHit2D ray in rays )
				{
					if (ray.collider != null) {
						if (ray.collider.gameObject.GetComponent<FoamsOnBodyGenerator>()) { //если в коллайдере мойки объект с компонентом, позволя
							generatorObject = ray.collider.gameObject; //сохраняем в проверочный объект
							needToFlowParticle=true;
						}
						if (ray.collider.gameObject.GetComponent<Foams>()) { //если в коллайдере мойки объект с компонентом, позволя
							listOfDropletsForApply.Add(ray.collider.gameObject);
							theFirstNewDroletSpawnedBool=true; //если да, то все каплиуже были заспавнены. просто нужно их положить в массив для дальнейшей обработки
						}

						bool ifEyePlace=false;
						for (int i=0; i< eyePlaces.Length;i++)
						{
							if (ray.collider.gameObject==eyePlaces[i])
							{
								ifEyePlace=true;
							}
						}

						if (ifEyePlace)
						{
							// Time is added once per eye hit and is kept between touches, so with
							// the default 2 seconds several brief touches add up before the
							// character turns angry; the timer resets only when anger fires.
							timerToBecomeAngryForShampooInEyes+=Time.deltaTime;
							if ((CharacterAnimationManager.instance !=null) && (timerToBecomeAngryForShampooInEyes>=timeToBecomeAngryForShampooInEyes) )
							{
								CharacterAnimationManager.instance.MakeAngry(0.2f, true);
								timerToBecomeAngryForShampooInEyes=0.0f;
							}
						}

					}
				}

			
				if (!theFirstNewDroletSpawnedBool)//если не было спавна новых капель
				{
					if (generatorObject!=null) //если был захвачен нужный - с компонентом объект
					{
						List<GameObject> newSpawnedDroplets = new List<GameObject>();
						newSpawnedDroplets=generatorObject.GetComponent<FoamsOnBodyGenerator>().GenerateFoam(entryObj.transform.position, new Vector3(0.0f, 0.0f, 0.0f));

						if (AudioPlayer.instance != null && bubblePop!=null)
						{
							AudioPlayer.instance.PlayOneShot(bubblePop, 0f, 1f);
						}

						for (int i=0; i<newSpawnedDroplets.Count; i++) //перебираем в цикле слаживаем их в массив капель для обработки
						{
							listOfDropletsForApply.Add(newSpawnedDroplets[i]);
						}
						theFirstNewDroletSpawnedBool=true; //если да, то все капли уже были заспавнены. просто нужно их положить в массив для дальнейшей обработки

						StopCoroutine("StopBrushingSoundAfter");
						StartBrushingSound();

						// timerBeetweenBubbles grows in MouseDrag; once it passes the current
						// interval it resets, and a new interval between 0.25 and 0.5 seconds is
						// drawn.
						if (timerBeetweenBubbles >acctualTimeBeetweenBubbles)
						{
							timerBeetweenBubbles = 0.0f;
							acctualTimeBeetweenBubbles = Random.Range (minimumTimeBeetweenBubbles, maximumTimeBeetweenBubbles);
						}

					}
					else
					{
						StopBrushingSound(0.1f);
					}
				}

				if (theFirstNewDroletSpawnedBool) //если спавн капель в этом кадре был. то нужно включить капли что были заспавнены
				{
					// With the fixed 0.2-second interval and drag steps of about 1/60 second, this
					// block runs roughly every twelfth step.
					timerBeetweenChangePortionOfFoams+=Time.deltaTime;
					if (timerBeetweenChangePortionOfFoams>=timeBeetweenChangePortionOfFoams)
					{
						timerBeetweenChangePortionOfFoams=0.0f;
						for (int i=0; i<listOfDropletsForApply.Count; i++)
						{
							listOfDropletsForApply[i].GetComponent<Foams>().TurnOnGravity(false);
						}

						if (generatorObject!=null) //если был захвачен нужный - с компонентом объект
						{
							List<GameObject> newSpawnedDroplets = new List<GameObject>();
							Quaternion tmpRotation = Random.rotation;
							// Only the z angle of a random rotation is kept, so the new foam turns
							// within the screen plane.
							tmpRotation.eulerAngles = new Vector3(0,0,tmpRotation.eulerAngles.z);
							newSpawnedDroplets=generatorObject.GetComponent<FoamsOnBodyGenerator>().GenerateFoam(entryObj.transform.position, 
																						  tmpRotation.eulerAngles
																						  );
							if (AudioPlayer.instance != null && bubblePop!=null)
							{
								AudioPlayer.instance.PlayOneShot(bubblePop, 0f, 1f);
							}
							for (int i=0; i<newSpawnedDroplets.Count; i++)
							{
								listOfDropletsForApply.Add(newSpawnedDroplets[i]);
							}

							theFirstNewDroletSpawnedBool=true; //если да, то все капли уже были заспавнены. просто нужно их положить в массив для дальнейшей обработки


							StopCoroutine("StopBrushingSoundAfter");
							StartBrushingSound();

							if (timerBeetweenBubbles >acctualTimeBeetweenBubbles)
							{
								timerBeetweenBubbles = 0.0f;
								acctualTimeBeetweenBubbles = Random.Range (minimumTimeBeetweenBubbles, maximumTimeBeetweenBubbles);
							}
						}
					}

					// Amazement fires only if the character is not already amazed, and at most
					// once per beetweenAmazmentTime, 2 seconds by default.
					if (!CharacterAnimationManager.instance.IsAmazed())
					{
						if (beetweenAmazmentTimer>=beetweenAmazmentTime)
						{
							CharacterAnimationManager.instance.MakeAmazed(0.2f, true);
							beetweenAmazmentTimer=0.0f;
						}
					}

					StopCoroutine("StopBrushingSoundAfter");
					StartBrushingSound();

				}
			}
		}
	}

	public override void MouseDown(Vector3 inputPosition)
	{
		base.MouseDown(inputPosition);

		// Marks that an item is held; Shower reads this flag before ending the blinded animation.
		InAirChecker.instance.isSomethingInAirNow = true;
	}

	public override void MouseDrag(Vector3 inputPosition)
	{
		base.MouseDrag (inputPosition);
		timerBeetweenBubbles+=Time.deltaTime;
		FlowShampoo ();
	}

	public override void MouseUp (Vector3 inputPosition)
	{
		// Cleared before the base release so the next Update switches emission off.
		needToFlowParticle = false;
		base.MouseUp (inputPosition);
		StopBrushingSound(0.1f);
		InAirChecker.instance.isSomethingInAirNow = false;
	}


	public override void PositionChange(Vector3 inputPosition)
	{
		x = inputPosition.x;
		y = inputPosition.y;
		// The camera-to-object z distance is used as the depth for the conversion.
		z = Camera.main.transform.position.z-this.gameObject.transform.position.z;

		tmpPosition  = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));
		tmpPosition.z =this.gameObject.transform.position.z;
		tmpPosition.x +=xOffsetOnMouseDrag;
		tmpPosition.y +=yOffsetOnMouseDrag;


		// Recomputed on every call, so the limits follow the current camera and screen size. x is
		// held only at the left edge, and y is kept between the bottom and the top.
		minXYZ = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
		maxXYZ = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

		
		if (tmpPosition.x<minXYZ.x)
		{
			tmpPosition.x=minXYZ.x;
		}
		
		if (tmpPosition.y<minXYZ.y)
		{
			tmpPosition.y=minXYZ.y;
		}
		else
			if (tmpPosition.y>maxXYZ.y)
		{
			tmpPosition.y=maxXYZ.y;
		}

		
		SetPositionChangeSmooth(tmpPosition);
	}

}
