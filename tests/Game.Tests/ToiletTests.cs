/*
 * Checks the toilet room's scripts in the same way: each test builds its objects in code, sets
 * fields directly, then drives fingers and frames and asserts on CurrentToiletState, the
 * character's animator and the recorded audio. The constructor creates the state, the audio
 * player, the in-air checker, the drag sorter, SceneSounds with a pee clip and two push clips, and
 * the character with its animation manager. Played, Entered and IsIn query the recorded clips, the
 * animator history and the current animator state. Child, Prefab, Trigger, Borders and PaperRoll
 * lay out fixtures, and PlaySheet plays one sheet from the roll through take, optional wipe and
 * drop.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The toilet room: belly, paper, flush, spray, the way out and the hand towel, each played with
/// fingers and frames through the room's own scripts.
/// </summary>
public class ToiletTests : SceneTest
{
    /// <summary>
    /// The room's step and done flags; several tests set state directly to Paper to skip the
    /// earlier steps.
    /// </summary>
    readonly CurrentToiletState state;
    readonly Animator character;

    /// <summary>What every toilet scene holds: its state, the sound player, its clips and the character.</summary>
    public ToiletTests()
    {
        state = new GameObject("State").AddComponent<CurrentToiletState>();
        new GameObject("AudioPlayer").AddComponent<AudioPlayer>();
        new GameObject("InAirChecker").AddComponent<InAirChecker>();
        new GameObject("Sort").AddComponent<SortDragableObjects>();
        var sounds = new GameObject("SceneSounds").AddComponent<SceneSounds>();
        sounds.pee = new AudioClip("pee", 1.5f);
        // These push clips are reused by the Stomach in the belly test.
        sounds.stomachPushSounds = new[] { new AudioClip("push0", 0.5f), new AudioClip("push1", 0.5f) };
        var body = new GameObject("Character");
        character = body.AddComponent<Animator>();
        body.AddComponent<CharacterAnimationManager>();
    }

    /// <summary>
    /// Matches by clip name across every recorded play and skips entries whose clip is null.
    /// </summary>
    static bool Played(string clip) => AudioSource.played.Any(p => p.clip != null && p.clip.name == clip);
    /// <summary>
    /// Entered looks at any animation ever entered. IsIn looks only at the current state of layer
    /// 0.
    /// </summary>
    bool Entered(string animatorState) => character.history.Contains(animatorState);
    bool IsIn(string animatorState) => character.GetCurrentAnimatorStateInfo(0).IsName(animatorState);

    /// <summary>
    /// Sets the local position, so the child stays at that offset from its parent.
    /// </summary>
    static GameObject Child(string name, GameObject parent, Vector3 localPosition)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>A prefab as the scene keeps it: under an inactive holder, so only its clones run.</summary>
    static GameObject Prefab(string name)
    {
        // Each call makes its own new inactive holder rather than sharing one.
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        return Child(name, holder, Vector3.zero);
    }

    /// <summary>
    /// Layer number given to the floor border and listed as the sheet's only collidable layer, so
    /// sheets come to rest on the floor.
    /// </summary>
    const int Floor = 10;

    /// <summary>
    /// A trigger box of the given size centred on position; Bottom at (0,-1) with size (2,1) spans
    /// x from -1 to 1 and y from -1.5 to -0.5.
    /// </summary>
    static GameObject Trigger(string name, Vector3 position, Vector2 size)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        var box = go.AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = true;
        return go;
    }

    /// <summary>
    /// The roll with its sheet prefab, the character's bottom to wipe (at 0,-1) and the toilet at
    /// (3,-1): its bowl locks a sheet that falls in, its drain below takes it away.
    /// </summary>
    static ToiletPaperRoll PaperRoll(int neededSheets)
    {
        var roll = Touchable("Roll", new Vector3(-4, 2, 0)).AddComponent<ToiletPaperRoll>();
        roll.neededPaperSheetCount = neededSheets;
        roll.toiletPaperInitialSound = new AudioClip("rollOut", 0.3f);
        // Sheets leave the roll half a unit below it.
        roll.paperEntry = Child("PaperEntry", roll.gameObject, new Vector3(0, -0.5f, 0));
        roll.targetToClean = Trigger("Bottom", new Vector3(0, -1, 0), new Vector2(2, 1));
        // The bowl spans x from 2 to 4 and y from -1.5 to -0.5. The drain below it spans y from -3
        // to -2, so a sheet dropped in the bowl falls on into the drain.
        roll.triggerToLockPaper = Trigger("ToiletBowl", new Vector3(3, -1, 0), new Vector2(2, 1));
        roll.paperDestroyer = Trigger("ToiletDrain", new Vector3(3, -2.5f, 0), new Vector2(2, 1));
        roll.sinkCenterObj = new GameObject("SinkCenter");
        roll.sinkCenterObj.transform.position = new Vector3(-6, -3, 0);
        roll.roomBorders = Borders();
        roll.shelf = new GameObject("Shelf");
        roll.shelf.transform.position = new Vector3(-6, 4, 0);
        roll.shelf.AddComponent<SpriteRenderer>();
        roll.arrow = new GameObject("Arrow");

        // The sheet template goes on the Touch layer with a box collider and a disabled circle
        // collider, plus a crumbs particle child.
        var sheet = Prefab("Sheet");
        sheet.layer = LayerMask.NameToLayer("Touch");
        sheet.AddComponent<SpriteRenderer>();
        sheet.AddComponent<Animator>();
        sheet.AddComponent<BoxCollider2D>();
        sheet.AddComponent<CircleCollider2D>().enabled = false;
        sheet.AddComponent<Touch>();
        var paper = sheet.AddComponent<SheetOfPaper>();
        paper.brushingParticleEffect = Child("Crumbs", sheet, Vector3.zero).AddComponent<ParticleSystem>();
        // The points a sheet moves to after leaving the roll.
        paper.startAfterInitialPosition = new Vector3(-4, 1, 0);
        paper.startAfterPartialComplete = new Vector3(-4, 0, 0);
        paper.initialMoveSpeed = paper.afterInitialSpeed = 10;
        // In-air and on-ground layers are the same Touch layer, and Floor is the only layer a
        // sheet collides with.
        paper.inAirLayerNumber = paper.onGroundLayerNumber = sheet.layer;
        paper.collidableLayerNumbers = new[] { Floor };
        paper.toiletPaperUsedSound = new AudioClip("wiped", 0.5f);
        paper.toiletPaperFall = new AudioClip("plop", 0.5f);
        roll.paperSheetPrefab = sheet;
        return roll;
    }

    /// <summary>A finger takes the newest sheet, rubs it over the bottom if asked, and lets it go at dropAt.</summary>
    static SheetOfPaper PlaySheet(ToiletPaperRoll roll, bool wipe, Vector3 dropAt)
    {
        // The half-second wait lets the sheet slide out before it is grabbed.
        StandIn.Run(0.5f);                                   // the sheet slides out of the roll
        // Takes the newest sheet, the last entry of the list.
        var sheet = roll.paperSheetList[^1].GetComponent<SheetOfPaper>();
        Assert.True(sheet.initialCompleted);
        StandIn.Press(0, StandIn.ScreenOf(sheet.transform.position)); StandIn.Step();
        // The wipe moves stay at y -1 within x -0.8 to 0.8, inside Bottom's span of x -1 to 1.
        if (wipe)
            foreach (var x in new[] { 0f, -0.8f, 0.8f, -0.8f, 0.8f, 0f })
            {
                StandIn.Move(0, StandIn.ScreenOf(new Vector3(x, -1, 0))); StandIn.Step(3);
            }
        StandIn.Move(0, StandIn.ScreenOf(new Vector3(dropAt.x, 1, 0))); StandIn.Step(3);   // around the bottom, not across it
        // For a dropAt of (3,-0.8) the release point lies inside the bowl's x 2 to 4 and y -1.5 to
        // -0.5.
        StandIn.Move(0, StandIn.ScreenOf(dropAt)); StandIn.Step(3);
        StandIn.Release(0); StandIn.Step();
        StandIn.Run(1f);                                     // it falls
        return sheet;
    }

    /// <summary>The room's left wall and floor, which bound where a thing pushed out of the sink circle may go.</summary>
    static RoomBorders Borders()
    {
        // The left wall is 10 tall at x -7. The floor is 14 wide and 0.5 thick at y -5, so its top
        // is at -4.75; it is put on the Floor layer so sheets stop on it.
        var borders = new GameObject("Borders").AddComponent<RoomBorders>();
        borders.leftBorder = new GameObject("Left");
        borders.leftBorder.transform.position = new Vector3(-7, 0, 0);
        borders.leftBorder.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 10);
        borders.bottomBorder = new GameObject("Floor") { layer = Floor };
        borders.bottomBorder.transform.position = new Vector3(0, -5, 0);
        borders.bottomBorder.AddComponent<BoxCollider2D>().size = new Vector2(14, 0.5f);
        return borders;
    }

    [Fact]
    public void Belly_PeeThenPushes_MovesTheRoomToThePaperStep()
    {
        // A touchable belly with a 2-unit size at (0,-1).
        var belly = Touchable("Belly", new Vector3(0, -1, 0), 2f);
        belly.AddComponent<SpriteRenderer>();
        var stomach = belly.AddComponent<Stomach>();
        stomach.stomachGrowling = new AudioClip("growl", 1f);
        stomach.pooDropBig = new AudioClip("poo", 0.3f);
        stomach.stomachPushSounds = SceneSounds.instance.stomachPushSounds;
        stomach.pressCount = 3;                              // one more press than the scene has push clips
        stomach.timeToShit = 0.3f;
        stomach.maxScale = new Vector3(1.2f, 1.2f, 1);
        stomach.timeToScale = 0.5f;
        StandIn.Step();

        // The first tap pees: the Shit animation is entered, and after 0.6 s the character smiles
        // with the state still at Stomach.
        StandIn.Tap(belly.transform.position);
        Assert.True(Entered("Shit"));                        // peeing
        StandIn.Run(0.6f);                                   // a third of the pee clip
        Assert.True(IsIn("Smile"));
        Assert.Equal(CurrentToiletState.stateEnum.Stomach, state.state);

        // Three pushes. push % 2 gives clips push0, push1, push0, cycling the two scene clips.
        for (int push = 0; push < 3; push++)
        {
            StandIn.Tap(belly.transform.position);
            Assert.True(IsIn("Shit"));
            StandIn.Run(0.8f);                               // the push ends, the poo drops
            Assert.True(Played("push" + push % 2));
        }
        Assert.True(Played("poo"));
        // All three presses are counted, and after the last one the room moves on to Paper.
        Assert.Equal(3, stomach.pressCounter);
        Assert.Equal(CurrentToiletState.stateEnum.Paper, state.state);
    }

    [Fact]
    public void WayOut_PulsesOnceTheRoomIsDone_AndAReleaseOnItClosesTheCurtainsAndLeaves()
    {
        string loaded = null;
        // Captures the name of the scene that gets loaded instead of loading it.
        StandIn.SceneBuilder = name => loaded = name;
        var curtainsObj = new GameObject("Curtains");
        var curtains = curtainsObj.AddComponent<Curtains>();
        // The curtains start at x ±12 and close to ±3.
        curtains.leftCurtain = new GameObject("Left"); curtains.leftCurtain.transform.position = new Vector3(-12, 0, 0);
        curtains.rightCurtain = new GameObject("Right"); curtains.rightCurtain.transform.position = new Vector3(12, 0, 0);
        curtains.leftClosedPosition = new Vector3(-3, 0, 0);
        curtains.rightClosedPosition = new Vector3(3, 0, 0);

        var button = Touchable("SinkButton", new Vector3(4, -3, 0));
        var sink = button.AddComponent<Sink>();
        // The sink is marked as the exit button; it scales between minScale 1 and maxScale 1.3.
        sink.scriptForButton = sink.button = true;
        sink.curtainsObj = curtainsObj;
        sink.minScale = Vector3.one; sink.maxScale = new Vector3(1.3f, 1.3f, 1);
        sink.timeToScale = 0.5f;
        sink.timeBeetweenDrops = 0.5f;
        sink.waterDrop = new[] { new AudioClip("drop", 0.2f) };
        sink.particleSys = new GameObject("Drops").AddComponent<ParticleSystem>();
        sink.particleSys.enableEmission = false;
        sink.particleSys.startLifetime = 0.4f;

        // Paper and flush are done but spray is not, so after 1 s the button is not ready and
        // keeps its scale.
        state.state = CurrentToiletState.stateEnum.Paper;
        state.paper = state.toiletFlush = true;
        StandIn.Run(1f);
        Assert.False(sink.readyForExit);                     // the spray is not done yet
        Assert.Equal(Vector3.one, button.transform.localScale);

        // Once spray is done the button becomes ready within 0.25 s and has grown past 1.05.
        state.spray = true;
        StandIn.Run(0.25f);
        Assert.True(sink.readyForExit);
        Assert.True(button.transform.localScale.x > 1.05f);  // pulsing
        StandIn.Run(1f);
        Assert.True(Played("drop"));                         // the tap drips as a reminder
        // With the state destroyed, two frames later the drip particles have stopped.
        Object.Destroy(state.gameObject); StandIn.Step(2);   // no toilet state: nothing to remind of
        Assert.False(sink.particleSys.enableEmission);

        // A tap on the ready button starts closing the curtains; 1.5 s later they are closed and
        // SinkScene has been requested.
        StandIn.Tap(button.transform.position);
        Assert.True(curtains.closing);
        StandIn.Run(1.5f);
        Assert.True(curtains.closed);
        Assert.Equal("SinkScene", loaded);
    }

    [Fact]
    public void Spray_DraggingTheBottleSprays_UntilTheSprayStepIsDone()
    {
        state.state = CurrentToiletState.stateEnum.Paper;
        var sinkCenter = new GameObject("SinkCenter");
        sinkCenter.transform.position = new Vector3(-5, -3, 0);
        var bottleObj = Touchable("Spray", new Vector3(3, 2, 0));
        bottleObj.AddComponent<SpriteRenderer>();
        var bottle = bottleObj.AddComponent<BottleOfSpray>();
        // The only bottle, marked as the main one, with no other bottles.
        bottle.mainSpray = true;
        bottle.inAirLayerNumber = bottle.onGroundLayerNumber = bottleObj.layer;
        bottle.mainSprayBottle = bottle;
        bottle.otherBottles = new BottleOfSpray[0];
        bottle.toSprayTime = 1f;
        bottle.aerosolSound = new AudioClip("aerosol", 2f);
        bottle.entryObject = Child("Entry", bottleObj, new Vector3(0, 0.5f, 0));
        bottle.sprayEntry = bottle.entryObject;
        bottle.targetObjects = new System.Collections.Generic.List<GameObject>();
        bottle.rotateColliderObject = Child("RotatingCollider", bottleObj, Vector3.zero);
        bottle.collider1 = Child("Collider1", bottleObj, Vector3.zero);
        bottle.collider2 = Child("Collider2", bottleObj, Vector3.zero);
        // A small and a big particle template, each under its own inactive holder, with particles
        // living 0.5 s.
        foreach (var big in new[] { false, true })
        {
            var prefab = Prefab(big ? "SprayBig" : "Spray");
            prefab.AddComponent<ParticleSystem>().startLifetime = 0.5f;
            prefab.AddComponent<ParticleSystemRenderer>();
            if (big) bottle.sprayParticlesPrefabBig = prefab; else bottle.sprayParticlesPrefab = prefab;
        }
        bottle.sinkCenterObj = sinkCenter;
        bottle.sinkDiameter = 1.5f;
        bottle.roomBorders = Borders();
        bottle.shelf = new GameObject("Shelf");
        bottle.shelf.AddComponent<SpriteRenderer>();
        bottle.shelf.transform.position = new Vector3(3, 5, 0);
        StandIn.Step();

        StandIn.Press(0, StandIn.ScreenOf(bottleObj.transform.position)); StandIn.Step();
        // Ten moves of 0.2 to the left, one frame each, carry the bottle from x 3 to 3 - 2 = 1.
        for (int i = 1; i <= 10; i++) { StandIn.Move(0, StandIn.ScreenOf(new Vector3(3 - i * 0.2f, 2, 0))); StandIn.Step(); }
        Assert.Equal(1f, bottleObj.transform.position.x, 2);    // carried by the finger
        var particles = bottleObj.GetComponentsInChildren<ParticleSystem>();
        // Exactly two particle systems, the clones of the small and big templates, sit under the
        // bottle while it sprays.
        Assert.Equal(2, particles.Length);
        Assert.True(particles[0].particleCount > 0);             // spraying
        Assert.Same(bottle.aerosolSound, AudioPlayer.instance.sfxPlayer.clip);
        Assert.True(AudioPlayer.instance.sfxPlayer.isPlaying);
        Assert.True(IsIn("Smelling"));
        Assert.False(state.spray);                               // not sprayed long enough yet

        // A further 0.7 s of holding crosses toSprayTime before release.
        StandIn.Run(0.7f);
        StandIn.Release(0); StandIn.Step(2);
        Assert.True(state.spray);
        Assert.True(IsIn("IdleAnimations"));                     // stops smelling when let go
        Assert.False(AudioPlayer.instance.sfxPlayer.isPlaying);
        // The 0.6 s wait is longer than the 0.5 s particle lifetime, so the spray clones are gone.
        StandIn.Run(0.6f);                                       // the sprays fade out and are gone
        Assert.Empty(bottleObj.GetComponentsInChildren<ParticleSystem>());

        // With the animation manager destroyed, a second drag must still move the bottle and play
        // the aerosol sound.
        Object.Destroy(character.GetComponent<CharacterAnimationManager>());   // a character without its animations
        StandIn.Press(0, StandIn.ScreenOf(bottleObj.transform.position)); StandIn.Step();
        StandIn.Move(0, StandIn.ScreenOf(new Vector3(1, 2, 0))); StandIn.Step(3);
        Assert.Equal(1f, bottleObj.transform.position.x, 2);    // the bottle still sprays where the finger takes it
        Assert.True(AudioPlayer.instance.sfxPlayer.isPlaying);
    }

    [Fact]
    public void Flush_PullingTheRopeFlushes_AndSetsToiletFlush()
    {
        state.state = CurrentToiletState.stateEnum.Paper;
        state.paper = true;
        var ropeObj = Touchable("Rope", new Vector3(5, 2, 0));
        ropeObj.AddComponent<SpriteRenderer>();
        // The spring rests at distance 1.
        ropeObj.AddComponent<SpringJoint2D>().distance = 1f;
        var rope = ropeObj.AddComponent<ToiletRope>();
        rope.ropeEntry = new GameObject("RopeEntry");
        rope.ropeEntry.transform.position = new Vector3(5, 4, 0);
        rope.radiusCenterObj = new GameObject("RopeCenter");
        rope.radiusCenterObj.transform.position = new Vector3(5, 2, 0);
        rope.ropeReachRadius = 1.5f;
        rope.distanceToPlaySound = 1f;
        rope.toiletFlushSound = new AudioClip("flush", 2f);
        StandIn.Step();
        // On the first frame the spring is stretched to 4, and it is back to 1 on the next.
        Assert.Equal(4f, ropeObj.GetComponent<SpringJoint2D>().distance);   // a tug as a reminder
        StandIn.Step();
        Assert.Equal(1f, ropeObj.GetComponent<SpringJoint2D>().distance);

        // Dragged to (5,-2), the rope is held on its reach circle: centre (5,2) minus radius 1.5
        // gives (5,0.5).
        StandIn.Drag(ropeObj.transform.position, new Vector3(5, -2, 0));
        Assert.Equal(new Vector3(5, 0.5f, 0), ropeObj.transform.position); // held on its reach circle
        Assert.True(Played("flush"));
        Assert.True(state.toiletFlush);
        Assert.True(IsIn("Smile"));
    }

    [Fact]
    public void ToiletPaper_SheetsThatWipedAndFellInTheToilet_AreCounted_UntilPaperIsDone()
    {
        state.state = CurrentToiletState.stateEnum.Paper;
        // Two sheets are needed.
        var roll = PaperRoll(2);
        StandIn.Step();
        // After one frame the roll has handed out one sheet and played its roll-out sound.
        Assert.Single(roll.paperSheetList);                  // the roll hands out a sheet
        Assert.True(Played("rollOut"));

        // The first sheet is wiped and dropped in the bowl: the character laughs, both sounds
        // play, the sheet is destroyed and counted once, and the paper step is not yet done.
        var first = PlaySheet(roll, true, new Vector3(3, -0.8f, 0));
        Assert.True(Entered("LaughLoopStart"));               // the character laughs while wiped
        Assert.True(Played("wiped"));
        Assert.True(Played("plop"));
        Assert.True(first == null);                          // gone down the toilet
        Assert.Equal(1, roll.paperSheetCounter);
        Assert.False(state.paper);

        // The second counted sheet meets the need of 2: paper becomes true, the character leans
        // back, and half a second later the roll's list is empty.
        PlaySheet(roll, true, new Vector3(3, -0.8f, 0));
        Assert.Equal(2, roll.paperSheetCounter);
        Assert.True(state.paper);
        Assert.True(IsIn("LeanBackwards"));
        StandIn.Run(0.5f);
        Assert.Empty(roll.paperSheetList);                   // no more sheets once done
    }

    [Fact]
    public void ToiletPaper_ASheetOnTheFloorOrAnUnusedOne_IsNotCounted()
    {
        state.state = CurrentToiletState.stateEnum.Paper;
        // A single sheet is needed.
        var roll = PaperRoll(1);
        StandIn.Step();

        // Dropped at (-1,0), outside the bowl's x span of 2 to 4, the wiped sheet falls onto the
        // floor and stays in the scene uncounted.
        var onFloor = PlaySheet(roll, true, new Vector3(-1, 0, 0));
        Assert.True(onFloor.isUsed);
        Assert.False(onFloor == null);                       // it lies on the floor
        Assert.InRange(onFloor.transform.position.y, -4.3f, -4.1f);  // resting on the floor (its top is at -4.75)
        Assert.True(IsIn("PointToAss"));
        Assert.Equal(0, roll.paperSheetCounter);

        // Tapping the roll gives a second sheet; the list holds 2 because the sheet on the floor
        // is still in it.
        StandIn.Tap(roll.transform.position);                // the roll gives another sheet
        Assert.Equal(2, roll.paperSheetList.Count);
        // An unwiped sheet dropped in the bowl is destroyed but not counted, so paper stays false.
        var unused = PlaySheet(roll, false, new Vector3(3, -0.8f, 0));
        Assert.True(unused == null);                         // flushed away, but not counted
        Assert.Equal(0, roll.paperSheetCounter);
        Assert.False(state.paper);
    }

    [Fact]
    public void HandTowel_RubbedOverAWetHand_DriesIt_ShutsTheTap_AndTheCharacterSmiles()
    {
        new GameObject("CharacterCreator").AddComponent<CharacterCreator>();
        // The animation handler gets both eyes and both eyeballs as children of the character.
        var eyes = character.gameObject.AddComponent<CharacterAnimationHandler>();
        eyes.animator = character;
        eyes.leftEye = Child("Eye_L", character.gameObject, Vector3.zero);
        eyes.rightEye = Child("Eye_R", character.gameObject, Vector3.zero);
        eyes.leftEyeBall = Child("EyeBall_L", eyes.leftEye, Vector3.zero);
        eyes.rightEyeBall = Child("EyeBall_R", eyes.rightEye, Vector3.zero);

        var tapObj = Touchable("Tap", new Vector3(5, 3, 0));
        var tap = tapObj.AddComponent<ToiletSinkTap>();
        tap.waterRunning = new AudioClip("water", 1f);
        tap.waterStreamObj = Child("Stream", tapObj, new Vector3(0, -1, 0));

        // Two wet hands at x -1 and x 1, each emitting at rate 10 with an EmissionDisabler.
        var hands = new[] { new Vector3(-1, 0, 0), new Vector3(1, 0, 0) }.Select(at =>
        {
            var hand = new GameObject("Hand");
            hand.transform.position = at;
            hand.AddComponent<ParticleSystem>().emissionRate = 10;
            hand.AddComponent<EmissionDisabler>();
            return hand;
        }).ToList();

        var soap = new GameObject("Soap");
        soap.transform.position = new Vector3(-2, -3, 0);
        var soapSprite = soap.AddComponent<SpriteRenderer>();
        // The soap's renderer is handed to the towel as otherSpriteRenderer.
        soap.AddComponent<SoapCommon>();

        var towelObj = Touchable("Towel", new Vector3(-4, -3, 0));
        var towelSprite = towelObj.AddComponent<SpriteRenderer>();
        var towel = towelObj.AddComponent<ToiletTowel>();
        // The towel shows its on-ground sprite at the start and swaps to inAirSprite while held.
        towel.onGroundSprite = towelSprite.sprite = new Sprite();
        towel.inAirSprite = new Sprite();
        towel.onGroundCollider = Child("OnGroundCollider", towelObj, Vector3.zero);
        towel.inAirCollider = Child("InAirCollider", towelObj, Vector3.zero);
        towel.entryObjNew = Child("Entry", towelObj, Vector3.zero);
        towel.entryObjNew2 = Child("Entry2", towelObj, new Vector3(0, 0.3f, 0));
        towel.hands = hands;
        towel.otherSpriteRenderer = soapSprite;
        towel.brushingSound = new AudioClip("rub", 1f);
        StandIn.Step();

        // Tapping the tap starts the water and its loop on sfxLoopingPlayer2.
        StandIn.Tap(tapObj.transform.position);              // the tap runs
        Assert.True(tap.opened);
        Assert.True(tap.waterStreamObj.activeSelf);
        Assert.Same(tap.waterRunning, AudioPlayer.instance.sfxLoopingPlayer2.clip);

        // Taking the towel shuts the tap, clears the loop clip and switches to the in-air sprite.
        StandIn.Press(0, StandIn.ScreenOf(towelObj.transform.position)); StandIn.Step();
        Assert.False(tap.opened);                            // taking the towel shuts the tap
        Assert.Same(towel.inAirSprite, towelSprite.sprite);
        Assert.False(tap.waterStreamObj.activeSelf);
        Assert.Null(AudioPlayer.instance.sfxLoopingPlayer2.clip);
        // Eighteen moves alternate between x -1.5 and -0.5 at y 0, two frames each, which is 0.5
        // either side of the left hand at x -1. The right hand at x 1 is never reached.
        for (int i = 0; i < 18; i++)
        {
            StandIn.Move(0, StandIn.ScreenOf(new Vector3(i % 2 == 0 ? -1.5f : -0.5f, 0, 0))); StandIn.Step(2);
        }
        Assert.True(IsIn("SmileStart"));
        Assert.True(Played("rub"));                          // rubbing sound while it moves
        var wet = hands.Select(h => h.GetComponent<ParticleSystem>()).ToList();
        Assert.Equal(0f, wet[0].emissionRate);               // the rubbed hand is dry
        Assert.False(wet[0].enableEmission);
        Assert.Equal(10f, wet[1].emissionRate);              // the other one still drips

        // Letting go returns the character to idle, clears the rubbing loop and lays the towel
        // down.
        StandIn.Release(0); StandIn.Run(0.5f);
        Assert.True(IsIn("IdleAnimations"));
        Assert.Null(AudioPlayer.instance.sfxLoopingPlayer.clip);
        Assert.Same(towel.onGroundSprite, towelSprite.sprite);   // laid down again

        Object.Destroy(character.GetComponent<CharacterAnimationManager>());   // a character without its animations
        // With the animation manager destroyed, the towel is dragged away from the hands and must
        // end on its on-ground sprite.
        StandIn.Drag(towelObj.transform.position, new Vector3(-5, -4, 0));     // away from the hands
        Assert.Same(towel.onGroundSprite, towelSprite.sprite);
    }
}
