// Stand-in for the Best HTTP asset's request API: HTTPRequest, HTTPResponse, HTTPMethods, HTTPManager,
// HTTPProxy and the multipart form, over System.Net.Http.HttpClient. Send() really sends the request;
// the finished callback (response null when no answer came) and streamed fragments run on the main
// thread (EngineLoop.RunOnMainThread).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// Requests keep their headers, form and callbacks until Send hands Run to the thread pool,
    /// which uses the shared client or, when a proxy is set, a client made and disposed for that
    /// one request. Only Get and Post exist in this stub, while the asset's HTTPMethods also has
    /// Head, Put, Delete and others.
    /// </summary>
    public enum HTTPMethods { Get, Post }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate bool OnStreamingDataDelegate(HTTPRequest request, HTTPResponse response, byte[] dataFragment, int dataFragmentLength);

    public static class HTTPManager
    {
        /// <summary>The proxy new requests use.</summary>
        public static HTTPProxy Proxy { get; set; }
    }

    public class HTTPProxy
    {
        public Uri Address { get; }
        public NetworkCredential Credentials { get; }
        /// <summary>
        /// isTransparent is ignored in this stub; the asset keeps it to choose how requests pass
        /// through the proxy.
        /// </summary>
        public HTTPProxy(Uri address, NetworkCredential credentials, bool isTransparent) { Address = address; Credentials = credentials; }
        internal WebProxy ToWebProxy() => new WebProxy(Address) { Credentials = Credentials };
    }

    public class HTTPRequest
    {
        static readonly HttpClient s_Client = NewClient(null);
        readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();
        Forms.HTTPMultiPartForm m_Form;

        public Uri Uri { get; }
        public HTTPMethods MethodType { get; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPProxy Proxy { get; set; } = HTTPManager.Proxy;
        /// <summary>When set, the body is handed over in fragments as it arrives instead of in Response.Data.</summary>
        public event OnStreamingDataDelegate OnStreamingData;

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback) { Uri = uri; MethodType = methodType; Callback = callback; }

        public void AddHeader(string name, string value) => m_Headers.Add(new KeyValuePair<string, string>(name, value));
        public void SetForm(Forms.HTTPMultiPartForm form) => m_Form = form;

        static HttpClient NewClient(HTTPProxy proxy) =>
            new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(20), UseProxy = proxy != null, Proxy = proxy?.ToWebProxy() })
            { Timeout = TimeSpan.FromSeconds(60) };

        /// <summary>
        /// Send returns nothing here, while the asset's Send returns the request itself so that
        /// calls can be chained.
        /// </summary>
        public void Send() => Task.Run(Run);

        async Task Run()
        {
            HTTPResponse response = null;
            HttpClient client = Proxy == null ? s_Client : NewClient(Proxy);
            OnStreamingDataDelegate streaming = OnStreamingData;
            try
            {
                using (var message = new HttpRequestMessage(MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Uri))
                {
                    foreach (var h in m_Headers) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    if (m_Form != null) message.Content = m_Form.ToContent();
                    using (HttpResponseMessage answer = await client.SendAsync(message, streaming != null ? HttpCompletionOption.ResponseHeadersRead : HttpCompletionOption.ResponseContentRead))
                    {
                        var r = new HTTPResponse(answer);
                        if (streaming == null) r.Data = await answer.Content.ReadAsByteArrayAsync();
                        else
                        {
                            using (var body = await answer.Content.ReadAsStreamAsync())
                            {
                                var buffer = new byte[64 * 1024];
                                int n;
                                while ((n = await body.ReadAsync(buffer, 0, buffer.Length)) > 0)
                                {
                                    // A buffer from the pool, as the asset hands over: longer than the n bytes of data in it.
                                    byte[] fragment = new byte[buffer.Length];
                                    int length = n;
                                    Buffer.BlockCopy(buffer, 0, fragment, 0, n);
                                    // The bool the handler returns is ignored here, and every
                                    // fragment is a fresh array; in the asset, returning true lets
                                    // it take the fragment back into its pool.
                                    EngineLoop.RunOnMainThread(() => streaming(this, r, fragment, length));
                                }
                            }
                        }
                        response = r;
                    }
                }
            }
            catch (Exception) { response = null; }
            finally { if (client != s_Client) client.Dispose(); }
            OnRequestFinishedDelegate callback = Callback;
            if (callback != null) EngineLoop.RunOnMainThread(() => callback(this, response));
        }
    }

    public class HTTPResponse
    {
        public int StatusCode { get; }
        public string Message { get; }
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        /// <summary>Header names in lower case, each with its values.</summary>
        public Dictionary<string, List<string>> Headers { get; } = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        public byte[] Data { get; internal set; }
        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);

        internal HTTPResponse(HttpResponseMessage answer)
        {
            StatusCode = (int)answer.StatusCode;
            Message = answer.ReasonPhrase;
            foreach (var h in answer.Headers) AddHeader(h.Key, h.Value);
            foreach (var h in answer.Content.Headers) AddHeader(h.Key, h.Value);
        }
        void AddHeader(string name, IEnumerable<string> values)
        {
            name = name.ToLowerInvariant();
            if (!Headers.TryGetValue(name, out List<string> list)) Headers[name] = list = new List<string>();
            list.AddRange(values);
        }
    }
}

namespace BestHTTP.Forms
{
    /// <summary>A multipart/form-data body.</summary>
    public class HTTPMultiPartForm
    {
        readonly List<(string Field, byte[] Content, string FileName, string MimeType)> m_Parts = new List<(string, byte[], string, string)>();

        public void AddBinaryData(string fieldName, byte[] content, string fileName, string mimeType) => m_Parts.Add((fieldName, content, fileName, mimeType));

        internal HttpContent ToContent()
        {
            var form = new MultipartFormDataContent();
            foreach (var p in m_Parts)
            {
                var part = new ByteArrayContent(p.Content);
                if (!string.IsNullOrEmpty(p.MimeType)) part.Headers.ContentType = new MediaTypeHeaderValue(p.MimeType);
                if (string.IsNullOrEmpty(p.FileName)) form.Add(part, p.Field);
                else form.Add(part, p.Field, p.FileName);
            }
            return form;
        }
    }
}
