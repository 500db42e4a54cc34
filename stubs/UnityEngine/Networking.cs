// Stand-in for the Unity engine's network calls: UnityEngine.Ping sends a real ICMP echo
// (System.Net.NetworkInformation.Ping) and UnityWebRequest makes a real HTTP call (HttpClient).
// Both start at once and finish in the background; the coroutines poll isDone, as in Unity.
// Unity is not on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>An echo to an address, started on construction; isDone turns true when a reply comes (not on failure, as in Unity).</summary>
    public sealed class Ping
    {
        System.Net.NetworkInformation.Ping m_Ping = new System.Net.NetworkInformation.Ping();
        volatile bool m_Done;
        volatile int m_Time = -1;
        public string ip { get; }
        public Ping(string address)
        {
            ip = address;
            System.Net.NetworkInformation.Ping p = m_Ping;
            Task.Run(async () =>
            {
                try
                {
                    // SendPingAsync also resolves a host name, while Unity's Ping takes an IP
                    // address in dot notation.
                    var reply = await p.SendPingAsync(address, 5000);
                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success) { m_Time = (int)reply.RoundtripTime; m_Done = true; }
                }
                catch (Exception) { }
            });
        }
        public bool isDone => m_Ping != null && m_Done;
        /// <summary>Round trip in milliseconds, -1 until a reply came.</summary>
        public int time => m_Time;
        public void DestroyPing() { m_Ping?.Dispose(); m_Ping = null; }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        byte[] m_Data;
        public byte[] data => m_Data;
        public string text => m_Data == null ? null : new StreamReader(new MemoryStream(m_Data), System.Text.Encoding.UTF8, true).ReadToEnd();
        internal void Received(byte[] body) { m_Data = body; }
    }

    /// <summary>Keeps the response body in memory.</summary>
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override float progress => webRequest.downloadProgress;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        readonly Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        long m_Received, m_Length = -1;
        bool m_Disposed;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>Seconds before the request is aborted; 0 waits as long as it takes.</summary>
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public float downloadProgress => isDone ? 1f : m_Length > 0 ? (float)Interlocked.Read(ref m_Received) / m_Length : 0f;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        /// <summary>Decodes %xx escapes and '+' as a space.</summary>
        public static string UnEscapeURL(string s) => System.Net.WebUtility.UrlDecode(s);


        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(() => Run(op));
            return op;
        }

        async Task Run(UnityWebRequestAsyncOperation op)
        {
            try
            {
                if (timeout > 0) m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                using (var request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    foreach (var h in m_Headers) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (HttpResponseMessage response = await s_Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token))
                    {
                        responseCode = (long)response.StatusCode;
                        lock (m_ResponseHeaders)
                            foreach (var h in System.Linq.Enumerable.Concat(response.Headers, response.Content.Headers)) m_ResponseHeaders[h.Key] = string.Join(", ", h.Value);
                        m_Length = response.Content.Headers.ContentLength ?? -1;
                        var body = new MemoryStream();
                        using (Stream s = await response.Content.ReadAsStreamAsync(m_Cancel.Token))
                        {
                            var chunk = new byte[81920];
                            int n;
                            while ((n = await s.ReadAsync(chunk, 0, chunk.Length, m_Cancel.Token)) > 0) { body.Write(chunk, 0, n); Interlocked.Add(ref m_Received, n); }
                        }
                        downloadHandler?.Received(body.ToArray());
                        if (responseCode >= 400) { error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase; result = Result.ProtocolError; }
                        else result = Result.Success;
                    }
                }
            }
            catch (OperationCanceledException) { error = m_Disposed ? "Request aborted" : "Request timeout"; result = Result.ConnectionError; }
            catch (Exception e) { error = e.GetBaseException().Message; result = Result.ConnectionError; }
            // A connection failure's error here is the .NET exception's message, not Unity's own
            // wording such as "Cannot resolve destination host".
            isDone = true;
            op.Complete();
        }

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            if (!isDone) m_Cancel.Cancel();
        }
    }
}
