// Stand-in for the web platform server that WebConnection (and the wstest sample) talk to over a
// WebSocket (ws://Ip:Port), on loopback only. It keeps every text message a client sends (Received:
// the EF, AC, DC and BS messages). It sends text messages to the connected clients (Send), as the
// platform pushes the fences it holds (Greeting lines go to each client as it connects), and binary
// data in messages of a given size (SendBinary: a point stream, as WebSocketsClient reads on /stream).
// Used in-process by the tests (new WebPlatformServer(0): a free port), or as a tiny program:
//   dotnet run --file stubs/WebPlatform/WebPlatformServer.cs -- [port] [file]
// which prints each message received ("received: ..."), sends each line of file to a client when it
// connects, and each line typed on its standard input to all clients.
#nullable disable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ws = System.Net.WebSockets.WebSocket;

public class WebPlatformServer : IDisposable
{
    readonly TcpListener listener;
    readonly List<Ws> clients = new List<Ws>();
    readonly List<string> received = new List<string>();
    public int Port { get; }
    /// <summary>Text messages sent to each client right after it connects.</summary>
    public List<string> Greeting = new List<string>();
    /// <summary>Called (on a worker thread) with each text message received.</summary>
    public Action<string> OnReceived;

    public WebPlatformServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Task.Run(AcceptLoop);
    }

    /// <summary>The text messages received so far, in order.</summary>
    public string[] Received { get { lock (received) return received.ToArray(); } }

    public int ClientCount { get { lock (clients) return clients.Count(c => c.State == WebSocketState.Open); } }

    /// <summary>Sends a text message to every connected client.</summary>
    public void Send(string text)
    {
        Ws[] open;
        lock (clients) open = clients.Where(c => c.State == WebSocketState.Open).ToArray();
        foreach (Ws c in open) SendTo(c, text);
    }

    /// <summary>Sends binary data to every connected client as messages of at most chunk bytes (a stream of frames, as on /stream).</summary>
    public void SendBinary(byte[] data, int chunk)
    {
        Ws[] open;
        lock (clients) open = clients.Where(c => c.State == WebSocketState.Open).ToArray();
        foreach (Ws c in open)
            for (int i = 0; i < data.Length; i += chunk)
                lock (c) c.SendAsync(new ArraySegment<byte>(data, i, Math.Min(chunk, data.Length - i)), WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
    }

    static void SendTo(Ws socket, string text)
    {
        lock (socket) socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
    }

    async Task AcceptLoop()
    {
        while (true)
        {
            TcpClient tcp;
            try { tcp = await listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Serve(tcp));
        }
    }

    async Task Serve(TcpClient tcp)
    {
        try
        {
            NetworkStream stream = tcp.GetStream();
            // The opening handshake (RFC 6455): answer the HTTP upgrade with the key's accept value.
            var head = new StringBuilder();
            int b;
            while (!head.ToString().EndsWith("\r\n\r\n") && (b = stream.ReadByte()) != -1) head.Append((char)b);
            string key = head.ToString().Split("\r\n").Select(l => l.Split(':', 2)).Where(p => p.Length == 2 && p[0].Trim().Equals("Sec-WebSocket-Key", StringComparison.OrdinalIgnoreCase)).Select(p => p[1].Trim()).FirstOrDefault();
            if (key == null) { tcp.Close(); return; }
            string accept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            await stream.WriteAsync(reply, 0, reply.Length);
            Ws socket = Ws.CreateFromStream(stream, new WebSocketCreationOptions { IsServer = true });
            lock (clients) clients.Add(socket);
            foreach (string line in Greeting.ToArray()) SendTo(socket, line);

            var buffer = new byte[64 * 1024];
            var message = new MemoryStream();
            while (true)
            {
                WebSocketReceiveResult r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (r.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    break;
                }
                message.Write(buffer, 0, r.Count);
                if (!r.EndOfMessage) continue;
                if (r.MessageType == WebSocketMessageType.Text)
                {
                    string text = Encoding.UTF8.GetString(message.ToArray());
                    lock (received) received.Add(text);
                    OnReceived?.Invoke(text);
                }
                message.SetLength(0);
            }
        }
        catch (Exception) { }
        finally { tcp.Close(); }
    }

    public void Dispose()
    {
        listener.Stop();
        lock (clients) foreach (Ws c in clients) c.Abort();
    }

    public static void Main(string[] args)
    {
        var server = new WebPlatformServer(args.Length > 0 ? int.Parse(args[0]) : 8080);
        if (args.Length > 1) server.Greeting.AddRange(File.ReadAllLines(args[1]).Where(l => l.Trim().Length > 0));
        server.OnReceived = text => Console.WriteLine("received: " + text);
        Console.WriteLine("web platform stand-in on ws://127.0.0.1:" + server.Port);
        string line;
        while ((line = Console.ReadLine()) != null)
            if (line.Trim().Length > 0) server.Send(line);
        // Without input (started in the background) it serves until stopped.
        Thread.Sleep(Timeout.Infinite);
    }
}
