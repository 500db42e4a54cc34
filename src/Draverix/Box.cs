/*
 * Defines a protobuf-net message type that holds a Box's numeric attributes (position, size, pose,
 * speed, acceleration, identifiers, flags and geographic values), together with two nested
 * messages and two repeated members, so it can be written to and read from protocol buffer bytes.
 * Every scalar member follows one pattern. A nullable private backing field records whether a
 * value was ever set, and the public property hides that by returning a default. A
 * ShouldSerialize/Reset pair then lets protobuf-net and callers test or clear presence. Only
 * scalars whose backing field is non-null are written, so an explicit zero and an absent value
 * stay distinguishable. Unknown fields met while reading are kept in an extension object rather
 * than dropped.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.ComponentModel;

namespace Draverix
{
    /// <summary>
    /// ProtoContract makes protobuf-net build a serializer from the ProtoMember attributes below.
    /// IExtensible lets it hand unrecognized field numbers to the extension store instead of
    /// discarding them.
    /// </summary>
    [ProtoContract()]
    public class Box : IExtensible
    {
        /// <summary>
        /// Holds fields whose numbers this class does not declare, captured during deserialization.
        /// It starts null and is created only when GetExtensionObject is asked to create it, so a
        /// message without unknown fields carries no extra object.
        /// </summary>
        private ProtoBuf.IExtension __pbn__extensionData;

        /// <summary>
        /// The number 1 is the wire tag and must not change or be reused, or data already written
        /// will be read into the wrong member. The Name string is the schema field name and does
        /// not appear in the binary encoding.
        /// </summary>
        [ProtoMember(1, Name = @"timestamp")]
        public ulong Timestamp
        {
            // Returns 0 when the field was never set or was reset, so this getter cannot tell
            // absence from a real zero. Use ShouldSerializeTimestamp for that.
            get { return __pbn__Timestamp.GetValueOrDefault(); }
            // Any assignment marks the field present, including 0. For example, setting Timestamp
            // = 0 makes ShouldSerializeTimestamp return true and writes tag 1 with value 0.
            set { __pbn__Timestamp = value; }
        }
        /// <summary>
        /// protobuf-net finds this method by the ShouldSerialize-plus-property-name convention and
        /// skips field 1 when it returns false. Because the match is by name, it must be renamed
        /// together with the property.
        /// </summary>
        public bool ShouldSerializeTimestamp() { return __pbn__Timestamp != null; }
        /// <summary>
        /// Clears presence rather than storing 0. The next serialization omits field 1 entirely,
        /// and the getter falls back to 0.
        /// </summary>
        public void ResetTimestamp() { __pbn__Timestamp = null; }
        /// <summary>
        /// Null means absent, and this field, not the public property, decides presence. The same
        /// three-part pattern of getter, ShouldSerialize and Reset repeats for every scalar member
        /// below.
        /// </summary>
        private ulong? __pbn__Timestamp;

        /// <summary>
        /// For float members the unset value is 0f. A value set to float.NaN is still non-null, so
        /// it counts as present and is written. Floats go on the wire as fixed 32-bit values,
        /// costing four bytes plus the tag whatever their magnitude.
        /// </summary>
        [ProtoMember(2, Name = @"position_x")]
        public float PositionX
        {
            // Reading an unset PositionX yields 0f. If only Timestamp was assigned, serializing
            // writes just tag 1, and PositionX reads 0f with ShouldSerializePositionX false.
            get { return __pbn__PositionX.GetValueOrDefault(); }
            set { __pbn__PositionX = value; }
        }
        public bool ShouldSerializePositionX() { return __pbn__PositionX != null; }
        public void ResetPositionX() { __pbn__PositionX = null; }
        private float? __pbn__PositionX;

        [ProtoMember(3, Name = @"position_y")]
        public float PositionY
        {
            get { return __pbn__PositionY.GetValueOrDefault(); }
            set { __pbn__PositionY = value; }
        }
        public bool ShouldSerializePositionY() { return __pbn__PositionY != null; }
        public void ResetPositionY() { __pbn__PositionY = null; }
        private float? __pbn__PositionY;

        [ProtoMember(4, Name = @"position_z")]
        public float PositionZ
        {
            get { return __pbn__PositionZ.GetValueOrDefault(); }
            set { __pbn__PositionZ = value; }
        }
        public bool ShouldSerializePositionZ() { return __pbn__PositionZ != null; }
        public void ResetPositionZ() { __pbn__PositionZ = null; }
        private float? __pbn__PositionZ;

        /// <summary>
        /// Length, Width and Height are independent optional floats. Nothing in this class relates
        /// them to each other or limits their range, so any float, including a negative one,
        /// round-trips.
        /// </summary>
        [ProtoMember(5, Name = @"length")]
        public float Length
        {
            get { return __pbn__Length.GetValueOrDefault(); }
            set { __pbn__Length = value; }
        }
        public bool ShouldSerializeLength() { return __pbn__Length != null; }
        public void ResetLength() { __pbn__Length = null; }
        private float? __pbn__Length;

        [ProtoMember(6, Name = @"width")]
        public float Width
        {
            get { return __pbn__Width.GetValueOrDefault(); }
            set { __pbn__Width = value; }
        }
        public bool ShouldSerializeWidth() { return __pbn__Width != null; }
        public void ResetWidth() { __pbn__Width = null; }
        private float? __pbn__Width;

        [ProtoMember(7, Name = @"height")]
        public float Height
        {
            get { return __pbn__Height.GetValueOrDefault(); }
            set { __pbn__Height = value; }
        }
        public bool ShouldSerializeHeight() { return __pbn__Height != null; }
        public void ResetHeight() { __pbn__Height = null; }
        private float? __pbn__Height;

        /// <summary>
        /// Tags 8 to 11 are four separate optional floats tracked independently. A message can
        /// carry some of them and not others, and each unset one reads as 0f.
        /// </summary>
        [ProtoMember(8, Name = @"pose_w")]
        public float PoseW
        {
            get { return __pbn__PoseW.GetValueOrDefault(); }
            set { __pbn__PoseW = value; }
        }
        public bool ShouldSerializePoseW() { return __pbn__PoseW != null; }
        public void ResetPoseW() { __pbn__PoseW = null; }
        private float? __pbn__PoseW;

        [ProtoMember(9, Name = @"pose_x")]
        public float PoseX
        {
            get { return __pbn__PoseX.GetValueOrDefault(); }
            set { __pbn__PoseX = value; }
        }
        public bool ShouldSerializePoseX() { return __pbn__PoseX != null; }
        public void ResetPoseX() { __pbn__PoseX = null; }
        private float? __pbn__PoseX;

        [ProtoMember(10, Name = @"pose_y")]
        public float PoseY
        {
            get { return __pbn__PoseY.GetValueOrDefault(); }
            set { __pbn__PoseY = value; }
        }
        public bool ShouldSerializePoseY() { return __pbn__PoseY != null; }
        public void ResetPoseY() { __pbn__PoseY = null; }
        private float? __pbn__PoseY;

        [ProtoMember(11, Name = @"pose_z")]
        public float PoseZ
        {
            get { return __pbn__PoseZ.GetValueOrDefault(); }
            set { __pbn__PoseZ = value; }
        }
        public bool ShouldSerializePoseZ() { return __pbn__PoseZ != null; }
        public void ResetPoseZ() { __pbn__PoseZ = null; }
        private float? __pbn__PoseZ;

        /// <summary>
        /// The three speed components each have their own presence flag. Setting SpeedX alone
        /// writes only tag 12, and SpeedY and SpeedZ still read 0f.
        /// </summary>
        [ProtoMember(12, Name = @"speed_x")]
        public float SpeedX
        {
            get { return __pbn__SpeedX.GetValueOrDefault(); }
            set { __pbn__SpeedX = value; }
        }
        public bool ShouldSerializeSpeedX() { return __pbn__SpeedX != null; }
        public void ResetSpeedX() { __pbn__SpeedX = null; }
        private float? __pbn__SpeedX;

        [ProtoMember(13, Name = @"speed_y")]
        public float SpeedY
        {
            get { return __pbn__SpeedY.GetValueOrDefault(); }
            set { __pbn__SpeedY = value; }
        }
        public bool ShouldSerializeSpeedY() { return __pbn__SpeedY != null; }
        public void ResetSpeedY() { __pbn__SpeedY = null; }
        private float? __pbn__SpeedY;

        [ProtoMember(14, Name = @"speed_z")]
        public float SpeedZ
        {
            get { return __pbn__SpeedZ.GetValueOrDefault(); }
            set { __pbn__SpeedZ = value; }
        }
        public bool ShouldSerializeSpeedZ() { return __pbn__SpeedZ != null; }
        public void ResetSpeedZ() { __pbn__SpeedZ = null; }
        private float? __pbn__SpeedZ;

        [ProtoMember(15, Name = @"acc_x")]
        public float AccX
        {
            get { return __pbn__AccX.GetValueOrDefault(); }
            set { __pbn__AccX = value; }
        }
        public bool ShouldSerializeAccX() { return __pbn__AccX != null; }
        public void ResetAccX() { __pbn__AccX = null; }
        private float? __pbn__AccX;

        [ProtoMember(16, Name = @"acc_y")]
        public float AccY
        {
            get { return __pbn__AccY.GetValueOrDefault(); }
            set { __pbn__AccY = value; }
        }
        public bool ShouldSerializeAccY() { return __pbn__AccY != null; }
        public void ResetAccY() { __pbn__AccY = null; }
        private float? __pbn__AccY;

        [ProtoMember(17, Name = @"acc_z")]
        public float AccZ
        {
            get { return __pbn__AccZ.GetValueOrDefault(); }
            set { __pbn__AccZ = value; }
        }
        public bool ShouldSerializeAccZ() { return __pbn__AccZ != null; }
        public void ResetAccZ() { __pbn__AccZ = null; }
        private float? __pbn__AccZ;

        /// <summary>
        /// TopPoint is a nested message with no nullable backing field. Presence is simply whether
        /// the reference is non-null, and it stays null after reading bytes that lack tag 18.
        /// </summary>
        [ProtoMember(18, Name = @"top_point")]
        public zalvitix.box.PointXYZ TopPoint { get; set; }

        /// <summary>
        /// ulong values are encoded as unsigned varints. Ids below 128 take one byte, while values
        /// of 2^63 or more take ten.
        /// </summary>
        [ProtoMember(19, Name = @"cluster_id")]
        public ulong ClusterId
        {
            get { return __pbn__ClusterId.GetValueOrDefault(); }
            set { __pbn__ClusterId = value; }
        }
        public bool ShouldSerializeClusterId() { return __pbn__ClusterId != null; }
        public void ResetClusterId() { __pbn__ClusterId = null; }
        private ulong? __pbn__ClusterId;

        [ProtoMember(20, Name = @"track_id")]
        public ulong TrackId
        {
            get { return __pbn__TrackId.GetValueOrDefault(); }
            set { __pbn__TrackId = value; }
        }
        public bool ShouldSerializeTrackId() { return __pbn__TrackId != null; }
        public void ResetTrackId() { __pbn__TrackId = null; }
        private ulong? __pbn__TrackId;

        /// <summary>
        /// The array is null until assigned or filled by deserialization, and a null or empty array
        /// writes nothing for tag 21. No IsPacked option is set, so each element is written as its
        /// own tagged varint. A negative int element takes ten bytes.
        /// </summary>
        [ProtoMember(21, Name = @"point_index")]
        public int[] PointIndexs { get; set; }

        [ProtoMember(22, Name = @"speed")]
        public uint Speed
        {
            get { return __pbn__Speed.GetValueOrDefault(); }
            set { __pbn__Speed = value; }
        }
        public bool ShouldSerializeSpeed() { return __pbn__Speed != null; }
        public void ResetSpeed() { __pbn__Speed = null; }
        private uint? __pbn__Speed;

        /// <summary>
        /// ObjectType is a raw uint with no enumeration or range check here, so any 32-bit unsigned
        /// value round-trips unchanged.
        /// </summary>
        [ProtoMember(23, Name = @"object_type")]
        public uint ObjectType
        {
            get { return __pbn__ObjectType.GetValueOrDefault(); }
            set { __pbn__ObjectType = value; }
        }
        public bool ShouldSerializeObjectType() { return __pbn__ObjectType != null; }
        public void ResetObjectType() { __pbn__ObjectType = null; }
        private uint? __pbn__ObjectType;

        [ProtoMember(24, Name = @"heading")]
        public uint Heading
        {
            get { return __pbn__Heading.GetValueOrDefault(); }
            set { __pbn__Heading = value; }
        }
        public bool ShouldSerializeHeading() { return __pbn__Heading != null; }
        public void ResetHeading() { __pbn__Heading = null; }
        private uint? __pbn__Heading;

        /// <summary>
        /// Merged and Split are uint rather than bool, so they can hold any 32-bit unsigned value.
        /// When unset, both read 0, the same as an explicit 0 through the getter.
        /// </summary>
        [ProtoMember(25, Name = @"merged")]
        public uint Merged
        {
            get { return __pbn__Merged.GetValueOrDefault(); }
            set { __pbn__Merged = value; }
        }
        public bool ShouldSerializeMerged() { return __pbn__Merged != null; }
        public void ResetMerged() { __pbn__Merged = null; }
        private uint? __pbn__Merged;

        [ProtoMember(26, Name = @"split")]
        public uint Split
        {
            get { return __pbn__Split.GetValueOrDefault(); }
            set { __pbn__Split = value; }
        }
        public bool ShouldSerializeSplit() { return __pbn__Split != null; }
        public void ResetSplit() { __pbn__Split = null; }
        private uint? __pbn__Split;

        [ProtoMember(27, Name = @"age")]
        public uint Age
        {
            get { return __pbn__Age.GetValueOrDefault(); }
            set { __pbn__Age = value; }
        }
        public bool ShouldSerializeAge() { return __pbn__Age != null; }
        public void ResetAge() { __pbn__Age = null; }
        private uint? __pbn__Age;

        [ProtoMember(28, Name = @"priority")]
        public uint Priority
        {
            get { return __pbn__Priority.GetValueOrDefault(); }
            set { __pbn__Priority = value; }
        }
        public bool ShouldSerializePriority() { return __pbn__Priority != null; }
        public void ResetPriority() { __pbn__Priority = null; }
        private uint? __pbn__Priority;

        [ProtoMember(29, Name = @"confidence")]
        public uint Confidence
        {
            get { return __pbn__Confidence.GetValueOrDefault(); }
            set { __pbn__Confidence = value; }
        }
        public bool ShouldSerializeConfidence() { return __pbn__Confidence != null; }
        public void ResetConfidence() { __pbn__Confidence = null; }
        private uint? __pbn__Confidence;

        [ProtoMember(30, Name = @"spindle")]
        public uint Spindle
        {
            get { return __pbn__Spindle.GetValueOrDefault(); }
            set { __pbn__Spindle = value; }
        }
        public bool ShouldSerializeSpindle() { return __pbn__Spindle != null; }
        public void ResetSpindle() { __pbn__Spindle = null; }
        private uint? __pbn__Spindle;

        /// <summary>
        /// Doubles are encoded as fixed 64-bit values, so each present one costs eight bytes plus
        /// its tag. An unset one reads 0.0.
        /// </summary>
        [ProtoMember(32, Name = @"longitude")]
        public double Longitude
        {
            get { return __pbn__Longitude.GetValueOrDefault(); }
            set { __pbn__Longitude = value; }
        }
        public bool ShouldSerializeLongitude() { return __pbn__Longitude != null; }
        public void ResetLongitude() { __pbn__Longitude = null; }
        private double? __pbn__Longitude;

        [ProtoMember(33, Name = @"latitude")]
        public double Latitude
        {
            get { return __pbn__Latitude.GetValueOrDefault(); }
            set { __pbn__Latitude = value; }
        }
        public bool ShouldSerializeLatitude() { return __pbn__Latitude != null; }
        public void ResetLatitude() { __pbn__Latitude = null; }
        private double? __pbn__Latitude;

        [ProtoMember(34, Name = @"elevation")]
        public double Elevation
        {
            get { return __pbn__Elevation.GetValueOrDefault(); }
            set { __pbn__Elevation = value; }
        }
        public bool ShouldSerializeElevation() { return __pbn__Elevation != null; }
        public void ResetElevation() { __pbn__Elevation = null; }
        private double? __pbn__Elevation;

        [ProtoMember(35, Name = @"trigger_front_distance")]
        public double TriggerFrontDistance
        {
            get { return __pbn__TriggerFrontDistance.GetValueOrDefault(); }
            set { __pbn__TriggerFrontDistance = value; }
        }
        public bool ShouldSerializeTriggerFrontDistance() { return __pbn__TriggerFrontDistance != null; }
        public void ResetTriggerFrontDistance() { __pbn__TriggerFrontDistance = null; }
        private double? __pbn__TriggerFrontDistance;

        [ProtoMember(36, Name = @"trigger_back_distance")]
        public double TriggerBackDistance
        {
            get { return __pbn__TriggerBackDistance.GetValueOrDefault(); }
            set { __pbn__TriggerBackDistance = value; }
        }
        public bool ShouldSerializeTriggerBackDistance() { return __pbn__TriggerBackDistance != null; }
        public void ResetTriggerBackDistance() { __pbn__TriggerBackDistance = null; }
        private double? __pbn__TriggerBackDistance;

        /// <summary>
        /// DefaultValue(false) records the schema default, which matches what the getter already
        /// returns when the field is unset.
        /// </summary>
        [ProtoMember(37, Name = @"in_merge_region")]
        [DefaultValue(false)]
        public bool InMergeRegion
        {
            get { return __pbn__InMergeRegion.GetValueOrDefault(); }
            set { __pbn__InMergeRegion = value; }
        }
        public bool ShouldSerializeInMergeRegion() { return __pbn__InMergeRegion != null; }
        public void ResetInMergeRegion() { __pbn__InMergeRegion = null; }
        private bool? __pbn__InMergeRegion;

        /// <summary>
        /// Unlike InMergeRegion, this bool has no DefaultValue attribute, but its getter behaves
        /// the same way, returning false when unset.
        /// </summary>
        [ProtoMember(38, Name = @"is_tracking")]
        public bool IsTracking
        {
            get { return __pbn__IsTracking.GetValueOrDefault(); }
            set { __pbn__IsTracking = value; }
        }
        public bool ShouldSerializeIsTracking() { return __pbn__IsTracking != null; }
        public void ResetIsTracking() { __pbn__IsTracking = null; }
        private bool? __pbn__IsTracking;

        [ProtoMember(39, Name = @"detection_source")]
        public uint DetectionSource
        {
            get { return __pbn__DetectionSource.GetValueOrDefault(); }
            set { __pbn__DetectionSource = value; }
        }
        public bool ShouldSerializeDetectionSource() { return __pbn__DetectionSource != null; }
        public void ResetDetectionSource() { __pbn__DetectionSource = null; }
        private uint? __pbn__DetectionSource;

        [ProtoMember(40, Name = @"start_dis")]
        public float StartDis
        {
            get { return __pbn__StartDis.GetValueOrDefault(); }
            set { __pbn__StartDis = value; }
        }
        public bool ShouldSerializeStartDis() { return __pbn__StartDis != null; }
        public void ResetStartDis() { __pbn__StartDis = null; }
        private float? __pbn__StartDis;

        [ProtoMember(41, Name = @"abs_position_x")]
        public double AbsPositionX
        {
            get { return __pbn__AbsPositionX.GetValueOrDefault(); }
            set { __pbn__AbsPositionX = value; }
        }
        public bool ShouldSerializeAbsPositionX() { return __pbn__AbsPositionX != null; }
        public void ResetAbsPositionX() { __pbn__AbsPositionX = null; }
        private double? __pbn__AbsPositionX;

        [ProtoMember(42, Name = @"abs_position_y")]
        public double AbsPositionY
        {
            get { return __pbn__AbsPositionY.GetValueOrDefault(); }
            set { __pbn__AbsPositionY = value; }
        }
        public bool ShouldSerializeAbsPositionY() { return __pbn__AbsPositionY != null; }
        public void ResetAbsPositionY() { __pbn__AbsPositionY = null; }
        private double? __pbn__AbsPositionY;

        [ProtoMember(43, Name = @"abs_position_z")]
        public double AbsPositionZ
        {
            get { return __pbn__AbsPositionZ.GetValueOrDefault(); }
            set { __pbn__AbsPositionZ = value; }
        }
        public bool ShouldSerializeAbsPositionZ() { return __pbn__AbsPositionZ != null; }
        public void ResetAbsPositionZ() { __pbn__AbsPositionZ = null; }
        private double? __pbn__AbsPositionZ;

        [ProtoMember(44, Name = @"psi")]
        public float Psi
        {
            get { return __pbn__Psi.GetValueOrDefault(); }
            set { __pbn__Psi = value; }
        }
        public bool ShouldSerializePsi() { return __pbn__Psi != null; }
        public void ResetPsi() { __pbn__Psi = null; }
        private float? __pbn__Psi;

        [ProtoMember(45, Name = @"abs_speed_x")]
        public float AbsSpeedX
        {
            get { return __pbn__AbsSpeedX.GetValueOrDefault(); }
            set { __pbn__AbsSpeedX = value; }
        }
        public bool ShouldSerializeAbsSpeedX() { return __pbn__AbsSpeedX != null; }
        public void ResetAbsSpeedX() { __pbn__AbsSpeedX = null; }
        private float? __pbn__AbsSpeedX;

        [ProtoMember(46, Name = @"abs_speed_y")]
        public float AbsSpeedY
        {
            get { return __pbn__AbsSpeedY.GetValueOrDefault(); }
            set { __pbn__AbsSpeedY = value; }
        }
        public bool ShouldSerializeAbsSpeedY() { return __pbn__AbsSpeedY != null; }
        public void ResetAbsSpeedY() { __pbn__AbsSpeedY = null; }
        private float? __pbn__AbsSpeedY;

        [ProtoMember(47, Name = @"abs_speed_z")]
        public float AbsSpeedZ
        {
            get { return __pbn__AbsSpeedZ.GetValueOrDefault(); }
            set { __pbn__AbsSpeedZ = value; }
        }
        public bool ShouldSerializeAbsSpeedZ() { return __pbn__AbsSpeedZ != null; }
        public void ResetAbsSpeedZ() { __pbn__AbsSpeedZ = null; }
        private float? __pbn__AbsSpeedZ;

        [ProtoMember(48, Name = @"threaten_level")]
        public uint ThreatenLevel
        {
            get { return __pbn__ThreatenLevel.GetValueOrDefault(); }
            set { __pbn__ThreatenLevel = value; }
        }
        public bool ShouldSerializeThreatenLevel() { return __pbn__ThreatenLevel != null; }
        public void ResetThreatenLevel() { __pbn__ThreatenLevel = null; }
        private uint? __pbn__ThreatenLevel;

        [ProtoMember(49, Name = @"radius_cylinder")]
        public float RadiusCylinder
        {
            get { return __pbn__RadiusCylinder.GetValueOrDefault(); }
            set { __pbn__RadiusCylinder = value; }
        }
        public bool ShouldSerializeRadiusCylinder() { return __pbn__RadiusCylinder != null; }
        public void ResetRadiusCylinder() { __pbn__RadiusCylinder = null; }
        private float? __pbn__RadiusCylinder;

        [ProtoMember(50, Name = @"frame_duration")]
        public float FrameDuration
        {
            get { return __pbn__FrameDuration.GetValueOrDefault(); }
            set { __pbn__FrameDuration = value; }
        }
        public bool ShouldSerializeFrameDuration() { return __pbn__FrameDuration != null; }
        public void ResetFrameDuration() { __pbn__FrameDuration = null; }
        private float? __pbn__FrameDuration;

        /// <summary>
        /// Cov follows the same null-means-absent rule as TopPoint. No default instance is created,
        /// so code reading it has to handle null before using its members.
        /// </summary>
        [ProtoMember(51, Name = @"cov")]
        public zalvitix.box.Cov Cov { get; set; }

        /// <summary>
        /// Direction is a signed int written as a plain varint without zigzag encoding. A negative
        /// value such as -1 takes ten bytes, while values from 0 to 127 take one.
        /// </summary>
        [ProtoMember(52, Name = @"direction")]
        public int Direction
        {
            get { return __pbn__Direction.GetValueOrDefault(); }
            set { __pbn__Direction = value; }
        }
        public bool ShouldSerializeDirection() { return __pbn__Direction != null; }
        public void ResetDirection() { __pbn__Direction = null; }
        private int? __pbn__Direction;

        [ProtoMember(53, Name = @"which_side")]
        public uint WhichSide
        {
            get { return __pbn__WhichSide.GetValueOrDefault(); }
            set { __pbn__WhichSide = value; }
        }
        public bool ShouldSerializeWhichSide() { return __pbn__WhichSide != null; }
        public void ResetWhichSide() { __pbn__WhichSide = null; }
        private uint? __pbn__WhichSide;

        [ProtoMember(54, Name = @"pcl_length")]
        public float PclLength
        {
            get { return __pbn__PclLength.GetValueOrDefault(); }
            set { __pbn__PclLength = value; }
        }
        public bool ShouldSerializePclLength() { return __pbn__PclLength != null; }
        public void ResetPclLength() { __pbn__PclLength = null; }
        private float? __pbn__PclLength;

        /// <summary>
        /// Like the other bools, an unset NewObject reads false. Check ShouldSerializeNewObject to
        /// tell whether a false came from the data.
        /// </summary>
        [ProtoMember(55, Name = @"new_object")]
        public bool NewObject
        {
            get { return __pbn__NewObject.GetValueOrDefault(); }
            set { __pbn__NewObject = value; }
        }
        public bool ShouldSerializeNewObject() { return __pbn__NewObject != null; }
        public void ResetNewObject() { __pbn__NewObject = null; }
        private bool? __pbn__NewObject;

        /// <summary>
        /// Lane's unset value is 999, not 0. A new Box, or one read from bytes without tag 56,
        /// reports Lane == 999. The attribute carries the same number, so the schema agrees with
        /// the getter.
        /// </summary>
        [ProtoMember(56, Name = @"lane")]
        [DefaultValue(999)]
        public int Lane
        {
            // The ?? fallback takes the place of GetValueOrDefault so that the absent case yields
            // 999. Changing that default means editing both this line and the attribute above.
            get { return __pbn__Lane ?? 999; }
            set { __pbn__Lane = value; }
        }
        /// <summary>
        /// Presence is tested against null, not against 999. Assigning Lane = 999 still counts as
        /// set and is written, and only ResetLane makes it absent again.
        /// </summary>
        public bool ShouldSerializeLane() { return __pbn__Lane != null; }
        public void ResetLane() { __pbn__Lane = null; }
        private int? __pbn__Lane;

        [ProtoMember(57, Name = @"junction_source")]
        public uint JunctionSource
        {
            get { return __pbn__JunctionSource.GetValueOrDefault(); }
            set { __pbn__JunctionSource = value; }
        }
        public bool ShouldSerializeJunctionSource() { return __pbn__JunctionSource != null; }
        public void ResetJunctionSource() { __pbn__JunctionSource = null; }
        private uint? __pbn__JunctionSource;

        [ProtoMember(58, Name = @"opposite_lane")]
        public bool OppositeLane
        {
            get { return __pbn__OppositeLane.GetValueOrDefault(); }
            set { __pbn__OppositeLane = value; }
        }
        public bool ShouldSerializeOppositeLane() { return __pbn__OppositeLane != null; }
        public void ResetOppositeLane() { __pbn__OppositeLane = null; }
        private bool? __pbn__OppositeLane;

        /// <summary>
        /// MotionStatus is a signed int like Direction, so negative values cost ten bytes on the
        /// wire and an unset one reads 0.
        /// </summary>
        [ProtoMember(59, Name = @"motion_status")]
        public int MotionStatus
        {
            get { return __pbn__MotionStatus.GetValueOrDefault(); }
            set { __pbn__MotionStatus = value; }
        }
        public bool ShouldSerializeMotionStatus() { return __pbn__MotionStatus != null; }
        public void ResetMotionStatus() { __pbn__MotionStatus = null; }
        private int? __pbn__MotionStatus;

        [ProtoMember(60, Name = @"label")]
        public uint Label
        {
            get { return __pbn__Label.GetValueOrDefault(); }
            set { __pbn__Label = value; }
        }
        public bool ShouldSerializeLabel() { return __pbn__Label != null; }
        public void ResetLabel() { __pbn__Label = null; }
        private uint? __pbn__Label;

        /// <summary>
        /// Tag 61 is the highest number used in this class. A new member needs a number not taken
        /// by any existing tag, including 31, which is declared out of sequence below.
        /// </summary>
        [ProtoMember(61, Name = @"filter_reason")]
        public uint FilterReason
        {
            get { return __pbn__FilterReason.GetValueOrDefault(); }
            set { __pbn__FilterReason = value; }
        }
        public bool ShouldSerializeFilterReason() { return __pbn__FilterReason != null; }
        public void ResetFilterReason() { __pbn__FilterReason = null; }
        private uint? __pbn__FilterReason;

        /// <summary>
        /// The list is created once here and never replaced. Callers and protobuf-net both add
        /// entries to this same instance rather than assigning a new list.
        /// </summary>
        private readonly List<zalvitix.box.RegionAttribute> _region_attris = new List<zalvitix.box.RegionAttribute>();
        /// <summary>
        /// Tag 31 falls between Spindle (30) and Longitude (32) even though it is declared last.
        /// Members are identified by tag, not by where they appear in the class.
        /// </summary>
        [ProtoMember(31, Name = @"region_attri")]
        public List<zalvitix.box.RegionAttribute> RegionAttris
        {
            // There is no setter and no presence flag. An empty list writes nothing for tag 31, so
            // an empty list and an absent field look the same. Every call returns the same
            // instance, so a caller holding it sees later additions.
            get { return _region_attris; }
        }

        /// <summary>
        /// protobuf-net uses this explicit interface method to reach __pbn__extensionData. Passing
        /// the field by ref lets Extensible create and store the extension object the first time it
        /// is needed when createIfMissing is true.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }
}
