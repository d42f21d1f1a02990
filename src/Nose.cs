/*
 * Drives a nose that must be cleaned a set number of times. It starts dirty. SetCleanNose switches
 * the animator to Clean and counts the cleanings. Update turns it dirty again once, and reaching
 * howManyTimesToClean marks the nose task done in SinkSceneStates.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Nose : MonoBehaviour
{
    public bool isInUse;
    public Animator animator;

    /// <summary>
    /// Set the first time the Clean state is seen and never cleared, so the nose is made dirty
    /// again at most once.
    /// </summary>
    private bool secondTime;

    private int timesCleaned;
    public int howManyTimesToClean =2;

    // Use this for initialization
    private void Start()
    {
        SetDirtyNose();
    }

    // Update is called once per frame
    private void Update()
    {
        if(secondTime == false)
        {
            if(animator.GetCurrentAnimatorStateInfo(0).IsName("Clean") == true && timesCleaned < howManyTimesToClean)
            {
                secondTime = true;
                // With the default of 2, the first clean makes timesCleaned 1. That is below 2, so
                // the nose crossfades back to Dirty 3 seconds later. The second clean reaches 2
                // and completes the task.
                StartCoroutine(SetAfter(3f));
            }
        }
    }

    private IEnumerator SetAfter(float time)
    {
        yield return new WaitForSeconds(time);

        animator.CrossFade("Dirty", 0.2f);
        yield return null;
    }

    public void SetDirtyNose()
    {
        // Skips the crossfade when already in Dirty or DirtyEnd, so neither state is restarted.
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("DirtyEnd"))
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Dirty"))
            {
                animator.CrossFade("Dirty", 0.2f);
            }
        }
    }

    public void SetCleanNose()
    {
        if (AudioPlayer.instance != null)
        {
            if (CharacterSounds.instance != null)
            {
                if (CharacterSounds.instance.noseRun.Length > 0)
                {
                    int totalSounds = CharacterSounds.instance.noseRun.Length;
                    int possibleNoseSound = Random.Range(0, totalSounds);
                    AudioPlayer.instance.PlayForcedVoiceOneShot(CharacterSounds.instance.noseRun[possibleNoseSound]);
                    AudioPlayer.instance.voicePlayer.loop = false;
                }
            }
        }

        animator.CrossFade("Clean", 0.2f);
        timesCleaned ++;

        if(timesCleaned >= howManyTimesToClean)
        {
            if(SinkSceneStates.instance != null)
            {
            SinkSceneStates.instance.nose = true;
            }
        }
    }
}
