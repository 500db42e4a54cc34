// The record and point layouts the readers rest on: an Apollo record section decoded through
// Draverix.Utils with protobuf-net, and Draverix.Utils' little-endian reads and binary PCD records.
using System;
using System.IO;
using apollo.cyber.proto;
using Draverix;
using Xunit;
using Index = apollo.cyber.proto.Index;

/// <summary>
/// Builds an index section by hand and reads it back, then checks the byte readers and round-trips
/// one point. The section is written as a type, four zero bytes, an 8-byte length and a protobuf
/// body, and read back through Utils.ParseSectionByIn and then DeSerialize, in that order. The byte
/// readers are checked on a fixed array. The point is packed into a binary PCD record and unpacked
/// through the layout JudgePcdType derives from header field names and sizes.
/// </summary>
public class FormatTests
{
    [Fact]
    public void RecordIndexSectionDecodesWithItsOneof()
    {
        var index = new Index();
        index.Indexes.Add(new SingleIndex { Type = SectionType.SectionChannel, Position = 4096, ChannelCache = new ChannelCache { Name = "/apollo/sensor/PointCloud", MessageNumber = 7 } });
        var body = new MemoryStream();
        ProtoBuf.Serializer.Serialize(body, index);
        var file = new MemoryStream();
        // The section header is a 4-byte type, 4 zero bytes and the body length as an 8-byte long,
        // because body.Length is a long.
        file.Write(BitConverter.GetBytes((int)SectionType.SectionIndex));
        file.Write(new byte[4]);
        file.Write(BitConverter.GetBytes(body.Length));
        body.WriteTo(file);
        file.Position = 0;

        var buffer = new byte[8];
        SingleIndex section = Utils.ParseSectionByIn(file, buffer);
        // The length comes from buffer, which ParseSectionByIn is expected to fill with the 8
        // length bytes, leaving the stream at the body.
        Index read = Utils.DeSerialize<Index>(file, (int)BitConverter.ToInt64(buffer, 0));

        Assert.Equal(SectionType.SectionIndex, section.Type);
        SingleIndex entry = Assert.Single(read.Indexes);
        Assert.Equal(4096UL, entry.Position);
        Assert.Equal("/apollo/sensor/PointCloud", entry.ChannelCache.Name);
        Assert.Equal(7UL, entry.ChannelCache.MessageNumber);
        Assert.Null(entry.ChunkHeaderCache);
        // With the stream at its end, a further section read gives null.
        Assert.Null(Utils.ParseSectionByIn(file, buffer));
    }

    [Fact]
    public void UtilsReadsLittleEndianFieldsAndBinaryPcdRecords()
    {
        // Little-endian reads: bytes 0-1 give 0x176A, bytes 0-3 give 0x0001176A, and bytes 12-15
        // (00 00 80 3F) are the single-precision float 1.0.
        byte[] bytes = { 0x6A, 0x17, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x80, 0x3F };
        Assert.Equal(0x176A, Utils.Instance.Beltarix_BitConvertToUint16(bytes, 0));
        Assert.Equal(0x1176Au, Utils.Instance.Beltarix_BitConvertToUint32(bytes, 0));
        Assert.Equal(1f, Utils.Instance.Beltarix_BitConvertToFloat(bytes, 12));
        Assert.Equal((ushort)40000, Utils.Instance.StringToUShortNumber("40000"));
        Assert.Equal(2.5, Utils.Instance.StringToDoubleNumber("2.5"));

        var point = new beltarix_point_pcd { x = 1.5f, y = -2f, z = 3.25f, refl = 12, intensity = 77, channel = 2, roi = 1, facet = 3, scan_id = 120, frame_id = 9 };
        byte[] record = Utils.Convert_PCD_to_ByteArray(point);
        // The header the converter writes for these records (LocalDataConvertor.PcapXyz.cs Write_Header).
        string[] fields = "FIELDS x y z reflectance intensity channel roi facet is_2nd_return multi_return confid_level flag elongation timestamp scanline scan_idx frame_id".Split(' ');
        // The sizes sum to 4+4+4+2+2, then eight 1s, then 8+2+2+4, which is 40, the record length
        // asserted below.
        int[] sizes = { 4, 4, 4, 2, 2, 1, 1, 1, 1, 1, 1, 1, 1, 8, 2, 2, 4 };
        pcdElementIndex layout = Utils.JudgePcdType(fields, sizes, null);
        var back = new beltarix_point_pcd();
        Utils.Instance.assign_beltarix_point_pcd(ref back, record, layout);

        Assert.Equal(point.x, back.x);
        Assert.Equal(point.z, back.z);
        Assert.Equal(point.refl, back.refl);
        Assert.Equal(point.intensity, back.intensity);
        Assert.Equal(40, record.Length);
        Assert.Equal(point.facet, back.facet);
        Assert.Equal(point.scan_id, back.scan_id);
        Assert.Equal(point.frame_id, back.frame_id);
    }
}
