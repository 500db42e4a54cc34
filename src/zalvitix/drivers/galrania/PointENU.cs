/*
 * Stores a position as three doubles in a protobuf-net message. Each coordinate sits in a nullable
 * field, so an unset coordinate is left out when written.
 */
using ProtoBuf;

namespace zalvitix.drivers.galrania
{
    [ProtoContract()]
    public class PointENU : IExtensible
    {
        private IExtension __pbn__extensionData;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }

        [ProtoMember(1, IsRequired = false, Name = @"x")]
        [System.ComponentModel.DefaultValue(double.NaN)]
        public double X
        {
            // Unset X and Y read NaN while an unset Z reads 0, so a point with only Z = 1.5 set
            // reads (NaN, NaN, 1.5). NaN never equals itself, so test with double.IsNaN or
            // ShouldSerializeX instead.
            get { return __pbn__X ?? double.NaN; }
            set { __pbn__X = value; }
        }
        public bool ShouldSerializeX() => __pbn__X != null;
        public void ResetX() => __pbn__X = null;
        private double? __pbn__X;
        [ProtoMember(2, IsRequired = false, Name = @"y")]
        [System.ComponentModel.DefaultValue(double.NaN)]
        public double Y
        {
            get { return __pbn__Y ?? double.NaN; }
            set { __pbn__Y = value; }
        }
        public bool ShouldSerializeY() => __pbn__Y != null;
        public void ResetY() => __pbn__Y = null;
        private double? __pbn__Y;
        [ProtoMember(3, IsRequired = false, Name = @"z")]
        [System.ComponentModel.DefaultValue(0)]
        public double Z
        {
            get { return __pbn__Z ?? default; }
            set { __pbn__Z = value; }
        }
        public bool ShouldSerializeZ() => __pbn__Z != null;
        public void ResetZ() => __pbn__Z = null;
        private double? __pbn__Z;
    }
}
