/*
 * Stores per-point attribute arrays by name, with one dictionary per element type, all of the same
 * length. The constructor creates facet as bytes, and intensity and is_2nd_return as ints.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering;

namespace Draverix
{
	public class PointAttributes
	{
		public double timestamp = 0.0;
		public float upperLimit = 50;
		public Dictionary<string, int[]> intAttributeDic;
		public Dictionary<string, byte[]> byteAttributeDic;
		public Dictionary<string, float[]> floatAttributeDic;
		public Dictionary<string, ushort[]> ushortAttributeDic;

		public PointAttributes(int arraySize)
		{
			intAttributeDic = new Dictionary<string, int[]>();
			byteAttributeDic = new Dictionary<string, byte[]>();
			floatAttributeDic = new Dictionary<string, float[]>();
			ushortAttributeDic = new Dictionary<string, ushort[]>();

			AddDic("facet", "byte", arraySize);
			AddDic("intensity", "int", arraySize);
			AddDic("is_2nd_return", "int", arraySize);
		}

		/// <summary>
		/// Reusing a name replaces its array with a zeroed one. An unlisted dataType adds nothing,
		/// and a negative arraySize throws.
		/// </summary>
		public void AddDic(string str, string dataType, int arraySize)
		{
			switch (dataType)
			{
				case "int":
					intAttributeDic[str] = new int[arraySize];
					break;
				case "float":
					floatAttributeDic[str] = new float[arraySize];
					break;
				case "byte":
					byteAttributeDic[str] = new byte[arraySize];
					break;
				case "ushort":
					ushortAttributeDic[str] = new ushort[arraySize];
					break;
			}

		}
	}
}
