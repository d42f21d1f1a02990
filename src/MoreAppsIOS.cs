/*
 * Extends the promo button into a sliding dialog that lists a main banner, paid apps, free apps
 * and a newsletter form, all from the descriptor. Start waits one second and then follows the base
 * download-or-cache choice, creating one banner per entry. After starting every download it polls
 * m_Downloading until all finish, and only then saves the version. On a cache hit, entries are
 * shown only while their cached or Resources image exists. Banner clicks and subscribing are both
 * gated by KidLockPanel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SmartLocalization;
using Firebase.Analytics;
using MailChimp;

public class MoreAppsIOS : MoreApps {

	public static MoreAppsIOS m_Instance;
	public GameObject m_BannerReference;
	public RectTransform m_Content, m_FreeGamesText, m_Dialog;

	MailchimpPlugin m_MailChimp;
	InputField m_MailInput;
	UnityEngine.UI.Button m_SubscribeButton;

	[HideInInspector]
	public bool m_Opened;
	public bool m_Amazon;

	/// <summary>
	/// Layout in dialog units: paid banners start at y -780, two per row at x ±196, with rows 270
	/// apart.
	/// </summary>
	private float m_OtherButtonsYOffset = -780f;
	private float m_MainButtonY = -420f;
	private float m_ButtonX = 196f;
	protected override string m_DataUrl{get{
			if(m_Amazon)
			{
				return "https://www.appstudio.example/moreapps/EllemexBath2Data/EllemexBath2_google.json";
			}
			else
			{
				return "https://www.appstudio.example/moreapps/EllemexBath2Data/EllemexBath2_google.json";
			}
		}}

	protected override IEnumerator Start () 
	{
		m_Instance = this;
		m_MailChimp = GetComponent<MailchimpPlugin>();
		yield return new WaitForSeconds(1f);
		SubscribePermision();
		LoadCacheVersion();
		yield return StartCoroutine(DownloadMoreAppsInfo(m_DataUrl));
		if(m_LastVersion != m_ButtonInfo.CacheVersion)
		{
			yield return StartCoroutine(DownloadAndSaveImage(m_ButtonInfo.ImageUrl, m_ButtonInfo.CacheVersion, m_Sprite,"moreApps.png"));
			SetupMainButton(true);
			for(int i = 0; i < m_ButtonInfo.PaidApps.Length; i++)
			{
				SetupButton(i, true, true);
			}
			for(int i = 0; i < m_ButtonInfo.FreeApps.Length; i++)
			{
				SetupButton(i, false, true);
			}
			// SetupMainButton and SetupButton start their downloads without waiting, so this loop
			// yields each frame until none are in flight before the version is marked cached.
			while(m_Downloading > 0)
			{
				yield return null;
			}
			SaveChacheVersion(m_ButtonInfo.CacheVersion);
		}
		else
		{
			LoadLocalImage("moreApps.png", m_Sprite);
			int i = 0;
			// Stops at the first missing image: if 2Paid.png is absent, paid entries 2 and later
			// stay hidden even when 3Paid.png exists.
			while(i < m_ButtonInfo.PaidApps.Length && FileExists(i+"Paid.png"))
			{
				SetupButton(i, true, false);
				i++;
			}
			i = 0;
			while(i < m_ButtonInfo.FreeApps.Length && FileExists(i+"Free.png"))
			{
				SetupButton(i, false, false);
				i++;
			}
			SetupMainButton(false);
		}
		// Starts the dialog off to the right, scaled by aspect ratio; on a 1920x1080 screen x =
		// 700 × 1.78 ≈ 1244.
		m_Dialog.anchoredPosition = new Vector2(700 * ((float)Screen.width / (float)Screen.height), 0);
		m_Button.gameObject.SetActive(true);

		ApplyScaleAnimation(m_Dialog.transform.Find("Back").gameObject, 0.6f, 0.5f);
		// Closing re-enables pressing on every button in m_Button.allButtons before hiding the
		// dialog.
		m_Dialog.transform.Find("Back").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(()=>
		{
			foreach(Button butt in m_Button.allButtons)
			{
				butt.pressable = true;
			}
			ShowDialog(false);
		});

		m_MailInput = m_Dialog.transform.Find("Scroll View/Content/NewsLetter/InputSubscribe").GetComponent<InputField>();
		m_SubscribeButton = m_Dialog.transform.Find("Scroll View/Content/NewsLetter").GetComponent<UnityEngine.UI.Button>();
		m_SubscribeButton.onClick.AddListener(Subscribe);
		SetupTextAndScrollRect();
	}
	/// <summary>
	/// Requests write permission with the MoreApps rationale, which is shown only if no grant is
	/// recorded. It then logs an analytics event and slides the dialog in, rather than opening a
	/// link.
	/// </summary>
	public override void OpenStore()
	{
		RuntimePermisions.GrantPermissionMessage(RuntimePermisions.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE, RuntimePermisions.Message.MoreApps);
		FirebaseAnalytics.LogEvent("MoreApps_OpenStore");
		ShowDialog(true);
		HideSubscribeCallbackText();
	}
	void Update()
	{
		if(m_Opened)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				ShowDialog(false);
			}
        }
    }
	/// <summary>
	/// Animates anchored x between 900 and 0. Opening activates the dialog first so the tween can
	/// run. Closing deactivates it in onFinished once the slide ends, and also sets
	/// SceneDivider.whichScreen to MainMenu.
	/// </summary>
	public void ShowDialog(bool value)
	{
		m_Opened = value;
		var taa = m_Dialog.GetComponent<TweenAnchorPosition>();
		if (value) {
			taa.gameObject.SetActive (true);
		} else {
			SceneDivider.whichScreen = "MainMenu";
		}
		float targetX = 900f;
		taa.from = value ? new Vector3(targetX,0,0) : Vector3.zero;
		taa.to = value ? Vector3.zero :  new Vector3(targetX,0,0);
		taa.onFinished = () =>
        {
	        if (!value)
	        {
		        taa.gameObject.SetActive(false);
	        }
        };
		taa.Reset ();
		taa.enabled = true;
	}
	void SetupTextAndScrollRect()
	{
		// Paid apps fill ceil(n/2) rows. With 5 paid apps, evenPaidCount is 6, so the free heading
		// sits at -660 - 3×270 = -1470. The content height is 600 + 810 + 100 + 270 per free row,
		// so 4 free apps give 2050.
		int evenPaidCount = (m_ButtonInfo.PaidApps.Length % 2 == 0) ? m_ButtonInfo.PaidApps.Length : m_ButtonInfo.PaidApps.Length + 1;
		m_FreeGamesText.anchoredPosition = new Vector2(0f, -660 - (evenPaidCount/2) * 270);
		m_Content.sizeDelta = new Vector2(m_Content.sizeDelta.x, 600 + ((m_ButtonInfo.PaidApps.Length + 1) / 2) * 270 + 100 + ((m_ButtonInfo.FreeApps.Length + 1) / 2) * 270);
	}
	/// <summary>
	/// Reuses a child of the reference's parent that has this name, or otherwise clones the
	/// reference under that parent. It then attaches a click listener gated by KidLockPanel.
	/// </summary>
	GameObject CreateButton(string ClickUrl, string name)
	{
		GameObject go = null;
		if(m_BannerReference.transform.parent.Find(name) != null)
		{
			go = m_BannerReference.transform.parent.Find(name).gameObject;
		}
		else
		{
			go = Instantiate(m_BannerReference, m_BannerReference.transform.parent);
		}
		UnityEngine.UI.Button b = go.GetComponent<UnityEngine.UI.Button>();
		b.onClick.AddListener(()=>
		{
			KidLockPanel._Instance.SetAccessGrantedDelegate(()=>
			{
				// The analytics label is the '.'-split segment after the one equal to the fixed
				// marker, cut at the first '&'. An empty label is logged if no segment matches.
				string [] urlSplit = ClickUrl.Split(new char[]{'.'});
				string bannerName = string.Empty;
				for(int i = 0; i < urlSplit.Length; i++)
				{
					if(urlSplit[i] == "telveto")
					{
						bannerName = urlSplit[i+1].Split(new char[]{'&'})[0];
						break;
					}
				}
				Debug.Log(bannerName);
				FirebaseAnalytics.LogEvent("MoreApps_Click",
					new Parameter("ClickURL", bannerName)
                );
				Application.OpenURL(ClickUrl);
			});

			KidLockPanel._Instance.InitLock();
		});

        go.SetActive (true);

        return go;
	}
	void SetupMainButton(bool download)
	{
        GameObject go = null;
        // Users whose stored utm_medium equals BougthUserMedium get the _Bought click URL.
        if (ReferrerManager.m_Instance.GetLocalUTMValue ("utm_medium") == m_ButtonInfo.BougthUserMedium)
        {
            go = CreateButton (m_ButtonInfo.MainBannerClickUrl_Bought, "Main");

        } else {
            go = CreateButton (m_ButtonInfo.MainBannerClickUrl, "Main");
        }
		Image im = go.GetComponent<Image>();
		if(download)
		{
			StartCoroutine(DownloadAndSaveImage(m_ButtonInfo.MainBannerImageUrl, m_ButtonInfo.CacheVersion, im, "MainBanner.png"));
		}
		else
		{
			LoadLocalImage("MainBanner.png", im);
		}
		RectTransform rt = go.GetComponent<RectTransform>();
		rt.anchoredPosition = new Vector2(0, m_MainButtonY);
	}
	/// <summary>
	/// Objects are named Paid i or Free i, and images i Paid.png or i Free.png. Even i goes to the
	/// left column and odd i to the right. Free rows begin at -820 below the paid rows; with 3 paid
	/// apps, free index 3 sits at x 196, y -820 - 540 - 270 = -1630.
	/// </summary>
	void SetupButton(int i, bool paid, bool download)
	{
		GameObject go = null;
        if (ReferrerManager.m_Instance.GetLocalUTMValue ("utm_medium") == m_ButtonInfo.BougthUserMedium)
        {
            go = CreateButton (paid ? m_ButtonInfo.PaidApps [i].ClickUrl_Bougth : m_ButtonInfo.FreeApps [i].ClickUrl_Bougth,
                paid ? "Paid" + i : "Free" + i);

        } else {
            go = CreateButton (paid ? m_ButtonInfo.PaidApps [i].ClickUrl : m_ButtonInfo.FreeApps [i].ClickUrl,
                paid ? "Paid" + i : "Free" + i);
        }
		Image im = go.GetComponent<Image>();
		string imageName = paid ? i + "Paid.png" : i + "Free.png";
		if(download)
		{
			StartCoroutine(DownloadAndSaveImage(paid ? m_ButtonInfo.PaidApps[i].ImageUrl : m_ButtonInfo.FreeApps[i].ImageUrl, m_ButtonInfo.CacheVersion, im, imageName));
		}
		else
		{
			LoadLocalImage(imageName, im);
		}
		RectTransform rt = go.GetComponent<RectTransform>();
		if(paid)
		{
			rt.anchoredPosition = new Vector2( i % 2 == 0 ? -m_ButtonX : m_ButtonX, m_OtherButtonsYOffset - (i / 2) * 270);
		}
		else
		{
			int evenPaidCount = (m_ButtonInfo.PaidApps.Length % 2 == 0) ? m_ButtonInfo.PaidApps.Length : m_ButtonInfo.PaidApps.Length + 1;
			rt.anchoredPosition = new Vector2( i % 2 == 0 ? -m_ButtonX : m_ButtonX, - 820 - (evenPaidCount/2) * 270 - (i / 2) * 270);
		}
	}
	/// <summary>
	/// Adds pointer-down and pointer-up entries to an EventTrigger that must already exist on the
	/// object.
	/// </summary>
	void ApplyScaleAnimation(GameObject button, float sizeClicked = 1.2f, float sizeNormal = 1f)
	{
		EventTrigger et = button.GetComponent<EventTrigger>();
		AddEventTrigger(et,()=> ScaleUp(et.gameObject, sizeClicked),EventTriggerType.PointerDown);
		AddEventTrigger(et,()=> ScaleUp(et.gameObject, sizeNormal),EventTriggerType.PointerUp);
	}
	/// <summary>
	/// Restarts the last TweenScale from the current scale, so a release during the press animation
	/// continues from wherever it reached.
	/// </summary>
	void ScaleUp(GameObject g, float target)
	{
		TweenScale[] scale = g.GetComponents<TweenScale>();
		scale[scale.Length - 1].from = g.transform.localScale;
		scale[scale.Length - 1].to = Vector3.one * target;
		scale[scale.Length - 1].Reset();
		scale[scale.Length - 1].Play(true);
	}
	void AddEventTrigger(EventTrigger et, UnityEngine.Events.UnityAction action, EventTriggerType triggerType)
	{
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
		trigger.AddListener((eventData) => action());
		EventTrigger.Entry entry = new EventTrigger.Entry { callback = trigger, eventID = triggerType };
		et.triggers.Add(entry);
    }

	/// <summary>
	/// After the KidLockPanel check, it tests reachability and then the email format, each failure
	/// showing its own text. A valid address starts the subscription and shows TextSending until
	/// the callback replaces it.
	/// </summary>
	void Subscribe()
	{
		KidLockPanel._Instance.SetAccessGrantedDelegate(()=>
		{
			HideSubscribeCallbackText();
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				m_SubscribeButton.transform.Find("TextNoInternet").gameObject.SetActive(true);
			}
			else
			{
				if(!m_MailChimp.IsEmail(m_MailInput.text))
				{
					m_SubscribeButton.transform.Find("TextBadEmail").gameObject.SetActive(true);
				}
				else
				{
					m_MailChimp.SubscribeEmail(m_MailInput.text, (error)=>
					{
						SubscribeCallback(error);
					});
					m_SubscribeButton.transform.Find("TextSending").gameObject.SetActive(true);
				}
			}
		});

		KidLockPanel._Instance.InitLock();
	}
	/// <summary>
	/// A true error flag shows TextSubscribed; false logs a success event and shows TextDone.
	/// </summary>
	void SubscribeCallback(bool error)
	{
		HideSubscribeCallbackText();
		if(error)
		{
			m_SubscribeButton.transform.Find("TextSubscribed").gameObject.SetActive(true);
		}
		else
		{
			FirebaseAnalytics.LogEvent("MoreApps_Subscribe");
			m_SubscribeButton.transform.Find("TextDone").gameObject.SetActive(true);
		}
	}
	void HideSubscribeCallbackText()
	{
		// Walks SubscribeState from NoInternet to Done, so the values must be contiguous and each
		// must have a matching Text child, or Find returns null.
		for(SubscribeState s = SubscribeState.NoInternet; s <= SubscribeState.Done; s++)
		{
			m_SubscribeButton.transform.Find("Text" + s.ToString()).gameObject.SetActive(false);
		}
	}
}
