/*
 * Reads recorded point data from disk as lazy sequences of frames. LoadCframeBag splits a file of
 * length-prefixed records into raw byte arrays. LoadCframePCD first parses a PCD header (FIELDS,
 * SIZE, TYPE, COUNT, POINTS, DATA). It then streams points line by line for ascii data or record
 * by record for binary data, and groups consecutive points that share a frame_id into one frame.
 * Both methods are iterators, so nothing is read until enumeration starts, and the file stays open
 * until enumeration ends or the enumerator is disposed. The PCD reader writes into the shared
 * pcd_cpoints_pcap_elnovo_bag array and clears it after each yield, so a frame's points are only
 * valid until the caller asks for the next frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Draverix;
using LitJson;
using PacketDotNet;
using SharpPcap;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace lordalio {
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// 读取bag包，单帧/多帧数
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public IEnumerable<byte[]> LoadCframeBag(string FilePath)
        {
            byte[] buffer;
            // The using block closes the file when the iterator finishes or when a caller leaves a
            // foreach early and disposes it.
            using (FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
            {

                // Each pass reads one record: a length field followed by that many payload bytes;
                // the loop ends only through the checks below.
                for (; ; )
                {
                    //2.读取最前面的长度字段的大小
                    int bufferSize = sizeof(int);
                    buffer = new byte[bufferSize];
                    // A short read at end of file, with fewer bytes than a full length field,
                    // stops the loop.
                    if (fs.Read(buffer, 0, bufferSize) < bufferSize)
                    {
                        yield break;
                    }
                    // C2CTC.BitConvertToint32 decodes the four bytes into the size of the payload
                    // that follows.
                    int length = C2CTC.BitConvertToint32(buffer);
                    // A corrupt or truncated tail ends the sequence quietly instead of throwing;
                    // for example, with 100 bytes left, a length of 120 or -1 stops here.
                    if (length < 0 || length > fs.Length - fs.Position)
                    {
                        yield break;
                    }
                    //3.读取长度字段后面的单帧数据
                    buffer = new byte[length];
                    fs.Read(buffer, 0, length);
                    // Each record gets its own new array, so a caller can keep earlier records
                    // after enumeration moves on.
                    yield return buffer;
                }
            }
        }
        /// <summary>
        /// 读取pcd文件，单帧数
        /// </summary>
        /// <param name="openfile"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public IEnumerable<beltarix_cframe_pcd> LoadCframePCD(string openfile, long offset)
        {
            // Resets the class field frame_id every time a new PCD enumeration starts.
            frame_id = 0;
            // One Cframepcd is reused for every frame; its item_number is both the point count and
            // the next write index into pcd_cpoints_pcap_elnovo_bag.
            beltarix_cframe_pcd Cframepcd = new beltarix_cframe_pcd();
            Cframepcd.item_number = 0;

            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                // The StreamReader buffers ahead of fs, so fs.Position does not mark the end of
                // the header; offsetPCDstart below tracks that byte position separately.
                using (StreamReader sr = new StreamReader(fs))
                {
                    // Grows by each header line's length plus its line terminator, and ends as the
                    // byte offset where binary point data begins.
                    int offsetPCDstart = 0;//前后几行没用的数据长度
                    string[] FIELDS_ARR = new string[] { };
                    string[] SIZE_ARR = new string[] { };
                    string[] TYPE_ARR = new string[] { };
                    string[] COUNT_ARR = new string[] { };
                    string COUNT_STR = "";
                    string[] CCOUNT_ARR = new string[] { };
                    string DATA_STR = "";
                    string str = "";
                    // Sum of SIZE times COUNT over all fields, which is the byte length of one
                    // binary point record.
                    int linePointNumber = 0;//下一行的数据大小
                    bool IsBinary = false;//是否为二进制

                    int frame_idIndex = 0;

                    // A raw copy of the first 10000 bytes is used only to see whether each header
                    // line ends in \r\n or \n. The seek back lets the StreamReader start at byte
                    // 0. The header must fit in those bytes and be single-byte text, because
                    // str.Length is used as a byte count.
                    byte[] bytestr = new byte[10000];
                    fs.Read(bytestr, 0, 10000);
                    fs.Seek(0, SeekOrigin.Begin);

                    // Header lines are matched by substring in the order FIELDS, SIZE, TYPE,
                    // COUNT, POINTS, DATA, so each line is handled by the first keyword it
                    // contains; the loop stops after the line starting with DATA.
                    while (!str.ToUpper().StartsWith("DATA"))
                    {
                        str = sr.ReadLine();
                        offsetPCDstart += str.Length;
                        // Example: "VERSION 0.7\r\n" has length 11, the bytes at 11 and 12 are
                        // \r\n, so the offset advances by 13 in total.
                        if (bytestr[offsetPCDstart] == '\r' && bytestr[offsetPCDstart + 1] == '\n')
                        {
                            offsetPCDstart += 2;
                        }
                        else if (bytestr[offsetPCDstart] == '\n')
                        {
                            offsetPCDstart += 1;
                        }
                        if (str.ToUpper().Contains("FIELDS"))
                        {
                            // Token 0 is the keyword itself, so field names start at index 1; the
                            // SIZE, TYPE and COUNT arrays follow the same layout.
                            FIELDS_ARR = str.Split(' ');
                            if (FIELDS_ARR.Contains("frame_id"))
                            {
                                frame_idIndex = Array.IndexOf(FIELDS_ARR, "frame_id") - 1;  //frameid 下标
                            }
                            else
                            {
                                frame_idIndex = -1;
                            }
                        }
                        else if (str.ToUpper().Contains("SIZE"))
                        {
                            SIZE_ARR = str.Trim().Split();
                        }
                        else if (str.ToUpper().Contains("TYPE"))
                        {
                            TYPE_ARR = str.Trim().Split();
                        }
                        else if (str.ToUpper().Contains("COUNT"))//计数
                        {
                            COUNT_STR = str;
                            COUNT_ARR = COUNT_STR.Trim().Split();
                        }
                        else if (str.ToUpper().Contains("POINTS"))
                        {
                            // A file that declares zero points yields no frames at all; a
                            // malformed count makes int.Parse throw.
                            if (int.Parse(str.Trim().Split(' ')[1]) == 0)
                            {
                                yield break;
                            }
                            continue;
                        }
                        else if (str.ToUpper().Contains("DATA") && !str.ToUpper().Contains("#"))
                        {
                            // Takes the second token, such as ascii or binary; a line containing
                            // '#' is not used for this.
                            DATA_STR = str.Split(' ')[1];
                        }

                    }

                    // Example: SIZE 4 4 4 2 with COUNT 1 1 1 1 gives per-field sizes 4, 4, 4, 2
                    // and a 14-byte point record.
                    int[] pcdLineByteSize = new int[TYPE_ARR.Length - 1];
                    for (int i = 1; i < SIZE_ARR.Length; i++)
                    {
                        pcdLineByteSize[i - 1] = int.Parse(SIZE_ARR[i]) * int.Parse(COUNT_ARR[i]);
                        linePointNumber += pcdLineByteSize[i - 1];
                    }
                    //以下判断各种情况
                    
                    pcdElementIndex elementType = Draverix.Utils.JudgePcdType(FIELDS_ARR, pcdLineByteSize, TYPE_ARR);
                    
                    // In multiPcd playback, IsPCDorCSV is forced false and ascii matches in any
                    // letter case; otherwise the exact lowercase token sets both flags. A token
                    // matching neither leaves IsBinary false, so the stream branch runs.
                    if (LocalDataController.Instance.currentPlayingFilesType == PlayingFilesType.multiPcd)
                    {
                        LocalDataPlayer.Instance.IsPCDorCSV = false; ;
                        if (DATA_STR.ToLower().Equals("ascii"))
                        {
                            IsBinary = true;//2、该pcd文件为ascii类型，将开启以行读取的方式
                        }
                        else if (DATA_STR.Equals("binary"))
                        {
                            IsBinary = false;//3、该pcd文件为二进制，将开启以流读取的方式
                        }
                    }
                    else
                    {
                        if (DATA_STR.Equals("ascii"))
                        {
                            IsBinary = true;//2、该pcd文件为ascii类型，将开启以行读取的方式
                            LocalDataPlayer.Instance.IsPCDorCSV = true;
                        }
                        else if (DATA_STR.Equals("binary"))
                        {
                            IsBinary = false;//3、该pcd文件为二进制，将开启以流读取的方式
                            LocalDataPlayer.Instance.IsPCDorCSV = false;
                        }
                    }
                    // Clears points left over from an earlier enumeration before the first frame
                    // is collected.
                    Array.Clear(pcd_cpoints_pcap_elnovo_bag, 0, pcd_cpoints_pcap_elnovo_bag.Length);

                    beltarix_point_pcd innopcd = new beltarix_point_pcd();
                    // currentFrameCount holds the frame_id being collected, and frameStarted
                    // records whether the first point has been seen.
                    uint currentFrameCount = 0;
                    bool frameStarted = false;
                    bool showProgress = true;
                    List<int> ints = new List<int>();

                    // Each field gets a converter registered under its name in the dictionary for
                    // its storage type, which the binary branch uses through GetValue.
                    MyBinaryPCDType myBinaryPCD = new MyBinaryPCDType();

                    List<string> head = FIELDS_ARR.ToList();
                    string[] typesize = new string[FIELDS_ARR.Length - 1];
                    for (int i = 1; i < FIELDS_ARR.Length; i++)
                    {
                        // Example: SIZE 4 with TYPE F gives the key "4F" and a float converter.
                        // typesize is indexed by zero-based field position, the same indices that
                        // elementType uses.
                        string tmpKey = SIZE_ARR[i] + TYPE_ARR[i];
                        typesize[i - 1] = tmpKey;
                        // Dictionary.Add throws ArgumentException if two fields with the same name
                        // map to the same dictionary.
                        switch (tmpKey)
                        {
                            case "1I":
                            case "1U":
                                myBinaryPCD.byte_dataDic.Add(head[i], Draverix.Utils.Instance.Beltarix_BitConvertToByte);
                                break;
                            case "2I":
                                myBinaryPCD.short_dataDic.Add(head[i], Draverix.Utils.Instance.Beltarix_BitConvertToInt16);
                                break;
                            case "2U":
                                myBinaryPCD.ushort_dataDic.Add(head[i], Draverix.Utils.Instance.Beltarix_BitConvertToUint16);
                                break;
                            case "4I":
                                myBinaryPCD.int_dataDic.Add(head[i], Draverix.Utils.Instance.Beltarix_BitConvertToint32);
                                break;
                            case "4U":
                                myBinaryPCD.uint_dataDic.Add(head[i], Draverix.Utils.Instance.Beltarix_BitConvertToUint32);
                                break;
                            case "4F":
                                myBinaryPCD.float_dataDic.Add(head[i], Draverix.Utils.Instance.Beltarix_BitConvertToFloat);
                                break;
                            case "8U":
                                myBinaryPCD.long_dataDic.Add(head[i], Draverix.Utils.Instance.Beltarix_BitConvertToUint64);
                                break;
                            case "8F":
                            case "8D":
                                myBinaryPCD.double_dataDic.Add(head[i], Draverix.Utils.Instance.Beltarix_BitConvertToDouble);
                                break;
                            // Other size/type combinations register no converter.
                            default:
                                break;
                        }
                    }

                    // A synthetic timestamp used only when the file has no timestamp column.
                    float ts_dif = 0;

                    #region 以换行的方式读取方式(ascii)
                    // The line branch reads on from the StreamReader, starting right after the
                    // DATA line.
                    if (IsBinary)
                    {
                        string curLine, line;
                        curLine = "";
                        int count = 0;

                        string[] lines = new string[FIELDS_ARR.Length - 1];
                        List<char> chars = new List<char>() { ' ' };
                        string split = null;
                        while (showProgress)
                        {
                            line = sr.ReadLine();
                            // End of file or an empty line yields the frame collected so far and
                            // ends the sequence.
                            if (string.IsNullOrEmpty(line))
                            {
                                Cframepcd.pcd_cpoints = pcd_cpoints_pcap_elnovo_bag;
                                yield return Cframepcd;
                                yield break;
                            }
                            curLine = line;
                            count++;

                            #region setsplit
                            // The separator is worked out once, from the first data line:
                            // non-numeric characters are collected until a numeric character
                            // follows them. Example: "1.5 2.0 3.1" gives " " and "1.5,2.0" gives
                            // ",". That separator is then used for every line.
                            if (split == null)
                            {
                                
                                char[] keyType = "+-0123456789.".ToCharArray();
                                for (int i = 0; i < curLine.Length; i++)
                                {
                                    if (keyType.Contains(curLine[i]))
                                    {
                                        if (split != null)
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        split += curLine[i];
                                    }
                                }

                                //先检查是否跳帧，如果有就不用读取pcd第一帧的数据。
                                if (realFrameid > 1 && offset != 0)
                                {
                                    string goalframenumbe = offset.ToString();
                                    bool isTrue = false;
                                    string curentfirstframeidstring = null;
                                    while (!isTrue)
                                    {
                                        // A substring test comes first; only lines that pass it
                                        // are split and have their frame_id parsed.
                                        isTrue = curLine.Contains(goalframenumbe);
                                        if (isTrue)
                                        {
                                            lines = curLine.Split(split);
                                            // Remembers the last frame_id text checked, so further
                                            // lines of a rejected frame are skipped without
                                            // parsing again.
                                            if (curentfirstframeidstring != lines[elementType.frame_idIndex])
                                            {
                                                curentfirstframeidstring = lines[elementType.frame_idIndex];
                                                if (Draverix.Utils.Instance.StringToUintNumber(lines[elementType.frame_idIndex]) != offset)
                                                {
                                                    isTrue = false;
                                                }
                                                else break;
                                            }
                                            else
                                            {
                                                isTrue = false;
                                            }
                                        }
                                        // On a match the loop breaks before this read, so curLine
                                        // stays the matching line and becomes the first point
                                        // parsed below.
                                        curLine = sr.ReadLine();
                                    }
                                }
                            }
                            #endregion


                            // Columns are split by the detected separator, and elementType's
                            // indices address these tokens directly.
                            lines = curLine.Split(split);
                            innopcd.frame_id = elementType.frame_idIndex == -1 ? 0 : Draverix.Utils.Instance.StringToUintNumber(lines[elementType.frame_idIndex]);
                            // Invariant culture makes '.' the decimal point under any system
                            // locale; a value that fails to parse leaves the coordinate at 0.
                            float.TryParse(lines[elementType.xIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out innopcd.x);
                            float.TryParse(lines[elementType.yIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out innopcd.y);
                            float.TryParse(lines[elementType.zIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out innopcd.z);
                            
                            // Optional columns are read only when present. An absent one keeps
                            // whatever innopcd held, because innopcd is created once before the
                            // loop.
                            if (elementType.refl_Index >= 0) { innopcd.refl = Draverix.Utils.Instance.StringToUShortNumber(lines[elementType.refl_Index]); }
                            if (elementType.intensity_Index >= 0) { innopcd.intensity = Draverix.Utils.Instance.StringToUShortNumber(lines[elementType.intensity_Index]); }
                            if (elementType.channelIndex >= 0) { innopcd.channel = Draverix.Utils.Instance.StringToByteNumber(lines[elementType.channelIndex]); }
                            if (elementType.roiIndex >= 0) { innopcd.roi = Draverix.Utils.Instance.StringToByteNumber(lines[elementType.roiIndex]); }
                            if (elementType.facetIndex >= 0) { innopcd.facet = Draverix.Utils.Instance.StringToByteNumber(lines[elementType.facetIndex]); }
                            // Only the exact text "0" gives 0, and any other text gives 1; in this
                            // branch multi_return then mirrors it.
                            if (elementType.is_2nd_returnIndex >= 0)
                            { innopcd.is_2nd_return = (lines[elementType.is_2nd_returnIndex] == "0") ? (byte)0 : (byte)1; }
                            else
                            { innopcd.is_2nd_return = 0; }
                            innopcd.multi_return = innopcd.is_2nd_return;
                            if (elementType.confid_levelIndex >= 0) { innopcd.confid_level = Draverix.Utils.Instance.StringToByteNumber(lines[elementType.confid_levelIndex]); }
                            if (elementType.flagIndex >= 0) { innopcd.flag = Draverix.Utils.Instance.StringToByteNumber(lines[elementType.flagIndex]); }
                            if (elementType.elongationIndex >= 0) { innopcd.elongation = Draverix.Utils.Instance.StringToByteNumber(lines[elementType.elongationIndex]); }
                            if (elementType.timestampIndex >= 0) { innopcd.ts_us_start = Draverix.Utils.Instance.StringToDoubleNumber(lines[elementType.timestampIndex]); }
                            if (elementType.scanlineIndex >= 0) { innopcd.scan_id = Draverix.Utils.Instance.StringToUShortNumber(lines[elementType.scanlineIndex]); }
                            if (elementType.scan_idxIndex >= 0) { innopcd.scan_idx = Draverix.Utils.Instance.StringToUShortNumber(lines[elementType.scan_idxIndex]); }

                            // The first point sets the frame id being collected.
                            if (!frameStarted)
                            {
                                Cframepcd.ts_us_start = innopcd.ts_us_start;
                                currentFrameCount = innopcd.frame_id;
                                frameStarted = true;
                            }
                            // When frame_id changes, the collected frame is yielded before the
                            // current point is stored, so this point becomes the first of the next
                            // frame. The yielded ts_us_start is this new point's timestamp.
                            if (currentFrameCount != innopcd.frame_id)
                            {
                                Cframepcd.pcd_cpoints = pcd_cpoints_pcap_elnovo_bag;
                                Cframepcd.ts_us_start = innopcd.ts_us_start;
                                yield return Cframepcd;
                                // Runs only after the caller resumes. Count and shared array are
                                // reset here, so the caller must copy the points before asking for
                                // the next frame.
                                Cframepcd.item_number = 0;
                                Array.Clear(pcd_cpoints_pcap_elnovo_bag, 0, pcd_cpoints_pcap_elnovo_bag.Length);



                                currentFrameCount = innopcd.frame_id;
                                count = 0;

                            }
                            Cframepcd.frame_id = innopcd.frame_id;
                            // Without a timestamp column, ts_dif advances 0.1 per point, giving
                            // 0.0, 0.1, 0.2 and so on; the frame carries the value of its latest
                            // point.
                            Cframepcd.ts_us_start = (elementType.timestampIndex == -1) ? ts_dif : innopcd.ts_us_start;
                            if (elementType.timestampIndex == -1)
                            {
                                ts_dif += 0.1f;
                            }
                            pcd_cpoints_pcap_elnovo_bag[Cframepcd.item_number] = innopcd;
                            Cframepcd.item_number++;
                        }
                    }
                    #endregion

                    #region 流读取方式(binary)
                    // The stream branch reads fs directly and does not use the StreamReader's
                    // buffered text.
                    if (!IsBinary)
                    {
                        byte[] pointbytes = new byte[linePointNumber];//一个点的大小
                        int itt = 0;
                        // Here offset is a byte offset past the header. Example: with 14-byte
                        // records, an offset of 140 skips 10 points; an offset that is not a
                        // multiple of the record size misaligns every field.
                        fs.Seek(offsetPCDstart + offset, SeekOrigin.Begin);

                        while (true)
                        {

                            // A partial record at the end is dropped, and the frame collected so
                            // far is yielded last.
                            if (fs.Read(pointbytes, 0, linePointNumber) < linePointNumber)
                            {
                                Cframepcd.pcd_cpoints = pcd_cpoints_pcap_elnovo_bag;
                                yield return Cframepcd;
                                yield break;
                            }
                            itt++;

                            // Each call passes the type key, the field name, the record bytes, the
                            // field's byte offset and a typed default (0f, (ushort)0, (byte)0, 0d,
                            // 0u); the default's type sets the result type.
                            innopcd.x = myBinaryPCD.GetValue(typesize[elementType.xIndex], "x", pointbytes, elementType.xOffset, 0f);
                            innopcd.y = myBinaryPCD.GetValue(typesize[elementType.yIndex], "y", pointbytes, elementType.yOffset, 0f);
                            innopcd.z = myBinaryPCD.GetValue(typesize[elementType.zIndex], "z", pointbytes, elementType.zOffset, 0f);
                            if (elementType.refl_Index >= 0) { innopcd.refl = myBinaryPCD.GetValue(typesize[elementType.refl_Index], "reflectance", pointbytes, elementType.refl_Offset, (ushort)0); }
                            if (elementType.intensity_Index >= 0) { innopcd.intensity = myBinaryPCD.GetValue(typesize[elementType.intensity_Index], "intensity", pointbytes, elementType.intensity_Offset, (ushort)0); }
                            innopcd.channel = elementType.channelIndex == -1 ? (byte)0 : myBinaryPCD.GetValue(typesize[elementType.channelIndex], "channel", pointbytes, elementType.channelOffset, (byte)0);
                            innopcd.roi = elementType.roiIndex == -1 ? (byte)0 : myBinaryPCD.GetValue(typesize[elementType.roiIndex], "roi", pointbytes, elementType.roiOffset, (byte)0);
                            innopcd.facet = elementType.facetIndex == -1 ? (byte)0 : myBinaryPCD.GetValue(typesize[elementType.facetIndex], "facet", pointbytes, elementType.facetOffset, (byte)0);
                            // These two fields are gated by their offsets rather than their
                            // indices; a negative offset gives 0.
                            innopcd.is_2nd_return = elementType.is_2nd_returnOffset < 0 ? (byte)0 : myBinaryPCD.GetValue(typesize[elementType.is_2nd_returnIndex], "is_2nd_return", pointbytes, elementType.is_2nd_returnOffset, (byte)0);
                            innopcd.multi_return = elementType.multi_returnOffset < 0 ? (byte)0 : myBinaryPCD.GetValue(typesize[elementType.multi_returnIndex], "multi_return", pointbytes, elementType.multi_returnOffset, (byte)0);
                            innopcd.ts_us_start = elementType.timestampIndex == -1 ? 0 : myBinaryPCD.GetValue(typesize[elementType.timestampIndex], "timestamp", pointbytes, elementType.timestampOffset, 0d);
                            innopcd.scan_id = elementType.scanlineIndex == -1 ? (ushort)0 : myBinaryPCD.GetValue(typesize[elementType.scanlineIndex], "scanline", pointbytes, elementType.scanlineOffset, (ushort)0);
                            if (elementType.scan_idxIndex >= 0)
                            { innopcd.scan_idx = myBinaryPCD.GetValue(typesize[elementType.scan_idxIndex], "scan_idx", pointbytes, elementType.scan_idxOffset, (ushort)0); }
                            // Without a frame_id column, frame_id keeps its initial value, so
                            // every point falls into one frame that is yielded at end of file.
                            if (elementType.frame_idIndex >= 0)
                            { innopcd.frame_id = myBinaryPCD.GetValue(typesize[elementType.frame_idIndex], "frame_id", pointbytes, elementType.frame_idOffset, 0u); }

                            if (!frameStarted)
                            {
                                currentFrameCount = innopcd.frame_id;
                                frameStarted = true;
                            }
                            if (currentFrameCount != innopcd.frame_id)
                            {
                                // In this branch ts_dif advances once per frame, before the yield,
                                // so frames without timestamps get 0.1, 0.2 and so on.
                                if (elementType.timestampIndex == -1)
                                {
                                    ts_dif += 0.1f;
                                }
                                Cframepcd.ts_us_start = (elementType.timestampIndex == -1) ? ts_dif : innopcd.ts_us_start;
                                Cframepcd.pcd_cpoints = pcd_cpoints_pcap_elnovo_bag;
                                yield return Cframepcd;
                                Cframepcd.item_number = 0;
                                Array.Clear(pcd_cpoints_pcap_elnovo_bag, 0, pcd_cpoints_pcap_elnovo_bag.Length);
                                currentFrameCount = innopcd.frame_id;
                            }
                            Cframepcd.frame_id = innopcd.frame_id;
                            // If a frame has more points than pcd_cpoints_pcap_elnovo_bag holds,
                            // the failing index is logged and the exception is rethrown to the
                            // enumerating caller.
                            try
                            {
                                pcd_cpoints_pcap_elnovo_bag[Cframepcd.item_number] = innopcd;
                                Cframepcd.item_number++;
                            }
                            catch (Exception)
                            {
                                Debug.Log("innocframepcd.item_number:" + Cframepcd.item_number);
                                throw;
                            }
                    
                        }
                    }

                    #endregion
                }
            }
            yield break;
        }
    }
}
