/*
 * Drives a draggable perfume bottle that appears once hair and body are both dry, and counts the
 * sprays that land on the character. Each frame, Update polls the shared DressStates and
 * CharacterAnimationManager singletons, first checking whether enough sprays have landed and then
 * whether the bottle should appear. While the bottle is dragged, a timer gates a raycast from the
 * nozzle. Each hit on the face or body pulses the nozzle sprite, spawns a particle burst with a
 * looping sound and adds to the spray count. Grabbing the bottle removes any live dye ball and
 * calls Doors.DriveOut. The smell pose is dropped to idle whenever the bottle is not spraying the
 * character.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class DressPerfume : Returnable2DObject, TouchableInterface
{
    private bool firstUpdate = true;
    public AudioClip perfume;
    /// <summary>
    /// Landed sprays needed before DressStates.perfume is set; with 5, the fifth hit on the face or
    /// body flips it.
    /// </summary>
    public float perfumeSpraysToChangeState = 5;
    private float currentPerfumeSpraysToChangeState;
    /// <summary>
    /// Minimum seconds between sprays while dragging; with 0.75 at 60 fps, about 45 drag frames
    /// pass between bursts.
    /// </summary>
    public float timeBeetweenPerfumeSprays = .75f;
    private float timerBeetweenPerfumeSprays;
    private Quaternion perfumeParticlesRotation;
    public GameObject perfumeParticlesPrefab;
    public GameObject perfumeEntry;
    private GameObject perfumeInst;
    public int perfumePartSortingOrder = 210;

    public GameObject face;
    public GameObject body;
    public GameObject sprayEndObj;

    public Vector3 sprayEndObjIdleScale;
    public Vector3 sprayEndObjActionScale;
    private Vector3 startLocPositionOfPerfumeEnd;
    public Vector3 endLocPositionOfPerfumeEnd;
    /// <summary>
    /// Length in seconds of each half of the nozzle pulse: first grow and shift, then the same time
    /// again, delayed, to shrink back.
    /// </summary>
    public float timeToScaleSpayEndObj;
    /// <summary>
    /// The inherited return multiplier as it was at Start; ApearAfter halves the live value and
    /// MouseDown restores it from here.
    /// </summary>
    protected float normalReturnMultiplayer;

    private bool needToApear;
    public float apearSpeed = 0.05f;
    public GameObject touchObj;
    private bool apeared;
    public float appearDelayTime;
    public float apearTime;

    public override void Start()
    {
        base.Start();
        normalReturnMultiplayer = returnMultiplyer;
        // Every particle burst is spawned with this rotation of 90 degrees about Y.
        perfumeParticlesRotation.eulerAngles = new Vector3(0, 90, 0);
        // Starts almost invisible at 0.05 scale; ApearAfter later tweens it up to onGroundScale.
        gameObject.transform.localScale = new Vector3(0.05f, 0.05f, gameObject.transform.localScale.z);

        startLocPositionOfPerfumeEnd = sprayEndObj.transform.localPosition;
        // Only x and y of the end position come from the inspector; copying z keeps the nozzle
        // tween from moving the nozzle in depth.
        endLocPositionOfPerfumeEnd.z = startLocPositionOfPerfumeEnd.z;
    }

    public override void Update()
    {
        base.Update();

        // Runs once, on the first frame, to warn about a missing brushing sound.
        if (firstUpdate)
        {
            firstUpdate = false;
            if(brushingSound == null)
            {
                Debug.LogWarning("No Sound " + gameObject.name);
            }
        }

        ChangeState();
        CheckIfNeedToApear();
        Apear();

        // Dropping the smell pose while not dragging covers frames where the bottle was let go
        // mid-spray.
        if (CharacterAnimationManager.instance != null)
        {
            if (!isDraggingNow && CharacterAnimationManager.instance.IsSmelling())
            {
                CharacterAnimationManager.instance.MakeIdle(0.2f);
            }
        }
    }

    private void CheckIfNeedToApear()
    {
        if (DressStates.instance != null)
        {
            if (!needToApear)
            {
                // needToApear latches: once both dry flags are true it is never cleared, so later
                // changes to them do not hide the bottle. Until then the shadow is kept off.
                if (DressStates.instance.dryHairs == true &&
                DressStates.instance.dryBody == true)
                {
                    needToApear = true;
                }
                else
                {
                    if(shadowObj.activeInHierarchy)
                    {
                        shadowObj.SetActive(false);
                    }
                }
            }
        }
    }

    void Apear()
    {
        // apeared makes sure the delayed appearance is started only once.
        if(needToApear && !apeared)
        {
            apeared = true;
            StartCoroutine(ApearAfter(appearDelayTime));
        }
    }

    IEnumerator ApearAfter(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        if (!touchObj.activeInHierarchy)
        {
            touchObj.SetActive(true);
        }

        if (!shadowObj.activeInHierarchy)
        {
            shadowObj.SetActive(true);
        }

        if (!spriteRenderer.enabled)
        {
            spriteRenderer.enabled = true;
            sprayEndObj.GetComponent<SpriteRenderer>().enabled = true;
        }

        // Only this first return uses half the inherited multiplier; MouseDown puts
        // normalReturnMultiplayer back on the next grab.
        returnMultiplyer = returnMultiplyer / 2f;

        returnTimer = 0f;
        playedSoundOnFullBack = false;
        lerpEnd = false;

        // The bottle is lifted 2 units, recorded as the last hand position and then passed to
        // MouseUp with the inherited return state reset, so it is released from above its place
        // while the scale tween grows it.
        gameObject.transform.position = gameObject.transform.position + new Vector3(0f, 2f, 0f);
        lastPositionOnHand = gameObject.transform.position;
        MouseUp(inputPosition);

        HOTween.To(gameObject.transform, apearTime, new TweenParms()
            .Prop("localScale", onGroundScale)
            .Ease(EaseType.EaseOutBack));
    }

    void ChangeState()
    {
        if (DressStates.instance != null)
        {
            // The count is compared with the threshold on every frame; checking the perfume flag
            // first makes the thank animation play only on the first frame the threshold is met.
            if (currentPerfumeSpraysToChangeState >= perfumeSpraysToChangeState)
            {
                if (!DressStates.instance.perfume)
                {
                    DressStates.instance.perfume = true;
                    if (CharacterAnimationManager.instance != null)
                    {
                        CharacterAnimationManager.instance.MakeThank(0.2f);
                    }
                }
            }
        }
    }

    public override void MouseDown(Vector3 inputPosition)
    {
        // Restores the multiplier halved by ApearAfter before the base class handles the grab.
        if (returnMultiplyer != normalReturnMultiplayer)
        {
            returnMultiplyer = normalReturnMultiplayer;
        }

        base.MouseDown(inputPosition);
        if (SkinDyes.instance != null)
        {
            // Grabbing the perfume removes any live dye ball from the dye pot.
            SkinDyes.instance.TellToDie();
        }
        sprayEndObj.GetComponent<SpriteRenderer>().sortingOrder = inAirSortingOrder;
        // Filling the timer to the full interval lets the first drag frame pass the check in
        // MouseDrag and spray at once.
        timerBeetweenPerfumeSprays = timeBeetweenPerfumeSprays;

        if(Doors.instance != null)
        {
            Doors.instance.DriveOut();
        }
    }

    public override void MouseDrag(Vector3 inputPosition)
    {
        base.MouseDrag(inputPosition);

        // The timer grows only while dragging and is reset only on a landed spray, so after a miss
        // the raycast is tried again on the very next frame.
        timerBeetweenPerfumeSprays += Time.deltaTime;
        if (perfumeParticlesPrefab != null)
        {
            if (timerBeetweenPerfumeSprays >= timeBeetweenPerfumeSprays)
            {
                RaycastForSprayParticles();
            }
        }                      
    }

    void RaycastForSprayParticles()
    {
        // Casts up to 10 units along the camera's forward axis from the nozzle point, so it finds
        // the 2D colliders lying under the nozzle on screen.
        RaycastHit2D[] hits = Physics2D.RaycastAll(perfumeEntry.transform.position, Camera.main.transform.forward, 10f);
        bool everythingCool = false;
        foreach (RaycastHit2D hit in hits)
        {
            // With the face or body unassigned no hit can count, so nothing is sprayed and the
            // smell pose is dropped.
            if (face != null && body != null)
            {
                if (hit.collider.gameObject == body ||
                   hit.collider.gameObject == face)
                {
                    // Two tweens grow and move the nozzle sprite; the next two, delayed by the
                    // same duration, take it back to its idle scale and start position.
                    HOTween.To(sprayEndObj.transform, timeToScaleSpayEndObj, new TweenParms()
                    .Prop("localScale", sprayEndObjActionScale)
                    .Ease(EaseType.AnimationCurve));
                    HOTween.To(sprayEndObj.transform, timeToScaleSpayEndObj, new TweenParms()
                    .Prop("localPosition", endLocPositionOfPerfumeEnd)
                    .Ease(EaseType.AnimationCurve));

                    HOTween.To(sprayEndObj.transform, timeToScaleSpayEndObj, new TweenParms()
                    .Delay(timeToScaleSpayEndObj)
                    .Prop("localScale", sprayEndObjIdleScale)
                    .Ease(EaseType.AnimationCurve));
                    HOTween.To(sprayEndObj.transform, timeToScaleSpayEndObj, new TweenParms()
                    .Delay(timeToScaleSpayEndObj)
                    .Prop("localPosition", startLocPositionOfPerfumeEnd)
                    .Ease(EaseType.AnimationCurve));

                    Spray();
                    timerBeetweenPerfumeSprays = 0f;
                    // One spray a pass, even where the face and the body overlap.
                    currentPerfumeSpraysToChangeState++;

                    everythingCool = true;
                    break;
                }
            }
        }
        // A hit starts the smell pose unless the thank pose is already playing; a miss turns
        // smelling back to idle.
        if(everythingCool)
        {
            if(CharacterAnimationManager.instance != null)
            {
                if(!CharacterAnimationManager.instance.IsThanking())
                {
                    CharacterAnimationManager.instance.MakeSmell(0.2f);
                }
            }
        }
        else
        {
            if (CharacterAnimationManager.instance != null)
            {
                if (CharacterAnimationManager.instance.IsSmelling())
                {
                    CharacterAnimationManager.instance.MakeIdle(0.2f);
                }
            }
        }
    }

    void Spray()
    {
        perfumeInst = Instantiate(perfumeParticlesPrefab, perfumeEntry.transform.position, perfumeParticlesRotation);
        // The burst is parented to the bottle so it follows it. The root and its first child both
        // get the particle sorting order, so the prefab needs at least one child.
        perfumeInst.transform.parent = gameObject.transform;
        perfumeInst.transform.GetChild(0).GetComponent<Renderer>().sortingOrder = perfumePartSortingOrder;
        perfumeInst.GetComponent<Renderer>().sortingOrder = perfumePartSortingOrder;
        // The burst is destroyed, and its loop sound stopped, after the system's start lifetime,
        // so both last the same time.
        DestrouyParticleSystem(perfumeInst, (perfumeInst.GetComponent<ParticleSystem>().startLifetime));
        StartCoroutine(SpraySound(perfumeInst.GetComponent<ParticleSystem>().startLifetime));
    }

    private IEnumerator SpraySound(float timeForSound)
    {
        if (AudioPlayer.instance != null)
        {
            if (perfume != null)
            {
                AudioPlayer.instance.PlaySfxLoop(perfume);
                // Looping is forced on for the burst's lifetime and switched off again after
                // StopPlayingSfxLoop.
                AudioPlayer.instance.sfxLoopingPlayer.loop = true;
                yield return new WaitForSeconds(timeForSound);
                AudioPlayer.instance.StopPlayingSfxLoop();
                AudioPlayer.instance.sfxLoopingPlayer.loop = false;
            }
        }
        yield return null;
    }

    public override void MouseUp(Vector3 inputPosition)
    {
        base.MouseUp(inputPosition);
        // Under these inherited flags, the nozzle sprite goes back to the default sorting order it
        // left in MouseDown.
        if (!justZSortingOrder && needToRestoreSortingOrderOnMouseUp)
        {
            sprayEndObj.GetComponent<SpriteRenderer>().sortingOrder = defaultSortingOrder;
        }

        if (CharacterAnimationManager.instance != null)
        {
            if (CharacterAnimationManager.instance.IsSmelling())
            {
                CharacterAnimationManager.instance.MakeIdle(0.2f);
            }
        }
    }

    private void DestrouyParticleSystem(GameObject particles, float destroyAfter)
    {
        Destroy(particles, destroyAfter);
    }

    /// <summary>
    /// Keeps the nozzle sprite on the same default sorting order as the bottle.
    /// </summary>
    public override void AfterSpriteRendererApplied()
    {
        base.AfterDefaultSortingOrderAppliedAction();
        sprayEndObj.GetComponent<SpriteRenderer>().sortingOrder = defaultSortingOrder;
    }

}
