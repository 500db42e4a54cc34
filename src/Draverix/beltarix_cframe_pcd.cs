/*
 * Holds one frame's points together with its id and start time.
 */
using ProtoBuf;
using System;
using UnityEngine;

namespace Draverix {
    public struct beltarix_cframe_pcd : IComparable<beltarix_cframe_pcd>
    {
        public uint frame_id;
        public uint item_number;
        public double ts_us_start;
        public ulong size;
        public beltarix_point_pcd[] pcd_cpoints;

        public int CompareTo(beltarix_cframe_pcd other)
        {
            // Orders by frame_id but never returns 0, so equal ids compare as less, not equal.
            return frame_id > other.frame_id ? 1 : -1;
        }
    }
}
