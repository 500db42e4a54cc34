using UnityEngine;

/// <summary>
/// Value ranges of the debug render modes (RenderMode 3 and up), set in the inspector. PointCloud
/// maps a point's value v to the universal colour scale as (v - Min) / (Max - Min), and
/// ShowIntensityValue reads the universal range back for the legend under the cursor.
/// </summary>
public class DebugMode : MonoBehaviour
{
    public static DebugMode Instance;

    /// <summary>
    /// When set, the channel, scanline, index, ROI, facet, topic and second-return modes all use
    /// the universal range instead of their own colours or ranges.
    /// </summary>
    public bool UseUniversalValue;
    public int MaxUniversalValue = 100;
    public int MinUniversalValue = 0;

    // Scanline mode colours by scan_id (extra[i * 4 + 1], 10 bits).
    public int MaxScanlineValue = 1023;
    public int MinScanlineValue = 0;

    // Index mode colours by scan_idx (extra[i * 4 + 2], 14 bits).
    public int MaxIndexValue = 16383;
    public int MinIndexValue = 0;

    // Scanline-sequence mode colours by the point's position within its run of equal scanlines.
    public int MaxScanlineSequenceValue = 1000;
    public int MinScanlineSequenceValue = 0;

    // Axis-distance mode colours by one coordinate of the point, in metres.
    public float MaxAxisDistanceValue = 100f;
    public float MinAxisDistanceValue = -100f;

    void Awake()
    {
        if (Instance == null) { Instance = this; }
    }
}
