/*
 * Holds a protobuf-net message of eight optional fields under tags 1 to 8: five unsigned integers
 * and three raw byte arrays. Each field keeps its own presence through a nullable or reference
 * backing field. Only present fields are serialized, and reading an absent field gives 0 or null.
 * Presence and value are separate: a field explicitly set to 0 is written, while an unset one is
 * not.
 */
using ProtoBuf;

namespace zalvitix.box
{
    [global::ProtoBuf.ProtoContract()]
    public class WebFilter : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Fields with unknown tags are stored here so they survive a round trip.
        /// </summary>
        private global::ProtoBuf.IExtension __pbn__extensionData;

        [global::ProtoBuf.ProtoMember(1, Name = @"l_con", IsRequired = false)]
        public uint LCon
        {
            // An unset LCon reads 0, just as an LCon set to 0 does. ShouldSerializeLCon is the
            // only way to tell them apart.
            get { return __pbn__LCon ?? default(uint); }
            set { __pbn__LCon = value; }
        }

        public bool ShouldSerializeLCon() => __pbn__LCon != null;

        /// <summary>
        /// After a reset, LCon reads 0 again and is left out of the output.
        /// </summary>
        public void ResetLCon() => __pbn__LCon = null;

        private uint? __pbn__LCon;

        [global::ProtoBuf.ProtoMember(2, Name = @"w_con", IsRequired = false)]
        public uint WCon
        {
            get { return __pbn__WCon ?? default(uint); }
            set { __pbn__WCon = value; }
        }

        public bool ShouldSerializeWCon() => __pbn__WCon != null;

        public void ResetWCon() => __pbn__WCon = null;

        private uint? __pbn__WCon;

        [global::ProtoBuf.ProtoMember(3, Name = @"h_con", IsRequired = false)]
        public uint HCon
        {
            get { return __pbn__HCon ?? default(uint); }
            set { __pbn__HCon = value; }
        }

        public bool ShouldSerializeHCon() => __pbn__HCon != null;

        public void ResetHCon() => __pbn__HCon = null;

        private uint? __pbn__HCon;

        /// <summary>
        /// Leng, Width and High are carried as raw bytes with no decoding here. A null array is
        /// absent, and an empty array is still written.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, Name = @"leng", IsRequired = false)]
        public byte[] Leng
        {
            get { return __pbn__Leng; }
            set { __pbn__Leng = value; }
        }

        public bool ShouldSerializeLeng() => __pbn__Leng != null;

        public void ResetLeng() => __pbn__Leng = null;

        private byte[] __pbn__Leng;

        [global::ProtoBuf.ProtoMember(5, Name = @"width", IsRequired = false)]
        public byte[] Width
        {
            get { return __pbn__Width; }
            set { __pbn__Width = value; }
        }

        public bool ShouldSerializeWidth() => __pbn__Width != null;

        public void ResetWidth() => __pbn__Width = null;

        private byte[] __pbn__Width;

        [global::ProtoBuf.ProtoMember(6, Name = @"high", IsRequired = false)]
        public byte[] High
        {
            get { return __pbn__High; }
            set { __pbn__High = value; }
        }

        public bool ShouldSerializeHigh() => __pbn__High != null;

        public void ResetHigh() => __pbn__High = null;

        private byte[] __pbn__High;

        /// <summary>
        /// AllFilter follows the same rule: it reads 0 when unset and is written only once
        /// assigned.
        /// </summary>
        [global::ProtoBuf.ProtoMember(7, Name = @"all_filter", IsRequired = false)]
        public uint AllFilter
        {
            get { return __pbn__AllFilter ?? default(uint); }
            set { __pbn__AllFilter = value; }
        }

        public bool ShouldSerializeAllFilter() => __pbn__AllFilter != null;

        public void ResetAllFilter() => __pbn__AllFilter = null;

        private uint? __pbn__AllFilter;

        /// <summary>
        /// BoxType is written only once assigned, even when the assigned value is 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, Name = @"box_type", IsRequired = false)]
        public uint BoxType
        {
            get { return __pbn__BoxType ?? default(uint); }
            set { __pbn__BoxType = value; }
        }

        public bool ShouldSerializeBoxType() => __pbn__BoxType != null;

        public void ResetBoxType() => __pbn__BoxType = null;

        private uint? __pbn__BoxType;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }
}
