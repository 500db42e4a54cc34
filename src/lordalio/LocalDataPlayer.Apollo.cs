/*
 * Reads Apollo cyber record files section by section. Utils.ParseSectionByIn yields each section's
 * type and leaves an 8-byte length in a shared buffer, then the body is deserialized with
 * protobuf. One pass inspects a file for the file list (size, frame count of the playing point
 * channel, per-channel counts), another counts messages on one channel, a third only checks
 * whether the first reachable header parses, and the lazy reader turns point messages into
 * beltarix_cframe_pcd frames while drawing box messages. GetFileMsg_Apollo nulls
 * msgChannelNameList and msgChannelName_BoxList when done, so the reader recreates both at its
 * start. Two context-menu helpers convert and load Generic HV tables as Base64 text.
 */
using System;
using UnityEngine;
using System.IO;
using System.Linq;
using Draverix;
using System.Collections.Generic;
using System.Collections;

using DG.Tweening;
using TRS.CaptureTool;
using apollo.cyber.proto;
using ProtoBuf;
using zalvitix.drivers.galrania;




namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// This is a lazy iterator. The file opens on the first MoveNext and closes when
        /// enumeration ends or is disposed. It yields one beltarix_cframe_pcd per decoded point message
        /// on the selected channel. Box messages are applied as a side effect and are not yielded.
        /// It ends at the first unparsable index or out-of-range length.
        /// </summary>
        public System.Collections.IEnumerable OpenApolloFileAndRead()
        {
           
            // ParseSectionByIn fills this buffer, and every case then reads it as the section's
            // Int64 byte length.
            byte[] buffer8byte = new byte[8];
            // Both lists are recreated for each enumeration, because GetFileMsg_Apollo leaves them
            // null and the channel case below adds to them.
            msgChannelNameList = new List<string>();
            msgChannelName_BoxList = new List<string>();
           using var inputStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
        

  
            // These flags cache the decoding format for non-ScanCloud point channels. The first
            // such message probes PointCloud2 and then PointCloud, and every later message uses
            // the chosen format with no fallback.
            bool isPointCloud2 = true;
            bool isFirstPoint=true;
            // Factor applied to the integer HAngle and VAngle before Math.Sin and Math.Cos, so the
            // products are used as radians.
            double cpoint_angle_uint_c_32 = 0.0003834951969714103;
            // Counts messages on the selected point channel from 1 upward during this enumeration.
            // ReadFileOffset is checked against it to skip frames already played.
            frame_id = 0;

            // Counts chunk bodies finished while no selected point message has been seen yet; the
            // third one stops playback.
            int readPointLoopTimes = 0;
            while (true)
            {

                SingleIndex singleIndex = Utils.ParseSectionByIn(inputStream, buffer8byte);
                if (singleIndex == null)
                    yield break;
                if (!IsSectionLengthInRange(buffer8byte, inputStream))
                    yield break;

                switch (singleIndex.Type)
                {
                    case SectionType.SectionHeader:
                        var headerLength = BitConverter.ToInt64(buffer8byte, 0); 

                        var headerBuffer = new byte[headerLength]; 
                       
                        Utils.DeSerialize<Header>(inputStream, (int)headerLength);
                        // After DeSerialize consumes headerLength bytes, this skip makes the
                        // header section 2048 bytes long, so the next parse starts at the
                        // following section index. For example, a 300-byte header skips 1748 more
                        // bytes.
                        inputStream.Position += (2048 - (int)headerLength);

                        break;

                    case SectionType.SectionChannel:
                        var channelLength = BitConverter.ToInt64(buffer8byte, 0); 
                       
                        var channelBuffer = new byte[channelLength]; 
                        var channel = Utils.DeSerialize<Channel>(inputStream, (int)channelLength);
                        // Names containing cloud or points (any case) are point channels, listed as
                        // GetFileMsg_Apollo lists them (the dropdown index picks from both lists);
                        // names ending in BOX or BOXES are box channels. Others are ignored.
                        if(channel.Name.Contains("cloud", StringComparison.OrdinalIgnoreCase)||channel.Name.Contains("points", StringComparison.OrdinalIgnoreCase))
                        {
                            msgChannelNameList.Add(channel.Name);
                        }
                        else if(channel.Name.ToUpper().EndsWith("BOXES")||channel.Name.ToUpper().EndsWith("BOX"))
                        {
                            msgChannelName_BoxList.Add(channel.Name);
                        }

                        break;

                    case SectionType.SectionChunkBody:
                        // On the first chunk body of a first play, the point and box channels
                        // listed so far go to the UI and both selections are cleared. The fallback
                        // below then picks the first listed channel of each kind.
                        if (apolloIsFirstTimePlay)
                        {
                            Debug.Log("修改POINTCLOUD dropdowm-----------");
                            apolloIsFirstTimePlay = false;
                            selectChannelName_PointCloud = null;
                            selectChannelName_Box = null;
                            LocalDataController.Instance.Apollo_InitializeUI(msgChannelNameList, msgChannelName_BoxList);
                        }
                        var chunkBodyLength = BitConverter.ToInt64(buffer8byte, 0); 
                       
                        var chunkBodyBuffer = new byte[chunkBodyLength]; 
                        var chunkBody = Utils.DeSerialize<ChunkBody>(inputStream, (int)chunkBodyLength);
                        // A selection that is null or not in this file falls back to the first
                        // listed channel. With an empty list the selection is left unchanged.
                        if (!msgChannelNameList.Contains(selectChannelName_PointCloud) && msgChannelNameList.Count > 0)
                        {
                            selectChannelName_PointCloud = msgChannelNameList[0];
                        }
                        if (!msgChannelName_BoxList.Contains(selectChannelName_Box) && msgChannelName_BoxList.Count > 0)
                        {
                            selectChannelName_Box = msgChannelName_BoxList[0];
                        }

                        List<SingleMessage> messagesList = chunkBody.Messages;

                        for (int i = 0; i < messagesList.Count; i++)
                        {
                            SingleMessage singleMsg = messagesList[i];
                            // Messages on the selected point channel are numbered and decoded. Box
                            // messages are handled in the else branch, so a message never goes
                            // through both paths.
                            if (singleMsg.ChannelName.Equals(selectChannelName_PointCloud))
                            {
                                frame_id++;
                               
                                // The counter is kept within 1..MaxFrameCount. Once it reaches
                                // MaxFrameCount it stays there for every later message.
                                frame_id = (uint)Mathf.Clamp(frame_id, 1, MaxFrameCount);

                               
                                // Lets playback resume: messages numbered below ReadFileOffset are
                                // skipped without decoding. For example, with ReadFileOffset 5 the
                                // first four are skipped and the fifth is decoded.
                                if (frame_id < ReadFileOffset)
                                    continue;

                                // ReadFileOffset advances with each decoded message, so a later
                                // enumeration resumes from this same frame number.
                                ReadFileOffset = frame_id;
                                
                                // The match is case-sensitive. ScanCloud messages carry polar
                                // points that are converted below, while the other point channels
                                // already carry Cartesian X, Y and Z.
                                if (singleMsg.ChannelName.Contains( "ScanCloud"))
                                {
                                    using MemoryStream protobufParser = new MemoryStream(singleMsg.Content.ToArray());
                                    ScanCloud scanCloud = Serializer.Deserialize<zalvitix.drivers.galrania.ScanCloud>(protobufParser);

                                    List<PointHVRIT> pointList = scanCloud.Points;
                                    beltarix_cframe_pcd pre_cframe = new();
                                    // The yielded frame number comes from the message's own Idx,
                                    // not from the local counter frame_id.
                                    pre_cframe.frame_id = (uint)scanCloud.Idx;
                                    // FrameNsEnd is divided by 1e9, so 1500000000 becomes 1.5.
                                    // Every point of the frame copies this value.
                                    pre_cframe.ts_us_start = scanCloud.FrameNsEnd / 1000000000.0;
                                    beltarix_point_pcd[] cpoints = new beltarix_point_pcd[pointList.Count];
                                    for (int iPoint = 0; iPoint < pointList.Count; iPoint++)
                                    {
                                        var point = pointList[iPoint];
                                        int h = point.HAngle;
                                        int v = point.VAngle;
                                        float target_distance = point.Radius;
                                        // Radius is divided by 100, so 250 becomes 2.5.
                                        float target_distance_meter = (float)target_distance / 100;
                                        // x depends on the vertical angle alone, and the remaining
                                        // component is split between y and z by the horizontal
                                        // angle. With both angles 0 a point lands at (0, 0, r).
                                        float x = target_distance_meter * (float)Math.Sin(v * cpoint_angle_uint_c_32);
                                        float y = target_distance_meter * (float)Math.Cos(v * cpoint_angle_uint_c_32) * (float)Math.Sin(h * cpoint_angle_uint_c_32);

                                        float z = target_distance_meter * (float)Math.Cos(v * cpoint_angle_uint_c_32) * (float)Math.Cos(h * cpoint_angle_uint_c_32);

                                        beltarix_point_pcd cframe_value = new();
                                    
                                        cframe_value.x = x;
                                        cframe_value.y = y;
                                        cframe_value.z = z;
                                        cframe_value.intensity = (ushort)point.Intensity;
                                        cframe_value.ts_us_start = pre_cframe.ts_us_start;
                                        cframe_value.flag = (byte)(point.Flags);
                                        cframe_value.scan_id = (ushort)point.ScanId;
                                        cframe_value.scan_idx = (ushort)point.ScanIdx;
                                        cframe_value.elongation = (byte)point.Elongation;
                                        cframe_value.frame_id = (uint)scanCloud.Idx;
                                        cpoints[iPoint] = cframe_value;
                                    }
                                    pre_cframe.item_number = (uint)cpoints.Length;
                                    pre_cframe.pcd_cpoints = cpoints;
                                    yield return pre_cframe;

                                }
                                else if(singleMsg.ChannelName.Contains("PointCloud")|| singleMsg.ChannelName.Contains("points"))
                                {

                                    using MemoryStream stream = new MemoryStream(singleMsg.Content.ToArray());
                                    PointCloud2 pointcloud2 = null;
                                    zalvitix.drivers.galrania.PointCloud pointcloud=null;
                                    // After the first message the cached format is used directly.
                                    // A ProtoException here is not caught, so it propagates to
                                    // whoever is enumerating.
                                    if (!isFirstPoint)
                                    {

                                        if (isPointCloud2)
                                        {
                                            pointcloud2 = Serializer.Deserialize<PointCloud2>(stream);
                                        }
                                        else
                                        {
                                            pointcloud=Serializer.Deserialize<zalvitix.drivers.galrania.PointCloud>(stream);

                                        }


                                    }
                                    if (isFirstPoint)
                                    {
                                        try
                                        {

                                            pointcloud2 = Serializer.Deserialize<PointCloud2>(stream);

                                        }
                                        catch (ProtoException)
                                        {

                                            // PointCloud2 failed, so this and every later point
                                            // message in this enumeration are read as PointCloud.
                                            isPointCloud2 = false;
                                            try
                                            {

                                                // The stream is rewound because the failed
                                                // PointCloud2 attempt may have advanced it.
                                                stream.Position = 0;
                                                pointcloud=Serializer.Deserialize<zalvitix.drivers.galrania.PointCloud>(stream);

                                            }
                                            catch (ProtoException ex2)
                                            {

                                                // If both formats fail, neither object is set and
                                                // nothing is yielded for this message, and
                                                // isPointCloud2 stays false afterwards.
                                                Debug.Log($"Failed to deserialize stream into either PointCloud2 or PointCloud: {ex2.Message}");

                                            }

                                        }

                                        // The probe runs only once per enumeration, even when both
                                        // attempts failed.
                                        isFirstPoint=false;


                                    }

                                    if(pointcloud2 != null)
                                    {
                                        List<PointXYZITL> pointList = pointcloud2.Points;
                                        beltarix_cframe_pcd pre_cframe = new();
                                        pre_cframe.frame_id = (uint)pointcloud2.Idx;

                                        pre_cframe.ts_us_start = pointcloud2.FrameNsEnd /  1000000000.0;
                                        beltarix_point_pcd[] cpoints = new beltarix_point_pcd[pointList.Count];
                                        for (int iPoint = 0; iPoint < pointList.Count; iPoint++)
                                        {
                                            var point = pointList[iPoint];
                                            beltarix_point_pcd cframe_value = new ();

                                            cframe_value.x = point.X;
                                            cframe_value.y = point.Y;
                                            cframe_value.z = point.Z;
                                            cframe_value.intensity = (ushort)point.Intensity;
                                            cframe_value.frame_id = pre_cframe.frame_id;
                                            cframe_value.flag = (byte)(point.Flags);
                                            cframe_value.scan_id = (ushort)point.ScanId;
                                            cframe_value.scan_idx = (ushort)point.ScanIdx;
                                            // The flag byte is split into channel (bits 0-1), roi
                                            // (bit 2) and facet (bits 3-5). For flag 0x2D (binary
                                            // 101101), channel is 1, roi is 1 and facet is 5.
                                            cframe_value.channel = (byte)(cframe_value.flag & 0x3);
                                            cframe_value.facet = (byte)((cframe_value.flag & 0x38) >> 3);
                                            cframe_value.roi = ((cframe_value.flag & 0x4) == 0x4) ? (byte)1 : (byte)0;

                                            cframe_value.ts_us_start = pre_cframe.ts_us_start;
                                            cframe_value.elongation = (byte)point.Elongation;
                                            cpoints[iPoint] = cframe_value;
                                        }
                                        pre_cframe.item_number = (uint)cpoints.Length;
                                        pre_cframe.pcd_cpoints = cpoints;
                                        yield return pre_cframe;
                                    }
                                    else if(pointcloud != null)
                                    {

                                        // Same field mapping as the PointCloud2 branch, applied to
                                        // the PointXYZIT layout.
                                        List<PointXYZIT> pointList = pointcloud.Points;
                                        beltarix_cframe_pcd pre_cframe = new();
                                        pre_cframe.frame_id = (uint)pointcloud.Idx;

                                        pre_cframe.ts_us_start = pointcloud.FrameNsEnd / 1000000000.0;

                                        beltarix_point_pcd[] cpoints = new beltarix_point_pcd[pointList.Count];
                                        for (int iPoint = 0; iPoint < pointList.Count; iPoint++)
                                        {
                                            var point = pointList[iPoint];
                                            beltarix_point_pcd cframe_value = new();

                                            cframe_value.x = point.X;
                                            cframe_value.y = point.Y;
                                            cframe_value.z = point.Z;
                                            cframe_value.intensity = (ushort)point.Intensity;
                                            cframe_value.frame_id = pre_cframe.frame_id;
                                            cframe_value.flag = (byte)(point.Flags);
                                            cframe_value.scan_id = (ushort)point.ScanId;
                                            cframe_value.scan_idx = (ushort)point.ScanIdx;
                                            cframe_value.channel = (byte)(cframe_value.flag & 0x3);
                                            cframe_value.facet = (byte)((cframe_value.flag & 0x38) >> 3);
                                            cframe_value.roi = ((cframe_value.flag & 0x4) == 0x4) ? (byte)1 : (byte)0;

                                            cframe_value.ts_us_start = pre_cframe.ts_us_start;
                                            cframe_value.elongation = (byte)point.Elongation;
                                            cpoints[iPoint] = cframe_value;
                                        }
                                        pre_cframe.item_number = (uint)cpoints.Length;
                                        pre_cframe.pcd_cpoints = cpoints;
                                        yield return pre_cframe;


                                    }




                                }

                            }
                            else if (singleMsg.ChannelName.Equals(selectChannelName_Box)&&ShowBoxFrame)
                            {

                                using MemoryStream streamBox = new MemoryStream(singleMsg.Content.ToArray());
                                // Box messages are decoded only while ShowBoxFrame is set. Each
                                // message replaces the whole ApolloBBOXs list, so only the latest
                                // message's boxes are kept.
                                Boxes boxes = Serializer.Deserialize<Boxes>(streamBox);
                                List<Box> BoxList = boxes.Boxs;
   
                                // The list is cleared if it exists and created otherwise, so
                                // either way it starts empty.
                                ApolloBBOXs?.Clear();
                                ApolloBBOXs ??= new List<ApolloBBOX>();
                                for (int k = 0; k < BoxList.Count;k += 1)
                                {
                                    Box boxMsg = BoxList[k];
                                ApolloBBOX boxUse=new ApolloBBOX();
                                boxUse.boxtype = (int)boxMsg.ObjectType;
                                boxUse.boxid = (int)boxMsg.TrackId;
                                boxUse.position = new Vector3(boxMsg.PositionX, boxMsg.PositionY, boxMsg.PositionZ);
                                // Pose fields go to the Quaternion constructor in x, y, z, w
                                // order. Width, Height and Length become the size's x, y and z.
                                boxUse.rotation=new UnityEngine.Quaternion(boxMsg.PoseX, boxMsg.PoseY, boxMsg.PoseZ,boxMsg.PoseW);
                                    boxUse.size = new Vector3(boxMsg.Width, boxMsg.Height, boxMsg.Length);
                                 boxUse.color = 0;
                                    boxUse.frame_id = (int)boxes.Idx;
                                    // Timestamp is divided by 1e9, the same way as the point
                                    // frames' FrameNsEnd.
                                    boxUse.timeStamp= boxes.Timestamp / 1000000000.0;
                                    ApolloBBOXs.Add(boxUse);
                                   
                                }
                                // GenerateBBOX receives the count of boxes just rebuilt; a message
                                // with no boxes passes 0.
                                GenerateBBOX(ApolloBBOXs.Count);

                            }


                        }

                        // frame_id is still 0 only while no selected point message has appeared in
                        // any chunk, since the clamp keeps it at least 1 afterwards. The warning
                        // repeats for each such chunk, and only the third calls Player_StopPlay;
                        // this loop itself keeps going.
                        if (frame_id == 0)
                        {
                            Global.Instance.Notifications("警告", "所选点云通道可能有误", "Waring:", "Selected Pointcloud Channel May Fault",true);
                            readPointLoopTimes++;
                            if (readPointLoopTimes == 3)
                            {
                                Player_StopPlay();
                            }
                        }

                        break;

                    case SectionType.SectionIndex:
                        var indexLength = BitConverter.ToInt64(buffer8byte, 0); 
                      
                        var indexBuffer = new byte[indexLength]; 
                        // Index sections are deserialized only to move the stream past them.
                        Utils.DeSerialize<apollo.cyber.proto.Index>(inputStream, (int)indexLength);
                        break;

                    case SectionType.SectionChunkHeader:
                        var chunkHeaderLength = BitConverter.ToInt64(buffer8byte, 0); 
                       
                        var chunkHeaderBuffer = new byte[chunkHeaderLength]; 
                        Utils.DeSerialize<ChunkHeader>(inputStream, (int)chunkHeaderLength);
                        break;

                    default:
                        // An unknown section type is logged and its body is not consumed, so the
                        // next iteration parses from the current position.
                        Debug.Log("other......");
                        break;

                }

            }

        }


        /// <summary>
        /// Counts messages whose channel name equals msgChannelName exactly, across every chunk
        /// body up to the first bad section. Returns 0 when the channel never appears. It opens its
        /// own stream, writes no shared field and catches no deserialization error.
        /// </summary>
        public int GetMaxCount_ApolloByMsgChannelName(string openfile, string msgChannelName)
        {

            byte[] buffer8byte = new byte[8];
            Dictionary<string, byte> apolloFrameHeaderDict = new Dictionary<string, byte>();
            Dictionary<string, int> apolloFrameDataLengthDict = new Dictionary<string, int>();
            List<string> channelNameList = new List<string>();
            List<string> channelName_BoxList = new List<string>();
            using var inputStream = new FileStream(openfile, FileMode.Open, FileAccess.Read);

            int frames=0;


            while (true)
            {

                SingleIndex singleIndex = Utils.ParseSectionByIn(inputStream, buffer8byte);
                if (singleIndex == null)
                    break;
                if (!IsSectionLengthInRange(buffer8byte, inputStream))
                    break;

                switch (singleIndex.Type)
                {
                    case SectionType.SectionHeader:
                        var headerLength = BitConverter.ToInt64(buffer8byte, 0); // Header的大小
                       
                        var headerBuffer = new byte[headerLength]; // Header的大小对应的byte[]
                        
                        Utils.DeSerialize<Header>(inputStream, (int)headerLength);
                        // After DeSerialize consumes headerLength bytes, this skip makes the
                        // header section 2048 bytes long, as in the reader.
                        inputStream.Position += (2048 - (int)headerLength);
                        Debug.Log("Apollo Header");
                        break;

                    case SectionType.SectionChannel:
                        var channelLength = BitConverter.ToInt64(buffer8byte, 0);

                        var channelBuffer = new byte[channelLength];
                        var channel = Utils.DeSerialize<Channel>(inputStream, (int)channelLength);
                        if (channel.Name.ToUpper().EndsWith("CLOUD"))
                        {
                            channelNameList.Add(channel.Name);
                        }
                        break;

                    case SectionType.SectionChunkBody:
                        var chunkBodyLength = BitConverter.ToInt64(buffer8byte, 0);

                        var chunkBodyBuffer = new byte[chunkBodyLength];
                        var chunkBody = Utils.DeSerialize<ChunkBody>(inputStream, (int)chunkBodyLength);
                        List<SingleMessage> messagesList = chunkBody.Messages;
                        
                        for (int i = 0; i < messagesList.Count; i++)
                        {
                            if (messagesList[i].ChannelName == msgChannelName)
                            {
                                frames++;
                            }
                        }

                        break;

                    case SectionType.SectionIndex:
                        var indexLength = BitConverter.ToInt64(buffer8byte, 0);

                        var indexBuffer = new byte[indexLength];
                        Utils.DeSerialize<apollo.cyber.proto.Index>(inputStream, (int)indexLength);
                        break;

                    case SectionType.SectionChunkHeader:
                        var chunkHeaderLength = BitConverter.ToInt64(buffer8byte, 0);

                        var chunkHeaderBuffer = new byte[chunkHeaderLength];
                        Utils.DeSerialize<ChunkHeader>(inputStream, (int)chunkHeaderLength);
                        break;

                    default:
                        Debug.Log("other......");
                        break;



                }


            }
            return frames;
        }
       

        /// <summary>
        /// Builds the file-list entry. fullPath and size are set first, while frames and isApollo
        /// are set only if the section walk finishes without an exception. It also fills
        /// apolloChannelFrameCountArr with per-channel message counts, indexed like
        /// msgChannelNameList.
        /// </summary>
        public LocalFileMsg GetFileMsg_Apollo(string openfile)
        {
            LocalFileMsg lc = new LocalFileMsg();
            lc.fullPath = openfile;
            byte[] buffer8byte = new byte[8];
            Dictionary<string, byte> apolloFrameHeaderDict = new Dictionary<string, byte>();
            Dictionary<string, int> apolloFrameDataLengthDict = new Dictionary<string, int>();
            msgChannelNameList = new List<string>();
            msgChannelName_BoxList = new List<string>();
            // Counts are reset for each file. The array needs a slot for every point channel
            // found; otherwise indexing throws, and the catch leaves frames and isApollo unset.
            Array.Clear(apolloChannelFrameCountArr, 0, apolloChannelFrameCountArr.Length);
            using (var inputStream = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
            try
            {
                lc.size=inputStream.Length;//单位是byte
                int frames = 0;


                while (true)
                {

                    SingleIndex singleIndex = Utils.ParseSectionByIn(inputStream, buffer8byte);
                    if (singleIndex == null)
                        break;
                    if (!IsSectionLengthInRange(buffer8byte, inputStream))
                        break;

                    switch (singleIndex.Type)
                    {
                        case SectionType.SectionHeader:
                            var headerLength = BitConverter.ToInt64(buffer8byte, 0); // Header的大小
                          
                            Utils.DeSerialize<Header>(inputStream, (int)headerLength);
                            inputStream.Position += (2048 - (int)headerLength);
                            Debug.Log("Apollo Header");
                            break;

                        case SectionType.SectionChannel:
                            var channelLength = BitConverter.ToInt64(buffer8byte, 0);

                            var channelBuffer = new byte[channelLength];
                            var channel = Utils.DeSerialize<Channel>(inputStream, (int)channelLength);
                            // Only point channels are collected in this pass. Box channels are not
                            // listed here.
                            if (channel.Name.Contains("cloud",StringComparison.OrdinalIgnoreCase)||channel.Name.Contains("points",StringComparison.OrdinalIgnoreCase))
                            {
                                msgChannelNameList.Add(channel.Name);
                            }

                            break;

                        case SectionType.SectionChunkBody:
                            var chunkBodyLength = BitConverter.ToInt64(buffer8byte, 0);

                            var chunkBody = Utils.DeSerialize<ChunkBody>(inputStream, (int)chunkBodyLength);
                            List<SingleMessage> messagesList = chunkBody.Messages;
                            for (int i = 0; i < messagesList.Count; i++)
                            {
                                Debug.Log(messagesList[i].ChannelName);
                                // frames counts the messages of the point channel that plays:
                                // the chosen one, else the first listed.
                                if (messagesList[i].ChannelName == (msgChannelNameList.Contains(selectChannelName_PointCloud) ? selectChannelName_PointCloud : msgChannelNameList.FirstOrDefault()))
                                {
                                    frames++;
                                }
                                // A message increments only the first matching slot, so a
                                // duplicated channel name is counted under its first index.
                                for (int j = 0; j < msgChannelNameList.Count; j++)
                                {
                                    if (messagesList[i].ChannelName == msgChannelNameList[j])
                                    {
                                        apolloChannelFrameCountArr[j]++;
                                        break;
                                    }
                                }

                            }

                            break;

                        case SectionType.SectionIndex:
                            var indexLength = BitConverter.ToInt64(buffer8byte, 0);

                            Utils.DeSerialize<apollo.cyber.proto.Index>(inputStream, (int)indexLength);
                            break;

                        case SectionType.SectionChunkHeader:
                            var chunkHeaderLength = BitConverter.ToInt64(buffer8byte, 0);

                            Utils.DeSerialize<ChunkHeader>(inputStream, (int)chunkHeaderLength);
                            break;

                        default:
                            Debug.Log("other......");
                            break;



                    }


                }
                lc.frames = frames;
                lc.isApollo = true;
               
            }
            catch (Exception)
            {
                // Any failure, including a bad protobuf body, ends the walk. lc keeps its path and
                // size.
                inputStream.Close();
               
            }
            }
            buffer8byte = null;
            // Both lists are nulled after the scan. OpenApolloFileAndRead recreates them before
            // adding to them.
            msgChannelNameList = null;
            msgChannelName_BoxList = null;
            apolloFrameDataLengthDict = null;
            apolloFrameHeaderDict = null;
            // Forces a full garbage collection before returning the entry.
            GC.Collect();
            return lc;
        }
      
        /// <summary>
        /// Walks sections until the first header and returns whether it deserializes. Channel,
        /// chunk and index sections before it are parsed and skipped, while an unknown type,
        /// unparsable index or out-of-range length returns false. Deserialization errors outside
        /// the header case are not caught.
        /// </summary>
        public bool JudgeFileIsApollo(string openfile)
        {
            byte[] buffer8byte = new byte[8];

            using var inputStream = new FileStream(openfile, FileMode.Open, FileAccess.Read);
            while (true)
            {
                
                SingleIndex singleIndex = Utils.ParseSectionByIn(inputStream, buffer8byte);
                
                if (singleIndex == null)
                    return false;
                if (!IsSectionLengthInRange(buffer8byte, inputStream))
                    return false;

                switch (singleIndex.Type)
                {
                    case SectionType.SectionHeader:
                        var headerLength = BitConverter.ToInt64(buffer8byte, 0); // Header的大小

                        var headerBuffer = new byte[headerLength]; // Header的大小对应的byte[]
                        try
                        {
                            Utils.DeSerialize<Header>(inputStream, (int)headerLength);

                        }
                        catch(Exception ex)
                        {
                            Debug.Log("不是阿波罗----SectionHeader");
                            return false;
                        }
                        // Returns as soon as a header parses, without reading the rest of the
                        // file.
                        return true;

                    case SectionType.SectionChannel:
                        var channelLength = BitConverter.ToInt64(buffer8byte, 0);

                        var channelBuffer = new byte[channelLength];
                        Utils.DeSerialize<Channel>(inputStream, (int)channelLength);

                        break;

                    case SectionType.SectionChunkBody:
                        var chunkBodyLength = BitConverter.ToInt64(buffer8byte, 0);

                        var chunkBodyBuffer = new byte[chunkBodyLength];
                        Utils.DeSerialize<ChunkBody>(inputStream, (int)chunkBodyLength);
                        break;

                    case SectionType.SectionIndex:
                        var indexLength = BitConverter.ToInt64(buffer8byte, 0);

                        var indexBuffer = new byte[indexLength];
                        Utils.DeSerialize<apollo.cyber.proto.Index>(inputStream, (int)indexLength);
                        break;

                    case SectionType.SectionChunkHeader:
                        var chunkHeaderLength = BitConverter.ToInt64(buffer8byte, 0);

                        var chunkHeaderBuffer = new byte[chunkHeaderLength];
                        Utils.DeSerialize<ChunkHeader>(inputStream, (int)chunkHeaderLength);
                        break;

                    default:
                        buffer8byte = null;
                        singleIndex = null;
                        headerLength = 0;
                        return false;



                }


            }
        }

        /// <summary>
        /// Guards every section read: the Int64 length must be non-negative, must fit the int cast
        /// passed to DeSerialize, and must not exceed the bytes left. At position 900 of a
        /// 1500-byte file, a length of 500 passes and 700 fails.
        /// </summary>
        private static bool IsSectionLengthInRange(byte[] buffer8byte, Stream stream)
        {
            long length = BitConverter.ToInt64(buffer8byte, 0);
            return length >= 0 && length <= int.MaxValue && length <= stream.Length - stream.Position;
        }

        /// <summary>
        /// Context-menu helper. It reads a fixed file's raw bytes, writes them as Base64 text to a
        /// second fixed path, and leaves that text in GenericHVTable_Base64.
        /// </summary>
        [ContextMenu("GenerateGenericHVTables")]
        public void GenerateGenericHVTables()
        {
            byte[] GenericHVTable_REL_Byte_TEMP = System.IO.File.ReadAllBytes("C:/Users/user/Downloads/GenericHVTable_REL.txt");
            GenericHVTable_Base64 = System.Convert.ToBase64String(GenericHVTable_REL_Byte_TEMP);
            System.IO.File.WriteAllText("C:/Users/user/Downloads/GenericHVTable_REL_New.txt", GenericHVTable_Base64);

            Debug.Log("Generated and saved Generic HV Table");
        }

		/// <summary>
		/// When run as a coroutine, it waits one second and decodes the RW table file's Base64 text
		/// into GenericHVTable_RW_Byte. It then waits another second and does the same for REL into
		/// GenericHVTable_REL_Byte.
		/// </summary>
		[ContextMenu("LoadGenericHVTables")]
		public IEnumerator LoadGenericHVTables()
		{
			yield return new WaitForSeconds(1);

            // RW
            if (System.IO.File.Exists(GenericHVTablesPath_RW))
            {
			    // GenericHVTable_Base64 is reused for both files, so it ends up holding the last
			    // text read. Invalid Base64 throws FormatException, which nothing here catches.
			    GenericHVTable_Base64 = System.IO.File.ReadAllText(GenericHVTablesPath_RW);
			    GenericHVTable_RW_Byte = System.Convert.FromBase64String(GenericHVTable_Base64);

			    Debug.Log("Loaded RW Generic HV Tables");
            }
            else
            {
                // A missing file only logs an error and leaves the matching byte field unchanged.
                Debug.LogError("RW Generic HV Table file not found");
            }

            yield return new WaitForSeconds(1);

            // REL
            if (System.IO.File.Exists(GenericHVTablesPath_REL))
            {
                GenericHVTable_Base64 = System.IO.File.ReadAllText(GenericHVTablesPath_REL);
                GenericHVTable_REL_Byte = System.Convert.FromBase64String(GenericHVTable_Base64);

                Debug.Log("Loaded REL Generic HV Tables");
            }
            else
            {
                Debug.LogError("REL Generic HV Table file not found");
            }
        }
	}
}
