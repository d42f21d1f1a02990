/*
 * Forwards a wipe to its hand, fading both visible and invisible dirt.
 */
using UnityEngine;

public class HandsDirtCollider : MonoBehaviour
{
    public SinkHandsCommon hands;

    public void FadeOutDirt()
    {
        hands.FadeOutDirt();
        hands.FadeOutInvisibleDirt();
    }
}
