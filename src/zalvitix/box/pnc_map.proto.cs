/*
 * Defines four protobuf-net message contracts that are serialized and deserialized by the ProtoBuf
 * runtime rather than by code of their own. JunctionBoxes holds a list of Boxes, and each Boxes
 * carries a header, timing and frame fields, a list of Box entries and a list of ConsumerTime
 * records. Boundary is a standalone message that mixes required and optional fields. Each optional
 * scalar keeps a nullable backing field, and its ShouldSerialize and Reset methods let
 * protobuf-net tell an unset field from one explicitly set to its default value.
 */
namespace zalvitix.box
{
  /// <summary>
  /// The explicit contract Name gives this message the schema name consumer_time instead of the
  /// class name; the field numbers in the ProtoMember attributes, not the property names, decide
  /// the wire layout.
  /// </summary>
  [global::ProtoBuf.ProtoContract(Name = @"consumer_time")]
  public class ConsumerTime : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Null here means the field is absent, which is different from having been set to an empty
    /// string.
    /// </summary>
    private string __pbn__NodeName;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"node_name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string NodeName
    {
      // The getter turns an absent value into "", so reading NodeName cannot tell you whether it
      // was set; use ShouldSerializeNodeName for that.
      get { return __pbn__NodeName ?? ""; }
      set { __pbn__NodeName = value; }
    }
    /// <summary>
    /// protobuf-net calls ShouldSerializeX by naming convention before writing a member, so an
    /// unset field produces no bytes at all.
    /// </summary>
    public bool ShouldSerializeNodeName() => __pbn__NodeName != null;
    /// <summary>
    /// Clearing the backing field returns the member to the absent state; assigning "" instead
    /// would still write an empty field 1.
    /// </summary>
    public void ResetNodeName() => __pbn__NodeName = null;

    /// <summary>
    /// Optional numeric pattern: if NodeStartTime is never assigned, the getter reports 0 and
    /// nothing is written; after NodeStartTime = 0 the getter still reports 0, but ShouldSerialize
    /// returns true and field 2 is written with value 0.
    /// </summary>
    private ulong? __pbn__NodeStartTime;
    /// <summary>
    /// TwosComplement writes the ulong as a plain varint, so small values take one byte and values
    /// near ulong.MaxValue take ten.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"node_start_time", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong NodeStartTime
    {
      get { return __pbn__NodeStartTime ?? default(ulong); }
      set { __pbn__NodeStartTime = value; }
    }
    public bool ShouldSerializeNodeStartTime() => __pbn__NodeStartTime != null;
    public void ResetNodeStartTime() => __pbn__NodeStartTime = null;

    /// <summary>
    /// Same presence-tracking pattern as NodeStartTime, on field 3.
    /// </summary>
    private ulong? __pbn__NodeEndTime;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"node_end_time", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong NodeEndTime
    {
      get { return __pbn__NodeEndTime ?? default(ulong); }
      set { __pbn__NodeEndTime = value; }
    }
    public bool ShouldSerializeNodeEndTime() => __pbn__NodeEndTime != null;
    public void ResetNodeEndTime() => __pbn__NodeEndTime = null;

    /// <summary>
    /// Same pattern on field 4; it is stored on its own and is not computed from the start and end
    /// fields.
    /// </summary>
    private ulong? __pbn__NodeConsumeTime;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"node_consume_time", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong NodeConsumeTime
    {
      get { return __pbn__NodeConsumeTime ?? default(ulong); }
      set { __pbn__NodeConsumeTime = value; }
    }
    public bool ShouldSerializeNodeConsumeTime() => __pbn__NodeConsumeTime != null;
    public void ResetNodeConsumeTime() => __pbn__NodeConsumeTime = null;
    /// <summary>
    /// Holds fields read from the wire whose numbers this class does not declare, so they can be
    /// written back out instead of being dropped.
    /// </summary>
    private global::ProtoBuf.IExtension __pbn__extensionData;
    /// <summary>
    /// The explicit interface implementation hides this from the public surface; protobuf-net calls
    /// it with createIfMissing true only when it has unknown data to store.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
  }
}
namespace zalvitix.box
{
  /// <summary>
  /// With no Name on the contract, the class name is used as the message name; field 3 carries
  /// repeated Box messages and field 8 carries repeated ConsumerTime messages.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class Boxes : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// A reference-typed member needs no ShouldSerialize method: a null Header is simply not
    /// written, and on read it stays null unless field 1 is present.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"header", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::apollo.common.Header Header { get; set; }

    /// <summary>
    /// Optional varint field with the same unset-versus-zero distinction as the ConsumerTime
    /// fields.
    /// </summary>
    private ulong? __pbn__Timestamp;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"timestamp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong Timestamp
    {
      get { return __pbn__Timestamp ?? default(ulong); }
      set { __pbn__Timestamp = value; }
    }
    public bool ShouldSerializeTimestamp() => __pbn__Timestamp != null;
    public void ResetTimestamp() => __pbn__Timestamp = null;

    /// <summary>
    /// The list is get-only and created with the object, so it is never null; deserializing appends
    /// each field-3 entry in wire order, and merging into an existing instance adds to what is
    /// already there.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, Name = @"box")]
    public global::System.Collections.Generic.List<Box> Boxs { get; } = new global::System.Collections.Generic.List<Box>();

    /// <summary>
    /// Same string presence handling as ConsumerTime.NodeName: the getter gives "" when unset, and
    /// ShouldSerializeFrameId reports whether it was assigned.
    /// </summary>
    private string __pbn__FrameId;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"frame_id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string FrameId
    {
      get { return __pbn__FrameId ?? ""; }
      set { __pbn__FrameId = value; }
    }
    public bool ShouldSerializeFrameId() => __pbn__FrameId != null;
    public void ResetFrameId() => __pbn__FrameId = null;

    /// <summary>
    /// Optional varint on field 5; reading SourceId on an unset instance yields 0.
    /// </summary>
    private ulong? __pbn__SourceId;
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"source_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong SourceId
    {
      get { return __pbn__SourceId ?? default(ulong); }
      set { __pbn__SourceId = value; }
    }
    public bool ShouldSerializeSourceId() => __pbn__SourceId != null;
    public void ResetSourceId() => __pbn__SourceId = null;

    /// <summary>
    /// Optional varint on field 6; use ShouldSerializeIdx to tell an explicit 0 from an absent
    /// value.
    /// </summary>
    private ulong? __pbn__Idx;
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"idx", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong Idx
    {
      get { return __pbn__Idx ?? default(ulong); }
      set { __pbn__Idx = value; }
    }
    public bool ShouldSerializeIdx() => __pbn__Idx != null;
    public void ResetIdx() => __pbn__Idx = null;

    /// <summary>
    /// Optional varint on field 7; like the other scalars, its value is not checked against the
    /// number of entries in Boxs.
    /// </summary>
    private ulong? __pbn__FramePointNum;
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"frame_point_num", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong FramePointNum
    {
      get { return __pbn__FramePointNum ?? default(ulong); }
      set { __pbn__FramePointNum = value; }
    }
    public bool ShouldSerializeFramePointNum() => __pbn__FramePointNum != null;
    public void ResetFramePointNum() => __pbn__FramePointNum = null;

    /// <summary>
    /// Each ConsumerTime is written as a nested message under field 8; the list keeps the order
    /// entries were added and accepts duplicates.
    /// </summary>
    [global::ProtoBuf.ProtoMember(8, Name = @"node_ct")]
    public global::System.Collections.Generic.List<zalvitix.box.ConsumerTime> NodeCts { get; } = new global::System.Collections.Generic.List<zalvitix.box.ConsumerTime>();

    /// <summary>
    /// Stored and serialized on its own on field 9; nothing here keeps it consistent with Timestamp
    /// on field 2.
    /// </summary>
    private ulong? __pbn__TimestampMs;
    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"timestamp_ms", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong TimestampMs
    {
      get { return __pbn__TimestampMs ?? default(ulong); }
      set { __pbn__TimestampMs = value; }
    }
    public bool ShouldSerializeTimestampMs() => __pbn__TimestampMs != null;
    public void ResetTimestampMs() => __pbn__TimestampMs = null;

    /// <summary>
    /// Stored as uint and written as a varint, so any uint value round-trips.
    /// </summary>
    private uint? __pbn__JunctionMode;
    [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"junction_mode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint JunctionMode
    {
      get { return __pbn__JunctionMode ?? default(uint); }
      set { __pbn__JunctionMode = value; }
    }
    public bool ShouldSerializeJunctionMode() => __pbn__JunctionMode != null;
    public void ResetJunctionMode() => __pbn__JunctionMode = null;

    /// <summary>
    /// DataFormat.Default for a double writes a fixed 8-byte value, and DefaultValue(0) matches
    /// what the getter reports when the field is unset.
    /// </summary>
    private double? __pbn__YawTransfer;
    [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"yaw_transfer", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(0)]
    public double YawTransfer
    {
      get { return __pbn__YawTransfer ?? default(double); }
      set { __pbn__YawTransfer = value; }
    }
    public bool ShouldSerializeYawTransfer() => __pbn__YawTransfer != null;
    public void ResetYawTransfer() => __pbn__YawTransfer = null;

    /// <summary>
    /// Same double handling as YawTransfer on field 12, with its own independent presence flag.
    /// </summary>
    private double? __pbn__PitchTransfer;
    [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"pitch_transfer", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(0)]
    public double PitchTransfer
    {
      get { return __pbn__PitchTransfer ?? default(double); }
      set { __pbn__PitchTransfer = value; }
    }
    public bool ShouldSerializePitchTransfer() => __pbn__PitchTransfer != null;
    public void ResetPitchTransfer() => __pbn__PitchTransfer = null;
    /// <summary>
    /// Unknown-field storage for Boxes, working as in ConsumerTime.
    /// </summary>
    private global::ProtoBuf.IExtension __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
  }
}
namespace zalvitix.box
{
  /// <summary>
  /// Wrapper message whose only field is a repeated list of Boxes, each written as a nested message
  /// under field 1.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class JunctionBoxes : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Get-only and created up front, so it is never null; an empty list writes nothing, and
    /// reading a message with no field 1 leaves it empty.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, Name = @"boxes")]
    public global::System.Collections.Generic.List<zalvitix.box.Boxes> Boxes { get; } = new global::System.Collections.Generic.List<zalvitix.box.Boxes>();
    private global::ProtoBuf.IExtension __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
  }
}
namespace zalvitix.box
{
  /// <summary>
  /// Field numbers 1 through 32 are assigned in declaration order; six members are required and use
  /// plain backing fields, and the rest follow the nullable optional pattern.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class Boundary : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// A required member has no nullable backing field and no ShouldSerialize or Reset method, so
    /// it cannot be unset: a fresh instance holds 0.
    /// </summary>
    private ulong __pbn__id;
    /// <summary>
    /// IsRequired true makes protobuf-net always write field 1, so an Id of 0 still goes out as an
    /// explicit value.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong Id
    {
      get { return __pbn__id; }
      set { __pbn__id = value; }
    }

    /// <summary>
    /// Optional varint; the getter turns an absent Age into 0.
    /// </summary>
    private uint? __pbn__Age;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"age", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint Age
    {
      get { return __pbn__Age ?? default(uint); }
      set { __pbn__Age = value; }
    }
    public bool ShouldSerializeAge() => __pbn__Age != null;
    public void ResetAge() => __pbn__Age = null;

    private uint? __pbn__Type;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint Type
    {
      get { return __pbn__Type ?? default(uint); }
      set { __pbn__Type = value; }
    }
    public bool ShouldSerializeType() => __pbn__Type != null;
    public void ResetType() => __pbn__Type = null;

    private uint? __pbn__Color;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"color", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint Color
    {
      get { return __pbn__Color ?? default(uint); }
      set { __pbn__Color = value; }
    }
    public bool ShouldSerializeColor() => __pbn__Color != null;
    public void ResetColor() => __pbn__Color = null;

    private uint? __pbn__Position;
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"position", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint Position
    {
      get { return __pbn__Position ?? default(uint); }
      set { __pbn__Position = value; }
    }
    public bool ShouldSerializePosition() => __pbn__Position != null;
    public void ResetPosition() => __pbn__Position = null;

    /// <summary>
    /// FixedSize writes the float as a 4-byte value regardless of its magnitude; an unset
    /// Confidence reads as 0 and is not written.
    /// </summary>
    private float? __pbn__Confidence;
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"confidence", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float Confidence
    {
      get { return __pbn__Confidence ?? default(float); }
      set { __pbn__Confidence = value; }
    }
    public bool ShouldSerializeConfidence() => __pbn__Confidence != null;
    public void ResetConfidence() => __pbn__Confidence = null;

    /// <summary>
    /// Optional 4-byte float on field 7; its presence is tracked separately from LongEnd.
    /// </summary>
    private float? __pbn__LongStart;
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"long_start", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float LongStart
    {
      get { return __pbn__LongStart ?? default(float); }
      set { __pbn__LongStart = value; }
    }
    public bool ShouldSerializeLongStart() => __pbn__LongStart != null;
    public void ResetLongStart() => __pbn__LongStart = null;

    /// <summary>
    /// Optional 4-byte float on field 8; nothing here requires it to be at least LongStart.
    /// </summary>
    private float? __pbn__LongEnd;
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"long_end", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float LongEnd
    {
      get { return __pbn__LongEnd ?? default(float); }
      set { __pbn__LongEnd = value; }
    }
    public bool ShouldSerializeLongEnd() => __pbn__LongEnd != null;
    public void ResetLongEnd() => __pbn__LongEnd = null;

    /// <summary>
    /// Required double: always written as 8 bytes on field 9, even when the value is 0.
    /// </summary>
    private double __pbn__CurvatureHori;
    [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name = @"curvature_hori", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public double CurvatureHori
    {
      get { return __pbn__CurvatureHori; }
      set { __pbn__CurvatureHori = value; }
    }

    /// <summary>
    /// Required like CurvatureHori, so field 10 is always present in the output.
    /// </summary>
    private double __pbn__CurvatureChangeHori;
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name = @"curvature_change_hori", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public double CurvatureChangeHori
    {
      get { return __pbn__CurvatureChangeHori; }
      set { __pbn__CurvatureChangeHori = value; }
    }

    /// <summary>
    /// Required float written as 4 fixed bytes on field 11 on every serialization.
    /// </summary>
    private float __pbn__LateralPositionHori;
    [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name = @"lateral_position_hori", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float LateralPositionHori
    {
      get { return __pbn__LateralPositionHori; }
      set { __pbn__LateralPositionHori = value; }
    }

    /// <summary>
    /// Last of the required members; field 12 is always written.
    /// </summary>
    private float __pbn__HeadingHori;
    [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name = @"heading_hori", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float HeadingHori
    {
      get { return __pbn__HeadingHori; }
      set { __pbn__HeadingHori = value; }
    }

    /// <summary>
    /// Unlike the required members on fields 9 through 12, this one and the three after it are
    /// optional and are written only once assigned.
    /// </summary>
    private double? __pbn__CurvatureVert;
    [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"curvature_vert", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public double CurvatureVert
    {
      get { return __pbn__CurvatureVert ?? default(double); }
      set { __pbn__CurvatureVert = value; }
    }
    public bool ShouldSerializeCurvatureVert() => __pbn__CurvatureVert != null;
    public void ResetCurvatureVert() => __pbn__CurvatureVert = null;

    /// <summary>
    /// Optional double on field 14, independent of CurvatureVert's presence.
    /// </summary>
    private double? __pbn__CurvatureChangeVert;
    [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name = @"curvature_change_vert", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public double CurvatureChangeVert
    {
      get { return __pbn__CurvatureChangeVert ?? default(double); }
      set { __pbn__CurvatureChangeVert = value; }
    }
    public bool ShouldSerializeCurvatureChangeVert() => __pbn__CurvatureChangeVert != null;
    public void ResetCurvatureChangeVert() => __pbn__CurvatureChangeVert = null;

    /// <summary>
    /// Optional 4-byte float on field 15.
    /// </summary>
    private float? __pbn__LateralPositionVert;
    [global::ProtoBuf.ProtoMember(15, IsRequired = false, Name = @"lateral_position_vert", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float LateralPositionVert
    {
      get { return __pbn__LateralPositionVert ?? default(float); }
      set { __pbn__LateralPositionVert = value; }
    }
    public bool ShouldSerializeLateralPositionVert() => __pbn__LateralPositionVert != null;
    public void ResetLateralPositionVert() => __pbn__LateralPositionVert = null;

    /// <summary>
    /// Optional 4-byte float on field 16.
    /// </summary>
    private float? __pbn__HeadingVert;
    [global::ProtoBuf.ProtoMember(16, IsRequired = false, Name = @"heading_vert", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float HeadingVert
    {
      get { return __pbn__HeadingVert ?? default(float); }
      set { __pbn__HeadingVert = value; }
    }
    public bool ShouldSerializeHeadingVert() => __pbn__HeadingVert != null;
    public void ResetHeadingVert() => __pbn__HeadingVert = null;

    /// <summary>
    /// Optional 4-byte float; an unset BoundaryWidth reads as 0.
    /// </summary>
    private float? __pbn__BoundaryWidth;
    [global::ProtoBuf.ProtoMember(17, IsRequired = false, Name = @"boundary_width", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float BoundaryWidth
    {
      get { return __pbn__BoundaryWidth ?? default(float); }
      set { __pbn__BoundaryWidth = value; }
    }
    public bool ShouldSerializeBoundaryWidth() => __pbn__BoundaryWidth != null;
    public void ResetBoundaryWidth() => __pbn__BoundaryWidth = null;

    /// <summary>
    /// Optional uint written as a varint.
    /// </summary>
    private uint? __pbn__CompType;
    [global::ProtoBuf.ProtoMember(18, IsRequired = false, Name = @"comp_type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint CompType
    {
      get { return __pbn__CompType ?? default(uint); }
      set { __pbn__CompType = value; }
    }
    public bool ShouldSerializeCompType() => __pbn__CompType != null;
    public void ResetCompType() => __pbn__CompType = null;

    /// <summary>
    /// Optional varint timestamp, stored separately from any timestamp on Boxes.
    /// </summary>
    private ulong? __pbn__Timestamp;
    [global::ProtoBuf.ProtoMember(19, IsRequired = false, Name = @"timestamp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong Timestamp
    {
      get { return __pbn__Timestamp ?? default(ulong); }
      set { __pbn__Timestamp = value; }
    }
    public bool ShouldSerializeTimestamp() => __pbn__Timestamp != null;
    public void ResetTimestamp() => __pbn__Timestamp = null;

    /// <summary>
    /// A bool written with TwosComplement goes out as a varint 0 or 1; unset reads as false but,
    /// unlike an explicit false, is not written.
    /// </summary>
    private bool? __pbn__LongValid;
    [global::ProtoBuf.ProtoMember(20, IsRequired = false, Name = @"long_valid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public bool LongValid
    {
      get { return __pbn__LongValid ?? default(bool); }
      set { __pbn__LongValid = value; }
    }
    public bool ShouldSerializeLongValid() => __pbn__LongValid != null;
    public void ResetLongValid() => __pbn__LongValid = null;

    /// <summary>
    /// Optional 4-byte float on field 21; no ordering with MaxArea is enforced here.
    /// </summary>
    private float? __pbn__MinArea;
    [global::ProtoBuf.ProtoMember(21, IsRequired = false, Name = @"min_area", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float MinArea
    {
      get { return __pbn__MinArea ?? default(float); }
      set { __pbn__MinArea = value; }
    }
    public bool ShouldSerializeMinArea() => __pbn__MinArea != null;
    public void ResetMinArea() => __pbn__MinArea = null;

    /// <summary>
    /// Optional 4-byte float on field 22.
    /// </summary>
    private float? __pbn__MaxArea;
    [global::ProtoBuf.ProtoMember(22, IsRequired = false, Name = @"max_area", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float MaxArea
    {
      get { return __pbn__MaxArea ?? default(float); }
      set { __pbn__MaxArea = value; }
    }
    public bool ShouldSerializeMaxArea() => __pbn__MaxArea != null;
    public void ResetMaxArea() => __pbn__MaxArea = null;

    /// <summary>
    /// Same bool handling as LongValid, on field 23.
    /// </summary>
    private bool? __pbn__AreaValid;
    [global::ProtoBuf.ProtoMember(23, IsRequired = false, Name = @"area_valid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public bool AreaValid
    {
      get { return __pbn__AreaValid ?? default(bool); }
      set { __pbn__AreaValid = value; }
    }
    public bool ShouldSerializeAreaValid() => __pbn__AreaValid != null;
    public void ResetAreaValid() => __pbn__AreaValid = null;

    /// <summary>
    /// Unlike the lists above, this array has a setter and may be null, and it has no
    /// ShouldSerialize method; presence depends on whether the array holds any elements.
    /// </summary>
    [global::ProtoBuf.ProtoMember(24, IsRequired = false, Name = @"mean_err", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float[] MeanErrs { get; set; }

    /// <summary>
    /// Optional 4-byte float on field 25; the getter reports 0 when unset.
    /// </summary>
    private float? __pbn__ErrStep;
    [global::ProtoBuf.ProtoMember(25, IsRequired = false, Name = @"err_step", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float ErrStep
    {
      get { return __pbn__ErrStep ?? default(float); }
      set { __pbn__ErrStep = value; }
    }
    public bool ShouldSerializeErrStep() => __pbn__ErrStep != null;
    public void ResetErrStep() => __pbn__ErrStep = null;

    /// <summary>
    /// Optional 4-byte float on field 26, separate from LongEnd on field 8.
    /// </summary>
    private float? __pbn__PredictionLongEnd;
    [global::ProtoBuf.ProtoMember(26, IsRequired = false, Name = @"prediction_long_end", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float PredictionLongEnd
    {
      get { return __pbn__PredictionLongEnd ?? default(float); }
      set { __pbn__PredictionLongEnd = value; }
    }
    public bool ShouldSerializePredictionLongEnd() => __pbn__PredictionLongEnd != null;
    public void ResetPredictionLongEnd() => __pbn__PredictionLongEnd = null;

    /// <summary>
    /// Optional 4-byte float on field 27.
    /// </summary>
    private float? __pbn__JointDist;
    [global::ProtoBuf.ProtoMember(27, IsRequired = false, Name = @"joint_dist", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float JointDist
    {
      get { return __pbn__JointDist ?? default(float); }
      set { __pbn__JointDist = value; }
    }
    public bool ShouldSerializeJointDist() => __pbn__JointDist != null;
    public void ResetJointDist() => __pbn__JointDist = null;

    /// <summary>
    /// The far counterparts on fields 28 to 31 are optional even though the matching fields 9 to 12
    /// are required, so they may be absent while those are always present.
    /// </summary>
    private double? __pbn__CurvatureHoriFar;
    [global::ProtoBuf.ProtoMember(28, IsRequired = false, Name = @"curvature_hori_far", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public double CurvatureHoriFar
    {
      get { return __pbn__CurvatureHoriFar ?? default(double); }
      set { __pbn__CurvatureHoriFar = value; }
    }
    public bool ShouldSerializeCurvatureHoriFar() => __pbn__CurvatureHoriFar != null;
    public void ResetCurvatureHoriFar() => __pbn__CurvatureHoriFar = null;

    /// <summary>
    /// Optional double on field 29, tracked independently of CurvatureHoriFar.
    /// </summary>
    private double? __pbn__CurvatureChangeHoriFar;
    [global::ProtoBuf.ProtoMember(29, IsRequired = false, Name = @"curvature_change_hori_far", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public double CurvatureChangeHoriFar
    {
      get { return __pbn__CurvatureChangeHoriFar ?? default(double); }
      set { __pbn__CurvatureChangeHoriFar = value; }
    }
    public bool ShouldSerializeCurvatureChangeHoriFar() => __pbn__CurvatureChangeHoriFar != null;
    public void ResetCurvatureChangeHoriFar() => __pbn__CurvatureChangeHoriFar = null;

    /// <summary>
    /// Optional 4-byte float on field 30.
    /// </summary>
    private float? __pbn__LateralPositionHoriFar;
    [global::ProtoBuf.ProtoMember(30, IsRequired = false, Name = @"lateral_position_hori_far", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float LateralPositionHoriFar
    {
      get { return __pbn__LateralPositionHoriFar ?? default(float); }
      set { __pbn__LateralPositionHoriFar = value; }
    }
    public bool ShouldSerializeLateralPositionHoriFar() => __pbn__LateralPositionHoriFar != null;
    public void ResetLateralPositionHoriFar() => __pbn__LateralPositionHoriFar = null;

    /// <summary>
    /// Optional 4-byte float on field 31.
    /// </summary>
    private float? __pbn__HeadingHoriFar;
    [global::ProtoBuf.ProtoMember(31, IsRequired = false, Name = @"heading_hori_far", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float HeadingHoriFar
    {
      get { return __pbn__HeadingHoriFar ?? default(float); }
      set { __pbn__HeadingHoriFar = value; }
    }
    public bool ShouldSerializeHeadingHoriFar() => __pbn__HeadingHoriFar != null;
    public void ResetHeadingHoriFar() => __pbn__HeadingHoriFar = null;

    /// <summary>
    /// Declared as uint rather than bool, so values other than 0 and 1 round-trip unchanged.
    /// </summary>
    private uint? __pbn__IsAssist;
    [global::ProtoBuf.ProtoMember(32, IsRequired = false, Name = @"is_assist", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint IsAssist
    {
      get { return __pbn__IsAssist ?? default(uint); }
      set { __pbn__IsAssist = value; }
    }
    public bool ShouldSerializeIsAssist() => __pbn__IsAssist != null;
    public void ResetIsAssist() => __pbn__IsAssist = null;
    /// <summary>
    /// Unknown-field storage for Boundary, working the same way as in the other contracts.
    /// </summary>
    private global::ProtoBuf.IExtension __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
  }
}
