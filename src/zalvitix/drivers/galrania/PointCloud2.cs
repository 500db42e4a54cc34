/*
 * Holds one point cloud frame as a protobuf-net message: frame metadata, the points themselves, a
 * list of box entries and a list of poses. Scalars live in nullable fields whose getters fall back
 * to a default, and ShouldSerialize reports whether a value was explicitly set. A fresh instance
 * therefore writes no fields at all. Lists are read-only and start empty, and deserialization
 * fills them by adding items, so they are never null. Undeclared fields are kept in the extension
 * store and written back out.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace zalvitix.drivers.galrania
{
    [ProtoContract()]
    public class PointCloud2 : IExtensible
    {
        private IExtension __pbn__extensionData;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }


        [ProtoMember(1, Name = @"header")]
        public apollo.common.Header Header { get; set; }
        [ProtoMember(2, IsRequired = false, Name = @"frame_id", DataFormat = DataFormat.Default)]
        [System.ComponentModel.DefaultValue("")]
        public string FrameId
        {
            // Unset reads as an empty string, not null. ResetFrameId returns the field to that
            // state and stops it being written.
            get { return __pbn__FrameId ?? ""; }
            set { __pbn__FrameId = value; }
        }
        public bool ShouldSerializeFrameId() => __pbn__FrameId != null;
        public void ResetFrameId() => __pbn__FrameId = null;
        private string __pbn__FrameId;

        [ProtoMember(3, IsRequired = false, Name = @"is_dense", DataFormat = DataFormat.Default)]
        [System.ComponentModel.DefaultValue(true)]
        public bool IsDense
        {
            // Unset reads true, not false. A fresh cloud therefore reports IsDense as true while
            // ShouldSerializeIsDense is false and nothing is written. Only an explicitly assigned
            // value, true or false, goes onto the wire.
            get { return __pbn__IsDense ?? true; }
            set { __pbn__IsDense = value; }
        }
        public bool ShouldSerializeIsDense() => __pbn__IsDense != null;
        public void ResetIsDense() => __pbn__IsDense = null;
        private bool? __pbn__IsDense;


        /// <summary>
        /// Repeated field 4. The list is created with the object and cannot be replaced, so callers
        /// clear it or add to it rather than assigning a new one.
        /// </summary>
        [ProtoMember(4, Name = @"point")]
        public List<PointXYZITL> Points { get; } = new List<PointXYZITL>();


        /// <summary>
        /// Kept separately from MeasurementTimeMs, and neither is computed from the other, so a
        /// writer must set each one it needs.
        /// </summary>
        [ProtoMember(5, IsRequired = false, Name = @"measurement_time")]
        public double MeasurementTime
        {
            get { return __pbn__MeasurementTime ?? default; }
            set { __pbn__MeasurementTime = value; }
        }
        public bool ShouldSerializeMeasurementTime() => __pbn__MeasurementTime != null;
        public void ResetMeasurementTime() => __pbn__MeasurementTime = null;
        private double? __pbn__MeasurementTime;
        /// <summary>
        /// Width reads 0 when unset while Height reads 1, so a fresh cloud reports a 0 by 1 layout.
        /// Neither value is checked against Points.Count.
        /// </summary>
        [ProtoMember(6, IsRequired = false, Name = @"width", DataFormat = DataFormat.TwosComplement)]
        public uint Width
        {
            get { return __pbn__Width ?? default; }
            set { __pbn__Width = value; }
        }
        public bool ShouldSerializeWidth() => __pbn__Width != null;
        public void ResetWidth() => __pbn__Width = null;
        private uint? __pbn__Width;
        [ProtoMember(7, IsRequired = false, Name = @"height", DataFormat = DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(1)]
        public uint Height
        {
            // The getter falls back to 1, the same value as the DefaultValue attribute, so reading
            // and resetting agree.
            get { return __pbn__Height ?? 1; }
            set { __pbn__Height = value; }
        }
        public bool ShouldSerializeHeight() => __pbn__Height != null;
        public void ResetHeight() => __pbn__Height = null;
        private uint? __pbn__Height;

        [ProtoMember(8, IsRequired = false, Name = @"model", DataFormat = DataFormat.Default)]
        [System.ComponentModel.DefaultValue("")]
        public string Model
        {
            get { return __pbn__Model ?? ""; }
            set { __pbn__Model = value; }
        }
        public bool ShouldSerializeModel() => __pbn__Model != null;
        public void ResetModel() => __pbn__Model = null;
        private string __pbn__Model;
        [ProtoMember(9, IsRequired = false, Name = @"source_id")]
        [System.ComponentModel.DefaultValue(0)]
        public uint SourceId
        {
            get { return __pbn__SourceId ?? default; }
            set { __pbn__SourceId = value; }
        }
        public bool ShouldSerializeSourceId() => __pbn__SourceId != null;
        public void ResetSourceId() => __pbn__SourceId = null;
        private uint? __pbn__SourceId;
        /// <summary>
        /// Idx, FrameNsStart and FrameNsEnd all read 0 when unset and are written only after an
        /// explicit assignment.
        /// </summary>
        [ProtoMember(10, IsRequired = false, Name = @"idx")]
        [System.ComponentModel.DefaultValue(typeof(ulong), "0")]
        public ulong Idx
        {
            get { return __pbn__Idx ?? default; }
            set { __pbn__Idx = value; }
        }
        public bool ShouldSerializeIdx() => __pbn__Idx != null;
        public void ResetIdx() => __pbn__Idx = null;
        private ulong? __pbn__Idx;
        [ProtoMember(11, IsRequired = false, Name = @"frame_ns_start")]
        [System.ComponentModel.DefaultValue(typeof(ulong), "0")]
        public ulong FrameNsStart
        {
            get { return __pbn__FrameNsStart ?? default; }
            set { __pbn__FrameNsStart = value; }
        }
        public bool ShouldSerializeFrameNsStart() => __pbn__FrameNsStart != null;
        public void ResetFrameNsStart() => __pbn__FrameNsStart = null;
        private ulong? __pbn__FrameNsStart;
        /// <summary>
        /// Nothing here keeps FrameNsStart at or below FrameNsEnd. Each is stored exactly as given.
        /// </summary>
        [ProtoMember(12, IsRequired = false, Name = @"frame_ns_end")]
        [System.ComponentModel.DefaultValue(typeof(ulong), "0")]
        public ulong FrameNsEnd
        {
            get { return __pbn__FrameNsEnd ?? default; }
            set { __pbn__FrameNsEnd = value; }
        }
        public bool ShouldSerializeFrameNsEnd() => __pbn__FrameNsEnd != null;
        public void ResetFrameNsEnd() => __pbn__FrameNsEnd = null;
        private ulong? __pbn__FrameNsEnd;

        /// <summary>
        /// Uses the same read-only list pattern as Points, holding BoxShortCut entries for field
        /// 13.
        /// </summary>
        [ProtoMember(13, Name = @"box_lut")]
        public List<BoxShortCut> BoxLuts { get; } = new List<BoxShortCut>();


        /// <summary>
        /// A ulong counterpart to the double MeasurementTime. It reads 0 when unset, independent of
        /// whether MeasurementTime was set.
        /// </summary>
        [ProtoMember(14, IsRequired = false, Name = @"measurement_time_ms")]
        public ulong MeasurementTimeMs
        {
            get { return __pbn__MeasurementTimeMs ?? default; }
            set { __pbn__MeasurementTimeMs = value; }
        }
        public bool ShouldSerializeMeasurementTimeMs() => __pbn__MeasurementTimeMs != null;
        public void ResetMeasurementTimeMs() => __pbn__MeasurementTimeMs = null;
        private ulong? __pbn__MeasurementTimeMs;
        [ProtoMember(15, IsRequired = false, Name = @"send_time")]
        public ulong SendTime
        {
            get { return __pbn__SendTime ?? default; }
            set { __pbn__SendTime = value; }
        }
        public bool ShouldSerializeSendTime() => __pbn__SendTime != null;
        public void ResetSendTime() => __pbn__SendTime = null;
        private ulong? __pbn__SendTime;

        /// <summary>
        /// The poses carried with this frame, field 16. Each entry's Header, Position and
        /// Orientation may be null.
        /// </summary>
        [ProtoMember(16, Name = @"pose")]
        public List<Pose> Poses { get; } = new List<Pose>();
    }
}
