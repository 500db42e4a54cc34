/*
 * Turns the packets of a pcap file into point packets, yielded one at a time as byte arrays, and
 * supplies the header text and progress display for the converted output.
 * GetXyzpoint_Bytes_From_pcap stops at the first packet whose byte 2 is 0x0a or whose magic at
 * bytes 0-1 differs from 0x176A. It then switches on header byte 38: most types go to UDPClient
 * converters that share one reused buffer, while type 0x01 is decoded here into 24-byte records
 * behind a rewritten 54-byte header. Decoding writes kBeltarixDistanceUnitPerMeter and adds to
 * readXyzPointCount, fields shared with the rest of the class. Write_Header and
 * Convert_Set_SliderValue read LocalDataController's target type and the progress counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Draverix;
using lordalio;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Debug = UnityEngine.Debug;
public partial class LocalDataConvertor : MonoBehaviour
{
    /// <summary>
    /// The iterator is lazy: nothing is read until the caller enumerates. Every yielded array is
    /// freshly allocated, so callers may keep earlier arrays while later packets reuse the buffers
    /// declared below.
    /// </summary>
    public static IEnumerable<byte[]> GetXyzpoint_Bytes_From_pcap(string openfile)
    {
        // 54 bytes is both the header copied from every packet and the offset of the first point
        // block in type 0x01 packets.
        int innodataheaderlength = 54;  // 12 + 42
        ushort magicnumber = 0x176A;

        double tm_hw = 0;
        ulong idx = 0;
        uint number_of_points = 0;
        ushort datalength = 0;


        // These two are overwritten from the options field of each type 0x01 packet before any
        // use.
        byte laser_id_mode = 0;
        byte flag_number_of_points_per_packet = 0;


        byte[] innodatapacketheader = new byte[innodataheaderlength];

        Draverix.beltarix_cframe_header cframeheader = new Draverix.beltarix_cframe_header {
            version = 0x07,
            flags = 0,
            checksum = 0,
            idx = 0,
            sub_idx = 0,
            sub_seq = 0,
            ts_us_start = 0,
            ts_us_end = 0,
            type = 0x02,
            topic = 0,
            item_number = 0,
            conf_level = 0xff,
            source_id = 0,
        };

        // One 24-byte record reused for every point. It is copied into packetIndex right after it
        // is filled, so reuse loses nothing.
        byte[] xyzp1 = new byte[24];
        // The header buffer is reused across packets. For type 0x01 its bytes 10-13 and 39-43 are
        // rewritten before it is copied into the output.
        byte[] XyzpHead = new byte[54];

        // Index j of these arrays is one of the four sub-points of a block.
        short[] angle_h = new short[4];
        short[] angle_v = new short[4];
        short[] angle_v_offset = new short[4];
        // Entry 0 is 0, so only sub-points 1 to 3 get a fixed addition to their vertical angle.
        angle_v_offset[0] = 0;
        angle_v_offset[1] = 196;
        angle_v_offset[2] = 392;
        angle_v_offset[3] = 588;

        // Shared output buffer for the UDPClient converters; its full length is passed as the
        // capacity.
        byte[] dstbytes = new byte[65535];

        // LiDAR
        foreach (var go in LocalDataPlayer.Instance.Pcap_GetBytesFromReadFiles(openfile)) {
            // This test comes before the magic check. A 0x0a at byte 2 ends the whole enumeration,
            // not just this packet.
            var packetType2 = go[2];
            if (packetType2 == 0x0a) {
                break;
            }
            // Each packet must hold at least 54 bytes, or Array.Copy throws ArgumentException.
            Array.Copy(go, 0, XyzpHead, 0, innodataheaderlength);
            // The magic is read little-endian: byte 0 is the low byte.
            var magicNumber = (ushort)(XyzpHead[0] + (XyzpHead[1] << 8));

            if ((magicNumber == magicnumber))
            {
                // A type with no case here falls through the switch, so the packet yields nothing
                // and the loop moves on.
                switch (XyzpHead[38]) {
                    case 0x05:
                    case 0x07:
                    case 0x09:
                    case 0x0b:
                    case 0x0e:  // convert from ft-200..
                        {
                            // The converter fills dstbytes, and the total length is read as a uint
                            // at offset 10. Exactly that many bytes are copied out, so no output
                            // carries stale bytes from an earlier packet.
                            UDPClient.beltarix_lidar_convert_to_xyz_pointcloud(go, dstbytes, dstbytes.Length, false);
                            var length_ = Utils.Instance.Beltarix_BitConvertToUint32(dstbytes
                                ,10);


                            byte[] dstBytes__ = new byte[length_];
                            Array.Copy(dstbytes,0, dstBytes__, 0,length_);
                            yield return dstBytes__;
                        }
                        break;

                    case 0x01:
                        {
                            // Fixed header offsets: timestamp at 16, idx at 26, block count at
                            // 39-41, block length at 42-43.
                            tm_hw = BitConverter.ToDouble(XyzpHead, 16);
                            idx = BitConverter.ToUInt64(XyzpHead, 26);
                            // The shift drops byte 38, the type, and keeps bytes 39-41 as a 24-bit
                            // count. Bytes 01 03 00 00 at 38-41 read as 0x301, and 0x301 >> 8
                            // gives 3 blocks.
                            number_of_points = BitConverter.ToUInt32(XyzpHead, 38) >> 8;
                            datalength = BitConverter.ToUInt16(XyzpHead, 42);

                            // The options field is read little-endian from bytes 48-49.
                            ushort options_ = (ushort)(XyzpHead[48] + (XyzpHead[49] << 8));

                            // Bits 2-4 give laser_id_mode, which sets how many 16-byte return
                            // groups are read per block.
                            laser_id_mode = (byte)((options_ >> 2) & 0x07); // 3 bits..
                            // Bit 12 moves laser ids from 0-3 up to 4-7 (laser_id = j + flag * 4).
                            flag_number_of_points_per_packet = (byte)((options_ >> 12) & 0x01); // 0x01 : 4 points, 0x0 : 1 point..

                            // Bit 13 picks 100 or 200 raw units per metre. The value is stored in
                            // a field, so it stays set for later packets and other code.
                            kBeltarixDistanceUnitPerMeter = (((options_ >> 13) & 0x01) == 1) ? 100 : 200;

                            // Clamping limits the return loop to two groups. Mode 0 reads none, so
                            // such a packet yields a header with zero points.
                            if (laser_id_mode > 2) laser_id_mode = 2;

                            // each point block must hold the fields read below and all blocks must lie inside the packet
                            if (number_of_points > 0 &&
                                (datalength < 17 + laser_id_mode * 16 ||
                                 (long)number_of_points * datalength > (long)go.Length - innodataheaderlength)) {
                                // The break leaves only the switch, so a failing packet yields
                                // nothing and the next packet is read. In mode 2 datalength must
                                // be at least 49, since the last byte read is 17 + 12 + 16 + 3 =
                                // 48.
                                break;
                            }

                            var number_of_points_ = (((uint)go[38] + ((uint)go[39] << 8)) + (((uint)go[40] + ((uint)go[41] << 8)) << 16)) << (laser_id_mode + 1);
                            // (laser_id_mode is mode 0(7), 1(14), 2(28))
                            var data_length = BitConverter.GetBytes((ushort)24);
                            // The record length in the output header becomes 24, the size of each
                            // record written below.
                            XyzpHead[42] = data_length[0];
                            XyzpHead[43] = data_length[1];

                            // The start time is recorded only when idx changes, so it keeps the
                            // first timestamp seen for each idx.
                            if (cframeheader.idx != idx) {
                                cframeheader.idx = idx;
                                cframeheader.ts_us_start = tm_hw;
                            }
                            // One block's bytes, refilled for each block.
                            byte[] chunk = new byte[(int)datalength];
                            int frame_number_ = 0;
                            // Room for four sub-points times laser_id_mode returns per block, plus
                            // 54 bytes. For example, 3 blocks in mode 2 give 3*24*4*2+54 = 630
                            // bytes, enough for the 24 possible records.
                            var packetIndex = new byte[(int)number_of_points * 24 * 4 * laser_id_mode + 54];
                            for (uint i = 0; i < number_of_points; i++) {
                                // Block i starts at 54 + i * datalength. The check above keeps
                                // every block inside the packet.
                                Array.Copy(go, (54 + i * datalength), chunk, 0, chunk.Length);

                                angle_h[0] = (short)((chunk[0] + (chunk[1] << 8)));
                                angle_v[0] = (short)((chunk[2] + (chunk[3] << 8)));

                                // Bytes 6-7 give a packet counter. The low 9 bits of bytes 8-9
                                // give the block index.
                                uint packetCountLocal = (uint)((chunk[6] + (chunk[7] << 8)));
                                ushort blockIndex = (ushort)(((chunk[8] + (chunk[9] << 8)) & 0x1ff));

                                long u64Data = 0;
                                // Bytes 9 to 16 form a little-endian 64-bit value whose fields
                                // start at bit 1. Bit 0 is the top bit of blockIndex.
                                long currentLong = chunk[9]
                                                   | (chunk[10] << 8)
                                                   | ((long)(chunk[11] | (chunk[12] << 8)) << 16)
                                                   | ((long)(chunk[13] | (chunk[14] << 8)) << 32)
                                                   | ((long)(chunk[15] | (chunk[16] << 8)) << 48);
                                u64Data |= currentLong << 0;
                                int azimuth_offset_1 = (int)((u64Data >> 1) & 0x1ff); // Azimuth Offset 1	9
                                int azimuth_offset_2 = (int)((u64Data >> 10) & 0x3ff); // Azimuth Offset 2	10
                                int azimuth_offset_3 = (int)((u64Data >> 20) & 0x7ff); // Azimuth Offset 3	11
                                int elevation_offset_1 = (int)((u64Data >> 31) & 0xff); // Elevation Offset 1	8
                                int elevation_offset_2 = (int)((u64Data >> 39) & 0x1ff); // Elevation Offset 2 9
                                int elevation_offset_3 = (int)((u64Data >> 48) & 0x1ff); // Elevation Offset 3 9
                                var nIndex_ = (ushort)((u64Data >> 57) & 0x3); // 2
                                var nHitCount = (ushort)((u64Data >> 59) & 0x7); // 3

                                // 2's complement conversion for Azimuth offset 1,2,3
                                if (azimuth_offset_1 >= 256) {
                                    azimuth_offset_1 -= 256;
                                    azimuth_offset_1 = -256 + azimuth_offset_1;
                                }

                                if (azimuth_offset_2 >= 512) {
                                    azimuth_offset_2 -= 512;
                                    azimuth_offset_2 = -512 + azimuth_offset_2;
                                }

                                if (azimuth_offset_3 >= 1024) {
                                    azimuth_offset_3 -= 1024;
                                    azimuth_offset_3 = -1024 + azimuth_offset_3;
                                }

                                // Elevation offsets with their top bit set become 0 rather than
                                // negative. For example, an elevation_offset_1 of 200 gives 0.
                                if (elevation_offset_1 >= 128) {
                                    elevation_offset_1 = 0;
                                }

                                if (elevation_offset_2 >= 256) {
                                    elevation_offset_2 = 0;
                                }

                                if (elevation_offset_3 >= 256) {
                                    elevation_offset_3 = 0;
                                }

                                angle_h[0] = (short)((chunk[0] + (chunk[1] << 8)));
                                angle_h[1] = (short)(angle_h[0] + azimuth_offset_1);
                                angle_h[2] = (short)(angle_h[0] + azimuth_offset_2);
                                angle_h[3] = (short)(angle_h[0] + azimuth_offset_3);

                                angle_v[0] = (short)((chunk[2] + (chunk[3] << 8)));
                                // Sub-point j adds its own offset and angle_v_offset[j]. With
                                // angle_v[0] = 100 and elevation_offset_1 = 5, sub-point 1 gets
                                // 100 + 5 + 196 = 301.
                                angle_v[1] = (short)(angle_v[0] + elevation_offset_1 + angle_v_offset[1]);
                                angle_v[2] = (short)(angle_v[0] + elevation_offset_2 + angle_v_offset[2]);
                                angle_v[3] = (short)(angle_v[0] + elevation_offset_3 + angle_v_offset[3]);

                                angle_h[0] = (short)((chunk[0] + (chunk[1] << 8)));
                                angle_h[1] = (short)(angle_h[0] + azimuth_offset_1);
                                angle_h[2] = (short)(angle_h[0] + azimuth_offset_2);
                                angle_h[3] = (short)(angle_h[0] + azimuth_offset_3);

                                angle_v[0] = (short)((chunk[2] + (chunk[3] << 8)));
                                angle_v[1] = (short)(angle_v[0] + elevation_offset_1 + angle_v_offset[1]);
                                angle_v[2] = (short)(angle_v[0] + elevation_offset_2 + angle_v_offset[2]);
                                angle_v[3] = (short)(angle_v[0] + elevation_offset_3 + angle_v_offset[3]);

                                // j walks the four sub-points; k walks the return groups, up to
                                // laser_id_mode of them.
                                for (var j = 0; j < 4; j++) {
                                    for (var k = 0; k < laser_id_mode; k++) {
                                        // The 4-byte return word of sub-point j in group k starts
                                        // at 17 + 4j + 16k. For j = 2 and k = 1 that is byte 41.
                                        var chunk_index = 17 + (j << 2) + k * 16;
                                        uint innodatafmt_1_ustemp = (uint)(chunk[chunk_index]
                                                                           | (chunk[chunk_index + 1] << 8) |
                                                                           ((chunk[chunk_index + 2] |
                                                                               (chunk[chunk_index + 3] << 8)) <<
                                                                            16));
                                        // Bit layout: range in bits 0-16, reflectance 17-24,
                                        // return order 25, intensity 26-27, confidence 28-31.
                                        var range = (uint)(innodatafmt_1_ustemp & 131071);
                                        var reflectance = (uint)((innodatafmt_1_ustemp >> 17) & 0xff);
                                        var return_order = (uint)((innodatafmt_1_ustemp >> 25) & 0x1);
                                        var intensity = (uint)((innodatafmt_1_ustemp >> 26) & 0x3);
                                        var confidence = (uint)((innodatafmt_1_ustemp >> 28) & 0xf);
                                        var laser_id = (uint)(j + flag_number_of_points_per_packet * 4);

                                        // Returns with zero range are skipped, so frame_number_
                                        // counts only kept points.
                                        if (range > 0) {
                                            // Raw range over units per metre gives metres: 2000 at
                                            // 200 units per metre is 10.0 m.
                                            var tr_radius = ((double)range / kBeltarixDistanceUnitPerMeter);
                                            double x_val_, y_val_, z_val_;

                                            // compute the prolongation of projection from 3D radius on horizontal plane
                                            if (angle_v[j] >= 0) {
                                                x_val_ = tr_radius * Math.Cos(angle_v[j] * kRadPerBeltarixAngleUnit);
                                                z_val_ = tr_radius * Math.Sin(angle_v[j] * kRadPerBeltarixAngleUnit);
                                            }
                                            else {
                                                x_val_ = tr_radius * Math.Cos(-angle_v[j] * kRadPerBeltarixAngleUnit);
                                                z_val_ = -tr_radius *
                                                    Math.Sin(-angle_v[j] * kRadPerBeltarixAngleUnit);
                                            }

                                            // compute the a and b with azimuth angle
                                            if (angle_h[j] >= 0) {
                                                // The horizontal part of the radius is split by the
                                                // azimuth angle: y = h*sin(a) and x = h*cos(a).
                                                y_val_ = x_val_ * Math.Sin(angle_h[j] * kRadPerBeltarixAngleUnit);
                                                x_val_ = x_val_ * Math.Cos(angle_h[j] * kRadPerBeltarixAngleUnit);
                                            }
                                            else {
                                                y_val_ =
                                                    -x_val_ * Math.Sin(-angle_h[j] * kRadPerBeltarixAngleUnit);
                                                x_val_ = x_val_ * Math.Cos(-angle_h[j] * kRadPerBeltarixAngleUnit);
                                            }

                                            // ver / horz angle to elevation / azimuth
                                            var elev_ = angle_v[j] / 512; // /512
                                            var azim_ = angle_h[j] / 512; // /512

                                            // offset
                                            elev_ = (elev_ + 6);
                                            azim_ = (azim_ + kHTableEffeHalfSize_);

                                            // modulo \2^4 or \2^6
                                            elev_ &= (kVTableSize_ - 1); //if negative
                                            // The azimuth index is kept in 0..63: 70 & 63 gives 6.
                                            azim_ &= ((1 << 6) - 1);

                                            // beltarix coordinate system into unity property coordinate system conversion
                                            z_val_ = z_val_ + nps_adjustment_[elev_, azim_, j, 0] *
                                                kAdjustmentUnitInMeter_;
                                            x_val_ = x_val_ + nps_adjustment_[elev_, azim_, j, 1] *
                                                kAdjustmentUnitInMeter_;


                                            byte[] t0 = new byte[4];
                                            byte[] t1 = new byte[4];
                                            byte[] t2 = new byte[4];
                                            byte[] t3 = new byte[4];
                                            byte[] t4 = new byte[2];
                                            byte[] t5 = new byte[4];

                                            // Record layout: z, y and x as floats at 0, 4 and 8,
                                            // the raw range as a float at 12, packet bytes 4-5 at
                                            // 16, flags at 18 and options at 20.
                                            byte[] v0 = BitConverter.GetBytes((float)z_val_);
                                            t1 = BitConverter.GetBytes((float)y_val_);
                                            t2 = BitConverter.GetBytes((float)x_val_);
                                            t3 = BitConverter.GetBytes((float)range);

                                            // Flags hold blockIndex in bits 0-8, the 2-bit index
                                            // from bit 9 and the hit count from bit 11.
                                            var flags = (ushort)(blockIndex
                                                                 | (nIndex_ << 9)
                                                                 | (nHitCount << 11));
                                            t4[0] = (byte)((flags) & 0xff);
                                            t4[1] = (byte)((flags >> 8) & 0xff);

                                            // The values are packed at shifts 0, 1, 15, 24, 26 and
                                            // 30 in the order listed.
                                            uint options = (return_order
                                                            | (packetCountLocal << 1)
                                                            | (reflectance << 15)
                                                            | (intensity << 24)
                                                            | (confidence << 26)
                                                            | (laser_id << 30));
                                            // The bytes are written low byte first, independent of
                                            // the machine's byte order.
                                            t5[0] = (byte)((options) & 0xff);
                                            t5[1] = (byte)((options >> 8) & 0xff);
                                            t5[2] = (byte)((options >> 16) & 0xff);
                                            t5[3] = (byte)((options >> 24) & 0xff);

                                            v0.CopyTo(xyzp1, 0);
                                            t1.CopyTo(xyzp1, 4);
                                            t2.CopyTo(xyzp1, 8);
                                            t3.CopyTo(xyzp1, 12);
                                            // Bytes 4-5 of the block are copied unchanged.
                                            xyzp1[16] = chunk[4];
                                            xyzp1[17] = chunk[5];
                                            xyzp1[18] = t4[0];
                                            xyzp1[19] = t4[1];
                                            xyzp1[20] = t5[0];
                                            xyzp1[21] = t5[1];
                                            xyzp1[22] = t5[2];
                                            xyzp1[23] = t5[3];
                                            // Records are placed at 24 * frame_number_, so kept
                                            // points sit back to back with no gaps for skipped
                                            // returns.
                                            xyzp1.CopyTo(packetIndex, 24 * frame_number_);

                                            frame_number_++; // frame_number_ : # of points availabe..
                                        }
                                    }
                                }

                                Array.Clear(chunk, 0, chunk.Length);
                            }

                            var number_of_points_1 = BitConverter.GetBytes(frame_number_ << 8);
                            XyzpHead[39] = number_of_points_1[1];
                            XyzpHead[40] = number_of_points_1[2];
                            XyzpHead[41] = number_of_points_1[3];


                            // The output is the 54-byte header plus one record per kept point: 24
                            // points give 630 bytes.
                            byte[] xyzpachunk = new byte[24 * frame_number_ + 54];

                                // The total length goes at offset 10 as an Int32, the same offset
                                // from which the other branches read their output length.
                                BitConverter.GetBytes(xyzpachunk.Length)
                                        .CopyTo(XyzpHead, 10);


                                var temp_bytes___ = new byte[24 * frame_number_];
                                // Only the filled part of packetIndex is copied, so spare capacity
                                // never reaches the output.
                                XyzpHead.CopyTo(xyzpachunk, 0);
                                Array.Copy(packetIndex, temp_bytes___, 24 * frame_number_);

                                temp_bytes___.CopyTo(xyzpachunk, innodataheaderlength);


                            // readXyzPointCount is a field and keeps adding up across packets and
                            // calls.
                            readXyzPointCount = readXyzPointCount + frame_number_;
                            frame_number_ = 0;

                            // The yielded packet's type byte reads 4 rather than the 0x01 it was
                            // decoded from.
                            xyzpachunk[38] = 4;

                            // A packet with no kept points still yields its 54-byte header.
                            yield return xyzpachunk; // change value 

                            break;
                        }
                    case 0x0d: {
                        // Handled like the first group, but through the second converter with
                        // LocalDataPlayer's RW table; case 0x10 uses its REL table.
                        UDPClient.beltarix_lidar_convert_to_xyz_pointcloud2(go, dstbytes, dstbytes.Length, false
                            , LocalDataPlayer.Instance.GenericHVTable_RW_Byte);
                        var length_ = Utils.Instance.Beltarix_BitConvertToUint32(dstbytes
                            ,10);


                        byte[] dstBytes__ = new byte[length_];
                        Array.Copy(dstbytes,0, dstBytes__, 0,length_);
                        yield return dstBytes__;
                        break;
                    }
                    case 0x10: {
                        UDPClient.beltarix_lidar_convert_to_xyz_pointcloud2(go, dstbytes, dstbytes.Length, false
                            , LocalDataPlayer.Instance.GenericHVTable_REL_Byte);
                        var length_ = Utils.Instance.Beltarix_BitConvertToUint32(dstbytes
                            ,10);


                        byte[] dstBytes__ = new byte[length_];
                        Array.Copy(dstbytes,0, dstBytes__, 0,length_);
                        yield return dstBytes__;
                        break;
                    }

                }
            }
            else {
                // A magic mismatch ends the whole enumeration rather than skipping this one
                // packet.
                yield break;
            }
        }
    }

    /// <summary>
    /// Returns the header text for LocalDataController's targetFileType: PCD lines for the four pcd
    /// types, a column line for csv, and an empty string for any other type.
    /// </summary>
    public string Write_Header(int pcdcount)
    {
        string xyz_pcd_header = "";
        
        if (LocalDataController.Instance.targetFileType.Equals("pcd_ascii") ||
            LocalDataController.Instance.targetFileType.Equals("pcd_binary") ||
            LocalDataController.Instance.targetFileType.Equals("pcd_ascii_split") ||
            LocalDataController.Instance.targetFileType.Equals("pcd_binary_split"))
        {
            // header
            xyz_pcd_header = xyz_pcd_header + "# .PCD v.7 - Point Cloud Data file format\n";
            // FIELDS, SIZE, TYPE and COUNT must list the same 17 entries in the same order.
            // Summed, the sizes make each binary record 40 bytes.
            xyz_pcd_header = xyz_pcd_header + "FIELDS x y z reflectance intensity channel roi facet is_2nd_return multi_return confid_level flag elongation timestamp scanline scan_idx frame_id\n";
            xyz_pcd_header = xyz_pcd_header + "SIZE 4 4 4 2 2 1 1 1 1 1 1 1 1 8 2 2 4\n";
            xyz_pcd_header = xyz_pcd_header + "TYPE F F F U U U U U U U U U U F U U U\n";
            xyz_pcd_header = xyz_pcd_header + "COUNT 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1\n";
            // WIDTH and POINTS both take pcdcount. Together with HEIGHT 1, this marks the cloud as
            // unorganized in the PCD format.
            xyz_pcd_header = xyz_pcd_header + "WIDTH " + pcdcount.ToString() + "\n";
            xyz_pcd_header = xyz_pcd_header + "HEIGHT 1\n";
            // A viewpoint of zero translation and identity rotation.
            xyz_pcd_header = xyz_pcd_header + "VIEWPOINT 0 0 0 1 0 0 0\n";
            xyz_pcd_header = xyz_pcd_header + "POINTS " + pcdcount.ToString() + "\n";

            // The split variants take the same DATA line as their plain forms.
            if(LocalDataController.Instance.targetFileType.Equals("pcd_ascii") ||
               LocalDataController.Instance.targetFileType.Equals("pcd_ascii_split"))
            {
                xyz_pcd_header = xyz_pcd_header + "DATA ascii\n";
            }
            else
            {
                xyz_pcd_header = xyz_pcd_header + "DATA binary\n";
            }
        }
        else if (LocalDataController.Instance.targetFileType.Equals("csv"))
        {
            // The CSV columns follow the same order as the PCD FIELDS line.
            xyz_pcd_header = xyz_pcd_header + "x,y,z,reflectance,intensity,channel,roi,facet,is_2nd_return,multi_return,confid_level,flag,elongation,timestamp,scanline,scan_idx,frame_id\n";
        }

        return xyz_pcd_header;
    }

    public void Convert_Set_SliderValue()
    {
        // The counter is raised before the percentage is computed. With 5 of 40 items done the
        // display shows "12.5 %". A zero ConvertDataCount does not throw, because float division
        // yields infinity.
        ConvertProgressIndex++;
        ConvertProgressPercent = (float)ConvertProgressIndex / (float)ConvertDataCount * 100.0f;

        MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text = ConvertProgressPercent.ToString("F1") + " %";
    }
}
