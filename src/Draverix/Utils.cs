using System;
using System.Buffers.Binary;
using System.Globalization;
using System.IO;
using apollo.cyber.proto;
using ProtoBuf;

namespace Draverix
{
	/// <summary>
	/// Helpers shared by the file readers and the converter: little-endian field reads, number
	/// parsing, Apollo record sections and binary PCD records.
	/// </summary>
	public class Utils
	{
		public static Utils Instance { get; } = new Utils();

		// Device calibration data, not available here: zeros, sized [h 16, v 64, channel 8, x/z 2] for the lookups.
		public static int[,,,] nps_adjustment_ = new int[16, 64, 8, 2];

		public ushort Beltarix_BitConvertToUint16(byte[] data, int offset)
		{
			return BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(offset));
		}

		public uint Beltarix_BitConvertToUint32(byte[] data, int offset)
		{
			return BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(offset));
		}

		public ulong Beltarix_BitConvertToUint64(byte[] data, int offset)
		{
			return BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(offset));
		}

		public int Beltarix_BitConvertToint32(byte[] data, int offset)
		{
			return BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(offset));
		}

		public short Beltarix_BitConvertToInt16(byte[] data, int offset)
		{
			return BinaryPrimitives.ReadInt16LittleEndian(data.AsSpan(offset));
		}

		public float Beltarix_BitConvertToFloat(byte[] data, int offset)
		{
			return BinaryPrimitives.ReadSingleLittleEndian(data.AsSpan(offset));
		}

		public double Beltarix_BitConvertToDouble(byte[] data, int offset)
		{
			return BinaryPrimitives.ReadDoubleLittleEndian(data.AsSpan(offset));
		}

		public byte Beltarix_BitConvertToByte(byte[] data, int offset)
		{
			return data[offset];
		}

		/// <summary>
		/// A number of a PCD or CSV cell, read with '.' as decimal point; 0 when it is not a number.
		/// The integer StringTo*Number methods keep its integer part and wrap it to their width, so
		/// "40000" gives the same two bytes as a short as it does as a ushort.
		/// </summary>
		private static double ParseNumber(string str)
		{
			double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out double value);
			return value;
		}

		public byte StringToByteNumber(string str)
		{
			return unchecked((byte)(long)ParseNumber(str));
		}

		public short StringToShortNumber(string str)
		{
			return unchecked((short)(long)ParseNumber(str));
		}

		public ushort StringToUShortNumber(string str)
		{
			return unchecked((ushort)(long)ParseNumber(str));
		}

		public int StringToIntNumber(string str)
		{
			return unchecked((int)(long)ParseNumber(str));
		}

		public uint StringToUintNumber(string str)
		{
			return unchecked((uint)(long)ParseNumber(str));
		}

		public double StringToDoubleNumber(string str)
		{
			return ParseNumber(str);
		}

		/// <summary>
		/// Reads the 16-byte prefix of an Apollo record section (int32 type, 4 bytes padding, int64
		/// body size) through buffer, which must hold 8 bytes: afterwards it holds the size, and the
		/// stream is at the body. The result has the type, and as Position the file offset of the
		/// section. Null when the stream ends inside the prefix.
		/// </summary>
		public static SingleIndex ParseSectionByIn(Stream stream, byte[] buffer)
		{
			long position = stream.Position;
			if (stream.ReadAtLeast(buffer.AsSpan(0, 8), 8, false) < 8)
			{
				return null;
			}
			int type = BinaryPrimitives.ReadInt32LittleEndian(buffer);
			if (stream.ReadAtLeast(buffer.AsSpan(0, 8), 8, false) < 8)
			{
				return null;
			}
			return new SingleIndex { Type = (SectionType)type, Position = (ulong)position };
		}

		/// <summary>
		/// Reads exactly length bytes from stream and decodes them as the protobuf message T. Throws
		/// EndOfStreamException when fewer bytes are left.
		/// </summary>
		public static T DeSerialize<T>(Stream stream, int length)
		{
			byte[] bytes = new byte[length];
			stream.ReadExactly(bytes, 0, length);
			using (MemoryStream body = new MemoryStream(bytes))
			{
				return Serializer.Deserialize<T>(body);
			}
		}

		/// <summary>
		/// Finds the known fields in a FIELDS line split into words, the keyword (or any leading
		/// word) at 0. Each field gets its column counted from 0 after that word and its byte
		/// offset, the sum of sizes of the columns before it; sizes has one entry per column. types
		/// is not read (a field's type is fixed by its name), and may be null.
		/// </summary>
		public static pcdElementIndex JudgePcdType(string[] fields, int[] sizes, string[] types)
		{
			pcdElementIndex index = new pcdElementIndex();
			int offset = 0;
			for (int i = 1; i < fields.Length; i++)
			{
				int column = i - 1;
				switch (fields[i])
				{
					case "x":
						index.xIndex = column;
						index.xOffset = offset;
						break;
					case "y":
						index.yIndex = column;
						index.yOffset = offset;
						break;
					case "z":
						index.zIndex = column;
						index.zOffset = offset;
						break;
					case "reflectance":
						index.refl_Index = column;
						index.refl_Offset = offset;
						break;
					case "intensity":
						index.intensity_Index = column;
						index.intensity_Offset = offset;
						break;
					case "channel":
						index.channelIndex = column;
						index.channelOffset = offset;
						break;
					case "roi":
						index.roiIndex = column;
						index.roiOffset = offset;
						break;
					case "facet":
						index.facetIndex = column;
						index.facetOffset = offset;
						break;
					case "is_2nd_return":
						index.is_2nd_returnIndex = column;
						index.is_2nd_returnOffset = offset;
						break;
					case "multi_return":
						index.multi_returnIndex = column;
						index.multi_returnOffset = offset;
						break;
					case "confid_level":
						index.confid_levelIndex = column;
						index.confid_levelOffset = offset;
						break;
					case "flag":
						index.flagIndex = column;
						index.flagOffset = offset;
						break;
					case "elongation":
						index.elongationIndex = column;
						index.elongationOffset = offset;
						break;
					case "timestamp":
						index.timestampIndex = column;
						index.timestampOffset = offset;
						break;
					case "scanline":
						index.scanlineIndex = column;
						index.scanlineOffset = offset;
						break;
					case "scan_idx":
						index.scan_idxIndex = column;
						index.scan_idxOffset = offset;
						break;
					case "frame_id":
						index.frame_idIndex = column;
						index.frame_idOffset = offset;
						break;
				}
				offset += sizes[column];
			}
			return index;
		}

		/// <summary>
		/// The 40-byte little-endian binary PCD record of one point, in the order of the FIELDS,
		/// SIZE and TYPE lines of LocalDataConvertor.Write_Header: x y z (4F), reflectance intensity
		/// (2U), channel roi facet is_2nd_return multi_return confid_level flag elongation (1U),
		/// timestamp (8F), scanline scan_idx (2U), frame_id (4U).
		/// </summary>
		public static byte[] Convert_PCD_to_ByteArray(beltarix_point_pcd point)
		{
			byte[] bytes = new byte[40];
			BinaryPrimitives.WriteSingleLittleEndian(bytes.AsSpan(0), point.x);
			BinaryPrimitives.WriteSingleLittleEndian(bytes.AsSpan(4), point.y);
			BinaryPrimitives.WriteSingleLittleEndian(bytes.AsSpan(8), point.z);
			BinaryPrimitives.WriteUInt16LittleEndian(bytes.AsSpan(12), point.refl);
			BinaryPrimitives.WriteUInt16LittleEndian(bytes.AsSpan(14), point.intensity);
			bytes[16] = point.channel;
			bytes[17] = point.roi;
			bytes[18] = point.facet;
			bytes[19] = point.is_2nd_return;
			bytes[20] = point.multi_return;
			bytes[21] = point.confid_level;
			bytes[22] = point.flag;
			bytes[23] = point.elongation;
			BinaryPrimitives.WriteDoubleLittleEndian(bytes.AsSpan(24), point.ts_us_start);
			BinaryPrimitives.WriteUInt16LittleEndian(bytes.AsSpan(32), point.scan_id);
			BinaryPrimitives.WriteUInt16LittleEndian(bytes.AsSpan(34), point.scan_idx);
			BinaryPrimitives.WriteUInt32LittleEndian(bytes.AsSpan(36), point.frame_id);
			return bytes;
		}

		/// <summary>
		/// Fills point from one binary PCD record, reading each field found by JudgePcdType at its
		/// offset with the type this program writes it as (see Convert_PCD_to_ByteArray). Fields absent from
		/// the record are left as they were.
		/// </summary>
		public void assign_beltarix_point_pcd(ref beltarix_point_pcd point, byte[] record, pcdElementIndex index)
		{
			if (index.xOffset >= 0)
				point.x = Beltarix_BitConvertToFloat(record, index.xOffset);
			if (index.yOffset >= 0)
				point.y = Beltarix_BitConvertToFloat(record, index.yOffset);
			if (index.zOffset >= 0)
				point.z = Beltarix_BitConvertToFloat(record, index.zOffset);
			if (index.refl_Offset >= 0)
				point.refl = Beltarix_BitConvertToUint16(record, index.refl_Offset);
			if (index.intensity_Offset >= 0)
				point.intensity = Beltarix_BitConvertToUint16(record, index.intensity_Offset);
			if (index.channelOffset >= 0)
				point.channel = record[index.channelOffset];
			if (index.roiOffset >= 0)
				point.roi = record[index.roiOffset];
			if (index.facetOffset >= 0)
				point.facet = record[index.facetOffset];
			if (index.is_2nd_returnOffset >= 0)
				point.is_2nd_return = record[index.is_2nd_returnOffset];
			if (index.multi_returnOffset >= 0)
				point.multi_return = record[index.multi_returnOffset];
			if (index.confid_levelOffset >= 0)
				point.confid_level = record[index.confid_levelOffset];
			if (index.flagOffset >= 0)
				point.flag = record[index.flagOffset];
			if (index.elongationOffset >= 0)
				point.elongation = record[index.elongationOffset];
			if (index.timestampOffset >= 0)
				point.ts_us_start = Beltarix_BitConvertToDouble(record, index.timestampOffset);
			if (index.scanlineOffset >= 0)
				point.scan_id = Beltarix_BitConvertToUint16(record, index.scanlineOffset);
			if (index.scan_idxOffset >= 0)
				point.scan_idx = Beltarix_BitConvertToUint16(record, index.scan_idxOffset);
			if (index.frame_idOffset >= 0)
				point.frame_id = Beltarix_BitConvertToUint32(record, index.frame_idOffset);
		}
	}
}
