// Stand-in for Unity's UnityEngine.ImageConversion: PNG/JPG encoding and LoadImage on Texture2D (StbImageSharp / StbImageWriteSharp).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var ms = new MemoryStream();
            // As Unity: an RGB24 texture is written as RGB, without its (unused) alpha.
            bool rgb = tex.format == TextureFormat.RGB24;
            byte[] data = Flip(tex.pixels, tex.width, tex.height);
            new StbImageWriteSharp.ImageWriter().WritePng(rgb ? data.Where((b, i) => i % 4 != 3).ToArray() : data, tex.width, tex.height,
                rgb ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        public static byte[] EncodeToJPG(this Texture2D tex, int quality = 75)
        {
            var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(Flip(tex.pixels, tex.width, tex.height), tex.width, tex.height,
                StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }

        /// <summary>Replaces the texture's size and pixels with the PNG/JPG image; false (texture unchanged) if it cannot be read.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try
            {
                img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (img == null || img.Data == null) return false;
            tex.m_Width = img.Width;
            tex.m_Height = img.Height;
            tex.pixels = Flip(img.Data, img.Width, img.Height);
            tex.format = TextureFormat.RGBA32;
            return true;
        }

        // Image files list rows from the top, Unity textures from the bottom.
        private static byte[] Flip(byte[] src, int w, int h)
        {
            var dst = new byte[w * h * 4];
            int row = w * 4;
            for (int y = 0; y < h; y++)
                Buffer.BlockCopy(src, y * row, dst, (h - 1 - y) * row, row);
            return dst;
        }
    }
}
