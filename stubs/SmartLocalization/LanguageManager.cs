// Replacement for SmartLocalization's LanguageManager: a persistent singleton that reads the game's
// language files (Resources/Localization/<code>.txt, one "key=value" line per text) and answers
// texts by key in the current language, English at first.
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

        static LanguageManager instance;
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        /// <summary>Raised after the texts of another language are loaded.</summary>
        public event ChangeLanguageEventHandler OnChangeLanguage;

        public static bool HasInstance => instance != null;

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("LanguageManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<LanguageManager>();
                    instance.Load("en");
                }
                return instance;
            }
        }

        public void ChangeLanguage(string languageCode)
        {
            if (Load(languageCode) && OnChangeLanguage != null) OnChangeLanguage(this);
        }

        bool Load(string languageCode)
        {
            var file = Resources.Load<TextAsset>("Localization/" + languageCode);
            if (file == null)
            {
                Debug.LogError("LanguageManager: no language file for " + languageCode);
                return false;
            }
            texts.Clear();
            foreach (var line in file.text.Split('\n'))
            {
                int at = line.IndexOf('=');
                if (at > 0) texts[line.Substring(0, at).Trim()] = line.Substring(at + 1).TrimEnd('\r');
            }
            return true;
        }

        /// <summary>The text of the key in the current language, or null when the language has no such key.</summary>
        public string GetTextValue(string key) => texts.TryGetValue(key, out var value) ? value : null;
    }
}
