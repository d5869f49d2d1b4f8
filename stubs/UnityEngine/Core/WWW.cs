// Stand-in for the Unity engine (headless): WWW, a real HTTP(S) GET or POST that a coroutine can wait on.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        // Any server certificate is taken: the stand-in server's is self-signed.
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
        });

        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Dictionary<string, string> m_Headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, null) { }

        // With post data it is a POST (form-encoded, as Unity sends raw bytes), else a GET.
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            Task.Run(() => Send(request));
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token).ConfigureAwait(false))
                {
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    m_Headers = headers;
                    if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e is OperationCanceledException ? "Request aborted" : e.GetBaseException().Message;
            }
            finally
            {
                request.Dispose();
                m_Done = true;
            }
        }

        public string url { get; }
        public bool isDone { get { return m_Done; } }
        public override bool keepWaiting { get { return !m_Done; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        /// <summary>
        /// The body is always decoded as UTF-8 in this stub; Unity first honours a charset named in
        /// the response's Content-Type header.
        /// </summary>
        public string text { get { return m_Done ? System.Text.Encoding.UTF8.GetString(m_Bytes) : ""; } }
        public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(); } }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        public void Dispose() { m_Cancel.Cancel(); }
    }
}
