/*
 * Holds a protobuf-net message made of an optional byte field under tag 1, a repeated WebFilter
 * list under tag 2 and an optional byte field under tag 3. The tag numbers, not the declaration
 * order, set the field numbers on the wire.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace zalvitix.box
{
    [global::ProtoBuf.ProtoContract()]
    public class WebFiltersJsonStr : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;

        /// <summary>
        /// The list is get-only and starts empty, so it is never null. An empty list writes
        /// nothing, and entries read from the wire are added to this list.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, Name = @"filters")]
        public List<WebFilter> Filters { get; } = new List<WebFilter>();

        [global::ProtoBuf.ProtoMember(1, Name = @"json_str", IsRequired = false)]
        public byte[] JsonStr
        {
            get { return __pbn__JsonStr; }
            set { __pbn__JsonStr = value; }
        }

        /// <summary>
        /// A null JsonStr is left out of the output, while an empty array is still written.
        /// </summary>
        public bool ShouldSerializeJsonStr() => __pbn__JsonStr != null;

        public void ResetJsonStr() => __pbn__JsonStr = null;

        private byte[] __pbn__JsonStr;

        /// <summary>
        /// Result follows the same presence rule, with null meaning absent.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, Name = @"result", IsRequired = false)]
        public byte[] Result
        {
            get { return __pbn__Result; }
            set { __pbn__Result = value; }
        }

        public bool ShouldSerializeResult() => __pbn__Result != null;

        public void ResetResult() => __pbn__Result = null;

        private byte[] __pbn__Result;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }
}
