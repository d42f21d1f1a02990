/*
 * Builds a dressing room in code and drives it with simulated touches and frame steps to check
 * each job: the towel drying body and hair, the comb, the wardrobe doors and rail, garments worn
 * or hung back, the exit, the perfume and the skin dye. The constructor sets up the shared pieces:
 * the DressStates flags, the boy's Animator, the hair morpher, the center collider and the
 * clothing slots. Each test then adds its own tools through builders such as Tool, Towel, Wardrobe
 * and Garment. Gestures go through Stroke, Lift and PullOut, which press, move and release finger
 * 0 through StandIn with a frame between moves, so how many frames a test runs before asserting
 * decides what it sees.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The dressing room: towel, comb, perfume, skin dye, wardrobe and the way out.</summary>
public class DressRoomTests : SceneTest
{
    /// <summary>
    /// Flags the room's jobs set when done (dryBody, dryHairs, hairCombed, perfume, dressTop,
    /// dressBottom, dressBoots, dyed, driveIn); tests read them, and some set them directly to skip
    /// earlier jobs.
    /// </summary>
    readonly DressStates states;
    /// <summary>
    /// Its history lists the state names played, which tests search for reactions such as
    /// SmileStart, Wow and Smelling.
    /// </summary>
    readonly Animator animator;
    readonly CharacterCreator creator;
    readonly CharacterHairMorpher hair;
    /// <summary>
    /// The character's center: a 2 x 4 box collider at the boy's origin that garments are given as
    /// their target and under which the body slots hang.
    /// </summary>
    readonly GameObject center;
    /// <summary>Holds the prefabs: inactive itself, so they do not run, while their clones do.</summary>
    readonly GameObject assets;

    /// <summary>The room as its scene holds it: state, sound, the boy with his hair and body slots.</summary>
    public DressRoomTests()
    {
        assets = new GameObject("Assets");
        assets.SetActive(false);
        new GameObject("InAirChecker").AddComponent<InAirChecker>();
        new GameObject("AudioPlayer").AddComponent<AudioPlayer>();
        states = new GameObject("DressStates").AddComponent<DressStates>();
        var boy = new GameObject("Boy");
        animator = boy.AddComponent<Animator>();
        animator.Play("IdleAnimations");
        boy.AddComponent<CharacterAnimationManager>();
        var handler = boy.AddComponent<CharacterAnimationHandler>();
        handler.animator = animator;
        // Each line stores the eye and also parents its eyeball under it: eye_L under the boy,
        // then eyeBall_L under eye_L.
        handler.leftEyeBall = Child(handler.leftEye = Child(boy, "eye_L"), "eyeBall_L");
        handler.rightEyeBall = Child(handler.rightEye = Child(boy, "eye_R"), "eyeBall_R");

        // The hair sits 3 above the boy, which is why the comb test strokes at y 3.
        hair = Child(boy, "Hair", new Vector3(0, 3, 0)).AddComponent<CharacterHairMorpher>();
        hair.hairParts = new[] { Child(hair.gameObject, "hairPart") };
        hair.hairParts[0].AddComponent<SkinnedMeshRenderer>();
        // One multiplier for the single hair part, paired by index with hairParts.
        hair.hairPartBrushSpeedMultipliers = new[] { 1f };
        // The tests' rub counts and comb strokes are sized to these rates, so changing them shifts
        // when isHairDry and the Tidy state are reached.
        hair.dryingSpeed = 5;
        hair.brushingSpeed = 20;

        center = Child(boy, "center");
        // 2 wide and 4 tall around the boy's origin, so y runs from -2 to 2: it covers both wet
        // spots at y 1 and -1 and the dress drop point at the origin.
        center.AddComponent<BoxCollider2D>().size = new Vector2(2, 4);
        creator = new GameObject("CharacterCreator").AddComponent<CharacterCreator>();
        creator.characterHairMorpher = hair;
        creator.characterCenter = center;
        creator.top = Child(boy, "top"); creator.bottom = Child(boy, "bottom");
        creator.socks = Child(boy, "socks"); creator.boots = Child(boy, "boots");
        // Each slot gets a MeshRenderer so a worn garment's texture can be read from it, as the
        // wardrobe test does with creator.top.
        foreach (var slot in new[] { creator.top, creator.bottom, creator.socks, creator.boots })
            slot.AddComponent<MeshRenderer>();
    }

    /// <summary>
    /// Parents with worldPositionStays false, so `local` is measured from the parent; the default
    /// places the child on the parent's origin.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 local = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = local;
        return go;
    }

    /// <summary>
    /// A free-standing area with a box collider but no Touch layer or component, used for wet
    /// spots, face, body and dye targets rather than for fingers to grab.
    /// </summary>
    static GameObject Area(string name, Vector3 at, float width, float height)
    {
        var go = new GameObject(name);
        go.transform.position = at;
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go;
    }

    /// <summary>
    /// A 4 x 4 texture named after its garment; Assert.Same on the worn texture compares against
    /// this exact object.
    /// </summary>
    static Texture2D Texture(string name) => new Texture2D(4, 4) { name = name };

    /// <summary>A finger goes down on the first point and moves through the others, 8 frames a leg.</summary>
    static void Stroke(params Vector3[] points)
    {
        // Finger 0 is pressed and one frame runs before any move, so the press is handled on its
        // own frame; with a single point the stroke is a press with no movement.
        StandIn.Press(0, StandIn.ScreenOf(points[0])); StandIn.Step();
        for (int i = 1; i < points.Length; i++)
            for (int s = 1; s <= 8; s++)
            {
                // Because s runs 1 to 8, each leg ends exactly on points[i] and never repeats its
                // start point. For example, a leg from y 0 to y -1.6 steps through -0.2, -0.4 and
                // so on up to -1.6.
                StandIn.Move(0, StandIn.ScreenOf(Vector3.Lerp(points[i - 1], points[i], s / 8f)));
                StandIn.Step();
            }
    }

    /// <summary>
    /// Releases finger 0 and runs one frame so the release is handled before the next assertion.
    /// </summary>
    static void Lift() { StandIn.Release(0); StandIn.Step(); }

    /// <summary>
    /// A draggable tool with its shadow. It stays inactive while set up, so Awake sees the scene's
    /// fields.
    /// </summary>
    T Tool<T>(string name, Vector3 at, System.Action<T> setUp) where T : Returnable2DObject
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = at;
        go.AddComponent<SpriteRenderer>();
        var tool = go.AddComponent<T>();
        tool.shadowObj = Child(go, "shadow");
        setUp(tool);
        go.SetActive(true);
        return tool;
    }

    /// <summary>The object's touch area, switched on when the object appears.</summary>
    static GameObject TouchObj(GameObject parent, float size = 1.5f)
    {
        // The area starts at the parent's position with a square collider of `size`; SetParent
        // with true keeps that world position while attaching it.
        var touchObj = Touchable(parent.name + "Touch", parent.transform.position, size);
        touchObj.transform.SetParent(parent.transform, true);
        // Tests read activeSelf on this object to tell whether the tool or garment has appeared.
        touchObj.SetActive(false);
        return touchObj;
    }

    /// <summary>The towel at its place, and two wet spots on the body, each dripping.</summary>
    ToiletTowel2 Towel(out GameObject[] spots)
    {
        // Two 1.5 x 1.5 areas, the chest at y 1 and the legs at y -1, each with an
        // EmissionDisabler; the tests read a ParticleSystem's emissionRate on each spot as the
        // wetness left there.
        spots = new[] { new Vector3(0, 1, 0), new Vector3(0, -1, 0) }.Select(at =>
        {
            var spot = Area("wet", at, 1.5f, 1.5f);
            spot.AddComponent<EmissionDisabler>();
            return spot;
        }).ToArray();
        // Copied to a local because an out parameter cannot be used inside the lambda below.
        var wetPlaces = spots;
        return Tool<ToiletTowel2>("Towel", new Vector3(-5, -3, 0), t =>
        {
            // Unlike TouchObj's areas, the towel's touch area is left active, and as a child it
            // moves with the towel.
            Touchable("TowelTouch", t.transform.position, 1.5f).transform.SetParent(t.transform, true);
            t.wetPlaces.AddRange(wetPlaces);
            t.brushingParticleEffect = Child(t.gameObject, "rubParticles").AddComponent<ParticleSystem>();
            t.entryObj = Child(t.gameObject, "entry", new Vector3(0, 0.3f, 0));
            t.entryObj2 = Child(t.gameObject, "entry2", new Vector3(0, -0.3f, 0));
            t.characterCreator = creator;
        });
    }

    /// <summary>Rubs the towel up and down over both spots, then lets go.</summary>
    static void Rub(ToiletTowel2 towel, int passes)
    {
        // Each pass goes to y 1.5 and then to -1.5, crossing both spot centers. With passes 3 the
        // path is start, up, down, up, down, up, down, which makes 48 moves after the press.
        var up = new Vector3(0, 1.5f, 0); var down = new Vector3(0, -1.5f, 0);
        Stroke(new[] { towel.transform.position }.Concat(Enumerable.Range(0, passes).SelectMany(_ => new[] { up, down })).ToArray());
        Lift();
    }

    [Fact]
    public void Towel_RubbedOverTheWetBody_DriesBodyAndHair_AndTheWardrobeDrivesIn()
    {
        var towel = Towel(out var spots);
        // The leg-spot assertion below uses the same 0.4: after the partial rub, its emission must
        // be at most 0.4 of the untouched chest's.
        towel.percentageToBeDry = 0.4f;
        var bath = new GameObject("Bath"); var wardrobe = new GameObject("Wardrobe");
        // The bath goes from x -3 to -12 and the wardrobe from 12 to 4 at speed 10; the 1 s run at
        // the end checks that both have reached their end positions.
        var driveIn = new GameObject("DriveIn").AddComponent<DriveIn>();
        driveIn.bath = bath; driveIn.cupboard = wardrobe; driveIn.speed = 10;
        driveIn.startBathPosition = new Vector3(-3, 0, 0); driveIn.endBathPosition = new Vector3(-12, 0, 0);
        driveIn.startCupboardPosition = new Vector3(12, 0, 0); driveIn.endCupboardPosition = new Vector3(4, 0, 0);
        // One frame so the new components start before the first touch.
        StandIn.Step();

        // Rubbing only the legs dries them, but the chest is still wet: the body is not dry yet.
        float chest = spots[0].GetComponent<ParticleSystem>().emissionRate;
        // The stroke goes from the towel's place to the legs, then back and forth between y -0.6
        // and -1.4. These points lie inside the leg spot (y -1.75 to -0.25) and outside the chest
        // spot (y 0.25 to 1.75).
        Stroke(towel.transform.position, new Vector3(0, -0.6f, 0), new Vector3(0, -1.4f, 0), new Vector3(0, -0.6f, 0),
            new Vector3(0, -1.4f, 0), new Vector3(0, -0.6f, 0), new Vector3(0, -1.4f, 0), new Vector3(0, -0.6f, 0));
        Lift();
        Assert.True(spots[1].GetComponent<ParticleSystem>().emissionRate <= 0.4f * chest);
        // Exact equality: a spot the towel never crossed keeps its starting rate.
        Assert.Equal(chest, spots[0].GetComponent<ParticleSystem>().emissionRate);
        Assert.False(states.dryBody || states.dryHairs || states.driveIn);
        // SmileStart plays during the partial rub, even though nothing is dry yet.
        Assert.Contains("SmileStart", animator.history);
        // Three full passes finish both spots, and all three flags, the drive-in included, turn
        // true.
        Rub(towel, 3);
        Assert.All(spots, s => Assert.Equal(0, s.GetComponent<ParticleSystem>().emissionRate));
        Assert.True(states.dryBody && states.dryHairs && states.driveIn);
        // The hair dried under the towel and, left alone, looks messy.
        Assert.True(hair.isHairDry);
        // The Messy blend shape is at its full weight of 100.
        Assert.Equal(100, hair.hairParts[0].GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight((int)CharacterHairMorpher.HairBlendShape.Messy));

        // Vector3 == in Unity allows only a tiny tolerance, so both objects must stop on their end
        // positions without overshooting.
        StandIn.Run(1f);
        Assert.True(wardrobe.transform.position == new Vector3(4, 0, 0));
        Assert.True(bath.transform.position == new Vector3(-12, 0, 0));
    }

    [Fact]
    public void Comb_AppearsOnceDry_AngersOnWetHair_CombsDryHairTidy_AndTheCharacterThanks()
    {
        var towel = Towel(out _);
        // The comb sits at (5, -3), opposite the towel; its touch area starts off, and its entry
        // point is the teeth child.
        var comb = Tool<CombDress>("Comb", new Vector3(5, -3, 0), c =>
        {
            c.touchObj = TouchObj(c.gameObject);
            c.entryObj = Child(c.gameObject, "teeth");
        });
        // While the body is still wet, half a second passes and the comb stays hidden.
        StandIn.Run(0.5f);
        Assert.False(comb.touchObj.activeSelf);

        // A short rub over both spots dries the body; the hair is still wet when the comb appears.
        Stroke(towel.transform.position, new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 0, 0), new Vector3(-0.5f, 0, 0));
        Lift();
        // The dryBody and dryHairs flags are true while hair.isHairDry is false: the state flags
        // and the morpher's own dryness are tracked apart.
        Assert.True(states.dryBody && states.dryHairs);
        Assert.False(hair.isHairDry);
        // Within a second of the flags being set, the comb's touch area switches on.
        StandIn.Run(1f);
        Assert.True(comb.touchObj.activeSelf);
        // A tap on the comb while the hair is still wet makes the character angry.
        StandIn.Tap(comb.transform.position);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Angry"));

        // Four more passes dry the hair itself.
        Rub(towel, 4);
        Assert.True(hair.isHairDry);
        var part = hair.hairParts[0].GetComponent<SkinnedMeshRenderer>();
        // Two strokes across the hair at y 3, between x -0.4 and 0.4; the finger is still down
        // when the Tidy state is checked.
        Stroke(comb.transform.position, new Vector3(-0.4f, 3, 0), new Vector3(0.4f, 3, 0), new Vector3(-0.4f, 3, 0), new Vector3(0.4f, 3, 0));
        Assert.Equal(CharacterHairMorpher.HairState.Tidy, hair.currHairState);
        Assert.Equal(100, part.GetBlendShapeWeight((int)CharacterHairMorpher.HairBlendShape.Tidy));
        // Combing only counts after the finger lifts and half a second passes: hairCombed and
        // ThankYou come then.
        Lift();
        StandIn.Run(0.5f);
        Assert.True(states.hairCombed);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("ThankYou"));
    }

    /// <summary>
    /// The wardrobe at x 4: closed doors over a cupboard whose rail holds one hook of each given
    /// clothe type, 2 apart from y 3 down; cupboard, rail and hooks drive in together.
    /// </summary>
    DressCupboard Wardrobe(out Doors doors, params int[] hookTypes)
    {
        var wardrobe = new GameObject("Wardrobe");
        // The wardrobe starts at y -0.5, which doors.closedCupboardPos records below; opening
        // raises it to (4, 0, 0).
        wardrobe.transform.position = new Vector3(4, -0.5f, 0);
        var rail = Touchable("Rail", wardrobe.transform.position);
        rail.transform.SetParent(wardrobe.transform, true);
        // Scaled 4 x 8, so the rail's unit box collider covers x 2 to 6 and 8 units of height
        // around the wardrobe.
        rail.transform.localScale = new Vector3(4, 8, 1);
        rail.AddComponent<SpriteRenderer>();
        var cupboard = rail.AddComponent<DressCupboard>();
        // The rail carries the cupboard component and also serves as its bounds.
        cupboard.boundsOfCupboard = rail;
        cupboard.swipeSpeedLoweringMultiplayer = 1.5f;
        cupboard.placesForClothes = hookTypes.Select((type, i) =>
        {
            // Hooks sit at local y 3.5, 1.5, -0.5 and so on; with the wardrobe at y -0.5 that is
            // world y 3, 1, -1, and so on.
            var hook = Child(wardrobe, "hook" + i, new Vector3(0, 3.5f - 2 * i, 0)).AddComponent<PlaceInCupboard>();
            hook.gameObject.AddComponent<SpriteRenderer>();
            hook.clotheType = type;
            // Garments hang from a point 0.5 below their hook.
            hook.placeToHang = Child(hook.gameObject, "hanger", new Vector3(0, -0.5f, 0));
            return hook.gameObject;
        }).ToList();
        cupboard.clothes = new System.Collections.Generic.List<GameObject>();
        // The first and last hooks mark the ends of the rail; with a single hook both are the same
        // object.
        cupboard.firstHangling = cupboard.placesForClothes[0];
        cupboard.lastHangling = cupboard.placesForClothes.Last();

        var doorsObj = Child(wardrobe, "Doors");
        // The doors are touchable like Touchable's objects but need two colliders, so they are
        // built by hand.
        doorsObj.layer = LayerMask.NameToLayer("Touch");
        doorsObj.AddComponent<Touch>();
        doors = doorsObj.AddComponent<Doors>();
        // Closed, a 5 x 8 box over the wardrobe spans x 1.5 to 6.5; the tests' tap at x 1.7 hits
        // it but misses the rail.
        doors.closedDoorsCollider = doorsObj.AddComponent<BoxCollider2D>();
        // GetComponent returns the first BoxCollider2D added, which is the closed one just above.
        doors.closedDoorsCollider.GetComponent<BoxCollider2D>().size = new Vector2(5, 8);
        doors.openedDoorsCollider = doorsObj.AddComponent<BoxCollider2D>();
        doors.openedDoorsCollider.enabled = false;
        // Opened, the doors sit 3 to the right; the tests expect them at world x 7 with the
        // wardrobe at (4, 0).
        doors.relevantOpenedPosition = new Vector3(3, 0, 0);
        doors.cupboardObj = wardrobe;
        doors.closedCupboardPos = wardrobe.transform.position;
        doors.openedCupboardPos = new Vector3(4, 0, 0);
        doors.speed = 2;
        doors.canBeOpened = true;
        cupboard.cupboardDoors = doors;
        return cupboard;
    }

    /// <summary>A garment hung on the cupboard's hook.</summary>
    DressClothes Garment(DressCupboard cupboard, int hookIndex, string name, bool top, bool bottom, bool boots = false)
    {
        // The garment hangs from the hook's hanger and copies the hook's clothe type; a caller may
        // change the type afterwards, as one test does.
        var hook = cupboard.placesForClothes[hookIndex].GetComponent<PlaceInCupboard>();
        var go = Child(hook.placeToHang, name);
        go.AddComponent<SpriteRenderer>();
        var garment = go.AddComponent<DressClothes>();
        garment.top = top; garment.bottom = bottom; garment.boots = boots;
        garment.clotheType = hook.clotheType;
        garment.textureOnBody = Texture(name);
        garment.touchObj = TouchObj(go);
        // The garment has no shadows: the array is empty.
        garment.shadowObjs = new GameObject[0];
        garment.characterCenterAcctual = center;
        garment.comeBackSpeed = 20;
        // The hook is marked as taken, and the garment is listed in the cupboard.
        hook.isSomethingOnIt = true;
        cupboard.clothes.Add(go);
        return garment;
    }

    /// <summary>The wearer's slots, under the character's center.</summary>
    BodyClothes Body()
    {
        var body = new GameObject("BodyClothes").AddComponent<BodyClothes>();
        body.topClotheParentPlace = Child(center, "topPlace", new Vector3(0, 1, 0));
        body.bottomClotheParentPlace = Child(center, "bottomPlace", new Vector3(0, -1, 0));
        // Socks and boots share one feet place, 2 below the center.
        body.socksClotheParentPlace = body.bootsClotheParentPlace = Child(center, "feetPlace", new Vector3(0, -2, 0));
        return body;
    }

    /// <summary>
    /// A sideways drag on the rail beside a garment pulls it out; the finger carries it (1.5 above
    /// the finger) and lets it go with the garment at dropAt.
    /// </summary>
    static void PullOut(DressClothes garment, Vector3 dropAt)
    {
        var at = garment.transform.position;
        // The press starts 1 to the right of the garment, on the rail, then moves onto the garment
        // and carries it. The end point is 1.5 below dropAt because the garment rides 1.5 above
        // the finger. For example, dropAt zero ends the finger at (0, -1.5).
        Stroke(at + new Vector3(1, 0, 0), at, dropAt - new Vector3(0, 1.5f, 0));
        Lift();
    }

    [Fact]
    public void Wardrobe_TappedDoorsOpen_TheRailScrolls_AndAGarmentDroppedOnTheCharacterIsWorn()
    {
        // Hooks of types 1, 2, 1, 2 and 3 sit at world y 3, 1, -1, -3 and -5; the dress hangs on
        // the third, at y -1.
        var cupboard = Wardrobe(out var doors, 1, 2, 1, 2, 3);
        var dress = Garment(cupboard, 2, "dress", true, true);
        var hooks = cupboard.placesForClothes;
        var body = Body();
        StandIn.Step();

        // x 1.7 lies inside the closed doors (1.5 to 6.5) but left of the rail (2 to 6), so the
        // tap reaches the doors.
        StandIn.Tap(new Vector3(1.7f, 0, 0));
        Assert.True(doors.isOpened);
        // 1.5 s lets the doors reach x 7 and the wardrobe rise from y -0.5 to 0.
        StandIn.Run(1.5f);
        Assert.True(cupboard.canBeDragedClothes);
        Assert.True(doors.transform.position == new Vector3(7, 0, 0));
        Assert.True(doors.cupboardObj.transform.position == new Vector3(4, 0, 0));

        // Tapped shut, then tapped again while still closing: the doors open and stay open.
        StandIn.Tap(new Vector3(7, 0, 0));
        Assert.False(doors.isOpened);
        StandIn.Run(0.5f);
        // The second tap comes half a second into closing, at x 8, and reverses it; 2 s later the
        // doors are fully open again.
        StandIn.Tap(new Vector3(8, 0, 0));
        StandIn.Run(2f);
        Assert.True(doors.isOpened && doors.transform.position == new Vector3(7, 0, 0));

        // A swipe up moves the rail with the finger; lifted while still moving, the rail glides on.
        float hookY = hooks[0].transform.position.y;
        // The finger moves 1.5 up from y -2; the first check below expects hook 0 to have risen
        // about 1, between 0.9 and 1.1.
        Stroke(new Vector3(5, -2, 0), new Vector3(5, -0.5f, 0));
        float withFinger = hooks[0].transform.position.y;
        // A last move of 0.5 just before lifting leaves the rail moving at release; during the 1 s
        // run it is expected to glide 0.8 to 1 further.
        StandIn.Move(0, StandIn.ScreenOf(new Vector3(5, 0, 0)));
        Lift();
        StandIn.Run(1f);
        Assert.InRange(withFinger - hookY, 0.9f, 1.1f);
        Assert.InRange(hooks[0].transform.position.y - withFinger, 0.8f, 1f);

        // The dress is dropped at the origin, inside the center collider (y -2 to 2).
        PullOut(dress, Vector3.zero);
        // The hook frees as soon as the garment leaves it, before the garment lands.
        Assert.False(hooks[2].GetComponent<PlaceInCupboard>().isSomethingOnIt);
        StandIn.Run(1f);
        Assert.True(dress.onBodyNow);
        Assert.True(body.topNBottom);
        // Worn, the dress hangs under the top place, and its own Texture2D object goes onto
        // creator.top's material.
        Assert.Same(body.topClotheParentPlace.transform, dress.transform.parent);
        Assert.Same(dress.textureOnBody, creator.top.GetComponent<Renderer>().material.mainTexture);
        Assert.True(states.dressTop && states.dressBottom);
        // A dress is a top and a bottom but not boots, so dressBoots stays false.
        Assert.False(states.dressBoots);
        // Its touch area is on while worn, unlike while it hung on the hook.
        Assert.True(dress.touchObj.activeSelf);
        Assert.Contains("Wow", animator.history);
    }

    [Fact]
    public void GarmentDroppedOffTheCharacter_HangsBackOnTheFirstFreeHookOfItsType_AndSetsNoFlag()
    {
        // Hooks of types 1, 2 and 1: the boots are on hook 1 and the dress (type 1) on hook 2, so
        // hook 0 is the only free type-1 hook.
        var cupboard = Wardrobe(out var doors, 1, 2, 1);
        Garment(cupboard, 1, "boots", false, false, true);
        var dress = Garment(cupboard, 2, "dress", true, true);
        var freeHook = cupboard.placesForClothes[0].GetComponent<PlaceInCupboard>();
        Body();
        StandIn.Step();
        StandIn.Tap(new Vector3(1.7f, 0, 0));
        StandIn.Run(1.5f);

        // The dress is dropped at (-5, 3), well away from the character's center collider.
        PullOut(dress, new Vector3(-5, 3, 0));
        StandIn.Run(1.5f);
        // It ends parented to the free hook's hanger, at that hanger's exact position.
        Assert.Same(freeHook.placeToHang.transform, dress.transform.parent);
        Assert.True(freeHook.placeToHang.transform.position == dress.transform.position);
        Assert.True(freeHook.isSomethingOnIt);
        Assert.False(cupboard.placesForClothes[2].GetComponent<PlaceInCupboard>().isSomethingOnIt);
        Assert.False(dress.onBodyNow || dress.touchObj.activeSelf);
        Assert.False(states.dressTop || states.dressBottom);
        // Nothing was ever worn, so creator.top's material has no texture.
        Assert.Null(creator.top.GetComponent<Renderer>().material.mainTexture);
        Assert.DoesNotContain("Wow", animator.history);
    }

    [Fact]
    public void GarmentDroppedOffTheCharacter_WithEveryHookOfItsTypeTaken_StaysWhereItIsLetGo()
    {
        // The shirt hangs on the type-2 hook; the one hook of its own type holds the dress.
        var cupboard = Wardrobe(out _, 1, 2);
        Garment(cupboard, 0, "dress", true, true);
        var shirt = Garment(cupboard, 1, "shirt", true, false);
        // Garment copied type 2 from the hook; overriding it makes the shirt's type differ from
        // the hook it hangs on.
        shirt.clotheType = 1;
        Body();
        StandIn.Step();
        StandIn.Tap(new Vector3(1.7f, 0, 0));
        StandIn.Run(1.5f);

        PullOut(shirt, new Vector3(-5, 3, 0));
        StandIn.Run(1f);
        // It rests within 0.01 of the drop point (-5, 3), since no hook can take it.
        Assert.True(Vector2.Distance(new Vector2(-5, 3), shirt.transform.position) < 0.01f);
        Assert.False(shirt.onBodyNow || states.dressTop);
    }

    [Fact]
    public void Exit_FullyDressedAfterTheOtherJobs_IsReadyTwoSecondsAfterTheLastFingerLifts()
    {
        var exit = new GameObject("ExitButton").AddComponent<ExitButton>();
        // The other jobs are marked done directly, so only dressing remains.
        states.dryBody = states.dryHairs = states.hairCombed = states.perfume = true;
        var cupboard = Wardrobe(out var doors, 1, 2);
        var dress = Garment(cupboard, 0, "dress", true, true);
        var boots = Garment(cupboard, 1, "boots", false, false, true);
        Body();
        StandIn.Step();
        StandIn.Tap(new Vector3(1.7f, 0, 0));
        StandIn.Run(1.5f);

        // The dress goes first, onto the center.
        PullOut(dress, Vector3.zero);
        StandIn.Run(1f);
        Assert.Contains("Wow", animator.history);
        PullOut(boots, new Vector3(0, -1, 0));
        // Finger 1 goes down far off at (-6, 4) and stays there; while it is down, the exit stays
        // hidden even after the boots are worn and ThankYou plays.
        StandIn.Press(1, StandIn.ScreenOf(new Vector3(-6, 4, 0)));
        StandIn.Run(3f);
        Assert.True(states.dressBoots);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("ThankYou"));
        Assert.False(exit.gameObject.activeSelf);

        // Counting from the release, the exit is still hidden at 1.8 s and shown by 2.1 s: the two
        // seconds start when the last finger lifts.
        StandIn.Release(1);
        StandIn.Run(1.8f);
        Assert.False(exit.gameObject.activeSelf);
        StandIn.Run(0.3f);
        Assert.True(exit.gameObject.activeSelf);
    }

    [Fact]
    public void Perfume_SpraysOncePerIntervalOverFaceAndBody_ThenPerfumeIsSetAndTheCharacterThanks()
    {
        // The face spans y 2 to 4 and the body y -3 to 3, so the two overlap between y 2 and 3.
        var face = Area("face", new Vector3(0, 3, 0), 2, 2);
        var body = Area("body", new Vector3(0, 0, 0), 2, 6);
        // A 0.1 s clip; each play of it counts as one spray through AudioSource.played.
        var spray = new AudioClip("spray", 0.1f);
        var particles = Child(assets, "perfumeParticles");
        particles.AddComponent<ParticleSystem>().startLifetime = 0.1f;
        particles.AddComponent<ParticleSystemRenderer>();
        Child(particles, "mist").AddComponent<ParticleSystemRenderer>();
        var perfume = Tool<DressPerfume>("Perfume", new Vector3(-5, -3, 0), p =>
        {
            p.touchObj = TouchObj(p.gameObject);
            p.sprayEndObj = Child(p.gameObject, "nozzle", new Vector3(0, 0.5f, 0));
            p.sprayEndObj.AddComponent<SpriteRenderer>();
            p.perfumeEntry = Child(p.gameObject, "entry", new Vector3(0, 0.5f, 0));
            p.perfumeParticlesPrefab = particles;
            p.face = face; p.body = body;
            p.perfume = spray;
            // While the bottle is held, it sprays once every 0.3 s.
            p.timeBeetweenPerfumeSprays = 0.3f;
            p.timeToScaleSpayEndObj = 0.05f;
        });
        StandIn.Run(0.5f);
        Assert.False(perfume.touchObj.activeSelf);

        // Dry, the bottle appears and falls back to its place.
        states.dryBody = states.dryHairs = true;
        StandIn.Run(1f);
        Assert.True(perfume.touchObj.activeSelf);
        // After appearing, the bottle is back at its place at (-5, -3).
        Assert.True(perfume.transform.position == new Vector3(-5, -3, 0));

        // Held where face and body overlap: each spray counts once, one every 0.3 s while held.
        int Sprays() => AudioSource.played.Count(p => p.clip == spray);
        // The finger carries the bottle to (0, 1.6) and stays down.
        Stroke(perfume.transform.position, new Vector3(0, 1.6f, 0));
        // Frames are stepped until four sprays are heard, up to 60 frames.
        for (int i = 0; i < 60 && Sprays() < 4; i++) StandIn.Step();
        Assert.Equal(4, Sprays());
        // Four sprays are not yet enough for the perfume flag.
        Assert.False(states.perfume);
        Assert.Contains("Smelling", animator.history);
        // No spray comes in the 0.2 s after the fourth; by 0.35 s the fifth has come, within the
        // 0.3 s interval.
        StandIn.Run(0.2f);
        Assert.Equal(4, Sprays());
        StandIn.Run(0.15f);
        Assert.Equal(5, Sprays());
        // The fifth spray sets the perfume flag, and the character thanks.
        Assert.True(states.perfume);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("ThankYou"));
        Lift();
    }
    [Fact]
    public void SkinDye_ATapOnThePotGivesABall_ThatDyesTheBodyPartsItIsMovedOver()
    {
        // The dyed character's view: a camera drawing into one render texture shown on a material.
        var dyeCamera = new GameObject("DyeCamera");
        var view = dyeCamera.AddComponent<Create1ViewRenderTexture>();
        dyeCamera.AddComponent<ChangeRenderOrderForDyeChar>().replacementShader = Shader.Find("DyeChar");
        var viewMaterial = new Material((Shader)null);
        // After one step, the applier is expected to put the view's render texture on viewMaterial
        // as _MainTex, and the camera to render into that same texture.
        var applier = new GameObject("DyeView").AddComponent<View1RenderTextureApplier>();
        applier.renderTexMaterial = viewMaterial;
        applier.renderTextureCreator = view;

        // The dye targets: the arm is 1 x 1 at (-2, 0) and the leg 1 x 1 at (1, -3).
        var parts = new[] { Area("arm", new Vector3(-2, 0, 0), 1, 1), Area("leg", new Vector3(1, -3, 0), 1, 1) };
        var drops = Child(assets, "dye").AddComponent<ParticleSystem>();
        // The drops are still, do not collide, and emit 60 a second with 0.5 s lifetimes.
        drops.startSpeed = 0; drops.collides = false; drops.emissionRate = 60; drops.startLifetime = 0.5f;
        var ball = Child(assets, "dyeBall");
        ball.AddComponent<SpriteRenderer>();
        ball.AddComponent<SkinDye>().dyePrefab = drops.gameObject;

        var potObj = Area("Dyes", new Vector3(-5, -3, 0), 1.5f, 1.5f);
        potObj.AddComponent<SpriteRenderer>().enabled = false;
        var pot = potObj.AddComponent<SkinDyes>();
        pot.touchObj = TouchObj(potObj);
        pot.shadowObj = Child(potObj, "shadow");
        pot.topObject = Child(potObj, "lid");
        pot.topSpriteRenderer = pot.topObject.AddComponent<SpriteRenderer>();
        // The pot is its own entry object.
        pot.entryObject = potObj;
        pot.dyeBallPrefabs = new[] { ball };
        pot.targetObjects = parts;
        // A BodyClothes with no places set, so nothing is worn.
        pot.bodyClothes = new GameObject("BodyClothes").AddComponent<BodyClothes>();
        StandIn.Step();
        Assert.Same(view.renderTexture, viewMaterial.GetTexture("_MainTex"));
        Assert.Same(view.renderTexture, dyeCamera.GetComponent<Camera>().targetTexture);

        // Hidden while wet; undressed and dry, the pot appears.
        Assert.False(pot.touchObj.activeSelf);
        states.dryBody = states.dryHairs = true;
        StandIn.Run(0.5f);
        Assert.True(pot.touchObj.activeSelf);

        // The finger that takes a ball from the pot carries it over the arm and the leg.
        Stroke(potObj.transform.position, potObj.transform.position, new Vector3(-2, 0, 0), new Vector3(-2, 0, 0), new Vector3(1, -3, 0), new Vector3(1, -3, 0));
        Assert.NotNull(pot.dyeBallInstance);
        // The ball follows the finger and ends within 0.01 of the leg's center.
        Assert.True(Vector2.Distance(new Vector2(1, -3), pot.dyeBallInstance.transform.position) < 0.01f);
        Lift();
        Assert.True(states.dyed);
        Assert.Contains("Smile", animator.history);
    }
}
