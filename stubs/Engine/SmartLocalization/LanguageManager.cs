// Stand-in for SmartLocalization: the language manager that serves texts by key from the project's language file.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;
        public SmartCultureInfo(string languageCode) { this.languageCode = languageCode; }
    }

    /// <summary>
    /// Created on first use; reads Resources/Localization/Language.json beside the program's assemblies
    /// (an object of language codes, each an object of key to text) and starts in English.
    /// </summary>
    public class LanguageManager : MonoBehaviour
    {
        public const string DefaultLanguage = "en";
        private static LanguageManager _instance;
        private Dictionary<string, Dictionary<string, string>> _languages;
        private Dictionary<string, string> _texts = new Dictionary<string, string>();

        public static string FilePath => Path.Combine(Path.GetDirectoryName(typeof(LanguageManager).Assembly.Location), "Resources", "Localization", "Language.json");
        public static bool HasInstance => _instance != null;
        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("LanguageManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<LanguageManager>();
                }
                return _instance;
            }
        }

        public event Action<LanguageManager> OnChangeLanguage;
        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        private void Awake()
        {
            _languages = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(FilePath));
            ChangeLanguage(DefaultLanguage);
        }

        private void OnDestroy()
        {
            if (_instance == this) _instance = null;
        }

        /// <summary>The text of the key in the current language; the key itself when it has none.</summary>
        public string GetTextValue(string key) => key != null && _texts.TryGetValue(key, out string text) ? text : key;

        public void ChangeLanguage(string languageCode)
        {
            if (!_languages.TryGetValue(languageCode, out Dictionary<string, string> texts))
            {
                Debug.LogWarning("Language not supported: " + languageCode);
                return;
            }
            _texts = texts;
            CurrentlyLoadedCulture = new SmartCultureInfo(languageCode);
            OnChangeLanguage?.Invoke(this);
        }

        internal override string Describe() => "language " + CurrentlyLoadedCulture?.languageCode;
    }
}
