using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Firebase.Analytics;
using MailChimp;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// For parents, more apps, downloads, localization, permissions and analytics. The game's servers are
/// the server stand-in on 127.0.0.1, serving the files each test writes; the phone is StandIn.Phone.
/// </summary>
public class WebTests : SceneTest
{
    readonly string data = Path.Combine(Path.GetTempPath(), "web-tests-" + Guid.NewGuid().ToString("N"));

    public WebTests()
    {
        Application.persistentDataPath = data;
        Resources.folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        Application.systemLanguage = SystemLanguage.English;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        ServerStandIn.Start();
        ServerStandIn.Clear();
        StandIn.Phone.Reset();
        FlurryAnalytics.Instance().logged.Clear();
        FirebaseAnalytics.logged.Clear();
        MobileNativeMessage.shown.Clear();
        AndroidMessage.shown.Clear();
        MailchimpPlugin.subscribed.Clear();
        RuntimePermisions.PermissionRequestCallback = null;
    }

    /// <summary>Steps frames, giving the background downloads real time, until the condition holds.</summary>
    static void RunUntil(Func<bool> done, float seconds = 10f)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!done())
        {
            Assert.True(DateTime.Now < end, "timed out");
            StandIn.Step();
            System.Threading.Thread.Sleep(5);
        }
    }

    static List<ServerStandIn.Request> Posts(string page) => ServerStandIn.Requests.Where(r => r.method == "POST" && r.url.EndsWith(page)).ToList();

    // ---- localization ----------------------------------------------------------------------------

    [Fact]
    public void Localization_TextsAndSpritesFollowTheSystemLanguage_AndALanguageChange()
    {
        Application.systemLanguage = SystemLanguage.German;
        var label = new GameObject("label", typeof(RectTransform)).AddComponent<Text>();
        label.gameObject.AddComponent<LocalizedText>().m_TextKey = "Permisions.Next";
        var follower = new GameObject("follower", typeof(RectTransform)).AddComponent<Text>();
        follower.gameObject.AddComponent<SmartLocalization.Editor.LocalizedText>().localizedKey = "Permisions.Next";
        var sprites = new GameObject("sign").AddComponent<SpriteRenderer>();
        var sign = sprites.gameObject.AddComponent<LocalizedSprite>();
        sign.sprite_en = new Sprite { name = "en" };
        sign.sprite_de = new Sprite { name = "de" };
        StandIn.Run(0.2f);

        Assert.Equal("Weiter", label.text);
        Assert.Equal("Weiter", follower.text);
        Assert.Equal("de", sprites.sprite.name);

        LanguageManager.Instance.ChangeLanguage("es");
        Assert.Equal("Siguiente", follower.text);
        Assert.Equal("Weiter", label.text);

        // a language without its own sprite keeps the one shown; an unknown language is English
        Application.systemLanguage = SystemLanguage.Italian;
        var other = new GameObject("sign2").AddComponent<SpriteRenderer>();
        other.gameObject.AddComponent<LocalizedSprite>().sprite_en = new Sprite { name = "en" };
        StandIn.Step();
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
        Application.systemLanguage = SystemLanguage.French;
        new GameObject("NoodlePermissionGranter").AddComponent<RuntimePermisions>();
        var answers = new List<bool>();
        RuntimePermisions.PermissionRequestCallback += granted => answers.Add(granted);

        RuntimePermisions.GrantPermissionMessage(RuntimePermisions.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE, RuntimePermisions.Message.IAP);
        Assert.StartsWith("Pour conserver vos achats", AndroidMessage.shown.Single().message);
        Assert.Equal("Suivant", AndroidMessage.shown.Single().button);
        Assert.Equal(new[] { 0 }, StandIn.Phone.permissionRequests);

        StandIn.Phone.AnswerPermission(false);
        Assert.Equal(new[] { false }, answers);
        Assert.False(RuntimePermisions.HasPermision());

        RuntimePermisions.GrantPermissionMessage(RuntimePermisions.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE, RuntimePermisions.Message.MoreApps);
        StandIn.Phone.AnswerPermission(true);
        Assert.Equal(new[] { false, true }, answers);
        Assert.True(RuntimePermisions.HasPermision());

        // once granted, nobody is asked again
        RuntimePermisions.GrantPermissionMessage(RuntimePermisions.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE, RuntimePermisions.Message.MoreApps);
        Assert.Equal(2, AndroidMessage.shown.Count);
        Assert.Empty(StandIn.Phone.permissionRequests);
    }

    // ---- analytics and referrer ----------------------------------------------------------------------

    [Fact]
    public void Flurry_LogsPlainParameterAndTimedEvents_AndUnequalListsOnlyWarn()
    {
        new GameObject("Analytics").AddComponent<FlurryAnalyticsSender>();
        StandIn.Step();
        var sender = FlurryAnalyticsSender.instance;
        var logged = FlurryAnalytics.Instance().logged;

        sender.LogEvent("MainMenu");
        sender.LogEvent("SceneSelect", new List<string> { "scene", "character" }, new List<string> { "Bath", "2" });
        sender.LogTimedEvent("Play", new List<string>(), new List<string>());
        sender.EndTimedEvent("Play", new List<string> { "seconds" }, new List<string> { "40" });
        sender.LogEvent("Broken", new List<string> { "a", "b" }, new List<string> { "1" });

        Assert.Equal(new[] { "LogEvent MainMenu", "LogEvent SceneSelect", "LogTimedEvent Play", "EndTimedEvent Play" }, logged.Select(e => e.call + " " + e.eventId));
        Assert.Equal("Bath", logged[1].parameters["scene"]);
        Assert.False(logged[1].timed);
        Assert.Null(logged[2].parameters);
        Assert.Equal("40", logged[3].parameters["seconds"]);
        Assert.Contains(Debug.logged, l => l.StartsWith("warning: ") && l.Contains("count"));
    }

    [Fact]
    public void Referrer_RegistersTheDeviceOnce_ReportsAPurchase_AndStoresTheCountry()
    {
        const string tracking = "http://referrer-tracking.example/ReferrerDB/ReferrerTracking_";
        ServerStandIn.Put("http://ip-api.com/json", "{\"status\":\"success\",\"countryCode\":\"DE\",\"lat\":52.5}");
        ServerStandIn.Put(tracking + "CheckRegistration.php", "false");
        ServerStandIn.Put(tracking + "Register.php", "ok");
        ServerStandIn.Put(tracking + "LTVIncrease.php", "ok");
        StandIn.Phone.androidId = "a1b2c3";
        StandIn.Phone.preferences["referrer"] = "utm_source=google&utm_medium=cpc&utm_term=bath&utm_content=ad1&utm_campaign=spring";

        var manager = new GameObject("Referrer").AddComponent<ReferrerManager>();
        RunUntil(() => PlayerPrefs.HasKey("DataReg"));

        Assert.Equal("DE", PlayerPrefs.GetString("GeoLocation"));
        Assert.Equal("cpc", manager.GetLocalUTMValue("utm_medium"));
        Assert.Equal("a1b2c3", Posts("CheckRegistration.php").Single().form["device_id"]);
        var register = Posts("Register.php").Single().form;
        Assert.Equal(("google", "spring", "DE", "English"), (register["utm_source"], register["utm_campaign"], register["location"], register["device_language"]));
        Assert.Equal("a1b2c3", FirebaseAnalytics.userId);
        var referrer = FirebaseAnalytics.logged.Single(e => e.name == "Referrer");
        Assert.Contains(referrer.parameters, p => p.Name == FirebaseAnalytics.ParameterMedium && p.Value == "cpc");

        manager.SetIAPBought(2.99m);
        RunUntil(() => Posts("LTVIncrease.php").Count == 1);
        Assert.Equal("2.99", Posts("LTVIncrease.php")[0].form["life_time_value"]);

        // the next launch asks nothing: the country and the registration are kept on the device
        StandIn.Reset();
        int asked = ServerStandIn.Requests.Count;
        new GameObject("Referrer").AddComponent<ReferrerManager>();
        StandIn.Run(1f);
        Assert.Equal(asked, ServerStandIn.Requests.Count);
        Assert.Empty(FirebaseAnalytics.logged.Skip(1));
    }
}
