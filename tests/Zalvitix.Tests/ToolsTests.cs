// The tools: first-launch tuning (PerformanceEvaluation), multi-LiDAR extrinsics
// (Fusion), camera-LiDAR colour fusion (CamViewConfig), object labels
// (LabelInfomation) and super slow motion. Frames and labels are fed as ws_script feeds them
// (PointCloud.LoadMeshFromWSWithTopic, LabelInfomation.AddOrUpdateInfo); the rest is driven with the
// player's lines and read back.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests drive one shared player scene through Player, so most of them read the settings they
/// change first and set them back in finally, where later tests meet the same singletons.
/// </summary>
public class ToolsTests
{
    /// <summary>
    /// Takes the last line printed for the path and returns what follows its first " = ":
    /// "GlobalRef.BloomSwitch = True" gives "True". Output without " = " throws an index error
    /// here.
    /// </summary>
    static string Show(string path) => Player.Run("show " + path).Trim().Split('\n').Last().Split(" = ", 2)[1].Trim();

    static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 1e-4f;

    /// <summary>
    /// Finds an instance method by name, public or not, and invokes it. Results and int arguments
    /// travel boxed, so Assert.Equal compares them as objects. A missing name makes GetMethod
    /// return null and Invoke fail, and overloads of one name make GetMethod throw.
    /// </summary>
    static object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

    // ---- First-launch tuning ----

    [Fact]
    public void PerformanceDetectScoresThisMachineAndAppliesTheLowSettings()
    {
        string[] widgets = { "TargetFPSSelector", "AntiAliasingSelector", "BloomSwitch", "TranslucentSwitch", "VSyncSwitch" };
        // The widget values are read before anything changes, and finally writes them back in the
        // same order.
        string[] before = widgets.Select(w => Show("GlobalRef." + w)).ToArray();
        // Bloom on and anti-aliasing 2 are set first, so the low settings the detection applies
        // must visibly turn them back to False and 0.
        Player.Run("set GlobalRef.BloomSwitch 1", "set GlobalRef.AntiAliasingSelector 2");
        string output = Player.Run("click PerformanceEvaluation.PerformanceDetect");
        try
        {
            // The stand-in renderer is no model of the tables: it scores 1000, the lowest GPU band.
            Assert.Contains("CPU: " + SystemInfo.processorType + ", Score: ", output);
            Assert.Contains("GPU: " + SystemInfo.graphicsDeviceName + ", Score: 1000", output);
            Assert.Contains("Low Performance GPU Settings", output);
            // The CPU score depends on the machine, so the expected FPS index is read from the
            // band text printed: High gives 1, Extreme gives 2, any other gives 0.
            int fps = output.Contains("High Performance CPU") ? 1 : output.Contains("Extreme Performance CPU") ? 2 : 0;
            Assert.Equal(new[] { fps.ToString(), "0", "False", "False", "False" }, widgets.Select(w => Show("GlobalRef." + w)));
        }
        finally { for (int i = 0; i < widgets.Length; i++) Player.Run("set GlobalRef." + widgets[i] + " " + before[i]); }
    }

    [Fact]
    public void ModelKeysMatchTheLongestNameAndScoresFallIntoTheirBands()
    {
        var pe = Player.Get<PerformanceEvaluation>();
        // Keys that contain a shorter key of their table match before it.
        Assert.Equal(34174, Call(pe, "GetGPUScore", "NVIDIA GeForce RTX 4090 D"));
        // "RTX 4090" is contained in both the "4090 D" and the "Laptop GPU" names, yet each of the
        // three gets its own score.
        Assert.Equal(36472, Call(pe, "GetGPUScore", "NVIDIA GeForce RTX 4090"));
        Assert.Equal(21723, Call(pe, "GetGPUScore", "NVIDIA GeForce RTX 4090 Laptop GPU"));
        Assert.Equal(5885, Call(pe, "GetGPUScore", "NVIDIA RTX A2000 12GB"));
        Assert.Equal(4434, Call(pe, "GetGPUScore", "AMD Radeon RX 590 GME"));
        Assert.Equal(3822, Call(pe, "GetGPUScore", "AMD Radeon RX 580 2048SP"));
        Assert.Equal(10647, Call(pe, "GetGPUScore", "Intel(R) Arc(TM) A770M Graphics"));
        Assert.Equal(16871, Call(pe, "GetCPUScore", "Intel(R) Core(TM) i9-14900K"));
        // Apple M2 is expected to score 1000, the same value the first test expects for the
        // renderer's GPU.
        Assert.Equal(1000, Call(pe, "GetCPUScore", "Apple M2"));
        // Band edges: 7500 is still Medium (FPS index 0), 12000 still High (bloom on, AA 0); one more is the next band.
        string[] widgets = { "TargetFPSSelector", "AntiAliasingSelector", "BloomSwitch" };
        string[] before = widgets.Select(w => Show("GlobalRef." + w)).ToArray();
        try
        {
            // The first argument sets the FPS index and the second sets bloom and anti-aliasing.
            // Scores of 7500 and 12000 give FPS 0, AA 0, bloom on. The pair 7501 and 12001 then
            // gives FPS 1 and AA 1 with bloom still on.
            Call(pe, "AdjustSettingsBasedOnPerformance", 7500, 12000);
            Assert.Equal(new[] { "0", "0", "True" }, widgets.Select(w => Show("GlobalRef." + w)));
            Call(pe, "AdjustSettingsBasedOnPerformance", 7501, 12001);
            Assert.Equal(new[] { "1", "1", "True" }, widgets.Select(w => Show("GlobalRef." + w)));
        }
        finally { for (int i = 0; i < widgets.Length; i++) Player.Run("set GlobalRef." + widgets[i] + " " + before[i]); }
    }

    // ---- Multi-LiDAR extrinsics ----

    [Fact]
    public void PosesEditedInVehicleAxesAreSavedAndLoadBackFromTheMatrixFile()
    {
        var fusion = Player.Get<Fusion>();
        // Pose edits write these strings straight into the settings, so both are kept to be put
        // back.
        string savedA = SysConfig.Instance.LiDARATransform, savedB = SysConfig.Instance.LiDARBTransform;
        try
        {
            // Unity axes: x 1.5, yaw 90. Vehicle axes: X is Unity z, Z is Unity y.
            Player.Run("set Fusion.MatrixIndexSelector 0", "click Fusion.UI_SwitchCoordinate 0", "set Fusion.PosX 1.5", "set Fusion.RotY 90",
                "click Fusion.UI_SwitchCoordinate 2", "set Fusion.PosX 3", "set Fusion.MatrixIndexSelector 1", "set Fusion.PosZ 2");
            // A was moved in Unity axes to x 1.5, then its Vehicle X of 3 became Unity z 3. B's
            // Vehicle Z of 2 became Unity y 2.
            Assert.True(Near(new Vector3(1.5f, 0, 3), fusion.ATransform.transform.localPosition));
            Assert.True(Near(new Vector3(0, 2, 0), fusion.BTransform.transform.localPosition));
            // Each pose is stored as position then quaternion x, y, z, w. B is (0, 2, 0) with the
            // identity (0, 0, 0, 1). A's yaw of 90 gives a y component of sin 45 degrees, 0.70710.
            Assert.Equal("0,2,0,0,0,0,1", SysConfig.Instance.LiDARBTransform);
            Assert.StartsWith("1.5,0,3,0,0.70710", SysConfig.Instance.LiDARATransform);
            Assert.Contains("Fusion matrix has been saved!", Player.Run("click Fusion.UI_SaveMartix"));
            string file = Path.Combine(Application.streamingAssetsPath, "FusionMartix.yaml");
            string[] lines = File.ReadAllLines(file);
            // Written in the Vehicle axes shown: A's translation is (3, -1.5, 0), B's (0, 0, 2).
            Assert.Equal(new[] { "3", "-1.5", "0" }, lines[5].Split(' ', StringSplitOptions.RemoveEmptyEntries).Where((v, i) => i == 4 || i == 8 || i == 12));
            // B's row is the identity rotation with 2 in entry 11, its Vehicle Z, and it ends with
            // a space after the last number.
            Assert.Equal("  transform: 1 0 0 0 0 1 0 0 0 0 1 2 0 0 0 1 ", lines[7]);

            // Both poses are cleared, so the positions and the yaw read after the load can only
            // have come from the file.
            fusion.ATransform.transform.localPosition = fusion.BTransform.transform.localPosition = Vector3.zero;
            fusion.ATransform.transform.localRotation = Quaternion.identity;
            // Loading pauses UDP while the dialog is open, and resumes it with the result.
            Assert.Contains("Matrix file load complete", Player.Run("choose " + file, "click Fusion.UI_SwitchLoadCoordinate 2", "frames 2"));
            Assert.False(UDPClient.Instance.ifPause);
            Assert.True(Near(new Vector3(1.5f, 0, 3), fusion.ATransform.transform.localPosition));
            Assert.Equal(90f, fusion.ATransform.transform.localEulerAngles.y, 3);
            Assert.True(Near(new Vector3(0, 2, 0), fusion.BTransform.transform.localPosition));
            // The selector still points at B, so the Z field shows B's height in Vehicle axes with
            // three decimals.
            Assert.Equal("2.000", Show("Fusion.PosZ"));
        }
        finally
        {
            // The view goes back to Unity axes and LiDAR A before the transforms and the saved
            // strings are reset directly.
            Player.Run("click Fusion.UI_SwitchCoordinate 0", "set Fusion.MatrixIndexSelector 0");
            foreach (GameObject g in new[] { fusion.ATransform, fusion.BTransform }) { g.transform.localPosition = Vector3.zero; g.transform.localRotation = Quaternion.identity; }
            SysConfig.Instance.LiDARATransform = savedA;
            SysConfig.Instance.LiDARBTransform = savedB;
        }
    }

    [Fact]
    public void AFileWithoutMatricesIsRefusedAndACancelledLoadStillResumesUdp()
    {
        var fusion = Player.Get<Fusion>();
        string file = Path.Combine(Player.TempDir("fusion"), "empty.yaml");
        // The file has a lidar entry with only a rotation line and no transform line, so the
        // loader rejects it.
        File.WriteAllText(file, "version: 1.0.0\nlidar_01:\n  rotation: 1 0 0\n");
        Vector3 before = fusion.ATransform.transform.localPosition;
        Assert.Contains("Not a standard matrix file!", Player.Run("choose " + file, "click Fusion.UI_SwitchLoadCoordinate 0", "frames 2"));
        // The refused file leaves A's pose unchanged.
        Assert.Equal(before, fusion.ATransform.transform.localPosition);
        // A choose with no path stands for a cancelled dialog, and UDP must still come out of its
        // pause.
        Player.Run("choose", "click Fusion.UI_SwitchLoadCoordinate 0", "frames 2");
        Assert.False(UDPClient.Instance.ifPause);
    }

    // ---- Camera-LiDAR colour fusion ----

    [Fact]
    public void CameraFramesAreUndistortedWithTheLoadedCalibrationIntoTheTrueColourTexture()
    {
        string dir = Player.TempDir("camfusion");
        // A white 64x48 camera picture, and a calibration with a pincushion k1: undistorting it pulls
        // the picture in from the corners, which turn black; the centre stays white.
        var picture = new Texture2D(64, 48);
        picture.SetPixels(Enumerable.Repeat(Color.white, 64 * 48).ToArray());
        File.WriteAllBytes(Path.Combine(dir, "cam.png"), picture.EncodeToPNG());
        // The calibration puts fx and fy at 40 and the principal point at (32, 24), the picture's
        // centre, with k1 of 0.5 and no other distortion.
        File.WriteAllText(Path.Combine(dir, "cali.json"),
            "{\"cameraMatrix\":[[40,0,32],[0,40,24],[0,0,1]],\"distCoeffs\":[0.5,0,0,0,0],\"rvecs\":[0,0,0],\"tvecs\":[0,0,0],\"imgPoints\":[[32,24]],\"objPoints\":[[0,0,1]]}");
        string colour = Show("GlobalRef.ColorModeSelector");
        try
        {
            // Camera fusion is switched on and given 1.5 s before the calibration is loaded. The
            // picture file is then used as the camera link, and colour mode 4 is chosen.
            Player.Run("Set_CameraFusionTask 1", "wait 1.5", "choose " + Path.Combine(dir, "cali.json"), "click CamViewConfig.UI_SelectInternalFile", "frames 2",
                "set CamViewConfig.WebCamLinkInputField " + Path.Combine(dir, "cam.png"), "set GlobalRef.ColorModeSelector 4",
                // The picture's width typed in again: the projection coefficients follow the screen as it is now.
                "set CamViewConfig.PixelWidthInputField 1920");
            // Only the file name of the calibration is shown, not its folder.
            Assert.Equal("cali.json", Show("CamViewConfig.CaliDataName"));
            Texture2D fused = null;
            // Up to 40 rounds of a fed frame and a 0.05 s wait, until the points material carries
            // a 64-wide Texture2D. A texture of any other width is not the undistorted picture, so
            // it is dropped and the loop goes on.
            for (int i = 0; i < 40 && fused == null; i++)
            {
                Player.Feed(new[] { new Vector3(0, 0, 10), new Vector3(1, 0, 10) });
                Player.Run("wait 0.05");
                fused = MeshesManager.Instance.pointsMaterial[0].GetTexture("_RainbowTex") as Texture2D;
                if (fused != null && fused.width != 64) fused = null;
            }
            Assert.NotNull(fused);
            // Undistorting with k1 0.5 samples the corner from outside the source picture, so it
            // comes out black.
            Assert.Equal(Color.black, fused.GetPixel(0, 0));
            // The principal point has radius 0, so distortion does not move it, and it keeps the
            // picture's white.
            Assert.Equal(Color.white, fused.GetPixel(32, 24));
            // A point straight ahead of the fusion camera samples the middle of the picture; one to the right, further along uv.y.
            Vector2[] uvs = PointCloud.Instance.CurrentFramePMI.uvs;
            // The point 10 m straight ahead projects onto the principal point, which is uv (0.5,
            // 0.5).
            Assert.Equal(0.5f, uvs[0].x, 3);
            Assert.Equal(0.5f, uvs[0].y, 3);
            Assert.True(uvs[1].y > 0.5f && Mathf.Approximately(uvs[1].x, 0.5f));
        }
        finally
        {
            Player.Run("set GlobalRef.ColorModeSelector " + colour);
            // The link is cleared in both places, so later starts do not try to open the temporary
            // picture.
            CamViewConfig.Instance.WebCamLink = SysConfig.Instance.WebCamLink = "";
        }
    }

    [Fact]
    public void CameraPoseFieldsMoveTheFusionCameraOnNegatedSwappedAxesAndAreSaved()
    {
        var cv = Player.Get<CamViewConfig>();
        Vector3 before = cv.LiDARCamera.transform.position;
        string saved = SysConfig.Instance.WebCamPosition;
        try
        {
            Player.Run("set CamViewConfig.RelativeXPInputField 1.5", "set CamViewConfig.RelativeYPInputField 2", "set CamViewConfig.RelativeZPInputField -3");
            // The fields (1.5, 2, -3) land at Unity (-2, -1.5, 3). Unity x takes the Y field
            // negated, y takes the X field negated, and z takes the Z field negated.
            Assert.True(Near(new Vector3(-2, -1.5f, 3), cv.LiDARCamera.transform.position));
            // The pose is saved as the three typed values joined by slashes.
            Assert.Equal("1.5/2/-3", SysConfig.Instance.WebCamPosition);
            // An emptied field shows 0 and moves nothing; a word is refused.
            Player.Run("set CamViewConfig.RelativeXPInputField ");
            Assert.Equal("0", Show("CamViewConfig.RelativeXPInputField"));
            Assert.Contains("Please enter a valid number", Player.Run("set CamViewConfig.RelativeYPInputField two"));
            // After the emptied X field and the refused word, the camera is still where the first
            // three fields put it.
            Assert.True(Near(new Vector3(-2, -1.5f, 3), cv.LiDARCamera.transform.position));
        }
        finally
        {
            Player.Run("set CamViewConfig.RelativeXPInputField 0", "set CamViewConfig.RelativeYPInputField 0", "set CamViewConfig.RelativeZPInputField 0");
            cv.LiDARCamera.transform.position = before;
            SysConfig.Instance.WebCamPosition = saved;
        }
    }

    // ---- Object labels ----

    [Fact]
    public void LabelsFromTextFramesFillSlotsTogglesLinesAndStopWhenLabelsAreOff()
    {
        var l = Player.Get<LabelInfomation>();
        string mode = Show("LabelInfomation.LabelMode");
        try
        {
            // Label mode 1 shows the B type image and hides A.
            Player.Run("set LabelInfomation.LabelMode 1");
            Assert.Equal("False/True", Show("LabelInfomation.LabelTypeA.activeSelf") + "/" + Show("LabelInfomation.LabelTypeB.activeSelf"));
            // The button toggles the link mode as the switch does: the same type image shows for the same mode.
            Player.Run("click LabelInfomation.Label_ChangeLabelType", "click LabelInfomation.Label_ChangeLabelType");
            Assert.Equal("True/False/True", Show("LabelInfomation.LabelLinkMode") + "/" + Show("LabelInfomation.LabelTypeA.activeSelf") + "/" + Show("LabelInfomation.LabelTypeB.activeSelf"));

            // Two labels, as ws_script hands on a text frame of two items.
            l.AddOrUpdateInfo(0, "car 12 m/s", new Vector3(0, 0, 10), 2);
            l.AddOrUpdateInfo(1, "bus 3 m/s", new Vector3(1, 0, 10), 2);
            Player.Run("frames 2");
            Assert.Equal(new[] { "car 12 m/s", "bus 3 m/s" }, l.LabelInfoParts.Take(2).Select(p => p.LabelInfoButton.buttonText));
            // MaxString is the longest text of the frame: "car 12 m/s" has 10 characters against 9
            // for "bus 3 m/s".
            Assert.Equal(10, l.MaxString);
            // A label's 3D point and line stay hidden until its button is clicked.
            Assert.False(l.LabelInfoParts[0].PointIn3DTransform.gameObject.activeSelf);
            // Clicking the first label shows its line; the next frame has one item, so the second slot hides.
            l.LabelInfoParts[0].LabelInfoButton.clickEvent.Invoke();
            // This update reports a frame of one item, so every slot from index 1 on is hidden.
            l.AddOrUpdateInfo(0, "car 13 m/s", new Vector3(0, 0, 10), 1);
            Assert.True(l.LabelInfoParts[0].PointIn3DTransform.gameObject.activeSelf);
            Assert.False(l.LabelInfoParts[1].LabelInfoButton.gameObject.activeSelf);
            Camera cam = Camera.main;
            // The line starts at the screen position of the label's world point. The depth is
            // dropped by comparing the two as Vector2.
            Assert.Equal((Vector2)cam.WorldToScreenPoint(new Vector3(0, 0, 10)), (Vector2)l.LabelInfoParts[0].LR.GetPosition(0));

            // Labels switched off: a frame leaves the slots as they were.
            Player.Run("set LabelInfomation.SM_EnableLabel 0");
            // Switching labels off is saved as "0" in the settings.
            Assert.Equal("0", SysConfig.Instance.EnableLabel);
            l.AddOrUpdateInfo(0, "truck", new Vector3(0, 0, 10), 1);
            // While labels are off, an update leaves the slot's text as it was.
            Assert.Equal("car 13 m/s", l.LabelInfoParts[0].LabelInfoButton.buttonText);
        }
        finally { Player.Run("set LabelInfomation.SM_EnableLabel 1", "set LabelInfomation.LabelMode " + mode); }
    }

    [Fact]
    public void FontSizeAndIgnoreListSettingsAreAppliedAndSaved()
    {
        string size = Show("LabelInfomation.FontSizeDropdown"), ignore = Show("LabelInfomation.InfoFilterGameobject");
        try
        {
            // Dropdown index 6 gives a font size of 12. In the ignore list, each character stands
            // for one info, and the '0' at positions 0 and 14 turns those two off.
            Player.Run("set LabelInfomation.FontSizeDropdown 6", "set LabelInfomation.InfoFilterGameobject 0111111111111101");
            Assert.Equal(12, LabelInfomation.Instance.FontSizeValue);
            Assert.Equal("6", SysConfig.Instance.FontSize);
            Assert.False(LabelInfomation.Instance.UseInfos[0] || LabelInfomation.Instance.UseInfos[14]);
            Assert.Equal("0111111111111101", SysConfig.Instance.IgnoreList);
        }
        finally { Player.Run("set LabelInfomation.FontSizeDropdown " + size, "set LabelInfomation.InfoFilterGameobject " + ignore); }
    }

    // ---- Super slow motion ----

    [Fact]
    public void ACapturedFrameIsSteppedThroughByPlayButtonsAndSlider()
    {
        // Ten points at x 0 to 9 on the plane z = 5.
        Vector3[] pts = Enumerable.Range(0, 10).Select(i => new Vector3(i, 0, 5)).ToArray();
        // Capturing pauses the source and stopping resumes it: a local player that was paused is paused again after.
        bool paused = lordalio.LocalDataPlayer.Instance.Pause;
        // A frame is fed before the capture so that there is a current frame to take. The frame
        // fed after the capture is expected to leave the captured data as it was.
        Player.Feed(pts);
        Player.Run("click SuperSlowMotion.Button_CaptureCurrentFrame");
        Player.Feed(pts);
        var s = SuperSlowMotion.Instance;
        string colour = Show("GlobalRef.ColorModeSelector");
        try
        {
            // The captured frame holds 10 points, the slider runs up to 10, and the tip shows the
            // frame's ID.
            Assert.Equal("10/ID:7/10", s.SlowMotionTotalPoints + "/" + Show("SuperSlowMotion.CaptureTip") + "/" + s.SuperSlowMotionSlider.mainSlider.maxValue);
            Player.Run("click SuperSlowMotion.Button_ChangeUpdateLength true", "click SuperSlowMotion.Button_ChangeUpdateLength true",
                "click SuperSlowMotion.Button_ChangeUpdateFrequency false", "click SuperSlowMotion.Button_ChangeUpdateFrequency false");
            // Two raises of the step from 1 give 3 points per step. Two lowerings of the interval
            // from 1 s, at 0.1 s each, give 0.8 s.
            Assert.Equal("3", Show("SuperSlowMotion.UpdateLengthTips"));
            Assert.Equal(0.8f, s.SlowMotionUpdateFrequency, 4);
            // Playing steps 3 points every 0.8 s: after a second the index is 3 and the passed points are marked.
            Player.Run("click SuperSlowMotion.Button_PlayOrPause", "wait 1.1", "click SuperSlowMotion.Button_PlayOrPause");
            // In the 1.1 s of playing, one 0.8 s interval passed, so one step of 3 points moved
            // the index from 0 to 3.
            Assert.Equal("[3/10]", Show("SuperSlowMotion.PlayStateTips"));
            Assert.Equal("3", Show("SuperSlowMotion.SuperSlowMotionSlider"));
            // The three passed points are marked 0, and the point at the index gets 0.75.
            Assert.Equal(new[] { 0f, 0f, 0f, 0.75f }, PointCloud.Instance.CurrentFramePMI.uv2s.Take(4).Select(u => u.x));
            // Previous with true steps back one, from 3 to 2.
            Player.Run("click SuperSlowMotion.Button_PreviousOrNext true");
            Assert.Equal(2, s.CurrentSlowMotionIndex);
            // The slider is dragged to 9 through the same begin, drag and end steps the UI sends.
            Player.Run("click SuperSlowMotion.Slider_BeginDragSlider", "set SuperSlowMotion.SuperSlowMotionSlider 9", "click SuperSlowMotion.Slider_DragSlider", "click SuperSlowMotion.Slider_EndDragSlider");
            // Next from 9 reaches the total, then wraps to 0; previous from 0 goes back to the total.
            Player.Run("click SuperSlowMotion.Button_PreviousOrNext false", "click SuperSlowMotion.Button_PreviousOrNext false");
            // The index may equal the total, 10, so next from 9 lands on 10 and a second next
            // wraps to 0.
            Assert.Equal(0, s.CurrentSlowMotionIndex);
            Player.Run("click SuperSlowMotion.Button_PreviousOrNext true");
            Assert.Equal(10, s.CurrentSlowMotionIndex);
            // Phantom mode (colour mode 2): a trail of 200 + 18 x 3 points fades from 0.75 to -0.25 up to the index (8); points ahead get 1.
            Player.Run("click SuperSlowMotion.Button_PhantomMode PhantomModeButton", "click SuperSlowMotion.Button_PreviousOrNext true", "click SuperSlowMotion.Button_PreviousOrNext true");
            // Phantom mode switches the colour mode to 2.
            Assert.Equal(2, Global.Instance.ColorMode);
            // Two steps back from 10 leave the index at 8. The trail is 254 points long, 200 plus
            // 18 times the step of 3. Each point drops 1/254 going forward, so point 8 reaches
            // -0.25 and point 0 sits 8/254 higher, at 0.75 - 246/254.
            Assert.Equal(0.75f - 246 / 254f, PointCloud.Instance.CurrentFramePMI.uv2s[0].x, 4);
            Assert.Equal(-0.25f, PointCloud.Instance.CurrentFramePMI.uv2s[8].x, 4);
            Assert.Equal(1f, PointCloud.Instance.CurrentFramePMI.uv2s[9].x);
        }
        finally
        {
            // Phantom mode is left before stopping, so the stop runs with the ordinary colour
            // mode.
            if (s.PhantomMode) Player.Run("click SuperSlowMotion.Button_PhantomMode PhantomModeButton");
            Assert.Contains("Data playback has resumed", Player.Run("click SuperSlowMotion.Button_StopSlowMotionMode"));
            s.SlowMotionUpdateLength = 1;
            s.SlowMotionUpdateFrequency = 1f;
            Player.Run("set GlobalRef.ColorModeSelector " + colour);
            // Stopping slow motion resumes playback, so a local player that was paused before the
            // test is paused again.
            if (paused) Player.Run("click lordalio.LocalDataPlayer.Player_Pause");
        }
        Assert.False(s.IsSuperSlowMotionMode);
        // Once slow motion has stopped, the captured frame is no longer available to play.
        Assert.Contains("Please capture one frame point cloud data first", Player.Run("click SuperSlowMotion.Button_PlayOrPause"));
    }

    [Fact]
    public void HoldingTheLengthButtonRampsItUpWithinItsLimits()
    {
        var s = Player.Get<SuperSlowMotion>();
        try
        {
            // Under 0.4 s nothing changes; then the step grows each frame (1, 2, 5, 10 a frame) up to 1000.
            Player.Run("frames 1", "click SuperSlowMotion.Button_HoldDownChangeUpdateLength true", "wait 0.3");
            // After 0.3 s of holding, under the 0.4 s threshold, the step length is still 1.
            Assert.Equal(1, s.SlowMotionUpdateLength);
            Player.Run("wait 3.3", "click SuperSlowMotion.Button_HoldUpChangeUpdateLength true", "frames 5");
            // Another 3.3 s of holding ramps the length far enough to reach its cap of 1000.
            Assert.Equal(1000, s.SlowMotionUpdateLength);
            // A single lowering step takes it from the cap down to 999.
            Player.Run("click SuperSlowMotion.Button_ChangeUpdateLength false");
            Assert.Equal("999", Show("SuperSlowMotion.UpdateLengthTips"));
            // Twelve lowerings of 0.1 from 1 s would go below zero, and the interval stops at
            // exactly 0.
            for (int i = 0; i < 12; i++) Player.Run("click SuperSlowMotion.Button_ChangeUpdateFrequency false");
            Assert.Equal(0f, s.SlowMotionUpdateFrequency);
        }
        finally
        {
            // The button is released in finally, so a failed assertion cannot leave the hold
            // ramping in later tests.
            Player.Run("click SuperSlowMotion.Button_HoldUpChangeUpdateLength true");
            s.SlowMotionUpdateLength = 1;
            s.SlowMotionUpdateFrequency = 1f;
        }
    }
}
