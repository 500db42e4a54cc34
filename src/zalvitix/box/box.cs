/*
 * Holds one record of a protobuf-net message with sixty numbered fields: timestamps, positions,
 * sizes, pose, speeds and accelerations, ids, flags, geographic coordinates, two nested messages
 * and two repeated fields. Most scalar fields are stored in a private nullable backing field, so
 * the object can tell "never set" apart from "set to the default". The public getter hides that
 * difference and returns the type default, or 999 for Lane. The paired ShouldSerializeX and ResetX
 * methods expose and clear it. protobuf-net reads these conventions when it writes the object, and
 * it fills the backing fields through the setters when it reads one.
 */
namespace zalvitix.box {
  /// <summary>
  /// The attribute marks the class for protobuf-net, which maps each member by the number in its
  /// ProtoMember attribute. Those numbers, not the property names, are the wire identity.
  /// Renumbering a member breaks data written earlier, while renaming the C# property does not.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class Box : global::ProtoBuf.IExtensible {
    /// <summary>
    /// Holds fields read from the wire whose numbers match no member here, so they can be written
    /// back out again. It stays null until GetExtensionObject asks for it to be created.
    /// </summary>
    private global::ProtoBuf.IExtension __pbn__extensionData;
    /// <summary>
    /// Explicit IExtensible implementation that protobuf-net calls during reading and writing.
    /// createIfMissing is false when only existing unknown fields are being read, so a message with
    /// no unknown fields never allocates the extension object.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    /// <summary>
    /// Field 1, unsigned 64-bit. The getter falls back to 0 when nothing is set, so a reader cannot
    /// tell an explicit 0 from an absent value without calling ShouldSerializeTimestamp. Every
    /// nullable-backed member below follows this same get, set, ShouldSerialize and Reset pattern.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, Name="timestamp")]
    public ulong Timestamp {
      // GetValueOrDefault turns a null backing field into 0 and never throws.
      get => __pbn__Timestamp.GetValueOrDefault();
      // Any assignment, 0 included, makes the field present, so it will be written on the next
      // serialization.
      set => __pbn__Timestamp = value;
    }
    /// <summary>
    /// protobuf-net calls ShouldSerializeTimestamp to decide whether to emit field 1. It is true
    /// after any set, even Timestamp = 0, and false on a fresh object or after ResetTimestamp.
    /// </summary>
    public bool ShouldSerializeTimestamp() => __pbn__Timestamp != null;
    /// <summary>
    /// Puts the field back into the absent state. The getter then reads 0 again and the field is
    /// left out of the output.
    /// </summary>
    public void ResetTimestamp() => __pbn__Timestamp = null;
    /// <summary>
    /// The null value means absent and is the only place presence is recorded. Writing to this
    /// field directly instead of through the property skips nothing, because the property adds no
    /// logic.
    /// </summary>
    private ulong? __pbn__Timestamp;

    /// <summary>
    /// Fields 2 to 4 are single-precision floats. An unset axis reads 0f, so a point at the origin
    /// and a record with no position look the same through the getters alone.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, Name="position_x")]
    public float PositionX {
      get => __pbn__PositionX.GetValueOrDefault();
      set => __pbn__PositionX = value;
    }
    public bool ShouldSerializePositionX() => __pbn__PositionX != null;
    public void ResetPositionX() => __pbn__PositionX = null;
    private float? __pbn__PositionX;

    [global::ProtoBuf.ProtoMember(3, Name="position_y")]
    public float PositionY {
      get => __pbn__PositionY.GetValueOrDefault();
      set => __pbn__PositionY = value;
    }
    public bool ShouldSerializePositionY() => __pbn__PositionY != null;
    public void ResetPositionY() => __pbn__PositionY = null;
    private float? __pbn__PositionY;

    [global::ProtoBuf.ProtoMember(4, Name="position_z")]
    public float PositionZ {
      get => __pbn__PositionZ.GetValueOrDefault();
      set => __pbn__PositionZ = value;
    }
    public bool ShouldSerializePositionZ() => __pbn__PositionZ != null;
    public void ResetPositionZ() => __pbn__PositionZ = null;
    private float? __pbn__PositionZ;

    /// <summary>
    /// Fields 5 to 7 are three separate floats. The class has no check that they are positive or
    /// related to one another.
    /// </summary>
    [global::ProtoBuf.ProtoMember(5, Name="length")]
    public float Length {
      get => __pbn__Length.GetValueOrDefault();
      set => __pbn__Length = value;
    }
    public bool ShouldSerializeLength() => __pbn__Length != null;
    public void ResetLength() => __pbn__Length = null;
    private float? __pbn__Length;

    [global::ProtoBuf.ProtoMember(6, Name="width")]
    public float Width {
      get => __pbn__Width.GetValueOrDefault();
      set => __pbn__Width = value;
    }
    public bool ShouldSerializeWidth() => __pbn__Width != null;
    public void ResetWidth() => __pbn__Width = null;
    private float? __pbn__Width;

    [global::ProtoBuf.ProtoMember(7, Name="height")]
    public float Height {
      get => __pbn__Height.GetValueOrDefault();
      set => __pbn__Height = value;
    }
    public bool ShouldSerializeHeight() => __pbn__Height != null;
    public void ResetHeight() => __pbn__Height = null;
    private float? __pbn__Height;

    /// <summary>
    /// Fields 8 to 11 store four pose components independently. Nothing here normalizes them or
    /// requires all four to be set together, so a partly filled pose reads its missing parts as 0f.
    /// </summary>
    [global::ProtoBuf.ProtoMember(8, Name="pose_w")]
    public float PoseW {
      get => __pbn__PoseW.GetValueOrDefault();
      set => __pbn__PoseW = value;
    }
    public bool ShouldSerializePoseW() => __pbn__PoseW != null;
    public void ResetPoseW() => __pbn__PoseW = null;
    private float? __pbn__PoseW;

    [global::ProtoBuf.ProtoMember(9, Name="pose_x")]
    public float PoseX {
      get => __pbn__PoseX.GetValueOrDefault();
      set => __pbn__PoseX = value;
    }
    public bool ShouldSerializePoseX() => __pbn__PoseX != null;
    public void ResetPoseX() => __pbn__PoseX = null;
    private float? __pbn__PoseX;

    [global::ProtoBuf.ProtoMember(10, Name="pose_y")]
    public float PoseY {
      get => __pbn__PoseY.GetValueOrDefault();
      set => __pbn__PoseY = value;
    }
    public bool ShouldSerializePoseY() => __pbn__PoseY != null;
    public void ResetPoseY() => __pbn__PoseY = null;
    private float? __pbn__PoseY;

    [global::ProtoBuf.ProtoMember(11, Name="pose_z")]
    public float PoseZ {
      get => __pbn__PoseZ.GetValueOrDefault();
      set => __pbn__PoseZ = value;
    }
    public bool ShouldSerializePoseZ() => __pbn__PoseZ != null;
    public void ResetPoseZ() => __pbn__PoseZ = null;
    private float? __pbn__PoseZ;

    /// <summary>
    /// Fields 12 to 14 are float components. They are separate from the unsigned integer Speed at
    /// field 22, and the class keeps the two in step in neither direction.
    /// </summary>
    [global::ProtoBuf.ProtoMember(12, Name="speed_x")]
    public float SpeedX {
      get => __pbn__SpeedX.GetValueOrDefault();
      set => __pbn__SpeedX = value;
    }
    public bool ShouldSerializeSpeedX() => __pbn__SpeedX != null;
    public void ResetSpeedX() => __pbn__SpeedX = null;
    private float? __pbn__SpeedX;

    [global::ProtoBuf.ProtoMember(13, Name="speed_y")]
    public float SpeedY {
      get => __pbn__SpeedY.GetValueOrDefault();
      set => __pbn__SpeedY = value;
    }
    public bool ShouldSerializeSpeedY() => __pbn__SpeedY != null;
    public void ResetSpeedY() => __pbn__SpeedY = null;
    private float? __pbn__SpeedY;

    [global::ProtoBuf.ProtoMember(14, Name="speed_z")]
    public float SpeedZ {
      get => __pbn__SpeedZ.GetValueOrDefault();
      set => __pbn__SpeedZ = value;
    }
    public bool ShouldSerializeSpeedZ() => __pbn__SpeedZ != null;
    public void ResetSpeedZ() => __pbn__SpeedZ = null;
    private float? __pbn__SpeedZ;

    /// <summary>
    /// Fields 15 to 17 follow the same float pattern. Each axis keeps its own presence flag.
    /// </summary>
    [global::ProtoBuf.ProtoMember(15, Name="acc_x")]
    public float AccX {
      get => __pbn__AccX.GetValueOrDefault();
      set => __pbn__AccX = value;
    }
    public bool ShouldSerializeAccX() => __pbn__AccX != null;
    public void ResetAccX() => __pbn__AccX = null;
    private float? __pbn__AccX;

    [global::ProtoBuf.ProtoMember(16, Name="acc_y")]
    public float AccY {
      get => __pbn__AccY.GetValueOrDefault();
      set => __pbn__AccY = value;
    }
    public bool ShouldSerializeAccY() => __pbn__AccY != null;
    public void ResetAccY() => __pbn__AccY = null;
    private float? __pbn__AccY;

    [global::ProtoBuf.ProtoMember(17, Name="acc_z")]
    public float AccZ {
      get => __pbn__AccZ.GetValueOrDefault();
      set => __pbn__AccZ = value;
    }
    public bool ShouldSerializeAccZ() => __pbn__AccZ != null;
    public void ResetAccZ() => __pbn__AccZ = null;
    private float? __pbn__AccZ;

    /// <summary>
    /// Nested message with no nullable wrapper or ShouldSerialize pair. Presence is carried by the
    /// reference itself: null means the field is omitted on write and stays null if the input lacks
    /// it. Code that reads TopPoint must handle null.
    /// </summary>
    [global::ProtoBuf.ProtoMember(18, Name="top_point")]
    public zalvitix.box.PointXYZ TopPoint { get; set; }

    /// <summary>
    /// Fields 19 and 20 are 64-bit ids. An unset id reads 0, so callers that treat 0 as a real id
    /// need ShouldSerializeClusterId or ShouldSerializeTrackId to tell the cases apart.
    /// </summary>
    [global::ProtoBuf.ProtoMember(19, Name="cluster_id")]
    public ulong ClusterId {
      get => __pbn__ClusterId.GetValueOrDefault();
      set => __pbn__ClusterId = value;
    }
    public bool ShouldSerializeClusterId() => __pbn__ClusterId != null;
    public void ResetClusterId() => __pbn__ClusterId = null;
    private ulong? __pbn__ClusterId;

    [global::ProtoBuf.ProtoMember(20, Name="track_id")]
    public ulong TrackId {
      get => __pbn__TrackId.GetValueOrDefault();
      set => __pbn__TrackId = value;
    }
    public bool ShouldSerializeTrackId() => __pbn__TrackId != null;
    public void ResetTrackId() => __pbn__TrackId = null;
    private ulong? __pbn__TrackId;

    /// <summary>
    /// Repeated int field exposed as a settable array. It is null on a new object, and callers may
    /// replace the whole array. An empty or null array writes no elements for field 21.
    /// </summary>
    [global::ProtoBuf.ProtoMember(21, Name="point_index")]
    public int[] PointIndexs { get; set; }

    /// <summary>
    /// Field 22 is an unsigned integer, unlike the float SpeedX to SpeedZ. Assigning a negative
    /// value means casting at the caller, and that wraps around.
    /// </summary>
    [global::ProtoBuf.ProtoMember(22, Name="speed")]
    public uint Speed {
      get => __pbn__Speed.GetValueOrDefault();
      set => __pbn__Speed = value;
    }
    public bool ShouldSerializeSpeed() => __pbn__Speed != null;
    public void ResetSpeed() => __pbn__Speed = null;
    private uint? __pbn__Speed;

    /// <summary>
    /// Fields 23 to 30 are unsigned integers with 0 as the implicit value. Only
    /// ShouldSerializeObjectType and its siblings show whether 0 was actually stored.
    /// </summary>
    [global::ProtoBuf.ProtoMember(23, Name="object_type")]
    public uint ObjectType {
      get => __pbn__ObjectType.GetValueOrDefault();
      set => __pbn__ObjectType = value;
    }
    public bool ShouldSerializeObjectType() => __pbn__ObjectType != null;
    public void ResetObjectType() => __pbn__ObjectType = null;
    private uint? __pbn__ObjectType;

    [global::ProtoBuf.ProtoMember(24, Name="heading")]
    public uint Heading {
      get => __pbn__Heading.GetValueOrDefault();
      set => __pbn__Heading = value;
    }
    public bool ShouldSerializeHeading() => __pbn__Heading != null;
    public void ResetHeading() => __pbn__Heading = null;
    private uint? __pbn__Heading;

    [global::ProtoBuf.ProtoMember(25, Name="merged")]
    public uint Merged {
      get => __pbn__Merged.GetValueOrDefault();
      set => __pbn__Merged = value;
    }
    public bool ShouldSerializeMerged() => __pbn__Merged != null;
    public void ResetMerged() => __pbn__Merged = null;
    private uint? __pbn__Merged;

    /// <summary>
    /// Like Merged, Split is a uint rather than a bool. Any non-zero value survives a round trip
    /// unchanged.
    /// </summary>
    [global::ProtoBuf.ProtoMember(26, Name="split")]
    public uint Split {
      get => __pbn__Split.GetValueOrDefault();
      set => __pbn__Split = value;
    }
    public bool ShouldSerializeSplit() => __pbn__Split != null;
    public void ResetSplit() => __pbn__Split = null;
    private uint? __pbn__Split;

    [global::ProtoBuf.ProtoMember(27, Name="age")]
    public uint Age {
      get => __pbn__Age.GetValueOrDefault();
      set => __pbn__Age = value;
    }
    public bool ShouldSerializeAge() => __pbn__Age != null;
    public void ResetAge() => __pbn__Age = null;
    private uint? __pbn__Age;

    [global::ProtoBuf.ProtoMember(28, Name="priority")]
    public uint Priority {
      get => __pbn__Priority.GetValueOrDefault();
      set => __pbn__Priority = value;
    }
    public bool ShouldSerializePriority() => __pbn__Priority != null;
    public void ResetPriority() => __pbn__Priority = null;
    private uint? __pbn__Priority;

    [global::ProtoBuf.ProtoMember(29, Name="confidence")]
    public uint Confidence {
      get => __pbn__Confidence.GetValueOrDefault();
      set => __pbn__Confidence = value;
    }
    public bool ShouldSerializeConfidence() => __pbn__Confidence != null;
    public void ResetConfidence() => __pbn__Confidence = null;
    private uint? __pbn__Confidence;

    /// <summary>
    /// Field 30, the last of the run of uint members, after which the list field and the
    /// double-precision members begin.
    /// </summary>
    [global::ProtoBuf.ProtoMember(30, Name="spindle")]
    public uint Spindle {
      get => __pbn__Spindle.GetValueOrDefault();
      set => __pbn__Spindle = value;
    }
    public bool ShouldSerializeSpindle() => __pbn__Spindle != null;
    public void ResetSpindle() => __pbn__Spindle = null;
    private uint? __pbn__Spindle;

    /// <summary>
    /// Repeated nested messages behind a read-only property that is created with the object. It is
    /// never null, and deserialization adds items to this existing list. Reading into an object
    /// that already has entries therefore keeps the old entries ahead of the new ones.
    /// </summary>
    [global::ProtoBuf.ProtoMember(31, Name="region_attri")]
    public global::System.Collections.Generic.List<zalvitix.box.RegionAttribute> RegionAttris { get; } = new global::System.Collections.Generic.List<zalvitix.box.RegionAttribute>();


    /// <summary>
    /// Fields 32 to 36 are doubles rather than floats, so they keep full 64-bit precision on the
    /// wire. Each has its own presence flag.
    /// </summary>
    [global::ProtoBuf.ProtoMember(32, Name="longitude")]
    public double Longitude {
      get => __pbn__Longitude.GetValueOrDefault();
      set => __pbn__Longitude = value;
    }
    public bool ShouldSerializeLongitude() => __pbn__Longitude != null;
    public void ResetLongitude() => __pbn__Longitude = null;
    private double? __pbn__Longitude;

    [global::ProtoBuf.ProtoMember(33, Name="latitude")]
    public double Latitude {
      get => __pbn__Latitude.GetValueOrDefault();
      set => __pbn__Latitude = value;
    }
    public bool ShouldSerializeLatitude() => __pbn__Latitude != null;
    public void ResetLatitude() => __pbn__Latitude = null;
    private double? __pbn__Latitude;

    [global::ProtoBuf.ProtoMember(34, Name="elevation")]
    public double Elevation {
      get => __pbn__Elevation.GetValueOrDefault();
      set => __pbn__Elevation = value;
    }
    public bool ShouldSerializeElevation() => __pbn__Elevation != null;
    public void ResetElevation() => __pbn__Elevation = null;
    private double? __pbn__Elevation;

    /// <summary>
    /// The two trigger distances are independent doubles. Nothing orders them or requires either
    /// one to be set.
    /// </summary>
    [global::ProtoBuf.ProtoMember(35, Name="trigger_front_distance")]
    public double TriggerFrontDistance {
      get => __pbn__TriggerFrontDistance.GetValueOrDefault();
      set => __pbn__TriggerFrontDistance = value;
    }
    public bool ShouldSerializeTriggerFrontDistance() => __pbn__TriggerFrontDistance != null;
    public void ResetTriggerFrontDistance() => __pbn__TriggerFrontDistance = null;
    private double? __pbn__TriggerFrontDistance;

    [global::ProtoBuf.ProtoMember(36, Name="trigger_back_distance")]
    public double TriggerBackDistance {
      get => __pbn__TriggerBackDistance.GetValueOrDefault();
      set => __pbn__TriggerBackDistance = value;
    }
    public bool ShouldSerializeTriggerBackDistance() => __pbn__TriggerBackDistance != null;
    public void ResetTriggerBackDistance() => __pbn__TriggerBackDistance = null;
    private double? __pbn__TriggerBackDistance;

    /// <summary>
    /// DefaultValue(false) records the same default the getter already returns. Presence is still
    /// decided by ShouldSerializeInMergeRegion, so an explicit false is written once it has been
    /// assigned.
    /// </summary>
    [global::ProtoBuf.ProtoMember(37, Name="in_merge_region")]
    [global::System.ComponentModel.DefaultValue(default(bool))]
    public bool InMergeRegion {
      get => __pbn__InMergeRegion.GetValueOrDefault();
      set => __pbn__InMergeRegion = value;
    }
    public bool ShouldSerializeInMergeRegion() => __pbn__InMergeRegion != null;
    public void ResetInMergeRegion() => __pbn__InMergeRegion = null;
    private bool? __pbn__InMergeRegion;

    /// <summary>
    /// Bool fields such as this read false when absent. After IsTracking = false,
    /// ShouldSerializeIsTracking returns true and the false value is emitted.
    /// </summary>
    [global::ProtoBuf.ProtoMember(38, Name="is_tracking")]
    public bool IsTracking {
      get => __pbn__IsTracking.GetValueOrDefault();
      set => __pbn__IsTracking = value;
    }
    public bool ShouldSerializeIsTracking() => __pbn__IsTracking != null;
    public void ResetIsTracking() => __pbn__IsTracking = null;
    private bool? __pbn__IsTracking;

    [global::ProtoBuf.ProtoMember(39, Name="detection_source")]
    public uint DetectionSource {
      get => __pbn__DetectionSource.GetValueOrDefault();
      set => __pbn__DetectionSource = value;
    }
    public bool ShouldSerializeDetectionSource() => __pbn__DetectionSource != null;
    public void ResetDetectionSource() => __pbn__DetectionSource = null;
    private uint? __pbn__DetectionSource;

    /// <summary>
    /// Field 40 is a float. Fields 41 to 43 that follow are doubles, so mixing them in arithmetic
    /// widens the float.
    /// </summary>
    [global::ProtoBuf.ProtoMember(40, Name="start_dis")]
    public float StartDis {
      get => __pbn__StartDis.GetValueOrDefault();
      set => __pbn__StartDis = value;
    }
    public bool ShouldSerializeStartDis() => __pbn__StartDis != null;
    public void ResetStartDis() => __pbn__StartDis = null;
    private float? __pbn__StartDis;

    /// <summary>
    /// Fields 41 to 43 are doubles, while the matching speed fields 45 to 47 are floats.
    /// </summary>
    [global::ProtoBuf.ProtoMember(41, Name="abs_position_x")]
    public double AbsPositionX {
      get => __pbn__AbsPositionX.GetValueOrDefault();
      set => __pbn__AbsPositionX = value;
    }
    public bool ShouldSerializeAbsPositionX() => __pbn__AbsPositionX != null;
    public void ResetAbsPositionX() => __pbn__AbsPositionX = null;
    private double? __pbn__AbsPositionX;

    [global::ProtoBuf.ProtoMember(42, Name="abs_position_y")]
    public double AbsPositionY {
      get => __pbn__AbsPositionY.GetValueOrDefault();
      set => __pbn__AbsPositionY = value;
    }
    public bool ShouldSerializeAbsPositionY() => __pbn__AbsPositionY != null;
    public void ResetAbsPositionY() => __pbn__AbsPositionY = null;
    private double? __pbn__AbsPositionY;

    [global::ProtoBuf.ProtoMember(43, Name="abs_position_z")]
    public double AbsPositionZ {
      get => __pbn__AbsPositionZ.GetValueOrDefault();
      set => __pbn__AbsPositionZ = value;
    }
    public bool ShouldSerializeAbsPositionZ() => __pbn__AbsPositionZ != null;
    public void ResetAbsPositionZ() => __pbn__AbsPositionZ = null;
    private double? __pbn__AbsPositionZ;

    /// <summary>
    /// Field 44 is a float stored on its own, with no range check or wrapping applied here.
    /// </summary>
    [global::ProtoBuf.ProtoMember(44, Name="psi")]
    public float Psi {
      get => __pbn__Psi.GetValueOrDefault();
      set => __pbn__Psi = value;
    }
    public bool ShouldSerializePsi() => __pbn__Psi != null;
    public void ResetPsi() => __pbn__Psi = null;
    private float? __pbn__Psi;

    [global::ProtoBuf.ProtoMember(45, Name="abs_speed_x")]
    public float AbsSpeedX {
      get => __pbn__AbsSpeedX.GetValueOrDefault();
      set => __pbn__AbsSpeedX = value;
    }
    public bool ShouldSerializeAbsSpeedX() => __pbn__AbsSpeedX != null;
    public void ResetAbsSpeedX() => __pbn__AbsSpeedX = null;
    private float? __pbn__AbsSpeedX;

    [global::ProtoBuf.ProtoMember(46, Name="abs_speed_y")]
    public float AbsSpeedY {
      get => __pbn__AbsSpeedY.GetValueOrDefault();
      set => __pbn__AbsSpeedY = value;
    }
    public bool ShouldSerializeAbsSpeedY() => __pbn__AbsSpeedY != null;
    public void ResetAbsSpeedY() => __pbn__AbsSpeedY = null;
    private float? __pbn__AbsSpeedY;

    [global::ProtoBuf.ProtoMember(47, Name="abs_speed_z")]
    public float AbsSpeedZ {
      get => __pbn__AbsSpeedZ.GetValueOrDefault();
      set => __pbn__AbsSpeedZ = value;
    }
    public bool ShouldSerializeAbsSpeedZ() => __pbn__AbsSpeedZ != null;
    public void ResetAbsSpeedZ() => __pbn__AbsSpeedZ = null;
    private float? __pbn__AbsSpeedZ;

    /// <summary>
    /// Field 48 is an unsigned integer. Zero is both the absent reading and a value that can be
    /// stored.
    /// </summary>
    [global::ProtoBuf.ProtoMember(48, Name="threaten_level")]
    public uint ThreatenLevel {
      get => __pbn__ThreatenLevel.GetValueOrDefault();
      set => __pbn__ThreatenLevel = value;
    }
    public bool ShouldSerializeThreatenLevel() => __pbn__ThreatenLevel != null;
    public void ResetThreatenLevel() => __pbn__ThreatenLevel = null;
    private uint? __pbn__ThreatenLevel;

    [global::ProtoBuf.ProtoMember(49, Name="radius_cylinder")]
    public float RadiusCylinder {
      get => __pbn__RadiusCylinder.GetValueOrDefault();
      set => __pbn__RadiusCylinder = value;
    }
    public bool ShouldSerializeRadiusCylinder() => __pbn__RadiusCylinder != null;
    public void ResetRadiusCylinder() => __pbn__RadiusCylinder = null;
    private float? __pbn__RadiusCylinder;

    /// <summary>
    /// Field 50 is a float. Its presence is tracked like the other nullable-backed members.
    /// </summary>
    [global::ProtoBuf.ProtoMember(50, Name="frame_duration")]
    public float FrameDuration {
      get => __pbn__FrameDuration.GetValueOrDefault();
      set => __pbn__FrameDuration = value;
    }
    public bool ShouldSerializeFrameDuration() => __pbn__FrameDuration != null;
    public void ResetFrameDuration() => __pbn__FrameDuration = null;
    private float? __pbn__FrameDuration;

    /// <summary>
    /// Nested message held by plain reference, like TopPoint. Null means it was not sent and is not
    /// written.
    /// </summary>
    [global::ProtoBuf.ProtoMember(51, Name="cov")]
    public zalvitix.box.Cov Cov { get; set; }

    /// <summary>
    /// Field 52 is a signed int, so negative values survive a round trip. An unset value reads 0.
    /// </summary>
    [global::ProtoBuf.ProtoMember(52, Name="direction")]
    public int Direction {
      get => __pbn__Direction.GetValueOrDefault();
      set => __pbn__Direction = value;
    }
    public bool ShouldSerializeDirection() => __pbn__Direction != null;
    public void ResetDirection() => __pbn__Direction = null;
    private int? __pbn__Direction;

    /// <summary>
    /// Field 53 is an unsigned integer that follows the standard pattern.
    /// </summary>
    [global::ProtoBuf.ProtoMember(53, Name="which_side")]
    public uint WhichSide {
      get => __pbn__WhichSide.GetValueOrDefault();
      set => __pbn__WhichSide = value;
    }
    public bool ShouldSerializeWhichSide() => __pbn__WhichSide != null;
    public void ResetWhichSide() => __pbn__WhichSide = null;
    private uint? __pbn__WhichSide;

    [global::ProtoBuf.ProtoMember(54, Name="pcl_length")]
    public float PclLength {
      get => __pbn__PclLength.GetValueOrDefault();
      set => __pbn__PclLength = value;
    }
    public bool ShouldSerializePclLength() => __pbn__PclLength != null;
    public void ResetPclLength() => __pbn__PclLength = null;
    private float? __pbn__PclLength;

    /// <summary>
    /// Field 55 is a bool. It reads false when absent and is emitted once assigned, even if
    /// assigned false.
    /// </summary>
    [global::ProtoBuf.ProtoMember(55, Name="new_object")]
    public bool NewObject {
      get => __pbn__NewObject.GetValueOrDefault();
      set => __pbn__NewObject = value;
    }
    public bool ShouldSerializeNewObject() => __pbn__NewObject != null;
    public void ResetNewObject() => __pbn__NewObject = null;
    private bool? __pbn__NewObject;

    /// <summary>
    /// The only member whose implicit value is not the type default. The attribute and the fallback
    /// in the getter both say 999 and have to be changed together. If they drift apart, code that
    /// reads the attribute and code that reads the property see different defaults.
    /// </summary>
    [global::ProtoBuf.ProtoMember(56, Name="lane")]
    [global::System.ComponentModel.DefaultValue(999)]
    public int Lane {
      // On a fresh object Lane reads 999 and ShouldSerializeLane is false. After Lane = 0 it reads
      // 0 and ShouldSerializeLane is true, so 0 is written. After ResetLane it reads 999 again and
      // is omitted.
      get => __pbn__Lane ?? 999;
      set => __pbn__Lane = value;
    }
    /// <summary>
    /// Presence is tested against null, not against 999. Lane = 999 is therefore still written out
    /// as an explicit value.
    /// </summary>
    public bool ShouldSerializeLane() => __pbn__Lane != null;
    public void ResetLane() => __pbn__Lane = null;
    private int? __pbn__Lane;

    [global::ProtoBuf.ProtoMember(57, Name="junction_source")]
    public uint JunctionSource {
      get => __pbn__JunctionSource.GetValueOrDefault();
      set => __pbn__JunctionSource = value;
    }
    public bool ShouldSerializeJunctionSource() => __pbn__JunctionSource != null;
    public void ResetJunctionSource() => __pbn__JunctionSource = null;
    private uint? __pbn__JunctionSource;

    /// <summary>
    /// Field 58 is a bool with the standard presence tracking.
    /// </summary>
    [global::ProtoBuf.ProtoMember(58, Name="opposite_lane")]
    public bool OppositeLane {
      get => __pbn__OppositeLane.GetValueOrDefault();
      set => __pbn__OppositeLane = value;
    }
    public bool ShouldSerializeOppositeLane() => __pbn__OppositeLane != null;
    public void ResetOppositeLane() => __pbn__OppositeLane = null;
    private bool? __pbn__OppositeLane;

    /// <summary>
    /// Field 59 is a signed int like Direction, so it can hold negative values.
    /// </summary>
    [global::ProtoBuf.ProtoMember(59, Name="motion_status")]
    public int MotionStatus {
      get => __pbn__MotionStatus.GetValueOrDefault();
      set => __pbn__MotionStatus = value;
    }
    public bool ShouldSerializeMotionStatus() => __pbn__MotionStatus != null;
    public void ResetMotionStatus() => __pbn__MotionStatus = null;
    private int? __pbn__MotionStatus;

    /// <summary>
    /// Field 60, the highest number used here. A new member needs an unused number, and numbers
    /// that appear in data already written must not be reused with a different meaning.
    /// </summary>
    [global::ProtoBuf.ProtoMember(60, Name="label")]
    public uint Label {
      get => __pbn__Label.GetValueOrDefault();
      set => __pbn__Label = value;
    }
    public bool ShouldSerializeLabel() => __pbn__Label != null;
    public void ResetLabel() => __pbn__Label = null;
    private uint? __pbn__Label;

  }

}
