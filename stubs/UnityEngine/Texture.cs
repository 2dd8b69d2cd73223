// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Sprite and TextAsset: sizes, pixels and bytes held as values; no image is decoded or drawn.
using System;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5 }

    public enum RenderTextureFormat { DefaultHDR = 9, RHalf = 15 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); }

        private void Resize(int w, int h)
        {
            width = w;
            height = h;
            _pixels = new Color[w * h];
        }

        /// <summary>Coordinates wrap around (Unity's default repeat mode).</summary>
        public Color GetPixel(int x, int y)
        {
            if (_pixels.Length == 0) return Color.clear;
            return _pixels[(y % height + height) % height * width + (x % width + width) % width];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color;
        }

        public void Apply() { }

        /// <summary>A PNG's header gives the new size; pixels are not decoded.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
                Resize(ReadInt(data, 16), ReadInt(data, 20));
            // Any non-empty data gives true in this stub, even if it is not an image, while Unity
            // returns false for data it cannot load.
            return true;
        }

        private static int ReadInt(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format = RenderTextureFormat.DefaultHDR)
        {
            // Every call makes a new texture and ignores depthBuffer and format, while Unity
            // reuses textures from a pool.
            return new RenderTexture { width = width, height = height };
        }

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Sprite : Object
    {
        internal Bounds bounds;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var size = new Vector3(rect.width, rect.height) / pixelsPerUnit;
            var center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y);
            return new Sprite { bounds = new Bounds(center, size), name = texture != null ? texture.name : "" };
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; private set; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public TextAsset(ReadOnlySpan<byte> bytes) { this.bytes = bytes.ToArray(); }
    }
}
