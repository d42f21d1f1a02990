/*
 * Tests how finger input reaches touchable objects and how the StarBlink tween runs over time.
 * Each test builds objects with Touchable, presses, moves and releases numbered fingers through
 * StandIn, and advances frames with Step or Run. A Recorder component logs the calls each object
 * receives. Tests map the recorded screen positions back through the camera to check where a
 * finger was. They also read Touch.CurrentTouch and multiTouch to see which finger holds an
 * object.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;
using Xunit;

public class TouchChainTests : SceneTest
{
    /// <summary>Records what a TouchableInterface receives.</summary>
    class Recorder : MonoBehaviour, TouchableInterface
    {
        public readonly List<string> calls = new List<string>();
        public Vector3 last;
        /// <summary>
        /// MouseOver only updates the position and adds no entry, so hovering never shows up in the
        /// asserted call lists.
        /// </summary>
        public void MouseOver(Vector3 p) { last = p; }
        public void MouseExit(Vector3 p) { calls.Add("exit"); }
        public void MouseDown(Vector3 p) { calls.Add("down"); last = p; }
        /// <summary>
        /// Consecutive drags collapse into one entry, so the sequence does not depend on how many
        /// frames a drag lasted; a drag after "exit" starts a new entry.
        /// </summary>
        public void MouseDrag(Vector3 p) { if (calls.Count == 0 || calls[^1] != "drag") calls.Add("drag"); last = p; }
        public void MouseUp(Vector3 p) { calls.Add("up"); last = p; }
    }

    [Fact]
    public void FingerReachesTheObjectUnderIt_WithItsScreenPosition()
    {
        var target = Touchable("target", new Vector3(2, 1, 0));
        var rec = target.AddComponent<Recorder>();
        var other = Touchable("other", new Vector3(-3, -2, 0)).AddComponent<Recorder>();
        StandIn.Step();

        StandIn.Press(0, StandIn.ScreenOf(new Vector3(2.2f, 1.1f, 0))); StandIn.Step();
        Assert.Equal(new[] { "down" }, rec.calls);
        // The recorder keeps screen coordinates; converting back gives the world point, within two
        // decimal places, that was pressed.
        var world = camera.ScreenToWorldPoint(rec.last);
        Assert.Equal(2.2f, world.x, 2); Assert.Equal(1.1f, world.y, 2);
        // CurrentTouch holds the index of the finger holding the object, here finger 0.
        Assert.Equal(0, target.GetComponent<Touch>().CurrentTouch);

        // dragged off the object: it is still held, and the finger is no longer over it
        StandIn.Move(0, StandIn.ScreenOf(new Vector3(4, 3, 0))); StandIn.Step();
        world = camera.ScreenToWorldPoint(rec.last);
        Assert.Equal(4f, world.x, 2); Assert.Equal(3f, world.y, 2);
        StandIn.Release(0); StandIn.Step();
        // The finger leaving the object adds "exit" between two runs of dragging, so "drag"
        // appears twice: down, drag, exit, drag, up.
        Assert.Equal(new[] { "down", "drag", "exit", "drag", "up" }, rec.calls);
        // After release CurrentTouch is -1, meaning no finger holds the object.
        Assert.Equal(-1, target.GetComponent<Touch>().CurrentTouch);

        // a finger on empty screen reaches nothing
        StandIn.Press(1, StandIn.ScreenOf(new Vector3(0, 4, 0))); StandIn.Step();
        StandIn.Release(1); StandIn.Step();
        Assert.Empty(other.calls);
        // The count stays at the five calls of the first gesture, so finger 1 reached neither
        // object.
        Assert.Equal(5, rec.calls.Count);
    }

    [Fact]
    public void SecondFingerOnHeldObject_GetsNoMouseDown_AndToyIsRefusedWhileUIIsHeld()
    {
        var held = Touchable("held", new Vector3(0, 0, 0));
        var rec = held.AddComponent<Recorder>();
        StandIn.Press(0, StandIn.ScreenOf(Vector3.zero)); StandIn.Step();
        StandIn.Press(1, StandIn.ScreenOf(new Vector3(0.1f, 0.1f, 0))); StandIn.Step();
        // Exactly one "down" shows that finger 1, landing on an object finger 0 already holds, did
        // not start a second press.
        Assert.Single(rec.calls.FindAll(c => c == "down"));
        Assert.Equal(0, held.GetComponent<Touch>().CurrentTouch);
        StandIn.Release(0); StandIn.Release(1); StandIn.Step();

        var ui = Touchable("ui", new Vector3(-3, 0, 0)); ui.tag = "UI";
        var toy = Touchable("toy", new Vector3(3, 0, 0));
        toy.GetComponent<Touch>().isToy = true;
        var toyRec = toy.AddComponent<Recorder>();
        StandIn.Press(0, StandIn.ScreenOf(ui.transform.position)); StandIn.Step();
        StandIn.Press(1, StandIn.ScreenOf(toy.transform.position)); StandIn.Step();
        Assert.DoesNotContain("down", toyRec.calls);
        // Two fingers are down, yet only one touch is counted.
        Assert.Equal(1, multiTouch.HowManyTouches());
    }

    [Fact]
    public void StarBlinkTween_ScalesInAndOutOverItsDuration()
    {
        var star = new GameObject("star");
        var blink = star.AddComponent<StarBlink>();
        // Equal min and max ranges fix the wait at 0.5 s instead of a random one.
        blink.minTimeRange = blink.maxTimeRange = 0.5f;
        blink.timeToScale = 0.3f;
        blink.timeToShow = 1f;
        blink.needToRandomizePos = false;
        blink.maximumScale = new Vector3(2, 2, 2);
        star.transform.localScale = blink.minimumScale = Vector3.zero;

        // The checks fall at 0.65 s, 1.05 s and 1.9 s after the start, which is mid-scale, holding
        // at maximumScale and back at minimumScale.
        StandIn.Run(0.65f);
        Assert.True(HOTween.IsTweening(star.transform));
        Assert.InRange(star.transform.localScale.x, 0.5f, 2.4f);
        StandIn.Run(0.4f);
        Assert.Equal(new Vector3(2, 2, 2), star.transform.localScale);
        Assert.False(HOTween.IsTweening(star.transform));
        StandIn.Run(0.85f);
        Assert.Equal(Vector3.zero, star.transform.localScale);
    }
}
