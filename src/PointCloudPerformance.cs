/*
 * Drives the performance-analysis panel of a point-cloud viewer. Each frame, Update checks that
 * the Analysis panel and its Performance page are open and copies frame and point rates from
 * DataMonitor into labels. While M is held, it picks point A on left mouse press and point B on
 * release from the points under the cursor, then fills the position, angle, distance and laser
 * readouts. Other code feeds region statistics through the ValueUpdate_Selections overloads, and
 * fills the three AR lists before calling CalculateAngleResolution, which turns those samples into
 * min/max/average angular steps. OutPutPerformanceReport appends whichever label groups hold text
 * to a report file.
 */
using BestHTTP.Examples.Websockets;
using Crosstales.FB;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using VolumetricLines;
using DG.Tweening;

public class PointCloudPerformance : MonoBehaviour
{
    /// <summary>
    /// The two marker transforms placed at the picked points; the laser is stretched between their
    /// stored positions once both exist.
    /// </summary>
    public Transform DistancePointA, DistancePointB;
    public VolumetricLineBehavior Laser;

    /// <summary>
    /// Vector3.zero doubles as "no point picked": Update, CarculateDistance's callers and
    /// ResetAngleMeasurement all test or set it, so a real point exactly at the origin is treated
    /// as absent.
    /// </summary>
    [HideInInspector] public Vector3 DistancePointAPosition = new Vector3(0.0f, 0.0f, 0.0f);
    [HideInInspector] public Vector3 DistancePointBPosition = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// Set by the first instance to wake; a later instance leaves it pointing at the first.
    /// </summary>
    public static PointCloudPerformance Instance;

    /// <summary>
    /// Recomputed every frame in Update; rate refresh and point picking run only while it is true.
    /// </summary>
    [HideInInspector] public bool IsPerformancePage;

    public TextMeshProUGUI FramesPerSecondValue;         // 每秒帧数
    public TextMeshProUGUI PointsPerSecondValue;         // 每秒点数
    public TextMeshProUGUI PointsPerDegreeSquare;        // 区域点密度

    public TextMeshProUGUI DistanceValue;                // 范围统计
    public TextMeshProUGUI ThicknessValue;               // 厚度统计
    public TextMeshProUGUI HorizontalAR;                 // 水平角分辨率
    public TextMeshProUGUI VerticalAR;                   // 垂直角分辨率

    public TextMeshProUGUI PositionValueA;               // 点坐标A
    public TextMeshProUGUI PositionValueB;               // 点坐标B
    public TextMeshProUGUI H_AngleValueA;                // 水平角
    public TextMeshProUGUI H_AngleValueB;                // 水平角
    public TextMeshProUGUI V_AngleValueA;                // 垂直角
    public TextMeshProUGUI V_AngleValueB;                // 垂直角
    public TextMeshProUGUI DistanceBetweenTwoPointsValue;// 两点距离
    public TextMeshProUGUI AngleBetweenTwoPointsValue;   // 两点角度

    public TextMeshProUGUI AverageRIValue;               // 平均反射/强度
    public TextMeshProUGUI StandardDeviationRIValue;     // 反射/强度标准差

    /// <summary>
    /// Assigned in OutPutPerformanceReport just before the file is opened.
    /// </summary>
    string ReportPath;

    /// <summary>
    /// Samples of the selected region, read by index alongside ARScanLineList and ARScanIndexList,
    /// so entry i of each list describes the same sample; all three are emptied after a successful
    /// CalculateAngleResolution.
    /// </summary>
    [HideInInspector] public List<Vector3> ARVec3List;
    [HideInInspector] public List<int> ARScanLineList;
    [HideInInspector] public List<int> ARScanIndexList;
    /// <summary>
    /// Points of the current scan-line run in CalculateAngleResolution, kept so the first point of
    /// the next line can be compared against the whole previous line.
    /// </summary>
    List<Vector3> ARVec3List_ForLine;

    private void Awake()
    {
        if (Instance == null) Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (PanelState.Instance.IsPanelOpened(PanelState.FunctionPanels.Analysis)
            && PanelState.Instance.IsPanelOpened(PanelState.AnalysisEnum.Performance))
        {
            IsPerformancePage = true;
        }
        else
        {
            IsPerformancePage = false;
        }

        if (IsPerformancePage)
        {
            // Rates refresh before the M-key check, so they keep updating even when the pointer is
            // over UI and the method returns early below.
            ValueUpdate_Quantity();

            if (Input.GetKey(KeyCode.M))//按下M键
            {
                // Clicks landing on UI elements are ignored; this returns from Update entirely.
                if (EventSystem.current.IsPointerOverGameObject()) return;

                bool IsChinese = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese;

                if (Input.GetMouseButtonDown(0))//鼠标点下
                {
                    // Each press starts a new measurement: both markers, the laser and all
                    // precision labels are cleared and B is reset to zero before A is picked.
                    ResetAngleMeasurement();

                    Camera mainCamera = Camera.main;
                    // Searches a 10 by 10 pixel screen rectangle centred on the cursor (5 pixels
                    // each way) for the first cloud point; zero comes back when none is found.
                    DistancePointAPosition = MeshesManager.Instance.GetFirstPointsInRect(mainCamera,
                        Input.mousePosition + new Vector3(-5, 5, 0),
                        Input.mousePosition + new Vector3(5, -5, 0));
                    DistancePointA.position = DistancePointAPosition;
                    if (DistancePointAPosition != Vector3.zero)
                    {
                        Vector3 v_3 = new Vector3();
                        v_3 = DistancePointA.position;
                        // Coordinates are printed in y, x, z order, e.g. a point at (1, 2, 3)
                        // shows as "(2.00,1.00,3.00)".
                        PositionValueA.text = "(" + v_3.y.ToString("F2") + "," + v_3.x.ToString("F2") + "," + v_3.z.ToString("F2") + ")";
                        CarculateAngles(DistancePointA.position, H_AngleValueA, V_AngleValueA);
                        DistancePointA.gameObject.SetActive(true);
                        // Turning each marker toward the other keeps both facing along the A–B
                        // line.
                        DistancePointA.LookAt(DistancePointB);
                        DistancePointB.LookAt(DistancePointA);
                    }
                    else
                    {
                        PositionValueA.text = "";
                        DistancePointA.gameObject.SetActive(false);
                        // Hiding the laser here keeps a line from an earlier pair from staying
                        // visible.
                        Laser.gameObject.SetActive(false);
                    }

                    if (DistancePointAPosition != Vector3.zero && DistancePointBPosition != Vector3.zero)
                    {
                        DistanceBetweenTwoPointsValue.text = CarculateDistance().ToString("F5");
                        AngleBetweenTwoPointsValue.text = Vector3.Angle(DistancePointAPosition, DistancePointBPosition).ToString("F5");
                    }
                }
                else if (Input.GetMouseButtonUp(0))//鼠标抬起
                {
                    Camera mainCamera = Camera.main;
                    // B uses the same 10 by 10 pixel search at the release position, so dragging
                    // from one point to another measures between them.
                    DistancePointBPosition = MeshesManager.Instance.GetFirstPointsInRect(mainCamera,
                        Input.mousePosition + new Vector3(-5, 5, 0),
                        Input.mousePosition + new Vector3(5, -5, 0));
                    DistancePointB.position = DistancePointBPosition;
                    if (DistancePointBPosition != Vector3.zero)
                    {
                        Vector3 v_3 = new Vector3();
                        v_3 = DistancePointB.position;
                        PositionValueB.text = "(" + v_3.y.ToString("F2") + "," + v_3.x.ToString("F2") + "," + v_3.z.ToString("F2") + ")";
                        CarculateAngles(DistancePointB.position, H_AngleValueB, V_AngleValueB);
                        DistancePointB.gameObject.SetActive(true);
                        DistancePointB.LookAt(DistancePointA);
                        DistancePointA.LookAt(DistancePointB);
                        // web
                        WebConnection.Instance.DCInfoCheckAndRecord(true, DistancePointAPosition.x, DistancePointAPosition.y, DistancePointAPosition.z);
                        WebConnection.Instance.DCInfoCheckAndRecord(false, DistancePointBPosition.x, DistancePointBPosition.y, DistancePointBPosition.z);
                    }
                    else
                    {
                        PositionValueB.text = "";
                        DistancePointB.gameObject.SetActive(false);
                        Laser.gameObject.SetActive(false);
                    }

                    // CarculateDistance also turns the laser on, so it must run here for the line
                    // to appear. The angle is between the two position vectors as seen from the
                    // origin, e.g. (1,0,0) and (0,0,1) give 90°.
                    if (DistancePointAPosition != Vector3.zero && DistancePointBPosition != Vector3.zero)
                    {
                        DistanceBetweenTwoPointsValue.text = CarculateDistance().ToString("F5") + (IsChinese ? " 米" : " M");
                        AngleBetweenTwoPointsValue.text = Vector3.Angle(DistancePointAPosition, DistancePointBPosition).ToString("F5") + "°";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes a point's signed horizontal and vertical angles from +Z: horizontal is the angle
    /// between its x-z projection and forward, negative unless x &gt; 0; vertical is the same in
    /// the y-z plane using y. Example: (-1, 1, 1) gives "-45.00°" horizontal and "45.00°" vertical.
    /// </summary>
    void CarculateAngles(Vector3 V3, TextMeshProUGUI HAngle, TextMeshProUGUI VAngle)
    {
        Vector3 tempV = new Vector3(V3.x, 0, V3.z);
        HAngle.text = V3.x > 0 ? Vector3.Angle(tempV, Vector3.forward).ToString("f2") + "°" : "-" + Vector3.Angle(tempV, Vector3.forward).ToString("f2") + "°";
        tempV = new Vector3(0, V3.y, V3.z);
        VAngle.text = V3.y > 0 ? Vector3.Angle(tempV, Vector3.forward).ToString("f2") + "°" : "-" + Vector3.Angle(tempV, Vector3.forward).ToString("f2") + "°";
    }

    /// <summary> 计算点数和角度之比 </summary>
    public float CarculatePPD2(Vector3 VA, Vector3 VB, int PointCount)
    {
        // Each corner's signed angles are found as in CarculateAngles, then each pair is swapped
        // so A holds the larger value, making both spans non-negative. Result is points per square
        // degree: corners at (10°, 5°) and (-10°, -5°) span 20° by 10°, so 1000 points give 1000 /
        // 200 = 5. If the corners share either angle the area is zero and the float division gives
        // infinity or NaN.
        Vector3 tempV = new Vector3(VA.x, 0, VA.z);
        float AHA = VA.x > 0 ? Vector3.Angle(tempV, Vector3.forward) : -Vector3.Angle(tempV, Vector3.forward);
        tempV = new Vector3(0, VA.y, VA.z);
        float AVA = VA.y > 0 ? Vector3.Angle(tempV, Vector3.forward) : -Vector3.Angle(tempV, Vector3.forward);
        tempV = new Vector3(VB.x, 0, VB.z);
        float BHA = VB.x > 0 ? Vector3.Angle(tempV, Vector3.forward) : -Vector3.Angle(tempV, Vector3.forward);
        tempV = new Vector3(0, VB.y, VB.z);
        float BVA = VB.y > 0 ? Vector3.Angle(tempV, Vector3.forward) : -Vector3.Angle(tempV, Vector3.forward);

        if (AHA < BHA)
        {
            float f = AHA;
            AHA = BHA;
            BHA = f;
        }
        if (AVA < BVA)
        {
            float f = AVA;
            AVA = BVA;
            BVA = f;
        }

        float Area = (AHA - BHA) * (AVA - BVA);
        return PointCount / Area;
    }

    /// <summary>
    /// Besides returning the A–B distance, turns the laser on and stretches it between the two
    /// stored positions, so every caller that shows a distance also shows the line.
    /// </summary>
    float CarculateDistance()
    {
        float distance = Vector3.Distance(DistancePointAPosition, DistancePointBPosition);

        Laser.gameObject.SetActive(true);
        Laser.StartPos = DistancePointAPosition;
        Laser.EndPos = DistancePointBPosition;

        return distance;
    }

    /// <summary>
    /// Called every frame while the performance page is open; values appear exactly as their
    /// ToString formats them.
    /// </summary>
    void ValueUpdate_Quantity()
    {
        FramesPerSecondValue.text = DataMonitor.Instance.Frequency_GeneralDataFrequency.ToString();
        PointsPerSecondValue.text = DataMonitor.Instance.Overall_PointSpeed.ToString();
    }
    /// <summary>
    /// Distance and Thickness arrive preformatted and only gain a language-dependent unit; the
    /// reflectance/intensity mean and deviation are rounded to whole numbers.
    /// </summary>
    public void ValueUpdate_Selections(string Distance, string Thickness, float PPD2, float AverageRI, float SDRI)
    {
        bool IsChinese = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese;

        DistanceValue.text = Distance + (IsChinese ? " (米)" : " (M)");
        ThicknessValue.text = Thickness + (IsChinese ? " (米)" : " (M)");
        AverageRIValue.text = AverageRI.ToString("F0");
        StandardDeviationRIValue.text = SDRI.ToString("F0");
        PointsPerDegreeSquare.text = PPD2.ToString();
    }

    /// <summary>
    /// Overload for the angular-resolution labels, adding a degree unit in the current language.
    /// </summary>
    public void ValueUpdate_Selections(string Horizontal, string Vertical)
    {
        bool IsChinese = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese;
        HorizontalAR.text = Horizontal + (IsChinese ? " (度)" : " (°)");
        VerticalAR.text = Vertical + (IsChinese ? " (度)" : " (°)");
    }

    /// <summary>
    /// Resets the fitted plane and blanks the region labels; the reflectance/intensity labels keep
    /// their text.
    /// </summary>
    public void ReseSelectionsPerformance()
    {
        FitPlane.Instance.ResetFitPlane();
        HorizontalAR.text = VerticalAR.text = DistanceValue.text = PointsPerDegreeSquare.text = ThicknessValue.text = "";
    }

    /// <summary>
    /// Zeroing the stored positions is what marks both points as unpicked for the checks in Update.
    /// </summary>
    public void ResetAngleMeasurement()
    {
        DistancePointA.gameObject.SetActive(false);
        DistancePointB.gameObject.SetActive(false);
        DistancePointA.transform.position = DistancePointAPosition = Vector3.zero;
        DistancePointB.transform.position = DistancePointBPosition = Vector3.zero;
        Laser.gameObject.SetActive(false);
        DistanceBetweenTwoPointsValue.text
            = AngleBetweenTwoPointsValue.text
            = PositionValueA.text
            = PositionValueB.text
            = H_AngleValueA.text
            = V_AngleValueA.text
            = H_AngleValueB.text
            = V_AngleValueB.text = "";
    }

    public void OutPutPerformanceReport()
    {
        // The file is appended to rather than overwritten, so repeated exports accumulate in one
        // file under StreamingAssets.
        ReportPath = Application.streamingAssetsPath + "/PerformanceReport.txt";
        using (FileStream reportFile = new FileStream(ReportPath, FileMode.Append, FileAccess.Write))
        {
            StreamWriter sw = new StreamWriter(reportFile);

            // Each section is written only when its labels hold text, so an unused measurement
            // leaves its heading out.
            if (!string.IsNullOrEmpty(FramesPerSecondValue.text) || !string.IsNullOrEmpty(PointsPerSecondValue.text))
            {
                sw.WriteLine("------------------------------" + ("   Point cloud quantity   ") + "------------------------------");
                sw.WriteLine("Frames / Second: " + FramesPerSecondValue.text + " | Points / Second: " + PointsPerSecondValue.text);
            }

            // The area section is keyed on DistanceValue alone, so its other lines print whatever
            // those labels hold, possibly empty.
            if (!string.IsNullOrEmpty(DistanceValue.text))
            {
                sw.WriteLine("------------------------------" + ("     Area performance    ") + "------------------------------");
                sw.WriteLine("Points / Degree²: " + PointsPerDegreeSquare.text);
                sw.WriteLine("Average Reflectance / Intensity: " + AverageRIValue.text + " | SD Reflectance / Intensity: " + StandardDeviationRIValue.text);
                sw.WriteLine("Distance Statistics (Min/Max/Avg): " + DistanceValue.text);
                sw.WriteLine("Thickness Statistics (Min/Max/Avg): " + ThicknessValue.text);
                sw.WriteLine("Horizontal Angle Resolution (Min/Max/Avg): " + HorizontalAR.text);
                sw.WriteLine("Vertical Angle Resolution (Min/Max/Avg): " + VerticalAR.text);
            }

            if (!string.IsNullOrEmpty(PositionValueA.text) || !string.IsNullOrEmpty(PositionValueB.text))
            {
                sw.WriteLine("------------------------------" + (" Precision performance ") + "------------------------------");
                sw.WriteLine("Position A: " + PositionValueA.text + " | Position B: " + PositionValueB.text);
                sw.WriteLine("Horizontal Angle A: " + H_AngleValueA.text + " | Horizontal Angle B: " + H_AngleValueB.text);
                sw.WriteLine("Vertical Angle A: " + V_AngleValueA.text + " | Vertical Angle B: " + V_AngleValueB.text);
                sw.WriteLine("Distance Between Two Points: " + DistanceBetweenTwoPointsValue.text);
                sw.WriteLine("Angle Between Two Points: " + AngleBetweenTwoPointsValue.text);
            }

            // Closing the writer flushes its buffer before the stream is disposed and the file is
            // shown.
            sw.Close();
        }

        // The path goes to FileBrowser.ShowFile only after the file has been written and closed.
        FileBrowser.ShowFile(ReportPath);
    }

    /// <summary>
    /// Needs at least three samples; otherwise it notifies the user and returns with the lists
    /// untouched. It then picks one of two estimates depending on whether scan-line data is present
    /// and writes min / max / average to the two labels.
    /// </summary>
    public void CalculateAngleResolution()
    {
        //计算统计模式下的分算率
        if (ARVec3List.Count < 3)
        {
            Global.Instance.Notifications("性能分析", "采样数据不足,请重新选择采样区域", "Performance Analysis", "The sampling data is insufficient, please reselect the sampling area", true);
            return;
        }

        bool IsChinese = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese;

        // In the scan-line branch, zero in max_ and min_ means "not yet set", which is why both
        // comparisons there also accept the zero case.
        float angle_H, angle_V, max_H = 0, min_H = 0, max_V = 0, min_V = 0, total_H = 0, total_V = 0, TempH = 0, TempV = 0;
        int count_H = 0, count_V = 0;
        bool noLine = false;
        // Samples whose first two scan-line and index entries are all zero are treated as carrying
        // no scan-line data; this reads index 1 of both lists, so each needs at least two entries.
        if (ARScanLineList[0] == 0 && ARScanIndexList[0] == 0 && ARScanLineList[1] == 0 && ARScanIndexList[1] == 0)
        {
            noLine = true;
        }
        else
        {
            noLine = false;
        }

        if (noLine)
        {
            float maxH = 0, minH = 0, maxV = 0, minV = 0;

            int lineH = 0, lineV = 0, lineHF = 0, lineVF = 0;
            // Without scan lines, only the angular extent of the samples is known: this loop finds
            // the min and max signed horizontal and vertical angle over all points.
            for (int i = 1; i < ARVec3List.Count; i++)
            {
                Vector3 vector3 = ARVec3List[i];
                Vector3 SubvectorLast = ARVec3List[i - 1];
                // The range is seeded from the first point's angle.
                if (i == 1)
                {
                    maxH = minH = CalculateAngle(SubvectorLast, true);
                }
                if (i == 1)
                {
                    maxV = minV = CalculateAngle(SubvectorLast, false);
                }

                TempH = CalculateAngle(vector3, true);
                if (TempH > maxH)
                {
                    maxH = TempH;
                }
                if (TempH < minH)
                {
                    minH = TempH;
                }
                TempV = CalculateAngle(vector3, false);
                if (TempV > maxV)
                {
                    maxV = TempV;
                }
                if (TempV < minV)
                {
                    minV = TempV;
                }
            }

            // Assumes the points sit on a regular grid filling the extent: with ratio = V span / H
            // span, sqrt(N / ratio) columns by that times ratio rows hold N points. Floored and
            // ceiled counts give the largest and smallest step, and the unrounded counts give the
            // average. Example: H 10°, V 5°, N 210 gives ratio 0.5 and sqrt(420) ≈ 20.49, so 20 or
            // 21 columns and 10 or 11 rows; H steps 0.5 / 0.476 / 0.488, V steps 0.5 / 0.455 /
            // 0.488.
            float TestH, TestV, ActualRatio;
            TestH = maxH - minH;
            TestV = maxV - minV;
            ActualRatio = TestV / TestH;
            int numberOfPoint = ARVec3List.Count;
            lineH = Mathf.FloorToInt(Mathf.Sqrt(numberOfPoint / ActualRatio));
            lineHF = Mathf.FloorToInt(lineH * ActualRatio);
            lineV = Mathf.CeilToInt(Mathf.Sqrt(numberOfPoint / ActualRatio));
            lineVF = Mathf.CeilToInt(lineV * ActualRatio);
            float FloatH, FloatV;
            FloatH = Mathf.Sqrt(numberOfPoint / ActualRatio);
            FloatV = FloatH * ActualRatio;
            max_H = TestH / lineH;
            min_H = TestH / lineV;
            TempH = TestH / FloatH;
            max_V = TestV / lineHF;
            min_V = TestV / lineVF;
            TempV = TestV / FloatV;
        }
        else
        {
            // Scan-line branch: consecutive samples on the same line give horizontal steps, and
            // each change of line gives one vertical step from the new line's first sample to the
            // nearest point of the previous run.
            ARVec3List_ForLine = new List<Vector3>();
            for (int i = 1; i < ARVec3List.Count; i++)
            {
                Vector3 vector3 = ARVec3List[i];
                Vector3 SubvectorLast = ARVec3List[i - 1];
                if (ARScanLineList[i] == ARScanLineList[i - 1])
                {
                    //水平
                    angle_H = CalculateAngle(vector3, SubvectorLast, true);
                    // Steps outside 0.01°–0.3° are skipped, and that pair is not added to the
                    // current run.
                    if (angle_H > 0.3f || angle_H < 0.01f)
                    {
                        Debug.Log("No Suitable Value");
                        continue;
                    }
                    count_H++;
                    if (angle_H > max_H || max_H == 0)
                    {                          //找最大值
                        max_H = angle_H;
                    }
                    if (angle_H < min_H || min_H == 0)
                    {                          //找最小值
                        min_H = angle_H;
                    }
                    total_H += angle_H;                                //求总和
                    // A run starts with the earlier sample of its first pair, so after a line
                    // change the new line's first point is included once the next same-line pair
                    // arrives.
                    if (ARVec3List_ForLine.Count == 0)
                    {                        //填入数据
                        ARVec3List_ForLine.Add(SubvectorLast);
                    }
                    ARVec3List_ForLine.Add(vector3);
                }
                else
                {
                    //垂直
                    angle_V = CalculateAngle(vector3, ARVec3List_ForLine, false);
                    // The vertical step is the smallest y-z plane angle between the new line's
                    // first sample and any point of the previous run; an empty run yields 100,
                    // which this filter rejects.
                    if (angle_V > 0.3f || angle_V < 0.01f)
                    {
                        Debug.Log("No Suitable Value");
                        // The run is cleared whether or not the step is used, so each line change
                        // starts a fresh run.
                        ARVec3List_ForLine.Clear();
                        continue;
                    }
                    count_V++;
                    if (angle_V > max_V || max_V == 0)
                    {                          //找最大值
                        max_V = angle_V;
                    }
                    if (angle_V < min_V || min_V == 0)
                    {                          //找最小值
                        min_V = angle_V;
                    }
                    total_V += angle_V;                                //求总和
                    ARVec3List_ForLine.Clear();
                }
            }
            //求平均
            TempH = total_H / count_H;
            // If no step passed the filter, the count is zero and this float division gives NaN
            // for that average.
            TempV = total_V / count_V;
        }

        if (IsChinese)
        {
            HorizontalAR.text = min_H.ToString("F4") + " / " + max_H.ToString("F4") + " / " + TempH.ToString("F4") + " (度)";
            VerticalAR.text = min_V.ToString("F4") + " / " + max_V.ToString("F4") + " / " + TempV.ToString("F4") + " (度)";
        }
        else
        {
            HorizontalAR.text = min_H.ToString("F4") + " / " + max_H.ToString("F4") + " / " + TempH.ToString("F4") + " (°)";
            VerticalAR.text = min_V.ToString("F4") + " / " + max_V.ToString("F4") + " / " + TempV.ToString("F4") + " (°)";
        }

        // Emptied so the next selection fills all three lists from scratch.
        ARVec3List.Clear();
        ARScanLineList.Clear();
        ARScanIndexList.Clear();
    }

    //水平为true，垂直为false
    private float CalculateAngle(Vector3 vector1, Vector3 vector2, bool IsHorizontal)
    {
        // Projects both vectors onto the x-z plane for horizontal or the y-z plane for vertical
        // and returns the unsigned angle between them, e.g. (1,0,1) and (0,0,1) horizontally give
        // 45.
        Vector3 vector3 = new Vector3(IsHorizontal ? vector1.x : 0, IsHorizontal ? 0 : vector1.y, vector1.z);
        return Vector3.Angle(new Vector3(IsHorizontal ? vector2.x : 0, IsHorizontal ? 0 : vector2.y, vector2.z), vector3);
    }

    private float CalculateAngle(Vector3 vector, bool IsHorizontal)
    {
        // Same projection as the two-vector overload, measured from +Z.
        Vector3 vector3 = new Vector3(IsHorizontal ? vector.x : 0, IsHorizontal ? 0 : vector.y, vector.z);
        // Signed as in CarculateAngles, so a selection across the forward axis keeps its full span.
        return (IsHorizontal ? vector.x : vector.y) > 0 ? Vector3.Angle(Vector3.forward, vector3) : -Vector3.Angle(Vector3.forward, vector3);
    }

    //水平为true，垂直为false
    private float CalculateAngle(Vector3 vector1, List<Vector3> vector2, bool IsHorizontal)
    {
        // Returns the smallest projected angle between vector1 and any list entry; 100 is the
        // start value, so an empty list returns 100.
        Vector3 vector3 = new Vector3(IsHorizontal ? vector1.x : 0, IsHorizontal ? 0 : vector1.y, vector1.z);
        float MinAngle = 100;
        float temp;
        for (int i = 0; i < vector2.Count; i++)
        {
            temp = Vector3.Angle(new Vector3(IsHorizontal ? vector2[i].x : 0, IsHorizontal ? 0 : vector2[i].y, vector2[i].z), vector3);
            if (MinAngle > temp)
                MinAngle = temp;
        }
        Debug.Log("calculate " + vector2.Count + " points in last line, min angle is " + MinAngle);
        return MinAngle;
    }
}
