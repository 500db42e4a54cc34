// Small data files for the local player's tests, in each format it plays. Frame f (1-based) holds
// f + 1 points in every format, so a frame's point count tells which frame the view shows.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using apollo.cyber.proto;
using Draverix;
using Galrania = zalvitix.drivers.galrania;

/// <summary>
/// Each public builder's output depends only on its arguments, so a test can rebuild the same
/// bytes. Builders that take dir go through Write, which overwrites any file of that name.
/// </summary>
public static class LocalFiles
{
    /// <summary>
    /// For frames from 1 up, every frame has at least two points: frame 1 has 2 and frame 3 has 4.
    /// </summary>
    public static int PointsOf(int frame) => frame + 1;

    static string Write(string dir, string name, byte[] bytes)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    /// <summary>
    /// A pcd file (ascii or binary) of frames with ids firstId.., 10 ms apart; when frames is 0, one
    /// frame without a frame_id field, of PointsOf(firstId) points (a file of a combined set).
    /// </summary>
    public static string Pcd(string dir, string name, int frames, bool binary, int firstId = 1)
    {
        bool ids = frames > 0;
        // With ids, all frames share one cloud, so n is the sum of the frame counts: frames 3
        // gives 2 + 3 + 4 = 9. Without ids, n is the single frame's PointsOf(firstId).
        int n = ids ? Enumerable.Range(1, frames).Sum(PointsOf) : PointsOf(firstId);
        var text = new StringBuilder();
        text.Append("# .PCD v0.7\nVERSION 0.7\n");
        // The binary branch below must write the fields in this order and at these sizes. With
        // ids, frame_id is a 4-byte unsigned field between intensity and timestamp.
        text.Append(ids ? "FIELDS x y z intensity frame_id timestamp\nSIZE 4 4 4 2 4 8\nTYPE F F F U U F\nCOUNT 1 1 1 1 1 1\n"
                        : "FIELDS x y z intensity timestamp\nSIZE 4 4 4 2 8\nTYPE F F F U F\nCOUNT 1 1 1 1 1\n");
        // WIDTH and POINTS are both n with HEIGHT 1, which makes an unorganized cloud.
        text.Append($"WIDTH {n}\nHEIGHT 1\nVIEWPOINT 0 0 0 1 0 0 0\nPOINTS {n}\nDATA {(binary ? "binary" : "ascii")}\n");
        var data = new MemoryStream();
        data.Write(Encoding.ASCII.GetBytes(text.ToString()));
        var w = new BinaryWriter(data);
        // Math.Max runs the outer loop once when frames is 0. The inner loop then writes all n
        // points of that one frame.
        for (int f = 1; f <= Math.Max(frames, 1); f++)
            for (int p = 0; p < (ids ? PointsOf(f) : n); p++)
            {
                // x runs from 1 to the frame's count, and y is the 1-based loop index f, not the
                // id. With frames 0, y is 1.
                float x = p + 1, y = f, z = 0.5f;
                ushort intensity = (ushort)(10 * p);
                // With firstId 5 and frames 3, the ids are 5, 6 and 7.
                uint id = (uint)(firstId + f - 1);
                // Without ids the time comes from firstId: firstId 3 gives 1700000000.03.
                double ts = 1700000000 + (ids ? f : firstId) * 0.01;
                if (!binary)
                    data.Write(Encoding.ASCII.GetBytes(ids ? $"{x} {y} {z} {intensity} {id} {ts:F2}\n" : $"{x} {y} {z} {intensity} {ts:F2}\n"));
                else
                {
                    // BinaryWriter writes little-endian values of 4, 4, 4, 2, 4 and 8 bytes,
                    // matching the SIZE line.
                    w.Write(x); w.Write(y); w.Write(z); w.Write(intensity);
                    if (ids) w.Write(id);
                    w.Write(ts);
                }
            }
        return Write(dir, name, data.ToArray());
    }

    /// <summary>A csv file as the converter writes it: a header row, then one row per point.</summary>
    public static string Csv(string dir, string name, int frames, int firstId = 1)
    {
        // The columns follow the same order as the pcd fields with ids.
        var text = new StringBuilder("x,y,z,intensity,frame_id,timestamp\n");
        for (int f = 1; f <= frames; f++)
            for (int p = 0; p < PointsOf(f); p++)
                text.Append($"{p + 1},{f},0.5,{10 * p},{firstId + f - 1},{1700000000 + f * 0.01:F2}\n");
        return Write(dir, name, Encoding.ASCII.GetBytes(text.ToString()));
    }

    /// <summary>
    /// A raw LiDAR data packet (see stubs/LidarSdk/BeltarixSdk.cs): a 54-byte header (70 when version
    /// is 2), then blocks of 33 bytes whose first beam alone has a distance (type bits 3), so each block is one point.
    /// </summary>
    public static byte[] RawPacket(byte type, byte version, ulong frame, int points, double tsUs)
    {
        // Version 0 or 1 gives a 54-byte header; any version above 1 gives 70.
        int hs = version > 1 ? 70 : 54;
        // The array starts zero-filled, so every byte not written below stays 0.
        var p = new byte[hs + 33 * points];
        BinaryPrimitives.WriteUInt16LittleEndian(p, 0x176A);
        p[2] = version;
        // The length at offset 10 is the whole packet, header included.
        BinaryPrimitives.WriteUInt32LittleEndian(p.AsSpan(10), (uint)p.Length);
        BinaryPrimitives.WriteDoubleLittleEndian(p.AsSpan(16), tsUs);
        BinaryPrimitives.WriteUInt64LittleEndian(p.AsSpan(26), frame);
        p[38] = type;
        // The count is cast to one byte, so 256 points would store 0.
        p[39] = (byte)points;
        BinaryPrimitives.WriteUInt16LittleEndian(p.AsSpan(42), 33);
        for (int i = 0; i < points; i++)
        {
            int b = hs + 33 * i;
            BinaryPrimitives.WriteInt16LittleEndian(p.AsSpan(b), (short)(100 * i));
            BinaryPrimitives.WriteUInt16LittleEndian(p.AsSpan(b + 6), (ushort)i);
            // The low bits hold 1000 + 100 * i, then 50 sits at bit 17 and 3 at bit 26. For i = 2
            // this is 1200 + 6553600 + 201326592 = 207881392. The low value stays under 2^17 for
            // every i a byte count allows, so the parts never overlap.
            BinaryPrimitives.WriteUInt32LittleEndian(p.AsSpan(b + 17), (uint)(1000 + 100 * i) | 50u << 17 | 3u << 26);
        }
        return p;
    }

    /// <summary>An xyz packet (type 6): a 70-byte header and 40-byte points.</summary>
    public static byte[] XyzPacket(ulong frame, int points, double tsUs)
    {
        // The header is always 70 bytes, with version byte 2 and type 6 written below.
        var p = new byte[70 + 40 * points];
        BinaryPrimitives.WriteUInt16LittleEndian(p, 0x176A);
        p[2] = 2;
        BinaryPrimitives.WriteUInt32LittleEndian(p.AsSpan(10), (uint)p.Length);
        BinaryPrimitives.WriteDoubleLittleEndian(p.AsSpan(16), tsUs);
        BinaryPrimitives.WriteUInt64LittleEndian(p.AsSpan(26), frame);
        p[38] = 6;
        p[39] = (byte)points;
        BinaryPrimitives.WriteUInt16LittleEndian(p.AsSpan(42), 40);
        for (int i = 0; i < points; i++)
        {
            Span<byte> s = p.AsSpan(70 + 40 * i, 40);
            BinaryPrimitives.WriteSingleLittleEndian(s, i + 1);
            // y is the frame id as a float, such as 100, not the 1-based frame index.
            BinaryPrimitives.WriteSingleLittleEndian(s.Slice(4), frame);
            BinaryPrimitives.WriteSingleLittleEndian(s.Slice(8), 0.5f);
            // Bytes 16 to 21 and 24 to 39 of each point stay zero.
            BinaryPrimitives.WriteSingleLittleEndian(s.Slice(12), i + 2);
            BinaryPrimitives.WriteUInt16LittleEndian(s.Slice(22), (ushort)(10 * i));
        }
        return p;
    }

    /// <summary>The packets of frames firstId.. (two packets a frame, 10 ms apart), made by packet(frame id, points, time).</summary>
    public static List<byte[]> Packets(int frames, Func<ulong, int, double, byte[]> packet, ulong firstId = 100)
    {
        var list = new List<byte[]>();
        for (int f = 1; f <= frames; f++)
        {
            // With the default firstId, frame 1 has id 100.
            ulong id = firstId + (ulong)f - 1;
            // Frames are 10,000 µs apart. The second packet of a frame comes 100 µs after the
            // first.
            double ts = 1.7e15 + f * 10000;
            int n = PointsOf(f);
            // The two packets share the frame id and together hold all n points. Frame 1 (n 2)
            // splits 1 + 1, and frame 2 (n 3) splits 1 + 2.
            list.Add(packet(id, n / 2, ts));
            list.Add(packet(id, n - n / 2, ts + 100));
        }
        return list;
    }

    /// <summary>
    /// The packets are joined back to back with no bytes between them.
    /// </summary>
    public static string PacketFile(string dir, string name, IEnumerable<byte[]> packets) => Write(dir, name, packets.SelectMany(x => x).ToArray());

    /// <summary>
    /// A capture of the packets as UDP datagrams (link 1 Ethernet or 113 Linux cooked), with a VLAN
    /// tag or not, split into IP fragments of at most fragment bytes of IP payload (a multiple of 8;
    /// 96 or more keeps a packet's header in its first fragment).
    /// </summary>
    public static string Pcap(string dir, string name, IEnumerable<byte[]> packets, int link, bool vlan, int fragment = 1480)
    {
        var s = new MemoryStream();
        var w = new BinaryWriter(s);
        // This is the pcap global header: little-endian magic, version 2.4, zone and accuracy 0,
        // snapshot length 65535, then the link type.
        w.Write(0xA1B2C3D4); w.Write((ushort)2); w.Write((ushort)4); w.Write(0); w.Write(0); w.Write(65535); w.Write(link);
        // All fragments of one datagram share ipId, which is raised once per datagram after its
        // fragments.
        ushort ipId = 1;
        // Seconds go up by one per captured frame, and microseconds stay 0.
        uint sec = 1700000000;
        foreach (byte[] payload in packets)
        {
            // The checksum in the 8-byte UDP header is left 0.
            var udp = new byte[8 + payload.Length];
            BinaryPrimitives.WriteUInt16BigEndian(udp, 2368);
            BinaryPrimitives.WriteUInt16BigEndian(udp.AsSpan(2), 8010);
            BinaryPrimitives.WriteUInt16BigEndian(udp.AsSpan(4), (ushort)udp.Length);
            payload.CopyTo(udp, 8);
            for (int off = 0, len; off < udp.Length; off += len)
            {
                // A short last fragment is avoided (a capture keeps no frame under 60 bytes).
                len = udp.Length - off <= fragment ? udp.Length - off : udp.Length - off - fragment < 40 ? fragment - 40 : fragment;
                var link_ = new List<byte>();
                // Ethernet gets 12 zero bytes of addresses. Cooked capture gets the first 14 bytes
                // of the 16-byte header, whose protocol field is the ethertype appended below.
                if (link == 1) link_.AddRange(new byte[12]);
                else link_.AddRange(new byte[] { 0, 0, 0, 1, 0, 6, 0, 1, 2, 3, 4, 5, 0, 0 });
                // This is an 802.1Q tag with VLAN id 5, placed ahead of the ethertype.
                if (vlan) link_.AddRange(new byte[] { 0x81, 0x00, 0x00, 0x05 });
                link_.AddRange(new byte[] { 0x08, 0x00 });
                var ip = new byte[20];
                // Version 4 with a header length of 5 words gives a 20-byte header with no
                // options. The header checksum is left 0.
                ip[0] = 0x45;
                BinaryPrimitives.WriteUInt16BigEndian(ip.AsSpan(2), (ushort)(20 + len));
                BinaryPrimitives.WriteUInt16BigEndian(ip.AsSpan(4), ipId);
                // The offset is counted in 8-byte units, so every fragment but the last must be a
                // multiple of 8 long. 0x2000 (more fragments) is set on all but the last fragment.
                BinaryPrimitives.WriteUInt16BigEndian(ip.AsSpan(6), (ushort)((off / 8) | (off + len < udp.Length ? 0x2000 : 0)));
                // TTL 64 and protocol 17, which is UDP.
                ip[8] = 64; ip[9] = 17;
                ip[12] = 10; ip[15] = 91; ip[16] = 10; ip[19] = 2;
                byte[] frame = link_.Concat(ip).Concat(udp.Skip(off).Take(len)).ToArray();
                // The record header holds seconds, 0 microseconds, then the captured and original
                // lengths, which are equal.
                w.Write(sec++); w.Write(0); w.Write(frame.Length); w.Write(frame.Length); w.Write(frame);
            }
            ipId++;
        }
        return Write(dir, name, s.ToArray());
    }

    // ---- ROS bag v2.0 ----

    static byte[] Field(string name, byte[] value) => BitConverter.GetBytes(name.Length + 1 + value.Length).Concat(Encoding.ASCII.GetBytes(name + "=")).Concat(value).ToArray();
    static byte[] Field(string name, string value) => Field(name, Encoding.ASCII.GetBytes(value));
    /// <summary>
    /// A record is the header length, the header, the data length, then the data.
    /// </summary>
    static byte[] Record(byte[] header, byte[] data) => BitConverter.GetBytes(header.Length).Concat(header).Concat(BitConverter.GetBytes(data.Length)).Concat(data).ToArray();
    static byte[] Op(byte op) => Field("op", new[] { op });
    static byte[] U32(uint v) => BitConverter.GetBytes(v);
    /// <summary>
    /// Stamp i is 1700000000 s plus i * 10 ms in nanoseconds: i = 3 gives 30,000,000 ns.
    /// </summary>
    static byte[] Time(int i) => U32(1700000000).Concat(U32((uint)(i * 10_000_000))).ToArray();
    static byte[] RosString(string s) => U32((uint)s.Length).Concat(Encoding.ASCII.GetBytes(s)).ToArray();
    /// <summary>
    /// A std_msgs Header is seq, the stamp for seq, then frame_id "lidar".
    /// </summary>
    static byte[] RosHeader(int seq) => U32((uint)seq).Concat(Time(seq)).Concat(RosString("lidar")).ToArray();

    /// <summary>A sensor_msgs/PointCloud2 of float x y z intensity.</summary>
    static byte[] PointCloud2Msg(int seq, int points, float y)
    {
        var m = new List<byte>(RosHeader(seq));
        // Height is 1 and width is the point count, followed by the 4-entry field list.
        m.AddRange(U32(1)); m.AddRange(U32((uint)points)); m.AddRange(U32(4));
        string[] names = { "x", "y", "z", "intensity" };
        // Each PointField is its name, offset 4 * i, datatype 7 (FLOAT32) and count 1.
        for (int i = 0; i < 4; i++) { m.AddRange(RosString(names[i])); m.AddRange(U32((uint)(4 * i))); m.Add(7); m.AddRange(U32(1)); }
        // This writes is_bigendian false and a point_step of 16. Then come row_step and the length
        // prefix of data, both 16 bytes per point.
        m.Add(0); m.AddRange(U32(16)); m.AddRange(U32((uint)(16 * points))); m.AddRange(U32((uint)(16 * points)));
        for (int p = 0; p < points; p++)
            foreach (float v in new float[] { p + 1, y, 0.5f, 10 * p }) m.AddRange(BitConverter.GetBytes(v));
        // The last byte is is_dense, set to true.
        m.Add(1);
        return m.ToArray();
    }

    /// <summary>A 2x1 rgb8 sensor_msgs/Image.</summary>
    static byte[] ImageMsg(int seq) => RosHeader(seq).Concat(U32(1)).Concat(U32(2)).Concat(RosString("rgb8")).Concat(new byte[] { 0 }).Concat(U32(6))
        .Concat(U32(6)).Concat(new byte[] { 255, 0, 0, 0, 255, 0 }).ToArray();

    /// <summary>
    /// A bag with one uncompressed chunk: topic /points (frames frames), topic /points_b (one
    /// 7-point frame) and the image topic /camera (one image a frame). A frame holds points points
    /// when that is given.
    /// </summary>
    public static string Bag(string dir, string name, int frames, int points = 0)
    {
        // The ids 0, 1 and 2 are the conn values that the message records below refer to.
        var conns = new (uint id, string topic, string type)[] { (0, "/points", "sensor_msgs/PointCloud2"), (1, "/points_b", "sensor_msgs/PointCloud2"), (2, "/camera", "sensor_msgs/Image") };
        // A connection record (op 7) carries conn and topic in its header. Its data holds topic,
        // type, an md5sum of "0" and an empty definition.
        byte[] ConnRecord((uint id, string topic, string type) c) => Record(Op(7).Concat(Field("conn", U32(c.id))).Concat(Field("topic", c.topic)).ToArray(),
            Field("topic", c.topic).Concat(Field("type", c.type)).Concat(Field("md5sum", "0")).Concat(Field("message_definition", "")).ToArray());
        byte[] Message(uint conn, int i, byte[] body) => Record(Op(2).Concat(Field("conn", U32(conn))).Concat(Field("time", Time(i))).ToArray(), body);

        var chunk = new List<byte>();
        // The connection records lead the chunk, ahead of every message that refers to them.
        foreach (var c in conns) chunk.AddRange(ConnRecord(c));
        for (int f = 1; f <= frames; f++)
        {
            // In each frame the image comes before the points, and both carry Time(f).
            chunk.AddRange(Message(2, f, ImageMsg(f)));
            chunk.AddRange(Message(0, f, PointCloud2Msg(f, points > 0 ? points : PointsOf(f), f)));
        }
        // /points_b gets one 7-point message at stamp 1 with y = 9, after all /points messages.
        chunk.AddRange(Message(1, 1, PointCloud2Msg(1, 7, 9)));

        const int headerSize = 4096;
        // The size field is the byte count of the uncompressed chunk data.
        byte[] chunkRecord = Record(Op(5).Concat(Field("compression", "none")).Concat(Field("size", U32((uint)chunk.Count))).ToArray(), chunk.ToArray());
        // 13 is the length of the version line. The index starts right after the padded header and
        // the chunk.
        ulong indexPos = (ulong)(13 + headerSize + chunkRecord.Length);
        byte[] head = Op(3).Concat(Field("index_pos", BitConverter.GetBytes(indexPos))).Concat(Field("conn_count", U32(3))).Concat(Field("chunk_count", U32(1))).ToArray();
        // The padding makes the header record exactly headerSize bytes: 4 + head + 4 + padding =
        // 4096.
        byte[] bagHeader = Record(head, Enumerable.Repeat((byte)' ', headerSize - 8 - head.Length).ToArray());

        var file = new List<byte>(Encoding.ASCII.GetBytes("#ROSBAG V2.0\n"));
        file.AddRange(bagHeader);
        file.AddRange(chunkRecord);
        foreach (var c in conns) file.AddRange(ConnRecord(c));
        // Chunk info (op 6) points chunk_pos at the chunk, just past the header, and lists 3
        // connections.
        byte[] info = Op(6).Concat(Field("ver", U32(1))).Concat(Field("chunk_pos", BitConverter.GetBytes((ulong)(13 + headerSize)))).Concat(Field("start_time", Time(1)))
            .Concat(Field("end_time", Time(frames))).Concat(Field("count", U32(3))).ToArray();
        // The data holds a count pair for each connection: conn 0 has frames messages, conn 1 has
        // 1, and conn 2 has frames. No index data records (op 4) are written.
        file.AddRange(Record(info, U32(0).Concat(U32((uint)frames)).Concat(U32(1)).Concat(U32(1)).Concat(U32(2)).Concat(U32((uint)frames)).ToArray()));
        return Write(dir, name, file.ToArray());
    }

    // ---- Apollo cyber record ----

    static void Section(Stream s, SectionType type, object message, int slot = 0)
    {
        var body = new MemoryStream();
        ProtoBuf.Serializer.NonGeneric.Serialize(body, message);
        // Each section is an int32 type, 4 zero bytes, an 8-byte body length (Length is a long),
        // then the body.
        s.Write(BitConverter.GetBytes((int)type));
        s.Write(new byte[4]);
        s.Write(BitConverter.GetBytes(body.Length));
        body.WriteTo(s);
        // Zeros pad the section out to slot bytes. A body longer than slot is written whole.
        if (slot > body.Length) s.Write(new byte[slot - body.Length]);
    }

    /// <summary>The payload of a point channel: ScanCloud, PointCloud2 or PointCloud, by name.</summary>
    static byte[] PointMessage(string kind, int frame, int points)
    {
        var body = new MemoryStream();
        // The end time of frame f is the base plus f * 10 ms.
        ulong ns = 1_700_000_000_000_000_000UL + (ulong)frame * 10_000_000;
        switch (kind)
        {
            case "ScanCloud":
                var sc = new Galrania.ScanCloud { Idx = (ulong)frame, FrameNsEnd = ns };
                // ScanCloud stores polar points: angle 100 * p, radius 100 + 100 * p. The other
                // two kinds store x = p + 1 and y = frame.
                for (int p = 0; p < points; p++) sc.Points.Add(new Galrania.PointHVRIT { HAngle = 100 * p, VAngle = 0, Radius = (uint)(100 + 100 * p), Intensity = (uint)(10 * p) });
                ProtoBuf.Serializer.Serialize(body, sc);
                break;
            case "PointCloud2":
                var pc2 = new Galrania.PointCloud2 { Idx = (ulong)frame, FrameNsEnd = ns };
                for (int p = 0; p < points; p++) pc2.Points.Add(new Galrania.PointXYZITL { X = p + 1, Y = frame, Z = 0.5f, Intensity = 10 * p });
                ProtoBuf.Serializer.Serialize(body, pc2);
                break;
            default:
                var pc = new Galrania.PointCloud { Idx = (ulong)frame, FrameNsEnd = ns };
                for (int p = 0; p < points; p++) pc.Points.Add(new Galrania.PointXYZIT { X = p + 1, Y = frame, Z = 0.5f, Intensity = (uint)(10 * p) });
                ProtoBuf.Serializer.Serialize(body, pc);
                break;
        }
        return body.ToArray();
    }

    /// <summary>
    /// An Apollo cyber record: each point channel (named /apollo/lidar/&lt;kind&gt;, kind ScanCloud,
    /// PointCloud2 or PointCloud) holds frames frames; the box channel /apollo/perception/Boxes holds
    /// frame f's f boxes, ahead of the frame's points. One chunk a frame.
    /// </summary>
    public static string Record(string dir, string name, int frames, params string[] kinds)
    {
        var s = new MemoryStream();
        // ChunkNumber equals frames, since each frame below writes one chunk header and one chunk
        // body.
        Section(s, SectionType.SectionHeader, new Header { MajorVersion = 1, ChunkNumber = (ulong)frames }, 2048);
        // The point channels come in kinds order, then the box channel. All of them declare the
        // same MessageType.
        var channels = kinds.Select(k => "/apollo/lidar/" + k).Append("/apollo/perception/Boxes").ToList();
        foreach (string c in channels) Section(s, SectionType.SectionChannel, new Channel { Name = c, MessageType = "apollo.drivers.PointCloud" });
        for (int f = 1; f <= frames; f++)
        {
            var chunk = new ChunkBody();
            foreach (string k in kinds)
                chunk.Messages.Add(new SingleMessage { ChannelName = "/apollo/lidar/" + k, Time = (ulong)f, Content = PointMessage(k, f, PointsOf(f)) });
            var boxes = new Boxes { Idx = (uint)f };
            // Frame f gets f boxes. Box b sits at x = b with track id b, so frame 1 has one box.
            for (int b = 0; b < f; b++) boxes.Boxs.Add(new Box { PositionX = b, PositionY = 2, PositionZ = 0, Length = 4, Width = 2, Height = 1.5f, PoseW = 1, ObjectType = 1, TrackId = (ulong)b });
            var boxBody = new MemoryStream();
            ProtoBuf.Serializer.Serialize(boxBody, boxes);
            // Inserting at 0 puts the boxes ahead of every point message in the chunk.
            chunk.Messages.Insert(0, new SingleMessage { ChannelName = "/apollo/perception/Boxes", Time = (ulong)f, Content = boxBody.ToArray() });
            // The message count is the number of kinds plus one for the boxes.
            Section(s, SectionType.SectionChunkHeader, new ChunkHeader { MessageNumber = (ulong)chunk.Messages.Count });
            Section(s, SectionType.SectionChunkBody, chunk);
        }
        // The record ends with an empty index section.
        Section(s, SectionType.SectionIndex, new apollo.cyber.proto.Index());
        return Write(dir, name, s.ToArray());
    }
}
