// Stand-in for Unity's Canvas, CanvasRenderer and TextAsset.
using System.Text;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        private float m_Alpha = 1f;

        public void SetAlpha(float alpha) { m_Alpha = alpha; }
        public float GetAlpha() { return m_Alpha; }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty); }

        /// <summary>For Resources.Load: the asset made from a file's bytes.</summary>
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text
        {
            get
            {
                // Skips a UTF-8 byte-order mark, as Unity does.
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes { get { return m_Bytes; } }
    }
}
