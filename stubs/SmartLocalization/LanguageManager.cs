// Stand-in for SmartLocalization's LanguageManager: key -> text per language, from Resources/Localization/<code>.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private const string DefaultLanguage = "en";

        private static LanguageManager instance;

        private string currentLanguage;
        private Dictionary<string, string> texts = new Dictionary<string, string>();

        static LanguageManager()
        {
            Engine.OnReset += () => instance = null;
        }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                    instance.ChangeLanguage(DefaultLanguage);
                }
                return instance;
            }
        }

        /// <summary>Loads the language's texts; a language without a file falls back to English.</summary>
        public void ChangeLanguage(string languageCode)
        {
            if (languageCode == currentLanguage)
            {
                return;
            }
            string path = FindLanguageFile(languageCode);
            if (path == null)
            {
                if (languageCode != DefaultLanguage)
                {
                    ChangeLanguage(DefaultLanguage);
                    return;
                }
                Debug.LogWarning("LanguageManager: no language file for \"" + languageCode + "\".");
                currentLanguage = languageCode;
                texts = new Dictionary<string, string>();
                return;
            }
            try
            {
                texts = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
            }
            catch (Exception e)
            {
                Debug.LogError("LanguageManager: cannot read " + path + ": " + e.Message);
                texts = new Dictionary<string, string>();
            }
            currentLanguage = languageCode;
        }

        /// <summary>The text for the key in the current language, or null when it has none.</summary>
        public string GetTextValue(string key)
        {
            string value;
            return key != null && texts.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// SmartLocalization loads its languages through Unity's Resources; this looks instead for
        /// a loose .json file beside the assembly or in the app's base directory.
        /// </summary>
        private static string FindLanguageFile(string languageCode)
        {
            if (string.IsNullOrEmpty(languageCode) || languageCode.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return null;
            }
            string assemblyDir = Path.GetDirectoryName(typeof(LanguageManager).Assembly.Location) ?? string.Empty;
            foreach (string dir in new[] { assemblyDir, AppContext.BaseDirectory })
            {
                string path = Path.Combine(dir, "Resources", "Localization", languageCode + ".json");
                if (File.Exists(path))
                {
                    return path;
                }
            }
            return null;
        }
    }
}
