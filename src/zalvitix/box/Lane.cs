/*
 * Describes one lane's geometry as a protobuf-net message. Horizontal curvature, curvature change,
 * heading and validity are required; vertical geometry, widths, lateral distances, identifiers, z
 * offset and situation are optional. Required members are plain auto-properties with no presence
 * flag, and protobuf-net writes them whatever their value. Each optional scalar pairs a nullable
 * backing field with a getter that returns 0, false or "" when unset, a ShouldSerialize* method
 * that reports whether the field was set, and a Reset* method that makes it unset again. Header
 * and SitPosition are message references, and null means absent.
 */
using System.ComponentModel;
using ProtoBuf;
namespace zalvitix.box
{
[global::ProtoBuf.ProtoContractAttribute()]
public partial class Lane : global::ProtoBuf.IExtensible
{
  /// <summary>
  /// Stores fields this class does not declare that were met while reading; it is created only on
  /// request through GetExtensionObject.
  /// </summary>
  private global::ProtoBuf.IExtension __pbn__extensionData;
  private ulong? __pbn__Timestamp;
  private double? __pbn__CurvatureVert;
  private double? __pbn__CurvatureChangeVert;
  private float? __pbn__HeadingVert;
  private float? __pbn__RoadWidth;
  private float? __pbn__LateralDistLeft;
  private float? __pbn__LateralDistRight;
  private bool? __pbn__IsValidVert;
  private string __pbn__FrameId;
  private ulong? __pbn__SourceId;
  private ulong? __pbn__Idx;
  private double? __pbn__ZOffset;
  private uint? __pbn__Situation;
  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

  [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"header", IsRequired = false)]
  public apollo.common.Header Header { get; set; }

  [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"timestamp", IsRequired = false)]
  public ulong Timestamp
  {
    get { return __pbn__Timestamp ?? default(ulong); }
    set { __pbn__Timestamp = value; }
  }
  public bool ShouldSerializeTimestamp() => __pbn__Timestamp != null;
  public void ResetTimestamp() => __pbn__Timestamp = null;

  /// <summary>
  /// Required, so there is no nullable field and no ShouldSerialize check: a lane built without
  /// setting it is written with 0.0 rather than leaving the field out.
  /// </summary>
  [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"curvature_hori", IsRequired = true)]
  public double CurvatureHori { get; set; }

  [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"curvature_change_hori", IsRequired = true)]
  public double CurvatureChangeHori { get; set; }

  [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"heading_hori", IsRequired = true)]
  public float HeadingHori { get; set; }

  [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"curvature_vert", IsRequired = false)]
  public double CurvatureVert
  {
    get { return __pbn__CurvatureVert ?? default(double); }
    set { __pbn__CurvatureVert = value; }
  }
  public bool ShouldSerializeCurvatureVert() => __pbn__CurvatureVert != null;
  public void ResetCurvatureVert() => __pbn__CurvatureVert = null;

  [global::ProtoBuf.ProtoMemberAttribute(7, Name = @"curvature_change_vert", IsRequired = false)]
  public double CurvatureChangeVert
  {
    get { return __pbn__CurvatureChangeVert ?? default(double); }
    set { __pbn__CurvatureChangeVert = value; }
  }
  public bool ShouldSerializeCurvatureChangeVert() => __pbn__CurvatureChangeVert != null;
  public void ResetCurvatureChangeVert() => __pbn__CurvatureChangeVert = null;

  [global::ProtoBuf.ProtoMemberAttribute(8, Name = @"heading_vert", IsRequired = false)]
  public float HeadingVert
  {
    get { return __pbn__HeadingVert ?? default(float); }
    set { __pbn__HeadingVert = value; }
  }
  public bool ShouldSerializeHeadingVert() => __pbn__HeadingVert != null;
  public void ResetHeadingVert() => __pbn__HeadingVert = null;

  [global::ProtoBuf.ProtoMemberAttribute(9, Name = @"road_width", IsRequired = false)]
  public float RoadWidth
  {
    get { return __pbn__RoadWidth ?? default(float); }
    set { __pbn__RoadWidth = value; }
  }
  public bool ShouldSerializeRoadWidth() => __pbn__RoadWidth != null;
  public void ResetRoadWidth() => __pbn__RoadWidth = null;

  [global::ProtoBuf.ProtoMemberAttribute(10, Name = @"lateral_dist_left", IsRequired = false)]
  public float LateralDistLeft
  {
    get { return __pbn__LateralDistLeft ?? default(float); }
    set { __pbn__LateralDistLeft = value; }
  }
  public bool ShouldSerializeLateralDistLeft() => __pbn__LateralDistLeft != null;
  public void ResetLateralDistLeft() => __pbn__LateralDistLeft = null;

  [global::ProtoBuf.ProtoMemberAttribute(11, Name = @"lateral_dist_right", IsRequired = false)]
  public float LateralDistRight
  {
    get { return __pbn__LateralDistRight ?? default(float); }
    set { __pbn__LateralDistRight = value; }
  }
  public bool ShouldSerializeLateralDistRight() => __pbn__LateralDistRight != null;
  public void ResetLateralDistRight() => __pbn__LateralDistRight = null;

  /// <summary>
  /// Required like the horizontal curvature and heading, so false here cannot be told apart from
  /// never having been set.
  /// </summary>
  [global::ProtoBuf.ProtoMemberAttribute(12, Name = @"is_valid_hori", IsRequired = true)]
  public bool IsValidHori { get; set; }

  [global::ProtoBuf.ProtoMemberAttribute(13, Name = @"is_valid_vert", IsRequired = false)]
  public bool IsValidVert
  {
    // Optional, unlike IsValidHori: an unset value reads false, the same as an explicit false, so
    // ShouldSerializeIsValidVert is the only way to tell the two apart.
    get { return __pbn__IsValidVert ?? default(bool); }
    set { __pbn__IsValidVert = value; }
  }
  public bool ShouldSerializeIsValidVert() => __pbn__IsValidVert != null;
  public void ResetIsValidVert() => __pbn__IsValidVert = null;

  [global::ProtoBuf.ProtoMemberAttribute(14, Name = @"frame_id", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue("")]
  public string FrameId
  {
    // Returns "" when unset; assigning null stores null, so ShouldSerializeFrameId turns false
    // again.
    get { return __pbn__FrameId ?? ""; }
    set { __pbn__FrameId = value; }
  }
  public bool ShouldSerializeFrameId() => __pbn__FrameId != null;
  public void ResetFrameId() => __pbn__FrameId = null;

  [global::ProtoBuf.ProtoMemberAttribute(15, Name = @"source_id", IsRequired = false)]
  public ulong SourceId
  {
    // Typed ulong here and in Boundaries, but uint in ScanCloud.
    get { return __pbn__SourceId ?? default(ulong); }
    set { __pbn__SourceId = value; }
  }
  public bool ShouldSerializeSourceId() => __pbn__SourceId != null;
  public void ResetSourceId() => __pbn__SourceId = null;

  [global::ProtoBuf.ProtoMemberAttribute(16, Name = @"idx", IsRequired = false)]
  public ulong Idx
  {
    get { return __pbn__Idx ?? default(ulong); }
    set { __pbn__Idx = value; }
  }
  public bool ShouldSerializeIdx() => __pbn__Idx != null;
  public void ResetIdx() => __pbn__Idx = null;

  [global::ProtoBuf.ProtoMemberAttribute(17, Name = @"z_offset", IsRequired = false)]
  public double ZOffset
  {
    get { return __pbn__ZOffset ?? default(double); }
    set { __pbn__ZOffset = value; }
  }
  public bool ShouldSerializeZOffset() => __pbn__ZOffset != null;
  public void ResetZOffset() => __pbn__ZOffset = null;

  [global::ProtoBuf.ProtoMemberAttribute(18, Name = @"situation", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(0)]
  public uint Situation
  {
    get { return __pbn__Situation ?? default(uint); }
    set { __pbn__Situation = value; }
  }
  public bool ShouldSerializeSituation() => __pbn__Situation != null;
  public void ResetSituation() => __pbn__Situation = null;

  [global::ProtoBuf.ProtoMemberAttribute(19, Name = @"sit_position", IsRequired = false)]
  public Point3d SitPosition { get; set; }

}
}
