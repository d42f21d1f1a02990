/*
 * Builds a whole washing-room scene in the constructor and tests each step of the washing flow
 * against it. The scene holds a girl character, the machine with its door, powder drawer and three
 * buttons, the basket, the robe on its hanger and the exit button. xUnit creates a new instance
 * for each test, so every test starts from a freshly built scene. Tests drive it with Carry and
 * Tap gestures. To skip earlier steps they set WashingSceneStates flags directly. They then assert
 * on those flags, the door animator's "State" integer, the texture on the body renderer and the
 * character's animation.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The washing room: the girl's dirty top and trousers go from her body into the machine, then powder,
/// water, wash and dry, the clean clothes go into the basket and the bathrobe onto the girl.
/// </summary>
public class WashingTests : SceneTest
{
    readonly WashingSceneStates states;
    readonly WashingM mashine;
    readonly WashingMashineDoors doors;
    readonly GameObject water, drum, powder;
    readonly PowderShuffle drawer;
    readonly WaterButton waterButton;
    readonly WashingButton washingButton;
    readonly DryingButton dryingButton;
    readonly ClotheBin bin;
    readonly ChalatHanging hanger;
    readonly Chalats robe;
    readonly BodyClothesWashing body;
    readonly CharacterCreator creator;
    readonly CharacterAnimationManager character;
    readonly ExitButton exit;
    readonly WashingClothe top, trousers;
    /// <summary>
    /// Assertions compare textures by reference with Assert.Same, so each texture is a distinct
    /// named instance.
    /// </summary>
    readonly Texture transparent = new Texture2D(1, 1) { name = "transparent" };
    /// <summary>
    /// The girl's textures sit at index 1, and the tests expect topTextures[1] on the body.
    /// </summary>
    readonly Texture[] topTextures = { new Texture2D(1, 1) { name = "boy top" }, new Texture2D(1, 1) { name = "girl top" } };
    readonly Texture robeTexture = new Texture2D(1, 1) { name = "robe" };

    /// <summary>
    /// The world position is set before parenting, and assigning transform.parent in Unity keeps
    /// world position, so every position passed here is in world space.
    /// </summary>
    static GameObject Child(string name, GameObject parent, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }
    /// <summary>
    /// Index 0 is named "boy …" and index 1 "girl …", so assertions can tell the chosen sprite by
    /// name, e.g. Sprites("top inside")[1] is "girl top inside".
    /// </summary>
    static Sprite[] Sprites(string name) => new[] { new Sprite { name = "boy " + name }, new Sprite { name = "girl " + name } };
    static SpriteRenderer Look(GameObject go) => go.AddComponent<SpriteRenderer>();

    public WashingTests()
    {
        // This is a static value that outlives a test instance, so each constructor sets it again
        // before any component is built.
        NextLevelName.character = 0;
        new GameObject("InAirChecker").AddComponent<InAirChecker>();
        states = new GameObject("WashingSceneStates").AddComponent<WashingSceneStates>();

        // the girl: her body renderers, centre and clothe slots
        var girl = new GameObject("Girl");
        girl.AddComponent<Animator>();
        character = girl.AddComponent<CharacterAnimationManager>();
        var center = Child("characterCenter", girl, new Vector3(-4, 0, 0));
        center.AddComponent<BoxCollider2D>().size = new Vector2(2, 4);
        creator = new GameObject("CharacterCreator").AddComponent<CharacterCreator>();
        // The first test asserts this value before it checks the garment counts.
        creator.whichToCreate = 2;
        creator.characterCenter = center;
        creator.top = Child("top", girl, Vector3.zero); creator.top.AddComponent<MeshRenderer>();
        creator.bottom = Child("bottom", girl, Vector3.zero); creator.bottom.AddComponent<MeshRenderer>();
        creator.topDirtyClotheT = topTextures;
        creator.bottomDirtyClotheT = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1) { name = "girl trousers" } };
        creator.topDirtyClotheInAir = Sprites("top"); creator.topDirtyClotheInside = Sprites("top inside"); creator.topCleanClotheInAir = Sprites("clean top");
        creator.bottomDirtyClotheInAir = Sprites("trousers"); creator.bottomDirtyClotheInside = Sprites("trousers inside"); creator.bottomCleanClotheInAir = Sprites("clean trousers");
        body = new GameObject("BodyClothesWashing").AddComponent<BodyClothesWashing>();
        body.transparentTex = transparent;
        body.topClotheParentPlace = Child("topPlace", girl, new Vector3(-4, 1, 0));
        body.bottomClotheParentPlace = Child("bottomPlace", girl, new Vector3(-4, -1.5f, 0));

        // the machine: body (drop target), drum, water, door with its touch area, drawer and buttons
        var machine = Child("WashingMashine", null, new Vector3(2, 0, 0));
        machine.AddComponent<BoxCollider2D>().size = new Vector2(3, 3);
        mashine = machine.AddComponent<WashingM>();
        // The tests expect howManyMustBeInside to come out as 2, matching the two garments built
        // below.
        mashine.howManyMustBeInsideForDifferentChars = new[] { 3, 2, 3, 3 };
        drum = Child("drum", machine, new Vector3(2, 0, 0));
        water = Child("water", machine, new Vector3(2, -1, 0));
        var door = Child("door", machine, new Vector3(2, 0, 0));
        door.AddComponent<Animator>();
        doors = door.AddComponent<WashingMashineDoors>();
        doors.animator = door.GetComponent<Animator>();
        doors.touchObj = Touchable("doorTouch", new Vector3(2, 1.8f, 0), 0.6f);
        doors.touchObj.transform.parent = door.transform;
        // The dry test expects the door touch area to move from x 2 to 2 + 2 = 4 when the door
        // opens, and back to 2 when it closes.
        doors.xAdditionAfterOpening = 2f;

        var drawerGo = Touchable("powderDrawer", new Vector3(5, 3.5f, 0));
        drawer = drawerGo.AddComponent<PowderShuffle>();
        drawer.otherShuffles = new Shuffle[0];
        drawer.shuffleObj = Child("drawer", drawerGo, new Vector3(5, 3.5f, 0));
        // This is a local position, and the powder test compares it with
        // shuffleObj.transform.localPosition.
        drawer.endPosition = new Vector3(-1, 0, 0);
        drawer.duration = 0.5f;
        powder = Child("powder", drawer.shuffleObj, new Vector3(5, 3.5f, 0));
        // The powder stays hidden until the drawer is tapped, which the powder test checks with
        // activeSelf.
        powder.SetActive(false);
        drawer.powderObj = powder;

        waterButton = Button<WaterButton>("waterButton", new Vector3(3, -3, 0));
        waterButton.timeToPressButton = 2f;
        waterButton.waterObj = water;
        // The water test expects the water to end 0.5 above its rest height, and the wash test
        // expects it back at rest.
        waterButton.endWaterPositionOffset = new Vector3(0, -0.5f, 0);
        waterButton.washingMashineDoors = doors;
        washingButton = Button<WashingButton>("washingButton", new Vector3(4, -3, 0));
        washingButton.timeToWash = 2f;
        washingButton.minRotationSpeed = 90; washingButton.maxRotationSpeed = 360; washingButton.minRotationBeforeEnd = 180;
        washingButton.washingObj = drum;
        washingButton.waterObj = water;
        washingButton.endWaterPositionOffset = waterButton.endWaterPositionOffset;
        washingButton.timeToLowerWater = 1f;
        dryingButton = Button<DryingButton>("dryingButton", new Vector3(5, -3, 0));
        dryingButton.timeToDry = 2f;
        dryingButton.dryingObj = drum;
        dryingButton.rotationSpeed = 360;
        // The machine gets all three buttons and the drawer.
        mashine.waterButton = waterButton; mashine.washingButton = washingButton; mashine.dryingButton = dryingButton; mashine.powderShuffle = drawer;

        // the basket below the screen, with its lid and the place the clothes fall in
        var binGo = Child("ClotheBin", null, new Vector3(-1, 0, 0));
        bin = binGo.AddComponent<ClotheBin>();
        bin.speed = 10;
        bin.washingMashineDoors = doors;
        bin.binLidObj = Child("lid", binGo, new Vector3(-1, 1, 0));
        // Both lid positions are offsets from the bin; the basket test expects the lid at bin
        // position + closedLidPosition once all clothes are in.
        bin.closedLidPosition = new Vector3(0, 1, 0); bin.openedLidPosition = new Vector3(1, 1.5f, 0);
        bin.openedLidRotation = new Vector3(0, 0, -60);
        // Garments find this drop area by the name "placeInBin", so the name must stay as it is.
        Child("placeInBin", binGo, new Vector3(-1, 0.5f, 0)).AddComponent<BoxCollider2D>().size = new Vector2(2, 1.5f);

        // the robe on its hanger, off screen until the clothes are in the basket
        var hangerGo = Child("hanger", null, new Vector3(8, 2, 0));
        hangerGo.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 2);
        hanger = hangerGo.AddComponent<ChalatHanging>();
        // The hanger starts off screen at x 8; the tests expect it at (5, 2) once it has come in.
        hanger.endPosition = new Vector3(5, 2, 0);
        hanger.speed = 6;
        var robeGo = Child("robe", hangerGo, new Vector3(8, 2, 0));
        Look(robeGo).sprite = new Sprite { name = "robe" };
        robe = robeGo.AddComponent<Chalats>();
        // This robe covers both top and bottom; the robe-trousers test clears top on a copy to get
        // a bottom-only piece.
        robe.top = robe.bottom = true;
        robe.textureOnBody = robeTexture;
        robe.hangingPlace = hangerGo;
        robe.characterCenterAcctual = center;
        robe.timeToAppear = 0.5f;
        robe.shadowObj = Child("shadow", robeGo, new Vector3(8, 2, 0)); Look(robe.shadowObj);
        robe.hangingFront = Look(Child("front", hangerGo, new Vector3(8, 2, 0)));
        robe.hangingBack = Look(Child("back", hangerGo, new Vector3(8, 2, 0)));
        robe.touchObj = Touchable("robeTouch", new Vector3(8, 2, 0));
        robe.touchObj.transform.parent = robeGo.transform;
        robe.onBodySize = new Vector2(2, 3);

        // The exit test first asserts that this object is inactive.
        var exitGo = Touchable("exit", new Vector3(6, 4, 0));
        exit = exitGo.AddComponent<ExitButton>();

        top = Garment("girl top", body.topClotheParentPlace, new Vector3(1.5f, 0, 0), g => g.top = true);
        trousers = Garment("girl trousers", body.bottomClotheParentPlace, new Vector3(2.5f, 0, 0), g => g.bottom = true);
        // One frame lets the new components initialise before any test touches them.
        StandIn.Step();
    }

    T Button<T>(string name, Vector3 position) where T : WashingMashineButtons
    {
        var go = Touchable(name, position, 0.8f);
        var button = go.AddComponent<T>();
        button.activeSpriteRenderer = Look(go);
        // The water test takes a scale above 1.05 as proof that the button is pulsing towards this
        // maximum.
        button.maxButtonScale = new Vector3(1.3f, 1.3f, 1.3f);
        return button;
    }

    WashingClothe Garment(string name, GameObject place, Vector3 inMashine, System.Action<WashingClothe> kind)
    {
        // The garment is created unparented at its body place, so it starts where it is worn.
        var go = Child(name, null, place.transform.position);
        Look(go);
        var g = go.AddComponent<WashingClothe>();
        kind(g);
        g.touchObj = Touchable(name + " touch", place.transform.position, 0.8f);
        g.touchObj.transform.parent = go.transform;
        // doors.transform.parent is the machine object, so the in-machine place moves with the
        // machine; inMashine is a world position.
        g.placeInMashine = Child(name + " in machine", doors.transform.parent.gameObject, inMashine);
        g.placeInBin = bin.transform.Find("placeInBin").gameObject;
        // Both entries are the same centre object.
        g.characterCenterAcctual = new[] { creator.characterCenter, creator.characterCenter };
        g.washingMashineDoors = doors;
        return g;
    }

    /// <summary>A finger takes what lies at `from`, carries it so that the held thing (2 units above
    /// the finger) comes over `to`, holds still while it catches up, and lets go.</summary>
    static void Carry(Vector3 from, Vector3 to, float yOffset = 2f)
    {
        // Example: a target of (1.8, 0.3) moves the finger to (1.8, -1.7), leaving the held
        // garment over the machine.
        to.y -= yOffset;
        StandIn.Press(0, StandIn.ScreenOf(from)); StandIn.Step();
        // Ten moves, each a tenth of the way, with one frame each, give a steady drag rather than
        // a jump.
        for (int i = 1; i <= 10; i++) { StandIn.Move(0, StandIn.ScreenOf(Vector3.Lerp(from, to, i / 10f))); StandIn.Step(); }
        // Waiting before release makes the drop happen at the final point rather than somewhere
        // along the way.
        StandIn.Run(1.2f);
        StandIn.Release(0); StandIn.Step();
    }

    /// <summary>
    /// Unity's Vector3 == compares approximately, so small float drift still passes.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"{expected} != {actual}");
    Texture TopOnBody => creator.top.GetComponent<Renderer>().material.mainTexture;
    /// <summary>
    /// Values seen in these tests: 0 when shut, 1 when half closed with garments still missing, 2
    /// when opened after drying.
    /// </summary>
    int DoorState => doors.animator.GetInteger("State");

    void PutClothesInMachine()
    {
        // These are the same drop points the undress tests use, so both garments end up counted in
        // the machine.
        Carry(top.transform.position, new Vector3(1.8f, 0.3f, 0));
        Carry(trousers.transform.position, new Vector3(2.4f, -0.3f, 0));
        StandIn.Run(1f);
    }

    [Fact]
    public void Undress_EachDirtyGarmentDroppedInTheMachineIsCounted_AllInSetsClothesInMashine()
    {
        // the girl (whichToCreate 2) wears her own dirty top on the body, its sprite hidden
        Assert.Equal(2, creator.whichToCreate);
        Assert.Same(topTextures[1], TopOnBody);
        Assert.Null(top.GetComponent<SpriteRenderer>().sprite);
        // The girl needs two garments in the machine before the clothes count as in.
        Assert.Equal(2, mashine.howManyMustBeInside);

        Carry(top.transform.position, new Vector3(1.8f, 0.3f, 0));
        StandIn.Run(1f);
        // Taking off the top swaps the body texture for the transparent one.
        Assert.Same(transparent, TopOnBody);
        Assert.False(body.top);
        Assert.True(top.inMachineNow);
        Assert.Same(top.placeInMashine.transform, top.transform.parent);
        Assert.Equal("girl top inside", top.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(1, mashine.howManyInside);
        Assert.Equal(1, DoorState); // not all in: the door only half closes
        Assert.False(states.clothesInMashine);
        // The animator history records the "Wow" reaction to the first garment going in.
        Assert.Contains("Wow", character.animator.history);

        trousers.isLerpingOnPositionChange = false; // a garment that follows the finger without smoothing
        Carry(trousers.transform.position, new Vector3(2.4f, -0.3f, 0));
        StandIn.Run(1f);
        Assert.False(body.bottom);
        Assert.Equal(2, mashine.howManyInside);
        // The second garment reaches the required count of 2, which sets the flag and shuts the
        // door fully (state 0).
        Assert.True(states.clothesInMashine);
        Assert.Equal(0, DoorState);
        Assert.Equal("ThankYou", character.animationState);
    }

    [Fact]
    public void Undress_AGarmentDroppedOutsideTheMachine_GoesBackOnTheBodyUncounted()
    {
        // The finger ends at (-1, 1), which is outside the machine's collider, so the drop misses.
        Carry(top.transform.position, new Vector3(-1, 3, 0));
        StandIn.Run(1.5f);
        Assert.Equal(0, mashine.howManyInside);
        Assert.False(top.inMachineNow);
        Assert.True(top.isDirty);
        Assert.True(body.top);
        Assert.Same(topTextures[1], TopOnBody);
        Near(body.topClotheParentPlace.transform.position, top.transform.position);
        // A missed drop leaves the door half closed.
        Assert.Equal(1, DoorState);

        // and it can still be taken off again into the machine
        Carry(top.transform.position, new Vector3(1.8f, 0.3f, 0));
        StandIn.Run(1f);
        Assert.Equal(1, mashine.howManyInside);
    }

    [Fact]
    public void Powder_ATapOnTheDrawerPoursThePowder_AndSetsPowderFull()
    {
        StandIn.Tap(drawer.transform.position);
        // 0.6 s is past the drawer's 0.5 s duration, so it is fully open with the powder shown but
        // not yet counted.
        StandIn.Run(0.6f);
        Near(drawer.endPosition, drawer.shuffleObj.transform.localPosition);
        Assert.True(powder.activeSelf);
        Assert.False(states.powderFull);
        StandIn.Run(1.5f);
        // After a further 1.5 s the powder counts and the drawer is back at its closed local
        // position.
        Assert.True(states.powderFull);
        Near(Vector3.zero, drawer.shuffleObj.transform.localPosition);
    }

    [Fact]
    public void Water_TheButtonPulsesOnceClothesAndPowderAreIn_AndFillsTheMachine()
    {
        var rest = water.transform.position;
        StandIn.Tap(waterButton.transform.position);
        StandIn.Run(0.5f);
        // Before clothes and powder are in, a tap neither sets the flag nor starts the pulse.
        Assert.False(states.pressedToFillWater);
        Assert.Equal(Vector3.one, waterButton.transform.localScale);

        // Setting the flags directly skips the earlier steps.
        states.clothesInMashine = states.powderFull = true;
        StandIn.Run(0.3f);
        Assert.True(waterButton.transform.localScale.x > 1.05f);
        StandIn.Tap(waterButton.transform.position);
        Assert.True(states.pressedToFillWater);
        StandIn.Run(1f);
        // After 1 s of the 2 s fill the water is part way up, between 0.1 and 0.45 above rest.
        Assert.InRange(water.transform.position.y, rest.y + 0.1f, rest.y + 0.45f);
        Assert.False(states.mashineFullOfWater);
        StandIn.Run(1.1f);
        Assert.True(states.mashineFullOfWater);
        // At 2.1 s the fill is done and the water sits 0.5 above rest.
        Assert.Equal(rest.y + 0.5f, water.transform.position.y, 3);
    }

    [Fact]
    public void Wash_TheButtonSpinsTheDrum_ThenLowersTheWater_AndTheGirlIsAmazed()
    {
        var rest = water.transform.position;
        // This starts the water raised, as it would be after filling.
        water.transform.position = rest + new Vector3(0, 0.5f, 0);
        states.mashineFullOfWater = true;
        StandIn.Run(0.5f);
        StandIn.Tap(washingButton.transform.position);
        StandIn.Run(1f);
        Assert.NotEqual(0f, drum.transform.eulerAngles.z);
        Assert.False(states.mashineWashed);
        StandIn.Run(3f);
        Assert.Equal(0f, drum.transform.eulerAngles.z, 0);
        // The checks at 4.5 s cover the 2 s wash and the 1 s lowering of the water, with the drum
        // back at angle 0.
        Assert.Equal(rest.y, water.transform.position.y, 3);
        Assert.True(states.mashineWashed);
        Assert.Contains("Wow", character.animator.history);
    }

    [Fact]
    public void Dry_TheButtonDries_ThenTheDoorOpensByItself_AndTheBasketComesIn()
    {
        states.pressedToFillWater = states.mashineWashed = true;
        StandIn.Run(0.5f);
        // A tap on the door while the machine can run leaves DoorState at 0.
        StandIn.Tap(doors.touchObj.transform.position); // while the machine works the door stays shut
        Assert.Equal(0, DoorState);
        StandIn.Tap(dryingButton.transform.position);
        StandIn.Run(1f);
        Assert.NotEqual(0f, drum.transform.eulerAngles.z);
        Assert.False(states.mashineDried);
        StandIn.Run(1.1f);
        Assert.True(states.mashineDried);
        Assert.Equal(2, DoorState);
        // The door touch area moves from 2 to 2 + xAdditionAfterOpening = 4.
        Assert.Equal(4f, doors.touchObj.transform.position.x, 3);
        StandIn.Run(1f);
        Assert.Equal(4f, doors.touchObj.transform.position.x, 3); // the touch area moved once, and stays
        // Once the door opens, the basket has moved to y -3.
        Assert.Equal(-3f, bin.transform.position.y, 3);

        StandIn.Tap(doors.touchObj.transform.position); // after drying a tap closes it again
        Assert.Equal(0, DoorState);
        Assert.Equal(2f, doors.touchObj.transform.position.x, 3);
    }

    [Fact]
    public void Basket_TheCleanClothesCarriedIntoTheBasket_AllInClosesTheLid_AndTheHangerComesIn()
    {
        PutClothesInMachine();
        // All machine steps are marked done, so the clothes can go from the machine to the basket.
        states.powderFull = states.mashineFullOfWater = states.pressedToFillWater = states.mashineWashed = states.mashineDried = true;
        StandIn.Run(1f);
        var basket = bin.transform.Find("placeInBin").position;

        // the thank for the clothes in the machine has ended: the controller goes back to idle
        character.animator.Play("IdleAnimations");
        Carry(top.transform.position, basket);
        StandIn.Run(1.5f);
        Assert.Null(top.GetComponent<SpriteRenderer>().sprite);
        // A garment in the basket loses its sprite and its touch area, so it can no longer be
        // picked up.
        Assert.False(top.touchObj.activeSelf);
        Assert.False(states.allClothesInBin);

        Carry(trousers.transform.position, basket);
        StandIn.Run(1.5f);
        Assert.True(states.allClothesInBin);
        // With both garments in, the lid closes.
        Assert.False(bin.opened);
        Near(bin.transform.position + bin.closedLidPosition, bin.binLidObj.transform.position);
        Assert.Equal("ThankYou", character.animationState);
        StandIn.Run(0.5f);
        // The hanger arrives 0.5 s after the last garment goes in.
        Near(hanger.endPosition, hanger.transform.position);
    }

    [Fact]
    public void Bathrobe_WithoutItTheGirlShakesWithCold_DraggedOntoHerItDressesHer()
    {
        states.allClothesInBin = true;
        // After 3.2 s with no robe on, the girl shakes and the hanger has arrived.
        StandIn.Run(3.2f);
        Assert.Equal("Shaking", character.animationState);
        Assert.True(body.isFreezingNow);
        Near(hanger.endPosition, hanger.transform.position);

        Carry(robe.touchObj.transform.position, creator.characterCenter.transform.position);
        StandIn.Run(1f);
        Assert.True(states.childInChalat);
        Assert.True(body.topNBottom);
        Assert.Same(robeTexture, TopOnBody);
        Assert.Same(body.topClotheParentPlace.transform, robe.transform.parent);
        Assert.Contains("ThankYou", character.animator.history);
        StandIn.Run(4f);
        Assert.NotEqual("Shaking", character.animationState);
        // Four seconds in the robe end the shaking.
        Assert.False(body.isFreezingNow);

        // lifted off her and let go anywhere but on the hanger, it goes back on her and she is dressed again
        Carry(robe.touchObj.transform.position, new Vector3(-1, 1, 0));
        StandIn.Run(1f);
        Assert.Same(robeTexture, TopOnBody);
        Assert.True(states.childInChalat);
        StandIn.Run(4f);
        Assert.NotEqual("Shaking", character.animationState);

        // a robe that follows the finger without smoothing is carried back onto the hanger
        robe.isLerpingOnPositionChange = false;
        Carry(robe.touchObj.transform.position, hanger.transform.position);
        StandIn.Run(1f);
        Near(hanger.transform.position, robe.transform.position);
        Assert.False(body.topNBottom);
        Assert.False(states.childInChalat);
        // Right after the robe leaves her she does not shake yet; one second later she does.
        Assert.NotEqual("Shaking", character.animationState); // the cold comes back only after a while
        StandIn.Run(1f);
        Assert.Equal("Shaking", character.animationState);
    }

    [Fact]
    public void Bathrobe_PutOnOverRobeTrousers_SendsTheTrousersBackToTheirHanger()
    {
        // The copy brings its own robe child along; moving its end position puts this second
        // hanger lower on screen.
        var trousersHanger = Object.Instantiate(hanger.gameObject);
        trousersHanger.GetComponent<ChalatHanging>().endPosition = new Vector3(5, -1.5f, 0);
        var robeTrousers = trousersHanger.GetComponentInChildren<Chalats>();
        robeTrousers.top = false;
        states.allClothesInBin = true;
        StandIn.Run(3.2f);

        Carry(robeTrousers.touchObj.transform.position, creator.characterCenter.transform.position);
        StandIn.Run(1f);
        Assert.Same(body.bottomClotheParentPlace.transform, robeTrousers.transform.parent);
        Carry(robe.touchObj.transform.position, creator.characterCenter.transform.position);
        StandIn.Run(1f);
        Assert.True(body.topNBottom);
        // Putting on the full robe sends the bottom-only copy back to its own hanger.
        Assert.Same(trousersHanger.transform, robeTrousers.transform.parent);
        Near(trousersHanger.transform.position, robeTrousers.transform.position);
        // Back on its hanger, the copy shows the robe sprite again.
        Assert.Equal("robe", robeTrousers.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void Exit_WithEveryStepDoneAndNoFingerDown_TheExitIsReadyAfterOneAndAHalfSeconds()
    {
        Assert.False(exit.gameObject.activeSelf);
        // A finger held on empty screen keeps the exit from appearing, even with every step done.
        StandIn.Press(1, StandIn.ScreenOf(new Vector3(0, 4, 0))); StandIn.Step();
        states.clothesInMashine = states.powderFull = states.mashineFullOfWater = states.mashineWashed = true;
        states.mashineDried = states.allClothesInBin = states.childInChalat = true;
        StandIn.Run(2f);
        Assert.False(exit.gameObject.activeSelf);
        StandIn.Release(1); StandIn.Step();
        StandIn.Run(1.4f);
        Assert.False(exit.gameObject.activeSelf);
        // The exit stays hidden 1.4 s after the release and is shown by 1.6 s, so the wait is
        // about 1.5 s.
        StandIn.Run(0.2f);
        Assert.True(exit.readyForExit);
        Assert.True(exit.gameObject.activeSelf);
    }
}
