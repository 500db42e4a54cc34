using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Draverix;
using LidarSdk;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// The LiDAR's live UDP source and the SDK recorder. Each LidarMessage (A to D, topics 0 to 3) can
/// listen on its port for the packets its LiDAR address sends; a receive task queues them, and
/// Update turns them through the SDK's conversion into xyz points, gathers a frame per frame index
/// and hands each finished frame to PointCloud. While a record file is open, the packets of lidar A
/// go into it as they come (beltarix_pc) or converted (beltarix_pc_xyz), up to recordDataMaxTimes
/// seconds. The static beltarix_lidar_* calls are the SDK library's (LidarSdk.BeltarixSdk here).
/// </summary>
public class UDPClient : MonoBehaviour
{
    public static UDPClient Instance;

    public LidarMessage lidarAMsg, lidarBMsg, lidarCMsg, lidarDMsg;
    /// <summary>Covers the net type switch while a source is connected.</summary>
    public GameObject NetTypeSwitchBlocker;
    /// <summary>While true, received packets are not shown (they are still recorded).</summary>
    [HideInInspector] public bool ifPause;
    public BeltarixLidarProtocol beltarixLidarProtocolType = BeltarixLidarProtocol.BeltarixLidarProtocol_UDP;

    [Header("SDK record")]
    public RecordType recordDataType = RecordType.beltarix_pc;
    /// <summary>Length of an SDK record, in seconds.</summary>
    public int recordDataMaxTimes = 1;
    public FileStream fs_recordData;
    public string fileName;

    [Header("SDK")]
    public bool SDKExsit;
    /// <summary>The SDK's log lines since the diagnostic last read them (packet loss each second).</summary>
    public string SDK_Logs_Temp = "";
    /// <summary>Whether SDK log lines also go to the log.</summary>
    public bool RecordLogMsg;
    /// <summary>Frame averaging and noise threshold settings, kept as typed.</summary>
    public string k_mean = "", noise_threshold = "";

    class Live
    {
        public UdpClient udp;
        public readonly byte[] xyz = new byte[65535];
        /// <summary>The frame being gathered; its values go to the LidarMessage's arrays when it is shown.</summary>
        public PointAttributes pa;
        public int[] extra, reflectance;
        public bool frameOpen;
        public ulong frameIdx, frameIdxLoss;
        public int points;
        public double tsUs;
        public int maxSub = -1, got;
        public long lost, expected, lostNow, expectedNow;
    }
    readonly Dictionary<LidarMessage, Live> live = new Dictionary<LidarMessage, Live>();
    LidarMessage recordMsg;
    readonly Stopwatch recordClock = new Stopwatch();
    float nextLog;

    void Awake()
    {
        Instance = this;
        string ip = SysConfig.Instance.RecordIP, port = SysConfig.Instance.RecordPort;
        lidarAMsg = new LidarMessage(ip, port ?? "", 0, "LidarA");
        lidarBMsg = new LidarMessage(ip, port ?? "", 1, "LidarB");
        lidarCMsg = new LidarMessage(ip, port ?? "", 2, "LidarC");
        lidarDMsg = new LidarMessage(ip, port ?? "", 3, "LidarD");
    }

    void OnDestroy()
    {
        foreach (var msg in new List<LidarMessage>(live.Keys))
            DisConnectLidarOpenLive(msg);
        EndSDKRecord();
        if (Instance == this)
            Instance = null;
    }

    #region SDK calls
    public static int beltarix_lidar_convert_to_xyz_pointcloud(byte[] src, byte[] dst, int dstLen, bool allPackets) =>
        BeltarixSdk.ConvertToXyz(src, dst, dstLen, allPackets);

    public static int beltarix_lidar_convert_to_xyz_pointcloud2(byte[] src, byte[] dst, int dstLen, bool allPackets, byte[] anglehvTable) =>
        BeltarixSdk.ConvertToXyz(src, dst, dstLen, allPackets, anglehvTable);

    /// <summary>Whether the SDK can be called.</summary>
    public void SDKExsitCheck()
    {
        try
        {
            BeltarixSdk.CountXyzPoints(new byte[0], false);
            SDKExsit = true;
        }
        catch (Exception)
        {
            SDKExsit = false;
        }
        Debug.Log("SDK exist: " + SDKExsit);
    }
    #endregion

    #region Live UDP
    /// <summary>Listens for the LiDAR of msg (lidar A if null) on its port; an open link is opened again.</summary>
    public void EnConnectBeltarixLidarOpenLive(LidarMessage msg)
    {
        msg ??= lidarAMsg;
        if (live.ContainsKey(msg))
            DisConnectLidarOpenLive(msg);
        if (!IPAddress.TryParse(msg.LidarIP, out IPAddress lidar) || !int.TryParse(msg.LidarPort, out int port) || port <= 0 || port > 65535)
        {
            Global.Instance.Notifications("网络配置", "雷达地址无效: " + msg.LidarIP + ":" + msg.LidarPort,
                                          "Network", "Invalid LiDAR address: " + msg.LidarIP + ":" + msg.LidarPort);
            return;
        }
        UdpClient udp;
        try
        {
            udp = new UdpClient(AddressFamily.InterNetwork);
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.Client.ReceiveBufferSize = 8 << 20;
            udp.Client.Bind(new IPEndPoint(IPAddress.Any, port));
        }
        catch (SocketException e)
        {
            Global.Instance.Notifications("网络配置", "无法监听UDP端口 " + port, "Network", "Can't listen on UDP port " + port + ": " + e.Message);
            return;
        }
        msg.PointBytesArrayQueue.Clear();
        msg.tokenSource = new CancellationTokenSource();
        msg.cancellationToken = msg.tokenSource.Token;
        live[msg] = new Live { udp = udp, pa = new PointAttributes(msg.reflectance_POINTs.Length), extra = new int[msg.extra.Length], reflectance = new int[msg.reflectance_POINTs.Length] };
        msg.canRecvMsg = true;
        CancellationToken token = msg.cancellationToken;
        msg.ParseDataTask = Task.Factory.StartNew(() => Receive(msg, udp, lidar, token), TaskCreationOptions.LongRunning);
        Debug.Log($"UDP open live {msg.LidarName}: {msg.LidarIP}, port {port} ({beltarixLidarProtocolType})");
    }

    /// <summary>Stops listening for the LiDAR of msg (lidar A if null).</summary>
    public void DisConnectLidarOpenLive(LidarMessage msg)
    {
        msg ??= lidarAMsg;
        msg.canRecvMsg = false;
        if (!live.TryGetValue(msg, out Live st))
            return;
        live.Remove(msg);
        msg.tokenSource.Cancel();
        st.udp.Close();
        msg.ParseDataTask?.Wait(1000);
        msg.PointBytesArrayQueue.Clear();
        Debug.Log("UDP closed " + msg.LidarName);
    }

    static void Receive(LidarMessage msg, UdpClient udp, IPAddress lidar, CancellationToken token)
    {
        var from = new IPEndPoint(IPAddress.Any, 0);
        while (!token.IsCancellationRequested)
        {
            byte[] packet;
            try
            {
                packet = udp.Receive(ref from);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                break;
            }
            if (from.Address.Equals(lidar))
                msg.PointBytesArrayQueue.Enqueue(packet);
        }
    }

    /// <summary>Drops every packet and frame waiting to be shown.</summary>
    public void ClearAllDataQueue()
    {
        foreach (var msg in new[] { lidarAMsg, lidarBMsg, lidarCMsg, lidarDMsg })
        {
            msg.PointBytesArrayQueue.Clear();
            msg.XyzrQueue.Clear();
            msg.CframeQueue.Clear();
            msg.delayedDataQueue.Clear();
            if (live.TryGetValue(msg, out Live st))
                st.frameOpen = false;
        }
    }

    /// <summary>Shows the net type chosen (WebSocket, or the UDP protocol) on the net type selector.</summary>
    public void SwitchNetTypeUI(bool UseWS)
    {
        var selector = GlobalRef.Instance.NetTypeSelector;
        int index = UseWS ? 2 : beltarixLidarProtocolType == BeltarixLidarProtocol.BeltarixLidarProtocol_UDP_LivoxSCI ? 0 : 1;
        if (selector != null && index < selector.itemList.Count)
        {
            selector.index = index;
            selector.UpdateUI();
        }
    }

    void Update()
    {
        foreach (var pair in new List<KeyValuePair<LidarMessage, Live>>(live))
            Drain(pair.Key, pair.Value);

        if (fs_recordData != null)
        {
            int seconds = (int)recordClock.Elapsed.TotalSeconds;
            if (LidarController.Instance != null)
                LidarController.Instance.FileRecordState.text = seconds + " s";
            if (seconds >= recordDataMaxTimes)
            {
                EndSDKRecord();
                if (LidarController.Instance != null)
                    LidarController.Instance.SwitchRecordButtonText(true);
            }
        }

        if (Time.realtimeSinceStartup >= nextLog)
        {
            nextLog = Time.realtimeSinceStartup + 1;
            foreach (var pair in live)
                LogLoss(pair.Key, pair.Value);
        }
    }

    void Drain(LidarMessage msg, Live st)
    {
        while (msg.PointBytesArrayQueue.TryDequeue(out byte[] packet))
        {
            if (packet.Length < 54 || BinaryPrimitives.ReadUInt16LittleEndian(packet) != BeltarixSdk.Magic)
                continue;
            DataMonitor.Instance.Overall_FrameReceived += packet.Length;
            DataMonitor.Instance.Overall_FrameProcessed += packet.Length;
            byte type = packet[38];
            msg.BeltarixItemType = type;
            if (type == 100 || type == 101)
            {
                msg.AngleHV_Table = packet;
                msg.HaveTable = true;
                Record(msg, packet, null, 0);
                continue;
            }
            CountLoss(st, packet);
            int length = type == 13 || type == 16
                ? beltarix_lidar_convert_to_xyz_pointcloud2(packet, st.xyz, st.xyz.Length, false, msg.HaveTable ? msg.AngleHV_Table : null)
                : beltarix_lidar_convert_to_xyz_pointcloud(packet, st.xyz, st.xyz.Length, false);
            Record(msg, packet, st.xyz, length);
            if (length > 0 && !ifPause && !msg.ifPause)
                AddToFrame(msg, st, st.xyz);
        }
    }

    /// <summary>Adds the points of an xyz packet to the frame being gathered; a new frame index first shows the last frame.</summary>
    void AddToFrame(LidarMessage msg, Live st, byte[] xyz)
    {
        ulong idx = BinaryPrimitives.ReadUInt64LittleEndian(xyz.AsSpan(26));
        if (st.frameOpen && idx != st.frameIdx)
            ShowFrame(msg, st);
        if (!st.frameOpen)
        {
            st.frameOpen = true;
            st.frameIdx = idx;
            st.points = 0;
            st.tsUs = BitConverter.ToDouble(xyz, 16);
        }
        int count = xyz[39] | xyz[40] << 8 | xyz[41] << 16, itemSize = BinaryPrimitives.ReadUInt16LittleEndian(xyz.AsSpan(42));
        if (itemSize < BeltarixSdk.XyzItemSize)
            return;
        int max = SysConfig.Instance.MAXPOINTS;
        msg.message0 ??= new byte[max * 16];
        int[] intensity = st.pa.intAttributeDic["intensity"], second = st.pa.intAttributeDic["is_2nd_return"];
        byte[] facet = st.pa.byteAttributeDic["facet"];
        for (int i = 0, o = BeltarixSdk.XyzHeaderSize; i < count && st.points < max && o + itemSize <= xyz.Length; i++, o += itemSize)
        {
            int n = st.points++;
            Buffer.BlockCopy(xyz, o, msg.message0, n * 16, 16);
            st.extra[4 * n] = xyz[o + 35];
            st.extra[4 * n + 1] = BinaryPrimitives.ReadUInt16LittleEndian(xyz.AsSpan(o + 18));
            st.extra[4 * n + 2] = BinaryPrimitives.ReadUInt16LittleEndian(xyz.AsSpan(o + 20));
            st.extra[4 * n + 3] = xyz[o + 37];
            st.reflectance[n] = BinaryPrimitives.ReadUInt16LittleEndian(xyz.AsSpan(o + 30));
            intensity[n] = BinaryPrimitives.ReadUInt16LittleEndian(xyz.AsSpan(o + 32));
            facet[n] = xyz[o + 34];
            second[n] = xyz[o + 38];
        }
    }

    void ShowFrame(LidarMessage msg, Live st)
    {
        st.frameOpen = false;
        if (st.points == 0)
            return;
        msg.pa.timestamp = st.tsUs / 1000000.0;
        // The shown frame keeps its values while the next one is gathered.
        Array.Copy(st.extra, msg.extra, st.points * 4);
        Array.Copy(st.reflectance, msg.reflectance_POINTs, st.points);
        foreach (string key in new[] { "intensity", "is_2nd_return" })
            Array.Copy(st.pa.intAttributeDic[key], msg.pa.intAttributeDic[key], st.points);
        Array.Copy(st.pa.byteAttributeDic["facet"], msg.pa.byteAttributeDic["facet"], st.points);
        PointCloud.Instance.LoadMeshFromWSWithTopic(msg.message0, st.points * 16, msg.extra, st.points * 4, msg.LidarTopic, 0, (int)st.frameIdx, msg.reflectance_POINTs, true, msg.pa, 0);
        if (DataMonitor.Instance.IsDataMonitorPage)
        {
            DataMonitor.Instance.Dynamic_FrameProcessedFlow += st.points * 16;
            DataMonitor.Instance.Frequency_DynamicData++;
        }
        DataMonitor.Instance.Frequency_GeneralData++;
    }

    /// <summary>Counts the packets of each frame against its highest sub index (u16 at 34, from 0).</summary>
    static void CountLoss(Live st, byte[] packet)
    {
        ulong idx = BinaryPrimitives.ReadUInt64LittleEndian(packet.AsSpan(26));
        int sub = BinaryPrimitives.ReadUInt16LittleEndian(packet.AsSpan(34));
        if (st.maxSub >= 0 && idx != st.frameIdxLoss)
        {
            int expected = st.maxSub + 1, lost = Math.Max(0, expected - st.got);
            st.expected += expected; st.expectedNow += expected;
            st.lost += lost; st.lostNow += lost;
            st.maxSub = -1;
            st.got = 0;
        }
        st.frameIdxLoss = idx;
        st.maxSub = Math.Max(st.maxSub, sub);
        st.got++;
    }

    void LogLoss(LidarMessage msg, Live st)
    {
        if (st.expectedNow == 0)
            return;
        double avg = (double)st.lost / st.expected, cur = (double)st.lostNow / st.expectedNow;
        st.lostNow = st.expectedNow = 0;
        string line = string.Format(CultureInfo.InvariantCulture, "[{0}] avage_loss_fraction:{1:F6} cur_loss_fraction:{2:F6}", msg.LidarName, avg, cur);
        SDK_Logs_Temp += line + "\n";
        if (SDK_Logs_Temp.Length > 65536)
            SDK_Logs_Temp = SDK_Logs_Temp.Substring(SDK_Logs_Temp.Length - 65536);
        if (RecordLogMsg)
            Debug.Log(line);
    }
    #endregion

    #region SDK record
    /// <summary>Opens fileName and records the packets of msg (lidar A if null) into it, as recordDataType says.</summary>
    public void StartSDKRecord(LidarMessage msg)
    {
        EndSDKRecord();
        recordMsg = msg ?? lidarAMsg;
        try
        {
            fs_recordData = new FileStream(fileName, FileMode.Create, FileAccess.Write);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
        {
            fs_recordData = null;
            Global.Instance.Notifications("雷达录制", "无法创建文件: " + fileName, "Lidar record", "Can't create the file " + fileName + ": " + e.Message);
            return;
        }
        // A file of converted packets needs no angle table; raw packets of types 13 and 16 do.
        if (recordDataType == RecordType.beltarix_pc && recordMsg.HaveTable)
            fs_recordData.Write(recordMsg.AngleHV_Table, 0, recordMsg.AngleHV_Table.Length);
        recordClock.Restart();
        Debug.Log($"SDK record ({recordDataType}, {recordDataMaxTimes} s) to {fileName}");
    }

    /// <summary>Closes the record file, if one is open.</summary>
    public void EndSDKRecord()
    {
        if (fs_recordData == null)
            return;
        long length = fs_recordData.Length;
        fs_recordData.Close();
        fs_recordData = null;
        recordClock.Stop();
        Debug.Log($"SDK record ended: {fileName} ({length} bytes)");
    }

    void Record(LidarMessage msg, byte[] raw, byte[] xyz, int xyzLength)
    {
        if (fs_recordData == null || msg != recordMsg)
            return;
        if (recordDataType == RecordType.beltarix_pc)
            fs_recordData.Write(raw, 0, raw.Length);
        else if (recordDataType == RecordType.beltarix_pc_xyz && xyzLength > 0)
            fs_recordData.Write(xyz, 0, xyzLength);
    }
    #endregion
}
