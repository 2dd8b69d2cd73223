using System;
using System.Collections.Generic;
using UnityEngine;

namespace LocalizationEditor
{
    /// <summary>
    /// Looks texts up by key (see LEKeys) in the language CurrentLocSet names: a language id such as
    /// "en-US", which is also the name of its item in the language menu. The table is the text asset
    /// Resources/Localization: tab-separated, a header "key" plus the language ids, then one row per
    /// key. A missing text falls back to the first language, and a key not in the table reads as itself.
    /// </summary>
    public static class LEManager
    {
        private const string _defaultLocSet = "en-US";
        private const string _locSetPrefKey = "LocSet";

        private static string[] _languages;
        private static Dictionary<string, string[]> _texts;

        public static event Action OnLanguageChanged;

        /// <summary>
        /// Kept in PlayerPrefs, so the chosen language stays for later sessions.
        /// </summary>
        public static string CurrentLocSet
        {
            get { return PlayerPrefs.GetString(_locSetPrefKey, _defaultLocSet); }
            set { PlayerPrefs.SetString(_locSetPrefKey, value); }
        }

        /// <summary>
        /// Tells the listeners (texts and images per language) that CurrentLocSet has changed.
        /// </summary>
        public static void LanguageChanged()
        {
            if (OnLanguageChanged != null)
            {
                OnLanguageChanged();
            }
        }

        public static string GetLocString(string key)
        {
            if (key == null)
            {
                return string.Empty;
            }

            LoadTable();
            string[] texts;
            // Trimmed, as two LEKeys values end in a tab.
            if (!_texts.TryGetValue(key.Trim(), out texts))
            {
                return key;
            }

            int column = Array.IndexOf(_languages, CurrentLocSet);
            return column > 0 && column < texts.Length && texts[column].Length > 0 ? texts[column] : texts[1];
        }

        private static void LoadTable()
        {
            if (_texts != null)
            {
                return;
            }

            _texts = new Dictionary<string, string[]>();
            _languages = new string[0];
            var table = Resources.Load("Localization") as TextAsset;
            if (table == null)
            {
                SFDebug.LogError("Localization table not found");
                return;
            }

            foreach (string line in table.text.Split('\r', '\n'))
            {
                string[] cells = line.Split('\t');
                if (_languages.Length == 0)
                {
                    _languages = cells;
                }
                else if (cells.Length > 1)
                {
                    _texts[cells[0]] = cells;
                }
            }
        }
    }
}
