// Stand-in for Unity's textures: Texture, Texture2D (RGBA32 pixels, bottom row first), RenderTexture, TextureFormat, Sprite.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;
        // RGBA, 4 bytes a pixel, rows from the bottom up as Unity stores them.
        internal byte[] pixels = new byte[0];

        public virtual int width { get { return m_Width; } set { throw new NotSupportedException("Texture.width cannot be set"); } }
        public virtual int height { get { return m_Height; } set { throw new NotSupportedException("Texture.height cannot be set"); } }

        internal void Allocate(int w, int h)
        {
            m_Width = w;
            m_Height = h;
            pixels = new byte[w * h * 4];
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        public TextureFormat format { get; internal set; }

        public void Apply() { }

        public void Compress(bool highQuality) { }

        /// <summary>Copies a rect of RenderTexture.active into this texture at (destX, destY); parts outside either are skipped.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            if (src == null) return;
            int sx0 = (int)source.x, sy0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                int sy = sy0 + y, dy = destY + y;
                if (sy < 0 || sy >= src.m_Height || dy < 0 || dy >= m_Height) continue;
                for (int x = 0; x < w; x++)
                {
                    int sx = sx0 + x, dx = destX + x;
                    if (sx < 0 || sx >= src.m_Width || dx < 0 || dx >= m_Width) continue;
                    Buffer.BlockCopy(src.pixels, (sy * src.m_Width + sx) * 4, pixels, (dy * m_Width + dx) * 4, 4);
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.depth = depth;
            Allocate(width, height);
        }

        public int depth { get; set; }
        public int antiAliasing { get; set; } = 1;

        /// <summary>The render target ReadPixels reads from (null: the screen).</summary>
        public static RenderTexture active { get; set; }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        /// <summary>pivot is given relative to the rect (0..1) and kept in pixels, as Unity does.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
        }
    }
}
