// Stand-in for an OpenAI-style chat-completions server (POST /v1/chat/completions), the one
// OpenAIClient posts to, on loopback only. It keeps the content of each request's last user
// message (Received) and answers in the chat-completions form, its reply being that message read
// back ("You said: ..."). A body that is not such a request gets 400.
// Used in-process by the tests (new ChatServer(0): a free port), or as a tiny program:
//   dotnet run --file stubs/OpenAI/ChatServer.cs -- [port]
#nullable disable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

public class ChatServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly List<string> received = new List<string>();
    public int Port { get; }
    public string Url => "http://127.0.0.1:" + Port + "/v1/chat/completions";

    public ChatServer(int port)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Port = port;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(Loop);
    }

    /// <summary>The user messages received so far, in order.</summary>
    public string[] Received { get { lock (received) return received.ToArray(); } }

    async Task Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            Answer(context);
        }
    }

    void Answer(HttpListenerContext context)
    {
        int status = 200;
        string body;
        try
        {
            string text = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/v1/chat/completions") throw new InvalidDataException("no such endpoint");
            JsonArray messages = JsonNode.Parse(text)["messages"].AsArray();
            string content = messages.Last(m => (string)m["role"] == "user")["content"].GetValue<string>();
            lock (received) received.Add(content);
            var answer = new JsonObject
            {
                ["object"] = "chat.completion",
                ["choices"] = new JsonArray(new JsonObject
                {
                    ["index"] = 0,
                    ["message"] = new JsonObject { ["role"] = "assistant", ["content"] = "You said: " + content },
                    ["finish_reason"] = "stop",
                }),
            };
            body = answer.ToJsonString();
        }
        catch (Exception e)
        {
            status = 400;
            body = new JsonObject { ["error"] = new JsonObject { ["message"] = e.Message } }.ToJsonString();
        }
        byte[] data = Encoding.UTF8.GetBytes(body);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
    }

    public void Dispose() => listener.Close();

    public static void Main(string[] args)
    {
        var server = new ChatServer(args.Length > 0 ? int.Parse(args[0]) : 8090);
        Console.WriteLine("chat stand-in on " + server.Url);
        Thread.Sleep(Timeout.Infinite);
    }
}
