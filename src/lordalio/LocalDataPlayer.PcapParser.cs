/*
 * Reads lidar point data from recordings into the player's shared beltarix_cpoints buffer.
 * KeyFrame_file_offset makes a proportional estimate from realFrameid to seek a pcap capture
 * stream near the wanted frame. It then scans 12000-byte chunks for the 0x6A 0x17 packet marker
 * and leaves the stream at the start of a pcap record. Read_Cframe and
 * PcapPacketParser.ParsePacket decode the same 54-byte packet header and item layout, unpack
 * channel points into beltarix_cpoints, and hand out a finished frame whenever the frame index
 * changes. Both reuse beltarix_cpoints for every frame and clear it once the consumer resumes, so
 * a yielded frame's points must be used before the next one is requested. PcapFrameContext carries
 * everything that has to survive between ParsePacket calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Draverix;
using UnityEngine;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// Find the file offset of the key frame ID and seek the pcap stream to it.
        /// </summary>
        /// <param name="readState"></param>
        /// <param name="pcapInfo"></param>
        private void KeyFrame_file_offset(ref PcapReadState readState, ref PcapFileInfo pcapInfo)
        {
            //根据起始帧提前
            if (realFrameid == 1) return;
            // Estimates the byte offset in proportion to the frame number and backs off 10000
            // bytes so the scan starts before the target. Example: realFrameid 51, MaxFrameCount
            // 100 and allLength 1,000,000 give 0.5 × 1,000,000 − 10000 = 490000.
            long startindex = (long)((realFrameid - 1f) / MaxFrameCount * (float)allLength) - 10000;
            // Keeps the estimate inside [0, allLength], so an early frame cannot produce a
            // negative offset.
            startindex = Math.Clamp(startindex, 0, allLength);
            // Seeks only when at least one full 12000-byte chunk lies after the estimate;
            // otherwise scanning starts from wherever the stream already is.
            if (allLength - startindex > 12000)
                readState.fs_ReadPcap.Seek(startindex, SeekOrigin.Begin);
            int length;
            bool searching = true;
            // Each pass reads one chunk. The scan either settles on a packet and clears searching,
            // or finds a packet already at or past ReadFileOffset and steps the stream back so the
            // next pass rereads earlier bytes.
            while (searching)
            {
                // tempBytes has to hold at least 12000 bytes.
                length = readState.fs_ReadPcap.Read(tempBytes, 0, 12000);
                // Fewer than 2 bytes means the end of the stream; the method returns and leaves
                // the stream where the last read put it.
                if (length < 2)
                {
                    return;
                }

                // pcap link type 1 is Ethernet. The UDP payload starts 42 bytes into the frame (14
                // Ethernet, 20 IPv4 without options, 8 UDP). Stopping 34 bytes before the end
                // keeps the 8-byte frame index at i + 26 inside the data read.
                if (pcapInfo.linkType == 1)
                {
                    for (int i = 42; i < length - 34; i++)
                    {
                        // 0x6A 0x17 is the little-endian 0x176A marker that Read_Cframe also
                        // expects at the start of each 54-byte packet header.
                        if (tempBytes[i] == 0x6a && tempBytes[i + 1] == 0x17)//后面紧跟两个字节为126信息块,保证不是下面的索引前置了
                        {
                            // In a frame carrying a 4-byte 802.1Q tag, the tag type 0x8100 sits 34
                            // bytes before the payload. The tag adds 4 to every header length used
                            // below.
                            isVLAN = tempBytes[i - 34] == 0x81 && tempBytes[i - 33] == 0x00;
                            // Frame index at offset 26 of the packet header, the same field
                            // Read_Cframe reads.
                            frameID_pcap = Utils.Instance.Beltarix_BitConvertToUint64(tempBytes, i + 26);
                            if (!isVLAN)
                            {
                                // The packet found is at or past the target, so the search has to
                                // move earlier.
                                if (frameID_pcap >= (ulong)ReadFileOffset)
                                {
                                    // Stepping back 24000 would reach or pass the file start, so
                                    // the stream is settled on this packet instead.
                                    if (readState.fs_ReadPcap.Position - 24000 <= 0)
                                    {
                                        // Maps buffer index i to a file offset (for a full
                                        // 12000-byte read, Position − 12000 is where the chunk
                                        // began). It then backs over 42 bytes of network headers
                                        // and the 16-byte pcap record header. Example: a chunk
                                        // read at 490000 with i = 100 gives 502000 − 12000 + 100 −
                                        // 42 − 16 = 490042.
                                        readState.fs_ReadPcap.Seek(readState.fs_ReadPcap.Position - 12000 + i - 42 - 16, SeekOrigin.Begin);
                                        searching = false;
                                        Debug.Log(i + "********");
                                        // index keeps the payload position inside the chunk where
                                        // the match was found.
                                        index = i;
                                        break;
                                    }
                                    // Moves two chunk lengths back from the end of this read, so
                                    // the next read covers the 12000 bytes before this chunk.
                                    // Breaking the for loop leaves searching true.
                                    readState.fs_ReadPcap.Seek(readState.fs_ReadPcap.Position - 24000, SeekOrigin.Begin);
                                    break;
                                }
                                else
                                {
                                    // The first match in this chunk is still before the target.
                                    // The stream is left on its pcap record header, and reading
                                    // continues forward from there.
                                    readState.fs_ReadPcap.Seek(readState.fs_ReadPcap.Position - 12000 + i - 42 - 16, SeekOrigin.Begin);
                                    searching = false;
                                    index = i;
                                    break;
                                }
                            }
                            else
                            {
                                // Same decisions as the untagged branch, but with 46 bytes of
                                // network headers instead of 42.
                                if (frameID_pcap >= (ulong)ReadFileOffset)
                                {
                                    if (readState.fs_ReadPcap.Position - 24000 <= 0)
                                    {
                                        readState.fs_ReadPcap.Seek(readState.fs_ReadPcap.Position - 12000 + i - 46 - 16, SeekOrigin.Begin);
                                        searching = false;
                                        Debug.Log(i + "********");
                                        index = i;
                                        break;
                                    }
                                    readState.fs_ReadPcap.Seek(readState.fs_ReadPcap.Position - 24000, SeekOrigin.Begin);
                                    break;
                                }
                                else
                                {
                                    readState.fs_ReadPcap.Seek(readState.fs_ReadPcap.Position - 12000 + i - 46 - 16, SeekOrigin.Begin);
                                    searching = false;
                                    index = i;
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (pcapInfo.linkType == 113)
                {
                    // pcap link type 113 is the Linux cooked capture, whose header is 16 bytes
                    // instead of 14. The scan starts at 48 to allow for a tagged packet and stops
                    // 36 bytes short of the end.
                    for (int i = 48; i < length - 36; i++)
                    {
                        if (tempBytes[i] == 0x6a && tempBytes[i + 1] == 0x17)//后面紧跟两个字节为126信息块,保证不是下面的索引前置了
                        {
                            // i − 19 is the IPv4 protocol byte: 9 bytes into a 20-byte IP header
                            // that begins 28 bytes before the payload. Only matches whose protocol
                            // is 0x11 (UDP) are considered.
                            if (tempBytes[i - 19] == (byte)0x11)//udp
                            {
                                // Checks the two bytes just before the IP header, where the cooked
                                // header's protocol field sits, for the 0x8100 tag type.
                                isVLAN = tempBytes[i - 30] == 0x81 && tempBytes[i - 29] == 0x00;
                                frameID_pcap = Utils.Instance.Beltarix_BitConvertToUint64(tempBytes, i + 26);
                                if (!isVLAN)
                                {
                                    if (frameID_pcap >= (ulong)ReadFileOffset)
                                    {
                                        if (readState.fs_ReadPcap.Position - 24000 <= 0)
                                        {
                                            // Untagged cooked capture: 44 bytes of headers (16
                                            // cooked, 20 IPv4, 8 UDP) plus the 16-byte pcap record
                                            // header.
                                            readState.fs_ReadPcap.Seek(readState.fs_ReadPcap.Position - 12000 + i - 44 - 16, SeekOrigin.Begin);
                                            searching = false;
                                            Debug.Log(i + "********");
                                            index = i;
                                            break;
                                        }
                                        readState.fs_ReadPcap.Seek(readState.fs_ReadPcap.Position - 24000, SeekOrigin.Begin);
                                        break;
                                    }
                                    else
                                    {
                                        readState.fs_ReadPcap.Seek(readState.fs_ReadPcap.Position - 12000 + i - 44 - 16, SeekOrigin.Begin);
                                        searching = false;
                                        index = i;
                                        break;
                                    }
                                }
                                else
                                {
                                    // Tagged cooked capture uses 48 header bytes in the same
                                    // offset arithmetic.
                                    if (frameID_pcap >= (ulong)ReadFileOffset)
                                    {
                                        if (readState.fs_ReadPcap.Position - 24000 <= 0)
                                        {
                                            readState.fs_ReadPcap.Seek(readState.fs_ReadPcap.Position - 12000 + i - 48 - 16, SeekOrigin.Begin);
                                            searching = false;
                                            Debug.Log(i + "********");
                                            index = i;
                                            break;
                                        }
                                        readState.fs_ReadPcap.Seek(readState.fs_ReadPcap.Position - 24000, SeekOrigin.Begin);
                                        break;
                                    }
                                    else
                                    {
                                        readState.fs_ReadPcap.Seek(readState.fs_ReadPcap.Position - 12000 + i - 48 - 16, SeekOrigin.Begin);
                                        searching = false;
                                        index = i;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plain bounding-box record with no behavior: type and id, a pose as position and
        /// rotation, size, color, frame id and timestamp.
        /// </summary>
        public class ApolloBBOX
        {
            public int boxtype;
            public int boxid;
            public Vector3 position;
            public Vector3 size;
            public Quaternion rotation;
            public int color;
            public int frame_id;
            public double timeStamp;
        }

        /// <summary>
        /// 本地点云走数据所用到的协程
        /// </summary>
        /// <param name="openfile"></param>
        /// <returns></returns>
        public IEnumerable<Cframe> Read_Cframe(string openfile)
        {
            // Runs lazily as an iterator. The file opens on the first MoveNext and closes when
            // enumeration ends or the enumerator is disposed. Each yielded Cframe covers the
            // consecutive packets that share one frame index.
            Cframe cframe = default;
            // Every packet starts with a fixed 54-byte header, and its items follow it directly in
            // the file.
            const int beltarix_header_size = 54;
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                // Little-endian marker expected in the first two header bytes; any other value
                // ends the enumeration.
                ushort innofile_id = 0x176A;
                ulong ts_ns_start = 0;
                ulong frame_idx = 0;
                uint total_size = 0;
                ushort item_size = 0;

                byte[] tempbyte = new byte[beltarix_header_size];

                int packetcount = 0;
                int channelpointcount = 0;
                
                // Header of the frame being built. version, type and conf_level stay fixed, while
                // idx, the start and end times and item_number are filled in as packets arrive.
                var cframeheader = new beltarix_cframe_header
                {
                    version = 7, flags = 0, checksum = 0, idx = 0, sub_idx = 0, sub_seq = 0,
                    ts_us_start = 0, ts_us_end = 0, type = 2, topic = 0, item_number = 0,
                    conf_level = 0xff, source_id = 0
                };

                // One item is 33 bytes: a 17-byte block header followed by four 4-byte channel
                // points. If item_size is larger than 33 the buffer is enlarged before the read.
                byte[] tempInnodatapacketBytes = new byte[33];
                short h_angle = 0;
                short v_angle = 0;
                ushort ts_100us = 0;
                ushort scan_idx = 0;
                ushort scan_id = 0; //9 bits
                
                short delta_h_1 = 0; //9 bits
                short delta_h_2 = 0; //10 bits
                short delta_h_3 = 0; //11 bits
                short delta_v_1 = 0; //8 bits
                short delta_v_2 = 0; //9 bits
                short delta_v_3 = 0; //9 bits
                
                byte in_ROI=0;
                uint chpoint = 0;
                
                // Per-item scratch arrays for the four channels. angle_v_offset adds a fixed
                // vertical step to each channel, growing by 0xC4 per channel.
                short[] angle_h = new short[4];
                short[] angle_v = new short[4];
                short[] angle_v_offset = {0, 0xC4, 0x188, 0x24C};
                
                // The loop stops when fewer than 54 bytes can be read, so a truncated trailing
                // header is ignored.
                while (fs.Read(tempbyte, 0, beltarix_header_size) >= beltarix_header_size)
                {
                    if (BitConverter.ToUInt16(tempbyte, 0) == innofile_id)
                    {
                        uint subframe_size = BitConverter.ToUInt32(tempbyte, 10);
                        ts_ns_start = BitConverter.ToUInt64(tempbyte, 16);
                        
                        byte lidar_mode = tempbyte[24];
                        byte lidar_status = tempbyte[25];
                        
                        frame_idx = BitConverter.ToUInt64(tempbyte, 26);
                        ushort ts_10us = BitConverter.ToUInt16(tempbyte, 34);
                        
                        byte data_type = tempbyte[38];
                        
                        // Bytes 38-41 read as a uint and shifted right by 8 give a 24-bit item
                        // count taken from bytes 39-41; byte 38 is data_type.
                        total_size = BitConverter.ToUInt32(tempbyte, 38) >> 8;
                        item_size = BitConverter.ToUInt16(tempbyte, 42);
                        ushort status = BitConverter.ToUInt16(tempbyte, 48);
                        ushort status2 = BitConverter.ToUInt16(tempbyte, 50);
                        
                        ushort status3 = BitConverter.ToUInt16(tempbyte, 52);

                        // The first packet of a frame fixes the frame's index and start time.
                        if (packetcount == 0)
                        {
                            cframeheader.idx = frame_idx;
                            cframeheader.ts_us_start = ts_ns_start;
                        }

                        // A new frame index closes the previous frame. Its end time is this
                        // packet's start time, and it is yielded before this packet's items are
                        // added.
                        if (cframeheader.idx != frame_idx)
                        {
                            cframeheader.ts_us_end = ts_ns_start;
                            cframe.innocframeheaer = cframeheader;
                            cframe.cpoints = beltarix_cpoints;
                            yield return cframe;
                            // Runs only after the consumer resumes, so the yielded points are
                            // intact while the consumer handles them. The buffer is then zeroed
                            // for the next frame.
                            Array.Clear(beltarix_cpoints, 0, beltarix_cpoints.Length);
                            packetcount = 0;
                            channelpointcount = 0;
                            //初始化第二个cframe，
                            cframeheader.idx = frame_idx;
                            cframeheader.ts_us_start = ts_ns_start;
                            cframeheader.item_number = 0;
                        }
                        
                        packetcount++;
                        // total_size items of item_size bytes each follow the header and are read
                        // one at a time.
                        for (int i = 0; i < total_size; i++)
                        {
                            // The buffer only grows; smaller items use its front part.
                            if (tempInnodatapacketBytes.Length < item_size)
                                tempInnodatapacketBytes = new byte[item_size];
                            fs.Read(tempInnodatapacketBytes, 0, item_size);
                            
                            h_angle = BitConverter.ToInt16(tempInnodatapacketBytes, 0);
                            v_angle = BitConverter.ToInt16(tempInnodatapacketBytes, 2);
                            ts_100us = BitConverter.ToUInt16(tempInnodatapacketBytes, 4);
                            scan_idx = BitConverter.ToUInt16(tempInnodatapacketBytes, 6);
                            // Keeps the low 9 bits of bytes 8-9.
                            scan_id = (ushort) (BitConverter.ToUInt16(tempInnodatapacketBytes, 8) &
                                                0b111111111); //9 bits

                            // Bytes 9-16 as one 64-bit value holding the angle deltas and ROI
                            // bits. Its bit 0 is the same bit scan_id used above, so the deltas
                            // start at bit 1.
                            long status4 = BitConverter.ToInt64(tempInnodatapacketBytes, 9);
                            
                            // Horizontal deltas sit at bits 1-9, 10-19 and 20-30, vertical deltas
                            // at 31-38, 39-47 and 48-56. They are added unsigned here.
                            delta_h_1 = (short) (status4 >> 1 & 0b111111111);
                            delta_h_2 = (short) (status4 >> 10 & 0b1111111111);
                            delta_h_3 = (short) (status4 >> 20 & 0b11111111111);
                            delta_v_1 = (short) (status4 >> 31 & 0b11111111);
                            
                            delta_v_2 = (short) (status4 >> 39 & 0b111111111);
                            delta_v_3 = (short) (status4 >> 48 & 0b111111111);

                            // Channel 0 uses the block angles directly. Channels 1-3 add their
                            // delta, and their vertical angles also add the channel offset.
                            angle_h[0] = h_angle;
                            angle_v[0] = (short) (v_angle);
                            
                            angle_h[1] = (short) (h_angle + delta_h_1);
                            angle_v[1] = (short) (v_angle + delta_v_1 + angle_v_offset[1]);

                            angle_h[2] = (short) (h_angle + delta_h_2);
                            angle_v[2] = (short) (v_angle + delta_v_2 + angle_v_offset[2]);

                            angle_h[3] = (short) (h_angle + delta_h_3);
                            angle_v[3] = (short) (v_angle + delta_v_3 + angle_v_offset[3]);
                            
                            // Two bits at 57-58.
                            in_ROI = (byte)(status4 >> 57 & 0b11);//ini_ROI
                            
                            for (byte j = 0; j < 4; j++)
                            {
                                // Four channel points follow the 17-byte block header, each a
                                // little-endian uint at offset 17, 21, 25 or 29.
                                chpoint = BitConverter.ToUInt32(tempInnodatapacketBytes, 17 + 4 * j);
                                // radius is the low 17 bits, and refl is the next 9 bits (17-25).
                                uint radius = chpoint & 0x1FFFF;
                                ushort refl = (ushort) (chpoint >> 17 & 0x1FF);

                                // Counts every channel point, including those with zero radius.
                                channelpointcount++;
                                // A zero radius is not stored. item_number is both the count of
                                // stored points and the next write index.
                                if (radius > 0)
                                {
                                    uint count = cframeheader.item_number;
                                    // The stored radius is halved, and the angles are divided by 4
                                    // through an arithmetic shift.
                                    beltarix_cpoints[count].radius = radius >> 1;
                                    beltarix_cpoints[count].h_angle = (short) (angle_h[j] >> 2);
                                    beltarix_cpoints[count].v_angle = (short) (angle_v[j] >> 2);
                                    // Adds the item time scaled by 0.1 to the packet's offset from
                                    // the frame start scaled by 0.01, truncated to ushort.
                                    // Example: ts_100us 50 and a packet 1000 units after the frame
                                    // start give 5 + 10 = 15.
                                    beltarix_cpoints[count].ts_100us = (ushort) (ts_100us * 0.1f + (ts_ns_start - cframeheader.ts_us_start) * 0.01f);
                                    beltarix_cpoints[count].scan_id = scan_id;
                                    beltarix_cpoints[count].scan_idx = scan_idx;
                                    // The low bits of flags hold channel number 0-3; bit 0x08
                                    // marks a point whose two ROI bits are both set.
                                    beltarix_cpoints[count].flags = (byte) j;
                                    
                                    if (in_ROI == 3)// 属性还要加上ROI，关系到算法的回传性能数据
                                    {
                                        beltarix_cpoints[count].flags |= 0x08;
                                    }

                                    beltarix_cpoints[count].refl = refl;
                                    cframeheader.item_number++;
                                }
                               
                            }

                            // Zeroes the scratch buffer, so a short read leaves zeros rather than
                            // the previous item's bytes.
                            Array.Clear(tempInnodatapacketBytes, 0, tempInnodatapacketBytes.Length);
                        }
                        
                    }
                    else
                    {
                        // A header without the marker ends enumeration without yielding the partly
                        // built frame.
                        yield break;
                    }
                }

                // At the end of the file, the last frame is yielded only if more than one packet
                // went into it.
                if (packetcount > 1)
                {
                    cframeheader.ts_us_end = ts_ns_start;
                    cframe.innocframeheaer = cframeheader;
                    cframe.cpoints = beltarix_cpoints;
                    yield return cframe;
                }
             
            }
        }

        /// <summary>
        /// Mutable state kept across PcapPacketParser.ParsePacket calls. It holds the current
        /// packet bytes and decoded header fields, per-item scratch values, and the frame under
        /// construction (cframeheader, packetcount, currentcframe). angle_h, angle_v and
        /// angle_v_offset are indexed 0-3, so they need at least four entries before parsing.
        /// </summary>
        private sealed class PcapFrameContext
        {
            /// <summary>
            /// Frame index of the last packet seen, kept as int; a change increments
            /// player.frame_id.
            /// </summary>
            public int preFrame_id;
            public LocalDataPlayer player;
            public beltarix_cframe innocframe;
            public ulong frame_idx;
            /// <summary>
            /// Packet to parse, starting at its 54-byte header, with items from offset 54.
            /// </summary>
            public byte[] tempInnodatapacketBytes;
            public ushort sub_idx;
            public uint subframe_size;
            public double ts_start_us;
            public byte lidar_mode;
            public byte lidar_status;
            public byte data_type;
            public uint item_number;
            public ushort item_size;
            public ushort status;
            public bool is_reflec_mode;
            public bool is_last_subframe;
            public byte return_mode;
            public byte confid_level;
            public ushort roi_h_angle;
            public ushort roi_v_angle;
            /// <summary>
            /// Packets added to the current frame; zero marks the next packet as a frame start.
            /// </summary>
            public int packetcount;
            public beltarix_cframe_header cframeheader;
            /// <summary>
            /// When false, the next frame boundary drops the finished frame instead of yielding it
            /// and then sets the flag again.
            /// </summary>
            public bool currentcframe;
            public int channelpointcount;
            public uint tempOffset;
            public short h_angle;
            public short v_angle;
            public ushort ts_10us;
            public ushort scan_idx;
            public ushort scan_id;
            public long blockheadstatus;
            public int h_angle_diff1;
            public int h_angle_diff2;
            public int h_angle_diff3;
            public int v_angle_diff1;
            public int v_angle_diff2;
            public int v_angle_diff3;
            public short[] angle_h;
            public short[] angle_v;
            public short[] angle_v_offset;
            public byte in_roi;
            public byte facet;
            public ushort SingleOrDouble;
            public uint chpoint;
            public int position;
            public uint radius;
            public ushort refl;
            public byte is_2n_return;
            public byte type;
            public byte elongation;
        }

        /// <summary>
        /// Decodes the packet in context.tempInnodatapacketBytes into the frame held by context.
        /// All state lives in context, so one context carries a frame across many packets.
        /// </summary>
        private sealed class PcapPacketParser
        {
            public byte[] innodatapacketBytes;

            public PcapFrameContext context;

            /// <summary>
            /// An iterator: nothing in the body runs until the result is enumerated. Enumerating
            /// yields at most one beltarix_cframe, the frame closed by this packet, before this
            /// packet's points are added.
            /// </summary>
            internal IEnumerable ParsePacket()
            {
                // Assembles the 64-bit frame index from bytes 26-33, little-endian, 16 bits at a
                // time.
                context.frame_idx = (uint)(context.tempInnodatapacketBytes[26] | (context.tempInnodatapacketBytes[27] << 8) |
                                       (((context.tempInnodatapacketBytes[28] | (context.tempInnodatapacketBytes[29] << 8)) << 16))) |
                                ((ulong)(context.tempInnodatapacketBytes[30] | (context.tempInnodatapacketBytes[31] << 8)) <<
                                         32) |
                                ((ulong)(context.tempInnodatapacketBytes[32] | (context.tempInnodatapacketBytes[33] << 8)) <<
                                         48);
                context.sub_idx =
                    (ushort)(context.tempInnodatapacketBytes[34] | (context.tempInnodatapacketBytes[35] << 8));
                // player.frame_id counts distinct frame indices in arrival order; the comparison
                // uses the index cast to int.
                if (context.preFrame_id != (int)context.frame_idx)
                {
                    context.player.frame_id++;

                    context.preFrame_id = (int)context.frame_idx;
                }

                context.subframe_size = (uint)(context.tempInnodatapacketBytes[10] |
                                           context.tempInnodatapacketBytes[11] << 8 |
                                           (((context.tempInnodatapacketBytes[12] | context.tempInnodatapacketBytes[13] << 8) <<
                                             16)));
                // Bytes 16-23 are read here as a double start time, used below as microseconds.
                context.ts_start_us = BitConverter.ToDouble(context.tempInnodatapacketBytes, 16);
                context.lidar_mode = context.tempInnodatapacketBytes[24];
                context.lidar_status = context.tempInnodatapacketBytes[25];
                context.data_type = context.tempInnodatapacketBytes[38];
                // 24-bit item count from bytes 39-41, after shifting out byte 38, which is
                // data_type.
                context.item_number = (uint)(context.tempInnodatapacketBytes[38] | (context.tempInnodatapacketBytes[39] << 8) |
                                         (((context.tempInnodatapacketBytes[40] | (context.tempInnodatapacketBytes[41] << 8)) <<
                                           16))) >> 8;
                context.player.item_number_pcap = context.item_number;
                context.item_size =
                    (ushort)(context.tempInnodatapacketBytes[42] | context.tempInnodatapacketBytes[43] << 8);
                context.status = (ushort)(context.tempInnodatapacketBytes[48] | context.tempInnodatapacketBytes[49] << 8);
                // Status bits: 0x02 chooses reflectance over intensity, 0x80 marks the last
                // subframe, bits 2-4 give the return mode and bits 5-6 the confidence level.
                context.is_reflec_mode = ((context.status & 0x02) == 0x02);
                context.is_last_subframe = ((context.status & 0x80) == 0x80);
                context.return_mode = (byte)((context.status >> 2) & 0x07);
                context.confid_level = (byte)((context.status >> 5) & 0x03);
                context.roi_h_angle =
                    (ushort)(context.tempInnodatapacketBytes[50] | context.tempInnodatapacketBytes[51] << 8);
                context.roi_v_angle =
                    (ushort)(context.tempInnodatapacketBytes[52] | context.tempInnodatapacketBytes[53] << 8);

                // The first packet after a reset fixes the frame's index and start time and
                // re-arms currentcframe.
                if (context.packetcount == 0)
                {
                    context.cframeheader.idx = context.frame_idx;
                    context.cframeheader.ts_us_start = context.ts_start_us;
                    context.currentcframe = true;
                }

                // A changed index closes the previous frame, with this packet's start time as its
                // end time.
                if (context.cframeheader.idx != context.frame_idx)
                {
                    context.cframeheader.ts_us_end = context.ts_start_us;
                    context.innocframe.innocframeheaer = context.cframeheader;
                    context.innocframe.cpoints = context.player.beltarix_cpoints;
                    if (context.currentcframe)
                        yield return context.innocframe;
                    else
                        context.currentcframe = true;

                    // Runs after the consumer resumes, clearing the shared buffer for the new
                    // frame.
                    Array.Clear(context.player.beltarix_cpoints, 0, context.player.beltarix_cpoints.Length);
                    context.packetcount = 0;
                    context.channelpointcount = 0;
                    //初始化第二个cframe，
                    context.cframeheader.idx = context.frame_idx;
                    context.cframeheader.ts_us_start = context.ts_start_us;
                    context.cframeheader.item_number = 0;
                }

                context.packetcount++;

                // Items start right after the 54-byte header and sit item_size bytes apart.
                // Example: item_size 33 puts item 2 at 54 + 66 = 120.
                for (uint i = 0; i < context.item_number; i++)
                {
                    context.tempOffset = 54 + (i * context.item_size);
                    context.h_angle = (short)(context.tempInnodatapacketBytes[context.tempOffset] |
                                          context.tempInnodatapacketBytes[1 + context.tempOffset] << 8);
                    context.v_angle = (short)(context.tempInnodatapacketBytes[2 + context.tempOffset] |
                                          context.tempInnodatapacketBytes[3 + context.tempOffset] << 8);
                    context.ts_10us = (ushort)(context.tempInnodatapacketBytes[4 + context.tempOffset] | context
                        .tempInnodatapacketBytes[5 + context.tempOffset] << 8);
                    context.scan_idx = (ushort)(context.tempInnodatapacketBytes[6 + context.tempOffset] |
                                            context.tempInnodatapacketBytes[7 + context.tempOffset] << 8);
                    context.scan_id = (ushort)((context.tempInnodatapacketBytes[8 + context.tempOffset] |
                                            context.tempInnodatapacketBytes[9 + context.tempOffset] << 8) & 0b111111111);
                    // Bytes 9-16 as a 64-bit value with byte 9 lowest, so bit 0 overlaps scan_id.
                    context.blockheadstatus =
                        context.tempInnodatapacketBytes[9 + context.tempOffset] |
                        context.tempInnodatapacketBytes[10 + context.tempOffset] << 8 |
                        ((long)(context.tempInnodatapacketBytes[11 + context.tempOffset] |
                           context.tempInnodatapacketBytes[12 + context.tempOffset] << 8) << 16) |
                        ((long)(context.tempInnodatapacketBytes[13 + context.tempOffset] |
                           context.tempInnodatapacketBytes[14 + context.tempOffset] << 8) << 32) |
                        ((long)(context.tempInnodatapacketBytes[15 + context.tempOffset] |
                           context.tempInnodatapacketBytes[16 + context.tempOffset] << 8) << 48);
                    context.h_angle_diff1 = (int)((context.blockheadstatus >> 1) & 0b111111111);
                    context.h_angle_diff2 = (int)((context.blockheadstatus >> 10) & 0b1111111111);
                    context.h_angle_diff3 = (int)((context.blockheadstatus >> 20) & 0b11111111111);
                    context.v_angle_diff1 = (int)((context.blockheadstatus >> 31) & 0b11111111);
                    context.v_angle_diff2 = (int)((context.blockheadstatus >> 39) & 0b111111111);
                    context.v_angle_diff3 = (int)((context.blockheadstatus >> 48) & 0b111111111);
                    //254-256HEX变成-2-0DEC  去尾巴
                    if (context.h_angle_diff1 >= 256)
                    {
                        // Sign-extends the 9-bit delta: values 256-511 become value − 512, so
                        // 0x1FE (510) becomes −2.
                        context.h_angle_diff1 = context.h_angle_diff1 - 256;
                        context.h_angle_diff1 = -256 + context.h_angle_diff1;
                    }

                    if (context.h_angle_diff2 >= 512)
                    {
                        // Same for the 10-bit delta: 512-1023 become value − 1024.
                        context.h_angle_diff2 = context.h_angle_diff2 - 512;
                        context.h_angle_diff2 = -512 + context.h_angle_diff2;
                    }

                    if (context.h_angle_diff3 >= 1024)
                    {
                        // Same for the 11-bit delta: 1024-2047 become value − 2048.
                        context.h_angle_diff3 = context.h_angle_diff3 - 1024;
                        context.h_angle_diff3 = -1024 + context.h_angle_diff3;
                    }

                    // Vertical deltas with their top bit set are treated as 0 rather than
                    // negative.
                    if (context.v_angle_diff1 >= 128)
                        context.v_angle_diff1 = 0;
                    if (context.v_angle_diff2 >= 256)
                        context.v_angle_diff2 = 0;
                    if (context.v_angle_diff3 >= 256)
                        context.v_angle_diff3 = 0;
                    context.angle_h[0] = context.h_angle;
                    context.angle_h[1] = (short)(context.h_angle + context.h_angle_diff1);
                    context.angle_h[2] = (short)(context.h_angle + context.h_angle_diff2);
                    context.angle_h[3] = (short)(context.h_angle + context.h_angle_diff3);
                    context.angle_v[0] = context.v_angle;
                    context.angle_v[1] =
                        (short)(context.v_angle + context.v_angle_diff1 + context.angle_v_offset[1]);
                    context.angle_v[2] =
                        (short)(context.v_angle + context.v_angle_diff2 + context.angle_v_offset[2]);
                    context.angle_v[3] =
                        (short)(context.v_angle + context.v_angle_diff3 + context.angle_v_offset[3]);
                    // ROI in bits 57-58 and facet in bits 59-61.
                    context.in_roi = (byte)((context.blockheadstatus >> 57) & 0b011);
                    context.facet = (byte)((context.blockheadstatus >> 59) & 0b111);
                    // Counts the extra 16-byte groups of channel points beyond a 33-byte item: 33
                    // gives 0 and 49 gives 1. The k loop below runs SingleOrDouble + 1 times per
                    // channel.
                    context.SingleOrDouble = (ushort)((context.item_size - 33) / 16);

                    context.chpoint = 0;
                    for (uint j = 0; j < 4; j++)
                    {
                        for (int k = 0; k <= context.SingleOrDouble; k++)
                        {
                            // Channel j of group k sits at 17 + 4j + 16k within the item. Example:
                            // j = 2, k = 1 gives 41.
                            context.position = (int)(17 + (j << 2) + k * 16);
                            try
                            {
                                context.chpoint =
                                    (uint)(context.tempInnodatapacketBytes[context.tempOffset + context.position] |
                                           (context.tempInnodatapacketBytes[context.tempOffset + context.position + 1] << 8) |
                                           ((((context.tempInnodatapacketBytes[
                                                   context.tempOffset + context.position + 2] |
                                               context.tempInnodatapacketBytes[
                                                   context.tempOffset + context.position + 3] << 8) << 16))));
                            }
                            catch (Exception)
                            {
                                var data = "";
                                for (var h = 0; h < 44; h++)
                                {
                                    data += $"[{h}]: {context.tempInnodatapacketBytes[h]:X2} ";
                                }

                                // Logs where decoding stopped, then rethrows so the caller still
                                // receives the original exception.
                                Debug.Log($"i: {i} item_size: {context.item_size} item_number: {context.item_number} frame_idx: {context.frame_idx} sub_idx: {context.sub_idx}");

                                throw;
                            }

                            // Point layout: radius in the low 17 bits, an 8-bit value from bit 17,
                            // the second-return flag at bit 25, type at bits 26-27 and elongation
                            // at bits 28-31.
                            context.radius = context.chpoint & 0x1FFFF;
                            context.refl = (ushort)((context.chpoint >> 17) & 0xFF);
                            context.is_2n_return = (byte)((context.chpoint >> 25) & 1);
                            context.type = (byte)((context.chpoint >> 26) & 0b11);
                            context.elongation = (byte)((context.chpoint >> 28) & 0b1111);
                            context.channelpointcount++;
                            if (context.radius > 0)
                            {
                                uint count = context.cframeheader.item_number;
                                // Points are stored only while the static Instance's
                                // SkipFrameTimer is below 1 or the player is within the last
                                // frame. Otherwise the packet is decoded but nothing is added to
                                // the frame.
                                if (LocalDataPlayer.Instance.SkipFrameTimer < 1 ||
                                    context.player.realFrameid >= context.player.MaxFrameCount - 1)
                                {
                                    // When the buffer is full, the point is logged and not
                                    // written, yet item_number still advances below.
                                    if (count >= context.player.beltarix_cpoints.Length)
                                    {
                                        Debug.Log((count + ":    xxxxxxxxx======xxxxxxxxxxx==========xxxxxxxxx"));
                                    }
                                    else
                                    {
                                        context.player.beltarix_cpoints[count].radius = context.radius >> 1;
                                        context.player.beltarix_cpoints[count].h_angle = (short)(context.angle_h[j] >> 2);
                                        context.player.beltarix_cpoints[count].v_angle = (short)(context.angle_v[j] >> 2);
                                        // Time in 100 µs units: ts_10us / 10 (integer division)
                                        // plus the packet's offset from the frame start divided by
                                        // 100. Example: ts_10us 37 and a packet 2500 after the
                                        // start give 3 + 25 = 28.
                                        context.player.beltarix_cpoints[count].ts_100us =
                                            (ushort)(context.ts_10us / 10 +
                                                     (context.ts_start_us - context.cframeheader.ts_us_start) / 100d);//单位100us
                                        // Start time divided by 1,000,000 plus ts_10us divided by
                                        // 100,000. Example: 2,000,000 and 50 give 2.0005.
                                        context.player.beltarix_cpoints[count].ts_us_start = context.ts_start_us / 1000000 +
                                                                               ((double)context.ts_10us) / 100000; //    绝对时间  单位1，0.1，0.01微秒
                                        context.player.beltarix_cpoints[count].scan_id = context.scan_id;
                                        context.player.beltarix_cpoints[count].scan_idx = context.scan_idx;
                                        context.player.beltarix_cpoints[count].flags = (byte)j;
                                        context.player.beltarix_cpoints[count].in_roi = context.in_roi;

                                        if (context.in_roi == 3)
                                            context.player.beltarix_cpoints[count].flags |= 0b1000; // 属性还要加上ROI，关系到算法的回传性能数据

                                        // The 8-bit value goes to refl in reflectance mode and to
                                        // intensity otherwise.
                                        if (context.is_reflec_mode)
                                            context.player.beltarix_cpoints[count].refl = context.refl;
                                        else
                                            context.player.beltarix_cpoints[count].intensity = context.refl;
                                        context.player.beltarix_cpoints[count].facet = context.facet;
                                        // is_2nd_return and multi_return both receive bit 25.
                                        context.player.beltarix_cpoints[count].is_2nd_return =
                                            context.player.beltarix_cpoints[count].multi_return = context.is_2n_return;
                                        context.player.beltarix_cpoints[count].confid_level = context.confid_level;
                                        context.player.beltarix_cpoints[count].elongation = context.elongation;
                                        context.player.beltarix_cpoints[count].type = context.type;
                                    }

                                    context.cframeheader.item_number++;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
