/*
 * Turns one ASCII PCD data line into a beltarix_point_pcd. The constructor splits the field-name
 * and type header lines by the separator and keeps everything after their leading keyword. Column
 * i of a data line is then read as field filedsLineArr[i]. Each recognised name is parsed into its
 * point member.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Draverix
{
	public class PCDParse
	{
		private char _spliteChar;
		private string[] filedsLineArr ;
		private string[] typesLineArr ;

		public PCDParse(char splitChar,string filedLine, string typesLine) {
			_spliteChar= splitChar;
			// Skip(1) drops the keyword token, so "FIELDS x y z" becomes [x, y, z].
			filedsLineArr = filedLine.Split(splitChar).Skip(1).ToArray();
			typesLineArr = typesLine.Split(splitChar).Skip(1).ToArray();
		}
		public beltarix_point_pcd ParseASCIIPCD(string data)
		{
			beltarix_point_pcd point = new beltarix_point_pcd();
			// Columns are matched by position, so a line with fewer tokens than fields throws
			// IndexOutOfRangeException. Unknown field names are skipped and leave that member at
			// its default.
			var pcdStrData = data.Split(_spliteChar);

			for (int i = 0; i < filedsLineArr.Length; i++)
			{
				switch (filedsLineArr[i])
				{
					case "x":
						// float.Parse uses the invariant culture, so "1.5" reads the same
						// in every culture.
						point.x = float.Parse(pcdStrData[i], CultureInfo.InvariantCulture);
						break;
					case "y":
						point.y = float.Parse(pcdStrData[i], CultureInfo.InvariantCulture);
						break;
					case "z":
						point.z = float.Parse(pcdStrData[i], CultureInfo.InvariantCulture);
						break;
					case "intensity":
						point.intensity = (ushort)Utils.Instance.StringToDoubleNumber(pcdStrData[i]);
						break;
					// Both reflectance and intensity write point.intensity, so whichever column
					// comes later wins.
					case "reflectance":
						point.intensity = (ushort)Utils.Instance.StringToDoubleNumber(pcdStrData[i]);
						break;
					case "channel":
						// byte.Parse uses the current culture and throws on text like "1.0" or
						// values above 255.
						point.channel = byte.Parse(pcdStrData[i]);
						break;
					case "roi":
						point.roi = byte.Parse(pcdStrData[i]);
						break;
					case "facet":
						point.facet = byte.Parse(pcdStrData[i]);
						break;
					case "is_2nd_return":
						point.is_2nd_return = byte.Parse(pcdStrData[i]);
						break;
					case "multi_return":
						point.multi_return = byte.Parse(pcdStrData[i]);
						break;
					case "confid_level":
						point.confid_level = byte.Parse(pcdStrData[i]);
						break;
					case "flag":
						point.flag = byte.Parse(pcdStrData[i]);
						break;
					case "elongation":
						point.elongation = byte.Parse(pcdStrData[i]);
						break;
					case "timestamp":
						point.ts_us_start = double.Parse(pcdStrData[i], CultureInfo.InvariantCulture);
						break;
					case "scanline":
						point.scan_id = ushort.Parse(pcdStrData[i]);
						break;
					case "scan_idx":
						point.scan_idx = ushort.Parse(pcdStrData[i]);
						break;
					case "frame_id":
						point.frame_id = uint.Parse(pcdStrData[i]);
						break;
				}
			}
			return point;
		}
	}
}
