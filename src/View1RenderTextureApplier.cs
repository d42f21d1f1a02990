/*
 * On Start, puts the creator's render texture into the material's _MainTex, if both are assigned.
 */
using UnityEngine;

public class View1RenderTextureApplier : MonoBehaviour {

	public Create1ViewRenderTexture renderTextureCreator; 
	public Material renderTexMaterial;
	void Start(){
		if (renderTextureCreator != null && renderTexMaterial!=null) {
			renderTexMaterial.SetTexture ("_MainTex", renderTextureCreator.renderTexture);
		}
	}
}
