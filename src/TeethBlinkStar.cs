/*
 * Pops a spinning star in and out, then hides it again. OnEnable collapses the scale and starts
 * the Blink coroutine. Blink waits, grows the star with a HOTween tween and plays the blink clip,
 * then shrinks it and deactivates the object. Re-enabling the object starts the whole cycle again.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class TeethBlinkStar : MonoBehaviour
{
    public AudioClip teethBlink;

    public float delayStartAfter;

    public float timeToScaleUp;
    public Vector3 maximumScale;
    public float timeToShow;
    public float timeToScaleDown;
    public Vector3 minimumScale;
    /// <summary>
    /// Degrees per second around the z axis, scaled by Time.deltaTime in Update; for example, 4
    /// gives one full turn every 90 seconds.
    /// </summary>
    public float rotationSpeed = 4;

    void Start()
    {

    }

    void Update()
    {
        gameObject.transform.Rotate(new Vector3(0, 0, rotationSpeed * Time.deltaTime));
    }

    void OnEnable()
    {
        // Only x and y start at zero, so the star stays invisible until the scale-up tween begins.
        gameObject.transform.localScale = new Vector3(0, 0, 1);
        StartCoroutine(Blink());
    }

    IEnumerator Blink()
    {
        // Delay
        yield return new WaitForSeconds(delayStartAfter);

        // Tween (SCALE UP)
        HOTween.To(transform, timeToScaleUp, new TweenParms().Prop("localScale", maximumScale).Ease(EaseType.EaseOutBack));

        // The second wait covers the grow as well as the display time, because HOTween.To returns
        // at once instead of waiting for the tween.
        if (AudioPlayer.instance != null && teethBlink != null)
        {
            AudioPlayer.instance.PlayOneShot(teethBlink, 0f);
        }

        // Delay
        yield return new WaitForSeconds(timeToScaleUp + timeToShow);

        // Tween (SCALE DOWN)
        HOTween.To(transform, timeToScaleDown, new TweenParms().Prop("localScale", minimumScale).Ease(EaseType.EaseOutBack));

        // Delay
        yield return new WaitForSeconds(timeToScaleDown);

        // Disable
        gameObject.SetActive(false);

    }
}
