using System;

namespace Draverix
{
	/// <summary>
	/// Header of a Cframe: the frame index, its time span and how many points it holds, with the
	/// same fields and types as beltarix_cframe_header. Never marshalled, so no fixed layout.
	/// </summary>
	public struct cframe_header
	{
		public byte version;
		public byte flags;
		public UInt32 checksum;
		public UInt64 idx;
		public UInt16 sub_idx;
		public UInt16 sub_seq;
		public double ts_us_start;
		public double ts_us_end;
		public int type;
		public UInt32 topic;
		public UInt32 item_number;
		public byte conf_level;
		public int source_id;
	}
}
