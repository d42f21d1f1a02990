/*
 * Scrolls the shared material's alpha texture sideways at flowSpeed, wrapping the offset past 60.
 */
using UnityEngine;

public class BathMaskMover : MonoBehaviour {
	
	float timer=0.0f;
	public float flowSpeed;
	
	// Update is called once per frame
	void Update ()
	{
		timer+=flowSpeed*Time.deltaTime;
		GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_AlphaTex", new Vector2( timer, 0));
		if (timer>60.0f)
		{
			timer=timer%60.0f;
		}
	}
	
}
