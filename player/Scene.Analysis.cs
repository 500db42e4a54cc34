// The saved scene's content for the analysis tools (FitPlane, PointCloudPerformance, BlindZoneAnalysis,
// DilateQuantification, PointCloudFilter, AngleCalculator): the plane objects under their pivots, the
// measurement markers (which the angle calculator watches), the range sliders with their spans and
// their min/max fields (named as the code finds them), the switches and fields with the handlers the
// inspector wired to them, and the few children the code reads.
using System;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Shift = Michsky.UI.Shift;

static class SceneAnalysis
{
    [SceneSetup]
    static void Setup(SceneBuilder b)
    {
        FitPlaneScene(b);
        MeasureScene(b);
        BlindZoneScene(b);
        DilateScene(b);
        FilterScene(b);
    }

    /// <summary>Each plane object sits under its own pivot, which the fit turns and scales; the pie has three slices.</summary>
    static void FitPlaneScene(SceneBuilder b)
    {
        FitPlane fp = b.Get<FitPlane>();
        fp.FitPlane_Object_RANSAC = b.Named("Plane", b.Named("Plane_RANSAC", fp.transform).transform);
        fp.FitPlane_Object_RANSACWithOLS = b.Named("Plane", b.Named("Plane_RANSACWithOLS", fp.transform).transform);
        fp.FitPlane_Object_OLS = b.Named("Plane", b.Named("Plane_OLS", fp.transform).transform);
        fp.PC_FitRate = b.Widget<PieChart>("FitRate", fp.transform);
        foreach (string n in new[] { "Used", "Remaining", "Removed" }) fp.PC_FitRate.chartData.Add(new PieChart.PieChartData { name = n });
    }

    /// <summary>The two markers of the distance measurement; the angle calculator watches them.</summary>
    static void MeasureScene(SceneBuilder b)
    {
        PointCloudPerformance p = b.Get<PointCloudPerformance>();
        p.DistancePointA = b.Named("DistancePointA", p.transform).transform;
        p.DistancePointB = b.Named("DistancePointB", p.transform).transform;
        AngleCalculator ac = b.Get<AngleCalculator>();
        ac.pointA = p.DistancePointA;
        ac.pointB = p.DistancePointB;
    }

    static void BlindZoneScene(SceneBuilder b)
    {
        BlindZoneAnalysis bz = b.Get<BlindZoneAnalysis>();
        Transform t = bz.transform;
        bz.FOVFilterSwitch = Switch(b, "FOVFilter", t, false, bz.UI_FovFilterSwitch);
        bz.RS_HorizontalRange = Range(b, "HorizontalRange", t, -180, 180, out bz.IF_HRange_Min, out bz.IF_HRange_Max, bz.UI_RangeSliderChange, bz.UI_RangeSliderChange);
        bz.RS_VerticalRange = Range(b, "VerticalRange", t, -90, 90, out bz.IF_VRange_Min, out bz.IF_VRange_Max, bz.UI_RangeSliderChange, bz.UI_RangeSliderChange);
        bz.RS_DistanceRange = Range(b, "DistanceRange", t, 0, 200, out bz.IF_DRange_Min, out bz.IF_DRange_Max, bz.UI_RangeSliderChange, bz.UI_RangeSliderChange);
        // The resolutions of the sparse area and of the ROI (degrees), as the area table of DilateQuantification has them.
        bz.IF_HRes_Sparse = Field(b, "HRes_Sparse", t, "0.12");
        bz.IF_VRes_Sparse = Field(b, "VRes_Sparse", t, "0.36");
        bz.IF_HRes_Roi = Field(b, "HRes_Roi", t, "0.1");
        bz.IF_VRes_Roi = Field(b, "VRes_Roi", t, "0.1");
        // At least one frame is stored: the per-frame count divides by it.
        bz.MultiFrameSlider = b.Widget<Shift.SliderManager>("MultiFrame", t);
        bz.MultiFrameSlider.mainSlider = b.Widget<Slider>("Slider", bz.MultiFrameSlider.transform);
        bz.MultiFrameSlider.mainSlider.wholeNumbers = true;
        bz.MultiFrameSlider.mainSlider.maxValue = 100;
        bz.MultiFrameSlider.mainSlider.minValue = 1;
        // UseROI1..3 each sit beside the outline image that GetChild(0) of their parent reads.
        bz.UseROI0 = b.Widget<Image>("Shape", b.Named("ROI0", t).transform);
        bz.UseROI1 = RoiShape(b, "ROI1", t);
        bz.UseROI2 = RoiShape(b, "ROI2", t);
        bz.UseROI3 = RoiShape(b, "ROI3", t);
    }

    static Image RoiShape(SceneBuilder b, string name, Transform parent)
    {
        Transform group = b.Named(name, parent).transform;
        b.Widget<Image>("Outline", group);
        return b.Widget<Image>("Shape", group);
    }

    static void DilateScene(SceneBuilder b)
    {
        DilateQuantification dq = b.Get<DilateQuantification>();
        Transform t = dq.transform;
        dq.CaptruePointsSwitch = Switch(b, "CaptruePoints", t, false, () => dq.UI_CaptruePoints(dq.CaptruePointsSwitch));
        // UI_SelectPoints reads the name of the clicked image's parent.
        dq.CenterBoard = b.Widget<Image>("Image", b.Named("CenterBoard", t).transform);
        dq.UpArea = b.Widget<Image>("Image", b.Named("UpArea", t).transform);
        dq.DownArea = b.Widget<Image>("Image", b.Named("DownArea", t).transform);
        dq.LeftArea = b.Widget<Image>("Image", b.Named("LeftArea", t).transform);
        dq.RightArea = b.Widget<Image>("Image", b.Named("RightArea", t).transform);
        foreach (string n in new[] { "UseROI1", "UseROI2", "UseROI3" })
        {
            Transform roi = b.Named(n, t).transform;
            b.Widget<Image>("Outline", roi);
            b.Widget<Image>("Shape", roi);
            typeof(DilateQuantification).GetField(n).SetValue(dq, roi);
        }
        // The H x V resolution of each ROI, matching the areas the code starts with (0.12 x 0.36 = 0.0432).
        string[] res = { "0.12", "0.36", "0.1", "0.1", "0.12", "0.36", "0.1", "0.1" };
        TMP_InputField[] fields = new TMP_InputField[8];
        for (int i = 0; i < 8; i++)
        {
            int roi = i / 2;
            fields[i] = Field(b, "ROI" + roi + (i % 2 == 0 ? "H" : "V"), t, res[i]);
            fields[i].onEndEdit.AddListener(s => dq.UI_ChangeResolution(roi));
        }
        dq.ROI0H = fields[0]; dq.ROI0V = fields[1]; dq.ROI1H = fields[2]; dq.ROI1V = fields[3];
        dq.ROI2H = fields[4]; dq.ROI2V = fields[5]; dq.ROI3H = fields[6]; dq.ROI3V = fields[7];
    }

    static void FilterScene(SceneBuilder b)
    {
        PointCloudFilter f = b.Get<PointCloudFilter>();
        Transform t = f.transform;
        f.ExtraFilterSwitch = Switch(b, "ExtraFilter", t, false, null);
        f.ExtraFilterSwitch.OnEvents.AddListener(() => f.EnableExtraFilterSwitch(f.ExtraFilterSwitch));
        f.ExtraFilterSwitch.OffEvents.AddListener(() => f.EnableExtraFilterSwitch(f.ExtraFilterSwitch));
        f.SpaceFilterSwitch = Switch(b, "SpaceFilter", t, false, () => f.EnableSpaceFilterSwitch(f.SpaceFilterSwitch));
        // Twelve channel switches in three groups of four; the first group shows.
        for (int g = 0; g < 3; g++)
        {
            GameObject group = b.Named("Channel" + g * 4 + "_" + (g * 4 + 3), t);
            group.SetActive(g == 0);
            for (int i = g * 4; i < g * 4 + 4; i++)
            {
                int channel = i;
                f.ChannelSwitch_X[i] = Switch(b, "FilterChannel" + i, group.transform, true, () => f.ChannelSwitch(channel));
            }
        }
        f.ROI0Switch = Switch(b, "FilterROI0", t, true, () => f.ROISwitch(0));
        f.ROI1Switch = Switch(b, "FilterROI1", t, true, () => f.ROISwitch(1));
        f.ROI2Switch = Switch(b, "FilterROI2", t, true, () => f.ROISwitch(2));
        f.ROI3Switch = Switch(b, "FilterROI3", t, true, () => f.ROISwitch(3));
        f.AxisXRangeSlider = Range(b, "AxisXRange", t, -100, 100, out f.AxisXRangeMin, out f.AxisXRangeMax, f.SliderChangeInputField, f.InputFieldChangeSlider);
        f.AxisYRangeSlider = Range(b, "AxisYRange", t, -100, 100, out f.AxisYRangeMin, out f.AxisYRangeMax, f.SliderChangeInputField, f.InputFieldChangeSlider);
        f.AxisZRangeSlider = Range(b, "AxisZRange", t, -100, 100, out f.AxisZRangeMin, out f.AxisZRangeMax, f.SliderChangeInputField, f.InputFieldChangeSlider);
        f.HorizontalRangeSlider = Range(b, "HorizontalRange", t, -180, 180, out f.HorizontalRangeMin, out f.HorizontalRangeMax, f.SliderChangeInputField, f.InputFieldChangeSlider);
        f.VerticalRangeSlider = Range(b, "VerticalRange", t, -90, 90, out f.VerticalRangeMin, out f.VerticalRangeMax, f.SliderChangeInputField, f.InputFieldChangeSlider);
        f.DistanceRangeSlider = Range(b, "DistanceRange", t, 0, 200, out f.DistanceRangeMin, out f.DistanceRangeMax, f.SliderChangeInputField, f.InputFieldChangeSlider);
        f.IntensityRangeSlider = Range(b, "IntensityRange", t, 0, 255, out f.IntensityRangeMin, out f.IntensityRangeMax, f.SliderChangeInputField, f.InputFieldChangeSlider);
        // The FOV volume is drawn into its own mesh.
        f.FOVGameObject = b.Named("FOVArea", t);
        f.FOVGameObject.AddComponent<MeshFilter>();
        f.FOVGameObject.AddComponent<MeshRenderer>();
        f.ZoneGameObject = b.Named("ZoneArea", t);
    }

    static Shift.SwitchManager Switch(SceneBuilder b, string name, Transform parent, bool on, Action onChange)
    {
        var s = b.Widget<Shift.SwitchManager>(name, parent);
        s.isOn = on;
        if (onChange != null) { s.OnEvents.AddListener(() => onChange()); s.OffEvents.AddListener(() => onChange()); }
        return s;
    }

    static TMP_InputField Field(SceneBuilder b, string name, Transform parent, string text)
    {
        var f = b.Widget<TMP_InputField>(name, parent);
        f.text = text;
        return f;
    }

    /// <summary>A range slider over [min, max] with its two labels and, under it, the "MinLabel"/"MaxLabel"
    /// fields; dragging a handle calls onSlider, typing into a field calls onField.</summary>
    static RangeSlider Range(SceneBuilder b, string name, Transform parent, float min, float max, out TMP_InputField minField, out TMP_InputField maxField,
        Action<RangeSlider> onSlider, Action<TMP_InputField> onField)
    {
        var rs = b.Widget<RangeSlider>(name, parent);
        rs.minValue = min;
        rs.maxValue = max;
        rs.minSlider = b.Widget<Slider>("MinSlider", rs.transform);
        rs.maxSlider = b.Widget<Slider>("MaxSlider", rs.transform);
        // The handles are saved at the ends of the span (the max handle runs mirrored).
        foreach (Slider s in new[] { rs.minSlider, rs.maxSlider }) { s.maxValue = max; s.minValue = min; s.value = min; }
        rs.minSliderLabel = b.Widget<TextMeshProUGUI>("MinValue", rs.transform);
        rs.maxSliderLabel = b.Widget<TextMeshProUGUI>("MaxValue", rs.transform);
        rs.minSlider.onValueChanged.AddListener(v => onSlider(rs));
        rs.maxSlider.onValueChanged.AddListener(v => onSlider(rs));
        TMP_InputField lo = minField = b.Widget<TMP_InputField>("MinLabel", rs.transform);
        TMP_InputField hi = maxField = b.Widget<TMP_InputField>("MaxLabel", rs.transform);
        lo.onEndEdit.AddListener(s => onField(lo));
        hi.onEndEdit.AddListener(s => onField(hi));
        return rs;
    }
}
