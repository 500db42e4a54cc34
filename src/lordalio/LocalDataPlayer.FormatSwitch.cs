/*
 * Turns recorded point-cloud files into a stream of beltarix_cframe_pcd frames for playback.
 * SwitchFrameType picks a reader from the file extension, or tests unknown extensions with
 * JudgeFileIsApollo, and passes on whatever that reader yields. For beltarix_pc files it reads
 * only the header, then chooses between Set_Spherical_CoordinateValue, PlayBeltarix_PC and
 * PlayCo_Beltarix_PC. The packet readers share class state: they fill the innocframepcd field and
 * gather the current frame's points in pcd_cpoints_pcap_elnovo_bag, indexed by a running
 * item_number. When the frame id changes, they copy those points out. FilePath, ReadFileOffset,
 * StepByStepFrame, IsPrevious and preFrameID decide where reading starts and which frames are
 * handed on, and FitPointCount caps each packet's point count before anything is written into the
 * shared buffer.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Draverix;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using System.Net.Sockets;
using System.Linq.Expressions;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// Picks a reader from the file extension and yields decoded frames. A final null is
        /// yielded when reading ends. For beltarix_pc files only the header is read inside the switch.
        /// The actual playback runs after the switch, once the file stream is closed.
        /// </summary>
        public IEnumerable SwitchFrameType()
        {
            // Only the text after the last '.' picks the reader, so "scan.01.pcap" gives "pcap". A
            // path with no '.' is compared whole and so falls to the default branch.
            string[] str = FilePath.Split('.');
            // frame_id is set to zero before any reader starts, so each call begins from the same
            // count.
            frame_id = 0;
            bool elnoVoHeaderRead = false;
            // The extension is lowercased first, so "PCD" and "pcd" take the same case.
            switch (str[str.Length - 1].ToLower())
            {
                case "pcd":
                    foreach (var item in LoadCframePCD(FilePath, ReadFileOffset))
                    {//初始化
                        yield return item;
                    }
                    break;
                case "csv":
                    // Unlike the PCD and bag readers, the CSV reader gets only the path and no
                    // ReadFileOffset.
                    foreach (var item in Getcframe_CSV(FilePath))
                    {//初始化
                        yield return item;
                    }
                    break;
                case "bag":
                    foreach (var item in Getcframe_Bag(FilePath, ReadFileOffset, false))
                    {//初始化
                        yield return item;
                    }
                    break;
                case "beltarix_pc"://判断inno_pc格式
                    // Every break inside this using block leaves the switch and disposes the
                    // stream, so the stream is closed on the short-file, wrong-magic and success
                    // paths alike.
                    using (var fileStream = new System.IO.FileStream(FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        // The beltarix_pc header is 54 bytes. The magic value sits at offset 0 and the
                        // item type at byte 38.
                        byte[] headerBytes = new byte[54];
                        // A file shorter than the header leaves elnoVoHeaderRead false, so nothing
                        // is played for it.
                        if (fileStream.Read(headerBytes, 0, 54) < 54)
                            break;
                        // On a magic mismatch elnoVoHeaderRead stays false, so nothing is played.
                        if (Utils.Instance.Beltarix_BitConvertToUint16(headerBytes, 0) != 0x176A)
                            break;
                        // This is set only after both the length check and the magic check pass,
                        // and it alone decides whether the second switch below plays anything.
                        elnoVoHeaderRead = true;
                        // Item types not listed here play as Default, as after a fresh start.
                        switch (headerBytes[38])
                        {
                            case 0x05:
                            case 0x07:
                            case 0x09:
                            case 0x0B:
                            case 0x0E:
                                beltarix_pc_Type = Beltarix_pc_Type.En_beltarix_pc;
                                break;
                            case 0x0D:
                            case 0x10:
                            case 0x64:
                            case 0x65:
                                beltarix_pc_Type = Beltarix_pc_Type.Co_beltarix_pc;
                                break;
                            // 0x01 is grouped with default, so it plays the same way as any
                            // unlisted item type.
                            case 0x01:
                            default:
                                beltarix_pc_Type = Beltarix_pc_Type.Default;
                                break;

                        }
                    }
                    break;
                // beltarix_pc_xyz files already carry x/y/z points, so they go through
                // Set_Rectangular_CoordinateValue, which copies the points without any angle
                // conversion.
                case "beltarix_pc_xyz":
                    foreach (var item in Set_Rectangular_CoordinateValue())
                    {
                        yield return item;
                    }
                    break;

                // pcap files go through Set_Spherical_CoordinateValue, which handles both decoded
                // spherical frames and raw packets.
                case "pcap":
                    foreach (var item in Set_Spherical_CoordinateValue())
                    {
                        yield return item;
                    }
                    break;
                default:

                    // Any other extension is read only if JudgeFileIsApollo accepts the file.
                    // Otherwise the switch yields nothing and the caller receives just the final
                    // null.
                    if (JudgeFileIsApollo(FilePath))
                    {
                        // GetFileMsg_Apollo is called once, before OpenApolloFileAndRead is
                        // enumerated.
                        GetFileMsg_Apollo(FilePath);
                        foreach (var item in OpenApolloFileAndRead())
                        {
                            yield return item;
                        }
                    }
                    break;

            }
            //beltarix_pc点云格式的帧数据顺序读取
            if (elnoVoHeaderRead)
            switch (beltarix_pc_Type)
            {
                // The Default type uses the same packet path as pcap. Because the path ends in
                // .beltarix_pc, that method skips its step and gap checks.
                case Beltarix_pc_Type.Default:
                    foreach (var item in Set_Spherical_CoordinateValue())
                        yield return item;
                    break;
                // PlayBeltarix_PC opens the file again by its path and treats ReadFileOffset as a
                // byte position.
                case Beltarix_pc_Type.En_beltarix_pc:
                    foreach (var item in PlayBeltarix_PC(FilePath))
                        yield return item;

                    break;
                case Beltarix_pc_Type.Co_beltarix_pc:
                    foreach (var item in PlayCo_Beltarix_PC(FilePath))
                        yield return item;
                    break;
            }
            // This null reaches the caller on every path, including an unknown or rejected file.
            // Set_Spherical_CoordinateValue can also yield null mid-stream in its backward-step
            // gap case, so null alone does not mark the end.
            yield return null;
        }

        /// <summary>
        /// 以协议中的xyz点云数据格式讲框数据读取后赋值
        /// </summary>
        /// <returns></returns>
        public IEnumerable Set_Rectangular_CoordinateValue()
        {
            // GetcframeXYZ is given the path and ReadFileOffset. Each frame it returns is copied
            // field by field into the shared innocframepcd.
            foreach (var item in GetcframeXYZ(FilePath, ReadFileOffset))
            {
                var cframe = item;
                // innocframepcd is one shared field object. Each frame overwrites its header
                // values and replaces its point array, so a consumer that keeps a yielded frame
                // sees it change on the next step.
                innocframepcd.item_number = cframe.innocframeheaer.item_number;
                innocframepcd.frame_id = (uint)cframe.innocframeheaer.idx;
                // The header start time is divided by 1,000,000, so 2,500,000 becomes 2.5. The
                // per-point times below are copied unscaled.
                innocframepcd.ts_us_start = cframe.innocframeheaer.ts_us_start / 1000000.0;
                // item_number from the header sizes the array and bounds the copy loop, so
                // cframe.points must hold at least that many entries.
                innocframepcd.pcd_cpoints = new beltarix_point_pcd[innocframepcd.item_number];
                for (int i = 0; i < innocframepcd.item_number; i++)
                {
                    innocframepcd.pcd_cpoints[i].x = cframe.points[i].x;
                    innocframepcd.pcd_cpoints[i].y = cframe.points[i].y;
                    innocframepcd.pcd_cpoints[i].z = cframe.points[i].z;
                    innocframepcd.pcd_cpoints[i].radius = cframe.points[i].radius;
                    // The narrowing casts to ushort and byte drop any source bits above those
                    // widths.
                    innocframepcd.pcd_cpoints[i].refl = (ushort)cframe.points[i].refl;
                    innocframepcd.pcd_cpoints[i].intensity = (ushort)cframe.points[i].intensity;
                    innocframepcd.pcd_cpoints[i].channel = cframe.points[i].channel;
                    innocframepcd.pcd_cpoints[i].roi = cframe.points[i].in_roi;
                    innocframepcd.pcd_cpoints[i].facet = cframe.points[i].facet;
                    innocframepcd.pcd_cpoints[i].is_2nd_return = cframe.points[i].is_2nd_return;
                    innocframepcd.pcd_cpoints[i].multi_return = cframe.points[i].multi_return;
                    // Confidence is taken from the frame header, so every point in the frame gets
                    // the same value. The spherical path below takes it per point instead.
                    innocframepcd.pcd_cpoints[i].confid_level = cframe.innocframeheaer.conf_level;
                    innocframepcd.pcd_cpoints[i].flag = (byte)cframe.points[i].flags;
                    innocframepcd.pcd_cpoints[i].elongation = cframe.points[i].elongation;
                    innocframepcd.pcd_cpoints[i].ts_us_start = cframe.points[i].ts_100us;
                    innocframepcd.pcd_cpoints[i].scan_id = (ushort)cframe.points[i].scan_id;
                    innocframepcd.pcd_cpoints[i].scan_idx = (ushort)cframe.points[i].scan_idx;
                    innocframepcd.pcd_cpoints[i].frame_id = (uint)cframe.innocframeheaer.idx;
                    innocframepcd.pcd_cpoints[i].ts_us_start = cframe.points[i].ts_us_start;

                }
                yield return innocframepcd;
            }
        }

        /// <summary>
        /// 以协议中的球坐标系的点云数据格式将框数据读取后赋值
        /// </summary>
        /// <returns></returns>
        public IEnumerable Set_Spherical_CoordinateValue()
        {
            // One 65535-byte buffer receives every converted packet. It is reused for each packet,
            // and its length is the bufferLength passed to FitPointCount.
            byte[] dstBytes = new byte[65535];
            byte BeltarixItemType = 0x00;
            UInt32 newFrameID = 0;
            // item_number counts the points stored in pcd_cpoints_pcap_elnovo_bag for the frame
            // being gathered. It goes back to 0 after every flush.
            UInt32 item_number = 0;
            // A fresh object has frame_id 0, which the packet branch reads as "no frame started
            // yet".
            innocframepcd = new beltarix_cframe_pcd();
            // For files ending in .beltarix_pc, every step and gap check below is skipped and each
            // finished frame is yielded as it is.
            bool fileIsElnoVo = FilePath.EndsWith(".beltarix_pc");
            // The frame before the first one wanted, so the gap notice starts from there.
            preFrameID = (uint)Math.Max(ReadFileOffset - 1, 0);
            // This flag limits the generic-angle-table notice to one showing per enumeration,
            // whichever of item types 13 and 16 appears first.
            bool GenericHVTableTip = true;
            // The source yields either a decoded beltarix_cframe or a raw packet as byte[]. The
            // two branches below handle each kind.
            foreach (var item in Pcap_GetBytesFromReadFiles(FilePath, ReadFileOffset))
            {
                if (item is beltarix_cframe)
                {
                    var cframe = (beltarix_cframe)item;
                    innocframepcd.item_number = cframe.innocframeheaer.item_number;
                    innocframepcd.frame_id = (uint)cframe.innocframeheaer.idx;
                    innocframepcd.ts_us_start = cframe.innocframeheaer.ts_us_start / 1000000.0;
                    innocframepcd.pcd_cpoints = new beltarix_point_pcd[innocframepcd.item_number];

                    for (int i = 0; i < innocframepcd.item_number; i++)
                    {
                        // Radius is stored in hundredths, so 1234 becomes 12.34f.
                        UInt32 cradius = cframe.cpoints[i].radius;
                        var cvangle = cframe.cpoints[i].h_angle;
                        // The names cross: changle holds v_angle and cvangle holds h_angle.
                        var changle = cframe.cpoints[i].v_angle;
                        float radius = cradius / 100.0f;

                        // x depends only on the vertical angle, and the horizontal angle splits
                        // the remaining length between y and z. With both angles 0 and radius
                        // 12.34, x = 0, y = 0 and z = 12.34.
                        float x_start = radius * (float)Math.Sin(changle * 0.000383495197);

                        float cos = radius * (float)Math.Cos(changle * 0.000383495197);
                        float y_start = cos * (float)Math.Sin(cvangle * 0.000383495197);
                        float z_start = cos * (float)Math.Cos(cvangle * 0.000383495197);

                        innocframepcd.pcd_cpoints[i].refl = cframe.cpoints[i].refl;
                        innocframepcd.pcd_cpoints[i].intensity = cframe.cpoints[i].intensity;
                        // The channel joins the two low flag bits with isLastFourChannel counted
                        // as +4, so flags ending in binary 10 with isLastFourChannel 1 give
                        // channel 6. It is stored before the lookup below because the table is
                        // indexed by it.
                        innocframepcd.pcd_cpoints[i].channel = (byte)((cframe.cpoints[i].flags & 3) + cframe.cpoints[i].isLastFourChannel * 4);

                        // The masks wrap the angle buckets so the first index stays in 0–15 and
                        // the second in 0–63. For example, changle 1024 gives (2 + 6) & 15 = 8,
                        // and cvangle 2048 gives (4 + 22) & 63 = 26. The channel index is not
                        // masked.
                        int dx_nm = Draverix.Utils.nps_adjustment_[(changle / 512 + 6) & 15, (cvangle / 512 + 22) & 63, innocframepcd.pcd_cpoints[i].channel, 0];
                        int dz_nm = Draverix.Utils.nps_adjustment_[(changle / 512 + 6) & 15, (cvangle / 512 + 22) & 63, innocframepcd.pcd_cpoints[i].channel, 1];

                        // The (int) cast truncates toward zero, so adjustments below 400 in size
                        // add nothing. For example, dx_nm 1000 gives 2.5, which becomes 2.
                        int x_offset = (int)(dx_nm * 0.0025);
                        int z_offset = (int)(dz_nm * 0.0025);

                        innocframepcd.pcd_cpoints[i].x = x_start + x_offset; // nps adjust add here
                        innocframepcd.pcd_cpoints[i].y = y_start;
                        innocframepcd.pcd_cpoints[i].z = z_start + z_offset; // nps adjust add here

                        innocframepcd.pcd_cpoints[i].roi = cframe.cpoints[i].in_roi;
                        innocframepcd.pcd_cpoints[i].facet = cframe.cpoints[i].facet;
                        innocframepcd.pcd_cpoints[i].is_2nd_return = cframe.cpoints[i].is_2nd_return;
                        innocframepcd.pcd_cpoints[i].multi_return = cframe.cpoints[i].multi_return;
                        innocframepcd.pcd_cpoints[i].confid_level = cframe.cpoints[i].confid_level;
                        innocframepcd.pcd_cpoints[i].flag = cframe.cpoints[i].flags;
                        innocframepcd.pcd_cpoints[i].elongation = cframe.cpoints[i].elongation;
                        innocframepcd.pcd_cpoints[i].ts_us_start = cframe.cpoints[i].ts_100us;
                        innocframepcd.pcd_cpoints[i].scan_id = cframe.cpoints[i].scan_id;
                        innocframepcd.pcd_cpoints[i].scan_idx = cframe.cpoints[i].scan_idx;
                        innocframepcd.pcd_cpoints[i].frame_id = (uint)cframe.innocframeheaer.idx;
                        innocframepcd.pcd_cpoints[i].ts_us_start = cframe.cpoints[i].ts_us_start;
                    }
                    // beltarix_pc files are yielded without the gap and step checks.
                    if (fileIsElnoVo)
                    {
                        yield return innocframepcd;
                    }
                    else if (StepByStepFrame && IsPrevious)
                    {
                        // Backward step: only the frame equal to ReadFileOffset is yielded.
                        // Earlier frames are passed over, and reading goes on until that frame or
                        // a later one appears.
                        if (innocframepcd.frame_id == ReadFileOffset)
                        {
                            preFrameID = innocframepcd.frame_id;
                            yield return innocframepcd;
                        }
                        else if (innocframepcd.frame_id > ReadFileOffset)
                        {
                            UnityEngine.Debug.Log($"文件有丢帧。。。上一帧中出现:{innocframepcd.frame_id}");

                            // Each notice passes a Chinese title and text, then the same title and
                            // text in English, then a flag.
                            Global.Instance.Notifications("警告",
                                                          "该文件在第" + innocframepcd.frame_id + "帧处存在数据缺失",
                                                          "Attention",
                                                          "This file has missing data at frame " + innocframepcd.frame_id, true);
                            // A later frame means the wanted one is missing. ReadFileOffset moves
                            // to the frame that was found, and null is yielded in place of a
                            // frame, so the caller gets no points for this step.
                            ReadFileOffset = innocframepcd.frame_id;
                            yield return null;
                        }
                    }
                    else if (StepByStepFrame)
                    {
                        // Forward step: after one frame is yielded, the break ends the whole
                        // enumeration on the next MoveNext. With ReadFileOffset 5 and frames 3, 4
                        // and 5 arriving, 3 and 4 are skipped and 5 is returned.
                        if (innocframepcd.frame_id == ReadFileOffset)
                        {
                            preFrameID = innocframepcd.frame_id;
                            ReadFileOffset = innocframepcd.frame_id;
                            yield return innocframepcd;
                            break;
                        }
                        else if (innocframepcd.frame_id > ReadFileOffset + 1)
                        {
                            // A frame more than one past ReadFileOffset is yielded with a gap
                            // notice. With offset 5, frame 8 is returned together with a notice.
                            UnityEngine.Debug.Log($"文件有丢帧。。。下一帧中出现:{innocframepcd.frame_id}");
                            Global.Instance.Notifications("警告",
                                                          "该文件在第" + innocframepcd.frame_id + "帧处存在数据缺失",
                                                          "Attention",
                                                          "This file has missing data at frame " + innocframepcd.frame_id, true);
                            preFrameID = innocframepcd.frame_id;
                            yield return innocframepcd;
                            break;
                        }
                    }
                    else
                    {
                        // Continuous play: a frame more than one past preFrameID raises a notice
                        // unless IsDraging is set, and the frame is yielded either way. With
                        // ReadFileOffset 10, preFrameID starts at 9, so a first frame of 10 passes
                        // silently while 12 raises a notice.
                        if (innocframepcd.frame_id > preFrameID + 1 && !IsDraging)
                        {
                            Global.Instance.Notifications("警告",
                                                         "该文件在第" + innocframepcd.frame_id + "帧处存在数据缺失",
                                                         "Attention",
                                                         "This file has missing data at frame " + innocframepcd.frame_id, true);
                        }
                        preFrameID = innocframepcd.frame_id;
                        yield return innocframepcd;
                    }
                }
                else
                {
                    // Raw packet path: one frame's points can span several packets. They are
                    // gathered in pcd_cpoints_pcap_elnovo_bag until the frame id changes.
                    var srcBytes = (byte[])item;
                    // A 70-byte packet with 0x0A at byte 2 closes the frame gathered so far. Its
                    // points are copied out and yielded without the step checks, and gathering
                    // restarts. The packet itself still goes through the conversion below.
                    if (srcBytes.Length == 70 && srcBytes[2] == 0x0A)//当收到增益状态信息时
                    {
                        innocframepcd.item_number = item_number;
                        innocframepcd.pcd_cpoints = new beltarix_point_pcd[item_number];
                        // The points go into a new array, so later writes to
                        // pcd_cpoints_pcap_elnovo_bag change the shared buffer and not the yielded
                        // array.
                        Array.Copy(pcd_cpoints_pcap_elnovo_bag, innocframepcd.pcd_cpoints, item_number);
                        yield return innocframepcd;
                        // A new object is made only after yielding, so the frame just handed out
                        // is not overwritten by the next packets.
                        innocframepcd = new beltarix_cframe_pcd();
                        item_number = 0;

                    }
                    // Item types 13 and 16 that carry the magic value go through the pointcloud2
                    // conversion with a generic angle table: RW bytes for 13 and REL bytes for 16.
                    // All other packets use the plain conversion.
                    if (srcBytes[38] == 13 && Utils.Instance.Beltarix_BitConvertToUint16(srcBytes, 0) == 0x176A)
                    {
                        UDPClient.beltarix_lidar_convert_to_xyz_pointcloud2(srcBytes, dstBytes, dstBytes.Length, false, GenericHVTable_RW_Byte);
                        if (GenericHVTableTip)
                        {
                            // This sets the flag to false only after showing the notice, so the
                            // later packet of either type skips it.
                            Global.Instance.Notifications("重要提醒",
                                                          "当前正在使用RW通用角度表，点云表现不代表最终点云精度",
                                                          "Important Reminder",
                                                          "Using RW generic angle table, point cloud performance does not represent final accuracy.", true);
                            GenericHVTableTip = false;
                        }
                    }
                    else if (srcBytes[38] == 16 && Utils.Instance.Beltarix_BitConvertToUint16(srcBytes, 0) == 0x176A)
                    {
                        UDPClient.beltarix_lidar_convert_to_xyz_pointcloud2(srcBytes, dstBytes, dstBytes.Length, false, GenericHVTable_REL_Byte);
                        if (GenericHVTableTip)
                        {
                            Global.Instance.Notifications("重要提醒",
                                                          "当前正在使用RW通用角度表，点云表现不代表最终点云精度",
                                                          "Important Reminder",
                                                          "Using RW generic angle table, point cloud performance does not represent final accuracy.", true);
                            GenericHVTableTip = false;
                        }
                    }
                    else
                    {
                        UDPClient.beltarix_lidar_convert_to_xyz_pointcloud(srcBytes, dstBytes, dstBytes.Length, false);
                    }
                    // Only a converted buffer that starts with the magic value is read. Any other
                    // packet adds no points.
                    if (Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 0) == 0x176A)
                    {
                        bool IsNewEn = true;
                        BeltarixItemType = dstBytes[38];

                        // The frame id is read as 64 bits at offset 26, and the cast keeps the low
                        // 32 bits.
                        newFrameID = (uint)Utils.Instance.Beltarix_BitConvertToUint64(dstBytes, 26);
                        // frame_id 0 marks the fresh object made after a flush, so the first
                        // packet never flushes. After that, any change of id closes the gathered
                        // frame before this packet's points are stored.
                        if (newFrameID != innocframepcd.frame_id && innocframepcd.frame_id != 0)
                        {
                            innocframepcd.item_number = item_number;
                            innocframepcd.pcd_cpoints = new beltarix_point_pcd[item_number];
                            Array.Copy(pcd_cpoints_pcap_elnovo_bag, innocframepcd.pcd_cpoints, item_number);
                            // Finished frames go through the same step and gap rules as the
                            // decoded-frame branch above.
                            if (fileIsElnoVo)
                            {
                                yield return innocframepcd;
                            }
                            else if (StepByStepFrame && IsPrevious)
                            {
                                if (innocframepcd.frame_id == ReadFileOffset)
                                {
                                    preFrameID = innocframepcd.frame_id;
                                    yield return innocframepcd;
                                }
                                else if (innocframepcd.frame_id > ReadFileOffset)
                                {
                                    UnityEngine.Debug.Log($"文件有丢帧。。。上一帧中出现:{innocframepcd.frame_id}");

                                    Global.Instance.Notifications("警告",
                                                                  "该文件在第" + innocframepcd.frame_id + "帧处存在数据缺失",
                                                                  "Attention",
                                                                  "This file has missing data at frame " + innocframepcd.frame_id, true);
                                    // As above, a backward gap moves ReadFileOffset and yields
                                    // null instead of points.
                                    ReadFileOffset = innocframepcd.frame_id;
                                    yield return null;
                                }
                            }
                            else if (StepByStepFrame)//当让点云逐帧读取时，不享受在Update的回调驱动中只需要填入偏移量的便利
                            {
                                // Forward step ends the enumeration after one frame. In this
                                // branch the gap case also moves ReadFileOffset to the frame that
                                // was found.
                                if (innocframepcd.frame_id == ReadFileOffset)
                                {
                                    preFrameID = innocframepcd.frame_id;
                                    ReadFileOffset = innocframepcd.frame_id;
                                    yield return innocframepcd;
                                    break;
                                }
                                else if (innocframepcd.frame_id > ReadFileOffset + 1)
                                {
                                    UnityEngine.Debug.Log($"文件有丢帧。。。下一帧中出现:{innocframepcd.frame_id}");
                                    Global.Instance.Notifications("警告",
                                                                  "该文件在第" + innocframepcd.frame_id + "帧处存在数据缺失",
                                                                  "Attention",
                                                                  "This file has missing data at frame " + innocframepcd.frame_id, true);
                                    ReadFileOffset = innocframepcd.frame_id;
                                    preFrameID = innocframepcd.frame_id;
                                    yield return innocframepcd;
                                    break;
                                }
                            }
                            else
                            {
                                if (innocframepcd.frame_id > preFrameID + 1)
                                {
                                    Global.Instance.Notifications("警告",
                                                                  "该文件在第" + innocframepcd.frame_id + "帧处存在数据缺失",
                                                                  "Attention",
                                                                  "This file has missing data at frame " + innocframepcd.frame_id, true);
                                }
                                preFrameID = innocframepcd.frame_id;
                                yield return innocframepcd;
                            }
                            // Only paths that keep reading reach this reset. The forward-step
                            // branches end with a break first.
                            innocframepcd = new beltarix_cframe_pcd();
                            item_number = 0;
                        }
                        // The new id is set before parsing so that every point stored below is
                        // tagged with it.
                        innocframepcd.frame_id = newFrameID;
                        
                        // The point count is 24 bits, little-endian across bytes 39–41. For
                        // example, bytes 0x10, 0x02 and 0x00 give 0x000210 = 528.
                        UInt32 pointFormat = (uint)dstBytes[41] << 16 | (uint)dstBytes[40] << 8 | dstBytes[39];
                        // item_size is the distance between points. FitPointCount uses it as the
                        // stride with 40 bytes per point, which is the span the first loop reads
                        // (offsets 0 to 39).
                        int item_size = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 42);
                        // The clamp must happen before the loops below, because they write
                        // pcd_cpoints_pcap_elnovo_bag[item_number] and read dstBytes without their
                        // own bounds checks.
                        pointFormat = FitPointCount(pointFormat, item_number, 70, item_size, 40, dstBytes.Length);
                        // System.BitConverter reads this double in the machine's byte order.
                        innocframepcd.ts_us_start = System.BitConverter.ToDouble(dstBytes, 16);

                        // size adds each packet's 16-bit length from offset 10, so it sums over
                        // every packet gathered for the frame. It starts again at zero with each
                        // new object.
                        innocframepcd.size += Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 10);

                        // Point data starts right after the 70-byte packet header.
                        int itembase = 70;
                        
                        beltarix_point_pcd ipp;
                        // Only these five item types are parsed into points. Packets of any other
                        // type still update the frame id, start time and size.
                        if (BeltarixItemType == 6
                            || BeltarixItemType == 8
                            || BeltarixItemType == 10
                            || BeltarixItemType == 12
                            || BeltarixItemType == 15)
                        {
                            if (IsNewEn)
                            {
                                // Unpacked layout, 40 bytes read per point: floats at 0, 4, 8 and
                                // 12, a 16-bit scan_id at 18, scan_idx at 20, refl at 30 and
                                // intensity at 32. Single bytes for facet, channel, roi, second
                                // return and multi return follow at 34, 35, 37, 38 and 39.
                                for (int i = 0; i < pointFormat; i++)
                                {
                                    ipp = new beltarix_point_pcd();
                                    ipp.x = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, itembase + 0);
                                    ipp.y = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, itembase + 4);
                                    ipp.z = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, itembase + 8);
                                    ipp.radius = System.BitConverter.ToSingle(dstBytes, itembase + 12);

                                    ipp.scan_id = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 18);
                                    ipp.scan_idx = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 20);
                                    ipp.refl = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 30);
                                    ipp.intensity = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 32);

                                    ipp.facet = dstBytes[itembase + 34];
                                    ipp.channel = dstBytes[itembase + 35];
                                    ipp.roi = dstBytes[itembase + 37];
                                    ipp.is_2nd_return = dstBytes[itembase + 38];
                                    ipp.multi_return = dstBytes[itembase + 39];

                                    ipp.frame_id = innocframepcd.frame_id;

                                    // item_number keeps growing across the packets of one frame,
                                    // which is why FitPointCount receives it as storedCount.
                                    pcd_cpoints_pcap_elnovo_bag[item_number] = ipp;
                                    item_number++;
                                    itembase += item_size;
                                }
                            }
                            else
                            {
                                // Packed layout: bytes 18–19 hold scan_id in bits 0–9, roi in bits
                                // 10–11, facet in bits 12–14 and multi_return in bit 15, which is
                                // bit 7 of byte 19.
                                for (int i = 0; i < pointFormat; i++)
                                {
                                    ipp = new beltarix_point_pcd();
                                    ipp.x = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, itembase + 0);
                                    ipp.y = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, itembase + 4);
                                    ipp.z = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, itembase + 8);
                                    ipp.radius = System.BitConverter.ToSingle(dstBytes, itembase + 12);
                                    byte temp8 = dstBytes[itembase + 18];
                                    byte temp9 = dstBytes[itembase + 19];
                                    ushort temp16 = (ushort)(temp8 | temp9 << 8);
                                    ipp.scan_id = (ushort)(temp16 & 0x3FF);
                                    ipp.roi = (byte)((temp16 >> 10) & 0x03);
                                    ipp.facet = (byte)((temp16 >> 12) & 0x07);
                                    ipp.multi_return = (byte)((temp9 >> 7) & 0x01);

                                    // Bytes 20–21 hold scan_idx in the low 14 bits and type in the
                                    // top 2 bits. The ushort cast keeps only those 16 bits.
                                    byte temp10 = dstBytes[itembase + 20];
                                    byte temp11 = dstBytes[itembase + 21];
                                    uint temp32 = (ushort)(temp10 | temp11 << 8);
                                    ipp.scan_idx = (ushort)(temp32 & 0x03FFF);
                                    ipp.type = (byte)((temp32 >> 14) & 0x03);
                                    ipp.refl = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 22);
                                    ipp.intensity = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 24);
                                    // Byte 26 carries elongation in its low 7 bits and the
                                    // second-return flag in bit 7. Byte 27 gives the channel in
                                    // its low 3 bits.
                                    ipp.elongation = (byte)(dstBytes[itembase + 26] & 0x7F);
                                    ipp.is_2nd_return = (byte)((dstBytes[itembase + 26] >> 7) & 0x01);
                                    ipp.channel = (byte)(dstBytes[itembase + 27] & 7);
                                    ipp.ring_id = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 28);

                                    ipp.frame_id = innocframepcd.frame_id;
                                    pcd_cpoints_pcap_elnovo_bag[item_number] = ipp;
                                    item_number++;
                                    itembase += item_size;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 播放Inno_pc文件
        /// </summary>
        /// <param name="beltarix_pcPath"></param>
        /// <returns></returns>
        public IEnumerable<beltarix_cframe_pcd> PlayBeltarix_PC(string beltarix_pcPath)
        {
            //初始化头行属性
            ResetElnovoAttributes();


            // The file is opened again by path, separately from the stream SwitchFrameType used to
            // read the header.
            using (var fs = new System.IO.FileStream(beltarix_pcPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                int itembase = 70;
                byte[] headerBytes = new byte[70]; //帧以上的协议备用内存
                bool canread = true;

                byte[] srcBytes = new byte[0];
                byte[] dstBytes = new byte[65535];
                // The current frame's points are gathered in pcd_cpoints_pcap_elnovo_bag.
                // item_number counts them and goes back to 0 after every flush.
                UInt32 item_number = 0;
                byte lidarType = 0;
                UInt32 newFrameID = 0;
                // Here ReadFileOffset is a byte position in the file, not a frame number as in
                // Set_Spherical_CoordinateValue.
                fs.Seek(ReadFileOffset, System.IO.SeekOrigin.Begin);
                while (canread)//自动逐帧读取点云
                {
                    //如果文件读完则退出
                    long recordLength = fs.Read(headerBytes, 0, 70) < 70 ? 0 : Utils.Instance.Beltarix_BitConvertToUint32(headerBytes, 10);
                    // A short header read gives length 0, which fails the first test. The second
                    // test accepts a record only if it fits between its own start and the end of
                    // the file; the header has already been read, so the limit is the remaining
                    // bytes plus 70. With file length 1000 and a record starting at 500, the
                    // largest accepted length is 500.
                    if (recordLength < 70 || recordLength > fs.Length - fs.Position + 70)
                    {
                        canread = false;
                        // At the end, the frame still being gathered is yielded once, even if it
                        // holds no points, and reading stops.
                        innocframepcd.item_number = item_number;
                        innocframepcd.pcd_cpoints = new beltarix_point_pcd[item_number];
                        Array.Copy(pcd_cpoints_pcap_elnovo_bag, innocframepcd.pcd_cpoints, item_number);
                        yield return innocframepcd;
                        break;
                    }

                    // A new array sized to the record is made for each record.
                    srcBytes = new byte[recordLength];
                    // This steps back over the header so the whole record, header included, is
                    // read into srcBytes.
                    fs.Seek(fs.Position - 70, System.IO.SeekOrigin.Begin);
                    fs.Read(srcBytes, 0, srcBytes.Length);

                    UDPClient.beltarix_lidar_convert_to_xyz_pointcloud(srcBytes, dstBytes, dstBytes.Length, false);
                    if (Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 0) == 0x176A)
                    {
                        bool IsNewEn = true;
                        lidarType = dstBytes[15];//激光雷达型号
                        byte BeltarixItemType = dstBytes[38];

                        newFrameID = (uint)Utils.Instance.Beltarix_BitConvertToUint64(dstBytes, 26);
                        // The flush rule matches the packet path: frame_id 0 means nothing has
                        // been gathered yet, and a change of id yields the previous frame. No step
                        // or gap checks apply here.
                        if (newFrameID != innocframepcd.frame_id && innocframepcd.frame_id != 0)
                        {
                            innocframepcd.item_number = item_number;
                            innocframepcd.pcd_cpoints = new beltarix_point_pcd[item_number];
                            Array.Copy(pcd_cpoints_pcap_elnovo_bag, innocframepcd.pcd_cpoints, item_number);
                            yield return innocframepcd;
                            innocframepcd = new beltarix_cframe_pcd();
                            item_number = 0;
                        }
                        innocframepcd.frame_id = newFrameID;

                        //获取点的数量
                        UInt32 pointFormat = (uint)dstBytes[41] << 16 | (uint)dstBytes[40] << 8 | (uint)dstBytes[39];

                        // item_size is a class field, not a local. The value stays set after this
                        // method ends, and the first parsing block uses it as the stride.
                        item_size = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 42);
                        int pointStride = (lidarType == 0 && BeltarixItemType == 4) ? 26 : (int)item_size;
                        int pointBytes = (lidarType == 0 && BeltarixItemType == 4) ? 26 : 40;
                        // Here the stride and byte count depend on the layout. The lidarType 0 /
                        // item type 4 layout packs points 26 bytes apart and reads up to byte 25
                        // (the ring id at +24 is two bytes, so 26 bytes). The other layouts read
                        // up to byte 39, so 40 bytes.
                        pointFormat = FitPointCount(pointFormat, item_number, 70, pointStride, pointBytes, dstBytes.Length);
                        innocframepcd.ts_us_start = System.BitConverter.ToDouble(dstBytes, 16);


                        innocframepcd.size += Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, 10);

                        // itembase goes back to the start of the point data for each record.
                        itembase = 70;

                        beltarix_point_pcd ipp;
                        if (BeltarixItemType == 6
                            || BeltarixItemType == 8
                            || BeltarixItemType == 10
                            || BeltarixItemType == 12
                            || BeltarixItemType == 15)
                        {
                            if (IsNewEn)
                            {
                                for (int i = 0; i < pointFormat; i++)
                                {
                                    ipp = new beltarix_point_pcd();
                                    ipp.x = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, itembase + 0);
                                    ipp.y = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, itembase + 4);
                                    ipp.z = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, itembase + 8);
                                    ipp.radius = System.BitConverter.ToSingle(dstBytes, itembase + 12);

                                    ipp.scan_id = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 18);
                                    ipp.scan_idx = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 20);
                                    ipp.refl = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 30);
                                    ipp.intensity = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 32);

                                    ipp.facet = dstBytes[itembase + 34];
                                    ipp.channel = dstBytes[itembase + 35];
                                    ipp.roi = dstBytes[itembase + 37];
                                    ipp.is_2nd_return = dstBytes[itembase + 38];
                                    ipp.multi_return = dstBytes[itembase + 39];

                                    ipp.frame_id = innocframepcd.frame_id;

                                    pcd_cpoints_pcap_elnovo_bag[item_number] = ipp;
                                    item_number++;
                                    itembase += item_size;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < pointFormat; i++)
                                {
                                    ipp = new beltarix_point_pcd();
                                    ipp.x = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, itembase + 0);
                                    ipp.y = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, itembase + 4);
                                    ipp.z = Utils.Instance.Beltarix_BitConvertToFloat(dstBytes, itembase + 8);
                                    ipp.radius = System.BitConverter.ToSingle(dstBytes, itembase + 12);
                                    byte temp8 = dstBytes[itembase + 18];
                                    byte temp9 = dstBytes[itembase + 19];
                                    ushort temp16 = (ushort)(temp8 | temp9 << 8);
                                    ipp.scan_id = (ushort)(temp16 & 0x3FF);
                                    ipp.roi = (byte)((temp16 >> 10) & 0x03);
                                    ipp.facet = (byte)((temp16 >> 12) & 0x07);
                                    ipp.multi_return = (byte)((temp9 >> 7) & 0x01);

                                    byte temp10 = dstBytes[itembase + 20];
                                    byte temp11 = dstBytes[itembase + 21];
                                    uint temp32 = (ushort)(temp10 | temp11 << 8);
                                    ipp.scan_idx = (ushort)(temp32 & 0x03FFF);
                                    ipp.type = (byte)((temp32 >> 14) & 0x03);
                                    ipp.refl = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 22);
                                    ipp.intensity = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 24);
                                    ipp.elongation = (byte)(dstBytes[itembase + 26] & 0x7F);
                                    ipp.is_2nd_return = (byte)((dstBytes[itembase + 26] >> 7) & 0x01);
                                    ipp.channel = (byte)(dstBytes[itembase + 27] & 7);
                                    ipp.ring_id = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 28);

                                    ipp.frame_id = innocframepcd.frame_id;
                                    pcd_cpoints_pcap_elnovo_bag[item_number] = ipp;
                                    item_number++;
                                    itembase += item_size;
                                }
                            }
                        }

                        // Item type 4 is not among the five types above, so only one of the two
                        // parsing blocks runs for any record.
                        if (lidarType == 0 && BeltarixItemType == 4)
                        {
                            for (int i = 0; i < pointFormat; i++)
                            {
                                ipp = new beltarix_point_pcd();
                                ipp.x = BitConverter.ToSingle(dstBytes, itembase + 0);
                                ipp.y = BitConverter.ToSingle(dstBytes, itembase + 4);
                                ipp.z = BitConverter.ToSingle(dstBytes, itembase + 8);
                                ipp.radius = BitConverter.ToSingle(dstBytes, itembase + 12);
                                //读取这个16位的数据为scanid 与wave ring
                                byte temp8 = dstBytes[itembase + 18];
                                byte temp9 = dstBytes[itembase + 19];
                                ushort temp16 = (ushort)(temp8 | temp9 << 8);
                                // This layout uses narrower fields than the other packed layout.
                                // scan_id is 9 bits, roi is in bits 9–10, facet is in bits 11–13,
                                // and multi_return is in bit 14.
                                ipp.scan_id = (ushort)(temp16 & 0x1FF);        //[8:0]
                                ipp.roi = (byte)((temp16 >> 9) & 0x03);
                                ipp.facet = (byte)((temp16 >> 11) & 0x07);
                                ipp.multi_return = (byte)((temp9 >> 6) & 0x01);

                                byte temp10 = dstBytes[itembase + 20];
                                byte temp11 = dstBytes[itembase + 21];
                                byte temp12 = dstBytes[itembase + 22];
                                byte temp13 = dstBytes[itembase + 23];
                                // Bytes 20–23 form one little-endian word: bit 0 is the
                                // second-return flag, bits 1–14 scan_idx, bits 15–23 refl, bits
                                // 24–25 type, bits 26–29 elongation and bits 30–31 channel. A word
                                // of 3 gives is_2nd_return 1 and scan_idx 1.
                                uint temp32 = (uint)(temp10 | temp11 << 8 | temp12 << 16 | temp13 << 24);

                                ipp.is_2nd_return = (byte)(temp32 & 0x01);
                                ipp.scan_idx = (ushort)((temp32 >> 1) & 0x03FFF);
                                ipp.refl = (ushort)((temp32 >> 15) & 0x01FF);
                                ipp.type = (byte)((temp32 >> 24) & 0x03);
                                ipp.elongation = (byte)((temp32 >> 26) & 0x0F);
                                ipp.channel = (byte)((temp32 >> 30) & 0x03);
                                // ring_id ends the 26-byte point, which matches the fixed step of
                                // 26 below.
                                ipp.ring_id = Utils.Instance.Beltarix_BitConvertToUint16(dstBytes, itembase + 24);
                                ipp.frame_id = innocframepcd.frame_id;
                                pcd_cpoints_pcap_elnovo_bag[item_number] = ipp;
                                item_number++;
                                itembase += 26;
                            }
                        }
                    }
                }
                // This is reached after the end-of-file break. It ends the enumeration, and the
                // using block closes the stream.
                yield break;
            }
        }

        /// <summary>
        /// Clamps a declared point count so every read stays in bounds. The count may not exceed
        /// the free slots left in pcd_cpoints_pcap_elnovo_bag (its length minus storedCount), and
        /// the last point's pointBytes must end inside a buffer of bufferLength bytes when points
        /// start at firstOffset and are stride apart. Example: bufferLength 65535, firstOffset 70,
        /// pointBytes 40, stride 48 gives room 65425 and at most 65425/48+1 = 1364 points.
        /// </summary>
        private uint FitPointCount(uint pointCount, uint storedCount, int firstOffset, int stride, int pointBytes, int bufferLength)
        {
            // A null buffer counts as length 0, so the result is 0 and no point is written.
            long bagLength = pcd_cpoints_pcap_elnovo_bag == null ? 0 : pcd_cpoints_pcap_elnovo_bag.Length;
            // Free slots are the buffer length minus storedCount, with a floor of 0. A length of
            // 10000 with 9990 already stored allows at most 10 points.
            long count = Math.Min((long)pointCount, Math.Max(0L, bagLength - storedCount));
            // room is the last start offset at which a whole point still fits. Below zero, not
            // even one point fits.
            long room = (long)bufferLength - firstOffset - pointBytes;
            if (room < 0)
                return 0;
            // With a stride of 0 or less, only the buffer-slot cap applies.
            if (stride > 0)
                count = Math.Min(count, room / stride + 1);
            // count never exceeds pointCount, so the cast back to uint keeps its value.
            return (uint)count;
        }
    }
}
