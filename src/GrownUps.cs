/*
 * Drives a grown-ups info panel that slides in and out, fills its text from a JSON document and
 * offers subscribe, rate and Facebook buttons. Start finds the child widgets by path, wires the
 * buttons, waits for DownloadGrownUpInfo to fill m_GrownUpInfo (from the web, or from a bundled
 * TextAsset on error), and only then runs ApplyText, which depends on that data. ShowDialog opens
 * and closes the panel with a tween and resets three per-visit flags. Those flags are sent to
 * Firebase Analytics when the panel is closed with the Back button or the Escape key.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using MailChimp;

/// <summary>
/// Parsed by JsonUtility, so the field names must match the keys in the downloaded or bundled JSON.
/// </summary>
[Serializable]
public class GrownUpData
{
    public string CacheVersion;
    public GrownUpLanguage[] GrownUpStuff;
}

public class GrownUps : MonoBehaviour
{
    #region Public

    public static GrownUps m_Instance;
    public Button m_OpenButton;
    public bool m_Opened;
    public bool m_Amazon;
    public bool m_IsFree;

    private Text m_Title;
    private Text m_Text;
    private Text m_Text2;
    private Text m_Footer;
    private InputField m_MailInput;

    public TextAsset m_JsonData;
    public TextAsset m_JsonDataFree;

    public RectTransform m_Panel;
    public RectTransform m_SlideContent;

    private UnityEngine.UI.Button m_SubscribeButton;
    private UnityEngine.UI.Button m_RateButton;
    private UnityEngine.UI.Button m_FaceBookButton;

    public MailchimpPlugin m_MailChimp;

    #endregion

    #region Private

    private GrownUpData m_GrownUpInfo;

    private bool m_FBPressed;
    private bool m_SubscribePressed;
    private bool m_RatePressed;
    
    #endregion

    #region Const

    private string m_DataUrl = "http://www.kidsgamestudio.example/moreapps/BathGameData/bath_game_GrownUp.json";
    private string m_DataUrlFree = "http://www.kidsgamestudio.example/moreapps/BathGameData/bath_game_GrownUp.json";
    private string m_FaceBookLink = "https://www.facebook.com/KidsGameStudio/?fref=ts";
    private string m_RateLink
    {
        get
        {
            return "market://details?id=com.kidsgamestudio.bathgame";
        }
    }

    #endregion

    /// <summary>
    /// Runs as a coroutine, so ApplyText waits until the download has finished and m_GrownUpInfo is
    /// set. The lookups below throw if any child path is missing from m_Panel.
    /// </summary>
    IEnumerator Start()
    {
        m_Instance = this;
        m_SlideContent = m_Panel.transform.Find("Scroll View/SlideContent").GetComponent<RectTransform>();
        m_Title = m_Panel.transform.Find("Title").GetComponent<Text>();
        m_Text = m_Panel.transform.Find("Scroll View/SlideContent/Content").GetComponent<Text>();
        m_Text2 = m_Panel.transform.Find("Scroll View/SlideContent/Content/Bottom/Content2").GetComponent<Text>();
        m_Footer = m_Panel.transform.Find("Scroll View/SlideContent/Content/Bottom/Content2/ButtonFacebook/Footer").GetComponent<Text>();
        m_MailInput = m_Panel.transform.Find("Scroll View/SlideContent/Content/Bottom/InputSubscribe").GetComponent<InputField>();
        m_SubscribeButton = m_Panel.transform.Find("Scroll View/SlideContent/Content/Bottom/ButtonSubscribe").GetComponent<UnityEngine.UI.Button>();
        m_FaceBookButton = m_Panel.transform.Find("Scroll View/SlideContent/Content/Bottom/Content2/ButtonFacebook").GetComponent<UnityEngine.UI.Button>();
        m_RateButton = m_Panel.transform.Find("Scroll View/SlideContent/Content/ButtonRate").GetComponent<UnityEngine.UI.Button>();

        // The Back button and Escape in Update log the same event with the same three flags, then
        // close the panel.
        m_Panel.transform.Find("Back").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("GrownUps_Open", new Firebase.Analytics.Parameter("FBLike", m_FBPressed ? "True" : "False"),
                                                                            new Firebase.Analytics.Parameter("Subscribe", m_SubscribePressed ? "True" : "False"),
                                                                            new Firebase.Analytics.Parameter("Rate", m_RatePressed ? "True" : "False")
                                                                            );
            ShowDialog(false);
        });
        m_SubscribeButton.onClick.AddListener(() =>
        {
            Subscribe();
        }
        );
        // The Facebook and Rate flags are set when the button is pressed. m_SubscribePressed is
        // set only in SubscribeCallback.
        m_FaceBookButton.onClick.AddListener(() =>
        {
            m_FBPressed = true;
            FacebookLike();
        });
        m_RateButton.onClick.AddListener(() =>
        {
            m_RatePressed = true;
            RateApp();
        });

        yield return StartCoroutine(DownloadGrownUpInfo(m_IsFree ? m_DataUrlFree :  m_DataUrl));

        ApplyText();
    }

    /// <summary>
    /// Escape closes the panel only while it is open.
    /// </summary>
    void Update()
    {
        if (m_Opened && Input.GetKeyDown(KeyCode.Escape))
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("GrownUps_Open", new Firebase.Analytics.Parameter("FBLike", m_FBPressed ? "True" : "False"),
                                                                            new Firebase.Analytics.Parameter("Subscribe", m_SubscribePressed ? "True" : "False"),
                                                                            new Firebase.Analytics.Parameter("Rate", m_RatePressed ? "True" : "False")
                                                                            );
            ShowDialog(false);
        }
    }

    /// <summary>
    /// Opening slides the panel from x=900 to 0, and closing slides it from 0 to 900. The panel is
    /// deactivated only in onFinished, after the closing slide has played. Each open clears the
    /// three analytics flags, so every logged event covers one visit.
    /// </summary>
    public void ShowDialog(bool value)
    {
        m_Opened = value;
        if (value)
        {
            m_FBPressed = false;
            m_SubscribePressed = false;
            m_RatePressed = false;
        }
        TweenAnchorPosition tmpTween = m_Panel.GetComponent<TweenAnchorPosition>();
        if (value)
            tmpTween.gameObject.SetActive(true);
        else
            SceneDivider.whichScreen = "MainMenu";

        float offset = 900;
        tmpTween.from = value ? new Vector3(offset, 0, 0) : Vector3.zero;
        tmpTween.to = value ? Vector3.zero : new Vector3(offset, 0, 0);
        // This delegate captures value, and each call replaces the previous onFinished. Only a
        // finished close deactivates the panel and makes every button in m_OpenButton.allButtons
        // pressable again.
        tmpTween.onFinished = delegate ()
        {
            if (!value)
            {
                tmpTween.gameObject.SetActive(false);
                foreach (Button b in m_OpenButton.allButtons)
                {
                    b.pressable = true;
                }
            }
        };

        // Reset before enabling, so the tween restarts from the new from and to values.
        tmpTween.Reset();
        tmpTween.enabled = true;
        // The delay gives the UI layout time to compute the text heights that ResizeScroll reads.
        if (value)
            Invoke("ResizeScroll", 0.5f);

        HideSubscribeCallbackText();
    }

    #region Download Info

    /// <summary>
    /// On any request error, the bundled TextAsset that matches m_IsFree is parsed instead, so
    /// m_GrownUpInfo is set either way.
    /// </summary>
    private IEnumerator DownloadGrownUpInfo(string url)
    {
        var webRequest = new WWW(url);

        yield return webRequest;

        if (!System.String.IsNullOrEmpty(webRequest.error))
        {
            m_GrownUpInfo = JsonUtility.FromJson<GrownUpData>(m_IsFree ? m_JsonDataFree.text : m_JsonData.text);
        }
        else
        {
            m_GrownUpInfo = JsonUtility.FromJson<GrownUpData>(webRequest.text);
        }
        webRequest.Dispose();
    }

    #endregion

    #region TEXT


    /// <summary>
    /// Picks the entry whose Language matches GetLanguegeType. If that entry's Content is null, it
    /// falls back to the first entry in GrownUpStuff.
    /// </summary>
    void ApplyText()
    {
        GrownUpLanguage language = m_GrownUpInfo.GrownUpStuff.FirstOrDefault(x => x.Language == GetLanguegeType());

        if(language.Content == null)
        {
            language = m_GrownUpInfo.GrownUpStuff.First();
        }

        m_Title.text = language.Title;
        m_Text.text = language.Content;
        m_Text2.text = language.Content2;
        m_Footer.text = language.Footer;
        // An empty footer also hides the vlLogo image next to it.
        if (m_Footer.text == String.Empty)
            m_FaceBookButton.transform.Find("vlLogo").gameObject.SetActive(false);
        Invoke("ResizeScroll", 0.5f);
    }
    /// <summary>
    /// Sets the scroll content height to the three text heights plus fixed padding of
    /// 198*2+142*2+103*2+30*2 = 946. For example, texts of 500, 300 and 50 give 1796.
    /// </summary>
    void ResizeScroll()
    {
        Debug.Log(m_Text.GetComponent<RectTransform>().rect.height + " " + m_Text2.GetComponent<RectTransform>().rect.height + " " + m_Footer.GetComponent<RectTransform>().rect.height);
        float scrollHeight = 198 * 2 + m_Text.GetComponent<RectTransform>().rect.height + 142 * 2 + m_Text2.GetComponent<RectTransform>().rect.height + 103 * 2 + m_Footer.GetComponent<RectTransform>().rect.height + 30 * 2;
        m_SlideContent.sizeDelta = new Vector2(m_SlideContent.sizeDelta.x, scrollHeight);
        RectTransform ft = m_FaceBookButton.transform.Find("Image").GetComponent<RectTransform>();
        RectTransform bg = m_Panel.transform.Find("Background1").GetComponent<RectTransform>();
        // The Facebook button's image is made 1.25 times as wide as Background1.
        ft.sizeDelta = new Vector2(bg.rect.width * 1.25f, ft.sizeDelta.y);
    }
    /// <summary>
    /// Maps six system languages to two-letter codes. Any other language gets "en", which has to
    /// exist in the JSON as a Language value or be handled by the first-entry fallback in
    /// ApplyText.
    /// </summary>
    string GetLanguegeType()
    {
        switch(Application.systemLanguage)
        {
            case SystemLanguage.French:
                return "fr";
            case SystemLanguage.German:
                return "de";
            case SystemLanguage.Italian:
                return "it";
            case SystemLanguage.Portuguese:
                return "pt";
            case SystemLanguage.Russian:
                return "ru";
            case SystemLanguage.Spanish:
                return "es";
        }
        return "en";
    }

    #endregion

    #region Actions

    void FacebookLike()
    {
        Application.OpenURL(m_FaceBookLink);
    }
    void RateApp()
    {
        Application.OpenURL(m_RateLink);
    }
    /// <summary>
    /// Checks run in order, and each failure shows its own message and stops: no network, then an
    /// invalid address. On success, TextSending is shown until the callback replaces it.
    /// </summary>
    void Subscribe()
    {
        HideSubscribeCallbackText();

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_SubscribeButton.transform.Find("TextNoInternet").gameObject.SetActive(true);
            return;
        }

        if (!m_MailChimp.IsEmail(m_MailInput.text))
        {
            m_SubscribeButton.transform.Find("TextBadEmail").gameObject.SetActive(true);
            return;
        }

        m_MailChimp.SubscribeEmail(m_MailInput.text, delegate (bool error)
        {
            SubscribeCallback(error);
        });
        m_SubscribeButton.transform.Find("TextSending").gameObject.SetActive(true);
    }
    /// <summary>
    /// A true flag shows TextSubscribed. A false flag counts as a subscription for analytics and
    /// shows TextDone.
    /// </summary>
    void SubscribeCallback(bool error)
    {
        HideSubscribeCallbackText();

        if (error)
        {
            m_SubscribeButton.transform.Find("TextSubscribed").gameObject.SetActive(true);
        }
        else
        {
            m_SubscribePressed = true;
            m_SubscribeButton.transform.Find("TextDone").gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Deactivates the child named "Text" plus the name of each SubscribeState value from
    /// NoInternet through EmailIncorrect inclusive. So every enum name in that range needs a
    /// matching child, or Find returns null.
    /// </summary>
    void HideSubscribeCallbackText()
    {
        for(SubscribeState i = SubscribeState.NoInternet; i <= SubscribeState.EmailIncorrect; i++)
        {
            m_SubscribeButton.transform.Find("Text" + i.ToString()).gameObject.SetActive(false);
        }
    }

    #endregion
}
