/*
 * Runs a single, persistent purchase panel that lets the player unlock levels by buying them or by
 * watching a video. Start keeps one instance across scene loads. It wires the panel's buy, ad and
 * exit buttons and uses the location code to decide whether the ad button may show. Every MainMenu
 * load repeats that work and refetches the scene buttons. A scene button opens the panel and is
 * recorded as the source. Each buy or ad click first passes the KidLockPanel question. Success
 * then runs an IAP purchase or a video, and both paths end in UnlockItem, which refreshes the
 * scene buttons' locks and loads the matching level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class IAPController : MonoBehaviour 
{
	/// <summary>
	/// Set by the first instance to run Start; any later copy destroys itself.
	/// </summary>
	public static IAPController m_Instance;

	public GameObject m_Panel;
	public SceneSelectButton m_SourceButton;
	public SceneSelectButton[] m_Buttons;

	private bool m_Opened = false;

	/// <summary>
	/// Stays false until a location code arrives. DisableAdsOnLocationReceived then sets it true
	/// unless the code is listed in m_CountriesWithoutAds.
	/// </summary>
	private bool m_CanShowAdsInTwisCountry = false;
	public List<string> m_CountriesWithoutAds = new List<string>();


	void Start()
	{
		if (m_Instance == null) 
		{
			m_Instance = this;
		} 
		else if (m_Instance != this)
		{
			Destroy (gameObject);
			// Returning here keeps the duplicate from binding buttons and subscribing to
			// sceneLoaded.
			return;
		}

		DontDestroyOnLoad (gameObject);

		// The panel is found by path, so this overrides whatever was assigned in the inspector.
		m_Panel = transform.Find ("UI/Panel").gameObject;

		InitButtons ();

		DisableAdsByLocation ();

		// Only the surviving instance subscribes, once. The handler runs on every scene load but
		// acts only for the scene named MainMenu, whose buttons and prices are rebuilt on each
		// visit.
		SceneManager.sceneLoaded += (Scene s, LoadSceneMode mode) => 
		{
			if(s.name == "MainMenu")
			{
				InitButtons ();

				DisableAdsByLocation ();

                // After a reload the old scene's buttons are destroyed, and Unity's == reports
                // destroyed objects as null, so slot 0 signals a refetch. The array needs at least
                // four slots, filled from Button1, Button2, Button5 and Button6 in that order.
                if (m_Buttons[0] == null)
                {
                    GameObject temp = GameObject.Find("Scene");
                    m_Buttons [0] = temp.transform.Find ("Buttons/Button1").GetComponent<SceneSelectButton> ();
                    m_Buttons [1] = temp.transform.Find ("Buttons/Button2").GetComponent<SceneSelectButton> ();
                    m_Buttons [2] = temp.transform.Find ("Buttons/Button5").GetComponent<SceneSelectButton> ();
                    m_Buttons [3] = temp.transform.Find ("Buttons/Button6").GetComponent<SceneSelectButton> ();
                }
            }
		};
	}

	/// <summary>
	/// True refreshes the ad button and the buy buttons' states, then slides the panel in from x
	/// 1024 to 0. False sets the screen name back to SceneSelect and slides the panel out to 1024.
	/// </summary>
	public void OpenDialog(bool value)
	{
		m_Opened = value;

		TweenAnchorPosition tap = m_Panel.GetComponent<TweenAnchorPosition>();

		if (value) 
		{
			EnableAdsButton (m_CanShowAdsInTwisCountry);
			InitButtonsActivity ();

			tap.gameObject.SetActive (true);
		}
		else
		{
			SceneDivider.whichScreen = "SceneSelect";
		}

		float width = 1024;

		tap.from = value ? new Vector3 (width, 0, 0) : Vector3.zero;
		tap.to = value ? Vector3.zero : new Vector3 (width, 0, 0);
		// The closure captures value. On a finished close it hides the panel and makes every
		// button in the source's allButtons pressable again.
		tap.onFinished = () => 
		{
			if(value == false)
			{
				tap.gameObject.SetActive(false);

				foreach(Button b in m_SourceButton.allButtons)
				{
					b.pressable = true;
				}
			}
		};

		// Resetting before enabling restarts the tween from its new from point, even if a previous
		// slide is still running.
		tap.Reset ();
		tap.enabled = true;

	}

	/// <summary>
	/// Acts as a toggle: a second call while open closes the panel, and the source button is
	/// replaced only when opening.
	/// </summary>
	public void OpenDialog(SceneSelectButton sourceButton)
	{
		if (m_Opened) 
		{
			OpenDialog (false);
		} 
		else
		{
			m_SourceButton = sourceButton;
			OpenDialog (true);
		}
	}

	void InitButtonsActivity()
	{
		InitButtonActivity ("Buy_Toilet", "unlock_toilet");
		InitButtonActivity ("Buy_Dress", "unlock_dress");
		InitButtonActivity ("Buy_Bath", "unlock_bath");
		InitButtonActivity ("Buy_Iron", "unlock_iron");
	}

	/// <summary>
	/// A locked item stays clickable at full opacity. An unlocked item becomes non-interactable and
	/// its background, icon and texts drop to alpha 0.3.
	/// </summary>
	void InitButtonActivity(string buttonName, string buyID)
	{
		bool locked = IAP.m_Instance.IsLevelLocked (buyID);
		Debug.Log ("ACTIVITY " + buttonName + " " + buyID + " is locked " + locked);

		m_Panel.transform.Find ("Background1/"+buttonName).GetComponent<UnityEngine.UI.Button> ().interactable = locked;
		m_Panel.transform.Find ("Background1/"+buttonName).GetComponent<Image> ().color = new Color (1, 1, 1, locked ? 1 : 0.3f);
		m_Panel.transform.Find ("Background1/"+buttonName+"/Image").GetComponent<Image> ().color = new Color (1, 1, 1, locked ? 1 : 0.3f);
		m_Panel.transform.Find ("Background1/"+buttonName+"/Unlock_Text").GetComponent<Text> ().color = new Color (0, 0, 0, locked ? 1 : 0.3f);
		m_Panel.transform.Find ("Background1/"+buttonName+"/Unlock_Price").GetComponent<Text> ().color = new Color (0, 0, 0, locked ? 1 : 0.3f);
	}

	/// <summary>
	/// Also writes each price label as the currency string followed by the price from IAP.
	/// </summary>
	void InitButtons()
	{
		// The panel outlives the menu scene, so the listeners bound on an earlier visit are cleared first.
		foreach (UnityEngine.UI.Button button in m_Panel.transform.Find ("Background1").GetComponentsInChildren<UnityEngine.UI.Button> (true))
			button.onClick.RemoveAllListeners ();

		m_Panel.transform.Find ("Background1/Buy_Toilet").GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (() => 
		{
			CallBuy("unlock_toilet");
		});

		m_Panel.transform.Find ("Background1/Buy_Dress").GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (() => 
		{
			CallBuy("unlock_dress");
		});

		m_Panel.transform.Find ("Background1/Buy_Bath").GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (() => 
		{
			CallBuy("unlock_bath");
		});

		m_Panel.transform.Find ("Background1/Buy_Iron").GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (() => 
		{
			CallBuy("unlock_iron");
		});

		m_Panel.transform.Find ("Background1/Buy_Full").GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (() => 
		{
			CallBuy("unlock_all");
		});

		m_Panel.transform.Find ("Background1/Ads_Unlock").GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (() => 
		{
			CallWatchAd();
		});

		m_Panel.transform.Find ("Background1/Exit").GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (() => 
		{
			Debug.Log("closing");
			OpenDialog(false);
		});

		m_Panel.transform.Find ("Background1/Buy_Toilet/Unlock_Price").GetComponent<Text>().text = IAP.m_Instance.GetCurrency () + IAP.m_Instance.GetPrice("unlock_toilet").ToString();
		m_Panel.transform.Find ("Background1/Buy_Dress/Unlock_Price").GetComponent<Text>().text = IAP.m_Instance.GetCurrency () + IAP.m_Instance.GetPrice("unlock_dress").ToString();
		m_Panel.transform.Find ("Background1/Buy_Bath/Unlock_Price").GetComponent<Text>().text = IAP.m_Instance.GetCurrency () + IAP.m_Instance.GetPrice("unlock_bath").ToString();
		m_Panel.transform.Find ("Background1/Buy_Iron/Unlock_Price").GetComponent<Text>().text = IAP.m_Instance.GetCurrency () + IAP.m_Instance.GetPrice("unlock_iron").ToString();
		m_Panel.transform.Find ("Background1/Buy_Full/Unlock_Price").GetComponent<Text>().text = IAP.m_Instance.GetCurrency () + IAP.m_Instance.GetPrice("unlock_all").ToString();
    }

	/// <summary>
	/// The purchase waits for a correct kid-lock answer. Only the granted delegate is set here, so
	/// the denied delegate keeps whatever was last assigned.
	/// </summary>
	void CallBuy(string id)
	{
		KidLockPanel._Instance.SetAccessGrantedDelegate (() =>
		{				
			BuyItem (id);
		});	

		KidLockPanel._Instance.InitLock ();
	}

	void CallWatchAd()
	{
		// The permission message is requested before the kid-lock question appears.
		RuntimePermisions.GrantPermissionMessage (RuntimePermisions.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE, RuntimePermisions.Message.MoreApps);

		KidLockPanel._Instance.SetAccessGrantedDelegate (() =>
		{				
			WatchAd ();
		});	

		KidLockPanel._Instance.InitLock ();
	}

	public void BuyItem(string id)
	{
		Debug.Log ("click " + id);

		// The success action is queued with IAP before the purchase starts, so a completed
		// purchase can run UnlockItem for this id.
		IAPAction action = new IAPAction (() => 
		{
			UnlockItem(id);
		});

		IAP.m_Instance.AddSuccessEvent (action);
		IAP.m_Instance.BuyProductID (id);
	}

	/// <summary>
	/// Picks the video in this order: the cross-promo video if it hasn't been shown today, then an
	/// IronSource rewarded video if one is ready, and otherwise the cross-promo video anyway. Every
	/// path ends in UnlockItem("unlock_all", true).
	/// </summary>
	void WatchAd()
	{
		if (!CrossPromoteVideo.m_Instance.IsShowedToday())
		{
			CrossPromoteVideo.m_Instance.SetFinishAction (() => 
			{
				UnlockItem("unlock_all", true);
			});

			CrossPromoteVideo.m_Instance.Play ();
		} 
		else if (IronSource.Agent.isRewardedVideoAvailable ()) 
		{
			// Declared as null first so the lambda can refer to itself and unsubscribe after the
			// first reward, so one view grants one unlock.
			System.Action<IronSourcePlacement> onRewarded = null;
			onRewarded = (IronSourcePlacement error) => 
            {
				IronSourceEvents.onRewardedVideoAdRewardedEvent -= onRewarded;
			 	UnlockItem ("unlock_all", true);
			};
			IronSourceEvents.onRewardedVideoAdRewardedEvent += onRewarded;

            IronSource.Agent.showRewardedVideo();
		} 
		else
		{
			CrossPromoteVideo.m_Instance.SetFinishAction (() => 
			{
				UnlockItem("unlock_all", true);
			});

			CrossPromoteVideo.m_Instance.Play ();
		}
	}

	/// <summary>
	/// A purchase saves the key and reports its decimal price to ReferrerManager. An ad unlock
	/// instead sets the ads count to 3 and calls AdsUnlockLevel, with no key saved.
	/// </summary>
	void UnlockItem(string id, bool afterAds = false)
	{
		Debug.Log ("unlock " + id);

		if (!afterAds) 
		{
			RuntimePermisions.GrantPermissionMessage (RuntimePermisions.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE, RuntimePermisions.Message.IAP);

			IAP.m_Instance.SaveKey (id);
			ReferrerManager.m_Instance.SetIAPBought (IAP.m_Instance.GetPriceDecimal(id));
		} 
		else
		{
			AdsController.m_Instance.SetAdsCount (3);
			AdsController.m_Instance.AdsUnlockLevel ();
		}

		// Lock states on every scene button are refreshed before any level loads, so the new
		// unlock shows up.
		for (int i = 0; i < m_Buttons.Length; i++) 
		{
			m_Buttons [i].ActivateLocks ();
		}

		// The panel is hidden directly, without the slide-out tween, so the closing callback that
		// restores pressable never runs on this path.
		if (m_SourceButton.m_LockID == id || id == "unlock_all")
		{
			m_Opened = false;
			m_Panel.gameObject.SetActive (false);
			m_SourceButton.LoadLevel ();
		} 
		else
		{
			// For an item bought from a different button's panel, this loads whichever scene
			// button has the same lock ID, if any.
			for (int i = 0; i < m_Buttons.Length; i++) 
			{
				m_Opened = false;
				m_Panel.gameObject.SetActive (false);
				if (m_Buttons[i].m_LockID == id)
				{									
					m_Buttons [i].LoadLevel ();
				}
			}
		}
	}

	/// <summary>
	/// Applies the code at once if it is already known. Otherwise it stores a callback on
	/// ReferrerManager, replacing any callback set there earlier.
	/// </summary>
	void DisableAdsByLocation()
	{
		Debug.Log ("start calling disable location");

		if (ReferrerManager.m_Instance.HasLocationCode ()) 
		{
			DisableAdsOnLocationReceived (ReferrerManager.m_Instance.GetLocationCode ());
		} 
		else 
		{
			ReferrerManager.m_Instance.m_OnLocationLoaded = (string id) => 
			{
				DisableAdsOnLocationReceived(id);
			};
		}
	}

	void DisableAdsOnLocationReceived(string id)
	{
		m_CanShowAdsInTwisCountry = !m_CountriesWithoutAds.Contains (id);
		Debug.Log ("can show ads " + m_CanShowAdsInTwisCountry + " country id " + id);

		EnableAdsButton (m_CanShowAdsInTwisCountry);
	}

	/// <summary>
	/// The ad button shows only if the location allows it and a rewarded video is available. The
	/// two layouts keep y + height/2 equal (−77 + 560.5 = 19 + 464.5 = 483.5), so with a centered
	/// pivot the extra 192 units grow downward from a fixed top edge.
	/// </summary>
	void EnableAdsButton(bool value)
	{
		if (value == true && !IronSource.Agent.isRewardedVideoAvailable ())
		{
			value = false;
		}

		m_Panel.transform.Find ("Background1/Ads_Unlock").gameObject.SetActive (value);

		RectTransform rt = m_Panel.transform.Find ("Background1").GetComponent<RectTransform> ();
		if (value)
		{
			rt.sizeDelta = new Vector2 (824, 1121);
			rt.anchoredPosition = new Vector2 (0, -77);
		} 
		else 
		{
			rt.sizeDelta = new Vector2 (824, 929);
			rt.anchoredPosition = new Vector2 (0, 19);
		}
	}
}
