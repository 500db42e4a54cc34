/*
 * Reads recorded lidar point-cloud data and turns each valid point into a beltarix_point_pcd. The
 * data comes either from raw packet files or from packet byte arrays taken out of a pcap capture.
 * Each file method first probes the opening packet header: it checks the magic value 0x176A, uses
 * byte 2 to choose between a 54-byte and a 70-byte header, and uses the message type at offset 38
 * to pick a point layout. It then rewinds to the start and walks the packets in order. The count
 * methods write the shared static beltarixReflectanceMode and beltarix_pc_Type, and the file
 * reader's refl/intensity choice follows whichever count call last ran. A point's time is the
 * packet start time divided by 1,000,000 plus a per-point 16-bit offset divided by 100,000.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Draverix;
using UnityEngine;
using static lordalio.LocalDataPlayer;

public partial class LocalDataConvertor : MonoBehaviour
{
    /// <summary>
    /// 以xyz格式保存的inno点云文件读取为七维向量数组
    /// </summary>
    public static IEnumerable<beltarix_point_pcd> Getpcdpoint_From_beltarix_pc_xyz(string openfile)
    {
        // One variable is reused for every point of the non-xyz branch, so between yields only the
        // fields written in that branch change; whichever of refl or intensity the mode does not
        // select keeps its earlier value.
        beltarix_point_pcd pcdpoint = new beltarix_point_pcd();

        // Starts at the 54-byte header length; it becomes 70 for the variable-length header or for
        // the xyz message types.
        int innodatapacketheadcount = 54;

        using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
        {
            // Every packet must start with this 16-bit value. BitConverter reads it in host byte
            // order, so on a little-endian host bytes 6A 17 match.
            ushort magicnumber = 0x176A;
            var item_number = (UInt32)0;
            var item_size = (UInt16)0;
            // Initial record buffer. A recognized message type replaces it with a buffer of the
            // header's item_size.
            int pointdatasize = 26;

            byte[] innopoint = new byte[pointdatasize];
            int packetCount = 0;

            bool isXyzpointLidar = false;

            UInt64 preframe_idx = 0;

            int rs = 0;

            byte[] innodatapacketheader = new byte[innodatapacketheadcount];
            // This first read only probes the format. An empty file, or one shorter than a header,
            // yields no points.
            rs = fs.Read(innodatapacketheader, 0, innodatapacketheadcount);
            if (rs < innodatapacketheadcount)
                yield break;

            // A byte 2 above 1 may mean the longer header. The method appends kVTableSize_ more
            // bytes after the first 54 to fill a 70-byte buffer. It keeps 70 only if bytes 68 and
            // 69 are both zero; otherwise it goes back to 54 and steps the stream back 16 bytes.
            if (innodatapacketheader[2] > 1 && innodatapacketheadcount != 70)
            {
                // 版本号>1, 变长协议
                innodatapacketheadcount = 70;
                byte[] temp = new byte[innodatapacketheadcount];
                Array.Copy(innodatapacketheader, 0, temp, 0, 54);
                fs.Read(temp, 54, kVTableSize_);
                innodatapacketheader = temp;
                // 连续16个0可以认为是变长协议packet header
                if (innodatapacketheader[68] == 0 && innodatapacketheader[69] == 0)
                {
                }
                else
                {
                    innodatapacketheadcount = 54;
                    fs.Seek(-16, SeekOrigin.Current);
                }
            }
            // The packet-header buffer is sized from the probe result. The xyz branch below may
            // resize it again.
            byte[] beltarix_data_packet_Header = new byte[innodatapacketheadcount];
            // Message type and item size are taken only when the probe header carries the magic
            // value. Otherwise isXyzpointLidar stays false, and the non-xyz loop stops at its own
            // magic check on the same first bytes.
            if (Utils.Instance.Beltarix_BitConvertToUint16(innodatapacketheader, 0) == 0x176A)
            {
                var ptp_msg_type = innodatapacketheader[38];
                // item_size is little-endian from bytes 42 and 43; for example, 0x1E at 42 and
                // 0x00 at 43 give 30.
                item_size = (UInt16)(innodatapacketheader[42] | innodatapacketheader[43] << 8);
                // Types 6, 8, 10, 12 and 15 get a 70-byte header and records of item_size bytes.
                // Type 4 keeps the probed header length with item_size records. Any other type
                // keeps the 26-byte buffer and the non-xyz path.
                if (ptp_msg_type == 6 || ptp_msg_type == 8 || ptp_msg_type == 10 || ptp_msg_type == 12 || ptp_msg_type == 15)
                {
                    // xyz
                    innodatapacketheadcount = 70;
                    beltarix_data_packet_Header = new byte[innodatapacketheadcount];
                    innopoint = new byte[item_size];
                    isXyzpointLidar = true;
                }
                else if (ptp_msg_type == 4)
                {
                    innopoint = new byte[item_size];
                    isXyzpointLidar = false;
                }
            }
            // Rewinds so the loop below parses the first packet again as a normal packet.
            fs.Seek(0, SeekOrigin.Begin);

            if (isXyzpointLidar == false)
            {
                int n;
                while (true)
                {
                    // The non-xyz loop ends at a partial header at end of file or at the first
                    // chunk without the magic value.
                    n = fs.Read(beltarix_data_packet_Header, 0, innodatapacketheadcount);
                    if (n < innodatapacketheadcount)
                        break;
                    if (BitConverter.ToUInt16(beltarix_data_packet_Header, 0) != magicnumber)
                        break;
                    // The start time sits at offset kVTableSize_ and the frame index ten bytes
                    // after it.
                    var ts_start_us = BitConverter.ToDouble(beltarix_data_packet_Header, kVTableSize_);
                    var frame_idx = BitConverter.ToUInt64(beltarix_data_packet_Header, kVTableSize_ + 10);
                    // Shifting the 32-bit word at offset 38 right by 8 drops byte 38 (the message
                    // type) and keeps bytes 39 to 41 as a 24-bit count on a little-endian host.
                    // For example, bytes 04 0A 00 00 give 10 points.
                    item_number = (BitConverter.ToUInt32(beltarix_data_packet_Header, 38) >> 8);
                    item_size = BitConverter.ToUInt16(beltarix_data_packet_Header, 42);
                    var usecTW = BitConverter.ToUInt16(beltarix_data_packet_Header, 48);
                    // Confidence is bits 5 and 6 of the header word at offset 48, and every point
                    // in the packet shares it.
                    byte confid_level = (byte)((usecTW >> 5) & 0x03);
                    if (packetCount == 0)
                    {
                        preframe_idx = frame_idx;
                        var use_time = ts_start_us;
                    }
                    packetCount++;
                    if (preframe_idx != frame_idx)
                    {
                        preframe_idx = frame_idx;
                        var use_time = ts_start_us;
                    }
                    // All reading stops when a packet's records are longer than the buffer,
                    // because reading item_size bytes would overrun it. The buffer must also hold
                    // the 24 bytes the fields below read.
                    if (item_size > innopoint.Length || innopoint.Length < 24)
                        break;
                    uint index = 0;
                    while (index < item_number)
                    {
                        // Each record consumes exactly item_size bytes, so the stream stays
                        // aligned on the next record even when this point is dropped.
                        fs.Read(innopoint, 0, item_size);
                        float x = BitConverter.ToSingle(innopoint, 0);
                        float y = BitConverter.ToSingle(innopoint, 4);
                        float z = BitConverter.ToSingle(innopoint, 8);
                        float radius = BitConverter.ToSingle(innopoint, 12);
                        // The 16-bit time offset is built little-endian from the byte at index
                        // kVTableSize_ and byte 17.
                        usecTW = (UInt16)(innopoint[kVTableSize_] | innopoint[17] << 8);
                        UInt16 scanidrTW = (UInt16)(innopoint[18] | (innopoint[19] << 8)); ;
                        UInt32 feature = BitConverter.ToUInt32(innopoint, 20);
                        // Records with a radius of zero or less are not yielded but still count
                        // toward item_number.
                        if (radius > 0)
                        {
                            pcdpoint.x = x;
                            pcdpoint.y = y;
                            pcdpoint.z = z;
                            // The 9-bit field in feature bits 15 to 23 (0 to 511) goes to refl or
                            // intensity, according to the static mode the count methods last set.
                            if (beltarixReflectanceMode == BeltarixReflectanceMode.BELTARIX_REFLECTANCE_MODE_REFLECTIVITY)
                            {
                                pcdpoint.refl = (UInt16)((feature >> 15) & 0x1ff);
                            }
                            else
                            {
                                pcdpoint.intensity = (UInt16)((feature >> 15) & 0x1ff);
                            }
                            // Feature bits hold channel (30-31), elongation (26-29), scan_idx
                            // (1-14) and the return flag (bit 0). scanidrTW holds scan_id (0-8),
                            // roi (9-10) and facet (11-13).
                            pcdpoint.channel = (byte)((feature >> 30) & 0x3);
                            pcdpoint.roi = (byte)((scanidrTW >> 9) & 0x3);
                            pcdpoint.facet = (byte)((scanidrTW >> 11) & 0x7);
                            pcdpoint.is_2nd_return = pcdpoint.multi_return = (byte)((feature >> 0) & 0x1);
                            pcdpoint.confid_level = confid_level;
                            // flag copies the channel and sets bit 3 when roi is 3; for example,
                            // channel 2 with roi 3 gives flag 10.
                            pcdpoint.flag = pcdpoint.channel;
                            if (pcdpoint.roi == 3)
                            {
                                pcdpoint.flag |= 8;
                            }
                            pcdpoint.elongation = (byte)((feature >> 26) & 0xf);
                            // Example: a start time of 2,000,000 and an offset of 150 give 2.0 +
                            // 0.0015 = 2.0015.
                            pcdpoint.ts_us_start = (double)ts_start_us / 1000000 + ((double)usecTW / 100000);
                            pcdpoint.scan_id = (ushort)((scanidrTW >> 0) & 0x1ff);
                            pcdpoint.scan_idx = (ushort)((feature >> 1) & 0x3fff);
                            pcdpoint.frame_id = (uint)frame_idx;
                            yield return pcdpoint;
                        }
                        // Zeroing the buffer means a short read at end of file leaves zeros rather
                        // than the previous record's bytes.
                        Array.Clear(innopoint, 0, innopoint.Length);
                        index++;
                    }

                }
            }
            else
            {
                // Offset of the current record inside one packet's point block; it resets for each
                // packet.
                int currentPos = 0;
                while (true)
                {
                    int leng = fs.Read(beltarix_data_packet_Header, 0, innodatapacketheadcount);
                    if (leng < innodatapacketheadcount)
                        break;
                    // A chunk without the magic value is skipped rather than ending the loop. The
                    // next header-sized chunk is read, so the loop ends only at end of file or on
                    // a bad payload size.
                    if (BitConverter.ToUInt16(beltarix_data_packet_Header, 0) == magicnumber)
                    {
                        // The frame id is the 8 bytes at offset 26, truncated to 32 bits.
                        uint frame_id = (uint)Utils.Instance.Beltarix_BitConvertToUint64(beltarix_data_packet_Header, 26);
                        // Explicit 24-bit little-endian count; for example, 0x00 at 41, 0x01 at 40
                        // and 0x2C at 39 give 300 points.
                        item_number = ((UInt32)beltarix_data_packet_Header[41] << 16 | (UInt32)beltarix_data_packet_Header[40] << 8 | beltarix_data_packet_Header[39]);
                        var ts_start_us = BitConverter.ToDouble(beltarix_data_packet_Header, kVTableSize_);
                        item_size = (UInt16)(beltarix_data_packet_Header[42] | beltarix_data_packet_Header[43] << 8);

                        // payload_size is the little-endian 32-bit value at bytes 10 to 13,
                        // covering header plus points. A 70-byte header with ten 30-byte records
                        // gives 370, leaving 300 bytes to read.
                        var payload_size = (UInt32)(((ushort)beltarix_data_packet_Header[10]) | beltarix_data_packet_Header[11] << 8 | (beltarix_data_packet_Header[12] | beltarix_data_packet_Header[13] << 8) << 16);
                        // The loop stops if the size is below the header length, since the
                        // unsigned subtraction would wrap. It also stops if the body runs past the
                        // end of the file.
                        if (payload_size < innodatapacketheadcount || payload_size - innodatapacketheadcount > fs.Length - fs.Position)
                            break;
                        byte[] pointsBytesArr = new byte[payload_size - innodatapacketheadcount];
                        fs.Read(pointsBytesArr, 0, pointsBytesArr.Length);
                        currentPos = 0;
                        for (int i = 0; i < item_number; i++)
                        {
                            // Each record needs 30 readable bytes. Any bytes beyond that, up to
                            // item_size, are skipped by the advance at the end of the loop.
                            if (currentPos + 30 > pointsBytesArr.Length)
                                break;
                            beltarix_point_pcd xyzpoint = new beltarix_point_pcd();

                            float x = BitConverter.ToSingle(pointsBytesArr, currentPos);
                            float y = BitConverter.ToSingle(pointsBytesArr, currentPos + 4);
                            float z = BitConverter.ToSingle(pointsBytesArr, currentPos + 8);
                            float radius = BitConverter.ToSingle(pointsBytesArr, currentPos + 12);
                            UInt16 distCm = Utils.Instance.Beltarix_BitConvertToUint16(pointsBytesArr, currentPos + 16);
                            UInt16 scanidrTW = (UInt16)((pointsBytesArr[currentPos + 18]) | ((pointsBytesArr[currentPos + 19]) << 8));
                            // scan_id is bits 0 to 9, roi 10 to 11 and facet 12 to 14, and the top
                            // bit of byte 19 is multi_return. In the next word, scan_idx is the
                            // low 14 bits and type the top 2.
                            xyzpoint.scan_id = (ushort)((scanidrTW >> 0) & 0x3ff);
                            xyzpoint.roi = (byte)((scanidrTW >> 10) & 0x3);
                            xyzpoint.facet = (byte)((scanidrTW >> 12) & 0x7);
                            xyzpoint.multi_return = (byte)((pointsBytesArr[currentPos + 19] >> 7) & 0x1);
                            UInt32 scanidTW = (UInt16)((pointsBytesArr[currentPos + 20]) | ((pointsBytesArr[currentPos + 21]) << 8));
                            xyzpoint.scan_idx = (ushort)((scanidTW >> 0) & 0x3fff);
                            xyzpoint.type = (byte)((scanidTW >> 14) & 0x3);
                            xyzpoint.refl = Utils.Instance.Beltarix_BitConvertToUint16(pointsBytesArr, currentPos + 22);
                            xyzpoint.intensity = Utils.Instance.Beltarix_BitConvertToUint16(pointsBytesArr, currentPos + 24);
                            // Byte 26 splits into elongation (low 7 bits) and is_2nd_return (top
                            // bit). Channel is the low 3 bits of byte 27.
                            xyzpoint.elongation = (byte)(pointsBytesArr[currentPos + 26] & 0x7f);
                            xyzpoint.channel = (byte)(pointsBytesArr[currentPos + 27] & 0x7);
                            xyzpoint.is_2nd_return = (byte)(pointsBytesArr[currentPos + 26] >> 7);
                            xyzpoint.ring_id = Utils.Instance.Beltarix_BitConvertToUint16(pointsBytesArr, currentPos + 28);
                            xyzpoint.frame_id = (uint)frame_id;
                            // The 16-bit value at +16 (distCm) is the per-point time offset,
                            // scaled by 100,000 as in the other branch.
                            xyzpoint.ts_us_start = (double)ts_start_us / 1000000 + ((double)distCm / 100000);
                            xyzpoint.x = x;
                            xyzpoint.y = y;
                            xyzpoint.z = z;
                            xyzpoint.radius = radius;
                            // Steps by the header's item_size, not 30, so longer records stay
                            // aligned.
                            currentPos += item_size;
                            yield return xyzpoint;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// 统计xyz格式inno_pc点云文件的数据量
    /// </summary>
    public static int GetpcdpointCount_From_beltarix_pc(string openfile)
    {
        int innodatapacketheadcount = 54;

        using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
        {
            ushort magicnumber = 0x176A;
            var item_number = (UInt32)0;
            var item_size = (UInt16)0;
            // Starting record buffer. It grows to item_size when a packet's records are longer.
            int pointdatasize = 49;

            byte[] line_xyz = new byte[pointdatasize];
            int packetCount = 0;

            int rs = 0;

            byte[] innodatapacketheader = new byte[innodatapacketheadcount];
            rs = fs.Read(innodatapacketheader, 0, innodatapacketheadcount);
            if (rs < innodatapacketheadcount)
                return 0;

            // Same header-length probe as the point reader: the 70-byte header is kept only when
            // bytes 68 and 69 are zero.
            if (innodatapacketheader[2] > 1 && innodatapacketheadcount != 70)
            {
                // 版本号>1, 变长协议
                innodatapacketheadcount = 70;
                byte[] temp = new byte[innodatapacketheadcount];
                Array.Copy(innodatapacketheader, 0, temp, 0, 54);
                fs.Read(temp, 54, kVTableSize_);
                innodatapacketheader = temp;
                // 连续16个0可以认为是变长协议packet header
                if (innodatapacketheader[68] == 0 && innodatapacketheader[69] == 0)
                {
                }
                else
                {
                    innodatapacketheadcount = 54;
                    fs.Seek(-16, SeekOrigin.Current);
                }
            }
            byte[] beltarix_data_packet_Header = new byte[innodatapacketheadcount];

            // Resetting to Default first means an unlisted message type, or a probe without the
            // magic value, falls into the Default counting loop. The field is static and shared.
            beltarix_pc_Type = Beltarix_pc_Type.Default;
            if (Utils.Instance.Beltarix_BitConvertToUint16(innodatapacketheader, 0) == 0x176A)
            {
                var ptp_msg_type = innodatapacketheader[38];
                // Types 5, 7, 9, 11 and 14 are counted after conversion with
                // beltarix_lidar_convert_to_xyz_pointcloud. Type 1 uses the raw Default layout.
                // Types 13, 16, 100 and 101 use the angle-table conversion.
                switch (ptp_msg_type)
                {
                    case 5:
                    case 7:
                    case 9:
                    case 11:
                    case 14:
                        {
                            beltarix_pc_Type = Beltarix_pc_Type.En_beltarix_pc;
                        }
                        break;
                    case 1:
                        {
                            beltarix_pc_Type = Beltarix_pc_Type.Default;
                        }
                        break;
                    case 13:
                    case 100:
                    case 16:
                    case 101:
                        {
                            beltarix_pc_Type = Beltarix_pc_Type.Co_beltarix_pc;
                        }
                        break;
                }
                // The stream is rewound only when the probe header had the magic value.
                fs.Seek(0, SeekOrigin.Begin);
            }

            switch (beltarix_pc_Type)
            {
                case Beltarix_pc_Type.Default:
                    {
                        while (true)
                        {
                            int l = fs.Read(beltarix_data_packet_Header, 0, innodatapacketheadcount);
                            if (l < innodatapacketheadcount)
                                break;
                            if (BitConverter.ToUInt16(beltarix_data_packet_Header, 0) != magicnumber)
                                break;
                            item_number = (BitConverter.ToUInt32(beltarix_data_packet_Header, 38) >> 8);
                            item_size = BitConverter.ToUInt16(beltarix_data_packet_Header, 42);
                            var usecTW = BitConverter.ToUInt16(beltarix_data_packet_Header, 48);
                            // Bit 1 of the header word at offset 48 selects reflectivity. Each
                            // packet overwrites the static mode, so the last packet read decides
                            // it.
                            if ((usecTW & 0x2) == 0x2)
                                beltarixReflectanceMode = BeltarixReflectanceMode.BELTARIX_REFLECTANCE_MODE_REFLECTIVITY;
                            else
                                beltarixReflectanceMode = BeltarixReflectanceMode.BELTARIX_REFLECTANCE_MODE_INTENSITY;
                            if (item_size > line_xyz.Length)
                                line_xyz = new byte[item_size];
                            for (uint index = 0; index < item_number; index++)
                            {
                                fs.Read(line_xyz, 0, item_size);
                                // Number of extra 16-byte blocks after the first. For example, an
                                // item_size of 49 gives (49-33)/16 = 1, so blocks 0 and 1 are
                                // scanned.
                                var size = (UInt16)((item_size - 33) / 16);
                                for (int dataIndex = 0; dataIndex <= size; dataIndex++)
                                {
                                    //四线   
                                    for (int ri = 0; ri < 4; ri++)
                                    {
                                        // Four 4-byte returns per block start at offset 17. With
                                        // item_size 49, positions are 17 to 29 and 33 to 45, and
                                        // 45+4 = 49 still fits.
                                        int pos = 17 + (ri << 2) + (dataIndex << 4);
                                        if (pos + 4 > line_xyz.Length)
                                            break;

                                        // A return counts as a point when the low 17 bits of its
                                        // word are nonzero.
                                        uint dist = BitConverter.ToUInt32(line_xyz, pos) & 0x1ffff;
                                        if (dist > 0)
                                        {
                                            packetCount++;
                                        }
                                    }
                                }
                                // Cleared so a short read cannot leave an earlier record's returns
                                // to be counted again.
                                Array.Clear(line_xyz, 0, line_xyz.Length);
                            }
                        }
                    }
                    break;
                case Beltarix_pc_Type.En_beltarix_pc:
                    {
                        byte[] realdata;
                        // Conversion output buffer of 65,535 bytes, reused for every packet.
                        byte[] bufOut = new byte[65535];
                        beltarix_data_packet_Header = new byte[70];
                        while (true)
                        {
                            int n = fs.Read(beltarix_data_packet_Header, 0, 70);
                            if (n < 70)
                                break;
                            // PayloadSize
                            var payloadSize = Utils.Instance.Beltarix_BitConvertToUint32(beltarix_data_packet_Header, 10);
                            // The packet must be at least one header long and must not run past
                            // the end of the file, counting the 70 header bytes already read.
                            if (payloadSize < 70 || payloadSize > fs.Length - fs.Position + 70)
                                break;
                            realdata = new byte[payloadSize];
                            // Steps back 70 bytes so realdata holds the header plus body, the full
                            // packet passed to the converter.
                            fs.Seek(fs.Position - 70, SeekOrigin.Begin);
                            fs.Read(realdata, 0, realdata.Length);

                            UDPClient.beltarix_lidar_convert_to_xyz_pointcloud(realdata, bufOut, bufOut.Length, false);
                            var totalSize = Utils.Instance.Beltarix_BitConvertToUint32(bufOut, 10);

                            // Only converted output that starts with the magic value adds its
                            // 24-bit point count from bytes 39 to 41.
                            if (Utils.Instance.Beltarix_BitConvertToUint16(bufOut, 0) == magicnumber)
                            {
                                packetCount += (int)((UInt32)bufOut[41] << 16 | (UInt32)bufOut[40] << 8 | bufOut[39]);
                            }
                        }
                        break;
                    }
                case Beltarix_pc_Type.Co_beltarix_pc:
                    {
                        byte[] realdata;
                        byte[] bufOut = new byte[65535];
                        beltarix_data_packet_Header = new byte[70];
                        while (true)
                        {
                            int n = fs.Read(beltarix_data_packet_Header, 0, 70);
                            if (n < 70)
                                break;
                            // PayloadSize
                            var payloadSize = Utils.Instance.Beltarix_BitConvertToUint32(beltarix_data_packet_Header, 10);
                            if (payloadSize < 70 || payloadSize > fs.Length - fs.Position + 70)
                                break;
                            realdata = new byte[payloadSize];
                            fs.Seek(fs.Position - 70, SeekOrigin.Begin);
                            fs.Read(realdata, 0, realdata.Length);
                            // Type 100 or 101 packets with the magic value become the static
                            // anglehv_table and are not counted. Later packets are converted
                            // against the most recently stored table, so a table must come before
                            // the data that needs it.
                            if (beltarix_data_packet_Header[38] == 100 || beltarix_data_packet_Header[38] == 101)
                            {
                                if (Utils.Instance.Beltarix_BitConvertToUint16(beltarix_data_packet_Header, 0) == magicnumber)
                                {
                                    anglehv_table = realdata;
                                    continue;
                                }
                            }
                            UDPClient.beltarix_lidar_convert_to_xyz_pointcloud2(realdata, bufOut, bufOut.Length, false, anglehv_table);
                            var totalSize = Utils.Instance.Beltarix_BitConvertToUint32(bufOut, 10);

                            if (Utils.Instance.Beltarix_BitConvertToUint16(bufOut, 0) == magicnumber)
                            {
                                packetCount += (int)((UInt32)bufOut[41] << 16 | (UInt32)bufOut[40] << 8 | bufOut[39]);
                            }
                        }
                        break;
                    }
            }
            // Returns the number of points found. It is 0 when the first header is incomplete.
            return packetCount;
        }
    }
    /// <summary>
    /// 统计以xyz格式保存的inno_pc点云文件的数据量
    /// </summary>
    public static int GetpcdpointCount_From_beltarix_pc_xyz(string openfile)
    {
        int innodatapacketheadcount = 54;

        using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
        {
            ushort magicnumber = 0x176A;
            var item_number = (UInt32)0;
            var item_size = (UInt16)0;
            // Starting buffer of 24 bytes; recognized message types replace it with one of
            // item_size bytes.
            int pointdatasize = 24;

            byte[] innopoint = new byte[pointdatasize];
            int packetCount = 0;

            int rs = 0;

            byte[] innodatapacketheader = new byte[innodatapacketheadcount];
            rs = fs.Read(innodatapacketheader, 0, innodatapacketheadcount);
            if (rs < innodatapacketheadcount)
                return 0;

            if (innodatapacketheader[2] > 1 && innodatapacketheadcount != 70)
            {
                // 版本号>1, 变长协议
                innodatapacketheadcount = 70;
                byte[] temp = new byte[innodatapacketheadcount];
                Array.Copy(innodatapacketheader, 0, temp, 0, 54);
                fs.Read(temp, 54, kVTableSize_);
                innodatapacketheader = temp;
                // 连续16个0可以认为是变长协议packet header
                if (innodatapacketheader[68] == 0 && innodatapacketheader[69] == 0)
                {
                }
                else
                {
                    innodatapacketheadcount = 54;
                    fs.Seek(-16, SeekOrigin.Current);
                }
            }
            byte[] beltarix_data_packet_Header = new byte[innodatapacketheadcount];

            if (Utils.Instance.Beltarix_BitConvertToUint16(innodatapacketheader, 0) == 0x176A)
            {
                var ptp_msg_type = innodatapacketheader[38];
                item_size = (UInt16)(innodatapacketheader[42] | innodatapacketheader[43] << 8);
                // Same type split as the reader, but here it only sizes the header and buffer,
                // since one loop counts both layouts.
                if (ptp_msg_type == 6 || ptp_msg_type == 8 || ptp_msg_type == 10 || ptp_msg_type == 12 || ptp_msg_type == 15)
                {
                    // xyz
                    innodatapacketheadcount = 70;
                    beltarix_data_packet_Header = new byte[innodatapacketheadcount];
                    innopoint = new byte[item_size];
                }
                else if (ptp_msg_type == 4)
                {
                    innopoint = new byte[item_size];
                }
            }
            fs.Seek(0, SeekOrigin.Begin);

            // A single loop handles both layouts. It uses the word-at-38 count and the header
            // length chosen above, and stops at end of file or at a chunk without the magic value.
            while (true)
            {
                int n = fs.Read(beltarix_data_packet_Header, 0, innodatapacketheadcount);
                if (n < innodatapacketheadcount)
                    break;
                if (BitConverter.ToUInt16(beltarix_data_packet_Header, 0) != magicnumber)
                    break;

                item_number = (BitConverter.ToUInt32(beltarix_data_packet_Header, 38) >> 8);
                item_size = BitConverter.ToUInt16(beltarix_data_packet_Header, 42);
                var usecTW = BitConverter.ToUInt16(beltarix_data_packet_Header, 48);
                // Also sets the static reflectance mode, last packet winning, which the file
                // reader then uses.
                if ((usecTW & 0x2) == 0x2)
                    beltarixReflectanceMode = BeltarixReflectanceMode.BELTARIX_REFLECTANCE_MODE_REFLECTIVITY;
                else
                    beltarixReflectanceMode = BeltarixReflectanceMode.BELTARIX_REFLECTANCE_MODE_INTENSITY;
                // Counting stops when records are longer than the buffer, or the buffer cannot
                // hold the float at offset 12.
                if (item_size > innopoint.Length || innopoint.Length < 16)
                    break;
                uint index = 0;
                while (index < item_number)
                {
                    fs.Read(innopoint, 0, item_size);
                    // A record counts when the float at offset 12 is above zero, the same test the
                    // reader applies to radius.
                    float distance = BitConverter.ToSingle(innopoint, 12);
                    if (distance > 0)
                    {
                        packetCount++;
                    }
                    Array.Clear(innopoint, 0, innopoint.Length);
                    index++;
                }
            }
            return packetCount;
        }
    }
    /// <summary>
    /// 以pcap格式保存的inno点云文件读取为七维向量数组
    /// </summary>
    /// <returns>The pcd point.</returns>
    public IEnumerable<beltarix_point_pcd> Getpcdpoint_From_pcap(string openfile)
    {
        // Each element is one packet's bytes, handled on its own; per-packet values do not carry
        // over.
        foreach (var data in GetXyzpoint_Bytes_From_pcap(openfile))
        {
            // Arrays that are too short or lack the magic value are skipped, not treated as the
            // end, so only matching packets produce points.
            if (data.Length < 54 || Utils.Instance.Beltarix_BitConvertToUint16(data, 0) != 0x176A)
                continue;
            var wMagicNumber = data[2];
            uint index = 0;
            // With this flag set, xyz packets are parsed with the 40-byte record layout below.
            bool is_co_beltarix_frame = true;
            var version = data[15];

            var ptp_msg_type = data[38];
            uint frame_id = (uint)Utils.Instance.Beltarix_BitConvertToUint64(data, 26);
            // 24-bit little-endian point count from bytes 39 to 41.
            var item_number_thisPacket = (UInt32)(((ushort)data[41]) << 16 | ((ushort)data[40]) << 8 | (ushort)data[39]);
            var item_size = Utils.Instance.Beltarix_BitConvertToUint16(data, 42);
            var ts_us_start = BitConverter.ToDouble(data, kVTableSize_);
            var frame_idx = Utils.Instance.Beltarix_BitConvertToUint64(data, 26);

            // Reflectivity versus intensity is decided per packet from bit 1 of byte 48, not from
            // the static mode used by the file reader.
            bool use_reflectance = (data[48] & 0x2) == 0x2;

            if (ptp_msg_type == 6 ||
            ptp_msg_type == 8 ||
            ptp_msg_type == 10 ||
            ptp_msg_type == 12 ||
            ptp_msg_type == 15)
            {
                // xyz
                int currentPos = 70;
                if (is_co_beltarix_frame)
                {
                    while (index < item_number_thisPacket)
                    {
                        // Parsing of this packet stops once a full 40-byte record no longer fits.
                        if (currentPos + 40 > data.Length)
                            break;
                        var xyzpoint = new beltarix_point_pcd();

                        xyzpoint.x = BitConverter.ToSingle(data, currentPos);
                        xyzpoint.y = BitConverter.ToSingle(data, currentPos + 4);
                        xyzpoint.z = BitConverter.ToSingle(data, currentPos + 8);
                        xyzpoint.radius = BitConverter.ToSingle(data, currentPos + 12);
                        var distCm = Utils.Instance.Beltarix_BitConvertToUint16(data, currentPos + 16);

                        // In this layout scan_id and scan_idx are whole 16-bit fields, and facet,
                        // channel, roi and the two return flags are whole bytes at offsets 34 to
                        // 39.
                        xyzpoint.scan_id = Utils.Instance.Beltarix_BitConvertToUint16(data, currentPos + 18);
                        xyzpoint.scan_idx = Utils.Instance.Beltarix_BitConvertToUint16(data, currentPos + 20);

                        xyzpoint.refl = Utils.Instance.Beltarix_BitConvertToUint16(data, currentPos + 30);
                        xyzpoint.intensity = Utils.Instance.Beltarix_BitConvertToUint16(data, currentPos + 32);

                        xyzpoint.facet = data[currentPos + 34];
                        xyzpoint.channel = data[currentPos + 35];
                        xyzpoint.roi = data[currentPos + 37];
                        xyzpoint.is_2nd_return = data[currentPos + 38];
                        xyzpoint.multi_return = data[currentPos + 39];
                        // Example: a start of 5,000,000 and an offset of 300 give 5.0 + 0.003 =
                        // 5.003.
                        xyzpoint.ts_us_start = (double)ts_us_start / 1000000 + ((double)distCm / 100000);
                        xyzpoint.frame_id = frame_id;
                        // Advances by the header's item_size, which may exceed the 40 bytes read.
                        currentPos += item_size;
                        yield return xyzpoint;
                        index++;
                    }
                }
                else
                {
                    while (index < item_number_thisPacket)
                    {
                        // Packed 30-byte layout with the same bit fields as the xyz branch of the
                        // file reader.
                        if (currentPos + 30 > data.Length)
                            break;
                        var xyzpoint = new beltarix_point_pcd();
                        xyzpoint.x = BitConverter.ToSingle(data, currentPos);
                        xyzpoint.y = BitConverter.ToSingle(data, currentPos + 4);
                        xyzpoint.z = BitConverter.ToSingle(data, currentPos + 8);
                        xyzpoint.radius = BitConverter.ToSingle(data, currentPos + 12);
                        var distCm = Utils.Instance.Beltarix_BitConvertToUint16(data, currentPos + 16);
                        UInt16 scanidrTW = (UInt16)((data[currentPos + 18]) | ((data[currentPos + 19]) << 8));
                        xyzpoint.scan_id = (ushort)((scanidrTW >> 0) & 0x3ff);
                        xyzpoint.roi = (byte)((scanidrTW >> 10) & 0x3);
                        xyzpoint.facet = (byte)((scanidrTW >> 12) & 0x7);
                        xyzpoint.multi_return = (byte)((data[currentPos + 19] >> 7) & 0x1);
                        UInt32 scanidTW = (UInt16)((data[currentPos + 20]) | ((data[currentPos + 21]) << 8));
                        xyzpoint.scan_idx = (ushort)((scanidTW >> 0) & 0x3fff);
                        xyzpoint.type = (byte)((scanidTW >> 14) & 0x3);
                        xyzpoint.refl = Utils.Instance.Beltarix_BitConvertToUint16(data, currentPos + 22);
                        xyzpoint.intensity = Utils.Instance.Beltarix_BitConvertToUint16(data, currentPos + 24);
                        xyzpoint.ts_us_start = (double)ts_us_start / 1000000 + ((double)distCm / 100000);

                        xyzpoint.elongation = (byte)(data[currentPos + 26] & 0x7f);
                        xyzpoint.is_2nd_return = (byte)(data[currentPos + 26] >> 7);
                        xyzpoint.channel = (byte)(data[currentPos + 27] & 0x7);
                        xyzpoint.ring_id = Utils.Instance.Beltarix_BitConvertToUint16(data, currentPos + 28);

                        xyzpoint.frame_id = frame_id;
                        currentPos += item_size;
                        yield return xyzpoint;
                        index++;
                    }
                }

            }
            else
            {
                if (ptp_msg_type == 4)
                {
                    // Type 4 takes its frame index and start time from offsets kVTableSize_+10 and
                    // kVTableSize_, unlike the offset-26 frame id of xyz packets.
                    frame_id = (UInt32)BitConverter.ToUInt64(data, kVTableSize_ + 10);
                    var ts_start_us = BitConverter.ToDouble(data, kVTableSize_);
                    var item_number = (BitConverter.ToUInt32(data, 38) >> 8);
                    item_size = BitConverter.ToUInt16(data, 42);
                    var usecTW = (ushort)(data[48] | (data[49] << 8));
                    // Bits 5 and 6 of the word at offset 48 give the packet-wide confidence.
                    byte confid_level = (byte)((usecTW >> 5) & 0x03);
                    // Type 4 points follow a 54-byte header.
                    int currentPos = 54;

                    index = 0;
                    while (index < item_number)
                    {
                        // Each record needs 24 readable bytes.
                        if (currentPos + 24 > data.Length)
                            break;
                        var xyzpoint = new beltarix_point_pcd();
                        var distance = BitConverter.ToSingle(data, currentPos + 12);
                        // Records with a distance of zero or less are skipped, but the position
                        // still advances, so the next record stays aligned.
                        if (distance > 0)
                        {
                            xyzpoint.x = BitConverter.ToSingle(data, currentPos);
                            xyzpoint.y = BitConverter.ToSingle(data, currentPos + 4);
                            xyzpoint.z = BitConverter.ToSingle(data, currentPos + 8);
                            xyzpoint.radius = distance;
                            UInt32 distCm = BitConverter.ToUInt16(data, currentPos + 16);
                            UInt16 scanidrTW = BitConverter.ToUInt16(data, currentPos + 18);
                            UInt32 feature = BitConverter.ToUInt32(data, currentPos + 20);
                            // 9-bit field from feature bits 15 to 23, stored as refl or intensity
                            // by the packet's own flag.
                            if (use_reflectance)
                            {
                                xyzpoint.refl = (ushort)((feature >> 15) & 0x1ff);
                            }
                            else
                            {
                                xyzpoint.intensity = (ushort)((feature >> 15) & 0x1ff);
                            }
                            xyzpoint.channel = (byte)((feature >> 30) & 0x3);

                            // Same bit layout as the file reader's type 4 path: roi bits 9-10,
                            // facet 11-13, scan_id 0-8 of scanidrTW.
                            xyzpoint.roi = (byte)((scanidrTW >> 9) & 0x3);
                            xyzpoint.facet = (byte)((scanidrTW >> 11) & 0x7);
                            xyzpoint.is_2nd_return = xyzpoint.multi_return = (byte)((feature >> 0) & 0x1);

                            xyzpoint.confid_level = confid_level;
                            xyzpoint.flag = xyzpoint.channel;
                            // flag is the channel plus bit 3 when roi is 3; for example, channel 1
                            // with roi 3 gives 9.
                            if (xyzpoint.roi == 3)
                            {
                                xyzpoint.flag |= 0x08;
                            }

                            xyzpoint.elongation = (byte)((feature >> 26) & 0xf);
                            xyzpoint.ts_us_start = (double)ts_start_us / 1000000 + ((double)distCm / 100000);

                            xyzpoint.scan_id = (ushort)((scanidrTW >> 0) & 0x1ff);
                            xyzpoint.scan_idx = (ushort)((feature >> 1) & 0x3fff);
                            xyzpoint.frame_id = (uint)frame_id;

                            yield return xyzpoint;

                        }
                        // Steps by item_size whether or not the point was yielded.
                        currentPos += (int)item_size;
                        index++;
                    }
                }
            }
        }
    }

}
