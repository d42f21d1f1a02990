/*
 * Implements a draggable soap or shampoo that scrubs dirt off two hands, then lathers foam once a
 * hand is clean. MouseDrag checks wiping against the hand colliders and picks scrubbing particles
 * from which side of the dividing X the soap is on and how faded that hand is. It records finished
 * hands in SinkSceneStates and then hands off to DoFoam and FlowShampoo. FlowShampoo raycasts from
 * a jittered point to reuse or generate foam and to react to eye contact. RayWipeAction and Update
 * share the showMousse flag and lastPosition, which drive the mousse and the scrubbing sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReturnableSoap : Returnable2DObject, TouchableInterface
{
    /// <summary>
    /// Colliders whose contact counts as scrubbing dirt. Start fills it with the two hand colliders
    /// only when needFadeOutDirt is set; otherwise it stays empty, so wiping finds no dirt places.
    /// </summary>
    private List<GameObject> dirtPlaces = new List<GameObject>();

    /// <summary>
    /// The two hand targets, used both to show the mousse and to detect in MouseDrag that the soap
    /// is over a hand.
    /// </summary>
    private List<GameObject> handForMoussePlaces = new List<GameObject>();

    public AudioClip bubblePop;

    public ParticleSystem brushingParticleEffect;
    /// <summary>
    /// Scrubbing particle lifetimes: dirty keeps the configured start lifetime, and clean divides
    /// it by 1.5, e.g. 3 s becomes 2 s.
    /// </summary>
    private float dirtyParticleLifeTime;
    private float cleanParticleLifeTime;

    public GameObject mousse;

    public SinkHandsCommon leftHand;

    public SinkHandsCommon rightHand;

    public GameObject leftHandColl;

    public GameObject rightHandColl;

    public GameObject leftHandForMousse;

    public GameObject rightHandForMousse;

    public GameObject leftEye;

    public GameObject rightEye;

    public float startZPosition;

    public bool needToShowMousse = true;

    /// <summary>
    /// Raised by RayWipeAction when a hand is hit and cleared at the end of every Update, so the
    /// mousse stays visible only while hits keep arriving.
    /// </summary>
    public bool showMousse;

    public int howManyTimesGenerate = 3;

    public float rangeRandomisationFromOriginalPosition = 2f;

    /// <summary>
    /// Soap position at the end of the previous Update or at MouseDown. RayWipeAction compares
    /// against it to tell whether the soap actually moved.
    /// </summary>
    private Vector3 lastPosition;

    [HideInInspector]
    public bool needFadeOutDirt;

    /// <summary>
    /// World X dividing the hands: positions at or below it belong to the left hand, positions
    /// above it to the right.
    /// </summary>
    public float middleXToDisableFoamingOnCertainHands;

    public ParticleSystem bubbleEmiterSystem;

    /// <summary>
    /// Bounds of the random interval that timerBeetweenBubbles is compared against. The interval is
    /// re-rolled whenever the timer passes it.
    /// </summary>
    private float minimumTimeBeetweenBubbles = 0.25f;

    private float maximumTimeBeetweenBubbles = 0.5f;
    private float acctualTimeBeetweenBubbles;
    private float timerBeetweenBubbles;

    public float beetweenAmazmentTime = 2;
    private float beetweenAmazmentTimer;

    /// <summary>
    /// Seconds of accumulated eye contact while foaming before the character turns angry.
    /// </summary>
    public float timeToBecomeAngryForShampooInEyes = 2;
    private float timerToBecomeAngryForShampooInEyes;

    /// <summary>
    /// Every 0.05 s of foaming, gravity is turned off on the foams under the soap and another
    /// portion is generated.
    /// </summary>
    private float timeBeetweenChangePortionOfFoams=0.05f;
    private float timerBeetweenChangePortionOfFoams;

    public override void Start()
    {
        base.Start();
        handForMoussePlaces.Add(leftHandForMousse);
        handForMoussePlaces.Add(rightHandForMousse);
        // Emission stays off until MouseDrag finds a hand that still needs scrubbing.
        brushingParticleEffect.enableEmission = false;

        dirtyParticleLifeTime = brushingParticleEffect.startLifetime;
        cleanParticleLifeTime = brushingParticleEffect.startLifetime/1.5f;

        // Falls back to the scene's shared pop clip only when none is assigned on this object.
        if (bubblePop == null && SceneSounds.instance != null)
        {
            if (SceneSounds.instance.bubblePop != null)
            {
                bubblePop = SceneSounds.instance.bubblePop;
            }
        }

        startZPosition = transform.position.z;

        if (needFadeOutDirt == true)
        {
            dirtPlaces.Add(leftHandColl);
            dirtPlaces.Add(rightHandColl);
        }

        acctualTimeBeetweenBubbles = Random.Range(minimumTimeBeetweenBubbles, maximumTimeBeetweenBubbles);
    }

    public override void Update()
    {
        base.Update();
        beetweenAmazmentTimer += Time.deltaTime;
        // ShowMousse must read the flag before it is cleared. After that, only hits reported
        // before the next Update can raise it again.
        ShowMousse();
        showMousse = false;
        lastPosition = gameObject.transform.position;
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void OnEnableAction()
    {
        base.OnEnableAction();
        // Each enable puts the soap back at the inherited starting pose.
        gameObject.transform.position = startPosition;
        gameObject.transform.rotation = startRotation;
    }

    private void ShowMousse()
    {
        // Shows the mousse only while dragging with the flag raised, and hides it otherwise. With
        // needToShowMousse false, the mousse is left untouched in both directions.
        if (showMousse == true && isDraggingNow == true)
        {
            if (mousse != null && mousse.activeInHierarchy == false && needToShowMousse == true)
            {
                mousse.SetActive(true);
            }
        }
        else
        {
            if (mousse != null && mousse.activeInHierarchy == true && needToShowMousse == true)
            {
                mousse.SetActive(false);
            }
        }
    }

    public override void CheckWipe(GameObject checkingObject, List<GameObject> targetObjects)
    {
        base.CheckWipe(checkingObject, targetObjects);
    }

    public override void CheckWipeAction(GameObject targetObject)
    {
        base.CheckWipeAction(targetObject);
        // Targets come from dirtPlaces, the hand colliders, so each is expected to carry a
        // HandsDirtCollider, which fades both dirt layers of its hand.
        targetObject.GetComponent<HandsDirtCollider>().FadeOutDirt();
    }

    public override void RayWipeAction(RaycastHit2D ray)
    {
        base.RayWipeAction(ray);
        //показать пену
        if (ray.collider.gameObject == leftHandForMousse || ray.collider.gameObject == rightHandForMousse)
        {
            showMousse = true;
        }
        else if (ray.collider.gameObject == leftEye || ray.collider.gameObject == rightEye)
        {
            if (CharacterAnimationManager.instance != null)
            {
                CharacterAnimationManager.instance.MakeAngry(0.2f, true);
            }
        }

        // The scrubbing sound starts only when the hit is a dirt place and the soap has moved
        // since the last Update. Holding still over a hand, or touching anything else, calls
        // StopBrushingSound with 0.3 instead.
        bool needToWipe = false;
        foreach (GameObject dirtPlaceObject in dirtPlaces)
        {
            if (ray.collider.gameObject == dirtPlaceObject)
            {
                needToWipe = true;
            }
        }
        if(needToWipe == true && Vector3.Distance(lastPosition,gameObject.transform.position)>0)
        {
            StopCoroutine("StopBrushingSoundAfter");
            StartBrushingSound();
        }
        else
        {
            StopBrushingSound(0.3f);
        }
    }

    public override void MouseDown(Vector3 inputPosition)
    {
        base.MouseDown(inputPosition);
        // Resets the movement baseline so the first drag compares against the grab position.
        lastPosition = gameObject.transform.position;

        if (SinkTap.instance != null)
        {
            // Picking up the soap shuts the tap.
            SinkTap.instance.Close();
        }
    }

    public override void MouseDrag(Vector3 inputPosition)
    {
        base.MouseDrag(inputPosition);
        // Emission is cleared at the start of each drag frame and re-enabled below only if a hand
        // still needs scrubbing, so particles stop as soon as the conditions fail.
        brushingParticleEffect.enableEmission = false;
        CheckWipe(gameObject, dirtPlaces);

        if (needFadeOutDirt == true)
        {
            bool leftHandHandsFaded = false;
            bool rightHandHandsFaded = false;
            bool handIsThere = false;

            // A hand counts as under the soap when any hit along the camera's forward axis from
            // the soap's position is one of the hand mousse targets.
            RaycastHit2D[] rays = Physics2D.RaycastAll(gameObject.transform.position, Camera.main.transform.forward);

            foreach (RaycastHit2D ray in rays)
            {
                foreach (GameObject handForMoussePlaceObject in handForMoussePlaces)
                {
                    if (ray.collider.gameObject == handForMoussePlaceObject)
                    {
                        handIsThere = true;
                    }
                }
            }

            // A hand is finished when both its visible and invisible dirt are faded enough, and a
            // finished hand gets no scrubbing particles.
            if (handIsThere == true)
            {
                if (leftHand.IsFadedOutEnough() == true && leftHand.IsFadedOutInvisibleEnough() == true)
                {
                    leftHandHandsFaded = true;
                }
               

                if (rightHand.IsFadedOutEnough() == true && rightHand.IsFadedOutInvisibleEnough() == true)
                {
                    rightHandHandsFaded = true;
                }

                // Only the hand on the soap's side of the dividing X gets particles. With the
                // middle at 0 and the soap at x = -1, the left hand is checked. If its visible
                // dirt is gone but invisible dirt remains, particles use the shorter clean
                // lifetime; otherwise they use the dirty lifetime.
                if (leftHandHandsFaded == false)
                {
                    if (gameObject.transform.position.x <= middleXToDisableFoamingOnCertainHands)
                    {
                        if (leftHand.IsFadedOutEnough() == true && leftHand.IsFadedOutInvisibleEnough() == false)
                        {
                            brushingParticleEffect.startLifetime = cleanParticleLifeTime;
                        }
                        else
                        {
                            brushingParticleEffect.startLifetime = dirtyParticleLifeTime;
                        }
                        brushingParticleEffect.enableEmission = true;
                    }
                }
                if (rightHandHandsFaded == false)
                {
                    if (gameObject.transform.position.x > middleXToDisableFoamingOnCertainHands)
                    {
                        if (rightHand.IsFadedOutEnough() == true && rightHand.IsFadedOutInvisibleEnough() == false)
                        {
                            brushingParticleEffect.startLifetime = cleanParticleLifeTime;
                        }
                        else
                        {
                            brushingParticleEffect.startLifetime = dirtyParticleLifeTime;
                        }
                        brushingParticleEffect.enableEmission = true;
                    }
                }
            }

            // Fully clean hands are recorded as washed and become the only places foam may be
            // made. If neither hand is clean yet, no foam is made this frame.
            leftHandHandsFaded = false;
            rightHandHandsFaded = false;

            if ((leftHand.IsFadedOutEnough() == true && leftHand.IsFadedOutInvisibleEnough() == true) || (rightHand.IsFadedOutEnough() == true && rightHand.IsFadedOutInvisibleEnough() == true))
            {
                if (leftHand.IsFadedOutEnough() == true && leftHand.IsFadedOutInvisibleEnough() == true)
                {
                    leftHandHandsFaded = true;
                    if (SinkSceneStates.instance != null) SinkSceneStates.instance.washedHandLeft = true;
                }

                if (rightHand.IsFadedOutEnough() == true && rightHand.IsFadedOutInvisibleEnough() == true)
                {
                    rightHandHandsFaded = true;
                    if (SinkSceneStates.instance != null) SinkSceneStates.instance.washedHandRight = true;
                }
               
                DoFoam(leftHandHandsFaded, rightHandHandsFaded);
            }
        }
        else
        {
            // Without dirt fading, foam is allowed on either side.
            DoFoam(true, true);
        }
    }

    public override void MouseUp(Vector3 inputPosition)
    {
        base.MouseUp(inputPosition);
        brushingParticleEffect.enableEmission = false;
        
        if (mousse != null)
        {
            mousse.SetActive(false);
        }

        StopBrushingSound(0.1f);
    }

    /// <summary>
    /// Hook for subclasses to block foaming; here foaming is always allowed.
    /// </summary>
    public virtual bool CanDoFoam()
    {
        return true;
    }

    /// <summary>
    /// The two side tests are exclusive, so FlowShampoo runs at most once per call, and only if the
    /// soap is on an allowed hand's side. The bubble timer advances on every call, even when no
    /// foam is made.
    /// </summary>
    void DoFoam(bool left, bool right)
    {
        if (CanDoFoam() == true)
        {
            timerBeetweenBubbles += Time.deltaTime;

            if (left == true)
            {
                if (gameObject.transform.position.x <= middleXToDisableFoamingOnCertainHands)
                {
                    FlowShampoo();

                }
            }
            if (right == true)
            {
                if (gameObject.transform.position.x > middleXToDisableFoamingOnCertainHands)
                {
                    FlowShampoo();

                }
            }
        }
    }

    private void FlowShampoo()
    {
        // Runs only during a drag and only when both character singletons exist.
        if (isDraggingNow == true)
        {
            if (CharacterCreator.instance != null && CharacterAnimationHandler.instance != null)
            {
                bool foamIsThere = false;
                GameObject foamsGenrator = null;
                List<GameObject> foams = new List<GameObject>();

                // Samples a point up to 0.5 units from the soap on both X and Y, so foam spreads
                // around the soap rather than stacking on one spot.
                Vector3 randomisedPosition = gameObject.transform.position;
                randomisedPosition.x = Random.Range(randomisedPosition.x - 0.5f, randomisedPosition.x + 0.5f);
                randomisedPosition.y = Random.Range(randomisedPosition.y - 0.5f, randomisedPosition.y + 0.5f);

                RaycastHit2D[] rays = Physics2D.RaycastAll(randomisedPosition, Camera.main.transform.forward);

                // The last hit carrying a FoamsOnBodyGenerator is kept, and every hit carrying
                // Foams is collected.
                foreach (RaycastHit2D ray in rays)
                {
                    if (ray.collider != null)
                    {
                        if (ray.collider.gameObject.GetComponent<FoamsOnBodyGenerator>())
                        {
                            foamsGenrator = ray.collider.gameObject;
                        }

                        if (ray.collider.gameObject.GetComponent<Foams>())
                        {
                            foams.Add(ray.collider.gameObject);
                            foamIsThere = true;
                        }

                        bool eyeFoam = false;
                        if (ray.collider.gameObject == leftEye || ray.collider.gameObject == rightEye)
                        {
                            eyeFoam = true;
                        }

                        if (eyeFoam == true)
                        {
                            // Eye time is added per eye hit and is not reset when the eyes are
                            // missed, so short passes add up. With the default of 2 s, four 0.5 s
                            // passes make the character angry, and the timer then restarts at 0.
                            timerToBecomeAngryForShampooInEyes += Time.deltaTime;

                            if (CharacterAnimationManager.instance != null && timerToBecomeAngryForShampooInEyes >= timeToBecomeAngryForShampooInEyes)
                            {
                                CharacterAnimationManager.instance.MakeAngry(0.2f, true);
                                timerToBecomeAngryForShampooInEyes = 0;
                            }
                        }
                    }
                }
                // With no foam under the sampled point, a first portion is generated there with a
                // pop. The new foams join the list so the block below handles them too.
                if (foamIsThere == false)
                {
                    if (foamsGenrator != null)
                    {
                        List<GameObject> generatedFoams = new List<GameObject>();
                        generatedFoams = foamsGenrator.GetComponent<FoamsOnBodyGenerator>().GenerateFoam(randomisedPosition, new Vector3(0, 0, 0));

                        if (AudioPlayer.instance != null)
                        {
                            if (bubblePop != null)
                            {
                                AudioPlayer.instance.PlayOneShot(bubblePop);
                            }
                        }

                        foreach (GameObject foamObject in generatedFoams)
                        {
                            foams.Add(foamObject);
                        }

                        foamIsThere = true;

                        // Re-rolls the random bubble interval once the bubble timer has passed it.
                        if (timerBeetweenBubbles > acctualTimeBeetweenBubbles)
                        {
                            timerBeetweenBubbles = 0;
                            acctualTimeBeetweenBubbles = Random.Range(minimumTimeBeetweenBubbles, maximumTimeBeetweenBubbles);
                        }
                    }
                }

                if (foamIsThere == true)
                {
                    timerBeetweenChangePortionOfFoams += Time.deltaTime;

                    // At 60 fps (about 0.0167 s a frame), the 0.05 s interval is reached roughly
                    // every third frame. Then every collected foam, including ones just made, has
                    // gravity turned off, and a hit generator adds another portion.
                    if (timerBeetweenChangePortionOfFoams >= timeBeetweenChangePortionOfFoams)
                    {
                        timerBeetweenChangePortionOfFoams = 0;
                        foreach (GameObject foamObject in foams)
                        {
                            foamObject.GetComponent<Foams>().TurnOnGravity(false);
                        }

                        if (foamsGenrator != null)
                        {
                            List<GameObject> generatedFoams = new List<GameObject>();
                            generatedFoams = foamsGenrator.GetComponent<FoamsOnBodyGenerator>().GenerateFoam(randomisedPosition, new Vector3(0, 0, 0));

                            if (AudioPlayer.instance != null)
                            {
                                if (bubblePop != null)
                                {
                                    AudioPlayer.instance.PlayOneShot(bubblePop);
                                }
                            }

                            foreach (GameObject foamObject in generatedFoams)
                            {
                                foams.Add(foamObject);
                            }

                            foamIsThere = true;

                            if (timerBeetweenBubbles > acctualTimeBeetweenBubbles)
                            {
                                timerBeetweenBubbles = 0;
                                acctualTimeBeetweenBubbles = Random.Range(minimumTimeBeetweenBubbles, maximumTimeBeetweenBubbles);
                            }
                        }
                    }

                    // Amazement fires only when the character is not already amazed and at least
                    // beetweenAmazmentTime seconds (2 by default), counted in Update, have passed
                    // since the last time.
                    if (CharacterAnimationManager.instance != null && CharacterAnimationManager.instance.IsAmazed() == false && beetweenAmazmentTimer >= beetweenAmazmentTime)
                    {
                        CharacterAnimationManager.instance.MakeAmazed(0.2f, true);

                        beetweenAmazmentTimer = 0;
                    }
                }
            }
        }
    }
}
