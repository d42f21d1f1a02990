/*
 * Builds the ironing room in code and drives it with simulated touches to check one round of five
 * garments. Each garment arrives in the basket, is carried to the table, ironed with the iron,
 * folded and flipped, and put into the drawer for its type; after all five, a new round comes. The
 * constructor wires MaterialSharer, CompleteAnimation, the table, basket, states, exit, iron and
 * three drawers, then gives ClotheStateReset five garment prefabs under an inactive holder and
 * activates it, so one frame later the first garment is in the basket. Carry, TakeFromBasket,
 * IronAndFold and IntoDrawer chain gestures with timed runs, and each assumes the previous stage
 * has finished.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The ironing room: garments come one by one into the basket, are carried to the table, ironed
/// flat, folded and flipped, then put into their drawer; all five in, the exit shows and a new round
/// of garments comes.
/// </summary>
public class IroningTests : SceneTest
{
    /// <summary>
    /// The basket is at (-5, -3.5), the table at (0, -2) and the iron's rest place at (4.5, -3.5);
    /// every carry starts or ends at one of these points.
    /// </summary>
    static readonly Vector3 basketAt = new Vector3(-5, -3.5f, 0), tableAt = new Vector3(0, -2, 0), ironAt = new Vector3(4.5f, -3.5f, 0);
    /// <summary>
    /// Each garment's drawer index is its type minus 1, as the first test checks.
    /// </summary>
    static readonly int[] types = { 1, 2, 3, 1, 2 }; // shirt, dress, jeans, shirt, dress

    readonly IroningSceneStates states;
    readonly ClotheStateReset reset;
    readonly BinForIrroning basket;
    readonly Iron iron;
    /// <summary>
    /// One drawer for each clothe type from 1 to 3.
    /// </summary>
    readonly Shuffle[] drawers = new Shuffle[3];
    readonly ExitButton exit;
    readonly MaterialSharer sharer;
    readonly ParticleSystem stars;
    /// <summary>
    /// Each sound is its own clip object, so Played can tell which one was heard.
    /// </summary>
    readonly AudioClip steamSound = new AudioClip("steam", 1), flipSound = new AudioClip("flip", 0.5f), foldSound = new AudioClip("fold", 0.3f);
    readonly AudioClip onTableSound = new AudioClip("on table", 0.3f), inDrawerSound = new AudioClip("in drawer", 0.3f);
    readonly AudioClip starSound = new AudioClip("stars", 1), openSound = new AudioClip("open", 0.3f), closeSound = new AudioClip("close", 0.3f);
    /// <summary>
    /// Two 3 x 3 grids: the wrinkled one lifts vertices 0, 2, 4, 6 and 8 by 0.5, and the flat one
    /// has every z at 0.
    /// </summary>
    readonly Mesh wrinkled = Grid(0.5f), flat = Grid(0);
    /// <summary>
    /// Its one transparent pixel, set in the constructor, marks the corner with no cloth.
    /// </summary>
    readonly Texture2D clothTexture = new Texture2D(2, 2);

    static GameObject Child(string name, GameObject parent, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        // The parent is set after the world position, and assigning transform.parent keeps that
        // world position.
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>A 3 x 3 cloth; every other vertex lifted by `wrinkle`.</summary>
    static Mesh Grid(float wrinkle)
    {
        var v = new Vector3[9];
        var uv = new Vector2[9];
        for (int i = 0; i < 9; i++)
        {
            // x and y run from -1 to 1 by index, and only even indices get the lift. For example,
            // i 5 gives (1, 0, 0) and i 2 gives (1, -1, wrinkle).
            v[i] = new Vector3(i % 3 - 1, i / 3 - 1, (i + 1) % 2 * wrinkle);
            // UVs go in steps of 0.5, so vertex 0 sits at uv (0, 0), the texture's bottom-left
            // corner.
            uv[i] = new Vector2(i % 3 / 2f, i / 3 / 2f);
        }
        return new Mesh { vertices = v, uv = uv };
    }

    /// <summary>
    /// Each call makes fresh, distinct materials, so identity checks can tell pairs apart.
    /// </summary>
    static Material[] Materials(string name, int count) => Enumerable.Range(0, count).Select(i => new Material((Shader)null) { name = name + i }).ToArray();

    public IroningTests()
    {
        new GameObject("InAirChecker").AddComponent<InAirChecker>();
        new GameObject("AudioPlayer").AddComponent<AudioPlayer>();
        sharer = new GameObject("MaterialSharer").AddComponent<MaterialSharer>();
        // Shirts and dresses get two back/front pairs each, jeans one; a garment is expected to
        // wear a back and the front at the same index.
        sharer.shirtBacks = Materials("shirt back ", 2); sharer.shirtFronts = Materials("shirt front ", 2);
        sharer.dressBacks = Materials("dress back ", 2); sharer.dressFronts = Materials("dress front ", 2);
        sharer.jeansBacks = Materials("jeans back ", 1); sharer.jeansFronts = Materials("jeans front ", 1);
        var complete = new GameObject("CompleteAnimation");
        complete.AddComponent<AudioSource>().clip = starSound;
        stars = Child("StarEffectEmitter", complete, Vector3.zero).AddComponent<ParticleSystem>();
        // The stars start off; the ironing test expects emission once a garment is flat.
        stars.enableEmission = false;
        complete.AddComponent<CompleteAnimation>();
        clothTexture.SetPixel(0, 0, new Color(1, 1, 1, 0)); // the corner of vertex 0 shows no cloth

        var table = Child("table", null, tableAt);
        // The table box spans x -2.5 to 2.5 and y -3.5 to -0.5; a garment dropped outside it goes
        // back to the basket.
        table.AddComponent<BoxCollider2D>().size = new Vector2(5, 3);
        var basketGo = Touchable("basket", basketAt, 2);
        basket = basketGo.AddComponent<BinForIrroning>();
        basket.table = table;
        // The reminder interval; the first test sees the bob 4.1 s in.
        basket.timeToRemind = 3;
        states = new GameObject("IroningSceneStates").AddComponent<IroningSceneStates>();
        // Five empty slots, which the test expects to match the basket's movers in order.
        states.allClothesDressMovers = new DressMover[5];
        states.binForIroning = basket;
        exit = Touchable("exit", new Vector3(6, 4, 0)).AddComponent<ExitButton>();

        var ironGo = Touchable("iron", ironAt);
        iron = ironGo.AddComponent<Iron>();
        iron.entryObject = Child("entry", ironGo, ironAt);
        iron.gassParticles = Child("steam", ironGo, ironAt).AddComponent<ParticleSystem>();
        iron.gassSound = steamSound;
        // Five null entries, which the first test expects to hold the garments' IroningItems.
        iron.ironingItems.AddRange(new IroningItem[5]);

        var dresser = Child("dresser", null, new Vector3(0, 3, 0));
        for (int i = 0; i < 3; i++)
        {
            // The drawers sit at x -3, 0 and 3 at y 3: drawer 0 is for shirts, 1 for dresses and 2
            // for jeans.
            var drawerGo = Touchable("drawer " + i, new Vector3(3 * i - 3, 3, 0), 1.5f);
            drawers[i] = drawerGo.AddComponent<Shuffle>();
            drawers[i].shuffleObj = Child("front", drawerGo, drawerGo.transform.position);
            // The front starts at local zero and opens 0.8 down.
            drawers[i].endPosition = new Vector3(0, -0.8f, 0);
            drawers[i].openDrawSound = openSound; drawers[i].closeDrawSound = closeSound;
        }
        // Each drawer lists the other two; the drawer test expects opening one to shut the other.
        foreach (var drawer in drawers) drawer.otherShuffles = drawers.Where(d => d != drawer).ToArray();

        // the garments as the scene's prefabs, under an inactive holder so they don't run
        var prefabs = new GameObject("prefabs");
        prefabs.SetActive(false);
        var resetGo = new GameObject("ClotheStateReset");
        // Kept inactive while its lists are filled, so it only starts once it is activated below
        // with everything set.
        resetGo.SetActive(false);
        reset = resetGo.AddComponent<ClotheStateReset>();
        reset.clothePrefabs = types.Select(t => Garment(prefabs, t)).ToList();
        for (int i = 0; i < 5; i++)
        {
            // Five places 0.3 apart from x -0.6 to 0.6, tilted from -10 to 10 degrees in steps of
            // 5.
            reset.placeForClothes.Add(Child("place " + i, basketGo, basketAt + new Vector3(0.3f * i - 0.6f, 0, 0)));
            reset.rotationV3ForClothes.Add(new Vector3(0, 0, 5 * i - 10));
        }
        reset.iron = iron; reset.binForIrroning = basket; reset.ironingSceneStates = states;
        reset.bin = basketGo; reset.dresser = dresser; reset.table = table; reset.shuffle = drawers;
        resetGo.SetActive(true);
        // After one frame the first garment is in the basket, as the first test's first count
        // shows.
        StandIn.Step();
    }

    GameObject Garment(GameObject prefabs, int type)
    {
        var root = Child("garment " + type, prefabs, Vector3.zero);
        var mover = root.AddComponent<DressMover>();
        mover.scalableObject = root;
        // Half size in the basket; on the table the test expects a scale of (1, 1, 1).
        mover.startingScale = new Vector3(0.5f, 0.5f, 1);
        // The bob height of 0.6 that the first test checks.
        mover.onTopPosition = new Vector3(0, 0.6f, 0);
        mover.timeToCome = 0.5f;
        mover.putClotheToTable = onTableSound; mover.putClotheToDrawer = inDrawerSound; // no pick-up sound of its own
        mover.toEnableObject = root.AddComponent<MeshRenderer>();
        // The renderer starts off, and the first test expects it on after the bob.
        mover.toEnableObject.enabled = false;

        var item = Child("ironing item", root, Vector3.zero);
        mover.ironningItemRoot = item;
        item.AddComponent<ClotheTextureChanger>().clotheType = type;
        var ironing = item.AddComponent<IroningItem>();
        var flip = item.AddComponent<Animator>();
        // The flip animator starts disabled, and its RotateIronedDress state lasts 0.8 s.
        flip.enabled = false;
        flip.stateLengths["RotateIronedDress"] = 0.8f;
        // One Animator serves as both the rotation object and the flip animator.
        ironing.rotationObject = ironing.clothFlipAnimator = flip;
        var cloth = Child("cloth", item, Vector3.zero);
        cloth.AddComponent<MeshFilter>().sharedMesh = wrinkled;
        ironing.clothRenderer = cloth.AddComponent<MeshRenderer>();
        ironing.clothRenderer.enabled = false;
        // Two plain materials, which the test expects to be replaced by a back/front pair from the
        // sharer.
        ironing.clothRenderer.materials = Materials("plain ", 2);
        item.GetComponent<ClotheTextureChanger>().toChangeMaterials = new[] { cloth };
        // The cloth's own MeshFilter is the one that gets ironed; start holds the wrinkled shape
        // with the textured renderer, and end holds the flat shape.
        ironing.editableMesh = cloth.GetComponent<MeshFilter>();
        ironing.cloth = cloth.transform;
        ironing.objectWithTwoTextures = cloth;
        var start = Child("start", item, Vector3.zero);
        (ironing.startMesh = start.AddComponent<MeshFilter>()).sharedMesh = wrinkled;
        start.AddComponent<MeshRenderer>().material.mainTexture = clothTexture;
        start.SetActive(false);
        var end = Child("end", item, Vector3.zero);
        (ironing.endMesh = end.AddComponent<MeshFilter>()).sharedMesh = flat;
        end.SetActive(false);
        // The 0.3 s is what the ironing test's per-frame step rests on: a 0.5 lift over 9 frames
        // at 30 a second.
        ironing.maxDistanceToVertex = 1.5f;
        ironing.timeToBecomeIroned = 0.3f;
        ironing.dressMover = mover;
        ironing.putClotheSound = flipSound;
        ironing.needToTurnOff = Child("wrinkles", item, Vector3.zero);
        ironing.needToTurnOn = Child("ironed look", item, Vector3.zero);
        ironing.needToTurnOn.SetActive(false);
        // Two fold areas 0.8 to either side of the item, each a 0.6 touchable that starts
        // inactive.
        ironing.bendableObjects = new[] { Fold("left fold", item, -0.8f), Fold("right fold", item, 0.8f) };
        // The cloth is what the drawer test expects to be hidden once the garment is stored.
        mover.toDisableObject = cloth;
        var touch = Touchable("garment touch", Vector3.zero, 2);
        touch.transform.parent = root.transform;
        touch.SetActive(false);
        // The mover and the item share one touch area, which starts off.
        mover.touchObject = ironing.touchObj = touch;
        root.transform.localScale = mover.startingScale;
        return root;
    }

    GameObject Fold(string name, GameObject item, float x)
    {
        var fold = Touchable(name, new Vector3(x, 0, 0), 0.6f);
        fold.transform.parent = item.transform;
        var bend = fold.AddComponent<BendIronedItem>();
        bend.bendAnimator = fold.AddComponent<Animator>();
        bend.bendSound = foldSound;
        bend.reminder = Child("reminder", fold, Vector3.zero);
        // The reminder's NotificationEvent points back to the fold, so its TurnOff can hide the
        // reminder, as the ironing test calls directly.
        bend.reminder.AddComponent<NotificationEvent>().bendIronedItem = bend;
        bend.reminder.SetActive(false);
        fold.SetActive(false);
        return fold;
    }

    /// <summary>
    /// Unity's Vector3 == allows a tiny tolerance; on failure, the message shows both values.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"{expected} != {actual}");
    /// <summary>
    /// True if any recorded play used that exact clip object.
    /// </summary>
    static bool Played(AudioClip clip) => AudioSource.played.Any(p => p.clip == clip);
    static Vector3[] Vertices(DressMover m) => m.ironningItemRoot.GetComponent<IroningItem>().editableMesh.mesh.vertices;
    static GameObject[] Folds(DressMover m) => m.ironningItemRoot.GetComponent<IroningItem>().bendableObjects;
    static Material[] Look(DressMover m) => m.ironningItemRoot.GetComponent<IroningItem>().clothRenderer.materials;

    /// <summary>A finger presses at `from`, moves to `to` in steps, holds still `hold` seconds and lets go.</summary>
    static void Carry(Vector3 from, Vector3 to, float hold = 0.3f)
    {
        StandIn.Press(0, StandIn.ScreenOf(from)); StandIn.Step();
        for (int i = 1; i <= 10; i++) { StandIn.Move(0, StandIn.ScreenOf(Vector3.Lerp(from, to, i / 10f))); StandIn.Step(); }
        StandIn.Run(hold);
        StandIn.Release(0); StandIn.Step();
    }

    /// <summary>The finger takes the next garment out of the basket and lets go over `to`.</summary>
    DressMover TakeFromBasket(Vector3 to)
    {
        // The next garment is picked before the carry, because afterwards it is no longer isInBin;
        // null places are skipped.
        var next = basket.clothesInside.Where(g => g != null).Select(g => g.GetComponent<DressMover>()).First(m => m.isInBin);
        // The press lands on the basket's center, not on the garment itself.
        Carry(basketAt, to);
        // 0.7 s for the garment to settle, longer than its 0.5 s timeToCome.
        StandIn.Run(0.7f);
        return next;
    }

    void IronAndFold(DressMover garment)
    {
        // The iron is carried onto the table's center and held 0.5 s, longer than the 0.3 s a
        // vertex needs.
        Carry(ironAt, tableAt, 0.5f);
        StandIn.Run(2.2f); // finishes by itself, flips, shows the folds
        // Each fold is tapped once, in array order.
        foreach (var fold in Folds(garment)) StandIn.Tap(fold.transform.position);
        StandIn.Run(1.2f); // flips back
    }

    void IntoDrawer(DressMover garment)
    {
        // From wherever the garment lies to the center of its own drawer, which is already open
        // after IronAndFold.
        Carry(garment.transform.position, garment.shuffle.transform.position);
        StandIn.Run(1.2f);
    }

    [Fact]
    public void RoundStart_GarmentsComeOneByOneIntoTheBasket_WithTheirTypesMaterials_AndBob()
    {
        // Counts filled basket places; null marks an empty one.
        int Count() => basket.clothesInside.Count(g => g != null);
        // One garment a frame after the start, and a second by 2 s.
        Assert.Equal(1, Count());
        StandIn.Run(2f);
        Assert.Equal(2, Count());
        var first = basket.clothesInside[0].GetComponent<DressMover>();
        var rest = first.transform.position;
        Near(reset.placeForClothes[0].transform.position, rest);
        StandIn.Run(2.1f); // the basket reminds of its first garment: it bobs up out of it
        Assert.True(first.toEnableObject.enabled);
        // The garment sits 0.6 above its rest position, the y of onTopPosition.
        Assert.Equal(rest.y + 0.6f, first.transform.position.y, 3);
        // By 8.1 s all five are in and the first is back at rest.
        StandIn.Run(4f);
        Assert.Equal(5, Count());
        Near(rest, first.transform.position);
        Assert.True(basket.clothesInside.All(g => g.GetComponent<DressMover>().isInBin));
        // The same movers appear in the same order in reset.createdClothes, the states and the
        // iron.
        Assert.Equal(reset.createdClothes, basket.clothesInside);
        Assert.Equal(basket.clothesInside.Select(g => g.GetComponent<DressMover>()), states.allClothesDressMovers);
        Assert.Equal(basket.clothesInside.Select(g => g.GetComponent<DressMover>().ironningItemRoot.GetComponent<IroningItem>()), iron.ironingItems);

        foreach (var garment in states.allClothesDressMovers)
        {
            int type = garment.ironningItemRoot.GetComponent<ClotheTextureChanger>().clotheType;
            // Picks the sharer's arrays by type: 1 for shirts, 2 for dresses, anything else for
            // jeans.
            var (backs, fronts) = type == 1 ? (sharer.shirtBacks, sharer.shirtFronts) : type == 2 ? (sharer.dressBacks, sharer.dressFronts) : (sharer.jeansBacks, sharer.jeansFronts);
            // The front at the same index as the back must be the second material.
            int pair = System.Array.IndexOf(backs, Look(garment)[0]);
            Assert.True(pair >= 0, $"type {type} wears {Look(garment)[0].name}");
            Assert.Same(fronts[pair], Look(garment)[1]);
            Assert.Same(drawers[type - 1], garment.shuffle);
        }
        // the two shirts (and the two dresses) never get the same pair one after the other
        foreach (int type in new[] { 1, 2 })
            Assert.Equal(2, states.allClothesDressMovers.Where(m => m.ironningItemRoot.GetComponent<ClotheTextureChanger>().clotheType == type).Select(m => Look(m)[0]).Distinct().Count());
    }

    [Fact]
    public void ToTheTable_AGarmentTakenFromTheBasketAndDroppedOnTheTable_LiesThereReadyToIron()
    {
        var garment = TakeFromBasket(tableAt);
        Assert.Equal(1, basket.howManyOutside);
        Assert.False(garment.isInBin);
        // z -9 puts the garment 1 in front of the camera at z -10, tilted 35 degrees about x.
        Near(new Vector3(tableAt.x, tableAt.y, -9), garment.transform.position);
        Near(new Vector3(35, 0, 0), garment.transform.eulerAngles);
        Near(Vector3.one, garment.transform.localScale);
        Assert.True(garment.ironningItemRoot.GetComponent<IroningItem>().clothRenderer.enabled);
        // The garment is no longer tied to the basket.
        Assert.Null(garment.binParentTransform);
        Assert.True(Played(onTableSound));
        Assert.False(garment.touchObject.activeSelf); // not to be taken away before it is ironed
        // the wrinkled cloth, but where the texture shows no cloth (vertex 0) it lies flat already
        var v = Vertices(garment);
        // Vertex 0 was lifted by 0.5 in the wrinkled grid yet lies flat; vertex 2 keeps its lift.
        Near(flat.vertices[0], v[0]);
        Near(wrinkled.vertices[2], v[2]);
    }

    [Fact]
    public void Ironing_TheIronHeldOnTheGarmentFlattensIt_WithSteam_ThenStarsFoldingAndFlips()
    {
        var garment = TakeFromBasket(tableAt);
        var item = garment.ironningItemRoot.GetComponent<IroningItem>();
        // Like Carry, but the finger stays down so the state can be checked mid-ironing.
        StandIn.Press(0, StandIn.ScreenOf(ironAt)); StandIn.Step();
        for (int i = 1; i <= 10; i++) { StandIn.Move(0, StandIn.ScreenOf(Vector3.Lerp(ironAt, tableAt, i / 10f))); StandIn.Step(); }
        Assert.Contains(Vertices(garment), p => p.z > 0 && p.z < 0.5f); // partly flattened
        // evenly with the contact time: a lift of 0.5 falls by 1/9 of it each frame (0.3 s at 30 a second)
        Assert.All(Vertices(garment), p => Assert.Equal(System.Math.Round(p.z * 18), p.z * 18, 3));
        Assert.True(iron.gassParticles.enableEmission);
        Assert.Same(steamSound, AudioPlayer.instance.sfxLoopingPlayer.clip);
        // 0.5 s more brings every vertex to the flat grid and starts the stars.
        StandIn.Run(0.5f);
        Assert.Equal(flat.vertices, Vertices(garment));
        Assert.True(stars.enableEmission);
        Assert.True(Played(starSound));
        Assert.False(item.completedIroning); // it waits for the iron to be let go
        // Only after the release do the steam and the looping sound stop and the ironing complete.
        StandIn.Run(0.7f);
        StandIn.Release(0); StandIn.Step();
        Assert.False(iron.gassParticles.enableEmission);
        Assert.Null(AudioPlayer.instance.sfxLoopingPlayer.clip);
        Assert.True(item.completedIroning);

        StandIn.Run(1.2f); // the flip turns the cloth over and shows the folds, and holds until they are folded
        Assert.True(Played(flipSound));
        // Rotated 180 degrees about y, the cloth lies turned over.
        Assert.Equal(180f, item.cloth.localEulerAngles.y, 1);
        Assert.True(item.needToTurnOn.activeSelf);
        Assert.False(item.needToTurnOff.activeSelf);
        Assert.True(Folds(garment).All(f => f.activeSelf));
        // The flip animator is paused, with speed 0, at 0.98 of its state until folding is done.
        StandIn.Run(1f);
        Assert.Equal(0f, item.rotationObject.speed);
        Assert.Equal(0.98f, item.rotationObject.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);
        Assert.False(garment.isIroned);

        StandIn.Run(2f); // an unfolded part reminds
        var left = Folds(garment)[0].GetComponent<BendIronedItem>();
        Assert.True(left.reminder.activeSelf);
        left.reminder.GetComponent<NotificationEvent>().TurnOff(); // the reminder clip's end event
        Assert.False(left.reminder.activeSelf);
        foreach (var fold in Folds(garment)) StandIn.Tap(fold.transform.position);
        Assert.True(Folds(garment).All(f => !f.activeSelf));
        // Each fold's animator recorded Bend once, two in total.
        Assert.Equal(2, left.bendAnimator.history.Count(s => s == "Bend") + Folds(garment)[1].GetComponent<Animator>().history.Count(s => s == "Bend"));
        Assert.True(Played(foldSound));
        // Once folded, the flip back brings y to 0, the garment counts as ironed and can be taken
        // again, and the IroningItem disables itself.
        StandIn.Run(1f);
        Assert.Equal(0f, item.cloth.localEulerAngles.y, 1);
        Assert.True(garment.isIroned);
        Assert.True(garment.touchObject.activeSelf);
        Assert.False(item.enabled);
    }

    [Fact]
    public void IntoTheDrawer_TheIronedGarmentGoesIntoItsOpenDrawer_AndDrawersOpenAndShutByTap()
    {
        var garment = TakeFromBasket(tableAt);
        IronAndFold(garment);
        var drawer = garment.shuffle;
        // Half a second later its drawer is open and does not take taps until the garment is in.
        StandIn.Run(0.5f);
        Near(drawer.endPosition, drawer.shuffleObj.transform.localPosition);
        Assert.True(Played(openSound));
        Assert.False(drawer.canBeOpenedNClosed);

        IntoDrawer(garment);
        Assert.True(garment.isInDresser);
        Assert.False(garment.toDisableObject.activeSelf);
        Assert.False(garment.touchObject.activeSelf);
        Assert.True(Played(inDrawerSound));
        // After storing, the drawer shuts again and every drawer takes taps.
        StandIn.Run(0.5f);
        Near(Vector3.zero, drawer.shuffleObj.transform.localPosition);
        Assert.True(Played(closeSound));
        Assert.True(drawers.All(d => d.canBeOpenedNClosed));

        var other = drawers.First(d => d != drawer);
        // Tapping the used drawer opens it.
        StandIn.Tap(drawer.transform.position);
        StandIn.Run(0.5f);
        Near(drawer.endPosition, drawer.shuffleObj.transform.localPosition);
        StandIn.Tap(other.transform.position); // opening one shuts the other
        StandIn.Run(0.5f);
        Near(other.endPosition, other.shuffleObj.transform.localPosition);
        Near(Vector3.zero, drawer.shuffleObj.transform.localPosition);
        StandIn.Tap(other.transform.position);
        StandIn.Run(0.5f);
        Near(Vector3.zero, other.shuffleObj.transform.localPosition);
    }

    [Fact]
    public void RoundEnd_AllFiveInTheDrawers_SetsAllClothesIroned_ShowsTheExit_AndANewRoundComes()
    {
        sharer.shirtBacks = Materials("shirt back ", 1); sharer.dressBacks = Materials("dress back ", 1); // one pair each, like the jeans
        // 8 s for all five garments to arrive.
        StandIn.Run(8f);
        // The round's movers are copied here to compare them after the round ends.
        var round = states.allClothesDressMovers.ToArray();
        for (int i = 0; i < 5; i++)
        {
            Assert.False(states.allClothesIroned);
            var garment = TakeFromBasket(tableAt);
            // Skip(1) leaves out vertex 0, which already lies flat on the table because of the
            // transparent pixel.
            Assert.Equal(Grid(0.5f).vertices.Skip(1), Vertices(garment).Skip(1)); // each its own wrinkled cloth
            IronAndFold(garment);
            IntoDrawer(garment);
            Assert.True(garment.isInDresser, $"garment {i}");
        }
        Assert.True(states.allClothesIroned);
        // About 1.6 s after the flag, the drawers are shut, the exit is shown and the flag is
        // reset for the next round.
        Assert.False(exit.gameObject.activeSelf);
        StandIn.Run(1.6f);
        Assert.True(drawers.All(d => d.shuffleObj.transform.localPosition == Vector3.zero)); // all shut again
        Assert.True(exit.readyForExit);
        Assert.True(exit.gameObject.activeSelf);
        Assert.True(round.All(m => m == null)); // the stored garments are gone
        Assert.False(states.allClothesIroned);
        // 8 s later a fresh five fill the basket, none of them from the old round.
        StandIn.Run(8f);
        Assert.Equal(5, basket.clothesInside.Count(g => g != null && g.GetComponent<DressMover>().isInBin));
        Assert.Equal(0, basket.howManyOutside);
        Assert.DoesNotContain(basket.clothesInside, g => round.Contains(g.GetComponent<DressMover>()));
    }

    [Fact]
    public void ErrorPath_AGarmentDroppedOffTheTable_GoesBackToTheBasket_AndCannotBeIroned()
    {
        // (3, 2) is outside the table's box (x up to 2.5, y up to -0.5), so the garment returns to
        // the basket.
        var garment = TakeFromBasket(new Vector3(3, 2, 0));
        Assert.True(garment.isInBin);
        Assert.Equal(0, basket.howManyOutside);
        // It is back on place 0 at its starting half scale, with its renderer off.
        Near(reset.placeForClothes[0].transform.position, garment.transform.position);
        Near(garment.startingScale, garment.transform.localScale);
        Assert.False(garment.ironningItemRoot.GetComponent<IroningItem>().clothRenderer.enabled);

        Carry(ironAt, basketAt, 1f); // the iron over the basket irons nothing and gives no steam
        Assert.Equal(Grid(0.5f).vertices.Skip(1), Vertices(garment).Skip(1));
        Assert.False(iron.gassParticles.enableEmission);
        Assert.False(Played(steamSound));
        StandIn.Run(2f);
        // Even after 2 s, nothing has completed.
        Assert.False(garment.ironningItemRoot.GetComponent<IroningItem>().completedIroning);
    }
}
