/*
 * Runs the dye pot: it shows or hides itself according to the clothing and dryness state, spawns
 * and removes the dye ball on taps, and animates its lid. The single instance is published in
 * Start and read by SkinDye and the perfume bottle. Update checks visibility, runs the appear or
 * disappear step, then moves the lid. A tap inside the collider spawns a ball after a short delay
 * unless the finger is lifted first, and drags are forwarded to the live ball.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections;

public class SkinDyes : MonoBehaviour, TouchableInterface
{
    public static SkinDyes instance;
    public GameObject entryObject;
    public GameObject[] targetObjects;

    private bool activeNow;
    private Vector3 inputPosition = Vector3.zero;

    public GameObject[] dyeBallPrefabs;
    /// <summary>
    /// The live dye ball, or null; each path here that drops it calls Die on its SkinDye first.
    /// </summary>
    public GameObject dyeBallInstance;
    public bool dyesTurnedOn;

    public GameObject touchObj;
    private bool apeared;
    public float apearSpeed = 0.05f;

    public Vector3 onGroundScale = new Vector3(1f, 1f, 1f);
    public Vector3 disabledScale = new Vector3(0f, 0f, 1f);
    private SpriteRenderer spriteRenderer;
    public SpriteRenderer topSpriteRenderer;
    /// <summary>
    /// Starts true, so the pot counts as hidden until CheckIfNeedToApear first finds the character
    /// undressed and dry.
    /// </summary>
    private bool disapeared = true;

    public float appearDelayTime;
    public float apearTime;
    public AudioClip appearSound;
    /// <summary>
    /// Only the first appearance waits appearDelayTime; later ones start at once.
    /// </summary>
    private bool firstAppear = true;
    private bool needToDisapear;
    private bool needToApear;
    public GameObject shadowObj;
    public BodyClothes bodyClothes;

    /// <summary>
    /// Seconds the shrink-away takes.
    /// </summary>
    private float timeToApearDisapear = .3f;
    private float timerToApearDisapear;

    public GameObject topObject;
    private bool needToOpen;
    public Vector3 openedPosition;
    private bool needToClose;
    public Vector3 closedPosition;
    public float topMoveSpeed;

    public void MouseOver(Vector3 InputPosition)
    {

    }
    public void MouseExit(Vector3 InputPosition)
    {

    }

    // Use this for initialization
    void Start()
    {
        instance = this;
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Cleared only if it still points at this pot, so a newer instance is not wiped.
    /// </summary>
    void OnDestroy()
    {
        if(instance == this)
        {
            instance = null;
        }
    }

    // Update is called once per frame
    public void Update()
    {
        CheckIfNeedToApear();
        ApearDisapear();
        DoAnimation();
    }

    public void MouseDown(Vector3 inputPosition)
    {
        this.inputPosition = inputPosition;
        activeNow = true;

        // A tap while a ball is out removes it first; Doors.DriveOut runs on every tap.
        if (dyesTurnedOn)
        {
            dyesTurnedOn = false;

            if (dyeBallInstance != null)
            {
                dyeBallInstance.gameObject.GetComponent<SkinDye>().Die();
                dyeBallInstance = null;
            }
        }

        if(Doors.instance != null)
        {
            Doors.instance.DriveOut();
        }

        Vector3 tmpPosition = Camera.main.ScreenToWorldPoint(inputPosition);
        tmpPosition.z = gameObject.transform.position.z;
        // Started by name so MouseUp can stop it by name.
        StartCoroutine("GenerateAfter", tmpPosition);

        // A tap on the pot sets both lid flags; DoAnimation closes the lid first and then opens
        // it, a short bounce.
        if(GetComponent<Collider2D>().bounds.Contains(tmpPosition))
        {
            needToClose = true;
            needToOpen = true;
        }
    }

    IEnumerator GenerateAfter(Vector3 touchPosition)
    {
        // Lifting the finger within 0.05 seconds stops this coroutine in MouseUp, so a quick tap
        // spawns nothing.
        yield return new WaitForSeconds(0.05f);

        if (GetComponent<Collider2D>().bounds.Contains(touchPosition))
        {
            // MouseDown has usually just cleared dyesTurnedOn, so a tap on the pot normally
            // reaches the else branch and spawns a fresh ball in place of any earlier one.
            if (dyesTurnedOn)
            {
                dyesTurnedOn = false;

                if (dyeBallInstance != null)
                {
                    dyeBallInstance.gameObject.GetComponent<SkinDye>().Die();
                    dyeBallInstance = null;
                }
            }
            else if (!dyesTurnedOn)
            {
                dyesTurnedOn = true;
                if (dyeBallInstance != null)
                {
                    dyeBallInstance.gameObject.GetComponent<SkinDye>().Die();
                    dyeBallInstance = null;
                }

                Vector3 instantiatePosition;
                // If the finger is still down, the ball appears under it; otherwise it appears at
                // the entry object. Either way it sits 0.1 units in front of the entry object on
                // z.
                if (activeNow)
                {
                    instantiatePosition = Camera.main.ScreenToWorldPoint(inputPosition);
                    instantiatePosition.z = entryObject.transform.position.z;
                    instantiatePosition.z -= 0.1f;
                }
                else
                {
                    instantiatePosition = entryObject.transform.position;
                    instantiatePosition.z -= 0.1f;
                }
                // whichToCreate counts from 1, so whichToCreate 2 selects the second prefab; the
                // targets are handed over before the ball's Start runs.
                dyeBallInstance = Instantiate(dyeBallPrefabs[CharacterCreator.instance.whichToCreate - 1],
                    instantiatePosition,
                    entryObject.transform.rotation);
                dyeBallInstance.GetComponent<SkinDye>().targetObjects = targetObjects;
            }
        }

        yield return null;
    }

    public void MouseDrag(Vector3 inputPosition)
    {
        this.inputPosition = inputPosition;
        // The finger that took the ball from the pot carries it.
        if (dyeBallInstance != null)
        {
            dyeBallInstance.GetComponent<SkinDye>().MouseDrag(inputPosition);
        }
    }

    public void MouseUp(Vector3 inputPosition)
    {
        StopCoroutine("GenerateAfter");
        // With activeNow false, a spawn still pending uses the entry object's position instead of
        // the finger.
        activeNow = false;
        this.inputPosition = inputPosition;
    }

    private void ApearDisapear()
    {
        // Appearing and disappearing exclude each other within a frame; apeared and disapeared are
        // flipped together, so each side runs once per change.
        if(needToApear && !apeared)
        {
            apeared = true;
            needToApear = false;
            disapeared = false;
            if(firstAppear)
            {
                firstAppear = false;
                StartCoroutine(ApearAfter(appearDelayTime));
            }
            else
            {
                StartCoroutine(ApearAfter(0f));
            }
            
        }
        else if (needToDisapear && !disapeared)
        {
            timerToApearDisapear += Time.deltaTime;
            // The scale lerps over timeToApearDisapear: 0.15 seconds in, it is halfway between
            // onGroundScale and disabledScale.
            if (timerToApearDisapear <= timeToApearDisapear)
            {
                gameObject.transform.localScale = Vector3.Lerp(onGroundScale, disabledScale, timerToApearDisapear / timeToApearDisapear);
            }
            else
            {               
                // The last frame passes a ratio above 1, which Lerp clamps to disabledScale,
                // before the touch object, the shadow and both renderers are switched off.
                disapeared = true;
                needToDisapear = false;
                apeared = false;
                gameObject.transform.localScale = Vector3.Lerp(onGroundScale, disabledScale, timerToApearDisapear / timeToApearDisapear);

                if (touchObj.activeInHierarchy)
                {
                    touchObj.SetActive(false);
                }

                if(shadowObj.activeInHierarchy)
                {
                    shadowObj.SetActive(false);
                }

                if (spriteRenderer.enabled)
                {
                    spriteRenderer.enabled = false;
                    topSpriteRenderer.enabled = false;
                }
            }
        }
    }

    IEnumerator ApearAfter(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        // Hidden again while waiting: the next appearance starts its own run.
        if (needToDisapear || disapeared)
        {
            yield break;
        }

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
            topSpriteRenderer.enabled = true;
        }

        if(AudioPlayer.instance != null && appearSound != null)
        {
            AudioPlayer.instance.PlayOneShot(appearSound);
        }

        // Grows from whatever scale the shrink left up to onGroundScale.
        HOTween.To(gameObject.transform, apearTime, new TweenParms()
             .Prop("localScale", onGroundScale)
             .Ease(EaseType.EaseOutBack));
    }

    private void CheckIfNeedToApear()
    {
        if (DressStates.instance != null)
        {
            if(apeared && !needToDisapear)
            {
                // Any piece of clothing on, or hair or body still wet, starts the shrink and hides
                // the shadow at once.
                if (bodyClothes.top ||
                    bodyClothes.bottom ||
                    bodyClothes.socks ||
                    bodyClothes.boots ||
                    !DressStates.instance.dryHairs ||
                    !DressStates.instance.dryBody)
                {
                    needToDisapear = true;
                    timerToApearDisapear = 0f;

                    if(shadowObj.activeInHierarchy)
                    {
                        shadowObj.SetActive(false);
                    }
                }
            }
            if(disapeared && !needToApear)
            {
                // The pot shows again only when all four clothing flags are off and both dry flags
                // are on.
                if(!bodyClothes.top &&
                    !bodyClothes.bottom &&
                    !bodyClothes.socks &&
                    !bodyClothes.boots &&
                    DressStates.instance.dryHairs &&
                    DressStates.instance.dryBody)
                {
                    needToApear = true;
                    timerToApearDisapear = 0f;

                    if(!shadowObj.activeInHierarchy)
                    {
                        shadowObj.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lets other objects remove the live ball. dyesTurnedOn is left as it is, so the next tap's
    /// MouseDown clears it and the delayed spawn still creates a ball.
    /// </summary>
    public void TellToDie()
    {
        if (dyeBallInstance != null)
        {
            dyeBallInstance.gameObject.GetComponent<SkinDye>().Die();
            dyeBallInstance = null;
        }
    }

    public void DoAnimation()
    {
        if(needToClose)
        {
            // The lid moves at topMoveSpeed units per second and stops once within 0.1 units of
            // its target; opening waits until closing is done.
            if (Vector3.Distance(topObject.transform.localPosition, closedPosition) > 0.1f)
            {
                topObject.transform.localPosition = Vector3.MoveTowards(topObject.transform.localPosition, closedPosition, topMoveSpeed * Time.deltaTime);
            }
            else
            {
                needToClose = false;
            }
        }
        else if(needToOpen)
        {
            if (Vector3.Distance(topObject.transform.localPosition, openedPosition) > 0.1f)
            {
                topObject.transform.localPosition = Vector3.MoveTowards(topObject.transform.localPosition, openedPosition, topMoveSpeed * Time.deltaTime);
            }
            else
            {
                needToOpen = false;
            }
        }
    }
}
