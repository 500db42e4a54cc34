/*
 * Groups a header, a PointENU position and a Quaternion orientation into one protobuf-net message.
 * All three are references and stay null when absent from the input.
 */
using ProtoBuf;

namespace zalvitix.drivers.galrania
{
    [ProtoContract()]
    public class Pose : IExtensible
    {
        private IExtension __pbn__extensionData;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }


        [ProtoMember(1, Name = @"header")]
        public apollo.common.Header Header { get; set; }
        [ProtoMember(2, Name = @"position")]
        public PointENU Position { get; set; }
        [ProtoMember(3, Name = @"orientation")]
        public Quaternion Orientation { get; set; }
    }
}
