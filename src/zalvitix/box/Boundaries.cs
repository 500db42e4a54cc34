/*
 * Defines a protobuf-net message that holds a list of Boundary entries, an optional Lane, a header
 * and some scalar metadata. Each optional scalar keeps its value in a nullable backing field, so
 * the message can tell an unset field from one set to zero. The public getter hides that
 * difference by returning the type's default, ShouldSerialize* exposes it, and Reset* clears it.
 * Fields read from the wire that this class does not declare are kept in the extension slot.
 */
using System.ComponentModel;
using ProtoBuf;
using System.Collections.Generic;
namespace zalvitix.box
{
[global::ProtoBuf.ProtoContractAttribute()]
public partial class Boundaries : global::ProtoBuf.IExtensible
{
  /// <summary>
  /// Holds fields that protobuf-net read but this class does not declare; it is created only when
  /// GetExtensionObject is called with createIfMissing true.
  /// </summary>
  private global::ProtoBuf.IExtension __pbn__extensionData;
  private ulong? __pbn__Timestamp;
  private string __pbn__FrameId;
  private ulong? __pbn__SourceId;
  private ulong? __pbn__Idx;
  private float? __pbn__MaxDist;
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
  /// <summary>
  /// Assigning 0 still counts as set: after Timestamp = 0 this returns true, and only
  /// ResetTimestamp makes it false again.
  /// </summary>
  public bool ShouldSerializeTimestamp() => __pbn__Timestamp != null;
  public void ResetTimestamp() => __pbn__Timestamp = null;

  [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"boundary")]
  public List<Boundary> boundary { get; } = new List<Boundary>();

  [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"frame_id", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue("")]
  public string FrameId
  {
    // Returns "" when unset; assigning null stores null and makes the field unset again.
    get { return __pbn__FrameId ?? ""; }
    set { __pbn__FrameId = value; }
  }
  public bool ShouldSerializeFrameId() => __pbn__FrameId != null;
  public void ResetFrameId() => __pbn__FrameId = null;

  [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"source_id", IsRequired = false)]
  public ulong SourceId
  {
    get { return __pbn__SourceId ?? default(ulong); }
    set { __pbn__SourceId = value; }
  }
  public bool ShouldSerializeSourceId() => __pbn__SourceId != null;
  public void ResetSourceId() => __pbn__SourceId = null;

  [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"idx", IsRequired = false)]
  public ulong Idx
  {
    get { return __pbn__Idx ?? default(ulong); }
    set { __pbn__Idx = value; }
  }
  public bool ShouldSerializeIdx() => __pbn__Idx != null;
  public void ResetIdx() => __pbn__Idx = null;

  [global::ProtoBuf.ProtoMemberAttribute(7, Name = @"lane", IsRequired = false)]
  public Lane Lane { get; set; }

  [global::ProtoBuf.ProtoMemberAttribute(8, Name = @"max_dist", IsRequired = false)]
  public float MaxDist
  {
    get { return __pbn__MaxDist ?? default(float); }
    set { __pbn__MaxDist = value; }
  }
  public bool ShouldSerializeMaxDist() => __pbn__MaxDist != null;
  public void ResetMaxDist() => __pbn__MaxDist = null;
}
}
