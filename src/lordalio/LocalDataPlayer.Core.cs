using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Draverix;
using Michsky.UI.Shift;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace lordalio
{
    /// <summary>
    /// A frame as the two packet readers fill it: Read_Cframe sets innocframeheaer and cpoints
    /// (spherical points), Getcframe sets cframeheader and points (xyz points).
    /// </summary>
    public struct Cframe
    {
        public beltarix_cframe_header innocframeheaer;
        public beltarix_cpoint[] cpoints;
        public Draverix.cframe_header cframeheader;
        public Draverix.XyzPoint[] points;
    }

    /// <summary>
    /// A frame of GetcframeXYZ: its header and the xyz points of all its packets.
    /// </summary>
    public struct CframeXyz
    {
        public beltarix_cframe_header innocframeheaer;
        public beltarix_point[] points;
    }

    /// <summary>
    /// The core of the local player: the state its readers share, the Player_* controls that start
    /// and stop the playback coroutine, frame counts and file details for each format, and the
    /// ROS bag reader. Formats are read by the other pieces; this part picks and runs them.
    /// </summary>
    public partial class LocalDataPlayer : MonoBehaviour
    {
        public static LocalDataPlayer Instance;

        [Header("播放器进度条")]
        public SliderManager Slider_DataPlayer;

        #region playback state
        /// <summary>The file being read; for combined entries the current file of the set.</summary>
        public string FilePath;
        /// <summary>Where reading starts: a byte offset or a frame number, as ChioseStartFrameByType gives it.</summary>
        public long ReadFileOffset;
        /// <summary>The playback coroutine last started; kept after a stop, so it also means "a file was played".</summary>
        public Coroutine ReadFile;
        public bool Pause = true;
        /// <summary>The frame shown next (1-based).</summary>
        public int realFrameid = 1;
        public int MaxFrameCount;
        /// <summary>Frames counted by the running reader, used for speed-based skipping.</summary>
        public uint frame_id;
        public ushort item_size;
        /// <summary>At speeds between 1 and 2, the fraction of a frame to drop, accumulated per shown frame.</summary>
        public float SkipFrameTimer;
        public int FrameIndex_ForRecord;
        public bool StepByStepFrame;
        public bool IsPrevious;
        public bool IsDraging;
        public bool falcon_roi_mode;
        public bool IsPCDorCSV;
        bool continued;
        DateTime beforeDT;
        WaitForSeconds WFS;
        int[] reflectance_POINTs;
        // Recorded time (seconds) against wall-clock time (ticks) for pacing.
        double Beltarix_ts_Old, Beltarix_ts_Now, Beltarix_ts_Delta, Beltarix_Unity_Delta, Unity_ts_Delta;
        long Unity_ts_Old, Unity_ts_Now;
        /// <summary>The list entry (full path, ';' joined for combined sets) the player last loaded.</summary>
        string playingEntry;
        #endregion

        #region frames
        public beltarix_cframe_pcd innocframepcd;
        public beltarix_cframe_pcd currentLocalFilesFrame;
        List<beltarix_cframe_pcd> elnovo_cframeList = new List<beltarix_cframe_pcd>();
        uint preFrameID;
        public Beltarix_pc_Type beltarix_pc_Type = Beltarix_pc_Type.Default;
        /// <summary>Spherical points of the frame being built (MAXPOINTS long).</summary>
        public beltarix_cpoint[] beltarix_cpoints;
        /// <summary>Points of the frame being built by the pcd, pcap and beltarix_pc readers (MAXPOINTS long).</summary>
        beltarix_point_pcd[] pcd_cpoints_pcap_elnovo_bag;
        /// <summary>The angle table packet of a Co_beltarix_pc file, kept for the packets after it.</summary>
        byte[] anglehv_table;
        #endregion

        #region generic angle tables
        public string GenericHVTablesPath_RW;
        public string GenericHVTablesPath_REL;
        public string GenericHVTable_Base64;
        public byte[] GenericHVTable_RW_Byte;
        public byte[] GenericHVTable_REL_Byte;
        #endregion

        #region Apollo record
        public List<string> msgChannelNameList;
        public List<string> msgChannelName_BoxList;
        public string selectChannelName_PointCloud;
        public string selectChannelName_Box;
        public bool apolloIsFirstTimePlay;
        public int currentApolloFileIndex;
        /// <summary>Messages per point channel, indexed like msgChannelNameList.</summary>
        public int[] apolloChannelFrameCountArr = new int[256];
        /// <summary>The files of a combined entry, with the empty part after the last ';' kept at the end.</summary>
        string[] mutipleFiles;
        string preFilePath;
        List<ApolloBBOX> ApolloBBOXs;
        bool ShowBoxFrame = true;
        #endregion

        #region pcap
        public float pcapReadPercent;
        /// <summary>Two buffers where the fragments of two UDP datagrams are put back together.</summary>
        List<byte[]> usefullDataArrList = new List<byte[]> { new byte[65536], new byte[65536] };
        byte[] data_pcap = new byte[65536];
        byte[] pcapHeader_24 = new byte[24];
        byte[] packetHeader_16Bytes = new byte[16];
        byte[] tempBytes = new byte[12000];
        int lineID_1 = -1, lineID_2 = -1, lineID = -1, line;
        bool canRead = true;
        long allLength, alreadyReadLength, allByteCount;
        BeltarixDataPacket innodatapacket;
        BeltarixCommonVersion innocommonversion;
        BeltarixCommonHeader innocommonheader;
        int realCount, anotherRealCount, beltarixDataPacketCount;
        bool isaHead = true, isFirstBeltarixDataPacket = true, isVLAN;
        string protocol = string.Empty;
        int caplen, len_16, LANMsg_len, snaplen, linkType, index, pcapTotalLength;
        byte BeltarixItemType;
        uint itemNunber, size, item_number_pcap;
        ulong frameID_pcap, preFrameID_pcap;
        #endregion

        #region bag
        public float bagReadPercent;
        public int MaxFrameCount_bagtopic;
        /// <summary>Index of the chosen image topic in the file's image topics.</summary>
        public int galrania_conn_img_id;
        public int preGalrania_conn_img_id;
        /// <summary>Image messages of the chosen image topic waiting to be shown (format in pic_format).</summary>
        public Queue<byte[]> picByteArrQueue = new Queue<byte[]>();
        // What the bag reader (LocalDataPlayer.Bag.cs) last read; ResetBagMsgData clears it all,
        // including the record-layout fields the reader keeps no value in.
        string first3_char;
        int pointCount, arrayLength, galrania_conn_id, indexNumber, imgByteLen, timeOffset_len;
        Connection[] connectionArray;
        string frame_IDName = "", frame_IDName_pic = "", pic_format;
        /// <summary>Size of the last queued raw image.</summary>
        int width, height;
        uint frame_id_pic, field_len, messageLen, chunk_info_dataCount, stdMsg_header_len, img_format_len;
        Texture2D texture;
        bag_header bag_header;
        string[] field_name_valueArray, name_array;
        message_header message_header;
        Connect_data connectdata;
        byte[] conn_data_lenArray = new byte[4];
        byte[] time_offset_Array = new byte[12];
        byte[] indexDataData_array = new byte[12];
        byte[] img_formatArr = new byte[32];
        byte[] stdmsg_frameidArray, imgByteArr, field_xyz;
        long alreadyLen, fs_pos;
        chunk_info[] chun_info_Array;
        indexDataHeader[] indexDataheaderArray;
        indexDataHeader indexDataheader;
        chunk_info_data[] chunkInfoDataArray;
        chunk_info_data tempchunkdata;
        indexDataData[] indexDataDataArray;
        Chunk chunk;
        double time1, destimalTime;
        stdMsgs_Header stdmsg_header;
        stdMsgPoint stdMsgPoint;
        stdMsgPoint[] stdMsgsPointFields;
        bool has_is_2nd_return, has_flags = true;
        beltarix_point_pcd beltarix_point_pcd;
        #endregion

        #region the frame shape Getcframe_Pcd (romaset) fills
        /// <summary>The point-grid frame the romaset copy of Getcframe_Pcd fills; no caller plays it.</summary>
        struct RomasetCframe
        {
            public RomasetCpoint[] beltarix_cpoints;
            public bool is_dense;
            public int width;
            public int heigith;
        }
        struct RomasetCpoint
        {
            public float height;
            public byte is_2nd_return;
            public byte p_elongation;
            public int intensity;
            public int flags;
            public double confidence_level;
        }
        RomasetCframe innocframepcd_romaset;
        int cycleCreateCalue;
        bool canTranslateToPng;

        /// <summary>
        /// The packet as hex text, one line for each 18-byte record (the record size
        /// Getcframe_Pcd sizes its points by); a shorter tail makes the last line.
        /// </summary>
        List<string> ByteToStringList(byte[] arr)
        {
            var lines = new List<string>();
            for (int i = 0; i < arr.Length; i += 18)
                lines.Add(BitConverter.ToString(arr, i, Math.Min(18, arr.Length - i)));
            return lines;
        }
        #endregion

        void Awake()
        {
            Instance = this;
            beltarix_cpoints = new beltarix_cpoint[SysConfig.Instance.MAXPOINTS];
            pcd_cpoints_pcap_elnovo_bag = new beltarix_point_pcd[SysConfig.Instance.MAXPOINTS];
            if (string.IsNullOrEmpty(GenericHVTablesPath_RW))
                GenericHVTablesPath_RW = Path.Combine(Application.streamingAssetsPath, "GenericHVTable_RW.txt");
            if (string.IsNullOrEmpty(GenericHVTablesPath_REL))
                GenericHVTablesPath_REL = Path.Combine(Application.streamingAssetsPath, "GenericHVTable_REL.txt");
        }

        void Start()
        {
            StartCoroutine(LoadGenericHVTables());
            DoByCommandLine();
        }

        void Update()
        {
            // Only the newest queued image is shown; older ones are dropped.
            byte[] img = null;
            while (picByteArrQueue.Count > 0)
                img = picByteArrQueue.Dequeue();
            if (img != null)
                ShowBagImage(img);
        }

        #region Player controls
        /// <summary>
        /// Starts (or resumes, from realFrameid) the selected list entry: a combined pcd set frame
        /// by file, a combined record set file by file, any other file through SwitchFrameType.
        /// A new entry gets its frame count and slider range first.
        /// </summary>
        public void Player_Play()
        {
            if (ReadFile != null)
                StopCoroutine(ReadFile);
            LocalDataController ldc = LocalDataController.Instance;
            string entry = ldc.selectedPointCloudFileDetails != null && !string.IsNullOrEmpty(ldc.selectedPointCloudFileDetails.PointCloudFileFullPath)
                ? ldc.selectedPointCloudFileDetails.PointCloudFileFullPath
                : ldc.FilePath_Player;
            if (string.IsNullOrEmpty(entry))
                return;
            bool newEntry = entry != playingEntry;
            playingEntry = entry;
            Pause = false;
            continued = true;
            Beltarix_ts_Old = Beltarix_ts_Now = Beltarix_ts_Delta = 0;
            ldc.PlayPause.sprite = ldc.Pause;

            switch (ldc.currentPlayingFilesType)
            {
                case PlayingFilesType.multiPcd:
                    mutipleFiles = SplitCombinedEntry(entry);
                    // The readers take whole files here; the frame number picks the file.
                    ReadFileOffset = 0;
                    if (realFrameid < 1 || realFrameid > mutipleFiles.Length - 1)
                        realFrameid = 1;
                    ReadFile = StartCoroutine(Readfile_MultiPcd_(mutipleFiles));
                    break;
                case PlayingFilesType.multiRecord:
                    mutipleFiles = SplitCombinedEntry(entry);
                    if (newEntry)
                    {
                        currentApolloFileIndex = 0;
                        preFilePath = null;
                    }
                    // Resumes at realFrameid in the current file; a file not played before starts
                    // over (Readfiles_MultiRecord resets it).
                    ReadFileOffset = realFrameid;
                    ReadFile = StartCoroutine(Readfiles_MultiRecord());
                    break;
                default:
                    if (newEntry || FilePath != entry)
                    {
                        FilePath = entry;
                        MaxFrameCount = GetMaxFrameCount();
                    }
                    Slider_DataPlayer.mainSlider.maxValue = MaxFrameCount;
                    if (realFrameid < 1 || realFrameid > MaxFrameCount)
                        realFrameid = 1;
                    ChioseStartFrameByType();
                    ReadFile = StartCoroutine(Readfiles());
                    break;
            }
        }

        /// <summary>Stops the playback coroutine and shows the play icon; Player_Play resumes.</summary>
        public void Player_Pause()
        {
            Pause = true;
            continued = false;
            if (ReadFile != null)
                StopCoroutine(ReadFile);
            LocalDataController.Instance.PlayPause.sprite = LocalDataController.Instance.Play;
        }

        public void Player_PlayPause()
        {
            if (Pause)
                Player_Play();
            else
                Player_Pause();
        }

        /// <summary>
        /// Stops the playback coroutine without marking the player paused, so a later Player_Play
        /// (the online/local switch, a new bag topic) carries on.
        /// </summary>
        public void Player_StopPlay()
        {
            continued = false;
            if (ReadFile != null)
                StopCoroutine(ReadFile);
        }

        /// <summary>
        /// The step buttons: shows the frame after (or before) the one on the slider, then pauses
        /// (the readers pause after one frame while StepByStepFrame is set).
        /// </summary>
        public void Player_StepFrame(bool previous)
        {
            IsPrevious = previous;
            StepByStepFrame = true;
            realFrameid = Mathf.Clamp((int)Slider_DataPlayer.mainSlider.value + (previous ? -1 : 1), 1, Mathf.Max(MaxFrameCount, 1));
            Player_Play();
        }

        /// <summary>The slider pressed: a running reader leaves the position to the slider and stops.</summary>
        public void Player_BeginDrag()
        {
            IsDraging = true;
        }

        /// <summary>
        /// The slider let go: playback goes on from the frame it shows; when paused, that frame
        /// alone is shown.
        /// </summary>
        public void Player_EndDrag()
        {
            IsDraging = false;
            IsPrevious = false;
            StepByStepFrame = Pause;
            realFrameid = Mathf.Clamp((int)Slider_DataPlayer.mainSlider.value, 1, Mathf.Max(MaxFrameCount, 1));
            Player_Play();
        }

        /// <summary>
        /// "C:/d/a.pcd;b.pcd;" -> {"C:/d/a.pcd", "C:/d/b.pcd", ""}: the later names are in the first
        /// file's folder, and the empty last part stays, as the readers count files as Length - 1.
        /// </summary>
        static string[] SplitCombinedEntry(string entry)
        {
            string[] parts = entry.Split(';');
            string dir = Path.GetDirectoryName(parts[0]) ?? "";
            for (int i = 1; i < parts.Length; i++)
                if (parts[i].Length > 0)
                    parts[i] = Path.Combine(dir, parts[i]);
            return parts;
        }
        #endregion


        #region pcap helpers
        /// <summary>
        /// Sets linkType from the pcap file header, read in the file's byte order (told by the
        /// magic number); only the link-layer type is kept, not the FCS bits above it. The stream
        /// position is left as it was; an unknown magic leaves linkType unchanged.
        /// </summary>
        void ReadLinkType(FileStream fs, ref int linkType)
        {
            long pos = fs.Position;
            byte[] head = new byte[24];
            fs.Seek(0, SeekOrigin.Begin);
            if (fs.Read(head, 0, 24) == 24)
            {
                uint magic = BinaryPrimitives.ReadUInt32LittleEndian(head);
                if (magic == 0xA1B2C3D4 || magic == 0xA1B23C4D)
                    linkType = (int)(BinaryPrimitives.ReadUInt32LittleEndian(head.AsSpan(20)) & 0xFFFF);
                else if (magic == 0xD4C3B2A1 || magic == 0x4D3CB2A1)
                    linkType = (int)(BinaryPrimitives.ReadUInt32BigEndian(head.AsSpan(20)) & 0xFFFF);
            }
            fs.Seek(pos, SeekOrigin.Begin);
        }

        /// <summary>The four little-endian bytes of value, as written into packet headers.</summary>
        byte[] ConvertHex(uint value)
        {
            byte[] bytes = new byte[4];
            BinaryPrimitives.WriteUInt32LittleEndian(bytes, value);
            return bytes;
        }

        /// <summary>
        /// The data packets of a pcap file as read_pcap_line puts them back together (fragments
        /// joined, 0x176A packets, an end marker with 0x0A at byte 2, pcapReadPercent kept). The
        /// file is opened when enumeration starts; FilePath is left as it was.
        /// </summary>
        public IEnumerable<byte[]> Pcap_GetBytesFromReadFiles(string openFile)
        {
            string playing = FilePath;
            FilePath = openFile;
            IEnumerator<byte[]> packets = read_pcap_line().GetEnumerator();
            bool more;
            try
            {
                more = packets.MoveNext();
            }
            finally
            {
                FilePath = playing;
            }
            using (packets)
            {
                while (more)
                {
                    yield return packets.Current;
                    more = packets.MoveNext();
                }
            }
        }

        /// <summary>
        /// The frames of a pcap file's 54-byte-header packets: PcapPacketParser (with a
        /// PcapFrameContext kept for the whole file) decodes tempInnodatapacketBytes.
        /// </summary>
        private partial class PacketHandlerContext
        {
            PcapFrameContext frameContext;

            public IEnumerable getInnoframes()
            {
                if (frameContext == null)
                {
                    frameContext = new PcapFrameContext
                    {
                        player = owner,
                        preFrame_id = preFrame_id,
                        innocframe = innocframe,
                        cframeheader = cframeheader,
                        packetcount = packetcount,
                        channelpointcount = channelpointcount,
                        currentcframe = currentcframe,
                        angle_h = angle_h,
                        angle_v = angle_v,
                        angle_v_offset = angle_v_offset,
                    };
                }
                frameContext.tempInnodatapacketBytes = tempInnodatapacketBytes;
                var parser = new PcapPacketParser { context = frameContext, innodatapacketBytes = tempInnodatapacketBytes };
                try
                {
                    foreach (object frame in parser.ParsePacket())
                        yield return frame;
                }
                finally
                {
                    // frame_idx stays this context's own: the caller keeps the newest packet's index there.
                    preFrame_id = frameContext.preFrame_id;
                    innocframe = frameContext.innocframe;
                    cframeheader = frameContext.cframeheader;
                    packetcount = frameContext.packetcount;
                    channelpointcount = frameContext.channelpointcount;
                    currentcframe = frameContext.currentcframe;
                }
            }
        }
        #endregion

        #region csv
        /// <summary>The frames of a csv file, from the frame id in ReadFileOffset.</summary>
        public IEnumerable<beltarix_cframe_pcd> Getcframe_CSV(string openfile)
        {
            return ReadPointCloudFramesFromCSVFile(openfile);
        }
        #endregion

    }
}
