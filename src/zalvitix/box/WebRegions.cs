/*
 * Holds a protobuf-net message made of one repeated WebRegion list under tag 1, plus storage for
 * fields with unknown tags.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace zalvitix.box
{
    [global::ProtoBuf.ProtoContract()]
    public class WebRegions : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;

        /// <summary>
        /// The list is get-only and starts empty. Regions read from the wire are added to it.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, Name = @"regions")]
        public List<WebRegion> Regions { get; } = new List<WebRegion>();

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }
}
