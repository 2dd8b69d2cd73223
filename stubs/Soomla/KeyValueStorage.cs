// Stand-in for Soomla.KeyValueStorage: string values kept in PlayerPrefs (under a "soomla." prefix), so they persist.
using UnityEngine;

namespace Soomla
{
    public static class KeyValueStorage
    {
        private const string Prefix = "soomla.";

        /// <summary>The stored value, or null when the key is absent.</summary>
        public static string GetValue(string key) { return PlayerPrefs.GetString(Prefix + key, null); }

        public static void SetValue(string key, string val)
        {
            if (val == null) DeleteKeyValue(key);
            else PlayerPrefs.SetString(Prefix + key, val);
        }

        public static void DeleteKeyValue(string key) { PlayerPrefs.DeleteKey(Prefix + key); }
    }
}
