/*
 * Holds one lidar's connection settings together with the buffers that its receive and parse
 * pipeline shares. These are queues for frames, raw xyzr bytes and point byte arrays, plus
 * per-point arrays sized from SysConfig.Instance.MAXPOINTS when the object is built. Only the
 * point-bytes queue is a ConcurrentQueue, so only it can be used by different threads without
 * extra locking. The other two queues are plain Queue instances.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Draverix;

using UnityEngine;

public class LidarMessage
{
    private string lidarName;
    private string lidarIP;
    private string lidarPort;
    private byte lidarType;
    public int BeltarixItemType = -1;
    public int BeltarixItemType_Record = -1;
    private Queue<beltarix_cframe_pcd> cframeQueue;
    private Queue<byte[]> xyzrQueue;
    /// <summary>
    /// This queue is assigned in the constructor, so it is non-null unless a caller sets the
    /// property to null.
    /// </summary>
    private ConcurrentQueue<byte[]> pointBytesArrayQueue = null;
    public bool ifPause = false;
    public bool HaveTable = false;
    public bool canRecvMsg;
    public Task ParseDataTask;
    public Coroutine PlayCoroutine;
    public CancellationTokenSource tokenSource;
    public CancellationToken cancellationToken;
    public int[] reflectance_POINTs;
    public int[] extra;
    public PointAttributes pa;
    public Queue<float> delayedDataQueue;
    public beltarix_cframe_pcd item;
    int handel_id;
    int lidarTopic;
    public byte[] message0;
    public byte[] message1;
    private byte[] anglehv_table;
    public byte major_version;

    /// <summary>
    ///     Constructor.
    /// </summary>
    public LidarMessage(string ip, string port, int topic, string name)
    {
        lidarName = name;
        lidarIP = ip;
        lidarPort = port;
        cframeQueue = new Queue<beltarix_cframe_pcd>();
        xyzrQueue = new Queue<byte[]>();
        pointBytesArrayQueue = new ConcurrentQueue<byte[]>();
        lidarTopic = topic;
        delayedDataQueue = new Queue<float>();
        tokenSource = new CancellationTokenSource();

        pa = new PointAttributes(SysConfig.Instance.MAXPOINTS);
        reflectance_POINTs = new int[SysConfig.Instance.MAXPOINTS];
        // The array holds four ints per point: with MAXPOINTS of 1000 it has 4000 entries.
        extra = new int[SysConfig.Instance.MAXPOINTS * 4];

        // This fixed-size buffer is allocated up front, and the AngleHV_Table setter can replace
        // it with an array of any length.
        anglehv_table = new byte[300000];
    }

    /// <summary>
    ///     Lidar name.
    /// </summary>
    public string LidarName
    {
        get => lidarName;
        set => lidarName = value;
    }

    /// <summary>
    ///     Lidar ip.
    /// </summary>
    public string LidarIP
    {
        get => lidarIP;
        set => lidarIP = value;
    }

    /// <summary>
    ///     Listen port.
    /// </summary>
    public string LidarPort
    {
        // The setter keeps only the text before the first '/', so "2368/udp" is stored as "2368"
        // and a value without '/' is stored whole. A null value throws a NullReferenceException.
        get => lidarPort; set => lidarPort = value.Split('/')[0];
    }

    /// <summary>
    ///     The queue for cframe_pcd items.
    /// </summary>
    public Queue<beltarix_cframe_pcd> CframeQueue
    {
        get => cframeQueue;
        set => cframeQueue = value;
    }

    /// <summary>
    ///     Xyzr queue.
    /// </summary>
    public Queue<byte[]> XyzrQueue
    {
        get => xyzrQueue;
        set => xyzrQueue = value;
    }

    public byte LidarType
    {
        get
        {
            return lidarType;
        }

        set
        {
            lidarType = value;
        }
    }

    public int Handel_id { get => handel_id; set => handel_id = value; }
    public ConcurrentQueue<byte[]> PointBytesArrayQueue { get => pointBytesArrayQueue; set => pointBytesArrayQueue = value; }
    public int LidarTopic { get => lidarTopic; set => lidarTopic = value; }
    public byte[] AngleHV_Table { get => anglehv_table; set => anglehv_table = value; }
}
