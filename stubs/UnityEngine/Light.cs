// Stand-in for UnityEngine.Light and LensFlare: they hold their settings; nothing is lit.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public class LensFlare : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
