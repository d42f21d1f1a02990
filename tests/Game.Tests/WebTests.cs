/*
 * Runs the game's web-facing features end to end: localization, runtime permission prompts,
 * analytics and referrer tracking, the more-apps and for-parents pages in their XML and JSON
 * forms, and the parental gate in front of store links. Each test builds its scene objects by
 * hand, serves canned answers through ServerStandIn and advances frames with StandIn until
 * downloads finish. Relaunch starts a new launch by rebuilding the world, while the files under
 * the per-test folder and PlayerPrefs carry over. The constructor clears the static recorders and
 * flags the assertions read, and Dispose deletes the folder. The UI, Gate and Build helpers create
 * the object paths the components look up, so their names must match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Firebase.Analytics;
using MailChimp;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// For parents, more apps, downloads, localization, permissions and analytics. The game's servers are
/// the server stand-in on 127.0.0.1, serving the files each test writes; the phone is StandIn.Phone.
/// </summary>
public class WebTests : SceneTest
{
    /// <summary>
    /// Each test instance gets its own folder; the "N" format gives 32 hex digits without dashes,
    /// so saved catalogues from one run never answer for another.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "web-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// xUnit builds a new instance for every Fact, so this setup runs before each test.
    /// </summary>
    public WebTests()
    {
        // Saved catalogues and pictures (the old, new, oldGrownUps and cache-version folders) land
        // here, where the tests read them and Dispose removes them.
        Application.persistentDataPath = data;
        // Resources loads read from the Resources folder copied next to the test binaries.
        Resources.folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        // English is the default; tests that need another language set it before creating the
        // components that read it.
        Application.systemLanguage = SystemLanguage.English;
        // Reported as online in every test; the offline cases come from the server having no
        // answer for a URL, not from this flag.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        ServerStandIn.Start();
        // Empties what an earlier test put on the server, so a missing Put really means no answer.
        ServerStandIn.Clear();
        StandIn.Phone.Reset();
        // These recorders are static and the tests assert Single, Empty or exact counts on them,
        // so each must start empty.
        FlurryAnalytics.Instance().logged.Clear();
        FirebaseAnalytics.logged.Clear();
        MobileNativeMessage.shown.Clear();
        AndroidMessage.shown.Clear();
        MailchimpPlugin.subscribed.Clear();
        // Tests subscribe with +=, so a handler left over from an earlier test would also receive
        // the answers.
        RuntimePermisions.PermissionRequestCallback = null;
        // These statics outlive Relaunch too; tests that relaunch reset isDownloadedMoreApps
        // themselves before waiting on it again.
        NextLevelName.isDownloadedMoreApps = NextLevelName.isDownloadedGrownUps = false;
        MoreAppsButton.needMoreAppsButton = false;
        // Tests switch this to MoreApps or GrownUps to put the scene on those pages; the
        // for-parents test checks that it returns to MainMenu.
        SceneDivider.whichScreen = "MainMenu";
    }

    public override void Dispose()
    {
        // The scene is torn down first, then the folder is deleted recursively with everything
        // saved into it.
        base.Dispose();
        // The check covers tests that never wrote a file, where the folder may not exist.
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }

    /// <summary>Steps frames, giving the background downloads real time, until the condition holds.</summary>
    static void RunUntil(Func<bool> done, float seconds = 30f)
    {
        // The deadline is in wall-clock time rather than frames, because the server answers on
        // real time.
        var end = DateTime.Now.AddSeconds(seconds);
        while (!done())
        {
            // Fails the test with "timed out" once the deadline passes; the default of 30 seconds
            // with 5 ms sleeps allows roughly 6000 rounds.
            Assert.True(DateTime.Now < end, "timed out");
            // One frame per round, then a short sleep that gives background downloads time to
            // finish.
            StandIn.Step();
            System.Threading.Thread.Sleep(5);
        }
    }

    /// <summary>The next launch: the world is rebuilt, what the phone keeps (files, PlayerPrefs) stays.</summary>
    static void Relaunch()
    {
        StandIn.Reset();
        // The MainCamera tag makes the camera what Camera.main finds; at z = -10 it looks at
        // objects on z = 0.
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 0, -10);
        // An orthographic size of 5 shows 10 world units vertically, so world-space taps such as
        // (1.6, 0.4) land on the banners laid out around the origin.
        cam.AddComponent<Camera>().orthographicSize = 5;
        // Reset rebuilds the world, so this object has to be created again on every launch.
        new GameObject("MultiTouch").AddComponent<MultiTouch>();
    }

    /// <summary>
    /// Matches on the end of the URL: "Register.php" picks out the registration post and not
    /// "CheckRegistration.php", whose name ends in "Registration.php".
    /// </summary>
    static List<ServerStandIn.Request> Posts(string page) => ServerStandIn.Requests.Where(r => r.method == "POST" && r.url.EndsWith(page)).ToList();

    // ---- localization ----------------------------------------------------------------------------

    [Fact]
    public void Localization_TextsAndSpritesFollowTheSystemLanguage_AndALanguageChange()
    {
        // Set before the components are created so the language they read first is German.
        Application.systemLanguage = SystemLanguage.German;
        var label = new GameObject("label", typeof(RectTransform)).AddComponent<Text>();
        // One label is keyed by m_TextKey; the SmartLocalization.Editor one by localizedKey, and
        // it follows LanguageManager.
        label.gameObject.AddComponent<LocalizedText>().m_TextKey = "Permisions.Next";
        var follower = new GameObject("follower", typeof(RectTransform)).AddComponent<Text>();
        follower.gameObject.AddComponent<SmartLocalization.Editor.LocalizedText>().localizedKey = "Permisions.Next";
        var sprites = new GameObject("sign").AddComponent<SpriteRenderer>();
        var sign = sprites.gameObject.AddComponent<LocalizedSprite>();
        sign.sprite_en = new Sprite { name = "en" };
        sign.sprite_de = new Sprite { name = "de" };
        // 0.2 seconds of frames lets both labels and the sprite apply their first language.
        StandIn.Run(0.2f);

        Assert.Equal("Weiter", label.text);
        Assert.Equal("Weiter", follower.text);
        Assert.Equal("de", sprites.sprite.name);

        // After ChangeLanguage("es") only the LanguageManager follower changes; the other label
        // keeps the German it got from the system language.
        LanguageManager.Instance.ChangeLanguage("es");
        Assert.Equal("Siguiente", follower.text);
        Assert.Equal("Weiter", label.text);

        // a language without its own sprite keeps the one shown; an unknown language is English
        Application.systemLanguage = SystemLanguage.Italian;
        var other = new GameObject("sign2").AddComponent<SpriteRenderer>();
        other.gameObject.AddComponent<LocalizedSprite>().sprite_en = new Sprite { name = "en" };
        StandIn.Step();
        // Japanese has no translation: the new label gets the English text, wrapped in <b> tags
        // because m_UseBold is set, and the follower is asserted back on "Next" as well.
        Application.systemLanguage = SystemLanguage.Japanese;
        var label2 = new GameObject("label2", typeof(RectTransform)).AddComponent<Text>();
        var bold = label2.gameObject.AddComponent<LocalizedText>();
        bold.m_TextKey = "Permisions.Next";
        bold.m_UseBold = true;
        StandIn.Run(0.2f);
        Assert.Null(other.sprite);
        Assert.Equal("<b>Next</b>", label2.text);
        Assert.Equal("Next", follower.text);
    }

    // ---- permissions -------------------------------------------------------------------------------

    [Fact]
    public void Permission_AskedWithItsReason_AndTheAnswerIsStored()
    {
        // French makes the reason message and its button come out in French.
        Application.systemLanguage = SystemLanguage.French;
        new GameObject("NoodlePermissionGranter").AddComponent<RuntimePermisions>();
        var answers = new List<bool>();
        // Records each answer in the order the phone gives them.
        RuntimePermisions.PermissionRequestCallback += granted => answers.Add(granted);

        // Asking shows one AndroidMessage with the IAP reason and one phone request with code 0
        // before any answer comes.
        RuntimePermisions.GrantPermissionMessage(RuntimePermisions.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE, RuntimePermisions.Message.IAP);
        Assert.StartsWith("Pour conserver vos achats", AndroidMessage.shown.Single().message);
        Assert.Equal("Suivant", AndroidMessage.shown.Single().button);
        Assert.Equal(new[] { 0 }, StandIn.Phone.permissionRequests);

        // A refusal reaches the callback as false and leaves HasPermision false.
        StandIn.Phone.AnswerPermission(false);
        Assert.Equal(new[] { false }, answers);
        Assert.False(RuntimePermisions.HasPermision());

        // A second ask with another reason, this time granted.
        RuntimePermisions.GrantPermissionMessage(RuntimePermisions.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE, RuntimePermisions.Message.MoreApps);
        StandIn.Phone.AnswerPermission(true);
        Assert.Equal(new[] { false, true }, answers);
        Assert.True(RuntimePermisions.HasPermision());

        // once granted, nobody is asked again
        RuntimePermisions.GrantPermissionMessage(RuntimePermisions.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE, RuntimePermisions.Message.MoreApps);
        // The third ask after the grant adds no message (the count stays at two) and no request to
        // the phone.
        Assert.Equal(2, AndroidMessage.shown.Count);
        Assert.Empty(StandIn.Phone.permissionRequests);
    }

    // ---- analytics and referrer ----------------------------------------------------------------------

    [Fact]
    public void Flurry_LogsPlainParameterAndTimedEvents_AndUnequalListsOnlyWarn()
    {
        // Step runs the sender's first frame, after which FlurryAnalyticsSender.instance is read.
        new GameObject("Analytics").AddComponent<FlurryAnalyticsSender>();
        StandIn.Step();
        var sender = FlurryAnalyticsSender.instance;
        var logged = FlurryAnalytics.Instance().logged;

        sender.LogEvent("MainMenu");
        sender.LogEvent("SceneSelect", new List<string> { "scene", "character" }, new List<string> { "Bath", "2" });
        sender.LogTimedEvent("Play", new List<string>(), new List<string>());
        sender.EndTimedEvent("Play", new List<string> { "seconds" }, new List<string> { "40" });
        // Two keys against one value: this event is not logged; only a warning mentioning the
        // count goes out, as the last assertion checks.
        sender.LogEvent("Broken", new List<string> { "a", "b" }, new List<string> { "1" });

        // Four entries in call order; the Broken event is absent.
        Assert.Equal(new[] { "LogEvent MainMenu", "LogEvent SceneSelect", "LogTimedEvent Play", "EndTimedEvent Play" }, logged.Select(e => e.call + " " + e.eventId));
        Assert.Equal("Bath", logged[1].parameters["scene"]);
        Assert.False(logged[1].timed);
        // A timed event with empty key and value lists is logged with null parameters, not an
        // empty map.
        Assert.Null(logged[2].parameters);
        Assert.Equal("40", logged[3].parameters["seconds"]);
        // Debug.logged collects log lines; warnings carry the "warning: " prefix.
        Assert.Contains(Debug.logged, l => l.StartsWith("warning: ") && l.Contains("count"));
    }

    [Fact]
    public void Referrer_RegistersTheDeviceOnce_ReportsAPurchase_AndStoresTheCountry()
    {
        // The four tracking pages share this prefix and each gets a canned answer.
        const string tracking = "http://referrer-tracking.example/ReferrerDB/ReferrerTracking_";
        ServerStandIn.Put("http://ip-api.com/json", "{\"status\":\"success\",\"countryCode\":\"DE\",\"lat\":52.5}");
        // "false" says the device is not registered yet, so the manager goes on to post
        // Register.php.
        ServerStandIn.Put(tracking + "CheckRegistration.php", "false");
        ServerStandIn.Put(tracking + "Register.php", "ok");
        ServerStandIn.Put(tracking + "LTVIncrease.php", "ok");
        StandIn.Phone.androidId = "a1b2c3";
        // The install referrer the phone reports: utm pairs joined by &, with a trailing &.
        StandIn.Phone.preferences["referrer"] = "utm_source=google&utm_medium=cpc&utm_term=bath&utm_content=ad1&utm_campaign=spring&";

        var manager = new GameObject("Referrer").AddComponent<ReferrerManager>();
        // DataReg appears in PlayerPrefs once registration is done, which is also after the
        // country lookup.
        RunUntil(() => PlayerPrefs.HasKey("DataReg"));

        // GeoLocation keeps the countryCode from the lookup answer.
        Assert.Equal("DE", PlayerPrefs.GetString("GeoLocation"));
        Assert.Equal("cpc", manager.GetLocalUTMValue("utm_medium"));
        Assert.Equal("a1b2c3", Posts("CheckRegistration.php").Single().form["device_id"]);
        var register = Posts("Register.php").Single().form;
        // Four form fields compared in one tuple: source and campaign from the referrer, location
        // from the lookup, language from the system language.
        Assert.Equal(("google", "spring", "DE", "English"), (register["utm_source"], register["utm_campaign"], register["location"], register["device_language"]));
        // The Android id also becomes the Firebase user id, and one Referrer event carries the utm
        // medium.
        Assert.Equal("a1b2c3", FirebaseAnalytics.userId);
        var referrer = FirebaseAnalytics.logged.Single(e => e.name == "Referrer");
        Assert.Contains(referrer.parameters, p => p.Name == FirebaseAnalytics.ParameterMedium && p.Value == "cpc");

        // The decimal price 2.99 is posted as the string "2.99" in life_time_value.
        manager.SetIAPBought(2.99m);
        RunUntil(() => Posts("LTVIncrease.php").Count == 1);
        Assert.Equal("2.99", Posts("LTVIncrease.php")[0].form["life_time_value"]);

        // the next launch asks nothing: the country and the registration are kept on the device
        Relaunch();
        // Requests are counted after the relaunch, so any request by the new manager would raise
        // it.
        int asked = ServerStandIn.Requests.Count;
        new GameObject("Referrer").AddComponent<ReferrerManager>();
        StandIn.Run(1f);
        Assert.Equal(asked, ServerStandIn.Requests.Count);
        // FirebaseAnalytics.logged is not cleared by Relaunch; nothing after its first entry means
        // the Referrer event from the first launch is the only one.
        Assert.Empty(FirebaseAnalytics.logged.Skip(1));
    }

    // ---- the scenes' objects -------------------------------------------------------------------------

    static byte[] Png(int width, int height) => new Texture2D(width, height).EncodeToPNG();
    /// <summary>
    /// Reads a non-public string by name, as a property first and otherwise as a field, so a test
    /// can serve at the URL the component itself uses; the name must exist as one or the other.
    /// </summary>
    static string Field(object o, string name) => (string)(o.GetType().GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(o) ?? o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o));

    /// <summary>The UI object at the path under parent, made where missing, with a T on it.</summary>
    static T UI<T>(Transform parent, string path) where T : Component
    {
        // Walks the path one segment at a time, reusing a child with that name and making a
        // RectTransform object where none exists; "Bottom/Content2" after "Bottom/InputSubscribe"
        // reuses the same Bottom.
        foreach (var part in path.Split('/'))
        {
            var next = parent?.Find(part);
            if (next == null)
            {
                next = new GameObject(part, typeof(RectTransform)).transform;
                // worldPositionStays false keeps the new child's local values, so everything
                // starts at its parent's origin.
                next.SetParent(parent, false);
            }
            parent = next;
        }
        // Returns the T already on the last object, so calling twice for the same path adds no
        // second component.
        return parent.GetComponent<T>() ?? parent.gameObject.AddComponent<T>();
    }
    /// <summary>
    /// Fully qualified because the game has its own Button type, used here as scene buttons that
    /// take world-space taps.
    /// </summary>
    static void Click(Component root, string path) => StandIn.Click(root.transform.Find(path).GetComponent<UnityEngine.UI.Button>());
    /// <summary>
    /// activeSelf reads the object's own flag, regardless of whether its parents are active.
    /// </summary>
    static bool Shown(Component root, string path) => root.transform.Find(path).gameObject.activeSelf;

    /// <summary>The parental gate (KidLockPanel) and the lock object a ButtonLockEnabler shows.</summary>
    static GameObject Gate()
    {
        // KidLockPanel looks for its parts under Panel: digit buttons named 1 to 9, question and
        // answer texts and two back buttons.
        var panel = UI<TweenAnchorPosition>(new GameObject("KidLockCanvas").transform, "KidLock/Panel").transform;
        // There is no button named 0, so gate answers can use only the digits 1 to 9.
        for (int i = 1; i <= 9; i++) UI<UnityEngine.UI.Button>(panel, i.ToString());
        UI<Text>(panel, "QuestionText"); UI<Text>(panel, "AnswerText");
        UI<UnityEngine.UI.Button>(panel, "BackgroundBack"); UI<UnityEngine.UI.Button>(panel, "Back");
        // The KidLockPanel goes on KidLock, the panel's parent.
        var gate = panel.parent.gameObject.AddComponent<KidLockPanel>();
        // A single question means the answer is always "12".
        gate.m_Questions = new[] { "3 x 4 = ?" };
        gate.m_Answers = new[] { "12" };
        var lockObject = new GameObject("Lock");
        // Kept inactive and handed to every ButtonLockEnabler as its lockObj.
        lockObject.SetActive(false);
        lockObject.AddComponent<KidLock>();
        return lockObject;
    }
    static void AnswerGate(string digits)
    {
        // Digits are only clicked once the gate is open; "12" clicks Panel/1 and then Panel/2.
        Assert.True(KidLockPanel._Instance.m_Opened);
        foreach (var digit in digits) Click(KidLockPanel._Instance, "Panel/" + digit);
    }

    /// <summary>
    /// The three components a test inspects after the download code has filled them.
    /// </summary>
    class XmlPages { public ImagePlacer placer; public GrownUpsManager parents; public SpriteRenderer miniBanner; }

    /// <summary>The menu scene's download pages of the XML catalogues.</summary>
    XmlPages BuildXmlPages(bool amazon = false)
    {
        // The gate comes first because every locked link needs the lock object it returns.
        var lockObject = Gate();
        ButtonLockEnabler LockedLink(string name, Vector3 position)
        {
            // Each link is a touchable sprite whose ButtonLockEnabler goes to a web page through
            // the gate instead of loading a level.
            var link = Touchable(name, position, 1f);
            link.AddComponent<SpriteRenderer>();
            var button = link.AddComponent<ButtonLockEnabler>();
            button.needToGoToWebPage = true;
            button.goToLevel = name;
            button.lockObj = lockObject;
            return button;
        }
        Button Back(string name)
        {
            var back = Touchable(name, new Vector3(-6, 4, 0)).AddComponent<Button>();
            // A game Button with changeScene off; levelName MainMenu is where it leads back to.
            back.changeScene = false;
            back.levelName = "MainMenu";
            return back;
        }
        var store = new GameObject("Store");
        // AddComponent on an inactive object delays Awake until activation, so the checker wakes
        // with amazonStore already set.
        store.SetActive(false);
        store.AddComponent<AmazonStoreChecker>().amazonStore = amazon;
        store.SetActive(true);

        var pages = new XmlPages();
        pages.placer = new GameObject("MoreAppsPage").AddComponent<ImagePlacer>();
        pages.placer.transform.position = new Vector3(0, 3, 0);
        // The link is kept inactive as a template for the banners the placer lays out.
        pages.placer.bannerTemplate = LockedLink("Banner", Vector3.zero).gameObject;
        pages.placer.bannerTemplate.SetActive(false);
        pages.parents = new GameObject("ParentsPage").AddComponent<GrownUpsManager>();
        pages.parents.title = new GameObject("Title").AddComponent<TextMesh>();
        pages.parents.content = new GameObject("Content").AddComponent<TextMesh>();
        pages.parents.rateButton = LockedLink("Rate", new Vector3(0, -4, 0));
        pages.miniBanner = new GameObject("MoreAppsImage").AddComponent<SpriteRenderer>();

        var downloads = new GameObject("Downloads");
        // LoadFromInternet and LoadLocaly are wired to the same pages, so either the download or
        // the saved copy fills them.
        var online = downloads.AddComponent<LoadFromInternet>();
        online.imagePlacer = pages.placer; online.moreAppsImage = pages.miniBanner; online.grownUpsStuffManager = pages.parents;
        var local = downloads.AddComponent<LoadLocaly>();
        local.imagePlacer = pages.placer; local.moreAppsImage = pages.miniBanner; local.grownUpsStuffManager = pages.parents;
        local.buttonForReturning = Back("BackFromMoreApps");
        local.buttonForReturningForGrownUps = Back("BackFromGrownUps");
        // Both loaders and the downloader share one object.
        downloads.AddComponent<FileDownloader>();
        return pages;
    }

    const string Catalogue = "http://www.studio.example/moreapps/house_google.xml";
    const string Images = "http://www.studio.example/moreapps/images/";

    /// <summary>The more-apps catalogue: a header, two "Fun for All" apps and one other; every picture served but the missing ones.</summary>
    static void PutCatalogue(string[] funForAll, string[] others, params string[] missing)
    {
        // One app entry: its title, its cover under Images named after it, and its store link.
        string App(string n) => "<app><title>" + n + "</title><cover>" + Images + n + ".png</cover><url>market://details?id=com.example." + n + "</url></app>";
        // The layout the loaders read: the minibaner picture, a header with a vertical cover, then
        // a "Fun for All" group and a "Learning" group.
        ServerStandIn.Put(Catalogue, "<data><minibaner>" + Images + "mini.png</minibaner><more_apps>"
            + "<header><title>Our games</title><cover_vertical>" + Images + "header.png</cover_vertical><url>market://details?id=com.example.all</url></header>"
            + "<apps title=\"Fun for All\">" + string.Concat(funForAll.Select(App)) + "</apps>"
            + "<apps title=\"Learning\">" + string.Concat(others.Select(App)) + "</apps></more_apps></data>");
        ServerStandIn.Put(Images + "mini.png", Png(300, 100));
        ServerStandIn.Put(Images + "header.png", Png(400, 150));
        // Pictures named in missing are left unserved; with apps a and d, c, and d missing, only
        // a.png and c.png are served.
        foreach (var n in funForAll.Concat(others).Except(missing)) ServerStandIn.Put(Images + n + ".png", Png(200, 200));
    }

    /// <summary>
    /// Active direct children of the placer, in child order.
    /// </summary>
    static List<GameObject> Banners(ImagePlacer placer) => Enumerable.Range(0, placer.transform.childCount).Select(i => placer.transform.GetChild(i).gameObject).Where(g => g.activeSelf).ToList();

    // ---- more apps and for parents: the XML catalogues -------------------------------------------------

    [Fact]
    public void MoreAppsXml_DownloadedSavedAndLaidOut_ABannerOpensItsStoreBehindTheGate_AndOfflineTheSavedCopyIsShown()
    {
        PutCatalogue(new[] { "a", "b" }, new[] { "c" });
        var pages = BuildXmlPages();
        RunUntil(() => NextLevelName.isDownloadedMoreApps);

        var banners = Banners(pages.placer);
        // The header comes first, then the apps in catalogue order, each named after its picture
        // file.
        Assert.Equal(new[] { "header.png", "a.png", "b.png", "c.png" }, banners.Select(b => b.name));
        // The header sits at the placer's (0, 3); apps go two to a row at x = ±1.5, the first row
        // at y = 0.5 and the next 2.5 lower at -2.
        Assert.Equal(new[] { (0f, 3f), (-1.5f, 0.5f), (1.5f, 0.5f), (-1.5f, -2f) }, banners.Select(b => (b.transform.position.x, b.transform.position.y)));
        // Sprites keep the pixel width served: 400 for the header, 300 for the mini banner.
        Assert.Equal(400, banners[0].GetComponent<SpriteRenderer>().sprite.rect.width);
        Assert.Equal(300, pages.miniBanner.sprite.rect.width);
        Assert.True(MoreAppsButton.needMoreAppsButton);
        // Six saved files: the catalogue, mini.png, header.png and the three app pictures.
        Assert.Equal(6, Directory.GetFiles(data + "/old").Length);

        // The tap at (1.6, 0.4) falls on banner b at (1.5, 0.5); its store opens only after the
        // gate is answered.
        StandIn.Tap(new Vector3(1.6f, 0.4f, 0));
        StandIn.Step();
        AnswerGate("12");
        Assert.Equal("market://details?id=com.example.b", Application.openedUrls.Single());

        // the catalogue server answers 404: the page comes from the saved copy
        ServerStandIn.Clear();
        Relaunch();
        // The flag is static and survives Relaunch, so it is reset here.
        NextLevelName.isDownloadedMoreApps = false;
        pages = BuildXmlPages();
        // With no answer from the server, all four banners come back from the old folder.
        RunUntil(() => Banners(pages.placer).Count == 4);
        Assert.Equal("c.png", Banners(pages.placer)[3].name);
        Assert.Equal(200, Banners(pages.placer)[3].GetComponent<SpriteRenderer>().sprite.rect.width);
        // No message is shown when a saved copy exists.
        Assert.Empty(MobileNativeMessage.shown);

        // a slow catalogue host does not hold up the menu: its first frame goes on without the answer
        Relaunch();
        // The frame timing checks that waiting on the catalogue does not block Step.
        ServerStandIn.Slow(Catalogue);
        BuildXmlPages();
        var frame = System.Diagnostics.Stopwatch.StartNew();
        StandIn.Step();
        Assert.True(frame.Elapsed < TimeSpan.FromSeconds(2));
    }

    [Fact]
    public void MoreAppsXml_AnImageMissingOnTheServer_DropsTheNewDownload_AndKeepsTheSavedCopy()
    {
        PutCatalogue(new[] { "a" }, new[] { "c" });
        // the first time, the more-apps banner is slower than the download's timeout: no button is offered
        ServerStandIn.Slow(Images + "mini.png");
        // On the MoreApps screen the failed download leads to a message, which the test waits for.
        SceneDivider.whichScreen = "MoreApps";
        var pages = BuildXmlPages();
        // Waits for the slow request to go out before letting game time pass, so the timeout is
        // counted from an open download.
        RunUntil(() => ServerStandIn.Requests.Any(r => r.url == Images + "mini.png"));
        // Twelve seconds of game time pass, beyond the download's timeout.
        StandIn.Run(12f, 1f);
        RunUntil(() => MobileNativeMessage.shown.Count == 1);
        Assert.False(MoreAppsButton.needMoreAppsButton);
        Assert.Null(pages.miniBanner.sprite);

        SceneDivider.whichScreen = "MainMenu";
        // A normal launch from the main menu then finishes the download and saves a copy.
        Relaunch();
        pages = BuildXmlPages();
        RunUntil(() => NextLevelName.isDownloadedMoreApps);

        // The new catalogue adds app d, whose picture is not served.
        PutCatalogue(new[] { "a", "d" }, new[] { "c" }, "d");
        Relaunch();
        NextLevelName.isDownloadedMoreApps = false;
        pages = BuildXmlPages();
        // The three banners from the saved copy show; five more frames let the failed download
        // finish its cleanup.
        RunUntil(() => Banners(pages.placer).Count == 3);
        StandIn.Step(5);

        Assert.Equal(new[] { "header.png", "a.png", "c.png" }, Banners(pages.placer).Select(b => b.name));
        // The new folder is emptied and the saved catalogue is not overwritten by the one naming
        // d.
        Assert.Empty(Directory.GetFiles(data + "/new"));
        Assert.DoesNotContain("d.png", File.ReadAllText(data + "/old/house_google.xml"));
        // The flag stays false because the new download was dropped.
        Assert.False(NextLevelName.isDownloadedMoreApps);

        // a catalogue without the more-apps banner: the saved copy is shown, and the loader goes away
        ServerStandIn.Put(Catalogue, "<data><minibaner></minibaner></data>");
        Relaunch();
        SceneDivider.whichScreen = "MoreApps";
        pages = BuildXmlPages();
        RunUntil(() => Banners(pages.placer).Count == 3);
        StandIn.Step();
        Assert.Null(MNP.preloaderTitle);
    }

    [Fact]
    public void ForParentsXml_OfflineWithoutCopyTellsThePlayer_OnlineFillsThePage_AndRateOpensTheBuildsStore()
    {
        // Opening on the for-parents screen with nothing served and no saved copy.
        SceneDivider.whichScreen = "GrownUps";
        var pages = BuildXmlPages(amazon: true);
        RunUntil(() => MobileNativeMessage.shown.Count == 1);
        // The rate link stays hidden when there is nothing to rate from.
        Assert.False(pages.parents.rateButton.gameObject.activeSelf);
        var message = MobileNativeMessage.shown.Single();
        Assert.Equal("No internet connection", message.title);
        message.Close();
        // Two frames after the message closes, the screen is back on MainMenu.
        StandIn.Step(2);
        Assert.Equal("MainMenu", SceneDivider.whichScreen);

        // Served without the www host, with one review link per store.
        ServerStandIn.Put("http://studio.example/moreapps/house_forparents.xml", "<data><title>For parents</title><content>Play together.</content>"
            + "<review_url_ios>https://apps.example/review</review_url_ios><review_url_google>market://details?id=com.example.game</review_url_google>"
            + "<review_url_amazon>amzn://apps/android?p=com.example.game</review_url_amazon><review_url_wp8>ms-windows-store:review</review_url_wp8></data>");
        Relaunch();
        pages = BuildXmlPages(amazon: true);
        RunUntil(() => NextLevelName.isDownloadedGrownUps);

        Assert.Equal("For parents", pages.parents.title.text);
        Assert.Equal("Play together.", pages.parents.content.text);
        // The for-parents copy is saved in its own folder, apart from the more-apps one.
        Assert.True(File.Exists(data + "/oldGrownUps/house_forparents.xml"));
        StandIn.Tap(new Vector3(0, -4, 0));
        StandIn.Step();
        AnswerGate("12");
        // With the amazon flag set on the store checker, rate opens the review_url_amazon link.
        Assert.Equal("amzn://apps/android?p=com.example.game", Application.openedUrls.Single());
    }

    // ---- for parents: the JSON page (GrownUps) --------------------------------------------------------------

    GrownUps BuildGrownUps()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        var panel = UI<TweenAnchorPosition>(canvas, "GrownUpsPanel").transform;
        UI<Text>(panel, "Title"); UI<UnityEngine.UI.Button>(panel, "Back"); UI<RectTransform>(panel, "Background1");
        var content = UI<Text>(panel, "Scroll View/SlideContent/Content").transform;
        UI<UnityEngine.UI.Button>(content, "ButtonRate");
        UI<Text>(content, "Bottom/Content2");
        var facebook = UI<UnityEngine.UI.Button>(content, "Bottom/Content2/ButtonFacebook").transform;
        UI<Text>(facebook, "Footer"); UI<RectTransform>(facebook, "vlLogo"); UI<RectTransform>(facebook, "Image");
        UI<InputField>(content, "Bottom/InputSubscribe");
        var subscribe = UI<UnityEngine.UI.Button>(content, "Bottom/ButtonSubscribe").transform;
        // One text per SubscribeState value named "Text" plus the state, such as TextBadEmail,
        // TextSending and TextDone.
        foreach (SubscribeState state in Enum.GetValues(typeof(SubscribeState))) UI<Text>(subscribe, "Text" + state);

        var grownUps = new GameObject("GrownUps").AddComponent<GrownUps>();
        grownUps.m_Panel = (RectTransform)panel;
        grownUps.m_OpenButton = Touchable("ParentsButton", new Vector3(5, 4, 0)).AddComponent<Button>();
        grownUps.m_MailChimp = grownUps.gameObject.AddComponent<MailchimpPlugin>();
        // The game's bundled copy of the page, used when the server gives nothing.
        grownUps.m_JsonData = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data/GrownUpData.json")));
        return grownUps;
    }

    [Fact]
    public void ForParentsJson_ShowsTheSystemLanguage_SubscribesACheckedAddress_OpensLinks_AndLogsTheClosing()
    {
        Application.systemLanguage = SystemLanguage.French;
        var grownUps = BuildGrownUps();
        // The French entry leaves Footer empty, while the English one fills it.
        ServerStandIn.Put(Field(grownUps, "m_DataUrl"), "{\"CacheVersion\":\"2\",\"GrownUpStuff\":["
            + "{\"Language\":\"en\",\"Title\":\"For parents\",\"Content\":\"Hello\",\"Content2\":\"News\",\"Footer\":\"Like us\"},"
            + "{\"Language\":\"fr\",\"Title\":\"Pour les parents\",\"Content\":\"Bonjour\",\"Content2\":\"Nouvelles\",\"Footer\":\"\"}]}");
        var panel = grownUps.m_Panel;
        // The title is empty until the page data arrives.
        RunUntil(() => panel.Find("Title").GetComponent<Text>().text != "");
        Assert.Equal("Pour les parents", panel.Find("Title").GetComponent<Text>().text);
        Assert.Equal("Bonjour", panel.Find("Scroll View/SlideContent/Content").GetComponent<Text>().text);
        // With the French entry, the logo next to the Facebook footer is asserted hidden.
        Assert.False(Shown(panel, "Scroll View/SlideContent/Content/Bottom/Content2/ButtonFacebook/vlLogo"));

        // the scene's open button shows the panel
        grownUps.ShowDialog(true);
        // 1.1 seconds lets the panel's tween bring it to its resting position at the origin.
        StandIn.Run(1.1f);
        Assert.Equal(Vector3.zero, panel.localPosition);

        const string bottom = "Scroll View/SlideContent/Content/Bottom/";
        var mail = panel.Find(bottom + "InputSubscribe").GetComponent<InputField>();
        mail.text = "not an address";
        // A malformed address only shows TextBadEmail and sends nothing.
        Click(panel, bottom + "ButtonSubscribe");
        Assert.True(Shown(panel, bottom + "ButtonSubscribe/TextBadEmail"));
        mail.text = "parent@example.com";
        Click(panel, bottom + "ButtonSubscribe");
        // A valid address switches to TextSending right away and to TextDone one frame later, when
        // MailchimpPlugin records it.
        Assert.True(Shown(panel, bottom + "ButtonSubscribe/TextSending"));
        Assert.False(Shown(panel, bottom + "ButtonSubscribe/TextBadEmail"));
        StandIn.Step();
        Assert.True(Shown(panel, bottom + "ButtonSubscribe/TextDone"));
        Assert.False(Shown(panel, bottom + "ButtonSubscribe/TextSending"));
        Assert.Equal(new[] { "parent@example.com" }, MailchimpPlugin.subscribed);

        Click(panel, bottom + "Content2/ButtonFacebook");
        Click(panel, "Scroll View/SlideContent/Content/ButtonRate");
        // Facebook and rate each open one URL; the second is the store link.
        Assert.Equal(2, Application.openedUrls.Count);
        Assert.StartsWith("market://", Application.openedUrls[1]);

        Click(panel, "Back");
        // Closing logs one GrownUps_Open event, the first Firebase event of this test, with three
        // parameters that are all "True".
        var closing = FirebaseAnalytics.logged.Single();
        Assert.Equal("GrownUps_Open", closing.name);
        Assert.Equal(new[] { "True", "True", "True" }, closing.parameters.Select(p => p.Value));
        StandIn.Run(1.1f);
        Assert.False(panel.gameObject.activeSelf);

        // with no answer from the server, the page falls back to the game's own text, English by default
        ServerStandIn.Clear();
        Relaunch();
        // A language the data lacks, with the server cleared: the page falls back to the bundled
        // data in English.
        Application.systemLanguage = SystemLanguage.Japanese;
        grownUps = BuildGrownUps();
        RunUntil(() => grownUps.m_Panel.Find("Title").GetComponent<Text>().text != "");
        Assert.Equal("For parents", grownUps.m_Panel.Find("Title").GetComponent<Text>().text);
    }

    // ---- more apps: the JSON dialog (MoreAppsIOS) --------------------------------------------------------------

    MoreAppsIOS BuildMoreApps()
    {
        // The dialog relies on the gate, the referrer manager and the permission component being
        // in the scene.
        Gate();
        new GameObject("Referrer").AddComponent<ReferrerManager>();
        new GameObject("NoodlePermissionGranter").AddComponent<RuntimePermisions>();
        var dialog = UI<TweenAnchorPosition>(new GameObject("Canvas", typeof(RectTransform)).transform, "MoreAppsDialog").transform;
        var back = UI<EventTrigger>(dialog, "Back");
        back.gameObject.AddComponent<TweenScale>();
        back.gameObject.AddComponent<UnityEngine.UI.Button>();
        var content = UI<RectTransform>(dialog, "Scroll View/Content");
        var news = UI<UnityEngine.UI.Button>(content, "NewsLetter").transform;
        UI<InputField>(news, "InputSubscribe");
        // Walks the enum with ++ from NoInternet to Done, making one text per value in between, in
        // numeric order.
        for (var state = SubscribeState.NoInternet; state <= SubscribeState.Done; state++) UI<Text>(news, "Text" + state);
        // Kept inactive as the reference each banner is copied from.
        var reference = UI<UnityEngine.UI.Button>(content, "Banner").gameObject;
        reference.AddComponent<Image>();
        reference.SetActive(false);

        var moreApps = new GameObject("MoreApps");
        moreApps.AddComponent<MailchimpPlugin>();
        var m = moreApps.AddComponent<MoreAppsIOS>();
        m.m_BannerReference = reference;
        m.m_Content = content;
        m.m_FreeGamesText = UI<RectTransform>(content, "FreeGamesText");
        m.m_Dialog = (RectTransform)dialog;
        m.m_Button = Touchable("MoreAppsButton", new Vector3(5, 4, 0)).AddComponent<Button>();
        // Hidden until the catalogue is ready; tests wait for it to become active.
        m.m_Button.gameObject.SetActive(false);
        m.m_Sprite = new GameObject("MoreAppsIcon").AddComponent<SpriteRenderer>();
        m.m_JsonData = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data/MoreAppsData.json")));
        return m;
    }

    /// <summary>The dialog's banners by their place: Main, then paid and free apps.</summary>
    static Image Banner(MoreAppsIOS m, float x, float y) => m.m_Content.GetComponentsInChildren<Image>().SingleOrDefault(i => i.rectTransform.anchoredPosition == new Vector2(x, y));

    [Fact]
    public void MoreAppsJson_BannersDownloadedAndCachedAfterThePermission_ATapOpensTheStoreBehindTheGate_AndTheNewsletterSubscribes()
    {
        const string pictures = "http://www.appstudio.example/moreapps/pictures/";
        var m = BuildMoreApps();
        // Kept separate so the last part can remove this app from the same catalogue.
        string free1 = ",{\"ClickUrl\":\"market://details?id=com.example.free1\",\"ImageUrl\":\"" + pictures + "free1.png\"}";
        // CacheVersion 5 also names the folder the pictures are later kept in.
        string catalogue = "{\"CacheVersion\":5,\"BougthUserMedium\":\"cpc\",\"ImageUrl\":\"" + pictures + "icon.png\","
            + "\"MainBannerImageUrl\":\"" + pictures + "main.png\",\"MainBannerClickUrl\":\"market://details?id=com.example.main\",\"MainBannerClickUrl_Bought\":\"market://details?id=com.example.bought\","
            + "\"PaidApps\":[{\"ClickUrl\":\"market://details?id=com.example.paid\",\"ClickUrl_Bougth\":\"\",\"ImageUrl\":\"" + pictures + "paid.png\"}],"
            + "\"FreeApps\":[{\"ClickUrl\":\"market://details?id=com.example.free0\",\"ImageUrl\":\"" + pictures + "free0.png\"}" + free1 + "]}";
        ServerStandIn.Put(Field(m, "m_DataUrl"), catalogue);
        ServerStandIn.Put(pictures + "icon.png", Png(128, 128));
        ServerStandIn.Put(pictures + "main.png", Png(600, 300));
        foreach (var name in new[] { "paid", "free0", "free1" }) ServerStandIn.Put(pictures + name + ".png", Png(240, 200));
        // the game is closed while a banner is still downloading: the next launch downloads them again
        ServerStandIn.Slow(pictures + "main.png");
        RunUntil(() => ServerStandIn.Requests.Any(r => r.url == pictures + "main.png"));
        Relaunch();
        // Version is not written in PlayerPrefs until the downloads finish.
        Assert.False(PlayerPrefs.HasKey("Version"));
        m = BuildMoreApps();

        // Banners sit at set places: main at (0, -420), paid apps in the row at y = -780, free
        // apps in the row at y = -1090 with x = ±196.
        RunUntil(() => Banner(m, 196, -1090)?.sprite != null && Banner(m, -196, -780)?.sprite != null && m.m_Button.gameObject.activeSelf);
        Assert.Contains(ServerStandIn.Requests, r => r.url == "https://www.appstudio.example/moreapps/EllemexBath2Data/EllemexBath2_google.json");
        // A banner takes the pixel size of its picture, here 600 by 300.
        Assert.Equal(new Vector2(600, 300), Banner(m, 0, -420).rectTransform.sizeDelta);
        Assert.NotNull(Banner(m, -196, -1090));
        Assert.True(m.m_Button.gameObject.activeSelf);
        Assert.Equal(128, m.m_Sprite.sprite.rect.width);
        // No pictures are saved before the storage permission is granted.
        Assert.False(Directory.Exists(data + "/5"));

        // the scene's button opens the dialog: the storage permission is asked, and granted the pictures are kept
        m.OpenStore();
        Assert.Equal("MoreApps_OpenStore", FirebaseAnalytics.logged.Last().name);
        Assert.Single(StandIn.Phone.permissionRequests);
        StandIn.Phone.AnswerPermission(true);
        // Ordinal order puts digits before capitals before lowercase, so 0Free, 0Paid, 1Free,
        // MainBanner, then moreApps.
        Assert.Equal(new[] { "0Free.png", "0Paid.png", "1Free.png", "MainBanner.png", "moreApps.png" }, Directory.GetFiles(data + "/5").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));

        StandIn.Click(Banner(m, -196, -780).GetComponent<UnityEngine.UI.Button>());
        AnswerGate("12");
        // The paid app's ClickUrl_Bougth is empty, and its ClickUrl is what opens after the gate.
        Assert.Equal("market://details?id=com.example.paid", Application.openedUrls.Single());
        Assert.Equal("MoreApps_Click", FirebaseAnalytics.logged.Last().name);

        m.m_Dialog.Find("Scroll View/Content/NewsLetter/InputSubscribe").GetComponent<InputField>().text = "mum@example.com";
        // Subscribing goes through the gate too, then shows TextSending and, one frame later,
        // TextDone.
        Click(m.m_Dialog, "Scroll View/Content/NewsLetter");
        AnswerGate("12");
        Assert.True(Shown(m.m_Dialog, "Scroll View/Content/NewsLetter/TextSending"));
        StandIn.Step();
        Assert.True(Shown(m.m_Dialog, "Scroll View/Content/NewsLetter/TextDone"));
        Assert.Equal("MoreApps_Subscribe", FirebaseAnalytics.logged.Last().name);

        // the next launch finds the same CacheVersion and shows the kept pictures without downloading them
        Relaunch();
        // Requests are counted before building, so only this launch's requests are checked for
        // picture downloads.
        int asked = ServerStandIn.Requests.Count;
        m = BuildMoreApps();
        RunUntil(() => m.m_Button.gameObject.activeSelf);
        // The kept free picture gives the same 240 by 200 size without a download.
        Assert.Equal(new Vector2(240, 200), Banner(m, 196, -1090).rectTransform.sizeDelta);
        Assert.DoesNotContain(ServerStandIn.Requests.Skip(asked), r => r.url.StartsWith(pictures));

        // the catalogue drops an app under the same CacheVersion: its kept picture is not shown
        ServerStandIn.Put(Field(m, "m_DataUrl"), catalogue.Replace(free1, ""));
        Relaunch();
        m = BuildMoreApps();
        RunUntil(() => m.m_Button.gameObject.activeSelf);
        Assert.Null(Banner(m, 196, -1090));
    }

    [Fact]
    public void MoreAppsJson_Offline_UsesTheGamesOwnCatalogue_AndThenItsPlaceholderPictures()
    {
        var m = BuildMoreApps();
        RunUntil(() => m.m_Button.gameObject.activeSelf);
        // The bundled catalogue gives Version 0.
        Assert.Equal(0, PlayerPrefs.GetInt("Version", -1));
        // Only one Image is found among the active children of the content.
        Assert.Single(m.m_Content.GetComponentsInChildren<Image>());

        Relaunch();
        m = BuildMoreApps();
        RunUntil(() => m.m_Button.gameObject.activeSelf);
        // The next launch shows the bundled pictures: a 256-pixel icon and a 512 by 256 main
        // banner.
        Assert.Equal(256, m.m_Sprite.sprite.rect.width);
        Assert.Equal(new Vector2(512, 256), Banner(m, 0, -420).rectTransform.sizeDelta);
    }
}
