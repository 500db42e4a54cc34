/*
 * Carries one vehicle reading as a protobuf-net message: a header, a yaw rate and a velocity, each
 * paired with its own validity flag, and a timestamp. Every scalar sits in a nullable backing
 * field. A value that was never set therefore reads back as false or 0 and is left out when
 * written, while a value explicitly set to 0 is still written. Undeclared fields are kept in the
 * extension store.
 */
using ProtoBuf;

namespace zalvitix.drivers.galrania
{
    [ProtoContract()]
    public class CanData : IExtensible
    {
        private IExtension __pbn__extensionData;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }


        [ProtoMember(1, Name = @"header")]
        public apollo.common.Header Header { get; set; }
        [ProtoMember(2, IsRequired = false, Name = @"is_yawrate_valid", DataFormat = DataFormat.Default)]
        [System.ComponentModel.DefaultValue(default(bool))]
        public bool IsYawrateValid
        {
            // This flag and Yawrate are set independently, and nothing here ties one to the other.
            // A reading can carry a nonzero yaw rate while this flag reads false.
            get { return __pbn__IsYawrateValid ?? default; }
            set { __pbn__IsYawrateValid = value; }
        }
        public bool ShouldSerializeIsYawrateValid() => __pbn__IsYawrateValid != null;
        public void ResetIsYawrateValid() => __pbn__IsYawrateValid = null;
        private bool? __pbn__IsYawrateValid;
        /// <summary>
        /// Written as a fixed 32-bit float. An unset Yawrate reads 0 but is not written, unlike an
        /// explicit 0.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = @"yawrate", DataFormat = DataFormat.FixedSize)]
        [System.ComponentModel.DefaultValue(0)]
        public float Yawrate
        {
            get { return __pbn__Yawrate ?? default; }
            set { __pbn__Yawrate = value; }
        }
        public bool ShouldSerializeYawrate() => __pbn__Yawrate != null;
        public void ResetYawrate() => __pbn__Yawrate = null;
        private float? __pbn__Yawrate;
        [ProtoMember(4, IsRequired = false, Name = @"is_velocity_valid", DataFormat = DataFormat.Default)]
        [System.ComponentModel.DefaultValue(default(bool))]
        public bool IsVelocityValid
        {
            // Pairs with Velocity the same way IsYawrateValid pairs with Yawrate, and neither
            // value is checked against its flag.
            get { return __pbn__IsVelocityValid ?? default; }
            set { __pbn__IsVelocityValid = value; }
        }
        public bool ShouldSerializeIsVelocityValid() => __pbn__IsVelocityValid != null;
        public void ResetIsVelocityValid() => __pbn__IsVelocityValid = null;
        private bool? __pbn__IsVelocityValid;
        [ProtoMember(5, IsRequired = false, Name = @"velocity", DataFormat = DataFormat.FixedSize)]
        [System.ComponentModel.DefaultValue(0)]
        public float Velocity
        {
            get { return __pbn__Velocity ?? default; }
            set { __pbn__Velocity = value; }
        }
        public bool ShouldSerializeVelocity() => __pbn__Velocity != null;
        public void ResetVelocity() => __pbn__Velocity = null;
        private float? __pbn__Velocity;
        [ProtoMember(6, IsRequired = false, Name = @"timestamp")]
        [System.ComponentModel.DefaultValue(0)]
        public long Timestamp
        {
            // Written as a plain varint, so a negative timestamp takes the full ten bytes on the
            // wire.
            get { return __pbn__Timestamp ?? default; }
            set { __pbn__Timestamp = value; }
        }
        public bool ShouldSerializeTimestamp() => __pbn__Timestamp != null;
        public void ResetTimestamp() => __pbn__Timestamp = null;
        private long? __pbn__Timestamp;
    }
}
