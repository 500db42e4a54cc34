// Live data from a LiDAR: the LiDAR stand-in (stubs/LidarDevice) runs as a process on
// loopback ports; the player's lines point the program at it, and the results are read back from
// the view, the files written, the device's own state and the log.
using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Michsky.UI.Shift;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LiveTests
{
    /// <summary>One frame: four points, a car box with its label, a text and an alarm.</summary>
    const string Frame = "1 2 10 100\n-1 0.5 20 200\n0 0 5 50\n0.5 -1 8 150\nbox 1 2 10 2 1.5 4.5 2 7 car 7\ntext 1 1 12 hello lidar\nalarm 2 42 overheat\n";

    static PointsMeshInstance View => Player.Get<PointCloud>().CurrentFramePMI;

    /// <summary>Points the program at the device (net switch off, net type, LiDAR port, switch on) and lets frames come; then undoes it.</summary>
    static string Connect(Device d, bool ws, Action test, params string[] more)
    {
        GlobalRef r = Player.Get<GlobalRef>();
        string type = r.NetTypeSelector.index.ToString(), ip = r.LiDARIPInputField.text, port = r.LiDARPortInputField.text;
        try
        {
            string log = Player.Run(new[] { "wait 0.5", "set GlobalRef.NetSwitch 0", "set GlobalRef.NetTypeSelector " + (ws ? 2 : 1), "set GlobalRef.LiDARIPInputField 127.0.0.1",
                "set GlobalRef.LiDARPortInputField " + d.Port, "set GlobalRef.NetSwitch 1", "wait 1.5" }.Concat(more).ToArray());
            test();
            return log;
        }
        finally
        {
            Player.Run("set GlobalRef.NetSwitch 0", "set GlobalRef.NetTypeSelector " + type, "set GlobalRef.LiDARIPInputField " + ip, "set GlobalRef.LiDARPortInputField " + port, "set GlobalRef.NetSwitch 1");
        }
    }

    // ---------------- jobs ----------------

    [Fact]
    public void WebSocketStreamShowsPointsBoxesLabelsAndAlarmsAndPausesAndReconnects()
    {
        using var d = new Device(Frame);
        string log = Connect(d, true, () =>
        {
            Assert.Equal(4, View.pointsNum);
            Assert.Equal(new Vector3(1, -2, 10), View.points[0]);
            Assert.Equal(200, View.intensities[1]);
            // The box: x and y swapped, scaled height, width, depth; its label and the text frame's label.
            GameObject box = BoundingBoxesManager.Instance.topics[0].Single();
            Assert.Equal(new Vector3(2, 1, 10), box.transform.position);
            Assert.Equal(new Vector3(1.5f, 2, 4.5f), box.transform.localScale);
            Assert.StartsWith("car 7", TextsManager.Instance.topics[0].Single().GetComponent<TMPro.TextMeshPro>().text);
            Assert.Equal(new Vector3(1, 1, 12), TextsManager.Instance.topics[1].Single().transform.position);

            // Pause holds the frame, resume brings frames again on one new stream; Reconnect opens one more.
            int opened = d.Text.Split("WebSocket / opened").Length;
            Player.Run("click Global.PointsPlayPause", "wait 0.5");
            float paused = View.FrameIndex;
            Player.Run("wait 0.5");
            Assert.Equal(paused, View.FrameIndex);
            Player.Run("click Global.PointsPlayPause");
            Player.Until(() => View.FrameIndex > paused);
            Player.Run("click ws_script.Reconnect");
            Player.Until(() => d.Text.Split("WebSocket / opened").Length == opened + 2 && Player.Get<ws_script>().connected);
            Player.Run("set GlobalRef.NetSwitch 0");
            Assert.False(Player.Get<ws_script>().connected);

            // A stream that drops and, reconnected, has not yet told its protocol is switched off all the same.
            using var silent = new HttpListener();
            int port = Device.FreePort(IPAddress.Loopback);
            bool reconnected = false;
            silent.Prefixes.Add($"http://127.0.0.1:{port}/");
            silent.Start();
            _ = System.Threading.Tasks.Task.Run(async () =>
            {
                (await (await silent.GetContextAsync()).AcceptWebSocketAsync(null)).WebSocket.Abort();
                await (await silent.GetContextAsync()).AcceptWebSocketAsync(null);
                reconnected = true;
            });
            Player.Run("set GlobalRef.LiDARPortInputField " + port, "set GlobalRef.NetSwitch 1");
            Player.Until(() => reconnected && Player.Get<ws_script>().connected);
            Player.Run("set GlobalRef.NetSwitch 0");
            Assert.False(Player.Get<ws_script>().connected);
        });
        Assert.Contains("LIDAR Alarm from #0:  level=2 code=42 message='overheat", log);
    }

    [Fact]
    public void UdpPacketsReachTheViewThroughTheSdkAndTheNetTypeSwitches()
    {
        // Two frames of other values: the frame shown keeps its own while the next one comes in.
        using var d = new Device("1 2 10 90\n-1 0.5 20 180\n0 0 5 30\n\n1 0 5 10\n2 0 5 20\n3 0 5 30\n4 0 5 40\n5 0 5 50\n");
        Connect(d, false, () =>
        {
            Assert.True(Player.Get<UDPClient>().lidarAMsg.canRecvMsg);
            foreach (int[] frame in new[] { new[] { 90, 180, 30 }, new[] { 10, 20, 30, 40, 50 } })
            {
                Player.Until(() => View.pointsNum == frame.Length);
                Assert.Equal(frame, View.intensities.Take(View.pointsNum));
            }
            Vector3 p = View.points[0];
            Assert.True(Vector3.Distance(new Vector3(1, 0, 5), p) < 0.01f, p.ToString());
            // An address that is none is refused.
            Assert.Contains(": 300.1.1.1:", Player.Run("set GlobalRef.NetSwitch 0", "set GlobalRef.LiDARIPInputField 300.1.1.1", "set GlobalRef.NetSwitch 1"));
            Assert.False(Player.Get<UDPClient>().lidarAMsg.canRecvMsg);
            Player.Run("set GlobalRef.NetSwitch 0", "click Global.Net_SwitchNetType true");
            Assert.Equal(2, Player.Get<GlobalRef>().NetTypeSelector.index);
            Player.Run("click Global.Net_SwitchNetType false");
            Assert.Equal(1, Player.Get<GlobalRef>().NetTypeSelector.index);
        });
    }

    [Fact]
    public void LidarStateModesAndRoiGoToTheDeviceAndComeBack()
    {
        using var d = new Device(Frame);
        Connect(d, false, () =>
        {
            LidarController lc = Player.Get<LidarController>();
            Player.Run("set LidarController.WorkModeDropdown 5", "set LidarController.ReflectanceDropdown 2", "set LidarController.ReturnModeDropdown 3",
                "set LidarController.V_Angle_Slider -7", "click LidarController.EndDragROI", "wait 0.3", "set LidarController.H_Angle_IPF 12.5");
            Player.Until(() => new[] { "5,3,0,0.1", "2", "3", "12.5,-7" }.SequenceEqual(new[] { d.Get("get_mode"), d.Get("get_reflectance_mode"), d.Get("get_return_mode"), d.Get("get_roi") }));
            // A typed angle that is no number keeps the last one (it went out as 0).
            Player.Run("set LidarController.V_Angle_IPF abc", "wait 0.3");
            Assert.Equal("12.5,-7", d.Get("get_roi"));
            // None is refused and the dropdown shows the mode again; the next choice still goes out.
            Assert.Contains("None", Player.Run("set LidarController.WorkModeDropdown 0"));
            Assert.Equal(5, lc.WorkModeDropdown.selectedItemIndex);
            Player.Run("set LidarController.WorkModeDropdown 3");
            Player.Until(() => d.Get("get_mode").StartsWith("3,"));

            // The device changed elsewhere is read back into the panel.
            d.Get("set_mode=2"); d.Get("set_reflectance_mode=1"); d.Get("set_roi=-3,4");
            Player.Run("click LidarController.CheckAndUpdateOnceLidarState");
            Player.Until(() => (lc.WorkModeDropdown.selectedItemIndex, lc.ReflectanceDropdown.selectedItemIndex, lc.H_Angle_IPF.text, lc.V_Angle_IPF.text) == (2, 1, "-3", "4"));

            // R held and a click on the point (1, 2, 10): its angles (atan 2/10, atan 1/10) become the ROI.
            Vector3 world = MeshesManager.Instance.localRotation * Quaternion.Euler(0, 0, 90) * View.points[0];
            Vector3 s = Camera.main.WorldToScreenPoint(world);
            Player.Run($"drag {s.x:0} {s.y:0} {s.x:0} {s.y:0} 0 R");
            Player.Until(() => d.Get("get_roi") != "-3,4");
            float[] roi = d.Get("get_roi").Split(',').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(11.31f, roi[0], 1);
            Assert.Equal(5.71f, roi[1], 1);
        });
    }

    [Fact]
    public void DeviceCapturesOfEachTypeDownloadWholeIntoTheChosenFolder()
    {
        using var d = new Device(Frame);
        LidarController lc = Player.Get<LidarController>();
        string dir = Application.streamingAssetsPath;
        Connect(d, false, () =>
        {
            Player.Run("click LidarController.UI_SwitchRecordMode 0", "set LidarController.FilePathDropdown 1", "set LidarController.FileFormatDropdown 0", "set LidarController.RecordUnitIPF 50");
            Assert.Equal("20", lc.RecordUnitIPF.text);
            // The same name twice: the second capture replaces the first.
            Player.Run("set LidarController.RecordUnitIPF 2", "set LidarController.FileNameIPF livecap", "click LidarController.StartRecordingData", "wait 0.5", "click LidarController.StartRecordingData", "wait 0.5");
            string pcd = File.ReadAllText(Path.Combine(dir, "livecap.pcd"));
            Assert.Equal(1, pcd.Split("VERSION").Length - 1);
            Assert.Contains("POINTS 8", pcd);
            File.Delete(Path.Combine(dir, "livecap.pcd"));

            // Without a name, each file takes the device's; its start tells its type. 1 MiB of raw data arrives whole, and is counted as 1 MiB.
            Player.Run("set LidarController.FileNameIPF ");
            string[] magic = { "# .PCD", "# .PCD", "j\u0017", "j\u0017", "j\u0017", "j\u0017", "\u0089PNG", "#ROSBAG V2.0", "x,y,z,intensity,frame_id", "" };
            string[] ext = { "pcd", "pcd", "beltarix_pc", "beltarix_pc_xyz", "beltarix_raw", "beltarix_raw_raw", "png", "bag", "csv", "yaml" };
            for (int k = 1; k < 10; k++)
            {
                string log = Player.Run("set LidarController.FileFormatDropdown " + k, "set LidarController.RecordUnitIPF 1", "click LidarController.StartRecordingData", "wait " + (k == 4 ? 1.5 : 0.5));
                string name = log.Split("Use default name: ")[1].Split('\n')[0].Trim(), file = Path.Combine(dir, name + "." + ext[k]);
                Assert.StartsWith(magic[k], Encoding.Latin1.GetString(File.ReadAllBytes(file)));
                if (k == 4)
                {
                    Assert.True(new FileInfo(file).Length > 1048576);
                    Assert.Equal((new FileInfo(file).Length / 1048576f).ToString() + " MB", lc.FileRecordState.text);
                }
                if (k == 9) Assert.Contains("mode: \"3\"", File.ReadAllText(file));
                File.Delete(file);
            }
        });
    }

    [Fact]
    public void LocalRecordsWriteSdkPacketsAndPcapForTheirTime()
    {
        using var d = new Device(Frame);
        LidarController lc = Player.Get<LidarController>();
        string dir = Application.streamingAssetsPath;
        Connect(d, false, () =>
        {
            Player.Run("click LidarController.UI_SwitchRecordMode 1", "set LidarController.FilePathDropdown 1", "set SDKSaveFormat 0", "set LidarController.RecordUnitIPF 5000");
            Assert.Equal("3600", lc.RecordUnitIPF.text);
            string[] ext = { "beltarix_pc", "beltarix_pc_xyz", "pcap" };
            for (int k = 0; k < 3; k++)
            {
                bool Recording() => k < 2 ? Player.Get<UDPClient>().fs_recordData != null : lc.recordPcap.p != null;
                Player.Run("set SDKSaveFormat " + k, "set LidarController.RecordUnitIPF 1", "set LidarController.FileNameIPF liverec", "click LidarController.StartRecordingData");
                Assert.True(Recording());
                Player.Until(() => !Recording());
                string file = Path.Combine(dir, "liverec." + ext[k]);
                byte[] b = File.ReadAllBytes(file);
                File.Delete(file);
                if (k == 2)
                {
                    // A pcap file (little-endian magic) holding the device's UDP packets.
                    Assert.Equal(0xA1B2C3D4u, BinaryPrimitives.ReadUInt32LittleEndian(b));
                    Assert.Contains("j\u0017", Encoding.Latin1.GetString(b));
                    continue;
                }
                // Packets one after another: raw ones (type 5) or the SDK's xyz ones (type 6, 40-byte points).
                int packets = 0;
                for (int at = 0; at < b.Length; at += (int)BinaryPrimitives.ReadUInt32LittleEndian(b.AsSpan(at + 10)), packets++)
                {
                    Assert.Equal(0x176A, BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(at)));
                    Assert.Equal(k == 0 ? 5 : 6, b[at + 38]);
                }
                Assert.InRange(packets, 5, 15);
            }
        });
    }

    [Fact]
    public void CurlConsoleAsksTheSameSubnetOnlyAndUploadsFirmwareToTheConfiguredAddress()
    {
        using var d = new Device(Frame, "127.0.0.1", "--web-port 80");
        LidarController lc = Player.Get<LidarController>();
        string fw = Path.Combine(Player.TempDir("firmware"), "fw.img");
        File.WriteAllText(fw, "FWIMAGE-0123456789");
        Connect(d, false, () =>
        {
            Player.Run("set LidarController.SourceLiDARIP ", "click LidarController.UI_AutoFillIPPort", "set LidarController.SourceLiDARPort " + d.Port,
                "set LidarController.LiDARCURLDropDown get_sn", "click LidarController.UI_ExecuteCURL");
            Assert.Equal("127.0.0.1", lc.SourceLiDARIP.text);
            Player.Until(() => lc.getLidarReturnMsg.text == "SN-STANDIN-0001");
            Player.Run("set LidarController.LiDARCURLDropDown set_mode");
            Assert.Equal("3", lc.Parameter.text);
            Player.Run("set LidarController.Parameter 6", "click LidarController.UI_ExecuteCURL");
            Player.Until(() => lc.getLidarReturnMsg.text == "OK");
            Player.Run("click LidarController.UI_SaveAndOpenCURLResponse");
            Assert.StartsWith("6,", d.Get("get_mode"));
            string saved = Path.Combine(Environment.CurrentDirectory, "CURL_set_mode.txt");
            Assert.Equal("OK", File.ReadAllText(saved));
            File.Delete(saved);
            // Another subnet, or no address: nothing is sent.
            int requests = d.Text.Length;
            Assert.Contains("不合法IP,和本机不属于同一网段", Player.Run("set LidarController.SourceLiDARIP 192.168.77.5", "click LidarController.UI_ExecuteCURL", "wait 0.3"));
            Assert.Contains("源IP不合法", Player.Run("set LidarController.SourceLiDARIP 127.0.0", "click LidarController.UI_ExecuteCURL", "wait 0.3"));
            Assert.Equal(requests, d.Text.Length);

            // Firmware: the picked file goes to the LiDAR's upload page, whose progress is asked at the same address.
            string log = Player.Run("set LidarController.SourceLiDARIP 127.0.0.1", "set LidarController.LiDARCURLDropDown firmware_update", "choose " + fw,
                "click LidarController.UI_SelectFWFile", "click LidarController.UI_ExecuteCURL", "wait 1.5", "click LidarController.GetUpgradeProgress", "wait 0.3");
            Assert.Contains("upload OK: fw.img (18 bytes)", d.Text);
            Assert.Contains("Response Data: firmware: fw.img (18 bytes)", log);
            Assert.Equal("http://127.0.0.1/cgi-bin/index.cgi", lc.OpenUpgradePage.EnglishURL);

            Player.Run("click LidarController.UI_RebootLiDAR");
            Player.Until(() => lc.getLidarReturnMsg.text == "rebooting");
            Assert.Contains("set_reboot=1", d.Text);
            Assert.False(Player.Get<GlobalRef>().NetSwitch.isOn);
        });
    }

    [Fact]
    public void SavedSourcesAreAddedWrittenRatedConnectedAndDeleted()
    {
        using var d = new Device(Frame);
        LiveDataController ld = Player.Get<LiveDataController>();
        string file = Path.Combine(Application.streamingAssetsPath, "LiveDataDetails.txt"), saved = File.ReadAllText(file);
        int n = ld.LiveDataDetialsList.Count;
        string row = "LiveDataController.LiveDataDetialsList." + n;
        Connect(d, false, () =>
        {
            Player.Run("click LiveDataController.LiveList_GenerateDataInfoList", $"set {row}.LiveDataIP 127.0.0.1", $"set {row}.LiveDataPort {d.Port}",
                $"set {row}.LiveDataNote bench #2=3", $"set {row}.LiveDataMarker 1");
            ld.LiveDataDetialsList[n].LiveDataNote.text += "\nline two";
            Player.Run("click LiveDataController.LiveList_RecordDetailInfoToLocal", $"click LiveDataController.LiveList_CheckStabilityAfterChangeIP LiveDataDetialsList.{n}.LiveDataStability");
            Assert.Contains($"LiveDataIP=127.0.0.1\nLiveDataPort={d.Port}\nLiveDataNote=bench #2=3\nline two\nLiveDataMarker=Yes", File.ReadAllText(file));
            Image icon = ld.LiveDataDetialsList[n].LiveDataStability.GetChild(0).GetComponent<Image>();
            Player.Until(() => icon.color == ld.Color3);
            // The file is read back as written, a note's '#', '=' and line break kept.
            Player.Run("click LiveDataController.LiveList_ReadDetailInfoFromLocal");
            Assert.Equal((n + 1, "bench #2=3\nline two", "True"), (ld.LiveDataDetialsList.Count, ld.LiveDataDetialsList[n].LiveDataNote.text, ld.LiveDataDetialsList[n].LiveDataMarker.UserValue));

            // Connecting takes the row's address; the device's frames come.
            Player.Run("set GlobalRef.LiDARPortInputField 1", $"click LiveDataController.LiveList_ConnectDataSource LiveDataDetialsList.{n}.LiveDataButtonObject", "wait 1");
            Assert.Equal(d.Port.ToString(), Player.Get<UDPClient>().lidarAMsg.LidarPort);
            Assert.Equal(4, View.pointsNum);

            // An address that does not answer rates 0.
            Player.Run($"set {row}.LiveDataIP 999.1.1.1", $"click LiveDataController.LiveList_CheckStabilityAfterChangeIP LiveDataDetialsList.{n}.LiveDataStability");
            icon = ld.LiveDataDetialsList[n].LiveDataStability.GetChild(0).GetComponent<Image>();
            Player.Until(() => icon.color == ld.Color0);

            Player.Run($"click LiveDataController.LiveList_DeleteDataSource LiveDataDetialsList.{n}.LiveDataButtonObject");
            Assert.Equal(n, ld.LiveDataDetialsList.Count);
            Assert.DoesNotContain("bench", File.ReadAllText(file));
        });
        Assert.Equal(saved, File.ReadAllText(file));
    }

    [Fact]
    public void DataMonitorChartsMiBAndFramesEachSecondAndTheAiBoxCount()
    {
        using var d = new Device(Frame, "127.0.0.1", "--ws PS32old");
        DataMonitor dm = Player.Get<DataMonitor>();
        Connect(d, true, () =>
        {
            Player.Run("click PanelState.OpenFunction DataMonitor", "set DataMonitor.AITypeSelector 2", "click DataMonitor.DataMonitorTypeSwitch 3", "wait 2.2");
            Assert.True(dm.IsDataMonitorPage);
            // Frames a second: points (10) on chart A, boxes and texts (20) on chart C.
            ChartAndGraph.GraphData a = dm.DataMonitorChartA.DataSource, b = dm.DataMonitorChartB.DataSource, c = dm.DataMonitorChartC.DataSource;
            Assert.InRange(a.GetPoint("Data1", a.GetPointCount("Data1") - 1).y, 8, 12);
            Assert.InRange(c.GetPoint("Data3", c.GetPointCount("Data3") - 1).y, 16, 24);
            // Bytes a second as MiB: what was processed is what came in.
            Player.Run("click DataMonitor.DataMonitorTypeSwitch 0", "wait 2.2");
            double received = a.GetPoint("Data1", a.GetPointCount("Data1") - 1).y, processed = b.GetPoint("Data2", b.GetPointCount("Data2") - 1).y;
            Assert.InRange(received, 0.005, 0.02);
            Assert.InRange(processed, received * 0.8, received * 1.2);
            // One car (type 2) a frame, plotted every eleventh box frame.
            ChartAndGraph.GraphData ai = dm.AIChart.DataSource;
            Assert.True(ai.GetPointCount("AIData") > 0);
            Assert.Equal(1, ai.GetPoint("AIData", 0).y);
            Player.Run("set DataMonitor.AITypeSelector 0");
        });
    }

    [Fact]
    public void StreamLayoutsKeepEachPointsChannelValueAndMeshAndLongLabels()
    {
        // PS31, and PTCD320 read as PS31 (its frame without the first point): the points reach the view.
        foreach (var (ws, n) in new[] { ("PS31", 4), ("PTCD320", 3) })
        {
            using var d = new Device(n == 4 ? Frame : Frame.Substring(Frame.IndexOf('\n') + 1), "127.0.0.1", "--ws " + ws);
            Connect(d, true, () => Assert.Equal(n, View.pointsNum));
        }
        string words = "text 1 1 12 " + string.Join(" ", Enumerable.Range(1, 18).Select(i => "w" + i));
        // Old header, 10-byte cpoints on channel 2; a label of 18 words.
        using (var d = new Device("1 2 10 100 2\n0 1 12 50 2\n" + words + "\n", "127.0.0.1", "--ws PS32old", "--cpoints 10"))
            Connect(d, true, () =>
            {
                Assert.Equal(new[] { 2, 2 }, new[] { View.extra[0], View.extra[4] });
                Assert.Contains("w18", TextsManager.Instance.topics[1].Single().GetComponent<TMPro.TextMeshPro>().text);
            });
        // ROI view on (Shift+R): the ROI points make their own mesh, with their own values, also when every point is one.
        Player.Run("key LeftShift+R");
        try
        {
            foreach (var (points, a, b) in new[] { ("1 2 10 10 0 0\n0 1 12 20 0 1\n2 0 8 30 0 0\n0 0 9 40 0 1\n", 20, 40), ("0 3 15 60 0 1\n0 0 7 70 0 1\n", 60, 70) })
            {
                using var d = new Device(points + words + "\n", "127.0.0.1", "--cpoints 12");
                Connect(d, true, () =>
                {
                    Assert.Equal((2, a, b), (View.pointsNum, View.intensities[0], View.intensities[1]));
                    Assert.Contains("w18", TextsManager.Instance.topics[1].Single().GetComponent<TMPro.TextMeshPro>().text);
                });
            }
        }
        finally { Player.Run("key LeftShift+R"); }
        Assert.False(Player.Get<ws_script>().falcon_roi_mode);
        Assert.Equal(0x0102030405060708UL, ws_script.ToUInt64BigEndian(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 0));
    }
}
