/*
 * Drives the bath room's components with simulated fingers and frames, then checks what each one
 * shows, plays and sets. The constructor creates one shared AudioPlayer, one InAirChecker and an
 * inactive holder for templates. Builder methods wire components and their public fields the way a
 * scene would, and each test then advances the scene through StandIn calls before asserting on
 * objects, sounds, animator history and BathStates flags. HoldAndMove and BackAndForth turn a path
 * into one press followed by one frame per point, so the number of points sets how long a rub or
 * sweep lasts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The bath room, played by fingers and frames: the tap, the shower and the hair, the shampoo and its
/// foam, the sponge and the feet, the toys, and the way out.
/// </summary>
public class BathTests : SceneTest
{
    /// <summary>
    /// Read back by the tests to check clips and playing state: the shower and sponge are expected
    /// on sfxLoopingPlayer, and the tap and the toy on sfxLoopingPlayer2.
    /// </summary>
    readonly AudioPlayer audio;
    /// <summary>
    /// An inactive parent makes every child inactive in the hierarchy, so components added to a
    /// template never wake or update while they sit under it.
    /// </summary>
    readonly GameObject prefabs;

    public BathTests()
    {
        audio = new GameObject("AudioPlayer").AddComponent<AudioPlayer>();
        new GameObject("InAirChecker").AddComponent<InAirChecker>();
        // What the scene keeps as prefabs: inactive here, while their copies come out active.
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
    }

    /// <summary>
    /// Parents the new object before the caller adds components, so those components stay dormant
    /// on the template from the start.
    /// </summary>
    GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        go.transform.parent = prefabs.transform;
        return go;
    }

    /// <summary>
    /// Position is set after parenting and through transform.position, so it is a world position,
    /// not an offset from the parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.position = position;
        return go;
    }

    /// <summary>The character: animator, animation manager and handler (with eyes), hair, creator.</summary>
    (Animator animator, CharacterHairMorpher hair) Character()
    {
        var go = new GameObject("Character");
        var animator = go.AddComponent<Animator>();
        go.AddComponent<CharacterAnimationManager>();
        var handler = go.AddComponent<CharacterAnimationHandler>();
        // The eyes and eyeballs share the same world positions; the eyeballs only differ by being
        // children of the eyes.
        handler.animator = animator;
        handler.leftEye = Child(go, "EyeL", new Vector3(-0.5f, 0.8f, 0));
        handler.rightEye = Child(go, "EyeR", new Vector3(0.5f, 0.8f, 0));
        handler.leftEyeBall = Child(handler.leftEye, "EyeBallL", new Vector3(-0.5f, 0.8f, 0));
        handler.rightEyeBall = Child(handler.rightEye, "EyeBallR", new Vector3(0.5f, 0.8f, 0));
        // Placed at y 1.5, the same height as the HairFoamPlace used in the shampoo tests.
        var hairPart = Child(go, "Hair", new Vector3(0, 1.5f, 0));
        hairPart.AddComponent<SkinnedMeshRenderer>();
        var hair = go.AddComponent<CharacterHairMorpher>();
        hair.hairParts = new[] { hairPart };
        // One speed multiplier per hair part, so this array is kept the same length as hairParts.
        hair.hairPartBrushSpeedMultipliers = new[] { 1f };
        // The creator lives on its own object and only receives the hair morpher here.
        new GameObject("CharacterCreator").AddComponent<CharacterCreator>().characterHairMorpher = hair;
        return (animator, hair);
    }

    /// <summary>The face's 3D collider, under the hair, which the shower's water hits.</summary>
    static GameObject Head()
    {
        var head = new GameObject("Head");
        // With centre y 0.85 and size 2 by 0.7, the box spans x -1 to 1 and y 0.5 to 1.2, so water
        // falling anywhere in that x range lands on it.
        head.transform.position = new Vector3(0, 0.85f, 0);
        head.AddComponent<BoxCollider>().size = new Vector3(2, 0.7f, 1);
        return head;
    }

    /// <summary>The hand shower with its water: particles falling straight down, hitting 3D colliders.</summary>
    (Shower shower, WaterParticleCollisionHandler water) ShowerOver(GameObject head, params FoamsOnBodyGenerator[] foamPlaces)
    {
        // The water child below starts 0.5 under the shower's grab point, so a finger at (0, 4)
        // puts the emitter at (0, 3.5), straight above the head.
        var shower = Touchable("Shower", new Vector3(-4, 3, 0)).AddComponent<Shower>();
        shower.showerRunning = new AudioClip("showerRunning", 2f);
        var water = Child(shower.gameObject, "Water", new Vector3(-4, 2.5f, 0));
        // Euler(90, 0, 0) turns the emitter's forward axis from +z to -y, which is what makes the
        // particles fall straight down.
        water.transform.rotation = Quaternion.Euler(90, 0, 0);
        var particles = water.AddComponent<ParticleSystem>();
        particles.collides2D = false;
        // Speed 8 and lifetime 1 let a particle travel about 8 units, far enough to reach the head
        // or a toy below; 30 are emitted per second.
        particles.startSpeed = 8;
        particles.startLifetime = 1;
        particles.emissionRate = 30;
        water.AddComponent<ParticleSystemRenderer>();
        shower.water = water;
        var handler = water.AddComponent<WaterParticleCollisionHandler>();
        handler.head = head;
        handler.shower = shower;
        handler.needToWashCount = 3;
        // Copied into a fresh list, so the caller's array and the handler's list are separate.
        handler.foamGenerationPlaces = new List<FoamsOnBodyGenerator>(foamPlaces);
        return (shower, handler);
    }

    /// <summary>A place on the body where shampoo makes foam; its foam falls when the water hits it.</summary>
    FoamsOnBodyGenerator FoamPlace(string name, Vector3 position, Vector2 size)
    {
        var place = new GameObject(name);
        place.transform.position = position;
        place.AddComponent<BoxCollider2D>().size = size;
        var generator = place.AddComponent<FoamsOnBodyGenerator>();
        // Each call makes its own Foam template, so two places in one test never share a prefab.
        var foam = Prefab("Foam");
        foam.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
        foam.AddComponent<Foams>();
        // The 3D trigger gives the foam a 0.6 footprint that the shower's 3D-colliding water can
        // hit, next to the foam's own 2D collider.
        var trigger = Child(foam, "Trigger", Vector3.zero);
        trigger.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 1);
        trigger.AddComponent<Foams3DTrigger>();
        generator.foamPrefab = foam;
        return generator;
    }

    /// <summary>A finger that takes hold at `from` and then goes through the points, one frame each.</summary>
    static void HoldAndMove(Vector3 from, params Vector3[] points)
    {
        // The first Step lets the press register before any move; the finger stays down at the
        // end, so releasing it is left to the caller.
        StandIn.Press(0, StandIn.ScreenOf(from)); StandIn.Step();
        foreach (var p in points) { StandIn.Move(0, StandIn.ScreenOf(p)); StandIn.Step(); }
    }

    /// <summary>Points going back and forth between a and b, `times` times, in steps of 0.1.</summary>
    static Vector3[] BackAndForth(Vector3 a, Vector3 b, int times)
    {
        var points = new List<Vector3>();
        // Max(1, ...) keeps the divisor in i / steps above zero when a equals b; a distance of 1.2
        // gives about 12 steps.
        int steps = Mathf.Max(1, (int)(Vector3.Distance(a, b) / 0.1f));
        // Even passes go from a to b and odd ones back; each pass includes both ends, so
        // consecutive passes repeat their shared point, and three passes of 12 steps give 39
        // points.
        for (int t = 0; t < times; t++)
            for (int i = 0; i <= steps; i++)
                points.Add(t % 2 == 0 ? Vector3.Lerp(a, b, i / (float)steps) : Vector3.Lerp(b, a, i / (float)steps));
        return points.ToArray();
    }

    static T Build<T>(GameObject go, System.Action<T> setUp) where T : Component
    {
        // Fields are set before Awake, as a scene's are.
        go.SetActive(false);
        var component = go.AddComponent<T>();
        setUp(component);
        // Reactivating runs Awake and OnEnable of the new component right here, with the fields
        // already assigned by setUp.
        go.SetActive(true);
        return component;
    }

    [Fact]
    public void TapOnTheBathTap_RunsWaterWithSoundRipplesAndBubbles_AnotherTapClosesIt()
    {
        var water = new GameObject("WaterAnimation");
        var bubbles = new GameObject("Bubbles");
        // The generator sits at y -3 inside the water object, so it is hidden and shown together
        // with the running water.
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
        // The tap top's z rotation is expected at 90 while open and back at 0 after closing, to
        // one decimal place.
        tap.endPosition = new Vector3(0, 0.5f, 0);
        tap.endRotation = new Vector3(0, 0, 90);
        tap.ripplePrefab = ripple;
        tap.ripplePlace = new GameObject("RipplePlace");
        // With a wave every 0.3 s, one second of running gives 3 or 4 ripples, which is the range
        // asserted below.
        tap.timeToNextWave = 0.3f;
        tap.rippleSortingOrder = 7;
        // One frame lets the tap initialise; the water animation must already be hidden before any
        // touch.
        StandIn.Step();
        Assert.False(water.activeSelf);

        StandIn.Tap(tap.transform.position);
        StandIn.Run(1f);
        Assert.True(tap.opened);
        Assert.True(water.activeSelf);
        Assert.Same(tap.waterRunning, audio.sfxLoopingPlayer2.clip);
        Assert.True(audio.sfxLoopingPlayer2.isPlaying);
        Assert.Equal(90f, top.transform.eulerAngles.z, 1);
        // Clones keep the template's name plus "(Clone)", which picks out the ripples among all
        // sprite renderers.
        var ripples = Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == "Ripple(Clone)").ToList();
        Assert.InRange(ripples.Count, 3, 4);
        Assert.All(ripples, r => Assert.Equal(7, r.sortingOrder));
        // Saved so the closing half can check that closing neither adds nor removes bubbles.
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
    public void ShowerHeldOverTheHead_RunsWater_CharacterShutsEyes_AndTheHairBecomesWet()
    {
        // BathStates is asserted on: hairWet must stay false while the shower is held and turn
        // true only after release.
        var states = new GameObject("BathStates").AddComponent<BathStates>();
        var (animator, hair) = Character();
        var (shower, water) = ShowerOver(Head());
        var particles = water.GetComponent<ParticleSystem>();
        StandIn.Step();
        Assert.Equal(CharacterHairMorpher.HairState.Washing, hair.currHairState);
        Assert.False(particles.enableEmission);

        // Ending at (0, 4) puts the water at (0, 3.5), falling onto the head box spanning y 0.5 to
        // 1.2.
        HoldAndMove(shower.transform.position, new Vector3(-2, 4, 0), new Vector3(0, 4, 0));
        StandIn.Run(1f);
        Assert.True(particles.enableEmission);
        Assert.Same(shower.showerRunning, audio.sfxLoopingPlayer.clip);
        Assert.True(audio.sfxLoopingPlayer.isPlaying);
        Assert.Equal("ShutEyesAndMouth", animator.history.Last());
        // After one second the Wet blend shape is only partway, between 5 and 80, so wetting
        // builds up over time.
        Assert.InRange(hair.hairParts[0].GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight((int)CharacterHairMorpher.HairBlendShape.Wet), 5f, 80f);
        StandIn.Run(2f);
        Assert.Equal(CharacterHairMorpher.HairState.Wet, hair.currHairState);
        Assert.False(states.hairWet);

        StandIn.Release(0);
        // Three frames after release are expected to stop emission and sound, set hairWet and
        // return the animator to idle.
        StandIn.Step(3);
        Assert.True(states.hairWet);
        Assert.False(particles.enableEmission);
        Assert.False(audio.sfxLoopingPlayer.isPlaying);
        Assert.Equal("IdleAnimations", animator.history.Last());
    }

    Shampoo ShampooBottle(params GameObject[] eyes)
    {
        var go = Touchable("Shampoo", new Vector3(4, -3, 0));
        // The spout hangs 0.8 below the bottle's grab point, which is why the shampoo tests lift
        // the finger path by 0.8.
        var spout = Child(go, "Spout", new Vector3(4, -3.8f, 0));
        var flow = Child(go, "Flow", spout.transform.position).AddComponent<ParticleSystem>();
        // Built inactive so entryObj, particleFlow, eyePlaces and bubblePop are all set before
        // Shampoo's Awake runs.
        return Build<Shampoo>(go, shampoo =>
        {
            shampoo.entryObj = spout;
            shampoo.particleFlow = flow;
            shampoo.eyePlaces = eyes;
            shampoo.bubblePop = new AudioClip("bubblePop", 0.3f);
        });
    }

    [Fact]
    public void ShampooOverHairAndBody_MakesFoam_ThenTheShowerRinsesItAway_HairIsClean()
    {
        var states = new GameObject("BathStates").AddComponent<BathStates>();
        var (animator, _) = Character();
        var hairPlace = FoamPlace("HairFoamPlace", new Vector3(0, 1.5f, 0), new Vector2(2, 1));
        var bodyPlace = FoamPlace("BodyFoamPlace", new Vector3(2.5f, -1, 0), new Vector2(1.5f, 2));
        var (shower, water) = ShowerOver(Head(), hairPlace, bodyPlace);
        var shampoo = ShampooBottle();
        StandIn.Step();

        // The spout hangs 0.8 below the finger.
        var up = new Vector3(0, 0.8f, 0);
        // The spout sweeps x -0.8 to 0.8 at y 1.5, inside HairFoamPlace, whose box spans x -1 to 1
        // and y 1 to 2.
        HoldAndMove(shampoo.transform.position, BackAndForth(new Vector3(-0.8f, 1.5f, 0) + up, new Vector3(0.8f, 1.5f, 0) + up, 1));
        Assert.True(shampoo.particleFlow.enableEmission);
        Assert.Equal("Wow", animator.history.Last());
        // The body place spans x 1.75 to 3.25 and y -2 to 0; the spout sweeps y -1.6 to -0.4 at x
        // 2.5, inside it.
        HoldAndMove(new Vector3(2.5f, 0.2f, 0) + up, BackAndForth(new Vector3(2.5f, -1.6f, 0) + up, new Vector3(2.5f, -0.4f, 0) + up, 1));
        StandIn.Release(0);
        StandIn.Run(1f);
        Assert.False(shampoo.particleFlow.enableEmission);
        // Counts are only bounded, since how many foams appear depends on how many frames the
        // spout spent over each place.
        Assert.InRange(hairPlace.foamList.Count, 4, 60);
        Assert.InRange(bodyPlace.foamList.Count, 2, 60);
        Assert.All(hairPlace.foamList, f => Assert.True(f.GetComponent<Foams>().IsAtMaximumScale()));
        Assert.Contains(AudioSource.played, p => p.clip == shampoo.bubblePop);
        // One second after release the bottle must be back exactly at its start point.
        Assert.Equal(new Vector3(4, -3, 0), shampoo.transform.position);
        Assert.True(water.isAtLeastOneFoamOnHead);

        // One hair foam is kept to check that it falls below its place and is then destroyed.
        var foam = hairPlace.foamList[0];
        // With the water 0.5 under the finger, six passes at y 4 rinse x -1.2 to 1.2 over the
        // hair.
        HoldAndMove(shower.transform.position, BackAndForth(new Vector3(-1.2f, 4, 0), new Vector3(1.2f, 4, 0), 6));
        // A second sweep from x 1.8 to 3.2 covers the body place, whose box spans x 1.75 to 3.25.
        HoldAndMove(new Vector3(2.5f, 4, 0), BackAndForth(new Vector3(1.8f, 4, 0), new Vector3(3.2f, 4, 0), 6));
        Assert.Empty(hairPlace.foamList);
        Assert.Empty(bodyPlace.foamList);
        Assert.True(foam == null || foam.transform.position.y < 1.5f);
        StandIn.Release(0);
        StandIn.Run(1.5f);
        // A destroyed UnityEngine.Object compares equal to null, so this checks the foam was
        // destroyed, not just that the variable was cleared.
        Assert.True(foam == null);
        Assert.False(water.isAtLeastOneFoamOnHead);
        Assert.True(states.hairClean);
        Assert.Equal("ThankYou", animator.history.Last());
    }

    [Fact]
    public void ShampooHeldOverTheEyes_MakesTheCharacterAngry_AndNoFoam()
    {
        var (animator, _) = Character();
        var eye = new GameObject("EyePlace");
        // The eye box spans x -0.7 to -0.3 and y 0.6 to 1.0.
        eye.transform.position = new Vector3(-0.5f, 0.8f, 0);
        eye.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
        var hairPlace = FoamPlace("HairFoamPlace", new Vector3(0, 1.5f, 0), new Vector2(2, 1));
        var shampoo = ShampooBottle(eye);
        StandIn.Step();

        // With the spout 0.8 below the finger, a finger at (-0.5, 1.6) holds the spout at (-0.5,
        // 0.8), right over the eye.
        HoldAndMove(shampoo.transform.position, new Vector3(-0.5f, 1.6f, 0));
        StandIn.Run(1.5f);
        // No anger after 1.5 s but anger by 2.5 s, so the reaction needs the bottle held over the
        // eye for somewhere in between.
        Assert.DoesNotContain("Angry", animator.history);
        StandIn.Run(1f);
        Assert.Equal("Angry", animator.history.Last());
        Assert.False(shampoo.particleFlow.enableEmission);
        // HairFoamPlace exists but stays empty: held over the eye, no foam is made.
        Assert.Empty(hairPlace.foamList);
        StandIn.Release(0);
        StandIn.Step();
    }

    [Fact]
    public void SpongeRubbedOverTheDirtyFeet_CleansThemLevelByLevel_ThenTheCharacterThanks()
    {
        var states = new GameObject("BathStates").AddComponent<BathStates>();
        var (animator, _) = Character();
        var feet = new List<Feet>();
        foreach (var x in new[] { -1.5f, 1.5f })
        {
            var foot = new GameObject("Foot");
            foot.transform.position = new Vector3(x, -3, 0);
            // Each foot box is 1.5 wide, so the feet span x -2.25 to -0.75 and 0.75 to 2.25 at y
            // -3.
            foot.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1);
            var dirt = Child(foot, "Dirt", foot.transform.position).AddComponent<SpriteRenderer>();
            var f = foot.AddComponent<Feet>();
            f.dirt = dirt;
            // Three dirt levels make cleaning gradual, which is why the first rubs leave the dirt
            // alpha between 0.3 and 0.7.
            f.dirtLevels = 3;
            feet.Add(f);
        }
        var go = Touchable("Sponge", new Vector3(4, 0, 0));
        var mousse = Child(go, "Mousse", go.transform.position);
        var sponge = go.AddComponent<BathSponge>();
        sponge.entryObj = Child(go, "Entry", go.transform.position);
        sponge.spongeAnimationObj = mousse;
        sponge.needToShowMousse = true;
        sponge.brushingParticleEffect = Child(go, "Brushing", go.transform.position).AddComponent<ParticleSystem>();
        sponge.brushingSound = new AudioClip("brushing", 1f);
        sponge.dirtyFootPlaces = feet.Select(f => f.gameObject).ToList();
        // Mousse shows over the same foot objects the sponge cleans; both fields refer to one
        // list.
        sponge.areasForMousse = sponge.dirtyFootPlaces;
        StandIn.Step();

        // Three passes from x -2.1 to -0.9 stay inside the left foot only.
        HoldAndMove(go.transform.position, BackAndForth(new Vector3(-2.1f, -3, 0), new Vector3(-0.9f, -3, 0), 3));
        Assert.True(mousse.activeSelf);
        Assert.Same(sponge.brushingSound, audio.sfxLoopingPlayer.clip);
        Assert.Equal("LaughLoopStart", animator.history.Last());
        Assert.False(feet[0].clean);
        Assert.InRange(feet[0].dirt.color.a, 0.3f, 0.7f);
        foreach (var p in BackAndForth(new Vector3(-2.1f, -3, 0), new Vector3(-0.9f, -3, 0), 3)
            .Concat(BackAndForth(new Vector3(0.9f, -3, 0), new Vector3(2.1f, -3, 0), 6)))
        {
            // Only Move and Step here, with no new press: the finger from HoldAndMove is still
            // down.
            StandIn.Move(0, StandIn.ScreenOf(p)); StandIn.Step();
        }
        Assert.True(feet[0].clean && feet[1].clean);
        Assert.Equal(0f, feet[1].dirt.color.a);
        // Both feet are clean, yet legsClean waits for the sponge to be released.
        Assert.False(states.legsClean);

        StandIn.Release(0);
        StandIn.Run(0.2f);
        Assert.True(states.legsClean);
        Assert.Equal("ThankYou", animator.history.Last());
        Assert.False(mousse.activeSelf);
        StandIn.Run(1f);
        // After another second the sponge must be back at its start point.
        Assert.Equal(new Vector3(4, 0, 0), go.transform.position);
    }

    /// <summary>A 2D bath toy that shows up at its place, with its touch object, sprite and water collider.</summary>
    Toy Duck()
    {
        var place = new GameObject("ToyPlace");
        // The place sits at y -4; the first toy test expects the duck at y -3 after half a second.
        place.transform.position = new Vector3(3.5f, -4, 0);
        var go = new GameObject("Duck");
        go.transform.parent = place.transform;
        go.transform.localPosition = Vector3.zero;
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<Rigidbody2D>();
        var touch = Child(go, "TouchObj", go.transform.position);
        // The touch child goes on the "Touch" layer, found by name.
        touch.layer = LayerMask.NameToLayer("Touch");
        touch.AddComponent<BoxCollider2D>();
        touch.AddComponent<Touch>().isToy = true;
        Child(go, "3DCollider", go.transform.position).AddComponent<BoxCollider>();
        var sprite = Child(go, "Sprite", go.transform.position);
        var splash = Prefab("Splash").AddComponent<ParticleSystem>();
        return Build<Toy>(go, t =>
        {
            t.touchObj = touch;
            // The same sprite object serves as both objectWithSprite and spriteParent.
            t.objectWithSprite = t.spriteParent = sprite;
            t.toySpriteRenderers = new[] { sprite.AddComponent<SpriteRenderer>() };
            // One sorting order per sprite renderer: 50 while in the air and 10 in the water, both
            // asserted in the drag test.
            t.inAirSortingOrders = new[] { 50 };
            t.inWaterSortingOrders = new[] { 10 };
            // A marker 0.5 below the toy's origin.
            t._lowestPositionGameObject = Child(go, "Lowest", go.transform.position + new Vector3(0, -0.5f, 0));
            t.ripples = Child(go, "Ripples", go.transform.position).AddComponent<ParticleSystem>();
            t.toyParticles = Child(go, "ToyParticles", go.transform.position).AddComponent<ParticleSystem>();
            t.toyParticles.startLifetime = 3;
            t.splashParticles = splash;
            t.inActionSound = new AudioClip("squeak", 1f);
            t.waterSplash = new AudioClip("splash", 1f);
            t.inAirZOrder = -2;
        });
    }

    [Fact]
    public void ToyDraggedAndDroppedInTheWater_Splashes_FloatsAndBobs_AndTheCharacterSmilesWhileItIsPlayed()
    {
        var (animator, _) = Character();
        var follow = new GameObject("ToyFollow").AddComponent<ToyFollow>();
        var toy = Duck();
        var go = toy.gameObject;
        var sprite = toy.objectWithSprite;
        StandIn.Run(0.5f);
        Assert.Equal(-3f, go.transform.position.y, 2);

        // The path lifts the toy up to y 3, then lowers it to y 1 before release.
        HoldAndMove(go.transform.position, new Vector3(2, 0, 0), new Vector3(0, 3, 0), new Vector3(0, 2, 0), new Vector3(0, 1, 0));
        Assert.Same(go, follow.FindMainDraggingToy());
        Assert.Equal("SmileStart", animator.history.Last());
        Assert.Same(toy.inActionSound, audio.sfxLoopingPlayer2.clip);
        Assert.Equal(50, toy.toySpriteRenderers[0].sortingOrder);
        StandIn.Release(0);
        StandIn.Run(1.5f);
        Assert.True(toy.inWater);
        // Precision 0 rounds to whole units, so any height that rounds to -1 passes.
        Assert.Equal(-1f, go.transform.position.y, 0);
        Assert.Equal(10, toy.toySpriteRenderers[0].sortingOrder);
        Assert.Contains(AudioSource.played, p => p.clip == toy.waterSplash);
        Assert.False(audio.sfxLoopingPlayer2.isPlaying);
        Assert.Null(follow.FindMainDraggingToy());
        Assert.Equal("IdleAnimations", animator.history.Last());
        Assert.Equal(2f, toy.ripples.emissionRate);
        var angles = new List<float>();
        // Euler z is read in 0 to 360, so angles above 180 are shifted down to give signed tilts
        // such as -3 instead of 357.
        for (int i = 0; i < 10; i++) { StandIn.Step(); float z = sprite.transform.eulerAngles.z; angles.Add(z > 180 ? z - 360 : z); }
        Assert.All(angles, a => Assert.InRange(a, -5.01f, 5.01f));
        // The sprite must both stay within about 5 degrees and actually move by more than 1 degree
        // over ten frames.
        Assert.True(angles.Max() - angles.Min() > 1f);
    }

    [Fact]
    public void FloatingToyPushedUnderByTheShower_DrownsOnce_AndIsRemoved()
    {
        var follow = new GameObject("ToyFollow").AddComponent<ToyFollow>();
        var toy = Duck();
        // The head object has no collider, so nothing stops the water above the floating toy.
        var (shower, _) = ShowerOver(new GameObject("NoHead"));
        StandIn.Run(0.5f);
        HoldAndMove(toy.transform.position, new Vector3(0, 1, 0));
        StandIn.Release(0);
        StandIn.Step(2);
        Assert.True(toy.inWater);

        // The shower held at (0, 4) puts its water at (0, 3.5), above the toy floating near x 0.
        HoldAndMove(shower.transform.position, new Vector3(0, 4, 0));
        StandIn.Run(0.5f);
        StandIn.Release(0);
        StandIn.Run(1.5f);
        // Once drowning starts, the toy's touch object is deactivated and no drag is left.
        Assert.False(toy.touchObj.activeSelf);
        Assert.Null(follow.FindMainDraggingToy());
        StandIn.Run(1.5f);
        // The sink tween runs once, to drownYAmount over 2 s, and is not restarted every frame.
        Assert.InRange(toy.spriteParent.transform.localPosition.y, -3.5f, -0.5f);
        StandIn.Run(1.5f);
        // The toy component compares equal to null once destroyed, as UnityEngine.Object does.
        Assert.True(toy == null);
    }

    [Fact]
    public void Toy3DDroppedOverTheBath_FallsAndFloatsAtTheWaterLine()
    {
        var waterLine = new GameObject("Water");
        waterLine.transform.position = new Vector3(0, -1, 0);
        var go = new GameObject("Boat3D") { layer = LayerMask.NameToLayer("Touch") };
        // Starting at y -2, below the water line at y -1.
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

        // Released at y 2, the toy must fall under its Rigidbody and drag before settling.
        StandIn.Drag(go.transform.position, new Vector3(0, 2, 0));
        StandIn.Run(4f);
        Assert.True(toy.inWater);
        Assert.Equal(15, go.layer);
        // The asserted band, -1.6 to -0.4, is a little wider than minLandingY and maxLandingY.
        Assert.InRange(go.transform.position.y, -1.6f, -0.4f);
        // The in-air scale of 1.2 is expected to be undone once the toy is in the water.
        Assert.Equal(Vector3.one, go.transform.localScale);
    }

    [Fact]
    public void ExitBecomesReady_OnceTheFlagsAreSet_AndNoFingerIsDown()
    {
        var states = new GameObject("BathStates").AddComponent<BathStates>();
        var exit = new GameObject("Exit").AddComponent<ExitButton>();
        exit.endSound = new AudioClip("end", 1f);
        StandIn.Step();
        // Two of the three flags set; two seconds later the exit is still not ready.
        states.hairWet = states.hairClean = true;
        StandIn.Run(2f);
        Assert.False(exit.readyForExit);

        states.legsClean = true;
        // All three flags are set, but a finger held down keeps the exit from becoming ready.
        StandIn.Press(0, StandIn.ScreenOf(new Vector3(-4, 3, 0)));
        StandIn.Run(2f);
        Assert.False(exit.readyForExit);

        StandIn.Release(0);
        // Within 1.5 s of release the exit is ready, active and has played its end sound.
        StandIn.Run(1.5f);
        Assert.True(exit.readyForExit);
        Assert.True(exit.gameObject.activeSelf);
        Assert.Contains(AudioSource.played, p => p.clip == exit.endSound);
    }
}
