/*
 * Describes road surface data for one frame as a protobuf-net message: two lists of SurfaceParam
 * (Surfaces and SurfaceOpposites), poses within the frame, an index array, and distance range and
 * threshold arrays. The lists are read-only and start empty. The arrays are settable and stay null
 * until assigned or read from input, so callers must null-check the arrays but not the lists.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace zalvitix.drivers.galrania
{
    [ProtoContract()]
    public class RoadSurface : IExtensible
    {
        private IExtension __pbn__extensionData;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }


        [ProtoMember(1, Name = @"header")]
        public apollo.common.Header Header { get; set; }
        [ProtoMember(2, Name = @"surface")]
        public List<SurfaceParam> Surfaces { get; } = new List<SurfaceParam>();


        /// <summary>
        /// Reads 0 when unset, and ShouldSerializeSourceId tells an unset value apart from an
        /// explicit 0.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = @"source_id")]
        [System.ComponentModel.DefaultValue(0)]
        public uint SourceId
        {
            get { return __pbn__SourceId ?? default; }
            set { __pbn__SourceId = value; }
        }
        public bool ShouldSerializeSourceId() => __pbn__SourceId != null;
        public void ResetSourceId() => __pbn__SourceId = null;
        private uint? __pbn__SourceId;
        [ProtoMember(4, IsRequired = false, Name = @"idx")]
        [System.ComponentModel.DefaultValue(typeof(ulong), "0")]
        public ulong Idx
        {
            get { return __pbn__Idx ?? default; }
            set { __pbn__Idx = value; }
        }
        public bool ShouldSerializeIdx() => __pbn__Idx != null;
        public void ResetIdx() => __pbn__Idx = null;
        private ulong? __pbn__Idx;

        /// <summary>
        /// Has no DefaultValue attribute, unlike SourceId and Idx, yet still reads false when
        /// unset.
        /// </summary>
        [ProtoMember(5, IsRequired = false, Name = @"has_boundary", DataFormat = DataFormat.Default)]
        public bool HasBoundary
        {
            get { return __pbn__HasBoundary ?? default; }
            set { __pbn__HasBoundary = value; }
        }
        public bool ShouldSerializeHasBoundary() => __pbn__HasBoundary != null;
        public void ResetHasBoundary() => __pbn__HasBoundary = null;
        private bool? __pbn__HasBoundary;
        /// <summary>
        /// Null until assigned or read. Nothing here checks these indices against any point count.
        /// </summary>
        [ProtoMember(6, Name = @"road_cloud_index")]
        public uint[] RoadCloudIndexs { get; set; }
        [ProtoMember(7, Name = @"poses_in_frame")]
        public List<Pose> PosesInFrames { get; } = new List<Pose>();


        [ProtoMember(8, Name = @"surface_opposite")]
        public List<SurfaceParam> SurfaceOpposites { get; } = new List<SurfaceParam>();

        /// <summary>
        /// DistRangeStarts, DistRangeEnds and MinDetachThreshs are separate arrays, and nothing
        /// here keeps their lengths equal. Code that pairs them by index must check each length.
        /// </summary>
        [ProtoMember(9, Name = @"dist_range_start")]
        public float[] DistRangeStarts { get; set; }
        [ProtoMember(10, Name = @"dist_range_end")]
        public float[] DistRangeEnds { get; set; }
        /// <summary>
        /// Written as fixed 32-bit floats.
        /// </summary>
        [ProtoMember(11, Name = @"min_detach_thresh", DataFormat = DataFormat.FixedSize)]
        public float[] MinDetachThreshs { get; set; }
    }
}
