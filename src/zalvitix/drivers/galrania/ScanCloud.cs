/*
 * Defines protobuf-net messages for scanned points. ScanCloud carries a header, frame metadata and
 * a list of PointHVRIT entries; PointXYZIT is a separate point shape with float coordinates and an
 * extra look-up id, and ScanCloud's list does not hold it. PointHVRIT stores each point as signed
 * horizontal and vertical angles and an unsigned radius. Every optional scalar in the three types
 * keeps a nullable backing field, a getter that substitutes a fixed fallback, a ShouldSerialize*
 * presence test and a Reset* that clears it, so presence and value are tracked separately. Most
 * fallbacks are zero, but IsDense is true, Height is 1, X, Y and Z are NaN, and PointXYZIT's SubId
 * and BoxLutId are -1.
 */
using System;
using System.ComponentModel;
using ProtoBuf;
using System.Collections.Generic;
namespace zalvitix.drivers.galrania
{

[global::ProtoBuf.ProtoContractAttribute()]
public partial class PointHVRIT : global::ProtoBuf.IExtensible
{
  /// <summary>
  /// Keeps fields this class does not declare that were read from the wire; it is created only when
  /// GetExtensionObject asks for it.
  /// </summary>
  private global::ProtoBuf.IExtension __pbn__extensionData;
  /// <summary>
  /// Angles are signed ints and the radius is unsigned; this class applies no scaling or
  /// conversion, so stored numbers pass through unchanged.
  /// </summary>
  private int? __pbn__HAngle;
  private int? __pbn__VAngle;
  private uint? __pbn__Radius;
  private uint? __pbn__Intensity;
  private ulong? __pbn__Timestamp;
  private int? __pbn__SubId;
  private int? __pbn__Flags;
  private int? __pbn__ScanId;
  private int? __pbn__ScanIdx;
  private uint? __pbn__Elongation;
  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

  [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"h_angle", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(default(int))]
  public int HAngle
  {
    get { return __pbn__HAngle ?? default(int); }
    set { __pbn__HAngle = value; }
  }
  public bool ShouldSerializeHAngle() => __pbn__HAngle != null;
  public void ResetHAngle() => __pbn__HAngle = null;

  [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"v_angle", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(default(int))]
  public int VAngle
  {
    get { return __pbn__VAngle ?? default(int); }
    set { __pbn__VAngle = value; }
  }
  public bool ShouldSerializeVAngle() => __pbn__VAngle != null;
  public void ResetVAngle() => __pbn__VAngle = null;

  [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"radius", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(0)]
  public uint Radius
  {
    get { return __pbn__Radius ?? default(uint); }
    set { __pbn__Radius = value; }
  }
  public bool ShouldSerializeRadius() => __pbn__Radius != null;
  public void ResetRadius() => __pbn__Radius = null;

  [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"intensity", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(0)]
  public uint Intensity
  {
    get { return __pbn__Intensity ?? default(uint); }
    set { __pbn__Intensity = value; }
  }
  public bool ShouldSerializeIntensity() => __pbn__Intensity != null;
  public void ResetIntensity() => __pbn__Intensity = null;

  [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"timestamp", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(default(ulong))]
  public ulong Timestamp
  {
    get { return __pbn__Timestamp ?? default(ulong); }
    set { __pbn__Timestamp = value; }
  }
  public bool ShouldSerializeTimestamp() => __pbn__Timestamp != null;
  public void ResetTimestamp() => __pbn__Timestamp = null;

  [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"sub_id", IsRequired = false)]
  public int SubId
  {
    get { return __pbn__SubId ?? default(int); }
    set { __pbn__SubId = value; }
  }
  public bool ShouldSerializeSubId() => __pbn__SubId != null;
  public void ResetSubId() => __pbn__SubId = null;

  [global::ProtoBuf.ProtoMemberAttribute(7, Name = @"flags", IsRequired = false)]
  public int Flags
  {
    // An unset Flags reads 0, the same as an explicit 0; ShouldSerializeFlags separates the two.
    get { return __pbn__Flags ?? default(int); }
    set { __pbn__Flags = value; }
  }
  public bool ShouldSerializeFlags() => __pbn__Flags != null;
  public void ResetFlags() => __pbn__Flags = null;

  [global::ProtoBuf.ProtoMemberAttribute(8, Name = @"scan_id", IsRequired = false)]
  public int ScanId
  {
    get { return __pbn__ScanId ?? default(int); }
    set { __pbn__ScanId = value; }
  }
  public bool ShouldSerializeScanId() => __pbn__ScanId != null;
  public void ResetScanId() => __pbn__ScanId = null;

  [global::ProtoBuf.ProtoMemberAttribute(9, Name = @"scan_idx", IsRequired = false)]
  public int ScanIdx
  {
    get { return __pbn__ScanIdx ?? default(int); }
    set { __pbn__ScanIdx = value; }
  }
  public bool ShouldSerializeScanIdx() => __pbn__ScanIdx != null;
  public void ResetScanIdx() => __pbn__ScanIdx = null;

  [global::ProtoBuf.ProtoMemberAttribute(10, Name = @"elongation", IsRequired = false)]
  public uint Elongation
  {
    // Unsigned and falls back to 0 when unset, as in PointXYZIT.
    get { return __pbn__Elongation ?? default(uint); }
    set { __pbn__Elongation = value; }
  }
  public bool ShouldSerializeElongation() => __pbn__Elongation != null;
  public void ResetElongation() => __pbn__Elongation = null;

}

[global::ProtoBuf.ProtoContractAttribute()]
public partial class ScanCloud : global::ProtoBuf.IExtensible
{
  /// <summary>
  /// Holds fields this class does not declare that were met while reading; it is created only on
  /// request.
  /// </summary>
  private global::ProtoBuf.IExtension __pbn__extensionData;
  private string __pbn__FrameId;
  private bool? __pbn__IsDense;
  private double? __pbn__MeasurementTime;
  private uint? __pbn__Width;
  private uint? __pbn__Height;
  private string __pbn__Model;
  private uint? __pbn__SourceId;
  private ulong? __pbn__Idx;
  private ulong? __pbn__FrameNsStart;
  private ulong? __pbn__FrameNsEnd;
  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

  [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"header", IsRequired = false)]
  public apollo.common.Header Header { get; set; }

  [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"frame_id", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue("")]
  public string FrameId
  {
    get { return __pbn__FrameId ?? ""; }
    // Returns "" when unset; assigning null clears presence, so ShouldSerializeFrameId becomes
    // false.
    set { __pbn__FrameId = value; }
  }
  public bool ShouldSerializeFrameId() => __pbn__FrameId != null;
  public void ResetFrameId() => __pbn__FrameId = null;

  [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"is_dense", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(true)]
  public bool IsDense
  {
    // Unset reads as true, not false: a fresh ScanCloud reports IsDense true while
    // ShouldSerializeIsDense is false. Only an explicit IsDense = false makes it false, and
    // ResetIsDense brings it back to true.
    get { return __pbn__IsDense ?? true; }
    set { __pbn__IsDense = value; }
  }
  public bool ShouldSerializeIsDense() => __pbn__IsDense != null;
  public void ResetIsDense() => __pbn__IsDense = null;

  [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"point")]
  public List<PointHVRIT> Points { get; } = new List<PointHVRIT>();

  [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"measurement_time", IsRequired = false)]
  public double MeasurementTime
  {
    get { return __pbn__MeasurementTime ?? default(double); }
    set { __pbn__MeasurementTime = value; }
  }
  public bool ShouldSerializeMeasurementTime() => __pbn__MeasurementTime != null;
  public void ResetMeasurementTime() => __pbn__MeasurementTime = null;

  [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"width", IsRequired = false)]
  public uint Width
  {
    get { return __pbn__Width ?? default(uint); }
    set { __pbn__Width = value; }
  }
  public bool ShouldSerializeWidth() => __pbn__Width != null;
  public void ResetWidth() => __pbn__Width = null;

  [global::ProtoBuf.ProtoMemberAttribute(7, Name = @"height", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(1)]
  public uint Height
  {
    // Falls back to 1 when unset, while Width falls back to 0. With Width = 1000 and Height never
    // set, Width * Height reads 1000 * 1 = 1000; with neither set it reads 0 * 1 = 0.
    get { return __pbn__Height ?? 1U; }
    set { __pbn__Height = value; }
  }
  public bool ShouldSerializeHeight() => __pbn__Height != null;
  public void ResetHeight() => __pbn__Height = null;

  [global::ProtoBuf.ProtoMemberAttribute(8, Name = @"model", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue("")]
  public string Model
  {
    // Returns "" when unset; assigning null makes it unset again.
    get { return __pbn__Model ?? ""; }
    set { __pbn__Model = value; }
  }
  public bool ShouldSerializeModel() => __pbn__Model != null;
  public void ResetModel() => __pbn__Model = null;

  [global::ProtoBuf.ProtoMemberAttribute(9, Name = @"source_id", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(0)]
  public uint SourceId
  {
    // Typed uint here but ulong in Boundaries and Lane, so copying one of their SourceId values in
    // needs an explicit cast, which in an unchecked context keeps only the low 32 bits.
    get { return __pbn__SourceId ?? default(uint); }
    set { __pbn__SourceId = value; }
  }
  public bool ShouldSerializeSourceId() => __pbn__SourceId != null;
  public void ResetSourceId() => __pbn__SourceId = null;

  [global::ProtoBuf.ProtoMemberAttribute(10, Name = @"idx", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(default(ulong))]
  public ulong Idx
  {
    // DefaultValue and getter agree on 0, so an Idx of 0 and an unset Idx read alike;
    // ShouldSerializeIdx tells them apart.
    get { return __pbn__Idx ?? default(ulong); }
    set { __pbn__Idx = value; }
  }
  public bool ShouldSerializeIdx() => __pbn__Idx != null;
  public void ResetIdx() => __pbn__Idx = null;

  [global::ProtoBuf.ProtoMemberAttribute(11, Name = @"frame_ns_start", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(default(ulong))]
  public ulong FrameNsStart
  {
    // FrameNsStart and FrameNsEnd are independent optional fields; this class does not relate
    // them, and either may read 0 because it was never set.
    get { return __pbn__FrameNsStart ?? default(ulong); }
    set { __pbn__FrameNsStart = value; }
  }
  public bool ShouldSerializeFrameNsStart() => __pbn__FrameNsStart != null;
  public void ResetFrameNsStart() => __pbn__FrameNsStart = null;

  [global::ProtoBuf.ProtoMemberAttribute(12, Name = @"frame_ns_end", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(default(ulong))]
  public ulong FrameNsEnd
  {
    get { return __pbn__FrameNsEnd ?? default(ulong); }
    set { __pbn__FrameNsEnd = value; }
  }
  public bool ShouldSerializeFrameNsEnd() => __pbn__FrameNsEnd != null;
  public void ResetFrameNsEnd() => __pbn__FrameNsEnd = null;

}

[global::ProtoBuf.ProtoContractAttribute()]
public partial class PointXYZIT : global::ProtoBuf.IExtensible
{
  /// <summary>
  /// Keeps fields this class does not declare that were read from the wire; it is created lazily
  /// through GetExtensionObject.
  /// </summary>
  private global::ProtoBuf.IExtension __pbn__extensionData;
  /// <summary>
  /// Coordinates fall back to NaN rather than 0, so an unset coordinate carries through arithmetic:
  /// with X unset, X + 1 reads NaN, and X == X is false.
  /// </summary>
  private float? __pbn__X;
  private float? __pbn__Y;
  private float? __pbn__Z;
  private uint? __pbn__Intensity;
  private ulong? __pbn__Timestamp;
  private int? __pbn__SubId;
  private int? __pbn__BoxLutId;
  private int? __pbn__Flags;
  private int? __pbn__ScanId;
  private int? __pbn__ScanIdx;
  private uint? __pbn__Elongation;
  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

  [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"x", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(float.NaN)]
  public float X
  {
    // Because NaN never equals itself, an unset coordinate cannot be detected with == float.NaN;
    // use ShouldSerializeX or float.IsNaN instead.
    get { return __pbn__X ?? float.NaN; }
    set { __pbn__X = value; }
  }
  public bool ShouldSerializeX() => __pbn__X != null;
  public void ResetX() => __pbn__X = null;

  [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"y", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(float.NaN)]
  public float Y
  {
    get { return __pbn__Y ?? float.NaN; }
    set { __pbn__Y = value; }
  }
  public bool ShouldSerializeY() => __pbn__Y != null;
  public void ResetY() => __pbn__Y = null;

  [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"z", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(float.NaN)]
  public float Z
  {
    get { return __pbn__Z ?? float.NaN; }
    set { __pbn__Z = value; }
  }
  public bool ShouldSerializeZ() => __pbn__Z != null;
  public void ResetZ() => __pbn__Z = null;

  [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"intensity", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(0)]
  public uint Intensity
  {
    get { return __pbn__Intensity ?? default(uint); }
    set { __pbn__Intensity = value; }
  }
  public bool ShouldSerializeIntensity() => __pbn__Intensity != null;
  public void ResetIntensity() => __pbn__Intensity = null;

  [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"timestamp", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(default(ulong))]
  public ulong Timestamp
  {
    // Ulong with a fallback of 0, matching PointHVRIT.Timestamp.
    get { return __pbn__Timestamp ?? default(ulong); }
    set { __pbn__Timestamp = value; }
  }
  public bool ShouldSerializeTimestamp() => __pbn__Timestamp != null;
  public void ResetTimestamp() => __pbn__Timestamp = null;

  [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"sub_id", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(-1)]
  public int SubId
  {
    // Falls back to -1 when unset, unlike PointHVRIT.SubId, which falls back to 0; after SubId =
    // -1 is assigned, ShouldSerializeSubId still returns true.
    get { return __pbn__SubId ?? -1; }
    set { __pbn__SubId = value; }
  }
  public bool ShouldSerializeSubId() => __pbn__SubId != null;
  public void ResetSubId() => __pbn__SubId = null;

  [global::ProtoBuf.ProtoMemberAttribute(7, Name = @"box_lut_id", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(-1)]
  public int BoxLutId
  {
    // Also falls back to -1 when unset; an explicit -1 reads the same, so ShouldSerializeBoxLutId
    // is the only presence test.
    get { return __pbn__BoxLutId ?? -1; }
    set { __pbn__BoxLutId = value; }
  }
  public bool ShouldSerializeBoxLutId() => __pbn__BoxLutId != null;
  public void ResetBoxLutId() => __pbn__BoxLutId = null;

  [global::ProtoBuf.ProtoMemberAttribute(8, Name = @"flags", IsRequired = false)]
  public int Flags
  {
    // Falls back to 0 like PointHVRIT.Flags, although here it is member 8 rather than 7, because
    // BoxLutId takes 7.
    get { return __pbn__Flags ?? default(int); }
    set { __pbn__Flags = value; }
  }
  public bool ShouldSerializeFlags() => __pbn__Flags != null;
  public void ResetFlags() => __pbn__Flags = null;

  [global::ProtoBuf.ProtoMemberAttribute(9, Name = @"scan_id", IsRequired = false)]
  public int ScanId
  {
    // The member numbers for ScanId, ScanIdx and Elongation are one higher here than in
    // PointHVRIT, so the two point types cannot read each other's bytes field for field.
    get { return __pbn__ScanId ?? default(int); }
    set { __pbn__ScanId = value; }
  }
  public bool ShouldSerializeScanId() => __pbn__ScanId != null;
  public void ResetScanId() => __pbn__ScanId = null;

  [global::ProtoBuf.ProtoMemberAttribute(10, Name = @"scan_idx", IsRequired = false)]
  public int ScanIdx
  {
    get { return __pbn__ScanIdx ?? default(int); }
    set { __pbn__ScanIdx = value; }
  }
  public bool ShouldSerializeScanIdx() => __pbn__ScanIdx != null;
  public void ResetScanIdx() => __pbn__ScanIdx = null;

  [global::ProtoBuf.ProtoMemberAttribute(11, Name = @"elongation", IsRequired = false)]
  public uint Elongation
  {
    // Unsigned, with a fallback of 0; an explicit 0 and an unset value read the same.
    get { return __pbn__Elongation ?? default(uint); }
    set { __pbn__Elongation = value; }
  }
  public bool ShouldSerializeElongation() => __pbn__Elongation != null;
  public void ResetElongation() => __pbn__Elongation = null;

}
}
