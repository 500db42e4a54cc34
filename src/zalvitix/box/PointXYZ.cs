/*
 * Holds a protobuf-net message with three optional float coordinates under tags 1 to 3, and serves
 * as the element type of WebRegion.Points. Each coordinate is a nullable field that reads NaN
 * while unset and is written only once assigned.
 */
using ProtoBuf;

namespace zalvitix.box
{
    [global::ProtoBuf.ProtoContract()]
    public class PointXYZ : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;

        [global::System.ComponentModel.DefaultValue(float.NaN)]
        [global::ProtoBuf.ProtoMember(1, Name = @"x", IsRequired = false)]
        public float X
        {
            // Reading does not reveal whether X was set: both unset and an explicit NaN return
            // NaN, and only ShouldSerializeX separates them.
            get { return __pbn__X ?? float.NaN; }
            set { __pbn__X = value; }
        }

        public bool ShouldSerializeX() => __pbn__X != null;

        public void ResetX() => __pbn__X = null;

        /// <summary>
        /// Null marks X as absent.
        /// </summary>
        private float? __pbn__X;

        [global::System.ComponentModel.DefaultValue(float.NaN)]
        [global::ProtoBuf.ProtoMember(2, Name = @"y", IsRequired = false)]
        public float Y
        {
            get { return __pbn__Y ?? float.NaN; }
            set { __pbn__Y = value; }
        }

        public bool ShouldSerializeY() => __pbn__Y != null;

        public void ResetY() => __pbn__Y = null;

        private float? __pbn__Y;

        [global::System.ComponentModel.DefaultValue(float.NaN)]
        [global::ProtoBuf.ProtoMember(3, Name = @"z", IsRequired = false)]
        public float Z
        {
            get { return __pbn__Z ?? float.NaN; }
            set { __pbn__Z = value; }
        }

        public bool ShouldSerializeZ() => __pbn__Z != null;

        public void ResetZ() => __pbn__Z = null;

        private float? __pbn__Z;

        /// <summary>
        /// Fields with unknown tags are kept here so that a rewrite does not drop them.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }
}
