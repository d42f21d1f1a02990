using UnityEngine;

/// <summary>
/// Creates one render texture the size of the screen and makes this object's camera draw into it.
/// It is made in Awake, so View1RenderTextureApplier finds it in its Start.
/// </summary>
[RequireComponent(typeof(Camera))]
public class Create1ViewRenderTexture : MonoBehaviour
{
	public RenderTexture renderTexture;

	void Awake()
	{
		renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
		GetComponent<Camera>().targetTexture = renderTexture;
	}
}
