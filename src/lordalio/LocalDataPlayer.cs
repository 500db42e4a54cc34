/*
 * Reads recorded lidar packet files and plays them back as point-cloud frames. The readers check
 * each packet's 54- or 70-byte header for the 0x176A magic and decode the fixed-size point records
 * that follow. They group packets by the 64-bit frame index in the header and pass on one frame
 * each time that index changes, reusing one MAXPOINTS-sized point array that is cleared once a
 * frame has been passed. The coroutine steps through a list of files, paces the frames it gets
 * from LoadCframePCD against their recorded start times and the play speed, and hands each frame's
 * points to PointCloud as one or two topics. All of this code shares class state with the rest of
 * the player: the running frame_id counter used for frame skipping, realFrameid, MaxFrameCount,
 * SkipFrameTimer, Pause and the step flag.
 */
using Draverix;
using Michsky.UI.Shift;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;
using FileMode = System.IO.FileMode;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
       /// <summary>
       /// Coroutine that plays files one after another, starting at files[realFrameid - 1], since
       /// realFrameid counts from 1. For each file it paces and sends every frame that
       /// LoadCframePCD yields from ReadFileOffset, then updates the progress UI. It ends on pause
       /// or after a single step, and otherwise starts playback again once the loop runs out.
       /// </summary>
       IEnumerator Readfile_MultiPcd_(string[] files)
        {
            elnovo_cframeList.Clear();
            // MaxFrameCount is both the loop's upper bound and the slider's maximum, so slider
            // values and realFrameid use the same 1-based scale.
            MaxFrameCount = files.Length - 1;
            Slider_DataPlayer.mainSlider.maxValue = MaxFrameCount;
            // A realFrameid of 0 would index files[-1] below, so 0 is treated as the first file.
            if (realFrameid == 0)
                realFrameid = 1;
            for(int iframe= realFrameid; iframe<= MaxFrameCount; iframe++)
            {
                // FilePath is shared class state, so other code sees which file is being played.
                FilePath = files[iframe - 1];

                

                    // Each frame is turned into flat arrays sized from its own point count, so a
                    // frame with more points than the one before needs no resizing.
                    foreach (beltarix_cframe_pcd cframe_ in LoadCframePCD(FilePath, ReadFileOffset))
                    {
                        // Per-point attributes are indexed by the point's place in its mesh buffer
                        // below.
                        PointAttributes pointAttributes = new PointAttributes(SysConfig.Instance.MAXPOINTS);
                        // validpoints and invalidpoints are not updated in this loop;
                        // innoitemnumber sets the size of every per-point array below.
                        int invalidpoints = 0, validpoints = 0, innoitemnumber = (int)cframe_.item_number;
                        // Each point takes 16 bytes here: four 4-byte float slots, of which x, y
                        // and z fill the first three; the fourth slot is never written.
                        byte[] mybytes = new byte[innoitemnumber * 16];
                        byte[] mybytes_1 = null;
                        reflectance_POINTs = new int[innoitemnumber];

                        // Four ints per point, in step with the four float slots: channel,
                        // scan_id, scan_idx and roi.
                        int[] extra = new int[innoitemnumber * 4];
 
                        int[] extra_1 = null;
                        int[] reflectance_1 = null;
                        PointAttributes pointAttributes_1 = null;

                        // In ROI mode, points with a nonzero roi go to a second buffer pair that
                        // is sent as topic 1, with reflectance and attributes of its own. Both are
                        // sized for the whole frame because the split is not known in advance.
                        if (falcon_roi_mode)
                        {
                            mybytes_1 = new byte[innoitemnumber * 16];
                           
                            extra_1 = new int[innoitemnumber * 4];
                            reflectance_1 = new int[innoitemnumber];
                            pointAttributes_1 = new PointAttributes(SysConfig.Instance.MAXPOINTS);
                        }

                        // convert_1 wraps a null array when ROI mode is off; this is harmless only
                        // because the ROI branch below can be taken only when falcon_roi_mode is
                        // true.
                        ConverterByteFloat convert = new ConverterByteFloat { mybytes = mybytes };
                        ConverterByteFloat convert_1 = new ConverterByteFloat { mybytes = mybytes_1 };

                        // Each counter is both the number of points placed in its buffer so far
                        // and the slot for the next one.
                        int arrayidx = 0;
                        int arrayidx_1 = 0;
                        // Beltarix_ts_Delta becomes the gap between this frame's start time and
                        // the previous frame's, and is later passed to WaitForSeconds, so it is
                        // used as seconds. A gap above 5 is replaced by 0.1, so a large jump in
                        // the timestamps costs a short wait instead of the whole gap. A negative
                        // gap is kept and later leads to no wait. The stored old time moves to
                        // this frame in every branch.
                        if (Beltarix_ts_Old == 0)
                            Beltarix_ts_Old = Beltarix_ts_Now = cframe_.ts_us_start;
                        else
                        {
                            Beltarix_ts_Now = cframe_.ts_us_start;
                            Beltarix_ts_Delta = Beltarix_ts_Now - Beltarix_ts_Old;
                            if (Beltarix_ts_Delta>5)
                            {
                                Beltarix_ts_Old = Beltarix_ts_Now = cframe_.ts_us_start;
                                Beltarix_ts_Delta = 0.1;
                            }
                            else
                                Beltarix_ts_Old = Beltarix_ts_Now = cframe_.ts_us_start;
                        }

                        // A zero gap, for example two frames with the same start time, only
                        // restarts the Unity clock and never waits.
                        if (Beltarix_ts_Delta == 0)
                            Unity_ts_Old = Unity_ts_Now =DateTime.Now.Ticks;
                        else
                        {
                            Unity_ts_Now = DateTime.Now.Ticks;
                            // Seconds of wall time since Unity_ts_Old, which is set right after
                            // the previous frame was handed to PointCloud, so decoding time and
                            // the yields in between count against the wait.
                            Unity_ts_Delta = (double)(Unity_ts_Now - Unity_ts_Old) / TimeSpan.TicksPerSecond;

                            // Speeds below 1 stretch the recorded gap: a 0.1 gap at speed 0.5
                            // becomes 0.2. At speed 1 and above the gap is not shortened here.
                            if (LocalDataController.Instance.PlaySpeed < 1)
                                Beltarix_Unity_Delta = (Beltarix_ts_Delta / LocalDataController.Instance.PlaySpeed) - Unity_ts_Delta;
                            else
                                Beltarix_Unity_Delta = (Beltarix_ts_Delta) - Unity_ts_Delta;

                            // Only the time still owed is waited for: a 0.1 gap with 0.03 seconds
                            // already gone gives a 0.07 wait. When Unity is already behind, the
                            // frame is sent at once.
                            if (Beltarix_Unity_Delta > 0)
                            {
                                WFS = new WaitForSeconds((float)Beltarix_Unity_Delta);
                                yield return WFS;
                            }
                        }

                        // Each point lands in the next free slot of the buffer set it is routed
                        // to, so both buffers end up packed from slot 0 with no gaps.
                        for (int ipoint = 0; ipoint < innoitemnumber; ipoint++)
                        {
                            int channel = cframe_.pcd_cpoints[ipoint].channel;
                            int roi = cframe_.pcd_cpoints[ipoint].roi;
                            int scan_idx = cframe_.pcd_cpoints[ipoint].scan_idx;
                            int scan_id = cframe_.pcd_cpoints[ipoint].scan_id;
                            ConverterByteFloat convert_current;
                            int myindex;
                            int[] extra_current;
                            int[] reflectance_current;
                            PointAttributes attributes_current;
                            // Outside ROI mode, or for a roi of 0, the point goes to the topic 0
                            // buffers, whose reflectance array is the shared reflectance_POINTs
                            // field.
                            if (falcon_roi_mode == true && roi != 0)
                            {
                                convert_current = convert_1;
                                // myindex is the float and extra offset, slot * 4; dividing it by
                                // 4 gives the slot back for the per-point arrays. For example, the
                                // third point in a buffer has slot 2 and offset 8.
                                myindex = arrayidx_1 * 4;
                                arrayidx_1++;
                                extra_current = extra_1;
                                reflectance_current = reflectance_1;
                                attributes_current = pointAttributes_1;
                            }
                            else
                            {
                                convert_current = convert;
                                myindex = arrayidx * 4;
                                arrayidx++;
                                extra_current = extra;
                                reflectance_current = reflectance_POINTs;
                                attributes_current = pointAttributes;
                            }

                            uint refl = cframe_.pcd_cpoints[ipoint].refl;


                            float x = cframe_.pcd_cpoints[ipoint].x;
                            float y = cframe_.pcd_cpoints[ipoint].y;
                            float z = cframe_.pcd_cpoints[ipoint].z;


                            // Reflectance and attributes go where the point goes in its buffer.
                            attributes_current.byteAttributeDic["facet"][myindex / 4] = cframe_.pcd_cpoints[ipoint].facet;
                            attributes_current.intAttributeDic["intensity"][myindex / 4] = cframe_.pcd_cpoints[ipoint].intensity;
                            attributes_current.intAttributeDic["is_2nd_return"][myindex / 4] = cframe_.pcd_cpoints[ipoint].is_2nd_return;
                            // The ushort cast keeps only the low 16 bits of refl before it is
                            // stored as an int.
                            reflectance_current[myindex / 4] = (ushort)refl;

                            // Only the first three of the point's four float slots are written;
                            // the fourth keeps whatever the new array held.
                            convert_current.myfloats[myindex + 0] = x;
                            convert_current.myfloats[myindex + 1] = y;
                            convert_current.myfloats[myindex + 2] = z;

                            // The order channel, scan_id, scan_idx, roi is the layout of the extra
                            // array passed with the mesh data.
                            extra_current[myindex + 0] = channel;
                            extra_current[myindex + 1] = scan_id;
                            extra_current[myindex + 2] = scan_idx;
                            extra_current[myindex + 3] = roi;
                        }

                        // A buffer is sent only if it got points. The lengths are given in used
                        // bytes (16 per point) and used ints (4 per point), not the arrays' full
                        // sizes. A frame whose points all went to the ROI buffer sends nothing on
                        // topic 0.
                        if (arrayidx > 0)
                        {
                            // The frame's start time is copied onto the attributes so it travels
                            // with this topic's mesh.
                            pointAttributes.timestamp = cframe_.ts_us_start;
                            PointCloud.Instance.LoadMeshFromWSWithTopic(mybytes, arrayidx * 16, extra, arrayidx * 4, 0, 0, (int)cframe_.frame_id, reflectance_POINTs, true, pointAttributes);
                        }

                        if (arrayidx_1 > 0)
                        {
                            pointAttributes_1.timestamp = cframe_.ts_us_start;
                            // Topic 1 carries the ROI points, with their own attribute and
                            // reflectance arrays.
                            PointCloud.Instance.LoadMeshFromWSWithTopic(mybytes_1, arrayidx_1 * 16, extra_1, arrayidx_1 * 4, 0, 1, (int)cframe_.frame_id, reflectance_1, true, pointAttributes_1);
                        }
                        // Marking the Unity time after the meshes are handed over makes the next
                        // frame's wait measure from this point.
                        Unity_ts_Old = DateTime.Now.Ticks;
                        mybytes_1 = null;    
                        extra_1 = null;
                    }

                // The UI and the slider are updated once per file, after all of its frames have
                // been sent.
                LocalDataController.Instance.Tip_FileName_Player.text = Path.GetFileName(files[iframe-1]);
                // A later run starts its loop at realFrameid, so after a pause it begins again
                // with this same file, files[iframe - 1].
                realFrameid = iframe;
                Slider_DataPlayer.mainSlider.value = iframe;
                // The slider value is read back as an int, so it matches iframe unless the slider
                // changes it.
                FrameIndex_ForRecord = (int)Slider_DataPlayer.mainSlider.value;
                LocalDataController.Instance.Tip_PlayProgress.text = "[ " + iframe.ToString() + " / " + MaxFrameCount +" ]";
                // Pause is checked before the yield, so a pause set during this Unity frame takes
                // effect only after the next file has been played. Breaking out with Pause set
                // also skips the restart at the end.
                if (Pause == true)
                {
                    break;
                }
                else
                {
                    // Yielding null plays at most one file per Unity frame, in addition to any
                    // WaitForSeconds between frames.
                    yield return null;
                }

                // Step mode plays exactly one file: the flag is used up, the player is paused, and
                // yield break leaves without the restart at the end.
                if (StepByStepFrame == true)
                {
                    StepByStepFrame = false;
                    Player_Pause();
                    yield break;
                }
            }
            // Reaching the end without a pause starts the set again from its first file.
            if (!Pause)
            {
                realFrameid = 1;
                Player_Play();
            }
        }

        /// <summary>
        /// Reads one point record into a fixed buffer. If the record is longer than the buffer,
        /// only the buffer's length is read and the rest is skipped. For example, a 32-byte record
        /// with a 30-byte buffer reads 30 bytes and seeks 2 forward, so the next read starts on the
        /// next record. If the record is shorter, only recordSize bytes are read and the buffer's
        /// tail keeps earlier bytes.
        /// </summary>
        private static void ReadPointRecord(FileStream fs, byte[] buffer, int recordSize)
        {
            int count = Math.Min(recordSize, buffer.Length);
            fs.Read(buffer, 0, count);
            if (recordSize > count)
                fs.Seek(recordSize - count, SeekOrigin.Current);
        }

        /// <summary>
        /// Iterator that yields one CframeXyz per frame, starting from the given file offset. The
        /// layout is chosen from byte 38 of the file's first 40 bytes: 4 selects 54-byte headers
        /// with 26-byte records, and 6, 8, 10, 12 or 15 select 70-byte headers with 30-byte
        /// records. Any other value yields nothing. At play speeds of 2 and up, frames whose
        /// frame_id is not a multiple of the speed are skipped.
        /// </summary>
        public IEnumerable<CframeXyz> GetcframeXYZ(string openfile, long offset)
        {
            CframeXyz framexyz = new CframeXyz();
            int innodatapacketheadcount = 70;
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                var innoxyz = new Draverix.BeltarixXyzPoint();
                var xyzp = new byte[30];
                var tempbuffer = new byte[40];
                // The layout is taken from the first packet of the file, at position 0, whatever
                // the offset is; the same byte is read as ModuleNumber in every later header.
                fs.Read(tempbuffer, 0, 40);
                byte msgid = tempbuffer[38];
                switch (msgid)
                {
                    case 4:
                        innodatapacketheadcount = 54;
                        xyzp = new byte[26];
                        break;
                    case 6:
                    case 8:
                    case 10:
                    case 12:
                    case 15:
                        innodatapacketheadcount = 70;
                        xyzp = new byte[30];
                        break;
                }
 
                int preFrame_id = 0;
                // Each packet header must begin with these two bytes, read little-endian, or the
                // walk ends.
                ushort magicnumber = 0x176A;
                uint subframe_size = 0;
                double ts_start_us = 0, ts_end_us = 0;
                var frame_idx = (ulong)0;
                uint item_number = 0;
                ushort item_size = 0;
                bool is_reflec_mode = false;
                // Sized to the chosen header length, so each read below takes exactly one header.
                var innodatapacketheader = new byte[innodatapacketheadcount];
 
                ushort is_wave;

                int Innoreadedpackts = 0, read_size = 0;
                // These fields are the starting values; idx, both timestamps, item_number and
                // conf_level are rewritten from the packets as frames are built.
                beltarix_cframe_header innocframeheaer = new beltarix_cframe_header
                {
                    version = 7,
                    flags = 0,
                    checksum = 0,
                    idx = 0,
                    sub_idx = 0,
                    sub_seq = 0,
                    ts_us_start = 0,
                    ts_us_end = 0,
                    type = 2,
                    topic = 0,
                    item_number = 0,
                    conf_level = 0xff,
                    source_id = 0
                };


                // One MAXPOINTS-sized array holds the points of the frame being built and is
                // reused for every frame.
                beltarix_point[] beltarix_points = new beltarix_point[SysConfig.Instance.MAXPOINTS];
                // After the 40-byte peek, reading starts at the caller's offset, which must fall
                // on a packet header.
                fs.Seek(offset, SeekOrigin.Begin);
                bool currentcframe = true;

                // Version 4 layout: 54-byte headers and 26-byte point records.
                if (msgid == 4)
                    while (true)
                    {
                        // Clearing first means a short read at the end of the file leaves zeros,
                        // not the previous header, in the unread bytes.
                        Array.Clear(innodatapacketheader, 0, (int)54);
                        int packetbytesread = fs.Read(innodatapacketheader, 0, innodatapacketheadcount);
                        read_size += innodatapacketheadcount;
                        // A short header read marks the end of the file. The frame under
                        // construction is yielded only if more than one packet was decoded into
                        // it, and its end time is the last packet's start time.
                        if (packetbytesread < innodatapacketheadcount)
                        {
                            if (Innoreadedpackts > 1)
                            {
                                innocframeheaer.ts_us_end = ts_start_us;
                                framexyz.innocframeheaer = innocframeheaer;
                                framexyz.points = beltarix_points;
                                yield return framexyz;
                                yield break;
                            }
                            else
                                yield break;
                        }

                        // A wrong magic means the stream is out of step; break jumps past both
                        // loops to the error tip and a final frame.
                        var magic = (ushort)(innodatapacketheader[0] | innodatapacketheader[1] << 8);
                        if ((magic != magicnumber))
                        {
                            break;
                        }

                        // subframe_size is a 32-bit little-endian value from bytes 10 to 13. It is
                        // used only to seek past a packet that is being skipped.
                        subframe_size = (uint)(innodatapacketheader[10] | innodatapacketheader[11] << 8 | (innodatapacketheader[12] | innodatapacketheader[13] << 8) << 16);
                        // Bytes 16 to 23 hold the packet's start time as a double. The point
                        // timestamps below are computed from it.
                        ts_start_us = BitConverter.ToDouble(innodatapacketheader, 16);
                        byte packetnumber = innodatapacketheader[24];
                        byte totalpackets = innodatapacketheader[25];
                        // The frame index is 64 bits from bytes 26 to 33, little-endian. For
                        // example, byte 26 set to 5 with the others 0 gives 5.
                        frame_idx = (uint)(innodatapacketheader[26] | innodatapacketheader[27] << 8 | (innodatapacketheader[28] | innodatapacketheader[29] << 8) << 16) | (ulong)(innodatapacketheader[30] | innodatapacketheader[31] << 8) << 32 | (ulong)(innodatapacketheader[32] | innodatapacketheader[33] << 8) << 48;
                        byte cprc = innodatapacketheader[34];
                        byte CQid = innodatapacketheader[35];
                        var ModuleNumber = innodatapacketheader[38];
                        // The point count is 24 bits from bytes 39 to 41, and the record size is
                        // 16 bits from bytes 42 and 43. For example, bytes 0x10, 0x02, 0x00 give
                        // 528 points.
                        item_number = (uint)(innodatapacketheader[41] << 16 | innodatapacketheader[40] << 8 | innodatapacketheader[39]);
                        item_size = (ushort)(innodatapacketheader[42] | innodatapacketheader[43] << 8);
                        is_wave = (ushort)(innodatapacketheader[48] | innodatapacketheader[49] << 8);
                        // From is_wave, bit 1 selects reflectance mode, bits 5 and 6 give the
                        // confidence level, and bit 12 adds 4 to every channel number. For
                        // example, 0x1022 gives reflectance mode, level 1, and channels 4 to 7.
                        is_reflec_mode = (((is_wave >> 1) & 0x1) == 1);
                        innocframeheaer.conf_level = (byte)((is_wave >> 5) & 0x3);
                        byte isLastFourChannel = (byte)(is_wave >> 12 & 0x1);
                        byte Sync_lost_counter = innodatapacketheader[50];
                        byte hostpc_lostpkts = innodatapacketheader[51];
                        var owlpc_lostpkts = (ushort)(innodatapacketheader[52] | innodatapacketheader[53] << 8);

                        // frame_id is a class member that counts changes of frame index. It is the
                        // counter frame skipping uses, and it keeps growing across calls. Only the
                        // low 32 bits are compared: the sequence 100, 100, 101 adds one at 100
                        // (preFrame_id starts at 0) and one at 101.
                        if (preFrame_id != (int)frame_idx)
                        {
                            frame_id += 1;
                            preFrame_id = (int)frame_idx;
                        }

                        // Innoreadedpackts is zero at the start of the walk and after every frame
                        // boundary, so this packet opens the frame with its own index and start
                        // time.
                        if (Innoreadedpackts == 0)
                        {
                            innocframeheaer.idx = frame_idx;
                            innocframeheaer.ts_us_start = ts_start_us;

                            // The offset is where the wanted frame starts, so that frame is yielded.
                            currentcframe = true;
                        }

                        // A new frame index closes the frame being built. That frame is yielded
                        // with the new packet's start time as its end. Then the array and count
                        // are reset, and the new packet's points go into the emptied array.
                        if (innocframeheaer.idx != frame_idx)
                        {
                            innocframeheaer.ts_us_end = ts_start_us;
                            framexyz.innocframeheaer = innocframeheaer;
                            framexyz.points = beltarix_points;

                            if (currentcframe == true)
                            {
                                // The yielded object references beltarix_points, which is cleared once
                                // the consumer asks for the next frame. Consumers must finish with
                                // the points before advancing.
                                yield return framexyz;
                            }
                            else
                                currentcframe = true;
                            // Clearing here, after the yield, is what makes a consumer's reference
                            // to the points go stale on its next request.
                            Array.Clear(beltarix_points, 0, beltarix_points.Length);
                            Innoreadedpackts = 0;
                            innocframeheaer.idx = frame_idx;
                            innocframeheaer.ts_us_start = ts_start_us;
                            innocframeheaer.item_number = 0;

                            read_size = 0;
                        }
                        // At speed 2 and up, only packets of frames whose frame_id is a multiple
                        // of the speed are decoded. At speed 3, frames 3, 6 and 9 are kept. A
                        // skipped packet leaves Innoreadedpackts at zero, so each of its packets
                        // restarts the header at its own index, and the skipped frame is never
                        // yielded on its own.
                        if (LocalDataController.Instance.PlaySpeed >= 2 && (frame_id % LocalDataController.Instance.PlaySpeed) != 0)
                        {
                            // The header has already been read, so the seek moves subframe_size
                            // less those 54 bytes. This only lands on the next header if
                            // subframe_size counts the header as well.
                            fs.Seek(fs.Position + subframe_size - 54, SeekOrigin.Begin);
                        }
                        else
                        {
                            // Counts packets decoded into the current frame; the end-of-file test
                            // above uses this count.
                            Innoreadedpackts++;

                            for (uint ipoint = 0; ipoint < item_number; ipoint++)
                            {
                                // Every record is read in full, even when the point is dropped
                                // below, so the stream stays aligned with the next record or
                                // header.
                                ReadPointRecord(fs, xyzp, item_size);
                                read_size += item_size;
                                // Bytes 0 to 15 of a record are four floats: x, y, z and radius.
                                // Bytes 16 and 17 hold the point's time offset in steps of 10.
                                innoxyz.x = BitConverter.ToSingle(xyzp, 0);
                                innoxyz.y = BitConverter.ToSingle(xyzp, 4);
                                innoxyz.z = BitConverter.ToSingle(xyzp, 8);
                                innoxyz.radius = BitConverter.ToSingle(xyzp, 12);
                                innoxyz.ts_10us = (ushort)(xyzp[16] | xyzp[17] << 8);
                                // In this layout, bits 0 to 8 of bytes 18 and 19 hold the scan id,
                                // bits 9 and 10 the ROI value, and bits 11 to 13 the facet.
                                ushort DWORD4_14 = (ushort)(xyzp[18] | xyzp[19] << 8);
                                innoxyz.scan_id = (ushort)(DWORD4_14 & 0x1FF);
                                innoxyz.in_roi = (byte)((DWORD4_14 >> 9) & 0x3);
                                innoxyz.facet = (byte)((DWORD4_14 >> 11) & 0x7);
                                // The 32-bit word at bytes 20 to 23 packs the following fields:
                                // bit 0 is the second return, bits 1 to 14 the scan index, bits 15
                                // to 23 the 9-bit reflectance, bits 24 and 25 the type, bits 26 to
                                // 29 the elongation, and bits 30 and 31 the channel.
                                var DWORD4_17 = (uint)(xyzp[20] | xyzp[21] << 8 | (xyzp[22] | xyzp[23] << 8) << 16);
                                innoxyz.is_2nd_return = (byte)(DWORD4_17 & 0x1);
                                innoxyz.scan_idx = (DWORD4_17 >> 1) & 0x3FFF;
                                innoxyz.refl = (ushort)((DWORD4_17 >> 15) & 0x1FF);
                                innoxyz.type = (byte)((DWORD4_17 >> 24) & 0x3);
                                innoxyz.elongation = (byte)((DWORD4_17 >> 26) & 0xF);
                                // The 2-bit channel plus 4 from header bit 12 covers channels 0 to
                                // 7. For example, field 2 with the flag set gives channel 6.
                                innoxyz.channel = (byte)(((DWORD4_17 >> 30) & 0x3) + (4 * isLastFourChannel));


                                // The ring id is read only when the records are long enough to
                                // hold bytes 24 and 25.
                                if (item_size >= 26)
                                {
                                    innoxyz.ring_id = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyzp, 24);
                                }

                                // A point with a radius of 0 or less is dropped, and item_number
                                // does not advance, so the stored points stay packed.
                                if (innoxyz.radius <= 0)
                                {
                                    continue;
                                }

                                uint myindex = innocframeheaer.item_number;
                                // Points beyond MAXPOINTS in one frame are dropped, not wrapped,
                                // and the later records are still read.
                                if (myindex >= beltarix_points.Length)
                                {
                                    continue;
                                }
                                // While SkipFrameTimer is at least 1, every point is dropped
                                // unless realFrameid has reached MaxFrameCount - 1, so frames
                                // still come out, but empty.
                                if ((Instance.SkipFrameTimer >= 1) && (realFrameid < MaxFrameCount - 1))
                                {
                                    continue;
                                }
                                beltarix_points[myindex].radius = innoxyz.radius;
                                beltarix_points[myindex].x = innoxyz.x;
                                beltarix_points[myindex].y = innoxyz.y;
                                beltarix_points[myindex].z = innoxyz.z;
                                beltarix_points[myindex].radius = innoxyz.radius;
                                // The point's time within the frame, in units of 10 of the
                                // packet's time steps: the 10-step offset times 0.1, plus the
                                // packet's distance from the frame start times 0.01. For example,
                                // an offset of 250 and a packet 2000 after the frame start give 25
                                // + 20 = 45.
                                beltarix_points[myindex].ts_100us = (uint)(innoxyz.ts_10us * 0.1f + (((ts_start_us - innocframeheaer.ts_us_start) * 0.01f)));
                                // The absolute time: the packet start divided by 1,000,000 plus
                                // the 10-step offset divided by 100,000. For example, 3,000,000
                                // and 250 give 3.0025.
                                beltarix_points[myindex].ts_us_start = (ts_start_us / 1000000) + (innoxyz.ts_10us / 100000.0);
                                beltarix_points[myindex].scan_id = innoxyz.scan_id;
                                beltarix_points[myindex].scan_idx = innoxyz.scan_idx;

                                // flags starts as the channel number, and an ROI value of 3 sets
                                // bit 3, so channel 5 in ROI 3 gives 13.
                                beltarix_points[myindex].flags = innoxyz.channel;
                                beltarix_points[myindex].channel = (byte)innoxyz.channel;
                                beltarix_points[myindex].facet = (byte)innoxyz.facet;
                                beltarix_points[myindex].multi_return = beltarix_points[myindex].is_2nd_return = (byte)innoxyz.is_2nd_return;

                                beltarix_points[myindex].elongation = (byte)innoxyz.elongation;
                                beltarix_points[myindex].in_roi = (byte)innoxyz.in_roi;

                                if (innoxyz.in_roi == 3)
                                {
                                    beltarix_points[myindex].flags |= ((uint)1 << 3);
                                }

                                // The 9-bit value fills refl in reflectance mode and intensity
                                // otherwise; the other field keeps the value left by the last
                                // Array.Clear.
                                if (is_reflec_mode == true)
                                    beltarix_points[myindex].refl = innoxyz.refl;
                                else
                                    beltarix_points[myindex].intensity = innoxyz.refl;

                                // The count rises only for stored points, and it doubles as the
                                // slot for the next one.
                                innocframeheaer.item_number++;
                                // Zeroing the record buffer means a record shorter than the buffer
                                // leaves zeros, not the last point's bytes, in its tail.
                                Array.Clear(xyzp, 0, xyzp.Length);
                            }
                        }
                    }

                else if (msgid == 6 || msgid == 8 || msgid == 10 || msgid == 12 || msgid == 15)
                    while (true)
                    {
                        // Layouts 6, 8, 10, 12 and 15: 70-byte headers and 30-byte records. The
                        // header and frame handling is the same as in the version 4 loop above.
                        Array.Clear(innodatapacketheader, 0, (int)70);
 
                        int packetbytesread = fs.Read(innodatapacketheader, 0, innodatapacketheadcount);
                        read_size += innodatapacketheadcount;
                        if (packetbytesread < innodatapacketheadcount)
                        {
                            if (Innoreadedpackts > 1)
                            {
                                innocframeheaer.ts_us_end = ts_start_us;
                                framexyz.innocframeheaer = innocframeheaer;
                                framexyz.points = beltarix_points;
                                yield return framexyz;
                                yield break;
                            }
                            else
                                yield break;
                        }

                        // As in the version 4 loop, a wrong magic breaks out to the error tip and
                        // a final frame.
                        var magic = (ushort)(innodatapacketheader[0] | innodatapacketheader[1] << 8);
                        if ((magic != magicnumber))
                        {
                            break;
                        }

                        subframe_size = (uint)(innodatapacketheader[10] | innodatapacketheader[11] << 8 | (innodatapacketheader[12] | innodatapacketheader[13] << 8) << 16);
                        ts_start_us = BitConverter.ToDouble(innodatapacketheader, 16);
                        byte packetnumber = innodatapacketheader[24];
                        byte totalpackets = innodatapacketheader[25];
                        frame_idx = (uint)(innodatapacketheader[26] | innodatapacketheader[27] << 8 | (innodatapacketheader[28] | innodatapacketheader[29] << 8) << 16) | (ulong)(innodatapacketheader[30] | innodatapacketheader[31] << 8) << 32 | (ulong)(innodatapacketheader[32] | innodatapacketheader[33] << 8) << 48;
                        byte cprc = innodatapacketheader[34];
                        byte CQid = innodatapacketheader[35];
                        var ModuleNumber = innodatapacketheader[38];
                        item_number = (uint)(innodatapacketheader[41] << 16 | innodatapacketheader[40] << 8 | innodatapacketheader[39]);
                        item_size = (ushort)(innodatapacketheader[42] | innodatapacketheader[43] << 8);
                        is_wave = (ushort)(innodatapacketheader[48] | innodatapacketheader[49] << 8);
                        is_reflec_mode = (((is_wave >> 1) & 0x1) == 1);
                        innocframeheaer.conf_level = (byte)((is_wave >> 5) & 0x3);
                        byte isLastFourChannel = (byte)(is_wave >> 12 & 0x1);
                        byte Sync_lost_counter = innodatapacketheader[50];
                        byte hostpc_lostpkts = innodatapacketheader[51];
                        var owlpc_lostpkts = (ushort)(innodatapacketheader[52] | innodatapacketheader[53] << 8);

                        if (preFrame_id != (int)frame_idx)
                        {
                            frame_id += 1;
                            preFrame_id = (int)frame_idx;
                        }

                        if (Innoreadedpackts == 0)
                        {
                            innocframeheaer.idx = frame_idx;
                            innocframeheaer.ts_us_start = ts_start_us;

                            currentcframe = true;
                        }


                        if (innocframeheaer.idx != frame_idx)
                        {
                            innocframeheaer.ts_us_end = ts_start_us;
                            framexyz.innocframeheaer = innocframeheaer;
                            framexyz.points = beltarix_points;


                            if (currentcframe == true)
                            {
                                yield return framexyz;
                            }
                            else
                                currentcframe = true;


                            Array.Clear(beltarix_points, 0, beltarix_points.Length);
                            Innoreadedpackts = 0;
                            innocframeheaer.idx = frame_idx;
                            innocframeheaer.ts_us_start = ts_start_us;
                            innocframeheaer.item_number = 0;

                            read_size = 0;
                        }
                        // This is the same frame skip as above, except that the seek subtracts the
                        // 70-byte header.
                        if (LocalDataController.Instance.PlaySpeed >= 2 && (frame_id % LocalDataController.Instance.PlaySpeed) != 0)
                        {
                            fs.Seek(fs.Position + subframe_size - 70, SeekOrigin.Begin);
                        }
                        else
                        {
                            Innoreadedpackts++;
                            for (uint ipoint = 0; ipoint < item_number; ipoint++)
                            {
                                ReadPointRecord(fs, xyzp, item_size);
                                read_size += item_size;
                                innoxyz.x = BitConverter.ToSingle(xyzp, 0);
                                innoxyz.y = BitConverter.ToSingle(xyzp, 4);
                                innoxyz.z = BitConverter.ToSingle(xyzp, 8);
                                innoxyz.radius = BitConverter.ToSingle(xyzp, 12);
                                innoxyz.ts_10us = (ushort)(xyzp[16] | xyzp[17] << 8);
                                // In this layout, bits 0 to 9 hold the scan id, bits 10 and 11 the
                                // ROI value, bits 12 to 14 the facet, and bit 15 the multi-return
                                // flag.
                                ushort DWORD4_14 = (ushort)(xyzp[18] | xyzp[19] << 8);

                                innoxyz.scan_id = (ushort)(DWORD4_14 & 0x3FF);
                                innoxyz.in_roi = (byte)((DWORD4_14 >> 10) & 0x3);
                                innoxyz.facet = (byte)((DWORD4_14 >> 12) & 0x7);
                                innoxyz.multi_return = (byte)((xyzp[19] >> 7) & 0x1);

                                // The 16-bit word at bytes 20 and 21 holds the scan index in bits
                                // 0 to 13 and the type in bits 14 and 15.
                                var DWORD4_19 = (ushort)(xyzp[20] | xyzp[21] << 8);
                                innoxyz.scan_idx = (ushort)(DWORD4_19 & (0x3FFF));
                                innoxyz.type = (byte)((DWORD4_19 >> 14) & 0x3);

                                // Reflectance and intensity have their own 16-bit fields at bytes
                                // 22 and 24, so here both are stored whatever the reflectance mode
                                // is.
                                innoxyz.refl = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyzp, 22);
                                innoxyz.intensity = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyzp, 24);
                                // In byte 26, the low 7 bits are the elongation and the top bit is
                                // the second return. The low 2 bits of byte 27 are the channel,
                                // again raised by 4 when header bit 12 is set.
                                innoxyz.elongation = (byte)(xyzp[26] & 0x7F);
                                innoxyz.is_2nd_return = (byte)(xyzp[26] >> 7);
                                innoxyz.channel = (byte)((xyzp[27] & 0x3) + (4 * isLastFourChannel));

                                // The 30-byte records always hold a ring id at bytes 28 and 29.
                                innoxyz.ring_id = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyzp, 28);

                                if (innoxyz.radius <= 0)
                                {
                                    continue;
                                }

                                uint myindex = innocframeheaer.item_number;
                                if (myindex >= beltarix_points.Length)
                                {
                                    continue;
                                }
                                if ((Instance.SkipFrameTimer >= 1) && (realFrameid < MaxFrameCount - 1))
                                {
                                    continue;
                                }

                                beltarix_points[myindex].x = innoxyz.x;
                                beltarix_points[myindex].y = innoxyz.y;
                                beltarix_points[myindex].z = innoxyz.z;
                                beltarix_points[myindex].radius = innoxyz.radius;
                                beltarix_points[myindex].ts_100us = (uint)(innoxyz.ts_10us * 0.1f + (((ts_start_us - innocframeheaer.ts_us_start) * 0.01f)));
                                beltarix_points[myindex].ts_us_start = (ts_start_us / 1000000) + (innoxyz.ts_10us / 100000.0);
                                beltarix_points[myindex].scan_id = innoxyz.scan_id;
                                beltarix_points[myindex].scan_idx = innoxyz.scan_idx;

                                beltarix_points[myindex].flags = innoxyz.channel;
                                beltarix_points[myindex].channel = (byte)innoxyz.channel;
                                beltarix_points[myindex].facet = (byte)innoxyz.facet;
                                beltarix_points[myindex].multi_return = beltarix_points[myindex].is_2nd_return = (byte)innoxyz.is_2nd_return;

                                beltarix_points[myindex].elongation = (byte)innoxyz.elongation;
                                beltarix_points[myindex].in_roi = (byte)innoxyz.in_roi;

                                if (innoxyz.in_roi == 3)
                                {
                                    beltarix_points[myindex].flags |= ((uint)1 << 3);
                                }
                                beltarix_points[myindex].refl = innoxyz.refl;
                                beltarix_points[myindex].intensity = innoxyz.intensity;
                                innocframeheaer.item_number++;
                                Array.Clear(xyzp, 0, xyzp.Length);
                            }
                        }
                    }
                else
                    yield break;
                // This is reached only through a bad magic. After the error tip, which gets
                // realFrameid, the partly built frame is still yielded with the last packet's
                // start time as its end.
                MonoSingleton<LocalDataConverterUIController>.Instance.Error_BeltarixDatePacke_Tip(realFrameid);
                innocframeheaer.ts_us_end = ts_start_us;
                framexyz.innocframeheaer = innocframeheaer;
                framexyz.points = beltarix_points;

                yield return framexyz;
                yield break;
            }
        }

        /// <summary>
        /// Iterator over the whole file from position 0 that yields one Cframe of Draverix.XyzPoint
        /// per frame index. It never skips frames by play speed. The header size comes from the
        /// version byte 7 of the first packet: 4 gives 54-byte headers with 26-byte records, and
        /// any other value gives 70 and 30. A wrong magic throws instead of ending quietly.
        /// </summary>
        public IEnumerable<Cframe> Getcframe(string openfile)
        {
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                var innoxyz = new Draverix.BeltarixXyzPoint();

                var xyzp = new byte[30];

                var tempbuffer = new byte[40];
                fs.Read(tempbuffer, 0, 40);
                // potical_type is read but not used further; only the version decides the layout.
                uint potical_type = tempbuffer[28];
                uint msg_version = tempbuffer[7];
                int innodatapacketheadcount = 70;
                if (msg_version == 4)
                {
                    innodatapacketheadcount = 54;
                    xyzp = new byte[26];
                }
                // The 40-byte peek is undone, so the walk always starts at the file's first
                // header.
                fs.Seek(0, SeekOrigin.Begin);

                int preFrame_id = 0;
                ushort magicnumber = 0x176A;

                double ts_start_us = 0, ts_end_us = 0;
                var frame_idx = (ulong)0;

                var innodatapacketheader = new byte[innodatapacketheadcount];
                var point = new Draverix.XyzPoint();

                ushort is_wave;

                int Innoreadedpackts = 0, read_size = 0;
                Draverix.cframe_header innocframeheaer = new Draverix.cframe_header
                {
                    version = 7,
                    flags = 0,
                    checksum = 0,
                    idx = 0,
                    sub_idx = 0,
                    sub_seq = 0,
                    ts_us_start = 0,
                    ts_us_end = 0,
                    type = 2,     //BELTARIX_XYZ,
                    topic = 0,
                    item_number = 0,
                    conf_level = 0xff,
                    source_id = 0
                };


                // As in the other readers, one array is reused for every frame; only the Cframe
                // wrapper is new for each yield.
                Draverix.XyzPoint[] xyzpoint = new Draverix.XyzPoint[SysConfig.Instance.MAXPOINTS];

                bool currentcframe = true;

                while (true)
                {
                    Array.Clear(innodatapacketheader, 0, innodatapacketheader.Length);

                    int packetbytesread = fs.Read(innodatapacketheader, 0, innodatapacketheadcount);
                    // Here Innoreadedpackts counts bytes, both headers and records, plus one per
                    // packet, rather than packets.
                    Innoreadedpackts += innodatapacketheadcount;
                    if (packetbytesread < innodatapacketheadcount)
                    {
                        // The count already includes this header's size, so the test always passes
                        // and a final frame is yielded at the end of the file, even if it has no
                        // points.
                        if (Innoreadedpackts > 1)
                        {
                            innocframeheaer.ts_us_end = ts_start_us;
                            Cframe one_cframe = new Cframe();
                            one_cframe.cframeheader = innocframeheaer;
                            one_cframe.points = xyzpoint;
                            yield return one_cframe;
                            yield break;
                        }
                        else
                            yield break;
                    }

                    var magic = (ushort)(innodatapacketheader[0] | innodatapacketheader[1] << 8);
                    if ((magic != magicnumber))
                    {
                        // A wrong magic stops the walk with an exception naming the magic,
                        // version, file size and position, so callers must handle it.
                        throw new Exception($"  !!!bad head magic:0x{magic:x}, expected:0x176a, msg_version=" + msg_version + ",Size=" + fs.Length + ",CurPos=" + fs.Position + ",Innoreadedpackts" + Innoreadedpackts);
                    }


                    ushort packageindex = (ushort)(innodatapacketheader[2] | innodatapacketheader[3] << 8);

                    var packet_size = (ushort)(innodatapacketheader[4] | innodatapacketheader[5] << 8);
                    // The version is refreshed from every packet and steers the record decoding
                    // below, but the header length stays the one chosen from the first packet.
                    msg_version = innodatapacketheader[7];
                    var counter = (uint)(innodatapacketheader[8] | innodatapacketheader[9] << 8);
                    var subframe_size = (uint)(innodatapacketheader[10] | innodatapacketheader[11] << 8 | (innodatapacketheader[12] | innodatapacketheader[13] << 8) << 16);
                    ts_start_us = BitConverter.ToDouble(innodatapacketheader, 16);
                    byte packetnumber = innodatapacketheader[24];
                    byte totalpackets = innodatapacketheader[25];
                    frame_idx = (ulong)(innodatapacketheader[26] | innodatapacketheader[27] << 8 | (innodatapacketheader[28] | innodatapacketheader[29] << 8) << 16 | (innodatapacketheader[30] | innodatapacketheader[31] << 8) << 32 | (innodatapacketheader[32] | innodatapacketheader[33] << 8) << 48);
                    byte cprc = innodatapacketheader[34];
                    byte CQid = innodatapacketheader[35];
                    var ModuleNumber = innodatapacketheader[38];
                    var item_number = (uint)(innodatapacketheader[41] << 16 | innodatapacketheader[40] << 8 | innodatapacketheader[39]);
                    var item_size = (ushort)(innodatapacketheader[42] | innodatapacketheader[43] << 8);
                    is_wave = (ushort)(innodatapacketheader[48] | innodatapacketheader[49] << 8);
                    // The confidence level is taken from is_wave only for version 7 packets; other
                    // versions keep the last value.
                    if (msg_version == 7)
                    {
                        innocframeheaer.conf_level = (byte)((is_wave >> 5) & 0x3);
                    }
                    var Sync_lost_counter = innodatapacketheader[50];
                    var hostpc_lostpkts = innodatapacketheader[51];
                    var owlpc_lostpkts = (ushort)(innodatapacketheader[52] | innodatapacketheader[53] << 8);


                    // This is the same class-wide frame_id counting as in GetcframeXYZ, although
                    // nothing here skips frames by it.
                    if (preFrame_id != (int)frame_idx)
                    {
                        frame_id += 1;
                        preFrame_id = (int)frame_idx;
                    }

                    // The byte count equals one header size only on the file's first header,
                    // because after a frame boundary the count is raised again before the next
                    // test.
                    if (Innoreadedpackts == innodatapacketheadcount)
                    {
                        innocframeheaer.idx = frame_idx;
                        innocframeheaer.ts_us_start = ts_start_us;

                        currentcframe = true;
                    }

                    // A change of frame index yields the built frame and resets the array, as in
                    // GetcframeXYZ; the new packet's points then fill the emptied array.
                    if (innocframeheaer.idx != frame_idx)
                    {
                        innocframeheaer.ts_us_end = ts_start_us;

                        Cframe theframe = new Cframe();
                        theframe.cframeheader = innocframeheaer;
                        theframe.points = xyzpoint;

                        if (currentcframe == true)
                        {
                            yield return theframe;
                        }
                        else
                            currentcframe = true;


                        Array.Clear(xyzpoint, 0, xyzpoint.Length);
                        Innoreadedpackts = 0;
                        innocframeheaer.idx = frame_idx;
                        innocframeheaer.ts_us_start = ts_start_us;
                        innocframeheaer.item_number = 0;

                        read_size = 0;
                    }

                    Innoreadedpackts++;
                    for (uint ipoint = 0; ipoint < item_number; ipoint++)
                    {

                        // Unlike GetcframeXYZ, every version is decoded with the 32-bit word at
                        // byte 20. The channel's high bit comes from bit 2 of record byte 27, not
                        // from the header, except in version 4's 26-byte records, which hold
                        // elongation and channel in that word, as GetcframeXYZ reads them.
                        ReadPointRecord(fs, xyzp, item_size);
                        Innoreadedpackts += item_size;
                        innoxyz.x = BitConverter.ToSingle(xyzp, 0);
                        innoxyz.y = BitConverter.ToSingle(xyzp, 4);
                        innoxyz.z = BitConverter.ToSingle(xyzp, 8);
                        innoxyz.radius = BitConverter.ToSingle(xyzp, 12);
                        innoxyz.ts_10us = (uint)(xyzp[16] | xyzp[17] << 8);
                        point.ts_10us_start = innoxyz.ts_10us;
                        ushort DWORD4_TXT = (ushort)(xyzp[18] | xyzp[19] << 8);
                        // The scan id is taken as 10 bits, with ROI in bits 10 and 11 and facet in
                        // bits 12 to 14, for every version, including version 4.
                        innoxyz.scan_id = (ushort)(DWORD4_TXT & (0x3FF));
                        innoxyz.in_roi = (byte)((DWORD4_TXT >> 10) & 0x3);
                        innoxyz.facet = (byte)((DWORD4_TXT >> 12) & 0x7);
                        if (msg_version == 4)
                        {
                            innoxyz.multi_return = (byte)((xyzp[19] >> 7) & 0x1);
                        }
                        var DWORD4_18 = (uint)(xyzp[20] | xyzp[21] << 8 | (xyzp[22] | xyzp[23] << 8) << 16);
                        innoxyz.is_2nd_return = (byte)(DWORD4_18 & 0x1);
                        innoxyz.scan_idx = (DWORD4_18 >> 1) & 0x3FFF;

                        // The 9-bit reflectance sits in bits 15 to 23 of the word, and the type in
                        // bits 24 and 25.
                        innoxyz.refl = (ushort)((DWORD4_18 >> 15) & 0x1FF);
                        innoxyz.type = (byte)((DWORD4_18 >> 24) & 0x3);

                        // For version 4, the elongation comes from bits 26 to 29 of the word;
                        // otherwise it is the low 4 bits of byte 26.
                        byte Channel_bytes_29 = (byte)(msg_version == 4 ? DWORD4_18 >> 26 : xyzp[26]);
                        innoxyz.elongation = (ushort)(Channel_bytes_29 & 0xF);
                        var isLastFourChannel = msg_version == 4 ? (is_wave >> 12) & 0x1 : ((xyzp[27] >> 2) & 0x1);
                        innoxyz.channel = (ushort)((msg_version == 4 ? (int)(DWORD4_18 >> 30) : xyzp[27] & 0x3) + (4 * isLastFourChannel));
                        if (item_size >= 26)
                        {
                            innoxyz.ring_id = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyzp, 24);
                        }

                        // These are the same drops as in GetcframeXYZ: a radius of 0 or less,
                        // overflow past MAXPOINTS, and SkipFrameTimer before the last frames. The
                        // record was read in all three cases.
                        if (innoxyz.radius <= 0)
                        {
                            continue;
                        }
                        uint myindex = innocframeheaer.item_number;
                        if (myindex >= xyzpoint.Length)
                        {
                            continue;
                        }
                        if ((SkipFrameTimer >= 1) && (realFrameid < MaxFrameCount - 1))
                        {
                            continue;
                        }
                        xyzpoint[myindex].channel = innoxyz.channel;
                        xyzpoint[myindex].elongation = innoxyz.elongation;
                        xyzpoint[myindex].facet = innoxyz.facet;
                        xyzpoint[myindex].in_roi = innoxyz.in_roi;
                        xyzpoint[myindex].multi_return = (byte)innoxyz.is_2nd_return;
                        xyzpoint[myindex].refl = innoxyz.refl;

                        xyzpoint[myindex].scan_id = innoxyz.scan_id;
                        xyzpoint[myindex].scan_idx = innoxyz.scan_idx;
                        // Every point of a packet gets the packet's start time, not a time of its
                        // own.
                        xyzpoint[myindex].ts_10us_start = ts_start_us;
                        xyzpoint[myindex].type = innoxyz.type;
                        xyzpoint[myindex].x = innoxyz.x;
                        xyzpoint[myindex].y = innoxyz.y;
                        xyzpoint[myindex].z = innoxyz.z;
                        innocframeheaer.item_number++;

                        Array.Clear(xyzp, 0, xyzp.Length);
                    }




                }
            }
        }

        /// <summary>
        /// Yields beltarix_cframe_pcd frames from offset, using the newer record layout for all
        /// versions, but for version 4's 26-byte records, whose elongation, second return, channel
        /// and ring id are read where GetcframeXYZ reads them. The version comes from byte 7 of the
        /// first header. A bad magic ends the walk with an error tip and a final frame instead of
        /// an exception.
        /// </summary>
        public IEnumerable Getcframe_Velnovik(string openfile, long offset)
        {

            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                var innoxyz = new Draverix.BeltarixPcdPoint();

                byte[] xyzp = new byte[30];

                var tempbuffer = new byte[40];
                // The version is taken from the file's first packet, and then reading moves to the
                // offset, so a file with mixed versions is sized by its first packet.
                fs.Read(tempbuffer, 0, 40);
                fs.Seek(offset, SeekOrigin.Begin);
                uint potical_type = tempbuffer[28];
                uint msg_version = tempbuffer[7];
                int innodatapacketheadcount = 70;
                // Version 4 selects 54-byte headers and 26-byte records, version 5 and up select
                // 70 and 30, and lower versions keep the 70 and 30 defaults.
                if (msg_version == 4)
                {
                    innodatapacketheadcount = 54;
                    xyzp = new byte[26];
                }

                if (msg_version >= 5)
                {
                    innodatapacketheadcount = 70;
                    xyzp = new byte[30];
                }

                int preFrame_id = 0;
                ushort magicnumber = 0x176A;

                double ts_start_us = 0, ts_end_us = 0;
                var frame_idx = (ulong)0;

                var innodatapacketheader = new byte[innodatapacketheadcount];
                ushort is_wave;

                int Innoreadedpackts = 0, read_size = 0;
                beltarix_cframe_header innocframeheaer = new beltarix_cframe_header
                {
                    version = 7,
                    flags = 0,
                    checksum = 0,
                    idx = 0,
                    sub_idx = 0,
                    sub_seq = 0,
                    ts_us_start = 0,
                    ts_us_end = 0,
                    type = 2,     //BELTARIX_XYZ,
                    topic = 0,
                    item_number = 0,
                    conf_level = 0xff,
                    source_id = 0
                };


                beltarix_point[] xyzpoint = new beltarix_point[SysConfig.Instance.MAXPOINTS];


                bool currentcframe = true;

                bool is_reflec_mode = false;
                uint subframe_size;
                ulong BeltarixError;
                while (true)
                {
                    Array.Clear(innodatapacketheader, 0, innodatapacketheader.Length);

                    int packetbytesread = fs.Read(innodatapacketheader, 0, innodatapacketheadcount);
                    // As in Getcframe, this counts header and record bytes, so the end-of-file
                    // test always passes and a final frame is always yielded.
                    Innoreadedpackts += innodatapacketheadcount;
                    if (packetbytesread < innodatapacketheadcount)
                    {
                        if (Innoreadedpackts > 1)
                        {
                            innocframeheaer.ts_us_end = ts_start_us;
                            beltarix_cframe one_pc_cframe = new beltarix_cframe();
                            one_pc_cframe.innocframeheaer = innocframeheaer;
                            one_pc_cframe.points = xyzpoint;
                            yield return one_pc_cframe;
                            yield break;
                        }
                        else
                            yield break;
                    }

                    var magic = (ushort)(innodatapacketheader[0] | innodatapacketheader[1] << 8);
                    if ((magic != magicnumber))
                    {
                        break;
                    }


                    ushort packageindex = (ushort)(innodatapacketheader[2] | innodatapacketheader[3] << 8);

                    var packet_size = (ushort)(innodatapacketheader[4] | innodatapacketheader[5] << 8);
                    msg_version = innodatapacketheader[7];

                    var counter = (uint)(innodatapacketheader[8] | innodatapacketheader[9] << 8);
                    subframe_size = (uint)(innodatapacketheader[10] | innodatapacketheader[11] << 8 | (innodatapacketheader[12] | innodatapacketheader[13] << 8) << 16);
                    ts_start_us = BitConverter.ToDouble(innodatapacketheader, 16);
                    byte packetnumber = innodatapacketheader[24];
                    byte totalpackets = innodatapacketheader[25];
                    frame_idx = (ulong)(innodatapacketheader[26] | innodatapacketheader[27] << 8 | (innodatapacketheader[28] | innodatapacketheader[29] << 8) << 16 | (innodatapacketheader[30] | innodatapacketheader[31] << 8) << 32 | (innodatapacketheader[32] | innodatapacketheader[33] << 8) << 48);
                    byte cprc = innodatapacketheader[34];
                    byte CQid = innodatapacketheader[35];
                    var ModuleNumber = innodatapacketheader[38];
                    var item_number = (uint)(innodatapacketheader[41] << 16 | innodatapacketheader[40] << 8 | innodatapacketheader[39]);
                    // item_size is not declared in this method, so this writes a member of the
                    // class, where other code can see the last packet's record size.
                    item_size = (ushort)(innodatapacketheader[42] | innodatapacketheader[43] << 8);
                    is_wave = (ushort)(innodatapacketheader[48] | innodatapacketheader[49] << 8);
                    is_reflec_mode = (((is_wave >> 1) & 0x1) == 1);

                    innocframeheaer.conf_level = (byte)((is_wave >> 5) & 0x3);
                    byte isLastFourChannel = (byte)(is_wave >> 12 & 0x1);
                    var Sync_lost_counter = innodatapacketheader[50];
                    var hostpc_lostpkts = innodatapacketheader[51];
                    var owlpc_lostpkts = (ushort)(innodatapacketheader[52] | innodatapacketheader[53] << 8);


                    if (preFrame_id != (int)frame_idx)
                    {
                        frame_id += 1;
                        preFrame_id = (int)frame_idx;
                    }

                    // On the first header, a nonzero offset marks the frame as one not to yield.
                    // For example, started mid-file, the first frame is read but dropped at the
                    // first index change; from then on, frames are yielded.
                    if (Innoreadedpackts == innodatapacketheadcount)
                    {
                        innocframeheaer.idx = frame_idx;
                        innocframeheaer.ts_us_start = ts_start_us;

                        if (offset == 0)
                            currentcframe = true;
                        else
                            currentcframe = false;
                    }

                    // The yielded beltarix_cframe is new each time, but its points refer to the
                    // shared array that is cleared right after.
                    if (innocframeheaer.idx != frame_idx)
                    {
                        innocframeheaer.ts_us_end = ts_start_us;

                        beltarix_cframe one_pc_cframe = new beltarix_cframe();
                        one_pc_cframe.innocframeheaer = innocframeheaer;
                        one_pc_cframe.points = xyzpoint;
                        if (currentcframe == true)
                        {

                            yield return one_pc_cframe;
                        }
                        else
                            currentcframe = true;

                        Array.Clear(xyzpoint, 0, xyzpoint.Length);
                        Innoreadedpackts = 0;
                        innocframeheaer.idx = frame_idx;
                        innocframeheaer.ts_us_start = ts_start_us;
                        innocframeheaer.item_number = 0;

                        read_size = 0;
                    }

                    // Frame skipping at speed 2 and up works as in GetcframeXYZ: the seek skips
                    // the packet's body, the header having been read.
                    if (LocalDataController.Instance.PlaySpeed >= 2 && (frame_id % LocalDataController.Instance.PlaySpeed) != 0)
                    {
                        fs.Seek(fs.Position + subframe_size - innodatapacketheadcount, SeekOrigin.Begin);
                    }
                    else
                    {
                        Innoreadedpackts++;
                        // The record layout is read the same way for all versions first. The
                        // fields that version 4 stores elsewhere are then chosen by msg_version.
                        for (uint ipoint = 0; ipoint < item_number; ipoint++)
                        {
                            ReadPointRecord(fs, xyzp, item_size);
                            Innoreadedpackts += item_size;
                            innoxyz.x = BitConverter.ToSingle(xyzp, 0);
                            innoxyz.y = BitConverter.ToSingle(xyzp, 4);
                            innoxyz.z = BitConverter.ToSingle(xyzp, 8);
                            innoxyz.radius = BitConverter.ToSingle(xyzp, 12);
                            innoxyz.ts_10us = (ushort)(xyzp[16] | xyzp[17] << 8);
                            ushort DWORD4_14 = (ushort)(xyzp[18] | xyzp[19] << 8);
                            innoxyz.scan_id = (ushort)(DWORD4_14 & 0x3FF);
                            innoxyz.in_roi = (byte)((DWORD4_14 >> 10) & 0x3);
                            innoxyz.facet = (byte)((DWORD4_14 >> 12) & 0x7);
                            innoxyz.multi_return = (byte)((xyzp[19] >> 7) & 0x1);
                            var DWORD4_19 = (ushort)(xyzp[20] | xyzp[21] << 8);
                            innoxyz.scan_idx = (ushort)(DWORD4_19 & (0x3FFF));
                            innoxyz.type = (byte)((DWORD4_19 >> 14) & 0x3);
                            innoxyz.refl = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyzp, 22);
                            innoxyz.intensity = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyzp, 24);
                            // For version 4, the elongation is bits 2 to 5 of byte 23, the second
                            // return is bit 0 of byte 20, and the channel is the top 2 bits of
                            // byte 23. Newer versions use bytes 26 and 27.
                            innoxyz.elongation = (byte)(msg_version == 4 ? (xyzp[23] >> 2) & 0xF : xyzp[26] & 0x7F);
                            innoxyz.is_2nd_return = (byte)(msg_version == 4 ? xyzp[20] & 0x1 : xyzp[26] >> 7);
                            innoxyz.channel = (byte)((msg_version == 4 ? xyzp[23] >> 6 : xyzp[27] & 0x3) + (4 * isLastFourChannel));


                            // The ring id is at bytes 24 and 25 in the 26-byte records, and at
                            // bytes 28 and 29 in the 30-byte ones.
                            innoxyz.ring_id = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyzp, msg_version == 4 ? 24 : 28);

                            // These are the same three drops as in the other readers; item_number
                            // advances only for stored points.
                            if (innoxyz.radius <= 0)
                            {
                                continue;
                            }

                            uint myindex = innocframeheaer.item_number;
                            if (myindex >= xyzpoint.Length)
                            {
                                continue;
                            }
                            if ((SkipFrameTimer >= 1) && (realFrameid < MaxFrameCount - 1))
                            {
                                continue;
                            }
                            xyzpoint[myindex].x = innoxyz.x;
                            xyzpoint[myindex].y = innoxyz.y;
                            xyzpoint[myindex].z = innoxyz.z;
                            xyzpoint[myindex].radius = innoxyz.radius;
                            // This is the same timestamp arithmetic as in GetcframeXYZ, here in
                            // double. For example, an offset of 250 and a packet 2000 after the
                            // frame start give 45.
                            xyzpoint[myindex].ts_100us = (uint)(innoxyz.ts_10us * 0.1 + (((ts_start_us - innocframeheaer.ts_us_start) * 0.01)));
                            xyzpoint[myindex].ts_us_start = (ts_start_us / 1000000) + (innoxyz.ts_10us / 100000.0f);
                            xyzpoint[myindex].scan_id = innoxyz.scan_id;
                            xyzpoint[myindex].scan_idx = innoxyz.scan_idx;

                            xyzpoint[myindex].flags = innoxyz.channel;
                            xyzpoint[myindex].channel = (byte)innoxyz.channel;
                            xyzpoint[myindex].facet = (byte)innoxyz.facet;
                            xyzpoint[myindex].multi_return = xyzpoint[myindex].is_2nd_return = (byte)innoxyz.is_2nd_return;

                            xyzpoint[myindex].elongation = (byte)innoxyz.elongation;
                            xyzpoint[myindex].in_roi = (byte)innoxyz.in_roi;

                            if (innoxyz.in_roi == 3)
                            {
                                xyzpoint[myindex].flags |= ((uint)1 << 3);
                            }

                            // Only the value from bytes 22 and 23 is stored: as refl in
                            // reflectance mode, otherwise as intensity.
                            if (is_reflec_mode == true)
                                xyzpoint[myindex].refl = innoxyz.refl;
                            else
                                xyzpoint[myindex].intensity = innoxyz.refl;
                        

                            innocframeheaer.item_number++;
                        }
                    }
                }
                MonoSingleton<LocalDataConverterUIController>.Instance.Error_BeltarixDatePacke_Tip(realFrameid);
                innocframeheaer.ts_us_end = ts_start_us;

                beltarix_cframe one_Pc_cframe = new beltarix_cframe();
                one_Pc_cframe.innocframeheaer = innocframeheaer;
                one_Pc_cframe.points = xyzpoint;

                yield return one_Pc_cframe;
                yield break;
            }
        }
    }
}
