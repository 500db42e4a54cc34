// LocalDataPlayer: frame counts and file details (size, frames, topics, first time stamp) for each format.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Draverix;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>Frame count of FilePath (for a bag, of the chosen point cloud topic).</summary>
        public int GetMaxFrameCount()
        {
            if (string.IsNullOrEmpty(FilePath) || !File.Exists(FilePath))
                return 0;
            return GetLocalFileMsg(Path.GetExtension(FilePath).TrimStart('.'), FilePath, false).frames;
        }

        /// <summary>Size, frame count, bag topics, first time stamp and record kind of a file, by its format.</summary>
        public LocalFileMsg GetLocalFileMsg(string format, string fullPath)
        {
            return GetLocalFileMsg(format, fullPath, true);
        }

        LocalFileMsg GetLocalFileMsg(string format, string fullPath, bool firstBagTopic)
        {
            LocalFileMsg lfm = new LocalFileMsg { format = format, fullPath = fullPath };
            if (!File.Exists(fullPath))
                return lfm;
            lfm.size = new FileInfo(fullPath).Length;
            lfm.isSecond = true;
            double ts = 0;
            switch ((format ?? "").ToLower())
            {
                case "pcd":
                    lfm.frames = CountTextOrBinaryFrames(fullPath, false, out ts);
                    break;
                case "csv":
                    lfm.frames = CountTextOrBinaryFrames(fullPath, true, out ts);
                    break;
                case "beltarix_pc":
                case "beltarix_pc_xyz":
                    lfm.frames = CountPacketFrames(fullPath, out ts);
                    // The packet time is in microseconds; the list takes milliseconds.
                    ts /= 1000;
                    lfm.isSecond = false;
                    break;
                case "pcap":
                    lfm.frames = CountPcapFrames(fullPath, out ts);
                    break;
                case "bag":
                    BagIndex bag = ReadBagIndex(fullPath);
                    lfm.bagTopics = bag.Topics(true);
                    lfm.bagTopics_img = bag.Topics(false);
                    string topic = firstBagTopic ? null : SelectedBagTopic();
                    lfm.frames = bag.Count(bag.PointTopic(topic));
                    ts = bag.startTime;
                    break;
                default:
                    if (JudgeFileIsApollo(fullPath))
                    {
                        lfm = GetFileMsg_Apollo(fullPath);
                        lfm.format = format;
                    }
                    break;
            }
            lfm.timesStamp = ts > 0 ? (ulong)ts : 0;
            return lfm;
        }

        /// <summary>
        /// Frames of a pcd (ascii or binary) or csv file as LoadCframePCD and the csv reader cut
        /// them: a new frame starts where frame_id changes. Without a frame_id field the file is
        /// one frame. ts is the first point's timestamp field (seconds), 0 when there is none.
        /// </summary>
        int CountTextOrBinaryFrames(string path, bool csv, out double ts)
        {
            ts = 0;
            using FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            string[] fields = null, sizes = null, types = null, counts = null;
            string data = "ascii";
            int points = -1;
            long headerBytes = 0;
            if (csv)
            {
                string head = ReadRawLine(fs, ref headerBytes);
                if (head == null)
                    return 0;
                fields = ("Files," + head.TrimEnd()).Split(',');
            }
            else
            {
                string l;
                while ((l = ReadRawLine(fs, ref headerBytes)) != null)
                {
                    string[] w = l.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (w.Length == 0 || w[0].StartsWith("#"))
                        continue;
                    switch (w[0].ToUpper())
                    {
                        case "FIELDS": fields = w; break;
                        case "SIZE": sizes = w; break;
                        case "TYPE": types = w; break;
                        case "COUNT": counts = w; break;
                        case "POINTS": points = int.Parse(w[1]); break;
                    }
                    if (w[0].ToUpper() == "DATA")
                    {
                        data = w.Length > 1 ? w[1].ToLower() : "ascii";
                        break;
                    }
                }
                if (fields == null || points == 0)
                    return 0;
            }
            int n = fields.Length - 1;
            int[] widths = new int[n];
            for (int i = 0; i < n && sizes != null; i++)
                widths[i] = int.Parse(sizes[i + 1]) * (counts != null && counts.Length > i + 1 ? int.Parse(counts[i + 1]) : 1);
            pcdElementIndex idx = Utils.JudgePcdType(fields, widths, types);

            int frames = 0;
            double prev = 0;
            bool first = true;
            if (data == "ascii")
            {
                using StreamReader sr = new StreamReader(fs);
                string l;
                char[] seps = csv ? new[] { ',' } : new[] { ' ', ',', '\t' };
                while (!string.IsNullOrEmpty(l = sr.ReadLine()) && l != " ")
                {
                    string[] w = l.Split(seps, StringSplitOptions.RemoveEmptyEntries);
                    if (first && idx.timestampIndex >= 0 && idx.timestampIndex < w.Length)
                        double.TryParse(w[idx.timestampIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out ts);
                    double id = 0;
                    if (idx.frame_idIndex >= 0 && idx.frame_idIndex < w.Length)
                        double.TryParse(w[idx.frame_idIndex], out id);
                    CountFrame(id, ref prev, ref frames, ref first);
                }
            }
            else if (data == "binary")
            {
                int record = 0;
                foreach (int w in widths)
                    record += w;
                byte[] rec = new byte[record];
                fs.Seek(headerBytes, SeekOrigin.Begin);
                while (record > 0 && fs.Read(rec, 0, record) == record)
                {
                    if (first && idx.timestampIndex >= 0 && types != null)
                        ts = PcdValue(rec, idx.timestampOffset, types[idx.timestampIndex + 1], widths[idx.timestampIndex]);
                    double id = idx.frame_idIndex >= 0 && types != null ? PcdValue(rec, idx.frame_idOffset, types[idx.frame_idIndex + 1], widths[idx.frame_idIndex]) : 0;
                    CountFrame(id, ref prev, ref frames, ref first);
                }
            }
            else if (points > 0)
            {
                // binary_compressed is not read; its points make one frame.
                frames = 1;
            }
            return frames;
        }

        static void CountFrame(double id, ref double prev, ref int frames, ref bool first)
        {
            if (first)
                frames = 1;
            else if (id != prev)
                frames++;
            first = false;
            prev = id;
        }

        /// <summary>A line read byte by byte, so byteCount stays the exact position after it.</summary>
        static string ReadRawLine(Stream s, ref long byteCount)
        {
            var sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) >= 0)
            {
                byteCount++;
                if (b == '\n')
                    return sb.ToString().TrimEnd('\r');
                sb.Append((char)b);
            }
            return sb.Length > 0 ? sb.ToString() : null;
        }

        /// <summary>One little-endian field of a binary pcd record, by its TYPE letter and byte size.</summary>
        static double PcdValue(byte[] rec, int offset, string type, int size)
        {
            ReadOnlySpan<byte> s = rec.AsSpan(offset);
            switch (type.ToUpper() + size)
            {
                case "F4": return BinaryPrimitives.ReadSingleLittleEndian(s);
                case "F8": return BinaryPrimitives.ReadDoubleLittleEndian(s);
                case "U1": return s[0];
                case "I1": return (sbyte)s[0];
                case "U2": return BinaryPrimitives.ReadUInt16LittleEndian(s);
                case "I2": return BinaryPrimitives.ReadInt16LittleEndian(s);
                case "U4": return BinaryPrimitives.ReadUInt32LittleEndian(s);
                case "I4": return BinaryPrimitives.ReadInt32LittleEndian(s);
                case "U8": return BinaryPrimitives.ReadUInt64LittleEndian(s);
                case "I8": return BinaryPrimitives.ReadInt64LittleEndian(s);
                default: return 0;
            }
        }

        /// <summary>
        /// Frames of a beltarix_pc / beltarix_pc_xyz file: packets (magic 0x176A, size at 10, frame
        /// index at 26) in a row with the same frame index make one frame; angle table packets
        /// (item type 0x64, 0x65) are not frames. ts is the first packet's start time (us).
        /// </summary>
        static int CountPacketFrames(string path, out double ts)
        {
            ts = 0;
            int frames = 0;
            byte[] head = new byte[54];
            ulong prev = 0;
            using FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            long pos = 0;
            while (fs.Read(head, 0, 54) == 54 && BinaryPrimitives.ReadUInt16LittleEndian(head) == 0x176A)
            {
                uint packet = BinaryPrimitives.ReadUInt32LittleEndian(head.AsSpan(10));
                if (packet < 54)
                    break;
                if (head[38] != 0x64 && head[38] != 0x65)
                {
                    ulong idx = BinaryPrimitives.ReadUInt64LittleEndian(head.AsSpan(26));
                    if (frames == 0)
                        ts = BitConverter.ToDouble(head, 16);
                    if (frames == 0 || idx != prev)
                        frames++;
                    prev = idx;
                }
                pos += packet;
                fs.Seek(pos, SeekOrigin.Begin);
            }
            return frames;
        }

        /// <summary>
        /// Frames of a pcap capture: the first fragment of each UDP datagram whose payload starts
        /// with 6A 17 and carries one of the item types read_pcap_line plays gives a frame index
        /// (payload byte 26); a change of index starts a frame. Ethernet and Linux cooked captures,
        /// with or without a VLAN tag. ts is the first capture record's time (seconds).
        /// </summary>
        int CountPcapFrames(string path, out double ts)
        {
            ts = 0;
            int frames = 0;
            ulong prev = 0;
            using FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            byte[] head = new byte[24];
            if (fs.Read(head, 0, 24) < 24)
                return 0;
            bool big = head[0] == 0xA1 && head[1] == 0xB2;
            int link = 0;
            ReadLinkType(fs, ref link);
            byte[] rec = new byte[16];
            byte[] pkt = new byte[65536];
            bool firstRecord = true;
            while (fs.Read(rec, 0, 16) == 16)
            {
                uint secs = big ? BinaryPrimitives.ReadUInt32BigEndian(rec) : BinaryPrimitives.ReadUInt32LittleEndian(rec);
                int len = big ? BinaryPrimitives.ReadInt32BigEndian(rec.AsSpan(8)) : BinaryPrimitives.ReadInt32LittleEndian(rec.AsSpan(8));
                if (len < 0)
                    break;
                if (firstRecord)
                    ts = secs;
                firstRecord = false;
                if (len > pkt.Length)
                {
                    fs.Seek(len, SeekOrigin.Current);
                    continue;
                }
                if (fs.Read(pkt, 0, len) < len)
                    break;
                int ip = link == 1 ? 12 : link == 113 ? 14 : -1;
                if (ip < 0 || len < ip + 2)
                    continue;
                if ((pkt[ip] == 0x81 && pkt[ip + 1] == 0x00) || (pkt[ip] == 0x88 && pkt[ip + 1] == 0xA8))
                    ip += 4;
                ip += 2;
                if (len < ip + 20 || pkt[ip] >> 4 != 4 || pkt[ip + 9] != 0x11)
                    continue;
                if ((((pkt[ip + 6] << 8) | pkt[ip + 7]) & 0x1FFF) != 0)
                    continue;
                int payload = ip + (pkt[ip] & 0x0F) * 4 + 8;
                if (len < payload + 42 || pkt[payload] != 0x6A || pkt[payload + 1] != 0x17)
                    continue;
                byte type = pkt[payload + 38];
                if (type != 0x01 && type != 0x05 && type != 0x07 && type != 0x09 && type != 0x0B && type != 0x0D && type != 0x10)
                    continue;
                ulong idx = BinaryPrimitives.ReadUInt64LittleEndian(pkt.AsSpan(payload + 26));
                if (frames == 0 || idx != prev)
                    frames++;
                prev = idx;
            }
            return frames;
        }
    }
}
