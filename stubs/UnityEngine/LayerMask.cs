// Stand-in for UnityEngine.LayerMask: layer bit mask with a host-extensible layer name table.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        public static Dictionary<string, int> Layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
        };

        private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static int NameToLayer(string layerName) =>
            layerName != null && Layers.TryGetValue(layerName, out int layer) ? layer : -1;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
    }
}
