/*
 * Controls the sink tap. Each press toggles it, and HOTween moves the handle top between two
 * poses. While open, the water rises each frame toward maxYWaterPos, the stream and looping water
 * sound run, and ripples spawn as a mirror timer builds. While closed, the water drops, the stream
 * and sound stop, and the timer drains. When the timer reaches timeToMirrorEffect, the mirror
 * object is shown and the timer restarts. A static instance lets soaps close the tap.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class SinkTap : MonoBehaviour, TouchableInterface
{
    public static SinkTap instance;

    public AudioClip waterRunning;

    public GameObject waterStreamObj;
    public GameObject waterInTheSink;
    public float waterMoveSpeed = 0.09f;
    public bool opened;
    public GameObject mirrorObj;
    /// <summary>
    /// Y limits for the water; Start combines them with the water's starting X and Z, so the water
    /// moves only vertically.
    /// </summary>
    public float maxYWaterPos;
    public float minYWaterPos;
    private Vector3 maxWaterPos; //max water pos in sink

    private Vector3 minWaterPos; //min water pos in sink

    public GameObject ripplePrefab; //static ripple effect object

    public GameObject ripplePlace; //ripple effect

    public int rippleSortingOrder;
    public float rippleScale;
    private float waveTimer; //timer to generate ripples

    public float timeToNextWave; //beetween ripples timer

    /// <summary>
    /// Climbs while the tap is open and falls toward 0 while it is closed. Reaching
    /// timeToMirrorEffect shows the mirror.
    /// </summary>
    public float mirrorEffectTimer;
    public float timeToMirrorEffect = 6;
    /// <summary>
    /// True on the frame TurnOnMirror fires; the next MirrorTimer call then skips ripples and timer
    /// changes once.
    /// </summary>
    private bool mirrorEffect;

    public GameObject sinkTapTop;

    public Vector3 startPosition;
    public Vector3 startRotation;

    public Vector3 endPosition;
    public Vector3 endRotation;

    public float duration = 0.3f;

    public void MouseOver(Vector3 InputPosition)
    {
        //Nothing
    }

    public void MouseExit(Vector3 InputPosition)
    {
        //Nothing
    }

    // Use this for initialization
    private void Start()
    {
        instance = this;

        if (waterRunning == null)
        {
            Debug.LogWarning("No Sound");
        }

        maxWaterPos = new Vector3(waterInTheSink.transform.position.x, maxYWaterPos, waterInTheSink.transform.position.z);
        minWaterPos = new Vector3(waterInTheSink.transform.position.x, minYWaterPos, waterInTheSink.transform.position.z);
        waterStreamObj.SetActive(false);
        // These changes apply to the prefab object itself, so every ripple instantiated afterwards
        // inherits this sorting order and scale.
        ripplePrefab.GetComponent<SpriteRenderer>().sortingOrder = rippleSortingOrder;
        ripplePrefab.transform.localScale = new Vector3(rippleScale, rippleScale, 1);
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void OnEnable()
    {
        // The first enable tweens the handle to its closed pose. Later enables only clear the flag
        // and leave the handle where it was.
        if (firstEnable)
        {
            firstEnable = false;
            Close();
        }
        else
            opened = false;
    }
    // Update is called once per frame
    private void Update()
    {
       
        MirrorTimer();
        TurnOnMirror();

    }
    private bool firstEnable=true;
    private void MirrorTimer()
    {
        if (opened)
        {
            // MoveTowards caps each step at waterMoveSpeed × deltaTime. With 0.09 at 60 fps that
            // is 0.0015 units a frame, so a 0.3 unit rise takes about 3.3 s.
            waterInTheSink.transform.position = Vector3.MoveTowards(waterInTheSink.transform.position, maxWaterPos, waterMoveSpeed * Time.deltaTime);

            waterStreamObj.SetActive(true);

            //start to generate ripples
            if (mirrorEffectTimer < timeToMirrorEffect)
            {
                if (!mirrorEffect)
                {
                    GenerateWaterRipples();
                    mirrorEffectTimer += Time.deltaTime;
                }
            }

            //sound loop start
            if (AudioPlayer.instance != null)
            {
                if (waterRunning != null)
                {
                    // Comparing clips starts the loop once rather than every frame.
                    if (AudioPlayer.instance.sfxLoopingPlayer2.clip != waterRunning)
                    {
                        AudioPlayer.instance.PlaySfxLoop2(waterRunning);
                        AudioPlayer.instance.sfxLoopingPlayer2.loop = true;
                    }
                }
            }
            //sound loop end
        }
        else
        {
            waterInTheSink.transform.position = Vector3.MoveTowards(waterInTheSink.transform.position, minWaterPos, waterMoveSpeed * Time.deltaTime);

            waterStreamObj.SetActive(false);

            if (mirrorEffectTimer > 0)
            {
                if (!mirrorEffect)
                {

                    mirrorEffectTimer -= Time.deltaTime;
                }
            }

            //sound loop stop
            if (AudioPlayer.instance != null)
            {
                if (waterRunning != null)
                {
                    // Stops only if the water clip is the one looping, leaving any other clip on
                    // that player alone.
                    if (AudioPlayer.instance.sfxLoopingPlayer2.clip == waterRunning)
                    {
                        AudioPlayer.instance.StopPlayingSfxLoop2();
                        AudioPlayer.instance.sfxLoopingPlayer2.loop = false;
                    }
                }
            }
            //sound loop end
        }
    }

    private void TurnOnMirror()
    {
        if (mirrorObj != null)
        {
            if (mirrorEffectTimer >= timeToMirrorEffect)
            {
                mirrorEffect = true;

                // Resets the mirror's own timer before showing it.
                mirrorObj.GetComponent<CleanMirror>().timerToShowMirror = 0;

                mirrorObj.SetActive(true);

                // Restarting at 0 means the tap must run another timeToMirrorEffect seconds (6 by
                // default) to trigger the mirror again.
                mirrorEffectTimer = 0;
            }
            else
            {
                mirrorEffect = false;
            }
        }
    }

    public void MouseDown(UnityEngine.Vector3 inputPosition)
    {
        if (opened)
        {
            Close();
        }
        else
        {
            Open();
        }
    }

    public void MouseDrag(UnityEngine.Vector3 inputPosition)
    {
        //Nothing
    }

    public void MouseUp(UnityEngine.Vector3 inputPosition)
    {
        //Nothing
    }

    public void Open()
    {
        // Tweens over duration seconds, but opened flips immediately, so the water starts before
        // the handle finishes moving.
        HOTween.To(
              sinkTapTop.transform, duration, new TweenParms()
              .Prop("position", endPosition)
              .Prop("rotation", endRotation)
              .Ease(EaseType.EaseInStrong));
        opened = true;
    }

    public void Close()
    {
        HOTween.To(
            sinkTapTop.transform, duration, new TweenParms()
            .Prop("position", startPosition)
            .Prop("rotation", startRotation)
            .Ease(EaseType.EaseInStrong));
        opened = false;
    }

    private void GenerateWaterRipples()
    {
        waveTimer += Time.deltaTime;

        // Spawns a ripple under ripplePlace each time the timer passes timeToNextWave; 0.5 s gives
        // about two ripples a second while open.
        if (waveTimer > timeToNextWave)
        {
            // This local variable shadows the static instance field, which stays unchanged.
            GameObject instance = Instantiate(ripplePrefab, ripplePlace.transform.position, ripplePlace.transform.rotation);
            instance.transform.parent = ripplePlace.transform;
            waveTimer = 0;
        }
    }
}
