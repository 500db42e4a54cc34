/*
 * Holds one protobuf message of four optional fields, a node name and three unsigned 64-bit times,
 * serialized by protobuf-net. Each field keeps a nullable backing value, so "never set" differs
 * from "set to the default".
 */
using UnityEngine;
using ProtoBuf;

namespace Draverix
{
    [ProtoBuf.ProtoContractAttribute(Name = "consumer_time")]
    public class ConsumerTime : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Storage for fields not declared here, such as unknown tags met while reading, so they
        /// stay available through the extension API.
        /// </summary>
        private global::ProtoBuf.IExtension __pbn__extensionData;
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"node_name")]
        [global::System.ComponentModel.DefaultValueAttribute("")]
        public string NodeName
        {
            // An unset name reads as "", so use ShouldSerializeNodeName to tell unset from an
            // explicit empty string.
            get { return __pbn__NodeName ?? ""; }
            set { __pbn__NodeName = value; }
        }

        /// <summary>
        /// protobuf-net calls ShouldSerialize methods to decide whether to write a field, and Reset
        /// methods clear the field so it is left out.
        /// </summary>
        public bool ShouldSerializeNodeName() { return __pbn__NodeName != null; }
        public void ResetNodeName() { __pbn__NodeName = null; }
        private string __pbn__NodeName;

        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"node_start_time")]
        public ulong NodeStartTime
        {
            // Unset reads as 0, but assigning 0 still marks the field set, so it gets written.
            get { return __pbn__NodeStartTime ?? 0UL; }
            set { __pbn__NodeStartTime = value; }
        }

        public bool ShouldSerializeNodeStartTime() { return __pbn__NodeStartTime != null; }
        public void ResetNodeStartTime() { __pbn__NodeStartTime = null; }
        private ulong? __pbn__NodeStartTime;

        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"node_end_time")]
        public ulong NodeEndTime
        {
            get { return __pbn__NodeEndTime ?? 0UL; }
            set { __pbn__NodeEndTime = value; }
        }

        public bool ShouldSerializeNodeEndTime() { return __pbn__NodeEndTime != null; }
        public void ResetNodeEndTime() { __pbn__NodeEndTime = null; }
        private ulong? __pbn__NodeEndTime;

        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"node_consume_time")]
        public ulong NodeConsumeTime
        {
            get { return __pbn__NodeConsumeTime ?? 0UL; }
            set { __pbn__NodeConsumeTime = value; }
        }

        public bool ShouldSerializeNodeConsumeTime() { return __pbn__NodeConsumeTime != null; }
        public void ResetNodeConsumeTime() { __pbn__NodeConsumeTime = null; }
        private ulong? __pbn__NodeConsumeTime;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            // Passes the field by reference so the helper can create the extension store only when
            // createIfMissing asks for it.
            return global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
        }
    }
}
