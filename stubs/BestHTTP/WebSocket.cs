// Stand-in for the Best HTTP asset's WebSocket client, over System.Net.WebSockets.ClientWebSocket.
// Open() connects and receives on a background task; OnOpen/OnMessage/OnBinary/OnClosed/OnError run
// on the main thread (EngineLoop.RunOnMainThread).
// Namespaces: the callers (namespace BestHTTP.Examples.Websockets) write `using BestHTTP.WebSocket;`
// and a plain `WebSocket`. Inside namespace BestHTTP.* a class declared in namespace
// BestHTTP.WebSocket could not be named so (the name finds the namespace first), so the class lives
// in BestHTTP.Examples, which name lookup reaches first, and BestHTTP.WebSocket holds its delegates.
using System;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketOpenDelegate(Examples.WebSocket webSocket);
    public delegate void OnWebSocketMessageDelegate(Examples.WebSocket webSocket, string message);
    public delegate void OnWebSocketBinaryDelegate(Examples.WebSocket webSocket, byte[] data);
    public delegate void OnWebSocketClosedDelegate(Examples.WebSocket webSocket, ushort code, string message);
    public delegate void OnWebSocketErrorDelegate(Examples.WebSocket webSocket, string reason);
    public delegate void OnInternalRequestCreatedDelegate(Examples.WebSocket webSocket, HTTPRequest request);
}

namespace BestHTTP.Examples
{
    using BestHTTP.WebSocket;

    public class WebSocket
    {
        readonly Uri m_Uri;
        ClientWebSocket m_Socket;
        CancellationTokenSource m_Cancel;
        Task m_Sending = Task.CompletedTask;
        volatile bool m_Closing;

        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketMessageDelegate OnMessage;
        public OnWebSocketBinaryDelegate OnBinary;
        public OnWebSocketClosedDelegate OnClosed;
        public OnWebSocketErrorDelegate OnError;
        /// <summary>Called by Open() with the HTTP request of the handshake, e.g. to set its Proxy.</summary>
        public OnInternalRequestCreatedDelegate OnInternalRequestCreated;
        /// <summary>Sends pings while open (the socket's keep-alive).</summary>
        public bool StartPingThread { get; set; }

        public WebSocket(Uri uri) { m_Uri = uri; }

        public void Open()
        {
            if (m_Socket != null) return;
            var socket = new ClientWebSocket();
            var request = new HTTPRequest(m_Uri);
            OnInternalRequestCreated?.Invoke(this, request);
            if (request.Proxy != null) socket.Options.Proxy = new WebProxy(request.Proxy.Address) { Credentials = request.Proxy.Credentials };
            socket.Options.KeepAliveInterval = StartPingThread ? TimeSpan.FromSeconds(10) : TimeSpan.Zero;
            m_Socket = socket;
            m_Cancel = new CancellationTokenSource();
            Task.Run(() => Run(socket, m_Cancel.Token));
        }

        async Task Run(ClientWebSocket socket, CancellationToken cancel)
        {
            try
            {
                await socket.ConnectAsync(m_Uri, cancel);
                Post(() => OnOpen?.Invoke(this));
                var buffer = new byte[64 * 1024];
                var message = new MemoryStream();
                while (true)
                {
                    WebSocketReceiveResult r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        if (socket.State == WebSocketState.CloseReceived)
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        ushort code = (ushort)(socket.CloseStatus ?? WebSocketCloseStatus.Empty);
                        string text = socket.CloseStatusDescription ?? "";
                        Post(() => OnClosed?.Invoke(this, code, text));
                        return;
                    }
                    message.Write(buffer, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    byte[] data = message.ToArray();
                    message.SetLength(0);
                    if (r.MessageType == WebSocketMessageType.Text)
                    {
                        string text = Encoding.UTF8.GetString(data);
                        Post(() => OnMessage?.Invoke(this, text));
                    }
                    else Post(() => OnBinary?.Invoke(this, data));
                }
            }
            catch (Exception e)
            {
                if (m_Closing) Post(() => OnClosed?.Invoke(this, (ushort)WebSocketCloseStatus.NormalClosure, "Closed"));
                else Post(() => OnError?.Invoke(this, e.GetBaseException().Message));
            }
        }

        static void Post(Action a) => EngineLoop.RunOnMainThread(a);

        /// <summary>Sends a text message; messages go out in the order sent. Nothing is sent unless open.</summary>
        public void Send(string message)
        {
            ClientWebSocket socket = m_Socket;
            if (socket == null || socket.State != WebSocketState.Open) return;
            byte[] data = Encoding.UTF8.GetBytes(message);
            m_Sending = m_Sending.ContinueWith(_ => socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, CancellationToken.None)).Unwrap();
        }

        /// <summary>Starts the closing handshake (or stops a connect under way); OnClosed follows.</summary>
        public void Close()
        {
            ClientWebSocket socket = m_Socket;
            if (socket == null || m_Closing) return;
            m_Closing = true;
            if (socket.State == WebSocketState.Open)
                m_Sending = m_Sending.ContinueWith(_ => socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None)).Unwrap();
            else m_Cancel.Cancel();
        }
    }
}
