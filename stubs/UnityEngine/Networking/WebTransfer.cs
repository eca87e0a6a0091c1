// Stand-in plumbing for Unity's web requests: one real HTTP(S) or file:// transfer on a thread-pool task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class WebTransfer
    {
        // One client for all requests; it accepts any server certificate (the replacement server's is self-signed).
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => true
        });

        private volatile bool m_Done;
        internal long responseCode;
        internal byte[] data;
        internal string error;
        internal bool networkError;
        internal Dictionary<string, string> headers;

        /// <summary>True once the response (or the failure) has arrived; the fields above are set before.</summary>
        internal bool done { get { return m_Done; } }

        internal static WebTransfer Start(string method, string url, byte[] body, string contentType)
        {
            var t = new WebTransfer();
            Interlocked.Increment(ref EngineHost.pendingRequests);
            Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                        t.ReadFile(url.Substring("file://".Length));
                    else
                        await t.Send(method, url, body, contentType);
                }
                catch (Exception e)
                {
                    t.networkError = true;
                    t.responseCode = 0;
                    t.error = e.GetBaseException().Message;
                }
                finally
                {
                    t.m_Done = true;
                    Interlocked.Decrement(ref EngineHost.pendingRequests);
                }
            });
            return t;
        }

        private void ReadFile(string path)
        {
            data = File.ReadAllBytes(path);
            headers = new Dictionary<string, string>();
            responseCode = 200;
        }

        private async Task Send(string method, string url, byte[] body, string contentType)
        {
            var req = new HttpRequestMessage(new HttpMethod(method), url);
            if (body != null)
            {
                req.Content = new ByteArrayContent(body);
                if (contentType != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            using (var resp = await Http.SendAsync(req))
            {
                data = await resp.Content.ReadAsByteArrayAsync();
                var h = new Dictionary<string, string>();
                foreach (var kv in resp.Headers) h[kv.Key] = string.Join(", ", kv.Value);
                foreach (var kv in resp.Content.Headers) h[kv.Key] = string.Join(", ", kv.Value);
                headers = h;
                responseCode = (long)resp.StatusCode;
                if (responseCode >= 400)
                    error = "HTTP/" + resp.Version + " " + responseCode + " " + resp.ReasonPhrase;
            }
        }
    }
}
