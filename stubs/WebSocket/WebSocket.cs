// Stand-in for the small coroutine WebSocket client in the global namespace that ws_script uses
// (Connect() as a coroutine, Recv() polled each frame), over System.Net.WebSockets.ClientWebSocket.
// A background task receives messages into a queue; Recv() hands out the next one, or null when none
// is queued. `error` is set when the connect fails or the connection ends.
// Not to be confused with the Best HTTP client (BestHTTP.Examples.WebSocket): callers in the global
// namespace find this one first.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

public class WebSocket
{
    readonly Uri m_Url;
    readonly ConcurrentQueue<byte[]> m_Messages = new ConcurrentQueue<byte[]>();
    readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
    ClientWebSocket m_Socket;
    volatile string m_Error;

    public WebSocket(Uri url) { m_Url = url; }

    /// <summary>Null while connected (or connecting); otherwise why the connection failed or ended.</summary>
    public string error => m_Error;

    /// <summary>A coroutine that ends when the connection is open or has failed (error set).</summary>
    public IEnumerator Connect()
    {
        m_Socket = new ClientWebSocket();
        Task connecting = m_Socket.ConnectAsync(m_Url, m_Cancel.Token);
        while (!connecting.IsCompleted) yield return null;
        if (connecting.IsFaulted || connecting.IsCanceled)
        {
            m_Error = connecting.Exception?.GetBaseException().Message ?? "Connection cancelled";
            yield break;
        }
        Task.Run(Receive);
    }

    async Task Receive()
    {
        var buffer = new byte[256 * 1024];
        var message = new MemoryStream();
        try
        {
            while (true)
            {
                WebSocketReceiveResult r = await m_Socket.ReceiveAsync(new ArraySegment<byte>(buffer), m_Cancel.Token);
                if (r.MessageType == WebSocketMessageType.Close)
                {
                    if (m_Error == null) m_Error = "Connection closed by the server" + (string.IsNullOrEmpty(m_Socket.CloseStatusDescription) ? "" : ": " + m_Socket.CloseStatusDescription);
                    await m_Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    return;
                }
                message.Write(buffer, 0, r.Count);
                if (!r.EndOfMessage) continue;
                m_Messages.Enqueue(message.ToArray());
                message.SetLength(0);
            }
        }
        catch (Exception e)
        {
            if (m_Error == null) m_Error = e.GetBaseException().Message;
        }
    }

    public byte[] Recv() => m_Messages.TryDequeue(out byte[] m) ? m : null;

    public void Close()
    {
        if (m_Error == null) m_Error = "Closed";
        ClientWebSocket socket = m_Socket;
        if (socket != null && socket.State == WebSocketState.Open)
            socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None)
                  .ContinueWith(_ => m_Cancel.Cancel());
        else m_Cancel.Cancel();
    }
}
