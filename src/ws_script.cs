/*
 * Receives a lidar stream over a WebSocket, cuts it into length-prefixed records and turns them
 * into point meshes, bounding boxes, text labels and alarm log entries in the Unity scene.
 * ReceiveMessages appends each incoming message to the shared byte list frame. A loader coroutine,
 * LoadPS31 or LoadPS32, is picked by DetectProtocol from the first 4 bytes and pulls headers and
 * payloads back out of frame through ReadData. The connected flag and the needToDisconnect counter
 * tie these coroutines together: any of them can clear connected to end the session, after which
 * ReceiveMessages closes the socket, resets the protocol and, when allowed, starts itself again.
 * EnableLiDARConnection and the pause methods drive these loops from the UI by setting those flags
 * and starting or stopping the coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Draverix;
using BestHTTP.Examples.Websockets;
using LitJson;
using System.Linq;
using UnityEngine.UI;
using System.Text;
using System.Runtime.InteropServices;
using System;
using UnityEngine.Video;
using TMPro;

/// <summary>
/// One scene component; Awake stores the first instance in Instance, and the other UI and manager
/// classes reach it through that property.
/// </summary>
public class ws_script : MonoBehaviour
{
    /// <summary>
    /// Upper bound on points per mesh. Start replaces this default with
    /// SysConfig.Instance.MAXPOINTS before sizing the buffers, and the loaders divide item counts
    /// by it to choose a sampling stride.
    /// </summary>
    public static int MAX_POINTS = 655350;

    //网络监控
    public int NetworkSpeed = 5;

    //Default websockets protocol/address and port
    public string ip = "localhost";
    public string port = "8000";
    /// <summary>
    /// When true, points flagged as ROI in their record are routed to a second set of buffers and
    /// sent as mesh index 1 instead of 0.
    /// </summary>
    public bool falcon_roi_mode = false;

    /// <summary>
    /// LoadPS32 compares this with the handle ID of each frame and drops frames that do not match,
    /// but only after their payload has been read, so the stream stays aligned.
    /// </summary>
    public int lidarListenId = -1; // -1 means listen to all lidarIds
    /// <summary>
    /// Checked at the end of ReceiveMessages together with EnableNetSource; when both hold and the
    /// session has ended, the coroutine starts a new copy of itself.
    /// </summary>
    public bool autoReconnect = true;

    //Reconnection delay
    public int autoReconnectDelay = 2;

    // 点云数据缓冲区最大长度
    public int maxBufferSize = 1024 * 1024 * 2;
    /// <summary>
    /// Step by which ExpandmaxBufferSize grows maxBufferSize.
    /// </summary>
    private int OneMB = 1024 * 1024;
    /// <summary>
    /// Protocol found by DetectProtocol. Unknown means detection has not run yet for this session.
    /// The session cleanup, Reconnect and the disable paths set it back to Unknown so the next
    /// session detects again.
    /// </summary>
    private Protocols format = Protocols.Unknown;
    /// <summary>
    /// Byte queue shared by ReceiveMessages, which appends whole WebSocket messages, and ReadData,
    /// which copies from the front. Bytes already read stay in the list until a read with
    /// FinishOneFrame trims them, and needRemove counts how many there are.
    /// </summary>
    private List<byte> frame = new List<byte>();

    //Markers to detect protocol
    private byte[] ptcdMarker = new byte[] { 0x50, 0x54, 0x43, 0x44 }; //"PTCD"
    /// <summary>
    /// The " 120" and " 320" markers are checked only as the second 4-byte group after the PTCD
    /// marker, so the two groups together select PTCD120 or PTCD320.
    /// </summary>
    private byte[] ptcs120Marker = new byte[] { 0x20, 0x31, 0x32, 0x30 }; //" 120"
    private byte[] ptcs320Marker = new byte[] { 0x20, 0x33, 0x32, 0x30 }; //" 320"
    /// <summary>
    /// Matched against the first 4 bytes of the stream in DetectProtocol; a PS21 or PS22 match sets
    /// format without starting a loader coroutine.
    /// </summary>
    private byte[] ps21Marker = new byte[] { 0x50, 0x53, 0x32, 0x31 }; //"PS21"
    private byte[] ps22Marker = new byte[] { 0x50, 0x53, 0x32, 0x32 }; //"PS22"
    private byte[] ps31Marker = new byte[] { 0x50, 0x53, 0x33, 0x31 }; // PS31
    private byte[] ps32Marker = new byte[] { 0x50, 0x53, 0x33, 0x32 }; // PS32

    //Channel emphasize
    private int channelEmphasize = 0;
    /// <summary>
    /// channelEmphasize cycles through 0 to channelEmphasizeMax - 1. The value 0 turns highlighting
    /// off, and a value k makes cpoints of channel k - 1 get reflectance 250.
    /// </summary>
    private int channelEmphasizeMax = 5;

    private bool ApplicationFocus = true;

    /// <summary>
    /// Mirrors the network switch. EnableLiDARConnection sets it, and ReceiveMessages reads it to
    /// decide whether to reconnect after a session ends.
    /// </summary>
    public bool EnableNetSource = true;

    public bool DEBUG_TEST_BOOL = true;

    /// 是否启用新协议
    public bool NewPS32 = true;

    private double cpoint_angel_unit_c = 0.0007666;
    private int cframe_version_c = 3;
    private double cpoint_angel_unit_c_32 = 0.000383495197;
    private double cframe_geo_co_unit_c = 1.74532927777e-09;

    /// <summary>
    /// Reinterprets a byte array as a struct T by pinning it and calling Marshal.PtrToStructure.
    /// Input shorter than the marshalled size of T is first copied into a zero-filled array of that
    /// size, so missing trailing fields read as 0. Longer input is accepted, and only its first
    /// structSize bytes are read. The handle is freed right after the copy, so the pin lasts only
    /// for that call.
    /// </summary>
    private static T Convert<T>(byte[] input)
    {
        int structSize = Marshal.SizeOf(typeof(T));
        if (input.Length < structSize)
        {
            byte[] padded = new byte[structSize];
            System.Array.Copy(input, padded, input.Length);
            input = padded;
        }
        var pinnedPacket = GCHandle.Alloc(input, GCHandleType.Pinned);
        var result = (T)Marshal.PtrToStructure(pinnedPacket.AddrOfPinnedObject(), typeof(T));
        pinnedPacket.Free();
        return result;
    }

    /// <summary>
    /// 将字节数组转换为结构体
    /// </summary>
    private unsafe T ByteArrayToStructure<T>(byte[] bytes) where T : struct
    {
        // Same reinterpretation as Convert, but through a fixed pointer and without padding. The
        // caller must therefore pass at least Marshal.SizeOf(T) bytes, and the project must allow
        // unsafe code.
        fixed (byte* pBytes = bytes)
        {
            return (T)Marshal.PtrToStructure((IntPtr)pBytes, typeof(T));
        }
    }

    /// <summary>
    /// Element-wise equality used for the protocol markers; arrays of different length are unequal.
    /// </summary>
    private bool ByteArrayCompare(byte[] a1, byte[] a2)
    {
        if (a1.Length != a2.Length)
            return false;

        for (int i = 0; i < a1.Length; i++)
            if (a1[i] != a2[i])
                return false;

        return true;
    }

    //==============
    // 转换大小端
    public uint SwapBytes(uint x)
    {
        // Reverses the byte order of a 32-bit value, so 0x11223344 becomes 0x44332211. The four
        // masked parts never overlap, so adding them gives the same bits as OR.
        return 
            ((x & 0xFF) << 24) +             
            ((x & 0xFF00) << 8) +             
            ((x & 0x00FF0000) >> 8) +            
            ((x & 0xFF000000) >> 24);
    }

    /// <summary>
    /// Reads four bytes starting at i as a big-endian signed int, so 00 00 01 02 gives 258. The
    /// first byte is shifted into the sign bit, so a leading byte of 0x80 or more yields a negative
    /// number; the loaders rely on this to reject sizes below zero.
    /// </summary>
    public static int ToInt32BigEndian(byte[] buf, int i) {
        return (buf[i] << 24) | (buf[i+1]<<16) | (buf[i+2]<<8) | buf[i+3];
    }

    /// <summary>
    /// Unsigned counterpart of ToInt32BigEndian. Casting b0 to uint before the shift keeps a
    /// leading 0xFF byte from turning the result negative, so FF FF FF FF gives 4294967295.
    /// </summary>
    public static uint ToUInt32BigEndian(byte[] buf, int i)
        {
            byte b0 = buf[i];
            uint b1 = buf[i+1];
            uint b2 = buf[i+2];
            uint b3 = buf[i+3];
            return ((uint)b0 << 24)+(b1 << 16) + (b2 << 8) + b3;
    }

    /// <summary>
    /// Combines two big-endian 32-bit halves. The first four bytes become the upper word, shifted
    /// left by 32, and the last four are added as the lower word, so 00 00 00 01 00 00 00 02 gives
    /// 4294967298.
    /// </summary>
    public static ulong ToUInt64BigEndian(byte[] buf, int i)
    {
        byte b0 = buf[i];
        uint b1 = buf[i + 1];
        uint b2 = buf[i + 2];
        uint b3 = buf[i + 3];
        uint b4 = buf[i + 4];
        uint b5 = buf[i + 5];
        uint b6 = buf[i + 6];
        uint b7 = buf[i + 7];

        return ((ulong)(((uint)b0 << 24)   + (b1 << 16)   + (b2 << 8)   + b3) << 32)
                    + ((uint)b4 << 24)   + (b5 << 16)   + (b6 << 8)   + b7;
    }

    /// <summary>
    /// 将字节数组转换为double类型的值
    /// </summary>
    /// <param name="buf"></param>
    /// <param name="i"></param>
    /// <returns></returns>
    public static double ToDoubleBigEndian(byte[] buf, int i)
    {
        byte[] bytes = new byte[8];
        bytes[7] = buf[i];
        bytes[6] = buf[i + 1];
        bytes[5] = buf[i + 2];
        bytes[4] = buf[i + 3];
        bytes[3] = buf[i + 4];
        bytes[2] = buf[i + 5];
        bytes[1] = buf[i + 6];
        bytes[0] = buf[i + 7];
        return BitConverter.ToDouble(bytes, 0);
    }

    //==============

    [HideInInspector]
    public bool connected = false;
    /// <summary>
    /// Loader coroutine started by DetectProtocol; disconnect paths keep it so they can stop it. It
    /// stays null until DetectProtocol starts a loader in a session, and ReceiveMessages stops it
    /// and sets it back to null on exit.
    /// </summary>
    Coroutine Coroutine_Protocol;
    /// <summary>
    /// Handle of the running ReceiveMessages coroutine; Reconnect and the disable branches stop it
    /// before closing the socket.
    /// </summary>
    Coroutine Coroutine_ReceiveMessages;
    /// <summary>
    /// Socket for the current session. ReceiveMessages replaces it with a new instance on every
    /// connect attempt, so Reconnect and the disable paths close the latest one.
    /// </summary>
    public WebSocket ws;

    float lastFps = 0;
    float prevFps = 0;

    /// <summary>
    /// Smallest gap seen, in seconds, between local wall-clock time and a frame's start timestamp.
    /// LoadPS32 seeds it from the first frame after NowToFrameEstablished is cleared, and lowers it
    /// whenever a frame arrives with a smaller gap.
    /// </summary>
    double NowToFrame;
    /// <summary>
    /// Cleared when ReceiveMessages starts a session and whenever ws.Recv reports no pending
    /// message, so the next header parsed re-seeds NowToFrame.
    /// </summary>
    bool NowToFrameEstablished = false;
    long receivedFrameCount = 0;
    int skippedTime;
    /// <summary>
    /// Set from the HTTP reflectance-mode query in LoadPS32. When true, point reflectance goes into
    /// reflectance_POINTs and reflectance1_POINTs; otherwise it goes into the intensity attribute
    /// of pa and pa1.
    /// </summary>
    bool use_reflectance = false;

    /// <summary>
    /// needToDisconnect is 0 while streaming normally, 1 while paused and 2 while a resume is
    /// pending; only 0 counts as normal play.
    /// </summary>
    public bool IsNormalPlaying()
    {
        return needToDisconnect == 0;
    }

    public void ReportFps(float fps, float t_scale, float t_delta)
    {
    }

    /// <summary>
    /// Status objects that ReceiveMessages and the disable paths switch on and off to show whether
    /// the socket is connected.
    /// </summary>
    public GameObject DisconnectedInfo, ConnectedInfo;
    /// <summary>
    /// Any value above 0 makes the receive loop end the session. The next run of ReceiveMessages
    /// waits in 0.1 s steps while the value is 1, waits 0.25 s if it is 2, and then resets it to 0
    /// before connecting.
    /// </summary>
    int needToDisconnect = 0;

    /// <summary>
    /// Requests a resume-style restart. The running receive loop ends on its next pass, and, when
    /// reconnecting is enabled, the restarted one waits 0.25 s before opening the socket.
    /// </summary>
    public void ResetConnection(float sleep)
    {
        needToDisconnect = 2;
    }

    public void ToggleFalcon()
    {
        falcon_roi_mode = !falcon_roi_mode;
        Debug.Log("ToggleFalcon " + falcon_roi_mode);
    }

    /// <summary>
    /// Steps the pause state from 0 to 1 to 2 and then leaves it at 2, so a first press pauses and
    /// a second one schedules the resume. The UDP client's pause flag is toggled on every press.
    /// </summary>
    public void OnPauseKey()
    {
        if (needToDisconnect != 2)
        {
            needToDisconnect++;
            Debug.Log("Now is " + needToDisconnect);
        }
        UDPClient.Instance.ifPause = !UDPClient.Instance.ifPause;
    }
    /// <summary>
    /// Forces the paused state without touching the UDP client; ResumeOnly below forces a pending
    /// resume, after which the waiting ReceiveMessages proceeds in 0.25 s.
    /// </summary>
    public void PauseOnly()
    {
        needToDisconnect = 1;
    }
    public void ResumeOnly()
    {
        needToDisconnect = 2;
    }
    /// <summary>
    /// Hiding and showing the view switch the whole LiDAR connection off and on through the same
    /// path the network switch uses.
    /// </summary>
    public void BecomeHidden()
    {
        Debug.Log("BecomeHidden " + needToDisconnect + " " + System.DateTime.Now.ToString());
        EnableLiDARConnection(false);
    }
    public void BecomeVisible()
    {
        Debug.Log("BecomeVisible " + needToDisconnect + " " + System.DateTime.Now.ToString());
        EnableLiDARConnection(true);
    }
    public static ws_script Instance { get; private set; }
    /// <summary>
    /// Only the first component to wake becomes Instance; later copies keep running but cannot be
    /// reached through the property.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Sizes the shared buffers from the configured point limit before anything can connect. The
    /// message and pointsData buffers hold 16 bytes per point and the extra arrays 4 ints per
    /// point; pointsData's length is also the largest payload LoadPS32 accepts. With MAX_POINTS =
    /// 655350, each byte buffer is 10,485,600 bytes.
    /// </summary>
    void Start()
    {
        MAX_POINTS = SysConfig.Instance.MAXPOINTS;
        pointsData = new byte[MAX_POINTS * 16];
        message0_CPOINT = new byte[MAX_POINTS * 16];
        extra0_CPOINT = new int[MAX_POINTS * 4];
        message1_CPOINT = new byte[MAX_POINTS * 16];
        extra1_CPOINT = new int[MAX_POINTS * 4];
        message0_POINT = new byte[MAX_POINTS * 16];
        message1_POINT = new byte[MAX_POINTS * 16];
        reflectance_POINTs = new int[MAX_POINTS];
        reflectance1_POINTs = new int[MAX_POINTS];
        
        // Both lookup tables must be filled before LoadPS32 converts any cpoint.
        Sinx();
        Cosx();

        //Override default wesockets params from URL
        string absoluteURL = Application.absoluteURL;
        // Only the part after the last '?' is parsed. Pairs are split on '&' and '=', pairs that
        // do not split into exactly two parts are ignored, and keys match regardless of case, so
        // ?Port=9000&maxbuffersize=4194304 sets port and maxBufferSize.
        if (!string.IsNullOrEmpty(absoluteURL))
        {
            int query = absoluteURL.LastIndexOf('?');
            if (query != -1)
            {
                string[] parameters = absoluteURL.Substring(query).Remove(0, 1).Split(new char[] { '&' });
                foreach (string parameter in parameters)
                {
                    string[] pv = parameter.Split(new char[] { '=' });
                    if (pv.Length == 2)
                    {
                        if (string.Compare(pv[0], "url", true) == 0)
                        {
                            ip = UnityWebRequest.UnEscapeURL(pv[1]);
                            // The url value is also written to WebConnection, so that component
                            // holds the same host as this one.
                            WebConnection.Instance.Ip = ip;
                        }
                        if (string.Compare(pv[0], "port", true) == 0)
                        {
                            port = UnityWebRequest.UnEscapeURL(pv[1]);
                        }
                        if (string.Compare(pv[0], "maxbuffersize", true) == 0)
                        {
                            int.TryParse(pv[1], out maxBufferSize);
                        }
                    }
                }
            }
        }

        Debug.Log("Websockets address - " + ip + ":" + port);
        StartCoroutine(LaterActiveNetConnection());
    }

    /// <summary>
    /// Fires the network switch's OnEvents after a 0.1 s delay, so its handlers run once at
    /// startup, after the other Start methods of that frame.
    /// </summary>
    IEnumerator LaterActiveNetConnection()
    {
        //确保第一次打开显示为启动状态
        yield return new WaitForSeconds(0.1f);
        GlobalRef.Instance.NetSwitch.OnEvents.Invoke();
    }

    public bool Debug5 = false;

    /// <summary>
    /// Debug5 is a one-shot inspector switch: setting it drops every buffered stream byte on the
    /// next frame, and the switch then clears itself.
    /// </summary>
    void Update()
    {
        if (Debug5)
        {
            frame.Clear();
            Debug5 = false;
        }
    }

    void OnApplicationQuit()
    {
        QuitBehaviour();
    }

    /// <summary>
    /// Turns the connection off through the normal disable path first, then stops every coroutine
    /// on this component, including loaders and cooldown timers.
    /// </summary>
    public void QuitBehaviour()
    {
        EnableLiDARConnection(false);
        StopAllCoroutines();
    }

    /// <summary>
    /// Starts a receive session only when none is connected, and keeps its handle in
    /// Coroutine_ReceiveMessages.
    /// </summary>
    public void ConnectAndStart()
    {
        if (!connected)
        {
            Coroutine_ReceiveMessages = StartCoroutine(ReceiveMessages());
        }
    }

    /// <summary>
    /// Reads the first 4 bytes of a session with FinishOneFrame set, so the marker is removed from
    /// frame. Only PTCD320, PS31 and PS32 start a loader coroutine. The loop exits at once if
    /// format is already set, or if the socket failed to connect and connected is false.
    /// </summary>
    IEnumerator DetectProtocol()
    {
        while (connected)
        {
            int startSizeHeader = 4;
            byte[] startHeader = new byte[startSizeHeader];

            if (format != Protocols.Unknown)
                break;

            // Polls once per frame until 4 unread bytes are buffered.
            while (!ReadData(startHeader, startSizeHeader, true))
                yield return null;

            if (ByteArrayCompare(startHeader, ptcdMarker))
            {
                // A PTCD marker must be followed by ' 120' or ' 320'; this second group is also
                // trimmed from frame.
                while (!ReadData(startHeader, startSizeHeader, true))
                    yield return null;
                if (ByteArrayCompare(startHeader, ptcs120Marker))
                {
                    Debug.Log("Detected PTCD120 protocol");
                    format = Protocols.PTCD120;
                    break;
                }
                if (ByteArrayCompare(startHeader, ptcs320Marker))
                {
                    Debug.Log("Detected PTCD320 protocol");
                    format = Protocols.PTCD320;
                    Coroutine_Protocol = StartCoroutine(LoadPS31());
                    break;
                }
            }
            else if (ByteArrayCompare(startHeader, ps21Marker))
            {
                Debug.Log("Detected PS21 protocol");
                format = Protocols.PS21;
                break;
            }
            else if (ByteArrayCompare(startHeader, ps22Marker))
            {
                Debug.Log("Detected PS22 protocol");
                format = Protocols.PS22;
                break;
            }
            else if (ByteArrayCompare(startHeader, ps31Marker))
            {
                Debug.Log("Detected PS31 protocol");
                format = Protocols.PS31;
                Coroutine_Protocol = StartCoroutine(LoadPS31());
                break;
            }
            else if (ByteArrayCompare(startHeader, ps32Marker))
            {
                format = Protocols.PS32;
                Coroutine_Protocol = StartCoroutine(LoadPS32());
                break;
            }

            // Reached both by an unknown first marker and by PTCD followed by anything other than
            // the two known groups. Clearing connected ends the receive loop, which cleans up and
            // tries again.
            Debug.Log("Detected unknown protocol ");
            connected = false;
            break;
        }
    }
    /// <summary>
    /// Counts only unread bytes, so bytes already consumed but not yet trimmed do not throttle
    /// receiving.
    /// </summary>
    bool TooMuchDataInFrame() {
        return (frame.Count - needRemove) > maxBufferSize;
    }

    
    /// <summary>
    /// Number of times the receive loop stopped reading because of TooMuchDataInFrame; it is only
    /// logged.
    /// </summary>
    private int PeakFrequency = 0;
    
    private int ExpandBufferTime = 0;

    /// <summary>
    /// Grows maxBufferSize in 1 MB steps until it exceeds the message by at least 1 MB, notifying
    /// Global after each step. A 2,621,440-byte message against the default limit of 2,097,152
    /// takes two steps and ends at 4,194,304.
    /// </summary>
    void ExpandmaxBufferSize(int datalength)
    {
        while(datalength + OneMB > maxBufferSize)
        {
            maxBufferSize += OneMB;
            Global.Instance.Net_PointCloudBuffer(maxBufferSize);
        }
        ExpandBufferTime++;
        Debug.Log("ExpandmaxBufferSize to " + maxBufferSize);
    }
    /// <summary>
    /// Seconds of extra lag, beyond the best NowToFrame, that LoadPS32 tolerates before it starts
    /// dropping point frames.
    /// </summary>
    float maxFrameDelay = 1.5f;
    public bool Debug1 = false;
    public bool Debug2 = false;
    public bool Debug3 = false;
    public bool Debug4 = false;
    /// <summary>
    /// Set when the last drain stopped because the buffer was full; the receive loop then waits
    /// 0.05 s instead of one frame so the loader can catch up.
    /// </summary>
    [HideInInspector] public bool tooMuchData = false;
    
    /// <summary>
    /// Bytes at the front of frame that ReadData has already copied out for the current record;
    /// reset to 0 when a read with FinishOneFrame removes them.
    /// </summary>
    int needRemove = 0;

    /// <summary>
    /// One connection session. It waits out a pause, opens the socket and starts protocol
    /// detection. Then, once per frame, it drains every queued message into frame until the queue
    /// is empty, too much unread data has piled up, or a disconnect is requested. An error, a
    /// cleared connected flag or needToDisconnect above zero ends the loop. The cleanup then stops
    /// the loader, empties frame, resets format, closes the socket, and restarts this coroutine
    /// when reconnecting is allowed.
    /// </summary>
    IEnumerator ReceiveMessages()
    {
        yield return new WaitForSeconds(0.5f);
        // 重新连接时需要重置帧延迟基准
        NowToFrameEstablished = false;

        // While paused, the coroutine holds here without opening a socket; this is how a pause
        // carries over into the reconnect.
        while (needToDisconnect == 1)
        {
            yield return new WaitForSeconds(0.1f);
            Debug.Log("needToDisconnect = 1");
        }
        if (needToDisconnect == 2)
        {
            yield return new WaitForSeconds(0.25f);
            Debug.Log("needToDisconnect = 2");
        }

        // Cleared before connecting so the drain loop below does not end the new session at once.
        needToDisconnect = 0;

        ws = new WebSocket(new System.Uri("ws://" + ip + ":" + port));

        // Reflectance values from the previous session are zeroed, and FromLidarBool makes
        // LoadPS32 query the reflectance mode again.
        System.Array.Clear(reflectance_POINTs,0, reflectance_POINTs.Length);
        FromLidarBool = true;
        yield return StartCoroutine(ws.Connect());
        // On a failed connect the coroutine waits autoReconnectDelay seconds. DetectProtocol then
        // exits at once, the main loop is skipped, and the cleanup below schedules the next
        // attempt.
        connected = (ws.error == null);
        if (!connected) {
            yield return new WaitForSeconds(autoReconnectDelay);
        }
        StartCoroutine(DetectProtocol());
        WebConnection.Instance.CheckURLInfo(false);

        int receivedLength = 0;
        while (connected)
        {
            // 显示连接成功相关的UI信息，关闭显示连接失败的UI信息
            ConnectedInfo.SetActive(true); DisconnectedInfo.SetActive(false);
            //如果输入框还是可以设置的状态则改为不可设置状态
            if (!(GlobalRef.Instance.LiDARIPInputField.readOnly && GlobalRef.Instance.LiDARPortInputField.readOnly))
            {
                // Locks the address fields while a session runs; the disable paths unlock them.
                GlobalRef.Instance.LiDARIPInputField.readOnly = true;
                GlobalRef.Instance.LiDARIPInputField.onFocusSelectAll = false;
                GlobalRef.Instance.LiDARPortInputField.readOnly = true;
                GlobalRef.Instance.LiDARPortInputField.onFocusSelectAll = false;
            }

            try
            {
                tooMuchData = false;
                // Drains, in one pass, every message received since the last frame; ws.Recv
                // returning null means the queue is empty for now.
                while (true)
                {
                    // 断开websocket连接的情况
                    if (needToDisconnect > 0)
                    {
                        connected = false;
                        break;
                    }
                    // 上一帧的数据还没用完就不再添加新数据
                    if (TooMuchDataInFrame())
                    {
                        if (Debug1)
                        {
                            Debug.Log("Too much data in frame, stop reading " + frame.Count + " " + System.DateTime.Now.ToString());
                        }
                        PeakFrequency++;
                        if (Debug2)
                        {
                            Debug.Log("Too much data in frame, stop reading " + PeakFrequency + " times");
                        }
                        tooMuchData = true;
                        break;
                    }
                    byte[] ba = ws.Recv();
                    if (ba == null)
                    {
                        NowToFrameEstablished = false;
                        break;
                    }
                    // A single message larger than the current limit raises the limit first, so
                    // the message is still appended in full.
                    if (ba.Length > maxBufferSize)
                    {
                        ExpandmaxBufferSize(ba.Length);
                    }
                    receivedLength = ba.Length;
                    DataMonitor.Instance.Overall_FrameReceived += ba.Length;
                    frame.AddRange(ba);
                }
                
                if(Debug3)
                {
                    Debug.Log("Received " + receivedLength + " ,frame left " + frame.Count);
                }

                // A socket error ends the session even if messages were received in this pass.
                if (ws.error != null)
                {
                    Debug.LogError(ws.error);
                    connected = false;
                    break;
                }
                if (!connected)
                    break;
            }
            catch (Exception e)
            {
                // An exception while draining ends the session the same way a socket error does.
                Debug.Log("Error: " + e);
                connected = false;
                break;
            }

            if (tooMuchData)
            {
                yield return new WaitForSeconds(0.05f);
                Debug.Log("Here is too much data");
            }
            else
                yield return null;
        }
        if (Debug4)
        {
            Debug.Log("ReceiveMessages exit " + System.DateTime.Now.ToString());
        }
        // The loader is stopped before frame is cleared, so no loader is left reading from the
        // emptied buffer on the next frame.
        if (Coroutine_Protocol != null)
        {
            StopCoroutine(Coroutine_Protocol);
            Coroutine_Protocol = null;
        }
        try
        {
            frame.Clear();
            // Resetting format lets DetectProtocol run again on the next session's first bytes.
            format = Protocols.Unknown;
            ws.Close();

            Debug.Log("ws.Close()");
        }
        catch (Exception e)
        {
            Debug.Log("Error: " + e);
        }
        // When EnableNetSource is false, because the switch was turned off, the session is not
        // restarted.
        if (autoReconnect && EnableNetSource && !connected)
        {
            Coroutine_ReceiveMessages = StartCoroutine(ReceiveMessages());
            Debug.Log("Reconnect1");
        }
    }

    /// <summary>
    /// Tears down the current session and starts a fresh one at once, without the pause handling of
    /// the exit path. It assumes ws and Coroutine_ReceiveMessages already exist from an earlier
    /// ConnectAndStart.
    /// </summary>
    public void Reconnect()
    {
        // The running receive loop would start its own reconnect as well.
        StopCoroutine(Coroutine_ReceiveMessages);
        if (Coroutine_Protocol != null)
            StopCoroutine(Coroutine_Protocol);
        connected = false;
        frame.Clear();
        format = Protocols.Unknown;
        ws.Close();
        Coroutine_ReceiveMessages = StartCoroutine(ReceiveMessages());
        Debug.Log("Reconnect2");
    }

    /// <summary>
    /// Copies length unread bytes, starting at needRemove, into array. It returns false without
    /// side effects when fewer bytes are buffered, so callers retry next frame. With FinishOneFrame
    /// false the read position just advances; with true, everything read so far in this record is
    /// removed from frame. For example, with 100 bytes buffered and needRemove at 20, ReadData(buf,
    /// 80, true) copies bytes 20 to 99 and leaves frame empty with needRemove at 0.
    /// </summary>
    private bool ReadData(byte[] array, int length, bool FinishOneFrame)
    {
        if (frame.Count - needRemove < length)
            return false;
        frame.CopyTo(needRemove, array, 0, length); // array为输出数据
        needRemove += length;
        DataMonitor.Instance.Overall_FrameProcessed += length;
        if (FinishOneFrame)
        {
            frame.RemoveRange(0, needRemove);
            needRemove = 0;
        }
        return true;
    }

    /// <summary>
    /// 截取64位整数中从pos开始的size位
    /// </summary>
    /// <param name="word"></param>
    /// <param name="pos"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    private ulong ReadBits(ulong word, int pos, int size)
    {
        // Builds a mask of size ones starting at bit pos and shifts the selected bits down, so
        // word 0x00A50000 with pos 16 and size 8 gives 0xA5. size must be below 64: C# takes a
        // ulong shift count modulo 64, so 1ul << 64 would be 1 and the mask 0.
        ulong mask = ((1ul << size) - 1ul) << pos;

        return (word & mask) >> pos;
    }

    /// <summary>
    /// 截取64位整数中从pos开始的size位
    /// </summary>
    /// <param name="word"></param>
    /// <param name="pos"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    private int ReadBits(long word, int pos, int size)
    {
        // Signed variant. The masked, shifted long is narrowed by taking the first 4 bytes from
        // BitConverter.GetBytes, which on little-endian machines are the low 32 bits, so fields
        // wider than 32 bits lose their upper part.
        long mask = ((1L << size) - 1L) << pos;

        return BitConverter.ToInt32(BitConverter.GetBytes((word & mask) >> pos), 0);
    }

    // PTCS320/PS31 Data protocol
    IEnumerator LoadPS31()
    {
        // 帧格式: [4字节句柄长度][4字节句柄ID][4字节帧头长度][帧头][4字节点数据长度][点数据]
        while (connected)
        {
            // Parses PTCD320/PS31 records for as long as connected holds. Each header part is read
            // without trimming and the points block with FinishOneFrame, so a record leaves frame
            // only once it is complete. A handle length other than 4, or a header or points size
            // outside 0 to maxBufferSize, clears connected and ends the session. Sampled points
            // are repacked into 16 bytes each (x, y and z as copied bytes, then reflectance as a
            // float) and sent as mesh 0 with no extra data.
            int longSize = 4;
            byte[] longRead = new byte[4]; 

            while (!ReadData(longRead, longSize, false))
                yield return null;

            int handle_size = ToInt32BigEndian(longRead, 0);
            if (handle_size != longSize)
            {
                Debug.Log("Wrong packet handle size " + handle_size);
                connected = false;
                yield break;
            }

            while (!ReadData(longRead, longSize, false))
                yield return null;

            int handle_id = ToInt32BigEndian(longRead, 0);

            while (!ReadData(longRead, longSize, false))
                yield return null;

            int frameStructSize = ToInt32BigEndian(longRead, 0);
            if (frameStructSize < 0 || frameStructSize > maxBufferSize)
            {
                Debug.Log("Wrong frame header size " + frameStructSize);
                connected = false;
                yield break;
            }
            byte[] frameStructure = new byte[frameStructSize];

            while (!ReadData(frameStructure, frameStructSize, false))
                yield return null;

            PTCD320_PS31_beltarix_frame f = Convert<PTCD320_PS31_beltarix_frame>(frameStructure);

            // ss is the ceiling of pointsNumber / MAX_POINTS, used as a sampling stride so at most
            // MAX_POINTS points are kept. With MAX_POINTS 655350 and 1,000,000 points, ss is 2 and
            // iNumber is 500,000, so every second point is taken. Zero points gives ss 0, which is
            // forced to 1, and iNumber 0.
            int ss = (int)(((long)f.pointsNumber + MAX_POINTS-1) / MAX_POINTS);
            if (ss == 0) ss = 1;
            int iNumber = (int)((f.pointsNumber) / ss);

            while (!ReadData(longRead, longSize, false))
                yield return null;

            int pointsSize = ToInt32BigEndian(longRead, 0);
            if (pointsSize < 0 || pointsSize > maxBufferSize)
            {
                Debug.Log("Wrong pointsSize " + pointsSize);
                connected = false;
                yield break;
            }
            byte[] pointsData = new byte[pointsSize];

            while (!ReadData(pointsData, pointsSize, true))
                yield return null;

            byte[] message = new byte[iNumber * 16];
            int unit_size = 0;
            if (f.pointsNumber > 0)
            {
                // Bytes per point record, derived from the block length; it stays 0 for an empty
                // frame.
                unit_size = System.Convert.ToInt32(pointsSize / f.pointsNumber);
            }

            for (int i = 0; i < iNumber; i++)
            {
                int structOffset = i * ss * unit_size;
                int messageOffset = i * 4 * 4;
                for (int j = 0; j < 12; j++)
                {
                    message[(messageOffset + j)] = pointsData[(structOffset + j)];
                }
                ushort reflectance = 0;
                // 22-byte records keep a one-byte reflectance at offset 18, and 24-byte records a
                // 16-bit value there, read in machine byte order. Any other size logs and stops
                // the loop, so the remaining points in message stay zero.
                if (unit_size == 22) {
                    reflectance = pointsData[structOffset + 16 + 2];
                } else
                if (unit_size == 24)
                {
                    reflectance = System.BitConverter.ToUInt16(pointsData, structOffset + 16 + 2);
                }
                else
                {
                    Debug.Log("bad point size " + unit_size);
                    break;
                }
                // The reflectance is stored as a 4-byte float in the last slot of the point, so
                // 200 becomes the bytes of 200.0f.
                byte[] refl = System.BitConverter.GetBytes((float)reflectance);
                message[(messageOffset + 12)] = refl[0];
                message[(messageOffset + 13)] = refl[1];
                message[(messageOffset + 14)] = refl[2];
                message[(messageOffset + 15)] = refl[3];
            }

            // The whole array is sent even when the loop stopped early.
            PointCloud.Instance.LoadMeshFromWSWithTopic(message, message.Length, null, 0, 0, 0, 0, null, null);
            
            yield return null;
        }
    }

    /// <summary>
    /// Reads a 0xRRGGBB value into an opaque Color32, so 0xFF8000 gives R 255, G 128, B 0; bits
    /// above the lowest 24 are ignored.
    /// </summary>
    public Color32 ToColor(int HexVal)
    {
        byte R = (byte)((HexVal >> 16) & 0xFF);
        byte G = (byte)((HexVal >> 8) & 0xFF);
        byte B = (byte)((HexVal) & 0xFF);
        return new Color32(R, G, B, 255);
    }

    /// <summary>
    /// Adds a and wraps the result into 0 to channelEmphasizeMax - 1 by adding the maximum before
    /// the modulo, so from 0 a step of -1 gives 4, and from 4 a step of +1 gives 0. The wrap holds
    /// for a of at least -channelEmphasizeMax, since C#'s % keeps the sign of the dividend.
    /// </summary>
    public void AdjChannelEmphasize(int a)
    {
        channelEmphasize += a;
        channelEmphasize += channelEmphasizeMax;
        channelEmphasize %= channelEmphasizeMax;
        Debug.Log("Emphasize channel " + channelEmphasize);
    }

    #region sin和cos

    // -9000 到 9000，角度扩大100倍的查找表
    private float[] SinTab = new float[18001];
    /// <summary>
    /// Both tables have 18001 entries. Slot i + 9000 holds the value for i hundredths of a degree,
    /// covering -90 to +90 degrees: slot 0 is -90, slot 9000 is 0, and slot 18000 is +90.
    /// </summary>
    private float[] CosTab = new float[18001];


    public void Sinx()
    {
        // For example, i = 3000 (30.00 degrees) stores 0.5 at slot 12000.
        for (int i = -9000; i <= 9000; i++)
        {
            SinTab[i + 9000] = (float)System.Math.Sin(i * System.Math.PI / 180 * 0.01);
        }
    }

    public void Cosx()
    {
        // Same layout for cosine: slot 9000 holds 1, and slots 0 and 18000 hold values very close
        // to 0.
        for (int i = -9000; i <= 9000; i++)
        {
            CosTab[i + 9000] = (float)System.Math.Cos(i * System.Math.PI / 180 * 0.01);
        }
    }

    #endregion

    /// <summary>
    /// Shared 4-byte buffer for the length fields in LoadPS32, which also replaces it with a new
    /// array for each record.
    /// </summary>
    byte[] longRead = new byte[4];

    /// <summary>
    /// 时间戳起点
    /// </summary>
    private DateTime s = new DateTime(1970, 1, 1);

    //=============================
    /// <summary>
    /// 新协议PS32
    /// </summary>
    IEnumerator LoadPS32()
    {
        // Main PS32 loader. Each record is a 4-byte handle length (which must be 4), a 4-byte
        // handle ID, a header length and header, then a 4-byte payload length and payload. A
        // 76-byte header is parsed as the older layout, and any other length as the newer one.
        // After the lag check, monitoring counters and filters, the payload is dispatched on
        // f.type: 1 points, 2 cpoints, 3 boxes, 4 texts, 5 alarms. pa and pa1 carry per-point
        // intensity for mesh 0 and mesh 1 and live as long as this coroutine.
        Draverix.PointAttributes pa = new Draverix.PointAttributes(SysConfig.Instance.MAXPOINTS);
        Draverix.PointAttributes pa1 = new Draverix.PointAttributes(SysConfig.Instance.MAXPOINTS);
        while (connected)
        {
            #region 数据初始化(断帧)
            longSize = 4;
            longRead = new byte[4];

            //一次循环，读取4个字节
            while (!ReadData(longRead, longSize, false))
                yield return null;

            // Checked first, so a misaligned stream is caught at the first field; clearing
            // connected ends the session, and the reconnect path restarts detection.
            handleSize = ToInt32BigEndian(longRead, 0);
            if (handleSize != longSize)
            {
                Debug.Log("Wrong packet handle size " + handleSize);
                connected = false;
                yield break;
            }

            while (!ReadData(longRead, longSize, false))
                yield return null;

            handleID = ToInt32BigEndian(longRead, 0);

            while (!ReadData(longRead, longSize, false))
                yield return null;

            // The header length is bounded by maxBufferSize, and its value also picks the header
            // layout below.
            frameStructSize = ToInt32BigEndian(longRead, 0);
            if (frameStructSize < 0 || frameStructSize > maxBufferSize)
            {
                Debug.Log("Wrong frame header size " + frameStructSize);
                connected = false;
                yield break;
            }
            frameStructure = new byte[frameStructSize];

            while (!ReadData(frameStructure, frameStructSize, false))
                yield return null;
            #endregion

            // 76字节为旧帧头格式
            if (frameStructSize == 76)
            {
                #region 第一次连接时查询反射率模式
                // Asks the device over HTTP which reflectance mode it uses, on the socket's host
                // and the port text up to its first '/'. A reply that parses to 2 switches
                // reflectance into the separate arrays. FromLidarBool is cleared in the callback
                // once a reply arrives, and ReceiveMessages sets it again for the next session.
                if (FromLidarBool)
                {
                    new BestHTTP.HTTPRequest(new Uri("http://" + ip + ":" + port.Split('/')[0] + "/command/?get_reflectance_mode"), (request, response) =>
                    {
                        if (response != null)
                        {
                            string get_ref_mode_info = response.DataAsText;
                            Debug.Log("get_reflectance_mode: " + get_ref_mode_info);
                            use_reflectance = (float.Parse(get_ref_mode_info) == 2f) ? true : false;

                            FromLidarBool = false;
                        }
                    }).Send();
                }
                #endregion

                // 拿到一帧数据的信息
                PS32_beltarix_cframe_header f = Convert<PS32_beltarix_cframe_header>(frameStructure);
                pa.timestamp = f.tsStart;
                DetailsPanel.Instance.UpdateFrameIndex(f.idx);

                //时间戳单位是微秒
                NewPS32 = false;
                // Header timestamps are in microseconds; dividing by 1,000,000 gives seconds
                // comparable with secondsSinceEpoch.
                tsStart = f.tsStart / 1000000.0;
                tsp = DateTime.UtcNow - s;
                secondsSinceEpoch = tsp.TotalSeconds;
                skipPoints = false;
                receivedFrameCount++;

                // The first frame after NowToFrameEstablished is cleared sets the baseline to its
                // own lag, so that frame is never counted as late.
                if (!NowToFrameEstablished)
                {
                    NowToFrame = secondsSinceEpoch - tsStart;
                    NowToFrameEstablished = true;
                }

                // The lag is secondsSinceEpoch - tsStart. A frame is late when its lag exceeds the
                // smallest lag seen by more than maxFrameDelay. For example, with a best lag of
                // 0.2 s and a current lag of 2.0 s, 2.0 - 1.5 = 0.5 is above 0.2, DeltaTime is 1.8
                // and points are skipped; a lag of 1.6 s gives 0.1 and is not late. A DeltaTime
                // over 100 s stops skipping, and exactly 10 or exactly 100 also leaves skipPoints
                // false.
                if (NowToFrameEstablished)
                {
                    if (secondsSinceEpoch - tsStart < NowToFrame)
                    {
                        NowToFrame = secondsSinceEpoch - tsStart;
                    }

                    if(secondsSinceEpoch - tsStart - maxFrameDelay > NowToFrame)
                    {
                        double DeltaTime = secondsSinceEpoch - tsStart - NowToFrame;

                        if (DeltaTime < 10)
                        {
                            skipPoints = true;
                            Debug.Log("触发了skipPoints,时间差为 " + DeltaTime.ToString("F2") + " 秒,这是在常规延误容忍区间内");
                        }
                        else if (DeltaTime > 10 && DeltaTime < 100)
                        {
                            skipPoints = true;
                            Debug.Log("触发了skipPoints,时间差为 " + DeltaTime.ToString("F2") + " 秒,这可能是循环播放的时间戳循环导致的延迟问题，一般误差量大约就是循环时间");
                        }
                        else if (DeltaTime > 100)
                        {
                            skipPoints = false;
                        }
                    }
                }

                while (!ReadData(longRead, longSize, false))
                    yield return null;

                // A zero or negative payload length skips the record without reading a payload.
                // The header bytes stay in frame, counted by needRemove, until the next complete
                // record trims them.
                pointsSize = ToInt32BigEndian(longRead, 0);
                if (pointsSize <= 0)
                {
                    Debug.Log("Wrong pointsSize or empty pointsSize " + pointsSize);
                    continue;
                }
                // A payload larger than pointsData (16 bytes per configured point) cannot be
                // buffered, so the session ends.
                if (pointsSize > pointsData.Length)
                {
                    Debug.Log("Wrong pointsSize " + pointsSize);
                    connected = false;
                    yield break;
                }

                while (!ReadData(pointsData, pointsSize, true))
                    yield return null;

                // 每个单元的字节数
                unit_size = 0;
                if (f.itemNumber > 0)
                {
                    // Bytes per item: a 2,200-byte payload with 100 items gives 22, and zero items
                    // leave 0.
                    unit_size = pointsSize / f.itemNumber;
                }
                // The ID filter runs after the payload has been consumed, so skipping a frame
                // keeps the stream aligned for the next record.
                if (lidarListenId != -1 && (lidarListenId != handleID))
                {
                    Debug.Log("Skip lidarId " + handleID);
                    continue;
                }

                // A pending pause or restart ends this loader, and ReceiveMessages closes the
                // session on its next pass.
                if (needToDisconnect > 0)
                    break;

                // Monitoring counters: point and cpoint frames on topics 2 to 100 count as static
                // data and those on other topics as dynamic, while box and text frames count as AI
                // data. Frequency_GeneralData counts every frame that gets this far.
                if (DataMonitor.Instance.IsDataMonitorPage)
                {
                    if (f.type == 1 || f.type == 2)
                    {
                        if (f.topic >= 2 && f.topic <= 100)
                        {
                            DataMonitor.Instance.Static_FrameProcessedFlow += pointsSize;
                            DataMonitor.Instance.Frequency_StaticData += 1; 
                        }
                        else
                        {
                            DataMonitor.Instance.Dynamic_FrameProcessedFlow += pointsSize;
                            DataMonitor.Instance.Frequency_DynamicData += 1;
                        }
                    }
                    else if (f.type == 3 || f.type == 4)
                    {
                        DataMonitor.Instance.AI_FrameProcessedFlow += pointsSize;
                        DataMonitor.Instance.Frequency_AIData += 1;
                    }
                }
                DataMonitor.Instance.Frequency_GeneralData++;

                // DynamicPointsOnly drops frames on topics 2 to 100 whatever their type. The
                // fly-back filter drops frames whose idx parity equals FlyBackOdevity, so with
                // FlyBackOdevity 1 the odd-numbered frames are hidden.
                if ((Global.Instance.DynamicPointsOnly && (f.topic >= 2) && (f.topic <= 100)) || (CamViewConfig.Instance.FiltrationFlyBack && f.idx % 2 == (ulong)CamViewConfig.Instance.FlyBackOdevity))
                  continue;

                switch (f.type)
                {
                case 1: // point
                    {
                        // Late frames are dropped only for points and cpoints; box, text and alarm
                        // frames are still shown.
                        if (skipPoints) continue;
                        // Same stride as LoadPS31: the ceiling of itemNumber / MAX_POINTS, at
                        // least 1, keeping at most MAX_POINTS points.
                        ss_POINT = (int)(((long)f.itemNumber + MAX_POINTS-1) / MAX_POINTS);
                        if (ss_POINT == 0) ss_POINT = 1;
                        iNumber_POINT = (int)((f.itemNumber) / ss_POINT);

                        // A size other than 22 or 24 is only logged here. The loop below breaks at
                        // the first point in that case, after that point's 16 bytes have already
                        // been copied.
                        if ((unit_size != 22) && (unit_size != 24) && (f.itemNumber>0))
                        {
                            Debug.Log("BAD point size " + unit_size);
                        }
                        // target_idx_0 and target_idx_1 count the points placed in mesh 0 and mesh
                        // 1. They restart at 0 for each frame, so the shared message buffers are
                        // overwritten from the start.
                        target_idx_0_POINT = 0;
                        target_idx_1_POINT = 0;
                        for (int i = 0; i < iNumber_POINT; i++)
                        {
                            structOffset_POINT = i * ss_POINT * (int)unit_size;
                            // Bit 0x8 of byte 20 of a record marks an ROI point; with
                            // falcon_roi_mode off, every point goes to mesh 0.
                            if (falcon_roi_mode&&(pointsData[structOffset_POINT + 20] & 0x8) == 8)
                            {
                                message_POINT = message1_POINT;
                                msgIdx_POINT = 16 * target_idx_1_POINT;
                                target_idx_1_POINT++;
                            }
                            else
                            {
                                message_POINT = message0_POINT;
                                msgIdx_POINT = 16 * target_idx_0_POINT;
                                target_idx_0_POINT++;
                            }
                            // [0-3]是x，[4-7]是y，[8-11]是z
                            message_POINT[msgIdx_POINT + 0] = pointsData[structOffset_POINT + 0];
                            message_POINT[msgIdx_POINT + 1] = pointsData[structOffset_POINT + 1];
                            message_POINT[msgIdx_POINT + 2] = pointsData[structOffset_POINT + 2];
                            message_POINT[msgIdx_POINT + 3] = pointsData[structOffset_POINT + 3];
                            message_POINT[msgIdx_POINT + 4] = pointsData[structOffset_POINT + 4];
                            message_POINT[msgIdx_POINT + 5] = pointsData[structOffset_POINT + 5];
                            message_POINT[msgIdx_POINT + 6] = pointsData[structOffset_POINT + 6];
                            message_POINT[msgIdx_POINT + 7] = pointsData[structOffset_POINT + 7];
                            message_POINT[msgIdx_POINT + 8] = pointsData[structOffset_POINT + 8];
                            message_POINT[msgIdx_POINT + 9] = pointsData[structOffset_POINT + 9];
                            message_POINT[msgIdx_POINT + 10] = pointsData[structOffset_POINT + 10];
                            message_POINT[msgIdx_POINT + 11] = pointsData[structOffset_POINT + 11];
                            message_POINT[msgIdx_POINT + 12] = pointsData[structOffset_POINT + 12];
                            message_POINT[msgIdx_POINT + 13] = pointsData[structOffset_POINT + 13];
                            message_POINT[msgIdx_POINT + 14] = pointsData[structOffset_POINT + 14];
                            message_POINT[msgIdx_POINT + 15] = pointsData[structOffset_POINT + 15];
                            // For 24-byte records the shifted pair reduces to byte 18 alone: bytes
                            // 0x7F and 0xC0 give 0x7FC0 >> 8 = 127, the same value a 22-byte
                            // record would give.
                            reflectance_POINT = 0;
                            if (unit_size == 22)
                            {
                                reflectance_POINT = pointsData[structOffset_POINT + 16 + 2];
                            }
                            else if (unit_size == 24)
                            {
                                reflectance_POINT = (ushort)(((pointsData[structOffset_POINT + 16 + 2] << 8) + pointsData[structOffset_POINT + 16 + 3]) >> 8);
                            }
                            else
                            {
                                Debug.Log("bad point size " + unit_size);
                                break;
                            }

                            // Reflectance is indexed by the point's slot in its own mesh (msgIdx /
                            // 16), not by its position in the payload.
                            if (use_reflectance)
                            {
                                (message_POINT == message1_POINT ? reflectance1_POINTs : reflectance_POINTs)[msgIdx_POINT / 16] = reflectance_POINT;
                            }
                            else
                            {
                                (message_POINT == message1_POINT ? pa1 : pa).intAttributeDic["intensity"][msgIdx_POINT / 16] = reflectance_POINT;
                            }

                        }

                        // Each non-empty mesh is handed over with its byte count (16 per point),
                        // the topic, mesh index 0 or 1, the frame index, and the matching
                        // reflectance array and attribute set.
                        if (target_idx_0_POINT > 0)
                        {
                            PointCloud.Instance.LoadMeshFromWSWithTopic(message0_POINT, target_idx_0_POINT * 16, null, 0, (int)f.topic, 0, (int)f.idx, reflectance_POINTs, false, pa, 0);
                        }
                        if (target_idx_1_POINT > 0)
                        {
                            PointCloud.Instance.LoadMeshFromWSWithTopic(message1_POINT, target_idx_1_POINT * 16, null, 0, (int)f.topic, 1, (int)f.idx, reflectance1_POINTs, false, pa1, 0);
                        }
                    }
                    break;

                case 2: // cpoint
                    {
                        if (skipPoints) continue;
                        ss_CPOINT = (int)(((long)f.itemNumber + MAX_POINTS-1) / MAX_POINTS);
                        if (ss_CPOINT == 0) ss_CPOINT = 1;
                        iNumber_CPOINT = (int)((f.itemNumber) / ss_CPOINT);
                        // Expected cpoint records are 10 or 12 bytes. The 13-byte case is handled
                        // for the channel below but is still logged here.
                        if ((unit_size != 10) && (unit_size != 12) && (f.itemNumber > 0))
                        {
                            Debug.Log("BAD cpoint size " + unit_size);
                        }
                        // Each converter is pointed at a persistent message buffer. The floats
                        // written through myfloats below are later sent as that same byte buffer,
                        // 16 bytes per point.
                        c0_CPOINT = new ConverterByteFloat();
                        c0_CPOINT.mybytes = message0_CPOINT;
                        c1_CPOINT = new ConverterByteFloat();
                        c1_CPOINT.mybytes = message1_CPOINT;
                        // The 64-bit field read below needs at least 8 bytes per record.
                        tmp_CPOINT = new byte[unit_size];
                        target_idx_0_CPOINT = 0;
                        target_idx_1_CPOINT = 0;
                        for (int i = 0; i < iNumber_CPOINT; i++)
                        {
                            //structOffset_CPOINT是该点在数据中的偏移量
                            int structOffset_CPOINT = i * ss_CPOINT * (int)unit_size;
                            System.Buffer.BlockCopy(pointsData, structOffset_CPOINT, tmp_CPOINT, 0, (int)unit_size);
                            // 取出该点的通道号
                            if (unit_size != 13)
                            {
                                // The channel is bits 1 and 2 of byte 8, giving 0 to 3. 13-byte
                                // records add bit 0 of byte 12 as a third bit, giving 0 to 7; for
                                // example, byte 8 = 0x06 and byte 12 = 0x01 give 4 + 3 = 7.
                                channel_CPOINT = (pointsData[structOffset_CPOINT + 8] & 6) >> 1;
                            }
                            else if (unit_size == 13)
                            {
                                channel_CPOINT = (pointsData[structOffset_CPOINT + 12] & 0x01) * 4 + ((pointsData[structOffset_CPOINT + 8] & 6) >> 1);
                            }
                            // 取出roi标记位
                            is_roi_CPOINT = (pointsData[structOffset_CPOINT + 8] & 0x10) == 0x10;
                            // scan_idx joins byte 9 with the top 3 bits of byte 8, giving 11 bits,
                            // so byte 9 = 0x02 and byte 8 = 0xE0 give 16 | 7 = 23. scan_id joins
                            // bit 7 of byte 6, all of byte 7 and bit 0 of byte 8, giving 10 bits.
                            scan_idx_CPOINT = (pointsData[structOffset_CPOINT + 9] << 3) |
                                        (pointsData[structOffset_CPOINT + 8] >> 5);
                            scan_id_CPOINT = (pointsData[structOffset_CPOINT + 6] >> 7) |
                                            (pointsData[structOffset_CPOINT + 7] << 1) |
                                            ((pointsData[structOffset_CPOINT + 8] & 1) << 9);

                            // ROI-marked points go to mesh 1 only when falcon_roi_mode is on. The
                            // extra array chosen here is also used below to pick the matching
                            // reflectance target.
                            if (falcon_roi_mode && is_roi_CPOINT)
                            {
                                c_CPOINT = c1_CPOINT;
                                // msgIdx_CPOINT counts in groups of four values, as a float index
                                // into myfloats and an int index into extra, so point n of a mesh
                                // sits at 4n in both.
                                msgIdx_CPOINT = 4 * target_idx_1_CPOINT;
                                target_idx_1_CPOINT++;
                                extra_CPOINT = extra1_CPOINT;
                            }
                            else
                            {
                                c_CPOINT = c0_CPOINT;
                                msgIdx_CPOINT = 4 * target_idx_0_CPOINT;
                                target_idx_0_CPOINT++;
                                extra_CPOINT = extra0_CPOINT;
                            }

                            // Assembles bytes 0 to 7 as a little-endian 64-bit word. The radius is
                            // bits 0 to 15, the horizontal angle bits 16 to 28 (13 bits) and the
                            // vertical angle bits 29 to 40 (12 bits).
                            val_CPOINT = tmp_CPOINT[0] | ((ulong)tmp_CPOINT[1] << 8) | ((ulong)tmp_CPOINT[2] << 16) | ((ulong)tmp_CPOINT[3] << 24) | ((ulong)tmp_CPOINT[4] << 32) | ((ulong)tmp_CPOINT[5] << 40) | ((ulong)tmp_CPOINT[6] << 48) | ((ulong)tmp_CPOINT[7] << 56);

                            radiusU_CPOINT = (uint)(val_CPOINT & 65535UL);
                            h_angle_CPOINT = (int)((val_CPOINT >> 16) & 8191);
                            v_angle_CPOINT = (int)((val_CPOINT >> 29) & 4095);
                            // For lidar_type 1, raw vertical values from 1457 to 2047 are wrapped
                            // to negative (1500 becomes -2596) before the general rule below,
                            // which then leaves them alone.
                            if (f.lidar_type == 1 && v_angle_CPOINT > 1456.3556f && v_angle_CPOINT < 2048) v_angle_CPOINT -= 4096;
                            refs = 0;
                            // 10-byte records carry reflectance in byte 9; longer ones carry it in
                            // bytes 10 and 11, little-endian.
                            if (unit_size == 10)
                            {
                                refs = pointsData[structOffset_CPOINT + 9];
                            }
                            else
                            {
                                refs = pointsData[structOffset_CPOINT + 10] | ((uint)pointsData[structOffset_CPOINT + 11] << 8);
                            }
                            // 强调的通道显示为高亮
                            if ( (channelEmphasize > 0) && ((channelEmphasize - 1) == channel_CPOINT) ){
                                refs = 250;
                            }
                            
                            // 补码溢出处理
                            if (h_angle_CPOINT > 4094) h_angle_CPOINT -= 8192;
                            // Raw vertical values above 2046 are treated as negative, so 4095
                            // becomes -1 and 2047 becomes -2049. The horizontal line above does
                            // the same with 8192, so 8191 becomes -1.
                            if (v_angle_CPOINT > 2046) v_angle_CPOINT -= 4096;

                            // The raw radius is divided by 100, so 1234 becomes 12.34.
                            radius_CPOINT = radiusU_CPOINT / 100f;

                            //Table accelerated
                            x_index = (int)(2.1972656f * v_angle_CPOINT + 9000);
                            // Angles map to table slots as raw * 2.1972656 + 9000, truncated: a
                            // vertical value of 100 gives slot 9219 (2.19 degrees), and -1 gives
                            // 8997. x uses the vertical sine, and y and z split the vertical
                            // cosine by the horizontal sine and cosine.
                            y_index = (int)(2.1972656f * h_angle_CPOINT + 9000);
                            t_index = (int)(2.1972656f * v_angle_CPOINT + 9000);
                            z_index = (int)(2.1972656f * h_angle_CPOINT + 9000);
                            x_CPOINT = (radius_CPOINT * SinTab[x_index]);
                            t_CPOINT = (radius_CPOINT * CosTab[t_index]);
                            y_CPOINT = (t_CPOINT * SinTab[y_index]);
                            z_CPOINT = (t_CPOINT * CosTab[z_index]);

                            // Same reflectance routing as for points, indexed by the point's slot
                            // in its own mesh.
                            if (use_reflectance)
                            {
                                (extra_CPOINT == extra1_CPOINT ? reflectance1_POINTs : reflectance_POINTs)[msgIdx_CPOINT / 4] = (ushort)(refs);
                            }
                            else
                            {
                                (extra_CPOINT == extra1_CPOINT ? pa1 : pa).intAttributeDic["intensity"][msgIdx_CPOINT / 4] = (ushort)refs;
                            }
                            
                            // For each point, the float slots hold x, y, z and the radius, and the
                            // int slots below hold channel, scan_id, scan_idx and the ROI flag.
                            c_CPOINT.myfloats[msgIdx_CPOINT + 0] = x_CPOINT;
                            c_CPOINT.myfloats[msgIdx_CPOINT + 1] = y_CPOINT;
                            c_CPOINT.myfloats[msgIdx_CPOINT + 2] = z_CPOINT;
                            c_CPOINT.myfloats[msgIdx_CPOINT + 3] = radius_CPOINT;
                            // 通道
                            extra_CPOINT[msgIdx_CPOINT + 0] = channel_CPOINT;
                            extra_CPOINT[msgIdx_CPOINT + 1] = scan_id_CPOINT;
                            extra_CPOINT[msgIdx_CPOINT + 2] = scan_idx_CPOINT;
                            // 是否为roi内的点
                            extra_CPOINT[msgIdx_CPOINT + 3] = is_roi_CPOINT ? 1 : 0;
                        }
                        // cpoint meshes are sent with their float bytes plus the matching extra
                        // ints (4 per point), with the flag set to true, unlike the point case.
                        if (target_idx_0_CPOINT > 0)
                        {
                            PointCloud.Instance.LoadMeshFromWSWithTopic(message0_CPOINT, target_idx_0_CPOINT * 16, extra0_CPOINT, target_idx_0_CPOINT * 4, (int)f.topic, 0, (int)f.idx, reflectance_POINTs, true, pa, 0);
                        }
                        if (target_idx_1_CPOINT > 0)
                        {
                            PointCloud.Instance.LoadMeshFromWSWithTopic(message1_CPOINT, target_idx_1_CPOINT * 16, extra1_CPOINT, target_idx_1_CPOINT * 4, (int)f.topic, 1, (int)f.idx, reflectance1_POINTs, true, pa1, 0);
                        }
                    }
                    break;

                case 3: // bbox
                    {
                        // 清理该topic之前的数据
                        BoundingBoxesManager.Instance.ClearTopic((int)f.topic);
                        TextsManager.Instance.ClearTopic((int)f.topic);

                        // Clearing happens before the empty check, so a box frame with no items
                        // removes the topic's previous boxes and labels.
                        if (f.itemNumber<=0) continue;

                        // Old box records may carry a text block: 24 bytes of text info at offset
                        // 148 and 64 bytes of text at 172, ending at 236. The recognised sizes are
                        // 104, 116, 148 and 236, and text is read only from records of 236 bytes
                        // or more.
                        text_info_start_BBOX = 148;
                        text_start_BBOX = text_info_start_BBOX + 24;
                        text_end_BBOX = text_start_BBOX + 64;

                        if ((unit_size != 104) && (unit_size != 116) && (unit_size != text_info_start_BBOX) && (unit_size != text_end_BBOX) && (f.itemNumber > 0))
                        {
                            Debug.Log("BAD bbox size " + unit_size);
                        }      

                        // Records shorter than PS32_beltarix_bbox are zero-padded by Convert.
                        tmp_BBOX = new byte[unit_size];
                        has_text_BBOX = false;
                        if (unit_size >= text_end_BBOX)
                        {
                            has_text_BBOX = true;
                        }

                        // A fresh list is built each frame; only type-2 boxes are added, and after
                        // the loop the list replaces the camera's moving-object set.
                        lm_BBOX = new List<MovingObject>(); 
                        tmp2_BBOX = new byte[text_end_BBOX - text_info_start_BBOX];
                        // Old box records have a fixed size, so item i starts at i * unit_size.
                        for (int i = 0; i < (int)f.itemNumber; i++)
                        {
                            System.Array.Copy(pointsData, i * unit_size, tmp_BBOX, 0, unit_size);
                            b_BBOX = Convert<PS32_beltarix_bbox>(tmp_BBOX);
                            
                            #region 滤除需要屏蔽的box类型
                            // A box whose type toggle is off is skipped before a pooled object is
                            // taken; types outside 0 to 10 pass this filter.
                            switch (b_BBOX.type)
                            {
                            case 0:
                                if (!Global.Instance.BBoxOn_Type0) { continue; }
                                break;

                            case 1:
                                if (!Global.Instance.BBoxOn_Type1) { continue; }
                                break;

                            case 2:
                                if (!Global.Instance.BBoxOn_Type2) { continue; }
                                break;

                            case 3:
                                if (!Global.Instance.BBoxOn_Type3) { continue; }
                                break;

                            case 4:
                                if (!Global.Instance.BBoxOn_Type4) { continue; }
                                break;

                            case 5:
                                if (!Global.Instance.BBoxOn_Type5) { continue; }
                                break;
                                
                            case 6:
                                if (!Global.Instance.BBoxOn_Type6) { continue; }
                                break;
                            
                            case 7:
                                if (!Global.Instance.BBoxOn_Type7) { continue; }
                                break;
                            case 8:
                                if (!Global.Instance.BBoxOn_Type8) { continue; }
                                break;
                            case 9:
                                if (!Global.Instance.BBoxOn_Type9) { continue; }
                                break;
                            case 10:
                                if (!Global.Instance.BBoxOn_Type10) { continue; }
                                break;
                            }
                            #endregion

                            // 在mesh池里面取出box
                            obj_BBOX = BoundingBoxesManager.Instance.GetTypeMesh(f.type);

                            // 坐标系转换，x和y互换
                            obj_BBOX.transform.position = new Vector3((float)b_BBOX.y, (float)b_BBOX.x, (float)b_BBOX.z);

                            // Scale takes height, width and depth in that order, and the rotation
                            // uses the pose quaternion with pose_x negated.
                            obj_BBOX.transform.localScale = new Vector3((float)b_BBOX.height, (float)b_BBOX.width, (float)b_BBOX.depth);
                            obj_BBOX.transform.localRotation = new Quaternion(-b_BBOX.pose_x, b_BBOX.pose_y, b_BBOX.pose_z, b_BBOX.pose_w);
                            color_BBOX = new Color();
                            // A non-zero color is a 0xRRGGBB value with its own alpha, and the
                            // child 0 wireframe gets that color doubled for both color and
                            // emission. A zero color falls back to the per-type palette and the
                            // transparency slider.
                            if (b_BBOX.color > 0)
                            {
                                color_BBOX = ToColor((int)b_BBOX.color);
                                color_BBOX.a = b_BBOX.alpha;
                                obj_BBOX.GetComponent<Renderer>().material.SetColor("_Color", color_BBOX);

                                // 修改BBOX子物体的颜色
                                obj_BBOX.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_Color", color_BBOX * 2 * 1);
                                obj_BBOX.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_EmissionColor", color_BBOX * 2 * 1);
                            }
                            else
                            {
                                switch (b_BBOX.type)
                                {
                                    case 0:
                                        color_BBOX = ColorManager.Instance.ColorType0.color;
                                        break;
                                    case 1:
                                        color_BBOX = ColorManager.Instance.ColorType1.color;
                                        break;
                                    case 2:

                                        // Type-2 boxes are colored by their longest side. The
                                        // upper limit comes from the inverted max slider, so
                                        // maxValue 20 with value 5 gives 16.
                                        float CarLength = Mathf.Max(new float[] {b_BBOX.height, b_BBOX.width, b_BBOX.depth});
                                        float minRange = ColorManager.Instance.MinCarLengthLimit.value;
                                        float maxRange = ColorManager.Instance.MaxCarLengthLimit.maxValue -
                                                         ColorManager.Instance.MaxCarLengthLimit.value + 1;
                                        color_BBOX = GetGradientByCarLength(CarLength, minRange, maxRange);
                                        break;
                                    case 3:
                                        color_BBOX = ColorManager.Instance.ColorType3.color;
                                        break;
                                    case 4:
                                        color_BBOX = ColorManager.Instance.ColorType4.color;
                                        break;
                                    case 5:
                                        color_BBOX = ColorManager.Instance.ColorType5.color;
                                        break;
                                    case 6:                                    
                                        color_BBOX = ColorManager.Instance.ColorType6.color;
                                        break;
                                    case 7:
                                        color_BBOX = ColorManager.Instance.ColorType7.color;
                                        break;
                                    case 8:
                                        color_BBOX = ColorManager.Instance.ColorType8.color;
                                        break;
                                    case 9:
                                        color_BBOX = ColorManager.Instance.ColorType9.color;
                                        break;
                                    case 10:
                                        color_BBOX = ColorManager.Instance.ColorType10.color;
                                        break;
                                }

                                // The slider value is a percentage, so 60 gives alpha 0.6.
                                color_BBOX.a = ColorManager.Instance.BBoxTransparentSlider.value / 100f;
                                obj_BBOX.GetComponent<Renderer>().material.SetColor("_Color", color_BBOX);
                                obj_BBOX.GetComponent<Renderer>().material.SetFloat("_AlphaScale", color_BBOX.a);

                                // 修改BBOX子物体的颜色
                                obj_BBOX.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_Color", color_BBOX * 2 * 1);
                                obj_BBOX.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_EmissionColor", color_BBOX * 2 * 1);
                            }

                            BoundingBoxesManager.Instance.AddTopicMesh((int)f.topic, obj_BBOX);

                            // 车辆类型记录为移动物体
                            if (b_BBOX.type == 2)
                            {
                                MovingObject mo_BBOX = new MovingObject(obj_BBOX.transform.position, b_BBOX.id, b_BBOX.type);
                                lm_BBOX.Add(mo_BBOX);
                            }

                            // 带文本的box
                            if (has_text_BBOX && tmp_BBOX[text_start_BBOX]!=0)
                            {
                                // The text block is used only when its first text byte is
                                // non-zero. Its 88 bytes, from 148 to 236, are converted for
                                // position and color, and the 64 text bytes are decoded as UTF-8.
                                System.Array.Copy(tmp_BBOX, text_info_start_BBOX, tmp2_BBOX, 0, (text_end_BBOX - text_info_start_BBOX));
                                bt_BBOX = Convert<PS32_beltarix_bbox_text>(tmp2_BBOX);
                                objt_BBOX = TextsManager.Instance.GetTypeMesh(f.type);

                                objt_BBOX.transform.position = new Vector3((float)bt_BBOX.y, (float)bt_BBOX.x, (float)bt_BBOX.z);
                                
                                t_BBOX = Encoding.UTF8.GetString(tmp_BBOX, text_start_BBOX, (text_end_BBOX - text_start_BBOX));
                                // Label_BBOX is a single-line copy for the label list; the text in
                                // the scene keeps its line breaks unless LabelLinkMode blanks it.
                                Label_BBOX = t_BBOX.Replace("\n", " ");
                                ss_BBOX = "";
                                try
                                {
                                    ss_BBOX = t_BBOX;
                                }
                                catch (System.Exception)
                                {
                                    ss_BBOX = "ERROR TEXT STYLE";
                                }

                                if (!LabelInfomation.Instance.LabelLinkMode)
                                {
                                    objt_BBOX.GetComponent<TextMeshPro>().text = ss_BBOX;
                                }
                                else
                                {
                                    objt_BBOX.GetComponent<TextMeshPro>().text = "";
                                }
                                // The label list is keyed by the item index i within this frame.
                                LabelInfomation.Instance.AddOrUpdateInfo(i, Label_BBOX, objt_BBOX.transform.position, (int)f.itemNumber);
                                objt_BBOX.GetComponent<TextMeshPro>().fontSize = Global.Instance.FontSize;
                                // The text color is set only for a non-zero color; otherwise the
                                // pooled text keeps whatever color it had.
                                if(bt_BBOX.color>0)
                                {
                                    color_BBOX = ToColor((int)bt_BBOX.color);
                                    color_BBOX.a = bt_BBOX.alpha;
                                    objt_BBOX.GetComponent<TextMeshPro>().color = color_BBOX;
                                }
                                TextsManager.Instance.AddTopicMesh((int)f.topic, objt_BBOX);
                            }
                            if (PanelState.Instance.IsPanelOpened(PanelState.AnalysisEnum.DataMonitor))
                            {
                                DataMonitor.Instance.AI_FrameProcessedCount += 1;
                            }
                            if (DataMonitor.Instance.CurrentAIType == b_BBOX.type)
                            {
                                DataMonitor.Instance.AIStatisticsCount += 1;
                            }
                        }

                        // AIStatisticsCount is zeroed after each of ten frames and reported on the
                        // eleventh, so UpdateAIStatistics sees the matching boxes of that single
                        // frame; the cycle then starts over.
                        if (DataMonitor.Instance.AIDataContent.activeSelf)
                        {
                            if (AIMonitorLimitCount < 10)
                            {
                                AIMonitorLimitCount++;
                                DataMonitor.Instance.AIStatisticsCount = 0;
                            }
                            else
                            {
                                AIMonitorLimitCount = 0;
                                DataMonitor.Instance.UpdateAIStatistics();
                            }
                        }

                        GlobalRef.Instance.CameraRViz.setMovingObjs(lm_BBOX);
                    }
                break;

                case 4: // text
                    // Text records are expected to be 128 or 160 bytes: a 60-byte header followed
                    // by the text.
                    if (unit_size != 128 && unit_size != 160 && f.itemNumber > 0)
                    {
                        Debug.Log("BAD text size " + unit_size);
                    }
                    TextsManager.Instance.ClearTopic((int)f.topic);

                    if (f.itemNumber <= 0) continue;   

                    tmp_TEXT = new byte[60];
                    for (int i = 0; i < (int)f.itemNumber; i++)
                    {
                        // Only the 60-byte header goes through Convert; the text is decoded
                        // straight from pointsData, 64 or 128 bytes depending on TextLength64.
                        System.Array.Copy(pointsData, i * unit_size, tmp_TEXT, 0, 60);
                        // 前60字节为文本信息
                        b_TEXT = Convert<PS32_beltarix_text>(tmp_TEXT);

                        obj_TEXT = TextsManager.Instance.GetTypeMesh(f.type);
                        obj_TEXT.transform.position = new Vector3((float)b_TEXT.y, (float)b_TEXT.x, (float)b_TEXT.z);

                        // 文本从第60字节开始，长度为64或128
                        t_TEXT = Encoding.UTF8.GetString(pointsData, i * (int)unit_size + 60, Global.Instance.TextLength64 ? 64 : 128);

                        // 按行和空格拆分文本
                        string[] stringSet = t_TEXT.Split('\n');

                        // Words are counted per line so the text can be rebuilt with the same line
                        // breaks after hidden fields are blanked. For example, 'A B\nC' gives line
                        // counts [2, 1] and words [A, B, C]; with UseInfos[1] false, the rebuild
                        // yields 'A \nC\n'.
                        int[] stringLengthSet = new int[stringSet.Length];
                        List<string> finalStrings = new List<string>();

                        for (int strCnt = 0; strCnt < stringSet.Length; strCnt++)
                        {
                            string[] stringSub =  stringSet[strCnt].Split(' ');
                            for(int subIdx = 0; subIdx < stringSub.Length; subIdx++)
                            {
                                finalStrings.Add(stringSub[subIdx]);
                                stringLengthSet[strCnt]++;
                            }
                        }

                        for (int infoIdx = 0; infoIdx < finalStrings.Count; infoIdx++)
                        {
                            // UseInfos is indexed by word position across the whole text, and
                            // words at positions beyond its length stay visible.
                            if (infoIdx < LabelInfomation.Instance.UseInfos.Length && LabelInfomation.Instance.UseInfos[infoIdx] == false)
                            {
                                finalStrings[infoIdx] = "";
                            }
                        }

                        int count = 0;
                        int strAdd = 0;
                        
                        t_TEXT = "";
                        StringBuilder sb = new StringBuilder();
                        for (int wordIdx = 0; wordIdx < finalStrings.Count; wordIdx++)
                        {
                            sb.Append(finalStrings[wordIdx]);
                            if(count == stringLengthSet[strAdd] - 1)
                            {
                                sb.Append("\n");
                                strAdd++;
                                count = 0;
                            }
                            else
                            {
                                sb.Append(" ");
                                count++;
                            }
                        }
                        t_TEXT = sb.ToString();

                        Label_TEXT = t_TEXT.Replace("\n"," ");
                        ss_TEXT = "";
                        try
                        {
                            ss_TEXT = t_TEXT;
                        }
                        catch (System.Exception)
                        {
                            ss_TEXT = "ERROR TEXT STYLE"; 
                        }
                        
                        if (!LabelInfomation.Instance.LabelLinkMode)
                        {
                            obj_TEXT.GetComponent<TextMeshPro>().text = ss_TEXT;
                        }
                        else
                        {
                            obj_TEXT.GetComponent<TextMeshPro>().text = "";
                        }
                        LabelInfomation.Instance.AddOrUpdateInfo(i, Label_TEXT, obj_TEXT.transform.position, (int)f.itemNumber);
                        obj_TEXT.GetComponent<TextMeshPro>().fontSize = (float)Global.Instance.FontSize;
                        // Text records with color 0 are shown in white.
                        if (b_TEXT.color > 0)
                        {
                            Color tempColor = ToColor((int)b_TEXT.color);
                            tempColor.a = (b_TEXT.alpha);
                            obj_TEXT.GetComponent<TextMeshPro>().color = tempColor;
                            Debug.Log("ss_TEXT: " + ss_TEXT + " | color : " + tempColor.r + " " + tempColor.g + " " + tempColor.b + " " + tempColor.a);
                        }
                        else
                        {
                            obj_TEXT.GetComponent<TextMeshPro>().color = Color.white;
                        }
                        
                        TextsManager.Instance.AddTopicMesh((int)f.topic, obj_TEXT);

                        if (PanelState.Instance.IsPanelOpened(PanelState.AnalysisEnum.DataMonitor))
                        {
                            DataMonitor.Instance.AI_FrameProcessedCount += 1;
                        }
                    }
                    break;

                case 5: // alarm
                    // Alarm records are 264 bytes (an 8-byte header and a 256-byte message) or 296
                    // bytes, which also carry a 4-byte source id at offset 264, read in machine
                    // byte order.
                    if (unit_size != 264 && unit_size != 296 && f.itemNumber > 0)
                    {
                        Debug.Log("BAD alarm size " + unit_size);
                    }

                    if (f.itemNumber <= 0) continue;

                    tmp_ALARM = new byte[8];
                    for (int i = 0; i < (int)f.itemNumber; i++)
                    {
                        System.Array.Copy(pointsData, i * unit_size, tmp_ALARM, 0, 8);
                        b_ALARM = Convert<PS32_beltarix_alarm>(tmp_ALARM);
                        mes_ALARM = Encoding.UTF8.GetString(pointsData, i * (int)unit_size + 8, 256);
                        fromid_ALARM = 0;
                        if (unit_size >= 296)
                        {
                            fromid_ALARM = System.BitConverter.ToUInt32(pointsData, i * (int)unit_size + 8 + 256);
                        }

                        // Alarms are only written to the error log; nothing is shown in the scene.
                        Debug.LogError("LIDAR Alarm from #" + fromid_ALARM + ":  level=" + b_ALARM.level + " code=" + b_ALARM.code + " message='" + mes_ALARM + "'");
                    }
                    break;

                default:
                    break;
                }
            }
            else
            {
                // 新帧头格式
                PS32_beltarix_cframe_header_New f = Convert<PS32_beltarix_cframe_header_New>(frameStructure);
                // New-layout header. Timing and filtering follow the 76-byte branch, except that
                // NewPS32 is set, the fly-back parity filter is not applied, a zero payload length
                // is accepted, and the box payload holds records of varying length.
                pa.timestamp = f.ts_us_Start;
                DetailsPanel.Instance.UpdateFrameIndex(f.idx);

                NewPS32 = true;
                tsStart = f.ts_us_Start / 1000000.0;
                tsp = DateTime.UtcNow - s;
                secondsSinceEpoch = tsp.TotalSeconds;
                skipPoints = false;
                receivedFrameCount++;

                if (!NowToFrameEstablished)
                {
                    NowToFrame = secondsSinceEpoch - tsStart;
                    NowToFrameEstablished = true;
                }

                if (NowToFrameEstablished)
                {
                    if (secondsSinceEpoch - tsStart < NowToFrame)
                    {
                        NowToFrame = secondsSinceEpoch - tsStart;
                    }

                    if (secondsSinceEpoch - tsStart - maxFrameDelay > NowToFrame)
                    {
                        double DeltaTime = secondsSinceEpoch - tsStart - NowToFrame;

                        if (DeltaTime < 10)
                        {
                            skipPoints = true;
                            Debug.Log("触发了skipPoints,时间差为 " + DeltaTime.ToString("F2") + " 秒,这是在常规延误容忍区间内");
                        }
                        else if (DeltaTime > 10 && DeltaTime < 100)
                        {
                            skipPoints = true;
                            Debug.Log("触发了skipPoints,时间差为 " + DeltaTime.ToString("F2") + " 秒,这可能是循环播放的时间戳循环导致的延迟问题，一般误差量大约就是循环时间");
                        }
                        else if (DeltaTime > 100)
                        {
                            skipPoints = false;
                        }
                    }
                }

                while (!ReadData(longRead, longSize, false))
                    yield return null;

                // Unlike the old branch, only negative lengths skip here. A length of 0 goes on to
                // ReadData, which succeeds at once and trims the record.
                pointsSize = ToInt32BigEndian(longRead, 0);
                if (pointsSize < 0)
                {
                    Debug.LogError("Wrong pointsSize " + pointsSize);
                    continue;
                }
                if (pointsSize > pointsData.Length)
                {
                    Debug.LogError("Wrong pointsSize " + pointsSize);
                    connected = false;
                    yield break;
                }

                while (!ReadData(pointsData, pointsSize, true))
                    yield return null;

                unit_size = 0;
                if (f.itemNumber > 0)
                {
                    unit_size = pointsSize / f.itemNumber;
                }
                if (lidarListenId != -1 && (lidarListenId != handleID))
                {
                    Debug.Log("Skip lidarId " + handleID);
                    continue;
                }

                if (needToDisconnect > 0)
                    break;

                if (DataMonitor.Instance.IsDataMonitorPage)
                {
                    if (f.type == 1 || f.type == 2)
                    {
                        if (f.topic >= 2 && f.topic <= 100)
                        {
                            DataMonitor.Instance.Static_FrameProcessedFlow += pointsSize;
                            DataMonitor.Instance.Frequency_StaticData += 1;
                        }
                        else
                        {
                            DataMonitor.Instance.Dynamic_FrameProcessedFlow += pointsSize;
                            DataMonitor.Instance.Frequency_DynamicData += 1;
                        }
                    }
                    else if (f.type == 3 || f.type == 4)
                    {
                        DataMonitor.Instance.AI_FrameProcessedFlow += pointsSize;
                        DataMonitor.Instance.Frequency_AIData += 1;
                    }
                }
                DataMonitor.Instance.Frequency_GeneralData++;

                if (Global.Instance.DynamicPointsOnly && (f.topic >= 2) && (f.topic <= 100))
                    continue;

                switch (f.type)
                {
                case 1: // point
                    {
                        if (skipPoints) continue;
                        ss_POINT = (int)(((long)f.itemNumber + MAX_POINTS - 1) / MAX_POINTS);
                        if (ss_POINT == 0) ss_POINT = 1;
                        iNumber_POINT = (int)((f.itemNumber) / ss_POINT);

                        if ((unit_size != 22) && (unit_size != 24) && (f.itemNumber > 0))
                        {
                            Debug.Log("BAD point size " + unit_size);
                        }
                        target_idx_0_POINT = 0;
                        target_idx_1_POINT = 0;
                        for (int i = 0; i < iNumber_POINT; i++)
                        {
                            structOffset_POINT = i * ss_POINT * (int)unit_size;
                            // Same ROI routing as in the old layout, on bit 0x8 of byte 20.
                            if (falcon_roi_mode && (pointsData[structOffset_POINT + 20] & 0x8) == 8)
                            {
                                message_POINT = message1_POINT;
                                msgIdx_POINT = 16 * target_idx_1_POINT;
                                target_idx_1_POINT++;
                            }
                            else
                            {
                                message_POINT = message0_POINT;
                                msgIdx_POINT = 16 * target_idx_0_POINT;
                                target_idx_0_POINT++;
                            }
                            // New-layout points copy all 16 bytes unchanged, including the last 4
                            // that LoadPS31 replaces with reflectance.
                            for (int j = 0; j < 16; j++)
                            {
                                message_POINT[msgIdx_POINT + j] = pointsData[structOffset_POINT + j];
                            }
                            reflectance_POINT = 0;
                            if (unit_size == 22)
                            {
                                reflectance_POINT = pointsData[structOffset_POINT + 16 + 2];
                            }
                            else if (unit_size == 24)
                            {
                                reflectance_POINT = (ushort)(((pointsData[structOffset_POINT + 16 + 2] << 8) + pointsData[structOffset_POINT + 16 + 3]) >> 8);
                            }
                            else
                            {
                                Debug.Log("bad point size " + unit_size);
                                break;
                            }

                            if (use_reflectance)
                            {
                                (message_POINT == message1_POINT ? reflectance1_POINTs : reflectance_POINTs)[msgIdx_POINT / 16] = reflectance_POINT;
                            }
                            else
                            {
                                (message_POINT == message1_POINT ? pa1 : pa).intAttributeDic["intensity"][msgIdx_POINT / 16] = reflectance_POINT;
                            }
                        }

                        if (target_idx_0_POINT > 0)
                        {
                            PointCloud.Instance.LoadMeshFromWSWithTopic(message0_POINT, target_idx_0_POINT * 16, null, 0, (int)f.topic, 0, (int)f.idx, reflectance_POINTs, false, pa, 0);
                        }
                        if (target_idx_1_POINT > 0)
                        {
                            PointCloud.Instance.LoadMeshFromWSWithTopic(message1_POINT, target_idx_1_POINT * 16, null, 0, (int)f.topic, 1, (int)f.idx, reflectance1_POINTs, false, pa1, 0);
                        }
                    }
                    break;

                case 2: // cpoint
                    {
                        if (skipPoints) continue;
                        ss_CPOINT = (int)(((long)f.itemNumber + MAX_POINTS - 1) / MAX_POINTS);
                        if (ss_CPOINT == 0) ss_CPOINT = 1;
                        iNumber_CPOINT = (int)((f.itemNumber) / ss_CPOINT);
                        if ((unit_size != 10) && (unit_size != 12) && (f.itemNumber > 0))
                        {
                            Debug.Log("BAD cpoint size " + unit_size);
                        }
                        c0_CPOINT = new ConverterByteFloat();
                        c0_CPOINT.mybytes = message0_CPOINT;
                        c1_CPOINT = new ConverterByteFloat();
                        c1_CPOINT.mybytes = message1_CPOINT;
                        tmp_CPOINT = new byte[unit_size];
                        target_idx_0_CPOINT = 0;
                        target_idx_1_CPOINT = 0;
                        for (int i = 0; i < iNumber_CPOINT; i++)
                        {
                            int structOffset_CPOINT = i * ss_CPOINT * (int)unit_size;
                            System.Buffer.BlockCopy(pointsData, structOffset_CPOINT, tmp_CPOINT, 0, (int)unit_size);
                            // New-layout cpoints take only the 2-bit channel, and the vertical
                            // angle gets no lidar_type wrap.
                            channel_CPOINT = (pointsData[structOffset_CPOINT + 8] & 6) >> 1;
                            is_roi_CPOINT = (pointsData[structOffset_CPOINT + 8] & 0x10) == 0x10;
                            scan_idx_CPOINT = (pointsData[structOffset_CPOINT + 9] << 3) |
                                        (pointsData[structOffset_CPOINT + 8] >> 5);
                            scan_id_CPOINT = (pointsData[structOffset_CPOINT + 6] >> 7) |
                                            (pointsData[structOffset_CPOINT + 7] << 1) |
                                            ((pointsData[structOffset_CPOINT + 8] & 1) << 9);

                            if (falcon_roi_mode && is_roi_CPOINT)
                            {
                                c_CPOINT = c1_CPOINT;
                                msgIdx_CPOINT = 4 * target_idx_1_CPOINT;
                                target_idx_1_CPOINT++;
                                extra_CPOINT = extra1_CPOINT;
                            }
                            else
                            {
                                c_CPOINT = c0_CPOINT;
                                msgIdx_CPOINT = 4 * target_idx_0_CPOINT;
                                target_idx_0_CPOINT++;
                                extra_CPOINT = extra0_CPOINT;
                            }

                            val_CPOINT = tmp_CPOINT[0] | ((ulong)tmp_CPOINT[1] << 8) | ((ulong)tmp_CPOINT[2] << 16) | ((ulong)tmp_CPOINT[3] << 24) | ((ulong)tmp_CPOINT[4] << 32) | ((ulong)tmp_CPOINT[5] << 40) | ((ulong)tmp_CPOINT[6] << 48) | ((ulong)tmp_CPOINT[7] << 56);

                            radiusU_CPOINT = (uint)(val_CPOINT & 65535UL);
                            h_angle_CPOINT = (int)((val_CPOINT >> 16) & 8191);
                            v_angle_CPOINT = (int)((val_CPOINT >> 29) & 4095);
                            refs = 0;
                            if (unit_size == 10)
                            {
                                refs = pointsData[structOffset_CPOINT + 9];
                            }
                            else
                            {
                                refs = pointsData[structOffset_CPOINT + 10] | ((uint)pointsData[structOffset_CPOINT + 11] << 8);
                            }
                            if ((channelEmphasize > 0) && ((channelEmphasize - 1) == channel_CPOINT))
                            {
                                refs = 250;
                            }

                            if (h_angle_CPOINT > 4094) h_angle_CPOINT -= 8192;
                            if (v_angle_CPOINT > 2046) v_angle_CPOINT -= 4096;

                            radius_CPOINT = radiusU_CPOINT / 100f;

                            x_index = (int)(2.1972656f * v_angle_CPOINT + 9000);
                            y_index = (int)(2.1972656f * h_angle_CPOINT + 9000);
                            t_index = (int)(2.1972656f * v_angle_CPOINT + 9000);
                            z_index = (int)(2.1972656f * h_angle_CPOINT + 9000);
                            x_CPOINT = (radius_CPOINT * SinTab[x_index]);
                            t_CPOINT = (radius_CPOINT * CosTab[t_index]);
                            y_CPOINT = (t_CPOINT * SinTab[y_index]);
                            z_CPOINT = (t_CPOINT * CosTab[z_index]);

                            if (use_reflectance)
                            {
                                (extra_CPOINT == extra1_CPOINT ? reflectance1_POINTs : reflectance_POINTs)[msgIdx_CPOINT / 4] = (ushort)(refs);
                            }
                            else
                            {
                                (extra_CPOINT == extra1_CPOINT ? pa1 : pa).intAttributeDic["intensity"][msgIdx_CPOINT / 4] = (ushort)refs;
                            }

                            c_CPOINT.myfloats[msgIdx_CPOINT + 0] = x_CPOINT;
                            c_CPOINT.myfloats[msgIdx_CPOINT + 1] = y_CPOINT;
                            c_CPOINT.myfloats[msgIdx_CPOINT + 2] = z_CPOINT;
                            c_CPOINT.myfloats[msgIdx_CPOINT + 3] = radius_CPOINT;
                            extra_CPOINT[msgIdx_CPOINT + 0] = channel_CPOINT;
                            extra_CPOINT[msgIdx_CPOINT + 1] = scan_id_CPOINT;
                            extra_CPOINT[msgIdx_CPOINT + 2] = scan_idx_CPOINT;
                            extra_CPOINT[msgIdx_CPOINT + 3] = is_roi_CPOINT ? 1 : 0;
                        }
                        if (target_idx_0_CPOINT > 0)
                        {
                            PointCloud.Instance.LoadMeshFromWSWithTopic(message0_CPOINT, target_idx_0_CPOINT * 16, extra0_CPOINT, target_idx_0_CPOINT * 4, (int)f.topic, 0, (int)f.idx, reflectance_POINTs, true, pa, 0);
                        }
                        if (target_idx_1_CPOINT > 0)
                        {
                            PointCloud.Instance.LoadMeshFromWSWithTopic(message1_CPOINT, target_idx_1_CPOINT * 16, extra1_CPOINT, target_idx_1_CPOINT * 4, (int)f.topic, 1, (int)f.idx, reflectance1_POINTs, true, pa1, 0);
                        }
                    }
                    break;

                case 3: // bbox
                    // With visual enhancement off, boxes are only drawn. With it on, in the else
                    // branch, the same records also fill nowBBoxMsgArr, which drives the per-box
                    // car models built from the current point mesh.
                    if (!VisualEnhancement.Instance.EnableVisualEnhancement)
                    {
                        BoundingBoxesManager.Instance.ClearTopic((int)f.topic);
                        TextsManager.Instance.ClearTopic((int)f.topic);
                        if (f.itemNumber > 0)
                        {
                            lm_BBOX = new List<MovingObject>();
                            // Each new-layout box is a 310-byte header followed by
                            // beltarix_box_size bytes of point indices, so records vary in length
                            // and boxOffset walks through them. For example, two boxes whose first
                            // index block is 40 bytes start at 0 and at 350. The text offsets
                            // match the old layout, and has_text is set for every record.
                            tmp_BBOX = new byte[310];
                            tmp2_BBOX = new byte[88];
                            text_info_start_BBOX = 148;
                            text_start_BBOX = 172;
                            text_end_BBOX = 236;
                            has_text_BBOX = true;
                            long boxOffset = 0;
                            for (int i = 0; i < (int)f.itemNumber; i++)
                            {
                                // 每个box头为310字节，后接点索引数据
                                if (boxOffset + 310 > pointsSize) break;
                                // The walk stops as soon as a header or an index block would run
                                // past pointsSize, dropping the remaining boxes.
                                System.Array.Copy(pointsData, boxOffset, tmp_BBOX, 0, 310);
                                boxOffset += 310;
                                VEBox.BBox_VE = Convert<PS32_beltarix_bbox_New>(tmp_BBOX);
                                if (VEBox.BBox_VE.beltarix_box_size > 0)
                                {
                                    if ((long)VEBox.BBox_VE.beltarix_box_size > pointsSize - boxOffset) break;
                                    byte[] pointIndexBytes = new byte[(int)VEBox.BBox_VE.beltarix_box_size];
                                    System.Array.Copy(pointsData, boxOffset, pointIndexBytes, 0, VEBox.BBox_VE.beltarix_box_size);
                                    boxOffset += VEBox.BBox_VE.beltarix_box_size;
                                }

                                #region 滤除需要屏蔽的box类型
                                // A skipped box has already advanced boxOffset past its index
                                // block, so the next box is still read from the right place.
                                switch (VEBox.BBox_VE.type)
                                {
                                case 0:
                                    if (!Global.Instance.BBoxOn_Type0) { continue; }
                                    break;
                                case 1:
                                    if (!Global.Instance.BBoxOn_Type1) { continue; }
                                    break;
                                case 2:
                                    if (!Global.Instance.BBoxOn_Type2) { continue; }
                                    break;
                                case 3:
                                    if (!Global.Instance.BBoxOn_Type3) { continue; }
                                    break;
                                case 4:
                                    if (!Global.Instance.BBoxOn_Type4) { continue; }
                                    break;
                                case 5:
                                    if (!Global.Instance.BBoxOn_Type5) { continue; }
                                    break;
                                case 6:
                                    if (!Global.Instance.BBoxOn_Type6) { continue; }
                                    break;
                                case 7:
                                    if (!Global.Instance.BBoxOn_Type7) { continue; }
                                    break;
                                case 8:
                                    if (!Global.Instance.BBoxOn_Type8) { continue; }
                                    break;
                                case 9:
                                    if (!Global.Instance.BBoxOn_Type9) { continue; }
                                    break;
                                case 10:
                                    if (!Global.Instance.BBoxOn_Type10) { continue; }
                                    break;
                                }
                                #endregion

                                // This overload passes the box type as well as the frame type to
                                // the pool.
                                obj_BBOX = BoundingBoxesManager.Instance.GetTypeMesh(f.type, VEBox.BBox_VE.type);
                                obj_BBOX.transform.position = new Vector3(VEBox.BBox_VE.y, VEBox.BBox_VE.x, VEBox.BBox_VE.z);
                                obj_BBOX.transform.localScale = new Vector3(VEBox.BBox_VE.height, VEBox.BBox_VE.width, VEBox.BBox_VE.depth);
                                obj_BBOX.transform.localRotation = new Quaternion(-VEBox.BBox_VE.pose_x, VEBox.BBox_VE.pose_y, VEBox.BBox_VE.pose_z, VEBox.BBox_VE.pose_w);
                                // Types 7 and 9 are drawn turned 90 degrees about z, with radius /
                                // 100 on two axes and the height on the third. Type 7 also places
                                // its warning mark 2 units above the box, while type 9 hides it.
                                if (VEBox.BBox_VE.type == 7)
                                {
                                    obj_BBOX.transform.Rotate(0f, 0f, 90f);
                                    obj_BBOX.transform.localScale = new Vector3(VEBox.BBox_VE.radius / 100f, VEBox.BBox_VE.height, VEBox.BBox_VE.radius / 100f);
                                    obj_BBOX.GetComponent<TopicType>().WarningMark.transform.position = obj_BBOX.transform.position + new Vector3(0f, 2f, 0f);
                                }
                                else if (VEBox.BBox_VE.type == 9)
                                {
                                    obj_BBOX.transform.Rotate(0f, 0f, 90f);
                                    obj_BBOX.transform.localScale = new Vector3(VEBox.BBox_VE.radius / 100f, VEBox.BBox_VE.height, VEBox.BBox_VE.radius / 100f);
                                    obj_BBOX.GetComponent<TopicType>().WarningMark.SetActive(false);
                                }
                                else
                                {
                                    obj_BBOX.transform.localScale = new Vector3(VEBox.BBox_VE.height, VEBox.BBox_VE.width, VEBox.BBox_VE.depth);
                                }

                                color_BBOX = new Color();
                                // Explicit colors set the color and alpha scale directly.
                                // Otherwise the palette color goes through ApplyTypeColor, which
                                // reads obj_BBOX and color_BBOX, so both must be set first.
                                if (VEBox.BBox_VE.color > 0)
                                {
                                    color_BBOX = ToColor(VEBox.BBox_VE.color);
                                    color_BBOX.a = VEBox.BBox_VE.alpha;
                                    obj_BBOX.GetComponent<Renderer>().material.SetColor("_Color", color_BBOX);
                                    obj_BBOX.GetComponent<Renderer>().material.SetFloat("_AlphaScale", color_BBOX.a);
                                    obj_BBOX.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_Color", color_BBOX * 2);
                                    obj_BBOX.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_EmissionColor", color_BBOX * 2);
                                }
                                else
                                {
                                    color_BBOX = GetTypeColor(VEBox.BBox_VE.type, VEBox.BBox_VE.height, VEBox.BBox_VE.width, VEBox.BBox_VE.depth);
                                    color_BBOX.a = ColorManager.Instance.BBoxTransparentSlider.value / 100f;
                                    ApplyTypeColor(VEBox.BBox_VE.type);
                                }

                                BoundingBoxesManager.Instance.AddTopicMesh((int)f.topic, obj_BBOX);

                                if (VEBox.BBox_VE.type == 2)
                                {
                                    MovingObject mo_BBOX = new MovingObject(obj_BBOX.transform.position, VEBox.BBox_VE.id, VEBox.BBox_VE.type);
                                    lm_BBOX.Add(mo_BBOX);
                                }

                                // ShowBoxText reads tmp_BBOX and the text offset fields set above,
                                // and it overwrites color_BBOX, so it runs after the box's color
                                // has been applied.
                                if (has_text_BBOX && tmp_BBOX[text_start_BBOX] != 0)
                                {
                                    ShowBoxText(i, (int)f.type, (int)f.topic, (int)f.itemNumber);
                                }
                                if (PanelState.Instance.IsPanelOpened(PanelState.AnalysisEnum.DataMonitor))
                                {
                                    DataMonitor.Instance.AI_FrameProcessedCount += 1;
                                }
                            }
                            GlobalRef.Instance.CameraRViz.setMovingObjs(lm_BBOX);
                        }
                    }
                    else
                    {
                        BoundingBoxesManager.Instance.ClearTopic((int)f.topic);
                        TextsManager.Instance.ClearTopic((int)f.topic);
                        if (f.itemNumber > 0)
                        {
                            lm_BBOX = new List<MovingObject>();
                            tmp_BBOX = new byte[310];
                            tmp2_BBOX = new byte[88];
                            text_info_start_BBOX = 148;
                            text_start_BBOX = 172;
                            text_end_BBOX = 236;
                            has_text_BBOX = true;
                            long boxOffset = 0;
                            // One entry per item, filled by index i; at the end of the frame the
                            // array becomes preBBoxMsgArr for matching by id.
                            nowBBoxMsgArr = new BBoxMsg[(int)f.itemNumber];
                            for (int i = 0; i < (int)f.itemNumber; i++)
                            {
                                if (boxOffset + 310 > pointsSize) break;
                                System.Array.Copy(pointsData, boxOffset, tmp_BBOX, 0, 310);
                                boxOffset += 310;
                                VEBox.BBox_VE = Convert<PS32_beltarix_bbox_New>(tmp_BBOX);
                                if (VEBox.BBox_VE.beltarix_box_size > 0)
                                {
                                    // box内点的索引
                                    if ((long)VEBox.BBox_VE.beltarix_box_size > pointsSize - boxOffset) break;
                                    byte[] pointIndexBytes = new byte[(int)VEBox.BBox_VE.beltarix_box_size];
                                    System.Array.Copy(pointsData, boxOffset, pointIndexBytes, 0, VEBox.BBox_VE.beltarix_box_size);
                                    boxOffset += VEBox.BBox_VE.beltarix_box_size;
                                    // The index count must be non-negative and fit the block at 4
                                    // bytes per id; otherwise the walk stops. Ids are read as
                                    // 32-bit integers in machine byte order and later index the
                                    // current point mesh.
                                    if (VEBox.BBox_VE.point_index_num < 0 || (long)VEBox.BBox_VE.point_index_num * 4 > pointIndexBytes.Length) break;
                                    nowBBoxMsgArr[i].boxId = VEBox.BBox_VE.id;
                                    if (VEBox.BBox_VE.id == 0)
                                    {
                                        Debug.Log("汽车的id：" + nowBBoxMsgArr[i].boxId);
                                    }
                                    nowBBoxMsgArr[i].pointCount = VEBox.BBox_VE.point_index_num;
                                    int[] pointIds = new int[VEBox.BBox_VE.point_index_num];
                                    for (int j = 0; j < VEBox.BBox_VE.point_index_num; j++)
                                    {
                                        pointIds[j] = BitConverter.ToInt32(pointIndexBytes, j * 4);
                                    }
                                    VEBox.point_index_VE = pointIds;
                                    nowBBoxMsgArr[i].pointIds = pointIds;
                                }

                                obj_BBOX = BoundingBoxesManager.Instance.GetTypeMesh(f.type, VEBox.BBox_VE.type);
                                obj_BBOX.transform.position = new Vector3(VEBox.BBox_VE.y, VEBox.BBox_VE.x, VEBox.BBox_VE.z);
                                nowBBoxMsgArr[i].bboxPos = obj_BBOX.transform.position;
                                obj_BBOX.transform.localScale = new Vector3(VEBox.BBox_VE.height, VEBox.BBox_VE.width, VEBox.BBox_VE.depth);
                                // limitDistance is half the largest side plus 1, so sides of 4.5,
                                // 1.8 and 1.5 give 3.25.
                                float maxSize = VEBox.BBox_VE.height;
                                if (maxSize < VEBox.BBox_VE.width)
                                {
                                    maxSize = VEBox.BBox_VE.width;
                                }
                                if (maxSize < VEBox.BBox_VE.depth)
                                {
                                    maxSize = VEBox.BBox_VE.depth;
                                }
                                nowBBoxMsgArr[i].limitDistance = maxSize / 2f + 1f;
                                obj_BBOX.transform.localRotation = new Quaternion(-VEBox.BBox_VE.pose_x, VEBox.BBox_VE.pose_y, VEBox.BBox_VE.pose_z, VEBox.BBox_VE.pose_w);
                                if (VEBox.BBox_VE.type == 7)
                                {
                                    obj_BBOX.transform.Rotate(0f, 0f, 90f);
                                    obj_BBOX.transform.localScale = new Vector3(VEBox.BBox_VE.radius / 100f, VEBox.BBox_VE.height, VEBox.BBox_VE.radius / 100f);
                                    obj_BBOX.GetComponent<TopicType>().WarningMark.transform.position = obj_BBOX.transform.position + new Vector3(0f, 2f, 0f);
                                }
                                else if (VEBox.BBox_VE.type == 9)
                                {
                                    obj_BBOX.transform.Rotate(0f, 0f, 90f);
                                    obj_BBOX.transform.localScale = new Vector3(VEBox.BBox_VE.radius / 100f, VEBox.BBox_VE.height, VEBox.BBox_VE.radius / 100f);
                                    obj_BBOX.GetComponent<TopicType>().WarningMark.SetActive(false);
                                }
                                else
                                {
                                    obj_BBOX.transform.localScale = new Vector3(VEBox.BBox_VE.height, VEBox.BBox_VE.width, VEBox.BBox_VE.depth);
                                }
                                obj_BBOX.transform.name = "BBox - " + VEBox.BBox_VE.id;
                                // The Euler angles are read after the rotation, and after the
                                // 90-degree turn for types 7 and 9, so the yaw compared with the
                                // previous frame is the one drawn.
                                nowBBoxMsgArr[i].bboxEulerAngle = obj_BBOX.transform.eulerAngles;

                                color_BBOX = new Color();
                                if (VEBox.BBox_VE.color > 0)
                                {
                                    color_BBOX = ToColor(VEBox.BBox_VE.color);
                                    color_BBOX.a = VEBox.BBox_VE.alpha;
                                    // This branch does not filter out box types. For a disabled
                                    // type with an explicit color, the main material keeps its
                                    // pooled color, while the wireframe child is still recolored.
                                    if (IsBBoxTypeOn(VEBox.BBox_VE.type))
                                    {
                                        obj_BBOX.GetComponent<Renderer>().material.SetColor("_Color", color_BBOX);
                                    }
                                    obj_BBOX.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_Color", color_BBOX * 2);
                                    obj_BBOX.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_EmissionColor", color_BBOX * 2);
                                }
                                else
                                {
                                    color_BBOX = GetTypeColor(VEBox.BBox_VE.type, VEBox.BBox_VE.height, VEBox.BBox_VE.width, VEBox.BBox_VE.depth);
                                    color_BBOX.a = ColorManager.Instance.BBoxTransparentSlider.value / 100f;
                                    ApplyTypeColor(VEBox.BBox_VE.type);
                                }
                                // Stored before ShowBoxText can overwrite color_BBOX.
                                nowBBoxMsgArr[i].boxColor = color_BBOX;

                                BoundingBoxesManager.Instance.AddTopicMesh((int)f.topic, obj_BBOX);

                                if (VEBox.BBox_VE.type == 2)
                                {
                                    MovingObject mo_BBOX = new MovingObject(obj_BBOX.transform.position, VEBox.BBox_VE.id, VEBox.BBox_VE.type);
                                    lm_BBOX.Add(mo_BBOX);
                                }

                                if (has_text_BBOX && tmp_BBOX[text_start_BBOX] != 0)
                                {
                                    ShowBoxText(i, (int)f.type, (int)f.topic, (int)f.itemNumber);
                                }
                                if (PanelState.Instance.IsPanelOpened(PanelState.AnalysisEnum.DataMonitor))
                                {
                                    DataMonitor.Instance.AI_FrameProcessedCount += 1;
                                }
                            }

                            if (VisualEnhancement.Instance.EnableVisualEnhancement)
                            {
                                // Point ids refer to the mesh in
                                // PointCloud.tempPointsMeshInstance. If there is none, continue
                                // moves on to the next stream record, so the moving-object update,
                                // the BBOXHideCounter reset and the preBBoxMsgArr swap are all
                                // skipped for this frame.
                                PointsMeshInstance pointsMesh = PointCloud.Instance.tempPointsMeshInstance;
                                if (pointsMesh == null) continue;

                                // 与上一帧的box按id匹配，点数更多的保留上一帧的车辆模型
                                for (int i = 0; i < preBBoxMsgArr.Length; i++)
                                {
                                    // Every previous car is hidden first. A previous car reappears
                                    // only when a current box with the same id has fewer points;
                                    // that box then inherits the car and its points, moved to the
                                    // new position and turned by the yaw difference. Each current
                                    // box matches at most one previous box.
                                    preBBoxMsgArr[i].carParent.SetActive(false);
                                    for (int j = 0; j < nowBBoxMsgArr.Length; j++)
                                    {
                                        if (!nowBBoxMsgArr[j].compared && preBBoxMsgArr[i].boxId == nowBBoxMsgArr[j].boxId)
                                        {
                                            if (preBBoxMsgArr[i].pointCount > nowBBoxMsgArr[j].pointCount)
                                            {
                                                nowBBoxMsgArr[j].pointsPos = preBBoxMsgArr[i].pointsPos;
                                                nowBBoxMsgArr[j].pointCount = preBBoxMsgArr[i].pointCount;
                                                preBBoxMsgArr[i].carParent.SetActive(true);
                                                nowBBoxMsgArr[j].carParent = preBBoxMsgArr[i].carParent;
                                                nowBBoxMsgArr[j].carParent.transform.name = nowBBoxMsgArr[j].boxId.ToString();
                                                nowBBoxMsgArr[j].carParent.transform.position = nowBBoxMsgArr[j].bboxPos;
                                                nowBBoxMsgArr[j].carParent.transform.eulerAngles += new Vector3(0f, nowBBoxMsgArr[j].bboxEulerAngle.y - preBBoxMsgArr[i].bboxEulerAngle.y, 0f);
                                                nowBBoxMsgArr[j].needUpdate = true;
                                            }
                                            nowBBoxMsgArr[j].compared = true;
                                            preBBoxMsgArr[i].needUpdate = true;
                                            break;
                                        }
                                    }
                                }

                                // 未匹配的box根据点云生成新的车辆模型
                                for (int i = 0; i < nowBBoxMsgArr.Length; i++)
                                {
                                    // Boxes without a carried-over car get a new one built from
                                    // the current mesh's points, colors and uvs at their ids; this
                                    // includes matched boxes whose previous car did not have more
                                    // points.
                                    if (!nowBBoxMsgArr[i].needUpdate)
                                    {
                                        nowBBoxMsgArr[i].pointsPos = new Vector3[nowBBoxMsgArr[i].pointCount];
                                        nowBBoxMsgArr[i].colors = new Color[nowBBoxMsgArr[i].pointCount];
                                        nowBBoxMsgArr[i].uvs = new Vector2[nowBBoxMsgArr[i].pointCount];
                                        for (int j = 0; j < nowBBoxMsgArr[i].pointCount; j++)
                                        {
                                            nowBBoxMsgArr[i].pointsPos[j] = pointsMesh.points[nowBBoxMsgArr[i].pointIds[j]];
                                            nowBBoxMsgArr[i].colors[j] = pointsMesh.colors[nowBBoxMsgArr[i].pointIds[j]];
                                            nowBBoxMsgArr[i].uvs[j] = pointsMesh.uvs[nowBBoxMsgArr[i].pointIds[j]];
                                        }
                                        nowBBoxMsgArr[i].carParent = InitializeCarsMesh.Instance.SpawnCar(nowBBoxMsgArr[i].bboxPos, nowBBoxMsgArr[i].pointsPos, nowBBoxMsgArr[i].colors, nowBBoxMsgArr[i].uvs, nowBBoxMsgArr[i].pointCount, nowBBoxMsgArr[i]);
                                        nowBBoxMsgArr[i].carParent.transform.GetChild(0).localPosition = -nowBBoxMsgArr[i].carParent.transform.position;
                                        nowBBoxMsgArr[i].carParent.transform.GetChild(1).localPosition = -nowBBoxMsgArr[i].carParent.transform.position;
                                        nowBBoxMsgArr[i].carParent.transform.name = nowBBoxMsgArr[i].boxId.ToString();
                                        nowBBoxMsgArr[i].carParent.transform.position = nowBBoxMsgArr[i].bboxPos;
                                        nowBBoxMsgArr[i].carParent.transform.eulerAngles = Vector3.zero;
                                    }
                                }
                                // The current array becomes the reference for the next box frame.
                                preBBoxMsgArr = nowBBoxMsgArr;
                            }
                            GlobalRef.Instance.CameraRViz.setMovingObjs(lm_BBOX);
                        }
                    }
                    // Reset after every box frame that reaches the end of this case.
                    PointCloud.Instance.BBOXHideCounter = 0;
                    break;

                case 4: // text
                    if (unit_size != 128 && unit_size != 160 && f.itemNumber > 0)
                    {
                        Debug.Log("BAD text size " + unit_size);
                    }
                    TextsManager.Instance.ClearTopic((int)f.topic);

                    if (f.itemNumber <= 0) continue;

                    tmp_TEXT = new byte[60];
                    for (int i = 0; i < (int)f.itemNumber; i++)
                    {
                        System.Array.Copy(pointsData, i * unit_size, tmp_TEXT, 0, 60);
                        b_TEXT = Convert<PS32_beltarix_text>(tmp_TEXT);

                        obj_TEXT = TextsManager.Instance.GetTypeMesh(f.type);
                        obj_TEXT.transform.position = new Vector3((float)b_TEXT.y, (float)b_TEXT.x, (float)b_TEXT.z);

                        t_TEXT = Encoding.UTF8.GetString(pointsData, i * (int)unit_size + 60, Global.Instance.TextLength64 ? 64 : 128);

                        string[] stringSet = t_TEXT.Split('\n');

                        int[] stringLengthSet = new int[stringSet.Length];
                        List<string> finalStrings = new List<string>();

                        for (int strCnt = 0; strCnt < stringSet.Length; strCnt++)
                        {
                            string[] stringSub = stringSet[strCnt].Split(' ');
                            for (int subIdx = 0; subIdx < stringSub.Length; subIdx++)
                            {
                                finalStrings.Add(stringSub[subIdx]);
                                stringLengthSet[strCnt]++;
                            }
                        }

                        for (int infoIdx = 0; infoIdx < finalStrings.Count; infoIdx++)
                        {
                            if (infoIdx < LabelInfomation.Instance.UseInfos.Length && LabelInfomation.Instance.UseInfos[infoIdx] == false)
                            {
                                finalStrings[infoIdx] = "";
                            }
                        }

                        int count = 0;
                        int strAdd = 0;
                        // 从第一段文本中取出数字
                        string numInfo = "0";
                        // The digits of the first word, read after hidden words are blanked, form
                        // the number passed to AddOrUpdateInfo. The leading '0' makes an empty
                        // result parse as 0, and 'ID12:' gives '012', that is 12.
                        for (int charIdx = 0; charIdx < finalStrings[0].Length; charIdx++)
                        {
                            char info = finalStrings[0][charIdx];
                            if (info >= '0' && info <= '9')
                            {
                                numInfo += info.ToString();
                            }
                        }

                        t_TEXT = "";
                        StringBuilder sb = new StringBuilder();
                        for (int wordIdx = 0; wordIdx < finalStrings.Count; wordIdx++)
                        {
                            sb.Append(finalStrings[wordIdx]);
                            if (count == stringLengthSet[strAdd] - 1)
                            {
                                sb.Append("\n");
                                strAdd++;
                                count = 0;
                            }
                            else
                            {
                                sb.Append(" ");
                                count++;
                            }
                        }
                        t_TEXT = sb.ToString();

                        Label_TEXT = t_TEXT.Replace("\n", " ");
                        ss_TEXT = "";
                        try
                        {
                            ss_TEXT = t_TEXT;
                        }
                        catch (System.Exception)
                        {
                            ss_TEXT = "ERROR TEXT STYLE";
                        }

                        if (!LabelInfomation.Instance.LabelLinkMode)
                        {
                            obj_TEXT.GetComponent<TextMeshPro>().text = ss_TEXT;
                        }
                        else
                        {
                            obj_TEXT.GetComponent<TextMeshPro>().text = "";
                        }
                        LabelInfomation.Instance.AddOrUpdateInfo(i, Label_TEXT, obj_TEXT.transform.position, (int)f.itemNumber, int.Parse(numInfo));
                        obj_TEXT.GetComponent<TextMeshPro>().fontSize = (float)Global.Instance.FontSize;
                        if (b_TEXT.color > 0)
                        {
                            Color tempColor = ToColor((int)b_TEXT.color);
                            tempColor.a = (b_TEXT.alpha);
                            obj_TEXT.GetComponent<TextMeshPro>().color = tempColor;
                            Debug.Log("ss_TEXT: " + ss_TEXT + " | color : " + tempColor.r + " " + tempColor.g + " " + tempColor.b + " " + tempColor.a);
                        }
                        else
                        {
                            obj_TEXT.GetComponent<TextMeshPro>().color = Color.white;
                        }

                        TextsManager.Instance.AddTopicMesh((int)f.topic, obj_TEXT);

                        if (PanelState.Instance.IsPanelOpened(PanelState.AnalysisEnum.DataMonitor))
                        {
                            DataMonitor.Instance.AI_FrameProcessedCount += 1;
                        }
                    }
                    break;

                case 5: // alarm
                    if (unit_size != 264 && unit_size != 296 && f.itemNumber > 0)
                    {
                        Debug.Log("BAD alarm size " + unit_size);
                    }

                    if (f.itemNumber <= 0) continue;

                    tmp_ALARM = new byte[8];
                    for (int i = 0; i < (int)f.itemNumber; i++)
                    {
                        System.Array.Copy(pointsData, i * unit_size, tmp_ALARM, 0, 8);
                        b_ALARM = Convert<PS32_beltarix_alarm>(tmp_ALARM);
                        mes_ALARM = Encoding.UTF8.GetString(pointsData, i * (int)unit_size + 8, 256);
                        fromid_ALARM = 0;
                        if (unit_size >= 296)
                        {
                            fromid_ALARM = System.BitConverter.ToUInt32(pointsData, i * (int)unit_size + 8 + 256);
                        }

                        Debug.LogError("LIDAR Alarm from #" + fromid_ALARM + ":  level=" + b_ALARM.level + " code=" + b_ALARM.code + " message='" + mes_ALARM + "'");
                    }
                    break;

                default:
                    break;
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// 按box类型取颜色，车辆按长度取渐变色
    /// </summary>
    Color GetTypeColor(int type, float height, float width, float depth)
    {
        // Palette lookup shared by both new-layout box branches. Type 2 uses the length gradient,
        // as in the old branch, and types outside 0 to 10 get the default Color, with every
        // component 0.
        Color color = new Color();
        switch (type)
        {
            case 0:
                color = ColorManager.Instance.ColorType0.color;
                break;
            case 1:
                color = ColorManager.Instance.ColorType1.color;
                break;
            case 2:
                float CarLength = Mathf.Max(new float[] { height, width, depth });
                float minRange = ColorManager.Instance.MinCarLengthLimit.value;
                float maxRange = ColorManager.Instance.MaxCarLengthLimit.maxValue -
                                 ColorManager.Instance.MaxCarLengthLimit.value + 1;
                color = GetGradientByCarLength(CarLength, minRange, maxRange);
                break;
            case 3:
                color = ColorManager.Instance.ColorType3.color;
                break;
            case 4:
                color = ColorManager.Instance.ColorType4.color;
                break;
            case 5:
                color = ColorManager.Instance.ColorType5.color;
                break;
            case 6:
                color = ColorManager.Instance.ColorType6.color;
                break;
            case 7:
                color = ColorManager.Instance.ColorType7.color;
                break;
            case 8:
                color = ColorManager.Instance.ColorType8.color;
                break;
            case 9:
                color = ColorManager.Instance.ColorType9.color;
                break;
            case 10:
                color = ColorManager.Instance.ColorType10.color;
                break;
        }
        return color;
    }

    /// <summary>
    /// 将color_BBOX应用到当前box及其线框上
    /// </summary>
    void ApplyTypeColor(int type)
    {
        // Applies color_BBOX to obj_BBOX, both fields set by the caller. Type-5 boxes get the main
        // color scaled by UntrackedBBoxHDR with an alpha scale of 1, and other types keep the
        // color's alpha. The child 0 wireframe gets the plain color and an emission scaled by
        // BBoxWireframeHDR.
        if (type == 5)
        {
            obj_BBOX.GetComponent<Renderer>().material.SetColor("_Color", color_BBOX * Global.Instance.UntrackedBBoxHDR);
            obj_BBOX.GetComponent<Renderer>().material.SetFloat("_AlphaScale", 1f);
        }
        else
        {
            obj_BBOX.GetComponent<Renderer>().material.SetColor("_Color", color_BBOX);
            obj_BBOX.GetComponent<Renderer>().material.SetFloat("_AlphaScale", color_BBOX.a);
        }
        obj_BBOX.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_Color", color_BBOX);
        obj_BBOX.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_EmissionColor", color_BBOX * Global.Instance.BBoxWireframeHDR);
    }

    bool IsBBoxTypeOn(int type)
    {
        // Types outside 0 to 10 report false here, while the skip switches in the box loops let
        // such types through.
        switch (type)
        {
            case 0: return Global.Instance.BBoxOn_Type0;
            case 1: return Global.Instance.BBoxOn_Type1;
            case 2: return Global.Instance.BBoxOn_Type2;
            case 3: return Global.Instance.BBoxOn_Type3;
            case 4: return Global.Instance.BBoxOn_Type4;
            case 5: return Global.Instance.BBoxOn_Type5;
            case 6: return Global.Instance.BBoxOn_Type6;
            case 7: return Global.Instance.BBoxOn_Type7;
            case 8: return Global.Instance.BBoxOn_Type8;
            case 9: return Global.Instance.BBoxOn_Type9;
            case 10: return Global.Instance.BBoxOn_Type10;
        }
        return false;
    }

    /// <summary>
    /// 显示box附带的文本
    /// </summary>
    void ShowBoxText(int index, int frameType, int topic, int itemNumber)
    {
        // Shared text step for new-layout boxes. It needs tmp_BBOX to hold the current box and the
        // three text offsets to be set, and it leaves color_BBOX holding the text color when one
        // is given.
        System.Array.Copy(tmp_BBOX, text_info_start_BBOX, tmp2_BBOX, 0, (text_end_BBOX - text_info_start_BBOX));
        bt_BBOX = Convert<PS32_beltarix_bbox_text>(tmp2_BBOX);
        objt_BBOX = TextsManager.Instance.GetTypeMesh(frameType);
        objt_BBOX.transform.position = new Vector3((float)bt_BBOX.y, (float)bt_BBOX.x, (float)bt_BBOX.z);

        t_BBOX = Encoding.UTF8.GetString(tmp_BBOX, text_start_BBOX, (text_end_BBOX - text_start_BBOX));
        Label_BBOX = t_BBOX.Replace("\n", " ");
        ss_BBOX = "";
        try
        {
            ss_BBOX = t_BBOX;
        }
        catch (System.Exception)
        {
            ss_BBOX = "ERROR TEXT STYLE";
        }

        if (!LabelInfomation.Instance.LabelLinkMode)
        {
            objt_BBOX.GetComponent<TextMeshPro>().text = ss_BBOX;
        }
        else
        {
            objt_BBOX.GetComponent<TextMeshPro>().text = "";
        }
        LabelInfomation.Instance.AddOrUpdateInfo(index, Label_BBOX, objt_BBOX.transform.position, itemNumber);
        objt_BBOX.GetComponent<TextMeshPro>().fontSize = Global.Instance.FontSize;
        if (bt_BBOX.color > 0)
        {
            color_BBOX = ToColor((int)bt_BBOX.color);
            color_BBOX.a = bt_BBOX.alpha;
            objt_BBOX.GetComponent<TextMeshPro>().color = color_BBOX;
        }
        TextsManager.Instance.AddTopicMesh(topic, objt_BBOX);
    }

    /// <summary>
    /// Entry point for the network switch. It records the state, clears meshes and copies the
    /// address fields to the UDP client, then either drives the WebSocket session when
    /// isWebSocketConnectLidar is set or opens or closes the UDP live connection. On enable, a
    /// pending pause is turned into a resume instead of a new connection; on disable, the address
    /// fields are unlocked. A cooldown of 1 s after enabling, or 2 s after disabling, blocks the
    /// switch.
    /// </summary>
    public void EnableLiDARConnection(bool state)
    {
        Debug.Log("EnablePCconnection: " + state);
        DetailsPanel.Instance.ResetDetails();
        GlobalRef.Instance.NetSwitch.isOn = EnableNetSource = state;
        GlobalRef.Instance.NetSwitch.UpdateUI();
        UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.LiDARIPInputField.text;
        UDPClient.Instance.lidarAMsg.LidarPort = GlobalRef.Instance.LiDARPortInputField.text;
        if (state)
        {
            Global.Instance.IsOnlineData = true;
            DirectionMarker.Instance.NeedChangeMesh = true;
            if (DilateQuantification.Instance.CaptruePointsSwitch.isOn)
            {
                DilateQuantification.Instance.UI_EndFunction();
            }
        }
        UDPClient.Instance.NetTypeSwitchBlocker.SetActive(state);
        MeshesManager.Instance.ClearAllMeshData();

        if (Global.Instance.isWebSocketConnectLidar)
        {
            if (EnableNetSource)
            {
                // When paused with autoReconnect on, a ReceiveMessages run is already waiting, so
                // setting 2 lets it reconnect after 0.25 s instead of starting a second session.
                if (needToDisconnect == 1)
                {
                    needToDisconnect = 2;
                }
                else
                {
                    Global.Instance.LocalData_StopLocalBeforeConnectLiDAR();
                    if (SuperSlowMotion.Instance.IsSuperSlowMotionMode)
                    {
                        SuperSlowMotion.Instance.ResetSuperSlowMotionMode();
                    }
                    if (!connected)
                    {
                        ConnectAndStart();
                        Debug.Log("Enable PC connection");
                    }
                }
                StartCoroutine(NetSwitchColdDown(1f));
            }
            else
            {
                if (connected)
                {
                    // The receive coroutine is stopped before the socket is closed, so its own
                    // cleanup and reconnect code does not run.
                    StopCoroutine(Coroutine_ReceiveMessages);
                    // The protocol loader starts only once the stream has told its protocol.
                    if (Coroutine_Protocol != null)
                        StopCoroutine(Coroutine_Protocol);
                    connected = false;
                    ws.Close();
                    frame.Clear();
                    format = Protocols.Unknown;
                    Debug.Log("Disable PC connection with full clear");
                    ConnectedInfo.SetActive(false);
                    DisconnectedInfo.SetActive(true);
                    if (GlobalRef.Instance.LiDARIPInputField.readOnly || GlobalRef.Instance.LiDARPortInputField.readOnly)
                    {
                        GlobalRef.Instance.LiDARIPInputField.readOnly = false;
                        GlobalRef.Instance.LiDARIPInputField.onFocusSelectAll = true;
                        GlobalRef.Instance.LiDARPortInputField.readOnly = false;
                        GlobalRef.Instance.LiDARPortInputField.onFocusSelectAll = true;
                    }
                }
                DetailsPanel.Instance.ResetDetailsPanel();
                LabelInfomation.Instance.NoInfo.SetActive(true);
                StartCoroutine(NetSwitchColdDown(2f));
            }
        }
        else if (EnableNetSource)
        {
            Global.Instance.LocalData_StopLocalBeforeConnectLiDAR();
            if (SuperSlowMotion.Instance.IsSuperSlowMotionMode)
            {
                SuperSlowMotion.Instance.ResetSuperSlowMotionMode();
            }
            // In UDP mode, connected only mirrors the switch; no WebSocket or loader is involved.
            connected = true;
            UDPClient.Instance.EnConnectBeltarixLidarOpenLive(null);
        }
        else
        {
            connected = false;
            UDPClient.Instance.DisConnectLidarOpenLive(null);
        }
        GlobalRef.Instance.FusionNetBlock1.SetActive(EnableNetSource);
        GlobalRef.Instance.FusionNetBlock2.SetActive(EnableNetSource);
    }

    // 网络开关冷却，期间屏蔽开关操作
    IEnumerator NetSwitchColdDown(float ColdTime)
    {
        // Shows NetSwitchBlocker for ColdTime seconds, blocking the switch during that time.
        NetSwitchBlocker.SetActive(true);
        yield return new WaitForSeconds(ColdTime);
        NetSwitchBlocker.SetActive(false);
    }

    public void NetSwitchColdDownTips()
    {
        // Languages other than Chinese and English get no notification.
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                Global.Instance.Notifications("网络链接", "网络连接重置中,请稍后再次操作", true);
                return;
            case MultiLanguage.PresetLanguage.English:
                Global.Instance.Notifications("Net Connection", "Network connection reset. Please try again later", true);
                return;
        }
    }

    IEnumerator needToDisconnectPauseFix()
    {
        // Sets the resume state at once; the 0.1 s wait only delays the end of this coroutine.
        needToDisconnect = 2;
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Toggle-driven variant of the WebSocket branch above, in which the toggle's on state means
    /// the source is off. It skips the isWebSocketConnectLidar check, the UDP path, and the switch
    /// and address updates.
    /// </summary>
    public void EnableLiDARConnection(Toggle toggle)
    {
        EnableNetSource = !toggle.isOn;
        MeshesManager.Instance.ClearAllMeshData();
        if (EnableNetSource)
        {
            if (needToDisconnect == 1)
            {
                needToDisconnect = 2;
            }
            else
            {
                Global.Instance.LocalData_StopLocalBeforeConnectLiDAR();
                if (SuperSlowMotion.Instance.IsSuperSlowMotionMode)
                {
                    SuperSlowMotion.Instance.ResetSuperSlowMotionMode();
                }
                if (!connected)
                {
                    ConnectAndStart();
                    Debug.Log("Enable PC connection");
                }
            }
            StartCoroutine(NetSwitchColdDown(1f));
        }
        else
        {
            if (connected)
            {
                StopCoroutine(Coroutine_ReceiveMessages);
                if (Coroutine_Protocol != null)
                    StopCoroutine(Coroutine_Protocol);
                connected = false;
                ws.Close();
                frame.Clear();
                format = Protocols.Unknown;
                Debug.Log("Disable PC connection");
                ConnectedInfo.SetActive(false);
                DisconnectedInfo.SetActive(true);
                if (GlobalRef.Instance.LiDARIPInputField.readOnly || GlobalRef.Instance.LiDARPortInputField.readOnly)
                {
                    GlobalRef.Instance.LiDARIPInputField.readOnly = false;
                    GlobalRef.Instance.LiDARIPInputField.onFocusSelectAll = true;
                    GlobalRef.Instance.LiDARPortInputField.readOnly = false;
                    GlobalRef.Instance.LiDARPortInputField.onFocusSelectAll = true;
                }
            }
            DetailsPanel.Instance.ResetDetailsPanel();
            LabelInfomation.Instance.NoInfo.SetActive(true);
            StartCoroutine(NetSwitchColdDown(2f));
        }
        GlobalRef.Instance.FusionNetBlock1.SetActive(EnableNetSource);
        GlobalRef.Instance.FusionNetBlock2.SetActive(EnableNetSource);
    }

    void printMemory()
    {
    }

    /// <summary>
    /// 根据车辆长度取渐变色
    /// </summary>
    public Color GetGradientByCarLength(float Length, float min, float max)
    {
        // Maps length linearly onto the car gradient: with min 3 and max 9, a length of 6
        // evaluates at 0.5. Lengths at or below min use 0 and lengths at or above max use 1, while
        // a NaN length matches no branch and returns white.
        Color color = Color.white;
        if (Length <= min)
        {
            color = ColorManager.Instance.UIGradient_CarImage.EffectGradient.Evaluate(0f);
        }
        else if (Length > min && Length < max)
        {
            color = ColorManager.Instance.UIGradient_CarImage.EffectGradient.Evaluate((Length - min) / (max - min));
        }
        else if (Length >= max)
        {
            color = ColorManager.Instance.UIGradient_CarImage.EffectGradient.Evaluate(1f);
        }
        return color;
    }

    /// <summary>
    /// True at the start of each session until the reflectance-mode reply arrives; LoadPS32 sends
    /// the HTTP query while it holds.
    /// </summary>
    bool FromLidarBool = true;

    float TestData_Timer = 0;

    //==================
    #region 新协议type的初始化
    int longSize;

    int handleSize;    //帧头长度
    int handleID;

    int frameStructSize;
    byte[] frameStructure;

    PS32_beltarix_cframe_header OriginCframeHeader;
    PS32_beltarix_cframe_header_forAI NewCframeHeader;

    public int FrameSync_Points;
    public int FrameSync_Box;

    /// <summary>
    /// Start timestamp of the current frame in seconds; secondsSinceEpoch is the wall-clock time in
    /// seconds since the same origin, and their difference is the lag checked in LoadPS32.
    /// </summary>
    double tsStart;
    double secondsSinceEpoch;

    System.TimeSpan tsp;

    /// <summary>
    /// Set per frame by the lag check; when true, only point and cpoint frames are dropped.
    /// </summary>
    bool skipPoints = false;

    int pointsSize;
    /// <summary>
    /// Sized in Start to 16 bytes per configured point; LoadPS32 reuses it for every payload and
    /// rejects larger ones.
    /// </summary>
    byte[] pointsData;    //接收的全部数据

    /// <summary>
    /// Recomputed for each payload as pointsSize / itemNumber, and 0 when the frame has no items.
    /// </summary>
    long unit_size;
    //===
    string mes_ALARM;
    uint fromid_ALARM;
    PS32_beltarix_alarm b_ALARM;
    byte[] tmp_ALARM;
    //===

    byte[] tmp_BBOX;
    byte[] tmp2_BBOX;

    public List<uint> ListradiusU;
    public List<int> ListHAngle;
    public List<int> ListVAngle;

    int ss_POINT;
    int iNumber_POINT;
    int msgIdx_POINT;
    int structOffset_POINT;
    int target_idx_0_POINT;
    int target_idx_1_POINT;

    /// <summary>
    /// Points at message0_POINT or message1_POINT for the current point; those two buffers back
    /// mesh 0 and mesh 1 and are overwritten on every point frame.
    /// </summary>
    byte[] message_POINT;
    byte[] message0_POINT;
    byte[] message1_POINT;
    byte[] byteRefl_POINT;

    int ss_CPOINT;
    int iNumber_CPOINT;
    int msgIdx_CPOINT;
    int target_idx_0_CPOINT;
    int target_idx_1_CPOINT;
    int channel_CPOINT;
    int scan_idx_CPOINT;
    int scan_id_CPOINT;

    /// <summary>
    /// 16 bytes per cpoint (four floats) for mesh 0 and mesh 1, filled through c0_CPOINT and
    /// c1_CPOINT.
    /// </summary>
    byte[] message0_CPOINT;
    byte[] message1_CPOINT;
    byte[] tmp_CPOINT;

    /// <summary>
    /// Four ints per cpoint (channel, scan_id, scan_idx and the ROI flag) for each mesh;
    /// extra_CPOINT points at the one in use.
    /// </summary>
    int[] extra0_CPOINT;
    int[] extra1_CPOINT;
    int[] extra_CPOINT;

    ConverterByteFloat c0_CPOINT;
    ConverterByteFloat c1_CPOINT;
    ConverterByteFloat c_CPOINT;

    bool is_roi_CPOINT;

    ulong val_CPOINT;
    uint radiusU_CPOINT;
    int h_angle_CPOINT;
    int v_angle_CPOINT;
    uint refs;
    ushort reflectance_POINT;

    float radius_CPOINT;
    float x_CPOINT;
    float t_CPOINT;
    float y_CPOINT;
    float z_CPOINT;
    float r_CPOINT;

    // 查找表索引
    int x_index;
    int y_index;
    int t_index;
    int z_index;

    // 反射率数组
    int[] reflectance_POINTs;
    // 反射率数组(ROI网格)
    int[] reflectance1_POINTs;
    #endregion

    //===
    #region 新协议type = 3
    PS32_beltarix_bbox b_BBOX;
    PS32_beltarix_bbox_text bt_BBOX;
    /// <summary>
    /// Holds the header and point ids of the new-layout box being parsed, and is overwritten for
    /// each box.
    /// </summary>
    VisualEnhancementBox VEBox;
    PS32_beltarix_bbox_New BBox_New;

    int bbox_version_BBOX;

    // box附带文本的位置
    int text_info_start_BBOX;
    /// <summary>
    /// Byte offsets into tmp_BBOX, set to 148, 172 and 236 by each box branch before use and read
    /// by ShowBoxText.
    /// </summary>
    int text_start_BBOX;
    int text_end_BBOX;
    bool has_text_BBOX;
    String t_BBOX;
    String ss_BBOX;
    String Label_BBOX;
    /// <summary>
    /// Current pooled box and text objects; ApplyTypeColor and ShowBoxText work on these fields
    /// instead of on parameters.
    /// </summary>
    GameObject obj_BBOX;
    GameObject objt_BBOX;
    /// <summary>
    /// Shared color slot: box coloring writes it first and ShowBoxText may then overwrite it with
    /// the text color.
    /// </summary>
    Color color_BBOX = new Color();

    [HideInInspector]
    public List<MovingObject> lm_BBOX;

    /// <summary>
    /// Frame counter for the AI statistics cycle in the old box branch, running from 0 to 10.
    /// </summary>
    int AIMonitorLimitCount;

    /// <summary>
    /// Per-box state of the current frame (id, points, pose, color and car object) in the
    /// enhancement branch.
    /// </summary>
    public BBoxMsg[] nowBBoxMsgArr;
    /// <summary>
    /// Previous frame's box state; it starts empty, so the first frame spawns a car for every
    /// entry.
    /// </summary>
    private BBoxMsg[] preBBoxMsgArr = new BBoxMsg[0];
    #endregion

    #region 新协议type = 4
    /// <summary>
    /// 60-byte header buffer for text records, reused for each item.
    /// </summary>
    byte[] tmp_TEXT;

    PS32_beltarix_text b_TEXT;

    String t_TEXT;
    String Label_TEXT;
    String ss_TEXT;

    GameObject obj_TEXT;
    #endregion

    int yieldcount1 = 0;
    int yieldcount2 = 0;
    int yieldcount3 = 0;
    int yieldcount4 = 0;
    int yieldcount5 = 0;
    int yieldcount6 = 0;
    int yieldcount7 = 0;
    int yieldcount8 = 0;
    int yieldcount9 = 0;
    float yieldcounttimer = 0;

    float NetSwitchColdDownTimer;
    /// <summary>
    /// Object that NetSwitchColdDown shows during the switch cooldown.
    /// </summary>
    public GameObject NetSwitchBlocker;
}
