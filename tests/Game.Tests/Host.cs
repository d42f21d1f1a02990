using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one global world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part that a scene would hold: a fresh world with the main camera and MultiTouch, and
/// small builders for touchable objects. Every test class derives from it. Each test is a fresh
/// install: its own data folder (PlayerPrefs, saved files), and the game's servers are the server
/// stand-in on 127.0.0.1, so no request leaves the machine.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly Camera camera;
    protected readonly MultiTouch multiTouch;
    readonly string install = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        Application.persistentDataPath = install;
        ServerStandIn.Start();
        StandIn.Reset();
        StandIn.SetScreen(1024, 768);
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 0, -10);
        camera = cam.AddComponent<Camera>();
        camera.orthographicSize = 5;
        multiTouch = new GameObject("MultiTouch").AddComponent<MultiTouch>();
    }

    public virtual void Dispose()
    {
        StandIn.Reset();
        if (Directory.Exists(install)) Directory.Delete(install, true);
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
