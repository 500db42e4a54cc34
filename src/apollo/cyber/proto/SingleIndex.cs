/*
 * Describes one index entry as a protobuf-net message: a section type, a position, and at most one
 * of three cache messages held in a single shared slot. Type and Position keep nullable backing
 * values, so a field that was never set differs from one set to zero. The ShouldSerialize methods
 * let the serializer write only the fields that were set.
 */
using ProtoBuf;

namespace apollo.cyber.proto
{
    [ProtoContract()]
    public class SingleIndex : IExtensible
    {
        private IExtension __pbn__extensionData;

        /// <summary>
        /// Keeps fields this contract does not declare, so they survive a read-then-write round
        /// trip.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }


        [ProtoMember(1, IsRequired = false, Name = @"type", DataFormat = DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(apollo.cyber.proto.SectionType.SectionHeader)]
        public apollo.cyber.proto.SectionType Type
        {
            // When unset, this returns the enum's zero value. ResetType restores the unset state,
            // after which ShouldSerializeType is false and the field is not written.
            get { return __pbn__Type ?? default; }
            set { __pbn__Type = value; }
        }
        public bool ShouldSerializeType() => __pbn__Type != null;
        public void ResetType() => __pbn__Type = null;
        private apollo.cyber.proto.SectionType? __pbn__Type;
        [ProtoMember(2, IsRequired = false, Name = @"position", DataFormat = DataFormat.TwosComplement)]
        public ulong Position
        {
            get { return __pbn__Position ?? default; }
            set { __pbn__Position = value; }
        }
        public bool ShouldSerializePosition() => __pbn__Position != null;
        public void ResetPosition() => __pbn__Position = null;
        private ulong? __pbn__Position;

        /// <summary>
        /// Fields 101 to 103 share this one slot, and assigning any of the three cache properties
        /// replaces whatever the slot held. For example, setting ChannelCache and then
        /// ChunkBodyCache leaves ChannelCache reading null.
        /// </summary>
        private ProtoBuf.DiscriminatedUnionObject __pbn__cache;
        [ProtoMember(101, Name = @"channel_cache")]
        public apollo.cyber.proto.ChannelCache ChannelCache
        {
            get { return __pbn__cache.Is(101) ? (apollo.cyber.proto.ChannelCache)__pbn__cache.Object : null; }
            set { __pbn__cache = new DiscriminatedUnionObject(101, value); }
        }
        public bool ShouldSerializeChannelCache() => __pbn__cache.Is(101);
        /// <summary>
        /// Clears the slot only when field 101 is the one it currently holds. A slot holding 102 or
        /// 103 is left unchanged.
        /// </summary>
        public void ResetChannelCache() => DiscriminatedUnionObject.Reset(ref __pbn__cache, 101);

        [ProtoMember(102, Name = @"chunk_header_cache")]
        public apollo.cyber.proto.ChunkHeaderCache ChunkHeaderCache
        {
            get { return __pbn__cache.Is(102) ? (apollo.cyber.proto.ChunkHeaderCache)__pbn__cache.Object : null; }
            set { __pbn__cache = new DiscriminatedUnionObject(102, value); }
        }
        public bool ShouldSerializeChunkHeaderCache() => __pbn__cache.Is(102);
        public void ResetChunkHeaderCache() => DiscriminatedUnionObject.Reset(ref __pbn__cache, 102);

        [ProtoMember(103, Name = @"chunk_body_cache")]
        public apollo.cyber.proto.ChunkBodyCache ChunkBodyCache
        {
            get { return __pbn__cache.Is(103) ? (apollo.cyber.proto.ChunkBodyCache)__pbn__cache.Object : null; }
            set { __pbn__cache = new DiscriminatedUnionObject(103, value); }
        }
        public bool ShouldSerializeChunkBodyCache() => __pbn__cache.Is(103);
        public void ResetChunkBodyCache() => DiscriminatedUnionObject.Reset(ref __pbn__cache, 103);
    }
}
