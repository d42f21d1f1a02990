using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The bath room, played by fingers and frames: the tap, the shower and the hair, the shampoo and its
/// foam, the sponge and the feet, the toys, and the way out.
/// </summary>
public class BathTests : SceneTest
{
    readonly AudioPlayer audio;
    readonly GameObject prefabs;

    public BathTests()
    {
        audio = new GameObject("AudioPlayer").AddComponent<AudioPlayer>();
        new GameObject("InAirChecker").AddComponent<InAirChecker>();
        // What the scene keeps as prefabs: inactive here, while their copies come out active.
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
    }

    GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        go.transform.parent = prefabs.transform;
        return go;
    }

    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.position = position;
        return go;
    }

    [Fact]
    public void TapOnTheBathTap_RunsWaterWithSoundRipplesAndBubbles_AnotherTapClosesIt()
    {
        var water = new GameObject("WaterAnimation");
        var bubbles = new GameObject("Bubbles");
        var generator = Child(water, "BubbleGenerator", new Vector3(0, -3, 0)).AddComponent<BubbleGenerator>();
        generator.bubblePrefab = Prefab("Bubble");
        generator.bubbleParent = bubbles;
        var ripple = Prefab("Ripple");
        ripple.AddComponent<SpriteRenderer>();
        var top = new GameObject("TapTop");
        var tap = Touchable("Tap", new Vector3(3, 2, 0)).AddComponent<BathTap>();
        tap.waterRunning = new AudioClip("waterRunning", 2f);
        tap.waterAnimationObj = water;
        tap.sinkTapTop = top;
        tap.endPosition = new Vector3(0, 0.5f, 0);
        tap.endRotation = new Vector3(0, 0, 90);
        tap.ripplePrefab = ripple;
        tap.ripplePlace = new GameObject("RipplePlace");
        tap.timeToNextWave = 0.3f;
        tap.rippleSortingOrder = 7;
        StandIn.Step();
        Assert.False(water.activeSelf);

        StandIn.Tap(tap.transform.position);
        StandIn.Run(1f);
        Assert.True(tap.opened);
        Assert.True(water.activeSelf);
        Assert.Same(tap.waterRunning, audio.sfxLoopingPlayer2.clip);
        Assert.True(audio.sfxLoopingPlayer2.isPlaying);
        Assert.Equal(90f, top.transform.eulerAngles.z, 1);
        var ripples = Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == "Ripple(Clone)").ToList();
        Assert.InRange(ripples.Count, 3, 4);
        Assert.All(ripples, r => Assert.Equal(7, r.sortingOrder));
        int bubbleCount = bubbles.transform.childCount;
        Assert.InRange(bubbleCount, 4, 6);

        StandIn.Tap(tap.transform.position);
        StandIn.Run(1f);
        Assert.False(tap.opened);
        Assert.False(water.activeSelf);
        Assert.False(audio.sfxLoopingPlayer2.isPlaying);
        Assert.Equal(0f, top.transform.eulerAngles.z, 1);
        Assert.Equal(bubbleCount, bubbles.transform.childCount);
    }

    [Fact]
    public void Toy3DDroppedOverTheBath_FallsAndFloatsAtTheWaterLine()
    {
        var waterLine = new GameObject("Water");
        waterLine.transform.position = new Vector3(0, -1, 0);
        var go = new GameObject("Boat3D") { layer = LayerMask.NameToLayer("Touch") };
        go.transform.position = new Vector3(3, -2, 0);
        go.AddComponent<BoxCollider>();
        go.AddComponent<Touch>().isToy = true;
        go.AddComponent<Rigidbody>().drag = 3;
        var toy = go.AddComponent<Bath3DToy>();
        toy.waterObj = waterLine;
        toy.isOnMiddleOfTable = true;
        toy.force = 20;
        toy.forceMultiplUp = 1;
        toy.forceMultiplDown = 0.5f;
        toy.inAirScale = new Vector3(1.2f, 1.2f, 1.2f);
        toy.minLandingY = -1.5f;
        toy.maxLandingY = -0.8f;
        StandIn.Run(0.5f);
        // Resting below the water line before any release, it is still on its shelf.
        Assert.False(toy.inWater);

        StandIn.Drag(go.transform.position, new Vector3(0, 2, 0));
        StandIn.Run(4f);
        Assert.True(toy.inWater);
        Assert.Equal(15, go.layer);
        Assert.InRange(go.transform.position.y, -1.6f, -0.4f);
        Assert.Equal(Vector3.one, go.transform.localScale);
    }

    [Fact]
    public void ExitBecomesReady_OnceTheFlagsAreSet_AndNoFingerIsDown()
    {
        var states = new GameObject("BathStates").AddComponent<BathStates>();
        var exit = new GameObject("Exit").AddComponent<ExitButton>();
        exit.endSound = new AudioClip("end", 1f);
        StandIn.Step();
        states.hairWet = states.hairClean = true;
        StandIn.Run(2f);
        Assert.False(exit.readyForExit);

        states.legsClean = true;
        StandIn.Press(0, StandIn.ScreenOf(new Vector3(-4, 3, 0)));
        StandIn.Run(2f);
        Assert.False(exit.readyForExit);

        StandIn.Release(0);
        StandIn.Run(1.5f);
        Assert.True(exit.readyForExit);
        Assert.True(exit.gameObject.activeSelf);
        Assert.Contains(AudioSource.played, p => p.clip == exit.endSound);
    }
}
