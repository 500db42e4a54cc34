/*
 * Defines protobuf-net message contracts for a status record and a message header, which the
 * ProtoBuf serializer reads and writes by tag number. Each scalar field keeps a nullable backing
 * value so that "never set" differs from "set to the default". The getter substitutes a default,
 * the paired ShouldSerialize method (which protobuf-net consults) allows a write only when the
 * field was assigned, and the Reset method returns the field to unset. The warning suppression
 * covers both classes up to the restore at the end.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace apollo.common {

    [global::ProtoBuf.ProtoContract()]
    public class StatusPb : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Keeps fields whose tag numbers this contract doesn't declare; protobuf-net fills it
        /// while reading and writes it back out, so unknown data survives a round trip. It stays
        /// null until GetExtensionObject is called with createIfMissing true.
        /// </summary>
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Null means the error code was never assigned. ErrorCode then reads as the enum's zero
        /// value and ShouldSerializeErrorCode is false, so tag 1 is omitted; assigning any value,
        /// even that zero, makes it written.
        /// </summary>
        private common.ErrorCode? __pbn__ErrorCode;
        [global::ProtoBuf.ProtoMember(1, Name = @"error_code")]
        [global::System.ComponentModel.DefaultValue(common.ErrorCode.Ok)]
        public common.ErrorCode ErrorCode
        {
            get { return __pbn__ErrorCode ?? default(common.ErrorCode); }
            set { __pbn__ErrorCode = value; }
        }
        public bool ShouldSerializeErrorCode() => __pbn__ErrorCode != null;
        public void ResetErrorCode() => __pbn__ErrorCode = null;

        private string __pbn__Msg;
        [global::ProtoBuf.ProtoMember(2, Name = @"msg")]
        [global::System.ComponentModel.DefaultValue("")]
        public string Msg
        {
            // An unset message reads as "" rather than null, so callers need no null check.
            // Assigning "" still marks it present and writes an empty tag 2, while assigning null
            // has the same effect as ResetMsg.
            get { return __pbn__Msg ?? ""; }
            set { __pbn__Msg = value; }
        }
        public bool ShouldSerializeMsg() => __pbn__Msg != null;
        public void ResetMsg() => __pbn__Msg = null;
    }

    [global::ProtoBuf.ProtoContract()]
    public class Header : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        private double? __pbn__TimestampSec;
        [global::ProtoBuf.ProtoMember(1, Name = @"timestamp_sec")]
        public double TimestampSec
        {
            get { return __pbn__TimestampSec ?? default(double); }
            set { __pbn__TimestampSec = value; }
        }
        public bool ShouldSerializeTimestampSec() => __pbn__TimestampSec != null;
        public void ResetTimestampSec() => __pbn__TimestampSec = null;

        private string __pbn__ModuleName;
        [global::ProtoBuf.ProtoMember(2, Name = @"module_name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string ModuleName
        {
            get { return __pbn__ModuleName ?? ""; }
            set { __pbn__ModuleName = value; }
        }
        public bool ShouldSerializeModuleName() => __pbn__ModuleName != null;
        public void ResetModuleName() => __pbn__ModuleName = null;

        /// <summary>
        /// Example of the shared pattern: after h.SequenceNum = 0, SequenceNum reads 0 just as it
        /// did before, but ShouldSerializeSequenceNum becomes true and tag 3 is written.
        /// </summary>
        private uint? __pbn__SequenceNum;
        [global::ProtoBuf.ProtoMember(3, Name = @"sequence_num")]
        public uint SequenceNum
        {
            get { return __pbn__SequenceNum ?? default(uint); }
            set { __pbn__SequenceNum = value; }
        }
        public bool ShouldSerializeSequenceNum() => __pbn__SequenceNum != null;
        public void ResetSequenceNum() => __pbn__SequenceNum = null;

        private ulong? __pbn__LidarTimestamp;
        [global::ProtoBuf.ProtoMember(4, Name = @"lidar_timestamp")]
        public ulong LidarTimestamp
        {
            get { return __pbn__LidarTimestamp ?? default(ulong); }
            set { __pbn__LidarTimestamp = value; }
        }
        public bool ShouldSerializeLidarTimestamp() => __pbn__LidarTimestamp != null;
        public void ResetLidarTimestamp() => __pbn__LidarTimestamp = null;

        private ulong? __pbn__CameraTimestamp;
        [global::ProtoBuf.ProtoMember(5, Name = @"camera_timestamp")]
        public ulong CameraTimestamp
        {
            get { return __pbn__CameraTimestamp ?? default(ulong); }
            set { __pbn__CameraTimestamp = value; }
        }
        public bool ShouldSerializeCameraTimestamp() => __pbn__CameraTimestamp != null;
        public void ResetCameraTimestamp() => __pbn__CameraTimestamp = null;

        private ulong? __pbn__RadarTimestamp;
        [global::ProtoBuf.ProtoMember(6, Name = @"radar_timestamp")]
        public ulong RadarTimestamp
        {
            get { return __pbn__RadarTimestamp ?? default(ulong); }
            set { __pbn__RadarTimestamp = value; }
        }
        public bool ShouldSerializeRadarTimestamp() => __pbn__RadarTimestamp != null;
        public void ResetRadarTimestamp() => __pbn__RadarTimestamp = null;

        private uint? __pbn__Version;
        [global::ProtoBuf.ProtoMember(7, Name = @"version")]
        [global::System.ComponentModel.DefaultValue(1)]
        public uint Version
        {
            // Version is the only field here whose unset value isn't the type default. A fresh
            // Header reports Version 1 while ShouldSerializeVersion is false, so tag 7 isn't
            // written and a reader using this contract sees 1 again; setting Version = 1
            // explicitly writes it.
            get { return __pbn__Version ?? (uint)1; }
            set { __pbn__Version = value; }
        }
        public bool ShouldSerializeVersion() => __pbn__Version != null;
        public void ResetVersion() => __pbn__Version = null;

        /// <summary>
        /// A nested message with no substitute default and no ShouldSerialize pair. The getter
        /// returns null until a value is assigned, so callers must check it before reading
        /// ErrorCode or Msg, and a null Status writes no tag 8.
        /// </summary>
        private StatusPb __pbn__Status;
        [global::ProtoBuf.ProtoMember(8, Name = @"status")]
        public StatusPb Status
        {
            get { return __pbn__Status; }
            set { __pbn__Status = value; }
        }

        private string __pbn__FrameId;
        [global::ProtoBuf.ProtoMember(9, Name = @"frame_id")]
        [global::System.ComponentModel.DefaultValue("")]
        public string FrameId
        {
            get { return __pbn__FrameId ?? ""; }
            set { __pbn__FrameId = value; }
        }
        public bool ShouldSerializeFrameId() => __pbn__FrameId != null;
        public void ResetFrameId() => __pbn__FrameId = null;
    }
}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
