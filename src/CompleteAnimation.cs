/*
 * A one-at-a-time celebration effect: Animate turns on star particle emission and plays the
 * attached sound for 1.5 seconds. Start registers the static m_Instance, which callers use to
 * reach Animate; calls made while an effect runs are ignored.
 */
using System.Collections;
using UnityEngine;

public class CompleteAnimation : MonoBehaviour
{
    public static CompleteAnimation m_Instance;
    private bool m_IsAnimating = false;
    private ParticleSystem.EmissionModule m_ParticleEmision;
    private AudioSource m_Audio;

    void Start()
    {
        m_Instance = this;
        m_ParticleEmision = transform.Find("StarEffectEmitter").GetComponent<ParticleSystem>().emission;
        m_Audio = GetComponent<AudioSource> ();
    }

    public void Animate()
    {
        if (!m_IsAnimating)
        {
            StartCoroutine(AnimateCoroutine());
        }
    }

    IEnumerator AnimateCoroutine()
    {
        m_IsAnimating = true;
        m_ParticleEmision.enabled = true;
        m_Audio.Play ();
        yield return new WaitForSeconds(1.5f);
        m_ParticleEmision.enabled = false;
        m_IsAnimating = false;
    }
}
