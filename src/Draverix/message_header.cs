using System;

namespace Draverix
{
	/// <summary>
	/// Header of a bag message data record (op 0x02), read field after field like bag_header:
	/// the connection it belongs to, its 64 bit time, the op code, then the length of the message
	/// data that follows.
	/// </summary>
	public struct message_header
	{
		public UInt32 message_header_len;
		public UInt32 conn_len;
		public string conn_name;
		public UInt32 conn_value;
		public UInt32 time_len;
		public string time_name;
		public UInt64 time_value;
		public UInt32 op_len;
		public string op_name;
		public byte op_value;
		public UInt32 data_len;
	}
}
