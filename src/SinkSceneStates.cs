/*
 * Holds the sink scene's task flags in a singleton that other objects set. Update readies the exit
 * one second after all nine flags are true and nothing is being touched. Once both hands are
 * washed, it plays a thank animation a single time.
 */
using System.Collections;
using UnityEngine;

public class SinkSceneStates : MonoBehaviour
{
    public static SinkSceneStates instance;

    public bool washedHandLeft;

    public bool washedHandRight;

    public bool washedTeeths;

    public bool washedFace;

    public bool scissors;

    public bool comb;

    public bool nose;

    public bool noTissue;

    public bool noWool;

    /// <summary>
    /// Set even when no ExitButton exists, so the completion check acts at most once either way.
    /// </summary>
    private bool endStateChanged;

    private bool washingComplete;

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    private void Start()
    {
    }

    private void OnDestroy()
    {
        // Clears the static reference only if it still points here, so a newer instance's
        // registration survives.
        if (instance == this)
        {
            instance = null;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (washedHandLeft && washedHandRight && washedTeeths && washedFace && scissors && comb && nose && noTissue && noWool && !endStateChanged && (InAirChecker.instance == null || !InAirChecker.instance.isTouchingSomethingNow))
        {
            if (ExitButton.instance != null)
            {
                StartCoroutine(ReadyToExitAfter(1f));
            }
            else
            {
                Debug.LogWarning("No End Sound");
            }

            endStateChanged = true;
        }

        if (!washingComplete)
        {
            if (washedHandLeft && washedHandRight)
            {
                washingComplete = true;
                if (CharacterAnimationManager.instance != null)
                {
                    CharacterAnimationManager.instance.MakeThank(0.2f, true);
                }
            }
        }
    }

    private IEnumerator ReadyToExitAfter(float time)
    {
        yield return new WaitForSeconds(time);

        ExitButton.instance.ReadyForExit();

        yield return null;
    }
}
