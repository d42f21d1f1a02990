/*
 * A ripple effect that recycles itself: while RippleAnimation plays it sets State to 1, and once
 * that state ends it adds itself to UsedWater's list and deactivates. Re-enabling removes it from
 * the list and resets State to 0, except on the first enable, before Start fetches the animator.
 */
using UnityEngine;

public class ParticleSystemDestroyer : MonoBehaviour {

	private Animator animator;
	private bool firstAwake=true;
	// Use this for initialization
	void Start () {
		UsedWater.instance.notUsedWaterParticles.Remove(this.gameObject);
		animator = GetComponent<Animator>();
		animator.SetInteger("State", 0);
	}
	
	// Update is called once per frame
	void Update () {
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("RippleAnimation"))
		{
			animator.SetInteger("State",1);
		}
		else
		{
			UsedWater.instance.notUsedWaterParticles.Add(this.gameObject);
			gameObject.SetActive(false);
		}
	}

	void OnEnable()
	{
		UsedWater.instance.notUsedWaterParticles.Remove(this.gameObject);
		if (firstAwake)
		{
			firstAwake=false;
		}
		else
		{
			animator.SetInteger ("State",0);
		}
	}


}
