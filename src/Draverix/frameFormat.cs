using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Draverix
{
	/// <summary>
	/// Explicit offsets reproduce the packed frame header; the last field starts at 72, so the
	/// header is 76 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct beltarix_cframe_header
	{
		[FieldOffset(0)]
		public byte version;
		[FieldOffset(1)]
		public byte flags;
		[FieldOffset(2)]
		public UInt16 lidar_id;
		[FieldOffset(4)]
		public UInt32 checksum;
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
		public UInt16 sub_idx;
		[FieldOffset(34)]
		public UInt16 sub_seq;
		[FieldOffset(36)]
		public double ts_us_start;
		[FieldOffset(44)]
		public double ts_us_end;
		[FieldOffset(52)]
		public int type;
		[FieldOffset(56)]
		public UInt32 topic;
		[FieldOffset(60)]
		public UInt32 item_number;
		[FieldOffset(64)]
		public byte conf_level;
		[FieldOffset(65)]
		public int source_id;
		[FieldOffset(69)]
		public char reserved1;
		[FieldOffset(70)]
		public char reserved2;
		[FieldOffset(71)]
		public char reserved3;
		[FieldOffset(72)]
		public int timestamp_sync_type;
	};
	public struct beltarix_cframe
	{
		public beltarix_cframe_header innocframeheaer;
		public beltarix_cpoint[] cpoints;
		public beltarix_point[] points;
	}
	[StructLayout(LayoutKind.Explicit)]
	public struct beltarix_cpoint
	{
		[FieldOffset(0)]
		public UInt32 radius;
		[FieldOffset(4)]
		public Int16 h_angle; /// horizontal angle, 0.01 angle per unit
		[FieldOffset(6)]
		public Int16 v_angle; /// vertical angle, 0.01 angle per unit
		[FieldOffset(8)]
		public UInt16 ts_100us; /// timestamps in unit of 100 us. range from frame start timestamp, can be used to check if the end of a frame is reached.
		[FieldOffset(10)]
		public UInt16 scan_id;	/// scan id within a revolution, same as beltarix_pc pointcloud blocks. different face_id points may have same angle when some devices do revolution and some do interlacing
		[FieldOffset(12)]
		public byte flags;
		[FieldOffset(13)]
		public UInt16 scan_idx; /// scan index within a frame, start from 0. Indicates how many scan the point belong to in this frame
        [FieldOffset(15)]
        public UInt16 refl;
		[FieldOffset(17)]
		public byte facet;
		[FieldOffset(18)]
		public byte multi_return;
		[FieldOffset(19)]
		public byte confid_level;
		/// <summary>
		/// Shares offset 19 with confid_level, so both fields read the same byte and writing one
		/// overwrites the other.
		/// </summary>
		[FieldOffset(19)]
		public byte elongation;
		[FieldOffset(20)]
		public byte type;
		[FieldOffset(21)]
		public byte is_2nd_return;
		[FieldOffset(22)]
		public byte in_roi;
		/// <summary>
		/// Bytes 23 to 40 are never mapped, and ts_us_start at 41 plus intensity and the flag end
		/// the layout at byte 52.
		/// </summary>
		[FieldOffset(41)]
		public double ts_us_start;
		[FieldOffset(49)]
		public UInt16 intensity;
		[FieldOffset(51)]
		public byte isLastFourChannel;
	};
}
