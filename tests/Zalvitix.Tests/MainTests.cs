// Start-up, settings and the main UI: SysConfig, Global, GlobalRef, PanelState, MultiLanguage,
// ResolutionControl, SubCanvasController, UIHandlers, UserInput, TutorialsMessages, driven as the player's lines do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Michsky.UI.Shift;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainTests
{
    /// <summary>
    /// The file is read again on every access, so each check sees what is on disk at that moment.
    /// </summary>
    static string Config => File.ReadAllText(Player.Get<SysConfig>().FileAddress);
    static string Run(params string[] lines) => Player.Run(lines);
    /// <summary>
    /// Material i of the meshes manager. The tests read cloud materials 0 and 1.
    /// </summary>
    static Material Points(int i) => Player.Get<MeshesManager>().pointsMaterial[i];

    /// <summary>Runs frames until no settings write is pending (SysConfig writes a second after a change).</summary>
    static void Written() => Player.Until(() => typeof(SysConfig).GetField("RewriteCoroutine", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Player.Get<SysConfig>()) == null);

    /// <summary>Runs frames until the scene is built anew and has taken its saved settings.</summary>
    static void Reloaded(Global before) => Player.Until(() => Player.Get<Global>() != before
        && !(bool)typeof(Global).GetField("DataInitialization", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Player.Get<Global>()));

    /// <summary>The settings written, then the program restarted and past its first two seconds, as a first start is
    /// (the filter takes its saved ranges after one).</summary>
    internal static void Restart()
    {
        // Reloaded waits for the scene to take its saved settings, so any write still pending is
        // finished first.
        Written();
        // The old Global is kept so Reloaded can tell the new scene by a different instance.
        Global before = Player.Get<Global>();
        Run("click Global.ReloadApp");
        Reloaded(before);
        // Frames run until two seconds of game time have passed since the reload.
        for (float start = Time.time; Time.time < start + 2f;) Player.Host.Frames(1);
    }

    /// <summary>A one-frame pcd opened from the file list and paused on, so the view holds its points.</summary>
    static void OpenFrame()
    {
        string pcd = Path.Combine(Player.TempDir("frame"), "frame.pcd");
        // The pcd holds three points, (10,0,0), (10,1,0.5) and (20,3,-1), with intensities 50, 60
        // and 70.
        File.WriteAllText(pcd, "VERSION 0.7\nFIELDS x y z intensity\nSIZE 4 4 4 4\nTYPE F F F F\nCOUNT 1 1 1 1\nWIDTH 3\nHEIGHT 1\nPOINTS 3\nDATA ascii\n10 0 0 50\n10 1 0.5 60\n20 3 -1 70\n");
        Run("choose " + pcd, "click LocalDataController.OpenFilesAsync true");
        // The wait reads false while no frame is shown, and ends once the first point is (10,0,0).
        Player.Until(() => Player.Get<PointCloud>().CurrentFramePMI?.points[0] == new Vector3(10, 0, 0));
        // Pausing keeps this frame in the view, and three frames let the pause take effect.
        Run("click lordalio.LocalDataPlayer.Player_Pause", "frames 3");
    }

    [Fact]
    public void SettingChangesAreWrittenBackAfterASecondKeepingCameraKeysAndExportSkipsACancelledDialog()
    {
        // "stray" is the full path of a file named ".txt" in the working folder. It is deleted
        // first so that its absence later means nothing wrote it.
        string dir = Player.TempDir("sysconfig"), stray = Path.GetFullPath(".txt");
        File.Delete(stray);
        // Pending writes are flushed first, so the IP change below is still unwritten when
        // checked.
        Written();
        // The secondary IP field reaches the UDP client at once.
        Run("set GlobalRef.LiDARIPInputField_Secondary 127.0.0.9", "frames 2");
        Assert.Equal("127.0.0.9", Player.Get<UDPClient>().lidarAMsg.LidarIP);
        // The settings file has not changed yet, because the write comes a second later.
        Assert.DoesNotContain("RecordIP:127.0.0.9", Config);
        Written();
        Assert.Contains("RecordIP:127.0.0.9", Config);
        // Keys the change does not touch, such as the camera matrix and roi, must survive the
        // rewrite.
        Assert.Contains("camMatrixData:1000,0,960,0,1000,540,0,0,1", Config);
        Assert.Contains("roi:0,0,1920,1080", Config);
        // The first save writes mine.txt under the chosen name. The second save click follows with
        // no new choose line.
        string log = Run("choose " + dir + "/mine", "click SysConfig.SaveSysConfigFile", "click SysConfig.SaveSysConfigFile", "frames 2", "click SysConfig.OpenSysConfigDefaultFolder");
        // The export must match the settings file byte for byte.
        Assert.Equal(Config, File.ReadAllText(Path.Combine(dir, "mine.txt")));
        // The second save must not have created ".txt" in the working folder.
        Assert.False(File.Exists(stray));
        // Opening the default folder logs the settings file's own path.
        Assert.Contains("ShowFile: " + Player.Get<SysConfig>().FileAddress, log);
        // The IP is restored, and the wait lets the one-second write happen before the next test.
        Run("set GlobalRef.LiDARIPInputField_Secondary 127.0.0.1", "wait 1.3");
    }

    [Fact]
    public void PickedSysConfigIsAppliedAfterAReloadAndAFirstStartFollowsTheSystemLanguage()
    {
        string dir = Player.TempDir("import");
        string picked = Path.Combine(dir, "SysConfig_site.txt"), other = Path.Combine(dir, "settings.txt");
        // The picked file is the current settings with port 8100 and first start-up turned on.
        File.WriteAllText(picked, Config.Replace("RecordPort:8000", "RecordPort:8100").Replace("FirstTimeStartUp:0", "FirstTimeStartUp:1"));
        // This file holds only a port line. Loading it must print the notification.
        File.WriteAllText(other, "RecordPort:9999");
        // The variable set here stands in for the system language that a first start follows.
        Environment.SetEnvironmentVariable("ZALVITIX_LANGUAGE", "ChineseSimplified");
        try
        {
            Assert.Contains("[notification] Load SysConfig", Run("choose " + other, "click SysConfig.OpenSysConfigFile", "frames 2"));
            Global before = Player.Get<Global>();
            // Opening the picked file reloads the scene, and Reloaded waits for that.
            Run("choose " + picked, "click SysConfig.OpenSysConfigFile");
            Reloaded(before);
            // The port from the picked file reaches the widget after the reload.
            Assert.Equal("8100", Player.Get<GlobalRef>().LiDARPortInputField.text);
            // As a first start, the language follows the variable, and it is saved as "0".
            Assert.Equal(MultiLanguage.PresetLanguage.Chinese, Player.Get<MultiLanguage>().CurrentLanguage);
            Assert.Equal("0", Player.Get<SysConfig>().Language);
        }
        finally
        {
            // The variable is cleared, the language set back with 1, and port 8000 restored and
            // written.
            Environment.SetEnvironmentVariable("ZALVITIX_LANGUAGE", null);
            Run("click MultiLanguage.SwitchLanguage 1", "set GlobalRef.LiDARPortInputField_Secondary 8000");
            Written();
        }
        // This check sits after the finally block, so it runs only once the restored port is on
        // disk.
        Assert.Contains("RecordPort:8000", Config);
    }

    [Fact]
    public void StartRestoresTheSavedSettingsIntoTheWidgetsAndMaterials()
    {
        try
        {
            // A colour preset, then a custom gradient, saved and brought back by a restart.
            Run("set GlobalRef.Mode_FixedMulticolor 5");
            // Preset 5 has to survive a restart, to the saved index and to the material.
            Restart();
            // Both cloud texture indices take the saved preset, 5.
            Assert.Equal(new[] { 5, 5 }, Player.Get<MeshesManager>().pcTextureIdx);
            Assert.Same(Player.Get<Global>().textures[5], Points(0).GetTexture("_RainbowTex"));
            // A custom gradient is chosen, then restored by a second restart.
            Run("set GlobalRef.ColorModeSelector 1", "set GlobalRef.Mode_CustomGradient 1");
            Restart();
            SysConfig c = Player.Get<SysConfig>();
            GlobalRef r = Player.Get<GlobalRef>();
            Global g = Player.Get<Global>();
            // Selector and gradient indices come back as 1, matching the saved "1".
            Assert.Equal((1, 1, "1"), (r.ColorModeSelector.index, r.Mode_CustomGradient.index, c.DefaultCustomGradientIndex));
            Assert.Same(Player.Get<ColorManager>().CustomTexture2DGroup, Points(0).GetTexture("_RainbowTex"));
            // Gradient 1 sets the material's custom colour id to 0.11, checked to three decimals.
            Assert.Equal(0.11f, Points(0).GetFloat("_CustomColorID"), 3);
            // Each restored widget or material value is parsed from the string saved in the
            // settings.
            Assert.Equal(float.Parse(c.IntensityRangeLimit), r.IntensityRangeLimitSlider.mainSlider.value);
            Assert.Equal(float.Parse(c.DistanceRangeLimit), Points(0).GetFloat("_RepeatDistance"));
            Assert.Equal(float.Parse(c.PixelSize), r.PixelSizeSlider.mainSlider.value);
            // The label test expects dropdown index 7 to give 14. Here the restored index, 3,
            // gives 6.
            Assert.Equal(6, g.FontSize);
            Assert.Equal(c.RecordPort, r.LiDARPortInputField.text);
            Assert.Equal(c.O_RecordPort, r.WebSocket_Zalvitix.Port);
            Assert.Equal(c.ColorMode, g.ColorMode.ToString());
        }
        finally
        {
            // Gradient, colour mode and preset go back to 0, and the result is written before the
            // next test.
            Run("set GlobalRef.Mode_CustomGradient 0", "set GlobalRef.ColorModeSelector 0", "set GlobalRef.Mode_FixedMulticolor 0");
            Written();
        }
    }

    [Fact]
    public void ColorModesSetTheShaderAndAreSavedAndPresetsReachTheCloudAndPreviewTheyName()
    {
        Global g = Player.Get<Global>();
        SysConfig c = Player.Get<SysConfig>();
        try
        {
            // Selector entries map to colour modes and shader modes out of order. For example,
            // entry 2 gives mode 1 and entry 1 gives mode 2.
            foreach (var (entry, mode, shader) in new[] { (2, 1, 0f), (1, 2, 1f), (3, 3, 2f), (4, 4, 3f), (0, 0, 0f) })
            {
                Run("set GlobalRef.ColorModeSelector " + entry);
                // Each mode is also saved as its number in text.
                Assert.Equal((mode, shader, mode.ToString()), (g.ColorMode, g.CurrentShaderMode, c.ColorMode));
            }
            // Stepping right from preset 5 gives 6, on the material, on the button sprite and in
            // the saved index.
            Run("set GlobalRef.Mode_FixedMulticolor 5", "click Global.ImagesRight");
            Assert.Same(g.textures[6], Points(0).GetTexture("_RainbowTex"));
            Assert.Same(g.textures_sprite[6], Player.Get<GlobalRef>().ShowColorSettingButton.sprite);
            Assert.Equal("6", c.TextureIndex);
            // The expectation is that cloud 1 ends with texture 2 and cloud 0 with texture 3.
            Run("set GlobalRef.Mode_FixedMulticolor 2", "click UIHandlers.ImagesRight", "click Global.Color_ChangeTextureByDropDown 1");
            Assert.Same(g.textures[2], Points(1).GetTexture("_RainbowTex"));
            Assert.Same(g.textures[3], Points(0).GetTexture("_RainbowTex"));
            // Stepping left from preset 0 leaves index 0.
            Run("set GlobalRef.Mode_FixedMulticolor 0", "click Global.ImagesLeft");
            Assert.Equal(0, Player.Get<MeshesManager>().pcTextureIdx[0]);
            // Mode 2 selects entry 1, as in the table above.
            Run("click Global.ChangeColorModeTo 2");
            Assert.Equal((2, 1), (g.ColorMode, Player.Get<GlobalRef>().ColorModeSelector.index));
        }
        finally
        {
            // The mode and cloud 1's texture go back. The PlayerPrefs key that UIHandlers also
            // writes is reset to 0.
            Run("set GlobalRef.ColorModeSelector 0", "click Global.Color_ChangeTextureByDropDown 1");
            PlayerPrefs.SetInt("ColorScheme_0", 0);
        }
    }

    [Fact]
    public void RenderModesSetLegendAndDistanceModeAndRestoreTheShaderModeWhenLeavingTheDebugGroup()
    {
        Global g = Player.Get<Global>();
        GlobalRef r = Player.Get<GlobalRef>();
        // Entry 2 is distance mode. It shows the "Near" legend and turns on the material's
        // distance flag.
        Run("set GlobalRef.RenderModeSelector 2", "frames 2");
        Assert.Equal(("Distance Mode", "Near", 1f), (r.RenderModeInfo.text, r.LowValue.text, Points(0).GetFloat("_UseDistanceMode")));
        // Entry 7, "Facet", sets shader mode 2 and turns the distance flag off again.
        Run("set GlobalRef.RenderModeSelector 7", "frames 2");
        Assert.Equal(("Facet", 2f, 0f), (r.RenderModeInfo.text, g.CurrentShaderMode, Points(0).GetFloat("_UseDistanceMode")));
        // Going back to entry 0 restores reflectance mode and shader mode 0.
        Run("set GlobalRef.RenderModeSelector 0", "frames 2");
        Assert.Equal(("Reflectance Mode", 0f), (r.RenderModeInfo.text, g.CurrentShaderMode));
    }

    [Fact]
    public void IntensityLimitSnapsToCommonRangesAndSlidersApplyAndSaveOnRelease()
    {
        SysConfig c = Player.Get<SysConfig>();
        SliderManager limit = Player.Get<GlobalRef>().IntensityRangeLimitSlider;
        // Typed limits snap: 500 to 256, 4500 to 4096 and 65000 to 65536. 2000 stays 2000.
        foreach (var (typed, snapped) in new[] { (500, 256), (4500, 4096), (65000, 65536), (2000, 2000) })
        {
            Run("set GlobalRef.IntensityRangeLimitSlider " + typed);
            Assert.Equal(snapped, limit.mainSlider.value);
        }
        // Each value is applied by its own apply or end-drag click. The saved text and the runtime
        // value are checked after.
        Run("click Global.Color_SetRangeLimit", "set GlobalRef.DistanceRangeLimitValue 80.5", "set GlobalRef.DynamicPointsDecaySlider 5", "click Global.EndDrag_DynamicPointsDecay",
            "set GlobalRef.BGIntensitySlider 2.5", "click Global.Color_SetBGIntensity");
        // The background intensity is saved with three decimals, as "2.500".
        Assert.Equal(("2000", "80.5", "5", "2.500"), (c.IntensityRangeLimit, c.DistanceRangeLimit, c.DynamicDecay, c.BGIntensity));
        Assert.Equal((2000, 80.5f, 5, 2.5f), (PointCloud.Instance.IntensityUpperLimit, Points(0).GetFloat("_RepeatDistance"), PointCloud.Instance.DynamicFramesCount, Global.Instance.BackGroundColorIntensity));
        // Every slider is put back and applied the same way.
        Run("set GlobalRef.IntensityRangeLimitSlider 256", "click Global.Color_SetRangeLimit", "set GlobalRef.DistanceRangeLimitValue 50", "set GlobalRef.DynamicPointsDecaySlider 1",
            "click Global.EndDrag_DynamicPointsDecay", "set GlobalRef.BGIntensitySlider 1", "click Global.Color_SetBGIntensity");
    }

    [Fact]
    public void NetworkFieldsReachTheClientsAndSettingsAndBlankOrBadAddressesAreCaught()
    {
        GlobalRef r = Player.Get<GlobalRef>();
        SysConfig c = Player.Get<SysConfig>();
        // Net type, IP and port are kept as text and restored in the finally block.
        string type = r.NetTypeSelector.index.ToString(), ip = r.LiDARIPInputField.text, port = r.LiDARPortInputField.text;
        try
        {
            Run("set GlobalRef.NetSwitch 0", "set GlobalRef.NetTypeSelector 2", "set GlobalRef.LiDARIPInputField 127.0.0.6", "set GlobalRef.LiDARPortInputField 8300/stream",
                "set GlobalRef.ZalvitixIPInputField 127.0.0.8", "set GlobalRef.ZalvitixIPInputField  ", "click Global.Net_ZalvitixSwitch true", "set GlobalRef.PointCloudBufferInputField 32");
            // The port keeps its "/stream" path both in the client and in the saved settings.
            Assert.Equal(("127.0.0.6", "8300/stream", "127.0.0.6", "8300/stream"), (r.WebSocket_Default.ip, r.WebSocket_Default.port, c.RecordIP, c.RecordPort));
            Assert.Equal(("127.0.0.8", "127.0.0.8", true), (r.WebSocket_Zalvitix.Ip, c.O_RecordIP, r.WebSocket_Zalvitix.DelayReconnect));
            // 32 shifted left by 20 is 33,554,432, the buffer size set from "32".
            Assert.Equal(32 << 20, r.WebSocket_Default.maxBufferSize);
            // Text that is no number leaves the size as it was.
            Run("set GlobalRef.PointCloudBufferInputField abc");
            Assert.Equal(32 << 20, r.WebSocket_Default.maxBufferSize);
            // Type 1 drops the WebSocket connection flag and passes the IP to the UDP client.
            Run("set GlobalRef.NetTypeSelector 1", "set GlobalRef.LiDARIPInputField 127.0.0.7");
            Assert.False(Player.Get<Global>().isWebSocketConnectLidar);
            Assert.Equal("127.0.0.7", Player.Get<UDPClient>().lidarAMsg.LidarIP);
            // 300 is out of range for an IPv4 octet, so reconnecting reports an invalid address.
            Assert.Contains("Invalid LiDAR address", Run("set GlobalRef.LiDARIPInputField 300.1.1.1", "click Global.Advanced_ConnectOrReconnect", "frames 3"));
        }
        finally
        {
            // The network switch is turned off before the type and addresses are restored, then
            // back on. The wait lets the settings write happen.
            Run("set GlobalRef.NetSwitch 0", "set GlobalRef.NetTypeSelector 2", "set GlobalRef.LiDARIPInputField " + ip, "set GlobalRef.LiDARPortInputField " + port,
                "set GlobalRef.NetTypeSelector " + type, "set GlobalRef.ZalvitixIPInputField 127.0.0.1", "click Global.Net_ZalvitixSwitch false", "set GlobalRef.NetSwitch 1", "wait 1.3");
        }
    }

    [Fact]
    public void LabelFontSizeDirectionAndLengthAreAppliedAndSaved()
    {
        Global g = Player.Get<Global>();
        // Dropdown 7, labels not aligned forward, and 64-character text length.
        Run("set GlobalRef.FontSizeDropdown 7", "click Global.Label_ChangeTextDirection false", "click Global.Label_ChangeTextLength true");
        // Index 7 gives font size 14.
        Assert.Equal((14, false, true), (g.FontSize, g.TextDirectionForword, Player.Get<LabelInfomation>().TextLength64.activeSelf));
        SysConfig c = Player.Get<SysConfig>();
        // These are saved as the index "7" and the flags "0" and "1".
        Assert.Equal(("7", "0", "1"), (c.FontSize, c.AlignLabels, c.TextLength64));
        // The dropdown goes back to 3, with direction forward and the short length.
        Run("set GlobalRef.FontSizeDropdown 3", "click Global.Label_ChangeTextDirection true", "click Global.Label_ChangeTextLength false");
    }

    [Fact]
    public void ViewOptionsReachCameraInputAndUiAndHoldingHHidesTheUiUntilEscape()
    {
        Global g = Player.Get<Global>();
        GlobalRef r = Player.Get<GlobalRef>();
        // The current vertical field of view is converted to the horizontal one that "set
        // FieldOfView" takes. The mouse sensitivity is scaled by 100 for its slider, so both can
        // be restored.
        float fov = 2 * Mathf.Atan(Mathf.Tan(r.MainCamera.fieldOfView * Mathf.Deg2Rad / 2) * g.aspectRatio) * Mathf.Rad2Deg, mouse = MouseRViz.Instance.MouseSensitive * 100;
        // A fixed frame length makes held keys last a known time.
        Player.Host.FrameSeconds = 1 / 60f;
        string log = Run("set FieldOfView 90", "set MouseSensitivity 50", "set GlobalRef.AntiAliasingSelector 2", "set GlobalRef.TargetFPSSelector 1", "set FPSSwitch 1",
            "set HideLogoSwitch 1", "set FrameAveraging 5", "set GlobalRef.SlowFlightLengthInputField 0");
        try
        {
            // With an aspect of 16:9, a horizontal 90° gives 2·atan(tan 45° / 1.778), about 58.72°
            // vertical.
            Assert.Equal(58.72f, r.MainCamera.fieldOfView, 2);
            // The slider value 50 becomes sensitivity 0.5.
            Assert.Equal(0.5f, MouseRViz.Instance.MouseSensitive);
            Assert.Equal((UnityEngine.Rendering.PostProcessing.PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing, 60), (r.postProcessLayer.antialiasingMode, Application.targetFrameRate));
            Assert.Equal((true, false, "1", "5"), (r.FPSText.activeSelf, r.Logo1.activeSelf, Player.Get<SysConfig>().NoLogo, Player.Get<UDPClient>().k_mean));
            // A slow-flight length of 0 is refused with a message, and the speed stays at 200.
            Assert.Contains("Do not enter 0 value", log);
            Assert.Equal(200, g.LowSpeedFlyValue);
            // Holding H for 70 frames enters no-UI mode, and Escape leaves it.
            Run("key H 70");
            Assert.True(g.NoUIMode);
            Run("key Escape");
            Assert.False(g.NoUIMode);
        }
        finally
        {
            // The frame length is reset before the restore lines run.
            Player.Host.FrameSeconds = 0;
            // The values are formatted with the invariant culture, so the decimal point is '.' in
            // any locale.
            Run("set FPSSwitch 0", "set HideLogoSwitch 0", "set GlobalRef.AntiAliasingSelector 0", "set GlobalRef.TargetFPSSelector 5", "set FrameAveraging  ",
                FormattableString.Invariant($"set FieldOfView {fov}"), FormattableString.Invariant($"set MouseSensitivity {mouse}"));
        }
    }

    [Fact]
    public void BoundingBoxSwitchesHideAllOrOneTypeOnRightClickOnly()
    {
        Global g = Player.Get<Global>();
        // Switching boxes off hides the box root and sets type 3's colour alpha to 0.2.
        Run("set BoundingBoxSwitch 0");
        Assert.Equal((false, 0.2f), (BoundingBoxesManager.Instance.root.activeSelf, ColorManager.Instance.ColorType3.color.a));
        // A left click on type 3 leaves it on.
        Run("set BoundingBoxSwitch 1", "click Global.Color_SwitchBoundingBox 3");
        Assert.True(g.BBoxOn_Type3);
        // A right press on type 3 turns only that type off and leaves type 4 on.
        Run("press 1 Global.Color_SwitchBoundingBox 3");
        Assert.Equal((false, 0.2f, true), (g.BBoxOn_Type3, ColorManager.Instance.ColorType3.color.a, g.BBoxOn_Type4));
        // Clicking with true turns every type and the root back on.
        Run("click Global.Color_SwitchBoundingBox true");
        Assert.True(g.BBoxOn_Type3 && BoundingBoxesManager.Instance.root.activeSelf);
    }

    [Fact]
    public void PointsSelectorShowsTheSelectionAndHighlightSwitchesTheShaderAndBack()
    {
        Global g = Player.Get<Global>();
        OpenFrame();
        try
        {
            // The shader mode is kept so that leaving highlight can be checked against it.
            float before = g.CurrentShaderMode;
            // The selector shows the "12 points" text, and highlight switches the shader to mode
            // 4.
            Run("click Global.BoxSelectedDataNew 12 points", "click Global.Analysis_BoxSelectorHighlightMode HighlightButton");
            Assert.Equal((1f, "12 points", 4f, true), (Player.Get<PanelState>().CG_PointsSelector.alpha, Player.Get<GlobalRef>().PointsSelectorText.text, g.CurrentShaderMode, g.HighlightButton.GetChild(1).gameObject.activeSelf));
            // A second toggle leaves highlight and restores the earlier shader mode.
            Run("click Global.Analysis_BoxSelectorHighlightMode HighlightButton");
            Assert.Equal((before, false, true), (g.CurrentShaderMode, g.HightlightMode, g.HighlightButton.GetChild(0).gameObject.activeSelf));
        }
        finally { Run("click lordalio.LocalDataPlayer.Player_Pause", "click LocalDataController.FileList_DeleteAllFileStruct"); }
    }

    [Fact]
    public void FHeldWithALeftClickFocusesTheNearestPointAndShowsItsData()
    {
        // The camera controller whose focal point F with a click moves.
        MouseRViz view = Player.Get<GlobalRef>().CameraRViz;
        OpenFrame();
        // The focal point is kept and set back in the finally block.
        Vector3 focal = view.focalPoint;
        try
        {
            // The expected world position is the data point turned 90° about z.
            Vector3 point = Quaternion.Euler(0, 0, 90) * Player.Get<PointCloud>().CurrentFramePMI.points[0];
            Vector3 at = Camera.main.WorldToScreenPoint(point);
            // A click without F must leave the focal point where it was.
            Run($"drag {at.x} {at.y} {at.x} {at.y} 0", "wait 0.1");
            Assert.Equal(focal, view.focalPoint);
            // With F held the focal point moves to the point. The info shows its coordinates and
            // distance to two decimals, the distance followed by " M".
            Run($"drag {at.x} {at.y} {at.x} {at.y} 0 F", "wait 0.5");
            GlobalRef r = Player.Get<GlobalRef>();
            Assert.Equal((point.ToString("F2"), point.magnitude.ToString("F2") + " M", point), (r.Focus_Infos0.text, r.Focus_Infos1.text, view.focalPoint));
            Assert.Equal(1f, Player.Get<PanelState>().CG_Focus.alpha);
            // A click at 5 5 with F held clears the focus info to zeros.
            Run("drag 5 5 5 5 0 F");
            Assert.Equal(("(0.00, 0.00, 0.00)", "0"), (r.Focus_Infos0.text, r.Focus_Infos4.text));
        }
        finally
        {
            view.focalPoint = focal;
            // The click at 5 5 lands on the UI, which holds the camera's input until a click off it.
            Run("click LocalDataController.FileList_DeleteAllFileStruct", "drag 900 500 900 500");
        }
    }

    [Fact]
    public void PlayPauseActsOnTheUdpOrWebSocketSourceThatIsOn()
    {
        UDPClient udp = Player.Get<UDPClient>();
        // The net type is kept as text and restored in the finally block.
        string type = Player.Get<GlobalRef>().NetTypeSelector.index.ToString();
        try
        {
            // Type 1 is UDP, and the toggle pauses the UDP client.
            Run("set GlobalRef.NetSwitch 0", "set GlobalRef.NetTypeSelector 1", "set GlobalRef.NetSwitch 1", "click Global.PointsPlayPause");
            Assert.True(udp.ifPause);
            // Passing false resumes it.
            Run("click Global.PointsPlayPause false");
            Assert.False(udp.ifPause);
            // Type 2 is the WebSocket source. Its pause prints a "Now is" line, and the UDP pause
            // flag is set as well.
            Run("set GlobalRef.NetSwitch 0", "set GlobalRef.NetTypeSelector 2", "set GlobalRef.NetSwitch 1");
            Assert.Contains("Now is", Run("click Global.PointsPlayPause"));
            Assert.True(udp.ifPause);
            // Pressed again, the stream resumes: it tries once more to open and, switched off meanwhile, closes.
            var printed = new System.Text.StringBuilder(Run("click Global.PointsPlayPause", "set GlobalRef.NetSwitch 0"));
            // The builder is handed to Until, and the wait ends once the output has "ws.Close()".
            Player.Until(() => printed.ToString().Contains("ws.Close()"), printed);
            Assert.False(udp.ifPause);
        }
        finally { Run("set GlobalRef.NetSwitch 0", "set GlobalRef.NetTypeSelector " + type, "set GlobalRef.NetSwitch 1", "click Global.PointsPlayPause false"); }
    }

    [Fact]
    public void ModalWindowsToggleEscapeClosesOrHoldOpensExitAndQuitAsks()
    {
        // Control 4 opens the Exit modal window.
        Assert.Contains("[modal] Exit", Run("click Global.ModalWindowManagerControl 4"));
        // A fixed frame length lets "Escape 70" count as a long hold.
        Player.Host.FrameSeconds = 1 / 60f;
        try
        {
            // A short Escape closes the window, and a 70-frame hold opens Exit again.
            Run("key Escape");
            Assert.Contains("[modal] Exit", Run("key Escape 70"));
            Run("key Escape");
            // With nothing open, a short Escape prints no modal line.
            Assert.DoesNotContain("[modal]", Run("key Escape"));
        }
        finally { Player.Host.FrameSeconds = 0; }
        // The window shows the title in the current language, here English.
        Player.Get<Global>().Quit_ShowReasonWindow("原因", "请选择", "Reason", "Please choose");
        Assert.Equal("Reason", Player.Get<GlobalRef>().ModalWindowsGroups.GetChild(9).GetComponent<ModalWindowManager>().windowTitle.text);
        // Closing window 9 and leaving the settings panel through the exit menu returns to panel
        // 0.
        Run("click Global.ModalWindowManagerControl 9", "click PanelState.OpenTopPanel Settings", "click Global.ExitMenuBehaviour");
        Assert.Equal(0, Player.Get<PanelState>().MenuManager.currentPanelIndex);
        // ExitApp sets the host's quit flag. The flag is then cleared so the player keeps running.
        Run("click Global.ExitApp");
        Assert.True(Player.Host.Quit);
        Player.Host.Quit = false;
    }

    [Fact]
    public void DeviceInfoTogglesAndListsTheMachine()
    {
        var text = Player.Get<GlobalRef>().DeviceInfoText;
        bool was = text.gameObject.activeSelf;
        Run("click Global.ShowDeviceInfo");
        // The CPU line is checked only when this click shows the panel.
        if (!was) Assert.Contains("CPU: ", text.text);
        Run("click Global.ShowDeviceInfo");
        // Two clicks leave the panel as it started.
        Assert.Equal(was, text.gameObject.activeSelf);
    }

    [Fact]
    public void RootPasswordIsAskedTakenAndShownOnlyOnRequest()
    {
        var field = Player.Get<GlobalRef>().PWInputField;
        // Asking opens the Password window, and typing stores the text.
        Assert.Contains("[modal] Password", Run("click Global.PW_GetUserPassword", "set GlobalRef.PWInputField s3cret"));
        // The field shows six stars for the six characters.
        Assert.Equal(("s3cret", "******"), (Player.Get<Global>().UserPW, field.textComponent.text));
        Run("click Global.PW_ShowPW");
        Assert.Equal("s3cret", field.textComponent.text);
        Run("click Global.PW_HidePW");
        Assert.Equal("******", field.textComponent.text);
        // The password is asked for again and set blank.
        Run("click Global.PW_GetUserPassword", "set GlobalRef.PWInputField  ");
    }

    [Fact]
    public void FunctionsOpenTheirPanelAndWindowAndTheShortcutBarIsSavedAndCappedAtTen()
    {
        PanelState ps = Player.Get<PanelState>();
        SysConfig c = Player.Get<SysConfig>();
        // Opening the Filter function waits over frames until its panel is open.
        Run("click PanelState.OpenFunction Filter");
        Player.Until(() => ps.IsPanelOpened(PanelState.AnalysisEnum.Filter));
        // The analysis window is moved out before Performance is opened.
        ps.CG_Analysis.transform.parent.GetComponent<FriendsPanelManager>().WindowOut();
        ps.OpenFunction(PanelState.AnalysisEnum.Performance);
        Player.Until(() => ps.IsPanelOpened(PanelState.AnalysisEnum.Performance));
        // A left press on the grid shortcut opens configuration window 3.
        Run("press 0 PanelState.QuickButtonBehaviour FunctionQuickOpen/Quick_Grid");
        Player.Until(() => ps.IsPanelOpened(PanelState.FunctionPanels.Configuration) && ps.WM_Configuration.currentWindowIndex == 3);
        string before = c.CustomShotcutFunctions;
        // A plain click to add leaves the saved shortcuts unchanged.
        Run("click PanelState.AddToQuickList FunctionQuickOpen/Quick_Net");
        Assert.Equal(before, c.CustomShotcutFunctions);
        // A right press adds Net, saved as 4: "0/3/4/7".
        Run("press 1 PanelState.AddToQuickList FunctionQuickOpen/Quick_Net");
        Assert.Equal("0/3/4/7", c.CustomShotcutFunctions);
        // A right press on the Net shortcut removes it: "0/3/7".
        Run("press 1 PanelState.QuickButtonBehaviour FunctionQuickOpen/Quick_Net");
        Assert.Equal("0/3/7", c.CustomShotcutFunctions);
        // With 10 shortcuts active, adding reports a full bar. The count is then put back to 3.
        Assert.Contains("shortcut bar is full", Run("set PanelState.ActivedQuickButton 10", "press 1 PanelState.AddToQuickList FunctionQuickOpen/Quick_Net", "set PanelState.ActivedQuickButton 3"));
        // Net stays off the bar after the refused add.
        Assert.False(ps.FunctionQuickOpen.Find("Quick_Net").gameObject.activeSelf);
    }

    [Fact]
    public void LanguageSwitchesTheTextsAndIsSavedAndATextNeedsBothLanguages()
    {
        MultiLanguage ml = Player.Get<MultiLanguage>();
        GlobalRef r = Player.Get<GlobalRef>();
        try
        {
            // With no argument the switch goes to Chinese, saved as "0".
            Run("click MultiLanguage.SwitchLanguage");
            Assert.Equal((MultiLanguage.PresetLanguage.Chinese, "0"), (ml.CurrentLanguage, Player.Get<SysConfig>().Language));
            Assert.Equal(("极简UDP", "反射率模式", "退出"), (r.NetTypeSelector.label.text, r.RenderModeInfo.text, r.ModalWindowsGroups.GetChild(4).GetComponent<ModalWindowManager>().titleText));
            // With Chinese current and no English text, MatchText returns an empty string.
            Assert.Equal("", MultiLanguage.MatchText(new MultiLanguage.Languages { Chinese = "中", English = "" }));
            // Selector entry 1 brings the English texts back.
            Run("set MultiLanguage.LanguageSelector 1");
            Assert.Equal(("UDP LivoxSCI", "Reflectance Mode"), (r.NetTypeSelector.label.text, r.RenderModeInfo.text));
        }
        finally { Run("click MultiLanguage.SwitchLanguage 1"); }
    }

    [Fact]
    public void ScreenModeIsSavedAsTheSelectorIndexStartReads()
    {
        ResolutionControl rc = Player.Get<ResolutionControl>();
        SysConfig c = Player.Get<SysConfig>();
        try
        {
            // Selector 2 and exclusive full screen save mode "0" and resolution index "4", and dim
            // the resolution group to 0.5.
            Run("set ResolutionControl.ResolutionSelector 2", "set ResolutionControl.ScreenModeSelector 0");
            Assert.Equal(("0", "4", FullScreenMode.ExclusiveFullScreen, 0.5f), (c.ScreenMode, c.ResolutionIndex, Screen.fullScreenMode, rc.ResolutionCanvasGroup.alpha));
            // Windowed mode 2 gives a 1920-wide screen.
            Run("set ResolutionControl.ScreenModeSelector 2");
            Assert.Equal(("2", FullScreenMode.Windowed, 1920), (c.ScreenMode, Screen.fullScreenMode, Screen.width));
        }
        finally { Run("set ResolutionControl.ScreenModeSelector 2", "set ResolutionControl.ResolutionSelector 4"); }
    }

    [Fact]
    public void SubCanvasesScaleWithResolutionAndUserScaleAndSortBySibling()
    {
        List<CanvasScaler> scalers = Player.Get<SubCanvasController>().SubCanvasScaler;
        try
        {
            Run("set ResolutionControl.ResolutionSelector 2");
            // Selector 2 scales each sub-canvas by 1280 / 1920.
            Assert.Equal(1280f / 1920, scalers[0].scaleFactor, 4);
            Run("click SubCanvasController.UpdateSubCanvasScaler 1.5", "click SubCanvasController.ResetAllCanvasOrder");
            // User scale 1.5 multiplies that: 1.5 × 1280 / 1920 = 1.
            Assert.Equal(1.5f * 1280 / 1920, scalers[2].scaleFactor, 4);
            Transform sub = Player.Get<SubCanvasController>().HomepagePanelSubCanvas[2];
            // After the reset each sub-canvas sorts at its sibling index plus one.
            Assert.Equal(sub.GetSiblingIndex() + 1, sub.GetComponent<Canvas>().sortingOrder);
        }
        finally { Run("click SubCanvasController.UpdateSubCanvasScaler 1", "set ResolutionControl.ResolutionSelector 4"); }
    }

    [Fact]
    public void UiHandlersMenuShowsGridSizesFontsAndStepsPresets()
    {
        UIHandlers ui = Player.Get<UIHandlers>();
        // The starting preset, so stepping right should show and save start + 1.
        int start = Player.Get<MeshesManager>().pcTextureIdx[0];
        // Font-size entry 9 gives 18.
        Run("click UIHandlers.ShowMenu", "set UIHandlers.showGrid 1", "set UIHandlers.fontSizes 9", "click UIHandlers.ImagesRight");
        Assert.Equal((true, true, 18), (ui.gameObject.activeSelf, ui.grid.activeSelf, ui.fontSize));
        Assert.Same(ui.textures[start + 1], ui.image.texture);
        Assert.Equal(start + 1, PlayerPrefs.GetInt("ColorScheme_0"));
        // Left, grid off and size 3 undo the changes, and the close button hides the menu.
        Run("click UIHandlers.ImagesLeft", "set UIHandlers.showGrid 0", "set UIHandlers.fontSizes 3", "click UIHandlers.CloseButton");
        Assert.False(ui.gameObject.activeSelf);
    }

    [Fact]
    public void StarterTutorialReturnsToTheHomepage()
    {
        // The tutorial start is logged and returns from Settings to panel 0.
        Assert.Contains("InitializeStarterTutorial", Run("click PanelState.OpenTopPanel Settings", "click TutorialsMessages.InitializeStarterTutorial"));
        Assert.Equal(0, Player.Get<PanelState>().MenuManager.currentPanelIndex);
    }

    [Fact]
    public void FlyCameraMovesForwardFasterWithShiftAndClimbsWithQ()
    {
        Transform t = Player.Get<UserInput>().transform;
        // A first frame takes up the time since the last one, so the key frames below are short.
        Run("frames 1");
        Vector3 start = t.position;
        Quaternion rotation = t.rotation;
        // A fixed frame length makes each key frame move the camera the same time step.
        Player.Host.FrameSeconds = 1 / 60f;
        try
        {
            // Holding W for 20 frames moves forward along z.
            Run("key W 20");
            float slow = t.position.z - start.z;
            Run("drag 960 540 960 540 0 LeftShift W");
            // This subtracts the earlier move, so "fast" is only the shift-held step.
            float fast = t.position.z - start.z - slow;
            // Q must raise the camera's y.
            Run("key Q 20");
            Assert.True(slow > 0 && fast > slow && t.position.y > start.y, slow + " " + fast);
            // A right drag to the right turns it to the right, however short the frames.
            Player.Host.FrameSeconds = 0;
            // The yaw is read with zero-length frames, so the turn cannot come from time.
            float yaw = t.eulerAngles.y;
            Run("drag 960 540 1460 540 1");
            // The difference is wrapped into 0–360, so a turn across 0° still counts as a small
            // positive one.
            Assert.InRange((t.eulerAngles.y - yaw + 360f) % 360f, 0.001f, 90f);
        }
        finally { Player.Host.FrameSeconds = 0; t.position = start; t.rotation = rotation; Run("set ShowCase.index 0", "key Home"); }
    }

    [Fact]
    public void FenceSelectionCentresOnTheTaggedObjectsOnly()
    {
        Global g = Player.Get<Global>();
        // The private selection list is replaced with an empty one through reflection.
        typeof(Global).GetField("ElectronicFenceSelectedObjects", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(g, new List<GameObject>());
        GameObject Point(Vector3 at, string tag)
        {
            // Each point sits under a Fence object that sits under a Root, and carries the given
            // tag.
            var go = new GameObject("P") { tag = tag };
            var fence = new GameObject("Fence");
            fence.transform.SetParent(new GameObject("Root").transform);
            go.transform.SetParent(fence.transform);
            go.transform.position = at;
            return go;
        }
        // Only the second and third points carry the fence tag; the first is untagged.
        var selected = new List<GameObject> { Point(new Vector3(9, 9, 9), "Untagged"), Point(new Vector3(2, 0, 0), "ElectronicFenceSelectedObjects"), Point(new Vector3(4, 2, 0), "ElectronicFenceSelectedObjects") };
        g.OnChangeSelectObject(new RTEditor.ObjectSelectionChangedEventArgs(selected, new List<GameObject>()));
        // (3,1,0) is the mean of (2,0,0) and (4,2,0). The untagged (9,9,9) is left out.
        Assert.Equal(new Vector3(3, 1, 0), g.CameraFocusCenter);
        // Destroying each root removes the point and its fence with it.
        foreach (GameObject go in selected) UnityEngine.Object.DestroyImmediate(go.transform.root.gameObject);
    }
}
