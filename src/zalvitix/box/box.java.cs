/*
 * Defines two protobuf-net message types whose optional fields each remember whether a value was
 * ever set. Each field keeps a nullable backing value: the getter reads null as zero, the
 * ShouldSerialize method tells protobuf-net to write the field only when it holds a value, and the
 * Reset method returns it to unset. Unknown fields met while reading are kept in the extension
 * object, so they are written back out.
 */
using System;

namespace zalvitix
{
namespace box
{
  /// <summary>
  /// Carries one unsigned and two signed integer fields under wire numbers 1 to 3.
  /// </summary>
  [ProtoBuf.ProtoContract()]
  public class RegionAttribute : ProtoBuf.IExtensible
    {
    /// <summary>
    /// Stays null until protobuf-net asks for it with createIfMissing true, such as when reading a
    /// field this type does not declare.
    /// </summary>
    private ProtoBuf.IExtension __pbn__extensionData;
    ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    [ProtoBuf.ProtoMember(1, Name = @"attribute")]
    public uint Attribute
    {
      // An unset field reads as 0, the same as one set to 0; only ShouldSerializeAttribute tells
      // the two apart.
      get {return __pbn__Attribute ?? default(uint);}
      set {__pbn__Attribute = value;}
    }
    /// <summary>
    /// protobuf-net finds this method by name, so setting Attribute to 0 still puts it on the wire,
    /// while a never-set field is left out.
    /// </summary>
    public bool ShouldSerializeAttribute() => __pbn__Attribute != null;
    public void ResetAttribute() => __pbn__Attribute = null;

    private uint? __pbn__Attribute;
    [ProtoBuf.ProtoMember(2, Name = @"value")]
    public int Value
    {
      get {return __pbn__Value ?? default(int);}
      set {__pbn__Value = value;}
    }
    public bool ShouldSerializeValue() => __pbn__Value != null;
    public void ResetValue() => __pbn__Value = null;

    private int? __pbn__Value;
    [ProtoBuf.ProtoMember(3, Name = @"iou")]
    public int Iou
    {
      get {return __pbn__Iou ?? default(int);}
      set {__pbn__Iou = value;}
    }
    public bool ShouldSerializeIou() => __pbn__Iou != null;
    public void ResetIou() => __pbn__Iou = null;

    private int? __pbn__Iou;
    }
  /// <summary>
  /// Carries six float fields under wire numbers 1 to 6, each handled like the fields above.
  /// </summary>
  [ProtoBuf.ProtoContract()]
  public class Cov : ProtoBuf.IExtensible
    {
    private ProtoBuf.IExtension __pbn__extensionData;
    ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    [ProtoBuf.ProtoMember(1, Name = @"cov_0")]
    public float Cov0
    {
      get {return __pbn__Cov0 ?? default(float);}
      set {__pbn__Cov0 = value;}
    }
    public bool ShouldSerializeCov0() => __pbn__Cov0 != null;
    public void ResetCov0() => __pbn__Cov0 = null;

    private float? __pbn__Cov0;
    [ProtoBuf.ProtoMember(2, Name = @"cov_1")]
    public float Cov1
    {
      get {return __pbn__Cov1 ?? default(float);}
      set {__pbn__Cov1 = value;}
    }
    public bool ShouldSerializeCov1() => __pbn__Cov1 != null;
    public void ResetCov1() => __pbn__Cov1 = null;

    private float? __pbn__Cov1;
    [ProtoBuf.ProtoMember(3, Name = @"cov_2")]
    public float Cov2
    {
      get {return __pbn__Cov2 ?? default(float);}
      set {__pbn__Cov2 = value;}
    }
    public bool ShouldSerializeCov2() => __pbn__Cov2 != null;
    public void ResetCov2() => __pbn__Cov2 = null;

    private float? __pbn__Cov2;
    [ProtoBuf.ProtoMember(4, Name = @"cov_3")]
    public float Cov3
    {
      get {return __pbn__Cov3 ?? default(float);}
      set {__pbn__Cov3 = value;}
    }
    public bool ShouldSerializeCov3() => __pbn__Cov3 != null;
    public void ResetCov3() => __pbn__Cov3 = null;

    private float? __pbn__Cov3;
    [ProtoBuf.ProtoMember(5, Name = @"cov_4")]
    public float Cov4
    {
      get {return __pbn__Cov4 ?? default(float);}
      set {__pbn__Cov4 = value;}
    }
    public bool ShouldSerializeCov4() => __pbn__Cov4 != null;
    public void ResetCov4() => __pbn__Cov4 = null;

    private float? __pbn__Cov4;
    [ProtoBuf.ProtoMember(6, Name = @"cov_5")]
    public float Cov5
    {
      get {return __pbn__Cov5 ?? default(float);}
      set {__pbn__Cov5 = value;}
    }
    public bool ShouldSerializeCov5() => __pbn__Cov5 != null;
    /// <summary>
    /// After a reset, Cov5 reads as 0 and is left out of the next serialization.
    /// </summary>
    public void ResetCov5() => __pbn__Cov5 = null;

    private float? __pbn__Cov5;
    }
}
}
