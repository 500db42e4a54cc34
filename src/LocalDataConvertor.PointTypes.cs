/*
 * Declares the point and frame value types nested in LocalDataConvertor: Pcdpoint holds double x,
 * y, z coordinates and a timestamp alongside integer per-point attributes. beltarix_cpoint is a
 * fixed-layout record with radius, angle, timing, scan and reflectance fields. Cframe pairs a
 * beltarix_cframe_header with an array of those records.
 */
using System.Runtime.InteropServices;
using Draverix;
using UnityEngine;

public partial class LocalDataConvertor : MonoBehaviour
{   
    public struct Pcdpoint{
        public double x;
        public double y;
        public double z;
        public int reflectance;
        public int channel;
        public int roi;
        public int facet;
        public int multi_return;
        public int confid_level;
        public int flag;
        public int elongation;
        public double timestamp;
        public int scanline;
        public int scan_idx;
        public int frame_id;
    }

    /// <summary>
    /// Each field is 4 bytes at an explicit offset from 0 to 28, so the struct spans 32 bytes in
    /// exactly this order. Changing a field's type or offset shifts the layout of every field after
    /// it.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct beltarix_cpoint {
        [FieldOffset(0)]
        public uint radius;
        [FieldOffset(4)]
        public int h_angle;
        [FieldOffset(8)]
        public int v_angle;
        [FieldOffset(12)]
        public int ts_100us;
        [FieldOffset(16)]
        public int scan_id;
        [FieldOffset(20)]
        public int flags;
        [FieldOffset(24)]
        public int scan_idx;
        [FieldOffset(28)]
        public uint refl;
    };

    public struct Cframe {
        public beltarix_cframe_header innocframeheaer;
        public beltarix_cpoint[] cpoints;
    };
}
