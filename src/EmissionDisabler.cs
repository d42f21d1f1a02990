using UnityEngine;

/// <summary>
/// Sits on a wet place (a hand) beside its dripping ParticleSystem. Each LowerEmission takes one
/// step of the starting emission rate away, so stepsToDry rubs leave it dry (no drops).
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class EmissionDisabler : MonoBehaviour
{
	public int stepsToDry = 5;
	private float startingEmissionRate;

	void Awake()
	{
		startingEmissionRate = GetComponent<ParticleSystem>().emissionRate;
	}

	public void LowerEmission()
	{
		ParticleSystem particles = GetComponent<ParticleSystem>();
		particles.emissionRate = Mathf.Max(0f, particles.emissionRate - startingEmissionRate / stepsToDry);
		if (particles.emissionRate <= 0f)
		{
			particles.enableEmission = false;
		}
	}
}
