// Stand-in for UnityEngine.LayerMask: layer bit mask with a host-extensible layer name table.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Unity takes layer names from project settings, but this stub searches only this table.
        /// </summary>
        public static Dictionary<string, int> Layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
        };

        private int _bits;

        public int value { get => _bits; set => _bits = value; }

        public static int NameToLayer(string layerName) =>
            layerName != null && Layers.TryGetValue(layerName, out int layer) ? layer : -1;

        public static implicit operator int(LayerMask mask) => mask._bits;
        public static implicit operator LayerMask(int intVal) => new LayerMask { _bits = intVal };
    }
}
