// The LiDAR stand-in (stubs/LidarDevice, built with the solution) run as a process for a test, on
// free ports of a loopback address: HTTP, WebSocket and UDP on Port, text commands on CmdPort.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

public sealed class Device : IDisposable
{
    readonly Process p;
    public readonly int Port, CmdPort;
    public readonly StringBuilder Log = new StringBuilder();
    readonly string ip;

    /// <summary>Frames from points (see stubs/LidarDevice/Program.cs); args are more of its options
    /// (a --cmd-port given there replaces the free one).</summary>
    public Device(string points, string ip = "127.0.0.1", params string[] args)
    {
        this.ip = ip;
        Port = FreePort(IPAddress.Parse(ip));
        CmdPort = FreePort(IPAddress.Parse(ip));
        string file = Path.Combine(Player.TempDir("device"), "points.txt");
        File.WriteAllText(file, points);
        string config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
        string dll = Path.Combine(Root(), "stubs", "LidarDevice", "bin", config, "net10.0", "LidarDevice.dll");
        string cmd = args.Any(a => a.StartsWith("--cmd-port")) ? "" : $"--cmd-port {CmdPort} ";
        var start = new ProcessStartInfo("dotnet", $"\"{dll}\" \"{file}\" --ip {ip} --port {Port} --web-port {Port} {cmd}" + string.Join(" ", args))
        { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        p = Process.Start(start);
        var ready = new ManualResetEventSlim();
        p.OutputDataReceived += (s, e) => { lock (Log) Log.AppendLine(e.Data); if (e.Data?.StartsWith("LidarDevice ready") == true) ready.Set(); };
        p.BeginOutputReadLine();
        Assert.True(ready.Wait(20000), "the LiDAR stand-in did not start");
    }

    /// <summary>The device's answer to a /command/ query (its state, as the program left it).</summary>
    public string Get(string query) => new HttpClient().GetStringAsync($"http://{ip}:{Port}/command/?{query}").Result;

    public string Text { get { lock (Log) return Log.ToString(); } }

    public void Dispose()
    {
        try { p.StandardInput.Close(); if (!p.WaitForExit(3000)) p.Kill(); } catch (Exception) { }
        p.Dispose();
    }

    public static int FreePort(IPAddress address)
    {
        var l = new TcpListener(address, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>The checkout's root folder (where Zalvitix.sln is).</summary>
    public static string Root()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Zalvitix.sln"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        return dir;
    }
}
