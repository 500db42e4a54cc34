/*
 * Holds a protobuf-net message with three optional double coordinates under tags 1 to 3. Each
 * coordinate sits in a nullable field whose null state means absent. Reading an absent coordinate
 * gives NaN.
 */
using ProtoBuf;

namespace zalvitix.box
{
    [global::ProtoBuf.ProtoContract()]
    public class Point3d : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;

        [global::System.ComponentModel.DefaultValue(double.NaN)]
        [global::ProtoBuf.ProtoMember(1, Name = @"x", IsRequired = false)]
        public double X
        {
            // An unset X and an X explicitly set to NaN read the same here. Only ShouldSerializeX
            // can tell the two apart.
            get { return __pbn__X ?? double.NaN; }
            set { __pbn__X = value; }
        }

        /// <summary>
        /// Once X has been assigned any value, including NaN, it is written.
        /// </summary>
        public bool ShouldSerializeX() => __pbn__X != null;

        public void ResetX() => __pbn__X = null;

        /// <summary>
        /// Null means X was never set or was reset.
        /// </summary>
        private double? __pbn__X;

        [global::System.ComponentModel.DefaultValue(double.NaN)]
        [global::ProtoBuf.ProtoMember(2, Name = @"y", IsRequired = false)]
        public double Y
        {
            get { return __pbn__Y ?? double.NaN; }
            set { __pbn__Y = value; }
        }

        public bool ShouldSerializeY() => __pbn__Y != null;

        public void ResetY() => __pbn__Y = null;

        private double? __pbn__Y;

        [global::System.ComponentModel.DefaultValue(double.NaN)]
        [global::ProtoBuf.ProtoMember(3, Name = @"z", IsRequired = false)]
        public double Z
        {
            get { return __pbn__Z ?? double.NaN; }
            set { __pbn__Z = value; }
        }

        public bool ShouldSerializeZ() => __pbn__Z != null;

        public void ResetZ() => __pbn__Z = null;

        private double? __pbn__Z;

        /// <summary>
        /// The extension object holds fields with tags other than 1 to 3, so they are kept when the
        /// message is rewritten.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }
}
