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
        StandIn.Run(2.5f);
        Console.WriteLine($"after {Time.time:F1} s the star has blinked and is shrinking back: scale {star.transform.localScale}");

        // The character reacts to a touch: its trousers make it angry, and it says so after the
        // clip's delay.
        var voice = new GameObject("AudioPlayer").AddComponent<AudioPlayer>();
        var sounds = new GameObject("CharacterSounds").AddComponent<CharacterSounds>();
        sounds.angry = new[] { new AudioClip("angry voice", 1f) };
        sounds.angryDelay = new[] { 0.3f };
        var boy = new GameObject("Boy");
        boy.AddComponent<Animator>().Play("IdleAnimations");
        boy.AddComponent<CharacterAnimationManager>().newSounds = true;
        var trousers = new GameObject("Trousers") { layer = LayerMask.NameToLayer("Touch") };
        trousers.transform.position = new Vector3(-2, -2, 0);
        trousers.AddComponent<BoxCollider2D>();
        trousers.AddComponent<Touch>();
        trousers.AddComponent<Trousers>();
        StandIn.Step();
        StandIn.Press(1, StandIn.ScreenOf(trousers.transform.position));
        StandIn.Step();
        StandIn.Release(1);
        Console.WriteLine($"finger 1 on the trousers: the boy plays \"{boy.GetComponent<Animator>().history[^1]}\", voice playing: {voice.IsPlayingVoise()}");
        StandIn.Run(0.4f);
        Console.WriteLine($"0.4 s later he says \"{voice.voicePlayer.clip.name}\", voice playing: {voice.IsPlayingVoise()}");
    }
}
