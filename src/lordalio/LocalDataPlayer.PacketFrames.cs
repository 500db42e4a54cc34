/*
 * Turns a recorded lidar capture into a lazy stream of playback items, choosing the decoder from
 * the extension of the player's FilePath. For a beltarix_pc file it reads packets straight from
 * disk and unpacks each item block into four beam returns per channel. It collects the points in
 * the shared beltarix_cpoints array and yields one beltarix_cframe when the frame index changes,
 * the data ends or a bad packet appears. For a pcap file it pulls raw packets from a
 * packet-reading overload and holds them in two per-frame queues, so packets are released grouped
 * by frame, one frame behind. Wave packets go out as raw bytes, and point cloud packets are turned
 * into frames through the PacketHandlerContext. Nothing runs until the caller enumerates, and each
 * yielded frame shares its point array with the frame built next, so the caller must use a result
 * before advancing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        private partial class PacketHandlerContext
        {
            /// <summary>
            /// Set to the player that created the context.
            /// </summary>
            public LocalDataPlayer owner;
            /// <summary>
            /// Last frame index seen, truncated to int; a different index bumps frame_id once.
            /// </summary>
            public int preFrame_id;
            //存储cframe块大小
            public Draverix.beltarix_cframe innocframe;
            public int packetcount;
            public int channelpointcount;
            //以下是cframeheader参数
            public Draverix.beltarix_cframe_header cframeheader;
            //帧数据大小
            public uint subframe_size;
            //雷达状态
            public int lidar_mode;
            public int lidar_status;
            //时间戳，帧id,子帧计数
            public double ts_start_us;
            /// <summary>
            /// Frame index of the latest pcap packet, from bytes 26-33; also the key that decides
            /// which queue a packet joins.
            /// </summary>
            public ulong frame_idx;
            public int sub_idx;
            //帧数据类型,集合数据量,集合数据_大小
            public int data_type;
            public uint item_number;
            public int item_size;
            public bool is_reflec_mode;
            public int return_mode;
            public int confid_level;
            public bool is_last_subframe;
            public int roi_h_angle;
            public int roi_v_angle;
            //以下为返回二进制数据集合
            public short h_angle;
            public short v_angle;
            public ushort ts_10us;
            public ushort scan_idx;
            public ushort scan_id;
            public short h_angle_diff1;
            public short h_angle_diff2;
            public short h_angle_diff3;
            public short v_angle_diff1;
            public short v_angle_diff2;
            public short v_angle_diff3;
            public byte in_roi;
            public byte facet;
            public uint radius;
            public ushort refl;
            public byte type;
            public byte elongation;
            public byte is_2n_return;
            public short[] angle_h;
            public short[] angle_v;
            /// <summary>
            /// Per-beam vertical offsets, set to 0/196/392/588 for pcap playback, matching the
            /// beltarix_pc branch.
            /// </summary>
            public short[] angle_v_offset;
            //当前数据indno_cpoint
            public bool currentcframe;
            /// <summary>
            /// Packet currently handed to getInnoframes; it is assigned before every enumeration of
            /// that method.
            /// </summary>
            public byte[] tempInnodatapacketBytes;
        }

        //遍历pcap数据
        private IEnumerable<object> Pcap_GetBytesFromReadFiles(string openFile, long offset)
        {
            // The extension comes from the FilePath member, not from openFile, so both must name
            // the same capture. offset is a byte position in the beltarix_pc branch but a minimum
            // frame index in the pcap branch.
            string[] fn = FilePath.Split('.');
            // A fresh context per call; with preFrame_id at 0, the first packet whose frame index
            // is not 0 bumps frame_id.
            var packetHandlerContext = new PacketHandlerContext
            {
                owner = this,
                preFrame_id = 0
            };
            // Exact, case-sensitive comparison of the last dot-separated part; any other extension
            // yields nothing.
            if (fn[fn.Length - 1] == "beltarix_pc")
            {
                // One cframe instance is reused for every yield, and its cpoints always refers to
                // the shared beltarix_cpoints array.
                Draverix.beltarix_cframe cframe = new Draverix.beltarix_cframe();
                // Base header length; it may grow to 70 once a header announces it below.
                int headerSize = 54;
                using (FileStream FileReadStream = new FileStream(openFile, FileMode.Open, FileAccess.Read))
                {
                    // Bytes 0-1 of every packet header, read little-endian, must equal this value.
                    ushort magicnumber = 5994;
                    // packetcount takes header bytes 10-13 and is used as the whole packet size,
                    // header included, when a packet is skipped; packetcount1 is the number of
                    // item blocks.
                    uint packetcount = 0, packetcount1 = 0;  //表示总共点计数
                    double ts_start = 0; //起始时间戳
                    ulong frameIdx = 0; //帧索引
                    ushort depth, cframeReturnNum = 0;
                    bool is_reflec_mode = false;  //强度点数模式
                    byte returnMode = 0;  //返回模式
                    byte confidence = 0;  //置信度
                    // len first holds the number of bytes read and is later reused as the radius
                    // shift.
                    int len, itemIdx = 0;
                    byte[] headerBuff = new byte[headerSize];
                    // Template header: only idx, the two timestamps and item_number change per
                    // frame; the rest stay fixed.
                    var cframeheader = new Draverix.beltarix_cframe_header
                    {
                        version = 7,
                        flags = 0,
                        checksum = 0,
                        idx = 0,
                        sub_idx = 0,
                        sub_seq = 0,
                        ts_us_start = 0,
                        ts_us_end = 0,
                        type = 0x2,
                        topic = 0x0,
                        item_number = 0,
                        conf_level = 0xff,
                        source_id = 0
                    };
                    short beam0_azimuth, beam0_elevation;
                    ushort total = 0;
                    ushort scanidx = 0;
                    ushort scanid = 0;
                    int diff0 = 0, diff1 = 0, diff2 = 0;
                    int diffB1 = 0, diffB2 = 0, diffB3 = 0;
                    byte inRoi = 0, facet = 0, type = 0;
                    byte elongation = 0, is2ndReturn = 0;
                    uint radius = 0;
                    short[] beams_h_angle = new short[4] { 0, 0, 0, 0 };
                    short[] beams_v_angle = new short[4] { 0, 0, 0, 0 };
                    short[] beams_offset_v_angle_array = new short[4] { 0, 0, 0, 0 };

                    // Beam k's vertical angle gets k times 196 raw units on top of its own delta,
                    // while beam 0 keeps the base elevation.
                    beams_offset_v_angle_array[0] = 0;
                    beams_offset_v_angle_array[1] = 196;
                    beams_offset_v_angle_array[2] = 392;
                    beams_offset_v_angle_array[3] = 588;
                    // offset must land on a packet boundary, or the magic check fails at once and
                    // playback stops with an error tip.
                    FileReadStream.Seek(offset, SeekOrigin.Begin);
                    var notEnd = true;
                    var startLoopPlayer = false;
                    while (true)
                    {
                        // Each pass reads one packet header; a short read means the end of the
                        // file.
                        len = FileReadStream.Read(headerBuff, 0, headerSize);
                        if (len < headerSize)
                        {
                            // The trailing frame is emitted only if more than one packet was
                            // decoded into it; a final frame built from a single packet is
                            // dropped.
                            if (itemIdx > 1)
                            {
                                cframeheader.ts_us_end = ts_start;
                                cframe.innocframeheaer = cframeheader;
                                cframe.cpoints = beltarix_cpoints;
                                yield return cframe;
                            }
                            break;
                        }
                        ushort magic = (ushort)(headerBuff[0] | headerBuff[1] << 8);
                        if (magic == magicnumber)
                        {
                            // When byte 2 exceeds 1, 16 more bytes are probed. If bytes 68-69 are
                            // both zero, the 70-byte header is kept for the rest of the file, and
                            // the headerSize != 70 guard stops any further probing. Otherwise the
                            // size reverts to 54, the 16 bytes are rewound and later packets are
                            // probed again.
                            if (headerBuff[2] > 1 && headerSize != 70)
                            {
                                headerSize = 70;
                                byte[] extendedHeaderBuff = new byte[headerSize];
                                Array.Copy(headerBuff, 0, extendedHeaderBuff, 0, 54);
                                FileReadStream.Read(extendedHeaderBuff, 54, 16);
                                headerBuff = extendedHeaderBuff;
                                if (headerBuff[68] != 0 || headerBuff[69] != 0)
                                {
                                    headerSize = 54;
                                    FileReadStream.Seek(-16, SeekOrigin.Current);
                                }
                            }
                            packetcount = (uint)(headerBuff[10] | (headerBuff[11] << 8) | (headerBuff[12]) << 16 | (headerBuff[13] << 24));
                            // Start timestamp is the double at bytes 16-23.
                            ts_start = BitConverter.ToDouble(headerBuff, 16);
                            // 64-bit frame index: bytes 26-29 give bits 0-31, bytes 30-31 give
                            // bits 32-47 and bytes 32-33 give bits 48-63.
                            frameIdx = (uint)(headerBuff[26] | (headerBuff[27] << 8) | (headerBuff[28]) << 16 | (headerBuff[29] << 24)) | ((ulong)(headerBuff[30] | (headerBuff[31] << 8)) << 32) | ((ulong)(headerBuff[32] | (headerBuff[33] << 8)) << 48);
                            // The shift drops byte 38 and keeps bytes 39-41 as a 24-bit count; for
                            // example, bytes 05 10 00 00 give 0x1005 >> 8 = 16 items.
                            packetcount1 = (uint)(headerBuff[38] | (headerBuff[39] << 8) | (headerBuff[40] << 16) | (headerBuff[41] << 24)) >> 8;
                            ushort itemSize = (ushort)(headerBuff[42] | (headerBuff[43] << 8));
                            // An item needs 17 header bytes plus one 16-byte channel group (four
                            // beams of four bytes). Smaller blocks cannot be decoded, so the
                            // partial frame is emitted and playback ends.
                            if (itemSize < 17 + 16)
                            {
                                MonoSingleton<LocalDataConverterUIController>.Instance
                                    .Error_BeltarixDatePacke_Tip(realFrameid);
                                cframeheader.ts_us_end = ts_start;
                                cframe.innocframeheaer = cframeheader;
                                cframe.cpoints = beltarix_cpoints;
                                yield return cframe;
                                break;
                            }
                            byte[] data = new byte[itemSize];
                            // The flags word at bytes 48-49: bit 1 chooses whether the 8-bit
                            // return value is stored as reflectance or as intensity.
                            is_reflec_mode = (((ushort)(headerBuff[48] | (headerBuff[49] << 8)) >> 1) & 1) == 1;
                            // Bits 5-6 give a return mode from 0 to 3, later stored as
                            // confid_level.
                            returnMode = (byte)(((ushort)(headerBuff[48] | (headerBuff[49] << 8)) >> 5) &
                                                    3);
                            // Bit 13 inverted. When the bit is clear, len is 1 and every radius is
                            // halved (1000 becomes 500); when it is set, len is 0 and radii are
                            // kept.
                            len = (((ushort)(headerBuff[48] | (headerBuff[49] << 8)) >> 13) & 1) ^ 1;
                            // frame_id counts changes of frame index over the whole playback,
                            // including frames later skipped for speed; only the low 32 bits are
                            // compared.
                            if (packetHandlerContext.preFrame_id != (int)frameIdx)
                            {
                                frame_id++;
                                packetHandlerContext.preFrame_id = (int)frameIdx;
                            }
                            // The first decoded packet of a frame fixes its index and start time.
                            if (itemIdx == 0)
                            {
                                cframeheader.idx = frameIdx;
                                cframeheader.ts_us_start = ts_start;
                                notEnd = true;
                            }
                            // A new index closes the current frame. It is yielded first, and the
                            // shared point array is cleared only when the caller resumes, so the
                            // consumer sees the points until it asks for the next item.
                            if (cframeheader.idx != frameIdx)
                            {
                                cframeheader.ts_us_end = ts_start;
                                cframe.innocframeheaer = cframeheader;
                                cframe.cpoints = beltarix_cpoints;
                                if (notEnd)
                                {
                                    yield return cframe;
                                }
                                notEnd = true;
                                Array.Clear(beltarix_cpoints, 0, beltarix_cpoints.Length);
                                itemIdx = 0;
                                cframeReturnNum = 0;
                                cframeheader.idx = frameIdx;
                                cframeheader.ts_us_start = ts_start;
                                cframeheader.item_number = 0;
                            }
                            // At speeds of 2 or more, only frames whose frame_id is a multiple of
                            // the speed are decoded; at speed 3, frames 3, 6 and 9 are kept. The
                            // others are skipped by seeking past the packet body, packetcount
                            // minus the header already read.
                            if (LocalDataController.Instance.PlaySpeed >= 2f && frame_id % LocalDataController.Instance.PlaySpeed != 0)
                            {
                                var pos = FileReadStream.Position;
                                FileReadStream.Seek(pos + packetcount - headerSize, SeekOrigin.Begin);
                                continue;
                            }

                            // Counts decoded packets in the current frame; skipped packets do not
                            // count.
                            itemIdx += 1;
                            if (startLoopPlayer == false && confidence == 1)
                            {
                                startLoopPlayer = true;
                                beams_offset_v_angle_array[0] = 0;
                                beams_offset_v_angle_array[1] = 68;
                                beams_offset_v_angle_array[2] = 136;
                                beams_offset_v_angle_array[3] = 204;
                            }
                            // Each item block covers four beams sharing one base azimuth and
                            // elevation, plus per-beam deltas.
                            for (uint j = 0; j < packetcount1; j++)
                            {
                                FileReadStream.Read(data, 0, itemSize);
                                // Raw signed angles are at four times the stored resolution, since
                                // the stored values are shifted right by 2 below.
                                beam0_azimuth = (short)(data[0] | (data[1] << 8));
                                beam0_elevation = (short)(data[2] | (data[3] << 8));
                                // total is a per-item time offset used by both point timestamps.
                                total = (ushort)(data[4] | (data[5] << 8));
                                scanidx = (ushort)(data[6] | (data[7] << 8));
                                // scanid keeps the low 9 bits of bytes 8-9, so it includes bit 0
                                // of byte 9.
                                scanid = (ushort)((data[8] | (data[9] << 8))
                                                      & 0x1ff);
                                // A 64-bit bitfield from bytes 9-16. Its fields start at bit 1,
                                // which skips the byte-9 bit that scanid already uses.
                                var diff = (long)(data[9] | (data[10] << 8)) |
                                           ((long)(data[11] | (data[12] << 8)) << 16) |
                                           ((long)(data[13] | (data[14] << 8)) << 32) |
                                           ((long)(data[15] | (data[16] << 8)) << 48);
                                // Layout: diff0 is bits 1-9, diff1 bits 10-19, diff2 bits 20-30,
                                // diffB1 bits 31-38, diffB2 bits 39-47, diffB3 bits 48-56, inRoi
                                // bits 57-58 and facet bits 59-61.
                                diff0 = (int)((diff >> 1) & 0x1ff);
                                diff1 = (int)((diff >> 10) & 0x3ff);
                                diff2 = (int)((diff >> 20) & 0x7ff);
                                diffB1 = (int)((diff >> 31) & 0xff);
                                diffB2 = (int)((diff >> 39) & 0x1ff);
                                diffB3 = (int)((diff >> 48) & 0x1ff);
                                //delta
                                if (diff0 >= 256)
                                {
                                    // Sign-extends the 9-bit field: 300 becomes 44 and then -212,
                                    // the same as 300 - 512.
                                    diff0 = diff0 - 256;
                                    diff0 = -256 + diff0;
                                }
                                if (diff1 >= 512)
                                {
                                    // Sign-extends the 10-bit field: values from 512 up lose 1024.
                                    diff1 = diff1 - 512;
                                    diff1 = -512 + diff1;
                                }
                                if (diff2 >= 1024)
                                {
                                    // Sign-extends the 11-bit field: 2000 becomes -48.
                                    diff2 = diff2 - 1024;
                                    diff2 = -1024 + diff2;
                                }
                                // Vertical deltas are not sign-extended; any value in the upper
                                // half of a field's range becomes zero, so only non-negative
                                // deltas apply.
                                if (diffB1 >= 128) diffB1 = 0;
                                if (diffB2 >= 256) diffB2 = 0;
                                if (diffB3 >= 256) diffB3 = 0;
                                //精约数
                                beams_h_angle[0] = beam0_azimuth;
                                // Beams 1-3 add their signed deltas to the beam 0 azimuth; the
                                // short cast wraps if the sum leaves the 16-bit range.
                                beams_h_angle[1] = (short)(beam0_azimuth + diff0);
                                beams_h_angle[2] = (short)(beam0_azimuth + diff1);
                                beams_h_angle[3] = (short)(beam0_azimuth + diff2);

                                beams_v_angle[0] = beam0_elevation;
                                // Vertical angles also add the fixed per-beam offset.
                                beams_v_angle[1] = (short)(beam0_elevation + diffB1 + beams_offset_v_angle_array[1]);
                                beams_v_angle[2] = (short)(beam0_elevation + diffB2 + beams_offset_v_angle_array[2]);
                                beams_v_angle[3] = (short)(beam0_elevation + diffB3 + beams_offset_v_angle_array[3]);

                                // An inRoi value of 3 sets flag bit 3 on each stored point.
                                inRoi = (byte)((diff >> 57) & 0x3);
                                facet = (byte)((diff >> 59) & 0x7);
                                // One less than the number of 16-byte channel groups, because the
                                // loop below runs q through channelCount inclusive. With itemSize
                                // 65, the value is 2, giving three groups whose last word ends at
                                // byte 64, still inside the block.
                                var channelCount = (ushort)((itemSize - 17 - 16) / 16);
                                for (uint k = 0; k < 4; k++)
                                {
                                    for (var q = 0; q <= channelCount; q++)
                                    {
                                        // The word for beam k in channel group q starts at 17 + 4k
                                        // + 16q.
                                        var pos = (long)(17 + (k << 2)) + q * 16;
                                        var val = (int)(data[pos] | (data[pos + 1] << 8) |
                                                        (data[pos + 2] << 16) | (data[pos + 3] << 24));
                                        // Word fields: radius is bits 0-16, the return value bits
                                        // 17-24, second-return bit 25, type bits 26-27 and
                                        // elongation bits 28-31.
                                        radius = (uint)(val & 0x1ffff);
                                        depth = (ushort)(((uint)val >> 17) & 0xff);
                                        is2ndReturn = (byte)(((uint)val >> 25) & 0x1);
                                        type = (byte)(((uint)val >> 26) & 3);
                                        elongation = (byte)(((uint)val >> 28) & 0xf);
                                        // Counts every return read, including zero-radius and
                                        // unstored ones.
                                        cframeReturnNum = (ushort)(cframeReturnNum + 1);
                                        // Zero-radius returns are dropped, and once the shared
                                        // array is full, further points of the frame are silently
                                        // discarded.
                                        if (radius > 0 && cframeheader.item_number < beltarix_cpoints.Length)
                                        {
                                            // While SkipFrameTimer is 1 or more, returns are
                                            // decoded but not stored, so item_number stays 0 and
                                            // the frame goes out empty; the frames at
                                            // MaxFrameCount - 1 and beyond are always stored.
                                            if (LocalDataPlayer.Instance.SkipFrameTimer < 1f ||
                                                realFrameid >= MaxFrameCount - 1)
                                            {
                                                beltarix_cpoints[cframeheader.item_number].radius =
                                                radius >> len;
                                                // Arithmetic shift divides by 4, rounding toward
                                                // negative infinity, so -5 becomes -2.
                                                beltarix_cpoints[cframeheader.item_number].h_angle =
                                                    (short)(beams_h_angle[k] >> 2);
                                                beltarix_cpoints[cframeheader.item_number].v_angle =
                                                    (short)(beams_v_angle[k] >> 2);
                                                // Hundred-microsecond offset from the frame start:
                                                // total 50 and a packet 2000 µs after the frame
                                                // start give 5 + 20 = 25.
                                                beltarix_cpoints[cframeheader.item_number].ts_100us =
                                                    (ushort)(total * 0.1 + (ts_start - cframeheader.ts_us_start) *
                                                                 0.01);
                                                beltarix_cpoints[cframeheader.item_number].scan_id =
                                                     scanid;
                                                beltarix_cpoints[cframeheader.item_number].scan_idx =
                                                    scanidx;
                                                // The low bits of flags carry the beam index, 0 to
                                                // 3.
                                                beltarix_cpoints[cframeheader.item_number].flags =
                                                    (byte)k;
                                                beltarix_cpoints[cframeheader.item_number].in_roi = inRoi;
                                                if (inRoi == 3)
                                                {
                                                    beltarix_cpoints[cframeheader.item_number].flags |= (byte)(1 << 3);
                                                }
                                                // The same 8-bit field goes to either refl or
                                                // intensity, never both.
                                                if (is_reflec_mode)
                                                {
                                                    beltarix_cpoints[cframeheader.item_number].refl = depth;
                                                }
                                                else
                                                {
                                                    beltarix_cpoints[cframeheader.item_number].intensity =
                                                        depth;
                                                }

                                                // Holds seconds: ts_start 3,000,000 with total 50
                                                // gives 3 + 0.0005 = 3.0005.
                                                beltarix_cpoints[cframeheader.item_number].ts_us_start = ts_start /
                                                    1e6 + total /
                                                    1e5;
                                                beltarix_cpoints[cframeheader.item_number].facet = facet;
                                                beltarix_cpoints[cframeheader.item_number].is_2nd_return =
                                                    is2ndReturn;
                                                // is_2nd_return and multi_return take the same bit.
                                                beltarix_cpoints[cframeheader.item_number].multi_return =
                                                    is2ndReturn;
                                                // The return mode from the flags word is stored as
                                                // the confidence level.
                                                beltarix_cpoints[cframeheader.item_number].confid_level =
                                                    returnMode;
                                                beltarix_cpoints[cframeheader.item_number].elongation =
                                                    elongation;
                                                beltarix_cpoints[cframeheader.item_number].type = type;
                                                beltarix_cpoints[cframeheader.item_number].isLastFourChannel =
                                                    confidence;

                                                //监测item到达数量
                                                cframeheader.item_number += 1;
                                            }
                                        }
                                    }
                                }
                                // Zeroing between items means that a short read at the end of the
                                // file leaves zero bytes, so the rest of that item decodes to zero
                                // radii and is dropped.
                                Array.Clear(data, 0, data.Length);
                            }
                            data = null;
                        }
                        else
                        {
                            // A wrong magic value, from corrupt data or a misaligned offset,
                            // raises the error tip, emits the partial frame and ends playback.
                            MonoSingleton<LocalDataConverterUIController>.Instance
                                .Error_BeltarixDatePacke_Tip(realFrameid);
                            cframeheader.ts_us_end = ts_start;
                            cframe.innocframeheaer = cframeheader;
                            cframe.cpoints = beltarix_cpoints;
                            yield return cframe;
                            break;
                        }
                    }
                }
            }

            //pcap文件数据
            else if (fn[fn.Length - 1] == "pcap")
            {
                // Every per-packet field is reset so that a new playback starts clean; the context
                // carries the decoding state from one packet to the next.
                packetHandlerContext.innocframe = new Draverix.beltarix_cframe();
                int idxCount = 0;
                ushort magicnumber = 5994;
                packetHandlerContext.subframe_size = 0;
                packetHandlerContext.lidar_mode = 0;
                packetHandlerContext.lidar_status = 0;
                packetHandlerContext.ts_start_us = 0.0;
                packetHandlerContext.frame_idx = 0ul;
                packetHandlerContext.sub_idx = 0;
                packetHandlerContext.data_type = 0;
                packetHandlerContext.item_number = 0;
                packetHandlerContext.item_size = 0;
                packetHandlerContext.is_reflec_mode = false;
                packetHandlerContext.return_mode = 0;
                packetHandlerContext.confid_level = 0;
                packetHandlerContext.is_last_subframe = false;
                packetHandlerContext.roi_h_angle = 0;
                packetHandlerContext.roi_v_angle = 0;
                packetHandlerContext.packetcount = 0;
                packetHandlerContext.channelpointcount = 0;
                packetHandlerContext.cframeheader = new Draverix.beltarix_cframe_header
                {
                    version = 7,
                    flags = 0,
                    checksum = 0,
                    idx = 0,
                    sub_idx = 0,
                    sub_seq = 0,
                    ts_us_start = 0,
                    ts_us_end = 0,
                    type = 0x2,
                    topic = 0x0,
                    item_number = 0,
                    conf_level = 0xff,
                    source_id = 0
                };
                // The shared point array is emptied before any pcap frame is built.
                Array.Clear(beltarix_cpoints, 0, beltarix_cpoints.Length);
                packetHandlerContext.h_angle = 0;
                packetHandlerContext.v_angle = 0;
                packetHandlerContext.ts_10us = 0;
                packetHandlerContext.scan_idx = 0;
                packetHandlerContext.scan_id = 0;
                packetHandlerContext.h_angle_diff1 = 0;
                packetHandlerContext.h_angle_diff2 = 0;
                packetHandlerContext.h_angle_diff3 = 0;
                packetHandlerContext.v_angle_diff1 = 0;
                packetHandlerContext.v_angle_diff2 = 0;
                packetHandlerContext.v_angle_diff3 = 0;
                packetHandlerContext.in_roi = 0;
                packetHandlerContext.facet = 0;
                packetHandlerContext.radius = 0;
                packetHandlerContext.refl = 0;
                packetHandlerContext.type = 0;
                packetHandlerContext.elongation = 0;
                packetHandlerContext.is_2n_return = 0;
                packetHandlerContext.angle_h = new short[4];
                packetHandlerContext.angle_v = new short[4];
                packetHandlerContext.angle_v_offset = new short[4];
                packetHandlerContext.angle_v_offset[0] = 0;
                packetHandlerContext.angle_v_offset[1] = 196;
                packetHandlerContext.angle_v_offset[2] = 392;
                packetHandlerContext.angle_v_offset[3] = 588;
                packetHandlerContext.currentcframe = true;
                // Updated from byte 38 of each matching packet, so it holds the type of the last
                // packet seen.
                BeltarixItemType = 0;
                // Queue 0 holds packets of frame firstItem_ and queue 1 those of second_frame. A
                // frame is released only when a third index appears, so late packets of the older
                // frame can still join it.
                var fqueue = new List<Queue<byte[]>>();
                for (int i = 0; i < 2; i++)
                {
                    fqueue.Add(new Queue<byte[]>());
                }

                // ulong.MaxValue marks a queue slot that has no frame yet.
                ulong firstItem_ = ulong.MaxValue;
                ulong second_frame = ulong.MaxValue;
                packetHandlerContext.tempInnodatapacketBytes = new byte[0];
                // Raw packets come from the one-argument overload reading FilePath; openFile is
                // not used in this branch.
                foreach (var innodatapacketBytes in Pcap_GetBytesFromReadFiles(FilePath))
                {
                    ushort magic = 0;
                    var loopProcessingContext = new
                    {
                        packetHandlerContext = packetHandlerContext,
                        innodatapacketBytes = innodatapacketBytes,
                    };
                    // A packet shorter than two bytes throws; its length is logged and the
                    // exception propagates, ending the enumeration.
                    try
                    {
                        magic = (ushort)(loopProcessingContext.innodatapacketBytes[0] | (loopProcessingContext.innodatapacketBytes[1] << 8));
                    }
                    catch (Exception)
                    {
                        Debug.Log(loopProcessingContext.innodatapacketBytes.Length);
                        throw;
                    }
                    if (magic == magicnumber)
                    {
                        // Byte 38 holds the item type, which picks how the packet is handled.
                        BeltarixItemType = loopProcessingContext.innodatapacketBytes[38];
                        // Wave-type packets are passed on as raw byte arrays and are not decoded
                        // here.
                        if (BeltarixItemType == (int)BeltarixPacketType.BeltarixWaveType ||
                            BeltarixItemType == (int)BeltarixPacketType.BeltarixWaveIdType ||
                            BeltarixItemType == (int)BeltarixPacketType.BeltarixWaveReserved1Type ||
                            BeltarixItemType == (int)BeltarixPacketType.BeltarixWaveReserved2Type ||
                            BeltarixItemType == (int)BeltarixPacketType.BeltarixWaveMaskType ||
                            BeltarixItemType == (int)BeltarixPacketType.BeltarixWaveHdrType ||
                            BeltarixItemType == (int)BeltarixPacketType.BeltarixWaveAngleType)
                        {
                            // Byte 2 equal to 10 marks the end. Both queues are flushed in order,
                            // the marker packet itself follows, and the stream stops.
                            if (loopProcessingContext.innodatapacketBytes[2] == 10)
                            {
                                for (int i = 0; i < 2; i++)
                                {
                                    while (fqueue[i].Count > 0)
                                        yield return fqueue[i].Dequeue();
                                }

                                yield return loopProcessingContext.innodatapacketBytes;
                                break;
                            }

                            // Same 64-bit frame index layout as in the beltarix_pc header.
                            loopProcessingContext.packetHandlerContext.frame_idx =
                                (uint)(loopProcessingContext.innodatapacketBytes[26] | (loopProcessingContext.innodatapacketBytes[27] << 8) | (loopProcessingContext.innodatapacketBytes[28] << 16) | (loopProcessingContext.innodatapacketBytes[29] << 24)) |
                                ((ulong)(loopProcessingContext.innodatapacketBytes[30] | (loopProcessingContext.innodatapacketBytes[31] << 8)) << 32) |
                                ((ulong)(loopProcessingContext.innodatapacketBytes[32] | (loopProcessingContext.innodatapacketBytes[33] << 8)) << 48);
                            // Trace for A, A, B, A, B, C: all three A packets, including the late
                            // one, go to queue 0 and both B packets to queue 1. C flushes the A
                            // packets, the queues rotate, and C starts the new queue 1.
                            if (firstItem_ == ulong.MaxValue)
                            {
                                fqueue[0].Enqueue(loopProcessingContext.innodatapacketBytes);
                                firstItem_ = loopProcessingContext.packetHandlerContext.frame_idx;
                            }
                            else if (firstItem_ == loopProcessingContext.packetHandlerContext.frame_idx)
                            {
                                fqueue[0].Enqueue(loopProcessingContext.innodatapacketBytes);
                            }
                            else
                            {
                                if (firstItem_ != loopProcessingContext.packetHandlerContext.frame_idx && second_frame == ulong.MaxValue)
                                {
                                    fqueue[1].Enqueue(loopProcessingContext.innodatapacketBytes);
                                    second_frame = loopProcessingContext.packetHandlerContext.frame_idx;
                                }
                                else if (second_frame == loopProcessingContext.packetHandlerContext.frame_idx)
                                {
                                    fqueue[1].Enqueue(loopProcessingContext.innodatapacketBytes);
                                }
                                else
                                {
                                    // Any index matching neither buffered frame, even an older
                                    // one, releases the oldest frame.
                                    while (fqueue[0].Count > 0)
                                        yield return fqueue[0].Dequeue();
                                    // The emptied queue moves to the end to become the slot for
                                    // the newest frame, and the frame identities shift down one
                                    // place.
                                    var first = fqueue[0];
                                    fqueue.RemoveAt(0);
                                    fqueue.Add(first);
                                    firstItem_ = second_frame;
                                    second_frame = loopProcessingContext.packetHandlerContext.frame_idx;
                                    fqueue[1].Enqueue(loopProcessingContext.innodatapacketBytes);
                                }
                            }
                            continue;
                        }

                        // Point cloud packets are turned into frames through getInnoframes rather
                        // than passed on raw.
                        if (BeltarixItemType == (int)BeltarixPacketType.BeltarixPointCloudType)
                        {
                            loopProcessingContext.packetHandlerContext.frame_idx =
                                (uint)(loopProcessingContext.innodatapacketBytes[26] | (loopProcessingContext.innodatapacketBytes[27] << 8) | (loopProcessingContext.innodatapacketBytes[28] << 16) | (loopProcessingContext.innodatapacketBytes[29] << 24)) |
                                ((ulong)(loopProcessingContext.innodatapacketBytes[30] | (loopProcessingContext.innodatapacketBytes[31] << 8)) << 32) |
                                ((ulong)(loopProcessingContext.innodatapacketBytes[32] | (loopProcessingContext.innodatapacketBytes[33] << 8)) << 48);
                            // Here offset is compared with the frame index, so earlier frames are
                            // dropped before buffering; wave packets are not filtered this way.
                            if (loopProcessingContext.packetHandlerContext.frame_idx < (ulong)offset)
                                continue;
                            // At the end marker, every queued packet is placed in
                            // tempInnodatapacketBytes in arrival order before getInnoframes is
                            // enumerated, and each frame it yields is passed on.
                            if (loopProcessingContext.innodatapacketBytes[2] == 10)
                            {
                                for (int i = 0; i < 2; i++)
                                {
                                    while (fqueue[i].Count > 0)
                                    {
                                        loopProcessingContext.packetHandlerContext.tempInnodatapacketBytes =
                                            fqueue[i].Dequeue();
                                        foreach (Draverix.beltarix_cframe idx in loopProcessingContext.packetHandlerContext.getInnoframes())
                                        {
                                            yield return idx;
                                        }
                                    }
                                }

                                // The end marker (a new frame index, no items) hands on the frame being built.
                                loopProcessingContext.packetHandlerContext.tempInnodatapacketBytes = loopProcessingContext.innodatapacketBytes;
                                foreach (Draverix.beltarix_cframe idx in loopProcessingContext.packetHandlerContext.getInnoframes())
                                    yield return idx;
                                break;
                            }

                            // Same two-queue buffering as for wave packets, using the same queues
                            // and frame slots.
                            if (firstItem_ == ulong.MaxValue)
                            {
                                fqueue[0].Enqueue(loopProcessingContext.innodatapacketBytes);
                                firstItem_ = loopProcessingContext.packetHandlerContext.frame_idx;
                            }
                            else if (firstItem_ == loopProcessingContext.packetHandlerContext.frame_idx)
                            {
                                fqueue[0].Enqueue(loopProcessingContext.innodatapacketBytes);
                            }
                            else
                            {
                                if (firstItem_ != loopProcessingContext.packetHandlerContext.frame_idx && second_frame == ulong.MaxValue)
                                {
                                    fqueue[1].Enqueue(loopProcessingContext.innodatapacketBytes);
                                    second_frame = loopProcessingContext.packetHandlerContext.frame_idx;
                                }
                                else if (second_frame == loopProcessingContext.packetHandlerContext.frame_idx)
                                {
                                    fqueue[1].Enqueue(loopProcessingContext.innodatapacketBytes);
                                }
                                else
                                {
                                    // Packets of the oldest frame pass through getInnoframes in
                                    // arrival order, and frames are yielded as soon as they are
                                    // produced.
                                    while (fqueue[0].Count > 0)
                                    {
                                        loopProcessingContext.packetHandlerContext.tempInnodatapacketBytes =
                                            fqueue[0].Dequeue();
                                        foreach (Draverix.beltarix_cframe idx in loopProcessingContext.packetHandlerContext.getInnoframes())
                                        {
                                            idxCount += 1;
                                            yield return idx;
                                        }
                                    }
                                    var first = fqueue[0];
                                    fqueue.RemoveAt(0);
                                    fqueue.Add(first);
                                    firstItem_ = second_frame;
                                    second_frame = loopProcessingContext.packetHandlerContext.frame_idx;
                                    fqueue[1].Enqueue(loopProcessingContext.innodatapacketBytes);
                                }
                            }
                            continue;
                        }

                        // Packets of any other item type are ignored.
                        continue;
                    }
                    // A packet with the wrong magic value ends the whole pcap playback.
                    yield break;
                }
            }
        }



    }
}
