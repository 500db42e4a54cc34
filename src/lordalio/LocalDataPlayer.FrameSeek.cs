/*
 * Resets the shared parsing fields of LocalDataPlayer and finds where a requested frame starts in
 * several recorded formats: a raw stream of length-prefixed records, pcap captures, PCD files and
 * CSV files. The pcap methods walk the 16-byte record headers that follow the 24-byte global
 * header. They read little-endian counts and ids at fixed payload offsets, which shift when the
 * frame carries a tag or a different link-layer header. Those values go into shared fields such as
 * data_pcap, itemNunber, item_size and size, so each call overwrites what an earlier one left.
 * Getcframe_Pcd runs ResetBagMsgData before filling each frame, and CanReturnByteArray_Pcap trims
 * a packet to whole items. The start-index methods return a byte offset for the raw stream and
 * binary PCD data, but a frame id for pcap, ASCII PCD and CSV input.
 */
using Draverix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// Puts the bag-message and PCD parsing fields back to their start values before a new
        /// frame is parsed, and Getcframe_Pcd calls it once per frame. Reference fields get fresh
        /// instances or null. beltarix_cpoints, img_formatArr and the fixed arrays are cleared in
        /// place instead, so those buffers must already be allocated when this runs.
        /// </summary>
        void ResetBagMsgData()
        {
            frame_id = 0;
            first3_char = null;
            pointCount = 0;
            connectionArray = null;
            galrania_conn_id = 0;
            frame_IDName = "";
            frame_IDName_pic = "";
            innocframepcd = new beltarix_cframe_pcd();

            arrayLength = 0;
            // Clears in place and keeps the same buffer, so anything still holding beltarix_cpoints
            // sees zeros, not the old points.
            Array.Clear(beltarix_cpoints, 0, beltarix_cpoints.Length);

            width = 0;
            height = 0;
            frame_id_pic = 0;
            texture = null;

            bag_header = new bag_header();
            field_name_valueArray = null;
            field_len = 0;
            message_header = new message_header();
            connectdata = new Connect_data();
            // conn_data_lenArray, time_offset_Array and indexDataData_array further down are
            // cleared by fixed counts of 4, 12 and 12 elements. Each must hold at least that many,
            // or Array.Clear throws.
            Array.Clear(conn_data_lenArray, 0, 4);
            Array.Clear(time_offset_Array, 0, 12);
            alreadyLen = 0;
            chun_info_Array = null;
            messageLen = 0;
            indexDataheaderArray = null;
            chunk_info_dataCount = 0;
            chunkInfoDataArray = null;
            tempchunkdata = new chunk_info_data();
            chunk = new Chunk();
            fs_pos = 0;
            indexDataheader = new indexDataHeader();
            timeOffset_len = 0;
            indexDataDataArray = null;
            time1 = 0;
            destimalTime = 0;
            stdMsg_header_len = 0;
            stdmsg_header = new stdMsgs_Header();
            stdmsg_frameidArray = null;
            img_format_len = 0;
            Array.Clear(img_formatArr, 0, img_formatArr.Length);
            pic_format = null;
            imgByteLen = 0;
            imgByteArr = null;
            Array.Clear(indexDataData_array, 0, 12);
            stdMsgsPointFields = null;
            name_array = null;
            field_xyz = null;
            indexNumber = 0;
            stdMsgPoint = new stdMsgPoint();
            has_is_2nd_return = false;
            beltarix_point_pcd = new beltarix_point_pcd();
            // has_flags goes back to true, while has_is_2nd_return just above goes back to false.
            has_flags = true;



        }


        #region pcap

        /// <summary>
        /// Finds the first pcap record whose payload reports a non-zero item count, stores that
        /// record's frame id in frameID_pcap and yields data_pcap once. Because this is an
        /// iterator, none of the resets or reads happen until the caller starts enumerating, and
        /// they run again on each new enumeration. The resets at the top set the same fields to the
        /// same values as ResetPcap_GetBytesAttribute.
        /// </summary>
        public IEnumerable<byte[]> Pcap_GetFirstRecordFromReadFiles(string FilePath)
        {
            Array.Clear(usefullDataArrList[0], 0, 1200);
            Array.Clear(usefullDataArrList[1], 0, 1200);
            lineID_1 = -1;
            lineID_2 = -1;
            lineID = -1;
            line = 0;
            canRead = true;
            allLength = 0;
            innodatapacket = new BeltarixDataPacket();
            innocommonversion = new BeltarixCommonVersion();
            innocommonheader = new BeltarixCommonHeader();
            realCount = 0;
            anotherRealCount = 0;
            isaHead = true;
            beltarixDataPacketCount = 0;
            allByteCount = 0;
            // alreadyReadLength starts at 24, the size of the global header read into
            // pcapHeader_24. This method does not advance it afterwards.
            alreadyReadLength = 24;
            protocol = string.Empty;
            isFirstBeltarixDataPacket = true;
            caplen = 0;
            Array.Clear(pcapHeader_24, 0, 24);
            Array.Clear(packetHeader_16Bytes, 0, 16);
            len_16 = 0;
            LANMsg_len = 0;
            BeltarixItemType = 0;
            snaplen = 0;
            linkType = 0;
            itemNunber = 0;
            item_size = 0;
            size = 0;
            line = 0;
            Array.Clear(data_pcap, 0, data_pcap.Length);
            frameID_pcap = preFrameID_pcap = 0;
            // The file is opened fresh here, so its 24-byte global header is read past first.
            using (FileStream fs = File.OpenRead(FilePath))
            {
                fs.Read(pcapHeader_24, 0, 24);
                while (canRead)
                {
                    // A record header shorter than 16 bytes means the file has ended, so the scan
                    // stops without a match and frameID_pcap stays 0.
                    if (fs.Read(packetHeader_16Bytes, 0, 16) < 16)
                    {
                        break;
                    }
                    // caplen is the captured length stored at byte 8 of the record header, and a
                    // payload of that many bytes follows directly after the header.
                    caplen = Utils.Instance.Beltarix_BitConvertToint32(packetHeader_16Bytes, 8);
                    // A negative length, or one larger than data_pcap, cannot be read into the
                    // shared buffer. The scan stops here rather than trying to find the next
                    // record.
                    if (caplen < 0 || caplen > data_pcap.Length)
                    {
                        break;
                    }

                    // Records under 60 bytes are still read, so the stream lands on the next
                    // record header, but they are not inspected.
                    if (caplen < 60)
                    {
                        fs.Read(data_pcap, 0, caplen);
                    }
                    else
                    {
                        fs.Read(data_pcap, 0, caplen);
                        // isVLAN is set when bytes 12-13 hold either of two tag values. A tagged
                        // frame carries four extra bytes, so every offset in the else branch is 4
                        // higher than its untagged counterpart.
                        isVLAN = (data_pcap[12] == 129 && data_pcap[13] == 0) || (data_pcap[12] == 136 && data_pcap[13] == 168);

                        if (!isVLAN)
                        {
                            // Byte 23 must equal 0x11 before the payload is examined. Any other
                            // packet is passed over and the loop reads the next record.
                            if (data_pcap[23] == 0x11)
                            {
                                // The two bytes are combined little-endian, with byte 42 as the
                                // low byte. A value of 6251 is skipped, and only 5994 is parsed
                                // further.
                                innocommonheader.version.magic_number = (ushort)(data_pcap[42] | data_pcap[43] << 8);
                                if (innocommonheader.version.magic_number != 6251)
                                {
                                    if (innocommonheader.version.magic_number == 5994)
                                    {
                                        byte proto_cnt = data_pcap[44];
                                        // Bytes 80-83 are read as a little-endian 32-bit value and
                                        // shifted right by 8, which keeps the upper three bytes as
                                        // the item count. Example: bytes 05 0A 00 00 give
                                        // 0x00000A05 >> 8 = 10.
                                        itemNunber = (uint)(data_pcap[80] | data_pcap[81] << 8 | (data_pcap[82] | data_pcap[83] << 8) << 16) >> 8;
                                        item_size = (ushort)(data_pcap[84] | data_pcap[85] << 8);
                                        // size is the full little-endian 32-bit value at bytes
                                        // 52-55, with no shift applied.
                                        size = (uint)(data_pcap[52] | data_pcap[53] << 8 | (data_pcap[54] | data_pcap[55] << 8) << 16);
                                        Debug.Log($"==itemNunber:{itemNunber}==size:{size}==item_size:{item_size}==start:{caplen - size - 22}==len:{24 + snaplen}==caplen:{caplen - 48}==size - snaplen:{size - snaplen} ====item_size*11 + 54 == size:{item_size * 11 + 54 == size}  ==index:{alreadyReadLength}");

                                        if (itemNunber != 0)
                                        {
                                            // frameID_pcap is the 64-bit value at byte 68, or 72
                                            // when the frame is tagged, and line counts the
                                            // matches.
                                            frameID_pcap = Utils.Instance.Beltarix_BitConvertToUint64(data_pcap, 68);
                                            Debug.Log($"frameID={frameID_pcap}====FilePath{FilePath}");
                                            line++;

                                            // Clearing canRead ends the while loop after this
                                            // record, so the matched packet stays in data_pcap.
                                            canRead = false;
                                        }


                                    }
                                }
                            }
                        }
                        else
                        {
                            // Tagged frames repeat the untagged checks with each offset 4 higher:
                            // the protocol byte at 27, magic at 46, item count at 84, item_size at
                            // 88, size at 56 and frame id at 72.
                            if (data_pcap[27] == 0x11)
                            {
                                innocommonheader.version.magic_number = (ushort)(data_pcap[46] | data_pcap[47] << 8);
                                if (innocommonheader.version.magic_number != 6251)
                                {
                                    if (innocommonheader.version.magic_number == 5994)
                                    {
                                        byte proto_cnt = data_pcap[44];
                                        itemNunber = (uint)(data_pcap[84] | data_pcap[85] << 8 | (data_pcap[86] | data_pcap[87] << 8) << 16) >> 8;
                                        item_size = (ushort)(data_pcap[88] | data_pcap[89] << 8);
                                        size = (uint)(data_pcap[56] | data_pcap[57] << 8 | (data_pcap[58] | data_pcap[59] << 8) << 16);

                                        if (itemNunber != 0)
                                        {
                                            frameID_pcap = Utils.Instance.Beltarix_BitConvertToUint64(data_pcap, 72);
                                            Debug.Log($"frameID={frameID_pcap}====FilePath{FilePath}");
                                            line++;
                                            canRead = false;
                                        }

                                    }
                                }
                            }

                        }
                    }



                }
            }

            // Yields the shared data_pcap buffer itself, so a later read into data_pcap changes
            // what the caller holds. If no record matched, the buffer holds whatever the last
            // payload read left in it, or zeros when nothing was read.
            yield return data_pcap;

            yield break;
        }

        /// <summary>
        /// Sets the pcap scanning fields to the same start values used at the top of
        /// Pcap_GetFirstRecordFromReadFiles. usefullDataArrList must hold at least two arrays of
        /// 1200 or more bytes, or the clears throw.
        /// </summary>
        void ResetPcap_GetBytesAttribute()
        {
            Array.Clear(usefullDataArrList[0], 0, 1200);
            Array.Clear(usefullDataArrList[1], 0, 1200);
            lineID_1 = -1;
            lineID_2 = -1;
            lineID = -1;
            line = 0;
            canRead = true;
            allLength = 0;
            innodatapacket = new BeltarixDataPacket();
            innocommonversion = new BeltarixCommonVersion();
            innocommonheader = new BeltarixCommonHeader();
            realCount = 0;
            anotherRealCount = 0;
            isaHead = true;
            beltarixDataPacketCount = 0;
            allByteCount = 0;
            alreadyReadLength = 24;
            protocol = string.Empty;
            isFirstBeltarixDataPacket = true;
            caplen = 0;
            Array.Clear(pcapHeader_24, 0, 24);
            Array.Clear(packetHeader_16Bytes, 0, 16);
            len_16 = 0;
            LANMsg_len = 0;
            BeltarixItemType = 0;
            snaplen = 0;
            linkType = 0;
            itemNunber = 0;
            item_size = 0;
            size = 0;
            line = 0;
            Array.Clear(data_pcap, 0, data_pcap.Length);
            frameID_pcap = preFrameID_pcap = 0;
        }

        /// <summary>
        /// Checks a packet's declared item layout against realCount, the number of valid bytes in
        /// data, and returns a new array that holds whole items only. Item type 1 has a 54-byte
        /// header, types 5, 7, 9, 11 and 13 use 70 bytes, and any other type yields an empty array.
        /// When bytes must be dropped, the size and count fields inside data are rewritten in place
        /// before the copy, so the caller's buffer changes too.
        /// </summary>
        byte[] CanReturnByteArray_Pcap(byte[] data, int realCount, int beltarixItemType)
        {

            switch (beltarixItemType)
            {
                case 1:
                    // The fields sit at fixed offsets from the start of data: size at bytes 10-13,
                    // the item count in the upper three bytes of 38-41, and item_size at 42-43.
                    // These assignments overwrite the shared size, item_size and itemNunber
                    // fields.
                    size = (uint)(data[10] | data[11] << 8 | (data[12] | data[13] << 8) << 16);
                    item_size = (ushort)(data[42] | data[43] << 8);
                    itemNunber = (uint)(data[38] | data[39] << 8 | (data[40] | data[41] << 8) << 16) >> 8;
                    byte[] temp = new byte[realCount];
                    // An exact fit is returned as an unchanged copy. Example: item_size 100 with 9
                    // items needs 100 * 9 + 54 = 954 bytes, so a realCount of 954 is copied whole.
                    if (realCount == (item_size * itemNunber + 54))
                    {
                        Array.Copy(data, temp, realCount);
                        return temp;
                    }
                    // A zero count combined with a length mismatch gives an empty array instead of
                    // a trimmed copy.
                    if (itemNunber == 0)
                    {
                        return new byte[0];
                    }


                    // Drops the trailing partial item. Example: realCount 1000 and item_size 100
                    // give (1000 - 54) % 100 = 46, so new_size = 954 and new_itemnumber = (954 -
                    // 54) / 100 = 9.
                    uint new_size = (uint)(realCount - (realCount - 54) % item_size);
                    uint new_itemnumber = (uint)(new_size - 54u) / item_size;
                    // ConvertHex writes the new size over the bytes of data starting at offset 10,
                    // which changes the caller's array before the copy is made.
                    ConvertHex(new_size).CopyTo(data, 10);
                    // The count is shifted left by 8 before conversion, mirroring the >> 8 used
                    // when it was read. Indexes 1-3 of the result go into bytes 39-41, and byte 38
                    // keeps its old value.
                    byte[] itemNum = ConvertHex(new_itemnumber << 8);
                    data[39] = itemNum[1];
                    data[40] = itemNum[2];
                    data[41] = itemNum[3];

                    temp = new byte[new_size];
                    Array.Copy(data, temp, new_size);

                    return temp;
                case 5:
                case 7:
                case 9:
                case 11:
                case 13:
                    size = (uint)(data[10] | data[11] << 8 | (data[12] | data[13] << 8) << 16);
                    item_size = (ushort)(data[42] | data[43] << 8);
                    // This path counts items in a local variable, so the shared itemNunber field
                    // keeps its earlier value, while size and item_size are still overwritten.
                    uint itemCount = (uint)(data[38] | data[39] << 8 | (data[40] | data[41] << 8) << 16) >> 8;
                    temp = new byte[realCount];
                    // These item types use a 70-byte header. On a length mismatch the packet is
                    // trimmed to whole items as for type 1.
                    if (realCount == (item_size * itemCount + 70))
                    {
                        Array.Copy(data, temp, realCount);
                        return temp;
                    }
                    if (itemCount == 0)
                    {
                        return new byte[0];
                    }

                    // Example with the 70-byte header: realCount 500 and item_size 40 give (500 -
                    // 70) % 40 = 30, so new_size is 470 and new_itemnumber is (470 - 70) / 40 =
                    // 10.
                    new_size = (uint)(realCount - (realCount - 70) % item_size);
                    new_itemnumber = (uint)(new_size - 70u) / item_size;
                    ConvertHex(new_size).CopyTo(data, 10);
                    itemNum = ConvertHex(new_itemnumber << 8);
                    data[39] = itemNum[1];
                    data[40] = itemNum[2];
                    data[41] = itemNum[3];

                    temp = new byte[new_size];
                    Array.Copy(data, temp, new_size);
                    return temp;
                default:
                    return new byte[0];
            }

        }
        #endregion

        /// <summary>
        /// Yields a single frame converted from the first pcap packet handed on once the reading
        /// has passed byte offset.
        /// </summary>
        public IEnumerable<beltarix_cframe_pcd> Getcframe_Pcd(string openfile, long offset)
        {
            int frameCount = 0;
            int i = 0;
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                // fs is positioned at offset but never read here. Its Position and Length serve
                // only the end test for an empty packet below.
                fs.Seek(offset, SeekOrigin.Begin);

                while (true)
                {

                    // Each pass re-enumerates from the start of the file and takes the first packet
                    // handed on once the reading has passed offset. The loop runs once and then
                    // exits at the break below.
                    byte[] arr = (byte[])Pcap_GetBytesFromReadFiles(openfile).First(packet => alreadyReadLength > offset);
                    // First stops the enumeration at the first packet its predicate accepts. The
                    // predicate reads the field alreadyReadLength and ignores the packet itself,
                    // and if no packet satisfies it, First throws InvalidOperationException. An
                    // empty array leaves the loop only when fs.Position equals fs.Length;
                    // otherwise the search repeats.
                    if (arr.Length == 0)
                        if (fs.Position == fs.Length)
                            break;
                        else
                            continue;

                    #region beltarix_cframe_pcd
                    frameCount++;
                    i++;

                    // The reset also gives innocframepcd a fresh instance. canTranslateToPng is
                    // then set to true for this frame.
                    ResetBagMsgData();
                    canTranslateToPng = true;
                    // One RomasetCpoint slot is allocated per 18 bytes of packet, rounded down.
                    // Example: a 954-byte packet gives 954 / 18 = 53 slots.
                    innocframepcd_romaset.beltarix_cpoints = new RomasetCpoint[arr.Length / 18];
                    innocframepcd_romaset.is_dense = true;
                    // The frame gets a fixed 260 by 192 size whatever the packet holds.
                    innocframepcd_romaset.width = 260;
                    innocframepcd_romaset.heigith = 192;

                    ByteToStringList(arr);
                    // When cycleCreateCalue is non-zero, the filled points get default values:
                    // zero intensity becomes 16, flags are cleared and confidence_level is set at
                    // random.
                    if (cycleCreateCalue != 0)
                    {
                        System.Random rnd = new System.Random();
                        for (int rndi = 0; rndi < innocframepcd_romaset.beltarix_cpoints.Length; rndi++)
                        {
                            // The first point whose height, is_2nd_return and p_elongation are all
                            // zero ends the pass. Slots after it keep their values even if some of
                            // them are non-zero.
                            if (innocframepcd_romaset.beltarix_cpoints[rndi].height == 0 &&
                            innocframepcd_romaset.beltarix_cpoints[rndi].is_2nd_return == 0 &&
                            innocframepcd_romaset.beltarix_cpoints[rndi].p_elongation == 0)
                            {
                                break;
                            }
                            if (innocframepcd_romaset.beltarix_cpoints[rndi].intensity == 0)
                            {
                                innocframepcd_romaset.beltarix_cpoints[rndi].intensity = 16;
                            }
                            innocframepcd_romaset.beltarix_cpoints[rndi].flags = 0;
                            // NextDouble returns a value in the range [0, 1).
                            innocframepcd_romaset.beltarix_cpoints[rndi].confidence_level = rnd.NextDouble();
                        }

                    }
                    break;
                    #endregion
                }
                // The yielded object is innocframepcd, the instance ResetBagMsgData created. Each
                // enumeration yields this one frame and then ends.
                yield return innocframepcd;
            }
        }

        /// <summary>
        /// Returns the byte offset of the record for frameidx in a file of back-to-back records.
        /// Each record begins with a 54-byte header that carries its total length at byte 10 and
        /// its frame id at byte 26. frameidx is 1-based, and 0 returns 0. Files under 2400 bytes
        /// are walked record by record. Larger ones jump to an estimate, using framecount, and then
        /// search for a two-byte marker.
        /// </summary>
        public long GetIDPStartIndex(string openfile, int frameidx, int framecount)
        {
            long a = 0;
            byte[] arr0 = new byte[24000];
            if (frameidx == 0)
            {
                return 0;
            }
            else
            {
                // After the decrement, frameidx counts frames past the first, so frameidx 1
                // targets the first frame's own id.
                frameidx--;
            }
            int length = 54;
            byte[] data = new byte[length];

            long offset = 0;

            int points = 0, frameidone = 0, x = 0;
            int round = 0;
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                // Small files are walked frame by frame from the start. The target id is the first
                // id plus frameidx. If the end of the file comes first, the method returns 0.
                if (fs.Length < 2400)
                {
                    do
                    {

                        if (fs.Read(data, 0, length) < length)
                            return 0;
                        // The uint and ulong values are cast to int, so a length or id above
                        // int.MaxValue wraps to a negative number.
                        points = (int)Utils.Instance.Beltarix_BitConvertToUint32(data, 10);

                        frameidone = (int)Utils.Instance.Beltarix_BitConvertToUint64(data, 26);
                        if (round == 0)
                        {
                            // round is set from the first header only, as the first id plus
                            // frameidx. Example: first id 500 and frameidx 3 (2 after the
                            // decrement) give round 502.
                            round = frameidone + frameidx;
                        }
                        // a accumulates record lengths, so after each step it is the offset of the
                        // next header.
                        a += points;
                        fs.Seek(a, SeekOrigin.Begin);
                    } while (frameidone != round);


                    // On a match, a is already past the matched record, so subtracting its length
                    // gives the record's start. Example: 100-byte records with ids 500, 501 and
                    // 502 end the loop at a = 300, and the method returns 200.
                    return a - points;
                }
                else
                {

                    fs.Read(data, 0, length);
                    points = (int)Utils.Instance.Beltarix_BitConvertToUint32(data, 10);
                    // If the first record claims at least the whole file, nothing follows it, and
                    // the method returns 0.
                    if (fs.Length <= points)
                    {
                        return 0;
                    }

                    // When byte 38 of the first header is 0x64 or 0x65, that first record is
                    // treated as a leading block. x holds its length, and the reference id comes
                    // from the record after it.
                    if (data[38] == 0x64 || data[38] == 0x65)
                    {
                        x = points;
                        fs.Seek(points, SeekOrigin.Begin);
                        fs.Read(data, 0, length);
                        frameidone = (int)Utils.Instance.Beltarix_BitConvertToUint64(data, 26);
                    }
                    else
                    {
                        frameidone = (int)Utils.Instance.Beltarix_BitConvertToUint64(data, 26);
                    }

                    // Linear estimate assuming frames of equal size after the leading block.
                    // Example: frameidx 9 of framecount 100 in a 1,000,000-byte file with no
                    // leading block gives 90,000.
                    offset = (frameidx * (fs.Length - x) / framecount + (x > 0 ? x : 0));
                    // round is the first id, taken after any leading block, plus frameidx.
                    if (round == 0)
                    {
                        round = frameidone + frameidx;
                    }
                    // Each pass reads a 24000-byte window at offset and scans it for the marker. A
                    // pass ends in a return, or sets searchAgain to scan a new window, or reaches
                    // no decision, which leaves the loop.
                    while (true)
                    {
                        bool searchAgain = false;
                        fs.Seek(offset, SeekOrigin.Begin);
                        // Clearing the window first means bytes past the end of the file read as
                        // zeros rather than leftovers from the previous window.
                        Array.Clear(arr0, 0, arr0.Length);
                        fs.Read(arr0, 0, 24000);
                        for (int i = 0; i < arr0.Length - 2; i++)
                        {
                            if (arr0[i] == 0x6a && arr0[i + 1] == 0x17)
                            {
                                frameidone = (int)Utils.Instance.Beltarix_BitConvertToUint64(arr0, i + 26);

                                points = (int)Utils.Instance.Beltarix_BitConvertToUint32(arr0, i + 10);

                                // A candidate whose id is more than 10000 away from round is
                                // logged and skipped, and the scan moves on to the next byte.
                                if (MathF.Abs(frameidone - round) > 10000)
                                {
                                    Debug.LogError("6A 17后的frameID前后差异过大，可能不是Magic Number");
                                }
                                else
                                {

                                    // Landed before the target, so it walks forward whole frames
                                    // from the matched header until the id equals round, or
                                    // returns 0 at the end of the file.
                                    if (frameidone < round)
                                    {
                                        // offset + i is the candidate header's position in the
                                        // file, and adding points moves to the header of the next
                                        // record.
                                        offset += points;
                                        offset += i;
                                        fs.Seek(offset, SeekOrigin.Begin);
                                        while (true)
                                        {
                                            if (fs.Read(data, 0, length) < length)
                                                return 0;
                                            points = (int)Utils.Instance.Beltarix_BitConvertToUint32(data, 10);

                                            frameidone = (int)Utils.Instance.Beltarix_BitConvertToUint64(data, 26);

                                            if (frameidone == round)
                                            {
                                                // offset now holds the start of the record whose id
                                                // equals round.
                                                return offset;

                                            }
                                            else
                                            {
                                                offset += points;
                                                fs.Seek(offset, SeekOrigin.Begin);
                                            }

                                        }


                                    }
                                    else if (frameidone > round)
                                    {
                                        // On an overshoot, the window start moves back 24000
                                        // bytes, clamped at 0, and the scan repeats from there.
                                        offset -= arr0.Length;
                                        searchAgain = true;
                                        if (offset > 0)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            offset = 0;
                                        }

                                        break;
                                    }
                                    else if (frameidone == round)
                                    {
                                        // Landed inside the target frame: found at the file start
                                        // it starts there, else the search goes back a window (to
                                        // the file start at most) to find where it begins.
                                        if (offset <= 0)
                                        {
                                            return 0;
                                        }
                                        offset = Math.Max(offset - arr0.Length, 0);
                                        searchAgain = true;
                                        break;
                                    }
                                }


                            }
                        }

                        // No candidate changed the search, so the loop exits and the method falls
                        // through to return a.
                        if (!searchAgain)
                        {
                            break;
                        }
                    }
                }

            }
            // a changes only in the small-file branch, which returns on its own, so this return
            // gives 0.
            return a;
        }

        /// <summary>
        /// Returns a frame id, not a byte offset: the id of the first capture record whose payload
        /// has a non-zero item count, plus frameidx - 1. The link-layer type in the global header
        /// picks the byte layout, and only types 1 and 113 are scanned; with any other type,
        /// realFrameID stays 0. The scan writes the shared fields data_pcap, itemNunber, item_size
        /// and size, and also isVLAN for type 1. The local innocommonversion hides the field of the
        /// same name.
        /// </summary>
        public long GetIDPPCAPStartIndex(string openfile, int frameidx, int framecount)
        {
            long a = -1;
            long realFrameID = 0;
            bool canJudge = true;
            int len;
            int vi = 0;
            BeltarixCommonVersion innocommonversion = new BeltarixCommonVersion();
            byte[] arr = new byte[20000];
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                long fileLength = fs.Length;
                byte[] arrays = new byte[24];
                // The 24-byte global header holds the link-layer type at byte 20.
                fs.Read(arrays, 0, 24);
                Utils.Instance.Beltarix_BitConvertToint32(arrays, 16);

                int typeValue = Utils.Instance.Beltarix_BitConvertToint32(arrays, 20);

                byte[] packetHeader_16Bytes = new byte[16];
                // Type 1 uses the same offsets and checks as Pcap_GetFirstRecordFromReadFiles,
                // with isVLAN adding 4 to each offset.
                if (typeValue == 1)
                {
                    while (canJudge)
                    {
                        if (fs.Read(packetHeader_16Bytes, 0, 16) < 16)
                        {
                            break;
                        }
                        len = Utils.Instance.Beltarix_BitConvertToint32(packetHeader_16Bytes, 8);
                        // An out-of-range length ends the scan, leaving realFrameID as it was.
                        if (len < 0 || len > data_pcap.Length)
                        {
                            break;
                        }
                        if (len < 60)
                        {
                            fs.Read(data_pcap, 0, len);
                        }
                        else
                        {
                            fs.Read(data_pcap, 0, len);
                            isVLAN = (data_pcap[12] == 129 && data_pcap[13] == 0) ||
                                    (data_pcap[12] == 136 && data_pcap[13] == 168);

                            if (!isVLAN)
                            {
                                if (data_pcap[23] == 0x11)
                                {

                                    innocommonversion.magic_number = (ushort)(data_pcap[42] | data_pcap[43] << 8);
                                    if (innocommonversion.magic_number != 6251)
                                    {
                                        if (innocommonversion.magic_number == 5994)
                                        {

                                            byte proto_cnt = data_pcap[44];
                                            itemNunber = (uint)(data_pcap[80] | data_pcap[81] << 8 | (data_pcap[82] | data_pcap[83] << 8) << 16) >> 8;
                                            item_size = (ushort)(data_pcap[84] | data_pcap[85] << 8);
                                            size = (uint)(data_pcap[52] | data_pcap[53] << 8 | (data_pcap[54] | data_pcap[55] << 8) << 16);

                                            if (itemNunber != 0)
                                            {
                                                realFrameID = (long)Utils.Instance.Beltarix_BitConvertToUint64(data_pcap, 68);
                                                canJudge = false;
                                            }

                                        }

                                    }



                                }
                            }
                            else
                            {
                                if (data_pcap[27] == 0x11)
                                {
                                    innocommonversion.magic_number = (ushort)(data_pcap[46] | data_pcap[47] << 8);
                                    if (innocommonversion.magic_number != 6251)
                                    {
                                        if (innocommonversion.magic_number == 5994)
                                        {

                                            byte proto_cnt = data_pcap[44];
                                            itemNunber = (uint)(data_pcap[84] | data_pcap[85] << 8 | (data_pcap[86] | data_pcap[87] << 8) << 16) >> 8;
                                            item_size = (ushort)(data_pcap[88] | data_pcap[89] << 8);
                                            size = (uint)(data_pcap[56] | data_pcap[57] << 8 | (data_pcap[58] | data_pcap[59] << 8) << 16);

                                            if (itemNunber != 0)
                                            {
                                                realFrameID = (long)Utils.Instance.Beltarix_BitConvertToUint64(data_pcap, 72);
                                                canJudge = false;
                                            }

                                        }

                                    }
                                }
                            }

                        }
                    }
                }
                else if (typeValue == 113)
                {
                    // Type 113 places every field 2 bytes later than the untagged type 1 layout
                    // (protocol byte at 25, magic at 44, frame id at 70), and vi adds 4 more for a
                    // tagged frame.
                    while (canJudge)
                    {
                        if (fs.Read(packetHeader_16Bytes, 0, 16) < 16)
                        {
                            break;
                        }
                        len = Utils.Instance.Beltarix_BitConvertToint32(packetHeader_16Bytes, 8);
                        if (len < 0 || len > data_pcap.Length)
                        {
                            break;
                        }
                        if (len < 60)
                        {
                            fs.Read(data_pcap, 0, len);
                        }
                        else
                        {
                            fs.Read(data_pcap, 0, len);
                            // Bytes 14-15 choose vi: 08 00 gives 0 and 81 00 gives 4. Any other
                            // pair keeps vi from the previous record and skips the protocol check.
                            if (data_pcap[14] == 0x08 && data_pcap[15] == 0x00)
                            {
                                vi = 0;
                                if (data_pcap[25] != 0x11)
                                {
                                    // continue goes straight on to the next record header, because
                                    // canJudge is still true.
                                    continue;
                                }
                            }
                            else if (data_pcap[14] == 0x81 && data_pcap[15] == 0x00)
                            {
                                vi = 4;
                                if (data_pcap[29] != 0x11)
                                {
                                    continue;
                                }
                            }
                            innocommonversion.magic_number = (ushort)(data_pcap[44 + vi] | data_pcap[45 + vi] << 8);
                            if (innocommonversion.magic_number != 6251)
                            {
                                if (innocommonversion.magic_number == 5994)
                                {

                                    byte proto_cnt = data_pcap[44];
                                    itemNunber = (uint)(data_pcap[82 + vi] | data_pcap[83 + vi] << 8 | (data_pcap[84 + vi] | data_pcap[85 + vi] << 8) << 16) >> 8;
                                    item_size = (ushort)(data_pcap[86 + vi] | data_pcap[87 + vi] << 8);
                                    size = (uint)(data_pcap[54 + vi] | data_pcap[55 + vi] << 8 | (data_pcap[56 + vi] | data_pcap[57 + vi] << 8) << 16);

                                    if (itemNunber != 0)
                                    {
                                        realFrameID = (long)Utils.Instance.Beltarix_BitConvertToUint64(data_pcap, 70 + vi);

                                        canJudge = false;
                                    }

                                }

                            }
                        }
                    }
                }
            }
            // Example: realFrameID 1200 and frameidx 5 give 1204. A frameidx greater than
            // framecount returns -1, and when no record matched, the result is simply frameidx -
            // 1.
            if (frameidx <= framecount)
            {
                a = realFrameID + frameidx - 1;
            }
            return a;
        }



        /// <summary>
        /// For binary PCD data, returns the byte offset of frameidx's first point relative to the
        /// start of data. For ASCII data, returns a frame id (the first id plus frameidx - 1) instead.
        /// </summary>
        public long GetIDPPCDStartIndex(string openfile, int frameidx, int framecount)
        {
            long a = 0;

            // The file is opened twice for reading. sr returns the header lines as text, and fs
            // supplies the raw bytes used to measure line endings and to read binary records.
            using (StreamReader sr = new StreamReader(openfile))
            {
                // offset becomes the byte position where the data section starts, built from each
                // line's length plus its line ending.
                int offset = 0, indexnum = 0;

                string[] names = new string[] { " " };


                using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
                {
                    string[] FIELDS = new string[0];
                    string[] SIZE = new string[0];
                    string[] TYPE = new string[0];
                    string[] COUNT = new string[0];

                    string _strItem = "";
                    int length = 0, fieldOffset = 0;
                    bool onethird = false;
                    byte[] arr = new byte[10000];
                    // The first 10000 bytes are kept in arr so the code can tell whether each
                    // header line ends in CR LF or LF. The header must therefore end within that
                    // range.
                    fs.Read(arr, 0, 10000);
                    fs.Seek(0, SeekOrigin.Begin);
                    int i = 0;
                    while (!_strItem.ToUpper().StartsWith("DATA"))
                    {
                        _strItem = sr.ReadLine();

                        // Adding the line's character count equals adding its byte count only when
                        // each header character takes one byte.
                        offset += _strItem.Length;
                        i++;

                        // Example: a 10-character first line that ends in CR LF puts offset at 12,
                        // the start of the second line.
                        if (arr[offset] == 13 && offset + 1 < arr.Length && arr[offset + 1] == 10)
                        {
                            offset += 2;
                        }
                        else if (arr[offset] == 10)
                        {
                            offset += 1;
                        }

                        // The keyword tests run in this order on the upper-cased line, so a line
                        // that matches several keywords goes to the first branch that matches.
                        if (_strItem.ToUpper().Contains("FIELDS"))
                        {
                            FIELDS = _strItem.Split(' ');

                            if (FIELDS.Contains("timestamp"))
                            {
                                int indexnumtimestamp = Array.IndexOf(FIELDS, "timestamp");
                            }

                            if (FIELDS.Contains("frame_id"))
                            {
                                // FIELDS[0] is the keyword itself, so subtracting 1 gives the
                                // zero-based position of frame_id among the fields. The name match
                                // is case-sensitive, and without a match indexnum is -1.
                                indexnum = Array.IndexOf(FIELDS, "frame_id") - 1;
                            }
                            else
                            {
                                indexnum = -1;
                            }
                        }
                        else if (_strItem.ToUpper().Contains("SIZE"))
                        {
                            SIZE = _strItem.Trim().Split();
                        }
                        else if (_strItem.ToUpper().Contains("TYPE"))
                        {
                            TYPE = _strItem.Trim().Split();
                        }
                        else if (_strItem.ToUpper().Contains("COUNT"))
                        {
                            COUNT = _strItem.Trim().Split();
                        }
                        else if (_strItem.ToUpper().Contains("POINTS"))
                        {
                            // The second token of the POINTS line is parsed as the point count,
                            // and a count of 0 returns 0 at once.
                            int pointsnum = int.Parse(_strItem.Trim().Split(' ')[1]);
                            if (pointsnum == 0)
                            {
                                return 0;
                            }
                        }

                        else if (_strItem.ToUpper().Contains("DATA") && !_strItem.ToUpper().Contains("#"))
                        {

                            // onethird is true for an ascii DATA line and selects the text branch
                            // below; any other word selects the binary branch.
                            if (_strItem.Split(' ')[1].ToUpper() == "ASCII")
                            {
                                onethird = true;
                            }
                            else
                            {
                                onethird = false;
                            }
                        }
                    }

                    // Each field's byte length is its SIZE times its COUNT, and length sums these
                    // into the record size. Example: FIELDS x y z frame_id with SIZE 4 4 4 4 and
                    // COUNT 1 1 1 1 give a length of 16 and a fieldOffset of 12.
                    int[] FieldLens = new int[TYPE.Length - 1];
                    for (int i1 = 1; i1 < SIZE.Length; i1++)
                    {

                        if (i1 == indexnum + 1)
                        {
                            // fieldOffset is the running length up to frame_id's column. With
                            // indexnum -1 this branch is never taken and fieldOffset stays 0, so
                            // the first field is read as the frame number.
                            fieldOffset = length;
                            int num_ = int.Parse(SIZE[i1]);
                        }
                        FieldLens[i1 - 1] = int.Parse(SIZE[i1]) * int.Parse(COUNT[i1]);
                        length += FieldLens[i1 - 1];
                    }

                    // index is used only by the ASCII branch, which reads its frame_idIndex.
                    pcdElementIndex index = Utils.JudgePcdType(FIELDS, FieldLens, TYPE);



                    if (!onethird)
                    {
                        fs.Seek(offset, SeekOrigin.Begin);
                        byte[] arr3 = new byte[length];
                        fs.Read(arr3, 0, length);
                        // The first record's frame_id, read as a 32-bit unsigned value at
                        // fieldOffset, is the base id.
                        UInt32 framenum = System.BitConverter.ToUInt32(arr3, fieldOffset);

                        if (frameidx == 0)
                        {
                            return 0;
                        }


                        // The target id is the base id plus frameidx - 1. Example: base 100 and
                        // frameidx 4 give 103.
                        UInt32 frameidx1 = (UInt32)(frameidx + framenum - 1);

                        long fsLen = fs.Length;

                        // frameidx 1 makes the target equal to the base id, so the first record,
                        // at offset 0, is returned.
                        if (framenum == frameidx1)
                        {
                            return a;
                        }

                        long nowPos = offset;
                        // The search first jumps 80000 records at a time, reading one record at
                        // each probe. Once it sees an id at or above the target, it steps back one
                        // record at a time.
                        int optimize_step = 80000 * length;

                        while (true)
                        {
                            nowPos += optimize_step;

                            if (nowPos < fsLen)
                            {
                                fs.Seek(nowPos, SeekOrigin.Begin);
                                fs.Read(arr3, 0, length);

                                framenum = System.BitConverter.ToUInt32(arr3, fieldOffset);
                                if (framenum >= frameidx1)
                                {
                                    bool isKnow = false;
                                    while (!isKnow)
                                    {
                                        nowPos -= length;
                                        fs.Seek(nowPos, SeekOrigin.Begin);
                                        fs.Read(arr3, 0, length);

                                        framenum = System.BitConverter.ToUInt32(arr3, fieldOffset);
                                        if (framenum < frameidx1)
                                        {
                                            // The first record found below the target lies at
                                            // nowPos, so the target frame begins one record later.
                                            // The result is made relative to the start of the
                                            // data.
                                            a = nowPos - offset + length;
                                            isKnow = true;
                                        }

                                    }
                                    return a;

                                }
                                continue;
                            }
                            else
                            {
                                // A jump past the end is undone and the step shrinks: it is halved
                                // while it is a multiple of two records, and otherwise cut by one
                                // record. Example: length 16 gives a step of 1,280,000 bytes,
                                // which halves seven times to 10,000 (625 records) and then drops
                                // by 16 after each miss.
                                nowPos = nowPos - optimize_step;

                                if (optimize_step % (length * 2) == 0)
                                {

                                    optimize_step /= 2;
                                }
                                else
                                {
                                    optimize_step -= length;
                                    if (optimize_step == 0)
                                    {
                                        // A step of 0 means no forward probe fits, which leaves
                                        // nowPos at the last in-range position probed.
                                        break;
                                    }

                                }
                            }
                        }

                        // From there the loop steps back one record at a time while the id equals
                        // the target. It returns the offset of the first record whose id differs,
                        // relative to the start of the data.
                        do
                        {
                            nowPos -= length;

                            fs.Seek(nowPos, SeekOrigin.Begin);
                            fs.Read(arr3, 0, length);

                            framenum = System.BitConverter.ToUInt32(arr3, fieldOffset);

                        } while (framenum == frameidx1);
                        a = nowPos - offset;

                        return a;

                    }
                    else
                    {
                        // The first and zero-index frames return 0 with no search.
                        if (frameidx == 1 || frameidx == 0)
                        {
                            return 0;
                        }

                        // The separator comes from the first data row: the non-number characters
                        // seen before the second number begins. Example: "1.5 2.0 3.0" gives " ",
                        // and "1.5, 2.0" gives ", ".
                        string separator = null;

                        _strItem = sr.ReadLine();

                        if (separator == null)
                        {
                            string numberChars = "+-0123456789.";
                            for (int i2 = 0; i2 < _strItem.Length; i2++)
                            {

                                if (numberChars.Contains(_strItem[i2]))
                                {
                                    if (separator != null)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    separator += _strItem[i2] + "";
                                }

                            }
                        }
                        // The row is split on the whole separator string, so it must use exactly
                        // that sequence between every pair of values.
                        string[] items = _strItem.Split(separator);

                        // frame_idIndex from JudgePcdType picks the column. -1 means there is no
                        // frame_id column, so the base id is 0. Example: a base id of 40 and
                        // frameidx 3 give 42.
                        int i1 = index.frame_idIndex == -1 ? 0 : (int)Utils.Instance.StringToUintNumber(items[index.frame_idIndex]);

                        return i1 + frameidx - 1;

                    }
                }
            }
        }

        /// <summary>
        /// Returns the frame_id of frame frameidx (1-based): the first data row's frame_id plus
        /// frameidx - 1, or 0 when the header has no frame_id column.
        /// </summary>
        public long GetIDPCSVStartIndex(string openfile, int frameidx, int framecount)
        {
            // Only the header line and the first data row are read, and framecount is not used.
            using (StreamReader sr = new StreamReader(openfile))
            {

                string str = sr.ReadLine();
                int[] strsLen = new int[60];
                string[] items = str.Split(',');

                // The header is split on commas with no trimming, so the column must be named
                // exactly frame_id, with no spaces around it.
                if (items.Contains("frame_id"))
                {
                    int indexnum = Array.IndexOf(items, "frame_id");
                    str = sr.ReadLine();
                    // Example: header x,y,z,frame_id, a first row ending in 250 and frameidx 3
                    // give 252.
                    return frameidx - 1 + int.Parse(str.Split(',')[indexnum]);
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
