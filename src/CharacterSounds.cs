/*
 * Holds audio clip arrays and float delay arrays set in the inspector, grouped by character
 * reaction, and publishes the component through a static instance.
 */
using UnityEngine;

public class CharacterSounds : MonoBehaviour
{
    /// <summary>
    /// This stays null until Start runs, so components that read it earlier may see null.
    /// </summary>
    public static CharacterSounds instance;

	public float[] idleDelay;
	public AudioClip[] idle02;
	public float[] idle2Delay;
	public float[] idle3Delay;
	
	public AudioClip[] smile;
	public float[] smileDelay;

	public AudioClip[] thankYou;
	public float[] thankYouDelay;

	public AudioClip[] laugh;
	public float[] laughDelay;
	public AudioClip[] amazed;
	public float[] amazedDelay;
	public AudioClip[] amazed2;
	public float[] amazed2Delay;

	public AudioClip[] angry;
	public float[] angryDelay;

	public AudioClip[] shaking;
	public float[] shakeDelay;

	public AudioClip[] windBlowIntoFace;
	public float[] windDelay;

	public AudioClip[] blowBubbles;
	public float[] blowDelay;

	public AudioClip[] teethBrushing;
	public float[] teethDelay;

	public AudioClip[] blindedNMouthShuted;
	public float[] blindedDelay;

	public AudioClip[] blindedNMouthShutedStrong;
	public float[] blindedStrongDelay;
	
	public AudioClip[] smelling;
	public float[] smellDelay;

	public AudioClip[] shitting;
	public float[] shitDelay;

	public AudioClip[] pee;
	public float[] peeDelay;
	
	public AudioClip[] noseRun;

	public AudioClip[] choosingDress;

	public AudioClip[] wellDone;

	public AudioClip[] dogTongue;
	public float[] dogTongueDelay;
	
	public AudioClip[] miau;
	public float[] miauDelay;

	void Start()
    {
        instance = this;
    }

	/// <summary>
	/// The equality check keeps a newer instance registered when an older one is destroyed.
	/// </summary>
	void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
