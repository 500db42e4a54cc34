using System;
using TMPro;
using UnityEngine;

/// <summary>
/// The details panel of the 3D view: the point count, timestamp and index of the frame last
/// shown. PointCloud and ws_script write them as frames arrive; ws_script resets them when the
/// LiDAR connection is switched on or off.
/// </summary>
public class DetailsPanel : MonoBehaviour
{
    public static DetailsPanel Instance { get; private set; }

    public TextMeshProUGUI PointCountText;  // points of the frame, before filtering
    public TextMeshProUGUI TimestampText;   // start time of the frame
    public TextMeshProUGUI FrameIndexText;  // index of the frame

    // Text shown where there is no value.
    private const string NoValue = "-";

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void Start()
    {
        ResetDetailsPanel();
    }

    public void UpdatePointCount(int count)
    {
        PointCountText.text = count.ToString();
    }

    /// <summary>
    /// Frame timestamps are microseconds since 1970-01-01 UTC; they are shown in local time to the
    /// millisecond, e.g. 1700000000000000 gives "2023/11/14 22:13:20.000" in UTC. Frames without a
    /// timestamp (0) show "-".
    /// </summary>
    public void UpdateTimestamp(double timestamp)
    {
        double ms = timestamp / 1000.0;
        if (ms <= 0 || ms > DateTimeOffset.MaxValue.ToUnixTimeMilliseconds())
        {
            TimestampText.text = NoValue;
            return;
        }
        TimestampText.text = DateTimeOffset.FromUnixTimeMilliseconds((long)ms).LocalDateTime.ToString("yyyy/MM/dd HH:mm:ss.fff");
    }

    public void UpdateFrameIndex(ulong index)
    {
        FrameIndexText.text = index.ToString();
    }

    /// <summary>A connection switch: no frame yet, so 0 points at frame 0 and no timestamp.</summary>
    public void ResetDetails()
    {
        UpdatePointCount(0);
        UpdateFrameIndex(0);
        TimestampText.text = NoValue;
    }

    /// <summary>No source connected: every text shows "-".</summary>
    public void ResetDetailsPanel()
    {
        PointCountText.text = NoValue;
        TimestampText.text = NoValue;
        FrameIndexText.text = NoValue;
    }
}
