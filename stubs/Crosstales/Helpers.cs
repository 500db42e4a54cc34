// Stand-in for the Crosstales common helpers the project calls: BaseHelper (platform check, byte
// counts in human-readable form) and the CTDump extension that writes an array as text.
using System.Linq;
using UnityEngine;

namespace Crosstales.Common.Util
{
    public static class BaseHelper
    {
        public static bool isWebPlatform => Application.platform == RuntimePlatform.WebGLPlayer;

        /// <summary>A byte count in human-readable form, e.g. 1536 → "1.5 KB".</summary>
        public static string FormatBytesToHRF(long bytes)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
            double value = bytes;
            int unit = 0;
            while (System.Math.Abs(value) >= 1024 && unit < units.Length - 1) { value /= 1024; unit++; }
            return value.ToString(unit == 0 ? "0" : "0.##", System.Globalization.CultureInfo.InvariantCulture) + " " + units[unit];
        }
    }
}

namespace Crosstales
{
    public static class ExtensionMethods
    {
        /// <summary>The array's elements as text, one a line.</summary>
        public static string CTDump(this string[] array) => array == null ? "null" : string.Join(System.Environment.NewLine, array.Select(s => s ?? "null"));
    }
}
