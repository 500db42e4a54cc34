using System;

namespace Draverix
{
	/// <summary>
	/// The std_msgs Header at the start of a bag point cloud or image message: sequence number,
	/// stamp in seconds and nanoseconds, and the length-prefixed frame id.
	/// </summary>
	public struct stdMsgs_Header
	{
		public UInt32 seq;
		public UInt32 stamp_sec;
		public UInt32 stamp_nsec;
		public UInt32 frame_id_len;
		public string frame_id;
	}
}
