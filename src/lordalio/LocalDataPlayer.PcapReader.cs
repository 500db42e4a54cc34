/*
 * Reads a pcap capture file one record at a time and yields UDP datagram payloads that begin with
 * 0x6a 0x17 and whose byte 38 is one of a fixed set of type codes. read_pcap_line reads the
 * 24-byte global header, then chooses a parser: Ethernet (link type 1) or Linux cooked capture
 * (link type 113). For each record it finds the IPv4 header, skips non-UDP packets, and rebuilds
 * fragmented datagrams in two rotating slot buffers in usefullDataArrList, keyed by IP
 * identification. When a third datagram starts, the older slot is yielded and the slots rotate; at
 * end of file both slots are flushed and a 70-byte end marker follows. All parsing state lives in
 * instance fields, so two enumerations running at once would corrupt each other.
 */
using Draverix;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// This is an iterator, so nothing runs until the first MoveNext. The file stays open until
        /// enumeration finishes, throws, or the enumerator is disposed. Every yielded array is a
        /// new copy, so callers may keep it while the slot buffers are reused. If ReadLinkType
        /// leaves a link type other than 1 or 113, the sequence is empty.
        /// </summary>
        public IEnumerable<byte[]> read_pcap_line()
        {
            using (FileStream fs_ReadPcap = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
            {
                ResetPcap_GetBytesAttribute();

                // allLength is only the divisor for pcapReadPercent. The division is in float, so
                // an empty file gives NaN or infinity there instead of an exception.
                allLength = fs_ReadPcap.Length;
                fs_ReadPcap.Read(pcapHeader_24, 0, 24);//从数据包中读取24个字节(pcap数据包的头部分（即总体属性）有24个字节)
                Utils.Instance.Beltarix_BitConvertToint32(pcapHeader_24, 16);
                // The link type sits at offset 20 of the global header. ReadLinkType below
                // receives it by ref and may replace it.
                int linkType = Utils.Instance.Beltarix_BitConvertToint32(pcapHeader_24, 20);
                byte[] pcapHederTest = new byte[22];
                fs_ReadPcap.Read(pcapHederTest, 0, 22);//测试用，测试包里是否含有我们所需要的数据包
                // Moves back to offset 24 so the first record header is read right after the
                // global header, undoing the 22-byte test read.
                fs_ReadPcap.Seek(24, SeekOrigin.Begin);//将文件指针从新指回开头(现代网络为big-endian,数据包文件默认为little-endian)
                // True when the magic bytes appear in file order as d4 c3 b2 a1. When true, the IP
                // total length and identification below are read high byte first; when false, low
                // byte first.
                bool Big_Little_Endian = (pcapHeader_24[3] == 0xa1 && pcapHeader_24[2] == 0xb2 && pcapHeader_24[1] == 0xc3 && pcapHeader_24[0] == 0xd4);

                // offIndex points into data_pcap at the UDP header, or at the payload after the
                // UDP header is skipped. k and totalLength_tcp count the bytes gathered in slot 0
                // and slot 1. recordFrameLength and recordFrameLength_2 hold each slot's length
                // field. These locals, FrameQuantity and fixedFrameLength included, keep their
                // values across records.
                int offIndex = 0;
                int recordFrameLength = 0;
                int recordFrameLength_2 = 0;
                int k = 0;
                int remainingFameLen = 0;
                int totalLength_tcp = 0;
                int FrameQuantity = 0;
                int fixedFrameLength = 0;

                ReadLinkType(fs_ReadPcap, ref linkType);

                // Ethernet: the EtherType is at bytes 12-13, and the IPv4 header follows the
                // 14-byte frame header.
                if (linkType == 1)
                {
                    // Each pass consumes exactly one record: a 16-byte record header, then caplen
                    // bytes of packet data. canRead becomes false only at end of file.
                    while (canRead)
                    {
                        //计时----------------打印读取文件的百分比
                        pcapReadPercent = 100f * alreadyReadLength / allLength;
                        line++;

                        //读取数据包头部，16个字节，存储到一行字符串里(pcap数据包的数据包头部分（即一个数据包的属性）有16个字节)

                        len_16 = fs_ReadPcap.Read(packetHeader_16Bytes, 0, 16);//将这16个字节的数据放入 packetHeader_16Bytes里方便去读数据
                        alreadyReadLength += 16;//计时变量(读取了多少个字节的长度)
                        // A short header read means end of file. Both unfinished slots are flushed
                        // first, then the end marker is yielded, then the iterator stops.
                        if (len_16 < 16)
                        {
                            canRead = false;//一共读完了
                            // The two datagrams still held are handed on before the end marker.
                            if (k > 0 && FitsIn(usefullDataArrList[0], 0, k)) yield return usefullDataArrList[0].AsSpan(0, k).ToArray();
                            if (totalLength_tcp > 0 && FitsIn(usefullDataArrList[1], 0, totalLength_tcp)) yield return usefullDataArrList[1].AsSpan(0, totalLength_tcp).ToArray();
                            // The end marker is the first 70 bytes of slot 0 with fixed values
                            // written over bytes 2, 26-33, 39-41 and 10-13. Bytes 10-13 and 39-41
                            // are the same length and count positions that the correction below
                            // rewrites. Slot 0 must hold at least 70 bytes, or Array.Copy throws.
                            byte[] array = new byte[70];
                            Array.Copy(usefullDataArrList[0], 0, array, 0, 70);
                            array[2] = 0x0a;
                            array[26] = 0xff; array[27] = 0xff; array[28] = 0xff; array[29] = 0xff; array[30] = 0xff; array[31] = 0xff; array[32] = 0xff; array[33] = 0xff;
                            array[39] = 0x00; array[40] = 0x00; array[41] = 0x00;
                            array[10] = 0x00; array[11] = 0x00; array[12] = 0x04; array[13] = 0x06;
                            yield return array;
                            yield break;
                        }
                        //为防止出意外，清空一下data，重新为data赋值
                        caplen = Utils.Instance.Beltarix_BitConvertToint32(packetHeader_16Bytes, 8);
                        // Records that are negative or larger than data_pcap are stepped over
                        // without parsing. This keeps every later read of data_pcap within its
                        // length.
                        if (caplen < 0 || caplen > data_pcap.Length)
                        {
                            fs_ReadPcap.Seek((uint)caplen, SeekOrigin.Current);
                            alreadyReadLength += Math.Max(caplen, 0);
                            continue;
                        }
                        // Records under 60 bytes are read only to move the stream forward, and
                        // their contents are discarded.
                        if (caplen < 60)
                        {
                            System.Array.Clear(data_pcap, 0, data_pcap.Length);
                            fs_ReadPcap.Read(data_pcap, 0, caplen);
                            alreadyReadLength += caplen;
                            continue;
                        }
                        // Clearing first means bytes left over from a longer earlier record never
                        // show up beyond caplen.
                        System.Array.Clear(data_pcap, 0, data_pcap.Length);
                        try
                        {
                            fs_ReadPcap.Read(data_pcap, 0, caplen);
                        }
                        catch (Exception e)
                        {
                            Debug.Log(e.ToString());
                            // The exception is logged and rethrown. Enumeration ends with it, and
                            // the using block closes the stream.
                            throw;
                        }
                        alreadyReadLength += caplen;
                        // A VLAN tag (0x8100 or 0x88a8) puts 4 extra bytes before the real
                        // EtherType.
                        isVLAN = (data_pcap[12] == 0x81 && data_pcap[13] == 0x00) || (data_pcap[12] == 0x88 && data_pcap[13] == 0xa8);

                        // The IPv4 header starts after the MAC addresses, the optional 4-byte tag
                        // and the 2-byte EtherType. That is 14 untagged or 18 tagged.
                        int ipStart = 12 + (isVLAN ? 4 : 0) + 2;
                        int pacLen = data_pcap[ipStart] & 0x0f;//求包头字长度（4个字节是一个字（比特位）），只取
                                                               //低4位，第一位是0，不用管，但是我们要根据这个长度确定头部的长度        
                        pacLen = pacLen * 4;//（4个字节表示一个字）
                        // Example: first IP byte 0x45 gives IHL 5, so 20 bytes, and offIndex is 34
                        // on untagged Ethernet. That points at the UDP header in a first fragment
                        // and at raw payload in a later fragment.
                        offIndex = ipStart + pacLen; // 2个为 前面获取协议类型的两个字节 + 包头长度

                        pcapTotalLength = Big_Little_Endian ? (ushort)(data_pcap[ipStart + 2] << 8 | data_pcap[ipStart + 3]) : (ushort)(data_pcap[ipStart + 2] | data_pcap[ipStart + 3] << 8);
                        // All fragments of one datagram share this identification, and it is the
                        // key that picks a slot.
                        lineID = Big_Little_Endian ? (ushort)(data_pcap[ipStart + 4] << 8 | data_pcap[ipStart + 5]) : (ushort)(data_pcap[ipStart + 4] | data_pcap[ipStart + 5] << 8);

                        // Only protocol 0x11 (UDP) is kept. Other records are dropped before any
                        // slot state changes.
                        if (data_pcap[ipStart + 9] != 0x11)
                        {
                            continue;
                        }

                        // The fragment offset is the low 13 bits of the flags/offset field times
                        // 8, always read high byte first. Example: field 0x20B9 has the
                        // more-fragments bit set, and 0xB9 = 185 gives off = 1480.
                        int off = (((data_pcap[ipStart + 6] << 8) | data_pcap[ipStart + 7]) & 8191) * 8; // 计算偏移量
                        // Slot 0 is empty, so this packet may start the first datagram.
                        if (lineID_1 == -1)
                        {//第一包信息
                            // Only the first fragment (off 0) carries the 8-byte UDP header, so it
                            // is skipped to reach the payload.
                            if (off == 0)
                            {
                                offIndex += 8;
                            }
                            // A packet failing the 0x6a 0x17 check or the byte-38 check is
                            // dropped, and the slot stays empty.
                            if (data_pcap[offIndex] != 0x6a || data_pcap[offIndex + 1] != 0x17)//不符合tcp数据包解析
                            {
                                continue;
                            }
                            if (data_pcap[offIndex + 38] != 0x01 && data_pcap[offIndex + 38] != 0x05 && data_pcap[offIndex + 38] != 0x07 && data_pcap[offIndex + 38] != 0x09 && data_pcap[offIndex + 38] != 0x0B && data_pcap[offIndex + 38] != 0x0D && data_pcap[offIndex + 38] != 0x10)//不知其意
                            {
                                continue;
                            }

                            // This assumes a 20-byte IP header and the 8-byte UDP header, whatever
                            // IHL said. Example: total length 1500 gives 1472 payload bytes,
                            // copied to slot 0 at offset 0.
                            remainingFameLen = (pcapTotalLength - 20) - 8;
                            if (!FitsIn(data_pcap, offIndex, remainingFameLen) || !FitsIn(usefullDataArrList[0], off, remainingFameLen))
                            {
                                continue;
                            }
                            lineID_1 = lineID;
                            // The length field at payload offset 10 is read in BitConverter's
                            // machine byte order. It is later compared with k, the number of bytes
                            // actually gathered.
                            recordFrameLength = BitConverter.ToInt32(data_pcap, offIndex + 10);
                            // Clearing the slot keeps bytes from an earlier, longer datagram from
                            // surviving past the new data.
                            System.Array.Clear(usefullDataArrList[0], 0, usefullDataArrList[0].Length); //usefullDataArrList[0]里干净了
                            System.Array.Copy(data_pcap, offIndex, usefullDataArrList[0], off, remainingFameLen);
                            k = remainingFameLen;


                            continue;
                        }
                        // A later fragment of the slot-0 datagram is written at off - 8, because
                        // the fragment offset counts the UDP header that was not stored. Example:
                        // off 1480 writes at 1472, right after a 1472-byte first fragment.
                        if (lineID_1 == lineID)
                        {//下一包信息
                            remainingFameLen = pcapTotalLength - 20;
                            if (!FitsIn(data_pcap, offIndex, remainingFameLen) || !FitsIn(usefullDataArrList[0], off - 8, remainingFameLen))
                            {
                                continue;
                            }
                            System.Array.Copy(data_pcap, offIndex, usefullDataArrList[0], off - 8, remainingFameLen);
                            // k grows by the captured bytes after the IP header. Example: a
                            // 1514-byte Ethernet capture with offIndex 34 adds 1480, matching
                            // total length 1500 minus 20.
                            k = k + (caplen - offIndex);//第一行组帧长度(暂未加上tcp偏移量)

                            continue;
                        }
                        // A second datagram is arriving while slot 1 is empty. It gets the same
                        // checks as slot 0 and starts slot 1.
                        if (lineID_1 != lineID && lineID_2 == -1)
                        {
                            if (off == 0)
                            {
                                offIndex += 8;
                            }
                            if (data_pcap[offIndex] != 0x6a || data_pcap[offIndex + 1] != 0x17)//不符合tcp数据包解析
                            {
                                continue;
                            }
                            if (data_pcap[offIndex + 38] != 0x01 && data_pcap[offIndex + 38] != 0x05 && data_pcap[offIndex + 38] != 0x07 && data_pcap[offIndex + 38] != 0x09 && data_pcap[offIndex + 38] != 0x0B && data_pcap[offIndex + 38] != 0x0D && data_pcap[offIndex + 38] != 0x10)//不知其意
                            {
                                continue;
                            }
                            remainingFameLen = (pcapTotalLength - 20) - 8;
                            if (!FitsIn(data_pcap, offIndex, remainingFameLen) || !FitsIn(usefullDataArrList[1], off, remainingFameLen))
                            {
                                continue;
                            }
                            lineID_2 = lineID;
                            recordFrameLength_2 = BitConverter.ToInt32(data_pcap, offIndex + 10);
                            System.Array.Clear(usefullDataArrList[1], 0, usefullDataArrList[1].Length); //usefullDataArrList[1]里干净了
                            System.Array.Copy(data_pcap, offIndex, usefullDataArrList[1], off, remainingFameLen);
                            totalLength_tcp = remainingFameLen;
                            continue;
                        }
                        // A later fragment of the slot-1 datagram. Here totalLength_tcp grows by
                        // the IP payload length rather than by caplen.
                        if (lineID_2 == lineID)
                        {//下一包信息
                            remainingFameLen = pcapTotalLength - 20;
                            if (!FitsIn(data_pcap, offIndex, remainingFameLen) || !FitsIn(usefullDataArrList[1], off - 8, remainingFameLen))
                            {
                                continue;
                            }

                            System.Array.Copy(data_pcap, offIndex, usefullDataArrList[1], off - 8, remainingFameLen);
                            totalLength_tcp += remainingFameLen;

                            continue;
                        }
                        // Both slots are taken and a third identification appears. If this packet
                        // fails the checks, it is dropped and both slots stay as they are.
                        if (off == 0)
                        {
                            offIndex += 8;
                        }
                        if (data_pcap[offIndex] != 0x6a || data_pcap[offIndex + 1] != 0x17)
                        {
                            continue;
                        }
                        if (data_pcap[offIndex + 38] != 0x01 && data_pcap[offIndex + 38] != 0x05 && data_pcap[offIndex + 38] != 0x07 && data_pcap[offIndex + 38] != 0x09 && data_pcap[offIndex + 38] != 0x0B && data_pcap[offIndex + 38] != 0x0D && data_pcap[offIndex + 38] != 0x10)
                        {
                            continue;
                        }
                        // Slot 0 is yielded only when k fits its buffer. Otherwise it is dropped
                        // without output when the slots rotate below.
                        if (FitsIn(usefullDataArrList[0], 0, k))
                        {
                            byte[] usefullData = new byte[k];
                            // The gathered length disagrees with the length field. The datagram is
                            // cut to a whole number of fixed-size elements, and the length and
                            // count fields are rewritten to match.
                            if (recordFrameLength != k)
                            {
                                Debug.Log("第 " + line + " 行长度不对，理论长度为： " + recordFrameLength + " 实际长度为: " + k);
                                // The element size is taken low byte first from slot bytes
                                // 0x2A-0x2B. The type is byte 0x26, the same payload offset 38
                                // tested by the filters.
                                ushort packetSize_6A17 = (ushort)((usefullDataArrList[0][0x2A]) | usefullDataArrList[0][0x2B] << 8);
                                BeltarixItemType = usefullDataArrList[0][0x26];
                                if (packetSize_6A17 != 0 && (BeltarixItemType == 0x05 || BeltarixItemType == 0x07 || BeltarixItemType == 0x09 || BeltarixItemType == 0x0B || BeltarixItemType == 0x0D || BeltarixItemType == 0x0E || BeltarixItemType == 0x10))
                                {
                                    // Example: k 3000, element size 100, type 0x05 gives (3000 -
                                    // 70) / 100 = 29 elements and a fixed length of 2970, so the
                                    // trailing partial element is cut.
                                    FrameQuantity = (k - (54 + 16)) / packetSize_6A17;
                                    fixedFrameLength = FrameQuantity * packetSize_6A17 + 54 + 16;
                                }
                                else if (packetSize_6A17 != 0 && BeltarixItemType == 0x01)
                                {
                                    // Type 0x01 uses a 54-byte header instead. Example: (3000 -
                                    // 54) / 100 = 29, giving a fixed length of 2954.
                                    FrameQuantity = (k - 54) / packetSize_6A17;
                                    fixedFrameLength = FrameQuantity * packetSize_6A17 + 54;
                                }

                                // If neither branch ran, FrameQuantity and fixedFrameLength still
                                // hold the last values computed, or zero if none were. That is
                                // because these locals persist across records.
                                System.Byte[] lengthBytes = BitConverter.GetBytes(fixedFrameLength);
                                // The corrected length is written in BitConverter byte order over
                                // the same field that was read at payload offset 10.
                                usefullDataArrList[0][10] = lengthBytes[0]; usefullDataArrList[0][11] = lengthBytes[1]; usefullDataArrList[0][12] = lengthBytes[2]; usefullDataArrList[0][13] = lengthBytes[3];

                                // The element count is shifted left by 8, and bytes 1-3 of
                                // ConvertHex's result fill slot bytes 39-41.
                                byte[] quantityBytes = ConvertHex((uint)(FrameQuantity << 8));

                                usefullDataArrList[0][39] = quantityBytes[1]; usefullDataArrList[0][40] = quantityBytes[2]; usefullDataArrList[0][41] = quantityBytes[3];

                                k = fixedFrameLength;

                                // The array allocated above had the old length, so it is replaced
                                // with one matching the corrected k.
                                usefullData = new byte[k];

                            }
                            Array.Copy(usefullDataArrList[0], 0, usefullData, 0, k);//拷贝了以usefullDataArrList[0]为准,k为实际长度)
                            yield return usefullData;
                        }

                        //第二行变为第一行，当前包作为新的第二行
                        byte[] firstLine = usefullDataArrList[0];
                        usefullDataArrList.RemoveAt(0);
                        usefullDataArrList.Add(firstLine);
                        lineID_1 = lineID_2;
                        lineID_2 = lineID;
                        // k takes over slot 1's gathered length. totalLength_tcp stays zero until
                        // the current packet is copied below.
                        k = totalLength_tcp;
                        recordFrameLength = recordFrameLength_2;
                        totalLength_tcp = 0;
                        recordFrameLength_2 = 0;
                        if (data_pcap[offIndex] != 0x6a || data_pcap[offIndex + 1] != 0x17)
                        {
                            continue;
                        }
                        // The current packet becomes slot 1. offIndex was already moved past the
                        // UDP header above when off is 0.
                        recordFrameLength_2 = BitConverter.ToInt32(data_pcap, offIndex + 10);
                        System.Array.Clear(usefullDataArrList[1], 0, usefullDataArrList[1].Length);
                        remainingFameLen = (pcapTotalLength - 20) - 8;
                        // lineID_2 already holds the new identification. So if this check fails,
                        // later fragments still match slot 1 even though totalLength_tcp is zero.
                        if (!FitsIn(data_pcap, offIndex, remainingFameLen) || !FitsIn(usefullDataArrList[1], off, remainingFameLen))
                        {
                            continue;
                        }
                        System.Array.Copy(data_pcap, offIndex, usefullDataArrList[1], off, remainingFameLen);
                        totalLength_tcp = remainingFameLen;
                    }
                }
                else if (linkType == 113)
                {
                    // Link type 113 is Linux cooked capture, where the protocol type sits at bytes
                    // 14-15. Apart from those offsets and the extra logging at end of file, this
                    // loop repeats the Ethernet loop step for step.
                    while (canRead)
                    {
                        //计时----------------打印读取文件的百分比
                        pcapReadPercent = 100f * alreadyReadLength / allLength;
                        line++;


                        len_16 = fs_ReadPcap.Read(packetHeader_16Bytes, 0, 16);//将这16个字节的数据放入 packetHeader_16Bytes里方便去读数据
                        alreadyReadLength += 16;//计时变量(读取了多少个字节的长度)
                        if (len_16 < 16)//没有读取到那么长
                        {
                            Debug.Log("读取结束了 " + line + " 行");
                            // Logs one fixed entry for each slot in the list before the flush.
                            for (int i = 0; i < usefullDataArrList.Count; i++)
                            {
                                Debug.Log(111);
                            }

                            canRead = false;//一共读完了
                            // The two datagrams still held are handed on before the end marker.
                            if (k > 0 && FitsIn(usefullDataArrList[0], 0, k)) yield return usefullDataArrList[0].AsSpan(0, k).ToArray();
                            if (totalLength_tcp > 0 && FitsIn(usefullDataArrList[1], 0, totalLength_tcp)) yield return usefullDataArrList[1].AsSpan(0, totalLength_tcp).ToArray();
                            byte[] array = new byte[70];
                            Array.Copy(usefullDataArrList[0], 0, array, 0, 70);
                            array[2] = 0x0a;
                            array[26] = 0xff; array[27] = 0xff; array[28] = 0xff; array[29] = 0xff; array[30] = 0xff; array[31] = 0xff; array[32] = 0xff; array[33] = 0xff;
                            array[39] = 0x00; array[40] = 0x00; array[41] = 0x00;
                            array[10] = 0x00; array[11] = 0x00; array[12] = 0x04; array[13] = 0x06;
                            yield return array;
                            yield break;
                        }
                        caplen = Utils.Instance.Beltarix_BitConvertToint32(packetHeader_16Bytes, 8);
                        // As in the Ethernet branch, records that are negative or larger than
                        // data_pcap are skipped without parsing.
                        if (caplen < 0 || caplen > data_pcap.Length)
                        {
                            fs_ReadPcap.Seek((uint)caplen, SeekOrigin.Current);
                            alreadyReadLength += Math.Max(caplen, 0);
                            continue;
                        }
                        if (caplen < 60)
                        {
                            System.Array.Clear(data_pcap, 0, data_pcap.Length);
                            fs_ReadPcap.Read(data_pcap, 0, caplen);
                            alreadyReadLength += caplen;
                            continue;
                        }
                        System.Array.Clear(data_pcap, 0, data_pcap.Length);
                        fs_ReadPcap.Read(data_pcap, 0, caplen);//将除去数据包头部（即16个字节）之后的字节放入data数组中，传输层控制的数据以data数组里的数据为准
                        alreadyReadLength += caplen;


                        // The 16-byte cooked header puts the protocol type at bytes 14-15, so VLAN
                        // tags are checked there rather than at 12-13.
                        isVLAN = (data_pcap[14] == 0x81 && data_pcap[15] == 0x00) || (data_pcap[14] == 0x88 && data_pcap[15] == 0xa8);

                        // The IPv4 header starts at 16, or 20 with a VLAN tag.
                        int ipStart = 14 + (isVLAN ? 4 : 0) + 2;
                        int pacLen2 = data_pcap[ipStart] & 0x0f;//求包头字长度（4个字节是一个字（比特位）），只取
                                                                //低4位，第一位是0，不用管，但是我们要根据这个长度确定头部的长度        
                        pacLen2 *= 4;//（4个字节表示一个字）
                        offIndex = ipStart + pacLen2; // 包头之后的位置

                        pcapTotalLength = Big_Little_Endian ? (ushort)(data_pcap[ipStart + 2] << 8 | data_pcap[ipStart + 3]) : (ushort)(data_pcap[ipStart + 2] | data_pcap[ipStart + 3] << 8);
                        lineID = Big_Little_Endian ? (ushort)(data_pcap[ipStart + 4] << 8 | data_pcap[ipStart + 5]) : (ushort)(data_pcap[ipStart + 4] | data_pcap[ipStart + 5] << 8);

                        if (data_pcap[ipStart + 9] != 0x11)
                        {
                            continue;
                        }
                        // Same fragment-offset rule as the Ethernet branch: 13 bits times 8, high
                        // byte first.
                        int off = (((data_pcap[ipStart + 6] << 8) | data_pcap[ipStart + 7]) & 8191) * 8; // 计算偏移量
                        if (lineID_1 == -1)
                        {//第一包信息
                            if (off == 0)
                            {
                                offIndex += 8;
                            }
                            if (data_pcap[offIndex] != 0x6a || data_pcap[offIndex + 1] != 0x17)//不符合tcp数据包解析
                            {
                                continue;
                            }
                            if (data_pcap[offIndex + 38] != 0x01 && data_pcap[offIndex + 38] != 0x05 && data_pcap[offIndex + 38] != 0x07 && data_pcap[offIndex + 38] != 0x09 && data_pcap[offIndex + 38] != 0x0B && data_pcap[offIndex + 38] != 0x0D && data_pcap[offIndex + 38] != 0x10)//不知其意
                            {
                                continue;
                            }

                            remainingFameLen = (pcapTotalLength - 20) - 8;
                            if (!FitsIn(data_pcap, offIndex, remainingFameLen) || !FitsIn(usefullDataArrList[0], off, remainingFameLen))
                            {
                                continue;
                            }
                            lineID_1 = lineID;
                            recordFrameLength = BitConverter.ToInt32(data_pcap, offIndex + 10);
                            System.Array.Clear(usefullDataArrList[0], 0, usefullDataArrList[0].Length); //usefullDataArrList[0]里干净了
                            System.Array.Copy(data_pcap, offIndex, usefullDataArrList[0], off, remainingFameLen);
                            k = remainingFameLen;//第一行组帧长度(暂未加上tcp偏移量)
                            continue;
                        }
                        if (lineID_1 == lineID)
                        {//下一包信息
                            remainingFameLen = pcapTotalLength - 20;
                            // Later fragments go to off - 8 for the same reason as above: the UDP
                            // header bytes are not stored.
                            if (!FitsIn(data_pcap, offIndex, remainingFameLen) || !FitsIn(usefullDataArrList[0], off - 8, remainingFameLen))
                            {
                                continue;
                            }
                            System.Array.Copy(data_pcap, offIndex, usefullDataArrList[0], off - 8, remainingFameLen);
                            // Example: a record of caplen 1516 with offIndex 36 adds 1480 to k.
                            k = k + (caplen - offIndex);//第一行组帧长度(暂未加上tcp偏移量)

                            continue;
                        }
                        if (lineID_1 != lineID && lineID_2 == -1)
                        {
                            if (off == 0)
                            {
                                offIndex += 8;
                            }
                            if (data_pcap[offIndex] != 0x6a || data_pcap[offIndex + 1] != 0x17)//不符合tcp数据包解析
                            {
                                continue;
                            }
                            if (data_pcap[offIndex + 38] != 0x01 && data_pcap[offIndex + 38] != 0x05 && data_pcap[offIndex + 38] != 0x07 && data_pcap[offIndex + 38] != 0x09 && data_pcap[offIndex + 38] != 0x0B && data_pcap[offIndex + 38] != 0x0D && data_pcap[offIndex + 38] != 0x10)//不知其意
                            {
                                continue;
                            }
                            remainingFameLen = (pcapTotalLength - 20) - 8;
                            if (!FitsIn(data_pcap, offIndex, remainingFameLen) || !FitsIn(usefullDataArrList[1], off, remainingFameLen))
                            {
                                continue;
                            }
                            lineID_2 = lineID;
                            recordFrameLength_2 = BitConverter.ToInt32(data_pcap, offIndex + 10);
                            System.Array.Clear(usefullDataArrList[1], 0, usefullDataArrList[1].Length); //usefullDataArrList[1]里干净了
                            System.Array.Copy(data_pcap, offIndex, usefullDataArrList[1], off, remainingFameLen);
                            totalLength_tcp = remainingFameLen;
                            continue;
                        }
                        if (lineID_2 == lineID)
                        {//下一包信息
                            remainingFameLen = pcapTotalLength - 20;
                            if (!FitsIn(data_pcap, offIndex, remainingFameLen) || !FitsIn(usefullDataArrList[1], off - 8, remainingFameLen))
                            {
                                continue;
                            }
                            System.Array.Copy(data_pcap, offIndex, usefullDataArrList[1], off - 8, remainingFameLen);
                            // As in the Ethernet branch, slot 1 grows by the IP payload length
                            // instead of caplen.
                            totalLength_tcp += remainingFameLen;
                            continue;
                        }
                        if (off == 0)
                        {
                            offIndex += 8;
                        }
                        if (data_pcap[offIndex] != 0x6a || data_pcap[offIndex + 1] != 0x17)
                        {
                            continue;
                        }
                        if (data_pcap[offIndex + 38] != 0x01 && data_pcap[offIndex + 38] != 0x05 && data_pcap[offIndex + 38] != 0x07 && data_pcap[offIndex + 38] != 0x09 && data_pcap[offIndex + 38] != 0x0B && data_pcap[offIndex + 38] != 0x0D && data_pcap[offIndex + 38] != 0x10)
                        {
                            continue;
                        }
                        // Slot 0 is yielded only if k fits its buffer; otherwise it is lost when
                        // the slots rotate.
                        if (FitsIn(usefullDataArrList[0], 0, k))
                        {
                            byte[] usefullData = new byte[k];
                            if (recordFrameLength != k)
                            {
                                Debug.Log("第 " + line + " 行长度不对，理论长度为： " + recordFrameLength + " 实际长度为: " + k);
                                ushort packetSize_6A17 = (ushort)((usefullDataArrList[0][0x2A]) | usefullDataArrList[0][0x2B] << 8);
                                BeltarixItemType = usefullDataArrList[0][0x26];
                                if (packetSize_6A17 != 0 && (BeltarixItemType == 0x05 || BeltarixItemType == 0x07 || BeltarixItemType == 0x09 || BeltarixItemType == 0x0B || BeltarixItemType == 0x0D || BeltarixItemType == 0x0E || BeltarixItemType == 0x10))
                                {
                                    // Same element trimming as the Ethernet branch: a 70-byte
                                    // header for these types and 54 bytes for type 0x01.
                                    FrameQuantity = (k - 54 - 16) / packetSize_6A17;
                                    fixedFrameLength = FrameQuantity * packetSize_6A17 + 54 + 16;
                                }
                                else if (packetSize_6A17 != 0 && BeltarixItemType == 0x01)
                                {
                                    FrameQuantity = (k - 54) / packetSize_6A17;
                                    fixedFrameLength = FrameQuantity * packetSize_6A17 + 54;
                                }
                                System.Byte[] lengthBytes = BitConverter.GetBytes(fixedFrameLength);
                                usefullDataArrList[0][10] = lengthBytes[0]; usefullDataArrList[0][11] = lengthBytes[1]; usefullDataArrList[0][12] = lengthBytes[2]; usefullDataArrList[0][13] = lengthBytes[3];
                                byte[] quantityBytes = ConvertHex((uint)(FrameQuantity << 8));
                                usefullDataArrList[0][39] = quantityBytes[1]; usefullDataArrList[0][40] = quantityBytes[2]; usefullDataArrList[0][41] = quantityBytes[3];

                                k = fixedFrameLength;

                                usefullData = new byte[k];

                            }
                            Array.Copy(usefullDataArrList[0], 0, usefullData, 0, k);//拷贝了以usefullDataArrList[0]为准,k为实际长度)
                            yield return usefullData;
                        }

                        //第二行变为第一行，当前包作为新的第二行
                        byte[] firstLine = usefullDataArrList[0];
                        // Same rotation as in the Ethernet branch. The old slot 0 array is reused
                        // as the new slot 1.
                        usefullDataArrList.RemoveAt(0);
                        usefullDataArrList.Add(firstLine);
                        lineID_1 = lineID_2;
                        lineID_2 = lineID;
                        k = totalLength_tcp;
                        recordFrameLength = recordFrameLength_2;
                        totalLength_tcp = 0;
                        recordFrameLength_2 = 0;
                        if (data_pcap[offIndex] != 0x6a || data_pcap[offIndex + 1] != 0x17)
                        {
                            continue;
                        }
                        // The current packet's length field becomes slot 1's recorded length,
                        // compared with totalLength_tcp when that slot is later yielded.
                        recordFrameLength_2 = BitConverter.ToInt32(data_pcap, offIndex + 10);
                        System.Array.Clear(usefullDataArrList[1], 0, usefullDataArrList[1].Length);
                        remainingFameLen = (pcapTotalLength - 20) - 8;
                        if (!FitsIn(data_pcap, offIndex, remainingFameLen) || !FitsIn(usefullDataArrList[1], off, remainingFameLen))
                        {
                            continue;
                        }
                        System.Array.Copy(data_pcap, offIndex, usefullDataArrList[1], off, remainingFameLen);
                        totalLength_tcp = remainingFameLen;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when count bytes starting at start lie inside buffer. Comparing against
        /// Length - start avoids int overflow from start + count. A negative start or count fails,
        /// while a zero count at start == Length passes. Example: Length 70, start 60, count 10
        /// gives true, and count 11 gives false.
        /// </summary>
        private static bool FitsIn(byte[] buffer, int start, int count)
        {
            return start >= 0 && count >= 0 && count <= buffer.Length - start;
        }
    }
}
