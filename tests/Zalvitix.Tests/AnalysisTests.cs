// The analysis tools: frames handed on as ws_script does (PointCloud.LoadMeshFromWSWithTopic),
// then the drags, clicks, keys and fields a user would use, read back from the panels' texts, the
// shader values, SysConfig and the files written.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Draverix;
using UnityEngine;
using Xunit;

public class AnalysisTests
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>The scene past its first two seconds (the player's start runs them; the filter takes its saved ranges after one), the view reset.</summary>
    static void Settled() => Player.Run("key Home");

    /// <summary>A frame on topic 1 (16 bytes a point, 4 extra ints a point: channel, scan line, index, ROI), given
    /// in world positions as the view shows them: the mesh holds (x, -y, z) of the source, turned 90 degrees about z.</summary>
    static void Frame(IList<Vector3> world, int[] extra = null, Func<int, int> intensity = null)
    {
        Settled();
        int n = world.Count;
        var pa = new PointAttributes(n) { upperLimit = 0 };
        var refl = new int[n];
        for (int i = 0; i < n; i++) pa.intAttributeDic["intensity"][i] = refl[i] = intensity?.Invoke(i) ?? 10;
        Player.Feed(world.Select(w => new Vector3(w.y, w.x, w.z)).ToArray(), 1, refl, extra ?? new int[n * 4], pa, 1);
    }

    /// <summary>A drag around the points' screen rectangle (a pixel of margin), with the rest of the line.</summary>
    static string Around(IEnumerable<Vector3> world, string rest)
    {
        var s = world.Select(p => Camera.main.WorldToScreenPoint(p)).ToList();
        return string.Format(Inv, "drag {0} {1} {2} {3} {4}", Math.Floor(s.Min(p => p.x)) - 1, Math.Floor(s.Min(p => p.y)) - 1, Math.Ceiling(s.Max(p => p.x)) + 1, Math.Ceiling(s.Max(p => p.y)) + 1, rest);
    }

    static string Show(string path) => Player.Run("show " + path).Trim().Split(" =", 2)[1].Trim();

    static float[] Numbers(string text) => text.Split(new[] { '/', '(', ')', ',', ' ', 'M', '°' }, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, Inv)).ToArray();

    /// <summary>A 20 x 20 grid (0.2 apart, jittered so no three points are in a line) on the plane
    /// z = 10 + slope y (normal (0, -0.6, 0.8) for 0.75), each point off it by off(i, j) along the normal.</summary>
    static List<Vector3> Plane(Func<int, int, float> off, float slope = 0.75f)
    {
        Vector3 n = new Vector3(0, -slope, 1).normalized;
        var pts = new List<Vector3>();
        for (int i = 0; i < 20; i++)
            for (int j = 0; j < 20; j++)
            {
                float x = -1.9f + i * 0.2f + 0.05f * (float)Math.Sin(i * 12.9898 + j * 78.233), y = -4.9f + j * 0.2f + 0.05f * (float)Math.Cos(i * 39.3468 + j * 11.135);
                pts.Add(new Vector3(x, y, 10 + slope * y) + n * off(i, j));
            }
        return pts;
    }

    // ---- plane fit ----

    [Fact]
    public void PlaneFitFromCDragShowsThreePlanesAndTheFitRate()
    {
        // 400 points 0.03 off the plane on either side, 200 outliers a metre above it.
        var pts = Plane((i, j) => (i + j) % 2 == 0 ? 0.03f : -0.03f).Concat(Plane((i, j) => 1f).Where((p, k) => k % 2 == 0)).ToList();
        Frame(pts);
        UnityEngine.Random.InitState(1);
        Player.Run(Around(pts, "0 C"), "frames 2");

        float[] normal = Numbers(Show("FitPlane.TMP_Normal_RANSACWithOLS"));
        Assert.Equal(0.8, Math.Abs(normal[2]), 0.01);
        Assert.Equal(-0.75, normal[1] / normal[2], 0.02);
        // RMS over the plane's own inliers: 0.03, not the 0.025 of dividing by all 600 points.
        Assert.Equal(0.03, float.Parse(Show("FitPlane.TMP_Variance_RANSACWithOLS"), Inv), 0.003);
        Assert.Equal(new float[] { 66, 1, 33 }, FitPlane.Instance.PC_FitRate.chartData.Select(d => d.value));
        Assert.Equal("True", Show("FitPlane.FitPlane_Object_RANSAC.activeSelf"));

        Assert.Equal("False", Player.Run("click FitPlane.HideOrShowPlane 1", "wait 0.4", "show FitPlane.FitPlane_Object_RANSAC.activeSelf").Trim().Split(" = ")[1]);
        Assert.Equal(0.3f, float.Parse(Show("FitPlane.CanvasGroup_RANSAC.alpha"), Inv), 2);
        Player.Run("click FitPlane.ShowPlane", "wait 0.4", "click FitPlane.ResetFitPlane");
        Assert.Equal("1", Show("FitPlane.CanvasGroup_RANSAC.alpha"));
        Assert.Equal("False", Show("FitPlane.FitPlane_Object_OLS.activeSelf"));
    }

    [Fact]
    public void RansacThicknessIsThatOfTheChosenSampleAlone()
    {
        // Points exactly on the plane and as many a metre off: the chosen plane has no thickness,
        // whatever the rejected samples before it had.
        var pts = Plane((i, j) => 0f).Concat(Plane((i, j) => 1f + 0.5f * (float)Math.Sin(i * j))).ToList();
        Frame(pts);
        UnityEngine.Random.InitState(3);
        Player.Run(Around(pts, "0 C"), "frames 2");
        Assert.Equal("0.000M", Show("FitPlane.TMP_Thickness_RANSAC"));
        Assert.Equal("0.000M", Show("FitPlane.TMP_Thickness_RANSACWithOLS"));
    }

    // ---- 2, 3. performance page ----

    static void PerformancePage(Action run)
    {
        Player.Run("click PanelState.OpenFunction Performance", "wait 0.3");
        try { run(); }
        finally { Player.Run("click PanelState.OpenFunction FittingPlane", "wait 0.3"); }
    }

    [Fact]
    public void PerformanceSelectionGivesRangesIntensityAndResolution()
    {
        // A wall at z = 8 across the forward axis, intensities 10 and 30 in turn.
        var pts = Plane((i, j) => 0f, 0f).Select(p => new Vector3(p.x, p.y, 8)).ToList();
        // Two points beside it, selected first: too few to use, and not kept for the next selection.
        var two = new List<Vector3> { new Vector3(3, 0, 8), new Vector3(3.1f, 0.1f, 8) };
        Frame(pts.Concat(two).ToList(), null, k => k % 2 == 0 ? 10 : 30);
        PerformancePage(() =>
        {
            Player.Run(Around(two, "0 C"), "frames 2", Around(pts, "0 C"), "frames 2");
            float[] d = Numbers(Show("PointCloudPerformance.DistanceValue"));
            var ranges = pts.Select(p => p.magnitude).ToList();
            Assert.Equal(new[] { ranges.Min(), ranges.Max(), ranges.Average() }, d, new Tolerance(0.001f));
            Assert.All(Numbers(Show("PointCloudPerformance.ThicknessValue")), t => Assert.True(t < 1e-4f));
            Assert.Equal("20", Show("PointCloudPerformance.AverageRIValue"));
            Assert.Equal("10", Show("PointCloudPerformance.StandardDeviationRIValue"));
            // Signed angles from forward: the selection spans both sides of it, so the span is not folded.
            var h = pts.Select(p => Mathf.Atan2(p.x, p.z) * Mathf.Rad2Deg).ToList();
            var v = pts.Select(p => Mathf.Atan2(p.y, p.z) * Mathf.Rad2Deg).ToList();
            float mean = Mathf.Sqrt((h.Max() - h.Min()) * (v.Max() - v.Min()) / pts.Count);
            Assert.Equal(mean, Numbers(Show("PointCloudPerformance.HorizontalAR"))[2], 3);
            Assert.Equal(mean, Numbers(Show("PointCloudPerformance.VerticalAR"))[2], 3);
        });
    }

    [Fact]
    public void TwoPointMeasureGivesPositionsAnglesDistanceAndTheReport()
    {
        var two = new List<Vector3> { new Vector3(-1, -2, 8), new Vector3(2, -3, 12) };
        Frame(two);
        Vector3 a = Camera.main.WorldToScreenPoint(two[0]), b = Camera.main.WorldToScreenPoint(two[1]);
        string report = Path.Combine(Application.streamingAssetsPath, "PerformanceReport.txt");
        File.Delete(report);
        PerformancePage(() =>
        {
            Player.Run(string.Format(Inv, "drag {0:F0} {1:F0} {2:F0} {3:F0} 0 M", a.x, a.y, b.x, b.y), "frames 1");
            // Shown as the source has them: (y, x, z) of the view.
            Assert.Equal("(-2.00,-1.00,8.00)", Show("PointCloudPerformance.PositionValueA"));
            Assert.Equal("(-3.00,2.00,12.00)", Show("PointCloudPerformance.PositionValueB"));
            Assert.Equal("-7.13°", Show("PointCloudPerformance.H_AngleValueA"));
            Assert.Equal("9.46°", Show("PointCloudPerformance.H_AngleValueB"));
            Assert.Equal("-14.04°", Show("PointCloudPerformance.V_AngleValueB"));
            Assert.Equal("5.09902 M", Show("PointCloudPerformance.DistanceBetweenTwoPointsValue"));
            Assert.Equal("16.09906°", Show("PointCloudPerformance.AngleBetweenTwoPointsValue"));
            Player.Run("click PointCloudPerformance.OutPutPerformanceReport");
        });
        string text = File.ReadAllText(report);
        Assert.Contains("Position A: (-2.00,-1.00,8.00) | Position B: (-3.00,2.00,12.00)", text);
        Assert.Contains("Distance Between Two Points: 5.09902 M", text);
    }

    // ---- angle calculator ----

    [Fact]
    public void AngleCalculatorGivesTheAnglesBetweenItsTwoPointsUpToItsLimit()
    {
        AngleCalculator ac = Player.Get<AngleCalculator>();
        Vector3 a0 = ac.pointA.position, b0 = ac.pointB.position;
        try
        {
            ac.pointA.position = new Vector3(-1, -2, 8);
            ac.pointB.position = new Vector3(2, -3, 12);
            Player.Run("frames 1");
            Assert.Equal(Mathf.Atan2(1, 8) * Mathf.Rad2Deg + Mathf.Atan2(2, 12) * Mathf.Rad2Deg, ac.horizontalAngle, 3);
            Assert.Equal(0f, ac.verticalAngle, 3);
            // Beyond maxAngle (90) between the two: Out, and the last angles are kept.
            ac.pointB.position = new Vector3(0, 0, -5);
            Player.Run("frames 1");
            Assert.True(ac.Out);
            Assert.Equal(0f, ac.verticalAngle, 3);
        }
        finally { ac.pointA.position = a0; ac.pointB.position = b0; Player.Run("frames 1"); }
    }

    // ---- blind zone ----

    /// <summary>A point at horizontal angle h, vertical angle v (degrees) and range d, as BlindZoneAnalysis reads them.</summary>
    static Vector3 At(float h, float v, float d)
    {
        float hr = h * Mathf.Deg2Rad, vr = v * Mathf.Deg2Rad;
        return new Vector3(d * Mathf.Sin(hr), d * Mathf.Cos(hr) * Mathf.Sin(vr), d * Mathf.Cos(hr) * Mathf.Cos(vr));
    }

    /// <summary>11 x 11 points of the given ROI at 0.1 degree steps, 10 m away, intensity 40; 6 x 6 sparse points
    /// (ROI 0) at 0.12 x 0.36 degree steps from H = 5, 12 m away, intensity 20; and the extra points given.</summary>
    static void BlindFrame(int roi, params (Vector3 p, int roi)[] more)
    {
        var pts = new List<(Vector3 p, int roi, int intensity)>();
        for (int i = 0; i <= 10; i++) for (int j = 0; j <= 10; j++) pts.Add((At(i * 0.1f, j * 0.1f, 10), roi, 40));
        for (int i = 0; i < 6; i++) for (int j = 0; j < 6; j++) pts.Add((At(5 + i * 0.12f, j * 0.36f, 12), 0, 20));
        pts.AddRange(more.Select(m => (m.p, m.roi, 30)));
        Frame(pts.Select(p => p.p).ToList(), pts.SelectMany(p => new[] { 0, 0, 0, p.roi }).ToArray(), k => pts[k].intensity);
    }

    /// <summary>Starts a calculation, feeds the frame twice (one stored, the next starts the checks) and lets it finish.</summary>
    static void Calculate(Action frame)
    {
        Player.Run("click BlindZoneAnalysis.UI_StartCalculate");
        frame();
        frame();
        // The precision pass yields a tenth of a second every five tries, then shows its end for two seconds.
        float scale = Time.timeScale;
        Time.timeScale = 100;
        try { for (int i = 0; i < 1000 && Show("BlindZoneAnalysis.Text_CalculateState") != "[ Ready to calculate ]"; i++) Player.Run("frames 5"); }
        finally { Time.timeScale = scale; }
        Assert.Equal("[ Ready to calculate ]", Show("BlindZoneAnalysis.Text_CalculateState"));
    }

    static void AssertBlindZoneFigures()
    {
        // Theoretical: ROI (1.0 / 0.1) x (1.0 / 0.1) = 100, sparse (0.6 / 0.12) x (1.8 / 0.36) = 25; actual 121 + 36.
        Assert.Equal("125", Show("BlindZoneAnalysis.Text_TheoreticalValue"));
        Assert.Equal("157", Show("BlindZoneAnalysis.Text_ActualValue"));
        Assert.Equal("125.60%", Show("BlindZoneAnalysis.Text_PODValue"));
        Assert.Equal("10.46M", Show("BlindZoneAnalysis.Text_AvgDistanceValue"));
        Assert.Equal("35.41", Show("BlindZoneAnalysis.Text_AvgIntensityValue"));
    }

    [Fact]
    public void BlindZoneGivesTheoreticalActualPodAndPrecisionOfStoredFrames()
    {
        Calculate(() => BlindFrame(3));
        AssertBlindZoneFigures();
        Assert.NotEqual("", Show("BlindZoneAnalysis.Text_PrecisionValue"));
    }

    [Fact]
    public void BlindZoneLeavesOutRoiRejectedPointsAndFollowsTheDefaultRoi()
    {
        // ROI 1 and 2 off: the ROI 2 points far to the left are rejected, also with the FOV filter off.
        Player.Run("click BlindZoneAnalysis.UI_ROISwitch 1", "click BlindZoneAnalysis.UI_ROISwitch 2");
        try { Calculate(() => BlindFrame(3, (At(-5, 0, 20), 2), (At(-6, 1, 20), 2))); }
        finally { Player.Run("click BlindZoneAnalysis.UI_ROISwitch 1", "click BlindZoneAnalysis.UI_ROISwitch 2"); }
        AssertBlindZoneFigures();

        // A right-click makes ROI 1 the one counted at ROI resolution.
        Player.Run("press 1 BlindZoneAnalysis.UI_DefaultRoiSwitch 1");
        try { Calculate(() => BlindFrame(1)); }
        finally { Player.Run("press 1 BlindZoneAnalysis.UI_DefaultRoiSwitch 3"); }
        AssertBlindZoneFigures();
    }

    // ---- dilation ----

    [Fact]
    public void DilationMarksAreasCountsAndRemovesOnlyTheChosenArea()
    {
        // A board of 10 points (ROI 0), 5 above and 4 below it (ROI 1).
        var pts = new List<Vector3>();
        var extra = new List<int>();
        void Row(int n, float y, int roi) { for (int i = 0; i < n; i++) { pts.Add(new Vector3(-0.5f + i * 0.1f, y, 10)); extra.AddRange(new[] { 0, 0, 0, roi }); } }
        Row(10, -3, 0);
        Row(5, -2, 1);
        Row(4, -4, 1);
        // An earlier capture of another frame leaves nothing behind.
        Frame(new[] { new Vector3(3, -3, 10) }, new int[4]);
        Player.Run("set DilateQuantification.CaptruePointsSwitch 1", "set DilateQuantification.CaptruePointsSwitch 0");
        Frame(pts, extra.ToArray());
        try
        {
            Player.Run("set DilateQuantification.CaptruePointsSwitch 1");
            Vector3[] held = Player.Get<DilateQuantification>().PMG.GetComponent<MeshFilter>().mesh.vertices;
            Assert.Equal(pts.Count, held.Length);
            Assert.All(pts.Zip(held), p => Assert.True((p.First - p.Second).magnitude < 1e-4f));
            Player.Run(
                "click DilateQuantification.UI_SelectPoints CenterBoard", Around(pts.Take(10), "0 Z"),
                "click DilateQuantification.UI_SelectPoints UpArea", Around(pts.Skip(10).Take(5), "0 Z"),
                "click DilateQuantification.UI_SelectPoints DownArea", Around(pts.Skip(15), "0 Z"));
            Assert.Equal("9", Show("DilateQuantification.DilatePointsCountValue"));
            // Right-click on the down area, then a drag over everything: only the down marks go, not the
            // up ones that share its marker value.
            Player.Run("press 1 DilateQuantification.UI_SelectPoints DownArea", Around(pts, "0 Z"));
            Assert.Equal("10", Show("DilateQuantification.NormalPointsCountValue"));
            Assert.Equal("5", Show("DilateQuantification.DilatePointsCountValue"));
            Assert.Equal("0.43 rad²", Show("DilateQuantification.NormalPointsAreaValue"));
            Assert.Equal("0.05 rad²", Show("DilateQuantification.DilatePointsAreaValue"));
            Assert.Equal("50.00 %", Show("DilateQuantification.CountRatioValue"));
            Assert.Equal("11.57 %", Show("DilateQuantification.AreaRatioValue"));
            Assert.Equal("[ Mild Dilate ]", Show("DilateQuantification.CalculateState"));
        }
        finally { Player.Run("click DilateQuantification.UI_SelectPoints CenterBoard", "set DilateQuantification.CaptruePointsSwitch 0"); }
    }

    // ---- filter ----

    [Fact]
    public void FilterSpaceBoxToShaderAndConfigCtrlFExtraFilterPerFrameAndSector()
    {
        Material m = Player.Get<MeshesManager>().pointsMaterial[0];
        Settled();
        try
        {
            Player.Run("set PointCloudFilter.SpaceFilterSwitch 1", "click PointCloudFilter.SwitchSpaceFilter true", "set PointCloudFilter.AxisXRangeSlider -5 5");
            Assert.Equal(new Vector4(-5, -100, -100, 0), m.GetVector("_BoxMin"));
            Assert.Equal(new Vector4(5, 100, 100, 0), m.GetVector("_BoxMax"));
            Assert.Equal(1f, m.GetFloat("_UseBoxFilter"));
            Assert.Equal("-5/-100/-100", Show("SysConfig.FilterBoxMin"));
            Assert.Equal("5", Show("PointCloudFilter.AxisXRangeMax"));
            Player.Run("key LeftControl+F");
            Assert.Equal("False", Show("PointCloudFilter.EnableSpaceFilter"));
            Assert.Equal(0f, m.GetFloat("_UseBoxFilter"));

            // Channel 2 off, ROI 1 off, intensities 0..50: of 12 points (channel i % 4, ROI i % 3, the
            // last at intensity 100) points 0, 3, 5, 8 and 9 are kept; the others are blanked.
            var pts = Enumerable.Range(0, 12).Select(i => new Vector3(i * 0.1f, -3, 10)).ToList();
            Player.Run("set PointCloudFilter.ExtraFilterSwitch 1", "set FilterChannel2 0", "set PointCloudFilter.ROI1Switch 0", "set PointCloudFilter.IntensityRangeSlider 0 50");
            Frame(pts, Enumerable.Range(0, 12).SelectMany(i => new[] { i % 4, 0, 0, i % 3 }).ToArray(), k => k < 11 ? 10 : 100);
            Assert.Equal("5", Show("PointCloud.PointCountAfterFilter"));
            Assert.Equal(new[] { 0, 3, 5, 8, 9 }, Enumerable.Range(0, 12).Where(i => PointCloud.Instance.CurrentFramePMI.points[i] != Vector3.zero));

            // The FOV volume: -30..50 degrees drawn as a sector of +-40 turned by 10, from 5 to 50 m.
            Player.Run("click PointCloudFilter.SwitchSpaceFilter false", "set PointCloudFilter.SpaceFilterSwitch 1", "set PointCloudFilter.HorizontalRangeSlider -30 50",
                "set PointCloudFilter.VerticalRangeSlider -10 20", "set PointCloudFilter.DistanceRangeSlider 5 50", "click PointCloudFilter.HideOrShowAreaGameObject true");
            Assert.Equal("-30/-10/5", Show("SysConfig.FilterFOVMin"));
            Assert.Equal(10f, PointCloudFilter.Instance.FOVGameObject.transform.localEulerAngles.y, 3);
            Vector3[] v = PointCloudFilter.Instance.FOVGameObject.GetComponent<MeshFilter>().mesh.vertices;
            Assert.Equal(36, v.Length);
            Assert.Equal(50 * Mathf.Sin(-40 * Mathf.Deg2Rad), v[0].x, 3);
            Assert.Equal(50 * Mathf.Sin(20 * Mathf.Deg2Rad), v[0].y, 3);
            Assert.Equal(-5 * Mathf.Sin(10 * Mathf.Deg2Rad), v[2].y, 3);
        }
        finally
        {
            Player.Run("click PointCloudFilter.HideOrShowAreaGameObject false", "set PointCloudFilter.SpaceFilterSwitch 0", "set PointCloudFilter.ExtraFilterSwitch 0", "set FilterChannel2 1",
                "set PointCloudFilter.ROI1Switch 1", "set PointCloudFilter.IntensityRangeSlider 0 255", "set PointCloudFilter.AxisXRangeSlider -100 100",
                "set PointCloudFilter.HorizontalRangeSlider -180 180", "set PointCloudFilter.VerticalRangeSlider -90 90", "set PointCloudFilter.DistanceRangeSlider 0 200");
        }
    }

    [Fact]
    public void FilterTypedMaximumIsClampedIntoTheSliderShaderAndConfig()
    {
        Settled();
        try
        {
            Player.Run("set PointCloudFilter.AxisYRangeSlider -5 5");
            // Above the slider's end: the end.
            Player.Run("set PointCloudFilter.AxisYRangeMax 150");
            Assert.Equal("-5 100", Show("PointCloudFilter.AxisYRangeSlider"));
            Assert.Equal("100", Show("PointCloudFilter.AxisYRangeMax"));
            Assert.Equal(100f, MeshesManager.Instance.pointsMaterial[0].GetVector("_BoxMax").y);
            // Below the minimum: one above it.
            Player.Run("set PointCloudFilter.AxisYRangeMax -50");
            Assert.Equal("-5 -4", Show("PointCloudFilter.AxisYRangeSlider"));
            Assert.Equal("-4", Show("PointCloudFilter.AxisYRangeMax"));
            Assert.Equal("-4", Show("SysConfig.FilterBoxMax").Split('/')[1]);
            // Not a number: a notice, and the field shows the maximum again.
            Assert.Contains("Please enter numbers", Player.Run("set PointCloudFilter.AxisYRangeMax abc"));
            Assert.Equal("-4", Show("PointCloudFilter.AxisYRangeMax"));
            Assert.Equal(-4f, MeshesManager.Instance.pointsMaterial[0].GetVector("_BoxMax").y);
        }
        finally { Player.Run("set PointCloudFilter.AxisYRangeSlider -100 100"); }
    }

    sealed class Tolerance : IEqualityComparer<float>
    {
        readonly float d;
        public Tolerance(float d) { this.d = d; }
        public bool Equals(float a, float b) => Math.Abs(a - b) <= d;
        public int GetHashCode(float f) => 0;
    }
}
