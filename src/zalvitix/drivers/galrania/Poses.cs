/*
 * Wraps a list of Pose messages as field 1. The list starts empty, is never null, and is filled by
 * adding entries.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace zalvitix.drivers.galrania
{
    [ProtoContract()]
    public class Poses : IExtensible
    {
        private IExtension __pbn__extensionData;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }


        [ProtoMember(1)]
        public List<Pose> pose { get; } = new List<Pose>();
    }
}
