/*
 * Layout and type codes for recorded lidar data: a frame header with fixed byte offsets, record
 * and playback file kinds, protocol ids, frame payload types, and a box paired with point index
 * arrays.
 */
using System;
using System.Runtime.InteropServices;

using Draverix;

/// <summary>
/// Explicit offsets pin each field with no alignment padding: the doubles sit at bytes 12 and 20,
/// the point count at 28, and tsSyncType ends the layout at byte 40.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct PTCD320_PS31_beltarix_frame
{
    [FieldOffset(0)]
    public UInt64 idx;

    [FieldOffset(8)]
    public UInt16 subIdx;
    [FieldOffset(10)]
    public UInt16 subSeg;

    [FieldOffset(12)]
    public double tsStart;
    [FieldOffset(20)]
    public double tsEnd;

    [FieldOffset(28)]
    public UInt32 pointsNumber;

    [FieldOffset(32)]
    public Char confidence;
    [FieldOffset(33)]
    public Char reserved1;
    [FieldOffset(34)]
    public Char reserved2;
    [FieldOffset(35)]
    public Char reserved3;

    [FieldOffset(36)]
    public Int32 tsSyncType;
}

public enum RecordType
{
    beltarix_pc = 0,
    beltarix_pc_xyz = 1,
    pcd = 2,
    pcd_binary = 3,
    csv = 4
};

public enum PlayingFilesType
{
    record = 0,
    multiRecord = 1,
    multiPcd = 2,
    /// <summary>
    /// other has no explicit value, so it takes 3, one after multiPcd.
    /// </summary>
    other
};

enum Protocols
{
    PTCD120 = 0,
    PTCD320 = 1,
    PS21 = 2,
    PS22 = 3,
    PS31 = 4,
    PS32 = 5,
    Unknown = 6
};

enum beltarix_cframe_type
{
    BELTARIX_CFRAME_NONE = 0,		/// None
    BELTARIX_CFRAME_POINT = 1,		/// payload is beltarix_point (a * N)
    BELTARIX_CFRAME_CPOINT = 2,		/// payload is beltarix_cpoint (a * N)
    BELTARIX_CFRAME_BBOX = 3,       /// payload is PS31_beltarix_bbox_NewBBoxes type
    BELTARIX_CFRAME_TEXT = 4,
    BELTARIX_CFRAME_ALARM = 5,
    BELTARIX_CFRAME_CPOINT_EXT = 6,
    /// <summary>
    /// Takes 7, one past BELTARIX_CFRAME_CPOINT_EXT.
    /// </summary>
    BELTARIX_CFRAME_MAX
};

struct VisualEnhancementBox
{
    public PS32_beltarix_bbox_New BBox_VE;
    /// <summary>
    /// Carries the same box's point indices both as an int array and as a byte array.
    /// </summary>
    public int[] point_index_VE;
    public byte[] point_index_VE_byte;
}
