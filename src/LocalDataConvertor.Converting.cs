/*
 * Converts a point-cloud recording into another file format inside a Unity coroutine. The reader
 * is picked from the source path's extension, and the writer from
 * LocalDataController.Instance.targetFileType. Points come from enumerating readers (the
 * Getpcdpoint_From_* and GetXyzpoint_Bytes_* methods and LocalDataPlayer's pcap and bag readers)
 * or from a PCD or CSV file parsed here. They are formatted as text or bytes and written to a
 * FileStream or StreamWriter at FileSavePath_Convertor. Progress is shared through the
 * ConvertProgressIndex, ConvertDataCount and ConvertProgressPercent fields and the ProcessingValue
 * label, and the coroutine yields every few thousand points so frames keep drawing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using SFB;
using LitJson;
using Draverix;
using System.Text;


public partial class LocalDataConvertor : MonoBehaviour
{
    /// <summary>
    /// Runs as a coroutine, so it has to be started with StartCoroutine; calling it directly only
    /// builds the enumerator. ConvertTargetPath must name the input, and
    /// LocalDataController.Instance must already hold the target type and output path. Within each
    /// source branch the target tests are separate if statements rather than else-if. Because
    /// targetFileType holds one string, at most one writer runs per source. A target that the
    /// source branch doesn't handle writes nothing and goes straight to the closing calls.
    /// </summary>
    IEnumerator Converting()
    {
        // The extension is whatever follows the last dot: "D:/scan/run.beltarix_pc" gives
        // "beltarix_pc" and "a.b.pcd" gives "pcd". A path with no dot yields the whole path. The
        // beltarix_pc, pcap and bag tests compare this text exactly, while the beltarix_pc_xyz,
        // pcd and csv tests lower-case it first, so "RUN.PCD" is taken but "RUN.PCAP" falls
        // through to the invalid-file branch.
        string sourceFileType = ConvertTargetPath.Split('.')[ConvertTargetPath.Split('.').Length - 1];
        // Nothing happens, not even the closing tips, when the file is missing or when the chosen
        // target type equals the source extension, such as csv to csv; the coroutine then simply
        // ends.
        if (File.Exists(ConvertTargetPath) && LocalDataController.Instance.targetFileType != sourceFileType)
        {
            if (sourceFileType == "beltarix_pc")
            {
                // ConvertDataCount comes from a separate counting pass over the file before any
                // output is written. The non-split headers below need the total point count up
                // front, and the beltarix_pc_xyz target divides by it for its percentage.
                ConvertDataCount = (int)GetpcdpointCount_From_beltarix_pc(ConvertTargetPath);
                MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text = "0.00 %";
                ConvertProgressIndex = 0;
                string FileSavePath = LocalDataController.Instance.FileSavePath_Convertor;
                ProgressBarActive(true);

                // Writes one PCD text file: Write_Header's text for all ConvertDataCount points
                // first, then one line per point streamed from Getpcdpoint_From_beltarix_pc, so
                // the whole point set is never held in memory.
                if (LocalDataController.Instance.targetFileType.Equals("pcd_ascii"))
                {
                    using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.Write))
                    {
                        StreamWriter write = new StreamWriter(fs);
                        string header = Write_Header(ConvertDataCount);
                        write.Write(header);
                        foreach (var item in Getpcdpoint_From_beltarix_pc(ConvertTargetPath))
                        {
                            // Each row has 17 space-separated values in a fixed order.
                            // Placeholders 0 to 2 (x, y, z) print with three decimals, so 1.23456
                            // becomes "1.235", and placeholder 12 (elongation) prints with five;
                            // the rest use default formatting. string.Format without a provider
                            // uses the current culture, which picks the decimal separator.
                            string SeqString = string.Format("{0:F3} {1:F3} {2:F3} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12:F5} {13} {14} {15} {16}\n",
                                item.x,
                                item.y,
                                item.z,
                                item.refl,
                                item.intensity,
                                item.channel,
                                item.roi,
                                item.facet,
                                item.is_2nd_return,
                                item.multi_return,
                                item.confid_level,
                                item.flag,
                                item.elongation,
                                item.ts_us_start,
                                item.scan_id,
                                item.scan_idx,
                                item.frame_id
                                );
                            write.Write(SeqString);

                            // Convert_Set_SliderValue runs before the yield test, so the test sees
                            // ConvertProgressIndex as that call leaves it. Whenever the index is a
                            // multiple of 5000 the coroutine yields WFS, giving Unity a frame to
                            // redraw the progress label before the next batch.
                            Convert_Set_SliderValue();

                            if (ConvertProgressIndex % 5000 == 0)
                            {
                                yield return WFS;
                            }
                        }
                        // Closing the writer flushes its buffered text into fs before the finish
                        // tip appears. Disposing fs at the end of the using block does not flush a
                        // StreamWriter layered on it, so rows still in the writer's buffer would
                        // otherwise never reach the file.
                        write.Close();
                        ProgressBarActive(false);
                        Debug.Log("Finised 转换结束！");

                        MonoSingleton<LocalDataConverterUIController>.Instance.Conver_End_Tip();
                        yield return null;
                    }
                }
                // Writes one binary PCD. The header text goes straight to fs as UTF-8 bytes, then
                // each point goes as the byte array Utils.Convert_PCD_to_ByteArray returns. No
                // writer sits in between, so no buffered text can land after the binary data.
                if (LocalDataController.Instance.targetFileType.Equals("pcd_binary"))
                {
                    using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.Write))
                    {
                        string header = Write_Header(ConvertDataCount);
                        byte[] headdata = Encoding.UTF8.GetBytes(header);
                        fs.Write(headdata, 0, headdata.Length);

                        foreach (var item in Getpcdpoint_From_beltarix_pc(ConvertTargetPath))
                        {
                            byte[] data = Utils.Convert_PCD_to_ByteArray(item);
                            fs.Write(data, 0, data.Length);

                            Convert_Set_SliderValue();

                            if (ConvertProgressIndex % 5000 == 0)
                            {
                                yield return WFS;
                            }
                        }
                    }
                    // The bar is hidden only after the using block has disposed fs, so the file is
                    // complete by the time the finish tip shows.
                    ProgressBarActive(false);
                    Debug.Log("Finised 转换结束！");

                    MonoSingleton<LocalDataConverterUIController>.Instance.Conver_End_Tip();
                }
                // Splits the recording into one PCD text file per frame. Rows of the current frame
                // collect in totalstr while countPerFrame counts them; a file's header can only be
                // written once its frame ends, since it needs that frame's point count. Points of
                // a frame must arrive together: with frame ids 7, 8, 7, the second run of 7
                // reopens "<base>_7.pcd" with FileMode.Create and replaces what the first run
                // wrote.
                if (LocalDataController.Instance.targetFileType.Equals("pcd_ascii_split"))
                {
                    // Replace strips every ".pcd" from the save path to form a base name, so
                    // "D:/out/run.pcd" becomes "D:/out/run" and frame 42 is written to
                    // "D:/out/run_42.pcd".
                    FileSavePath = FileSavePath.Replace(".pcd", "");
                    // nowSeq holds the frame id being collected. The value -1 marks that no file
                    // is open yet, so the first point opens its own frame's file instead of taking
                    // the frame-change path.
                    int nowSeq = -1;
                    int countPerFrame = 0;
                    StringBuilder totalstr = new StringBuilder();
                    string header = "";
                    StreamWriter write = null;
                    FileStream fs = null;
                    foreach (var item in Getpcdpoint_From_beltarix_pc(ConvertTargetPath))
                    {
                        if (nowSeq == -1)
                        {
                            nowSeq = (int)item.frame_id;
                            string strpath = string.Format("{0}_{1}.pcd", FileSavePath, item.frame_id);
                            fs = new FileStream(strpath, FileMode.Create, FileAccess.Write);
                            write = new StreamWriter(fs);
                        }
                        // While the frame id stays the same, rows only go into the buffer; nothing
                        // reaches the open file until the frame ends.
                        if (nowSeq == item.frame_id)
                        {
                            totalstr.AppendFormat("{0:F3} {1:F3} {2:F3} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12:F5} {13} {14} {15} {16}\n",
                                item.x,
                                item.y,
                                item.z,
                                item.refl,
                                item.intensity,
                                item.channel,
                                item.roi,
                                item.facet,
                                item.is_2nd_return,
                                item.multi_return,
                                item.confid_level,
                                item.flag,
                                item.elongation,
                                item.ts_us_start,
                                item.scan_id,
                                item.scan_idx,
                                item.frame_id);
                            countPerFrame++;
                        }
                        else
                        {
                            // A new frame id closes out the previous frame: its header with the
                            // final countPerFrame goes first, then the buffered rows, then the
                            // writer and its stream are closed. With ids 7, 7, 8, the third point
                            // writes the 7 file's header for 2 points and then opens
                            // "<base>_8.pcd".
                            if (write != null)
                            {
                                header = Write_Header(countPerFrame);
                                write.Write(header);
                                write.Write(totalstr);
                                write.Close();
                                fs.Close();
                            }
                            string strpath = string.Format("{0}_{1}.pcd", FileSavePath, item.frame_id);
                            fs = new FileStream(strpath, FileMode.Create, FileAccess.Write);
                            write = new StreamWriter(fs);

                            totalstr.Clear();
                            totalstr.AppendFormat("{0:F3} {1:F3} {2:F3} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12:F5} {13} {14} {15} {16}\n",
                                item.x,
                                item.y,
                                item.z,
                                item.refl,
                                item.intensity,
                                item.channel,
                                item.roi,
                                item.facet,
                                item.is_2nd_return,
                                item.multi_return,
                                item.confid_level,
                                item.flag,
                                item.elongation,
                                item.ts_us_start,
                                item.scan_id,
                                item.scan_idx,
                                item.frame_id);
                            // The current point is already in the cleared buffer, so the count
                            // restarts at 1 rather than 0, and nowSeq moves to the new frame.
                            countPerFrame = 1;
                            nowSeq = (int)item.frame_id;

                        }
                        Convert_Set_SliderValue();

                        if (ConvertProgressIndex % 5000 == 0)
                        {
                            yield return WFS;
                        }
                    }
                    // The last frame never sees a frame change, so it is flushed here after the
                    // loop. With no points at all, write stays null and no file is created.
                    if (write != null)
                    {
                        header = Write_Header(countPerFrame);
                        write.Write(header);
                        write.Write(totalstr);
                        write.Close();
                        fs.Close();
                    }
                    ProgressBarActive(false);
                    Debug.Log("Finised 转换结束！");

                    MonoSingleton<LocalDataConverterUIController>.Instance.Conver_End_Tip();

                    totalstr = null;
                    write = null;
                    fs = null;
                }
                // Same per-frame split as the text case, but each point is kept as the bytes from
                // Convert_PCD_to_ByteArray. A Pcdpc value carries the byte list, the count and the
                // open FileStream. WritePCD receives that value by ref each time a frame ends and
                // once more after the loop.
                if (LocalDataController.Instance.targetFileType.Equals("pcd_binary_split"))
                {
                    FileSavePath = FileSavePath.Replace(".pcd", "");
                    int nowSeq = -1;
                    Pcdpc pcdpc = new Pcdpc();
                    pcdpc.count = 0;
                    pcdpc.pointDataList = new List<byte[]>();
                    pcdpc.pcdfs = null;
                    foreach (var item in Getpcdpoint_From_beltarix_pc(ConvertTargetPath))
                    {
                        if (nowSeq == -1)
                        {
                            nowSeq = (int)item.frame_id;
                            string strpath = string.Format("{0}_{1}.pcd", FileSavePath, item.frame_id);
                            pcdpc.pcdfs = new FileStream(strpath, FileMode.Create, FileAccess.Write);
                        }
                        if (nowSeq == item.frame_id)
                        {
                            pcdpc.pointDataList.Add(Draverix.Utils.Convert_PCD_to_ByteArray(item));
                            pcdpc.count++;
                        }
                        else
                        {
                            // WritePCD has to be done with pointDataList and pcdfs when it
                            // returns. Right after the call, pcdfs is replaced by the next frame's
                            // stream and the same list is cleared and reused.
                            WritePCD(ref pcdpc);
                            string strpath = string.Format("{0}_{1}.pcd", FileSavePath, item.frame_id);
                            pcdpc.pcdfs = new FileStream(strpath, FileMode.Create, FileAccess.Write);
                            pcdpc.pointDataList.Clear();
                            pcdpc.pointDataList.Add(Draverix.Utils.Convert_PCD_to_ByteArray(item));
                            pcdpc.count = 1;
                            nowSeq = (int)item.frame_id;
                        }
                        Convert_Set_SliderValue();

                        if (ConvertProgressIndex % 5000 == 0)
                        {
                            yield return WFS;
                        }
                    }
                    // The last frame has no following frame id, so it is written here. With no
                    // points at all, pcdfs is still null when WritePCD receives the value.
                    WritePCD(ref pcdpc);
                    ProgressBarActive(false);
                    Debug.Log("Finised 转换结束！");

                    MonoSingleton<LocalDataConverterUIController>.Instance.Conver_End_Tip();

                    pcdpc = new Pcdpc();
                }
                // CSV output: the same 17 values as the PCD text rows, comma-separated, after the
                // text Write_Header gives for ConvertDataCount points. The writer is closed before
                // the using block disposes fs so its buffered rows reach the file.
                if (LocalDataController.Instance.targetFileType.Equals("csv"))
                {
                    using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.Write))
                    {
                        StreamWriter write = new StreamWriter(fs);
                        string header = Write_Header(ConvertDataCount);
                        write.Write(header);
                        foreach (var item in Getpcdpoint_From_beltarix_pc(ConvertTargetPath))
                        {
                            string SeqString = string.Format("{0:F3},{1:F3},{2:F3},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12:F5},{13},{14},{15},{16}\n",
                                item.x,
                                item.y,
                                item.z,
                                item.refl,
                                item.intensity,
                                item.channel,
                                item.roi,
                                item.facet,
                                item.is_2nd_return,
                                item.multi_return,
                                item.confid_level,
                                item.flag,
                                item.elongation,
                                item.ts_us_start,
                                item.scan_id,
                                item.scan_idx,
                                item.frame_id
                                );
                            write.Write(SeqString);

                            Convert_Set_SliderValue();

                            if (ConvertProgressIndex % 5000 == 0)
                            {
                                yield return WFS;
                            }
                        }
                        write.Close();
                        ProgressBarActive(false);
                        Debug.Log("Finised 转换结束！");

                        MonoSingleton<LocalDataConverterUIController>.Instance.Conver_End_Tip();
                    }
                }
                // Copies the point data as raw byte chunks from
                // GetXyzpoint_Bytes_From_beltarix_pc, with no header. readXyzPointCount is zeroed
                // before the loop and copied into ConvertProgressIndex after each chunk, so
                // progress here comes from that field rather than from Convert_Set_SliderValue.
                if (LocalDataController.Instance.targetFileType.Equals("beltarix_pc_xyz"))
                {
                    readXyzPointCount = 0;
                    using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.Write))
                    {
                        foreach (var item in GetXyzpoint_Bytes_From_beltarix_pc(ConvertTargetPath))
                        {
                            fs.Write(item, 0, item.Length);

                            ConvertProgressIndex = readXyzPointCount;
                            // The percentage is the index over ConvertDataCount times 100, so 500
                            // of 2000 shows "25.0 %". The yield test below uses a step of 500
                            // instead of 5000.
                            ConvertProgressPercent = (float)ConvertProgressIndex / (float)ConvertDataCount * 100;
                            MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text = ConvertProgressPercent.ToString("F1") + " %";

                            if (ConvertProgressIndex % 500 == 0)
                            {
                                yield return WFS;
                            }
                        }
                        fs.Close();
                    }
                    Debug.Log("Finised 转换结束！");

                    MonoSingleton<LocalDataConverterUIController>.Instance.Conver_End_Tip();
                }

                FileSavePath = null;
            }
            else if (sourceFileType.ToLower().Equals("beltarix_pc_xyz"))
            {
                // For this source the total comes from GetpcdpointCount_From_beltarix_pc_xyz and
                // the points from Getpcdpoint_From_beltarix_pc_xyz. Otherwise the writers follow
                // the beltarix_pc branch, with pcd_binary, pcd_ascii and csv targets.
                ConvertDataCount = (int)GetpcdpointCount_From_beltarix_pc_xyz(ConvertTargetPath);
                MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text = "0.00 %";
                ConvertProgressIndex = 0;
                ProgressBarActive(true);
                string FileSavePath = LocalDataController.Instance.FileSavePath_Convertor;

                if (LocalDataController.Instance.targetFileType.Equals("pcd_binary"))
                {
                    using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.Write))
                    {
                        string header = Write_Header(ConvertDataCount);
                        byte[] headdata = Encoding.UTF8.GetBytes(header);
                        fs.Write(headdata, 0, headdata.Length);
                        foreach (var item in Getpcdpoint_From_beltarix_pc_xyz(ConvertTargetPath))
                        {
                            byte[] data = Utils.Convert_PCD_to_ByteArray(item);
                            fs.Write(data, 0, data.Length);

                            Convert_Set_SliderValue();
                            if (ConvertProgressIndex % 5000 == 0)
                            {
                                yield return WFS;
                            }
                        }
                    }

                    ProgressBarActive(false);
                    Debug.Log("Finised 转换结束！");

                    MonoSingleton<LocalDataConverterUIController>.Instance.Conver_End_Tip();
                }
                // The header goes to fs as UTF-8 bytes before the StreamWriter is created on the
                // same stream, so the writer's buffered rows land after it. A StreamWriter built
                // on a stream uses UTF-8 without a byte order mark, so no extra bytes appear
                // between header and rows. Disposing the writer flushes it and closes fs too.
                if (LocalDataController.Instance.targetFileType.Equals("pcd_ascii"))
                {
                    using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.Write))
                    {
                        string header = Write_Header(ConvertDataCount);
                        byte[] headdata = Encoding.UTF8.GetBytes(header);
                        fs.Write(headdata, 0, headdata.Length);
                        using (StreamWriter write = new StreamWriter(fs))
                        {
                            foreach (var item in Getpcdpoint_From_beltarix_pc_xyz(ConvertTargetPath))
                            {
                                string SeqString = string.Format("{0:F3} {1:F3} {2:F3} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12:F5} {13} {14} {15} {16}\n",
                                    item.x,
                                    item.y,
                                    item.z,
                                    item.refl,
                                    item.intensity,
                                    item.channel,
                                    item.roi,
                                    item.facet,
                                    item.is_2nd_return,
                                    item.multi_return,
                                    item.confid_level,
                                    item.flag,
                                    item.elongation,
                                    item.ts_us_start,
                                    item.scan_id,
                                    item.scan_idx,
                                    item.frame_id
                                    );
                                write.Write(SeqString);

                                Convert_Set_SliderValue();

                                if (ConvertProgressIndex % 5000 == 0)
                                {
                                    yield return WFS;
                                }
                            }
                        }
                    }
                    // This branch doesn't hide the progress bar itself; the
                    // ProgressBarActive(false) after the source chain does.
                    Debug.Log("Finised 转换结束！");

                    MonoSingleton<LocalDataConverterUIController>.Instance.Conver_End_Tip();
                }
                if (LocalDataController.Instance.targetFileType.Equals("csv"))
                {
                    using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.Write))
                    {
                        string header = Write_Header(ConvertDataCount);
                        byte[] headdata = Encoding.UTF8.GetBytes(header);
                        fs.Write(headdata, 0, headdata.Length);

                        using (StreamWriter write = new StreamWriter(fs))
                        {
                            foreach (var item in Getpcdpoint_From_beltarix_pc_xyz(ConvertTargetPath))
                            {
                                string SeqString = string.Format("{0:F3},{1:F3},{2:F3},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12:F5},{13},{14},{15},{16}\n",
                                    item.x,
                                    item.y,
                                    item.z,
                                    item.refl,
                                    item.intensity,
                                    item.channel,
                                    item.roi,
                                    item.facet,
                                    item.is_2nd_return,
                                    item.multi_return,
                                    item.confid_level,
                                    item.flag,
                                    item.elongation,
                                    item.ts_us_start,
                                    item.scan_id,
                                    item.scan_idx,
                                    item.frame_id
                                    );
                                write.Write(SeqString);

                                Convert_Set_SliderValue();

                                if (ConvertProgressIndex % 5000 == 0)
                                {
                                    yield return WFS;
                                }
                            }
                        }
                    }
                    Debug.Log("Finised 转换结束！");

                    MonoSingleton<LocalDataConverterUIController>.Instance.Conver_End_Tip();
                }
                FileSavePath = null;
            }
            else if (sourceFileType.ToLower().Equals("pcd"))
            {
                // Converts an existing PCD between its ascii and binary data forms, or to CSV. The
                // header is parsed first to learn the field layout, the point count and the data
                // form. The rest of the file is then read either as text lines through reader or
                // as fixed-width rows straight from fs.
                using (FileStream fs = File.Open(ConvertTargetPath, FileMode.Open, FileAccess.Read))
                {
                    StreamReader reader = new StreamReader(fs);

                    int headerLineByteCount = 0;
                    string line = "";

                    string[] eles = new string[0];
                    string[] size = new string[0];
                    string[] type = new string[0];
                    string[] count = new string[0];

                    string fields = "";
                    string data = "";

                    // ConvertDataCount and framecount are both taken from the POINTS line.
                    // framecount bounds the ascii loops, while the binary loops run until a short
                    // read.
                    ConvertDataCount = 0;
                    int framecount = 0;
                    Draverix.pcdElementIndex pcdIndex = new Draverix.pcdElementIndex();

                    // The first 10000 raw bytes are kept to check which line ending follows each
                    // header line, so the whole header, DATA line included, must fit in that span.
                    byte[] headTenBytesAfterHeader = new byte[10000];
                    fs.Read(headTenBytesAfterHeader, 0, 10000);
                    // Seeking back to 0 lets reader start at the beginning; it has not read
                    // anything yet at this point.
                    fs.Seek(0, SeekOrigin.Begin);
                    List<string> headerLines = new List<string>();
                    // Header lines are read until one starts with DATA in any letter case. Every
                    // line read, the DATA line included, is kept in headerLines for the writers
                    // that copy the header.
                    while (!line.ToUpper().StartsWith("DATA"))
                    {
                        line = reader.ReadLine();
                        headerLines.Add(line);
                        // headerLineByteCount tracks the byte offset where binary data begins,
                        // since reader buffers ahead and fs.Position no longer shows where the
                        // header ended. Each line adds its length plus 2 for CR LF or 1 for LF:
                        // "VERSION .7" followed by LF moves the offset from 0 to 11. Characters
                        // are counted as bytes, so the header must be single-byte text.
                        headerLineByteCount += line.Length;
                        if (headTenBytesAfterHeader[headerLineByteCount] == 13 && headTenBytesAfterHeader[headerLineByteCount + 1] == 10)
                        {
                            headerLineByteCount += 2;
                        }
                        else if (headTenBytesAfterHeader[headerLineByteCount] == 10)
                        {
                            headerLineByteCount += 1;
                        }

                        // The keyword tests run in else-if order, and Contains matches anywhere in
                        // the line, so a line is handled by the first keyword it contains. eles
                        // keeps the space-split FIELDS line with "FIELDS" at index 0. SIZE, TYPE
                        // and COUNT likewise keep their keyword at index 0, which is why the loops
                        // below start at 1.
                        if (line.ToUpper().Contains("FIELDS"))
                        {
                            eles = line.Split(' ');
                            fields = line;
                        }
                        else if (line.ToUpper().Contains("SIZE"))
                        {
                            size = line.Trim().Split();
                        }
                        else if (line.ToUpper().Contains("TYPE"))
                        {
                            type = line.Trim().Split();
                        }
                        else if (line.ToUpper().Contains("COUNT"))
                        {
                            count = line.Trim().Split();
                        }
                        else if (line.ToUpper().Contains("POINTS"))
                        {
                            // The second token of the POINTS line is the row total. A count of 0
                            // ends the coroutine at once with yield break, before any output file,
                            // progress bar or tip.
                            ConvertDataCount = int.Parse(line.Trim().Split(' ')[1]);
                            framecount = ConvertDataCount;
                            if (framecount == 0)
                            {
                                yield break;
                            }
                        }
                        else if (line.ToUpper().Contains("DATA") && !line.ToUpper().Contains("#"))
                        {
                            // The "#" test keeps the usual first comment line, "# .PCD v.7 - Point
                            // Cloud Data file format", out of this branch, since its upper-cased
                            // text contains DATA. The second token, ascii or binary, picks the
                            // converter below.
                            data = line.Split(' ')[1];
                        }
                    }

                    // byteCountInRow holds each field's width, SIZE times COUNT, and
                    // sumBytesCountInRow holds the full row width. With SIZE 4 4 4 2 and COUNT 1 1
                    // 1 1, the widths are 4, 4, 4 and 2 and a binary row is 14 bytes. The array
                    // length comes from the TYPE line and the loop bound from the SIZE line, so
                    // both lines must list the same number of fields.
                    int[] byteCountInRow = new int[type.Length - 1];
                    int sumBytesCountInRow = 0;
                    for (int i = 1; i < size.Length; i++)
                    {
                        byteCountInRow[i - 1] = (int.Parse(size[i])) * int.Parse(count[i]);
                        sumBytesCountInRow += byteCountInRow[i - 1];
                    }
                    // Utils.JudgePcdType turns the field names, widths and types into the column
                    // positions held in pcdIndex. The binary readers below use those positions to
                    // place each value.
                    pcdIndex = Utils.JudgePcdType(eles, byteCountInRow, type);

                    // originEles pairs each field's byte size with its type letter: SIZE 4 with
                    // TYPE F gives "4F", and SIZE 2 with TYPE U gives "2U". The ascii-to-binary
                    // switch packs each token by this code.
                    string[] originEles = new string[eles.Length - 1];
                    for (int i = 1; i < eles.Length; i++)
                    {
                        string bytecountStr = size[i]+(type[i]);
                        originEles[i - 1] = bytecountStr;
                    }

                    MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text = "0.00 %";
                    ConvertProgressIndex = 0;
                    ProgressBarActive(true);
                    string FileSavePath = LocalDataController.Instance.FileSavePath_Convertor;

                    // Rewrites an ascii PCD as binary. The header is copied line by line and only
                    // its DATA line is replaced. reader already stands at the first point row, so
                    // the loop reads exactly framecount rows.
                    if (data.ToLower().Equals("ascii") && LocalDataController.Instance.targetFileType.Equals("pcd_binary"))
                    {
                        using (FileStream fsout = new FileStream(FileSavePath, FileMode.Create, FileAccess.Write))
                        {
                            // The loop stops before the last header line, which is the DATA line,
                            // and "DATA binary" takes its place. Lines are written with LF
                            // whatever ending the source used.
                            for (int i = 0; i < headerLines.Count - 1; i++)
                            {
                                byte[] headdata = Encoding.UTF8.GetBytes(headerLines[i]+"\n");
                                fsout.Write(headdata,0,headdata.Length);
                            }
                            string header = "DATA binary\n";
                            byte[] headdata1 = Encoding.UTF8.GetBytes(header);
                            fsout.Write(headdata1, 0, headdata1.Length);
                            int index = 0;
                            while (index<framecount)
                            {
                                byte[] bytesInRow = new byte[sumBytesCountInRow];
                                string[] strInRow = reader.ReadLine().Split();
                                int charSum = 0;
                                // Each token is packed at offset charSum in the width its code
                                // names. "4F" parses the token as a double and stores it as a
                                // 4-byte float, "8F" and "8D" store an 8-byte double, and the
                                // integer codes store 1, 2 or 4 bytes. For fields coded "4F 4F
                                // 2U", the tokens land at offsets 0, 4 and 8. BitConverter gives
                                // the bytes in the machine's byte order.
                                for (int i = 0; i < strInRow.Length; i++)
                                {
                                    string strle = originEles[i];
                                    switch (strle)
                                    {
                                        case "1U":
                                        case "1I":
                                            bytesInRow[charSum] = Utils.Instance.StringToByteNumber(strInRow[i]);
                                            charSum += 1;
                                            break;
                                        case "2U":
                                        case "2I":
                                            Buffer.BlockCopy(BitConverter.GetBytes(Utils.Instance.StringToShortNumber(strInRow[i])), 0, bytesInRow, charSum, 2);
                                            charSum += 2;
                                            break;
                                        case "4I":
                                        case "4U":
                                            Buffer.BlockCopy(BitConverter.GetBytes(Utils.Instance.StringToIntNumber(strInRow[i])), 0, bytesInRow, charSum, 4);
                                            charSum += 4;
                                            break;
                                        case "4F":
                                            Buffer.BlockCopy(BitConverter.GetBytes((float)Utils.Instance.StringToDoubleNumber(strInRow[i])), 0, bytesInRow, charSum, 4);
                                            charSum += 4;
                                            break;
                                        case "8F":
                                        case "8D":
                                            Buffer.BlockCopy(BitConverter.GetBytes(Utils.Instance.StringToDoubleNumber(strInRow[i])), 0, bytesInRow, charSum, 8);
                                            charSum += 8;
                                            break;
                                    }
                                }
                                // The full row width is written even if fewer tokens were packed;
                                // any bytes not filled stay zero from the new array.
                                fsout.Write(bytesInRow, 0, sumBytesCountInRow);

                                index++;
                                Convert_Set_SliderValue();

                                if (ConvertProgressIndex % 5000 == 0)
                                {
                                    yield return WFS;
                                }
                            }
                        }
                    }
                    else if (data.ToLower().Equals("ascii") && LocalDataController.Instance.targetFileType.Equals("csv"))
                    {
                        // Rewrites an ascii PCD as CSV: a column line made from the FIELDS line,
                        // then each point row with spaces turned into commas. No other header line
                        // is copied.
                        using (StreamWriter write = new StreamWriter(FileSavePath))
                        {
                            // Remove(0, 7) drops the leading "FIELDS " (six letters and a space),
                            // so "FIELDS x y z" becomes "x,y,z".
                            write.WriteLine(fields.Remove(0, 7).Replace(" ", ","));
                            int index = 0;
                            while (index < framecount)
                            {
                                // Every space becomes a comma, so a run of two spaces gives an
                                // empty column.
                                string strInRow = reader.ReadLine().Replace(" ", ",");
                                write.WriteLine(strInRow);

                                index++;
                                Convert_Set_SliderValue();

                                if (ConvertProgressIndex % 5000 == 0)
                                {
                                    yield return WFS;
                                }
                            }
                        }

                    }else if (data.ToLower().Equals("binary") && LocalDataController.Instance.targetFileType.Equals("pcd_ascii"))
                    {
                        // Rewrites a binary PCD as ascii. The header is copied with "DATA ascii"
                        // in place of its DATA line, then each fixed-width binary row is decoded
                        // and printed as text.
                        using (StreamWriter write = new StreamWriter(FileSavePath))
                        {
                            for (int i = 0; i < headerLines.Count-1; i++)
                            {
                                write.WriteLine(headerLines[i]);
                            }
                            write.WriteLine("DATA ascii");

                            byte[] wbytes = new byte[sumBytesCountInRow];

                            // Reading now goes straight to fs at the offset worked out while
                            // parsing the header. reader's read-ahead has already moved fs past
                            // the header, so reader can't be used for the binary rows.
                            fs.Seek(headerLineByteCount, SeekOrigin.Begin);
                            bool readPointSuccess = true;
                            Draverix.beltarix_point_pcd pcdpoint = new Draverix.beltarix_point_pcd();

                            while (readPointSuccess)
                            {
                                // A short read marks the end of data. The coroutine then shows the
                                // finish tip, hides the progress bar, shows the fourth-step tip and exits.
                                if (fs.Read(wbytes, 0,sumBytesCountInRow)< sumBytesCountInRow)
                                {
                                    readPointSuccess = false;
                                    MonoSingleton<LocalDataConverterUIController>.Instance.Conver_End_Tip();
                                    ProgressBarActive(false);
                                    MonoSingleton<LocalDataConverterUIController>.Instance.Tip_FourthStep();
                                    yield break;
                                }
                                Utils.Instance.assign_beltarix_point_pcd(ref pcdpoint, wbytes, pcdIndex);
                                // Each value is stored at its field's position from pcdIndex, so
                                // the text columns keep the source FIELDS order. intensity and
                                // is_2nd_return are filled only when their index isn't -1. A slot
                                // with no assignment stays null and adds no text.
                                string[] strings = new string[byteCountInRow.Length];

                                // x, y and z print with three decimals and the timestamp with
                                // five, so an x of 2.71828 prints as "2.718".
                                strings[pcdIndex.xIndex] = pcdpoint.x.ToString("f3");
                                strings[pcdIndex.yIndex] = pcdpoint.y.ToString("f3");
                                strings[pcdIndex.zIndex] = pcdpoint.z.ToString("f3");
                                strings[pcdIndex.refl_Index] = pcdpoint.refl.ToString();
                                if (pcdIndex.intensity_Index != -1)
                                {
                                    strings[pcdIndex.intensity_Index] = pcdpoint.intensity.ToString();
                                }
                                strings[pcdIndex.channelIndex] = pcdpoint.channel.ToString();
                                strings[pcdIndex.roiIndex] = pcdpoint.roi.ToString();
                                strings[pcdIndex.facetIndex] = pcdpoint.facet.ToString();
                                if (pcdIndex.is_2nd_returnIndex != -1)
                                {
                                    strings[pcdIndex.is_2nd_returnIndex] = pcdpoint.is_2nd_return.ToString();
                                }
                                strings[pcdIndex.multi_returnIndex] = pcdpoint.multi_return.ToString();
                                strings[pcdIndex.confid_levelIndex] = pcdpoint.confid_level.ToString();
                                strings[pcdIndex.flagIndex] = pcdpoint.flag.ToString();
                                strings[pcdIndex.elongationIndex] = pcdpoint.elongation.ToString();
                                strings[pcdIndex.timestampIndex] = pcdpoint.ts_us_start.ToString("f5");
                                strings[pcdIndex.scanlineIndex] = pcdpoint.scan_id.ToString();
                                strings[pcdIndex.scan_idxIndex] = pcdpoint.scan_idx.ToString();
                                strings[pcdIndex.frame_idIndex] = pcdpoint.frame_id.ToString();

                                // Each value is followed by a space, the last one too, so every
                                // ascii row ends in a trailing space.
                                StringBuilder sb = new StringBuilder();
                                for (int i = 0; i < strings.Length; i++)
                                {
                                    sb.Append(strings[i]).Append(" ");
                                }
                                write.WriteLine(sb);

                                Convert_Set_SliderValue();

                                if (ConvertProgressIndex % 5000 == 0)
                                {
                                    yield return WFS;
                                }
                            }
                        }
                    }
                    else if (data.Equals("binary") && LocalDataController.Instance.targetFileType.Equals("csv"))
                    {
                        // Same decoding as the binary-to-ascii branch, but the output starts with
                        // a column line built from FIELDS and the values are comma-separated.
                        using (StreamWriter write = new StreamWriter(FileSavePath))
                        {
                            write.WriteLine(fields.Remove(0, 7).Replace(" ", ","));

                            byte[] wbytes = new byte[sumBytesCountInRow];

                            fs.Seek(headerLineByteCount, SeekOrigin.Begin);
                            bool readPointSuccess = true;
                            Draverix.beltarix_point_pcd pcdpoint = new Draverix.beltarix_point_pcd();

                            while (readPointSuccess)
                            {
                                if (fs.Read(wbytes, 0,sumBytesCountInRow)< sumBytesCountInRow)
                                {
                                    readPointSuccess = false;
                                    MonoSingleton<LocalDataConverterUIController>.Instance.Conver_End_Tip();
                                    ProgressBarActive(false);
                                    MonoSingleton<LocalDataConverterUIController>.Instance.Tip_FourthStep();
                                    yield break;
                                }
                                Utils.Instance.assign_beltarix_point_pcd(ref pcdpoint, wbytes, pcdIndex);
                                string[] strings = new string[byteCountInRow.Length];

                                strings[pcdIndex.xIndex] = pcdpoint.x.ToString("f3");
                                strings[pcdIndex.yIndex] = pcdpoint.y.ToString("f3");
                                strings[pcdIndex.zIndex] = pcdpoint.z.ToString("f3");
                                strings[pcdIndex.refl_Index] = pcdpoint.refl.ToString();
                                if (pcdIndex.intensity_Index != -1)
                                {
                                    strings[pcdIndex.intensity_Index] = pcdpoint.intensity.ToString();
                                }
                                strings[pcdIndex.channelIndex] = pcdpoint.channel.ToString();
                                strings[pcdIndex.roiIndex] = pcdpoint.roi.ToString();
                                strings[pcdIndex.facetIndex] = pcdpoint.facet.ToString();
                                if (pcdIndex.is_2nd_returnIndex != -1)
                                {
                                    strings[pcdIndex.is_2nd_returnIndex] = pcdpoint.is_2nd_return.ToString();
                                }
                                strings[pcdIndex.multi_returnIndex] = pcdpoint.multi_return.ToString();
                                strings[pcdIndex.confid_levelIndex] = pcdpoint.confid_level.ToString();
                                strings[pcdIndex.flagIndex] = pcdpoint.flag.ToString();
                                strings[pcdIndex.elongationIndex] = pcdpoint.elongation.ToString();
                                strings[pcdIndex.timestampIndex] = pcdpoint.ts_us_start.ToString("f5");
                                strings[pcdIndex.scanlineIndex] = pcdpoint.scan_id.ToString();
                                strings[pcdIndex.scan_idxIndex] = pcdpoint.scan_idx.ToString();
                                strings[pcdIndex.frame_idIndex] = pcdpoint.frame_id.ToString();

                                StringBuilder sb = new StringBuilder();
                                // The last value gets no separator, so a row has one comma fewer
                                // than it has fields.
                                for (int i = 0; i < strings.Length; i++)
                                {
                                    if(i == strings.Length - 1)
                                    {
                                        sb.Append(strings[i]);
                                    }
                                    else
                                    {
                                        sb.Append(strings[i]).Append(",");
                                    }
                                }
                                write.WriteLine(sb);

                                Convert_Set_SliderValue();

                                if (ConvertProgressIndex % 5000 == 0)
                                {
                                    yield return WFS;
                                }
                            }
                        }
                    }

                    // ASCII sources end here; the binary loops show this tip in their short-read
                    // branch and end there.
                    MonoSingleton<LocalDataConverterUIController>.Instance.Conver_End_Tip();
                    reader = null;
                    eles = null;
                    size = null;
                    type = null;
                    count = null;

                    pcdIndex = new Draverix.pcdElementIndex();
                    byteCountInRow = null;
                    originEles = null;
                }
            }
            else if (sourceFileType.ToLower().Equals("csv"))
            {
                // For a CSV source, GetFrameCount_From_CSV gives the frame total for the ascii path's
                // progress; the data rows (all lines but the header) are the points.
                int framecount = GetFrameCount_From_CSV(ConvertTargetPath);
                int countPerLine = 0;
                // Counts the non-empty lines minus one for the column line, so a file with 101
                // non-empty lines gives 100 points. This is a full pass over the file before the
                // conversion reads it again.
                ConvertDataCount = File.ReadLines(ConvertTargetPath).Count(l => l.Length > 0) - 1;
                ConvertProgressIndex = 0;
                using (StreamReader sr = new StreamReader(ConvertTargetPath))
                {
                    // This first ReadLine consumes the column line, leaving sr at the first data
                    // row for both writers.
                    string line = sr.ReadLine();
                    string FileSavePath = LocalDataController.Instance.FileSavePath_Convertor;
                    // Builds a binary PCD from a CSV. The header is the 15-field layout written
                    // here, with WIDTH and POINTS set to ConvertDataCount and HEIGHT 1, so the
                    // rows have to be counted before it can be written.
                    if (LocalDataController.Instance.targetFileType.Equals("pcd_binary"))
                    {
                        using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.Write))
                        {
                            string strhead = "# .PCD v.7 - Point Cloud Data file format\n";
                            byte[] headdata = Encoding.UTF8.GetBytes(strhead);
                            fs.Write(headdata, 0, headdata.Length);
                            string fieldString = "FIELDS x y z reflectance channel roi facet multi_return confid_level flag elongation timestamp scanline scan_idx frame_id\n";
                            byte[] fielddata = Encoding.UTF8.GetBytes(fieldString);
                            fs.Write(fielddata, 0, fielddata.Length);
                            string sizeString = "SIZE 4 4 4 2 1 1 1 1 1 1 1 8 2 2 4\n";
                            byte[] sizedata = Encoding.UTF8.GetBytes(sizeString);
                            fs.Write(sizedata, 0, sizedata.Length);
                            string typeString = "TYPE F F F U U U U U U U U F U U U\n";
                            byte[] typedata = Encoding.UTF8.GetBytes(typeString);
                            fs.Write(typedata, 0, typedata.Length);
                            string countString = "COUNT 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1\n";
                            byte[] countdata = Encoding.UTF8.GetBytes(countString);
                            fs.Write(countdata, 0, countdata.Length);
                            string widthString = "WIDTH " + ConvertDataCount + "\n";
                            byte[] widthdata = Encoding.UTF8.GetBytes(widthString);
                            fs.Write(widthdata, 0, widthdata.Length);
                            string heightString = "HEIGHT " + 1 + "\n";
                            byte[] heightdata = Encoding.UTF8.GetBytes(heightString);
                            fs.Write(heightdata, 0, heightdata.Length);
                            string viewPointString = "VIEWPOINT 0 0 0 1 0 0 0\n";
                            byte[] viewPointdata = Encoding.UTF8.GetBytes(viewPointString);
                            fs.Write(viewPointdata, 0, viewPointdata.Length);
                            string pointString = "POINTS " + ConvertDataCount + "\n";
                            byte[] pointdata = Encoding.UTF8.GetBytes(pointString);
                            fs.Write(pointdata, 0, pointdata.Length);
                            string sDataString = "DATA binary\n";
                            byte[] sDatadata = Encoding.UTF8.GetBytes(sDataString);
                            fs.Write(sDatadata, 0, sDatadata.Length);

                            // One 37-byte record is written per CSV row: 3 floats (12 bytes), 1
                            // ushort (2), 7 bytes, 1 double (8), 2 ushorts (4) and 1 uint (4).
                            while (countPerLine < ConvertDataCount)
                            {
                                byte[] currentData = new byte[37];
                                // Columns are read by position: 0 to 2 as floats, 3 as a ushort, 4
                                // to 10 as single bytes, 11 as a double, 12 and 13 as ushorts and
                                // 14 as a uint. Only the first 15 columns are read. The Parse
                                // calls use the current culture.
                                string[] linelists = sr.ReadLine().Split(',');
                                Array.Copy(BitConverter.GetBytes(float.Parse(linelists[0])), 0, currentData, 0, 4);
                                Array.Copy(BitConverter.GetBytes(float.Parse(linelists[1])), 0, currentData, 4, 4);
                                Array.Copy(BitConverter.GetBytes(float.Parse(linelists[2])), 0, currentData, 8, 4);
                                Array.Copy(BitConverter.GetBytes(ushort.Parse(linelists[3])), 0, currentData, 12, 2);
                                byte channel = byte.Parse(linelists[4]);
                                currentData[14] = channel;
                                byte roi = byte.Parse(linelists[5]);
                                currentData[15] = roi;
                                byte facet = byte.Parse(linelists[6]);
                                currentData[16] = facet;
                                byte multi_return = byte.Parse(linelists[7]);
                                currentData[17] = multi_return;
                                byte confid_level = byte.Parse(linelists[8]);
                                currentData[18] = confid_level;
                                byte flag = byte.Parse(linelists[9]);
                                currentData[19] = flag;
                                byte elongation = byte.Parse(linelists[10]);
                                currentData[20] = elongation;
                                Array.Copy(BitConverter.GetBytes(double.Parse(linelists[11])), 0, currentData, 21, 8);
                                Array.Copy(BitConverter.GetBytes(ushort.Parse(linelists[12])), 0, currentData, 29, 2);
                                Array.Copy(BitConverter.GetBytes(ushort.Parse(linelists[13])), 0, currentData, 31, 2);
                                Array.Copy(BitConverter.GetBytes(uint.Parse(linelists[14])), 0, currentData, 33, 4);
                                fs.Write(currentData, 0, currentData.Length);
                                countPerLine++;

                                // Progress updates on every row: after 250 of 1000 rows the label
                                // reads "25.0 %". The yield still waits for a multiple of 5000
                                // rows.
                                ConvertProgressIndex = ConvertProgressIndex + 1;
                                ConvertProgressPercent = (float)ConvertProgressIndex / (float)ConvertDataCount * 100;
                                MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text = ConvertProgressPercent.ToString("F1") + " %";
                                if (ConvertProgressIndex % 5000 == 0)
                                {
                                    yield return WFS;
                                }
                            }
                        }
                    }
                    else if (LocalDataController.Instance.targetFileType.Equals("pcd_ascii"))
                    {
                        using (StreamWriter strWriter = new StreamWriter(FileSavePath))
                        {
                            countPerLine = 0;
                            // lastFrameId and ptscount drive progress by frame rather than by row.
                            // ptscount grows each time the last column's frame id differs from the
                            // one before, and the label shows it against framecount.
                            int lastFrameId = 0;
                            int ptscount = 0;

                            // The header is the converter's own (Write_Header's 17 fields, as its csv
                            // rows have them); rows follow with spaces for commas until an empty line
                            // or end of file.
                            strWriter.Write(Write_Header(ConvertDataCount));
                            while (true)
                            {
                                string linestr = sr.ReadLine();

                                if (linestr==string.Empty || linestr == null)
                                {
                                    break;
                                }

                                strWriter.WriteLine(linestr.Replace(",", " "));
                                countPerLine++;

                                string[] arraystring = linestr.Split(',');

                                // The frame id is taken from the last column, whatever the row's
                                // column count.
                                int new_frame_id = int.Parse(arraystring[arraystring.Length - 1]);
                                if (lastFrameId != new_frame_id)
                                {
                                    lastFrameId = new_frame_id;
                                    ptscount++;
                                    // With framecount 4 and frame ids 1, 1, 2, the label shows
                                    // 25.0 % at the first row and 50.0 % at the third, and the
                                    // coroutine waits for end of frame once per new frame.
                                    // lastFrameId starts at 0, so a first frame with id 0 is not
                                    // counted.
                                    ConvertProgressPercent = (float)ptscount / (float)framecount * 100;
                                    MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text = ConvertProgressPercent.ToString("F1") + " %";
                                    yield return new WaitForEndOfFrame();
                                }
                            }
                        }
                    }
                }
                MonoSingleton<LocalDataConverterUIController>.Instance.Conver_End_Tip();
            }
            else if (sourceFileType == "pcap")
            {
                // Converts a pcap capture. Progress here shows LocalDataPlayer's pcapReadPercent
                // rather than a count over ConvertDataCount. PointCount tallies the points for
                // headers that are written after the read.
                uint PointCount = 0;

                MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text = "0.00 %";
                ConvertProgressIndex = 0;
                string FileSavePath = LocalDataController.Instance.FileSavePath_Convertor;
                ProgressBarActive(true);

                if (LocalDataController.Instance.targetFileType.Equals("pcd_ascii"))
                {
                    // The points are first staged as text rows in temp.txt under
                    // Application.streamingAssetsPath. The header's WIDTH and POINTS need
                    // PointCount, which is known only once every point has been read.
                    using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.Write))
                    using (StreamWriter write = new StreamWriter(Application.streamingAssetsPath + "/temp.txt"))
                    {
                        StringBuilder totalstr = new StringBuilder();

                        ConvertProgressIndex = 0;
                        foreach (var item in Getpcdpoint_From_pcap(ConvertTargetPath))
                        {
                            PointCount++;
                            string SeqString = string.Format("{0:F3} {1:F3} {2:F3} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12:F5} {13} {14} {15} {16}\n",
                                item.x,
                                item.y,
                                item.z,
                                item.refl,
                                item.intensity,
                                item.channel,
                                item.roi,
                                item.facet,
                                item.is_2nd_return,
                                item.multi_return,
                                item.confid_level,
                                item.flag,
                                item.elongation,
                                item.ts_us_start,
                                item.scan_id,
                                item.scan_idx,
                                item.frame_id
                                );
                            write.Write(SeqString);

                            ConvertProgressIndex++;

                            MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text =
                                lordalio.LocalDataPlayer.Instance.pcapReadPercent.ToString("F2") + " %";
                            // Yielding a plain 0 every 100000 points waits one frame.
                            if (ConvertProgressIndex % 100000 == 0)
                            {
                                yield return 0;
                            }
                        }

                        // Closing the writer flushes the staged rows into temp.txt before
                        // PcapToPCD is started.
                        write.Close();

                        totalstr.Append("# .PCD v.7 - Point Cloud Data file format\n");
                        // beltarixReflectanceMode is a shared field, set here to the intensity
                        // mode alongside a header that lists both reflectance and intensity
                        // columns.
                        beltarixReflectanceMode = Draverix.BeltarixReflectanceMode.BELTARIX_REFLECTANCE_MODE_INTENSITY;
                        totalstr.Append("FIELDS x y z reflectance intensity channel roi facet is_2nd_return multi_return confid_level flag elongation timestamp scanline scan_idx frame_id\n");
                        totalstr.Append("SIZE 4 4 4 2 2 1 1 1 1 1 1 1 1 8 2 2 4\n");
                        totalstr.Append("TYPE F F F U U U U U U U U U U F U U U\n");
                        totalstr.Append("COUNT 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1\n");

                        totalstr.Append($"WIDTH {PointCount}\n");
                        totalstr.Append("HEIGHT 1\n");
                        totalstr.Append("VIEWPOINT 0 0 0 1 0 0 0\n");
                        totalstr.Append($"POINTS {PointCount}\n");
                        totalstr.Append("DATA ascii\n");

                        // PcapToPCD receives the save path and the finished header. StartCoroutine
                        // returns once PcapToPCD first yields or ends, and this coroutine doesn't
                        // wait for it, so the bar is hidden and ShowConvertedFinished is called
                        // straight after the start.
                        StartCoroutine(PcapToPCD(FileSavePath, totalstr.ToString()));

                        ProgressBarActive(false);

                        ShowConvertedFinished();
                    }
                }
                // Copies the raw byte chunks from Pcap_GetBytesFromReadFiles into the output. A
                // chunk whose third byte is 10 is passed over without being written or counted, so
                // it doesn't move the yield point.
                if (LocalDataController.Instance.targetFileType.Equals("beltarix_pc"))
                {
                    using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.ReadWrite))
                    {
                        foreach (var item in lordalio.LocalDataPlayer.Instance.Pcap_GetBytesFromReadFiles(ConvertTargetPath))
                        {
                            if (item[2] == 10)
                            {
                                continue;
                            }

                            fs.Write(item, 0, item.Length);
                            ConvertProgressIndex++;
                            MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text =
                                lordalio.LocalDataPlayer.Instance.pcapReadPercent.ToString("F2") + " %";
                            if (ConvertProgressIndex % 10000 == 0)
                            {
                                yield return 0;
                            }
                        }
                        fs.Close();
                    }
                    ShowConvertedFinished();
                }
                // Stages each point as a 40-byte record in temp.txt. It then builds a 17-field
                // header with the final PointCount and passes the save path and that header to
                // PcapToPCD.
                if (LocalDataController.Instance.targetFileType.Equals("pcd_binary"))
                {
                    using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.Write))
                    using (FileStream writeTemp = new FileStream(Application.streamingAssetsPath + "/temp.txt", FileMode.Create, FileAccess.Write))
                    {
                        ConvertProgressIndex = 0;

                        // headdata is reused for every point, because each Write copies it out
                        // before the next point overwrites it. Layout: x, y, z at 0 to 11,
                        // reflectance at 12 and 13, intensity at 14 and 15, eight single-byte
                        // fields at 16 to 23, timestamp at 24 to 31, scan_id at 32 and 33,
                        // scan_idx at 34 and 35, and frame_id at 36 to 39. This matches SIZE 4 4 4
                        // 2 2 1 1 1 1 1 1 1 1 8 2 2 4.
                        byte[] headdata = new byte[40];
                        foreach (var item in Getpcdpoint_From_pcap(ConvertTargetPath))
                        {
                            PointCount++;

                            byte[] f = BitConverter.GetBytes(item.x);
                            headdata[0] = f[0];
                            headdata[1] = f[1];
                            headdata[2] = f[2];
                            headdata[3] = f[3];
                            byte[] g = BitConverter.GetBytes(item.y);
                            headdata[4] = g[0];
                            headdata[5] = g[1];
                            headdata[6] = g[2];
                            headdata[7] = g[3];
                            byte[] h = BitConverter.GetBytes(item.z);
                            headdata[8] = h[0];
                            headdata[9] = h[1];
                            headdata[10] = h[2];
                            headdata[11] = h[3];
                            byte[] i = BitConverter.GetBytes(item.refl);
                            headdata[12] = i[0];
                            headdata[13] = i[1];
                            byte[] j = BitConverter.GetBytes(item.intensity);
                            headdata[14] = j[0];
                            headdata[15] = j[1];
                            headdata[16] = item.channel;
                            headdata[17] = item.roi;
                            headdata[18] = item.facet;
                            headdata[19] = item.is_2nd_return;
                            headdata[20] = item.multi_return;
                            headdata[21] = item.confid_level;
                            headdata[22] = item.flag;
                            headdata[23] = item.elongation;
                            byte[] k = BitConverter.GetBytes(item.ts_us_start);
                            headdata[24] = k[0];
                            headdata[25] = k[1];
                            headdata[26] = k[2];
                            headdata[27] = k[3];
                            headdata[28] = k[4];
                            headdata[29] = k[5];
                            headdata[30] = k[6];
                            headdata[31] = k[7];
                            byte[] l = BitConverter.GetBytes(item.scan_id);
                            headdata[32] = l[0];
                            headdata[33] = l[1];
                            byte[] m = BitConverter.GetBytes(item.scan_idx);
                            headdata[34] = m[0];
                            headdata[35] = m[1];
                            byte[] n = BitConverter.GetBytes(item.frame_id);
                            headdata[36] = n[0];
                            headdata[37] = n[1];
                            headdata[38] = n[2];
                            headdata[39] = n[3];
                            writeTemp.Write(headdata, 0, 40);
                            ConvertProgressIndex++;
                            ConvertProgressPercent = (float)ConvertProgressIndex / (float)ConvertDataCount * 100;
                            MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text = lordalio.LocalDataPlayer.Instance.pcapReadPercent.ToString("F2") + " %";

                            if (ConvertProgressIndex % 80000 == 0)
                            {
                                yield return 0;
                            }
                        }
                        // The header is built after the loop for the same reason as the ascii
                        // case: WIDTH and POINTS are the total PointCount.
                        StringBuilder strb = new StringBuilder();
                        strb.Append("# .PCD v.7 - Point Cloud Data file format\n");
                        beltarixReflectanceMode = Draverix.BeltarixReflectanceMode.BELTARIX_REFLECTANCE_MODE_INTENSITY;
                        strb.Append("FIELDS x y z reflectance intensity channel roi facet is_2nd_return multi_return confid_level flag elongation timestamp scanline scan_idx frame_id\n");
                        strb.Append("SIZE 4 4 4 2 2 1 1 1 1 1 1 1 1 8 2 2 4\n");
                        strb.Append("TYPE F F F U U U U U U U U U U F U U U\n");
                        strb.Append("COUNT 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1\n");

                        strb.Append($"WIDTH {PointCount}\n");
                        strb.Append("HEIGHT 1\n");
                        strb.Append("VIEWPOINT 0 0 0 1 0 0 0\n");
                        strb.Append($"POINTS {PointCount}\n");
                        strb.Append("DATA binary\n");

                        StartCoroutine(PcapToPCD(FileSavePath, strb.ToString()));
                        headdata = null;
                    }
                    ProgressBarActive(false);
                    ShowConvertedFinished();
                }
                // Writes CSV straight to the output after a fixed 17-column line, so no staging is
                // needed. Rows use the same order and number formatting as the PCD text rows.
                if(LocalDataController.Instance.targetFileType.Equals("csv"))
                {
                    using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.Write))
                    {
                        StreamWriter write = new StreamWriter(fs);
                        write.Write("x,y,z,reflectance,intensity,channel,roi,facet,is_2nd_return,multi_return,confid_level,flag,elongation,timestamp,scanline,scan_idx,frame_id\n");
                        ConvertProgressIndex = 0;
                        foreach (var item in Getpcdpoint_From_pcap(ConvertTargetPath))
                        {
                            string SeqString = string.Format("{0:F3},{1:F3},{2:F3},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12:F5},{13},{14},{15},{16}\n",
                                item.x,
                                item.y,
                                item.z,
                                item.refl,
                                item.intensity,
                                item.channel,
                                item.roi,
                                item.facet,
                                item.is_2nd_return,
                                item.multi_return,
                                item.confid_level,
                                item.flag,
                                item.elongation,
                                item.ts_us_start,
                                item.scan_id,
                                item.scan_idx,
                                item.frame_id
                                );
                            write.Write(SeqString);
                            ConvertProgressIndex++;
                            MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text = lordalio.LocalDataPlayer.Instance.pcapReadPercent.ToString("F2") + " %";

                            if (ConvertProgressIndex % 100000 == 0)
                            {
                                yield return 0;
                            }
                        }
                        write.Close();
                        ProgressBarActive(false);

                        ShowConvertedFinished();
                    }
                }
                // Copies raw byte chunks from GetXyzpoint_Bytes_From_pcap with no header, yielding
                // every 1000 chunks.
                if(LocalDataController.Instance.targetFileType.Equals("beltarix_pc_xyz"))
                {
                    using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.ReadWrite))
                    {
                        ConvertProgressIndex = 0;
                        foreach (var item in GetXyzpoint_Bytes_From_pcap(ConvertTargetPath))
                        {
                            fs.Write(item, 0, item.Length);
                            MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text = lordalio.LocalDataPlayer.Instance.pcapReadPercent.ToString("F2") + " %";
                            ConvertProgressIndex++;
                            if (ConvertProgressIndex % 1000 == 0)
                            {
                                yield return 0f;
                            }
                        }
                        fs.Close();
                    }
                    ProgressBarActive(false);

                    ShowConvertedFinished();
                }
                FileSavePath = null;
            }
            else if (sourceFileType == "bag")
            {
                // The bag's frame count is stored in LocalDataPlayer's MaxFrameCount_bagtopic
                // before any frame is read.
                lordalio.LocalDataPlayer.Instance.MaxFrameCount_bagtopic =
                    lordalio.LocalDataPlayer.Instance.GetFrameCount_BAG(ConvertTargetPath, true);
                uint PointCount = 0;
                MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text = "0.00 %";
                ConvertProgressIndex = 0;
                string FileSavePath = LocalDataController.Instance.FileSavePath_Convertor;
                ProgressBarActive(true);

                // Writes one CSV with 16 columns. Unlike the pcap output it has a single
                // refl_intensity value, written under the intensity heading, and frame_id comes
                // from the frame rather than the point.
                if (LocalDataController.Instance.targetFileType.Equals("csv"))
                {
                    using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.Write))
                    {
                        StreamWriter write = new StreamWriter(fs);
                        write.WriteLine("x,y,z,intensity,channel,roi,facet,is_2nd_return,multi_return,confid_level,flag,elongation,timestamp,scanline,scan_idx,frame_id");
                        foreach (var item in lordalio.LocalDataPlayer.Instance.Getcframe_Bag(ConvertTargetPath, 1, true))
                        {
                            for (int i = 0; i < item.item_number; i++)
                            {
                                // ts_us_start is passed already as a string, so the F5 on
                                // placeholder 12 has no effect and the timestamp keeps its default
                                // text.
                                string SeqString = string.Format("{0:F3},{1:F3},{2:F3},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12:F5},{13},{14},{15}\n",
                                  item.pcd_cpoints[i].x,
                                  item.pcd_cpoints[i].y,
                                  item.pcd_cpoints[i].z,
                                  item.pcd_cpoints[i].refl_intensity,
                                  item.pcd_cpoints[i].channel,
                                  item.pcd_cpoints[i].roi,
                                  item.pcd_cpoints[i].facet,
                                  item.pcd_cpoints[i].is_2nd_return,
                                  item.pcd_cpoints[i].multi_return,
                                  item.pcd_cpoints[i].confid_level,
                                  item.pcd_cpoints[i].flag,
                                  item.pcd_cpoints[i].elongation,
                                  item.pcd_cpoints[i].ts_us_start.ToString(),
                                  item.pcd_cpoints[i].scan_id,
                                  item.pcd_cpoints[i].scan_idx,
                                  item.frame_id
                                  );
                                write.Write(SeqString);
                            }
                            MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text =
                                lordalio.LocalDataPlayer.Instance.bagReadPercent.ToString("F2") + " %";
                            // Nothing in the bag branches changes ConvertProgressIndex after it is
                            // set to 0. This test therefore passes on every frame and the
                            // coroutine yields once per frame, while the label follows
                            // bagReadPercent.
                            if (ConvertProgressIndex % 5000 == 0)
                            {
                                yield return 0.001f;
                            }
                        }
                        write.Close();
                        ProgressBarActive(false);

                        ShowConvertedFinished();
                    }
                }
                // Writes one PCD text file per frame into a folder named after the save file. Each
                // file gets its own 16-field header, with WIDTH and POINTS equal to that frame's
                // item_number, followed by its rows, all written in one go from the StringBuilder.
                if (LocalDataController.Instance.targetFileType.Equals("pcd_ascii"))
                {

                    StringBuilder str = new StringBuilder();
                    string fileFolder = Path.GetFileNameWithoutExtension(FileSavePath);
                    string fileFoler2 = Path.GetDirectoryName(FileSavePath);
                    // For a save path "D:/out/run.pcd", the folder is "D:/out/run" and frame 5
                    // goes to "D:/out/run/run_frame_5.pcd".
                    string fileCompleteFoler = fileFoler2 + '/' + fileFolder;
                    if (!Directory.Exists(fileCompleteFoler))
                    {
                        Directory.CreateDirectory(fileCompleteFoler);
                    }
                    // Any existing file at FileSavePath is deleted; this target writes only the
                    // per-frame files.
                    if (File.Exists(FileSavePath))
                    {
                        File.Delete(FileSavePath);
                    }
                    foreach (var item in lordalio.LocalDataPlayer.Instance.Getcframe_Bag(ConvertTargetPath, 1, true))
                    {
                        string filePath = string.Format("{0}/{1}_frame_{2}.pcd", fileCompleteFoler, fileFolder, item.frame_id);

                        str.Clear();
                        using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                        {
                            str.AppendLine("# .PCD v.7 - Point Cloud Data file format");
                            str.AppendLine("FIELDS x y z intensity channel roi facet is_2nd_return multi_return confid_level flag elongation timestamp scanline scan_idx frame_id");
                            str.AppendLine("SIZE 4 4 4 2 1 1 1 1 1 1 1 1 8 2 2 4");
                            str.AppendLine("TYPE F F F U U U U U U U U U F U U U");
                            str.AppendLine("COUNT 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1");
                            str.AppendLine(string.Format("WIDTH {0}", item.item_number));
                            str.AppendLine("HEIGHT 1");
                            str.AppendLine("VIEWPOINT 0 0 0 1 0 0 0");
                            str.AppendLine(string.Format("POINTS {0}", item.item_number));
                            str.AppendLine("DATA ascii");

                            for (int i = 0; i < item.item_number; i++)
                            {
                                string textStr = "{0:F3} {1:F3} {2:F3} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12:F5} {13} {14} {15}";
                                string SeqString = string.Format(textStr,
                                item.pcd_cpoints[i].x,
                                item.pcd_cpoints[i].y,
                                item.pcd_cpoints[i].z,
                                item.pcd_cpoints[i].refl_intensity,
                                item.pcd_cpoints[i].channel,
                                item.pcd_cpoints[i].roi,
                                item.pcd_cpoints[i].facet,
                                item.pcd_cpoints[i].is_2nd_return,
                                item.pcd_cpoints[i].multi_return,
                                item.pcd_cpoints[i].confid_level,
                                item.pcd_cpoints[i].flag,
                                item.pcd_cpoints[i].elongation,
                                item.pcd_cpoints[i].ts_us_start,
                                item.pcd_cpoints[i].scan_id,
                                item.pcd_cpoints[i].scan_idx,
                                item.frame_id);
                                str.AppendLine(SeqString);

                            }

                            // Encoding.Default is the platform's default text encoding, and
                            // AppendLine ends lines with Environment.NewLine, so the bytes written
                            // can differ between platforms.
                            byte[] data = System.Text.Encoding.Default.GetBytes(str.ToString());
                            fs.Write(data, 0, data.Length);

                        }
                        MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text =
                            lordalio.LocalDataPlayer.Instance.bagReadPercent.ToString("F2") + " %";
                        if (ConvertProgressIndex % 5000 == 0)
                        {
                            yield return 0.001f;
                        }
                    }
                    ShowConvertedFinished();

                    str = null;
                    fileFolder = null;
                    fileFoler2 = null;
                    fileCompleteFoler = null;
                }
                // Builds one binary PCD for the whole bag. Every frame's records stay in memory in
                // totalpointList until the end, because the single header at the top needs the
                // total PointCount, so memory use grows with the whole recording.
                if (LocalDataController.Instance.targetFileType.Equals("pcd_binary"))
                {
                    using (FileStream fs = new FileStream(FileSavePath, FileMode.Create, FileAccess.Write))
                    {
                        StreamWriter write = new StreamWriter(fs);

                        StringBuilder str1 = new StringBuilder();
                        List<byte[]> totalpointList = new List<byte[]>();
                        List<int> totallenthList = new List<int>();
                        foreach (var item in lordalio.LocalDataPlayer.Instance.Getcframe_Bag(ConvertTargetPath, 1, true))
                        {
                            // Each point takes 38 bytes, so a frame of 1000 points needs a
                            // 38000-byte buffer. Layout: x, y, z at 0 to 11, refl_intensity at 12
                            // and 13, eight single bytes at 14 to 21, timestamp at 22 to 29,
                            // scan_id at 30 and 31, scan_idx at 32 and 33, and frame_id at 34 to
                            // 37. This matches SIZE 4 4 4 2 1 1 1 1 1 1 1 1 8 2 2 4.
                            int SeqLength = (int)item.item_number * 38;
                            // Each frame gets a buffer of its own size.
                            byte[] SeqString = new byte[SeqLength];
                            for (int i = 0; i < item.item_number; i++)
                            {
                                byte[] b = BitConverter.GetBytes(item.pcd_cpoints[i].x);
                                SeqString[38 * i] = b[0];
                                SeqString[38 * i + 1] = b[1];
                                SeqString[38 * i + 2] = b[2];
                                SeqString[38 * i + 3] = b[3];
                                byte[] c = BitConverter.GetBytes(item.pcd_cpoints[i].y);
                                SeqString[38 * i + 4] = c[0];
                                SeqString[38 * i + 5] = c[1];
                                SeqString[38 * i + 6] = c[2];
                                SeqString[38 * i + 7] = c[3];
                                byte[] d = BitConverter.GetBytes(item.pcd_cpoints[i].z);
                                SeqString[38 * i + 8] = d[0];
                                SeqString[38 * i + 9] = d[1];
                                SeqString[38 * i + 10] = d[2];
                                SeqString[38 * i + 11] = d[3];
                                byte[] e = BitConverter.GetBytes(item.pcd_cpoints[i].refl_intensity);
                                SeqString[38 * i + 12] = e[0];
                                SeqString[38 * i + 13] = e[1];
                                SeqString[38 * i + 14] = item.pcd_cpoints[i].channel;
                                SeqString[38 * i + 15] = item.pcd_cpoints[i].roi;
                                SeqString[38 * i + 16] = item.pcd_cpoints[i].facet;
                                SeqString[38 * i + 17] = item.pcd_cpoints[i].is_2nd_return;
                                SeqString[38 * i + 18] = item.pcd_cpoints[i].multi_return;
                                SeqString[38 * i + 19] = item.pcd_cpoints[i].confid_level;
                                SeqString[38 * i + 20] = item.pcd_cpoints[i].flag;
                                SeqString[38 * i + 21] = item.pcd_cpoints[i].elongation;
                                byte[] f = BitConverter.GetBytes(item.pcd_cpoints[i].ts_us_start);
                                SeqString[38 * i + 22] = f[0];
                                SeqString[38 * i + 23] = f[1];
                                SeqString[38 * i + 24] = f[2];
                                SeqString[38 * i + 25] = f[3];
                                SeqString[38 * i + 26] = f[4];
                                SeqString[38 * i + 27] = f[5];
                                SeqString[38 * i + 28] = f[6];
                                SeqString[38 * i + 29] = f[7];
                                byte[] g = BitConverter.GetBytes(item.pcd_cpoints[i].scan_id);
                                SeqString[38 * i + 30] = g[0];
                                SeqString[38 * i + 31] = g[1];
                                byte[] h = BitConverter.GetBytes(item.pcd_cpoints[i].scan_idx);
                                SeqString[38 * i + 32] = h[0];
                                SeqString[38 * i + 33] = h[1];
                                byte[] k = BitConverter.GetBytes(item.frame_id);
                                SeqString[38 * i + 34] = k[0];
                                SeqString[38 * i + 35] = k[1];
                                SeqString[38 * i + 36] = k[2];
                                SeqString[38 * i + 37] = k[3];
                            }
                            totalpointList.Add(SeqString);
                            totallenthList.Add(SeqLength);
                            // PointCount sums item_number over all frames for the header's WIDTH
                            // and POINTS.
                            PointCount = PointCount + item.item_number;
                            MonoSingleton<LocalDataConverterUIController>.Instance.ProcessingValue.text =
                                lordalio.LocalDataPlayer.Instance.bagReadPercent.ToString("F2") + " %";
                            if (ConvertProgressIndex % 5000 == 0)
                            {
                                yield return 0.0001f;
                            }
                        }

                        str1.Append("# .PCD v.7 - Point Cloud Data file format\n");
                        str1.Append("FIELDS x y z intensity channel roi facet is_2nd_return multi_return confid_level flag elongation timestamp scanline scan_idx frame_id\n");
                        str1.Append("SIZE 4 4 4 2 1 1 1 1 1 1 1 1 8 2 2 4\n");
                        str1.Append("TYPE F F F U U U U U U U U U F U U U\n");
                        str1.Append("COUNT 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1\n");
                        str1.Append($"WIDTH {PointCount}\n");
                        str1.Append("HEIGHT 1\n");
                        str1.Append("VIEWPOINT 0 0 0 1 0 0 0\n");
                        str1.Append($"POINTS {PointCount}\n");
                        str1.Append("DATA binary\n");

                        // The header text goes first, encoded with Encoding.Default, followed by
                        // each frame's bytes in read order, so the records keep the bag's frame
                        // order.
                        byte[] chdata = System.Text.Encoding.Default.GetBytes(str1.ToString());
                        fs.Write(chdata, 0, chdata.Length);
                        for (int i = 0; i < totalpointList.Count; i++)
                        {
                            // Each frame buffer is written to its filled length.
                            fs.Write(totalpointList[i], 0, totallenthList[i]);
                        }
                        write.Close();
                        ProgressBarActive(false);

                        ShowConvertedFinished();
                        write = null;
                        totalpointList = null;
                        totallenthList = null;
                    }
                }
                FileSavePath = null;
            }
            else
            {
                // An extension that matches no branch only logs a message. The coroutine then
                // still hides the progress bar and shows the fourth-step tip below.
                Debug.Log("Invalid file! 无效文件！");
                yield return null;
            }
            // Every branch that doesn't leave early with yield break ends here, so each such
            // conversion finishes with the bar hidden and the fourth-step tip shown.
            ProgressBarActive(false);
            MonoSingleton<LocalDataConverterUIController>.Instance.Tip_FourthStep();
        }
    }
}
