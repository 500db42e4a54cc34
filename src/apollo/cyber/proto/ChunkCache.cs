/*
 * Declares protobuf-net contracts for a Header with version, compression, interval, position,
 * count and size fields, for Channel descriptions, for ChunkHeader and ChunkBody records (the body
 * carries SingleMessage entries), for an Index list, and for cache variants of the channel and
 * chunk records. Header alone offers a ParseFrom that turns bytes into an object; the caller reads
 * or writes the other types through the ProtoBuf serializer directly. Every scalar field uses the
 * nullable-backing pattern: the getter substitutes a default, ShouldSerialize reports whether the
 * field was assigned, and Reset clears it. Repeated fields are getter-only lists that
 * deserialization appends to.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace apollo.cyber.proto
{

    /// <summary>
    /// ChunkHeaderCache holds the same four fields as ChunkHeader but numbers three of them
    /// differently. Here message_number is tag 1 and begin_time and end_time are tags 2 and 3,
    /// while ChunkHeader puts message_number at tag 3; only raw_size shares tag 4, so bytes written
    /// from one type must not be read as the other.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class ChunkHeaderCache : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Unset reads as 0 and isn't written, but an explicit 0 is written. Because
        /// deserialization assigns through the setter, ShouldSerializeMessageNumber after parsing
        /// tells an explicit 0 apart from an absent field.
        /// </summary>
        private ulong? __pbn__MessageNumber;
        [global::ProtoBuf.ProtoMember(1, Name = @"message_number")]
        public ulong MessageNumber
        {
            get { return __pbn__MessageNumber ?? default(ulong); }
            set { __pbn__MessageNumber = value; }
        }
        public bool ShouldSerializeMessageNumber() => __pbn__MessageNumber != null;
        public void ResetMessageNumber() => __pbn__MessageNumber = null;

        private ulong? __pbn__BeginTime;
        [global::ProtoBuf.ProtoMember(2, Name = @"begin_time")]
        public ulong BeginTime
        {
            get { return __pbn__BeginTime ?? default(ulong); }
            set { __pbn__BeginTime = value; }
        }
        public bool ShouldSerializeBeginTime() => __pbn__BeginTime != null;
        public void ResetBeginTime() => __pbn__BeginTime = null;

        private ulong? __pbn__EndTime;
        [global::ProtoBuf.ProtoMember(3, Name = @"end_time")]
        public ulong EndTime
        {
            get { return __pbn__EndTime ?? default(ulong); }
            set { __pbn__EndTime = value; }
        }
        public bool ShouldSerializeEndTime() => __pbn__EndTime != null;
        public void ResetEndTime() => __pbn__EndTime = null;

        private ulong? __pbn__RawSize;
        [global::ProtoBuf.ProtoMember(4, Name = @"raw_size")]
        public ulong RawSize
        {
            get { return __pbn__RawSize ?? default(ulong); }
            set { __pbn__RawSize = value; }
        }
        public bool ShouldSerializeRawSize() => __pbn__RawSize != null;
        public void ResetRawSize() => __pbn__RawSize = null;
    }

    /// <summary>
    /// Only a count at tag 1 is declared; any other tags present in the input are kept in the
    /// extension data rather than dropped.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class ChunkBodyCache : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        private ulong? __pbn__MessageNumber;
        [global::ProtoBuf.ProtoMember(1, Name = @"message_number")]
        public ulong MessageNumber
        {
            get { return __pbn__MessageNumber ?? default(ulong); }
            set { __pbn__MessageNumber = value; }
        }
        public bool ShouldSerializeMessageNumber() => __pbn__MessageNumber != null;
        public void ResetMessageNumber() => __pbn__MessageNumber = null;
    }

    /// <summary>
    /// ChannelCache puts message_number at tag 1 and moves name, message_type and proto_desc to
    /// tags 2 to 4, whereas Channel uses tags 1 to 3 for those three, so the two layouts are not
    /// interchangeable on the wire.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class ChannelCache : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        private ulong? __pbn__MessageNumber;
        [global::ProtoBuf.ProtoMember(1, Name = @"message_number")]
        public ulong MessageNumber
        {
            get { return __pbn__MessageNumber ?? default(ulong); }
            set { __pbn__MessageNumber = value; }
        }
        public bool ShouldSerializeMessageNumber() => __pbn__MessageNumber != null;
        public void ResetMessageNumber() => __pbn__MessageNumber = null;

        private string __pbn__Name;
        [global::ProtoBuf.ProtoMember(2, Name = @"name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string Name
        {
            get { return __pbn__Name ?? ""; }
            set { __pbn__Name = value; }
        }
        public bool ShouldSerializeName() => __pbn__Name != null;
        public void ResetName() => __pbn__Name = null;

        private string __pbn__MessageType;
        [global::ProtoBuf.ProtoMember(3, Name = @"message_type")]
        [global::System.ComponentModel.DefaultValue("")]
        public string MessageType
        {
            get { return __pbn__MessageType ?? ""; }
            set { __pbn__MessageType = value; }
        }
        public bool ShouldSerializeMessageType() => __pbn__MessageType != null;
        public void ResetMessageType() => __pbn__MessageType = null;

        /// <summary>
        /// Unlike the string fields, ProtoDesc has no substitute and reads null when unset. An
        /// empty array counts as present and writes a zero-length tag 4. The setter stores the
        /// caller's array reference, so later changes to that array appear when serializing.
        /// </summary>
        private byte[] __pbn__ProtoDesc;
        [global::ProtoBuf.ProtoMember(4, Name = @"proto_desc")]
        public byte[] ProtoDesc
        {
            get { return __pbn__ProtoDesc; }
            set { __pbn__ProtoDesc = value; }
        }
        public bool ShouldSerializeProtoDesc() => __pbn__ProtoDesc != null;
        public void ResetProtoDesc() => __pbn__ProtoDesc = null;
    }


    [global::ProtoBuf.ProtoContract()]
    public class SingleMessage : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        private string __pbn__ChannelName;
        [global::ProtoBuf.ProtoMember(1, Name = @"channel_name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string ChannelName
        {
            get { return __pbn__ChannelName ?? ""; }
            set { __pbn__ChannelName = value; }
        }
        public bool ShouldSerializeChannelName() => __pbn__ChannelName != null;
        public void ResetChannelName() => __pbn__ChannelName = null;

        /// <summary>
        /// An unset Time reads 0, the same as an explicit 0; only ShouldSerializeTime tells the two
        /// cases apart after parsing.
        /// </summary>
        private ulong? __pbn__Time;
        [global::ProtoBuf.ProtoMember(2, Name = @"time")]
        public ulong Time
        {
            get { return __pbn__Time ?? default(ulong); }
            set { __pbn__Time = value; }
        }
        public bool ShouldSerializeTime() => __pbn__Time != null;
        public void ResetTime() => __pbn__Time = null;

        /// <summary>
        /// Content reads null when tag 3 was absent, so readers must check it before taking its
        /// length. An assigned empty array is still written as a zero-length field.
        /// </summary>
        private byte[] __pbn__Content;
        [global::ProtoBuf.ProtoMember(3, Name = @"content")]
        public byte[] Content
        {
            get { return __pbn__Content; }
            set { __pbn__Content = value; }
        }
        public bool ShouldSerializeContent() => __pbn__Content != null;
        public void ResetContent() => __pbn__Content = null;
    }




    /// <summary>
    /// This class shares its name with apollo.common.Header. Inside apollo.cyber.proto the bare
    /// name Header resolves to this class, so code that imports both namespaces must qualify which
    /// one it means.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class Header : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        private uint? __pbn__MajorVersion;
        [global::ProtoBuf.ProtoMember(1, Name = @"major_version")]
        public uint MajorVersion
        {
            get { return __pbn__MajorVersion ?? default(uint); }
            set { __pbn__MajorVersion = value; }
        }
        public bool ShouldSerializeMajorVersion() => __pbn__MajorVersion != null;
        public void ResetMajorVersion() => __pbn__MajorVersion = null;

        private uint? __pbn__MinorVersion;
        [global::ProtoBuf.ProtoMember(2, Name = @"minor_version")]
        public uint MinorVersion
        {
            get { return __pbn__MinorVersion ?? default(uint); }
            set { __pbn__MinorVersion = value; }
        }
        public bool ShouldSerializeMinorVersion() => __pbn__MinorVersion != null;
        public void ResetMinorVersion() => __pbn__MinorVersion = null;

        /// <summary>
        /// When unset, Compress reads as CompressNone instead of being cast from a raw zero, and
        /// tag 3 isn't written; assigning CompressNone explicitly marks it present and writes it.
        /// </summary>
        private CompressType? __pbn__Compress;
        [global::ProtoBuf.ProtoMember(3, Name = @"compress")]
        [global::System.ComponentModel.DefaultValue(CompressType.CompressNone)]
        public CompressType Compress
        {
            get { return __pbn__Compress ?? CompressType.CompressNone; }
            set { __pbn__Compress = value; }
        }
        public bool ShouldSerializeCompress() => __pbn__Compress != null;
        public void ResetCompress() => __pbn__Compress = null;

        private ulong? __pbn__ChunkInterval;
        [global::ProtoBuf.ProtoMember(4, Name = @"chunk_interval")]
        public ulong ChunkInterval
        {
            get { return __pbn__ChunkInterval ?? default(ulong); }
            set { __pbn__ChunkInterval = value; }
        }
        public bool ShouldSerializeChunkInterval() => __pbn__ChunkInterval != null;
        public void ResetChunkInterval() => __pbn__ChunkInterval = null;

        private ulong? __pbn__SegmentInterval;
        [global::ProtoBuf.ProtoMember(5, Name = @"segment_interval")]
        public ulong SegmentInterval
        {
            get { return __pbn__SegmentInterval ?? default(ulong); }
            set { __pbn__SegmentInterval = value; }
        }
        public bool ShouldSerializeSegmentInterval() => __pbn__SegmentInterval != null;
        public void ResetSegmentInterval() => __pbn__SegmentInterval = null;

        /// <summary>
        /// Like every scalar here, an IndexPosition that a parsed input carried as 0 keeps
        /// ShouldSerializeIndexPosition true and is written back, while one that was never present
        /// stays omitted.
        /// </summary>
        private ulong? __pbn__IndexPosition;
        [global::ProtoBuf.ProtoMember(6, Name = @"index_position")]
        [global::System.ComponentModel.DefaultValue(typeof(ulong), "0")]
        public ulong IndexPosition
        {
            get { return __pbn__IndexPosition ?? default(ulong); }
            set { __pbn__IndexPosition = value; }
        }
        public bool ShouldSerializeIndexPosition() => __pbn__IndexPosition != null;
        public void ResetIndexPosition() => __pbn__IndexPosition = null;

        private ulong? __pbn__ChunkNumber;
        [global::ProtoBuf.ProtoMember(7, Name = @"chunk_number")]
        [global::System.ComponentModel.DefaultValue(typeof(ulong), "0")]
        public ulong ChunkNumber
        {
            get { return __pbn__ChunkNumber ?? default(ulong); }
            set { __pbn__ChunkNumber = value; }
        }
        public bool ShouldSerializeChunkNumber() => __pbn__ChunkNumber != null;
        public void ResetChunkNumber() => __pbn__ChunkNumber = null;

        private ulong? __pbn__ChannelNumber;
        [global::ProtoBuf.ProtoMember(8, Name = @"channel_number")]
        [global::System.ComponentModel.DefaultValue(typeof(ulong), "0")]
        public ulong ChannelNumber
        {
            get { return __pbn__ChannelNumber ?? default(ulong); }
            set { __pbn__ChannelNumber = value; }
        }
        public bool ShouldSerializeChannelNumber() => __pbn__ChannelNumber != null;
        public void ResetChannelNumber() => __pbn__ChannelNumber = null;

        /// <summary>
        /// BeginTime and EndTime are stored as given, with no check that BeginTime is at most
        /// EndTime; the same holds for the paired times in ChunkHeader and ChunkHeaderCache.
        /// </summary>
        private ulong? __pbn__BeginTime;
        [global::ProtoBuf.ProtoMember(9, Name = @"begin_time")]
        [global::System.ComponentModel.DefaultValue(typeof(ulong), "0")]
        public ulong BeginTime
        {
            get { return __pbn__BeginTime ?? default(ulong); }
            set { __pbn__BeginTime = value; }
        }
        public bool ShouldSerializeBeginTime() => __pbn__BeginTime != null;
        public void ResetBeginTime() => __pbn__BeginTime = null;

        private ulong? __pbn__EndTime;
        [global::ProtoBuf.ProtoMember(10, Name = @"end_time")]
        [global::System.ComponentModel.DefaultValue(typeof(ulong), "0")]
        public ulong EndTime
        {
            get { return __pbn__EndTime ?? default(ulong); }
            set { __pbn__EndTime = value; }
        }
        public bool ShouldSerializeEndTime() => __pbn__EndTime != null;
        public void ResetEndTime() => __pbn__EndTime = null;

        private ulong? __pbn__MessageNumber;
        [global::ProtoBuf.ProtoMember(11, Name = @"message_number")]
        [global::System.ComponentModel.DefaultValue(typeof(ulong), "0")]
        public ulong MessageNumber
        {
            get { return __pbn__MessageNumber ?? default(ulong); }
            set { __pbn__MessageNumber = value; }
        }
        public bool ShouldSerializeMessageNumber() => __pbn__MessageNumber != null;
        public void ResetMessageNumber() => __pbn__MessageNumber = null;

        private ulong? __pbn__Size;
        [global::ProtoBuf.ProtoMember(12, Name = @"size")]
        [global::System.ComponentModel.DefaultValue(typeof(ulong), "0")]
        public ulong Size
        {
            get { return __pbn__Size ?? default(ulong); }
            set { __pbn__Size = value; }
        }
        public bool ShouldSerializeSize() => __pbn__Size != null;
        public void ResetSize() => __pbn__Size = null;

        /// <summary>
        /// An unset IsComplete reads false, the same as an explicit false; only
        /// ShouldSerializeIsComplete distinguishes them.
        /// </summary>
        private bool? __pbn__IsComplete;
        [global::ProtoBuf.ProtoMember(13, Name = @"is_complete")]
        [global::System.ComponentModel.DefaultValue(false)]
        public bool IsComplete
        {
            get { return __pbn__IsComplete ?? default(bool); }
            set { __pbn__IsComplete = value; }
        }
        public bool ShouldSerializeIsComplete() => __pbn__IsComplete != null;
        public void ResetIsComplete() => __pbn__IsComplete = null;

        /// <summary>
        /// Tags 14 and 15 follow the same presence pattern but carry no DefaultValue attribute;
        /// unset, both read 0.
        /// </summary>
        private ulong? __pbn__ChunkRawSize;
        [global::ProtoBuf.ProtoMember(14, Name = @"chunk_raw_size")]
        public ulong ChunkRawSize
        {
            get { return __pbn__ChunkRawSize ?? default(ulong); }
            set { __pbn__ChunkRawSize = value; }
        }
        public bool ShouldSerializeChunkRawSize() => __pbn__ChunkRawSize != null;
        public void ResetChunkRawSize() => __pbn__ChunkRawSize = null;

        private ulong? __pbn__SegmentRawSize;
        [global::ProtoBuf.ProtoMember(15, Name = @"segment_raw_size")]
        public ulong SegmentRawSize
        {
            get { return __pbn__SegmentRawSize ?? default(ulong); }
            set { __pbn__SegmentRawSize = value; }
        }
        public bool ShouldSerializeSegmentRawSize() => __pbn__SegmentRawSize != null;
        public void ResetSegmentRawSize() => __pbn__SegmentRawSize = null;


        /// <summary>
        /// Builds the object by protobuf decoding, so the bytes are read according to the wire
        /// format.
        /// </summary>
        public static Header ParseFrom(byte[] bytes)
        {
            // The whole array is wrapped in a MemoryStream and decoded in one pass. An empty array
            // yields a Header with every field unset: Compress reads CompressNone, the rest read 0
            // or false, and each ShouldSerialize is false. A null array makes the MemoryStream
            // constructor throw ArgumentNullException. Tags not declared here end up in the
            // extension data.
            return global::ProtoBuf.Serializer.Deserialize<Header>(new global::System.IO.MemoryStream(bytes));
        }

        /// <summary>
        /// Marshalling helper; T decides the layout used to read input.
        /// </summary>
        private static T Convert<T>(byte[] input)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(input, System.Runtime.InteropServices.GCHandleType.Pinned);
            T result = (T)System.Runtime.InteropServices.Marshal.PtrToStructure(handle.AddrOfPinnedObject(), (typeof(T)));
            handle.Free();
            return result;
        }
    }

    [global::ProtoBuf.ProtoContract()]
    public class Channel : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        private string __pbn__Name;
        [global::ProtoBuf.ProtoMember(1, Name = @"name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string Name
        {
            get { return __pbn__Name ?? ""; }
            set { __pbn__Name = value; }
        }
        public bool ShouldSerializeName() => __pbn__Name != null;
        public void ResetName() => __pbn__Name = null;

        private string __pbn__MessageType;
        [global::ProtoBuf.ProtoMember(2, Name = @"message_type")]
        [global::System.ComponentModel.DefaultValue("")]
        public string MessageType
        {
            get { return __pbn__MessageType ?? ""; }
            set { __pbn__MessageType = value; }
        }
        public bool ShouldSerializeMessageType() => __pbn__MessageType != null;
        public void ResetMessageType() => __pbn__MessageType = null;

        /// <summary>
        /// Same null-when-unset rule as ChannelCache.ProtoDesc, but at tag 3.
        /// </summary>
        private byte[] __pbn__ProtoDesc;
        [global::ProtoBuf.ProtoMember(3, Name = @"proto_desc")]
        public byte[] ProtoDesc
        {
            get { return __pbn__ProtoDesc; }
            set { __pbn__ProtoDesc = value; }
        }
        public bool ShouldSerializeProtoDesc() => __pbn__ProtoDesc != null;
        public void ResetProtoDesc() => __pbn__ProtoDesc = null;
    }


    /// <summary>
    /// Here begin_time, end_time and message_number take tags 1 to 3, the order that differs from
    /// ChunkHeaderCache.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class ChunkHeader : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        private ulong? __pbn__BeginTime;
        [global::ProtoBuf.ProtoMember(1, Name = @"begin_time")]
        public ulong BeginTime
        {
            get { return __pbn__BeginTime ?? default(ulong); }
            set { __pbn__BeginTime = value; }
        }
        public bool ShouldSerializeBeginTime() => __pbn__BeginTime != null;
        public void ResetBeginTime() => __pbn__BeginTime = null;

        private ulong? __pbn__EndTime;
        [global::ProtoBuf.ProtoMember(2, Name = @"end_time")]
        public ulong EndTime
        {
            get { return __pbn__EndTime ?? default(ulong); }
            set { __pbn__EndTime = value; }
        }
        public bool ShouldSerializeEndTime() => __pbn__EndTime != null;
        public void ResetEndTime() => __pbn__EndTime = null;

        private ulong? __pbn__MessageNumber;
        [global::ProtoBuf.ProtoMember(3, Name = @"message_number")]
        public ulong MessageNumber
        {
            get { return __pbn__MessageNumber ?? default(ulong); }
            set { __pbn__MessageNumber = value; }
        }
        public bool ShouldSerializeMessageNumber() => __pbn__MessageNumber != null;
        public void ResetMessageNumber() => __pbn__MessageNumber = null;

        private ulong? __pbn__RawSize;
        [global::ProtoBuf.ProtoMember(4, Name = @"raw_size")]
        public ulong RawSize
        {
            get { return __pbn__RawSize ?? default(ulong); }
            set { __pbn__RawSize = value; }
        }
        public bool ShouldSerializeRawSize() => __pbn__RawSize != null;
        public void ResetRawSize() => __pbn__RawSize = null;
    }

    [global::ProtoBuf.ProtoContract()]
    public class ChunkBody : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Tag 1 is repeated. The list is created once and never replaced, and protobuf-net fills
        /// it by appending each decoded SingleMessage in wire order. To build a body, add to
        /// Messages; an empty list writes nothing, and there is no ShouldSerialize or Reset for it.
        /// </summary>
        private readonly global::System.Collections.Generic.List<apollo.cyber.proto.SingleMessage> _messages = new global::System.Collections.Generic.List<apollo.cyber.proto.SingleMessage>();
        [global::ProtoBuf.ProtoMember(1, Name = @"messages")]
        public global::System.Collections.Generic.List<apollo.cyber.proto.SingleMessage> Messages
        {
            get { return _messages; }
        }
    }
    [global::ProtoBuf.ProtoContract()]
    public class Index : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Uses the same getter-only repeated pattern as ChunkBody.Messages. SingleIndex entries
        /// are appended in the order read and written back in list order, and an empty list
        /// produces no tag 1 bytes.
        /// </summary>
        private readonly global::System.Collections.Generic.List<apollo.cyber.proto.SingleIndex> _indexes = new global::System.Collections.Generic.List<apollo.cyber.proto.SingleIndex>();
        [global::ProtoBuf.ProtoMember(1, Name = @"indexes")]
        public global::System.Collections.Generic.List<apollo.cyber.proto.SingleIndex> Indexes
        {
            get { return _indexes; }
        }
    }
}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
