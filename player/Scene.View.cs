// The saved scene's content for the 3D view: what the view's scripts find by name, by
// GetChild or in their inspector arrays. No art: blank objects, with only the values the code needs
// (sizes, ranges, names, the events a widget fires).
using System;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class SceneView
{
    [SceneSetup]
    static void Setup(SceneBuilder b)
    {
        PointCloudParts(b);
        ColorParts(b);
        CameraParts(b);
        GridParts(b);
        SectorParts(b);
        EnhancementParts(b);
        IntensityBar(b);
        RotaterParts(b);
    }

    /// <summary>A child with a component, under a parent.</summary>
    static T Child<T>(SceneBuilder b, string name, Transform parent) where T : Component => b.Widget<T>(name, parent);

    /// <summary>The point cloud root (under the rotater), the fusion slots the meshes hang under, the legend icons.</summary>
    static void PointCloudParts(SceneBuilder b)
    {
        PointCloud pc = b.Get<PointCloud>();
        PointsRotater rotater = b.Get<PointsRotater>();
        // One slot per LiDAR of a fusion (MultiLiDAR 0..3); single-LiDAR meshes go under slot 0.
        pc.FusionLiDAR = b.Named("FusionLiDAR", rotater.transform).transform;
        for (int i = 0; i < 4; i++) b.Named("LiDAR" + i, pc.FusionLiDAR);

        // Twelve channel colours (Channel_X and the channel render mode index them by channel).
        pc.ChannelColor_X.Clear();
        for (int i = 0; i < 12; i++) pc.ChannelColor_X.Add(Color.HSVToRGB(i / 12f, 0.8f, 1f));

        // The legend's icons: their names tell the toggles which category they switch, and their
        // starting colours are the "on" colours the toggles compare against.
        Transform legend = b.Named("Legend").transform;
        pc.ChannelGroupA = b.Named("ChannelGroupA", legend);
        pc.ChannelGroupB = b.Named("ChannelGroupB", legend);
        pc.ChannelGroupC = b.Named("ChannelGroupC", legend);
        pc.ChannelGroupB.SetActive(false);
        pc.ChannelGroupC.SetActive(false);
        GameObject[] groups = { pc.ChannelGroupA, pc.ChannelGroupB, pc.ChannelGroupC };
        for (int i = 0; i < 12; i++) Child<Image>(b, "Channel" + i + "Icon", groups[i / 4].transform).color = pc.ChannelColor_X[i];
        Color[] roi = { Color.green, pc.Color_CustomBlue, Color.yellow, pc.Color_CustomRed, Color.cyan };
        for (int i = 0; i < 4; i++) Child<Image>(b, "ROI" + i + "Icon", legend).color = roi[i];
        for (int i = 0; i < 5; i++) Child<Image>(b, "Facet" + i + "Icon", legend).color = roi[i];
        for (int i = 0; i < 4; i++) Child<Image>(b, "Topic" + i + "Icon", legend).color = roi[i];
        Child<Image>(b, "FirstReturnIcon", legend).color = roi[0];
        Child<Image>(b, "SecondReturnIcon", legend).color = roi[1];
        pc.AxisXIcon = Child<Image>(b, "AxisXIcon", legend);
        pc.AxisYIcon = Child<Image>(b, "AxisYIcon", legend);
        pc.AxisZIcon = Child<Image>(b, "AxisZIcon", legend);

        // The box-select list's page slider runs over 0..1.
        MeshesManager mm = b.Get<MeshesManager>();
        mm.PSSlider = b.Slider("PSSlider", mm.transform, 0f, 1f);
        mm.PSSlider.mainSlider.onValueChanged.AddListener(v => mm.UI_DragSlider());
        // The region (NROI) and distance scale sliders of the view settings; 1 is no scaling.
        SliderManager nroi = b.Slider("NROIScaleSlider", mm.transform, 1f, 5f);
        nroi.mainSlider.onValueChanged.AddListener(v => mm.SetNROIScale(nroi));
        SliderManager distance = b.Slider("DistanceScaleSlider", mm.transform, 1f, 5f);
        distance.mainSlider.onValueChanged.AddListener(v => mm.SetDistanceScale(distance));
    }

    /// <summary>ColorManager's swatches: the class colours, the sixteen mark colours in two parts, their samples.</summary>
    static void ColorParts(SceneBuilder b)
    {
        ColorManager cm = b.Get<ColorManager>();
        // The class swatches are named after the box types they colour (ChooseColorButtonClick reads the name).
        for (int i = 0; i <= 10; i++)
            typeof(ColorManager).GetField("ColorType" + i).SetValue(cm, Child<Image>(b, "AIBoxType" + i, cm.transform));
        cm.TypeColorsPart0 = b.Named("TypeColorsPart0", cm.transform).transform;
        cm.TypeColorsPart1 = b.Named("TypeColorsPart1", cm.transform).transform;
        for (int i = 0; i < 16; i++)
        {
            Image mark = Child<Image>(b, "MarkType" + i, i < 8 ? cm.TypeColorsPart0 : cm.TypeColorsPart1);
            Child<TextMeshProUGUI>(b, "Label", mark.transform).text = i.ToString();
        }
        // Seventeen samples: the last one is the legend's "all" sample, which Start leaves out.
        cm.TypeColorsSamples = b.Named("TypeColorsSamples", cm.transform).transform;
        for (int i = 0; i < 17; i++) Child<Image>(b, "Sample" + i, cm.TypeColorsSamples);
        cm.BBoxTransparentSlider = Child<UnityEngine.UI.Slider>(b, "BBoxTransparentSlider", cm.transform);
        cm.BBoxTransparentSlider.maxValue = 100f;
        cm.MinCarLengthLimit = Child<UnityEngine.UI.Slider>(b, "MinCarLengthLimit", cm.transform);
        cm.MinCarLengthLimit.maxValue = 20f;
        cm.MaxCarLengthLimit = Child<UnityEngine.UI.Slider>(b, "MaxCarLengthLimit", cm.transform);
        cm.MaxCarLengthLimit.maxValue = 20f;
        // The baked custom gradients: the saved scene holds the 256x10 texture GenerateT2D fills.
        cm.CustomTexture2DGroup = new Texture2D(256, 10, TextureFormat.BGRA32, false);
        // The box transparency slider (0..100 %) is saved when let go.
        SliderManager alpha = Child<SliderManager>(b, "AIAlpha", cm.transform);
        alpha.mainSlider = cm.BBoxTransparentSlider;
        cm.BBoxTransparentSlider.onValueChanged.AddListener(v => cm.EndDrag_SaveAIAlpha(alpha));
        // The colour and gradient pickers the swatches and gradient buttons open.
        cm.CP = (ColorPicker)b.Place(typeof(ColorPicker), "ColorPicker");
        b.Place(typeof(GradientPicker), "GradientPicker");
    }

    /// <summary>
    /// The camera controls: MouseRViz drives the main camera it sits on; DirectAxisControl sits on the
    /// axis gizmo's own camera, and finds the gizmo's six ends by name.
    /// </summary>
    static void CameraParts(SceneBuilder b)
    {
        GameObject main = Camera.main != null ? Camera.main.gameObject : null;
        Component placed = b.Get<MouseRViz>();
        if (main != null && placed != null)
        {
            int at = b.Placed.IndexOf(placed);
            UnityEngine.Object.DestroyImmediate(placed.gameObject);
            b.Placed[at] = main.AddComponent<MouseRViz>();
        }

        // The gizmo's camera draws it in the top left corner of the screen, away from the points.
        DirectAxisControl axis = b.Get<DirectAxisControl>();
        axis.transform.position = new Vector3(0f, 1000f, -5f);
        axis.gameObject.AddComponent<Camera>().rect = new Rect(0f, 0.75f, 0.15f, 0.25f);
        axis.DirectAxis = b.Named("DirectAxis", axis.transform).transform;
        axis.DirectAxis.localPosition = new Vector3(0f, 0f, 5f);
        string[] ends = { "X+", "X-", "Y+", "Y-", "Z+", "Z-" };
        Vector3[] at3 = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
        var knob = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one * 0.4f) };
        for (int i = 0; i < ends.Length; i++)
        {
            GameObject end = b.Named(ends[i], axis.DirectAxis);
            end.transform.localPosition = at3[i];
            end.layer = LayerMask.NameToLayer("DirectAxis");
            end.AddComponent<MeshFilter>().sharedMesh = knob;
            end.AddComponent<MeshRenderer>().material.color = i % 2 == 1 ? Color.white : i == 0 ? Color.red : i == 2 ? Color.green : Color.blue;
            end.AddComponent<Collider>();
        }
        axis.Blue = new Material(Shader.Find("Standard")) { color = Color.blue };
        axis.Green = new Material(Shader.Find("Standard")) { color = Color.green };
        axis.Yellow = new Material(Shader.Find("Standard")) { color = Color.yellow };
        axis.Red = new Material(Shader.Find("Standard")) { color = Color.red };
        axis.White = new Material(Shader.Find("Standard")) { color = Color.white };
        // Each axis pair fades with its label's CanvasGroup (AxisCameraInCheck on the gizmo).
        axis.CGX = b.Widget<CanvasGroup>("CGX", axis.transform);
        axis.CGY = b.Widget<CanvasGroup>("CGY", axis.transform);
        axis.CGZ = b.Widget<CanvasGroup>("CGZ", axis.transform);
        CanvasGroup[] groups = { axis.CGX, axis.CGY, axis.CGZ };
        for (int i = 0; i < 3; i++)
        {
            AxisCameraInCheck check = axis.DirectAxis.gameObject.AddComponent<AxisCameraInCheck>();
            check.MR0 = axis.DirectAxis.GetChild(2 * i).GetComponent<MeshRenderer>();
            check.MR1 = axis.DirectAxis.GetChild(2 * i + 1).GetComponent<MeshRenderer>();
            check.CG = groups[i];
        }
    }

    /// <summary>
    /// The radial grid: its rings under child 0 (one per distance, named "<metres>m", each a circle
    /// with its label as child 0), the spacing and range selectors, and its sliders and switches
    /// wired to the controller as the settings panel is.
    /// </summary>
    static void GridParts(SceneBuilder b)
    {
        RadialGridController grid = b.Get<RadialGridController>();
        grid.GirdRoot = b.Named("GridRoot", grid.transform).transform;
        // The template ring; the designers' menu command (AddOrUpdateNewGrid) made the others from it.
        GameObject ring = b.Named("0m", grid.GirdRoot);
        ring.AddComponent<LineRenderer_Circle>().segments = 64;
        Child<TextMeshPro>(b, "Label", ring.transform);
        grid.AddOrUpdateNewGrid();

        grid.GridSpace = b.Widget<HorizontalSelector>("GridSpace", grid.transform);
        foreach (int space in new[] { 10, 25, 50, 100 })
        {
            var item = new HorizontalSelector.Item { itemTitle = space + "m" };
            item.onValueChanged.AddListener(() => grid.ChangeCircleSpace(space));
            grid.GridSpace.itemList.Add(item);
        }
        grid.GridLimit = b.Widget<HorizontalSelector>("GridLimit", grid.transform);
        foreach (int limit in new[] { 100, 200, 500, 1000 })
        {
            var item = new HorizontalSelector.Item { itemTitle = limit + "m" };
            item.onValueChanged.AddListener(() => grid.ChangeCircleUpperLimit(limit));
            grid.GridLimit.itemList.Add(item);
        }

        // A slider set by the user is dragged and let go: its change handler, then its end-drag one.
        grid.GridFloat = b.Slider("GridFloat", grid.transform, -10f, 10f);
        grid.GridAlpha = b.Slider("GridAlpha", grid.transform, 0f, 1f);
        grid.GridSize = b.Slider("GridSize", grid.transform, 0f, 1f);
        grid.GridTextSize = b.Slider("GridTextSize", grid.transform, 0f, 1f);
        grid.GridVRotation = b.Slider("GridVRotation", grid.transform, -30f, 30f);
        grid.GridHRotation = b.Slider("GridHRotation", grid.transform, -180f, 180f);
        Wire(grid.GridFloat, grid.ChangeGridFloat, grid.EndDrag_ChangeGridFloat);
        Wire(grid.GridAlpha, grid.ChangeGridAlpha, grid.EndDrag_ChangeGridAlpha);
        Wire(grid.GridSize, grid.ChangeGridSize, grid.EndDrag_ChangeGridSize);
        Wire(grid.GridTextSize, grid.ChangeGridTextSize, grid.EndDrag_ChangeGridTextSize);
        Wire(grid.GridVRotation, grid.ChangeGridSlope, grid.EndDrag_ChangeGridSlope);
        Wire(grid.GridHRotation, grid.ChangeGridRotation, grid.EndDrag_ChangeGridRotation);

        // The grid switch is the settings panel's (Global shows and hides the rings and saves it);
        // the label switch moves the labels above or below their rings.
        GlobalRef gr = b.Get<GlobalRef>();
        gr.RadialGridLiner = grid.GirdRoot.gameObject;
        if (gr.GridSwitch == null)
        {
            gr.GridSwitch = b.Widget<SwitchManager>("GridSwitch", grid.transform);
            gr.GridSwitch.OnEvents.AddListener(() => Global.Instance.Grid_ShowAndCloseGrid(true));
            gr.GridSwitch.OffEvents.AddListener(() => Global.Instance.Grid_ShowAndCloseGrid(false));
        }
        grid.EnableGrid = gr.GridSwitch;
        grid.GridTextAbove = b.Widget<SwitchManager>("GridTextAbove", grid.transform);
        grid.GridTextAbove.OnEvents.AddListener(() => grid.ChangeGridTextPosition(true));
        grid.GridTextAbove.OffEvents.AddListener(() => grid.ChangeGridTextPosition(false));
    }

    static void Wire(SliderManager s, Action<UnityEngine.UI.Slider> change, Action<UnityEngine.UI.Slider> endDrag)
    {
        s.mainSlider.onValueChanged.AddListener(v => { change(s.mainSlider); endDrag(s.mainSlider); });
    }

    /// <summary>The sector wedge draws into its own mesh; ten pieces, as the scene's wedge has.</summary>
    static void SectorParts(SceneBuilder b)
    {
        LeftSectorController sector = b.Get<LeftSectorController>();
        sector.gameObject.AddComponent<MeshFilter>();
        sector.gameObject.AddComponent<MeshRenderer>();
        sector.pieces = 10;
        sector.RealLeftArc = -30f;
        sector.RealRightArc = 30f;
        sector.TopArc = 10f;
        sector.BottomArc = 10f;
        sector.innerRadius = 1f;
        sector.outterRadius = 50f;
    }

    /// <summary>Visual enhancement draws the road into a mesh and road lines from a 100-point line prefab.</summary>
    static void EnhancementParts(SceneBuilder b)
    {
        VisualEnhancement ve = b.Get<VisualEnhancement>();
        GameObject road = b.Named("RoadMesh", ve.transform);
        ve.RoadMeshFilter = road.AddComponent<MeshFilter>();
        road.AddComponent<MeshRenderer>();
        ve.RoadLinesParent = b.Named("RoadLines", ve.transform).transform;
        ve.RoadLinePrefab = b.Named("RoadLinePrefab", ve.transform);
        ve.RoadLinePrefab.AddComponent<LineRenderer>().positionCount = 100;
        ve.RoadLinePrefab.SetActive(false);
        // The panel's two switches turn the enhancements on and off.
        ve.VisualEnhancementSwitch = b.Widget<SwitchManager>("VisualEnhancementSwitch", ve.transform);
        ve.VisualEnhancementSwitch.OnEvents.AddListener(() => ve.SwitchVisualEnhancement(true));
        ve.VisualEnhancementSwitch.OffEvents.AddListener(() => ve.SwitchVisualEnhancement(false));
        ve.RoadEnhancementSwitch = b.Widget<SwitchManager>("RoadEnhancementSwitch", ve.transform);
        ve.RoadEnhancementSwitch.OnEvents.AddListener(() => ve.SwitchRoadEnhancement(true));
        ve.RoadEnhancementSwitch.OffEvents.AddListener(() => ve.SwitchRoadEnhancement(false));
    }

    /// <summary>The colour bar under the view: a UI rectangle (screen pixels) with its value readout.</summary>
    static void IntensityBar(SceneBuilder b)
    {
        ShowIntensityValue bar = b.Get<ShowIntensityValue>();
        RectTransform rt = bar.gameObject.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(400f, 20f);
        rt.position = new Vector3(960f, 100f);
    }

    /// <summary>The base rotation's three sliders (-180..180, each in a row whose CanvasGroup dims it) and their input fields.</summary>
    static void RotaterParts(SceneBuilder b)
    {
        PointsRotater r = b.Get<PointsRotater>();
        foreach (string axis in new[] { "X", "Y", "Z" })
        {
            Transform row = b.Widget<CanvasGroup>("Rotate" + axis, r.transform).transform;
            SliderManager slider = b.Slider("Rotate" + axis + "Slider", row, -180f, 180f);
            slider.mainSlider.onValueChanged.AddListener(v => r.RotateBase(slider));
            TMP_InputField field = b.Widget<TMP_InputField>("Rotate" + axis + "Value", row);
            field.onEndEdit.AddListener(t => r.RotateBase(field));
            typeof(PointsRotater).GetField("Rotate" + axis + "Slider").SetValue(r, slider);
            typeof(PointsRotater).GetField("Rotate" + axis + "Value").SetValue(r, field);
        }
    }
}
