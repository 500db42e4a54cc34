// The web platform, the terminal commands and the diagnostics: terminal commands typed,
// the web platform stand-in (stubs/WebPlatform) and the chat stand-in (stubs/OpenAI) run in-process
// on free loopback ports, fences received, edited with the gizmo events and sent back, the sample
// clients pointed at the stand-in by their address settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using BestHTTP.Examples.Websockets;
using RTEditor;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests drive the running player through Player.Run text commands and Player.Until frame
/// loops, and they share singletons such as WebConnection, Global, EditionController and the gizmo
/// system. Each test therefore puts back in a finally block every setting, field and handler it
/// changes, so that later tests start from the same state.
/// </summary>
public class WebTests
{
    /// <summary>
    /// Full type name used as the prefix of the set and click commands aimed at WebConnection
    /// members.
    /// </summary>
    const string Web = "BestHTTP.Examples.Websockets.WebConnection";

    /// <summary>
    /// Keeps the text after the first " = " of the trimmed reply, so a reply "X = 0" gives "0"; the
    /// split count of 2 keeps any later " = " inside the value, and a reply without " = " makes the
    /// index throw.
    /// </summary>
    static string Show(string path) => Player.Run("show " + path).Trim().Split(" = ", 2)[1];

    /// <summary>What the frames run by Until printed.</summary>
    static readonly StringBuilder Printed = new StringBuilder();

    /// <summary>Runs frames until the condition holds (at most 10 s of real time).</summary>
    static void Until(Func<bool> done, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) => Player.Until(done, Printed, line);

    /// <summary>A frame as ws_script hands it on: 16 bytes a point (x, y, z, a fourth float).</summary>
    static void Connected(WebPlatformServer server, Action run) => Connecting(server.Port, () =>
    {
        Until(() => WebConnection.Instance.Connected && server.ClientCount == 1);
        run();
    });

    /// <summary>Runs the lines with the sudo stand-in (stubs/Sudo) first on PATH, taking password.</summary>
    static void WithSudo(string password, Action run)
    {
        // Saved so the finally block can put PATH back unchanged.
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", Path.Combine(Device.Root(), "stubs", "Sudo") + ":" + path);
        // Cleared in the finally block so the password does not reach later tests.
        Environment.SetEnvironmentVariable("SUDO_STANDIN_PASSWORD", password);
        try { run(); }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
            Environment.SetEnvironmentVariable("SUDO_STANDIN_PASSWORD", null);
        }
    }

    /// <summary>A PTCD 120 stream: its marker, then each frame as [BE 4][BE handle id][BE header size][header: timestamp,
    /// frame number, two times, point count][BE data size][26 bytes a point: x, y, z floats ... intensity at 24].</summary>
    static byte[] Ptcd(params Vector3[][] frames)
    {
        var s = new MemoryStream();
        var w = new BinaryWriter(s);
        // BinaryWriter always writes little-endian, so reversing the bytes first puts the int out
        // big-endian; 4 goes out as 00 00 00 04.
        void Be(int v) => w.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(v));
        // The 8-byte marker comes once, before any frame.
        w.Write(Encoding.ASCII.GetBytes("PTCD 120"));
        for (int f = 0; f < frames.Length; f++)
        {
            // The 32 matches the header written next: 8 (ulong) + 4 (uint) + 8 + 8 (two doubles) +
            // 4 (uint) = 32 bytes.
            Be(4); Be(1); Be(32);
            // The frame index offsets the first value and gives the frame number, so the headers
            // of the frames differ.
            w.Write(1700000000UL + (ulong)f); w.Write((uint)f); w.Write(0.0); w.Write(0.1); w.Write((uint)frames[f].Length);
            // 26 bytes a point, so a two-point frame declares 52.
            Be(frames[f].Length * 26);
            foreach (Vector3 p in frames[f])
            {
                // 12 bytes of floats and 12 zero bytes put the intensity at offset 24, then one
                // zero byte makes 26; intensity is 10 * (f + 1), so points of the first frame
                // carry 10 and of the second 20.
                w.Write(p.x); w.Write(p.y); w.Write(p.z); w.Write(new byte[12]); w.Write((byte)(10 * (f + 1))); w.Write((byte)0);
            }
        }
        return s.ToArray();
    }

    /// <summary>
    /// Points are listed in EFPIndex order 1, 0, 2, so a fence built in EFPIndex order has x 0, 4,
    /// 4; lidarId L1 and EFID 7 are fixed and only the user and name vary.
    /// </summary>
    static string Fences(string user, string name) =>
        "{'EF':[{'userId':'" + user + "','lidarId':'L1','EFID':7,'EFIndex':0,'EFName':'" + name + "','_EFPInfo':[" +
        "{'EFPIndex':1,'EFPPX':4,'EFPPY':0,'EFPPZ':0},{'EFPIndex':0,'EFPPX':0,'EFPPY':0,'EFPPZ':0},{'EFPIndex':2,'EFPPX':4,'EFPPY':0,'EFPPZ':3}]}]}";

    /// <summary>Switches WebConnection on (reconnecting at once) to the port as user u1 (the ids come from the stream
    /// address's query, as ws_script hands them on), runs the lines, then switches it off and puts the settings back.</summary>
    static void Connecting(int serverPort, Action run)
    {
        WebConnection web = Player.Get<WebConnection>();
        // Saved with the reconnect delay below so the finally block can restore all three.
        string port = web.Port, stream = ws_script.Instance.port;
        int delay = web.DelayReconnectTime;
        try
        {
            // Flags other tests' box selections and measurements left set would go out on connecting.
            web.EFChanged = web.ACChanged = web.DCChanged = web.BSChanged = false;
            // The address with its lidarId and userId query, the test port and the zero delay are
            // all set before the two switches turn the connection on, so the first attempt already
            // uses them.
            Player.Run("set ws_script.port 8000?lidarId=L1&userId=u1", $"click {Web}.CheckURLInfo false", $"set {Web}.Port {serverPort}",
                $"set {Web}.DelayReconnectTime 0", "click Global.Net_ZalvitixSwitch true", $"click {Web}.EnableWebconnection true");
            run();
        }
        finally
        {
            // Switched off in the reverse order, with two frames so the shutdown is processed
            // before the fields are put back.
            Player.Run($"click {Web}.EnableWebconnection false", "click Global.Net_ZalvitixSwitch false", "frames 2");
            web.Port = port;
            web.DelayReconnectTime = delay;
            ws_script.Instance.port = stream;
        }
    }

    [Fact]
    public void TerminalCommandsSetTheirValuesAndRefuseWrongOnes()
    {
        var ec = Player.Get<EditionController>();
        try
        {
            // The 4 is refused after the 1 is taken; the checks below show the refused value left
            // the 1 in place.
            string output = Player.Run("Set_Complexity 1", "Set_Complexity 4", "Set_AIFunctions 0", "Set_MarketingFunctions 0");
            Assert.Contains("Invalid complexity index", output);
            // AI off shows as false in EditionController and as "0" in SysConfig; one tuple
            // compares all five at once.
            Assert.Equal((1, "1", false, "0", "0"), (ec.CurrentComplexity, SysConfig.Instance.Complexity, ec.UseAI, SysConfig.Instance.UseAI, SysConfig.Instance.UseMarketing));
            // Polled because the file write can land after the command returns; the keys are
            // expected in this order with \n line ends.
            Until(() => File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "SysConfig.txt")).Contains("Complexity:1\nUseMarketing:0\nUseAI:0"));

            output = Player.Run("Set_BBoxWireframeHDR 2.5", "Set_UntrackedBBoxHDR 4", "Set_BBoxWireframeHDR 5.5", "Set_UntrackedBBoxHDR -1");
            // Two of the four values, 5.5 and -1, lie outside 0 to 5; splitting on the message
            // gives one piece more than its count, hence the - 1.
            Assert.Equal(2, output.Split("Invalid value. Must be between 0 and 5.").Length - 1);
            // The refused values leave the accepted 2.5 and 4 in place.
            Assert.Equal((2.5f, 4f), (Global.Instance.BBoxWireframeHDR, Global.Instance.UntrackedBBoxHDR));

            Assert.Contains("Invalid SDKLog value", Player.Run("Admin_RecordSDKLog 2"));
            // The command toggles: this first call switches it on and the next one off.
            Assert.Contains("Enable Get UI Hierarchy True", Player.Run("Admin_GetUIHierarchy"));
            Assert.Contains("Enable Get UI Hierarchy False", Player.Run("Admin_GetUIHierarchy"));
            Assert.Contains(".NET version: ", Player.Run(".net"));
            Player.Run("Set_DoNotResetPose 1");
            Assert.True(LocalDataController.Instance.DoNotResetPose);
        }
        finally { Player.Run("Set_Complexity 3", "Set_AIFunctions 1", "Set_MarketingFunctions 1", "Set_DoNotResetPose 0"); }
    }

    [Fact]
    public void ChatStaysBehindItsPermissionAndTheClientReadsTheServersReply()
    {
        using var server = new ChatServer(0);
        OpenAIClient client = Player.Get<OpenAIClient>();
        string url = client.ChatServerURL;
        client.ChatServerURL = server.Url;
        try
        {
            Assert.Contains("Wrong Password!", Player.Run("Chat_GetPermission guess"));
            Assert.Contains("No permission to use chat with metaview", Player.Run("Chat hello", "frames 5"));
            Assert.Empty(server.Received);

            string reply = null;
            // PostMsg is called directly and answers through the callback in a later frame, hence
            // the Until.
            client.PostMsg("how far is the wall", r => reply = r);
            Until(() => reply != null);
            Assert.Equal("You said: how far is the wall", reply);
            client.ChatServerURL = server.Url.Replace("completions", "nothing");
            reply = null;
            client.PostMsg("again", r => reply = r);
            Until(() => reply != null);
            Assert.StartsWith("Error: HTTP 400", reply);
        }
        finally { client.ChatServerURL = url; }
    }
    [Fact]
    public void FencesComeFromThePlatformForThisUserAndBoxSelectAndPointsGoBack()
    {
        // Nothing listening: not connected, and no success claimed while the attempts fail.
        Connecting(Device.FreePort(IPAddress.Loopback), () =>
        {
            // Cleared first so the check sees only what this attempt prints; the message is
            // matched as the code spells it.
            Printed.Clear();
            Until(() => Printed.ToString().Contains("Conection broken because"));
            Assert.DoesNotContain("Connect zalvitix success", Printed.ToString());
            Assert.False(WebConnection.Instance.Connected);
        });

        using var server = new WebPlatformServer(0);
        ElectronicFenceGenerator efg = Player.Get<ElectronicFenceGenerator>();
        Connected(server, () =>
        {
            // A message for another user is left alone; this user's fences are built, points in EFPIndex order.
            server.Send(Fences("u2", "Other"));
            // The u2 message is stored in ReceivedEFInfo but not built into a fence.
            Until(() => WebConnection.Instance.ReceivedEFInfo.Count == 1 && WebConnection.Instance.ReceivedEFInfo[0].userId == "u2");
            Assert.DoesNotContain(efg.ElectronicFenceSystem, f => f.ElectronicFenceInfo.text == "Other");
            server.Send(Fences("u1", "Gate"));
            Until(() => efg.ElectronicFenceSystem.Count == 1 && efg.ElectronicFenceSystem[0].ElectronicFenceInfo.text == "Gate");
            ElectronicFenceSystem fence = efg.ElectronicFenceSystem[0];
            // x 0, 4, 4 is the EFPIndex order 0, 1, 2 of the message, not the order it lists them
            // in.
            Assert.Equal(new[] { 0f, 4f, 4f }, fence.Points.Select(p => p.transform.position.x));
            Assert.Equal(3, fence.Walls.Count);

            // A box selection (Z + drag), a two-point distance (M + drag from point to point on the
            // performance page) and a point record (nothing in the code sets AC: its flag set here).
            Player.Run("key Home", "drag 100 100 300 200 0 Z", "frames 2");
            Until(() => server.Received.Length == 1);
            Assert.Equal("BS:{\"MDPX\":100,\"MDPY\":100,\"MUPX\":300,\"MUPY\":200}", server.Received[0]);
            Player.Run("click PanelState.OpenFunction Performance", "wait 0.2");
            try
            {
                // The fed points and the drag ends are chosen so the DC message below carries x 1
                // and -2.
                Player.Feed(new[] { new Vector3(0, 1, 0), new Vector3(0, -2, 0) });
                Vector3 a = Camera.main.WorldToScreenPoint(new Vector3(1, 0, 0)), b = Camera.main.WorldToScreenPoint(new Vector3(-2, 0, 0));
                // Invariant formatting keeps a dot as the decimal sign in the screen coordinates
                // whatever the culture.
                Player.Run(FormattableString.Invariant($"drag {a.x} {a.y} {b.x} {b.y} 0 M"), "frames 2");
            }
            finally { Player.Run("click PanelState.OpenFunction Filter", "wait 0.2"); }
            Until(() => server.Received.Length == 2);
            // -?0 accepts negative zero, which float maths can give for these coordinates.
            Assert.Matches("^DC:{\"DCPAPX\":1,\"DCPAPY\":-?0,\"DCPAPZ\":-?0,\"DCPBPX\":-2,\"DCPBPY\":-?0,\"DCPBPZ\":-?0}$", server.Received[1]);
            // Sets one AC coordinate, then raises the flag by hand; the message goes out on the
            // next frames.
            Player.Run($"set {Web}._ACInfo.ACPPX 1.5", $"set {Web}.ACChanged true", "frames 2");
            Until(() => server.Received.Length == 3);
            Assert.StartsWith("AC:{\"ACPPX\":1.5,", server.Received[2]);
        });
        // Connecting has switched the connection off by the time Connected returns.
        Assert.False(WebConnection.Instance.Connected);
    }

    [Fact]
    public void AFenceMovedWithTheGizmoOrRenamedIsSentBack()
    {
        using var server = new WebPlatformServer(0);
        ElectronicFenceGenerator efg = Player.Get<ElectronicFenceGenerator>();
        Global g = Player.Get<Global>();
        // The handlers Global.Start attaches in the Zalvitix edition (the shared scene is the standard one).
        FieldInfo selected = typeof(Global).GetField("ElectronicFenceSelectedObjects", BindingFlags.Instance | BindingFlags.NonPublic);
        // The field is private, so reflection gives it a fresh empty list before the handlers are
        // attached.
        selected.SetValue(g, new List<GameObject>());
        TranslationGizmo gizmo = EditorGizmoSystem.Instance.TranslationGizmo;
        gizmo.GizmoDragStart += g.OnDragStart;
        gizmo.GizmoDragUpdate += g.OnDragUpdate;
        gizmo.GizmoDragEnd += g.OnDragEnd;
        EditorObjectSelection.Instance.SelectionChanged += g.OnChangeSelectObject;
        try
        {
            Connected(server, () =>
            {
                server.Send(Fences("u1", "Gate"));
                Until(() => efg.ElectronicFenceSystem.Count == 1 && efg.ElectronicFenceSystem[0].ElectronicFenceInfo.text == "Gate");
                string output = Player.Run("set ElectronicFenceGenerator.UI_ReNameElectronicFence Nowhere");
                // Renaming is refused while no fence is selected.
                Assert.Contains("Select an E-Fence to edit first", output);
                // Selecting a point of fence 0 makes it the editing fence and fills the name field
                // with its name.
                Player.Run("select Scene/ElectronicFenceGenerator/ElectronicFences/ElectronicFence_0/Points/Point_2");
                Assert.Equal(("0", "Gate"), (Show("ElectronicFenceGenerator.CurrentEditingEFSIndex"), Show("ElectronicFenceGenerator.UI_ReNameElectronicFence")));
                // Moves the point 1.5 along z: point 2 goes from z 3 to 4.5, and wall 1, from
                // point 1 at (4, 0, 0) to point 2, is 4.5 long.
                Player.Run("gizmo 0 0 1.5", "frames 2");
                Until(() => server.Received.Length == 1);
                Assert.Contains("\"EFName\":\"Gate\"", server.Received[0]);
                Assert.Contains("{\"EFPIndex\":2,\"EFPPX\":4,\"EFPPY\":0,\"EFPPZ\":4.5}", server.Received[0]);
                Assert.Equal(4.5f, efg.ElectronicFenceSystem[0].Walls[1].localScale.z, 3);

                // A blank value is refused with a message and sends nothing; the next message is
                // the rename.
                Assert.Contains("E-Fence name can't be empty", Player.Run("set ElectronicFenceGenerator.UI_ReNameElectronicFence  "));
                // A name with a space is taken whole.
                Player.Run("set ElectronicFenceGenerator.UI_ReNameElectronicFence Gate North", "frames 2");
                Until(() => server.Received.Length == 2);
                Assert.StartsWith("{\"EF\":[{", server.Received[1]);
                // The user and lidar ids from the address query and the fence's EFID and index go
                // out with the new name.
                Assert.Contains("\"userId\":\"u1\",\"lidarId\":\"L1\",\"EFID\":7,\"EFIndex\":0,\"EFName\":\"Gate North\"", server.Received[1]);
            });
        }
        finally
        {
            // Deselects, then detaches the handlers so they do not act in other tests.
            Player.Run("select");
            gizmo.GizmoDragStart -= g.OnDragStart;
            gizmo.GizmoDragUpdate -= g.OnDragUpdate;
            gizmo.GizmoDragEnd -= g.OnDragEnd;
            EditorObjectSelection.Instance.SelectionChanged -= g.OnChangeSelectObject;
        }
    }

    [Fact]
    public void DiagnosticChecksTheLidarAndFailsTheChecksThatGetNoReply()
    {
        // A random host from 20 to 249 each run; the silent address is the next one, so it stays
        // at most 250.
        int host = new System.Random().Next(20, 250);
        string ip = "127.0.0." + host, silentIp = "127.0.0." + (host + 1);
        var cd = Player.Get<ConnectionDiagnostic>();
        using var device = new Device("1 0 5 10\n2 0 5 20\n", ip, "--cmd-port 8002");
        new System.Net.NetworkInformation.Ping().Send(ip, 2000);  // the first ping of a run pays for its set-up
        // Same command port as the device, but only started later, for the no-reply case.
        var silent = new TcpListener(IPAddress.Parse(silentIp), 8002);
        FieldInfo flow = typeof(ConnectionDiagnostic).GetField("CurrentDiagnosticFlow", BindingFlags.Instance | BindingFlags.NonPublic);
        // The run counts as finished once the private flow field is null.
        Func<bool> finished = () => flow.GetValue(cd) == null;
        try
        {
            WithSudo("pw1", () =>
            {
                // 70000 is above 65535, the largest port.
                Assert.Contains("Invalid Port Number", Player.Run($"set ConnectionDiagnostic.TargetIP {ip}", "set ConnectionDiagnostic.TargetPort 70000"));
                // Clearing the port (the IP set) only resets the field's colour.
                Assert.DoesNotContain("Invalid Port Number", Player.Run("set ConnectionDiagnostic.TargetPort  "));
                string output = Player.Run($"set ConnectionDiagnostic.TargetPort {device.Port}", "set ConnectionDiagnostic.SudoPW wrong", "click ConnectionDiagnostic.UI_StartDiagnostic");
                Assert.Contains("The sudo password is incorrect", output);
                // The wrong password stops the run before any check, so the first one stays
                // Default.
                Assert.Equal(ConnectionDiagnostic.CheckState.Default, cd.DP_IP.State);

                // The LiDAR sends its UDP data to a multicast group.
                new System.Net.Http.HttpClient().GetStringAsync($"http://{ip}:{device.Port}/command/?set_udp_ports_ip={device.Port},{device.Port},{device.Port},239.1.1.1").Wait();
                Player.Run("set ConnectionDiagnostic.SudoPW pw1", "click ConnectionDiagnostic.UI_StartDiagnostic", "frames 2");
                // First waits for the run to start, then runs frames until the flow ends or 20 s
                // pass.
                Until(() => cd.DP_IP.State != ConnectionDiagnostic.CheckState.Default);
                DateTime end = DateTime.UtcNow.AddSeconds(20);
                while (!finished() && DateTime.UtcNow < end) Player.Run("frames 5");
                var pass = ConnectionDiagnostic.CheckState.Pass;
                Assert.Equal((pass, pass, pass, pass, pass), (cd.DP_IP.State, cd.DP_Dual_IP.State, cd.DP_VLAN.State, cd.DP_SDK_Lib.State, cd.DP_Broadcast.State));
                // The firewall is this machine's own (ufw through sudo): a result, whichever.
                Assert.NotEqual(ConnectionDiagnostic.CheckState.Testing, cd.DP_Firewall.State);

                Player.Run("click ConnectionDiagnostic.ParseLossRates [LidarA] avage_loss_fraction:0.012300 cur_loss_fraction:0.070000");
                // Fractions become percentages with three decimals: 0.0123 gives 1.230% and 0.07
                // gives 7.000%.
                Assert.Equal(("1.230%", "7.000%"), (cd.AvgDropRateValue.text, cd.CurDropRateValue.text));
                Assert.Equal((cd.Color_Caution, cd.Color_Fail), (cd.AvgDropDataBG.color, cd.CurDropDataBG.color));
                Player.Run("click ConnectionDiagnostic.ParseLossRates no figures");
                // Text without the two figures shows N/A in both.
                Assert.Equal(("N/A", "N/A"), (cd.AvgDropRateValue.text, cd.CurDropRateValue.text));
                Player.Run("click ConnectionDiagnostic.UI_OutputDiagnosticLog");
                string log = File.ReadAllText(Path.Combine(Application.dataPath, "DiagnosticLog.txt"));
                Assert.Contains($"Dual_IP diagnostic response: IP={ip} netmask=255.0.0.0", log);

                // A host that takes the commands but never answers: the checks fail, not read an earlier reply.
                silent.Start();
                // Only the address changes; the port, password and multicast setting stay from the
                // run above.
                Player.Run($"set ConnectionDiagnostic.TargetIP {silentIp}", "click ConnectionDiagnostic.UI_StartDiagnostic", "frames 2");
                Until(() => cd.DP_IP.State != ConnectionDiagnostic.CheckState.Default);
                end = DateTime.UtcNow.AddSeconds(20);
                while (cd.DP_VLAN.State <= ConnectionDiagnostic.CheckState.Testing && DateTime.UtcNow < end) Player.Run("frames 5");
                Assert.Equal((ConnectionDiagnostic.CheckState.Fail, ConnectionDiagnostic.CheckState.Fail), (cd.DP_Dual_IP.State, cd.DP_VLAN.State));
            });
        }
        finally
        {
            silent.Stop();
            // Blank values reset the three fields for later tests.
            Player.Run("set ConnectionDiagnostic.SudoPW  ", "set ConnectionDiagnostic.TargetIP  ", "set ConnectionDiagnostic.TargetPort  ");
        }
    }

    [Fact]
    public void SampleClientsUseTheStandInAtTheirAddressAndTheStreamIsReadWhateverItsChunks()
    {
        using var platform = new WebPlatformServer(0);
        using var stream = new WebPlatformServer(0);
        var go = new GameObject("SampleClients");
        try
        {
            var ws = go.AddComponent<wstest>();
            // Private fields are set right after AddComponent, before the frame in which Unity
            // calls Start.
            typeof(wstest).GetField("address", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ws, "ws://127.0.0.1:" + platform.Port);
            var client = go.AddComponent<WebSocketsClient>();
            typeof(WebSocketsClient).GetField("u", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(client, new Uri($"ws://127.0.0.1:{stream.Port}/stream"));
            Printed.Clear();
            Until(() => Printed.ToString().Contains("OnOpen") && stream.ClientCount == 1);
            platform.Send("hello sample");
            Until(() => Printed.ToString().Contains("hello sample"));

            // Two frames sent in 10-byte messages: every read spans message ends.
            stream.SendBinary(Ptcd(new[] { new Vector3(1, 2, 3) }, new[] { new Vector3(4, 5, 6), new Vector3(7, 8, 9) }), 10);
            // 32 bytes = 2 points of 16 bytes, the last frame only: x, y, z and its intensity as
            // floats.
            Until(() => client.Points != null && client.Points.Length == 32);
            float[] p = Enumerable.Range(0, 8).Select(i => BitConverter.ToSingle(client.Points, i * 4)).ToArray();
            // The fourth float of each point is the second frame's intensity, 10 * (1 + 1) = 20.
            Assert.Equal(new float[] { 4, 5, 6, 20, 7, 8, 9, 20 }, p);
        }
        finally { UnityEngine.Object.Destroy(go); }
    }

    [Fact]
    public void MacTerminalKeepsTheSavedPasswordOnlyIfSudoTakesItAndCopiesThePlugins()
    {
        Global g = Player.Get<Global>();
        string before = g.UserPW, target = Player.TempDir("plugins");
        // The plugins are copied from an arm or x64 folder of StreamingAssets, chosen by the
        // process architecture.
        string arch = RuntimeInformation.ProcessArchitecture.ToString().ToLower().Contains("arm") ? "arm" : "x64";
        string source = Path.Combine(Application.streamingAssetsPath, arch);
        Directory.CreateDirectory(source);
        // A one-word file is enough to check the copy by content.
        File.WriteAllText(Path.Combine(source, "libstandin.dylib"), "plugin");
        try
        {
            WithSudo("pw1", () =>
            {
                // A start with a saved password sudo refuses, then one it takes.
                PlayerPrefs.SetString("rootpwd", "wrong");
                new GameObject("MacTerminal").AddComponent<MacTerminal>();
                Player.Run("frames 2");
                // The password sudo refused is not kept: UserPW is empty.
                Assert.Equal("", g.UserPW);
                PlayerPrefs.SetString("rootpwd", "pw1");
                MacTerminal mac = new GameObject("MacTerminal").AddComponent<MacTerminal>();
                Player.Run("frames 2");
                // The password sudo took is kept in Global.
                Assert.Equal("pw1", g.UserPW);

                // Its object is gone after Start, so no button reaches UI_CopyPlugin: called here, into a folder of the test.
                typeof(MacTerminal).GetField("sysDirectory", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mac, target);
                mac.UI_CopyPlugin();
                Assert.Equal("plugin", File.ReadAllText(Path.Combine(target, "libstandin.dylib")));
            });
        }
        finally
        {
            // Removes the saved password and the test plugin folder and puts UserPW back.
            PlayerPrefs.DeleteKey("rootpwd");
            g.UserPW = before;
            Directory.Delete(source, true);
        }
    }

    [Fact]
    public void AdminToolsLogsThePathOfTheClickedWidgetWhileSwitchedOn()
    {
        // The device info title, a 100 x 100 text of the scene's canvas centred on the screen's bottom left corner, is the frontmost widget there.
        try
        {
            // Before the switch, a click at (10, 10) logs no path.
            Assert.DoesNotContain("ShiftCanvas", Player.Run("drag 10 10 10 10"));
            // The command switches logging on, so the same click now logs the widget's scene path.
            Assert.Contains("Scene/ShiftCanvas/DeviceInfoTitle", Player.Run("Admin_GetUIHierarchy", "drag 10 10 10 10"));
            // A click away from the widget logs no ShiftCanvas path.
            Assert.DoesNotContain("ShiftCanvas", Player.Run("drag 900 500 900 500"));
        }
        finally
        {
            // Set directly rather than by the toggling command, since a failed assert can leave
            // the switch either way.
            Player.Get<AdminTools>().EnableGetUIHierarchy = false;
        }
    }
}
