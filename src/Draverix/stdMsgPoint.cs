using System;

namespace Draverix
{
	/// <summary>
	/// One point field of a bag point cloud message (StdMsgs.pointfield_len of them follow height and width
	/// of the message): its length-prefixed name, its byte offset within a point, its data type code
	/// (lordalio.DataTypeReadFromPc) and its element count.
	/// </summary>
	public struct stdMsgPoint
	{
		public UInt32 name_len;
		public string name;
		public UInt32 offset;
		public byte datatype;
		public UInt32 count;
	}
}
