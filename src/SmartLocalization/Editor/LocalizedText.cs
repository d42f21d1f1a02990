/*
 * Keeps a UI Text showing the current-language value of localizedKey. Start subscribes to
 * LanguageManager's change event and applies the value at once, and OnDestroy unsubscribes while
 * the manager exists.
 */
namespace SmartLocalization.Editor
{
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent( typeof( Text ) )]
	public class LocalizedText : MonoBehaviour 
	{
		private Text	textObject;

		public string	localizedKey = "INSERT_KEY_HERE";

		// Use this for initialization
		void Start () 
		{
			textObject	= GetComponent<Text>();

			LanguageManager languageManager	= LanguageManager.Instance;
			languageManager.OnChangeLanguage += OnChangeLanguage;

			OnChangeLanguage( languageManager );
		}

		void OnDestroy()
		{
			if ( LanguageManager.HasInstance )
			{
				LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
			}
		}

		void OnChangeLanguage( LanguageManager languageManager )
		{
			textObject.text				= LanguageManager.Instance.GetTextValue( localizedKey );
		}
	}
}
