/*
 * Holds an orientation as four doubles in a protobuf-net message. Each component is kept in a
 * nullable field, so only components that were set get written.
 */
using ProtoBuf;

namespace zalvitix.drivers.galrania
{
    [ProtoContract()]
    public class Quaternion : IExtensible
    {
        private IExtension __pbn__extensionData;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }


        [ProtoMember(1, IsRequired = false, Name = @"qx")]
        [System.ComponentModel.DefaultValue(double.NaN)]
        public double Qx
        {
            // An unset component reads NaN, not 0, so a fresh Quaternion reads (NaN, NaN, NaN,
            // NaN) and any arithmetic on it yields NaN until all four are set. Equality checks
            // against NaN always fail, so use double.IsNaN or ShouldSerializeQx to detect a
            // missing value.
            get { return __pbn__Qx ?? double.NaN; }
            set { __pbn__Qx = value; }
        }
        public bool ShouldSerializeQx() => __pbn__Qx != null;
        /// <summary>
        /// Returns Qx to unset, after which it reads NaN again and is left out when written.
        /// </summary>
        public void ResetQx() => __pbn__Qx = null;
        private double? __pbn__Qx;
        [ProtoMember(2, IsRequired = false, Name = @"qy")]
        [System.ComponentModel.DefaultValue(double.NaN)]
        public double Qy
        {
            get { return __pbn__Qy ?? double.NaN; }
            set { __pbn__Qy = value; }
        }
        public bool ShouldSerializeQy() => __pbn__Qy != null;
        public void ResetQy() => __pbn__Qy = null;
        private double? __pbn__Qy;
        [ProtoMember(3, IsRequired = false, Name = @"qz")]
        [System.ComponentModel.DefaultValue(double.NaN)]
        public double Qz
        {
            get { return __pbn__Qz ?? double.NaN; }
            set { __pbn__Qz = value; }
        }
        public bool ShouldSerializeQz() => __pbn__Qz != null;
        public void ResetQz() => __pbn__Qz = null;
        private double? __pbn__Qz;
        [ProtoMember(4, IsRequired = false, Name = @"qw")]
        [System.ComponentModel.DefaultValue(double.NaN)]
        public double Qw
        {
            get { return __pbn__Qw ?? double.NaN; }
            set { __pbn__Qw = value; }
        }
        public bool ShouldSerializeQw() => __pbn__Qw != null;
        public void ResetQw() => __pbn__Qw = null;
        private double? __pbn__Qw;
    }
}
