/*
 * Bridges Unity to an Android Java plugin that requests runtime permissions, and records a granted
 * write permission in PlayerPrefs. GrantPermissionMessage shows a localized rationale dialog and
 * then calls the plugin. The plugin's string answer reaches one of the callback methods, which
 * saves a grant and forwards the result to PermissionRequestCallback. HasPermision checks only the
 * saved key, not the platform's current permission state.
 */
using UnityEngine;
using SmartLocalization;

public class RuntimePermisions : MonoBehaviour {

	const string WRITE_EXTERNAL_STORAGE = "WRITE_EXTERNAL_STORAGE";
	const string PERMISSION_GRANTED = "PERMISSION_GRANTED";
	const string PERMISSION_DENIED = "PERMISSION_DENIED";
	/// <summary>
	/// Awake and initialize both give the host object this name so it can be found by it.
	/// </summary>
	const string NOODLE_PERMISSION_GRANTER = "NoodlePermissionGranter";

	static RuntimePermisions instance;

	static bool initialized;

	static AndroidJavaClass noodlePermissionGranterClass;
	static AndroidJavaObject activity;

	public enum NoodleAndroidPermission { WRITE_EXTERNAL_STORAGE };

	public enum Message{IAP,MoreApps}

	public static System.Action<bool> PermissionRequestCallback = null;

	/// <summary>
	/// Initializes lazily; the enum is passed as an int, so WRITE_EXTERNAL_STORAGE is sent as 0.
	/// </summary>
	public static void GrantPermission(NoodleAndroidPermission permission)
	{
		if (!initialized)
			initialize ();
		noodlePermissionGranterClass.CallStatic("grantPermission", activity, (int)permission);
	}
	/// <summary>
	/// Languages other than the seven listed fall back to English.
	/// </summary>
	static string GetLang()
	{
		switch (Application.systemLanguage)
		{
		case SystemLanguage.English: return "en";
		case SystemLanguage.French: return "fr";
		case SystemLanguage.German: return "de";
		case SystemLanguage.Italian: return "it";
		case SystemLanguage.Portuguese: return "pt";
		case SystemLanguage.Russian: return "ru";
		case SystemLanguage.Spanish: return "es";
		default: return "en";
		}
	}
	public static void GrantPermissionMessage(NoodleAndroidPermission permission, Message m)
	{
		// Does nothing once a grant is saved, so the rationale and the request appear only until
		// the first grant.
		if(!HasPermision())
		{
			LanguageManager.Instance.ChangeLanguage(GetLang());
			switch (m)
			{
			case Message.IAP:
				AndroidMessage.showDialog(string.Empty, LanguageManager.Instance.GetTextValue("Permisions.IAP"), LanguageManager.Instance.GetTextValue("Permisions.Next"));
				break;
			case Message.MoreApps:
				AndroidMessage.showDialog(string.Empty, LanguageManager.Instance.GetTextValue("Permisions.MoreApps"), LanguageManager.Instance.GetTextValue("Permisions.Next"));
				break;
			}
			// The rationale is followed by the phone's own request; its answer comes back to permissionRequestCallbackInternal.
			GrantPermission(permission);
		}
	}
	public static bool HasPermision()
	{
		return PlayerPrefs.HasKey("WritePermision");
	}
	public static void SavePermision()
	{
		PlayerPrefs.SetString("WritePermision", "true");
	}
	public void Awake () {
		instance = this;
		DontDestroyOnLoad (gameObject);
		if (name != NOODLE_PERMISSION_GRANTER) 
		{
			name = NOODLE_PERMISSION_GRANTER;
		}
	}

	/// <summary>
	/// Creates a host object if no instance has run Awake, then caches the Java plugin class and
	/// the current activity for later calls.
	/// </summary>
	private static void initialize () 
	{
		if (instance == null) 
		{
			GameObject go = new GameObject();
			instance = go.AddComponent<RuntimePermisions>();
			go.name = NOODLE_PERMISSION_GRANTER;
		}

		initialized = true;

		noodlePermissionGranterClass = new AndroidJavaClass ("unityplugins.noodlecake.com.NoodlePermissionGranter");
		AndroidJavaClass player = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		activity = player.GetStatic<AndroidJavaObject>("currentActivity");
	}

	/// <summary>
	/// Any message other than the granted constant counts as denied. The grant is saved before
	/// handlers run, so handlers that call HasPermision already see it.
	/// </summary>
	public static void permissionRequestCallbackInternalStatic (string message) 
	{
		bool granted = message == PERMISSION_GRANTED;
		if(granted)
		{
			SavePermision();
		}
		if (PermissionRequestCallback != null) 
		{
			PermissionRequestCallback (granted);
		}
	}

	private void permissionRequestCallbackInternal(string message)
	{
		bool granted = message == PERMISSION_GRANTED;
		if(granted)
		{
			SavePermision();
		}
		if (PermissionRequestCallback != null) 
		{
			PermissionRequestCallback (granted);
		}
	}
}
