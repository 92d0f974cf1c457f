// Stand-in for SmartLocalization's LanguageManager: the language's texts are key=value lines in the
// resource text "Localization/Language.<code>" (the default language when none is chosen is "ja").
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    /// <summary>
    /// A plain class here, whereas SmartLocalization's LanguageManager is a MonoBehaviour whose
    /// Instance creates a GameObject to hold it; this instance is dropped when Player.Cleared
    /// fires.
    /// </summary>
    public class LanguageManager
    {
        public delegate void ChangeLanguageEventHandler(LanguageManager languageManager);
        static LanguageManager instance;
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        public event ChangeLanguageEventHandler OnChangeLanguage;
        public string CurrentLanguage { get; private set; }

        static LanguageManager() { Player.Cleared += () => instance = null; }
        public static LanguageManager Instance => instance ??= new LanguageManager("ja");
        public static bool HasInstance => instance != null;
        LanguageManager(string language) { Load(language); }

        void Load(string language)
        {
            CurrentLanguage = language;
            texts.Clear();
            var asset = Resources.Load<TextAsset>("Localization/Language." + language);
            if (asset == null) return;
            foreach (var line in asset.text.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
        }

        public void ChangeLanguage(string language)
        {
            Load(language);
            OnChangeLanguage?.Invoke(this);
        }
        public bool HasKey(string key) => texts.ContainsKey(key);
        public string GetTextValue(string key) => texts.TryGetValue(key, out var v) ? v : null;
    }
}
