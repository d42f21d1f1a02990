/*
 * Drives the game's menu flow end to end through the StandIn scene loop: taps and key presses go
 * in, and the tests check positions, loaded scene names, PlayerPrefs, the save file and the store
 * and ad counters. The constructor resets every static and saved value and installs a scene
 * builder that records each loaded scene name and rebuilds the scene-select rooms and a shop
 * whenever "MainMenu" loads. Launch must run before any test that uses rooms, shop or gate,
 * because only loading "MainMenu" fills the first two. The gate always asks "7 + 5 = ?", so "12"
 * is the right answer and any other digits are wrong.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menus: main menu, scene select with its locks and shop, character select, the Loading step
/// and the parental gate. The gate and the persistent services are built once as at launch; the
/// scene-select room buttons and the shop are built each time the game loads "MainMenu", where the
/// first shop stays for good and every later copy destroys itself.
/// </summary>
public class MenuTests : SceneTest
{
	/// <summary>
	/// Every scene name passed to the scene builder, in load order, so tests can compare whole load
	/// sequences.
	/// </summary>
	readonly List<string> loaded = new List<string>();
	readonly AudioClip press = new AudioClip("press", 0.2f);
	/// <summary>
	/// Reassigned on every "MainMenu" load, so it always holds the latest menu's four rooms.
	/// </summary>
	SceneSelectButton[] rooms;
	/// <summary>
	/// Only the first shop built; the null-coalescing assignment in the scene builder keeps it
	/// across later menu loads.
	/// </summary>
	IAPController shop;
	KidLockPanel gate;

	public MenuTests()
	{
		// The camera and touch objects from SceneTest must outlive Application.LoadLevel, or taps
		// after the first scene load would have nothing to hit.
		Object.DontDestroyOnLoad(camera.gameObject);
		Object.DontDestroyOnLoad(multiTouch.gameObject);
		PlayerPrefs.DeleteAll();
		// Deleting the save file lets the purchase test check that the file is written afresh.
		File.Delete(Application.persistentDataPath + "/playerInfo.dat");
		SceneDivider.whichScreen = "MainMenu";
		NextLevelName.nextLevelName = "";
		NextLevelName.character = 0;
		NextLevelName.bathMode = false;
		MoreAppsButton.needMoreAppsButton = false;
		// A fresh launch: the store, the ad network and IAP's static store handles start empty.
		StandInStore.Clear();
		IronSource.standInVideoLoaded = false;
		IronSource.standInVideosShown = 0;
		AndroidMessage.shown.Clear();
		RuntimePermisions.PermissionRequestCallback = null;
		// IAP keeps its store handles in private statics that outlive each test; clearing both
		// through reflection makes IAP initialize again as on a first launch.
		foreach (string field in new[] { "m_StoreController", "m_StoreExtensionProvider" })
			typeof(IAP).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		StandIn.SceneBuilder = name =>
		{
			loaded.Add(name);
			if (name == "Loading") new GameObject("Loading").AddComponent<LoadingScene>();
			if (name == "MainMenu")
			{
				// BuildSceneSelect must come first: BuildShop hands the new shop the rooms field,
				// which would otherwise still hold the previous menu's rooms.
				BuildSceneSelect();
				IAPController copy = BuildShop();
				shop = shop ?? copy;
			}
		};
	}

	/// <summary>
	/// Positions count as equal within 0.01 units, which absorbs float error left at the end of a
	/// tween.
	/// </summary>
	static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.01f;
	/// <summary>
	/// Passing false to SetParent keeps the new RectTransform's local values, so each element sits
	/// at its parent's origin.
	/// </summary>
	static Transform UI(string name, Transform parent)
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		return go.transform;
	}
	static void Click(Transform button) => StandIn.Click(button.GetComponent<UnityEngine.UI.Button>());

	/// <summary>The adult types the digits on the gate's keypad; the gate then slides away.</summary>
	void Answer(string digits)
	{
		// Only keys "1" to "9" are built, so every digit passed in must be one of those.
		foreach (char digit in digits) Click(gate.transform.Find("Panel/" + digit));
		// 1.2 seconds leaves time for the gate's panel to slide away and deactivate before the
		// test checks it.
		StandIn.Run(1.2f);
	}

	// ---- the launch objects: services, the parental gate and the shop -------------------------
	void Launch()
	{
		// Price 1.49 for each single room and 3.99 for the bundle are what the shop test later
		// finds at the end of the price labels.
		foreach (string id in new[] { "unlock_toilet", "unlock_dress", "unlock_bath", "unlock_iron" }) StandInStore.prices[id] = 1.49m;
		StandInStore.prices["unlock_all"] = 3.99m;
		// The device registered and looked up its country on an earlier launch.
		PlayerPrefs.SetString("GeoLocation", "DE");
		PlayerPrefs.SetString("DataReg", "Reg");
		ServerStandIn.Start();
		new GameObject("ReferrerManager").AddComponent<ReferrerManager>();
		var iap = new GameObject("IAP");
		iap.AddComponent<AdsController>();
		iap.AddComponent<IAP>();
		gate = BuildGate();
		// One step lets the launch objects run their first frame before the menu loads; two steps
		// after LoadLevel let the scene builder run and the new menu objects start.
		StandIn.Step();
		Application.LoadLevel("MainMenu");
		StandIn.Step(2);
	}

	KidLockPanel BuildGate()
	{
		var holder = new GameObject("KidLockPanel");
		// The panel script sits one level below a "KidLock" object, matching the nesting the gate
		// is found under.
		holder.transform.SetParent(new GameObject("KidLock").transform, false);
		Transform panel = UI("Panel", holder.transform);
		// Both the gate and the shop panels start inactive with their slide tween disabled;
		// opening them is what activates and animates them.
		panel.gameObject.AddComponent<TweenAnchorPosition>().enabled = false;
		foreach (string name in new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "BackgroundBack", "Back" })
			UI(name, panel).gameObject.AddComponent<UnityEngine.UI.Button>();
		UI("QuestionText", panel).gameObject.AddComponent<Text>();
		UI("AnswerText", panel).gameObject.AddComponent<Text>();
		panel.gameObject.SetActive(false);
		var kidLockPanel = holder.AddComponent<KidLockPanel>();
		// A single question and answer, so every test knows the right reply.
		kidLockPanel.m_Questions = new[] { "7 + 5 = ?" };
		kidLockPanel.m_Answers = new[] { "12" };
		return kidLockPanel;
	}

	IAPController BuildShop()
	{
		var root = new GameObject("IAPController");
		root.AddComponent<CrossPromoteVideo>();
		Transform panel = UI("Panel", UI("UI", root.transform));
		panel.gameObject.AddComponent<TweenAnchorPosition>().enabled = false;
		Transform background = UI("Background1", panel);
		foreach (string name in new[] { "Buy_Toilet", "Buy_Dress", "Buy_Bath", "Buy_Iron", "Buy_Full", "Ads_Unlock", "Exit" })
		{
			Transform button = UI(name, background);
			button.gameObject.AddComponent<UnityEngine.UI.Button>();
			button.gameObject.AddComponent<Image>();
			// Each shop button gets a child Image and the two texts; the price test reads back
			// Unlock_Price.
			UI("Image", button).gameObject.AddComponent<Image>();
			UI("Unlock_Text", button).gameObject.AddComponent<Text>();
			UI("Unlock_Price", button).gameObject.AddComponent<Text>();
		}
		panel.gameObject.SetActive(false);
		var controller = root.AddComponent<IAPController>();
		// Binds the shop to the rooms just built; the lock test checks that the first shop ends up
		// holding a later menu's rooms too.
		controller.m_Buttons = rooms;
		return controller;
	}

	// ---- the "MainMenu" scene's scene-select screen ---------------------------------------------
	void BuildSceneSelect()
	{
		new GameObject("InAirChecker").AddComponent<InAirChecker>();
		new GameObject("Audio").AddComponent<AudioPlayer>();
		var buttons = new GameObject("Buttons");
		buttons.transform.SetParent(new GameObject("Scene").transform, false);
		// Rooms sit 3 units apart at y = 2; only the bath (Button2) gets no lock ID.
		rooms = new[]
		{
			RoomButton(buttons.transform, "Button1", "ToiletScene", -4.5f, "unlock_toilet"),
			RoomButton(buttons.transform, "Button2", "BathroomScene", -1.5f, null),
			RoomButton(buttons.transform, "Button5", "DressScene", 1.5f, "unlock_dress"),
			RoomButton(buttons.transform, "Button6", "Ironing", 4.5f, "unlock_iron"),
		};
		// The bath room alone sets bathScene and bathMode, which the lock test checks through
		// NextLevelName.bathMode.
		rooms[1].bathScene = true;
		rooms[1].bathMode = true;
		// Each room lists all four, itself included, so one tap can drive out and block the whole
		// row.
		foreach (SceneSelectButton room in rooms) room.allButtons.AddRange(rooms);
	}

	SceneSelectButton RoomButton(Transform parent, string name, string level, float x, string lockId)
	{
		GameObject go = Touchable(name, new Vector3(x, 2, 0), 2f);
		// Passing true to SetParent keeps the world position Touchable gave, so the room stays
		// where taps and drive-in expect it.
		go.transform.SetParent(parent, true);
		go.AddComponent<SpriteRenderer>();
		// The IAP_Lock child exists only on lockable rooms; the tests read its active state as the
		// visible lock.
		if (lockId != null) new GameObject("IAP_Lock").transform.SetParent(go.transform, false);
		var loadingScreen = new GameObject("LoadingScreen");
		loadingScreen.SetActive(false);
		loadingScreen.transform.SetParent(go.transform, false);
		var driveIn = go.AddComponent<DriveInMenuObjects>();
		driveIn.whichScreen = "SceneSelect";
		driveIn.driveInEndPosition = go.transform.position;
		driveIn.overrideDriveOutPosition = true;
		// Driving out moves a room straight up from y = 2 to y = 8 in 0.5 seconds, so halfway
		// through its y is already past 2.5.
		driveIn.driveOutEndPosition = new Vector3(x, 8, 0);
		driveIn.driveOutDuration = 0.5f;
		var button = go.AddComponent<SceneSelectButton>();
		button.needToDriveOutButtons = true;
		button.levelName = level;
		button.needToGoToLoadingScreen = true;
		button.loadObj = loadingScreen;
		button.m_CanBeLocked = lockId != null;
		// An unlocked room gets an empty lock ID rather than null.
		button.m_LockID = lockId ?? string.Empty;
		return button;
	}

	/// <summary>
	/// Builds a button that starts at from and drives to to in 0.5 seconds, but only while
	/// SceneDivider.whichScreen equals screen.
	/// </summary>
	Button MenuItem(string name, string screen, Vector3 from, Vector3 to)
	{
		GameObject go = Touchable(name, from, 2f);
		var driveIn = go.AddComponent<DriveInMenuObjects>();
		driveIn.whichScreen = screen;
		driveIn.driveInEndPosition = to;
		driveIn.driveInDuration = 0.5f;
		driveIn.driveOutDuration = 0.5f;
		return go.AddComponent<Button>();
	}

	[Fact]
	public void MainMenu_ItemsDriveIn_ATapShrinksWithSoundAndAnalytics_DrivesOutAndSwitchesTheScreen()
	{
		new GameObject("InAirChecker").AddComponent<InAirChecker>();
		new GameObject("Audio").AddComponent<AudioPlayer>();
		new GameObject("MenuSounds").AddComponent<MenuSounds>().buttonPress = press;
		new GameObject("Analytics").AddComponent<FlurryAnalyticsSender>();
		FlurryAnalytics.Instance().logged.Clear();
		// Play and Parents belong to "MainMenu" and drive in; Back belongs to "SceneSelect" and
		// must stay off screen until the screen switches.
		Button play = MenuItem("Play", "MainMenu", new Vector3(0, -8, 0), Vector3.zero);
		Button parents = MenuItem("Parents", "MainMenu", new Vector3(3, -8, 0), new Vector3(3, 0, 0));
		Button back = MenuItem("Back", "SceneSelect", new Vector3(-9, 3, 0), new Vector3(-5, 3, 0));
		play.levelName = "SceneSelect";
		// With changeScene off, the tap only switches SceneDivider.whichScreen and loads no scene.
		play.changeScene = false;
		play.needToDriveOutButtons = true;
		play.needToSendAnalytics = true;
		play.analyticsEventId = "Menu_Play";
		play.analyticsKeys.Add("from");
		play.analyticsKeysValues.Add("MainMenu");
		play.allButtons.AddRange(new[] { play, parents });
		Button moreApps = MenuItem("MoreApps", "MainMenu", new Vector3(9, -4, 0), Vector3.zero);
		moreApps.GetComponent<DriveInMenuObjects>().moreAppsButton = true;
		moreApps.gameObject.AddComponent<RepositionElementOnScreen>().viewportPosition = new Vector2(0.9f, 0.1f);

		StandIn.Run(1f);
		Assert.True(Near(play.transform.position, Vector3.zero));
		Assert.True(Near(parents.transform.position, new Vector3(3, 0, 0)));
		// Back and MoreApps are still at their start positions after a second: Back waits for its
		// screen and MoreApps for its flag.
		Assert.True(Near(back.transform.position, new Vector3(-9, 3, 0)));
		Assert.True(Near(moreApps.transform.position, new Vector3(9, -4, 0)));
		// Once the more-apps page has apps (LoadFromInternet sets this), its button drives in to the
		// screen's lower right.
		MoreAppsButton.needMoreAppsButton = true;
		StandIn.Run(1f);
		// The drive-in target comes from viewport (0.9, 0.1) through the test camera, which lands
		// at x = 16/3 while y stays -4.
		Assert.True(Near(moreApps.transform.position, new Vector3(16f / 3f, -4, 0)));

		StandIn.Press(0, StandIn.ScreenOf(Vector3.zero));
		StandIn.Run(0.5f);
		// Holding the press for half a second shrinks Play below 0.85 scale and plays the press
		// clip.
		Assert.True(play.transform.localScale.x < 0.85f);
		Assert.Contains(AudioSource.played, p => p.clip == press);
		StandIn.Release(0);
		StandIn.Step();
		// One step after release, the other buttons in allButtons can no longer be pressed until
		// the drive-out finishes.
		Assert.False(parents.pressable);
		StandIn.Run(0.6f);
		// 0.6 seconds later Play is back to full scale and exactly one analytics event has been
		// logged, carrying its key and value pair.
		Assert.Equal(1f, play.transform.localScale.x, 2);
		FlurryAnalytics.Entry logged = Assert.Single(FlurryAnalytics.Instance().logged);
		Assert.Equal("Menu_Play", logged.eventId);
		Assert.Equal("MainMenu", logged.parameters["from"]);

		StandIn.Run(1f);
		// With no drive-out override, items drive back to their start positions; the screen then
		// switches and Parents is pressable again.
		Assert.True(Near(play.transform.position, new Vector3(0, -8, 0)));
		Assert.True(Near(parents.transform.position, new Vector3(3, -8, 0)));
		Assert.Equal("SceneSelect", SceneDivider.whichScreen);
		Assert.True(parents.pressable);
		StandIn.Run(1f);
		Assert.True(Near(back.transform.position, new Vector3(-5, 3, 0)));
	}

	[Fact]
	public void CharacterSelect_ATapStoresTheCharacter_AndTheRoomThroughLoadingShowsIt()
	{
		new GameObject("DriveOutHandler").AddComponent<DriveOutHandler>();
		CharSelectButton boy = Touchable("Boy", new Vector3(-2, 0, 0), 2f).AddComponent<CharSelectButton>();
		CharSelectButton girl = Touchable("Girl", new Vector3(2, 0, 0), 2f).AddComponent<CharSelectButton>();
		boy.characterNumber = 1;
		girl.characterNumber = 2;
		// Both buttons lead to the same room; only characterNumber tells them apart.
		boy.levelName = girl.levelName = "DressScene";
		bool handlerInLoading = false;
		// Added to the constructor's handler, so load names are still recorded.
		StandIn.SceneBuilder += name =>
		{
			// Records whether the drive-out handler still existed when "Loading" was built.
			handlerInLoading |= name == "Loading" && DriveOutHandler.instance != null;
			if (name != "DressScene") return;
			var room = new GameObject("CharacterCreator");
			// Built inactive so the characters array is set before the component's Awake runs when
			// the object is activated.
			room.SetActive(false);
			room.AddComponent<CharacterCreator>().characters = new[] { new GameObject("BoyCharacter"), new GameObject("GirlCharacter") };
			room.SetActive(true);
		};
		StandIn.Step();

		StandIn.Tap(girl.transform.position);
		StandIn.Run(1f);
		Assert.Equal(2, NextLevelName.character);
		Assert.Equal(new[] { "Loading", "DressScene" }, loaded);
		// Character 2 shows characters[1] and hides characters[0], so the index is one less than
		// the character number.
		Assert.Equal(2, CharacterCreator.instance.whichToCreate);
		Assert.True(CharacterCreator.instance.characters[1].activeSelf);
		Assert.False(CharacterCreator.instance.characters[0].activeSelf);
		Assert.True(handlerInLoading);
		// The handler reached the Loading scene but is gone once the room has loaded.
		Assert.Null(DriveOutHandler.instance);
	}

	[Fact]
	public void SceneSelect_ALockedRoomShowsItsLockAndOpensTheShop_TheBathLoadsThroughLoading()
	{
		Launch();
		SceneSelectButton toilet = rooms[0], bath = rooms[1];
		Assert.True(toilet.transform.Find("IAP_Lock").gameObject.activeSelf);
		// A locked room's sprite is drawn at alpha 0.5; the unlocked bath stays at 1.
		Assert.Equal(0.5f, toilet.GetComponent<SpriteRenderer>().color.a);
		Assert.Equal(1f, bath.GetComponent<SpriteRenderer>().color.a);

		StandIn.Tap(toilet.transform.position);
		StandIn.Run(2f);
		Transform panel = shop.transform.Find("UI/Panel");
		Assert.True(panel.gameObject.activeSelf);
		Assert.True(Near(panel.localPosition, Vector3.zero));
		// Tapping a locked room opens the shop and loads nothing.
		Assert.Equal(new[] { "MainMenu" }, loaded);

		Click(panel.Find("Background1/Exit"));
		StandIn.Run(1.2f);
		Assert.False(panel.gameObject.activeSelf);
		StandIn.Tap(bath.transform.position);
		StandIn.Run(0.7f);
		Assert.Equal(new[] { "MainMenu" }, loaded);
		// 0.7 seconds after the tap the bath is still driving out (y above its start of 2) and no
		// scene has loaded; half a second later Loading and then the room load.
		Assert.True(bath.transform.position.y > 2.5f);
		StandIn.Run(0.5f);
		Assert.True(NextLevelName.bathMode);
		Assert.Equal(new[] { "MainMenu", "Loading", "BathroomScene" }, loaded);

		// Back to the menu and into the bath again, and back: the shop's later copies destroy
		// themselves, and the first one rebinds to each new menu.
		Application.LoadLevel("MainMenu");
		StandIn.Step(2);
		StandIn.Tap(rooms[1].transform.position);
		StandIn.Run(1.2f);
		Application.LoadLevel("MainMenu");
		StandIn.Step(2);
		Assert.Equal(new[] { "MainMenu", "Loading", "BathroomScene", "MainMenu", "Loading", "BathroomScene", "MainMenu" }, loaded);
		// After three menu loads only the first shop remains, and it now holds the newest menu's
		// rooms.
		Assert.Single(Object.FindObjectsOfType<IAPController>());
		Assert.Same(rooms[0], shop.m_Buttons[0]);
	}

	[Fact]
	public void ParentalGate_AWrongAnswerDeniesAndFreesTheButtons_TheRightOneOpensTheLink()
	{
		Launch();
		var lockObject = new GameObject("Lock");
		lockObject.SetActive(false);
		lockObject.AddComponent<KidLock>();
		GameObject go = Touchable("Facebook", new Vector3(0, -3, 0), 2f);
		// The link opens its page only after the gate is answered; while the gate is open its
		// goToLevel key is set to 1 in PlayerPrefs.
		var link = go.AddComponent<ButtonLockEnabler>();
		link.lockObj = lockObject;
		link.goToLevel = "FacebookLock";
		link.needToGoToWebPage = true;
		link.url = "https://facebook.example/kids";
		link.allButtons.Add(link);
		// Adding the rooms lets the test check that the gate blocks the whole menu and frees it
		// again.
		link.allButtons.AddRange(rooms);
		Transform panel = gate.transform.Find("Panel");

		StandIn.Tap(go.transform.position);
		StandIn.Run(2f);
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal("7 + 5 = ?", panel.Find("QuestionText").GetComponent<Text>().text);
		Assert.Equal(1, PlayerPrefs.GetInt("FacebookLock"));
		Assert.False(rooms[1].pressable);
		// "93" is wrong: the gate closes, no page opens and the rooms become pressable.
		Answer("93");
		Assert.False(panel.gameObject.activeSelf);
		Assert.Empty(Application.openedUrls);
		Assert.True(rooms[1].pressable);

		StandIn.Tap(go.transform.position);
		StandIn.Run(2f);
		Answer("12");
		Assert.Equal(new[] { "https://facebook.example/kids" }, Application.openedUrls);
		// The right answer opens the page exactly once and resets the key to 0.
		Assert.Equal(0, PlayerPrefs.GetInt("FacebookLock"));
	}

	[Fact]
	public void Shop_ListsStorePrices_BuyAsksGateThenStore_DeclinedStaysLocked_CompletedUnlocksSavesAndLoads()
	{
		// Set before Launch so the save file can be written when the purchase completes.
		PlayerPrefs.SetString("WritePermision", "true");
		Launch();
		SceneSelectButton toilet = rooms[0];
		StandIn.Tap(toilet.transform.position);
		StandIn.Run(2f);
		Transform background = shop.transform.Find("UI/Panel/Background1");
		Assert.EndsWith("$1.49", background.Find("Buy_Toilet/Unlock_Price").GetComponent<Text>().text);
		Assert.EndsWith("$3.99", background.Find("Buy_Full/Unlock_Price").GetComponent<Text>().text);

		Click(background.Find("Buy_Toilet"));
		// A buy tap goes to the gate first; the store sees nothing until the answer.
		Assert.Empty(StandInStore.asked);
		Answer("12");
		Assert.Equal(new[] { "unlock_toilet" }, StandInStore.asked);
		// Asking the store does not unlock: the room and its lock icon stay until the purchase
		// completes.
		Assert.True(IAP.m_Instance.IsLevelLocked("unlock_toilet"));
		Assert.True(toilet.transform.Find("IAP_Lock").gameObject.activeSelf);
		Assert.Equal(new[] { "MainMenu" }, loaded);

		StandInStore.CompletePurchase("unlock_toilet");
		Assert.False(toilet.transform.Find("IAP_Lock").gameObject.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("unlock_toilet"));
		// Completing the purchase hides the lock, sets the PlayerPrefs key to 1, writes the key
		// into the save file and, a second later, loads the room through Loading.
		Assert.Contains("\"unlock_toilet\":1", File.ReadAllText(Application.persistentDataPath + "/playerInfo.dat"));
		StandIn.Run(1f);
		Assert.Equal(new[] { "MainMenu", "Loading", "ToiletScene" }, loaded);
	}

	[Fact]
	public void Shop_AWrongGateAnswerBuysNothing()
	{
		Launch();
		// rooms[2] is the dress room, which sends Buy_Dress's ID to the gate.
		StandIn.Tap(rooms[2].transform.position);
		StandIn.Run(2f);
		Click(shop.transform.Find("UI/Panel/Background1/Buy_Dress"));
		// "11" is wrong, so the gate closes and no store request, saved key or unlock follows.
		Answer("11");
		Assert.False(gate.transform.Find("Panel").gameObject.activeSelf);
		Assert.Empty(StandInStore.asked);
		Assert.False(PlayerPrefs.HasKey("unlock_dress"));
		Assert.True(IAP.m_Instance.IsLevelLocked("unlock_dress"));
	}

	[Fact]
	public void Shop_NoVideoNoOffer_VideosUnlockOnlyWhenTheyEnd_TheDaysFirstIsTheCrossPromoThenTheNetworks()
	{
		Launch();
		Transform background = shop.transform.Find("UI/Panel/Background1");
		StandIn.Tap(rooms[3].transform.position);
		StandIn.Run(2f);
		// With no video loaded, the shop hides Ads_Unlock.
		Assert.False(background.Find("Ads_Unlock").gameObject.activeSelf);
		Click(background.Find("Exit"));
		StandIn.Run(1.2f);

		// The day's first offer is the cross-promotion video: nothing opens until it has played.
		IronSource.standInVideoLoaded = true;
		StandIn.Tap(rooms[3].transform.position);
		StandIn.Run(2f);
		Click(background.Find("Ads_Unlock"));
		Answer("12");
		// The day's first ad unlock shows no ad network video; the room stays locked until the
		// cross-promotion video reports its end.
		Assert.Equal(0, IronSource.standInVideosShown);
		Assert.True(IAP.m_Instance.IsLevelLocked("unlock_iron"));
		Assert.Equal(new[] { "MainMenu" }, loaded);
		CrossPromoteVideo.m_Instance.StandInVideoEnded();
		StandIn.Run(1f);
		Assert.Equal(new[] { "MainMenu", "Loading", "Ironing" }, loaded);
		// The ad unlock is still pending after the ironing room loads.
		Assert.True(AdsController.m_Instance.IsUnlockedWithAds());

		// The video's last unlock opens the toilet; after that the rooms are locked again.
		Application.LoadLevel("MainMenu");
		StandIn.Step(2);
		StandIn.Tap(rooms[0].transform.position);
		StandIn.Run(1.2f);
		// That pending unlock lets the locked toilet load straight away, and is spent once it has
		// been used.
		Assert.Equal("ToiletScene", loaded.Last());
		Assert.False(AdsController.m_Instance.IsUnlockedWithAds());
		Application.LoadLevel("MainMenu");
		StandIn.Step(2);

		// Later offers today are the ad network's videos, which unlock only with its reward.
		StandIn.Tap(rooms[3].transform.position);
		StandIn.Run(2f);
		Click(background.Find("Ads_Unlock"));
		// The storage permission is asked once per tap, though each menu visit bound the shop again.
		Assert.Equal(2, AndroidMessage.shown.Count);
		Answer("12");
		// This time the ad network's video is shown, but the room stays locked and the menu stays
		// loaded until the reward event arrives.
		Assert.Equal(1, IronSource.standInVideosShown);
		Assert.True(IAP.m_Instance.IsLevelLocked("unlock_iron"));
		Assert.Equal("MainMenu", loaded.Last());

		IronSourceEvents.StandInReward(new IronSourcePlacement());
		StandIn.Run(1f);
		Assert.Equal("Ironing", loaded.Last());
	}
}
