// Stand-in for Unity's WWW: a GET (or file:// read) that finishes on its own, so `while (!www.isDone) {}` ends.
using System;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly WebTransfer m_Transfer;

        public WWW(string url)
        {
            this.url = url;
            m_Transfer = WebTransfer.Start("GET", url, null, null);
        }

        public string url { get; private set; }

        public bool isDone { get { return m_Transfer.done; } }

        public override bool keepWaiting { get { return !isDone; } }

        public string text
        {
            get { return isDone && m_Transfer.data != null ? Encoding.UTF8.GetString(m_Transfer.data) : string.Empty; }
        }

        /// <summary>A new texture on each call, as in Unity; null until done or if the data is not an image.</summary>
        public Texture2D texture
        {
            get
            {
                if (!isDone || m_Transfer.data == null) return null;
                var t = new Texture2D(2, 2);
                return t.LoadImage(m_Transfer.data) ? t : null;
            }
        }

        /// <summary>Null, or the failure of a finished transfer (an HTTP error status too).</summary>
        public string error { get { return isDone ? m_Transfer.error : null; } }

        public void Dispose() { }
    }
}
