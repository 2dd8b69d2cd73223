// Stand-in for UnityEngine.Resolution: a screen resolution (size and refresh rate).
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }
}
