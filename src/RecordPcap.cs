using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using PacketDotNet;
using SharpPcap;
using SharpPcap.LibPcap;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Records the LiDAR's traffic to a pcap file (SharpPcap): StartPcapRecord opens the capture device
/// that reaches the LiDAR and a file writer with the device's link type; the packets whose IPv4
/// source is sourceAddress are written until EndPcapRecord, or until the given seconds have passed.
/// CheckPasswordIsWright tells whether Global.UserPW is the user's sudo password (the root
/// password capture asks for on macOS).
/// </summary>
public class RecordPcap : MonoBehaviour
{
    public static RecordPcap Instance;

    /// <summary>The capture device while recording, else null.</summary>
    public LibPcapLiveDevice p;
    /// <summary>The LiDAR's address; while it is set, only packets from it are written.</summary>
    public string sourceAddress;

    CaptureFileWriterDevice writer;
    readonly object writeLock = new object();
    readonly Stopwatch clock = new Stopwatch();
    int maxSeconds;
    int written;
    string path;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        EndPcapRecord();
        if (Instance == this)
            Instance = null;
    }

    /// <summary>Starts writing the LiDAR's packets to path, for at most seconds.</summary>
    public void StartPcapRecord(string path, int seconds)
    {
        EndPcapRecord();
        LibPcapLiveDevice device = DeviceToward(string.IsNullOrEmpty(sourceAddress) ? UDPClient.Instance.lidarAMsg.LidarIP : sourceAddress);
        if (device == null)
        {
            Global.Instance.Notifications("雷达录制", "没有可用的抓包网卡", "Lidar record", "No capture device found");
            return;
        }
        try
        {
            device.Open(DeviceModes.None, 500);
            writer = new CaptureFileWriterDevice(path, System.IO.FileMode.Create);
            writer.Open(device);
        }
        catch (Exception e)
        {
            Debug.LogError("Pcap record failed: " + e.Message);
            if (device.Opened)
                device.Close();
            writer = null;
            Global.Instance.Notifications("雷达录制", "无法抓包: " + e.Message, "Lidar record", "Can't capture: " + e.Message);
            return;
        }
        this.path = path;
        maxSeconds = seconds;
        written = 0;
        device.OnPacketArrival += OnPacketArrival;
        device.StartCapture();
        p = device;
        clock.Restart();
        Debug.Log($"Pcap record on {device.Name} to {path} ({seconds} s)");
    }

    /// <summary>Stops the capture and closes the file.</summary>
    public void EndPcapRecord()
    {
        if (p == null)
            return;
        LibPcapLiveDevice device = p;
        p = null;
        device.OnPacketArrival -= OnPacketArrival;
        try
        {
            device.StopCapture();
        }
        catch (PcapException)
        {
        }
        device.Close();
        lock (writeLock)
        {
            writer.Close();
            writer = null;
        }
        clock.Stop();
        Debug.Log($"Pcap record ended: {path} ({written} packets)");
    }

    void OnPacketArrival(object sender, PacketCapture e)
    {
        RawCapture raw = e.GetPacket();
        if (IPAddress.TryParse(sourceAddress, out IPAddress source))
        {
            var ip = Packet.ParsePacket(raw.LinkLayerType, raw.Data).Extract<IPv4Packet>();
            if (ip == null || !ip.SourceAddress.Equals(source))
                return;
        }
        lock (writeLock)
        {
            if (writer == null)
                return;
            writer.Write(raw);
            written++;
        }
    }

    void Update()
    {
        if (p == null)
            return;
        int seconds = (int)clock.Elapsed.TotalSeconds;
        if (LidarController.Instance != null)
            LidarController.Instance.FileRecordState.text = seconds + " s";
        if (seconds >= maxSeconds)
        {
            EndPcapRecord();
            if (LidarController.Instance != null)
                LidarController.Instance.SwitchRecordButtonText(true);
        }
    }

    /// <summary>The device holding the local address this machine reaches ip from; else "any", else the first.</summary>
    static LibPcapLiveDevice DeviceToward(string ip)
    {
        var devices = LibPcapLiveDeviceList.Instance;
        if (IPAddress.TryParse(ip, out IPAddress lidar) && lidar.AddressFamily == AddressFamily.InterNetwork)
        {
            try
            {
                using var probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
                probe.Connect(lidar, 9);
                IPAddress local = ((IPEndPoint)probe.LocalEndPoint).Address;
                var device = devices.FirstOrDefault(d => d.Addresses.Any(a => local.Equals(a.Addr?.ipAddress)));
                if (device != null)
                    return device;
            }
            catch (SocketException)
            {
            }
        }
        return devices.FirstOrDefault(d => d.Name == "any") ?? devices.FirstOrDefault();
    }

    /// <summary>Whether Global.UserPW is accepted by sudo.</summary>
    public bool CheckPasswordIsWright()
    {
        string password = Global.Instance.UserPW;
        if (string.IsNullOrEmpty(password))
            return false;
        try
        {
            var start = new ProcessStartInfo("sudo", "-S -k -p \"\" true")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using Process sudo = Process.Start(start);
            sudo.StandardInput.WriteLine(password);
            sudo.StandardInput.Close();
            if (!sudo.WaitForExit(5000))
            {
                sudo.Kill();
                return false;
            }
            return sudo.ExitCode == 0;
        }
        catch (Exception e) when (e is System.ComponentModel.Win32Exception || e is InvalidOperationException)
        {
            return false;
        }
    }
}
