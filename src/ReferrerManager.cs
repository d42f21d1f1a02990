/*
 * Reports install attribution for an Android device to a referrer-tracking server and to Firebase
 * Analytics. Start runs fixed steps in order: get a country code (cached in PlayerPrefs), split
 * the install referrer into UTM tags, and ask the server whether the device is registered. If it
 * is not registered, Start logs a Firebase event and posts a registration record. SetAdWatched and
 * SetIAPBought post later increments, but only once m_IsRegistered is true; calls made before then
 * send nothing. The device is identified by its Android ID.
 */
using Firebase.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReferrerManager : MonoBehaviour
{
    // Server
    private string m_TableName = "Ellemex_Bath2";
    /// <summary>
    /// Each endpoint receives a POST form built by the coroutines below. Only the
    /// check-registration reply is interpreted.
    /// </summary>
    private string m_UpdateIAPLink = "http://referrer-tracking.example/ReferrerDB/ReferrerTracking_LTVIncrease.php";
    private string m_UpdateAdLink = "http://referrer-tracking.example/ReferrerDB/ReferrerTracking_AdWatched.php";
    private string m_CheckUserLink = "http://referrer-tracking.example/ReferrerDB/ReferrerTracking_CheckRegistration.php";
    private string m_RegisterLink = "http://referrer-tracking.example/ReferrerDB/ReferrerTracking_Register.php";
    /// <summary>
    /// Filled by SplitRefferer with raw key/value pairs from the referrer. It is read through
    /// GetUTMValue, which returns an empty string for a missing key.
    /// </summary>
    private Dictionary<string, string> m_UTMTag = new Dictionary<string, string>();
    /// <summary>
    /// Set by LoadRegistrationInformation or by a successful InsertNewRecord. It gates the ad and
    /// purchase reports.
    /// </summary>
    private bool m_IsRegistered = false;
    private string m_LocationCode = string.Empty;

    /// <summary>
    /// Assigned in Start, so it stays null until the first instance's Start has run.
    /// </summary>
    public static ReferrerManager m_Instance = null;

    /// <summary>
    /// Invoked only when the code was fetched from the network this launch, not when it was read
    /// from PlayerPrefs. The argument may be empty.
    /// </summary>
    public Action<string> m_OnLocationLoaded;

    public void SetAdWatched()
    {
        Debug.Log("setting ads increase");

        StartCoroutine(LoadWatchedAd());
    }

    public void SetIAPBought(decimal value)
    {
        Debug.Log("setting ltv increase");
        StartCoroutine(LoadIAPBought(value));
    }

    IEnumerator Start()
    {
        // Persistence controller
        DontDestroyOnLoad(gameObject);
        // The first instance to reach this point becomes m_Instance; any other copy destroys its
        // GameObject.
        if (m_Instance)
        {
            if (m_Instance != this)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            m_Instance = this;
        }

        // The location is saved to PlayerPrefs here first, because InsertNewRecord reads it back
        // from PlayerPrefs rather than from m_LocationCode.
        yield return StartCoroutine(LoadLocation());

        // The referrer must be split before LogFirebaseEvent and InsertNewRecord read UTM values.
        // Tags that are missing are sent as empty strings.
        SplitRefferer(GetReferrer());

        yield return StartCoroutine(LoadRegistrationInformation());

        if (m_IsRegistered == false)
        {
            LogFirebaseEvent();

            yield return StartCoroutine(InsertNewRecord());
        }
    }

    IEnumerator LoadLocation()
    {
        if (HasLocationCode() == false)
        {
            // On error, or a reply without a country code, the code stays empty and is still saved,
            // so later launches reuse the empty code instead of asking again.
            WWW w = new WWW("http://ip-api.com/json");
            yield return w;
            if (w.error == null)
            {
                // The reply is parsed as a JSON object, and only its countryCode field is used.
                var dict = SupersonicJSON.Json.Deserialize(w.text) as Dictionary<string, object>;
                if (dict != null && dict.ContainsKey("countryCode"))
                {
                    m_LocationCode = dict["countryCode"].ToString();
                }
            }
            else
            {
                Debug.Log("error loading location");
            }

            SaveLocalCode();

            if (m_OnLocationLoaded != null)
            {
                m_OnLocationLoaded(m_LocationCode);
            }
        }
        else
        {
            m_LocationCode = GetLocationCode();
            yield return null;
        }
    }

    IEnumerator LoadIAPBought(decimal price)
    {
        // An unregistered device sends nothing, and the coroutine still completes.
        if(m_IsRegistered == true)
        {
            WWWForm form = new WWWForm();
            form.AddField("table_name", m_TableName);
            form.AddField("device_id", GetDeviceID());
            // Formatted with the invariant culture, so the decimal separator is always a period,
            // as in 1.99.
            form.AddField("life_time_value", price.ToString(System.Globalization.CultureInfo.InvariantCulture));

            WWW w = new WWW(m_UpdateIAPLink, form);
            yield return w;
        }

        yield return null;
    }

    IEnumerator LoadWatchedAd()
    {
        if (m_IsRegistered == true)
        {
            WWWForm form = new WWWForm();
            form.AddField("table_name", m_TableName);
            form.AddField("device_id", GetDeviceID());

            WWW w = new WWW(m_UpdateAdLink, form);
            yield return w;

            Debug.Log(w.text);
        }

        yield return null;
    }

    IEnumerator LoadRegistrationInformation()
    {
        m_IsRegistered = false;

        // DataReg is written only after a successful InsertNewRecord. Once it is set, this device
        // never asks the server again.
        if (PlayerPrefs.HasKey("DataReg"))
        {
            // Registered on local device, no need to query from server.
            Debug.Log("registered locally.");
            m_IsRegistered = true;
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("table_name", m_TableName);
            form.AddField("device_id", GetDeviceID());

            WWW w = new WWW(m_CheckUserLink, form);
            yield return w;

            // The device counts as registered only when the body is exactly "true". A network
            // error or any other reply leaves m_IsRegistered false, which makes Start send a new
            // registration.
            if (w.error == null)
            {
                if (w.text == "true")
                {
                    Debug.Log("registered");

                    m_IsRegistered = true;
                }
                else
                {
                    Debug.Log("not registered");
                }
            }
        }

        yield return null;
    }

    IEnumerator InsertNewRecord()
    {
        /*
         * UTM SOURCE - WHERE THE USERS CAME FROM
         */

        WWWForm form = new WWWForm();
        form.AddField("table_name", m_TableName);
        form.AddField("device_id", GetDeviceID());
        form.AddField("utm_source", GetUTMValue("utm_source"));
        form.AddField("utm_medium", GetUTMValue("utm_medium"));
        form.AddField("utm_term", GetUTMValue("utm_term"));
        form.AddField("utm_content", GetUTMValue("utm_content"));
        form.AddField("utm_campaign", GetUTMValue("utm_campaign"));
        form.AddField("location", GetLocationCode());
        form.AddField("device_language", Application.systemLanguage.ToString());
        // Fixed to Android, like GetReferrer and GetDeviceID, which call Android Java classes.
        form.AddField("device_os", "Android"); 
        WWW w = new WWW(m_RegisterLink, form);
        yield return w;

        Debug.Log(w.error != null ? w.error : w.text);

        // The reply body is logged but not checked. A request without a transport error is enough
        // to store DataReg and set m_IsRegistered.
        if (w.error == null)
        {
            PlayerPrefs.SetString("DataReg", "Reg");

            m_IsRegistered = true;
        }
    }

    void LogFirebaseEvent()
    {
        // The Firebase user ID is the same Android ID that is sent to the server.
        FirebaseAnalytics.SetUserId(GetDeviceID());
        FirebaseAnalytics.LogEvent("Referrer",
                  new Parameter(FirebaseAnalytics.ParameterSource, GetUTMValue("utm_source")),
                    new Parameter(FirebaseAnalytics.ParameterMedium, GetUTMValue("utm_medium")),
                    new Parameter(FirebaseAnalytics.ParameterTerm, GetUTMValue("utm_term")),
                    new Parameter(FirebaseAnalytics.ParameterContent, GetUTMValue("utm_content")),
                    new Parameter(FirebaseAnalytics.ParameterCampaign, GetUTMValue("utm_campaign")));
    }

    /**
     * utm_source={utm_source}&utm_medium={utm_medium}&utm_term={utm_term}&utm_content={utm_content}&utm_campaign={utm_campaign}
     **/
    private void SplitRefferer(string text)
    {
        // A referrer without "&" is ignored entirely, so even a single "utm_source=a" pair stores
        // no tags.
        if (text.Contains("&") == false)
        {
            return;
        }

        Debug.Log("spliting ref " + text);

        // For example, "utm_source=a&utm_medium=b" stores utm_source as a and utm_medium as b in
        // both PlayerPrefs and the dictionary. A part without "=" is skipped, and a repeated key
        // keeps its last value.
        string[] splitter = text.Split(new string[] { "&" }, StringSplitOptions.None);

        for (int i = 0; i < splitter.Length; ++i)
        {
            // Splitting "a=b=c" gives three parts; tag[1] is "b" and the rest is dropped.
            string[] tag = splitter[i].Split(new string[] { "=" }, StringSplitOptions.None);
            if (tag.Length < 2)
            {
                continue;
            }
            // Keys are stored under their raw names, in the same PlayerPrefs space as DataReg and
            // GeoLocation.
            PlayerPrefs.SetString(tag[0], tag[1]);
            m_UTMTag[tag[0]] = tag[1];
        }
    }

    private string GetUTMValue(string key)
    {
        if (m_UTMTag.ContainsKey(key))
        {
            return m_UTMTag[key];
        }

        return string.Empty;
    }

    /// <summary>
    /// Reads tags that SplitRefferer saved in PlayerPrefs under their raw names, including in
    /// earlier launches.
    /// </summary>
    public string GetLocalUTMValue(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetString(key);
        }

        return string.Empty;
    }

    private string GetReferrer()
    {
        Debug.Log("will return android tag");
        // Reads the "referrer" preference string through the plugin class's static Instance. These
        // calls need the Android plugin to be present.
        AndroidJavaClass cls = new AndroidJavaClass("referalreciever.pepiplay.com.unityplugin.MainActivity");
        AndroidJavaObject obj = cls.CallStatic<AndroidJavaObject>("Instance");
        return obj.Call<string>("getPreferenceString","referrer");
    }

    private string GetDeviceID()
    {
        // Uses Settings.Secure.ANDROID_ID as ID
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // The current activity supplies the content resolver that Settings.Secure.getString needs.
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject resolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
        AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");

        return secure.CallStatic<string>("getString", resolver, "android_id");
    }

    public bool HasLocationCode()
    {
        // Only whether the key exists matters, not its value. An empty saved code still stops
        // LoadLocation from querying again.
        return PlayerPrefs.HasKey("GeoLocation");
    }

    public string GetLocationCode()
    {
        if (HasLocationCode())
        {
            return PlayerPrefs.GetString("GeoLocation");
        }

        return string.Empty;
    }

    void SaveLocalCode()
    {
        PlayerPrefs.SetString("GeoLocation", m_LocationCode);
    }
}
