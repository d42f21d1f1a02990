// The start: the host's part that Unity's player would do. It builds a camera, MultiTouch and a few
// objects as a scene would hold them, puts a finger on the screen, steps frames and prints what the
// game did.
using System;
using UnityEngine;

class Program
{
    static void Main()
    {
        StandIn.Reset();
        StandIn.SetScreen(1024, 768);
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>().orthographicSize = 5;
        new GameObject("MultiTouch").AddComponent<MultiTouch>();

        // A touchable star: a finger on it is traced by MultiTouch to its Touch, and it blinks.
        var star = new GameObject("Star") { layer = LayerMask.NameToLayer("Touch") };
        star.transform.position = new Vector3(2, 1, 0);
        star.AddComponent<BoxCollider2D>();
        star.AddComponent<Touch>();
        var blink = star.AddComponent<StarBlink>();
        blink.needToRandomizePos = false;
        blink.minTimeRange = blink.maxTimeRange = 0.5f;
        blink.minimumScale = Vector3.zero;
        StandIn.Step();

        StandIn.Press(0, StandIn.ScreenOf(star.transform.position));
        StandIn.Step();
        var touch = star.GetComponent<Touch>();
        Console.WriteLine($"finger 0 down on the star: its Touch is held by finger {touch.CurrentTouch}");
        StandIn.Release(0);
        StandIn.Step();
        Console.WriteLine($"finger 0 up: held by {touch.CurrentTouch}");
        StandIn.Run(2.8f);
        Console.WriteLine($"after {Time.time:F1} s the star has blinked and is shrinking back: scale {star.transform.localScale}");
    }
}
