using UnityEngine;
using Xunit;

// The engine stand-in is one global world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part that a scene would hold: a fresh world with the main camera and MultiTouch, and
/// small builders for touchable objects. Every test class derives from it.
/// </summary>
public abstract class SceneTest
{
    protected readonly Camera camera;
    protected readonly MultiTouch multiTouch;

    protected SceneTest()
    {
        StandIn.Reset();
        StandIn.SetScreen(1024, 768);
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 0, -10);
        camera = cam.AddComponent<Camera>();
        camera.orthographicSize = 5;
        multiTouch = new GameObject("MultiTouch").AddComponent<MultiTouch>();
    }

    /// <summary>An object on layer "Touch" with a Touch and a box collider of the given size.</summary>
    protected static GameObject Touchable(string name, Vector3 position, float size = 1f)
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer("Touch") };
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
        go.AddComponent<Touch>();
        return go;
    }
}
