/*
 * Holds a protobuf-net message made of an optional byte field under tag 1, a repeated WebRegion
 * list under tag 2 and an optional byte field under tag 3. Only non-null byte fields and non-empty
 * lists are written.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace zalvitix.box
{
    [global::ProtoBuf.ProtoContract()]
    public class WebRegionsJsonStr : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;

        /// <summary>
        /// The list starts empty and cannot be replaced, only filled. Deserialization adds each
        /// region read to it.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, Name = @"regions")]
        public List<WebRegion> Regions { get; } = new List<WebRegion>();

        [global::ProtoBuf.ProtoMember(1, Name = @"json_str", IsRequired = false)]
        public byte[] JsonStr
        {
            get { return __pbn__JsonStr; }
            set { __pbn__JsonStr = value; }
        }

        /// <summary>
        /// JsonStr counts as present whenever it is non-null, including an empty array.
        /// </summary>
        public bool ShouldSerializeJsonStr() => __pbn__JsonStr != null;

        public void ResetJsonStr() => __pbn__JsonStr = null;

        private byte[] __pbn__JsonStr;

        /// <summary>
        /// Result is absent while null and is left out of the output.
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
