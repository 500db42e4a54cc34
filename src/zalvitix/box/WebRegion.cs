/*
 * Holds a protobuf-net message for one region: a byte-array name, two unsigned integers, a string
 * and a bool as optional fields, plus repeated PointXYZ and Attribute lists. Each optional field
 * is written only when its backing field is non-null. The lists are always present and are written
 * only when they hold items.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace zalvitix.box
{
    [global::ProtoBuf.ProtoContract()]
    public class WebRegion : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;

        /// <summary>
        /// Points and Attributes are get-only lists created empty, so callers fill them by adding
        /// items rather than by assigning a new list.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, Name = @"points")]
        public List<PointXYZ> Points { get; } = new List<PointXYZ>();

        [global::ProtoBuf.ProtoMember(5, Name = @"attributes")]
        public List<Attribute> Attributes { get; } = new List<Attribute>();

        [global::ProtoBuf.ProtoMember(1, Name = @"name", IsRequired = false)]
        public byte[] Name
        {
            get { return __pbn__Name; }
            set { __pbn__Name = value; }
        }

        public bool ShouldSerializeName() => __pbn__Name != null;

        public void ResetName() => __pbn__Name = null;

        private byte[] __pbn__Name;

        [global::ProtoBuf.ProtoMember(2, Name = @"type", IsRequired = false)]
        public uint Type
        {
            // An unset Type and a Type set to 0 both read 0. ShouldSerializeType tells them apart.
            get { return __pbn__Type ?? default(uint); }
            set { __pbn__Type = value; }
        }

        public bool ShouldSerializeType() => __pbn__Type != null;

        public void ResetType() => __pbn__Type = null;

        private uint? __pbn__Type;

        [global::ProtoBuf.ProtoMember(3, Name = @"index", IsRequired = false)]
        public uint Index
        {
            // Index reads 0 when unset, and it is written whenever it has been assigned, even with
            // 0.
            get { return __pbn__Index ?? default(uint); }
            set { __pbn__Index = value; }
        }

        public bool ShouldSerializeIndex() => __pbn__Index != null;

        public void ResetIndex() => __pbn__Index = null;

        private uint? __pbn__Index;

        [global::System.ComponentModel.DefaultValue("")]
        [global::ProtoBuf.ProtoMember(6, Name = @"opt", IsRequired = false)]
        public string Opt
        {
            // An unset Opt reads as an empty string, matching its declared default. Setting Opt to
            // "" still makes it present, so it is written.
            get { return __pbn__Opt ?? ""; }
            set { __pbn__Opt = value; }
        }

        public bool ShouldSerializeOpt() => __pbn__Opt != null;

        public void ResetOpt() => __pbn__Opt = null;

        private string __pbn__Opt;

        [global::System.ComponentModel.DefaultValue(default(bool))]
        [global::ProtoBuf.ProtoMember(7, Name = @"curb_flag", IsRequired = false)]
        public bool CurbFlag
        {
            // An unset CurbFlag reads false. Setting it to false still marks it present.
            get { return __pbn__CurbFlag ?? default(bool); }
            set { __pbn__CurbFlag = value; }
        }

        public bool ShouldSerializeCurbFlag() => __pbn__CurbFlag != null;

        public void ResetCurbFlag() => __pbn__CurbFlag = null;

        /// <summary>
        /// Null means CurbFlag was never set or was reset.
        /// </summary>
        private bool? __pbn__CurbFlag;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }
}
