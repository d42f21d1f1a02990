/*
 * Checks the sink room by building its scene objects in code, setting their fields directly, and
 * then driving them with finger presses, moves, releases and frame or time steps. The constructor
 * creates the objects every test shares: an inactive prefab holder, the audio player, the drag
 * sorter, the in-air checker, the room's SinkSceneStates and the character's Animator with its
 * manager. Builders such as BuildTap, BuildBin, Hand, BuildTeeth and FoamCharacter assign each
 * fixture's fields through Add. Gesture helpers such as Finger, Scrub and DropIntoBin turn motions
 * into input plus steps. Each test then asserts on component fields, the animator's history, the
 * audio players and the state flags, which the exit test reads together.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The sink room, played by touch: the tap, hands, teeth, face, nose and the way out. Each test builds
/// the few objects the room's scene holds and sets their fields as the scene would.
/// </summary>
public class SinkTests : SceneTest
{
	/// <summary>
	/// Shared inactive holder that Prefab and the ripple and foam templates are parented to, so
	/// these templates do not run while they sit there.
	/// </summary>
	readonly GameObject prefabs;
	/// <summary>
	/// Kept so the tap test can read sfxLoopingPlayer2 directly.
	/// </summary>
	readonly AudioPlayer audioPlayer;
	/// <summary>
	/// Room flags that each washing step sets and that ExitButton reads.
	/// </summary>
	readonly SinkSceneStates states;
	/// <summary>
	/// The character's Animator; tests read its history list to see which animations were entered
	/// and which came last.
	/// </summary>
	readonly Animator character;

	public SinkTests()
	{
		// Prefabs sit under an inactive holder, so only their clones run.
		prefabs = new GameObject("Prefabs");
		// Deactivated before anything is parented under it, so no template is ever active.
		prefabs.SetActive(false);
		audioPlayer = new GameObject("AudioPlayer").AddComponent<AudioPlayer>();
		new GameObject("SortDragableObjects").AddComponent<SortDragableObjects>();
		new GameObject("InAirChecker").AddComponent<InAirChecker>();
		states = new GameObject("SinkSceneStates").AddComponent<SinkSceneStates>();
		// The Animator and the CharacterAnimationManager share one object; later tests destroy
		// only the manager to check behaviour without it.
		var characterObj = new GameObject("Character");
		character = characterObj.AddComponent<Animator>();
		characterObj.AddComponent<CharacterAnimationManager>();
	}

	/// <summary>Adds T with its fields set before it wakes, as a scene's objects are loaded.</summary>
	static T Add<T>(GameObject go, System.Action<T> set) where T : Component
	{
		// Remembers activeSelf, so an object that was already inactive, or one under the inactive
		// prefab holder, keeps that state after the call.
		bool active = go.activeSelf;
		go.SetActive(false);
		T component = go.AddComponent<T>();
		set(component);
		// Reactivating only after set has run means the component's first activation already sees
		// the assigned fields; adding it to an active object would let it start with default
		// values.
		go.SetActive(active);
		return component;
	}

	/// <summary>
	/// Builds a positioned trigger with a sprite and a square box of side size; for example,
	/// Sprite("Mouth", (0,1,0), 1.5f) spans x from -0.75 to 0.75 and y from 0.25 to 1.75.
	/// </summary>
	static GameObject Sprite(string name, Vector3 position, float size = 1f, Transform parent = null)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = position;
		go.AddComponent<SpriteRenderer>();
		var box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(size, size);
		box.isTrigger = true;
		return go;
	}

	/// <summary>
	/// A touchable template on the Touch layer, with a box collider, Touch and Rigidbody2D, placed
	/// under the shared holder; the face and nose tests hand these templates to their dispensing
	/// boxes.
	/// </summary>
	GameObject Prefab(string name)
	{
		var go = new GameObject(name) { layer = LayerMask.NameToLayer("Touch") };
		go.transform.parent = prefabs.transform;
		go.AddComponent<BoxCollider2D>();
		go.AddComponent<Touch>();
		go.AddComponent<Rigidbody2D>();
		return go;
	}

	SinkTap BuildTap()
	{
		// Created inactive; the tap test expects it to become active only once water has run past
		// timeToMirrorEffect.
		var mirror = new GameObject("Mirror");
		mirror.SetActive(false);
		mirror.AddComponent<CleanMirror>();
		return Add<SinkTap>(Touchable("SinkTap", new Vector3(3, 1, 0)), tap =>
		{
			tap.waterRunning = new AudioClip("waterRunning", 2f);
			tap.waterStreamObj = new GameObject("WaterStream");
			tap.waterInTheSink = new GameObject("WaterInTheSink");
			// The water object starts at minYWaterPos (-3), and the tap test measures its rise and
			// fall from there.
			tap.waterInTheSink.transform.position = new Vector3(3, -3, 0);
			tap.minYWaterPos = -3;
			tap.maxYWaterPos = -2;
			tap.waterMoveSpeed = 0.5f;
			// The ripple template lives under the prefab holder; the tap test counts the children
			// that appear under ripplePlace.
			tap.ripplePrefab = Sprite("Ripple", Vector3.zero, 1, prefabs.transform);
			tap.ripplePlace = new GameObject("RipplePlace");
			tap.timeToNextWave = 0.2f;
			tap.sinkTapTop = new GameObject("SinkTapTop");
			tap.endRotation = new Vector3(0, 0, 90);
			tap.mirrorObj = mirror;
			tap.timeToMirrorEffect = 2;
		});
	}

	/// <summary>The bin: its lid, the opening a dropped thing falls through, the destroyer under it.</summary>
	RecycleBin BuildBin(out GameObject binCollider, out GameObject destroyer)
	{
		// The opening and the destroyer are 2×2 boxes. The opening spans y from -2 to 0 and the
		// destroyer spans y from -4.5 to -2.5, so a dropped item passes through the opening before
		// it reaches the destroyer.
		binCollider = Sprite("RecycleBinCollider", new Vector3(-4, -1, 0), 2);
		destroyer = Sprite("RecycleBinDestroyer", new Vector3(-4, -3.5f, 0), 2);
		return Add<RecycleBin>(new GameObject("RecycleBin"), bin =>
		{
			// The lid is the object the bin turns to openedLidRotation.
			bin.binLidObj = new GameObject("Lid");
			bin.openedLidRotation = new Vector3(0, 0, 60);
		});
	}

	/// <summary>
	/// A press starts touch 0 at the screen point of the world position, while a plain call moves
	/// the touch that is already down. The given number of frames is then stepped so the held
	/// object can follow.
	/// </summary>
	void Finger(Vector3 world, bool press = false, int frames = 1)
	{
		if (press) StandIn.Press(0, StandIn.ScreenOf(world));
		else StandIn.Move(0, StandIn.ScreenOf(world));
		StandIn.Step(frames);
	}

	/// <summary>Carries what the finger holds to the bin's opening, waits for the lid, lets go.</summary>
	void DropIntoBin(GameObject binCollider)
	{
		// Twenty frames of carrying give the bin time to notice the item over its opening; the 1.5
		// s wait after release covers the lid and the fall, so callers can then expect the item to
		// be destroyed.
		Finger(binCollider.transform.position, false, 20);
		StandIn.Release(0);
		StandIn.Run(1.5f);
	}

	/// <summary>Foam is made only on the created character, with its eyes' handler, as in the scene.</summary>
	void FoamCharacter()
	{
		// The creator needs no fields; only its presence matters here.
		Add<CharacterCreator>(new GameObject("CharacterCreator"), c => { });
		var eyes = new[] { new GameObject("LeftEye"), new GameObject("RightEye") };
		// Each ball is named after its eye and parented under it.
		var eyeBalls = eyes.Select(e => { var ball = new GameObject(e.name + "Ball"); ball.transform.parent = e.transform; return ball; }).ToArray();
		// The handler goes on the same object as the Animator, wired to both eyes and both balls.
		Add<CharacterAnimationHandler>(character.gameObject, h =>
		{
			h.animator = character;
			h.leftEye = eyes[0]; h.rightEye = eyes[1];
			h.leftEyeBall = eyeBalls[0]; h.rightEyeBall = eyeBalls[1];
		});
	}

	/// <summary>
	/// The returned SinkHandsCommon owns the dirt renderer that washing fades. The out collider is
	/// the 2×2 trigger the soap is rubbed over; it is linked to the hand through
	/// HandsDirtCollider.hands and carries a FoamsOnBodyGenerator. Each call makes its own BodyFoam
	/// template under the prefab holder.
	/// </summary>
	SinkHandsCommon Hand(string name, Vector3 position, out GameObject handCollider)
	{
		handCollider = Sprite(name, position, 2);
		var dirt = new GameObject(name + "Dirt").AddComponent<SpriteRenderer>();
		var hand = Add<SinkHandsCommon>(new GameObject(name + "Common"), h => h.dirt = dirt);
		handCollider.AddComponent<HandsDirtCollider>().hands = hand;
		var foam = new GameObject("BodyFoam");
		foam.transform.parent = prefabs.transform;
		foam.AddComponent<CircleCollider2D>();
		foam.AddComponent<Foams>();
		handCollider.AddComponent<FoamsOnBodyGenerator>().foamPrefab = foam;
		return hand;
	}

	/// <summary>The tube, the brush (its head is where the paste goes and what brushes), the mouth.</summary>
	ToothBrush BuildTeeth(out Pasta pasta, out MouthSoaps mouth)
	{
		// The character setup comes first, before any foam can be made in the mouth.
		FoamCharacter();
		// The mouth-foam template is a circle collider with a child sprite that MouthFoams places
		// through spritePlace; it sits under the prefab holder.
		var foam = new GameObject("Foam");
		foam.transform.parent = prefabs.transform;
		foam.AddComponent<CircleCollider2D>();
		var foamSprite = new GameObject("FoamSprite");
		foamSprite.AddComponent<SpriteRenderer>();
		foamSprite.transform.parent = foam.transform;
		Add<MouthFoams>(foam, f => f.spritePlace = foamSprite);
		// The mouth is a 1.5-wide trigger at (0,1); MouthSoaps parents the foam it generates under
		// this same object.
		var mouthObj = Sprite("Mouth", new Vector3(0, 1, 0), 1.5f);
		var mouthSoaps = Add<MouthSoaps>(mouthObj, m =>
		{
			m.foamPrefab = foam;
			m.parentObject = mouthObj;
			m.generatedFoamStartingScale = 0.5f;
			m.generatedFoamEndScale = 0.4f;
			m.generatedFoamUberScale = 0.7f;
		});
		mouth = mouthSoaps;

		// The head is 0.8 to the right of the brush body at (3,-3). It is parented inside the
		// setter so it moves with the brush, and Scrub relies on this fixed offset.
		var head = Sprite("BrushHead", new Vector3(3.8f, -3, 0), 0.6f);
		var brush = Add<ToothBrush>(Touchable("ToothBrush", new Vector3(3, -3, 0)), b =>
		{
			head.transform.parent = b.transform;
			b.brushHead = head;
			b.pastaOnBrushObj = new GameObject("PastaOnBrush");
			b.pastaOnBrushObj.transform.parent = head.transform;
			b.mouthSoaps = mouthSoaps;
			// A single dirt sprite, whose alpha the teeth tests read: it starts at 1 and must
			// reach 0 once the teeth are washed.
			b.teethForDirt = new[] { new GameObject("TeethDirt").AddComponent<SpriteRenderer>().gameObject };
			var star = new GameObject("TeethStar");
			// The star stays inactive until the teeth are washed; the brushing test expects it
			// active, growing, and its blink clip played.
			star.SetActive(false);
			var blink = star.AddComponent<TeethBlinkStar>();
			blink.teethBlink = new AudioClip("teethBlink", 0.5f);
			blink.timeToScaleUp = blink.timeToShow = 1f;
			blink.maximumScale = Vector3.one;
			b.teethBlinkStars = new[] { star };
			b.timeToCleanTeeth = 1f;
		});
		var tube = Touchable("Pasta", new Vector3(-3, -3, 0));
		pasta = Add<Pasta>(tube, p =>
		{
			p.toothBrush = brush.gameObject;
			p.toothBrushForPasta = head;
			p.pastaEntry = new GameObject("PastaEntry");
			// The entry sits 0.8 above the tube at (-3,-3) and is parented to it, so the nozzle
			// offset stays (0,0.8) wherever the tube is carried.
			p.pastaEntry.transform.position = new Vector3(-3, -2.2f, 0);
			p.pastaEntry.transform.parent = tube.transform;
			p.pastaTopObj = new GameObject("PastaTop");
		});
		return brush;
	}

	/// <summary>The brush, held, scrubs to and fro with its head over the mouth.</summary>
	void Scrub(ToothBrush brush, MouthSoaps mouth, int strokes)
	{
		// Presses on the brush body for five frames. Each stroke then moves one frame so that the
		// head, not the body, sits over the mouth.
		Finger(brush.transform.position, true, 5);
		// With the head at (3.8,-3) and the body at (3,-3) the offset is (0.8,0). For the mouth at
		// (0,1) the finger therefore alternates between x = -1.1 and x = -0.5, which puts the head
		// at -0.3 and +0.3 around the mouth.
		Vector3 headOffset = brush.brushHead.transform.position - brush.transform.position;
		for (int i = 0; i < strokes; i++)
			Finger(mouth.transform.position - headOffset + new Vector3(i % 2 == 0 ? -0.3f : 0.3f, 0, 0));
	}

	[Fact]
	public void Tap_FirstTapOpensIt_WaterRisesWithLoopAndRipples_SteamsTheMirror_SecondTapCloses()
	{
		// The tap is built and given one frame before the first tap.
		var tap = BuildTap();
		StandIn.Step();

		StandIn.Tap(tap.transform.position);
		Assert.True(tap.opened);
		// One second of running water, which is under the mirror's 2 s delay.
		StandIn.Run(1f);
		Assert.True(tap.waterStreamObj.activeSelf);
		Assert.True(tap.waterInTheSink.transform.position.y > -2.6f);
		Assert.Equal(tap.waterRunning, audioPlayer.sfxLoopingPlayer2.clip);
		Assert.True(audioPlayer.sfxLoopingPlayer2.isPlaying);
		// At least three ripples must have been spawned under ripplePlace within that second.
		Assert.True(tap.ripplePlace.transform.childCount >= 3);
		Assert.Equal(90f, tap.sinkTapTop.transform.eulerAngles.z, 1);
		Assert.False(tap.mirrorObj.activeSelf);

		// The extra 1.2 s brings the running time to 2.2 s, past timeToMirrorEffect of 2.
		StandIn.Run(1.2f);
		Assert.True(tap.mirrorObj.activeSelf);

		StandIn.Tap(tap.transform.position);
		Assert.False(tap.opened);
		// The level is recorded at the moment of closing; one second later it must have dropped by
		// more than 0.4.
		float water = tap.waterInTheSink.transform.position.y;
		StandIn.Run(1f);
		Assert.False(tap.waterStreamObj.activeSelf);
		// Closing clears the loop player's clip rather than only pausing it.
		Assert.Null(audioPlayer.sfxLoopingPlayer2.clip);
		Assert.True(tap.waterInTheSink.transform.position.y < water - 0.4f);
	}

	[Fact]
	public void Hands_SoapRubbedOverEachDirtyHandFoamsAndWashesIt_BothWashed_CharacterThanks_ThenAmazedByTheFoam()
	{
		var tap = BuildTap();
		FoamCharacter();
		var left = Hand("LeftHand", new Vector3(-2, 0, 0), out var leftCollider);
		var right = Hand("RightHand", new Vector3(2, 0, 0), out var rightCollider);
		var mousse = new GameObject("Mousse");
		mousse.SetActive(false);
		var soap = Add<ReturnableSoap>(Touchable("Soap", new Vector3(-4, -3, 0)), s =>
		{
			s.brushingParticleEffect = new GameObject("SoapParticles").AddComponent<ParticleSystem>();
			s.mousse = mousse;
			s.leftHand = left;
			s.rightHand = right;
			// Each hand's collider is used both for rubbing and as the place the mousse follows.
			s.leftHandColl = s.leftHandForMousse = leftCollider;
			s.rightHandColl = s.rightHandForMousse = rightCollider;
			s.needFadeOutDirt = true;
		});
		StandIn.Step();
		StandIn.Tap(tap.transform.position);

		// Five frames of holding on the soap pick it up; the assertion after it expects the grab
		// alone to have shut the open tap.
		Finger(soap.transform.position, true, 5);
		Assert.False(tap.opened);
		// Left hand, then right. Strokes alternate 0.9 either side of the 2-wide collider's
		// centre; for the left hand at x -2 the finger goes to -2.9 and -1.1. Four strokes start
		// the mousse and particles, and eight more bring the dirt alpha to 0 and stop the
		// particles.
		foreach (var (hand, handCollider) in new[] { (left, leftCollider), (right, rightCollider) })
		{
			for (int i = 0; i < 4; i++)
				Finger(handCollider.transform.position + new Vector3(i % 2 == 0 ? -0.9f : 0.9f, 0, 0));
			Assert.True(mousse.activeSelf);
			Assert.True(soap.brushingParticleEffect.enableEmission);
			for (int i = 0; i < 8; i++)
				Finger(handCollider.transform.position + new Vector3(i % 2 == 0 ? -0.9f : 0.9f, 0, 0));
			Assert.Equal(0f, hand.dirt.color.a);
			Assert.True(hand.IsFadedOutInvisibleEnough());
			Assert.False(soap.brushingParticleEffect.enableEmission);
		}
		// Both flags are set only after both hands are washed, and ThankYou must be the last
		// animation entered.
		Assert.True(states.washedHandLeft);
		Assert.True(states.washedHandRight);
		Assert.Equal("ThankYou", character.history.Last());

		// On a washed hand the soap makes foam, and the foam amazes the character now and then.
		for (int i = 0; i < 40; i++)
			Finger(rightCollider.transform.position + new Vector3(i % 2 == 0 ? -0.9f : 0.9f, 0, 0));
		// Forty more strokes on the washed right hand must leave foam in its generator's list and
		// end on a Wow animation.
		Assert.NotEmpty(rightCollider.GetComponent<FoamsOnBodyGenerator>().foamList);
		Assert.StartsWith("Wow", character.history.Last());

		// Letting go hides the mousse and puts the soap back at its start (-4,-3).
		StandIn.Release(0);
		StandIn.Run(1f);
		Assert.False(mousse.activeSelf);
		Assert.Equal(new Vector3(-4, -3, 0), soap.transform.position);

		// Without the animation manager the soap still foams the washed hand.
		Object.Destroy(character.GetComponent<CharacterAnimationManager>());
		// The list reference is kept and its count compared, so foam added after the manager is
		// destroyed shows up.
		var foams = rightCollider.GetComponent<FoamsOnBodyGenerator>().foamList;
		int foamed = foams.Count;
		// The soap is picked up again before scrubbing the right hand.
		Finger(soap.transform.position, true, 5);
		for (int i = 0; i < 10; i++)
			Finger(rightCollider.transform.position + new Vector3(i % 2 == 0 ? -0.9f : 0.9f, 0, 0));
		Assert.True(foams.Count > foamed);
	}

	[Fact]
	public void Teeth_PasteOnTheBrush_BrushInTheMouth_FoamBrushingSparkle_TeethWashed()
	{
		// The tube, brush and mouth are built and given one frame before use.
		var brush = BuildTeeth(out var pasta, out var mouth);
		StandIn.Step();

		// The tube's nozzle is carried over the brush head.
		void Paste()
		{
			Finger(pasta.transform.position, true, 5);
			// The entry offset is (-3,-2.2) minus (-3,-3), which is (0,0.8). The finger goes to
			// the head (3.8,-3) minus that offset, (3.8,-3.8), so the nozzle ends over the head.
			Finger(brush.brushHead.transform.position - (pasta.pastaEntry.transform.position - pasta.transform.position), false, 2);
			StandIn.Release(0);
			StandIn.Run(1f);
		}
		Paste();
		// Pasting sets the flag, shows the paste on the brush and makes the character smile.
		Assert.True(brush.isPastaOnIt);
		Assert.True(brush.pastaOnBrushObj.activeSelf);
		Assert.Contains("Smile", character.history);

		// Twenty strokes start brushing and make mouth foam, but they are not yet enough to wash
		// the teeth.
		Scrub(brush, mouth, 20);
		Assert.Contains("BeginTeethBrush", character.history);
		Assert.NotEmpty(mouth.foamList);
		Assert.False(states.washedTeeths);
		// Letting go and waiting a second, then brushing again, finishes the wash.
		StandIn.Release(0);
		StandIn.Run(1f);
		Scrub(brush, mouth, 20);
		Assert.True(states.washedTeeths);
		Assert.Equal(0f, brush.teethForDirt[0].GetComponent<SpriteRenderer>().color.a);
		// The paste is used up by the completed wash.
		Assert.False(brush.isPastaOnIt);
		Assert.Equal("EndTeethBrush", character.history.Last());
		Assert.True(brush.teethBlinkStars[0].activeSelf);
		Assert.True(brush.teethBlinkStars[0].transform.localScale.x > 0.1f);
		Assert.Contains(AudioSource.played, p => p.clip == brush.teethBlinkStars[0].GetComponent<TeethBlinkStar>().teethBlink);

		// Brushing the clean teeth again with new paste leaves them clean.
		StandIn.Release(0);
		// After a pause the brush takes fresh paste, and three strokes must not undo the already
		// clean state.
		StandIn.Run(1f);
		Paste();
		Scrub(brush, mouth, 3);
		Assert.Equal(0f, brush.teethForDirt[0].GetComponent<SpriteRenderer>().color.a);
		Assert.True(states.washedTeeths);
	}

	[Fact]
	public void Teeth_BrushWithoutPaste_DoesNotCleanTheTeeth_AndTheTubeRattlesAgainstTheGlass()
	{
		// The glass clip is kept for the last assertion.
		var glass = Add<SceneSounds>(new GameObject("SceneSounds"), s => s.toothbrushToGlass = new AudioClip("glass", 0.2f)).toothbrushToGlass;
		var brush = BuildTeeth(out var pasta, out var mouth);
		StandIn.Step();

		// A hundred strokes without paste: no foam, no brushing animation, the dirt stays at full
		// alpha and the star stays hidden.
		Scrub(brush, mouth, 100);
		Assert.False(states.washedTeeths);
		Assert.Empty(mouth.foamList);
		Assert.DoesNotContain("BeginTeethBrush", character.history);
		Assert.Equal(1f, brush.teethForDirt[0].GetComponent<SpriteRenderer>().color.a);
		Assert.False(brush.teethBlinkStars[0].activeSelf);
		Assert.Contains(AudioSource.played, p => p.clip == glass);
	}

	[Fact]
	public void Face_WoolWipesTheDirtAway_WornWoolGoesToTheBin_FaceWashedAndNoWool()
	{
		BuildTap();
		var bin = BuildBin(out var binCollider, out var destroyer);
		// Two 4×4 dirt spots, at (-1,2) and (2,2).
		var spots = new List<GameObject> { Sprite("DirtA", new Vector3(-1, 2, 0), 4), Sprite("DirtB", new Vector3(2, 2, 0), 4) };
		foreach (var spot in spots) spot.AddComponent<Dirt>();
		// The wool template's child renderer shows the dirt picked up; the face test expects its
		// alpha to reach 1 once the wool is worn.
		var wool = Prefab("Wool");
		var dirtOnWool = new GameObject("DirtOnWool").AddComponent<SpriteRenderer>();
		dirtOnWool.transform.parent = wool.transform;
		wool.AddComponent<SpriteRenderer>();
		Add<SinkWool>(wool, w =>
		{
			w.dirtOnWoolSpirteRenderer = dirtOnWool;
			w.yOffset = 0;
			w.oneDurabilityWoolLevel = 0.5f;
			w.wipeCountsForOneTransparencyLevel = 0;
			w.onGroundLayer = LayerMask.NameToLayer("Touch");
		});
		// The finger presses here to take a fresh wool from the box.
		var entry = new GameObject("WoolEntry");
		entry.transform.position = new Vector3(4, -2, 0);
		// The box knows the spots to clean, the bin's parts and the template it clones wool from.
		var box = Add<WoolBox>(new GameObject("WoolBox"), b =>
		{
			b.dirtyPlaces = spots;
			b.recycleBin = bin;
			b.recycleBinCollider = binCollider;
			b.recycleBinDestroyer = destroyer;
			b.entry = entry;
			b.woolObjectPrefab = wool;
		});
		StandIn.Step();

		// Each wool, rubbed to and fro over one spot, fades it twice and is worn out by then.
		foreach (var spot in spots)
		{
			// Takes a new wool. Strokes then alternate 1.5 either side of the spot; for spot A at
			// x -1 the finger goes to -2.5 and 0.5.
			Finger(entry.transform.position, true, 5);
			for (int i = 0; i < 6; i++)
				Finger(spot.transform.position + new Vector3(i % 2 == 0 ? -1.5f : 1.5f, 0, 0));
			// The held wool is read as the first entry of the box's list.
			var held = box.woolObjects[0];
			Assert.False(spot.GetComponent<Dirt>().dirty);
			Assert.Equal(0f, spot.GetComponent<SpriteRenderer>().color.a);
			Assert.Contains("ShutEyesAndMouth", character.history);
			// A worn wool shows its dirt at full alpha.
			Assert.True(held.GetComponent<SinkWool>().dirtOnWoolSpirteRenderer.color.a >= 1f);
			// The first wool is dropped by hand and then tapped while falling; the second goes
			// through DropIntoBin.
			if (spot == spots[0])
			{
				// A tap on the wool falling into the open bin leaves it on its way.
				Finger(binCollider.transform.position, false, 20);
				StandIn.Release(0);
				StandIn.Step(2);
				float x = held.transform.position.x;
				// A tap 0.3 to the right of the falling wool must not move it sideways.
				StandIn.Tap(held.transform.position + new Vector3(0.3f, 0, 0));
				Assert.Equal(x, held.transform.position.x);
				StandIn.Run(1.5f);
			}
			else DropIntoBin(binCollider);
			// Checked with == so that the destroyed wool counts as null.
			Assert.True(held == null);
		}

		// One more frame before the flags are read.
		StandIn.Step();
		Assert.True(states.washedFace);
		Assert.True(states.noWool);
		// With both spots done the box holds a single wool.
		Assert.Single(box.woolObjects);
		Assert.Equal("ThankYou", character.history.Last());
	}

	[Fact]
	public void Nose_TissuesWipeTheRunnyNoseTheSetTimes_UsedTissuesGoToTheBin_NoseAndNoTissue()
	{
		BuildTap();
		var bin = BuildBin(out var binCollider, out var destroyer);
		// Holds one sniff clip; the end of the nose test expects it to have played exactly twice.
		var sounds = Add<CharacterSounds>(new GameObject("CharacterSounds"), s => s.noseRun = new[] { new AudioClip("sniff", 0.5f) });
		var noseObj = Sprite("Nose", new Vector3(0, 2, 0), 1);
		// The nose has its own Animator, whose state is checked as Dirty and then Clean.
		var nose = Add<Nose>(noseObj, n => n.animator = noseObj.AddComponent<Animator>());
		var tissue = Prefab("Tissue");
		// The tissue template's circle collider starts disabled.
		tissue.AddComponent<CircleCollider2D>().enabled = false;
		var tissueLook = new GameObject("TissueAnimator");
		tissueLook.transform.parent = tissue.transform;
		tissueLook.AddComponent<SpriteRenderer>();
		tissueLook.AddComponent<Animator>();
		Add<Tissue>(tissue, t => { t.animatorObj = tissueLook; t.xOffsetAfterUse = 0; t.onGroundLayer = LayerMask.NameToLayer("Touch"); });
		var entry = new GameObject("TissueEntry");
		entry.transform.position = new Vector3(4, -2, 0);
		// The box is told the nose, the bin's parts, the entry point and the template.
		var box = Add<TissueBox>(new GameObject("TissueBox"), b =>
		{
			b.noseObj = noseObj;
			b.recycleBinScr = bin;
			b.recycleBinCollider = binCollider;
			b.recycleBinDestroyer = destroyer;
			b.entry = entry;
			b.tissueObjectPrefab = tissue;
		});
		StandIn.Step();
		// After one frame the nose is in its Dirty state.
		Assert.True(nose.animator.GetCurrentAnimatorStateInfo(0).IsName("Dirty"));

		// Two wipes: each takes a tissue, holds it on the nose for two frames and bins it. The
		// nose and noTissue flags become true only on the second pass, and the 2 s wait between
		// passes lets the nose become dirty again.
		for (int wipe = 1; wipe <= 2; wipe++)
		{
			Finger(entry.transform.position, true, 5);
			Finger(noseObj.transform.position, false, 2);
			Assert.True(nose.animator.GetCurrentAnimatorStateInfo(0).IsName("Clean"));
			Assert.Equal(wipe == 2, states.nose);
			DropIntoBin(binCollider);
			Assert.Equal(wipe == 2, states.noTissue);
			StandIn.Run(2f);
		}
		Assert.Equal(2, AudioSource.played.Count(p => p.clip == sounds.noseRun[0]));
		// The stronger eyes-and-mouth animation must have been entered during wiping.
		Assert.Contains("ShutEyesAndMouthStrong", character.history);
		// TissueBox's list field is named woolObjects; a single entry is expected once done.
		Assert.Single(box.woolObjects);
		Assert.Equal("ThankYou", character.history.Last());
	}

	[Fact]
	public void Exit_AllDone_ExitIsReadyOnlyOnceNoFingerIsDown()
	{
		// The button needs no fields set.
		var exit = Add<ExitButton>(new GameObject("ExitButton"), e => { });
		states.washedHandLeft = states.washedHandRight = states.washedTeeths = states.washedFace = true;
		states.nose = states.noTissue = states.noWool = true;
		// The host's scene settings for this room.
		states.scissors = states.comb = true;

		// A touch held down at screen (10,10) for 2 s keeps the exit hidden even though every step
		// is done.
		StandIn.Press(0, new Vector2(10, 10));
		StandIn.Run(2f);
		Assert.False(exit.gameObject.activeSelf);

		// After release, 1.2 s is enough for the exit to become ready and visible.
		StandIn.Release(0);
		StandIn.Run(1.2f);
		Assert.True(exit.readyForExit);
		Assert.True(exit.gameObject.activeSelf);

		// A room without the touch checker offers its exit all the same.
		Object.Destroy(InAirChecker.instance.gameObject);
		// A frame passes so the destroyed checker is gone before the second button starts.
		StandIn.Step();
		exit = Add<ExitButton>(new GameObject("ExitButton2"), e => { });
		// A fresh states object with every flag true is supplied for the second button.
		Add<SinkSceneStates>(new GameObject("SinkSceneStates2"), s => s.washedHandLeft = s.washedHandRight = s.washedTeeths = s.washedFace = s.scissors = s.comb = s.nose = s.noTissue = s.noWool = true);
		StandIn.Run(1.2f);
		Assert.True(exit.readyForExit);
	}
}
