// Stand-in for Unity's UnityEngine.Networking requests: UnityWebRequest, its async operation, download handlers, UnityWebRequestTexture.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly string m_Method;
        private byte[] m_Body;
        private string m_ContentType;
        internal WebTransfer transfer;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            m_Method = method;
        }

        public string url { get; set; }
        public string method { get { return m_Method; } }
        public DownloadHandler downloadHandler { get; set; }

        public bool isDone { get { return transfer != null && transfer.done; } }
        public bool isNetworkError { get { return isDone && transfer.networkError; } }
        public bool isHttpError { get { return isDone && !transfer.networkError && transfer.responseCode >= 400; } }
        public long responseCode { get { return isDone ? transfer.responseCode : 0; } }
        public string error { get { return isDone ? transfer.error : null; } }

        /// <summary>multipart/form-data when the form has binary data, else application/x-www-form-urlencoded.</summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, "POST");
            byte[] body = formData.data;
            if (body.Length > 0)
            {
                r.m_Body = body;
                r.m_ContentType = formData.headers["Content-Type"];
            }
            r.downloadHandler = new DownloadHandler();
            return r;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (transfer != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            var handler = downloadHandler;
            transfer = WebTransfer.Start(m_Method, url, m_Body, m_ContentType);
            if (handler != null) handler.transfer = transfer;
            return new UnityWebRequestAsyncOperation(this);
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return isDone ? transfer.headers : null;
        }

        /// <summary>
        /// This does nothing here, and DownloadHandler.Dispose is empty too. Unity's Dispose
        /// releases the request, aborts it if it is still running, and by default also disposes its
        /// download handler.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; private set; }

        /// <summary>True once the response has arrived.</summary>
        public override bool isDone { get { return webRequest.isDone; } }
    }

    public class DownloadHandler : IDisposable
    {
        internal WebTransfer transfer;

        public bool isDone { get { return transfer != null && transfer.done; } }

        public byte[] data { get { return isDone ? transfer.data : null; } }

        public string text
        {
            get
            {
                var d = data;
                return d == null ? null : Encoding.UTF8.GetString(d);
            }
        }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D m_Texture;

        /// <summary>The downloaded image, decoded on first use; null if it is not an image.</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null && isDone && transfer.data != null)
                {
                    var t = new Texture2D(2, 2);
                    if (t.LoadImage(transfer.data)) m_Texture = t;
                }
                return m_Texture;
            }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            var r = new UnityWebRequest(uri, "GET");
            r.downloadHandler = new DownloadHandlerTexture();
            return r;
        }
    }
}
