/*
 * Builds the mirror quad in Awake. The quad is a square whose side is twice the assigned camera's
 * orthographicSize, centred on this object. The component adds a MeshRenderer and a MeshFilter,
 * puts the mesh into the filter and the given material onto the renderer.
 */
using UnityEngine;

public class OffScreenMirrorCreator : MonoBehaviour {

	public Mesh mirrorMesh;
	MeshFilter mirrorMeshFilter;
	public Material offScreenMirrorMaterial;
	public GameObject cameraObj;
	Camera offScreenCamera;

	void Awake(){
		offScreenCamera = cameraObj.GetComponent<Camera> ();
		// The side is the camera's full orthographic height: a size of 5 gives a 10 by 10 quad.
		mirrorMesh = CreatePlane(new Vector3(0f, offScreenCamera.orthographicSize*2), new Vector3(offScreenCamera.orthographicSize*2, 0f, 0f), 
			new Rect(0f, 0f, 1f, 1f), Color.white);
		MeshRenderer meshRenderer = this.gameObject.AddComponent<MeshRenderer> ();
		MeshFilter meshFilter = this.gameObject.AddComponent<MeshFilter> ();
		meshFilter.mesh = mirrorMesh;
		meshRenderer.material = offScreenMirrorMaterial;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Vertices go top-left, top-right, bottom-left, bottom-right, each offset by half of up and
	/// half of right. The UVs follow the same corners, so the top of uvRect lands on the up edge.
	/// </summary>
	public Mesh CreatePlane(Vector3 up, Vector3 right, Rect uvRect, Color color)
	{
		var mesh = new Mesh();
		var vertices = new Vector3[] {
			up*0.5f - right*0.5f,
			up*0.5f + right*0.5f,
			-up*0.5f - right*0.5f,
			-up*0.5f + right*0.5f
		};
		var uv = new Vector2[] {
			new Vector2(uvRect.x, uvRect.y + uvRect.height),
			new Vector2(uvRect.x + uvRect.width, uvRect.y + uvRect.height),
			new Vector2(uvRect.x, uvRect.y),
			new Vector2(uvRect.x + uvRect.width, uvRect.y)
		};
		var colors = new Color[] {
			color, color, color, color
		};
		// Two triangles share the 0 to 3 diagonal and cover the whole quad.
		var triangles = new int[] { 0, 1, 3, 0, 3, 2 };
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.colors = colors;
		mesh.SetTriangles(triangles, 0);
		return mesh;
	}
}
