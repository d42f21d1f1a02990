/*
 * Sets this object's SpriteRenderer on Start to the sprite that matches the device's system
 * language.
 */
using UnityEngine;

public class LocalizedSprite : MonoBehaviour {

	public Sprite sprite_en;
	public Sprite sprite_fr;
	public Sprite sprite_it;
	public Sprite sprite_de;
	public Sprite sprite_ru;
	public Sprite sprite_pt;
	public Sprite sprite_es;

	// Use this for initialization
	void Start () {
		Init();
	}

	/// <summary>
	/// Any language outside the seven listed falls back to "en".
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

	void Init()
	{
		Debug.Log ("-------- language " + GetLang ());
		// If no sprite is assigned for the language, the renderer keeps its current sprite rather
		// than being cleared.
		if(GetSprite(GetLang()) != null)
			GetComponent<SpriteRenderer> ().sprite = GetSprite (GetLang ());
	}

	Sprite GetSprite(string languageCode)
	{
		switch (languageCode) {
		case "en":
			return sprite_en;
		case "fr":
			return sprite_fr;
		case "it":
			return sprite_it;
		case "de":
			return sprite_de;
		case "ru":
			return sprite_ru;
		case "es":
			return sprite_es;
		case "pt":
			return sprite_pt;
		default:
			break;
		}
		return null;
	}
}
