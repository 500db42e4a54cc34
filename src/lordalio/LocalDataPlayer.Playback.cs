/*
 * Plays recorded point-cloud frames from disk into the point-cloud renderer as Unity coroutines:
 * one coroutine plays a single file, the other plays a list of files back to back. Each frame is
 * trimmed to its point count and paced against its recorded start time and the wall clock. Its
 * points are split into a non-ROI group and, in ROI mode, an ROI group, and each non-empty group
 * is packed into 16 bytes and four ints per point plus attributes, then sent under its own topic.
 * The play speed picks the path: strictly between 1 and 2 frames are dropped through an
 * accumulator, below 1 the recorded interval is stretched, and otherwise a fixed 0.1 s wait is
 * used. Timestamp references, the frame counter, the skip accumulator, the step and drag flags and
 * the slider are state shared with the rest of the partial class. A drag or a single-step request
 * ends the running coroutine, and a finished pass calls Player_Play to start over, in single-file
 * playback only when the file has more than one frame.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Michsky.UI.Shift;
using TMPro;
using Draverix;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        // Read From Files 版本主界面入口
        private IEnumerator Readfiles()
        {
            // Plays a single file frame by frame, pacing each frame by its recorded start
            // timestamp and keeping the slider and progress label in step.
            while (continued)
            {
                // Nothing runs unless continued is already true on entry. An existing file is read
                // once and left through the break at the end of its block, and a missing one
                // clears continued, so in practice the loop body runs at most once.
                if (System.IO.File.Exists(FilePath))
                {
                    beforeDT = DateTime.Now;
                    // This attribute set is built once per pass from SysConfig.Instance.MAXPOINTS
                    // and reused for every frame's non-ROI points; each frame writes only the
                    // indices below its own group count.
                    PointAttributes pa = new PointAttributes(SysConfig.Instance.MAXPOINTS);
                    // The ROI points' attributes, made on the first ROI frame and kept like pa.
                    PointAttributes pa_roi = null;
                    // A null item is taken as the end of data: it leaves the foreach just as
                    // running out of frames does, and both fall through to the end-of-file pause
                    // and restart logic below.
                    foreach (var item in SwitchFrameType())
                    {
                        if (item == null)
                        {
                            break;
                        }
                        // Both monitor counters rise for every frame read, before the speed check,
                        // so frames dropped below are counted too.
                        DataMonitor.Instance.Frequency_DynamicData++;
                        DataMonitor.Instance.Frequency_GeneralData++;
                        // The cast requires each yielded item to be a beltarix_cframe_pcd;
                        // anything else throws InvalidCastException, which stops the coroutine.
                        var pcd = (beltarix_cframe_pcd)item;
                        // The frame array is trimmed to item_number so that later code only sees
                        // valid points. Array.Copy throws if item_number exceeds the length of the
                        // source array.
                        var expectPcds = new beltarix_point_pcd[pcd.item_number];
                        // Example: with item_number 3 and a point array of 10 entries, only the
                        // first three points survive; with item_number 0 the array becomes empty
                        // and no group is sent for this frame.
                        Array.Copy(pcd.pcd_cpoints, 0, expectPcds, 0, (int)pcd.item_number);
                        pcd.pcd_cpoints = expectPcds;
                        // currentLocalFilesFrame is set before the speed check, so it also refers
                        // to frames that end up dropped.
                        currentLocalFilesFrame = pcd;

                        // Speeds strictly between 1 and 2 reach their rate by dropping frames
                        // rather than shortening the wait. Each shown frame adds (PlaySpeed - 1)
                        // to SkipFrameTimer, and each whole unit drops one frame. At 1.5 the timer
                        // reaches 1 after two shown frames, so one frame in three is dropped.
                        if (LocalDataController.Instance.PlaySpeed > 1 && LocalDataController.Instance.PlaySpeed < 2)
                        {
                            // The bound on realFrameid keeps the last frames from being dropped,
                            // so the file still ends on a rendered frame.
                            if (SkipFrameTimer >= 1f && realFrameid < MaxFrameCount - 1)
                            {
                                SkipFrameTimer -= 1;
                                // The slider and realFrameid each move by one, keeping them equal,
                                // and FrameIndex_ForRecord is read back from the slider so the
                                // label shows the dropped frame's position.
                                Slider_DataPlayer.mainSlider.value++;
                                FrameIndex_ForRecord = (int)Slider_DataPlayer.mainSlider.value;
                                LocalDataController.Instance.Tip_PlayProgress.text
                                    = "[ " + FrameIndex_ForRecord.ToString() + " / " + MaxFrameCount.ToString() + " ]";
                                realFrameid++;
                                // A dropped frame only moves the slider and label forward. It is
                                // not converted, not paced and does not touch the timestamp state.
                                continue;
                            }

                            // SkipFrameTimer is a field, so fractions carry over between frames
                            // and into later passes. At speed 1.25 the timer reaches 1 after four
                            // shown frames, so one frame in five is dropped.
                            SkipFrameTimer += (LocalDataController.Instance.PlaySpeed - 1);

                            // A drag noticed here stops playback before any buffer is built for
                            // this frame, leaving the slider where the drag handler put it.
                            if (IsDraging)
                            {
                                yield break;
                            }

                            // iNumber equals the length of the trimmed point array, so the loop
                            // below visits each point once.
                            int iNumber = (int)pcd.item_number;

                            // Each point takes 16 bytes, which is four floats written through the
                            // ConverterByteFloat overlay: x, y, z and radius. Each point also has
                            // four ints in extra: channel, scan_id, scan_idx and roi.
                            byte[] message0 = new byte[iNumber * 16];
                            byte[] message1 = null;

                            // reflectance_POINTs is a field replaced with a fresh array on every
                            // frame; in this branch it takes the non-ROI reflectance and is the
                            // array sent with topic 0.
                            reflectance_POINTs = new int[iNumber];
                            int[] extra0 = new int[iNumber * 4];
                            int[] extra1 = null;
                            int[] reflectance1 = null;

                            // The second buffers exist only in ROI mode. Outside that mode cbf1
                            // has no bytes, and it is never indexed because the routing test below
                            // also requires falcon_roi_mode.
                            if (falcon_roi_mode)
                            {
                                // The ROI buffers are sized for the whole frame too, since any
                                // number of points, up to all of them, may carry a mark.
                                message1 = new byte[iNumber * 16];
                                extra1 = new int[iNumber * 4];
                                reflectance1 = new int[iNumber];
                                // The other speed branch uses the same variable, so whichever
                                // branch first runs in ROI mode creates it for both.
                                pa_roi ??= new PointAttributes(SysConfig.Instance.MAXPOINTS);
                            }

                            ConverterByteFloat cbf0 = new ConverterByteFloat { mybytes = message0 };
                            ConverterByteFloat cbf1 = new ConverterByteFloat { mybytes = message1 };

                            // Each index counts the points placed in its group so far; after the
                            // loop it is that group's point count, which sets the lengths passed
                            // to the renderer.
                            int target_idx_0 = 0;
                            int target_idx_1 = 0;

                            // The first frame only seeds the recorded-timestamp state, so there is
                            // no delay before it.
                            if (Beltarix_ts_Old == 0)
                            {
                                Beltarix_ts_Old = Beltarix_ts_Now = pcd.ts_us_start;
                            }
                            else
                            {
                                Beltarix_ts_Now = pcd.ts_us_start;
                                // The delta is used directly as seconds: it is compared with 5.0
                                // and later reduced by a wall-clock interval in seconds.
                                // Timestamps that go backward give a negative delta, which passes
                                // through unchanged and leads to no wait.
                                Beltarix_ts_Delta = Beltarix_ts_Now - Beltarix_ts_Old;

                                // A timestamp jump larger than 5.0 is treated as a 0.1 interval,
                                // so a gap in the recording does not stall playback. Both branches
                                // move the previous timestamp forward, so each delta always covers
                                // exactly one frame.
                                if (Beltarix_ts_Delta > 5.0)
                                {
                                    Beltarix_ts_Old = Beltarix_ts_Now = pcd.ts_us_start;
                                    Beltarix_ts_Delta = 0.1;
                                }
                                else
                                {
                                    Beltarix_ts_Old = Beltarix_ts_Now = pcd.ts_us_start;
                                }
                            }

                            // A zero delta happens on the first frame or on a repeated timestamp.
                            // It only resets the wall-clock reference and never waits.
                            if (Beltarix_ts_Delta == 0)
                            {
                                Unity_ts_Old = Unity_ts_Now = DateTime.Now.Ticks;
                            }
                            else
                            {
                                Unity_ts_Now = DateTime.Now.Ticks;
                                // DateTime ticks are 100 ns units, so dividing by
                                // TimeSpan.TicksPerSecond gives the seconds since Unity_ts_Old,
                                // which is set after the previous frame was rendered or when a
                                // zero delta was seen.
                                Unity_ts_Delta = (double)(Unity_ts_Now - Unity_ts_Old) / TimeSpan.TicksPerSecond;

                                // Only the part of the recorded interval not already spent is
                                // waited. Time spent converting and rendering the previous frame
                                // counts against it, and a negative remainder means no wait.
                                Beltarix_Unity_Delta = (float)(Beltarix_ts_Delta - Unity_ts_Delta);

                                // Example: a recorded delta of 0.1 with 0.03 s already elapsed
                                // waits 0.07 s; with 0.12 s elapsed the remainder is -0.02 and the
                                // frame is processed at once.
                                if (Beltarix_Unity_Delta > 0)
                                {
                                    // A new WaitForSeconds is built for each wait because its
                                    // duration changes from frame to frame; the WFS field only
                                    // keeps the latest one.
                                    WFS = new WaitForSeconds((float)Beltarix_Unity_Delta);
                                    yield return WFS;
                                }
                            }
                            // Points are split by ROI mark into two buffers, each with its own
                            // running index. Each buffer has its own facet/intensity/is_2nd_return
                            // attributes and reflectance, indexed by the buffer index.
                            for (int i = 0; i < iNumber; i++)
                            {
                                // Any nonzero roi value counts as marked; the raw value is also
                                // stored as the fourth extra int of the point.
                                var roi_mark = pcd.pcd_cpoints[i].roi;
                                ConverterByteFloat target_byte_float;
                                int target_byte_index;
                                int[] extra;
                                int[] reflectance;
                                PointAttributes attributes;

                                // With ROI mode off every point takes the else branch, so all
                                // points, marked or not, go to message0 and pa.
                                if (falcon_roi_mode && roi_mark != 0)
                                {
                                    target_byte_float = cbf1;
                                    // The slot offset is taken before the counter is incremented,
                                    // so a group's first point fills float and int slots 0 to 3
                                    // and its second point slots 4 to 7.
                                    target_byte_index = target_idx_1 * 4;

                                    target_idx_1++;
                                    extra = extra1;
                                    reflectance = reflectance1;
                                    attributes = pa_roi;
                                }
                                else
                                {
                                    target_byte_float = cbf0;
                                    target_byte_index = target_idx_0 * 4;

                                    target_idx_0++;
                                    extra = extra0;
                                    reflectance = reflectance_POINTs;
                                    attributes = pa;
                                }

                                var ref_i = pcd.pcd_cpoints[i].refl;

                                var x = pcd.pcd_cpoints[i].x;
                                var y = pcd.pcd_cpoints[i].y;
                                var z = pcd.pcd_cpoints[i].z;

                                // Dividing the slot offset by 4 gives the point's position in its
                                // group, so attributes and reflectance line up with the floats:
                                // the third point of a group has offset 8 and attribute index 2.
                                attributes.byteAttributeDic["facet"][target_byte_index / 4] = pcd.pcd_cpoints[i].facet;
                                attributes.intAttributeDic["intensity"][target_byte_index / 4] = pcd.pcd_cpoints[i].intensity;
                                attributes.intAttributeDic["is_2nd_return"][target_byte_index / 4] = pcd.pcd_cpoints[i].is_2nd_return;

                                // The reflectance is narrowed to ushort before it widens into the
                                // int array, so the stored value always lies between 0 and 65535.
                                reflectance[target_byte_index / 4] = (ushort)ref_i;
                                target_byte_float.myfloats[target_byte_index] = x;
                                target_byte_float.myfloats[target_byte_index + 1] = y;
                                target_byte_float.myfloats[target_byte_index + 2] = z;
                                target_byte_float.myfloats[target_byte_index + 3] = pcd.pcd_cpoints[i].radius;

                                extra[target_byte_index] = pcd.pcd_cpoints[i].channel;
                                extra[target_byte_index + 1] = pcd.pcd_cpoints[i].scan_id;
                                extra[target_byte_index + 2] = (int)pcd.pcd_cpoints[i].scan_idx;
                                extra[target_byte_index + 3] = (int)roi_mark;
                            }

                            // Empty groups are not sent. The sixth argument picks the topic: 0 for
                            // the non-ROI buffer, 1 for the ROI buffer.
                            if (target_idx_0 > 0)
                            {
                                // The frame's start timestamp is written onto the attribute set
                                // just before the send, because the same set is reused across
                                // frames.
                                pa.timestamp = pcd.ts_us_start;
                                // The lengths limit the send to the filled part, since the arrays
                                // were sized for the whole frame. Example: 100 points with 30
                                // marked in ROI mode leave 70 here, so 1120 bytes and 280 ints are
                                // passed.
                                PointCloud.Instance.LoadMeshFromWSWithTopic(
                                    message0, target_idx_0 * 16, extra0, target_idx_0 * 4, 0, 0, (int)pcd.frame_id, reflectance_POINTs, false, pa);
                            }
                            // Outside ROI mode target_idx_1 stays zero, so this send happens only
                            // in ROI mode.
                            if (target_idx_1 > 0)
                            {
                                pa_roi.timestamp = pcd.ts_us_start;
                                PointCloud.Instance.LoadMeshFromWSWithTopic(
                                    message1, target_idx_1 * 16, extra1, target_idx_1 * 4, 0, 1, (int)pcd.frame_id, reflectance1, false, pa_roi);
                            }

                            // Dragging ends this coroutine without touching the slider, leaving
                            // the position to the drag handler.
                            if (!IsDraging)
                            {
                                // In this branch the counter is advanced before it is shown,
                                // whereas the other speed branch shows first and advances
                                // afterwards; the clamp then holds it within 1 to MaxFrameCount.
                                realFrameid++;
                                realFrameid = Mathf.Clamp(realFrameid, 1, MaxFrameCount);
                                Debug.Log(realFrameid.ToString() + ":================================" + MaxFrameCount.ToString());
                                Slider_DataPlayer.mainSlider.value = FrameIndex_ForRecord = realFrameid;
                                LocalDataController.Instance.Tip_PlayProgress.text
                                    = "[ " + FrameIndex_ForRecord.ToString() + " / " + MaxFrameCount.ToString() + " ]";
                            }
                            else
                            {
                                yield break;
                            }

                            // The wall-clock reference is taken after rendering, so the next
                            // frame's wait subtracts only the time that passed since this frame
                            // was shown.
                            Unity_ts_Old = DateTime.Now.Ticks;

                            // Single-step shows exactly one frame, clears the request, pauses and
                            // exits.
                            if (StepByStepFrame)
                            {
                                StepByStepFrame = false;
                                Player_Pause();

                                yield break;
                            }

                            // The per-frame buffers are released before the next frame allocates
                            // new ones.
                            message0 = null;
                            message1 = null;
                            extra0 = null;
                            extra1 = null;
                        }
                        else
                        {
                            // Here the buffer names are swapped relative to the branch above:
                            // message1, extra1 and reflectance_POINTs hold the non-ROI points and
                            // go out under topic 0, while message0, extra0 and reflectance0 hold
                            // ROI points under topic 1.
                            int target_idx = (int)pcd.item_number;

                            // The non-ROI buffers are always allocated at full frame size and the
                            // ROI ones only in ROI mode, so outside that mode cbf0 is given a null
                            // array that the routing test keeps from being used.
                            byte[] message1 = new byte[target_idx * 16];
                            byte[] message0 = null;

                            reflectance_POINTs = new int[target_idx];
                            int[] extra1 = new int[target_idx * 4];
                            int[] extra0 = null;
                            int[] reflectance0 = null;

                            if (falcon_roi_mode)
                            {
                                message0 = new byte[target_idx * 16];
                                extra0 = new int[target_idx * 4];
                                reflectance0 = new int[target_idx];
                                pa_roi ??= new PointAttributes(SysConfig.Instance.MAXPOINTS);
                            }

                            ConverterByteFloat cbf1 = new ConverterByteFloat { mybytes = message1 };
                            ConverterByteFloat cbf0 = new ConverterByteFloat { mybytes = message0 };

                            // In this branch target_idx_1 counts non-ROI points and target_idx_0
                            // counts ROI points.
                            int target_idx_0 = 0, target_idx_1 = 0;

                            // The timestamp bookkeeping is the same as in the branch above, so the
                            // first-frame and 5.0 gap rules apply at every speed.
                            if (Beltarix_ts_Old == 0)
                            {
                                Beltarix_ts_Old = Beltarix_ts_Now = pcd.ts_us_start;
                            }
                            else
                            {
                                Beltarix_ts_Now = pcd.ts_us_start;
                                Beltarix_ts_Delta = Beltarix_ts_Now - Beltarix_ts_Old;

                                if (Beltarix_ts_Delta > 5.0)
                                {
                                    Beltarix_ts_Old = Beltarix_ts_Now = pcd.ts_us_start;
                                    Beltarix_ts_Delta = 0.1;
                                }
                                else
                                {
                                    Beltarix_ts_Old = Beltarix_ts_Now = pcd.ts_us_start;
                                }
                            }

                            if (Beltarix_ts_Delta == 0)
                            {
                                Unity_ts_Old = Unity_ts_Now = DateTime.Now.Ticks;
                            }
                            else
                            {
                                Unity_ts_Now = DateTime.Now.Ticks;
                                Unity_ts_Delta = (double)(Unity_ts_Now - Unity_ts_Old) / TimeSpan.TicksPerSecond;
                                // Below normal speed the recorded interval is stretched by
                                // 1/PlaySpeed. For a 0.1 interval at speed 0.5 the wait is 0.2
                                // minus the time already elapsed. Speed 1 and anything from 2
                                // upward use a fixed 0.1 wait per rendered frame.
                                if (LocalDataController.Instance.PlaySpeed < 1)
                                    Beltarix_Unity_Delta = (float)(Beltarix_ts_Delta / LocalDataController.Instance.PlaySpeed - Unity_ts_Delta);
                                else
                                    Beltarix_Unity_Delta = (float)(0.1f);

                                // The fixed 0.1 case does not subtract elapsed time, so at speed 1
                                // each frame waits a full 0.1 s on top of its conversion and
                                // render time, whatever its recorded interval.
                                if (Beltarix_Unity_Delta > 0)
                                {
                                    WFS = new WaitForSeconds((float)Beltarix_Unity_Delta);
                                    yield return WFS;
                                }
                            }
                            for (int i = 0; i < target_idx; i++)
                            {
                                // The channel, mark and scan values are read into locals first and
                                // stored in the same extra order as in the other branch: channel,
                                // scan_id, scan_idx, roi.
                                var ch_id = pcd.pcd_cpoints[i].channel;

                                var roi_mark = pcd.pcd_cpoints[i].roi;
                                var scan_idx = pcd.pcd_cpoints[i].scan_idx;
                                var scan_id = pcd.pcd_cpoints[i].scan_id;
                                ConverterByteFloat target_byte_float;
                                int target_byte_index;
                                int[] extra;
                                int[] reflectance;
                                PointAttributes attributes;

                                if (falcon_roi_mode && roi_mark != 0)
                                {
                                    target_byte_float = cbf0;
                                    target_byte_index = target_idx_0 * 4;

                                    target_idx_0 = target_idx_0 + 1;
                                    extra = extra0;
                                    reflectance = reflectance0;
                                    attributes = pa_roi;
                                }
                                else
                                {
                                    target_byte_float = cbf1;
                                    target_byte_index = target_idx_1 * 4;

                                    target_idx_1 = target_idx_1 + 1;
                                    extra = extra1;
                                    reflectance = reflectance_POINTs;
                                    attributes = pa;
                                }

                                var ref_i = pcd.pcd_cpoints[i].refl;

                                var x = pcd.pcd_cpoints[i].x;
                                var y = pcd.pcd_cpoints[i].y;
                                var z = pcd.pcd_cpoints[i].z;


                                attributes.byteAttributeDic["facet"][target_byte_index / 4] = pcd.pcd_cpoints[i].facet;
                                attributes.intAttributeDic["intensity"][target_byte_index / 4] = pcd.pcd_cpoints[i].intensity;
                                attributes.intAttributeDic["is_2nd_return"][target_byte_index / 4] = pcd.pcd_cpoints[i].is_2nd_return;

                                // Reflectance goes to reflectance_POINTs for non-ROI points and to
                                // reflectance0 for ROI points, at the point's position in its
                                // group.
                                reflectance[target_byte_index / 4] = (ushort)ref_i;
                                target_byte_float.myfloats[target_byte_index] = x;
                                target_byte_float.myfloats[target_byte_index + 1] = y;
                                // Only x, y and z are written in this branch, so the fourth float
                                // of each 16-byte slot keeps the zero the new array started with.
                                target_byte_float.myfloats[target_byte_index + 2] = z;

                                extra[target_byte_index] = ch_id;
                                extra[target_byte_index + 1] = scan_id;
                                extra[target_byte_index + 2] = (int)scan_idx;
                                extra[target_byte_index + 3] = (int)roi_mark;
                            }

                            // Non-ROI points are sent first under topic 0 and ROI points second
                            // under topic 1, the same order and topics as in the other branch.
                            if (target_idx_1 > 0)
                            {
                                pa.timestamp = pcd.ts_us_start;
                                PointCloud.Instance.LoadMeshFromWSWithTopic(
                                    message1, target_idx_1 * 16, extra1, target_idx_1 * 4, 0, 0, (int)pcd.frame_id, reflectance_POINTs, false, pa);
                            }
                            if (target_idx_0 > 0)
                            {
                                pa_roi.timestamp = pcd.ts_us_start;
                                PointCloud.Instance.LoadMeshFromWSWithTopic(
                                    message0, target_idx_0 * 16, extra0, target_idx_0 * 4, 0, 1, (int)pcd.frame_id, reflectance0, false, pa_roi);
                            }

                            // The single-step flag is tested before the drag flag, so during a
                            // pending step the slider mirrors realFrameid even if a drag is in
                            // progress, and the coroutine still ends through the step exit below.
                            if (!StepByStepFrame)
                            {
                                if (!IsDraging)
                                {
                                    // From speed 2 upward the position is taken from frame_id.
                                    // When fewer than PlaySpeed frames remain, it jumps straight
                                    // to MaxFrameCount.
                                    if (LocalDataController.Instance.PlaySpeed >= 2)//自动跳帧
                                    {
                                        // frame_id here is the class field, not pcd.frame_id.
                                        // Example: with MaxFrameCount 100 and speed 4, any
                                        // frame_id of 96 or more snaps the position to 100.
                                        realFrameid = (int)frame_id;
                                        if (realFrameid + LocalDataController.Instance.PlaySpeed >= MaxFrameCount)
                                        {
                                            realFrameid = MaxFrameCount;
                                        }
                                    }

                                    // Below speed 2 the counter is not re-read and keeps the value
                                    // left by the previous frame's increment; the clamp holds it
                                    // within 1 to MaxFrameCount before it is shown.
                                    realFrameid = Mathf.Clamp(realFrameid, 1, MaxFrameCount);
                                    Slider_DataPlayer.mainSlider.value = FrameIndex_ForRecord = realFrameid;
                                    // The slider shows the frame just rendered, and realFrameid is
                                    // moved on to the next one only after that.
                                    realFrameid++;
                                }
                                else
                                {
                                    // While dragging, the slider becomes the source of truth and
                                    // this coroutine ends so playback can restart from the dragged
                                    // position.
                                    FrameIndex_ForRecord = realFrameid = (int)Slider_DataPlayer.mainSlider.value;
                                    yield break;
                                }
                            }
                            else
                            {
                                // In single-step mode the counter is not advanced. The slider
                                // simply mirrors the current position.
                                Slider_DataPlayer.mainSlider.value = FrameIndex_ForRecord = realFrameid;
                            }

                            // The label reads the slider value, which was set together with
                            // FrameIndex_ForRecord on both paths that reach here.
                            LocalDataController.Instance.Tip_PlayProgress.text
                                = "[ " + Slider_DataPlayer.mainSlider.value.ToString() + " / " + MaxFrameCount.ToString() + " ]";

                            // The reference is taken after rendering as in the other branch,
                            // though here only speeds below 1 subtract it from the next wait.
                            Unity_ts_Old = DateTime.Now.Ticks;

                            // realFrameid was left unchanged above on a step, so a single step in
                            // this branch does not move the frame counter.
                            if (StepByStepFrame)
                            {
                                StepByStepFrame = false;
                                Player_Pause();
                                yield break;
                            }

                            message1 = null;
                            message0 = null;
                            extra1 = null;
                            extra0 = null;
                        }
                    }
                    // After the last frame a short pause is inserted, except in single-step mode.
                    if (!StepByStepFrame)
                    {
                        // The pause also follows a null item or a file that yielded no frames at
                        // all.
                        yield return new WaitForSeconds(0.1f);
                    }

                    // A file with more than one frame rewinds to frame 1 and restarts through
                    // Player_Play; this coroutine then stops.
                    if (MaxFrameCount > 1)
                    {
                        // A step request still set after the frames ran out leaves the coroutine
                        // without rewinding or restarting.
                        if (StepByStepFrame)//如果是逐帧播放
                        {
                            yield break;
                        }
                        // realFrameid is rewound to 1 before Player_Play is called, and continued
                        // is cleared only after that call.
                        realFrameid = 1;
                        Player_Play();
                        continued = false;
                    }
                    else if (MaxFrameCount == 1)
                    {
                        // A single-frame file is only rewound and not restarted, so it stays on
                        // its one frame; a MaxFrameCount of zero or less skips both branches.
                        realFrameid = 1;
                    }

                    // Only one pass is made over an existing file; the outer loop never repeats
                    // it.
                    break;
                }
                // A missing file ends the loop with no playback and no UI change.
                continued = false;
            }
        }

        /// <summary>
        /// Plays the entries of mutipleFiles one after another, starting at currentApolloFileIndex.
        /// Each file restarts the frame counter and the slider range.
        /// </summary>
        private IEnumerator Readfiles_MultiRecord()//用来回放apollo cframe文件，直接读cframe文件
        {
            // The button is activated as soon as the coroutine starts, whether or not any file
            // turns out to be playable.
            LocalDataController.Instance.ApolloButton.SetActive(true);
            // Starting from the saved index lets a coroutine that ended on a drag or step resume
            // in the file it left.
            int fileIndex = currentApolloFileIndex;
            // The index is written back to currentApolloFileIndex on every pass, so a restart
            // resumes at the same file.
            while (fileIndex < mutipleFiles.Length - 1)
            {
                currentApolloFileIndex = fileIndex;
                FilePath = mutipleFiles[currentApolloFileIndex];
                //------------handle first time to play this apollo file-------------
                if (preFilePath != FilePath)
                {
                    // These resets run only when the path changes. When the same file is opened
                    // again, frame_id, ReadFileOffset, realFrameid and the first-play flag keep
                    // their values, so the counters carry over into the next run of that file.
                    apolloIsFirstTimePlay = true;
                    preFilePath = FilePath;
                    //frame_id重设为0
                    frame_id = 0;
                    ReadFileOffset = 0;
                    realFrameid = 1;
                    LocalDataController.Instance.Apollo_InitializeUI(null, null);
                }
                //-------------------------------------------------------------------
                continued = true;
                // The frame count is read through GetFileMsg_Apollo before any frame is played, so
                // the slider range is set before the first frame of the file is shown.
                LocalFileMsg localFileMsg = GetFileMsg_Apollo(FilePath);
                // The slider range is set per file from that file's own frame count.
                MaxFrameCount = localFileMsg.frames;
                Slider_DataPlayer.mainSlider.maxValue = MaxFrameCount;
                // Only the file name, without its directory, is shown.
                LocalDataController.Instance.Tip_FileName_Player.text = System.IO.Path.GetFileName(FilePath);
                Debug.Log(FilePath + "======");

                // This loop is left once per file: reaching the end of the file clears continued,
                // and a missing file leaves the whole coroutine.
                while (continued)
                {
                    if (System.IO.File.Exists(FilePath))
                    {
                        beforeDT = DateTime.Now;
                        // pa and pa_roi are made afresh for each file, so attribute values are not
                        // carried from one file to the next.
                        PointAttributes pa = new PointAttributes(SysConfig.Instance.MAXPOINTS);
                        // The ROI points' attributes, made on the first ROI frame and kept like pa.
                        PointAttributes pa_roi = null;
                        // OpenApolloFileAndRead is called after FilePath is set to the current
                        // entry; a null item ends this file early, as in single-file playback.
                        foreach (var item in OpenApolloFileAndRead())
                        {
                            if (item == null)
                            {
                                break;
                            }
                            // As in single-file playback, every frame read is counted, dropped or
                            // not.
                            DataMonitor.Instance.Frequency_DynamicData++;
                            DataMonitor.Instance.Frequency_GeneralData++;
                            var pcd = (beltarix_cframe_pcd)item;
                            // An item_number larger than the point array makes Array.Copy throw,
                            // and the exception ends the coroutine with the file index still on
                            // this file.
                            var expectPcds = new beltarix_point_pcd[pcd.item_number];
                            Array.Copy(pcd.pcd_cpoints, 0, expectPcds, 0, (int)pcd.item_number);
                            pcd.pcd_cpoints = expectPcds;
                            currentLocalFilesFrame = pcd;

                            if (LocalDataController.Instance.PlaySpeed > 1 && LocalDataController.Instance.PlaySpeed < 2)
                            {
                                if (SkipFrameTimer >= 1f && realFrameid < MaxFrameCount - 1)
                                {
                                    // Same frame-dropping accumulator as in single-file playback,
                                    // at speeds between 1 and 2.
                                    SkipFrameTimer -= 1;
                                    Slider_DataPlayer.mainSlider.value++;
                                    FrameIndex_ForRecord = (int)Slider_DataPlayer.mainSlider.value;
                                    LocalDataController.Instance.Tip_PlayProgress.text
                                        = "[ " + FrameIndex_ForRecord.ToString() + " / " + MaxFrameCount.ToString() + " ]";
                                    realFrameid++;
                                    // Returning here skips the timestamp code, so Beltarix_ts_Old
                                    // still holds the last shown frame and the next shown frame's
                                    // delta also spans the dropped one: with frames 0.1 apart it
                                    // becomes 0.2.
                                    continue;
                                }

                                SkipFrameTimer += (LocalDataController.Instance.PlaySpeed - 1);

                                // A drag noticed here exits before this frame's buffers are built;
                                // currentApolloFileIndex still points at this file, so a restart
                                // resumes it.
                                if (IsDraging)
                                {
                                    yield break;
                                }

                                int iNumber = (int)pcd.item_number;

                                // The buffer layout matches the same speed range in single-file
                                // playback: the 0 buffers carry non-ROI points under topic 0, and
                                // the 1 buffers, made only in ROI mode, carry marked points under
                                // topic 1.
                                byte[] message0 = new byte[iNumber * 16];
                                byte[] message1 = null;

                                reflectance_POINTs = new int[iNumber];
                                int[] extra0 = new int[iNumber * 4];
                                int[] extra1 = null;
                                int[] reflectance1 = null;

                                if (falcon_roi_mode)
                                {
                                    message1 = new byte[iNumber * 16];
                                    extra1 = new int[iNumber * 4];
                                    reflectance1 = new int[iNumber];
                                    // pa_roi is shared by both speed branches within one file and
                                    // is rebuilt, like pa, when the next file starts.
                                    pa_roi ??= new PointAttributes(SysConfig.Instance.MAXPOINTS);
                                }

                                ConverterByteFloat cbf0 = new ConverterByteFloat { mybytes = message0 };
                                ConverterByteFloat cbf1 = new ConverterByteFloat { mybytes = message1 };

                                int target_idx_0 = 0;
                                int target_idx_1 = 0;

                                // The timestamp fields are not reset when a new file starts, so
                                // the first frame of each later file is paced against the last
                                // shown frame of the previous file, with the 5.0 rule absorbing
                                // large jumps.
                                if (Beltarix_ts_Old == 0)
                                {
                                    Beltarix_ts_Old = Beltarix_ts_Now = pcd.ts_us_start;
                                }
                                else
                                {
                                    Beltarix_ts_Now = pcd.ts_us_start;
                                    Beltarix_ts_Delta = Beltarix_ts_Now - Beltarix_ts_Old;

                                    // Same gap rule as in single-file playback: a jump larger than
                                    // 5.0 is paced as 0.1.
                                    if (Beltarix_ts_Delta > 5.0)
                                    {
                                        Beltarix_ts_Old = Beltarix_ts_Now = pcd.ts_us_start;
                                        Beltarix_ts_Delta = 0.1;
                                    }
                                    else
                                    {
                                        Beltarix_ts_Old = Beltarix_ts_Now = pcd.ts_us_start;
                                    }
                                }

                                if (Beltarix_ts_Delta == 0)
                                {
                                    Unity_ts_Old = Unity_ts_Now = DateTime.Now.Ticks;
                                }
                                else
                                {
                                    Unity_ts_Now = DateTime.Now.Ticks;
                                    Unity_ts_Delta = (double)(Unity_ts_Now - Unity_ts_Old) / TimeSpan.TicksPerSecond;

                                    Beltarix_Unity_Delta = (float)(Beltarix_ts_Delta - Unity_ts_Delta);
                                    if (Beltarix_Unity_Delta > 0)
                                    {
                                        WFS = new WaitForSeconds((float)Beltarix_Unity_Delta);
                                        // The wait is the recorded interval minus the time already
                                        // spent since the last render, as in single-file playback.
                                        yield return WFS;
                                    }
                                }

                                // Each point is routed by its mark into one group, and each group
                                // fills its own buffers from position 0.
                                for (int i = 0; i < iNumber; i++)
                                {
                                    var roi_mark = pcd.pcd_cpoints[i].roi;
                                    ConverterByteFloat target_byte_float;
                                    int target_byte_index;
                                    int[] extra;
                                    int[] reflectance;
                                    PointAttributes attributes;

                                    if (falcon_roi_mode && roi_mark != 0)
                                    {
                                        target_byte_float = cbf1;
                                        target_byte_index = target_idx_1 * 4;

                                        target_idx_1++;
                                        extra = extra1;
                                        reflectance = reflectance1;
                                        attributes = pa_roi;
                                    }
                                    else
                                    {
                                        target_byte_float = cbf0;
                                        target_byte_index = target_idx_0 * 4;

                                        target_idx_0++;
                                        extra = extra0;
                                        reflectance = reflectance_POINTs;
                                        attributes = pa;
                                    }


                                    var ref_i = pcd.pcd_cpoints[i].refl;
                                    var x = pcd.pcd_cpoints[i].x;
                                    var y = pcd.pcd_cpoints[i].y;
                                    var z = pcd.pcd_cpoints[i].z;

                                    // All per-point writes use the position within the group
                                    // rather than i, so both groups stay packed without gaps.
                                    attributes.byteAttributeDic["facet"][target_byte_index / 4] = pcd.pcd_cpoints[i].facet;
                                    attributes.intAttributeDic["intensity"][target_byte_index / 4] = pcd.pcd_cpoints[i].intensity;
                                    attributes.intAttributeDic["is_2nd_return"][target_byte_index / 4] = pcd.pcd_cpoints[i].is_2nd_return;

                                    reflectance[target_byte_index / 4] = (ushort)ref_i;
                                    target_byte_float.myfloats[target_byte_index] = x;
                                    target_byte_float.myfloats[target_byte_index + 1] = y;
                                    target_byte_float.myfloats[target_byte_index + 2] = z;
                                    target_byte_float.myfloats[target_byte_index + 3] = pcd.pcd_cpoints[i].radius;

                                    extra[target_byte_index] = pcd.pcd_cpoints[i].channel;
                                    extra[target_byte_index + 1] = pcd.pcd_cpoints[i].scan_id;
                                    extra[target_byte_index + 2] = (int)pcd.pcd_cpoints[i].scan_idx;
                                    extra[target_byte_index + 3] = (int)roi_mark;
                                }

                                // In ROI mode a frame whose points are all marked sends only topic
                                // 1, and one with no marked points sends only topic 0.
                                if (target_idx_0 > 0)
                                {
                                    pa.timestamp = pcd.ts_us_start;
                                    PointCloud.Instance.LoadMeshFromWSWithTopic(
                                        message0, target_idx_0 * 16, extra0, target_idx_0 * 4, 0, 0, (int)pcd.frame_id, reflectance_POINTs, false, pa);
                                }
                                if (target_idx_1 > 0)
                                {
                                    pa_roi.timestamp = pcd.ts_us_start;
                                    PointCloud.Instance.LoadMeshFromWSWithTopic(
                                        message1, target_idx_1 * 16, extra1, target_idx_1 * 4, 0, 1, (int)pcd.frame_id, reflectance1, false, pa_roi);
                                }

                                // realFrameid is a per-file counter here, reset to 1 only when a
                                // new path is opened.
                                if (!IsDraging)
                                {
                                    realFrameid++;
                                    // The clamp uses the current file's MaxFrameCount, so the
                                    // counter never runs past this file's frame count.
                                    realFrameid = Mathf.Clamp(realFrameid, 1, MaxFrameCount);
                                    Debug.Log(realFrameid.ToString() + ":================================" + MaxFrameCount.ToString());
                                    Slider_DataPlayer.mainSlider.value = FrameIndex_ForRecord = realFrameid;
                                    LocalDataController.Instance.Tip_PlayProgress.text
                                        = "[ " + FrameIndex_ForRecord.ToString() + " / " + MaxFrameCount.ToString() + " ]";
                                }
                                else
                                {
                                    yield break;
                                }

                                Unity_ts_Old = DateTime.Now.Ticks;

                                // A step ends the coroutine with currentApolloFileIndex on this
                                // file, so the next start continues within it.
                                if (StepByStepFrame)
                                {
                                    StepByStepFrame = false;
                                    Player_Pause();

                                    yield break;
                                }

                                message0 = null;
                                message1 = null;
                                extra0 = null;
                                extra1 = null;
                            }
                            else
                            {
                                // As in single-file playback at these speeds, the names are
                                // swapped: message1, extra1 and reflectance_POINTs carry non-ROI
                                // points under topic 0, and the 0 buffers carry ROI points under
                                // topic 1.
                                int target_idx = (int)pcd.item_number;

                                byte[] message1 = new byte[target_idx * 16];
                                byte[] message0 = null;

                                reflectance_POINTs = new int[target_idx];
                                int[] extra1 = new int[target_idx * 4];
                                int[] extra0 = null;
                                int[] reflectance0 = null;

                                if (falcon_roi_mode)
                                {
                                    message0 = new byte[target_idx * 16];
                                    extra0 = new int[target_idx * 4];
                                    reflectance0 = new int[target_idx];
                                    pa_roi ??= new PointAttributes(SysConfig.Instance.MAXPOINTS);
                                }

                                ConverterByteFloat cbf1 = new ConverterByteFloat { mybytes = message1 };
                                // Outside ROI mode cbf0 gets a null array; every point then goes
                                // to cbf1, so the null array is never indexed.
                                ConverterByteFloat cbf0 = new ConverterByteFloat { mybytes = message0 };

                                int target_idx_0 = 0, target_idx_1 = 0;

                                if (Beltarix_ts_Old == 0)
                                {
                                    Beltarix_ts_Old = Beltarix_ts_Now = pcd.ts_us_start;
                                }
                                else
                                {
                                    Beltarix_ts_Now = pcd.ts_us_start;
                                    Beltarix_ts_Delta = Beltarix_ts_Now - Beltarix_ts_Old;

                                    if (Beltarix_ts_Delta > 5.0)
                                    {
                                        Beltarix_ts_Old = Beltarix_ts_Now = pcd.ts_us_start;
                                        Beltarix_ts_Delta = 0.1;
                                    }
                                    else
                                    {
                                        Beltarix_ts_Old = Beltarix_ts_Now = pcd.ts_us_start;
                                    }
                                }

                                if (Beltarix_ts_Delta == 0)
                                {
                                    Unity_ts_Old = Unity_ts_Now = DateTime.Now.Ticks;
                                }
                                else
                                {
                                    Unity_ts_Now = DateTime.Now.Ticks;
                                    Unity_ts_Delta = (double)(Unity_ts_Now - Unity_ts_Old) / TimeSpan.TicksPerSecond;

                                    // Below speed 1 the recorded interval is stretched by
                                    // 1/PlaySpeed; otherwise a fixed 0.1 is waited.
                                    if (LocalDataController.Instance.PlaySpeed < 1)
                                        Beltarix_Unity_Delta = (float)(Beltarix_ts_Delta / LocalDataController.Instance.PlaySpeed - Unity_ts_Delta);
                                    else
                                        Beltarix_Unity_Delta = (float)(0.1f);

                                    // At speed 1 and from 2 upward, the fixed 0.1 s wait applies
                                    // to every frame of every file, independent of elapsed time.
                                    if (Beltarix_Unity_Delta > 0)
                                    {
                                        WFS = new WaitForSeconds((float)Beltarix_Unity_Delta);
                                        yield return WFS;
                                    }
                                }

                                for (int i = 0; i < target_idx; i++)
                                {
                                    var ch_id = pcd.pcd_cpoints[i].channel;

                                    var roi_mark = pcd.pcd_cpoints[i].roi;
                                    var scan_idx = pcd.pcd_cpoints[i].scan_idx;
                                    var scan_id = pcd.pcd_cpoints[i].scan_id;
                                    ConverterByteFloat target_byte_float;
                                    int target_byte_index;
                                    int[] extra;
                                    int[] reflectance;
                                    PointAttributes attributes;

                                    if (falcon_roi_mode && roi_mark != 0)
                                    {
                                        target_byte_float = cbf0;
                                        target_byte_index = target_idx_0 * 4;

                                        target_idx_0 = target_idx_0 + 1;
                                        extra = extra0;
                                        reflectance = reflectance0;
                                        attributes = pa_roi;
                                    }
                                    else
                                    {
                                        target_byte_float = cbf1;
                                        target_byte_index = target_idx_1 * 4;

                                        target_idx_1 = target_idx_1 + 1;
                                        extra = extra1;
                                        reflectance = reflectance_POINTs;
                                        attributes = pa;
                                    }

                                    var ref_i = pcd.pcd_cpoints[i].refl;

                                    var x = pcd.pcd_cpoints[i].x;
                                    var y = pcd.pcd_cpoints[i].y;
                                    var z = pcd.pcd_cpoints[i].z;

                                    attributes.byteAttributeDic["facet"][target_byte_index / 4] = pcd.pcd_cpoints[i].facet;
                                    attributes.intAttributeDic["intensity"][target_byte_index / 4] = pcd.pcd_cpoints[i].intensity;
                                    attributes.intAttributeDic["is_2nd_return"][target_byte_index / 4] = pcd.pcd_cpoints[i].is_2nd_return;

                                    reflectance[target_byte_index / 4] = (ushort)ref_i;
                                    target_byte_float.myfloats[target_byte_index] = x;
                                    target_byte_float.myfloats[target_byte_index + 1] = y;
                                    // No radius is written in this branch, so the fourth float of
                                    // each 16-byte slot stays zero.
                                    target_byte_float.myfloats[target_byte_index + 2] = z;

                                    extra[target_byte_index] = ch_id;
                                    extra[target_byte_index + 1] = scan_id;
                                    extra[target_byte_index + 2] = (int)scan_idx;
                                    extra[target_byte_index + 3] = (int)roi_mark;
                                }

                                if (target_idx_1 > 0)
                                {
                                    pa.timestamp = pcd.ts_us_start;
                                    PointCloud.Instance.LoadMeshFromWSWithTopic(
                                        message1, target_idx_1 * 16, extra1, target_idx_1 * 4, 0, 0, (int)pcd.frame_id, reflectance_POINTs, false, pa);
                                }
                                if (target_idx_0 > 0)
                                {
                                    pa_roi.timestamp = pcd.ts_us_start;
                                    PointCloud.Instance.LoadMeshFromWSWithTopic(
                                        message0, target_idx_0 * 16, extra0, target_idx_0 * 4, 0, 1, (int)pcd.frame_id, reflectance0, false, pa_roi);
                                }

                                if (!StepByStepFrame)
                                {
                                    if (!IsDraging)
                                    {
                                        // From speed 2 upward the position follows frame_id,
                                        // snapping to the end near the last frames.
                                        if (LocalDataController.Instance.PlaySpeed >= 2)//自动跳帧
                                        {
                                            // frame_id was zeroed when this file was first opened,
                                            // and the snap to the end uses this file's
                                            // MaxFrameCount.
                                            realFrameid = (int)frame_id;
                                            if (realFrameid + LocalDataController.Instance.PlaySpeed >= MaxFrameCount)
                                            {
                                                realFrameid = MaxFrameCount;
                                            }
                                        }

                                        realFrameid = Mathf.Clamp(realFrameid, 1, MaxFrameCount);
                                        Slider_DataPlayer.mainSlider.value = FrameIndex_ForRecord = realFrameid;
                                        realFrameid++;
                                    }
                                    else
                                    {
                                        // The drag position becomes the per-file counter and the
                                        // file index is kept, so a restart reopens this path
                                        // without the reset block and keeps that counter.
                                        FrameIndex_ForRecord = realFrameid = (int)Slider_DataPlayer.mainSlider.value;
                                        yield break;
                                    }

                                }
                                else
                                {
                                    Slider_DataPlayer.mainSlider.value = FrameIndex_ForRecord = realFrameid;
                                }

                                // The progress label reads the slider value, set just above on
                                // both paths that reach here.
                                LocalDataController.Instance.Tip_PlayProgress.text
                                    = "[ " + Slider_DataPlayer.mainSlider.value.ToString() + " / " + MaxFrameCount.ToString() + " ]";


                                Unity_ts_Old = DateTime.Now.Ticks;

                                if (StepByStepFrame)
                                {
                                    StepByStepFrame = false;
                                    Player_Pause();

                                    yield break;
                                }

                                message1 = null;
                                message0 = null;
                                extra1 = null;
                                extra0 = null;
                            }
                        }
                        // A 0.1 s pause follows each file unless a step request is still pending.
                        if (!StepByStepFrame)
                        {
                            yield return new WaitForSeconds(0.1f);
                        }

                        // Reaching the end of the file leaves the inner loop so the next file in
                        // the list is opened.
                        continued = false;
                    }
                    else
                    {
                        // A missing file ends the whole sequence at once, without resetting the
                        // index or restarting playback.
                        continued = false;
                        yield break;
                    }
                }
                // The index moves on only after a file plays to its end, since every other exit
                // leaves the coroutine.
                fileIndex = fileIndex + 1;

            }
            // After the sequence finishes, the file index and frame counter are reset and playback
            // is started again from the first file.
            currentApolloFileIndex = 0;
            realFrameid = 1;
            Player_Play();
        }
    }
}
