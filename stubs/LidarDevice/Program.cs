// Stand-in for the LiDAR device, on loopback only. It holds the state that the set_* commands change
// and builds everything it sends from the frames of a point file given on its command line:
//   dotnet LidarDevice.dll points.txt [--ip 127.0.0.1] [--port 8010] [--web-port 80] [--cmd-port 8002]
//                                     [--udp-port <port>] [--ws PS32|PS32old|PS31|PTCD320] [--cpoints 10|12] [--rate 10]
// Point file: one point a line, "x y z intensity [channel [roi]]" (metres; roi 1 marks a point of the
// ROI); "box x y z width height depth type id [label]",
// "text x y z words...", "alarm level code message..." lines; a blank line ends a frame.
// On --port (HTTP): /command/?get_x and ?set_x=v (the CURL console's commands; get_mode answers
// "mode,previous,status,seconds", get_roi "h,v"), /capture/?type=T&duration=N (a file of that type
// built from N frames, named by content-disposition), and the WebSocket stream on any path: the
// marker "PS32" (or "PS31", or "PTCD" " 320"), then for each frame records of [BE int32 4][BE int32
// handle id][BE int32 header size][header][BE int32 payload size][payload] as ws_script reads them:
// points (type 1, 24-byte items, or packed type-2 cpoints of 10 or 12 bytes with --cpoints), boxes (type
// 3; the label at 148/172 of each box, as the old 236-byte layout has it), text (type 4), alarms (type
// 5); the new 80-byte PS32 header, or the 76-byte one with PS32old, or PS31's (and PTCD320's) 40-byte
// one (points only). On --web-port (HTTP): /cgi-bin/firmware_update.cgi (multipart field "filetobeuploaded"; GET
// tells what was uploaded) and /cgi-bin/index.cgi. On --cmd-port (TCP): one text command a connection
// (get_network, get_i_config ...), answered in one line. To --udp-port (default --port): each frame as
// raw data packets (little-endian, magic 0x176A, type 5, one point a 33-byte block) in the layout the
// SDK stand-in (stubs/LidarSdk) converts. Every request is logged to standard output. The device runs
// until its standard input ends or it is killed.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

static class LidarDevice
{
    class Frame
    {
        public readonly List<float[]> Points = new List<float[]>();
        public readonly List<string[]> Boxes = new List<string[]>(), Texts = new List<string[]>(), Alarms = new List<string[]>();
        public bool Empty => Points.Count + Boxes.Count + Texts.Count + Alarms.Count == 0;
    }

    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly List<Frame> Frames = new List<Frame>();
    static readonly object Gate = new object();
    static readonly Dictionary<string, string> State = new Dictionary<string, string>();
    static readonly SortedSet<int> Faults = new SortedSet<int>();
    static string Ip = "127.0.0.1", Ws = "PS32", Firmware = "none";
    static int Port = 8010, WebPort = 80, CmdPort = 8002, UdpPort = -1, Rate = 10, Reboots, PreviousMode = 2, Captures;
    static int CPoints;
    static long Sent;
    static DateTime Up = DateTime.UtcNow;

    static int Main(string[] args)
    {
        for (int i = 1; i < args.Length; i++)
        {
            string v = i + 1 < args.Length ? args[i + 1] : "";
            switch (args[i])
            {
                case "--ip": Ip = v; i++; break;
                case "--port": Port = int.Parse(v, Inv); i++; break;
                case "--web-port": WebPort = int.Parse(v, Inv); i++; break;
                case "--cmd-port": CmdPort = int.Parse(v, Inv); i++; break;
                case "--udp-port": UdpPort = int.Parse(v, Inv); i++; break;
                case "--ws": Ws = v; i++; break;
                case "--rate": Rate = int.Parse(v, Inv); i++; break;
                case "--cpoints": CPoints = int.Parse(v, Inv); i++; break;
            }
        }
        if (args.Length == 0 || !IPAddress.TryParse(Ip, out IPAddress ip) || !IPAddress.IsLoopback(ip))
        {
            Console.Error.WriteLine("usage: LidarDevice points.txt [--ip <loopback address>] [--port N] [--web-port N] [--cmd-port N] [--udp-port N] [--ws PS32|PS32old|PS31|PTCD320] [--cpoints 10|12] [--rate N]");
            return 2;
        }
        if (UdpPort < 0) UdpPort = Port;
        Load(args[0]);
        Reset();

        Listen(Port, true);
        if (WebPort != Port) Listen(WebPort, false);
        var tcp = new TcpListener(ip, CmdPort);
        tcp.Start();
        new Thread(() => TextCommands(tcp)) { IsBackground = true }.Start();
        new Thread(SendUdp) { IsBackground = true }.Start();
        Console.WriteLine($"LidarDevice ready: http/ws {Ip}:{Port}, web {Ip}:{WebPort}, tcp {Ip}:{CmdPort}, udp to {Ip}:{UdpPort}, {Frames.Count} frames");
        while (Console.In.ReadLine() != null) { }
        return 0;
    }

    static void Log(string line) { lock (Gate) Console.WriteLine(line); }

    /// <summary>The state a start (or reboot) gives; set_* commands change it.</summary>
    static void Reset()
    {
        lock (Gate)
        {
            string[] kept = { "mode", "reflectance_mode", "return_mode", "roi", "udp_ports_ip" };
            var keep = State.Where(p => kept.Contains(p.Key)).ToList();
            State.Clear();
            foreach (var (k, v) in new[] {
                ("mode", "3"), ("reflectance_mode", "1"), ("return_mode", "1"), ("roi", "0,0"), ("enabled", "1"), ("frame_rate", Rate.ToString(Inv)),
                ("sn", "SN-STANDIN-0001"), ("model", "standin"), ("fw_version", "fw-standin 1.0"), ("sw_version", "pcs-standin 1.0"), ("lidar_id", "0"),
                ("udp_ip", Ip), ("udp_ports_ip", $"{UdpPort},{UdpPort},{UdpPort},{Ip}"), ("time_sync_type", "0"), ("force_xyz_pointcloud", "0"),
                ("saved_roi_enable", "0"), ("saved_roi_center_h", "0"), ("saved_roi_center_v", "0"), ("temperature", "40.0"),
                ("detector_temps", "40.0,40.5,41.0,40.2"), ("motor_speeds", "6000,6000"), ("log_snapshot_status", "0"), ("frame_sync_disable", "0") })
                State[k] = v;
            foreach (var p in keep) State[p.Key] = p.Value;
            Up = DateTime.UtcNow;
        }
    }

    static void Load(string path)
    {
        var f = new Frame();
        foreach (string raw in File.ReadAllLines(path).Append(""))
        {
            string line = raw.Trim();
            if (line.StartsWith("#")) continue;
            if (line.Length == 0) { if (!f.Empty) Frames.Add(f); f = new Frame(); continue; }
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            switch (w[0])
            {
                case "box": f.Boxes.Add(w); break;
                case "text": f.Texts.Add(w); break;
                case "alarm": f.Alarms.Add(w); break;
                default: f.Points.Add(w.Take(6).Select(s => float.Parse(s, Inv)).Concat(new float[6]).Take(6).ToArray()); break;
            }
        }
        if (Frames.Count == 0) Frames.Add(new Frame());
    }

    static Frame FrameAt(long n) => Frames[(int)(n % Frames.Count)];

    // ---------------- HTTP ----------------

    static void Listen(int port, bool device)
    {
        var l = new HttpListener();
        l.Prefixes.Add($"http://{Ip}:{port}/");
        try { l.Start(); }
        catch (HttpListenerException e) { Log($"can't listen on {Ip}:{port}: {e.Message}"); if (device) throw; return; }
        new Thread(() => { while (true) { HttpListenerContext c = l.GetContext(); Task.Run(() => Handle(c, device)); } }) { IsBackground = true }.Start();
    }

    static async Task Handle(HttpListenerContext c, bool device)
    {
        string path = c.Request.Url.AbsolutePath, query = Uri.UnescapeDataString(c.Request.Url.Query.TrimStart('?'));
        try
        {
            if (device && c.Request.IsWebSocketRequest) { await Stream(c); return; }
            if (device && path == "/command/") { var (code, text) = Command(query); Reply(c, code, text, "/command/?" + query); }
            else if (device && path == "/capture/") Capture(c, query);
            else if (path == "/cgi-bin/firmware_update.cgi") FirmwareUpdate(c);
            else if (path == "/cgi-bin/index.cgi") Reply(c, 200, "<html><body>LiDAR stand-in, firmware " + Firmware + "</body></html>", path);
            else Reply(c, 404, "not found", path);
        }
        catch (Exception e) when (!(e is OutOfMemoryException)) { Log("error on " + path + ": " + e.GetBaseException().Message); try { c.Response.Abort(); } catch (Exception) { } }
    }

    static void Reply(HttpListenerContext c, int code, string text, string what)
    {
        Log($"{c.Request.HttpMethod} {what} -> {code} {text}");
        byte[] body = Encoding.UTF8.GetBytes(text);
        c.Response.StatusCode = code;
        c.Response.ContentType = "text/plain";
        c.Response.ContentLength64 = body.Length;
        c.Response.OutputStream.Write(body, 0, body.Length);
        c.Response.Close();
    }

    static readonly string[] Commands =
    {
        "get_command", "get_commands", "get_command_line", "get_detector_temps", "get_enabled", "get_error_log", "get_error_log_file",
        "get_error_log_size", "get_fault_status_", "get_frame_rate", "get_fw_version", "get_inner_faults", "get_inner_faults_all_info",
        "get_inner_faults_info", "get_inner_faults_info_network", "get_lidar_id", "get_log_snapshot_status", "get_mode", "get_model",
        "get_mode_status", "get_motor_speeds", "get_multiple_return", "get_pid", "get_reflectance_mode", "get_return_mode", "get_roi",
        "get_saved_roi_enable", "get_saved_roi_center_h", "get_saved_roi_center_v", "get_sn", "get_support", "get_sw_version",
        "get_temperature", "get_time", "get_time_sync_type", "get_udp_ip", "get_udp_ports_ip", "get_uptime", "get_usage",
        "set_clear_inner_fault", "set_clear_inner_faults", "set_frame_sync_disable", "set_force_xyz_pointcloud", "set_heal_faults_external",
        "set_init_faults_info", "set_inner_fault", "set_inner_faults", "set_mode", "set_multiple_return", "set_pause", "set_reboot",
        "set_reflectance_mode", "set_restart", "set_restart2", "set_resume", "set_return_mode", "set_set_faults_external", "set_stop",
        "set_stop_capture", "set_stop_raw_raw_capture", "set_sync_fw_faults", "set_time_sync_check", "set_udp_ports_ip", "set_udp_raw_port",
    };

    /// <summary>One /command/ query ("get_x", "set_x=v"): the status code and the answer.</summary>
    static (int, string) Command(string q)
    {
        int eq = q.IndexOf('=');
        string name = eq < 0 ? q : q.Substring(0, eq), v = eq < 0 ? "" : q.Substring(eq + 1);
        bool isInt = int.TryParse(v, NumberStyles.Integer, Inv, out int n);
        lock (Gate)
        {
            if (name.StartsWith("get_fault_status_"))
                return (200, Faults.Contains(isInt ? n : -1) || int.TryParse(name.Substring(17), out int k) && Faults.Contains(k) ? "1" : "0");
            switch (name)
            {
                case "get_mode":
                case "get_mode_status": return (200, $"{State["mode"]},{PreviousMode},0,0.1");
                case "get_multiple_return": return (200, State["return_mode"]);
                case "get_pid": return (200, Environment.ProcessId.ToString(Inv));
                case "get_time": return (200, DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", Inv) + "," + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                case "get_uptime": return (200, ((int)(DateTime.UtcNow - Up).TotalSeconds).ToString(Inv));
                case "get_command_line": return (200, "pcs --lidar-ip " + Ip + " --udp-ip " + State["udp_ip"] + " --udp-port " + UdpPort);
                case "get_usage":
                case "get_command":
                case "get_commands": return (200, string.Join("\n", Commands));
                case "get_support": return (200, $"sn={State["sn"]} model={State["model"]} fw={State["fw_version"]} sw={State["sw_version"]} mode={State["mode"]} faults={Faults.Count} reboots={Reboots}");
                case "get_error_log": return (200, Faults.Count == 0 ? "no errors" : string.Join("\n", Faults.Select(f => "error: fault " + f)));
                case "get_error_log_file": return (200, "error.log: " + Faults.Count + " lines");
                case "get_error_log_size": return (200, $"0,0,{Faults.Count}");
                case "get_inner_faults":
                case "get_inner_faults_all_info":
                case "get_inner_faults_info":
                case "get_inner_faults_info_network": return (200, Faults.Count == 0 ? "none" : string.Join(",", Faults));
                case "set_mode":
                    if (!isInt || n < 1 || n > 7) return (400, "invalid mode " + v);
                    PreviousMode = int.Parse(State["mode"], Inv);
                    State["mode"] = v;
                    return (200, "OK");
                case "set_reflectance_mode":
                    if (!isInt || n < 1 || n > 2) return (400, "invalid reflectance mode " + v);
                    State["reflectance_mode"] = v;
                    return (200, "OK");
                case "set_return_mode":
                case "set_multiple_return":
                    if (!isInt || n < 1 || n > 3) return (400, "invalid return mode " + v);
                    State["return_mode"] = v;
                    return (200, "OK");
                case "set_roi":
                    string[] hv = v.Split(',');
                    if (hv.Length != 2 || !float.TryParse(hv[0], NumberStyles.Float, Inv, out float h) || !float.TryParse(hv[1], NumberStyles.Float, Inv, out float vv))
                        return (400, "invalid roi " + v);
                    State["roi"] = h.ToString(Inv) + "," + vv.ToString(Inv);
                    return (200, "OK");
                case "set_reboot":
                    // A reboot here only counts itself and resets the state at once. Mode,
                    // reflectance mode, return mode, ROI and UDP ports survive it. Open WebSocket
                    // streams, the UDP sender and the listeners carry on, and the answer comes
                    // straight away. A device that really restarts stops sending and drops its
                    // connections while it restarts.
                    Reboots++;
                    Reset();
                    return (200, "rebooting");
                case "set_pause":
                case "set_stop": State["enabled"] = "0"; return (200, "OK");
                case "set_resume":
                case "set_restart":
                case "set_restart2": State["enabled"] = "1"; return (200, "OK");
                case "set_inner_fault":
                case "set_set_faults_external":
                    if (!isInt) return (400, "invalid fault " + v);
                    Faults.Add(n);
                    return (200, "OK");
                case "set_clear_inner_fault":
                case "set_heal_faults_external":
                    if (!isInt) return (400, "invalid fault " + v);
                    Faults.Remove(n);
                    return (200, "OK");
                case "set_inner_faults": for (int i = 0; i < 16; i++) Faults.Add(i); return (200, "OK");
                case "set_clear_inner_faults": Faults.Clear(); return (200, "OK");
                case "set_init_faults_info":
                case "set_sync_fw_faults": return (200, "OK");
                case "set_udp_ports_ip":
                    string[] p = v.Split(',');
                    if (p.Length != 4 || !IPAddress.TryParse(p[3], out _)) return (400, "invalid ports/ip " + v);
                    State["udp_ports_ip"] = v;
                    State["udp_ip"] = p[3];
                    return (200, "OK");
            }
            if (name.StartsWith("get_") && State.TryGetValue(name.Substring(4), out string value)) return (200, value);
            if (name.StartsWith("set_") && Commands.Contains(name)) { State[name.Substring(4)] = v.Length == 0 ? "1" : v; return (200, "OK"); }
            return (404, "unknown command " + name);
        }
    }

    static void FirmwareUpdate(HttpListenerContext c)
    {
        if (c.Request.HttpMethod != "POST") { Reply(c, 200, "firmware: " + Firmware, c.Request.Url.AbsolutePath); return; }
        byte[] body;
        using (var ms = new MemoryStream()) { c.Request.InputStream.CopyTo(ms); body = ms.ToArray(); }
        string type = c.Request.ContentType ?? "";
        int b = type.IndexOf("boundary=", StringComparison.Ordinal);
        string boundary = b < 0 ? null : "--" + type.Substring(b + 9).Trim('"');
        // Each part: boundary line, headers, blank line, content, CRLF before the next boundary.
        string text = Encoding.Latin1.GetString(body);
        foreach (string part in boundary == null ? new string[0] : text.Split(boundary))
        {
            int end = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if (end < 0 || !part.Contains("name=\"filetobeuploaded\"") && !part.Contains("name=filetobeuploaded")) continue;
            string head = part.Substring(0, end);
            int fn = head.IndexOf("filename=", StringComparison.Ordinal);
            string name = fn < 0 ? "" : head.Substring(fn + 9).Split(';', '\r')[0].Trim('"');
            int length = part.Length - end - 4 - (part.EndsWith("\r\n") ? 2 : 0);
            // The upload is only recorded by file name and byte count for index.cgi and GET to
            // show. Nothing is checked or installed, and get_fw_version keeps its fixed value. A
            // real device would flash the uploaded firmware.
            Firmware = $"{name} ({length} bytes)";
            Reply(c, 200, "upload OK: " + Firmware, "/cgi-bin/firmware_update.cgi");
            return;
        }
        Reply(c, 400, "no field filetobeuploaded", "/cgi-bin/firmware_update.cgi");
    }

    // ---------------- captures ----------------

    static void Capture(HttpListenerContext c, string query)
    {
        var q = query.Split('&').Select(s => s.Split('=')).Where(s => s.Length == 2).ToDictionary(s => s[0], s => s[1]);
        q.TryGetValue("type", out string type);
        if (!q.TryGetValue("duration", out string d) || !int.TryParse(d, out int n) || n < 1) { Reply(c, 400, "invalid duration", "/capture/?" + query); return; }
        long first = Interlocked.Read(ref Sent);
        List<Frame> frames = Enumerable.Range(0, Math.Min(n, 1000)).Select(i => FrameAt(first + i)).ToList();
        byte[] file;
        switch (type)
        {
            case "pcd": file = Pcd(frames, false); break;
            case "pcd_binary": file = Pcd(frames, true); break;
            case "csv":
                var csv = new StringBuilder("x,y,z,intensity,frame_id\n");
                for (int i = 0; i < frames.Count; i++)
                    foreach (float[] p in frames[i].Points) csv.Append(string.Format(Inv, "{0},{1},{2},{3},{4}\n", p[0], p[1], p[2], p[3], first + i + 1));
                file = Encoding.ASCII.GetBytes(csv.ToString());
                break;
            case "beltarix_pc":
            case "beltarix_raw_raw": file = frames.SelectMany((f, i) => RawPackets(f, first + i)).SelectMany(x => x).ToArray(); break;
            case "beltarix_raw":
                // The unit is MiB: frames follow one another until n MiB are written.
                var raw = new MemoryStream();
                for (long i = first; raw.Length < n * 1048576L && Frames.Any(f => f.Points.Count > 0); i++)
                    foreach (byte[] p in RawPackets(FrameAt(i), i)) raw.Write(p);
                file = raw.ToArray();
                break;
            case "beltarix_pc_xyz": file = frames.SelectMany((f, i) => XyzPackets(f, first + i)).SelectMany(x => x).ToArray(); break;
            case "png": file = Png(frames[0]); break;
            case "bag": file = Bag(frames, first); break;
            case "yaml": lock (Gate) file = Encoding.UTF8.GetBytes(string.Join("\n", State.OrderBy(p => p.Key).Select(p => p.Key + ": \"" + p.Value + "\"")) + "\n"); break;
            default: Reply(c, 400, "unsupported type " + type, "/capture/?" + query); return;
        }
        string ext = type == "pcd_binary" ? "pcd" : type;
        Log($"GET /capture/?{query} -> 200 {file.Length} bytes");
        c.Response.StatusCode = 200;
        c.Response.ContentType = "application/octet-stream";
        c.Response.AddHeader("Content-Disposition", $"attachment; filename=\"capture_{Interlocked.Increment(ref Captures)}.{ext}\"");
        c.Response.ContentLength64 = file.Length;
        for (int at = 0; at < file.Length; at += 16384)
        {
            c.Response.OutputStream.Write(file, at, Math.Min(16384, file.Length - at));
            c.Response.OutputStream.Flush();
        }
        c.Response.Close();
    }

    static byte[] Pcd(List<Frame> frames, bool binary)
    {
        List<float[]> pts = frames.SelectMany(f => f.Points).ToList();
        var s = new MemoryStream();
        byte[] head = Encoding.ASCII.GetBytes("# .PCD v0.7 - Point Cloud Data file format\nVERSION 0.7\nFIELDS x y z intensity\nSIZE 4 4 4 4\nTYPE F F F F\nCOUNT 1 1 1 1\n"
            + $"WIDTH {pts.Count}\nHEIGHT 1\nVIEWPOINT 0 0 0 1 0 0 0\nPOINTS {pts.Count}\nDATA {(binary ? "binary" : "ascii")}\n");
        s.Write(head);
        foreach (float[] p in pts)
        {
            if (!binary) { s.Write(Encoding.ASCII.GetBytes(string.Format(Inv, "{0} {1} {2} {3}\n", p[0], p[1], p[2], p[3]))); continue; }
            byte[] r = new byte[16];
            for (int k = 0; k < 4; k++) BinaryPrimitives.WriteSingleLittleEndian(r.AsSpan(4 * k), p[k]);
            s.Write(r);
        }
        return s.ToArray();
    }

    /// <summary>A grey range image (64 x 32, one pixel per 2.8125 by 2.8125 degrees): each point's intensity at its angles.</summary>
    static byte[] Png(Frame f)
    {
        const int w = 64, h = 32;
        byte[] rows = new byte[(w + 1) * h];
        foreach (float[] p in f.Points)
        {
            var (_, hAngle, vAngle) = Polar(p);
            int col = (int)((hAngle * 180 / Math.PI + 90) / 180 * w), row = (int)((45 - vAngle * 180 / Math.PI) / 90 * h);
            if (col >= 0 && col < w && row >= 0 && row < h) rows[row * (w + 1) + 1 + col] = (byte)Math.Clamp(p[3], 1, 255);
        }
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(rows);
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        byte[] ihdr = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(ihdr, w);
        BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), h);
        ihdr[8] = 8;
        Chunk(png, "IHDR", ihdr);
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        byte[] b = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
        s.Write(b);
        byte[] td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        s.Write(td);
        uint crc = 0xFFFFFFFF;
        foreach (byte x in td)
        {
            crc ^= x;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        BinaryPrimitives.WriteUInt32BigEndian(b, ~crc);
        s.Write(b);
    }

    /// <summary>A ROS bag (v2.0): one uncompressed chunk of sensor_msgs/PointCloud2 messages on /points (x y z intensity floats), then its index.</summary>
    static byte[] Bag(List<Frame> frames, long first)
    {
        const string type = "sensor_msgs/PointCloud2";
        var s = new MemoryStream();
        s.Write(Encoding.ASCII.GetBytes("#ROSBAG V2.0\n"));
        long headerAt = s.Position;
        byte[] connHead = Fields(("op", new byte[] { 7 }), ("conn", I32(0)), ("topic", Encoding.ASCII.GetBytes("/points")));
        byte[] connData = Fields(("topic", Encoding.ASCII.GetBytes("/points")), ("type", Encoding.ASCII.GetBytes(type)),
            ("md5sum", Encoding.ASCII.GetBytes("1158d486dd51d683ce2f1be655c3c181")), ("message_definition", Encoding.ASCII.GetBytes("std_msgs/Header header\nuint32 height\nuint32 width\nPointField[] fields\nbool is_bigendian\nuint32 point_step\nuint32 row_step\nuint8[] data\nbool is_dense\n")));
        var chunk = new MemoryStream();
        Record(chunk, connHead, connData);
        var offsets = new List<(ulong time, int at)>();
        ulong start = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        for (int i = 0; i < frames.Count; i++)
        {
            ulong time = start + (ulong)i / 10 | (ulong)(i % 10 * 100000000) << 32;
            offsets.Add((time, (int)chunk.Length));
            Record(chunk, Fields(("op", new byte[] { 2 }), ("conn", I32(0)), ("time", U64(time))), PointCloud2(frames[i], (uint)(first + i + 1), time));
        }
        // The bag header record is padded to 4096 bytes so it can be rewritten in place.
        Record(s, Fields(("op", new byte[] { 3 }), ("index_pos", U64(0)), ("conn_count", I32(1)), ("chunk_count", I32(1))), new byte[4096 - 4 - 69 - 4]);
        long chunkAt = s.Position;
        Record(s, Fields(("op", new byte[] { 5 }), ("compression", Encoding.ASCII.GetBytes("none")), ("size", I32((int)chunk.Length))), chunk.ToArray());
        Record(s, Fields(("op", new byte[] { 4 }), ("ver", I32(1)), ("conn", I32(0)), ("count", I32(offsets.Count))),
            offsets.SelectMany(o => U64(o.time).Concat(I32(o.at))).ToArray());
        long indexAt = s.Position;
        Record(s, connHead, connData);
        Record(s, Fields(("op", new byte[] { 6 }), ("ver", I32(1)), ("chunk_pos", U64((ulong)chunkAt)), ("start_time", U64(offsets.Count > 0 ? offsets[0].time : 0)),
            ("end_time", U64(offsets.Count > 0 ? offsets[^1].time : 0)), ("count", I32(1))), I32(0).Concat(I32(offsets.Count)).ToArray());
        s.Position = headerAt;
        Record(s, Fields(("op", new byte[] { 3 }), ("index_pos", U64((ulong)indexAt)), ("conn_count", I32(1)), ("chunk_count", I32(1))), new byte[4096 - 4 - 69 - 4]);
        return s.ToArray();
    }

    static byte[] PointCloud2(Frame f, uint seq, ulong time)
    {
        var m = new MemoryStream();
        void U(uint v) => m.Write(I32((int)v));
        void S(string v) { U((uint)v.Length); m.Write(Encoding.ASCII.GetBytes(v)); }
        U(seq); U((uint)time); U((uint)(time >> 32)); S("lidar");
        U(1); U((uint)f.Points.Count);
        U(4);
        string[] names = { "x", "y", "z", "intensity" };
        for (int k = 0; k < 4; k++) { S(names[k]); U((uint)(4 * k)); m.WriteByte(7); U(1); }
        m.WriteByte(0); U(16); U((uint)(16 * f.Points.Count));
        U((uint)(16 * f.Points.Count));
        foreach (float[] p in f.Points) for (int k = 0; k < 4; k++) { byte[] b = new byte[4]; BinaryPrimitives.WriteSingleLittleEndian(b, p[k]); m.Write(b); }
        m.WriteByte(1);
        return m.ToArray();
    }

    static byte[] I32(int v) { byte[] b = new byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); return b; }
    static byte[] U64(ulong v) { byte[] b = new byte[8]; BinaryPrimitives.WriteUInt64LittleEndian(b, v); return b; }
    static byte[] Fields(params (string name, byte[] value)[] fields) =>
        fields.SelectMany(f => I32(f.name.Length + 1 + f.value.Length).Concat(Encoding.ASCII.GetBytes(f.name + "=")).Concat(f.value)).ToArray();
    static void Record(Stream s, byte[] header, byte[] data) { s.Write(I32(header.Length)); s.Write(header); s.Write(I32(data.Length)); s.Write(data); }

    // ---------------- packets ----------------

    /// <summary>Distance (m) and the angles (rad) of a point: x = r sin v, y = r cos v sin h, z = r cos v cos h.</summary>
    static (double r, double h, double v) Polar(float[] p)
    {
        double r = Math.Sqrt(p[0] * p[0] + p[1] * p[1] + p[2] * p[2]);
        return (r, Math.Atan2(p[1], p[2]), r == 0 ? 0 : Math.Asin(p[0] / r));
    }

    /// <summary>The frame's points as raw data packets (54-byte header, type 5, 33-byte blocks with the point in beam 0).</summary>
    static IEnumerable<byte[]> RawPackets(Frame f, long idx)
    {
        bool reflectance;
        lock (Gate) reflectance = State["reflectance_mode"] == "2";
        double ts = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000.0;
        const int per = 1000, item = 33;
        for (int sub = 0, at = 0; at < f.Points.Count || sub == 0; sub++, at += per)
        {
            int n = Math.Min(per, f.Points.Count - at);
            byte[] b = new byte[54 + n * item];
            Header(b, 5, n, item, ts, idx, sub);
            BinaryPrimitives.WriteUInt16LittleEndian(b.AsSpan(48), (ushort)(reflectance ? 2 : 0));
            for (int i = 0; i < n; i++)
            {
                float[] p = f.Points[at + i];
                var (r, h, v) = Polar(p);
                Span<byte> o = b.AsSpan(54 + i * item, item);
                BinaryPrimitives.WriteInt16LittleEndian(o, (short)Math.Clamp(Math.Round(h / Math.PI * 32768), -32768, 32767));
                BinaryPrimitives.WriteInt16LittleEndian(o.Slice(2), (short)Math.Clamp(Math.Round(v / Math.PI * 32768), -32768, 32767));
                BinaryPrimitives.WriteUInt16LittleEndian(o.Slice(6), (ushort)(at + i));
                uint distance = (uint)Math.Clamp(Math.Round(r * 200), 1, 0x1FFFF);
                BinaryPrimitives.WriteUInt32LittleEndian(o.Slice(17), distance | (uint)Math.Clamp(p[3], 0, 255) << 17);
            }
            yield return b;
            if (n <= 0) yield break;
        }
    }

    /// <summary>The frame's points as xyz packets (70-byte header, type 6, 40-byte points), as the SDK stand-in converts them.</summary>
    static IEnumerable<byte[]> XyzPackets(Frame f, long idx)
    {
        double ts = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000.0;
        const int per = 1000, item = 40;
        for (int sub = 0, at = 0; at < f.Points.Count; sub++, at += per)
        {
            int n = Math.Min(per, f.Points.Count - at);
            byte[] b = new byte[70 + n * item];
            Header(b, 6, n, item, ts, idx, sub);
            b[2] = 2;
            for (int i = 0; i < n; i++)
            {
                float[] p = f.Points[at + i];
                Span<byte> o = b.AsSpan(70 + i * item, item);
                for (int k = 0; k < 3; k++) BinaryPrimitives.WriteSingleLittleEndian(o.Slice(4 * k), p[k]);
                BinaryPrimitives.WriteSingleLittleEndian(o.Slice(12), (float)Polar(p).r);
                BinaryPrimitives.WriteUInt16LittleEndian(o.Slice(24), (ushort)p[3]);
                BinaryPrimitives.WriteUInt16LittleEndian(o.Slice(32), (ushort)p[3]);
            }
            yield return b;
        }
    }

    static void Header(byte[] b, byte type, int count, int itemSize, double ts, long idx, int sub)
    {
        BinaryPrimitives.WriteUInt16LittleEndian(b, 0x176A);
        b[2] = 1;
        BinaryPrimitives.WriteUInt32LittleEndian(b.AsSpan(10), (uint)b.Length);
        BinaryPrimitives.WriteDoubleLittleEndian(b.AsSpan(16), ts);
        BinaryPrimitives.WriteUInt64LittleEndian(b.AsSpan(26), (ulong)idx);
        BinaryPrimitives.WriteUInt16LittleEndian(b.AsSpan(34), (ushort)sub);
        b[38] = type;
        b[39] = (byte)count; b[40] = (byte)(count >> 8); b[41] = (byte)(count >> 16);
        BinaryPrimitives.WriteUInt16LittleEndian(b.AsSpan(42), (ushort)itemSize);
    }

    static void SendUdp()
    {
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Parse(Ip), 0));
        var to = new IPEndPoint(IPAddress.Parse(Ip), UdpPort);
        for (long n = 0; ; n++)
        {
            Thread.Sleep(1000 / Math.Max(1, Rate));
            bool on;
            lock (Gate) on = State["enabled"] == "1";
            if (!on) continue;
            foreach (byte[] p in RawPackets(FrameAt(n), n + 1))
                try { udp.Send(p, p.Length, to); } catch (SocketException) { }
        }
    }

    // ---------------- WebSocket stream ----------------

    static async Task Stream(HttpListenerContext c)
    {
        WebSocket ws = (await c.AcceptWebSocketAsync(null)).WebSocket;
        Log($"WebSocket {c.Request.Url.AbsolutePath} opened ({Ws})");
        var done = new CancellationTokenSource();
        _ = Task.Run(async () =>
        {
            var buf = new byte[1024];
            try { while ((await ws.ReceiveAsync(buf, done.Token)).MessageType != WebSocketMessageType.Close) { } }
            catch (Exception) { }
            done.Cancel();
        });
        try
        {
            await ws.SendAsync(Encoding.ASCII.GetBytes(Ws == "PTCD320" ? "PTCD 320" : Ws == "PS31" ? "PS31" : "PS32"), WebSocketMessageType.Binary, true, done.Token);
            while (!done.IsCancellationRequested)
            {
                bool on;
                lock (Gate) on = State["enabled"] == "1";
                long n = Interlocked.Increment(ref Sent);
                if (on)
                    foreach (byte[] r in Records(FrameAt(n - 1), n))
                        await ws.SendAsync(r, WebSocketMessageType.Binary, true, done.Token);
                await Task.Delay(1000 / Math.Max(1, Rate), done.Token);
            }
        }
        catch (Exception) { }
        Log("WebSocket closed");
        try { await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); } catch (Exception) { }
    }

    /// <summary>The stream records of one frame: points (or cpoints), boxes, text, alarms; PS31 has points only.</summary>
    static IEnumerable<byte[]> Records(Frame f, long idx)
    {
        double ts = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000.0;
        if (Ws == "PS31" || Ws == "PTCD320")
        {
            byte[] h = new byte[40];
            BinaryPrimitives.WriteUInt64LittleEndian(h, (ulong)idx);
            BinaryPrimitives.WriteDoubleLittleEndian(h.AsSpan(12), ts);
            BinaryPrimitives.WriteDoubleLittleEndian(h.AsSpan(20), ts);
            BinaryPrimitives.WriteUInt32LittleEndian(h.AsSpan(28), (uint)f.Points.Count);
            yield return Record(h, Items(f.Points, 24, PointItem));
            yield break;
        }
        if (f.Points.Count > 0)
            yield return CFrame(idx, ts, CPoints > 0 ? 2 : 1, 0, f.Points.Count, CPoints > 0 ? Items(f.Points, CPoints, CPointItem) : Items(f.Points, 24, PointItem));
        if (f.Boxes.Count > 0)
            yield return CFrame(idx, ts, 3, 0, f.Boxes.Count, Items(f.Boxes, Ws == "PS32old" ? 236 : 310, BoxItem));
        if (f.Texts.Count > 0)
            yield return CFrame(idx, ts, 4, 1, f.Texts.Count, Items(f.Texts, 128, TextItem));
        if (f.Alarms.Count > 0)
            yield return CFrame(idx, ts, 5, 0, f.Alarms.Count, Items(f.Alarms, 296, AlarmItem));
    }

    static byte[] Items<T>(List<T> items, int size, Action<T, Span<byte>> write)
    {
        byte[] b = new byte[items.Count * size];
        for (int i = 0; i < items.Count; i++) write(items[i], b.AsSpan(i * size, size));
        return b;
    }

    /// <summary>The cframe header (PS32: 80 bytes, new layout; PS32old: 76 bytes) and its payload as one record.</summary>
    static byte[] CFrame(long idx, double ts, int type, int topic, int count, byte[] payload)
    {
        bool old = Ws == "PS32old";
        byte[] h = new byte[old ? 76 : 80];
        int o = old ? 0 : 2;
        h[0] = 1;
        if (!old) BinaryPrimitives.WriteUInt16LittleEndian(h.AsSpan(2), 80);
        BinaryPrimitives.WriteUInt64LittleEndian(h.AsSpan(24 + o), (ulong)idx);
        BinaryPrimitives.WriteDoubleLittleEndian(h.AsSpan(36 + o), ts);
        BinaryPrimitives.WriteDoubleLittleEndian(h.AsSpan(44 + o), ts);
        BinaryPrimitives.WriteInt32LittleEndian(h.AsSpan(52 + o), type);
        BinaryPrimitives.WriteUInt32LittleEndian(h.AsSpan(56 + o), (uint)topic);
        BinaryPrimitives.WriteUInt32LittleEndian(h.AsSpan(60 + o), (uint)count);
        if (!old) BinaryPrimitives.WriteUInt32LittleEndian(h.AsSpan(72), (uint)(count == 0 ? 0 : payload.Length / count));
        return Record(h, payload);
    }

    static byte[] Record(byte[] header, byte[] payload)
    {
        byte[] r = new byte[16 + header.Length + payload.Length];
        BinaryPrimitives.WriteInt32BigEndian(r, 4);
        BinaryPrimitives.WriteInt32BigEndian(r.AsSpan(8), header.Length);
        header.CopyTo(r, 12);
        BinaryPrimitives.WriteInt32BigEndian(r.AsSpan(12 + header.Length), payload.Length);
        payload.CopyTo(r, 16 + header.Length);
        return r;
    }

    /// <summary>A 24-byte point: x, y, z, radius (floats), the intensity at byte 18, the ROI flag (0x8) at byte 20.</summary>
    static void PointItem(float[] p, Span<byte> o)
    {
        for (int k = 0; k < 3; k++) BinaryPrimitives.WriteSingleLittleEndian(o.Slice(4 * k), p[k]);
        BinaryPrimitives.WriteSingleLittleEndian(o.Slice(12), (float)Polar(p).r);
        o[18] = (byte)Math.Clamp(p[3], 0, 255);
        o[20] = (byte)(p[5] != 0 ? 8 : 0);
    }

    /// <summary>
    /// A packed point of 10 or 12 bytes: radius (cm, 16 bits), h (13 bits) and v (12 bits) in 180/8192
    /// degree units; in byte 8 the channel (bits 1-2) and the ROI flag (0x10); the intensity in byte 9
    /// (10 bytes) or as u16 at 10 (12 bytes).
    /// </summary>
    static void CPointItem(float[] p, Span<byte> o)
    {
        var (r, h, v) = Polar(p);
        const double unit = Math.PI / 8192;
        ulong word = (ulong)Math.Clamp(Math.Round(r * 100), 0, 65535)
            | ((ulong)(long)Math.Round(h / unit) & 8191) << 16
            | ((ulong)(long)Math.Round(v / unit) & 4095) << 29;
        BinaryPrimitives.WriteUInt64LittleEndian(o, word & 0x1FFFFFFFFFF);
        o[8] |= (byte)(((int)p[4] & 3) << 1 | (p[5] != 0 ? 0x10 : 0));
        if (o.Length == 10) o[9] = (byte)Math.Clamp(p[3], 0, 255);
        else BinaryPrimitives.WriteUInt16LittleEndian(o.Slice(10), (ushort)Math.Clamp(p[3], 0, 65535));
    }

    static float F(string[] w, int i) => i < w.Length ? float.Parse(w[i], Inv) : 0;

    /// <summary>box x y z width height depth type id [label]: the box fields at 0-103, its label at 148 (position) and 172 (64 bytes of text).</summary>
    static void BoxItem(string[] w, Span<byte> o)
    {
        for (int k = 0; k < 6; k++) BinaryPrimitives.WriteSingleLittleEndian(o.Slice(4 * k), F(w, k + 1));
        BinaryPrimitives.WriteSingleLittleEndian(o.Slice(24), 1);
        BinaryPrimitives.WriteInt32LittleEndian(o.Slice(60), (int)F(w, 7));
        BinaryPrimitives.WriteInt32LittleEndian(o.Slice(64), (int)F(w, 8));
        BinaryPrimitives.WriteSingleLittleEndian(o.Slice(88), 1);
        if (w.Length <= 9) return;
        for (int k = 0; k < 3; k++) BinaryPrimitives.WriteSingleLittleEndian(o.Slice(148 + 4 * k), F(w, k + 1));
        BinaryPrimitives.WriteSingleLittleEndian(o.Slice(160), 1);
        byte[] label = Encoding.UTF8.GetBytes(string.Join(" ", w.Skip(9)));
        label.AsSpan(0, Math.Min(63, label.Length)).CopyTo(o.Slice(172));
    }

    /// <summary>text x y z words: position and alpha in the first 60 bytes, the words from byte 60.</summary>
    static void TextItem(string[] w, Span<byte> o)
    {
        for (int k = 0; k < 3; k++) BinaryPrimitives.WriteSingleLittleEndian(o.Slice(4 * k), F(w, k + 1));
        BinaryPrimitives.WriteSingleLittleEndian(o.Slice(12), 1);
        byte[] t = Encoding.UTF8.GetBytes(string.Join(" ", w.Skip(4)));
        t.AsSpan(0, Math.Min(63, t.Length)).CopyTo(o.Slice(60));
    }

    /// <summary>alarm level code message: level and code, 256 bytes of message, the source id.</summary>
    static void AlarmItem(string[] w, Span<byte> o)
    {
        BinaryPrimitives.WriteInt32LittleEndian(o, (int)F(w, 1));
        BinaryPrimitives.WriteInt32LittleEndian(o.Slice(4), (int)F(w, 2));
        byte[] t = Encoding.UTF8.GetBytes(string.Join(" ", w.Skip(3)));
        t.AsSpan(0, Math.Min(255, t.Length)).CopyTo(o.Slice(8));
    }

    // ---------------- TCP text commands ----------------

    static void TextCommands(TcpListener tcp)
    {
        while (true)
        {
            TcpClient client = tcp.AcceptTcpClient();
            Task.Run(() =>
            {
                using (client)
                using (var s = client.GetStream())
                using (var reader = new StreamReader(s))
                using (var writer = new StreamWriter(s) { AutoFlush = true, NewLine = "\n" })
                {
                    client.ReceiveTimeout = 2000;
                    string cmd = "";
                    try { cmd = reader.ReadLine()?.Trim() ?? ""; } catch (IOException) { }
                    string answer = cmd == "get_network" ? $"IP={Ip} netmask=255.0.0.0 gateway={Ip}"
                        : cmd.StartsWith("get_i_config") && cmd.EndsWith("vlan") ? "vlan = 0"
                        : cmd == "get_sn" ? State["sn"] : "unknown command: " + cmd;
                    Log($"TCP {cmd} -> {answer}");
                    try { writer.WriteLine(answer); } catch (IOException) { }
                }
            });
        }
    }
}
