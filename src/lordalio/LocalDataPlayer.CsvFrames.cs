/*
 * Turns a CSV point-cloud file into a lazy sequence of frames, one frame per run of consecutive
 * rows that share a frame id. The header row goes through Utils.JudgePcdType to find which column
 * holds each point field. Rows are then skipped until one whose frame-id text equals
 * ReadFileOffset. From that row on, points are collected into a single frame object and one shared
 * point buffer. The frame is yielded each time the id changes and once more at end of file.
 * Callers must copy a frame's points before asking for the next one, because the buffer is cleared
 * and refilled.
 */
using Draverix;
using lordalio;
using SFB;
using ProtoBuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Net.Sockets;
using System.Timers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Web;
using Debug = UnityEngine.Debug;
namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// 设备类型
        /// </summary>
        public enum Beltarix_pc_Type
        {
            Default,
            En_beltarix_pc,
            Co_beltarix_pc
        }

        /// <summary>
        /// The first line must be the header. Nothing is read until enumeration starts. The reader
        /// stays open until enumeration finishes or the enumerator is disposed.
        /// </summary>
        IEnumerable<beltarix_cframe_pcd> ReadPointCloudFramesFromCSVFile(string openfile)
        {
            // One frame object serves every yield: only item_number, frame_id, ts_us_start and
            // pcd_cpoints change between frames.
            beltarix_cframe_pcd cframe = new beltarix_cframe_pcd();
            cframe.item_number = 0;
            using (StreamReader sr = new StreamReader(openfile))
            {
                int line = 0;

                string headerLine = sr.ReadLine();
                line += headerLine.Length;
                // item_number indexes this buffer directly, so no frame may hold more than
                // SysConfig.Instance.MAXPOINTS rows or storing a point throws index out of range.
                beltarix_point_pcd[] temp_pcd = new beltarix_point_pcd[SysConfig.Instance.MAXPOINTS];

                beltarix_point_pcd cpoint = new beltarix_point_pcd();
                uint pre_frame_id = 0;
                bool frameStarted = false;
                bool bReardHeader = true;
                int[] getChannelValue = new int[60];
                // The header gets an extra leading "Files," name and loses trailing whitespace
                // before the column names are mapped. An index of -1 in the result marks an absent
                // column, and the parsing below reads 0 for it.
                headerLine = ("Files," + headerLine).TrimEnd();
                pcdElementIndex index = Utils.JudgePcdType(headerLine.TrimEnd().Split(','), getChannelValue, null);
                char splitchar = ',';
                float timestamp = 0;
                bool bExistEffectivePoint = true;

                string line_str = "";
                // The start frame is matched as text, not as a number. With ReadFileOffset 7, a
                // row whose id column reads "07" does not match and is skipped.
                string tempFrameID = ReadFileOffset.ToString();
                int rowCount = 0;
                // This loop searches for the start row. It parses and stores at most one row, the
                // first match, and also ends at end of file or on the discontinuity warning.
                while (bExistEffectivePoint)
                {
                    rowCount++;
                    line_str = sr.ReadLine();
                    // Either end of file or a line holding exactly one space ends reading.
                    if ((line_str == null) || (line_str == " "))
                    {
                        bExistEffectivePoint = false;
                        break;
                    }

                    string[] strs = line_str.Split(splitchar);

                    if (tempFrameID != strs[index.frame_idIndex])
                    {
                        // This check runs only on every 50000th row. Example: ReadFileOffset 120
                        // and row 50000 carrying id 130 means the ids have passed 120 without a
                        // match. The search then stops with a warning, and the second loop goes on
                        // from the next line.
                        if ((rowCount % 50000 == 0) && (ReadFileOffset < int.Parse(strs[index.frame_idIndex])))
                        {
                            bExistEffectivePoint = false;
                            // 查看点云Frame id不连续文件，可以通过这个功能改
                            Global.Instance.Notifications("警告", "这个文件有缺帧情况", "Attention", "The point cloud frameid for this file is discontinuous", true);
                        }

                        // Non-matching rows are skipped without parsing any field but the frame
                        // id.
                        continue;
                    }
                    else
                    {
                        // The matching row is parsed below, and then the loop exits.
                        bExistEffectivePoint = false;
                    }
                    // Absent columns give 0. When x, y or z is not a valid float, Single.TryParse
                    // sets it to 0 rather than throwing.
                    cpoint.frame_id = (index.frame_idIndex == -1) ? ((uint)0) : (Utils.Instance.StringToUintNumber((strs[index.frame_idIndex])));
                    Single.TryParse(strs[index.xIndex], out cpoint.x);
                    Single.TryParse(strs[index.yIndex], out cpoint.y);
                    Single.TryParse(strs[index.zIndex], out cpoint.z);
                    cpoint.refl = (index.refl_Index == -1) ? ((ushort)0) : (Utils.Instance.StringToUShortNumber((strs[index.refl_Index])));
                    cpoint.intensity = (index.intensity_Index == -1) ? ((ushort)0) : (Utils.Instance.StringToUShortNumber((strs[index.intensity_Index])));
                    cpoint.channel = (index.channelIndex == -1) ? ((byte)0) : (Utils.Instance.StringToByteNumber((strs[index.channelIndex])));
                    cpoint.roi = (index.roiIndex == -1) ? ((byte)0) : (Utils.Instance.StringToByteNumber((strs[index.roiIndex])));
                    cpoint.facet = (index.facetIndex == -1) ? ((byte)0) : (Utils.Instance.StringToByteNumber((strs[index.facetIndex])));
                    if (index.is_2nd_returnIndex < 0)
                    {
                        cpoint.is_2nd_return = 0;
                    }
                    else
                    {
                        // Any text other than exactly "0" counts as a second return. multi_return
                        // then copies the same flag.
                        cpoint.is_2nd_return = (strs[index.is_2nd_returnIndex] == "0") ? ((byte)0) : ((byte)1);
                    }
                    cpoint.multi_return = cpoint.is_2nd_return;
                    cpoint.confid_level = (index.confid_levelIndex == -1) ? ((byte)0) : (Utils.Instance.StringToByteNumber((strs[index.confid_levelIndex])));
                    cpoint.flag = (index.flagIndex == -1) ? ((byte)0) : (Utils.Instance.StringToByteNumber((strs[index.flagIndex])));
                    cpoint.elongation = (index.elongationIndex == -1) ? ((byte)0) : (Utils.Instance.StringToByteNumber((strs[index.elongationIndex])));
                    cpoint.ts_us_start = (index.timestampIndex == -1) ? (double)(0) : (Utils.Instance.StringToDoubleNumber((strs[index.timestampIndex])));
                    cpoint.scan_id = (index.scanlineIndex == -1) ? ((ushort)0) : (Utils.Instance.StringToUShortNumber((strs[index.scanlineIndex])));
                    cpoint.scan_idx = (index.scan_idxIndex == -1) ? ((ushort)0) : (Utils.Instance.StringToUShortNumber((strs[index.scan_idxIndex])));
                    // Until a frame has started, the first point's timestamp becomes the frame
                    // start.
                    if (!frameStarted)
                    {
                        cframe.ts_us_start = cpoint.ts_us_start;
                        pre_frame_id = cpoint.frame_id;
                        frameStarted = true;
                    }

                    // A new id closes the previous frame, which is yielded before the current
                    // point is stored. frame_id is updated only after the yield, so the yielded
                    // frame still carries the previous id.
                    if (pre_frame_id != cpoint.frame_id)
                    {
                        // pcd_cpoints points at the shared buffer, not a copy. Its contents are
                        // cleared as soon as the caller resumes enumeration.
                        cframe.pcd_cpoints = temp_pcd;
                        yield return cframe;

                        cframe.item_number = 0;
                        System.Array.Clear(temp_pcd, 0, temp_pcd.Length);
                        pre_frame_id = cpoint.frame_id;
                    }

                    cframe.frame_id = cpoint.frame_id;
                    // Without a timestamp column, the frame time becomes a counter that rises 0.1
                    // per point. A first frame of three points gets 0, 0.1, 0.2 and ends at 0.2.
                    // The counter is never reset, so the next frame continues from 0.3.
                    cframe.ts_us_start = (index.timestampIndex == -1) ? (timestamp) : (cpoint.ts_us_start);
                    if (index.timestampIndex == -1)
                    {
                        timestamp += 0.1f;
                    }

                    // The point is copied into the buffer by value, so cpoint can be refilled from
                    // the next row.
                    temp_pcd[cframe.item_number] = cpoint;
                    cframe.item_number++;
                }

                // This loop reads every remaining row with the same parsing and frame grouping as
                // the search loop.
                while (bReardHeader == true)
                {
                    line_str = sr.ReadLine();
                    // At end of file the frame in progress is yielded. It can be empty when the
                    // search loop reached end of file without finding a match.
                    if ((line_str == null) || (line_str == " "))
                    {
                        Debug.Log("读取结束了！！");
                        cframe.pcd_cpoints = temp_pcd;
                        yield return cframe;

                        cframe.item_number = 0;
                        bReardHeader = false;
                        break;
                    }

                    string[] strs = line_str.Split(splitchar);
                    cpoint.frame_id = (index.frame_idIndex == -1) ? ((uint)0) : (Utils.Instance.StringToUintNumber((strs[index.frame_idIndex])));
                    Single.TryParse(strs[index.xIndex], out cpoint.x);
                    Single.TryParse(strs[index.yIndex], out cpoint.y);
                    Single.TryParse(strs[index.zIndex], out cpoint.z);
                    cpoint.refl = (index.refl_Index == -1) ? ((ushort)0) : (Utils.Instance.StringToUShortNumber((strs[index.refl_Index])));
                    cpoint.intensity = (index.intensity_Index == -1) ? ((ushort)0) : (Utils.Instance.StringToUShortNumber((strs[index.intensity_Index])));
                    cpoint.channel = (index.channelIndex == -1) ? ((byte)0) : (Utils.Instance.StringToByteNumber((strs[index.channelIndex])));
                    cpoint.roi = (index.roiIndex == -1) ? ((byte)0) : (Utils.Instance.StringToByteNumber((strs[index.roiIndex])));
                    cpoint.facet = (index.facetIndex == -1) ? ((byte)0) : (Utils.Instance.StringToByteNumber((strs[index.facetIndex])));
                    if (index.is_2nd_returnIndex < 0)
                    {
                        cpoint.is_2nd_return = 0;
                    }
                    else
                    {
                        cpoint.is_2nd_return = (strs[index.is_2nd_returnIndex] == "0") ? ((byte)0) : ((byte)1);
                    }
                    cpoint.multi_return = cpoint.is_2nd_return;
                    cpoint.confid_level = (index.confid_levelIndex == -1) ? ((byte)0) : (Utils.Instance.StringToByteNumber((strs[index.confid_levelIndex])));
                    cpoint.flag = (index.flagIndex == -1) ? ((byte)0) : (Utils.Instance.StringToByteNumber((strs[index.flagIndex])));
                    cpoint.elongation = (index.elongationIndex == -1) ? ((byte)0) : (Utils.Instance.StringToByteNumber((strs[index.elongationIndex])));
                    cpoint.ts_us_start = (index.timestampIndex == -1) ? (double)(0) : (Utils.Instance.StringToDoubleNumber((strs[index.timestampIndex])));
                    cpoint.scan_id = (index.scanlineIndex == -1) ? ((ushort)0) : (Utils.Instance.StringToUShortNumber((strs[index.scanlineIndex])));
                    cpoint.scan_idx = (index.scan_idxIndex == -1) ? ((ushort)0) : (Utils.Instance.StringToUShortNumber((strs[index.scan_idxIndex])));
                    // frameStarted is still false here only when the search loop stored no row,
                    // for example after the discontinuity warning.
                    if (!frameStarted)
                    {
                        cframe.ts_us_start = cpoint.ts_us_start;
                        pre_frame_id = cpoint.frame_id;
                        frameStarted = true;
                    }

                    if (pre_frame_id != cpoint.frame_id)
                    {
                        cframe.pcd_cpoints = temp_pcd;
                        yield return cframe;

                        cframe.item_number = 0;
                        System.Array.Clear(temp_pcd, 0, temp_pcd.Length);
                        pre_frame_id = cpoint.frame_id;
                    }

                    cframe.frame_id = cpoint.frame_id;
                    cframe.ts_us_start = (index.timestampIndex == -1) ? (timestamp) : (cpoint.ts_us_start);
                    if (index.timestampIndex == -1)
                    {
                        timestamp += 0.1f;
                    }

                    temp_pcd[cframe.item_number] = cpoint;
                    cframe.item_number++;
                }
            }
        }
    }
}
