namespace apollo.cyber.proto
{
    /// <summary>
    /// Kind of a section in a record file, as written in each section's 16-byte prefix.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public enum SectionType
    {
        [global::ProtoBuf.ProtoEnum(Name = @"SECTION_HEADER")]
        SectionHeader = 0,
        [global::ProtoBuf.ProtoEnum(Name = @"SECTION_CHUNK_HEADER")]
        SectionChunkHeader = 1,
        [global::ProtoBuf.ProtoEnum(Name = @"SECTION_CHUNK_BODY")]
        SectionChunkBody = 2,
        [global::ProtoBuf.ProtoEnum(Name = @"SECTION_INDEX")]
        SectionIndex = 3,
        [global::ProtoBuf.ProtoEnum(Name = @"SECTION_CHANNEL")]
        SectionChannel = 4,
    }

    /// <summary>
    /// Compression of a record file's chunks.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public enum CompressType
    {
        [global::ProtoBuf.ProtoEnum(Name = @"COMPRESS_NONE")]
        CompressNone = 0,
        [global::ProtoBuf.ProtoEnum(Name = @"COMPRESS_BZ2")]
        CompressBz2 = 1,
        [global::ProtoBuf.ProtoEnum(Name = @"COMPRESS_LZ4")]
        CompressLz4 = 2,
    }
}
