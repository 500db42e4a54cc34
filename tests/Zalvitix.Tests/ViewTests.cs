// The 3D view: frames fed as ws_script feeds them (PointCloud.LoadMeshFromWSWithTopic),
// then the view's jobs driven with the player's lines and read back from the meshes, materials,
// textures, texts and files.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Draverix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ViewTests
{
    /// <summary>The scene is built and settled before a test reads any of its singletons.</summary>
    public ViewTests() => _ = Player.Host;

    // Source points (x, y, z): the mesh holds (x, -y, z), turned 90 degrees about z into the world,
    // so the camera MouseRViz resets to (at z = -10, looking along +z) sees (y, x, z).
    static readonly Vector3[] Pts = { new Vector3(0, 1, 0), new Vector3(0, -1, 0), new Vector3(2, 0, 0) };
    // Four ints a point: channel, scanline, index, region.
    static readonly int[] Extra = { 1, 10, 100, 0, 2, 11, 101, 1, 3, 12, 102, 2 };

    static PointsMeshInstance Feed(int topic, Vector3[] pts, int[] refl, int[] extra = null, PointAttributes pa = null) => Player.Feed(pts, topic, refl, extra, pa);

    /// <summary>The test frame on topic 1, fed twice so that no older frame of the topic stays shown.</summary>
    static PointsMeshInstance Feed()
    {
        var pa = new PointAttributes(3) { upperLimit = 0 };
        pa.intAttributeDic["intensity"] = new[] { 5, 6, 7 };
        Feed(1, Pts, new[] { 64, 128, 300 }, Extra, pa);
        return Feed(1, Pts, new[] { 64, 128, 300 }, Extra, pa);
    }

    static Mesh MeshOf(PointsMeshInstance pmi) => pmi.gameObject.GetComponent<MeshFilter>().sharedMesh;

    /// <summary>Lets the start-up settle: the saved resolution is applied and the view cleared a moment after start.</summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);

    static string Show(string path) { string o = Player.Run("show " + path); Assert.True(o.Contains(" = "), o); return o.Split(" = ", 2)[1].Trim(); }

    /// <summary>Runs lines with a render mode and colour mode set as the UI sets them, then sets them back.</summary>
    static void InModes(int render, int color, Action run)
    {
        int r = Global.Instance.RenderMode, c = Global.Instance.ColorMode;
        Global.Instance.RenderMode = render;
        Global.Instance.ColorMode = color;
        try { run(); }
        finally { Global.Instance.RenderMode = r; Global.Instance.ColorMode = c; }
    }

    [Fact]
    public void FrameIngestFillsAPooledMeshColoursItAndUpdatesThePanels()
    {
        PointCloud.Instance.IntensityUpperLimit = 256;
        var pa = new PointAttributes(3) { upperLimit = 0, timestamp = 1.7e15 };
        PointsMeshInstance pmi = null;
        InModes(0, 0, () => pmi = Feed(1, Pts, new[] { 64, 128, 300 }, Extra, pa));
        Mesh mesh = MeshOf(pmi);
        Near(new Vector3(0, -1, 0), mesh.vertices[0]);
        Assert.Equal(0.5f, mesh.uv[1].y);          // reflectance 128 of 256
        Assert.Equal(44 / 256f, mesh.uv[2].y);     // 300 wraps at the limit
        Assert.Equal(3, pmi.pointsNum);
        Assert.Equal("3", Show("DetailsPanel.PointCountText"));
        Assert.Equal("7", Show("DetailsPanel.FrameIndexText"));
        Assert.Equal(DateTimeOffset.FromUnixTimeMilliseconds(1700000000000).LocalDateTime.ToString("yyyy/MM/dd HH:mm:ss.fff"), Show("DetailsPanel.TimestampText"));
        // One frame kept (DynamicFramesCount 1): the next frame of the topic reuses the instance.
        Assert.Same(pmi, Feed());
    }

    [Fact]
    public void FramesWithoutExtraOrAttributesAreColouredInEveryMode()
    {
        // ws_script's PS31 frames: no extra, no attributes; the fourth float is the reflectance.
        var bytes = new byte[32];
        BitConverter.GetBytes(1f).CopyTo(bytes, 0);
        BitConverter.GetBytes(5f).CopyTo(bytes, 12);
        BitConverter.GetBytes(2f).CopyTo(bytes, 16);
        BitConverter.GetBytes(3f).CopyTo(bytes, 28);
        DebugMode.Instance.UseUniversalValue = true;
        Global.Instance.ActiveNROIScale = true;
        try
        {
            foreach (int render in new[] { 3, 4, 5, 6 })
                InModes(render, 0, () => PointCloud.Instance.LoadMeshFromWSWithTopic(bytes, 32, null, 0, 0, 0, 0, null, null));
            PointsMeshInstance pmi = PointCloud.Instance.CurrentFramePMI;
            Assert.Equal(Color.black, pmi.colors[0]);
            Assert.Equal(new[] { 5, 3 }, pmi.PA.intAttributeDic["intensity"]);
            // Distance mode with type colours takes the type from the reflectance.
            InModes(2, 3, () => PointCloud.Instance.LoadMeshFromWSWithTopic(bytes, 32, null, 0, 0, 0, 0, null, null));
            Assert.Equal(ColorManager.Instance.TypeColorImages[3].color, pmi.colors[1]);
        }
        finally { DebugMode.Instance.UseUniversalValue = false; Global.Instance.ActiveNROIScale = false; }
    }

    [Fact]
    public void CategoryTogglesSwitchTheirColoursOffAndOn()
    {
        Player.Run("click PointCloud.ROIDebug ROI1Icon");
        PointsMeshInstance pmi = null;
        InModes(6, 0, () => pmi = Feed());
        Assert.Equal(new[] { Color.green, Color.black, Color.yellow }, pmi.colors.Take(3));
        Player.Run("click PointCloud.ROIDebug ROI1Icon", "click PointCloud.ChannelDebug Channel2Icon");
        InModes(3, 0, () => pmi = Feed());
        Assert.Equal(new[] { PointCloud.Instance.ChannelColor_X[1], Color.black, PointCloud.Instance.ChannelColor_X[3] }, pmi.colors.Take(3));
        Assert.True(PointCloud.Instance.ROI1);
        Player.Run("click PointCloud.ChannelDebug Channel2Icon", "click PointCloud.AxisDebug AxisYIcon");
        InModes(10, 0, () => pmi = Feed());
        Assert.Equal(Global.Instance.UniversalColorSpace.Evaluate(102f / 200f), pmi.colors[2]);
        Player.Run("click PointCloud.AxisDebug AxisXIcon");
        Assert.Equal("False", Show("PointCloud.ChannelGroupB.activeSelf"));
        Player.Run("click PointCloud.ChangeChannelGroup");
        Assert.Equal("True", Show("PointCloud.ChannelGroupB.activeSelf"));
        Player.Run("click PointCloud.ChangeChannelGroup", "click PointCloud.ChangeChannelGroup");
        Assert.Equal("True", Show("PointCloud.ChannelGroupA.activeSelf"));
    }

    [Fact]
    public void KeysAndSlidersChangeDecayPointSizeAndScales()
    {
        Player.Run("key Equals");
        try
        {
            Assert.Equal(2, PointCloud.Instance.DynamicFramesCount);
            Assert.NotSame(Feed(1, Pts, null), Feed(1, Pts, null));
        }
        finally { Player.Run("key Minus"); }
        Assert.Equal(1, PointCloud.Instance.DynamicFramesCount);

        float size = MeshesManager.Instance.pcSize[1];
        Player.Run("key Period");
        Assert.Equal(size + 1, MeshesManager.Instance.pointsMaterial[1].GetFloat("_PointSize"));
        Assert.Equal(size + 1, PlayerPrefs.GetFloat("PCSize_1"));
        MeshesManager.Instance.SetPCSize(1, size);

        // Region scaling on: the shader gets the scale and each point its region (extra slot 3).
        Player.Run("set NROIScaleSlider 2", "set DistanceScaleSlider 3");
        try
        {
            Assert.Equal((2f, 2f), (MeshesManager.Instance.pointsMaterial[0].GetFloat("_NROIScale"), MeshesManager.Instance.pointsMaterial[1].GetFloat("_DistanceScale")));
            Assert.Equal(new[] { 0f, 1f, 2f }, Feed().uv3s.Take(3).Select(v => v.x));
        }
        finally { Player.Run("set NROIScaleSlider 1", "set DistanceScaleSlider 1"); }
        Assert.False(Global.Instance.ActiveNROIScale);
    }

    [Fact]
    public void BoxSelectListsTheDraggedPointsAndSavesThemAsCsv()
    {
        // First on the empty view of a new start: a count that finds no mesh still lets the next one run.
        MainTests.Restart();
        Player.Run("key Home");
        Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(1, 0, 0));
        string drag = FormattableString.Invariant($"drag {p.x - 20} {p.y - 20} {p.x + 20} {p.y + 20} 0 Z");
        Player.Run(drag);
        Feed();
        Player.Run(drag);
        Player.Until(() => MouseRViz.Instance.FindPoints == null);
        Assert.Contains("0.00  ", Show("GlobalRef.PointsSelectorText"));
        foreach (string f in Directory.GetFiles(Application.streamingAssetsPath, "SelectedData*.csv")) File.Delete(f);
        Player.Run("click MeshesManager.SaveCSV");
        string[] lines = File.ReadAllLines(Directory.GetFiles(Application.streamingAssetsPath, "SelectedData*.csv").Single());
        // Every row has the header's columns; X, Y give the source point (0, 1, 0), which the view
        // shows at world (1, 0, 0). (Frames other tests left on screen along that line may add rows.)
        Assert.All(lines, l => Assert.Equal(11, l.Split(',').Length));
        Assert.Contains("-0.00,1.00,0.00,64,5,1,10,100,0,1.00", lines.Skip(1).Select(l => l.Substring(l.IndexOf(',') + 1)));
    }

    [Fact]
    public void SinglePointPickTakesTheNearestPointOfTheRotatedCloud()
    {
        Player.Run("key Home");
        Feed();
        Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(1, 0, 0));
        Vector3 hit = MeshesManager.Instance.GetFirstPointsInRect(Camera.main, p - new Vector3(20, 20), p + new Vector3(20, 20));
        Assert.Equal(1f, hit.x, 4);
        Assert.Equal(5, MeshesManager.Instance.SinglePointInformations.SPI_Reflectance);
        // The cloud turned 90 degrees about y (PointsRotater): the point is now at (0, 0, -1), for
        // the pick and for the plane fit's C + drag selection alike.
        MeshesManager.Instance.localRotation = Quaternion.Euler(0, 90, 0);
        try
        {
            p = Camera.main.WorldToScreenPoint(new Vector3(0, 0, -1));
            Near(new Vector3(0, 0, -1), MeshesManager.Instance.GetFirstPointsInRect(Camera.main, p - new Vector3(20, 20), p + new Vector3(20, 20)));
            Player.Run(FormattableString.Invariant($"drag {p.x - 20} {p.y - 20} {p.x + 20} {p.y + 20} 0 C"));
            // Both points on that line of sight: (0, 0, -1) and, behind it, the one at (0, 0, 1).
            Assert.Equal(2, FitPlane.Instance.Vector3List_RANSAC.Count);
            Near(new Vector3(0, 0, -1), FitPlane.Instance.Vector3List_RANSAC.OrderBy(v => v.z).First());
        }
        finally { MeshesManager.Instance.localRotation = Quaternion.identity; }
    }

    [Fact]
    public void GetCurrentPointsWritesTheFrameToPmiData()
    {
        Feed();
        string output = Player.Run("Get_CurrentPoints");
        string[] lines = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "PMIData.csv"));
        Assert.Equal("Current Frame Points Count: 3", lines[1]);
        Assert.Equal("1,0.000,1.000,0.000", lines[3]);
        Assert.Contains("PMIData.csv", output);
    }

    [Fact]
    public void ColourSettingsBakeTheSixCustomGradientsAndSaveTheChoices()
    {
        ColorManager cm = ColorManager.Instance;
        string index = SysConfig.Instance.DefaultCustomGradientIndex, types = SysConfig.Instance.CustomTypeColors;
        Color mark = cm.TypeColorImages[2].color, box = cm.ColorType4.color;
        float alpha = cm.BBoxTransparentSlider.value;
        try
        {
            // The sixth slot chosen: the material reads row 5 of the 256x10 texture.
            Player.Run("set GlobalRef.Mode_CustomGradient 5");
            Material m = MeshesManager.Instance.pointsMaterial[0];
            Assert.Equal(0.51f, m.GetFloat("_CustomColorID"), 4);
            var tex = (Texture2D)m.GetTexture("_RainbowTex");
            Assert.Equal((256, 10), (tex.width, tex.height));
            Assert.Equal(Color.black, tex.GetPixel(3, 6));
            Assert.Equal("5", SysConfig.Instance.DefaultCustomGradientIndex);
            // Next from the last slot shows the first; previous from the first shows the last.
            Player.Run("click ColorManager.PrivOrNextCustomColor true");
            Assert.Same(cm.CustomGradientList[0], cm.HelperGradient.EffectGradient);
            Player.Run("set GlobalRef.Mode_CustomGradient 0", "click ColorManager.PrivOrNextCustomColor false");
            Assert.Same(cm.CustomGradientList[5], cm.HelperGradient.EffectGradient);

            // Editing the slot rebakes its row and keeps it as "time_RRGGBBAA/..." in the settings.
            Player.Run("click ColorManager.ChooseIntensityGradientButtonClick");
            string before = SysConfig.Instance.CustomGradient0;
            GradientPicker.Instance.ChangeGradient(new Gradient { colorKeys = new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.blue, 1) } });
            Assert.Equal("0.00_FF0000FF/1.00_0000FFFF", SysConfig.Instance.CustomGradient0);
            Assert.Equal(Color.blue, tex.GetPixel(255, 0));
            Player.Run("click GradientPicker.Cancel");
            Assert.Equal(before, SysConfig.Instance.CustomGradient0);

            // A class colour picked is saved to the prefs; a mark colour to the settings' type colours.
            Player.Run("click ColorManager.ChooseColorButtonClick ColorType4", "click ColorPicker.ChangeColor 00FF00FF", "click ColorPicker.CDone");
            Assert.Equal(Color.green, cm.ColorType4.color);
            Assert.Equal("00FF00FF", PlayerPrefs.GetString("AITypeColor_4"));
            Player.Run("click ColorManager.ChooseColorButtonClick MarkType2", "click ColorPicker.ChangeColor FF800040", "click ColorPicker.CDone");
            Assert.Equal("FF800040", SysConfig.Instance.CustomTypeColors.Split('/')[2]);
            Assert.Equal(ColorManager.HexToColor("FF800040", false), cm.TypeColorsSamplesImages[2].color);
            Assert.Equal(1f, ColorManager.HexToColor("FF800040", true).a);

            Player.Run("set ColorManager.BBoxTransparentSlider 40");
            Assert.Equal("40.00", SysConfig.Instance.AIAlpha);
        }
        finally
        {
            Player.Run("set ColorManager.BBoxTransparentSlider " + alpha.ToString(CultureInfo.InvariantCulture));
            Player.Run("set GlobalRef.Mode_CustomGradient " + index);
            cm.TypeColorImages[2].color = mark;
            cm.ColorType4.color = box;
            SysConfig.Instance.CustomTypeColors = types;
            PlayerPrefs.DeleteKey("HaveUserAITypeColor4");
        }
    }

    [Fact]
    public void BoxesAndLabelsArePooledPerTopicAndLabelsFaceTheCamera()
    {
        BoundingBoxesManager boxes = BoundingBoxesManager.Instance;
        TextsManager texts = TextsManager.Instance;
        // A bbox frame of topic 9, as ws_script places it: a cylinder (box type 7) and its label.
        boxes.ClearTopic(9);
        texts.ClearTopic(9);
        GameObject box = boxes.GetTypeMesh(3, 7);
        box.GetComponent<Renderer>().material.SetColor("_Color", Color.red);
        box.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.red);
        boxes.AddTopicMesh(9, box);
        GameObject label = texts.GetTypeMesh(3);
        label.transform.position = new Vector3(5, 0, 5);
        texts.AddTopicMesh(9, label);
        Assert.NotNull(box.GetComponent<TopicType>().WarningMark);
        Assert.Equal(9, box.GetComponent<TopicType>().topic);
        Assert.Equal(32, box.GetComponent<MeshFilter>().sharedMesh.vertexCount);

        Player.Run("key Home", "frames 1");
        Near(Global.Instance.TextDirectionForword ? Camera.main.transform.forward : Vector3.forward, label.transform.forward);
        // The label font size chosen in the settings resizes every label, shown or pooled.
        int size = GlobalRef.Instance.FontSizeDropdown.index;
        Player.Run("set GlobalRef.FontSizeDropdown 5");
        Assert.Equal(10f, label.GetComponent<TMPro.TextMeshPro>().fontSize);
        Player.Run("set GlobalRef.FontSizeDropdown " + size);
        // The next box frame of the topic takes the same objects back from the pool.
        boxes.ClearTopic(9);
        Assert.False(box.activeSelf);
        Assert.Same(box, boxes.GetTypeMesh(3, 7));
        boxes.AddTopicMesh(9, box);
        // Point frames past the 15th hide the boxes and labels until the next box frame.
        PointCloud.Instance.BBOXHideCounter = 15;
        Feed();
        Assert.False(box.activeSelf || label.activeSelf);
        Player.Run("click MeshesManager.ClearAllMeshData", "frames 1");
        Assert.True(box == null && label == null);
    }

    static GameObject Ring(string name) => Player.Get<RadialGridController>().GirdRoot.Find(name).gameObject;

    [Fact]
    public void RadialGridShowsTheRingsOfTheChosenSpacingAndRangeAndSavesItsSettings()
    {
        RadialGridController grid = Player.Get<RadialGridController>();
        int space = grid.GridSpace.index, limit = grid.GridLimit.index;
        float alpha = grid.GridAlpha.mainSlider.value;
        try
        {
            // 25 m rings up to 100 m.
            Player.Run("set RadialGridController.GridSpace 1", "set RadialGridController.GridLimit 0");
            Assert.Equal((true, false, false), (Ring("75m").activeSelf, Ring("80m").activeSelf, Ring("125m").activeSelf));
            Assert.Equal(75f, Ring("75m").GetComponent<LineRenderer>().GetPosition(0).x, 3);
            Assert.Equal(("1", "0"), (SysConfig.Instance.GridSpace, SysConfig.Instance.GridLimit));
            Player.Run("set RadialGridController.GridAlpha 0.25", "set RadialGridController.GridFloat 0.5");
            Assert.Equal(0.25f, grid.GridMaterial.color.a);
            Assert.Equal("0.25", SysConfig.Instance.GridAlpha);
            // A height within 1 m of the ground snaps back to it when let go.
            Assert.Equal(0f, grid.transform.position.y);
            Player.Run("set GlobalRef.GridSwitch 0");
            Assert.False(grid.GirdRoot.gameObject.activeSelf);
            Assert.Equal("0", SysConfig.Instance.EnableGrid);
        }
        finally
        {
            Player.Run("set GlobalRef.GridSwitch 1", "set RadialGridController.GridSpace " + space, "set RadialGridController.GridLimit " + limit,
                "set RadialGridController.GridAlpha " + alpha.ToString(CultureInfo.InvariantCulture));
        }
    }

    [Fact]
    public void SectorWedgeFollowsItsAnglesWithinTheLimits()
    {
        LeftSectorController sector = Player.Get<LeftSectorController>();
        float left = sector.RealLeftArc, right = sector.RealRightArc;
        Player.Run("click LeftSectorController.SetLeftArc -50", "click LeftSectorController.SetRightArc 80", "frames 1");
        Assert.Equal(60f, sector.RealRightArc);
        Assert.Equal(5f, sector.transform.localEulerAngles.y, 3);
        Mesh mesh = sector.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal((44, 252), (mesh.vertexCount, mesh.triangles.Length));
        // The outer top corner of the last slice sits 55 degrees right of the wedge's centre line.
        Vector3 v = mesh.vertices[40];
        Assert.Equal(55f, Mathf.Atan2(v.x, Mathf.Sqrt(v.z * v.z + v.y * v.y)) * Mathf.Rad2Deg, 2);
        Player.Run("click LeftSectorController.SetLeftArc " + left.ToString(CultureInfo.InvariantCulture), "click LeftSectorController.SetRightArc " + right.ToString(CultureInfo.InvariantCulture));
    }

    [Fact]
    public void RotationPresetTurnsTheCloudAndIsKeptInTheSettings()
    {
        PointsRotater rotater = Player.Get<PointsRotater>();
        string coordinate = SysConfig.Instance.Coordinate;
        Player.Run("wait 1.1", "click PointsRotater.SwitchCoordinate 1", "set PointsRotater.RotateYSlider 90", "click PointsRotater.SaveCoordinate");
        try
        {
            Assert.Equal(("1", "0/90/0"), (SysConfig.Instance.Coordinate, SysConfig.Instance.Custom0));
            Assert.Equal(90f, rotater.PointCloudPool.localEulerAngles.y, 3);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), MeshesManager.Instance.localRotation) < 0.01f);
            Assert.Contains("Invalid rotation value.", Player.Run("set PointsRotater.RotateXValue abc"));
            Player.Run("click PointsRotater.SwitchCoordinate 0");
            Assert.True(Quaternion.Angle(Quaternion.identity, rotater.PointCloudPool.localRotation) < 0.01f);
            Player.Run("click PointsRotater.SwitchCoordinate 1");
            Assert.Equal(90f, rotater.PointCloudPool.localEulerAngles.y, 3);
        }
        finally { Player.Run("set PointsRotater.RotateYSlider 0", "click PointsRotater.SaveCoordinate", "click PointsRotater.SwitchCoordinate " + coordinate); }
    }

    [Fact]
    public void CameraMovesWithKeysAndMouseKeepsBookmarksAndTheMarkerKeepsItsScreenSize()
    {
        MouseRViz rviz = MouseRViz.Instance;
        Player.Run("key Home");
        Near(new Vector3(0, 0, -10), Camera.main.transform.position);
        float marker = DirectionMarker.Instance.LiDARMarker.localScale.x;
        Assert.Equal(2 * 10 * Mathf.Tan(30 * Mathf.Deg2Rad) * 0.08f, marker, 3);
        // W flies forward, B+1 keeps the pose, Home resets, 1 flies back to it.
        Player.Run("key W 10", "key B+Alpha1", "key Home");
        Near(Vector3.zero, rviz.focalPoint);
        Player.Run("key Alpha1");
        Assert.True(rviz.focalPoint.z > 1f);
        Assert.Equal(DirectionMarker.Instance.LiDARMarker.localScale.x, 2 * Vector3.Distance(Camera.main.transform.position, Vector3.zero) * Mathf.Tan(30 * Mathf.Deg2Rad) * 0.08f, 3);
        // Each tracking mode (V+digit) keeps its own pose.
        Player.Run("key V+Alpha2");
        Near(Vector3.zero, rviz.focalPoint);
        Player.Run("key V+Alpha0", "key Home");
        // A left drag to the right orbits, a right drag up zooms in, the arrows turn.
        Player.Run("drag 900 500 1000 500 0");
        Assert.Equal(260f, rviz.yaw, 1);
        Player.Run("drag 900 500 900 600 1");
        Assert.True(rviz.Distance < 10f);
        Player.Run("click MouseRViz.ThreeView 1", "wait 0.6");
        Assert.Equal((0f, 90f), (rviz.yaw, rviz.pitch));
        Player.Run("click MouseRViz.BirdView", "frames 2");
        Assert.Equal(75f, rviz.pitch);
        Player.Run("key Home");
    }

    [Fact]
    public void AxisGizmoHighlightsTheHoveredEndTurnsTheCameraToItAndFadesWithItsLabel()
    {
        DirectAxisControl axis = Player.Get<DirectAxisControl>();
        Material x1 = axis.DirectAxis.Find("X+").GetComponent<MeshRenderer>().material;
        Vector3 p = axis.GetComponent<Camera>().WorldToScreenPoint(axis.DirectAxis.Find("X+").position);
        string at = FormattableString.Invariant($"{p.x} {p.y}");
        Player.Run("point " + at);
        Assert.Equal(Color.yellow, x1.color);
        Player.Run("point 10 10");
        Assert.Equal(Color.red, x1.color);
        Player.Run($"drag {at} {at} 0", "wait 0.5");
        Assert.Equal(270f, Camera.main.transform.eulerAngles.y, 1);
        Player.Run("point 10 10", "key Home");
        Player.Run("set DirectAxisControl.CGY.alpha 0.4", "frames 1");
        Assert.Equal(0.4f, axis.DirectAxis.Find("Y-").GetComponent<MeshRenderer>().material.color.a, 3);
        Player.Run("set DirectAxisControl.CGY.alpha 1", "frames 1");
    }

    /// <summary>A frame of a road topic: its instance is never shown (no mesh object), so it is put out of use again.</summary>
    static PointsMeshInstance FeedRoad(int topic, int n)
    {
        Vector3[] pts = Enumerable.Range(0, n).Select(i => new Vector3(i, i % 2, 0)).ToArray();
        PointsMeshInstance pmi = Feed(topic, pts, new int[n]);
        pmi.active = false;
        return pmi;
    }

    [Fact]
    public void VisualEnhancementDrawsTheRoadTopicsAndTheCars()
    {
        VisualEnhancement ve = VisualEnhancement.Instance;
        // Data that is not PS32 turns the switch back off, with a notification.
        ws_script.Instance.NewPS32 = false;
        string printed = Player.Run("set VisualEnhancement.RoadEnhancementSwitch 1");
        Assert.Contains("do not support visual reinforcement", printed + Player.Until(() => !ve.EnableRoadEnhancement));
        ws_script.Instance.NewPS32 = true;
        try
        {
            // Road surface (topic 200, planes mode): a strip of triangles over its points.
            Player.Run("set VisualEnhancement.RoadEnhancementSwitch 1", "click VisualEnhancement.SwitchRoadMode 2");
            FeedRoad(200, 4);
            Mesh road = ve.RoadMeshFilter.sharedMesh;
            Assert.Equal(new[] { 0, 2, 1, 1, 2, 3 }, road.triangles);
            Near(new Vector3(3, -1, 0), road.vertices[3]);
            Assert.Same(ve.PlaneMat, ve.RoadMeshFilter.GetComponent<MeshRenderer>().sharedMaterial);
            // Point ground (topic 203): the points themselves.
            FeedRoad(203, 5);
            Assert.Equal(5, road.GetIndices(0).Length);
            // Road lines (topic 202): one line for each 100 points, turned as the cloud is.
            FeedRoad(202, 250);
            Assert.Equal(2, ve.RoadLinesParent.childCount);
            Near(new Vector3(0, 100, 0), ve.RoadLinesParent.GetChild(1).GetComponent<LineRenderer>().GetPosition(0));

            // Enhancement on: a frame of points is held back and the cars are shown instead.
            Player.Run("set VisualEnhancement.VisualEnhancementSwitch 1", "click VisualEnhancement.SwitchVisualMode 1");
            PointsMeshInstance pmi = Feed(1, Pts, null);
            Assert.Same(pmi, PointCloud.Instance.tempPointsMeshInstance);
            Assert.True(InitializeCarsMesh.Instance.carGrandParent.gameObject.activeSelf);
            var msg = new BBoxMsg { boxColor = Color.red, limitDistance = 2.1f };
            GameObject car = InitializeCarsMesh.Instance.SpawnCar(new Vector3(1, 0, 0), pmi.points, pmi.colors, pmi.uvs, 3, msg);
            Mesh model = car.transform.GetChild(1).GetComponent<MeshFilter>().sharedMesh;
            Assert.Equal(new[] { 0, 1 }, model.GetIndices(0));   // the two points near the box, as a line
            Assert.False(car.transform.GetChild(0).gameObject.activeSelf);
        }
        finally
        {
            Player.Run("set VisualEnhancement.VisualEnhancementSwitch 0", "set VisualEnhancement.RoadEnhancementSwitch 0", "click VisualEnhancement.SwitchRoadMode 0", "click VisualEnhancement.SwitchVisualMode 0");
            ws_script.Instance.NewPS32 = false;
            Feed();
        }
    }

    [Fact]
    public void ColourBarReadoutFollowsThePointerToTheLastColourOfTheBar()
    {
        // A preset bar of four columns (red, red, red, blue) over a second row (green).
        var tex = new Texture2D(4, 2);
        tex.SetPixels(new[] { Color.red, Color.red, Color.red, Color.blue, Color.green, Color.green, Color.green, Color.green });
        Image preview = GlobalRef.Instance.ShowColorSettingButton;
        Sprite sprite = preview.sprite;
        bool gradient = preview.GetComponent<Michsky.UI.ModernUIPack.UIGradient>().enabled;
        Global.Instance.Color_SetPreviewImgae(Sprite.Create(tex, new Rect(0, 0, 4, 2), Vector2.zero));
        ShowIntensityValue bar = ShowIntensityValue.Instance;
        InModes(0, 0, () => Player.Run("point 1160 100", "click ShowIntensityValue.OnPointerEnter pointer", "frames 1"));
        try
        {
            Assert.Equal(bar.MaxValue.ToString(), bar.ColorText.text);
            Assert.Equal((0f, 0f, 1f), (bar.ColorIcon.color.r, bar.ColorIcon.color.g, bar.ColorIcon.color.b));
            InModes(0, 0, () => Player.Run("point 860 100"));
            Assert.Equal((bar.MaxValue / 4f).ToString("F0"), bar.ColorText.text);
        }
        finally
        {
            Player.Run("click ShowIntensityValue.OnPointerExit pointer");
            preview.sprite = sprite;
            preview.GetComponent<Michsky.UI.ModernUIPack.UIGradient>().enabled = gradient;
        }
    }

    [Fact]
    public void GradientToPngWritesTheGradientAndDataProcessingLogsItsResource()
    {
        string home = Environment.GetEnvironmentVariable("HOME");
        var go = new GameObject("Tools");
        try
        {
            Environment.SetEnvironmentVariable("HOME", Player.TempDir("home"));
            GradientToPNG png = go.AddComponent<GradientToPNG>();
            png.DIYColor = new Gradient { colorKeys = new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.blue, 1) } };
            png.DoIt();
            byte[] bytes = File.ReadAllBytes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "DIYColorGradient.png"));
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, bytes.Take(4));
            Assert.Equal(4096, (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19]);

            var log = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(log);
            try { go.AddComponent<DataProcessing>().PCDDataCheck(); } finally { Console.SetOut(old); }
            Assert.Contains("DATA ascii", log.ToString());
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", home);
            UnityEngine.Object.Destroy(go);
        }
    }
}
