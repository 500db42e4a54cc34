/*
 * Holds one protobuf-net message with two optional raw byte fields, key (tag 1) and value (tag 2).
 * A null field is absent and is not written. protobuf-net calls ShouldSerializeKey and
 * ShouldSerializeValue to decide whether to write each field.
 */
using ProtoBuf;
using System;

namespace zalvitix.box
{
    [global::ProtoBuf.ProtoContract()]
    public class Attribute : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Stores fields with unknown tags so that they survive a read-and-write round trip.
        /// </summary>
        private global::ProtoBuf.IExtension __pbn__extensionData;

        [global::ProtoBuf.ProtoMember(1, Name = @"key", IsRequired = false)]
        public byte[] Key
        {
            get { return __pbn__Key; }
            set { __pbn__Key = value; }
        }

        /// <summary>
        /// Only null counts as absent. An empty array is non-null, so it is still written.
        /// </summary>
        public bool ShouldSerializeKey() => __pbn__Key != null;

        public void ResetKey() => __pbn__Key = null;

        private byte[] __pbn__Key;

        [global::ProtoBuf.ProtoMember(2, Name = @"value", IsRequired = false)]
        public byte[] Value
        {
            get { return __pbn__Value; }
            set { __pbn__Value = value; }
        }

        public bool ShouldSerializeValue() => __pbn__Value != null;

        /// <summary>
        /// After a reset, Value returns null and the field is left out of the output.
        /// </summary>
        public void ResetValue() => __pbn__Value = null;

        private byte[] __pbn__Value;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }
}
