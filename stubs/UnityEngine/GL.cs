// Stand-in for UnityEngine.GL and Graphics (immediate drawing and blits: calls are accepted, nothing is drawn), Rendering.BlendMode and SkinQuality.
namespace UnityEngine
{
    public static class GL
    {
        public const int LINES = 1;
        public const int TRIANGLE_STRIP = 5;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public enum SkinQuality { Bone4 = 4 }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { One = 1, SrcAlpha = 5 }
}
