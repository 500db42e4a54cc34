/*
 * Reads recorded Beltarix lidar files and turns them into point records or converted xyz packets.
 * It also counts frames in CSV exports and builds an output file from a header string plus a
 * temporary text file. Getpcdpoint_From_beltarix_pc checks the first packet header to pick one of
 * three decoders. The Default decoder unpacks raw blocks itself, using the angle constants and the
 * nps_adjustment_ table, which kBeltarixPs2NpsInitialization must fill first (Start does this);
 * the other two pass each packet to UDPClient's converters and read fixed-layout point records
 * back. The chosen decoder and the running xyz point total are static fields, so every instance
 * and caller shares them.
 */
using Draverix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public partial class LocalDataConvertor : MonoBehaviour
{
	//beltarix angle unit related data
	public const int kBeltarixAngleUnitPerPiRad  = 32768;
	/// <summary>
	/// One angle unit is pi/32768 rad, so 16384 units are 90 degrees and 512 units, the bucket
	/// width used for the adjustment table, are pi/64 rad (about 2.8 degrees).
	/// </summary>
	public const double kRadPerBeltarixAngleUnit = 3.14159265358979323846 / kBeltarixAngleUnitPerPiRad;
	/// <summary>
	/// Offsets in nps_adjustment_ are whole multiples of this step; a stored 4 means 4 × 0.0025 =
	/// 0.01 m.
	/// </summary>
	public const double kAdjustmentUnitInMeter_ = 0.0025;
	/// <summary>
	/// The table sizes are powers of two matching these bit counts (1&lt;&lt;4 = 16, 1&lt;&lt;6 =
	/// 64), so the decoder can wrap bucket indices with a mask of size minus one instead of a
	/// modulo.
	/// </summary>
	public const int kVTableSizeBits_ = 4;
	public const int kHTableSizeBits_ = 6;
	public const int kVTableSize_ = 16;
	public const int kHTableSize_ = 64;
	/// <summary>
	/// Added to the signed bucket number of a vertical or horizontal angle so that negative angles
	/// land on non-negative table indices; a vertical bucket of -3 becomes row 3.
	/// </summary>
	public const int kVTableEffeHalfSize_ = 6;
	public const int kHTableEffeHalfSize_ = 22;
	/// <summary>
	/// Correction components per table cell: index 0 is added to the vertical coordinate, index 1
	/// to the forward one.
	/// </summary>
	public const int kXZSize_ = 2;
	/// <summary>
	/// Channels decoded from one raw block; a status bit in the packet header can shift them to
	/// 4..7.
	/// </summary>
	public const int kBeltarixChannelNumber = 4;
	public string ConvertTargetPath;
	private int ConvertProgressIndex;
	private int ConvertDataCount;
	private float ConvertProgressPercent;
	/// <summary>
	/// Delay between conversion steps in seconds. WFS is built from it, so a new value has no
	/// effect until WFS is recreated.
	/// </summary>
	private float ConvertStepTime;
	private WaitForSeconds WFS;
	/// <summary>
	/// Set by the first instance to wake; later instances leave it unchanged.
	/// </summary>
	public static LocalDataConvertor Instance;
	/// <summary>
	/// Running total of points across every xyz packet produced by
	/// GetXyzpoint_Bytes_From_beltarix_pc. Nothing in this class resets it, so it keeps growing
	/// across files.
	/// </summary>
	public static int readXyzPointCount;

	public static BeltarixReflectanceMode beltarixReflectanceMode = BeltarixReflectanceMode.reflect_mode;
	/// <summary>
	/// Written by Getpcdpoint_From_beltarix_pc each time it opens a file, so it reflects the most
	/// recently opened file rather than any particular enumerator.
	/// </summary>
	public static lordalio.LocalDataPlayer.Beltarix_pc_Type beltarix_pc_Type = lordalio.LocalDataPlayer.Beltarix_pc_Type.Default;

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}
	// Use this for initialization
	void Start()
	{
		// WaitForSeconds fixes its delay when it is constructed, so this uses ConvertStepTime's
		// value at this moment.
		WFS = new WaitForSeconds(ConvertStepTime);
		// Filling the adjustment table here, before any conversion can start, gives the Default
		// decoder the order it depends on.
		kBeltarixPs2NpsInitialization();
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Converts the metre offsets in kBeltarixPs2Nps into whole adjustment units, so each lookup later
	/// multiplies back by kAdjustmentUnitInMeter_. This must run before any point is decoded in the
	/// default format.
	/// </summary>
	public void kBeltarixPs2NpsInitialization()
	{
		// The loops cover 13 × 45 angle cells, each with 4 channels and 2 components, and
		// transpose the source order [xz, ch, h, v] into [h, v, ch, xz]. Running it again gives
		// the same table, since kBeltarixPs2Nps is only read.
		for (int h = 0; h < 13; ++h)
		{
			for (int v = 0; v < 45; ++v)
			{
				for (int ch = 0; ch < kBeltarixChannelNumber; ++ch)
				{
					for (int xz = 0; xz < kXZSize_; ++xz)
					{
                        // Adding 0.5 before Floor rounds to the nearest unit: 0.0061 m / 0.0025 =
                        // 2.44, plus 0.5 is 2.94, floored to 2; -0.0061 m gives -2.44 + 0.5 =
                        // -1.94, floored to -2.
                        double ps = System.Math.Floor(kBeltarixPs2Nps[xz, ch, h, v] / kAdjustmentUnitInMeter_ + 0.5);
						nps_adjustment_[h, v, ch, xz] = ps;
					}
				}
			}
		}
	}

	/// <summary>
	/// Coroutine entry for a conversion run. It shows the progress bar, sets a 0.01 s step, and
	/// yields on Converting, so it finishes only when that nested coroutine does.
	/// </summary>
	public IEnumerator StartConvertData() {
        //显示进度条
		ProgressBarActive(true);
		//定位开始时间度
        ConvertStepTime = 0.01f;
        // Rebuilt because the instance made in Start still carries the old step time.
        WFS = new WaitForSeconds(ConvertStepTime);
        yield return StartCoroutine(Converting());
	}

	IEnumerator PcapToPCD(string innopcfile, string str) {
		yield return new WaitForSeconds(1.0f);
        // Waits one second, then truncates innopcfile and writes the header text str. It then
        // appends all of temp.txt from StreamingAssets and deletes temp.txt. FileMode.Open means
        // both files must already exist, or the stream constructor throws.
        using (var openfilefs = new FileStream(innopcfile, FileMode.Open, FileAccess.Write))
        {
            openfilefs.SetLength(0);
            byte[] bytes = Encoding.Default.GetBytes(str);
            openfilefs.Write(bytes, 0, bytes.Length);
            // A 50 MB buffer appends large temp files in chunks. Each Write uses readcount, not
            // the buffer length, so the last partial chunk adds no stale bytes.
            byte[] bytes1 = new byte[50 * 1024 * 1024];
            using (var inputfilestream = new FileStream(Application.streamingAssetsPath + "/" + "temp.txt", FileMode.Open, FileAccess.Read))
            {
                int readcount;
                while ((readcount = inputfilestream.Read(bytes1, 0, bytes1.Length)) > 0)
                {
                    openfilefs.Write(bytes1, 0, readcount);
                }
            }
        }

        // Runs after both using blocks have closed their streams.
        File.Delete(Application.streamingAssetsPath + "/" + "temp.txt");
        yield break;
	}

    public void ProgressBarActive(bool Show)
    {
	}




	/// <summary>
	/// Shows a completion notice in the current language; languages other than Chinese and English
	/// get only the log line.
	/// </summary>
	void ShowConvertedFinished()
	{
		Debug.Log("Finised 转换结束！");
		switch (MultiLanguage.Instance.CurrentLanguage)
		{
			case MultiLanguage.PresetLanguage.Chinese:
                Global.Instance.Notifications("文件格式转换器", "已完成文件格式转换!", true);
				break;
			case MultiLanguage.PresetLanguage.English:
                Global.Instance.Notifications("File convertor", "Finished file convert!", true);
				break;
		}

	}

    /// <summary>
    /// Frames are counted inclusively from the last comma-separated field (frame_id) of line two to
    /// that of the file's last line. A first frame of 10 and a last of 19 gives 10. A file with fewer than two lines, or
    /// with a non-numeric last token, throws.
    /// </summary>
    public static int GetFrameCount_From_CSV(string openfile)
    {
        // FileShare.ReadWrite lets the count be taken while another writer still has the CSV open.
        using (var inputfilewriter = new FileStream(openfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            var sr = new StreamReader(inputfilewriter);
            // Skips the header line; line two is the first data row.
            sr.ReadLine();
            var frameNumber1 = sr.ReadLine().Trim().Split(',').Last();
            var frameNumberFirst = int.Parse(frameNumber1);
            // Only the last 100 bytes, or the whole file if it is smaller, are read, so the final
            // field must lie within that tail. TrimEnd drops a trailing newline, so Last() finds
            // the number and not an empty string.
            byte[] bytes2 = new byte[inputfilewriter.Length < 100 ? inputfilewriter.Length : 100];
            // The tail is read straight from the FileStream, not through the StreamReader, so what
            // the reader has already buffered does not affect it.
            inputfilewriter.Seek(-bytes2.Length, SeekOrigin.End);
            inputfilewriter.Read(bytes2, 0, bytes2.Length);
            String str = Encoding.UTF8.GetString(bytes2);
            var frameNumber = str.TrimEnd().Split(',').Last();
            var frameNumberEnd = int.Parse(frameNumber);
            return frameNumberEnd - frameNumberFirst + 1;
        }
    }
    /// <summary>
    /// On the first MoveNext, lazily reads the whole file into memory and then walks it packet by
    /// packet. Each packet starts with magic 0x176A (5994, the value checked in decimal elsewhere)
    /// and carries its total length at byte offset 10. Each packet is converted to xyz form by
    /// UDPClient, and the result is yielded trimmed to its own length field.
    /// </summary>
    public static IEnumerable<byte[]> GetXyzpoint_Bytes_From_beltarix_pc(string openfile) {
        using (var fs = new FileStream(openfile, FileMode.Open, FileAccess.Read)) {
            var stream = new MemoryStream();
            fs.CopyTo(stream);
            var src = stream.ToArray();
            // One output buffer is reused for every packet, which is why each result is copied out
            // before it is yielded.
            var xyzpacket = new byte[65535];
            // Each raw packet becomes one xyz packet, header included, as the xyz readers
            // (Getpcdpoint_From_beltarix_pc_xyz) read them back; its points advance readXyzPointCount.
            var at = 0;
            // The walk stops at the first position that is short of a 54-byte header or lacks the
            // magic; nothing after it is scanned.
            while (at + 54 <= src.Length && Utils.Instance.Beltarix_BitConvertToUint16(src, at) == 0x176A)
            {
                var size = (int)Utils.Instance.Beltarix_BitConvertToUint32(src, at + 10);
                // A declared size smaller than a header, or one running past the file end, ends
                // the walk; requiring at least 54 also guarantees that at advances on every loop.
                if (size < 54 || at + size > src.Length) break;
                var packet = new byte[size];
                Array.Copy(src, at, packet, 0, size);
                at += size;
                UDPClient.beltarix_lidar_convert_to_xyz_pointcloud(packet, xyzpacket, xyzpacket.Length, false);
                // If the converted output lacks the magic, this packet yields nothing, but the
                // walk goes on to the next one.
                if (Utils.Instance.Beltarix_BitConvertToUint16(xyzpacket, 0) != 0x176A) continue;
                // Bytes 39..41 hold a little-endian 24-bit point count: bytes 0x10, 0x02, 0x00 add
                // 16 + 512 = 528.
                readXyzPointCount += xyzpacket[39] | xyzpacket[40] << 8 | xyzpacket[41] << 16;
                // The length comes from the converted header at offset 10, so the yielded array is
                // exactly one converted packet.
                var xyzbytes = new byte[Utils.Instance.Beltarix_BitConvertToUint32(xyzpacket, 10)];
                Array.Copy(xyzpacket, xyzbytes, xyzbytes.Length);
                yield return xyzbytes;
            }
        }
    }
    /// <summary>
    /// Yields one point per valid return in an Beltarix point-cloud file. The format is detected from
    /// the first header, and the result is also stored in the static beltarix_pc_Type.
    /// </summary>
    public IEnumerable<beltarix_point_pcd> Getpcdpoint_From_beltarix_pc(string openfile)
    {
        // One struct is reused across points; each yield hands out a copy of its current value.
        beltarix_point_pcd pcdpoint = default(beltarix_point_pcd);
        // The header length starts at 54 and becomes 70 only if the probe below confirms the
        // longer form.
        int innodatapacketheadcount = 54;
        using (FileStream fs = new FileStream(openfile, FileMode.Open,FileAccess.Read))
        {
            byte[] headerBytes = new byte[innodatapacketheadcount];
            // An empty or truncated file yields nothing and leaves beltarix_pc_Type unchanged.
            if (fs.Read(headerBytes, 0, innodatapacketheadcount) < innodatapacketheadcount)
            {
                yield break;
            }
            // When byte 2 is above 1, 16 more bytes are read to form a 70-byte header. If its last
            // two bytes are not both zero, the probe is undone: 54 bytes are kept and the stream
            // moves back 16 bytes.
            if (headerBytes[2] > 1 && innodatapacketheadcount != 70)
            {
                innodatapacketheadcount = 70;
                byte[] reheadbytes = new byte[innodatapacketheadcount];
                Array.Copy(headerBytes, 0, reheadbytes, 0, 54);
                fs.Read(reheadbytes, 54, 16);
                headerBytes = reheadbytes;
                if (headerBytes[68] != 0 || headerBytes[69] != 0)
                {
                    innodatapacketheadcount = 54;
                    fs.Seek(-16, SeekOrigin.Current);
                }
            }
            // Byte 38 of a header with magic 5994 picks the decoder. Any other value leaves
            // beltarix_pc_Type at Default, whatever the previous file set.
            beltarix_pc_Type = lordalio.LocalDataPlayer.Beltarix_pc_Type.Default;
            if (Utils.Instance.Beltarix_BitConvertToUint16(headerBytes, 0) == 5994)
            {
                // Byte 38 values 5, 7, 9, 11 and 14 select the En decoder; 13, 16, 100 and 101
                // select the Co decoder; 1 keeps Default.
                switch (headerBytes[38])
                {
                    case 5:
                    case 7:
                    case 9:
                    case 11:
                    case 14:
                        beltarix_pc_Type = lordalio.LocalDataPlayer.Beltarix_pc_Type.En_beltarix_pc;
                        break;
                    case 1:
                        beltarix_pc_Type = lordalio.LocalDataPlayer.Beltarix_pc_Type.Default;
                        break;
                    case 13:
                    case 16:
                    case 100:
                    case 101:
                        beltarix_pc_Type = lordalio.LocalDataPlayer.Beltarix_pc_Type.Co_beltarix_pc;
                        break;
                }
            }
            // Every decoder starts again from the beginning of the file, so the probe reads above
            // do not consume the first packet.
            fs.Seek(0, SeekOrigin.Begin);

            // Same value as 0x176A.
            UInt16 magicnumber = 5994;
            Double ts_start_us = 0;
            UInt64 frame_idx = 0;
            UInt32 item_number = 0;
            UInt16 item_size = 0;
            bool is_reflec_mode = false;
            byte confidence_level = 0;
            byte isLastFourChannel = 0;
            byte[] innodatapacketheader = new byte[innodatapacketheadcount];
            // While decoding, cframeheader only follows the current frame index and its start
            // time; its other fields keep these initial values.
            beltarix_cframe_header cframeheader = default(beltarix_cframe_header);
            cframeheader.version = 7;
            cframeheader.flags = 0;
            cframeheader.checksum = 0;
            cframeheader.idx = 0;
            cframeheader.sub_idx = 0;
            cframeheader.sub_seq = 0;
            cframeheader.ts_us_start = 0;
            cframeheader.ts_us_end = 0;
            cframeheader.type = 2;
            cframeheader.topic = 0;
            cframeheader.item_number = 0;
            cframeheader.conf_level = 255;
            cframeheader.source_id = 0;
            UInt16 ts_10us = 0, scan_idx = 0, scan_id = 0;
            short azimuth_offset, elevation_offset;
            int h_offset1, h_offset2, h_offset3, v_offset1, v_offset2, v_offset3;
            long reserved_offset;
            byte in_roi = 0, facet = 0;
            UInt32 uints;
            UInt16 intensity;
            byte multi_return, flag, elongation;
            short[] angle_h = new short[kBeltarixChannelNumber];
            short[] angle_v = new short[kBeltarixChannelNumber];
            short[] angle_v_offset = new short[kBeltarixChannelNumber];
            // Channels 1 to 3 sit a fixed 196, 392 and 588 angle units above channel 0 vertically
            // (196 units is about 1.08 degrees), added on top of each block's per-channel offset.
            angle_v_offset[0] = (short)(0);
            angle_v_offset[1] = (short)(196);
            angle_v_offset[2] = (short)(2 * 196);
            angle_v_offset[3] = (short)(3 * 196);
            int i;
            int j = 0;
            // The switch uses a local copy because another reader can change the static field
            // while this enumerator is paused at a yield.
            lordalio.LocalDataPlayer.Beltarix_pc_Type beltarix_pc_Type_copy = beltarix_pc_Type;
            switch (beltarix_pc_Type_copy)
            {
                case lordalio.LocalDataPlayer.Beltarix_pc_Type.Default:
                    while (true)
                    {
                        //一次读到固定的54个字节，放到指定位置，因为后面有数据，所以如若读到数据量小于54个字节即为末尾
                        if (fs.Read(innodatapacketheader, 0, innodatapacketheadcount) < innodatapacketheadcount)
                        {
                            yield break;
                        }
                        // A header with the wrong magic ends decoding for the whole file; no
                        // attempt is made to find a later packet.
                        if ((UInt16)(innodatapacketheader[0] | (innodatapacketheader[1] << 8)) != magicnumber) break;
                        // Bytes 16..23 hold the packet start time as a double in microseconds; it
                        // is turned into seconds for each point below.
                        ts_start_us = BitConverter.ToDouble(innodatapacketheader, 16);
                        // The frame index is a little-endian 64-bit value at bytes 26..33,
                        // assembled from four 16-bit pieces.
                        frame_idx = (((UInt32)(innodatapacketheader[26] | (innodatapacketheader[27] << 8)) | ((UInt32)(innodatapacketheader[28] | (innodatapacketheader[29] << 8)) << 16)) | ((UInt64)(innodatapacketheader[30] | (innodatapacketheader[31] << 8)) << 32)) | ((UInt64)(innodatapacketheader[32] | (innodatapacketheader[33] << 8)) << 48);
                        // Shifting the 32 bits at bytes 38..41 right by 8 drops byte 38, the type
                        // byte used in format detection, and leaves the 24-bit block count from
                        // bytes 39..41.
                        item_number = (((UInt32)(innodatapacketheader[38] | (innodatapacketheader[39] << 8)) | ((UInt32)(innodatapacketheader[40] | (innodatapacketheader[41] << 8)) << 16)) >> 8);
                        item_size = (UInt16)(innodatapacketheader[42] | (innodatapacketheader[43] << 8));
                        // Status word at bytes 48..49: bit 1 selects reflectance over intensity,
                        // bits 5..6 give the confidence level, bit 12 moves channels to 4..7, and
                        // bit 13 selects 100 instead of 200 distance units per metre.
                        UInt16 status_bits = (UInt16)(innodatapacketheader[48] | innodatapacketheader[49] << 8);
                        is_reflec_mode = ((status_bits >> 1) & 1) == 1;
                        confidence_level = (byte)((status_bits >> 5) & 3);
                        isLastFourChannel = (byte)((status_bits >> 12) & 1);
                        // Set for each packet, so every packet's blocks use that packet's own
                        // distance unit.
                        kBeltarixDistanceUnitPerMeter = ((status_bits >> 13) & 1) == 1 ? 100 : 200;

                        // A block shorter than 33 bytes cannot hold the 17-byte block header plus
                        // one 16-byte return group, so decoding stops here.
                        if (item_size < 33) break;
                        // Allocated once per packet and reused for every block in it.
                        var innoblock1 = new byte[item_size];
                        // The start time is recorded only when the frame index changes, so it
                        // belongs to the first packet of each frame.
                        if (cframeheader.idx != frame_idx) {
                            cframeheader.idx = frame_idx;
                            cframeheader.ts_us_start = ts_start_us;
                        }
                        for (uint block = 0; block < item_number; ++block) {
                            // Each block begins with channel 0's azimuth and elevation (signed, in
                            // angle units), a 10-microsecond timestamp, a scan index and a 9-bit
                            // scan id.
                            fs.Read(innoblock1, 0, item_size);
                            azimuth_offset = (short)(innoblock1[0] | (innoblock1[1] << 8));
                            elevation_offset = (short)(innoblock1[2] | (innoblock1[3] << 8));
                            ts_10us = (UInt16)(innoblock1[4] | (innoblock1[5] << 8));
                            scan_idx = (UInt16)(innoblock1[6] | (innoblock1[7] << 8));
                            scan_id = (UInt16)((innoblock1[8] | (innoblock1[9] << 8)) & 511);
                            // Bytes 9..16 form a 64-bit field. Bit 0 is byte 9's low bit, already
                            // used as scan id bit 8, hence the first shift by 1. The field packs
                            // signed horizontal offsets of 9, 10 and 11 bits for channels 1..3,
                            // unsigned vertical offsets of 8, 9 and 9 bits, a 2-bit ROI and a
                            // 3-bit facet.
                            reserved_offset = innoblock1[9] | (innoblock1[10] << 8) | ((long)(innoblock1[11] | (innoblock1[12] << 8)) << 16) | ((long)(innoblock1[13] | (innoblock1[14] << 8)) << 32) | ((long)(innoblock1[15] | (innoblock1[16] << 8)) << 48);
                            h_offset1 = (int)((reserved_offset >> 1) & 511L);
                            h_offset2 = (int)((reserved_offset >> 10) & 1023L);
                            h_offset3 = (int)((reserved_offset >> 20) & 2047L);
                            v_offset1 = (int)((reserved_offset >> 31) & 255L);
                            v_offset2 = (int)((reserved_offset >> 39) & 511L);
                            v_offset3 = (int)((reserved_offset >> 48) & 511L);
                            in_roi = (byte)((reserved_offset >> 57) & 3L);
                            facet = (byte)((reserved_offset >> 59) & 7L);
                            // Two's complement sign extension: subtracting 256 and then adding
                            // -256 subtracts 512, so a 9-bit 511 becomes -1 and 256 becomes -256.
                            // Vertical offsets with their top bit set are set to zero instead.
                            if (h_offset1 >= 256) { h_offset1 -= 256; h_offset1 = -256 + h_offset1; }
                            if (h_offset2 >= 512) { h_offset2 -= 512; h_offset2 = -512 + h_offset2; }
                            if (h_offset3 >= 1024) { h_offset3 -= 1024; h_offset3 = -1024 + h_offset3; }
                            if (v_offset1 >= 128) { v_offset1 = 0; }
                            if (v_offset2 >= 256) { v_offset2 = 0; }
                            if (v_offset3 >= 256) { v_offset3 = 0; }
                            // Each channel's angles are channel 0's angles plus that channel's
                            // offsets; the short casts wrap on overflow.
                            angle_h[0] = azimuth_offset;
                            angle_h[1] = (short)(azimuth_offset + h_offset1);
                            angle_h[2] = (short)(azimuth_offset + h_offset2);
                            angle_h[3] = (short)(azimuth_offset + h_offset3);
                            angle_v[0] = elevation_offset;
                            angle_v[1] = (short)(elevation_offset + v_offset1 + angle_v_offset[1]);
                            angle_v[2] = (short)(elevation_offset + v_offset2 + angle_v_offset[2]);
                            angle_v[3] = (short)(elevation_offset + v_offset3 + angle_v_offset[3]);
                            // Counts return groups beyond the first: a 33-byte block gives 0 (one
                            // return per channel) and a 49-byte block gives 1 (two returns). The
                            // inner loop runs SingleOrDouble + 1 times.
                            UInt16 SingleOrDouble = (UInt16)((item_size - 33) / 16);
                            for (j = 0; j < 4; ++j)
                            {
                                for (i = 0; i <= SingleOrDouble; i++)
                                {
                                    // Return data follows the 17-byte block header at 4 bytes per
                                    // channel and 16 bytes per return group; channel 3's second
                                    // return starts at 17 + 12 + 16 = 45 and ends at byte 48, the
                                    // last byte of a 49-byte block.
                                    var iInnopointDataIndex0 = 17 + (j << 2) + (i << 4);
                                    var iInnopointDataIndex1 = iInnopointDataIndex0 + 1;
                                    var iInnopointDataIndex2 = iInnopointDataIndex0 + 2;
                                    var iInnopointDataIndex3 = iInnopointDataIndex0 + 3;
                                    // Each 32-bit word packs distance in bits 0..16, intensity in
                                    // bits 17..24, the multi-return flag in bit 25, a 2-bit flag
                                    // in bits 26..27 and elongation in bits 28..31.
                                    var tmp = (int)innoblock1[iInnopointDataIndex0] | (innoblock1[iInnopointDataIndex1] << 8) | (innoblock1[iInnopointDataIndex2] << 16) | (innoblock1[iInnopointDataIndex3] << 24);
                                    uints = ((uint)tmp) & 131071;
                                    intensity = (UInt16)((uint)(tmp >> 17) & 255);
                                    multi_return = (byte)((uint)(tmp >> 25) & 1);
                                    flag = (byte)((uint)(tmp >> 26) & 3);
                                    elongation = (byte)((uint)(tmp >> 28) & 15);

                                    // Zero distance means no return and produces no point; this
                                    // also covers any zeroed tail left by a short read.
                                    if (uints > 0)
                                    {
                                        // For example, 2000 units at 200 per metre is 10 m; at 100
                                        // per metre it is 20 m.
                                        var dis = (double)uints / kBeltarixDistanceUnitPerMeter;
                                        double y0, x0, xx, yy;
                                        // Elevation splits the range into a vertical part x0 and a
                                        // horizontal part y0; azimuth then splits y0 into lateral
                                        // yy and forward xx. The negative-angle branches give the
                                        // same values as the signed angle would, since sine is odd
                                        // and cosine is even.
                                        if (angle_v[j] >= 0)
                                        {
                                            y0 = dis * Math.Cos((double)angle_v[j] * kRadPerBeltarixAngleUnit);
                                            x0 = dis * Math.Sin((double)angle_v[j] * kRadPerBeltarixAngleUnit);
                                        }
                                        else
                                        {
                                            y0 = dis * Math.Cos((double)-angle_v[j] * kRadPerBeltarixAngleUnit);
                                            x0 = -dis * Math.Sin((double)-angle_v[j] * kRadPerBeltarixAngleUnit);
                                        }
                                        if (angle_h[j] >= 0)
                                        {
                                            yy = y0 * Math.Sin((double)angle_h[j] * kRadPerBeltarixAngleUnit);
                                            xx = y0 * Math.Cos((double)angle_h[j] * kRadPerBeltarixAngleUnit);
                                        }
                                        else
                                        {
                                            yy = -y0 * Math.Sin((double)-angle_h[j] * kRadPerBeltarixAngleUnit);
                                            xx = y0 * Math.Cos((double)-angle_h[j] * kRadPerBeltarixAngleUnit);
                                        }
                                        // The adjustment cell comes from 512-unit buckets, and
                                        // integer division truncates toward zero: -1000 / 512 is
                                        // -1, plus 6 gives row 5; 3000 / 512 is 5, plus 22 gives
                                        // column 27. The masks keep every index within 0..15 and
                                        // 0..63.
                                        var vv = angle_v[j] / 512;
                                        var uu = angle_h[j] / 512;
                                        vv = vv + kVTableEffeHalfSize_;
                                        uu = uu + kHTableEffeHalfSize_;
                                        vv = vv & (kVTableSize_ - 1);
                                        uu = uu & (kHTableSize_ - 1);
                                        // Component 0 corrects the vertical coordinate and
                                        // component 1 the forward one, each scaled from whole
                                        // units back to metres.
                                        x0 += nps_adjustment_[vv, uu, j, 0] * kAdjustmentUnitInMeter_;
                                        xx += nps_adjustment_[vv, uu, j, 1] * kAdjustmentUnitInMeter_;
                                        // Output axes: x is vertical, y is lateral and z is
                                        // forward.
                                        pcdpoint.x = (float)x0;
                                        pcdpoint.y = (float)yy;
                                        pcdpoint.z = (float)xx;
                                        // Only one of refl or intensity is written for each point,
                                        // chosen by the packet's status bit.
                                        if (is_reflec_mode)
                                        {
                                            pcdpoint.refl = intensity;
                                        }
                                        else
                                        {
                                            pcdpoint.intensity = intensity;
                                        }
                                        // The channel becomes 0..3, or 4..7 when status bit 12 of
                                        // the packet is set.
                                        pcdpoint.channel = (byte)(j + isLastFourChannel * 4);
                                        pcdpoint.roi = in_roi;
                                        pcdpoint.facet = facet;
                                        pcdpoint.multi_return = pcdpoint.is_2nd_return = multi_return;
                                        pcdpoint.confid_level = confidence_level;
                                        pcdpoint.flag = flag;
                                        pcdpoint.elongation = elongation;
                                        // Time in seconds is the packet start in microseconds /
                                        // 1e6 plus the block offset in 10 µs steps / 1e5; a
                                        // ts_10us of 250 adds 0.0025 s.
                                        pcdpoint.ts_us_start = ts_start_us / 1000000.0 + ts_10us / 100000.0;
                                        pcdpoint.scan_id = scan_id;
                                        pcdpoint.scan_idx = scan_idx;
                                        pcdpoint.frame_id = (UInt32)frame_idx;
                                        yield return pcdpoint;
                                    }
                                }
                            }
                            // Read may return fewer than item_size bytes at the end of the file.
                            // After this clear, the unread tail stays zero, decodes to distance 0
                            // and yields no point.
                            Array.Clear(innoblock1, 0, innoblock1.Length);
                        }
                    }
                    break;
                case lordalio.LocalDataPlayer.Beltarix_pc_Type.En_beltarix_pc:
                    // The En and Co formats always use 70-byte headers, whatever the probe found.
                    innodatapacketheadcount = 70;
                    headerBytes = new byte[innodatapacketheadcount];
                    var IsNewEn = true;
                    bool canread = true;
                    byte[] beltarix_buffer = new byte[0];
                    byte[] beltarix_xyzps_buffer = new byte[65535];
                    item_number = 0;
                    beltarix_cframe_pcd cframeheader1 = default(beltarix_cframe_pcd);
                    while (canread)
                    {
                        //一次读到固定的70个字节，放到指定位置，因为后面有数据，所以如若读到数据量小于70个字节即为末尾
                        if (fs.Read(headerBytes, 0, innodatapacketheadcount) <innodatapacketheadcount)
                        {
                            canread = false;
                            break;
                        }
                        var packetSize = Utils.Instance.Beltarix_BitConvertToUint32(headerBytes, 10);
                        // The packet size at offset 10 must cover at least the header and fit in
                        // what is left of the file, counting the header just read; otherwise
                        // reading stops.
                        if (packetSize < innodatapacketheadcount || packetSize > fs.Length - fs.Position + innodatapacketheadcount)
                        {
                            canread = false;
                            break;
                        }
                        beltarix_buffer = new byte[packetSize];
                        // Steps back over the header so the buffer holds the whole packet, header
                        // included.
                        fs.Seek(fs.Position - innodatapacketheadcount, SeekOrigin.Begin);
                        fs.Read(beltarix_buffer, 0, beltarix_buffer.Length);

                        // The converter writes an xyz packet into the reused 65535-byte buffer.
                        // Only output that starts with magic 5994 is decoded; other packets are
                        // skipped.
                        UDPClient.beltarix_lidar_convert_to_xyz_pointcloud(beltarix_buffer, beltarix_xyzps_buffer, beltarix_xyzps_buffer.Length, false);

                        if (Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, 0) == 5994)
                        {
                            frame_idx = (uint)Utils.Instance.Beltarix_BitConvertToUint64(beltarix_xyzps_buffer, 26);
                            cframeheader1.frame_id = (uint)frame_idx;
                            // The point count is the 24-bit value at bytes 39..41 and item_size is
                            // the record stride at bytes 42..43; records start right after the
                            // 70-byte header.
                            item_number = (UInt32)((beltarix_xyzps_buffer[41] << 16) | (beltarix_xyzps_buffer[40] << 8) | beltarix_xyzps_buffer[39]);
                            item_size = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, 42);
                            cframeheader1.ts_us_start = BitConverter.ToDouble(beltarix_xyzps_buffer, 16);
                            cframeheader1.frame_id = (uint)Utils.Instance.Beltarix_BitConvertToUint64(beltarix_xyzps_buffer, 26);
                            // Sums the converted packet lengths across the file.
                            cframeheader1.size += Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, 10);
                            var _index = 70;
                            if (IsNewEn)
                            {
                                for (var index1 = 0; index1 < item_number; index1++)
                                {
                                    // Ends this packet early once a record would run past the
                                    // buffer. The check uses at least 40 bytes, the extent of the
                                    // fields read below, even when item_size is smaller.
                                    if (_index + Math.Max((int)item_size, 40) > beltarix_xyzps_buffer.Length) break;
                                    beltarix_point_pcd point1 = new beltarix_point_pcd();
                                    // Record layout: x, y, z and radius as floats at 0..15, a 10
                                    // µs timestamp at 16, scan id at 18, scan index at 20,
                                    // reflectance at 30 and intensity at 32, then single bytes for
                                    // facet 34, channel 35, ROI 37, second-return flag 38 and
                                    // multi-return 39.
                                    point1.x = Utils.Instance.Beltarix_BitConvertToFloat(beltarix_xyzps_buffer, _index);
                                    point1.y = Utils.Instance.Beltarix_BitConvertToFloat(beltarix_xyzps_buffer, _index + 4);
                                    point1.z = Utils.Instance.Beltarix_BitConvertToFloat(beltarix_xyzps_buffer, _index + 8);
                                    point1.radius = BitConverter.ToSingle(beltarix_xyzps_buffer, _index + 12);
                                    ts_10us = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, _index + 16);
                                    point1.scan_id = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, _index + 18);
                                    point1.scan_idx = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, _index + 20);
                                    point1.refl = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, _index + 30);
                                    point1.intensity = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, _index + 32);
                                    point1.facet = (byte)beltarix_xyzps_buffer[_index + 34];
                                    point1.channel = (byte)beltarix_xyzps_buffer[_index + 35];
                                    point1.roi = (byte)beltarix_xyzps_buffer[_index + 37];
                                    point1.is_2nd_return = (byte)beltarix_xyzps_buffer[_index + 38];
                                    point1.multi_return = (byte)beltarix_xyzps_buffer[_index + 39];
                                    point1.ts_us_start = cframeheader1.ts_us_start / 1000000.0 + ts_10us / 100000.0;
                                    point1.frame_id = cframeheader1.frame_id;
                                    yield return point1;
                                    // Advances by the stride from the header, not by 40, so any
                                    // bytes past the fields read here are skipped.
                                    _index = _index + item_size;
                                }
                            }
                            else
                            {
                                for (var index1 = 0; index1 < item_number; index1++)
                                {
                                    // This compact layout reads 30 bytes per record, so 30 is the
                                    // minimum checked.
                                    if (_index + Math.Max((int)item_size, 30) > beltarix_xyzps_buffer.Length) break;
                                    beltarix_point_pcd point1 = new beltarix_point_pcd();
                                    point1.x = Utils.Instance.Beltarix_BitConvertToFloat(beltarix_xyzps_buffer, _index);
                                    point1.y = Utils.Instance.Beltarix_BitConvertToFloat(beltarix_xyzps_buffer, _index + 4);
                                    point1.z = Utils.Instance.Beltarix_BitConvertToFloat(beltarix_xyzps_buffer, _index + 8);
                                    point1.radius = BitConverter.ToSingle(beltarix_xyzps_buffer, _index + 12);
                                    ts_10us = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, _index + 16);

                                    // Bytes 18..19 pack scan id (bits 0..9), ROI (bits 10..11),
                                    // facet (bits 12..14) and the multi-return flag in bit 15,
                                    // which is also the top bit of byte 19.
                                    var scan_id1 = (ushort)(beltarix_xyzps_buffer[_index + 18] | (beltarix_xyzps_buffer[_index + 19] << 8));
                                    point1.scan_id = (ushort)(scan_id1 & 1023);
                                    point1.roi = (byte)(scan_id1 >> 10 & 3);
                                    point1.facet = (byte)(scan_id1 >> 12 & 7);
                                    point1.multi_return = (byte)(beltarix_xyzps_buffer[_index + 19] >> 7 & 1);

                                    // Bytes 20..21 hold a 14-bit scan index and a 2-bit type.
                                    var scan_id2 = (ushort)(beltarix_xyzps_buffer[_index + 20] | (beltarix_xyzps_buffer[_index + 21] << 8));
                                    point1.scan_idx = (ushort)(scan_id2 & 16383);
                                    point1.type = (byte)(scan_id2 >> 14 & 3);

                                    point1.refl = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, _index + 22);
                                    point1.intensity = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, _index + 24);
                                    // Byte 26 holds elongation in its low 7 bits and the
                                    // second-return flag in bit 7; the low 3 bits of byte 27 are
                                    // the channel, 0..7.
                                    point1.elongation = (byte)(beltarix_xyzps_buffer[_index + 26] & 127);
                                    point1.is_2nd_return = (byte)(beltarix_xyzps_buffer[_index + 26] >> 7);
                                    point1.channel = (byte)(beltarix_xyzps_buffer[_index + 27] & 7);
                                    point1.ts_us_start = cframeheader1.ts_us_start / 1000000.0 + ts_10us / 100000.0;
                                    point1.ring_id = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, _index + 28);
                                    point1.frame_id = cframeheader1.frame_id;
                                    yield return point1;
                                    _index = _index + item_size;
                                }
                            }
                        }
                    }
                    break;
                case lordalio.LocalDataPlayer.Beltarix_pc_Type.Co_beltarix_pc:
                    innodatapacketheadcount = 70;
                    headerBytes = new byte[innodatapacketheadcount];
                    IsNewEn = true;
                    beltarix_buffer = new byte[0];
                    beltarix_xyzps_buffer = new byte[65535];
                    item_number = 0;
                    cframeheader1 = default(beltarix_cframe_pcd);
                    while (IsNewEn)
                    {
                        //一次读到固定的70个字节，放到指定位置，因为后面有数据，所以如若读到数据量小于70个字节即为末尾
                        if (fs.Read(headerBytes, 0, innodatapacketheadcount) < innodatapacketheadcount)
                        {
                            IsNewEn = false;
                            break;
                        }
                        var packetSize = Utils.Instance.Beltarix_BitConvertToUint32(headerBytes, 10);
                        if (packetSize < innodatapacketheadcount || packetSize > fs.Length - fs.Position + innodatapacketheadcount)
                        {
                            IsNewEn = false;
                            break;
                        }
                        beltarix_buffer = new byte[packetSize];
                        fs.Seek(fs.Position - innodatapacketheadcount, SeekOrigin.Begin);
                        fs.Read(beltarix_buffer, 0, beltarix_buffer.Length);
                        // Packets with type byte 100 or 101 and the magic are angle tables, not
                        // points. The raw packet is kept in anglehv_table and nothing is yielded
                        // for it. Later data packets are converted with the most recently seen
                        // table, so a table must come before the packets that need it.
                        if (headerBytes[38] == 100 || headerBytes[38] == 101)
                        {
                            if (Utils.Instance.Beltarix_BitConvertToUint16(headerBytes, 0) == 5994)
                            {
                                anglehv_table = beltarix_buffer;
                                continue;
                            }
                        }

                        // Uses the second converter, which takes the stored angle table; before
                        // any table packet appears, it gets whatever anglehv_table already holds.
                        UDPClient.beltarix_lidar_convert_to_xyz_pointcloud2(beltarix_buffer, beltarix_xyzps_buffer, beltarix_xyzps_buffer.Length, false, anglehv_table);

                        if (Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, 0) == 5994)
                        {
                            frame_idx = (uint)Utils.Instance.Beltarix_BitConvertToUint64(beltarix_xyzps_buffer, 26);
                            cframeheader1.frame_id = (uint)frame_idx;
                            item_number = (UInt32)((beltarix_xyzps_buffer[41] << 16) | (beltarix_xyzps_buffer[40] << 8) | beltarix_xyzps_buffer[39]);
                            item_size = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, 42);
                            cframeheader1.ts_us_start = BitConverter.ToDouble(beltarix_xyzps_buffer, 16);
                            cframeheader1.frame_id = (uint)Utils.Instance.Beltarix_BitConvertToUint64(beltarix_xyzps_buffer, 26);
                            cframeheader1.size += Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, 10);
                            var _index = 70;
                            // Records use the same compact layout as the second loop in the En
                            // case, with the same field positions and bit packing.
                            for (var index1 = 0; index1 < item_number; index1++)
                            {
                                // As there, a record needs at least 30 bytes inside the buffer, or
                                // the rest of the packet is dropped.
                                if (_index + Math.Max((int)item_size, 30) > beltarix_xyzps_buffer.Length) break;
                                beltarix_point_pcd point1 = new beltarix_point_pcd();
                                point1.x = Utils.Instance.Beltarix_BitConvertToFloat(beltarix_xyzps_buffer, _index);
                                point1.y = Utils.Instance.Beltarix_BitConvertToFloat(beltarix_xyzps_buffer, _index + 4);
                                point1.z = Utils.Instance.Beltarix_BitConvertToFloat(beltarix_xyzps_buffer, _index + 8);
                                point1.radius = BitConverter.ToSingle(beltarix_xyzps_buffer, _index + 12);
                                ts_10us = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, _index + 16);

                                var scan_id1 = (ushort)(beltarix_xyzps_buffer[_index + 18] | (beltarix_xyzps_buffer[_index + 19] << 8));
                                point1.scan_id = (ushort)(scan_id1 & 1023);
                                point1.roi = (byte)(scan_id1 >> 10 & 3);
                                point1.facet = (byte)(scan_id1 >> 12 & 7);
                                point1.multi_return = (byte)(beltarix_xyzps_buffer[_index + 19] >> 7 & 1);

                                var scan_id2 = (ushort)(beltarix_xyzps_buffer[_index + 20] | (beltarix_xyzps_buffer[_index + 21] << 8));
                                point1.scan_idx = (ushort)(scan_id2 & 16383);
                                point1.type = (byte)(scan_id2 >> 14 & 3);

                                point1.refl = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, _index + 22);
                                point1.intensity = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, _index + 24);
                                point1.elongation = (byte)(beltarix_xyzps_buffer[_index + 26] & 127);
                                point1.is_2nd_return = (byte)(beltarix_xyzps_buffer[_index + 26] >> 7);
                                point1.channel = (byte)(beltarix_xyzps_buffer[_index + 27] & 7);
                                point1.ts_us_start = cframeheader1.ts_us_start / 1000000.0 + ts_10us / 100000.0;
                                point1.ring_id = Utils.Instance.Beltarix_BitConvertToUint16(beltarix_xyzps_buffer, _index + 28);
                                point1.frame_id = cframeheader1.frame_id;
                                yield return point1;
                                _index = _index + item_size;
                            }
                        }
                    }
                break;
            }
        }
    }
}
