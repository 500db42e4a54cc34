/*
 * Reads a recorded lidar file as a chain of length-prefixed packets, decodes each packet into XYZ
 * points with UDPClient.beltarix_lidar_convert_to_xyz_pointcloud2, and yields one finished frame
 * each time the frame id changes, plus a last frame when reading stops. Packets flagged as angle
 * tables are kept in anglehv_table and handed to the decodes that follow, rather than being turned
 * into points. Points collect in the shared pcd_cpoints_pcap_elnovo_bag buffer and the current
 * frame innocframepcd; ResetElnovoAttributes clears both, and ReadFileOffset, which
 * ChioseStartFrameByType sets from the file type and realFrameid, picks the byte where reading
 * starts. The other members read typed values from byte arrays, start playback from a command-line
 * path, toggle box frames, and build colored bounding-box meshes from ApolloBBOXs.
 */
using Draverix;
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UObject = UnityEngine.Object;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// Lazy iterator: nothing is read until it is enumerated, and each step reads packets until
        /// a frame is complete. Every yielded frame gets its own array holding exactly
        /// innocframepoints points copied from the shared buffer, so the consumer keeps valid
        /// points after the buffer is overwritten for the next frame.
        /// </summary>
        public IEnumerable<Draverix.beltarix_cframe_pcd> PlayCo_Beltarix_PC(string beltarix_pcPath)
        {
  
            // Must run before the stream opens so that points and the frame id from an earlier
            // playback do not leak into the first frame of this one.
            ResetElnovoAttributes();
            // FileMode.Open throws if the path does not exist; the using block closes the stream
            // when enumeration ends or the enumerator is disposed early.
            using (FileStream fs = new FileStream(beltarix_pcPath, FileMode.Open, FileAccess.Read)) //读取cframe.pcd文件
            {
                #region 数据片头
                // Every packet starts with this 70-byte header. Bytes 10 to 13 hold the packet's
                // total length including the header, byte 38 its item type, and bytes 0 to 1 the
                // marker that is checked against 5994.
                int packheaderSizebytes = 70;
                byte[] packetHeaderBytes = new byte[packheaderSizebytes]; //数据片头
                #endregion
                bool isNotEndOfBlock = true;
                byte[] datablock = new byte[0];
                // One 65535-byte output buffer is reused for every decoded packet, which is why
                // each point loop checks its read offset against dstBytes.Length.
                byte[] dstBytes = new byte[65535];
                UInt16 bytestemp16;
                UInt32 bytestemp;
                UInt32 innocframepoints = 0;
                byte lidarType = 0;
                UInt32 newFrameID = 0;
                // Point records in a decoded packet start right after the 70-byte header.
                int offset = packheaderSizebytes;
                // ReadFileOffset is a byte position, so a seek into the middle of a packet would
                // make the header checks below stop early.
                fs.Seek(ReadFileOffset, SeekOrigin.Begin);
                while (isNotEndOfBlock)
                {
                    // Stops on a short header read, on a length smaller than the header, or on a
                    // length longer than the rest of the file. Example: a header read at position
                    // P leaves the stream at P+70, so a valid length L satisfies 70 ≤ L ≤
                    // fs.Length − P, meaning the whole packet fits in the file.
                    if (fs.Read(packetHeaderBytes, 0, packheaderSizebytes) < packheaderSizebytes
                        || Draverix.Utils.Instance.Beltarix_BitConvertToUint32(packetHeaderBytes, 10) < packheaderSizebytes
                        || Draverix.Utils.Instance.Beltarix_BitConvertToUint32(packetHeaderBytes, 10) > fs.Length - fs.Position + packheaderSizebytes)
                    {
                        // The frame still being built is flushed here, so the last frame of the
                        // file is not lost; if no points were collected it is yielded with an
                        // empty array.
                        isNotEndOfBlock = false;//文件已读完
                        innocframepcd.item_number = innocframepoints;
                        innocframepcd.pcd_cpoints = new Draverix.beltarix_point_pcd[innocframepoints];
                        Array.Copy(pcd_cpoints_pcap_elnovo_bag, innocframepcd.pcd_cpoints, innocframepoints);
                        // The break after this yield ends the iterator, so the enumeration
                        // produces no more frames.
                        yield return innocframepcd;
                        break;
                    }
                    //获取每一帧的长度，
                    datablock = new byte[Draverix.Utils.Instance.Beltarix_BitConvertToUint32(packetHeaderBytes, 10)];//逐包增加
                    // Rewinds over the header just read so datablock holds the whole packet,
                    // header included, and the stream ends up at the start of the next packet.
                    fs.Seek(fs.Position - packheaderSizebytes, SeekOrigin.Begin);
                    fs.Read(datablock, 0, datablock.Length);
                    //先取出角度表
                    //第38位判定是否为角度表包
                    if (packetHeaderBytes[38] == 100 || packetHeaderBytes[38] == 101)
                    {
                        //前两个字节为5994时才是标准的角度表
                        if (Draverix.Utils.Instance.Beltarix_BitConvertToUint16(packetHeaderBytes, 0) == 5994)
                        {
                            // Only a packet with type 100 or 101 and the 5994 marker replaces the
                            // table; continue skips decoding it as points, and every later packet
                            // is decoded with the newest table.
                            anglehv_table = datablock;
                            continue;
                        }
                    }
                    //去掉角度表包后的解码，自动选择角度表
                    UDPClient.beltarix_lidar_convert_to_xyz_pointcloud2(datablock, dstBytes, dstBytes.Length, false, anglehv_table);
                    //取得数据包长度
                    UInt32 innopacketlength = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(dstBytes, 10);
                    // Only decoded output that starts with the 5994 marker is parsed; any other
                    // output is skipped without points.
                    if (Draverix.Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 0) == 5994)
                    {
                        UInt16 BeltarixVersion = dstBytes[2];

                        #region 取得雷达类型的判定
                        byte scan_pattern = 0;
                        #endregion


                        #region 取得雷达IP的判定
                        bool IsNewEn = true;
                        #endregion

                        #region IP9009老雷达type保留0

                        // lidarType is overwritten by every decoded packet, and only the value 0
                        // lets the type 4 block below run for that packet.
                        lidarType = dstBytes[15];//取得雷达类型 0为9009

                        #endregion

                        // 取数据块类型
                        byte BeltarixItemType = dstBytes[38];
                        //判断帧编号大于上一帧则说明有了新的一帧，增加新的PointCloud
                        //通俗说就是一旦发现有新的帧号，则存储上一条帧，完成上一条帧的读取
                        newFrameID = (UInt32)Draverix.Utils.Instance.Beltarix_BitConvertToUint64(dstBytes, 26);
                        // Any change of id ends the frame, whether the new id is larger or
                        // smaller. Example: packets with ids 7, 7, 8 yield one frame holding the
                        // points of both id-7 packets when the id-8 packet arrives, and that
                        // packet's points begin the new frame. The frame_id check stops an empty
                        // frame from being yielded before the first packet.
                        if (newFrameID != innocframepcd.frame_id && innocframepcd.frame_id != 0)
                        {
                            innocframepcd.item_number = innocframepoints; ;
                            innocframepcd.pcd_cpoints = new Draverix.beltarix_point_pcd[innocframepoints];
                            Array.Copy(pcd_cpoints_pcap_elnovo_bag, innocframepcd.pcd_cpoints, innocframepoints);
                            yield return innocframepcd;

                            // A new frame object and a zero count mean the frame just yielded is
                            // never changed afterwards, and the next frame overwrites the shared
                            // buffer from index 0.
                            innocframepcd = new Draverix.beltarix_cframe_pcd();
                            innocframepoints = 0;
                        }
                        //反之，则继续存储点数据
                        innocframepcd.frame_id = newFrameID;
                        #region 不同通道
                        //帧开始时间是不会变得
                        UInt32 Beltarix_SinglePacket_Points = (((UInt32)dstBytes[41]) << 16) |
                            ((UInt32)dstBytes[40] << 8) | ((UInt32)(dstBytes[39] << 0)) & 0xFFFFFF;
                        // item_size is the stride between point records for the item types handled
                        // just below; it is a field, so its last value stays after this method
                        // returns.
                        item_size = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 42);

                        Draverix.beltarix_point_pcd beltarix_point_pcd;
                        // Read again from every packet, so the frame holds the value carried by
                        // its latest packet.
                        innocframepcd.ts_us_start = System.BitConverter.ToDouble(dstBytes, 16);
                        // Adds two bytes of each packet's length field at byte 10, summing the
                        // sizes of all packets in the frame.
                        innocframepcd.size += Draverix.Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 10);
                        // Reset per packet because each packet's points start again after its
                        // header.
                        offset = packheaderSizebytes;

                        // These five item types use the stride read at byte 42; type 4 is not
                        // among them, so no packet is parsed by both this block and the type 4
                        // block.
                        if (BeltarixItemType == 6
                            || BeltarixItemType == 8
                            || BeltarixItemType == 10
                            || BeltarixItemType == 12
                            || BeltarixItemType == 15
                            )
                        {
                            if (IsNewEn)
                            {
                                // Three guards: the packet's point count, room for a 40-byte
                                // record read, and free space in the shared buffer. Points beyond
                                // the buffer's capacity are dropped without notice. Example: 528
                                // points at a 40-byte stride need 70 + 528 × 40 = 21190 bytes,
                                // well under 65535.
                                for (int iSingleFrame = 0; iSingleFrame < Beltarix_SinglePacket_Points
                                    && offset + 40 <= dstBytes.Length
                                    && innocframepoints < pcd_cpoints_pcap_elnovo_bag.Length; iSingleFrame++)
                                {
                                    beltarix_point_pcd = new Draverix.beltarix_point_pcd();
                                    beltarix_point_pcd.x = Draverix.Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, offset + 0);
                                    beltarix_point_pcd.y = Draverix.Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, offset + 4);
                                    beltarix_point_pcd.z = Draverix.Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, offset + 8);
                                    beltarix_point_pcd.radius = System.BitConverter.ToSingle(dstBytes, offset + 12);
                                    beltarix_point_pcd.scan_id = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, offset + 18);
                                    beltarix_point_pcd.scan_idx = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, offset + 20);
                                    beltarix_point_pcd.refl = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, offset + 30);
                                    beltarix_point_pcd.intensity = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, offset + 32);
                                    // Single-byte fields sit at bytes 34, 35 and 37 to 39 of the
                                    // record; byte 36 is not read.
                                    beltarix_point_pcd.facet = dstBytes[offset + 34];
                                    beltarix_point_pcd.channel = dstBytes[offset + 35];
                                    beltarix_point_pcd.roi = dstBytes[offset + 37];
                                    beltarix_point_pcd.is_2nd_return = dstBytes[offset + 38];
                                    beltarix_point_pcd.multi_return = dstBytes[offset + 39];
                                    beltarix_point_pcd.frame_id = innocframepcd.frame_id;
                                    pcd_cpoints_pcap_elnovo_bag[innocframepoints++] = beltarix_point_pcd;
                                    offset += item_size;
                                }

                            }
                            else
                            {
                                // This packed layout reads at most 30 bytes per record, so the
                                // bound is 30 rather than 40.
                                for (int iSingleFrame = 0; iSingleFrame < Beltarix_SinglePacket_Points
                                    && offset + 30 <= dstBytes.Length
                                    && innocframepoints < pcd_cpoints_pcap_elnovo_bag.Length; iSingleFrame++)
                                {
                                    beltarix_point_pcd = new Draverix.beltarix_point_pcd();
                                    beltarix_point_pcd.x = Draverix.Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, offset + 0);
                                    beltarix_point_pcd.y = Draverix.Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, offset + 4);
                                    beltarix_point_pcd.z = Draverix.Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, offset + 8);
                                    beltarix_point_pcd.radius = System.BitConverter.ToSingle(dstBytes, offset + 12);

                                    // Little-endian 16 bits holding scan id (bits 0 to 9), roi (10
                                    // to 11), facet (12 to 14) and multi return (bit 15, read as
                                    // the high byte's top bit). Example: 0x9C05 gives scan_id 5,
                                    // roi 3, facet 1, multi_return 1.
                                    bytestemp16 = (UInt16)((UInt16)dstBytes[offset + 18] |
                                        (((UInt16)dstBytes[offset + 18 + 1]) << 8));
                                    beltarix_point_pcd.scan_id = (UInt16)((bytestemp16 >> 0) & 0x3FF);
                                    beltarix_point_pcd.roi = (byte)((bytestemp16 >> 10) & 0x3);
                                    beltarix_point_pcd.facet = (byte)((bytestemp16 >> 12) & 0x7);
                                    beltarix_point_pcd.multi_return = (byte)((dstBytes[offset + 18 + 1] >> 7) & 0x1);

                                    // Bits 0 to 13 are the scan index and bits 14 to 15 the point
                                    // type.
                                    bytestemp = (UInt32)((UInt32)dstBytes[offset + 20] |
                                        (((UInt32)dstBytes[offset + 20 + 1]) << 8));
                                    beltarix_point_pcd.scan_idx = (UInt16)((bytestemp >> 0) & 0x3FFF);
                                    beltarix_point_pcd.type = (byte)((bytestemp >> 14) & 0x3);


                                    beltarix_point_pcd.refl = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, offset + 22);
                                    beltarix_point_pcd.intensity = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, offset + 24);
                                    // Byte 26 packs elongation in its low 7 bits and the
                                    // second-return flag in its top bit; only the low 3 bits of
                                    // byte 27 form the channel.
                                    beltarix_point_pcd.elongation = (byte)((dstBytes[offset + 26] & 0x7F));
                                    beltarix_point_pcd.is_2nd_return = (byte)(dstBytes[offset + 26] >> 7);
                                    beltarix_point_pcd.channel = (byte)((dstBytes[offset + 27] & 0x07));
                                    beltarix_point_pcd.ring_id = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, offset + 28);

                                    beltarix_point_pcd.frame_id = innocframepcd.frame_id;
                                    beltarix_point_pcd.frame_id = innocframepcd.frame_id;
                                    pcd_cpoints_pcap_elnovo_bag[innocframepoints++] = beltarix_point_pcd;
                                    offset += item_size;
                                }
                            }
                        }
                        #endregion
                        // Unlike the item types above, which are parsed for any lidar type, type 4
                        // packets are parsed only when byte 15 of the decoded packet is 0.
                        if (lidarType == 0)
                        {
                            #region IP9009 存储的方法
                            if (BeltarixItemType == 4)
                            {
                                // This type 4 layout reads 26 bytes per item (the ring id at 24)
                                // and advances a fixed 26.
                                for (int iSingleFrame = 0; iSingleFrame < Beltarix_SinglePacket_Points
                                    && offset + 26 <= dstBytes.Length
                                    && innocframepoints < pcd_cpoints_pcap_elnovo_bag.Length; iSingleFrame++)
                                {
                                    #region 包含属性值
                                    beltarix_point_pcd = new Draverix.beltarix_point_pcd();
                                    // This layout reads the coordinates with BitConverter directly
                                    // instead of the Utils helpers used above.
                                    beltarix_point_pcd.x = System.BitConverter.ToSingle(dstBytes, offset + 0);
                                    beltarix_point_pcd.y = System.BitConverter.ToSingle(dstBytes, offset + 4);
                                    beltarix_point_pcd.z = System.BitConverter.ToSingle(dstBytes, offset + 8);
                                    beltarix_point_pcd.radius = System.BitConverter.ToSingle(dstBytes, offset + 12);

                                    // Older bit packing: a 9-bit scan id, 2-bit roi at 9, 3-bit
                                    // facet at 11, and multi return at bit 14 (bit 6 of byte 19).
                                    bytestemp16 = (UInt16)((UInt16)dstBytes[offset + 18] |
                                        (((UInt16)dstBytes[offset + 18 + 1]) << 8));
                                    // Example: bytestemp16 = 0x4A03 gives scan_id 3, roi 1, facet
                                    // 1 and multi_return 1.
                                    beltarix_point_pcd.scan_id = (UInt16)((bytestemp16 >> 0) & 0x1FF);
                                    beltarix_point_pcd.roi = (byte)((bytestemp16 >> 9) & 0x3);
                                    beltarix_point_pcd.facet = (byte)((bytestemp16 >> 11) & 0x7);
                                    beltarix_point_pcd.multi_return = (byte)((dstBytes[offset + 18 + 1] >> 6) & 0x1);

                                    // Builds a little-endian 32-bit word from bytes 20 to 23. It
                                    // holds the second-return flag (bit 0), scan index (1 to 14),
                                    // reflectance (15 to 23), type (24 to 25), elongation (26 to
                                    // 29) and channel (30 to 31). Example: 0x41000003 gives
                                    // is_2nd_return 1, scan_idx 1, refl 0, type 1, elongation 0,
                                    // channel 1.
                                    bytestemp = (UInt32)((UInt32)dstBytes[offset + 20] |
                                        (((UInt32)dstBytes[offset + 20 + 1]) << 8) |
                                        (((UInt32)((UInt32)dstBytes[offset + 20 + 2] | (((UInt32)dstBytes[offset + 20 + 3]) << 8)) << 16)));

                                    beltarix_point_pcd.is_2nd_return = (byte)((bytestemp >> 0) & 0x1);
                                    beltarix_point_pcd.scan_idx = (UInt16)((bytestemp >> 1) & 0x3FFF);
                                    beltarix_point_pcd.refl = (UInt16)((bytestemp >> 15) & 0x1FF);
                                    beltarix_point_pcd.type = (byte)((bytestemp >> 24) & 0x3);
                                    beltarix_point_pcd.elongation = (byte)((bytestemp >> 26) & 0xF);
                                    beltarix_point_pcd.channel = (byte)((bytestemp >> 30) & 0x3);
                                    beltarix_point_pcd.ring_id = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, offset + 24);

                                    beltarix_point_pcd.frame_id = innocframepcd.frame_id;
                                    pcd_cpoints_pcap_elnovo_bag[innocframepoints++] = beltarix_point_pcd;
                                    // offset is still 70 when this loop starts, because the
                                    // item_size block above never runs for type 4.
                                    offset += 26;
                                    #endregion
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 清空数据集
        /// </summary>
        void ResetElnovoAttributes()
        {
            // Zeroes the whole shared point buffer, which must already be allocated; Array.Clear
            // throws on a null array.
            Array.Clear(pcd_cpoints_pcap_elnovo_bag, 0, pcd_cpoints_pcap_elnovo_bag.Length);
            // A new frame object drops the previous frame id, so the first packet read is not
            // treated as the end of an old frame.
            innocframepcd = new Draverix.beltarix_cframe_pcd();
        }

        /// <summary>
        /// 根据帧编号读取播放，对应不同的数据类型
        /// </summary>
        public void ChioseStartFrameByType()
        {
            // Tests use Contains, so the first extension found anywhere in the path wins, and
            // these three checks are case-sensitive while the csv and beltarix checks lowercase
            // the path first. If no branch matches, ReadFileOffset keeps its previous value.
            if (FilePath.Contains(".pcd"))
            {
                ReadFileOffset = GetIDPPCDStartIndex(FilePath, realFrameid, MaxFrameCount);
            }
            else if (FilePath.Contains(".pcap"))
            {
                ReadFileOffset = GetIDPPCAPStartIndex(FilePath, realFrameid, MaxFrameCount);
            }
            else if (FilePath.Contains(".bag"))
            {
                // For bag files, as for Apollo files below, the frame number is stored directly as
                // the offset with no index lookup.
                ReadFileOffset = realFrameid;
            }
            else if (FilePath.ToLower().Contains(".csv"))
            {
                ReadFileOffset = GetIDPCSVStartIndex(FilePath, realFrameid, MaxFrameCount);
            }
            else if (FilePath.ToLower().EndsWith(".beltarix_pc") || FilePath.ToLower().EndsWith(".beltarix_pc_xyz"))
            {
                ReadFileOffset = GetIDPStartIndex(FilePath, realFrameid, MaxFrameCount);
            }
            else if (JudgeFileIsApollo(FilePath))
            {
                ReadFileOffset = realFrameid;
            }
        }

        /// <summary>
        /// 读取某一数据位偏移量处的属性值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="typeData"></param>
        /// <param name="field_xyz"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        T GetAttributeValue<T>(int typeData, byte[] field_xyz, int startIndex)
        {
            // Casting to dynamic defers overload choice and the assignment to T until run time.
            // The assignment works only where an implicit conversion exists from the type read to
            // T, for example a Byte read into an int T; otherwise the runtime binder throws.
            dynamic data = field_xyz;
            dynamic index = startIndex;
            T result;
            switch (typeData)
            {
                case (int)DataTypeReadFromPc.SByte:
                case (int)DataTypeReadFromPc.Byte:
                    result = data[index];
                    break;
                case (int)DataTypeReadFromPc.Int16:
                    result = BitConverter.ToInt16(data, index);
                    break;
                case (int)DataTypeReadFromPc.Uint16:
                    result = Utils.Instance.Beltarix_BitConvertToUint16(data, index);
                    break;
                case (int)DataTypeReadFromPc.Int32:
                    result = BitConverter.ToInt32(data, index);
                    break;
                case (int)DataTypeReadFromPc.Uint32:
                    result = Utils.Instance.Beltarix_BitConvertToUint32(data, index);
                    break;
                case (int)DataTypeReadFromPc.Float32:
                    result = BitConverter.ToSingle(data, index);
                    break;
                case (int)DataTypeReadFromPc.Float64:
                    result = BitConverter.ToDouble(data, index);
                    break;
                default:
                    // Boxes an int 0, so this unboxing cast succeeds only when T is int and throws
                    // InvalidCastException for any other T.
                    return (T)(object)0;
            }

            return result;
        }

        /// <summary>
        /// 命令行执行
        /// </summary>
        private void DoByCommandLine()
        {
            // Element 0 is the program itself, so only the first user argument is considered, and
            // any further arguments are ignored.
            string[] command = System.Environment.GetCommandLineArgs();
            if (command.Length > 1)
            {
                string path = command[1];
                // The extension check is case-sensitive; a path with any other ending is ignored
                // without a message.
                if (path.EndsWith(".csv")
                    || path.EndsWith(".pcd")
                    || path.EndsWith(".pcap")
                    || path.EndsWith(".beltarix_pc")
                    || path.EndsWith(".beltarix_pc_xyz")
                    || path.EndsWith(".bag")
                )
                {
                    LocalDataController.Instance.PlayData_ByCommondLine(path);
                }
            }
        }

        /// <summary>
        /// 改变包围盒框的显示状态
        /// </summary>
        public void ChangeBoxFrameState()
        {
            // Only flips the flag; code that reads ShowBoxFrame decides what is drawn.
            ShowBoxFrame = !ShowBoxFrame;
        }

        /// <summary>
        /// 生成包围盒
        /// </summary>
        /// <param name="BBOXCount"></param>
        public void GenerateBBOX(int BBOXCount)
        {
            //清除包围盒
            BoundingBoxesManager.Instance.ClearTopic(MeshType.BBOX);

            // The list is created on first use and then reused and cleared on every call.
            if (ws_script.Instance.lm_BBOX == null)
            {
                ws_script.Instance.lm_BBOX = new List<MovingObject>();
            }
            //清除实时包围盒保存的数据
            ws_script.Instance.lm_BBOX.Clear();

            // BBOXCount must not exceed the number of entries in ApolloBBOXs, since each index is
            // read directly.
            for (int ii = 0; ii < BBOXCount; ii++)
            {
                GameObject cube = BoundingBoxesManager.Instance.GetTypeMesh(MeshType.BBOX, ApolloBBOXs[ii].boxtype);
                // Position swaps x and y, while scale keeps x, y, z in order and rotation negates
                // only x.
                cube.transform.position = new Vector3(ApolloBBOXs[ii].position.y, ApolloBBOXs[ii].position.x, ApolloBBOXs[ii].position.z);
                cube.transform.localScale = new Vector3(ApolloBBOXs[ii].size.x, ApolloBBOXs[ii].size.y, ApolloBBOXs[ii].size.z);
                cube.transform.localRotation = new Quaternion(-ApolloBBOXs[ii].rotation.x, ApolloBBOXs[ii].rotation.y, ApolloBBOXs[ii].rotation.z, ApolloBBOXs[ii].rotation.w);

                // A default Color is all zeros, so a box type with no case below gets black, with
                // alpha then set from the slider.
                Color color = new Color();
                switch (ApolloBBOXs[ii].boxtype)
                {
                    case (int)SmapleBoxType.Default:
                        color = ColorManager.Instance.ColorType0.color;
                        break;
                    case (int)SmapleBoxType.Car:
                        color = ColorManager.Instance.ColorType1.color;
                        break;
                    case (int)SmapleBoxType.Truck:
                        float maxBoxLength = Mathf.Max(new float[] { ApolloBBOXs[ii].size.x, ApolloBBOXs[ii].size.y, ApolloBBOXs[ii].size.z });
                        float minCarLength = ColorManager.Instance.MinCarLengthLimit.value;
                        // Example: MaxCarLengthLimit.maxValue 20 and value 12 give a distance of
                        // 20 − 12 + 1 = 9, which is passed to the gradient with the box's longest
                        // side.
                        float distance = ColorManager.Instance.MaxCarLengthLimit.maxValue - ColorManager.Instance.MaxCarLengthLimit.value + 1f;
                        color = ws_script.Instance.GetGradientByCarLength(maxBoxLength, minCarLength, distance); // 用最大边来区分小车、大车
                        break;
                    case (int)SmapleBoxType.ConstructionSite:
                        color = ColorManager.Instance.ColorType3.color;
                        break;
                    case (int)SmapleBoxType.Pedestrian:
                        color = ColorManager.Instance.ColorType4.color;
                        break;
                    case (int)SmapleBoxType.Cyclists:
                        color = ColorManager.Instance.ColorType5.color;
                        break;
                    case (int)SmapleBoxType.Bicycle:
                        color = ColorManager.Instance.ColorType6.color;
                        break;
                    case (int)SmapleBoxType.MotorBike:
                        color = ColorManager.Instance.ColorType7.color;
                        break;
                    case (int)SmapleBoxType.Tricycle:
                        color = ColorManager.Instance.ColorType8.color;
                        break;
                    case (int)SmapleBoxType.TrafficHelper:
                        color = ColorManager.Instance.ColorType9.color;
                        break;
                    case (int)SmapleBoxType.RoadBlock:
                        color = ColorManager.Instance.ColorType10.color;
                        break;
                }
                // The slider value is divided by 100, so 50 gives an alpha of 0.5; the same alpha
                // is sent to the _AlphaScale shader property.
                color.a = ColorManager.Instance.BBoxTransparentSlider.value / 100;
                cube.GetComponent<Renderer>().material.SetColor("_Color", color);
                cube.GetComponent<Renderer>().material.SetFloat("_AlphaScale", color.a);
                cube.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_Color", color);
                // The wireframe child's emission is the box color scaled by BBoxWireframeHDR,
                // which can push it above 1 for glow.
                cube.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_EmissionColor", color * Global.Instance.BBoxWireframeHDR);

                BoundingBoxesManager.Instance.AddTopicMesh(MeshType.BBOX, cube);

                //实时包围盒跟踪用
                if (ApolloBBOXs[ii].boxtype == (int)SmapleBoxType.Truck)
                {
                    MovingObject mo = new MovingObject(cube.transform.position, ApolloBBOXs[ii].boxid, ApolloBBOXs[ii].boxtype); ;
                    ws_script.Instance.lm_BBOX.Add(mo);
                }

                if (PanelState.Instance.IsPanelOpened(PanelState.AnalysisEnum.DataMonitor))
                    DataMonitor.Instance.AI_FrameProcessedCount++;// 包围盒数据帧数加1 ps：一般是1帧接收到所有box的数据
            }

            //对局部相机设置跟踪对象
            GlobalRef.Instance.CameraRViz.setMovingObjs(ws_script.Instance.lm_BBOX);
        }
    }
}
