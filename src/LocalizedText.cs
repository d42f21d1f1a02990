/*
 * Fills a UI Text or a TextMesh with the SmartLocalization string for m_TextKey after switching
 * LanguageManager to the system language. On enable and after each translation it forces the UI
 * Text to rebuild 0.1 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class LocalizedText : MonoBehaviour 
{
	/// <summary>
    /// Display Text Gameobject that will be localized.
    /// </summary>
    public Text m_Text;

    public TextMesh m_TextMesh;
	
	/// <summary>
    /// Key of the localized text
    /// </summary>
    public string m_TextKey;

    public bool m_UseBold;

    private bool m_Translated;

	/// <summary>
	/// Fires on every enable, not only the first, so re-shown text is rebuilt too.
	/// </summary>
	void OnEnable()
	{
		Invoke ("SetDirty", 0.1f);
	}

	/// <summary>
	/// Unlisted system languages map to "en", which is the language then passed to LanguageManager.
	/// </summary>
	string GetLang()
	{
		switch (Application.systemLanguage) 
		{
		case SystemLanguage.English:
			return "en";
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
		default:
			return "en";
		}
	}

	// Use this for initialization
	void Start()
	{
		LanguageManager.Instance.ChangeLanguage (GetLang());

		if(m_Text == null)
			m_Text = GetComponent<Text>();

		if(m_TextMesh == null)
			m_TextMesh = GetComponent<TextMesh>();

		Translate(null);
	}

    /// <summary>
    /// The language argument isn't read: the current LanguageManager language decides the text.
    /// Text takes precedence over TextMesh, and bold wraps the value in rich-text b tags.
    /// </summary>
    public void Translate(string language = null)
    {
        if (m_Text != null)
        {
			m_Text.text = LanguageManager.Instance.GetTextValue(m_TextKey);
            if (m_UseBold)
                m_Text.text = "<b>" + m_Text.text + "</b>";

			Invoke ("SetDirty", 0.1f);
        }
        else if (m_TextMesh != null)
        {
			m_TextMesh.text = LanguageManager.Instance.GetTextValue(m_TextKey);
            if (m_UseBold)
                m_TextMesh.text = "<b>" + m_TextMesh.text + "</b>";
        }

        m_Translated = true;
	}

	void SetDirty()
	{
		//fix for android not updating text (how does this even work?)
		if(m_Text == null)
			m_Text = GetComponent<Text>();
		
		if(m_Text == null)
			return;

		// Flags the transform as changed and marks the Text's layout, vertices and material dirty
		// so it is rebuilt.
		m_Text.GetComponent<RectTransform> ().hasChanged = true;
		m_Text.SetAllDirty ();
	}
}
