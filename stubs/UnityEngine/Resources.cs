// Stand-in for UnityEngine.Resources: Load returns what the host registered under that path, else null.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>The host's registration of an asset, as the Resources folder would hold it.</summary>
        public static void Register(string path, Object asset) { _assets[path] = asset; }

        public static Object Load(string path) { return _assets.TryGetValue(path, out var asset) ? asset : null; }

        public static Object Load(string path, System.Type type) { var asset = Load(path); return type.IsInstanceOfType(asset) ? asset : null; }

        internal static void Reset() { _assets.Clear(); }
    }
}
