/*
 * Checks the character's own behaviour: voiced reactions and whether they yield to one another,
 * the creator showing only the chosen character, idling and blinking without input, hair blend
 * shapes per hair state, and two draggable objects, the shampoo flying back and a paper sheet
 * falling to the floor. The Character helper builds a character the way a scene holds it, with the
 * Animator already in IdleAnimations, newSounds on, and eye flip sets whose sprite renderers start
 * shown or hidden. Each test then advances frames through StandIn and asserts; the
 * chosen-character test resets the static character index in a finally block.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The character: reactions with voice, idling and blinking by itself, hair, and the drag bases.</summary>
public class CharacterTests : SceneTest
{
    /// <summary>A character as a scene holds it: animator in its default state, the manager and the blinking eyes.</summary>
    static GameObject Character(string name, bool girl)
    {
        var ch = new GameObject(name);
        var animator = ch.AddComponent<Animator>();
        // Played at once, so the animator's history starts with IdleAnimations, as the idle test
        // asserts.
        animator.Play("IdleAnimations");
        ch.AddComponent<CharacterAnimationManager>().newSounds = true;
        var handler = ch.AddComponent<CharacterAnimationHandler>();
        handler.animator = animator;
        handler.girl = girl;
        handler.boy = !girl;
        handler.leftEye = Child(ch, "eye_L");
        handler.rightEye = Child(ch, "eye_R");
        handler.leftEyeBall = Child(handler.leftEye, "bone_vyzdys_L_01");
        handler.rightEyeBall = Child(handler.rightEye, "bone_vyzdys_R_01");
        // Both eyes-up sets start hidden and the eyes-down set shown; the blink test watches
        // eyesUp switch on while the eyes are closed.
        handler.flipUpEyesUp.Add(Child(ch, "eyesUp", false));
        handler.flipUpEyesDown.Add(Child(ch, "eyesUpDown", false));
        handler.flipDownEyes.Add(Child(ch, "eyesDown", true));
        return ch;
    }

    /// <summary>
    /// SetParent with false keeps the local position at zero; with no flag, no SpriteRenderer is
    /// added at all.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool? spriteShown = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        if (spriteShown != null) go.AddComponent<SpriteRenderer>().enabled = spriteShown.Value;
        return go;
    }

    static AudioClip Clip(string name, float length = 1f) => new AudioClip(name, length);

    [Fact]
    public void TouchingTrousers_MakesTheCharacterAngry_WithItsVoiceAfterTheDelay()
    {
        var player = new GameObject("AudioPlayer").AddComponent<AudioPlayer>();
        var sounds = new GameObject("CharacterSounds").AddComponent<CharacterSounds>();
        var angry = Clip("angry"); var angry2 = Clip("angry2"); var thanks = Clip("thanks");
        // Delays pair with clips by index: the first angry clip waits 0.5 s, so no voice plays on
        // the press frame but one does by 0.6 s.
        sounds.angry = new[] { angry, angry2 }; sounds.angryDelay = new[] { 0.5f, 0f };
        sounds.thankYou = new[] { thanks }; sounds.thankYouDelay = new[] { 0f };
        var animator = Character("Boy", false).GetComponent<Animator>();
        var trousers = Touchable("Trousers", new Vector3(0, -2, 0), 2f);
        trousers.AddComponent<Trousers>();
        StandIn.Step();

        StandIn.Press(0, StandIn.ScreenOf(trousers.transform.position)); StandIn.Step();
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Angry"));
        Assert.False(player.IsPlayingVoise());
        StandIn.Run(0.6f);
        Assert.Contains((player.voicePlayer, angry), AudioSource.played);
        Assert.True(player.IsPlayingVoise());

        // Touched again while angry: the manager ignores a reaction already playing.
        StandIn.Release(0); StandIn.Step();
        StandIn.Press(0, StandIn.ScreenOf(trousers.transform.position)); StandIn.Step();
        // A second touch while Angry plays must not start the other angry clip.
        Assert.DoesNotContain(AudioSource.played, p => p.clip == angry2);

        // Another reaction cuts the angry voice and speaks its own.
        CharacterAnimationManager.instance.MakeThank(0.2f);
        StandIn.Step();
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("ThankYou"));
        // The thank-you clip has no delay, so one frame is enough for it to replace the angry
        // voice and be the last one played.
        Assert.Equal(thanks, player.voicePlayer.clip);
        Assert.Equal((player.voicePlayer, thanks), AudioSource.played.Last());
    }

    [Fact]
    public void ChosenCharacterIdlesAndBlinksByItself()
    {
        // Set before the creator wakes; the finally block puts it back to 0 so other tests do not
        // see this value.
        NextLevelName.character = 2;
        try
        {
            new GameObject("InAirChecker").AddComponent<InAirChecker>();
            var boy = Character("Boy", false);
            var girl = Character("Girl", true);
            var creatorObj = new GameObject("CharacterCreator");
            // Kept inactive until characters is assigned, so the creator's Awake already sees both
            // characters.
            creatorObj.SetActive(false);
            creatorObj.AddComponent<CharacterCreator>().characters = new[] { boy, girl };
            creatorObj.SetActive(true);
            Assert.False(boy.activeSelf);
            Assert.Same(girl, CharacterCreator.instance.character);

            var eye = girl.GetComponent<CharacterAnimationHandler>().leftEye.transform;
            var eyesUp = girl.GetComponent<CharacterAnimationHandler>().flipUpEyesUp[0].GetComponent<SpriteRenderer>();
            bool closedWithUpSet = false, reopened = false;
            // 270 frames, enough for at least one blink and for the switch to the second idle.
            for (int i = 0; i < 30 * 9; i++)
            {
                StandIn.Step();
                // Both flags only latch to true, and reopened counts only once a closed eye with
                // eyesUp shown has been seen.
                closedWithUpSet |= eye.localScale.y < 0.4f && eyesUp.enabled;
                reopened |= closedWithUpSet && eye.localScale.y > 0.999f && !eyesUp.enabled;
            }
            // A blink closes the eyes and shows the girl's eyes-up set, then opens them again.
            Assert.True(reopened);
            // After seven idle loops comes the second idle.
            Assert.Equal(new[] { "IdleAnimations", "Idle2" }, girl.GetComponent<Animator>().history);
            // The boy, deactivated by the creator, never blinks: its eye scale stays at 1.
            Assert.Equal(1f, boy.GetComponent<CharacterAnimationHandler>().leftEye.transform.localScale.y);
        }
        finally { NextLevelName.character = 0; }
    }

    [Fact]
    public void HairBlendShapes_FollowTheHairState()
    {
        var hairObj = new GameObject("Hair");
        var hair = hairObj.AddComponent<CharacterHairMorpher>();
        var part = Child(hairObj, "hairPart");
        var mesh = part.AddComponent<SkinnedMeshRenderer>();
        hair.hairParts = new[] { part };
        hair.hairPartBrushSpeedMultipliers = new[] { 1f };
        StandIn.Step();
        float W(CharacterHairMorpher.HairBlendShape s) => mesh.GetBlendShapeWeight((int)s);

        // Setting the state updates the blend weights in the same frame, with no Step in between.
        hair.currHairState = CharacterHairMorpher.HairState.Tidy;
        Assert.Equal(100f, W(CharacterHairMorpher.HairBlendShape.Tidy));
        hair.currHairState = CharacterHairMorpher.HairState.Messy;
        Assert.Equal(100f, W(CharacterHairMorpher.HairBlendShape.Messy));
        Assert.Equal(0f, W(CharacterHairMorpher.HairBlendShape.Tidy));

        // Wet after washing soaks in over frames; the hair darkens with it.
        hair.currHairState = CharacterHairMorpher.HairState.Washing;
        hair.currHairState = CharacterHairMorpher.HairState.Wet;
        StandIn.Run(0.5f);
        // About half wet after 0.5 s and fully wet after 1.1 s, so the soak takes about one
        // second.
        Assert.InRange(W(CharacterHairMorpher.HairBlendShape.Wet), 40f, 60f);
        StandIn.Run(0.6f);
        Assert.Equal(100f, W(CharacterHairMorpher.HairBlendShape.Wet));
        Assert.Equal(0f, W(CharacterHairMorpher.HairBlendShape.Tidy));
        Assert.Equal(0f, mesh.material.color.a);
    }

    [Fact]
    public void Shampoo_FollowsTheFinger_AndFliesBackToItsPlaceWhenReleased()
    {
        var inAir = new GameObject("InAirChecker").AddComponent<InAirChecker>();
        var start = new Vector3(-3, -2, 0);
        var bottle = Touchable("Shampoo", start);
        var sprite = bottle.AddComponent<SpriteRenderer>();
        sprite.sortingOrder = 3;
        // Inactive while particleFlow is assigned, so Shampoo's Awake runs with it set.
        bottle.SetActive(false);
        var shampoo = bottle.AddComponent<Shampoo>();
        shampoo.particleFlow = new GameObject("Flow").AddComponent<ParticleSystem>();
        bottle.SetActive(true);
        StandIn.Step();

        StandIn.Press(0, StandIn.ScreenOf(start)); StandIn.Step();
        Assert.Equal(shampoo.inAirSortingOrder, sprite.sortingOrder);
        Assert.True(inAir.isSomethingInAirNow);
        // After 0.2 s the bottle sits at the finger's point, (2, 1), to two decimal places.
        StandIn.Move(0, StandIn.ScreenOf(new Vector3(2, 1, 0))); StandIn.Run(0.2f);
        Assert.Equal(2f, bottle.transform.position.x, 2); Assert.Equal(1f, bottle.transform.position.y, 2);

        StandIn.Release(0); StandIn.Step(2);
        // Two frames after release the bottle must be somewhere between its start and the release
        // point, not at either one.
        Assert.InRange(bottle.transform.position.x, -2.9f, 1.9f);   // on its way back
        StandIn.Run(1f);
        Assert.Equal(start, bottle.transform.position);
        Assert.Equal(3, sprite.sortingOrder);
        Assert.False(inAir.isSomethingInAirNow);
    }

    [Fact]
    public void PaperSheet_DroppedInTheAir_FallsOntoTheFloorAndStaysThere()
    {
        new GameObject("AudioPlayer").AddComponent<AudioPlayer>();
        new GameObject("State").AddComponent<CurrentToiletState>();
        new GameObject("Sort").AddComponent<SortDragableObjects>();
        Character("Boy", false);
        // The floor box is 1 high at y -4, so its top is at y -3.5, the height checked later.
        var floor = new GameObject("Floor") { layer = 10 };
        floor.transform.position = new Vector3(0, -4, 0);
        floor.AddComponent<BoxCollider2D>().size = new Vector2(20, 1);
        var shelf = new GameObject("Shelf");
        shelf.transform.position = new Vector3(-8, 3, 0);
        shelf.AddComponent<SpriteRenderer>();

        var sheetObj = Touchable("Sheet", new Vector3(0, 2, 0));
        sheetObj.AddComponent<SpriteRenderer>();
        sheetObj.AddComponent<Animator>();
        sheetObj.AddComponent<CircleCollider2D>().enabled = false;
        var sheet = sheetObj.AddComponent<SheetOfPaper>();
        sheet.brushingParticleEffect = new GameObject("Particles").AddComponent<ParticleSystem>();
        sheet.shelf = shelf;
        sheet.sinkCenterObj = shelf;
        // One unrelated object fills all three roles, so none of them is near the sheet's path.
        sheet.targetToClean = sheet.triggerToLock = sheet.paperDestroyer = new GameObject("Elsewhere");
        sheet.startAfterInitialPosition = sheet.startAfterPartialComplete = sheetObj.transform.position;
        // Both layer numbers keep the sheet on its current layer, and only the floor's layer
        // counts for collisions.
        sheet.inAirLayerNumber = sheet.onGroundLayerNumber = sheetObj.layer;
        sheet.collidableLayerNumbers = new[] { floor.layer };
        StandIn.Step(3);

        StandIn.Press(0, StandIn.ScreenOf(sheetObj.transform.position)); StandIn.Step();
        StandIn.Move(0, StandIn.ScreenOf(new Vector3(3, 1, 0))); StandIn.Run(0.3f);
        StandIn.Release(0); StandIn.Step();
        Assert.Equal(3f, sheetObj.transform.position.x, 2);
        Assert.True(sheetObj.transform.position.y > -3f);            // still in the air

        StandIn.Run(1.5f);
        var rigidbody = sheetObj.GetComponent<Rigidbody2D>();
        // The sheet's box must rest exactly on the floor's top, y -3.5, within three decimals.
        Assert.Equal(-3.5f, sheetObj.GetComponent<BoxCollider2D>().bounds.min.y, 3);   // on the floor's top
        // Once landed, the sheet is expected to be kinematic and still, with x unchanged at 3.
        Assert.True(rigidbody.isKinematic);
        Assert.Equal(Vector2.zero, rigidbody.velocity);
        Assert.Equal(3f, sheetObj.transform.position.x, 2);
    }
}
