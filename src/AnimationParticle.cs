/*
 * Emits particle bursts on demand, with continuous emission zeroed at start, and forwards sound
 * requests to the linked toy.
 */
using UnityEngine;

public class AnimationParticle : MonoBehaviour
{
    public ParticleSystem particle;
    public int particlesCount = 10;
    public Toy toyScript;

    void Start () {
		particle.emissionRate = 0;
	}

    public void MakeCloud()
    {
        particle.Emit(particlesCount);
    }

    public void PlaySoundNow()
    {
        toyScript.PlayNowSoundIfMain();
    }
}
