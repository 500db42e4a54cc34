// Local data: files of each format played from the file list to the view, the player's controls,
// the file list (details, filters, delete, combine, drop, command line), Apollo channels and bag
// image topics, and the generic angle tables. Files are made by LocalFiles; frame f holds f + 1 points.
using System;
using System.IO;
using System.Linq;
using lordalio;
using Xunit;

public class LocalTests
{
    /// <summary>
    /// These are expression-bodied properties, so each access calls Player.Get again instead of
    /// keeping a reference; code that runs after MainTests.Restart therefore reads whatever
    /// Player.Get returns at that moment.
    /// </summary>
    static LocalDataPlayer Ldp => Player.Get<LocalDataPlayer>();
    static LocalDataController Ldc => Player.Get<LocalDataController>();
    /// <summary>
    /// This is the point count of the mesh the view shows now. Asserts compare it with
    /// LocalFiles.PointsOf(f), so a paused view on frame 3 should read 4.
    /// </summary>
    static int Points => Player.Get<PointCloud>().CurrentFramePMI.pointsNum;

    /// <summary>An empty list, the local source, speed 1, no playback and the monitor's frame counter kept (not its per-second chart); then the lines.</summary>
    static string Fresh(params string[] lines) => Player.Run(new[] { "click lordalio.LocalDataPlayer.Player_Pause", "click LocalDataController.FileList_DeleteAllFileStruct",
        "click Global.LocalData_CloseOnlineBeforeLocalPlay", "click LocalDataController.Player_ResetPlaySpeed", "click DataMonitor.DataMonitorTypeSwitch 0", "frames 2" }.Concat(lines).ToArray());

    /// <summary>Files opened from the list's open dialog and played (the first, or the set's modal window).</summary>
    static string Open(params string[] files)
    {
        // All paths go into one "choose" line, followed by the open click with true. The text
        // printed by Fresh is kept in the result, so callers can search it for messages.
        string printed = Fresh("choose " + string.Join(" ", files), "click LocalDataController.OpenFilesAsync true");
        // One file plays a second later; a set opens its modal window at once.
        return files.Length > 1 ? printed : printed + Player.Until(() => !Ldp.Pause);
    }

    /// <summary>
    /// With previous set to true the player steps one frame back, and with false one frame forward.
    /// The tests call it only while paused.
    /// </summary>
    static string Step(bool previous) => Player.Run("click lordalio.LocalDataPlayer.Player_StepFrame " + previous);

    /// <summary>Paused, the slider dragged to a frame: that frame alone is shown.</summary>
    static string Seek(int frame) => Player.Run("click lordalio.LocalDataPlayer.Player_Pause", "click lordalio.LocalDataPlayer.Player_BeginDrag",
        "set lordalio.LocalDataPlayer.Slider_DataPlayer " + frame, "click lordalio.LocalDataPlayer.Player_EndDrag");

    /// <summary>Plays from frame 1 until the last frame is shown: the frames the view was given (DataMonitor) and the last one's points.</summary>
    static (int shown, int points) PlayOnePass(int frames)
    {
        // Seeking first pauses the player on frame 1, so the pass starts from the first frame
        // wherever the player was.
        Seek(1);
        // The monitor's counter is zeroed just before play. After the loop it then holds only the
        // frames given to the view during this pass.
        Player.Run("set DataMonitor.Frequency_DynamicData 0", "click lordalio.LocalDataPlayer.Player_Play");
        // The loop runs one frame at a time until the progress tip reads "[ n / n ]" or five
        // seconds pass. On timeout it returns whatever was reached, so the assert fails rather
        // than hangs.
        for (DateTime end = DateTime.UtcNow.AddSeconds(5); DateTime.UtcNow < end && Ldc.Tip_PlayProgress.text != $"[ {frames} / {frames} ]";) Player.Run("frames 1");
        // Both values are read before pausing, so they describe the moment the last frame was
        // reached.
        var pass = (DataMonitor.Instance.Frequency_DynamicData, Points);
        Player.Run("click lordalio.LocalDataPlayer.Player_Pause");
        return pass;
    }

    /// <summary>
    /// This maps a theory's kind text to a file of that format written into dir with the given
    /// number of frames. It returns the file's path.
    /// </summary>
    static string Make(string kind, string dir, int frames)
    {
        // This local function returns a packet factory with the type and version bytes fixed. Id,
        // count and timestamp are left to LocalFiles.Packets, which supplies them for each packet.
        Func<ulong, int, double, byte[]> raw(byte type, byte version) => (id, n, ts) => LocalFiles.RawPacket(type, version, id, n, ts);
        switch (kind)
        {
            case "pcd ascii": return LocalFiles.Pcd(dir, "a.pcd", frames, false);
            // The extra argument 0 is the one thing that sets this case apart from plain "pcd
            // ascii". The file also gets its own name.
            case "pcd ascii from 0": return LocalFiles.Pcd(dir, "z.pcd", frames, false, 0);
            // Passing true here writes the binary form of the pcd instead of the ascii one.
            case "pcd binary": return LocalFiles.Pcd(dir, "b.pcd", frames, true);
            case "csv": return LocalFiles.Csv(dir, "a.csv", frames);
            case "bag": return LocalFiles.Bag(dir, "a.bag", frames);
            case "beltarix_pc": return LocalFiles.PacketFile(dir, "a.beltarix_pc", LocalFiles.Packets(frames, raw(1, 1)));
            case "beltarix_pc En": return LocalFiles.PacketFile(dir, "en.beltarix_pc", LocalFiles.Packets(frames, raw(5, 2)));
            // One more raw packet with its own type byte is put before the frame packets, so this
            // file does not open with a frame packet.
            case "beltarix_pc Co": return LocalFiles.PacketFile(dir, "co.beltarix_pc", LocalFiles.Packets(frames, raw(13, 2)).Prepend(LocalFiles.RawPacket(0x64, 2, 0, 60, 0)));
            case "beltarix_pc_xyz": return LocalFiles.PacketFile(dir, "a.beltarix_pc_xyz", LocalFiles.Packets(frames, LocalFiles.XyzPacket));
            // The two plain pcap cases pass 1 as the numeric argument and differ only in the vlan
            // flag and the packet type and version.
            case "pcap": return LocalFiles.Pcap(dir, "e.pcap", LocalFiles.Packets(frames, raw(1, 1)), 1, false);
            case "pcap vlan SDK": return LocalFiles.Pcap(dir, "ev.pcap", LocalFiles.Packets(frames, raw(5, 2)), 1, true);
            // The sll cases pass 113 in place of 1, and add a last argument of 96.
            case "pcap sll fragmented": return LocalFiles.Pcap(dir, "s.pcap", LocalFiles.Packets(frames, raw(1, 1)), 113, false, 96);
            case "pcap sll vlan fragmented SDK": return LocalFiles.Pcap(dir, "sv.pcap", LocalFiles.Packets(frames, raw(13, 2)), 113, true, 96);
            // Any other kind is a record, and the words after the first become its channels. For
            // example, "record ScanCloud" gives { "ScanCloud" }.
            default: return LocalFiles.Record(dir, "a.record", frames, kind.Split(' ').Skip(1).ToArray());
        }
    }

    /// <summary>
    /// The theory runs once for each kind below, and each run gets its own temporary folder.
    /// </summary>
    [Theory]
    [InlineData("pcd ascii")]
    [InlineData("pcd ascii from 0")]
    [InlineData("pcd binary")]
    [InlineData("csv")]
    [InlineData("bag")]
    [InlineData("beltarix_pc")]
    [InlineData("beltarix_pc En")]
    [InlineData("beltarix_pc Co")]
    [InlineData("beltarix_pc_xyz")]
    [InlineData("pcap")]
    [InlineData("pcap vlan SDK")]
    [InlineData("pcap sll fragmented")]
    [InlineData("pcap sll vlan fragmented SDK")]
    [InlineData("record ScanCloud")]
    [InlineData("record PointCloud")]
    public void EachFormatPlaysEveryFrameToTheViewAndSteps(string kind)
    {
        // With four frames the counts run from 2 points in frame 1 to 5 points in frame 4.
        const int frames = 4;
        // A single file is played by Open, which returns only once the player is no longer paused.
        string output = Open(Make(kind, Player.TempDir("format"), frames));
        Assert.Equal(frames, Ldp.MaxFrameCount);
        // The frame count must agree in the player and in the first list entry's frame text.
        Assert.Equal(frames.ToString(), Ldc.PointCloudFileList[0].PointCloudFrameCountText.text);
        // A full pass must give the view all four frames and end showing frame 4's 5 points.
        Assert.Equal((frames, LocalFiles.PointsOf(frames)), PlayOnePass(frames));

        // Seek pauses the player, so the stepping below starts from frame 1 showing 2 points.
        output += Seek(1);
        var shown = new[] { Points }.ToList();
        // The loop steps forward three times, for f = 2, 3 and 4, adding 3, 4 and 5 points.
        for (int f = 2; f <= frames; f++) { output += Step(false); shown.Add(Points); }
        // Stepping back from frame 4 shows frame 3 again, which holds 4 points.
        output += Step(true);
        shown.Add(Points);
        Assert.Equal(new[] { 2, 3, 4, 5, 4 }, shown);
        // Stepping leaves the player paused; it does not resume playback.
        Assert.True(Ldp.Pause);
        // After the step back the progress tip shows frame 3 of 4.
        Assert.Equal($"[ {frames - 1} / {frames} ]", Ldc.Tip_PlayProgress.text);
        // The output gathered from Open, Seek and every Step must not report missing data.
        Assert.DoesNotContain("missing data", output);
        // The packet decoders keep a point's 2-bit type whole.
        if (kind == "beltarix_pc" || kind == "pcap")
            Assert.Equal(3, Ldp.beltarix_cpoints[0].type);
    }

    [Fact]
    public void PausePlayStepSeekSpeedAndLoop()
    {
        string dir = Player.TempDir("controls");
        // This is a four-frame binary pcd, and Open returns once it is playing.
        Open(LocalFiles.Pcd(dir, "b.pcd", 4, true));
        // The first toggle pauses, because Open left the file playing.
        Player.Run("click lordalio.LocalDataPlayer.Player_PlayPause");
        Assert.True(Ldp.Pause);
        // The second toggle resumes. "wait 1" lets about a second of playback run before the
        // checks.
        Player.Run("click lordalio.LocalDataPlayer.Player_PlayPause", "wait 1");
        Assert.False(Ldp.Pause);
        // Playing on past the last frame starts the file again.
        Assert.True(DataMonitor.Instance.Frequency_DynamicData > 4);

        // Seeking to frame 3 while paused must show its 4 points.
        Seek(3);
        Assert.Equal(4, Points);
        // The slider dragged while playing: playback goes on from there.
        Player.Run("click lordalio.LocalDataPlayer.Player_Play", "click lordalio.LocalDataPlayer.Player_BeginDrag", "set lordalio.LocalDataPlayer.Slider_DataPlayer 2", "wait 0.3");
        // While the drag is still held, the player's frame id already follows the slider to 2.
        Assert.Equal(2, Ldp.realFrameid);
        // After release, two frames run and the player pauses. The expected count is frame 2's 3
        // points.
        Player.Run("click lordalio.LocalDataPlayer.Player_EndDrag", "frames 2", "click lordalio.LocalDataPlayer.Player_Pause");
        Assert.Equal(3, Points);

        // Five increases from 1.00X reach 4.00X.
        Player.Run(Enumerable.Repeat("click LocalDataController.Player_IncreasePlaySpeed", 5).ToArray());
        Assert.Equal("4.00X", Ldc.Tip_PlaySpeed.text);
        // Two decreases from 4.00X must give 1.75X.
        Player.Run("click LocalDataController.Player_DecreasePlaySpeed", "click LocalDataController.Player_DecreasePlaySpeed");
        Assert.Equal("1.75X", Ldc.Tip_PlaySpeed.text);
        Player.Run("click LocalDataController.Player_ResetPlaySpeed");
        // The reset brings the speed value back to 1, which later tests rely on.
        Assert.Equal(1, Ldc.PlaySpeed);

        // A frame id that the file skips: the seek ends, at the first frame.
        var packets = LocalFiles.Packets(10, (id, n, ts) => LocalFiles.RawPacket(1, 1, id, n, ts));
        // This removes the third and fourth of the ten packets, so the file skips a frame id.
        packets.RemoveRange(2, 2);
        Open(LocalFiles.PacketFile(dir, "gap.beltarix_pc", packets));
        // Seek runs on a worker task with a ten-second limit, so a seek that never ends fails the
        // test instead of blocking it.
        Assert.True(System.Threading.Tasks.Task.Run(() => Seek(2)).Wait(10000), "the seek does not end");
        // The seek ends on the first frame, which holds PointsOf(1) points.
        Assert.Equal(LocalFiles.PointsOf(1), Points);
    }

    [Fact]
    public void InRoiModeTheRoiPointsAreShownApartWithTheirOwnReflectanceAndIntensity()
    {
        string file = Path.Combine(Player.TempDir("roi"), "roi.pcd");
        // The ascii pcd has a roi flag per row. Rows 2 and 4 carry 1, their reflectances are 20
        // and 40, and their intensities are 2 and 4.
        File.WriteAllText(file, "# .PCD v0.7\nVERSION 0.7\nFIELDS x y z reflectance intensity roi\nSIZE 4 4 4 2 2 1\nTYPE F F F U U U\nCOUNT 1 1 1 1 1 1\n" +
            "WIDTH 4\nHEIGHT 1\nVIEWPOINT 0 0 0 1 0 0 0\nPOINTS 4\nDATA ascii\n1 0 5 10 1 0\n2 0 5 20 2 1\n3 0 5 30 3 0\n4 0 5 40 4 1\n");
        // ROI mode is set before the file opens, and the finally block clears it so later tests
        // play without it.
        Player.Run("set lordalio.LocalDataPlayer.falcon_roi_mode true");
        try
        {
            Open(file);
            // The ROI points (the 2nd and 4th) come as the second mesh of the frame.
            PointsMeshInstance View() => Player.Get<PointCloud>().CurrentFramePMI;
            // The wait ends on the mesh whose two points start at x = 2, which is the second row's
            // x. That picks out the ROI mesh rather than the mesh of all four points.
            Player.Until(() => View().pointsNum == 2 && View().points[0].x == 2);
            Player.Run("click lordalio.LocalDataPlayer.Player_Pause");
            // The reflectances must be those of rows 2 and 4, not the first two rows of the file.
            Assert.Equal(new[] { 20, 40 }, View().reflectances.Take(2));
            Assert.Equal(new[] { 2, 4 }, View().intensities.Take(2));
        }
        finally
        {
            // This runs even when an assert fails, so ROI mode never leaks into other tests.
            Player.Run("set lordalio.LocalDataPlayer.falcon_roi_mode false");
        }
    }

    [Fact]
    public void AfterAStartAPacketFilePlaysEveryFrameAtTheSpeedItsLabelShows()
    {
        // The file is made before the restart, so its path stays valid across the reload.
        string file = Make("beltarix_pc", Player.TempDir("start"), 4);
        // The restart builds the scene anew. Speed and list state then come from start-up, not
        // from earlier tests.
        MainTests.Restart();
        // This skips Fresh's speed reset, so the speed checked below is the one start-up sets.
        Player.Run("click LocalDataController.FileList_DeleteAllFileStruct", "click Global.LocalData_CloseOnlineBeforeLocalPlay", "choose " + file, "click LocalDataController.OpenFilesAsync true");
        Player.Until(() => !Ldp.Pause);
        // The label must read 1.00X right after a start.
        Assert.Equal("1.00X", Ldc.Tip_PlaySpeed.text);
        // At that speed every one of the four frames must reach the view.
        Assert.Equal((4, LocalFiles.PointsOf(4)), PlayOnePass(4));
    }

    [Fact]
    public void FromSpeedTwoOnlyEveryNthFrameIsShown()
    {
        // 70-byte packet headers: the packets of a skipped frame are passed over whole.
        string dir = Player.TempDir("speed");
        // Version byte 2 is used here, unlike the version-1 packets in the format theory.
        Open(LocalFiles.PacketFile(dir, "v2.beltarix_pc", LocalFiles.Packets(8, (id, n, ts) => LocalFiles.RawPacket(1, 2, id, n, ts))));
        Seek(1);
        // Five increases give 4.00X, as in the controls test. The counter is then zeroed and
        // playback started in the same call.
        string output = Player.Run(Enumerable.Repeat("click LocalDataController.Player_IncreasePlaySpeed", 5).Append("set DataMonitor.Frequency_DynamicData 0").Append("click lordalio.LocalDataPlayer.Player_Play").ToArray());
        // Frames run until frame 8's points are shown, or five seconds pass.
        for (DateTime end = DateTime.UtcNow.AddSeconds(5); DateTime.UtcNow < end && Points != LocalFiles.PointsOf(8);) output += Player.Run("frames 1");
        // The speed is reset before the asserts, so it is back to 1 whether they pass or fail.
        Player.Run("click lordalio.LocalDataPlayer.Player_Pause", "click LocalDataController.Player_ResetPlaySpeed");
        Assert.Equal(LocalFiles.PointsOf(8), Points);
        // Over eight frames at that speed the view is given only 2 frames, and the last of them is
        // frame 8.
        Assert.Equal(2, DataMonitor.Instance.Frequency_DynamicData);
        // Skipping over whole frames must not print the packet error text.
        Assert.DoesNotContain("Wrong BeltarixDatePacke", output);
    }

    [Fact]
    public void FileListDetailsSelectQuickPlayFiltersMarkersDeleteAndTheDetailsFile()
    {
        // The folder name holds '#' and '=', and the details file must keep these in paths across
        // a restart.
        string dir = Player.TempDir("list#=");
        string pcd = LocalFiles.Pcd(dir, "one.pcd", 3, false), bag = LocalFiles.Bag(dir, "two.bag", 2);
        string pc = LocalFiles.PacketFile(dir, "three.beltarix_pc", LocalFiles.Packets(2, LocalFiles.XyzPacket));
        Fresh();
        // With false, each file joins the list without playing. The entry order is pcd 0, bag 1,
        // pc 2.
        foreach (string f in new[] { pcd, bag, pc }) Player.Run("choose " + f, "click LocalDataController.OpenFilesAsync false", "frames 2");
        // This shows the details of entry 1, the bag.
        Player.Run("click LocalDataController.FileList_UpdateWindowInfo PointCloudFileList.1.PointCloudFileButtonObject");
        // The name is shown without its extension, and the bag's two topics are joined with ';'.
        Assert.Equal(new[] { "two", "bag", "2", "/points;/points_b" }, new[] { Ldc.WindowDetails_Name.text, Ldc.WindowDetails_Format.text, Ldc.WindowDetails_Frames.text, Ldc.WindowDetails_Topics.text });
        // Packet times are microseconds: the list shows their date.
        Player.Run("click LocalDataController.FileList_UpdateWindowInfo PointCloudFileList.2.PointCloudFileButtonObject");
        // The expected text counts milliseconds from 1970 in local time and uses the same pattern
        // as the details window.
        Assert.Equal(TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddMilliseconds(1.7e12 + 10).ToString("yyyy/MM/dd HH:mm:ss"), Ldc.WindowDetails_Date.text);
        // After entry 2's details were shown, the play button must play three.beltarix_pc.
        Player.Run("click LocalDataController.Player_ClickPlayButton");
        Player.Until(() => !Ldp.Pause);
        Assert.Equal("three.beltarix_pc", Ldc.Tip_FileName_Player.text);
        // Quick play on entry 0 switches playback to the pcd.
        Player.Run("click LocalDataController.FileList_QuickPlayThisFile PointCloudFileList.0.PointCloudFileButtonObject");
        Player.Until(() => Ldc.Tip_FileName_Player.text == "one.pcd");
        Player.Run("click lordalio.LocalDataPlayer.Player_Pause");

        // An entry counts as shown when its button object is active.
        bool[] Shown() => Ldc.PointCloudFileList.Select(e => e.PointCloudFileButtonObject.activeSelf).ToArray();
        // Entry 2 gets a marker, and the search "tw" leaves only "two" shown.
        Player.Run("set LocalDataController.PointCloudFileList.2.PointCloudFileMarker 1", "set FileNameSearch tw");
        // Filters take effect over later frames, so each check waits with Until.
        Player.Until(() => Shown().SequenceEqual(new[] { false, true, false }));
        // Clearing the search and keeping only favourites leaves only the marked entry 2.
        Player.Run("set FileNameSearch", "set FilterOnlyFavorite 1");
        Player.Until(() => Shown().SequenceEqual(new[] { false, false, true }));
        // With both the pcd and bag filters on, entries 0 and 1 are shown and the packet file is
        // hidden.
        Player.Run("set FilterOnlyFavorite 0", "set FilterPCD 1", "set FilterBAG 1");
        Player.Until(() => Shown().SequenceEqual(new[] { true, true, false }));
        Player.Run("set FilterPCD 0", "set FilterBAG 0");
        Player.Until(() => Shown().All(s => s));

        // Read back at a start: paths with '#' and '=' and a note's line break are kept.
        Ldc.PointCloudFileList[1].PointCloudFileNote.text = "two\nlines";
        // The list and the note with its line break are written to the details file before the
        // restart reads it back.
        Player.Run("click LocalDataController.FileList_RecordDetailInfoToLocal");
        MainTests.Restart();
        // After the restart the list holds the same three full paths in the same order.
        Assert.Equal(new[] { pcd, bag, pc }, Ldc.PointCloudFileList.Select(e => e.PointCloudFileFullPath));
        Assert.Equal("two\nlines", Ldc.PointCloudFileList[1].PointCloudFileNote.text);

        // Deleting entry 0 rewrites the details file with the two remaining entries.
        Player.Run("click LocalDataController.FileList_DeleteThisFileStruct PointCloudFileList.0.PointCloudFileButtonObject");
        string details = File.ReadAllText(Path.Combine(UnityEngine.Application.streamingAssetsPath, "LocalFileDetails.txt"));
        Assert.Contains("TotalFileDetails=2", details);
        Assert.Contains("PointCloudFileFullPath=" + bag, details);
        // The marker set on the former entry 2 is saved as "Yes".
        Assert.Contains("PointCloudFileMarker=Yes", details);
        Assert.DoesNotContain(pcd, details);
        // Deleting all entries empties the list and writes "NothingRecorded" to the details file.
        Player.Run("click LocalDataController.FileList_DeleteAllFileStruct");
        Assert.Empty(Ldc.PointCloudFileList);
        Assert.Contains("NothingRecorded", File.ReadAllText(Path.Combine(UnityEngine.Application.streamingAssetsPath, "LocalFileDetails.txt")));
    }

    [Fact]
    public void CombinedPcdFilesPlayOneFileAFrameAndCombinedRecordsPlayInARow()
    {
        string dir = Player.TempDir("combine");
        // Three one-file pcds are made, with f2 in binary. Played in order they show 2, 3 and 4
        // points.
        string[] pcds = Enumerable.Range(1, 3).Select(i => LocalFiles.Pcd(dir, $"f{i}.pcd", 0, i == 2, i)).ToArray();
        // With three files Open returns at once, while the set's modal window is open and nothing
        // has played yet.
        Open(pcds);
        Assert.True(Ldc.DragDropMW_Multiple.isOn);
        Assert.True(Ldc.CombineSaveButton.activeSelf);
        // The combined entry's path is the first file's full path, then each other file's name,
        // each followed by ';'.
        Player.Run("click LocalDataController.DragDrop_SaveCombine");
        Assert.Equal(pcds[0] + ";f2.pcd;f3.pcd;", Ldc.PointCloudFileList[0].PointCloudFileFullPath);
        Player.Run("click LocalDataController.FileList_QuickPlayThisFile PointCloudFileList.0.PointCloudFileButtonObject");
        Player.Until(() => !Ldp.Pause);
        Seek(1);
        var shown = new[] { Points }.ToList();
        // Each step forward moves to the next file, because each file is one frame.
        Step(false); shown.Add(Points);
        Step(false); shown.Add(Points);
        Assert.Equal(new[] { 2, 3, 4 }, shown);
        // The file-name tip follows the file that is playing, which ends on f3.pcd.
        Assert.Equal("f3.pcd", Ldc.Tip_FileName_Player.text);

        // Records of 2 and 3 frames are made, and combining them should list 5 frames.
        string a = LocalFiles.Record(dir, "a.record", 2, "PointCloud"), b = LocalFiles.Record(dir, "b.record", 3, "PointCloud");
        Open(a, b);
        Player.Run("click LocalDataController.DragDrop_SaveCombine");
        Assert.Equal("5", Ldc.PointCloudFileList[0].PointCloudFrameCountText.text);
        Player.Run("click LocalDataController.FileList_QuickPlayThisFile PointCloudFileList.0.PointCloudFileButtonObject");
        Player.Until(() => !Ldp.Pause);
        // Frames run until the second record is the one playing, or five seconds pass.
        for (DateTime end = DateTime.UtcNow.AddSeconds(5); DateTime.UtcNow < end && Ldc.Tip_FileName_Player.text != "b.record";) Player.Run("frames 1");
        Player.Run("click lordalio.LocalDataPlayer.Player_Pause");
        // While b.record plays, the frame count is its own 3, not the combined 5.
        Assert.Equal(3, Ldp.MaxFrameCount);
    }

    [Fact]
    public void MixedPcdAndRecordSelectionsAreNotCombined()
    {
        string dir = Player.TempDir("mixed");
        string pcd = LocalFiles.Pcd(dir, "m.pcd", 2, false), rec = LocalFiles.Record(dir, "m.record", 2, "PointCloud");
        // A pcd and a record chosen together are opened with false and must stay two entries.
        Fresh("choose " + pcd + " " + rec, "click LocalDataController.OpenFilesAsync false", "frames 2");
        Assert.Equal(2, Ldc.PointCloudFileList.Count);
        // Dropping them in either order must hide the combine button.
        Player.Run("drop " + rec + " " + pcd);
        Assert.False(Ldc.CombineSaveButton.activeSelf);
        Player.Run("drop " + pcd + " " + rec);
        Assert.False(Ldc.CombineSaveButton.activeSelf);
    }

    [Fact]
    public void DroppedFilesPlayOrJoinTheListAndTheCommandLineFilePlays()
    {
        string dir = Player.TempDir("drop");
        string bag = LocalFiles.Bag(dir, "d.bag", 2), csv = LocalFiles.Csv(dir, "d.csv", 3);
        // A single dropped file selects the single-file mode of the drop window.
        Fresh("drop " + bag);
        Assert.True(Ldc.DragDropMW_Single.isOn);
        // Playing from the drop window plays the bag without adding it to the list.
        Player.Run("click LocalDataController.DragDrop_PlayData");
        Player.Until(() => !Ldp.Pause);
        Player.Run("click lordalio.LocalDataPlayer.Player_Pause");
        Assert.Equal("d.bag", Ldc.Tip_FileName_Player.text);
        Assert.Empty(Ldc.PointCloudFileList);
        // Saving the two as standalone adds two entries, both named "d" once their extensions are
        // dropped.
        Player.Run("drop " + bag + " " + csv, "click LocalDataController.DragDrop_SaveStandalone");
        Assert.Equal(new[] { "d", "d" }, Ldc.PointCloudFileList.Select(e => e.PointCloudFileName.text));

        // A path passed as a command-line argument plays at once, here the three-frame csv.
        Player.Run("click LocalDataController.PlayData_ByCommondLine " + csv);
        Player.Until(() => !Ldp.Pause);
        Player.Run("click lordalio.LocalDataPlayer.Player_Pause");
        Assert.Equal("d.csv", Ldc.Tip_FileName_Player.text);
        Assert.Equal(3, Ldp.MaxFrameCount);
    }

    [Fact]
    public void AFileTakingAFreedSlotIsTheOnePlayed()
    {
        string dir = Player.TempDir("slot");
        Fresh();
        // Two csv entries are added without playing, one frame apart.
        foreach (string n in new[] { "s1", "s2" }) Player.Run("choose " + LocalFiles.Csv(dir, n + ".csv", 2), "click LocalDataController.OpenFilesAsync false", "frames 1");
        // Unity destroys the object only after the current frame, so "frames 1" below runs before
        // s3 is chosen.
        UnityEngine.Object.Destroy(Ldc.PointCloudFileList[0].PointCloudFileButtonObject);
        Player.Run("frames 1", "choose " + LocalFiles.Csv(dir, "s3.csv", 2), "click LocalDataController.OpenFilesAsync true");
        Player.Until(() => !Ldp.Pause);
        Player.Run("click lordalio.LocalDataPlayer.Player_Pause");
        // The file now played must be s3, the file that took the freed slot, and not s1 or s2.
        Assert.Equal("s3.csv", Ldc.Tip_FileName_Player.text);
    }

    [Fact]
    public void ApolloChannelsAndBoxesAndBagTopics()
    {
        string dir = Player.TempDir("channels");
        // This record has two point-cloud channels.
        Open(LocalFiles.Record(dir, "c.record", 3, "ScanCloud", "PointCloud2"));
        // Each channel name gets the "/apollo/lidar/" prefix, in the order they were made.
        Assert.Equal(new[] { "/apollo/lidar/ScanCloud", "/apollo/lidar/PointCloud2" }, Ldp.msgChannelNameList);
        Assert.Equal(2, Ldc.PCDropDown.dropdownItems.Count);
        // Choosing the second dropdown item selects the PointCloud2 channel.
        Player.Run("set LocalDataController.PCDropDown 1", "frames 3");
        Assert.Equal("/apollo/lidar/PointCloud2", Ldp.selectChannelName_PointCloud);
        // Seeking on that channel to frame 3 shows its 4 points.
        Seek(3);
        Assert.Equal(LocalFiles.PointsOf(3), Points);
        // The box topic list is indexed by -1 - (int)MeshType.BBOX, as the code does.
        Assert.Equal(3, BoundingBoxesManager.Instance.topics[-1 - (int)MeshType.BBOX].Count);
        Player.Run("set LocalDataController.BBDropDown 0");
        Assert.Equal("/apollo/perception/Boxes", Ldp.selectChannelName_Box);

        // A bag with an image topic shows the video button, and the image texture is 2 wide.
        Open(LocalFiles.Bag(dir, "t.bag", 3));
        Player.Run("click lordalio.LocalDataPlayer.Player_Pause");
        Assert.True(Ldc.VideoImageBtn.activeSelf);
        Assert.Equal(2, Ldc.VideoImage.texture.width);
        try
        {
            // The selector is switched to the bag's second topic and the change applied. The
            // finally block puts it back to 0.
            Player.Run("set LocalDataConverterUIController.bagTopicSelector 1", "click LocalDataConverterUIController.ChangeBagTopic", "frames 3", "click lordalio.LocalDataPlayer.Player_Pause");
            // That topic holds a single frame of 7 points.
            Assert.Equal(1, Ldp.MaxFrameCount);
            Assert.Equal(7, Points);
        }
        finally { Player.Run("set LocalDataConverterUIController.bagTopicSelector 0"); }

        // Without an extension a record is known by its content, and any other file is refused.
        Open(LocalFiles.Record(dir, "bare", 2, "PointCloud"));
        // A record without an extension is recognised and plays under its bare name.
        Assert.Equal("bare", Ldc.Tip_FileName_Player.text);
        string plain = Path.Combine(dir, "plain");
        File.WriteAllText(plain, "1 2 3");
        // A text file without an extension makes the open print "Unsupported file!".
        Assert.Contains("Unsupported file!", Fresh("choose " + plain, "click LocalDataController.OpenFilesAsync true", "frames 2"));
    }

    [Fact]
    public void GenericAngleTablesAreReadWhenPresent()
    {
        string dir = Player.TempDir("tables");
        // The current table paths are kept so the finally block can put them back.
        string rw = Ldp.GenericHVTablesPath_RW, rel = Ldp.GenericHVTablesPath_REL;
        // Each table file holds the base64 form of a few bytes.
        File.WriteAllText(Path.Combine(dir, "rw.txt"), Convert.ToBase64String(new byte[] { 1, 2, 3 }));
        File.WriteAllText(Path.Combine(dir, "rel.txt"), Convert.ToBase64String(new byte[] { 4, 5 }));
        try
        {
            // Both paths are pointed at the new files, and then the load runs.
            Player.Run("set lordalio.LocalDataPlayer.GenericHVTablesPath_RW " + Path.Combine(dir, "rw.txt"), "set lordalio.LocalDataPlayer.GenericHVTablesPath_REL " + Path.Combine(dir, "rel.txt"),
                "click lordalio.LocalDataPlayer.LoadGenericHVTables");
            // The load can finish frames later, so the wait ends once the REL table holds its two
            // bytes.
            Player.Until(() => Ldp.GenericHVTable_REL_Byte != null && Ldp.GenericHVTable_REL_Byte.Length == 2);
            // Both tables must equal the bytes that were encoded.
            Assert.Equal(new byte[] { 1, 2, 3 }, Ldp.GenericHVTable_RW_Byte);
            Assert.Equal(new byte[] { 4, 5 }, Ldp.GenericHVTable_REL_Byte);
        }
        finally
        {
            // The paths are restored on the object directly, not through a "set" line.
            Ldp.GenericHVTablesPath_RW = rw;
            Ldp.GenericHVTablesPath_REL = rel;
        }
    }

    [Fact]
    public void AsciiPcdRowsKeepTimestampsAndWideScanIndexes()
    {
        // The parser is built from the FIELDS and TYPE header lines alone, without a file.
        var parse = new Draverix.PCDParse(' ', "FIELDS x timestamp scanline scan_idx", "TYPE F F U U");
        // One ascii row is parsed, with its values in the FIELDS order.
        Draverix.beltarix_point_pcd p = parse.ParseASCIIPCD("1.5 1700000000.25 300 1000");
        // The timestamp keeps its fractional part.
        Assert.Equal(1700000000.25, p.ts_us_start);
        // Scan values above 255, such as 300 and 1000, come through unchanged.
        Assert.Equal(300, p.scan_id);
        Assert.Equal(1000, p.scan_idx);
    }
}
