using System;
using System.Collections.Generic;

namespace Draverix
{
    /// <summary>
    /// Converts one binary PCD field to a requested numeric type. Each *_dataDic maps a field name
    /// to a reader taking (data, offset), and the caller registers these readers.
    /// </summary>
    public class MyBinaryPCDType
	{
		public  Dictionary<string, Func<byte[], int, byte>> byte_dataDic = new Dictionary<string, Func<byte[], int, byte>>();
		public  Dictionary<string, Func<byte[], int, ushort>> ushort_dataDic = new Dictionary<string, Func<byte[], int, ushort>>();
		public  Dictionary<string, Func<byte[], int, short>> short_dataDic = new Dictionary<string, Func<byte[], int, short>>();
		public  Dictionary<string, Func<byte[], int, uint>> uint_dataDic = new Dictionary<string, Func<byte[], int, uint>>();
		public  Dictionary<string, Func<byte[], int,int>> int_dataDic = new Dictionary<string, Func<byte[], int,int>>();
		public  Dictionary<string, Func<byte[], int, ulong>> long_dataDic = new Dictionary<string, Func<byte[], int, ulong>>();
		public  Dictionary<string, Func<byte[], int, float>> float_dataDic = new Dictionary<string, Func<byte[], int, float>>();
		public  Dictionary<string, Func<byte[], int, double>> double_dataDic = new Dictionary<string, Func<byte[], int, double>>();
		/// <summary>
		/// Scratch field that each GetValue overload writes before returning. Concurrent callers on
		/// the same instance overwrite each other's result.
		/// </summary>
		public  Dictionary<string, byte> byteDic = new Dictionary<string, byte>();
		public string LastChangedProperty { get; private set; }
		/// <summary>
		/// byte type
		/// </summary>
		public byte byteValue;
		/// <summary>
		/// short type
		/// </summary>
		public short shortValue;
		/// <summary>
		/// ushort type
		/// </summary>
		public ushort ushortValue;
		/// <summary>
		/// float type
		/// </summary>
		public  float floatValue;
		/// <summary>
		/// int type
		/// </summary>
		public  int intValue;
		/// <summary>
		/// uint type
		/// </summary>
		public  uint uintValue;
		/// <summary>
		/// ulong type
		/// </summary>
		public  ulong ulongValue;
		/// <summary>
		/// double type
		/// </summary>
		public  double doubleValue;

		/// <summary>
		/// select valueType and return data[index]
		/// </summary>
		/// <param name="valueType">PCD file field number type</param>
		/// <param name="fields">PCD file title field name</param>
		/// <param name="data">pcd's data</param>
		/// <param name="offset">Where to start in the data array</param>
		/// <param name="byteargs">In order to integrate the data type</param>
		public byte GetValue(string valueType, string fields, byte[] data, int offset, byte byteargs)
		{
			// valueType combines byte size and PCD TYPE letter, e.g. "4F" is a 4-byte float and
			// "2U" a 2-byte unsigned. An unmatched type leaves byteValue unchanged, so the
			// previous call's result is returned.
			switch (valueType)
			{
				case "1I":
				case "1U":
					// The field must be registered in the dictionary matching its stored type, or
					// the indexer throws KeyNotFoundException.
					byteValue = byte_dataDic[fields](data, offset);
					break;
				case "2I":
					// Narrowing casts keep the low 8 bits in the default unchecked context, e.g. a
					// short of 300 becomes 44.
					byteValue = (byte)short_dataDic[fields](data, offset);
					break;
				case "2U":
					byteValue = (byte)ushort_dataDic[fields](data, offset);
					break;
				case "4I":
					byteValue = (byte)int_dataDic[fields](data, offset);
					break;
				case "4U":
					byteValue = (byte)uint_dataDic[fields](data, offset);
					break;
				case "4F":
					// A float truncates toward zero before narrowing, e.g. 3.9 becomes 3.
					// Out-of-range or NaN values give an unspecified result.
					byteValue = (byte)float_dataDic[fields](data, offset);
					break;
				case "8U":
					byteValue = (byte)long_dataDic[fields](data, offset);
					break;
				case "8F":
				case "8D":
					byteValue = (byte)double_dataDic[fields](data, offset);
					break;

			}
			return byteValue;

		}
		/// <summary>
		/// select valueType and return data[index]
		/// </summary>
		/// <param name="valueType">PCD file field number type</param>
		/// <param name="fields">PCD file title field name</param>
		/// <param name="data">pcd's data</param>
		/// <param name="offset">Where to start in the data array</param>
		/// <param name="shortargs">In order to integrate the data type</param>
		public short GetValue(string valueType, string fields, byte[] data, int offset, short shortargs)
		{
			// The byteargs, shortargs and other last parameters only choose the overload by their
			// type. Their values are never read.
			switch (valueType)
			{
				case "1I":
				case "1U":
					shortValue = byte_dataDic[fields](data, offset);
					break;
				case "2I":
					shortValue = short_dataDic[fields](data, offset);
					break;
				case "2U":
					// A ushort above 32767 wraps to a negative value, e.g. 40000 becomes -25536.
					shortValue = (short)ushort_dataDic[fields](data, offset);
					break;
				case "4I":
					shortValue = (short)int_dataDic[fields](data, offset);
					break;
				case "4U":
					shortValue = (short)uint_dataDic[fields](data, offset);
					break;
				case "4F":
					shortValue = (short)float_dataDic[fields](data, offset);
					break;
				case "8U":
					shortValue = (short)long_dataDic[fields](data, offset);
					break;
				case "8F":
				case "8D":
					shortValue = (short)double_dataDic[fields](data, offset);
					break;

			}
			return shortValue;

		}
		/// <summary>
		/// select valueType and return data[index]
		/// </summary>
		/// <param name="valueType">PCD file field number type</param>
		/// <param name="fields">PCD file title field name</param>
		/// <param name="data">pcd's data</param>
		/// <param name="offset">Where to start in the data array</param>
		/// <param name="ushortargs">In order to integrate the data type</param>
		public ushort GetValue(string valueType, string fields, byte[] data, int offset, ushort ushortargs)
		{
			switch (valueType)
			{
				case "1I":
				case "1U":
					ushortValue = byte_dataDic[fields](data, offset);
					break;
				case "2I":
					// A negative short wraps, e.g. -1 becomes 65535.
					ushortValue = (ushort)short_dataDic[fields](data, offset);
					break;
				case "2U":
					ushortValue = ushort_dataDic[fields](data, offset);
					break;
				case "4I":
					ushortValue = (ushort)int_dataDic[fields](data, offset);
					break;
				case "4U":
					ushortValue = (ushort)uint_dataDic[fields](data, offset);
					break;
				case "4F":
					ushortValue = (ushort)float_dataDic[fields](data, offset);
					break;
				case "8U":
					ushortValue = (ushort)long_dataDic[fields](data, offset);
					break;
				case "8F":
				case "8D":
					ushortValue = (ushort)double_dataDic[fields](data, offset);
					break;

			}
			return ushortValue;

		}
		/// <summary>
		/// select valueType and return data[index]
		/// </summary>
		/// <param name="valueType">PCD file field number type</param>
		/// <param name="fields">PCD file title field name</param>
		/// <param name="data">pcd's data</param>
		/// <param name="offset">Where to start in the data array</param>
		/// <param name="intargs">In order to integrate the data type</param>
		public  int GetValue(string valueType, string fields, byte[] data, int offset, int intargs)
		{
			switch (valueType)
			{
				case "1I":
				case "1U":
					intValue = byte_dataDic[fields](data, offset);
					break;
				case "2I":
					intValue = short_dataDic[fields](data, offset);
					break;
				case "2U":
					intValue = ushort_dataDic[fields](data, offset);
					break;
				case "4I":
					intValue = int_dataDic[fields](data, offset);
					break;
				case "4U":
					// A uint above int.MaxValue becomes negative, e.g. 4294967295 becomes -1.
					intValue = (int)uint_dataDic[fields](data, offset);
					break;
				case "4F":
					intValue = (int)float_dataDic[fields](data, offset);
					break;
				case "8U":
					intValue = (int)long_dataDic[fields](data, offset);
					break;
				case "8F":
				case "8D":
					intValue = (int)double_dataDic[fields](data, offset);
					break;

			}
			return intValue;

		}
		/// <summary>
		/// select valueType and return data[index]
		/// </summary>
		/// <param name="valueType">PCD file field number type</param>
		/// <param name="fields">PCD file title field name</param>
		/// <param name="data">pcd's data</param>
		/// <param name="offset">Where to start in the data array</param>
		/// <param name="intargs">In order to integrate the data type</param>
		public  uint GetValue(string valueType, string fields, byte[] data, int offset, uint intargs)
		{
			switch (valueType)
			{
				case "1I":
				case "1U":
					uintValue = byte_dataDic[fields](data, offset);
					break;
				case "2I":
					// Negative signed sources wrap to large unsigned values, e.g. -1 becomes
					// 4294967295.
					uintValue = (uint)short_dataDic[fields](data, offset);
					break;
				case "2U":
					uintValue = ushort_dataDic[fields](data, offset);
					break;
				case "4I":
					uintValue = (uint)int_dataDic[fields](data, offset);
					break;
				case "4U":
					uintValue = uint_dataDic[fields](data, offset);
					break;
				case "4F":
					uintValue = (uint)float_dataDic[fields](data, offset);
					break;
				case "8U":
					uintValue = (uint)long_dataDic[fields](data, offset);
					break;
				case "8F":
				case "8D":
					uintValue = (uint)double_dataDic[fields](data, offset);
					break;

			}
			return uintValue;

		}
		/// <summary>
		/// select valueType and return data[index]
		/// </summary>
		/// <param name="valueType">PCD file field number type</param>
		/// <param name="fields">PCD file title field name</param>
		/// <param name="data">pcd's data</param>
		/// <param name="offset">Where to start in the data array</param>
		/// <param name="floatargs">In order to integrate the data type</param>
		public  float GetValue(string valueType, string fields, byte[] data, int offset, float floatargs)
		{
			switch (valueType)
			{
				case "1I":
				case "1U":
					floatValue = byte_dataDic[fields](data, offset);
					break;
				case "2I":
					floatValue = short_dataDic[fields](data, offset);
					break;
				case "2U":
					floatValue = ushort_dataDic[fields](data, offset);
					break;
				case "4I":
					floatValue = int_dataDic[fields](data, offset);
					break;
				case "4U":
					floatValue = uint_dataDic[fields](data, offset);
					break;
				case "4F":
					floatValue = float_dataDic[fields](data, offset);
					break;
				case "8U":
					// A ulong converted to float keeps only about 24 bits of precision, so large
					// counts and timestamps lose their low digits.
					floatValue = long_dataDic[fields](data, offset);
					break;
				case "8F":
				case "8D":
					// Precision drops to float. Values beyond float range become infinity.
					floatValue = (float)double_dataDic[fields](data, offset);
					break;

			}
			return floatValue;

		}
		/// <summary>
		/// select valueType and return data[index]
		/// </summary>
		/// <param name="valueType">PCD file field number type</param>
		/// <param name="fields">PCD file title field name</param>
		/// <param name="data">pcd's data</param>
		/// <param name="offset">Where to start in the data array</param>
		/// <param name="ulongargs">In order to integrate the data type</param>
		public  ulong GetValue(string valueType, string fields, byte[] data, int offset, ulong ulongargs)
		{
			switch (valueType)
			{
				case "1I":
				case "1U":
					ulongValue = byte_dataDic[fields](data, offset);
					break;
				case "2I":
					// A negative short sign-extends, e.g. -1 becomes 18446744073709551615.
					ulongValue = (ulong)short_dataDic[fields](data, offset);
					break;
				case "2U":
					ulongValue = ushort_dataDic[fields](data, offset);
					break;
				case "4I":
					ulongValue = (ulong)int_dataDic[fields](data, offset);
					break;
				case "4U":
					ulongValue = uint_dataDic[fields](data, offset);
					break;
				case "4F":
					ulongValue = (ulong)float_dataDic[fields](data, offset);
					break;
				case "8U":
					ulongValue = long_dataDic[fields](data, offset);
					break;
				case "8F":
				case "8D":
					ulongValue = (ulong)double_dataDic[fields](data, offset);
					break;

			}
			return ulongValue;

		}
		/// <summary>
		/// select valueType and return data[index]
		/// </summary>
		/// <param name="valueType">PCD file field number type</param>
		/// <param name="fields">PCD file title field name</param>
		/// <param name="data">pcd's data</param>
		/// <param name="offset">Where to start in the data array</param>
		/// <param name="doubleargs">In order to integrate the data type</param>
		public  double GetValue(string valueType, string fields, byte[] data, int offset, double doubleargs)
		{
			switch (valueType)
			{
				case "1I":
				case "1U":
					doubleValue = byte_dataDic[fields](data, offset);
					break;
				case "2I":
					doubleValue = short_dataDic[fields](data, offset);
					break;
				case "2U":
					doubleValue = ushort_dataDic[fields](data, offset);
					break;
				case "4I":
					doubleValue = int_dataDic[fields](data, offset);
					break;
				case "4U":
					doubleValue = uint_dataDic[fields](data, offset);
					break;
				case "4F":
					doubleValue = float_dataDic[fields](data, offset);
					break;
				case "8U":
					// A ulong above 2^53 cannot be held exactly in a double and is rounded.
					doubleValue = long_dataDic[fields](data, offset);
					break;
				case "8F":
				case "8D":
					doubleValue = double_dataDic[fields](data, offset);
					break;

			}
			return doubleValue;
		} 
	}
}
