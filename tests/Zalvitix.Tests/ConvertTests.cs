// The format converter: each conversion run as a user runs it (the converter window, a
// source picked, a target format, Convert and the save dialog), its output read back by the
// program's own reader for that format and its points compared with the source's.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Draverix;
using lordalio;
using Xunit;

public class ConvertTests
{
    /// <summary>
    /// The source points: frames 7 and 8 of 3 and 4 points; point i of frame f lies 2(i + 1) + f / 2
    /// m away at azimuth 2048 i and elevation 1000 (pi/32768 rad units), with value 10 i + f.
    /// </summary>
    static List<beltarix_point_pcd> Points()
    {
        var points = new List<beltarix_point_pcd>();
        for (uint f = 7; f <= 8; f++)
            for (int i = 0; i < f - 4; i++)
            {
                double r = (400 * (i + 1) + 100 * f) / 200.0, h = 2048 * i * Math.PI / 32768, v = 1000 * Math.PI / 32768;
                points.Add(new beltarix_point_pcd { x = (float)(r * Math.Sin(v)), y = (float)(r * Math.Cos(v) * Math.Sin(h)), z = (float)(r * Math.Cos(v) * Math.Cos(h)), radius = (float)r, refl = (ushort)(10 * i + f), scan_idx = (ushort)i, frame_id = f, ts_us_start = f });
            }
        return points;
    }

    /// <summary>
    /// The raw data packets (see stubs/LidarSdk/BeltarixSdk.cs) of the points, two a frame (points 0-1,
    /// then the rest): type 1 with a 54-byte header, others 70; one 65-byte block (room for three
    /// returns) a point, beam 0's first return only, odd points marked second returns; status:
    /// reflectance mode and one return a beam (bits 2-4, as the pcap reader reads it).
    /// </summary>
    static List<byte[]> Raw(byte type) => Packets(type, 65, 0, (p, b, i, pt) =>
    {
        BinaryPrimitives.WriteInt16LittleEndian(p.AsSpan(b), (short)(2048 * i));
        BinaryPrimitives.WriteInt16LittleEndian(p.AsSpan(b + 2), 1000);
        p[b + 6] = (byte)i;
        BinaryPrimitives.WriteUInt32LittleEndian(p.AsSpan(b + 17), (uint)(pt.radius * 200) | (uint)pt.refl << 17 | (uint)(i & 1) << 25);
    });

    /// <summary>The xyz packets (type 6) of the points, as Raw splits them: a 70-byte header and 40-byte points.</summary>
    static List<byte[]> Xyz() => Packets(5, 40, 6, (p, b, i, pt) =>
    {
        Span<byte> s = p.AsSpan(b);
        BinaryPrimitives.WriteSingleLittleEndian(s, pt.x);
        BinaryPrimitives.WriteSingleLittleEndian(s.Slice(4), pt.y);
        BinaryPrimitives.WriteSingleLittleEndian(s.Slice(8), pt.z);
        BinaryPrimitives.WriteSingleLittleEndian(s.Slice(12), pt.radius);
        BinaryPrimitives.WriteUInt16LittleEndian(s.Slice(20), (ushort)i);
        BinaryPrimitives.WriteUInt16LittleEndian(s.Slice(22), pt.refl);
    });

    /// <summary>Packets of a type (the header's, or retyped) and item size, each item written by item(packet, offset, index in frame, point).</summary>
    static List<byte[]> Packets(byte type, int itemSize, byte retype, Action<byte[], int, int, beltarix_point_pcd> item)
    {
        var packets = new List<byte[]>();
        int hs = type == 1 ? 54 : 70;
        foreach (var frame in Points().GroupBy(p => p.frame_id))
            foreach (var part in new[] { frame.Take(2).ToList(), frame.Skip(2).ToList() })
            {
                var p = new byte[hs + itemSize * part.Count];
                BinaryPrimitives.WriteUInt16LittleEndian(p, 0x176A);
                p[2] = (byte)(type == 1 ? 1 : 2);
                BinaryPrimitives.WriteUInt32LittleEndian(p.AsSpan(10), (uint)p.Length);
                BinaryPrimitives.WriteDoubleLittleEndian(p.AsSpan(16), frame.Key * 1e6);
                BinaryPrimitives.WriteUInt64LittleEndian(p.AsSpan(26), frame.Key);
                p[38] = retype > 0 ? retype : type;
                p[39] = (byte)part.Count;
                p[42] = (byte)itemSize;
                p[48] = 0b110;
                foreach (var pt in part)
                    item(p, hs + itemSize * part.IndexOf(pt), pt.scan_idx, pt);
                packets.Add(p);
            }
        return packets;
    }

    static readonly string[] Fields = "x y z reflectance intensity channel roi facet is_2nd_return multi_return confid_level flag elongation timestamp scanline scan_idx frame_id".Split(' ');

    static string Value(beltarix_point_pcd p, string field) => field switch
    {
        "x" => p.x.ToString("F3"), "y" => p.y.ToString("F3"), "z" => p.z.ToString("F3"), "reflectance" => p.refl.ToString(), "intensity" => (p.refl + 100).ToString(),
        "timestamp" => p.ts_us_start.ToString("F5"), "scan_idx" => p.scan_idx.ToString(), "frame_id" => p.frame_id.ToString(), _ => "0",
    };

    /// <summary>A csv of the given columns (comma-separated, a header row first).</summary>
    static string Csv(string[] columns) => string.Join(",", columns) + "\n" + string.Concat(Points().Select(p => string.Join(",", columns.Select(c => Value(p, c))) + "\n"));

    /// <summary>A pcd (ascii or binary) with the converter's own 17 fields; the binary one has a VERSION line, so its DATA line is the eleventh.</summary>
    static byte[] Pcd(bool binary)
    {
        var s = new MemoryStream();
        s.Write(Encoding.ASCII.GetBytes("# .PCD v.7 - Point Cloud Data file format\n" + (binary ? "VERSION .7\n" : "") + "FIELDS " + string.Join(" ", Fields) + "\nSIZE 4 4 4 2 2 1 1 1 1 1 1 1 1 8 2 2 4\nTYPE F F F U U U U U U U U U U F U U U\nCOUNT 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1\n"
            + $"WIDTH 7\nHEIGHT 1\nVIEWPOINT 0 0 0 1 0 0 0\nPOINTS 7\nDATA {(binary ? "binary" : "ascii")}\n"));
        foreach (var p in Points())
            s.Write(binary ? Utils.Convert_PCD_to_ByteArray(p with { intensity = (ushort)(p.refl + 100) }) : Encoding.ASCII.GetBytes(string.Join(" ", Fields.Select(c => Value(p, c))) + "\n"));
        return s.ToArray();
    }

    /// <summary>A source file of a kind: beltarix_pc (raw type 1 or 5), beltarix_pc_xyz, pcd_ascii/pcd_binary, csv/csv15, pcap (type 1 or 5), bag.</summary>
    static string Source(string dir, string kind)
    {
        string path = null;
        switch (kind)
        {
            case "beltarix_pc1": case "beltarix_pc5": File.WriteAllBytes(path = Path.Combine(dir, kind + ".beltarix_pc"), Raw((byte)(kind[^1] - '0')).SelectMany(x => x).ToArray()); break;
            case "beltarix_pc_xyz": File.WriteAllBytes(path = Path.Combine(dir, "src.beltarix_pc_xyz"), Xyz().SelectMany(x => x).ToArray()); break;
            case "pcd_ascii": case "pcd_binary": File.WriteAllBytes(path = Path.Combine(dir, kind + ".pcd"), Pcd(kind == "pcd_binary")); break;
            case "csv": File.WriteAllText(path = Path.Combine(dir, "src.csv"), Csv(Fields)); break;
            case "csv15": File.WriteAllText(path = Path.Combine(dir, "src15.csv"), Csv("x y z reflectance channel roi facet multi_return confid_level flag elongation timestamp scanline scan_idx frame_id".Split(' '))); break;
            case "pcap1": case "pcap5": path = LocalFiles.Pcap(dir, kind + ".pcap", Raw((byte)(kind[^1] - '0')), 1, false); break;
            case "bag": path = LocalFiles.Bag(dir, "src.bag", 2); break;
            case "bag large": path = LocalFiles.Bag(dir, "large.bag", 1, 200001); break;
        }
        return path;
    }

    static string Show(string path) => Player.Run("show " + path).Trim().Split(" = ", 2)[1];

    /// <summary>
    /// The user's path: the converter window (its shortcut), the source picked in the open dialog, the
    /// target format chosen, Convert once the guide shows it and the save dialog's answer; then frames
    /// until the guide's fourth step shows, and the player's window again (the list opens files there).
    /// Returns what was printed.
    /// </summary>
    static string Convert(string source, string target, string output)
    {
        string printed = Player.Run("click PanelState.OpenFunction DataConvertor", "wait 0.15", "choose " + source,
            "click LocalDataController.OpenSingleFileAsync_Convertor", "frames 1",
            "set LocalDataConverterUIController.targetConverterTypeSelector " + target);
        for (int i = 0; i < 30 && Show("LocalDataConverterUIController.beginConverter.gameObject.activeSelf") != "True"; i++)
            Player.Run("wait 0.1");
        printed += Player.Run("choose " + output, "click LocalDataController.Convertor_StartConverting");
        for (int i = 0; i < 100 && Show("LocalDataConverterUIController.openTargetFolder.gameObject.activeSelf") != "True"; i++)
            printed += Player.Run("frames 1");
        // A pcap's pcd is put together a second after the conversion (PcapToPCD), which then deletes its temp.txt.
        if (source.EndsWith(".pcap") && target.StartsWith("pcd"))
            printed += Player.Until(() => !File.Exists(Path.Combine(UnityEngine.Application.streamingAssetsPath, "temp.txt")));
        Assert.Equal("True", Show("LocalDataConverterUIController.openTargetFolder.gameObject.activeSelf"));
        return printed + Player.Run("click PanelState.OpenFunction DataPlayer", "wait 0.15");
    }

    /// <summary>
    /// The output's points as the program reads its format: pcd with the player's reader (LoadCframePCD;
    /// split and bag pcd outputs are a file a frame), csv with Getcframe_CSV (from the first frame),
    /// beltarix_pc and beltarix_pc_xyz with the converter's readers.
    /// </summary>
    static List<beltarix_point_pcd> ReadBack(string output, uint firstFrame)
    {
        var ldp = LocalDataPlayer.Instance;
        var points = new List<beltarix_point_pcd>();
        var files = File.Exists(output) ? new[] { output } : Directory.GetFiles(Path.GetDirectoryName(output), "out*.pcd", SearchOption.AllDirectories).OrderBy(f => f).ToArray();
        foreach (string file in files)
            switch (Path.GetExtension(file))
            {
                case ".pcd":
                    foreach (var f in ldp.LoadCframePCD(file, 0)) points.AddRange(f.pcd_cpoints.Take((int)f.item_number));
                    break;
                case ".csv":
                    long offset = ldp.ReadFileOffset;
                    ldp.ReadFileOffset = firstFrame;
                    foreach (var f in ldp.Getcframe_CSV(file)) points.AddRange(f.pcd_cpoints.Take((int)f.item_number));
                    ldp.ReadFileOffset = offset;
                    break;
                case ".beltarix_pc_xyz":
                    // The converter counts first; the count takes the file's reflectance mode, which the reader uses.
                    LocalDataConvertor.GetpcdpointCount_From_beltarix_pc_xyz(file);
                    points.AddRange(LocalDataConvertor.Getpcdpoint_From_beltarix_pc_xyz(file));
                    break;
                default:
                    points.AddRange(LocalDataConvertor.Instance.Getpcdpoint_From_beltarix_pc(file));
                    break;
            }
        return points;
    }

    /// <summary>A point as compared: position to the millimetre, reflectance, intensity, frame.</summary>
    static string Key(beltarix_point_pcd p) => $"{p.x:F3} {p.y:F3} {p.z:F3} {p.refl} {p.intensity} {p.frame_id}";

    [Theory]
    // beltarix_pc: raw type 1 (the converter's own decoder) and type 5 (through the SDK).
    [InlineData("beltarix_pc1", "pcd_ascii")]
    [InlineData("beltarix_pc5", "pcd_binary")]
    [InlineData("beltarix_pc1", "pcd_ascii_split")]
    [InlineData("beltarix_pc5", "pcd_binary_split")]
    [InlineData("beltarix_pc1", "csv")]
    [InlineData("beltarix_pc1", "beltarix_pc_xyz")]
    // beltarix_pc_xyz
    [InlineData("beltarix_pc_xyz", "pcd_binary")]
    [InlineData("beltarix_pc_xyz", "pcd_ascii")]
    [InlineData("beltarix_pc_xyz", "csv")]
    // pcd, ascii or binary
    [InlineData("pcd_ascii", "pcd_binary")]
    [InlineData("pcd_ascii", "csv")]
    [InlineData("pcd_binary", "pcd_ascii")]
    [InlineData("pcd_binary", "csv")]
    // csv: the 15 columns its pcd_binary branch reads, and the converter's own 17
    [InlineData("csv15", "pcd_binary")]
    [InlineData("csv", "pcd_ascii")]
    // pcap of raw type 1 (decoded to 24-byte xyz points by the converter) and type 5 (SDK)
    [InlineData("pcap1", "pcd_ascii")]
    [InlineData("pcap5", "pcd_binary")]
    [InlineData("pcap1", "csv")]
    [InlineData("pcap1", "beltarix_pc")]
    [InlineData("pcap1", "beltarix_pc_xyz")]
    [InlineData("pcap5", "beltarix_pc_xyz")]
    // bag (a pcd_ascii output is a folder of a file a frame)
    [InlineData("bag", "csv")]
    [InlineData("bag", "pcd_ascii")]
    [InlineData("bag", "pcd_binary")]
    [InlineData("bag large", "pcd_binary")]
    public void ConvertsFromThePlayerToTheSamePoints(string kind, string target)
    {
        string dir = Player.TempDir("convert"), source = Source(dir, kind);
        string output = Path.Combine(dir, "out." + (target.StartsWith("pcd") ? "pcd" : target));
        string printed = Convert(source, target, output);

        // LocalFiles.Bag: frame f of f + 1 points (or one frame of 200001) (p + 1, f, 0.5) of intensity 10 p,
        // at most 65535. Pcd and 17-column csv sources carry an intensity (reflectance + 100), the others none.
        var expected = kind.StartsWith("bag") ? Enumerable.Range(1, kind == "bag" ? 2 : 1).SelectMany(f => Enumerable.Range(0, kind == "bag" ? f + 1 : 200001)
            .Select(p => new beltarix_point_pcd { x = p + 1, y = f, z = 0.5f, intensity = (ushort)Math.Min(10 * p, ushort.MaxValue), frame_id = (uint)f })).ToList()
            : Points().Select(p => p with { intensity = kind.StartsWith("pcd") || kind == "csv" ? (ushort)(p.refl + 100) : (ushort)0 }).ToList();
        Assert.Equal(expected.Select(Key), ReadBack(output, expected[0].frame_id).Select(Key));
        Assert.StartsWith("100.0", Show("LocalDataConverterUIController.ProcessingValue"));
        Assert.Contains("Finished file convert!", printed);
    }

    [Fact]
    public void GuideLeadsFromPickToResultAndACancelledSaveConvertsNothing()
    {
        string dir = Player.TempDir("guide"), source = Source(dir, "beltarix_pc1"), output = Path.Combine(dir, "out.pcd");
        string printed = Player.Run("click PanelState.OpenFunction DataConvertor", "wait 0.15", "choose " + source, "click LocalDataController.OpenSingleFileAsync_Convertor", "frames 1");
        // Second step: the formats a beltarix_pc converts to, the first shown; Convert not offered yet.
        Assert.Contains("beltarix_pc1.beltarix_pc ready to convert", printed);
        Assert.Equal("True", Show("LocalDataConverterUIController.selectConverterType.gameObject.activeSelf"));
        Assert.Equal("False", Show("LocalDataConverterUIController.beginConverter.gameObject.activeSelf"));
        Assert.Equal("pcd_ascii pcd_ascii_split pcd_binary pcd_binary_split beltarix_pc_xyz csv", string.Join(" ", Player.Get<LocalDataController>().HorizontalSelector_TargetType.itemList.Select(i => i.itemTitle)));
        // Third step, 2.4 s on: Convert offered, the shown format taken.
        Player.Until(() => Show("LocalDataConverterUIController.beginConverter.gameObject.activeSelf") == "True");
        Assert.Equal("pcd_ascii", Show("LocalDataController.targetFileType"));
        // A cancelled save dialog: the user is told, nothing is written.
        Assert.Contains("The file saving path is not selected", Player.Run("click LocalDataController.Convertor_StartConverting", "frames 3"));
        Assert.False(File.Exists(output));
        // Fourth step once converted (Convert checks the result folder is offered): the mask off.
        Convert(source, "pcd_ascii", output);
        Assert.Equal("False", Show("LocalDataConverterUIController.mask.enabled"));
        Assert.Contains("ShowFolder: " + output, Player.Run("click LocalDataController.Convertor_ShowInExplorer"));
    }
}
