/*
 * Defines three protobuf-net message contracts: a per-point record, a compact box record, and a
 * point-cloud frame that holds a header, a list of points and a list of box records. Almost every
 * optional scalar is kept in a nullable backing field. Its getter substitutes a fixed default
 * while the field is unset. The matching ShouldSerialize method tells protobuf-net to write the
 * field only once something has been assigned, and the Reset method returns it to the unset state.
 * Each class also keeps an extension object, so protobuf-net can hold fields it does not map onto
 * properties.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace zalvitix.drivers.galrania
{
  /// <summary>
  /// One point record with fourteen optional fields, numbered 1 to 14 on the wire. An unset
  /// coordinate reads as NaN rather than 0, so an absent position can be told apart from a real
  /// origin.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class PointXYZITL : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Created lazily by protobuf-net through the explicit IExtensible method below. It stays null
    /// until the library needs to store extension data for this instance.
    /// </summary>
    private global::ProtoBuf.IExtension __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    [global::ProtoBuf.ProtoMember(1, Name = @"x", IsRequired = false)]
    [global::System.ComponentModel.DefaultValue(float.NaN)]
    public float X
    {
      // An unset X reads as NaN. Once assigned, it returns the stored value, even 0, so code
      // reading the property cannot tell "never set" from "explicitly NaN".
      get => __pbn__X == null ? float.NaN : __pbn__X.GetValueOrDefault();
      set => __pbn__X = value;
    }

    /// <summary>
    /// protobuf-net calls this to decide whether field 1 is written. Assigning 0 makes it true, so
    /// an explicit zero is emitted, while an untouched X is skipped.
    /// </summary>
    public bool ShouldSerializeX() => __pbn__X != null;
    /// <summary>
    /// Clearing the backing field makes X read as NaN again and drops it from the next serialized
    /// output.
    /// </summary>
    public void ResetX() => __pbn__X = null;

    [global::ProtoBuf.ProtoMember(2, Name = @"y", IsRequired = false)]
    [global::System.ComponentModel.DefaultValueAttribute(float.NaN)]
    public float Y
    {
      get => __pbn__Y == null ? float.NaN : __pbn__Y.GetValueOrDefault();
      set => __pbn__Y = value;
    }
    public bool ShouldSerializeY() => __pbn__Y != null;
    public void ResetY() => __pbn__Y = null;

    [global::ProtoBuf.ProtoMember(3, Name = @"z", IsRequired = false)]
    [global::System.ComponentModel.DefaultValueAttribute(float.NaN)]
    public float Z
    {
      get => __pbn__Z == null ? float.NaN : __pbn__Z.GetValueOrDefault();
      set => __pbn__Z = value;
    }
    public bool ShouldSerializeZ() => __pbn__Z != null;
    public void ResetZ() => __pbn__Z = null;

    [global::ProtoBuf.ProtoMember(4, Name = @"intensity", IsRequired = false)]
    [global::System.ComponentModel.DefaultValueAttribute(default(float))]
    public float Intensity
    {
      // Unlike the coordinates, an unset intensity reads as 0. It matches the DefaultValue
      // attribute above.
      get => __pbn__Intensity ?? 0;
      set => __pbn__Intensity = value;
    }
    public bool ShouldSerializeIntensity() => __pbn__Intensity != null;
    public void ResetIntensity() => __pbn__Intensity = null;

    [global::ProtoBuf.ProtoMember(5, Name = @"elongation", IsRequired = false)]
    [global::System.ComponentModel.DefaultValueAttribute(default(float))]
    public float Elongation
    {
      get => __pbn__Elongation ?? 0;
      set => __pbn__Elongation = value;
    }
    public bool ShouldSerializeElongation() => __pbn__Elongation != null;
    public void ResetElongation() => __pbn__Elongation = null;

    [global::ProtoBuf.ProtoMember(6, Name = @"timestamp", IsRequired = false)]
    [global::System.ComponentModel.DefaultValue(default(ulong))]
    public ulong Timestamp
    {
      // Unset reads as 0. Because ShouldSerializeTimestamp checks the backing field and not the
      // value, an explicitly assigned 0 is still written.
      get => __pbn__Timestamp ?? 0;
      set => __pbn__Timestamp = value;
    }
    public bool ShouldSerializeTimestamp() => __pbn__Timestamp != null;
    public void ResetTimestamp() => __pbn__Timestamp = null;

    [global::ProtoBuf.ProtoMember(7, Name = @"label", IsRequired = false)]
    [global::System.ComponentModel.DefaultValueAttribute(default(uint))]
    public uint Label
    {
      get => __pbn__Label ?? default(uint);
      set => __pbn__Label = value;
    }
    public bool ShouldSerializeLabel() => __pbn__Label != null;
    public void ResetLabel() => __pbn__Label = null;

    [global::ProtoBuf.ProtoMember(8, Name = @"sub_id", IsRequired = false)]
    [global::System.ComponentModel.DefaultValueAttribute(-1)]
    public int SubId
    {
      // An unset SubId reads as -1 rather than 0, in line with its DefaultValue attribute. A point
      // with a real SubId of 0 is therefore distinguishable from one without any.
      get => __pbn__SubId ?? -1;
      set => __pbn__SubId = value;
    }
    public bool ShouldSerializeSubId() => __pbn__SubId != null;
    public void ResetSubId() => __pbn__SubId = null;

    [global::ProtoBuf.ProtoMember(9, Name = @"box_lut_id", IsRequired = false)]
    [global::System.ComponentModel.DefaultValueAttribute(-1)]
    public int BoxLutId
    {
      // Like SubId, an unset BoxLutId reads as -1. For example, a point built with only X, Y and Z
      // set reports BoxLutId -1 and serializes neither field 8 nor field 9.
      get => __pbn__BoxLutId ?? -1;
      set => __pbn__BoxLutId = value;
    }
    public bool ShouldSerializeBoxLutId() => __pbn__BoxLutId != null;
    public void ResetBoxLutId() => __pbn__BoxLutId = null;

    [global::ProtoBuf.ProtoMember(10, Name = @"flags", IsRequired = false)]
    public int Flags
    {
      // Flags carries no DefaultValue attribute, but its getter still yields 0 when unset. Whether
      // it is written is still decided by the ShouldSerialize method below.
      get => __pbn__Flags ?? default(int);
      set => __pbn__Flags = value;
    }
    public bool ShouldSerializeFlags() => __pbn__Flags != null;
    public void ResetFlags() => __pbn__Flags = null;

    [global::ProtoBuf.ProtoMember(11, Name = @"scan_id", IsRequired = false)]
    public int ScanId
    {
      get => __pbn__ScanId ?? default(int);
      set => __pbn__ScanId = value;
    }
    public bool ShouldSerializeScanId() => __pbn__ScanId != null;
    public void ResetScanId() => __pbn__ScanId = null;

    [global::ProtoBuf.ProtoMember(12, Name = @"scan_idx", IsRequired = false)]
    public int ScanIdx
    {
      get => __pbn__ScanIdx ?? default(int);
      set => __pbn__ScanIdx = value;
    }
    public bool ShouldSerializeScanIdx() => __pbn__ScanIdx != null;
    public void ResetScanIdx() => __pbn__ScanIdx = null;

    [global::ProtoBuf.ProtoMember(13, Name = @"grid_index", IsRequired = false)]
    public int GridIndex
    {
      get => __pbn__GridIndex ?? default(int);
      set => __pbn__GridIndex = value;
    }
    public bool ShouldSerializeGridIndex() => __pbn__GridIndex != null;
    public void ResetGridIndex() => __pbn__GridIndex = null;

    [global::ProtoBuf.ProtoMember(14, Name = @"object_id", IsRequired = false)]
    public uint ObjectId
    {
      get => __pbn__ObjectId ?? default(uint);
      set => __pbn__ObjectId = value;
    }
    public bool ShouldSerializeObjectId() => __pbn__ObjectId != null;
    public void ResetObjectId() => __pbn__ObjectId = null;

    /// <summary>
    /// A null backing field means "not set". Every getter maps null to its default, and every
    /// ShouldSerialize method tests these fields directly.
    /// </summary>
    private float? __pbn__X;
    private float? __pbn__Y;
    private float? __pbn__Z;
    private float? __pbn__Intensity;
    private float? __pbn__Elongation;
    private ulong? __pbn__Timestamp;
    private uint? __pbn__Label;
    private int? __pbn__SubId;
    private int? __pbn__BoxLutId;
    private int? __pbn__Flags;
    private int? __pbn__ScanId;
    private int? __pbn__ScanIdx;
    private int? __pbn__GridIndex;
    private uint? __pbn__ObjectId;
  }

  /// <summary>
  /// shortcut for box definition
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class BoxShortCut : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Same lazily created extension holder as in the point record, used only through the explicit
    /// IExtensible method.
    /// </summary>
    private global::ProtoBuf.IExtension __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    [global::ProtoBuf.ProtoMember(1, Name = @"width", IsRequired = false)]
    public float Width
    {
      // Every field of this record falls back to the zero of its type when unset. No field has a
      // sentinel such as NaN or -1.
      get => __pbn__Width ?? default(float);
      set => __pbn__Width = value;
    }
    public bool ShouldSerializeWidth() => __pbn__Width != null;
    public void ResetWidth() => __pbn__Width = null;

    [global::ProtoBuf.ProtoMember(2, Name = @"length", IsRequired = false)]
    public float Length
    {
      get => __pbn__Length ?? default(float);
      set => __pbn__Length = value;
    }
    public bool ShouldSerializeLength() => __pbn__Length != null;
    public void ResetLength() => __pbn__Length = null;

    [global::ProtoBuf.ProtoMember(3, Name = @"height", IsRequired = false)]
    public float Height
    {
      get => __pbn__Height ?? default(float);
      set => __pbn__Height = value;
    }
    public bool ShouldSerializeHeight() => __pbn__Height != null;
    public void ResetHeight() => __pbn__Height = null;

    [global::ProtoBuf.ProtoMember(4, Name = @"track_id", IsRequired = false)]
    public ulong TrackId
    {
      get => __pbn__TrackId ?? default(ulong);
      set => __pbn__TrackId = value;
    }
    public bool ShouldSerializeTrackId() => __pbn__TrackId != null;
    public void ResetTrackId() => __pbn__TrackId = null;

    [global::ProtoBuf.ProtoMember(5, Name = @"source_id", IsRequired = false)]
    public uint SourceId
    {
      get => __pbn__SourceId ?? default(uint);
      set => __pbn__SourceId = value;
    }
    public bool ShouldSerializeSourceId() => __pbn__SourceId != null;
    public void ResetSourceId() => __pbn__SourceId = null;

    [global::ProtoBuf.ProtoMember(6, Name = @"speed", IsRequired = false)]
    public uint Speed
    {
      // Speed is an unsigned integer, stored separately from the per-axis float components that
      // follow. Setting one does not update the others.
      get => __pbn__Speed ?? default(uint);
      set => __pbn__Speed = value;
    }
    public bool ShouldSerializeSpeed() => __pbn__Speed != null;
    public void ResetSpeed() => __pbn__Speed = null;

    [global::ProtoBuf.ProtoMember(7, Name = @"speed_x", IsRequired = false)]
    public float SpeedX
    {
      get => __pbn__SpeedX ?? default(float);
      set => __pbn__SpeedX = value;
    }
    public bool ShouldSerializeSpeedX() => __pbn__SpeedX != null;
    public void ResetSpeedX() => __pbn__SpeedX = null;

    [global::ProtoBuf.ProtoMember(8, Name = @"speed_y", IsRequired = false)]
    public float SpeedY
    {
      get => __pbn__SpeedY ?? default(float);
      set => __pbn__SpeedY = value;
    }
    public bool ShouldSerializeSpeedY() => __pbn__SpeedY != null;
    public void ResetSpeedY() => __pbn__SpeedY = null;

    [global::ProtoBuf.ProtoMember(9, Name = @"speed_z", IsRequired = false)]
    public float SpeedZ
    {
      get => __pbn__SpeedZ ?? default(float);
      set => __pbn__SpeedZ = value;
    }
    public bool ShouldSerializeSpeedZ() => __pbn__SpeedZ != null;
    public void ResetSpeedZ() => __pbn__SpeedZ = null;

    [global::ProtoBuf.ProtoMember(10, Name = @"delta_time_s", IsRequired = false)]
    public float DeltaTimeS
    {
      get => __pbn__DeltaTimeS ?? default(float);
      set => __pbn__DeltaTimeS = value;
    }
    public bool ShouldSerializeDeltaTimeS() => __pbn__DeltaTimeS != null;
    public void ResetDeltaTimeS() => __pbn__DeltaTimeS = null;

    [global::ProtoBuf.ProtoMember(11, Name = @"position_x", IsRequired = false)]
    public float PositionX
    {
      get => __pbn__PositionX ?? default(float);
      set => __pbn__PositionX = value;
    }
    public bool ShouldSerializePositionX() => __pbn__PositionX != null;
    public void ResetPositionX() => __pbn__PositionX = null;

    [global::ProtoBuf.ProtoMember(12, Name = @"position_y", IsRequired = false)]
    public float PositionY
    {
      get => __pbn__PositionY ?? default(float);
      set => __pbn__PositionY = value;
    }
    public bool ShouldSerializePositionY() => __pbn__PositionY != null;
    public void ResetPositionY() => __pbn__PositionY = null;

    [global::ProtoBuf.ProtoMember(13, Name = @"position_z", IsRequired = false)]
    public float PositionZ
    {
      get => __pbn__PositionZ ?? default(float);
      set => __pbn__PositionZ = value;
    }
    public bool ShouldSerializePositionZ() => __pbn__PositionZ != null;
    public void ResetPositionZ() => __pbn__PositionZ = null;

    [global::ProtoBuf.ProtoMember(14, Name = @"idx", IsRequired=false)]
    public ulong Idx
    {
      // Idx is field 14 here and field 10 on the frame. The two are independent properties with
      // separate backing fields.
      get => __pbn__Idx ?? default(ulong);
      set => __pbn__Idx = value;
    }
    public bool ShouldSerializeIdx() => __pbn__Idx != null;
    public void ResetIdx() => __pbn__Idx = null;

    /// <summary>
    /// Same nullable-backing pattern as the point record. Only fields assigned at least once are
    /// serialized.
    /// </summary>
    private float? __pbn__Width;
    private float? __pbn__Length;
    private float? __pbn__Height;
    private ulong? __pbn__TrackId;
    private uint? __pbn__SourceId;
    private uint? __pbn__Speed;
    private float? __pbn__SpeedX;
    private float? __pbn__SpeedY;
    private float? __pbn__SpeedZ;
    private float? __pbn__DeltaTimeS;
    private float? __pbn__PositionX;
    private float? __pbn__PositionY;
    private float? __pbn__PositionZ;
    private ulong? __pbn__Idx;
  }

  /// <summary>
  /// message for point cloud
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public class PointCloud : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Lazily created extension holder for the frame, used through the explicit IExtensible method
    /// like the two records above.
    /// </summary>
    private global::ProtoBuf.IExtension __pbn__extensionData;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    /// <summary>
    /// A plain auto-property with no backing flag. It stays null until assigned or read from the
    /// wire, and callers must check for null before use.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, Name = @"header", DataFormat = DataFormat.Default)]
    public apollo.common.Header Header { get; set; }

    [global::ProtoBuf.ProtoMember(2, Name = @"frame_id")]
    [global::System.ComponentModel.DefaultValue("")]
    public string FrameId
    {
      // An unset FrameId reads as the empty string, never null. Assigning null returns it to the
      // unset state, and ShouldSerializeFrameId then becomes false.
      get => __pbn__FrameId ?? "";
      set => __pbn__FrameId = value;
    }

    /// <summary>
    /// Because the test is on the backing field, assigning "" explicitly still causes field 2 to be
    /// written.
    /// </summary>
    public bool ShouldSerializeFrameId() => __pbn__FrameId != null;
    public void ResetFrameId() => __pbn__FrameId = null;

    [global::ProtoBuf.ProtoMember(3, Name = @"is_dense")]
    [global::System.ComponentModel.DefaultValue(true)]
    public bool IsDense
    {
      // An unset IsDense reads as true. A frame counts as dense unless false was assigned or
      // decoded.
      get => __pbn__IsDense ?? true;
      set => __pbn__IsDense = value;
    }
    public bool ShouldSerializeIsDense() => __pbn__IsDense != null;
    public void ResetIsDense() => __pbn__IsDense = null;

    /// <summary>
    /// Created once per frame and never replaced. Callers and protobuf-net add points to this same
    /// instance, so entries read from the wire go into the existing list.
    /// </summary>
    private readonly System.Collections.Generic.List<zalvitix.drivers.galrania.PointXYZIT> _point = new System.Collections.Generic.List<zalvitix.drivers.galrania.PointXYZIT>();
    [global::ProtoBuf.ProtoMember(4, Name = @"point")]
    public List<PointXYZIT> Points => _point;

    [global::ProtoBuf.ProtoMember(5, Name = @"measurement_time")]
    public double MeasurementTime
    {
      get => __pbn__MeasurementTime ?? default(double);
      set => __pbn__MeasurementTime = value;
    }
    public bool ShouldSerializeMeasurementTime() => __pbn__MeasurementTime != null;
    public void ResetMeasurementTime() => __pbn__MeasurementTime = null;

    [global::ProtoBuf.ProtoMember(6, Name = @"width")]
    public uint Width
    {
      get => __pbn__Width ?? default(uint);
      set => __pbn__Width = value;
    }
    public bool ShouldSerializeWidth() => __pbn__Width != null;
    public void ResetWidth() => __pbn__Width = null;

    [global::ProtoBuf.ProtoMember(7, Name = @"height")]
    [global::System.ComponentModel.DefaultValue(1)]
    public uint Height
    {
      // An unset Height reads as 1 rather than 0. For example, a frame with only Width = 1000 set
      // reports 1000 × 1.
      get => __pbn__Height ?? 1;
      set => __pbn__Height = value;
    }
    public bool ShouldSerializeHeight() => __pbn__Height != null;
    public void ResetHeight() => __pbn__Height = null;

    [global::ProtoBuf.ProtoMember(8, Name = @"model")]
    [global::System.ComponentModel.DefaultValue("")]
    public string Model
    {
      get => __pbn__Model ?? "";
      set => __pbn__Model = value;
    }
    public bool ShouldSerializeModel() => __pbn__Model != null;
    public void ResetModel() => __pbn__Model = null;

    [global::ProtoBuf.ProtoMember(9, Name = @"source_id")]
    [global::System.ComponentModel.DefaultValue(0)]
    public uint SourceId
    {
      // The DefaultValue attribute and the getter both give 0 when unset. Whether the field is
      // written still depends on the backing field, not the value.
      get => __pbn__SourceId ?? default(uint);
      set => __pbn__SourceId = value;
    }
    public bool ShouldSerializeSourceId() => __pbn__SourceId != null;
    public void ResetSourceId() => __pbn__SourceId = null;

    [global::ProtoBuf.ProtoMember(10, Name = @"idx")]
    [global::System.ComponentModel.DefaultValue(default(ulong))]
    public ulong Idx
    {
      get => __pbn__Idx ?? 0;
      set => __pbn__Idx = value;
    }
    public bool ShouldSerializeIdx() => __pbn__Idx != null;
    public void ResetIdx() => __pbn__Idx = null;

    [global::ProtoBuf.ProtoMember(11, Name = @"frame_ns_start")]
    [global::System.ComponentModel.DefaultValue(default(ulong))]
    public ulong FrameNsStart
    {
      // Unset start and end both read as 0. A span computed as FrameNsEnd minus FrameNsStart is
      // only meaningful when both have been set.
      get => __pbn__FrameNsStart ?? 0;
      set => __pbn__FrameNsStart = value;
    }
    public bool ShouldSerializeFrameNsStart() => __pbn__FrameNsStart != null;
    public void ResetFrameNsStart() => __pbn__FrameNsStart = null;

    [global::ProtoBuf.ProtoMember(12, Name = @"frame_ns_end")]
    [global::System.ComponentModel.DefaultValue(default(ulong))]
    public ulong FrameNsEnd
    {
      get => __pbn__FrameNsEnd ?? 0;
      set => __pbn__FrameNsEnd = value;
    }
    public bool ShouldSerializeFrameNsEnd() => __pbn__FrameNsEnd != null;
    public void ResetFrameNsEnd() => __pbn__FrameNsEnd = null;

    [global::ProtoBuf.ProtoMember(13, Name = @"box_lut")]
    public List<BoxShortCut> BoxLuts { get; }
      = new System.Collections.Generic.List<BoxShortCut>();

    [global::ProtoBuf.ProtoMember(14, Name = @"measurement_time_ms")]
    public ulong MeasurementTimeMs
    {
      // This field is separate from MeasurementTime. Setting one leaves the other unset, and each
      // is serialized on its own.
      get => __pbn__MeasurementTimeMs ?? default(ulong);
      set => __pbn__MeasurementTimeMs = value;
    }
    public bool ShouldSerializeMeasurementTimeMs() => __pbn__MeasurementTimeMs != null;
    public void ResetMeasurementTimeMs() => __pbn__MeasurementTimeMs = null;

    [global::ProtoBuf.ProtoMember(15, Name = @"send_time")]
    public ulong SendTime
    {
      // `default` here means 0 for ulong. An unset SendTime reads as 0 and is not written.
      get => __pbn__SendTime ?? default;
      set => __pbn__SendTime = value;
    }
    public bool ShouldSerializeSendTime() => __pbn__SendTime != null;
    public void ResetSendTime() => __pbn__SendTime = null;

    /// <summary>
    /// FrameId and Model use a null string as their unset marker. The remaining fields use nullable
    /// value types, with the same getter and ShouldSerialize rules.
    /// </summary>
    private string __pbn__FrameId;
    private bool? __pbn__IsDense;
    private double? __pbn__MeasurementTime;
    private ulong? __pbn__MeasurementTimeMs;
    private ulong? __pbn__SendTime;
    private uint? __pbn__Width;
    private uint? __pbn__Height;
    private string __pbn__Model;
    private uint? __pbn__SourceId;
    private ulong? __pbn__Idx;
    private ulong? __pbn__FrameNsStart;
    private ulong? __pbn__FrameNsEnd;
  }
}
