/*
 * Declares binary layouts for frame headers, bounding boxes, text labels, alarms and point frames,
 * each field pinned to an explicit byte offset so raw bytes map onto the struct field by field.
 * The PS22, PS32, _New and _ForAI/_forAI variants share a leading layout and differ in field
 * widths and in where later fields land. Because the same bytes decode differently under each
 * variant, a reader must choose the struct that matches the sender's format before reading any
 * field. Converter and ConverterByteFloat overlay a byte[] and a float[] reference at offset 0, so
 * one array object can be viewed as either type.
 */
using System.Runtime.InteropServices;
using System;

/// <summary>
/// Both fields are references at the same offset, so assigning mybytes makes myfloats name the same
/// array object. Element reads through myfloats take four bytes each, but its Length still reports
/// the byte count: a 16-byte array holds 4 floats, not 16.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct Converter
{
    [FieldOffset(0)]
    public byte[] mybytes;
    [FieldOffset(0)]
    public float[] myfloats;
}
/// <summary>
/// Same overlay as Converter, with the same two fields at the same offset, so either struct gives
/// the same byte-to-float view.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct ConverterByteFloat
{
    [FieldOffset(0)]
    public byte[] mybytes;
    [FieldOffset(0)]
    public float[] myfloats;
}


/// <summary>
/// Position floats at 0–11, size at 12–23 and four pose floats at 24–39 match PS32_beltarix_bbox.
/// label, value, type and id at 52–67 and the two 16-bit fields at 68–71 also match.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct PS22_beltarix_bbox
{
    [FieldOffset(0)]
    public float x;
    [FieldOffset(4)]
    public float y;
    [FieldOffset(8)]
    public float z;
    [FieldOffset(12)]
    public float width;
    [FieldOffset(16)]
    public float height;
    [FieldOffset(20)]
    public float depth;
    [FieldOffset(24)]
    public float pose_w;
    [FieldOffset(28)]
    public float pose_x;
    [FieldOffset(32)]
    public float pose_y;
    [FieldOffset(36)]
    public float pose_z;
    /// <summary>
    /// The three speeds are ints here but floats in PS32_beltarix_bbox at the same offsets 40–51,
    /// so the same bytes decode to unrelated values under the two structs.
    /// </summary>
    [FieldOffset(40)]
    public int speed_x;
    [FieldOffset(44)]
    public int speed_y;
    [FieldOffset(48)]
    public int speed_z;
    [FieldOffset(52)]
    public int label;
    [FieldOffset(56)]
    public int value;
    [FieldOffset(60)]
    public int type;
    [FieldOffset(64)]
    public int id;
    [FieldOffset(68)]
    public Int16 confidence;
    [FieldOffset(70)]
    public Int16 priority;
    /// <summary>
    /// Bytes 72–87 carry no field here; alpha sits at 88 as in PS32_beltarix_bbox.
    /// </summary>
    [FieldOffset(88)]
    public float alpha;
    /// <summary>
    /// color and style are uint here but int in PS32_beltarix_bbox at offsets 92 and 96, so a value
    /// above int.MaxValue reads as negative there.
    /// </summary>
    [FieldOffset(92)]
    public uint color;
    [FieldOffset(96)]
    public uint style;
    /// <summary>
    /// One byte here, where PS32_beltarix_bbox has a four-byte int at the same offset.
    /// </summary>
    [FieldOffset(100)]
    public byte ts_100us;
}

/// <summary>
/// A 48-byte header: an 8-byte idx, two 16-bit sub fields at 8 and 10, and doubles at 12 and 20.
/// type, topic and itemNumber follow at 28–39, then confidence and three reserved fields at 40–43,
/// and tsSyncType at 44.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct PS22_beltarix_cframe_header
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
    public int type;
    [FieldOffset(32)]
    public UInt32 topic;
    [FieldOffset(36)]
    public UInt32 itemNumber;
    [FieldOffset(40)]
    public char confidence;
    [FieldOffset(41)]
    public char reserved1;
    [FieldOffset(42)]
    public char reserved2;
    [FieldOffset(43)]
    public char reserved3;
    [FieldOffset(44)]
    public int tsSyncType;
}

/// <summary>
/// text needs MarshalAs because an array field is a reference. SizeConst fixes it at 64 elements,
/// and ts_ms is placed at 88, which is 24 + 64.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct PS22_beltarix_text
{
    [FieldOffset(0)]
    public float x;
    [FieldOffset(4)]
    public float y;
    [FieldOffset(8)]
    public float z;
    [FieldOffset(12)]
    public float alpha;
    [FieldOffset(16)]
    public uint color;
    [FieldOffset(20)]
    public uint style;
    [FieldOffset(24)]
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public char[] text;
    [FieldOffset(88)]
    public byte ts_ms;
}

/// <summary>
/// Eight bytes: a level at 0 and a code at 4, each a 4-byte int.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct PS32_beltarix_alarm
{
    [FieldOffset(0)]
    public int level;
    [FieldOffset(4)]
    public int code;
}

/// <summary>
/// A 104-byte box. Floats for position, size, pose and speed fill 0–51, ints label through id fill
/// 52–67, and two 16-bit fields fill 68–71. Sixteen reserved bytes at 72–87 are followed by alpha,
/// color, style and a 4-byte ts_100us that ends at 104.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct PS32_beltarix_bbox
{
    [FieldOffset(0)]
    public float x;
    [FieldOffset(4)]
    public float y;
    [FieldOffset(8)]
    public float z;
    [FieldOffset(12)]
    public float width;
    [FieldOffset(16)]
    public float height;
    [FieldOffset(20)]
    public float depth;
    [FieldOffset(24)]
    public float pose_w;
    [FieldOffset(28)]
    public float pose_x;
    [FieldOffset(32)]
    public float pose_y;
    [FieldOffset(36)]
    public float pose_z;
    [FieldOffset(40)]
    public float speed_x;
    [FieldOffset(44)]
    public float speed_y;
    [FieldOffset(48)]
    public float speed_z;
    [FieldOffset(52)]
    public int label;
    [FieldOffset(56)]
    public int value;
    [FieldOffset(60)]
    public int type;
    [FieldOffset(64)]
    public int id;
    [FieldOffset(68)]
    public Int16 confidence;
    [FieldOffset(70)]
    public Int16 priority;
    [FieldOffset(72)]
    public int reserved1;
    [FieldOffset(76)]
    public int reserved2;
    [FieldOffset(80)]
    public int reserved3;
    [FieldOffset(84)]
    public int reserved4;
    [FieldOffset(88)]
    public float alpha;
    [FieldOffset(92)]
    public int color;
    [FieldOffset(96)]
    public int style;
    [FieldOffset(100)]
    public int ts_100us;
}

/// <summary>
/// confidence and priority are widened to 4-byte ints at 68 and 72, which moves every later field.
/// alpha is at 108 instead of 88, and the 8-byte ts_100us at 120 puts the two trailing counts at
/// 128 and 132, for 136 bytes in all.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct PS32_beltarix_bbox_ForAI
{
    [FieldOffset(0)]
    public float x;
    [FieldOffset(4)]
    public float y;
    [FieldOffset(8)]
    public float z;
    [FieldOffset(12)]
    public float width;
    [FieldOffset(16)]
    public float height;
    [FieldOffset(20)]
    public float depth;
    [FieldOffset(24)]
    public float pose_w;
    [FieldOffset(28)]
    public float pose_x;
    [FieldOffset(32)]
    public float pose_y;
    [FieldOffset(36)]
    public float pose_z;
    [FieldOffset(40)]
    public float speed_x;
    [FieldOffset(44)]
    public float speed_y;
    [FieldOffset(48)]
    public float speed_z;
    [FieldOffset(52)]
    public int label;
    [FieldOffset(56)]
    public int value;
    [FieldOffset(60)]
    public int type;
    [FieldOffset(64)]
    public int id;
    [FieldOffset(68)]
    public int confidence;
    [FieldOffset(72)]
    public int priority;
    [FieldOffset(76)]
    public uint speed;
    [FieldOffset(80)]
    public uint speed_heading;
    [FieldOffset(84)]
    public uint radius;
    [FieldOffset(88)]
    public uint radius_heading;
    [FieldOffset(92)]
    public int region_idx;
    [FieldOffset(96)]
    public uint pc_count;
    [FieldOffset(100)]
    public uint cluster_id;
    [FieldOffset(104)]
    public int reserved1;
    [FieldOffset(108)]
    public float alpha;
    [FieldOffset(112)]
    public int color;
    [FieldOffset(116)]
    public int style;
    /// <summary>
    /// ts_100us is 64-bit here but a 32-bit int in PS32_beltarix_bbox and PS32_beltarix_bbox_New.
    /// </summary>
    [FieldOffset(120)]
    public UInt64 ts_100us;
    [FieldOffset(128)]
    public int beltarix_box_size;
    [FieldOffset(132)]
    public int point_index_num;
}

/// <summary>
/// Every field it shares with PS32_beltarix_bbox keeps the same offset. Two more fields follow at
/// 104 and 108, so the layout spans 112 bytes, and its first 104 bytes read as PS32_beltarix_bbox
/// except the 72–87 range.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct PS32_beltarix_bbox_New
{
    [FieldOffset(0)]
    public float x;
    [FieldOffset(4)]
    public float y;
    [FieldOffset(8)]
    public float z;
    [FieldOffset(12)]
    public float width;
    [FieldOffset(16)]
    public float height;
    [FieldOffset(20)]
    public float depth;
    [FieldOffset(24)]
    public float pose_w;
    [FieldOffset(28)]
    public float pose_x;
    [FieldOffset(32)]
    public float pose_y;
    [FieldOffset(36)]
    public float pose_z;
    [FieldOffset(40)]
    public float speed_x;
    [FieldOffset(44)]
    public float speed_y;
    [FieldOffset(48)]
    public float speed_z;
    [FieldOffset(52)]
    public int label;
    [FieldOffset(56)]
    public int value;
    [FieldOffset(60)]
    public int type;
    [FieldOffset(64)]
    public int id;
    [FieldOffset(68)]
    public Int16 confidence;
    [FieldOffset(70)]
    public Int16 priority;
    /// <summary>
    /// The 16 bytes that are reserved in PS32_beltarix_bbox hold eight 16-bit fields here, so alpha
    /// through ts_100us keep offsets 88–103.
    /// </summary>
    [FieldOffset(72)]
    public UInt16 speed;
    [FieldOffset(74)]
    public UInt16 speed_heading;
    [FieldOffset(76)]
    public UInt16 radius;
    [FieldOffset(78)]
    public UInt16 radius_heading;
    [FieldOffset(80)]
    public Int16 region_idx;
    [FieldOffset(82)]
    public UInt16 pc_count;
    [FieldOffset(84)]
    public UInt16 cluster_id;
    [FieldOffset(86)]
    public Int16 reserved1;
    [FieldOffset(88)]
    public float alpha;
    [FieldOffset(92)]
    public int color;
    [FieldOffset(96)]
    public int style;
    [FieldOffset(100)]
    public int ts_100us;
    /// <summary>
    /// beltarix_box_size is unsigned here, while the field of the same name in
    /// PS32_beltarix_bbox_ForAI is a signed int at 128.
    /// </summary>
    [FieldOffset(104)]
    public UInt32 beltarix_box_size;
    [FieldOffset(108)]
    public int point_index_num;
}

/// <summary>
/// A 24-byte layout whose first four floats match PS32_beltarix_text's x, y, z and alpha. color and
/// style follow at 16 and 20 instead of 52 and 56.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct PS32_beltarix_bbox_text
{
    [FieldOffset(0)]
    public float x;
    [FieldOffset(4)]
    public float y;
    [FieldOffset(8)]
    public float z;
    [FieldOffset(12)]
    public float alpha;
    [FieldOffset(16)]
    public uint color;
    [FieldOffset(20)]
    public uint style;
}

/// <summary>
/// Position and pose fill 0–23, so each field shared with PS22_beltarix_cframe_header moves down by
/// 24: idx from 0 to 24, tsSyncType from 44 to 72.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct PS32_beltarix_cframe_header
{
    [FieldOffset(0)]
    public byte version;
    [FieldOffset(1)]
    public byte flags;
    [FieldOffset(2)]
    public UInt16 lidar_id;
    [FieldOffset(4)]
    public UInt32 checksum;
    /// <summary>
    /// longtitude and latitude are 32-bit unsigned, and elevation and the three pose angles are
    /// 16-bit, together filling 8–23 ahead of idx.
    /// </summary>
    [FieldOffset(8)]
    public UInt32 longtitude;
    [FieldOffset(12)]
    public UInt32 latitude;
    [FieldOffset(16)]
    public UInt16 elevation;
    [FieldOffset(18)]
    public UInt16 pose_yaw_angle;
    [FieldOffset(20)]
    public UInt16 pose_pitch_angle;
    [FieldOffset(22)]
    public UInt16 pose_roll_angle;
    [FieldOffset(24)]
    public UInt64 idx;
    [FieldOffset(32)]
    public UInt16 subIdx;
    [FieldOffset(34)]
    public UInt16 subSeg;
    [FieldOffset(36)]
    public double tsStart;
    [FieldOffset(44)]
    public double tsEnd;
    [FieldOffset(52)]
    public int type;
    [FieldOffset(56)]
    public UInt32 topic;
    [FieldOffset(60)]
    public UInt32 itemNumber;
    [FieldOffset(64)]
    public char confidence;
    /// <summary>
    /// source_id starts at 65, one byte past confidence, and lidar_type sits at 69. tsSyncType at
    /// 72 ends the header at 76 bytes.
    /// </summary>
    [FieldOffset(65)]
    public int source_id;
    [FieldOffset(69)]
    public byte lidar_type;
    [FieldOffset(70)]
    public char reserved2;
    [FieldOffset(71)]
    public char reserved3;
    [FieldOffset(72)]
    public int tsSyncType;
}

/// <summary>
/// Reworks PS32_beltarix_cframe_header: header_size replaces lidar_id, elevation widens to 32 bits,
/// and source_id becomes unsigned. item_size is added at 72, which pushes timestamp_sync_type to 76
/// and the header to 80 bytes.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct PS32_beltarix_cframe_header_New
{
    [FieldOffset(0)]
    public byte version;
    [FieldOffset(1)]
    public byte flags;
    /// <summary>
    /// header_size is at the offset where PS32_beltarix_cframe_header has lidar_id.
    /// </summary>
    [FieldOffset(2)]
    public UInt16 header_size;
    [FieldOffset(4)]
    public UInt32 checksum;
    [FieldOffset(8)]
    public uint longtitude;
    [FieldOffset(12)]
    public uint latitude;
    [FieldOffset(16)]
    public uint elevation;
    [FieldOffset(20)]
    public UInt16 pose_yaw_angle;
    [FieldOffset(22)]
    public UInt16 pose_pitch_angle;
    [FieldOffset(24)]
    public UInt16 pose_roll_angle;
    [FieldOffset(26)]
    public UInt64 idx;
    [FieldOffset(34)]
    public UInt16 sub_Idx;
    [FieldOffset(36)]
    public UInt16 sub_Seq;
    [FieldOffset(38)]
    public double ts_us_Start;
    [FieldOffset(46)]
    public double ts_us_End;
    [FieldOffset(54)]
    public int type;
    [FieldOffset(58)]
    public UInt32 topic;
    [FieldOffset(62)]
    public UInt32 itemNumber;
    [FieldOffset(66)]
    public char conf_level;
    [FieldOffset(67)]
    public UInt32 source_id;
    [FieldOffset(71)]
    public char reserved1;
    [FieldOffset(72)]
    public UInt32 item_size;
    [FieldOffset(76)]
    public int timestamp_sync_type;
}

/// <summary>
/// Same fields, names and types as PS32_beltarix_cframe_header_New except for a 16-bit elevation at
/// 16. That moves each later field two bytes earlier: idx at 24 instead of 26, timestamp_sync_type
/// at 74 instead of 76, and a 78-byte header.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct PS32_beltarix_cframe_header_forAI
{
    [FieldOffset(0)]
    public byte version;
    [FieldOffset(1)]
    public byte flags;
    [FieldOffset(2)]
    public UInt16 header_size;
    [FieldOffset(4)]
    public UInt32 checksum;
    [FieldOffset(8)]
    public uint longtitude;
    [FieldOffset(12)]
    public uint latitude;
    [FieldOffset(16)]
    public UInt16 elevation;
    [FieldOffset(18)]
    public UInt16 pose_yaw_angle;
    [FieldOffset(20)]
    public UInt16 pose_pitch_angle;
    [FieldOffset(22)]
    public UInt16 pose_roll_angle;
    [FieldOffset(24)]
    public UInt64 idx;
    [FieldOffset(32)]
    public UInt16 sub_Idx;
    [FieldOffset(34)]
    public UInt16 sub_Seq;
    [FieldOffset(36)]
    public double ts_us_Start;
    [FieldOffset(44)]
    public double ts_us_End;
    [FieldOffset(52)]
    public int type;
    [FieldOffset(56)]
    public UInt32 topic;
    [FieldOffset(60)]
    public UInt32 itemNumber;
    [FieldOffset(64)]
    public char conf_level;
    [FieldOffset(65)]
    public UInt32 source_id;
    [FieldOffset(69)]
    public char reserved1;
    [FieldOffset(70)]
    public UInt32 item_size;
    [FieldOffset(74)]
    public int timestamp_sync_type;
}

/// <summary>
/// A 60-byte layout: position and alpha at 0–15, five ints label through confidence at 16–35, and
/// sixteen reserved bytes at 36–51. color and style come last, and unlike PS22_beltarix_text it
/// carries no string.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct PS32_beltarix_text
{
    [FieldOffset(0)]
    public float x;
    [FieldOffset(4)]
    public float y;
    [FieldOffset(8)]
    public float z;
    [FieldOffset(12)]
    public float alpha;
    [FieldOffset(16)]
    public int label;
    [FieldOffset(20)]
    public int value;
    [FieldOffset(24)]
    public int type;
    [FieldOffset(28)]
    public int id;
    [FieldOffset(32)]
    public int confidence;
    [FieldOffset(36)]
    public int reserved1;
    [FieldOffset(40)]
    public int reserved2;
    [FieldOffset(44)]
    public int reserved3;
    [FieldOffset(48)]
    public int reserved4;
    [FieldOffset(52)]
    public uint color;
    [FieldOffset(56)]
    public uint style;
}

/// <summary>
/// The first 28 bytes match PS22_beltarix_cframe_header; pointsNumber takes the 12 bytes of type,
/// topic and itemNumber down to four, so confidence and tsSyncType sit eight bytes earlier and the
/// layout ends at 40.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct PTCD120_PS21_beltarix_frame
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
    public char confidence;
    [FieldOffset(33)]
    public char reserved1;
    [FieldOffset(34)]
    public char reserved2;
    [FieldOffset(35)]
    public char reserved3;
    [FieldOffset(36)]
    public int tsSyncType;
}
