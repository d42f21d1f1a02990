/*
 * Sets up an off-screen camera that feeds its renders back into a mirror quad. Start shows
 * primaryAlphaObj and hides the mirror quad, which carries firstTexture. On the second Update, the
 * mirror quad switches to mirrorRenderTexture and becomes visible, primaryAlphaObj is hidden, and
 * the camera targets the secondary texture. From then on, the render callbacks cycle through
 * renderTextures. SetNewMirrorEfect puts the mirror back to its starting look for the next Update
 * to swap again.
 */
using UnityEngine;

public class OffSceenCamera : MonoBehaviour {

	public Texture firstTexture;
	public GameObject primaryAlphaObj;
	public GameObject offScreenMirrorObj;
	public RenderTexture mirrorRenderTexture;
	public RenderTexture secondaryMirrorRenderTexture;
	Material mirrorMaterial;
	bool renderTextureSwapped = false;
	bool firstUpdate = true;
	Camera offScreenCamera;
	// Use this for initialization
	void Start () {
		mirrorMaterial = offScreenMirrorObj.GetComponent<Renderer>().material;
		offScreenCamera = this.GetComponent<Camera> ();
		offScreenMirrorObj.GetComponent<Renderer> ().material.SetTexture ("_MainTex", firstTexture);
		offScreenMirrorObj.GetComponent<Renderer> ().enabled = false;
		primaryAlphaObj.SetActive (true);
		// Widens x by the screen's aspect ratio. Height is left as it is.
		primaryAlphaObj.transform.localScale = new Vector2 (primaryAlphaObj.transform.localScale.x * Screen.width / Screen.height, primaryAlphaObj.transform.localScale.y);
		offScreen = offScreenMirrorObj.GetComponent<Renderer> ();
		// A square aspect matches the square quad built from orthographicSize.
		offScreenCamera.aspect = 1;
		mirrorRenderTexture.useMipMap = false;
		secondaryMirrorRenderTexture.useMipMap = false;
	}
	public void SetNewMirrorEfect(){
		offScreenMirrorObj.GetComponent<Renderer> ().material.SetTexture ("_MainTex", firstTexture);
		offScreenMirrorObj.GetComponent<Renderer> ().enabled = false;
		primaryAlphaObj.SetActive (true);
		renderTextureSwapped = false;
	}
	// Update is called once per frame
	void Update () {
		// The swap waits one frame after Start. Only that first frame is skipped, even after
		// SetNewMirrorEfect.
		if (firstUpdate) {
			firstUpdate = false;
		} else {
			if (!renderTextureSwapped) {
				renderTextureSwapped = true;
				mirrorMaterial.SetTexture ("_MainTex", mirrorRenderTexture);
				offScreenMirrorObj.GetComponent<Renderer>().enabled = true;
				primaryAlphaObj.SetActive(false);
				offScreenCamera.targetTexture = secondaryMirrorRenderTexture;
				startRendering = true;
			}
		}
	}
	public Renderer onScreen;
	Renderer offScreen;
	bool startRendering = false;
	public RenderTexture[] renderTextures;
	int curTextureID;
	/// <summary>
	/// Makes the current texture in the ring the active target before this camera renders.
	/// </summary>
	void OnPreRender() {
		if (startRendering) {
			RenderTexture.active = renderTextures [curTextureID];
		}
	}
	void OnPostRender()
	{
		if (startRendering) {
			RenderTexture.active = renderTextures [curTextureID];
			// After rendering, the same texture feeds the on-screen alpha and the mirror quad.
			// Then the index moves on and wraps to 0 at the end of the array.
			onScreen.material.SetTexture ("_AlphaTex", renderTextures [curTextureID]);
			offScreen.material.mainTexture = renderTextures [curTextureID];
			++curTextureID;
			if (curTextureID >= renderTextures.Length) {
				curTextureID = 0;
			}
		}
	}
}
