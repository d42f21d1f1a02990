/*
 * Watches for the end of the ironing round. Each frame it counts DressMovers sitting in the
 * dresser; once clothesToBeIroned of them are there and nothing is being touched, it waits 1.5 s.
 * It then asks for the clothes to be reset and readies the exit button. Three seconds later the
 * flags and the bin's outside count go back to zero, so the round can be detected again.
 */
using System.Collections;
using UnityEngine;

public class IroningSceneStates : MonoBehaviour
{
    public static IroningSceneStates instance;
    public DressMover[] allClothesDressMovers;
    public BinForIrroning binForIroning;
    public bool allClothesIroned;
    public bool exitStateChanged;
    public int clothesToBeIroned = 5;

    void Start()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    void Update()
    {
        CheckAllClothes();
        // InAirChecker.instance is read without a null check once all clothes count as ironed;
        // exitStateChanged keeps the end sequence to a single start.
        if (allClothesIroned && !exitStateChanged && !InAirChecker.instance.isTouchingSomethingNow)
        {
            exitStateChanged = true;
            StartCoroutine(EndState(1.5f));
        }
    }

    IEnumerator EndState(float time)
    {
        yield return new WaitForSeconds(time);

        StartCoroutine(RestartClothes(3f));

        if (ClotheStateReset.instance != null)
        {
            ClotheStateReset.instance.Create();
        }
        if (ExitButton.instance != null)
        {
            ExitButton.instance.ReadyForExit();
        }
        else
        {
            Debug.LogWarning("No End Sound");
        }
        yield return null;
    }

    void CheckAllClothes()
    {
        if (!allClothesIroned)
        {
            int allCount = 0;
            foreach (DressMover movers in allClothesDressMovers)
            {
                if (movers != null && movers.isInDresser)
                {
                    allCount++;
                }
            }
            // Example: with 7 movers and the default of 5, five in the dresser is enough; null
            // entries are skipped.
            if (allCount >= clothesToBeIroned)
            {
                allClothesIroned = true;
            } else
            {
                allClothesIroned = false;
            }
        }
    }

    IEnumerator RestartClothes(float time)
    {
        yield return new WaitForSeconds(time);
        allClothesIroned = false;
        exitStateChanged = false;
        binForIroning.howManyOutside = 0;
        yield return null;
    }
}
