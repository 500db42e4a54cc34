// LocalDataPlayer: the ROS bag (v2.0) reader - topics and counts from the index, point cloud frames, image topic pictures.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Draverix;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// The only message type read as point cloud frames; other types never become points.
        /// </summary>
        const string BagPointType = "sensor_msgs/PointCloud2";

        /// <summary>What a bag's index (connection and chunk info records) tells.</summary>
        class BagIndex
        {
            /// <summary>
            /// One entry per connection record; several connections may share a topic, so topic
            /// lookups loop over all of them.
            /// </summary>
            public readonly List<(uint conn, string topic, string type)> connections = new List<(uint, string, string)>();
            /// <summary>
            /// Messages per connection id, summed over every chunk info record.
            /// </summary>
            public readonly Dictionary<uint, int> counts = new Dictionary<uint, int>();
            /// <summary>
            /// Earliest chunk start in seconds; 0 means no chunk info has been read yet.
            /// </summary>
            public double startTime;

            public static bool IsImage(string type) => type == "sensor_msgs/Image" || type == "sensor_msgs/CompressedImage";

            /// <summary>Point cloud (or image) topics, each once, in connection order.</summary>
            public List<string> Topics(bool pointClouds)
            {
                var topics = new List<string>();
                // A topic recorded under more than one connection is added once, at its first
                // connection's place.
                foreach (var c in connections)
                    if ((pointClouds ? c.type == BagPointType : IsImage(c.type)) && !topics.Contains(c.topic))
                        topics.Add(c.topic);
                return topics;
            }

            /// <summary>topic if the bag has it as a point cloud topic, else its first one (null if none).</summary>
            public string PointTopic(string topic)
            {
                List<string> topics = Topics(true);
                // Example: asking for /a when the point topics are /b and /c gives /b; a null
                // topic takes the same fallback.
                return topic != null && topics.Contains(topic) ? topic : topics.Count > 0 ? topics[0] : null;
            }

            public int Count(string topic)
            {
                // Sums the counts of every connection on the topic; a topic with no chunk info
                // counts gives 0.
                int n = 0;
                foreach (var c in connections)
                    if (c.topic == topic && counts.TryGetValue(c.conn, out int k))
                        n += k;
                return n;
            }
        }

        /// <summary>The point cloud topic chosen in the bag topic selector, or null.</summary>
        static string SelectedBagTopic()
        {
            var ui = LocalDataConverterUIController.Instance;
            if (ui == null)
                return null;
            var selector = ui.bagTopicSelector;
            // The selector's item wins when its index is valid; otherwise the stored selectedTopic
            // text is used, with empty meaning none.
            if (selector != null && selector.itemList.Count > 0 && selector.index >= 0 && selector.index < selector.itemList.Count)
                return selector.itemList[selector.index].itemTitle;
            return string.IsNullOrEmpty(ui.selectedTopic) ? null : ui.selectedTopic;
        }

        /// <summary>Reads one bag record: its header fields (name -> value) and its data. False at the end.</summary>
        static bool ReadBagRecord(Stream s, out Dictionary<string, byte[]> fields, out byte[] data)
        {
            // Record layout, little-endian: int32 header length, header bytes, int32 data length,
            // data bytes.
            fields = null;
            data = null;
            byte[] len = new byte[4];
            // With throwOnEndOfStream false, ReadAtLeast returns fewer bytes at the end of the
            // stream instead of throwing, so reading stops with false.
            if (s.ReadAtLeast(len, 4, false) < 4)
                return false;
            int headerLen = BinaryPrimitives.ReadInt32LittleEndian(len);
            // A negative length, or one running past the stream's end, also stops reading, so a
            // truncated file does not cause an oversized allocation.
            if (headerLen < 0 || headerLen > s.Length - s.Position)
                return false;
            byte[] header = new byte[headerLen];
            s.ReadExactly(header);
            fields = ParseBagFields(header);
            // From here a false return leaves fields set but data null.
            if (s.ReadAtLeast(len, 4, false) < 4)
                return false;
            int dataLen = BinaryPrimitives.ReadInt32LittleEndian(len);
            if (dataLen < 0 || dataLen > s.Length - s.Position)
                return false;
            data = new byte[dataLen];
            s.ReadExactly(data);
            return true;
        }

        /// <summary>Fields of a bag header (or connection header): int32 length, then "name=value".</summary>
        static Dictionary<string, byte[]> ParseBagFields(byte[] header)
        {
            var fields = new Dictionary<string, byte[]>();
            int p = 0;
            // Each field is an int32 length n, then n bytes of name=value; a bad length stops
            // parsing and keeps the fields read so far.
            while (p + 4 <= header.Length)
            {
                int n = BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(p));
                p += 4;
                if (n < 0 || p + n > header.Length)
                    break;
                // Fields without '=' are skipped, and values stay raw bytes because many are
                // binary numbers; topic=/scan gives name topic and value /scan.
                int eq = Array.IndexOf(header, (byte)'=', p, n);
                if (eq > 0)
                    fields[Encoding.UTF8.GetString(header, p, eq - p)] = header.AsSpan(eq + 1, p + n - eq - 1).ToArray();
                p += n;
            }
            return fields;
        }

        static string BagText(Dictionary<string, byte[]> f, string name) => f.TryGetValue(name, out byte[] v) ? Encoding.UTF8.GetString(v) : null;
        /// <summary>
        /// Reads the first four bytes; a missing or shorter field yields 0, which callers cannot
        /// tell from a real 0.
        /// </summary>
        static uint BagUint(Dictionary<string, byte[]> f, string name) => f.TryGetValue(name, out byte[] v) && v.Length >= 4 ? BinaryPrimitives.ReadUInt32LittleEndian(v) : 0;

        /// <summary>Opens a bag and checks its "#ROSBAG V2.0" line; null if it is not one.</summary>
        static FileStream OpenBag(string path)
        {
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            byte[] magic = new byte[13];
            // On success the stream sits right after the 13-byte line, where the bag header record
            // begins; the caller owns and disposes it.
            if (fs.ReadAtLeast(magic, 13, false) == 13 && Encoding.ASCII.GetString(magic) == "#ROSBAG V2.0\n")
                return fs;
            fs.Dispose();
            return null;
        }

        /// <summary>Connections, messages per connection and start time, from the records at the bag's index position.</summary>
        BagIndex ReadBagIndex(string path)
        {
            var bag = new BagIndex();
            using FileStream fs = OpenBag(path);
            // The first record is the bag header; any failure returns an empty index, so counts
            // are 0 and point topics are null.
            if (fs == null || !ReadBagRecord(fs, out var head, out _))
                return bag;
            // index_pos is a uint64 file offset of the index section; conn_count and chunk_count
            // are only stored here.
            bag_header.index_pos_value = head.TryGetValue("index_pos", out byte[] pos) && pos.Length >= 8 ? BinaryPrimitives.ReadUInt64LittleEndian(pos) : 0;
            bag_header.conn_count_value = BagUint(head, "conn_count");
            bag_header.chunk_count_value = BagUint(head, "chunk_count");
            if (bag_header.index_pos_value == 0 || bag_header.index_pos_value >= (ulong)fs.Length)
                return bag;
            fs.Seek((long)bag_header.index_pos_value, SeekOrigin.Begin);
            // Reads every record from the index position to the end of the file.
            while (ReadBagRecord(fs, out var f, out byte[] data))
            {
                // The op field is one byte giving the record kind; a record without it counts as 0
                // and is ignored.
                byte op = f.TryGetValue("op", out byte[] o) ? o[0] : (byte)0;
                if (op == 0x07)
                {
                    // A connection record's topic comes from its record header, and its type from
                    // the connection header held in its data.
                    var conn = ParseBagFields(data);
                    bag.connections.Add((BagUint(f, "conn"), BagText(f, "topic"), BagText(conn, "type")));
                }
                else if (op == 0x06)
                {
                    if (f.TryGetValue("start_time", out byte[] t) && t.Length >= 8)
                    {
                        // start_time is uint32 seconds then uint32 nanoseconds: 100 s and
                        // 500000000 ns give 100.5.
                        double start = BinaryPrimitives.ReadUInt32LittleEndian(t) + BinaryPrimitives.ReadUInt32LittleEndian(t.AsSpan(4)) * 1e-9;
                        if (bag.startTime == 0 || start < bag.startTime)
                            bag.startTime = start;
                    }
                    // Chunk info data is a list of 8-byte pairs, connection id then message count;
                    // a trailing partial pair is ignored.
                    for (int i = 0; i + 8 <= data.Length; i += 8)
                    {
                        uint conn = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(i));
                        bag.counts[conn] = (bag.counts.TryGetValue(conn, out int n) ? n : 0) + (int)BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(i + 4));
                    }
                }
            }
            return bag;
        }

        /// <summary>Message count of a bag's point cloud topic: the first one when converting, else the chosen one.</summary>
        public int GetFrameCount_BAG(string openfile, bool isConvert)
        {
            BagIndex bag = ReadBagIndex(openfile);
            // Converting always counts the bag's first point cloud topic; playing counts the
            // selected one, falling back to the first.
            return bag.Count(bag.PointTopic(isConvert ? null : SelectedBagTopic()));
        }

        /// <summary>
        /// The top-level records of a bag with the records of each uncompressed chunk in place of
        /// the chunk. Compressed chunks (bz2, lz4) are skipped with a warning.
        /// </summary>
        IEnumerable<(Dictionary<string, byte[]> fields, byte[] data)> BagRecords(Stream fs)
        {
            // Lazy: records are read only as the caller enumerates, so fs.Position tracks how far
            // the caller has got.
            bool warned = false;
            while (ReadBagRecord(fs, out var f, out byte[] data))
            {
                // Anything other than a chunk (op 0x05) passes through as it is, including the
                // index records after the chunks.
                if (!f.TryGetValue("op", out byte[] op) || op[0] != 0x05)
                {
                    yield return (f, data);
                    continue;
                }
                // chunk keeps the header values of the last chunk seen.
                chunk.compression_value = BagText(f, "compression");
                chunk.size_value = BagUint(f, "size");
                // Only uncompressed chunks are unpacked; a compressed chunk's messages are
                // dropped, and the warning is logged once per enumeration.
                if (chunk.compression_value != "none")
                {
                    if (!warned)
                        Debug.LogWarning("bag chunks compressed with " + chunk.compression_value + " are not read");
                    warned = true;
                    continue;
                }
                // A chunk's data is itself a run of records in the same layout, read here from
                // memory.
                using var inner = new MemoryStream(data);
                while (ReadBagRecord(inner, out var f2, out byte[] d2))
                    yield return (f2, d2);
            }
        }

        /// <summary>
        /// The point cloud messages of a bag's topic (the chosen one, or the first when converting)
        /// as frames, from message number offset (1-based). Points are read with GetAttributeValue;
        /// the intensity (or reflectance) value goes to refl_intensity, refl and intensity. While
        /// playing, the chosen image topic's messages are queued in picByteArrQueue.
        /// </summary>
        public IEnumerable<beltarix_cframe_pcd> Getcframe_Bag(string openfile, long offset, bool isConvert)
        {
            // As an iterator, even this reset and the index read run only when enumeration starts,
            // and again for each new enumeration.
            ResetBagMsgData();
            BagIndex bag = ReadBagIndex(openfile);
            string topic = bag.PointTopic(isConvert ? null : SelectedBagTopic());
            List<string> imageTopics = bag.Topics(false);
            // The image topic is picked by position in the bag's image topic list; an out-of-range
            // index, or converting, means no images.
            string imageTopic = !isConvert && galrania_conn_img_id >= 0 && galrania_conn_img_id < imageTopics.Count ? imageTopics[galrania_conn_img_id] : null;
            // Connection ids are mapped from connection records as they are met, so a message
            // whose connection has not appeared yet is skipped.
            var conns = new Dictionary<uint, (string topic, string type)>();
            var connList = new List<Connection>();
            using FileStream fs = OpenBag(openfile);
            // A bag that fails to open or has no point cloud topic gives an empty sequence.
            if (fs == null || topic == null)
                yield break;
            // Counts every point cloud message of the topic, skipped ones included, so frame
            // numbers are 1-based.
            uint frame = 0;
            foreach (var (f, data) in BagRecords(fs))
            {
                byte op = f.TryGetValue("op", out byte[] o) ? o[0] : (byte)0;
                if (op == 0x07)
                {
                    var header = ParseBagFields(data);
                    Connection c = new Connection();
                    c.connectHeader.conn_value = BagUint(f, "conn");
                    c.connectHeader.topic_value = BagText(f, "topic");
                    c.connectData.connect_type_value = BagText(header, "type");
                    c.connectData.connect_md5sum_value = BagText(header, "md5sum");
                    conns[c.connectHeader.conn_value] = (c.connectHeader.topic_value, c.connectData.connect_type_value);
                    connList.Add(c);
                    // Rebuilt on every connection so it always holds all connections seen so far.
                    connectionArray = connList.ToArray();
                    continue;
                }
                // Only message data records (op 0x02) carry messages.
                if (op != 0x02 || !conns.TryGetValue(BagUint(f, "conn"), out var conn))
                    continue;
                message_header.op_value = op;
                message_header.conn_value = BagUint(f, "conn");
                // The record time's 8 bytes are kept as one raw little-endian integer.
                message_header.time_value = f.TryGetValue("time", out byte[] t) && t.Length >= 8 ? BinaryPrimitives.ReadUInt64LittleEndian(t) : 0;
                message_header.data_len = (uint)data.Length;
                galrania_conn_id = (int)message_header.conn_value;
                // Images are handled before point frames are counted, so frame is the number of
                // point frames already passed; with offset 10, images are queued once frame
                // reaches 9.
                if (conn.topic == imageTopic && BagIndex.IsImage(conn.type))
                {
                    // Pictures before the start frame are not shown.
                    if (frame + 1 < offset)
                        continue;
                    QueueBagImage(data, conn.type == "sensor_msgs/Image");
                    continue;
                }
                if (conn.topic != topic || conn.type != BagPointType)
                    continue;
                frame++;
                frame_id = frame;
                // Example: converting with MaxFrameCount_bagtopic 200, frame 50 gives 25;
                // otherwise it is the share of file bytes read so far.
                bagReadPercent = isConvert && MaxFrameCount_bagtopic > 0 ? 100f * frame / MaxFrameCount_bagtopic : 100f * fs.Position / fs.Length;
                // An offset of 1 or less keeps every frame.
                if (frame < offset)
                    continue;
                // While playing at speed 2 or more, only every PlaySpeed-th frame is yielded, e.g.
                // speed 3 keeps frames 3, 6 and 9.
                if (!isConvert && LocalDataController.Instance.PlaySpeed >= 2 && frame % LocalDataController.Instance.PlaySpeed != 0)
                    continue;
                yield return ReadPointCloud2(data, frame);
            }
            // Only reached when every record has been read; a caller that stops early leaves the
            // last percentage.
            bagReadPercent = 100;
        }

        /// <summary>Reads a ROS string (uint32 length, bytes) at p.</summary>
        static string RosString(byte[] d, ref int p)
        {
            int n = (int)BinaryPrimitives.ReadUInt32LittleEndian(d.AsSpan(p));
            string s = Encoding.UTF8.GetString(d, p + 4, n);
            // p ends just past the string's bytes.
            p += 4 + n;
            return s;
        }

        static uint RosUint(byte[] d, ref int p)
        {
            uint v = BinaryPrimitives.ReadUInt32LittleEndian(d.AsSpan(p));
            p += 4;
            return v;
        }

        /// <summary>
        /// Reads the std_msgs/Header at the start of a message into stdmsg_header; time1 gets its
        /// stamp in seconds. Returns the header's frame_id text.
        /// </summary>
        string ReadRosHeader(byte[] d, ref int p)
        {
            // Field order is fixed by std_msgs/Header: seq, stamp seconds, stamp nanoseconds,
            // frame_id.
            stdmsg_header.seq = RosUint(d, ref p);
            stdmsg_header.stamp_sec = RosUint(d, ref p);
            stdmsg_header.stamp_nsec = RosUint(d, ref p);
            // The length is only peeked; RosString reads it again and advances p.
            stdmsg_header.frame_id_len = BinaryPrimitives.ReadUInt32LittleEndian(d.AsSpan(p));
            stdmsg_header.frame_id = RosString(d, ref p);
            // Example: stamp 12 s and 250000000 ns give time1 12.25.
            destimalTime = stdmsg_header.stamp_nsec * 1e-9;
            time1 = stdmsg_header.stamp_sec + destimalTime;
            return stdmsg_header.frame_id;
        }

        /// <summary>
        /// PointField datatype codes 1 to 8, from INT8 through FLOAT64, looked up as code minus 1.
        /// </summary>
        static readonly DataTypeReadFromPc[] RosDataTypes =
        {
            DataTypeReadFromPc.SByte, DataTypeReadFromPc.Byte, DataTypeReadFromPc.Int16, DataTypeReadFromPc.Uint16,
            DataTypeReadFromPc.Int32, DataTypeReadFromPc.Uint32, DataTypeReadFromPc.Float32, DataTypeReadFromPc.Float64,
        };

        /// <summary>
        /// One sensor_msgs/PointCloud2 message as a frame (little-endian data). Points whose x, y or
        /// z is NaN are left out. Fields are taken by name: x y z, intensity/reflectance, ring or
        /// scanline (scan_id), scan_idx, channel, roi, facet, is_2nd_return, multi_return,
        /// confid_level, flag(s), elongation, timestamp/time (else the header stamp).
        /// </summary>
        beltarix_cframe_pcd ReadPointCloud2(byte[] d, uint frame)
        {
            int p = 0;
            frame_IDName = ReadRosHeader(d, ref p);
            // height and width are skipped; the point count comes from the data length instead.
            RosUint(d, ref p);
            RosUint(d, ref p);
            int nFields = (int)RosUint(d, ref p);
            name_array = new string[nFields];
            stdMsgsPointFields = new stdMsgPoint[nFields];
            int[] types = new int[nFields];
            for (int i = 0; i < nFields; i++)
            {
                stdMsgPoint.name_len = BinaryPrimitives.ReadUInt32LittleEndian(d.AsSpan(p));
                stdMsgPoint.name = name_array[i] = RosString(d, ref p);
                stdMsgPoint.offset = RosUint(d, ref p);
                stdMsgPoint.datatype = d[p];
                p += 1;
                stdMsgPoint.count = RosUint(d, ref p);
                stdMsgsPointFields[i] = stdMsgPoint;
                // Unknown datatype codes become -1, and that field is never read.
                types[i] = stdMsgPoint.datatype >= 1 && stdMsgPoint.datatype <= 8 ? (int)RosDataTypes[stdMsgPoint.datatype - 1] : -1;
            }
            // Skips the is_bigendian byte; the data is always read as little-endian.
            p += 1;
            int pointStep = (int)RosUint(d, ref p);
            // row_step is skipped.
            RosUint(d, ref p);
            int dataLen = (int)RosUint(d, ref p);
            int dataStart = p;
            has_is_2nd_return = Array.IndexOf(name_array, "is_2nd_return") >= 0;
            has_flags = Array.IndexOf(name_array, "flag") >= 0 || Array.IndexOf(name_array, "flags") >= 0;

            // Example: 4800 data bytes with a 32-byte step give 150 points; leftover bytes are
            // ignored, and a step of 0 gives none.
            pointCount = pointStep > 0 ? dataLen / pointStep : 0;
            beltarix_cframe_pcd cframe = new beltarix_cframe_pcd { frame_id = frame, ts_us_start = time1, size = (ulong)dataLen };
            // Sized for every point, but dropped NaN points leave an unfilled tail; item_number
            // says how many entries are used.
            beltarix_point_pcd[] points = new beltarix_point_pcd[pointCount];
            // Scratch copy of one point, so field offsets count from the point's start.
            field_xyz = new byte[pointStep];
            uint n = 0;
            for (int i = 0; i < pointCount; i++)
            {
                Array.Copy(d, dataStart + i * pointStep, field_xyz, 0, pointStep);
                beltarix_point_pcd = new beltarix_point_pcd { ts_us_start = time1, frame_id = frame };
                for (int k = 0; k < nFields; k++)
                {
                    if (types[k] < 0)
                        continue;
                    // Every field is read as a double and then converted by name; unknown names
                    // are read and dropped, and a field with count above 1 gives only its first
                    // element.
                    double v = GetAttributeValue<double>(types[k], field_xyz, (int)stdMsgsPointFields[k].offset);
                    switch (name_array[k])
                    {
                        case "x": beltarix_point_pcd.x = (float)v; break;
                        case "y": beltarix_point_pcd.y = (float)v; break;
                        case "z": beltarix_point_pcd.z = (float)v; break;
                        case "intensity":
                        case "reflectance":
                            // Clamping then the cast truncate: 300.7 becomes 300, -5 becomes 0,
                            // and anything above 65535 becomes 65535.
                            beltarix_point_pcd.refl_intensity = beltarix_point_pcd.refl = beltarix_point_pcd.intensity = (ushort)Math.Clamp(v, 0, ushort.MaxValue);
                            break;
                        case "ring":
                        case "scanline":
                        case "scan_id": beltarix_point_pcd.scan_id = (ushort)v; break;
                        case "scan_idx": beltarix_point_pcd.scan_idx = (ushort)v; break;
                        case "channel": beltarix_point_pcd.channel = (byte)v; break;
                        case "roi": beltarix_point_pcd.roi = (byte)v; break;
                        case "facet": beltarix_point_pcd.facet = (byte)v; break;
                        case "is_2nd_return": beltarix_point_pcd.is_2nd_return = (byte)v; break;
                        case "multi_return": beltarix_point_pcd.multi_return = (byte)v; break;
                        case "confid_level": beltarix_point_pcd.confid_level = (byte)v; break;
                        case "flag":
                        case "flags": beltarix_point_pcd.flag = (byte)v; break;
                        case "elongation": beltarix_point_pcd.elongation = (byte)v; break;
                        case "timestamp":
                        // A per-point time replaces the header stamp for that point only.
                        case "time": beltarix_point_pcd.ts_us_start = v; break;
                    }
                }
                // A point with any NaN coordinate is dropped without taking a slot.
                if (float.IsNaN(beltarix_point_pcd.x) || float.IsNaN(beltarix_point_pcd.y) || float.IsNaN(beltarix_point_pcd.z))
                    continue;
                // Distance from the origin, e.g. (3, 4, 0) gives 5.
                beltarix_point_pcd.radius = MathF.Sqrt(beltarix_point_pcd.x * beltarix_point_pcd.x + beltarix_point_pcd.y * beltarix_point_pcd.y + beltarix_point_pcd.z * beltarix_point_pcd.z);
                points[n++] = beltarix_point_pcd;
            }
            cframe.item_number = n;
            cframe.pcd_cpoints = points;
            return cframe;
        }

        /// <summary>
        /// Queues the pixels of a sensor_msgs/Image (raw, pic_format = its encoding, with width and
        /// height) or sensor_msgs/CompressedImage (pic_format = its format, e.g. "jpeg").
        /// </summary>
        void QueueBagImage(byte[] d, bool raw)
        {
            // Raw layout: header, height, width, encoding, one is_bigendian byte and a uint32 step
            // (both skipped), then length-prefixed pixels; compressed layout: header, format, then
            // the bytes.
            int p = 0;
            frame_IDName_pic = ReadRosHeader(d, ref p);
            frame_id_pic++;
            if (raw)
            {
                // height, width and pic_format are shared fields; ShowBagImage reads the values
                // the latest queued image set, not values stored with each array.
                height = (int)RosUint(d, ref p);
                width = (int)RosUint(d, ref p);
                pic_format = RosString(d, ref p);
                p += 1 + 4;
            }
            else
            {
                pic_format = RosString(d, ref p);
            }
            imgByteLen = (int)RosUint(d, ref p);
            // ToArray copies just the pixel bytes out of the message.
            imgByteArr = d.AsSpan(p, imgByteLen).ToArray();
            picByteArrQueue.Enqueue(imgByteArr);
        }

        /// <summary>Shows a queued bag image in the video panel: a jpeg/png as is, a raw rgb8/bgr8/rgba8/bgra8/mono8 image pixel by pixel.</summary>
        void ShowBagImage(byte[] img)
        {
            // Any format outside the five raw encodings, such as jpeg or png, goes to LoadImage,
            // which also resizes the texture.
            string format = (pic_format ?? "").ToLower();
            // One texture is reused across calls.
            if (texture == null)
                texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            int channels = format switch { "rgb8" => 3, "bgr8" => 3, "rgba8" => 4, "bgra8" => 4, "mono8" => 1, _ => 0 };
            if (channels == 0)
            {
                if (!texture.LoadImage(img))
                    return;
            }
            else
            {
                // Raw images need width*height*channels bytes, e.g. 640x480 rgb8 needs 921600;
                // rows are taken as tightly packed, and the step is not used.
                if (width <= 0 || height <= 0 || img.Length < width * height * channels)
                    return;
                if (texture.width != width || texture.height != height)
                    texture.Reinitialize(width, height);
                // bgr8 and bgra8 swap the red and blue bytes; alpha bytes are ignored, so every
                // pixel is opaque.
                bool bgr = format.StartsWith("bgr");
                var pixels = new Color32[width * height];
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        // Example: rgba8 at width 4, pixel (2, 1) starts at byte (1*4+2)*4 = 24.
                        int s = (y * width + x) * channels;
                        // mono8 copies its one byte into red, green and blue.
                        byte r = img[s], g = channels == 1 ? img[s] : img[s + 1], b = channels == 1 ? img[s] : img[s + 2];
                        // Image rows run top to bottom, texture rows bottom to top.
                        pixels[(height - 1 - y) * width + x] = new Color32(bgr ? b : r, g, bgr ? r : b, 255);
                    }
                texture.SetPixels32(pixels);
                texture.Apply();
            }
            // Reached on both paths unless decoding or the size check returned earlier.
            LocalDataController.Instance.UpdateVideoImage(texture);
        }
    }
}
