/*
 * Looks up the name of Unity's Application.systemLanguage in a fixed table of two-letter country
 * codes and falls back to US for any language the table lacks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Common.Source.MultiLanguage
{
    /// <summary>
    /// The country most associated with each system language, for when the location service gives
    /// no country.
    /// </summary>
    public static class SFCountryCodes
    {
        public const string DefaultCountryCode = "US";

        /// <summary>
        /// Keys must equal the SystemLanguage member name exactly, since the default case-sensitive
        /// comparer is used. Several languages share one country, e.g. Basque, Catalan and Spanish
        /// all give ES.
        /// </summary>
        private static readonly Dictionary<string, string> _countryByLanguage = new Dictionary<string, string>
        {
            { "Afrikaans", "ZA" }, { "Arabic", "SA" }, { "Basque", "ES" }, { "Belarusian", "BY" },
            { "Bulgarian", "BG" }, { "Catalan", "ES" }, { "Chinese", "CN" }, { "ChineseSimplified", "CN" },
            { "ChineseTraditional", "TW" }, { "Czech", "CZ" }, { "Danish", "DK" }, { "Dutch", "NL" },
            { "English", "US" }, { "Estonian", "EE" }, { "Faroese", "FO" }, { "Finnish", "FI" },
            { "French", "FR" }, { "German", "DE" }, { "Greek", "GR" }, { "Hebrew", "IL" },
            { "Hungarian", "HU" }, { "Hugarian", "HU" }, { "Icelandic", "IS" }, { "Indonesian", "ID" },
            { "Italian", "IT" }, { "Japanese", "JP" }, { "Korean", "KR" }, { "Latvian", "LV" },
            { "Lithuanian", "LT" }, { "Norwegian", "NO" }, { "Polish", "PL" }, { "Portuguese", "PT" },
            { "Romanian", "RO" }, { "Russian", "RU" }, { "SerboCroatian", "RS" }, { "Slovak", "SK" },
            { "Slovenian", "SI" }, { "Spanish", "ES" }, { "Swedish", "SE" }, { "Thai", "TH" },
            { "Turkish", "TR" }, { "Ukrainian", "UA" }, { "Vietnamese", "VN" },
        };

        /// <summary>
        /// Two-letter ISO 3166 code for Application.systemLanguage; "US" when unknown.
        /// </summary>
        public static string Get2LetterIsoCodeFromSystemLanguage()
        {
            string code;
            // Example: SystemLanguage.German becomes "German" and then "DE".
            // SystemLanguage.Unknown has no key, so TryGetValue fails and the call gives "US".
            return _countryByLanguage.TryGetValue(Application.systemLanguage.ToString(), out code) ? code : DefaultCountryCode;
        }
    }
}
