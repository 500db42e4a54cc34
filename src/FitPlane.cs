/*
 * Fits planes to 3D point lists and shows each result as a placed, scaled scene object, with its
 * normal, RMS distance and thickness in UI text. One path samples random point triples
 * RANSAC-style from Vector3List_RANSAC and keeps the triple with the highest inlier rate. It then
 * refits those inliers by least squares through CalculateOLS and the matrix helpers below, and
 * reports both planes plus a pie chart of inlier and removed rates. A variant of that path sends
 * distance statistics to PointCloudPerformance instead, and a third path fits Vector3List_OLS
 * directly. All paths reuse the one Plane field FitPlane_Plane, so each reads the normal it needs
 * before the next Set3Points, and each object's visibility after a fit follows its CanvasGroup
 * alpha.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Michsky.UI.ModernUIPack;
using DG.Tweening;

public class FitPlane : MonoBehaviour
{
    //真正輸出及進行計算的平面
    private Plane FitPlane_Plane;


    /// <summary>
    /// Each display object is only toggled active itself; the fit methods move, rotate and scale
    /// its parent transform, placing it at the inliers' centroid, facing the plane normal and
    /// scaled by the inliers' extent.
    /// </summary>
    public GameObject FitPlane_Object_RANSAC;
    public GameObject FitPlane_Object_RANSACWithOLS;
    public GameObject FitPlane_Object_OLS;

    public TextMeshProUGUI TMP_Normal_RANSAC;
    public TextMeshProUGUI TMP_Normal_RANSACWithOLS;
    public TextMeshProUGUI TMP_Normal_OLS;

    public TextMeshProUGUI TMP_Variance_RANSAC;
    public TextMeshProUGUI TMP_Variance_RANSACWithOLS;
    public TextMeshProUGUI TMP_Variance_OLS;

    public TextMeshProUGUI TMP_Thickness_RANSAC;
    public TextMeshProUGUI TMP_Thickness_RANSACWithOLS;
    public TextMeshProUGUI TMP_Thickness_OLS;
    public TextMeshProUGUI TMP_Tip2;


    string balabala1, balabala2, balabala3;
    /// <summary>
    /// Slice 0 receives the best RANSAC inlier rate, slice 2 the share of points farther than 0.1
    /// from the plane, and slice 1 whatever remains of 100, all as whole percentages.
    /// </summary>
    public PieChart PC_FitRate;

    /// <summary>
    /// Input point lists, created empty in Start and filled by other code before a fit is
    /// requested. Every fit method does nothing while its list holds fewer than three points, and
    /// the RANSAC methods rebuild Vector3List_RANSACWithOLS to hold the inliers of the best sample.
    /// </summary>
    [HideInInspector]
    public List<Vector3> Vector3List_RANSAC;
    [HideInInspector]
    public List<Vector3> Vector3List_RANSACWithOLS;
    [HideInInspector]
    public List<Vector3> Vector3List_OLS;

    //Fitting Plane
    private int RandomPointA;
    /// <summary>
    /// Indices into Vector3List_RANSAC: the Random fields hold the current sample and the Final
    /// fields the best sample so far. Because they are fields, the Final indices keep their values
    /// between calls and change only when a trial beats that call's best inlier rate.
    /// </summary>
    private int RandomPointB;
    private int RandomPointC;
    private int FinalPointA;
    private int FinalPointB;
    private int FinalPointC;

    /// <summary>
    /// Normals most recently written to the UI, one per fit kind.
    /// </summary>
    private Vector3 NormalVector3_RANSAC;
    private Vector3 NormalVector3_RANSACWithOLS;
    private Vector3 NormalVector3_OLS;

    /// <summary>
    /// Each group's alpha also serves as the stored visibility choice: after a fit, a plane object
    /// is activated only when its group's alpha is exactly 1.
    /// </summary>
    public CanvasGroup CanvasGroup_RANSACWithOLS, CanvasGroup_RANSAC, CanvasGroup_OLS;

    public static FitPlane Instance;



    private void Awake()
    {
        // Only the first instance to wake registers itself, so a later copy in the scene leaves
        // Instance pointing at the first.
        if (Instance == null)
        {
            Instance = this;
        }
    }



    // Start is called before the first frame update
    void Start()
    {
        // Plane objects stay hidden until a fit places them.
        FitPlane_Object_RANSAC.SetActive(false);
        FitPlane_Object_RANSACWithOLS.SetActive(false);
        FitPlane_Object_OLS.SetActive(false);

        // The fit methods read these lists' Count, so they rely on Start having created them.
        Vector3List_RANSAC = new List<Vector3>();
        Vector3List_RANSACWithOLS = new List<Vector3>();
        Vector3List_OLS = new List<Vector3>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Type 0 toggles the RANSAC+OLS plane, 1 the RANSAC plane and 2 the OLS plane; any other value
    /// does nothing. Showing fades the group to 1 over 0.3 seconds and hiding fades it to 0.3;
    /// because the fit methods test alpha == 1, a group counts as shown only once its fade to 1 has
    /// finished.
    /// </summary>
    public void HideOrShowPlane(int Type)
    {
        switch (Type)
        {
            case 0:
                // activeSelf is read before SetActive, so both the fade target and the new state
                // come from the old state: an active object fades its group to 0.3 and is hidden.
                bool OpenOrClose_RANSACWithOLS = FitPlane_Object_RANSACWithOLS.activeSelf;
                CanvasGroup_RANSACWithOLS.DOFade(OpenOrClose_RANSACWithOLS ? 0.3f : 1f, 0.3f);
                FitPlane_Object_RANSACWithOLS.SetActive(!OpenOrClose_RANSACWithOLS);

                break;
            case 1:
                bool OpenOrClose_RANSAC = FitPlane_Object_RANSAC.activeSelf;
                CanvasGroup_RANSAC.DOFade(OpenOrClose_RANSAC ? 0.3f : 1f, 0.3f);
                FitPlane_Object_RANSAC.SetActive(!OpenOrClose_RANSAC);
                break;
            case 2:

                bool OpenOrClose_OLS = FitPlane_Object_OLS.activeSelf;
                CanvasGroup_OLS.DOFade(OpenOrClose_OLS ? 0.3f : 1f, 0.3f);
                FitPlane_Object_OLS.SetActive(!OpenOrClose_OLS);
                break;
        }
    }

    /// <summary>
    /// Hides all three objects but leaves each group's alpha unchanged, so the next fit shows again
    /// every object whose group is still at alpha 1.
    /// </summary>
    public void ResetFitPlane()
    {
        FitPlane_Object_RANSACWithOLS.SetActive(false);
        FitPlane_Object_RANSAC.SetActive(false);
        FitPlane_Object_OLS.SetActive(false);
    }


    /// <summary>
    /// Fades every group back to 1 without activating any object; the objects appear when a later
    /// fit runs after the fades finish.
    /// </summary>
    public void ShowPlane()
    {
        CanvasGroup_RANSACWithOLS.DOFade(1f, 0.3f);
        CanvasGroup_RANSAC.DOFade(1f, 0.3f);
        CanvasGroup_OLS.DOFade(1f, 0.3f);
    }



    //Void，進行兩個演算法的平面擬合，更新物件並讀取值到UICanvas
    public void FitPlaneWithMultiAlgorithm(float FitRange, float FitAdaptiveLimit, int MaxIterations)
    {
        // Runs MaxIterations random three-point trials, rebuilds the best trial's plane, and
        // collects its inliers (distance strictly below FitRange) into Vector3List_RANSACWithOLS.
        // It places and labels the RANSAC object, then refits those inliers with CalculateOLS and
        // places and labels the RANSAC+OLS object. Last, it opens the analysis views and updates
        // PC_FitRate. With fewer than three points nothing, including the UI, changes.
        if (Vector3List_RANSAC.Count >= 3)
        {
            //RANSAC
            int CurrentSuitablePointCount = 0;
            float BestFitPointRate = 0.0f;
            float CurrentFitPointRate = 0.0f;
            float Variance = 0.0f;
            float Distance = 0.0f;
            float BestVariance = 0.0f;
            float BestMaxValue = 0.0f;
            float ThicknessTemp = 0.0f;
            float RemovedPointRate = 0.0f;

            //OLS
            Vector3 MinValue = Vector3.zero, MaxValue = Vector3.zero, CenterPoint = Vector3.zero, CenterPointTemp = Vector3.zero;

            // MinRange's starting value is overwritten before it is read; each inlier loop reuses
            // it for a point's distance from the origin, and afterwards for the span between the
            // nearest and farthest such points.
            float MinRange = 1.0f;
            float MinRangeTemp = 0.0f, MaxRangeTemp = 0.0f;


            double[] ResultList;
            float[] ResultNum;
            Vector3[] ResultPointList;

            //多迭代次數，取到最佳點

            for (int IterationTimes = 0; IterationTimes < MaxIterations; IterationTimes++)
            {
                //隨機取得ABC三個點
                RandomPointA = Random.Range(0, Vector3List_RANSAC.Count);
                RandomPointB = Random.Range(0, Vector3List_RANSAC.Count);

                // Redraws until the three indices differ, so a sample never repeats an index; with
                // exactly three points every trial uses all of them. Distinct indices do not rule
                // out equal or collinear coordinates.
                while (RandomPointA == RandomPointB)
                {
                    RandomPointB = Random.Range(0, Vector3List_RANSAC.Count);
                }

                RandomPointC = Random.Range(0, Vector3List_RANSAC.Count);

                while (RandomPointA == RandomPointC || RandomPointB == RandomPointC)
                {
                    RandomPointC = Random.Range(0, Vector3List_RANSAC.Count);
                }



                //以此三點進行平面擬合

                FitPlane_Plane.Set3Points(
                Vector3List_RANSAC[RandomPointA],
                Vector3List_RANSAC[RandomPointB],
                Vector3List_RANSAC[RandomPointC]);

                //那些符合在該平面的點有幾個
                for (int i = 0; i < Vector3List_RANSAC.Count; i++)
                {
                    // Variance sums squared distances over all points, not only inliers, so the
                    // value kept for display is the RMS distance of the whole list from the
                    // candidate plane, while ThicknessTemp is the largest distance among inliers
                    // only.
                    Distance = Mathf.Abs(FitPlane_Plane.GetDistanceToPoint(Vector3List_RANSAC[i]));
                    //計算擬合誤差
                    Variance += Distance * Distance;
                    if (FitRange > Distance)
                    {
                        CurrentSuitablePointCount++;
                        if (Distance > ThicknessTemp)
                        {
                            ThicknessTemp = Distance;
                        }
                    }
                }

                Variance = Mathf.Sqrt(Variance / Vector3List_RANSAC.Count);

                //當前擬合點個數/總點數=得出的合格擬合個數比例
                CurrentFitPointRate = (float)CurrentSuitablePointCount / (float)Vector3List_RANSAC.Count;

                // Strictly greater, so ties keep the earlier trial. Example: with 200 points and
                // trials giving 150, 170 and 170 inliers, the second trial wins with rate 0.85,
                // and its RMS and thickness are the ones shown.
                if (CurrentFitPointRate > BestFitPointRate)
                {
                    //更改最佳平面三點，使OLS使用此三點
                    FinalPointA = RandomPointA;
                    FinalPointB = RandomPointB;
                    FinalPointC = RandomPointC;
                    BestFitPointRate = CurrentFitPointRate;

                    BestVariance = Variance;
                    BestMaxValue = ThicknessTemp;
                }

                // Resetting the per-trial accumulators here also leaves CurrentSuitablePointCount
                // at zero for the inlier pass after the loop.
                CurrentSuitablePointCount = 0;
                Variance = CurrentFitPointRate = ThicknessTemp = 0;

            }



            //RANSAC
            FitPlane_Plane.Set3Points(Vector3List_RANSAC[FinalPointA],
            Vector3List_RANSAC[FinalPointB],
            Vector3List_RANSAC[FinalPointC]);



            //計算>OLS並更新顯示RANSAC+OLS
            Vector3List_RANSACWithOLS.Clear();
            // Inlier pass on the best plane: it sums inliers for the centroid, copies them into
            // Vector3List_RANSACWithOLS for the refit, and tracks the inliers nearest to and
            // farthest from the world origin. Vector3.zero marks an unset end, so the first inlier
            // seeds both ends, and a point exactly at the origin is treated like unset.
            for (int i = 0; i < Vector3List_RANSAC.Count; i++)
            {
                Distance = Mathf.Abs(FitPlane_Plane.GetDistanceToPoint(Vector3List_RANSAC[i]));
                if (FitRange > Distance)
                {
                    CurrentSuitablePointCount++;
                    CenterPointTemp += Vector3List_RANSAC[i];
                    Vector3List_RANSACWithOLS.Add(Vector3List_RANSAC[i]);
                    MinRange = Vector3.Distance(Vector3.zero, Vector3List_RANSAC[i]);
                    if (MinValue == Vector3.zero)
                    {
                        MinValue = Vector3List_RANSAC[i];
                        MinRangeTemp = MinRange;
                    }
                    if (MaxValue == Vector3.zero)
                    {
                        MaxValue = Vector3List_RANSAC[i];
                        MaxRangeTemp = MinRange;
                    }

                    if (MinRangeTemp > MinRange)
                    {
                        MinValue = Vector3List_RANSAC[i];
                        MinRangeTemp = MinRange;
                    }
                    else if (MaxRangeTemp < MinRange)
                    {
                        MaxValue = Vector3List_RANSAC[i];
                        MaxRangeTemp = MinRange;
                    }
                }
                else
                {
                    // Outliers above a fixed 0.1 count as removed regardless of FitRange. Outliers
                    // at or beyond FitRange but not above 0.1 fall into neither count and end up
                    // in the chart's middle slice; when FitRange exceeds 0.1, every outlier counts
                    // as removed.
                    if (Distance > 0.1f)
                    {
                        RemovedPointRate++;
                    }
                }


            }
            // The best trial's three points lie on this plane, so with a positive FitRange they
            // count as inliers and the divisor is at least three.
            CenterPointTemp /= CurrentSuitablePointCount;
            RemovedPointRate /= Vector3List_RANSAC.Count;


            // Uniform scale of the display object: the distance between the inlier nearest the
            // origin and the one farthest from it. Example: nearest (1,0,0) and farthest (4,4,0)
            // give a scale of 5.
            MinRange = Vector3.Distance(MinValue, MaxValue);

            // Order matters: the parent is moved to the origin first so that LookAt toward the
            // point equal to the normal turns its forward axis along the normal; moving it to the
            // centroid afterwards keeps that rotation.
            FitPlane_Object_RANSAC.transform.parent.position = Vector3.zero;
            FitPlane_Object_RANSAC.transform.parent.LookAt(FitPlane_Plane.normal);
            FitPlane_Object_RANSAC.transform.parent.position = CenterPointTemp;
            FitPlane_Object_RANSAC.transform.parent.localScale = Vector3.one * MinRange;




            FitPlane_Object_RANSAC.SetActive(CanvasGroup_RANSAC.alpha == 1);

            // Set3Points takes the normal's sign from the order of the three points, so with
            // randomly ordered samples the RANSAC and RANSAC+OLS normals can point opposite ways
            // for nearly the same plane.
            NormalVector3_RANSAC = FitPlane_Plane.normal;
            TMP_Normal_RANSAC.text = "(" + NormalVector3_RANSAC.x.ToString("F3") + ", "
                                     + NormalVector3_RANSAC.y.ToString("F3") + ", "
                                     + NormalVector3_RANSAC.z.ToString("F3") + ")";
            // The RANSAC labels show the winning trial's values: RMS over all points, and the
            // largest inlier distance with the suffix M.
            TMP_Variance_RANSAC.text = BestVariance.ToString("F3");
            TMP_Thickness_RANSAC.text = BestMaxValue.ToString("F3") + "M";


            //RANSAC+OLS
            ResultList = CalculateOLS(Vector3List_RANSACWithOLS);
            // Turns the coefficients [a, b, c, d] of a x + b y + c z + d = 0 into three points on
            // that plane by fixing two coordinates at 1 and solving for the third, then rebuilds
            // the Plane through them. Example: a=0.5, b=0.25, c=0.25, d=-2 gives (3,1,1), (1,5,1)
            // and (1,1,5). A zero coefficient makes its division infinite, and a plane through
            // (1,1,1) makes all three points coincide.
            ResultNum = new float[3];
            ResultPointList = new Vector3[3];

            ResultNum[0] = (float)((ResultList[1] + ResultList[2] + ResultList[3]) / -ResultList[0]);
            ResultPointList[0] = new Vector3(ResultNum[0], 1, 1);
            ResultNum[1] = (float)((ResultList[0] + ResultList[2] + ResultList[3]) / -ResultList[1]);
            ResultPointList[1] = new Vector3(1, ResultNum[1], 1);
            ResultNum[2] = (float)((ResultList[0] + ResultList[1] + ResultList[3]) / -ResultList[2]);
            ResultPointList[2] = new Vector3(1, 1, ResultNum[2]);



            FitPlane_Plane.Set3Points(
            ResultPointList[0],
            ResultPointList[1],
            ResultPointList[2]);


            Variance = 0;
            // Resets the extent tracking and the thickness for the second placement.
            MinRangeTemp = MaxRangeTemp = ThicknessTemp = CurrentSuitablePointCount = 0;
            MinValue = MaxValue = Vector3.zero;
            // Second pass over the RANSAC inliers against the least-squares plane: only points
            // still within FitRange of it feed the centroid, squared-distance sum, thickness and
            // extent, so a point the refit moves beyond FitRange drops out here.
            for (int i = 0; i < Vector3List_RANSACWithOLS.Count; i++)
            {
                Distance = Mathf.Abs(FitPlane_Plane.GetDistanceToPoint(Vector3List_RANSACWithOLS[i]));

                if (FitRange > Distance)
                {
                    CurrentSuitablePointCount++;
                    CenterPoint += Vector3List_RANSACWithOLS[i];
                    Variance += Distance * Distance;

                    //讀取最大誤差以衡量擬合結果品質
                    if (Distance > ThicknessTemp)
                    {
                        ThicknessTemp = Distance;
                    }

                    MinRange = Vector3.Distance(Vector3.zero, Vector3List_RANSACWithOLS[i]);
                    if (MinValue == Vector3.zero)
                    {
                        MinValue = Vector3List_RANSACWithOLS[i];
                        MinRangeTemp = MinRange;
                    }
                    if (MaxValue == Vector3.zero)
                    {
                        MaxValue = Vector3List_RANSACWithOLS[i];
                        MaxRangeTemp = MinRange;
                    }

                    if (MinRangeTemp > MinRange)
                    {
                        MinValue = Vector3List_RANSACWithOLS[i];
                        MinRangeTemp = MinRange;
                    }
                    else if (MaxRangeTemp < MinRange)
                    {
                        MaxValue = Vector3List_RANSACWithOLS[i];
                        MaxRangeTemp = MinRange;
                    }

                }


            }

            // RMS over the inliers of the OLS plane.
            Variance = Mathf.Sqrt(Variance / CurrentSuitablePointCount);
            // The thickness shown for RANSAC+OLS is the largest inlier distance from the refitted
            // plane, not the RANSAC value.
            BestMaxValue = ThicknessTemp;

            CenterPoint /= CurrentSuitablePointCount;
            if (CurrentSuitablePointCount == 0) Debug.Log("Error");
            MinRange = Vector3.Distance(MinValue, MaxValue);

            FitPlane_Object_RANSACWithOLS.transform.parent.position = Vector3.zero;
            FitPlane_Object_RANSACWithOLS.transform.parent.LookAt(FitPlane_Plane.normal);
            FitPlane_Object_RANSACWithOLS.transform.parent.position = CenterPoint;
            FitPlane_Object_RANSACWithOLS.transform.parent.localScale = Vector3.one * MinRange;


            FitPlane_Object_RANSACWithOLS.SetActive(CanvasGroup_RANSACWithOLS.alpha == 1);

            NormalVector3_RANSACWithOLS = FitPlane_Plane.normal;
            TMP_Normal_RANSACWithOLS.text = "(" + NormalVector3_RANSACWithOLS.x.ToString("F3") + ", "
                                            + NormalVector3_RANSACWithOLS.y.ToString("F3") + ", "
                                            + NormalVector3_RANSACWithOLS.z.ToString("F3") + ")";
            TMP_Variance_RANSACWithOLS.text = Variance.ToString("F3");
            TMP_Thickness_RANSACWithOLS.text = BestMaxValue.ToString("F3") + "M";


            // The analysis panel and its plane-fitting function are each requested only when not
            // already open.
            if (!PanelState.Instance.IsPanelOpened(PanelState.FunctionPanels.Analysis))
            {
                PanelState.Instance.OpenFunctionPanel(PanelState.FunctionPanels.Analysis);
            }
            if (!PanelState.Instance.IsPanelOpened(PanelState.AnalysisEnum.FittingPlane))
            {
                PanelState.Instance.OpenFunction(PanelState.AnalysisEnum.FittingPlane);
            }
            // Percentages are floored. Example: 200 points, 150 RANSAC inliers (75) and 40 points
            // beyond 0.1 (20) leave slice 1 = 100 - 75 - 20 = 5, the 10 points between FitRange
            // and 0.1, plus any rounding remainder in other cases.
            PC_FitRate.ChangeValue(0, Mathf.FloorToInt(BestFitPointRate * 100));
            PC_FitRate.ChangeValue(2, Mathf.FloorToInt(RemovedPointRate * 100));
            PC_FitRate.ChangeValue(1, 100 - PC_FitRate.chartData[0].value - PC_FitRate.chartData[2].value);
            PC_FitRate.UpdateIndicators();
            PC_FitRate.SetData(PC_FitRate.chartData);
        }

    }

    /// <summary>
    /// Repeats the RANSAC search and least-squares refit of FitPlaneWithMultiAlgorithm without RMS
    /// values, labels, normals or the pie chart, and places only the RANSAC+OLS object. It sends
    /// PointCloudPerformance two strings of distance statistics, and passes PPD2, AverageRIValue
    /// and SDRIValue on unchanged.
    /// </summary>
    public void FitPlaneForPerformance(float FitRange, float FitAdaptiveLimit, int MaxIterations, float PPD2, float AverageRIValue, float SDRIValue)
    {
        if (Vector3List_RANSAC.Count >= 3)
        {
            //RANSAC
            int CurrentSuitablePointCount = 0;
            float BestFitPointRate = 0.0f;
            float CurrentFitPointRate = 0.0f;
            float Distance = 0.0f;
            float ThicknessTemp = 0.0f;

            //OLS
            Vector3 MinValue = Vector3.zero, MaxValue = Vector3.zero, CenterPoint = Vector3.zero;

            float MinRange = 1.0f;
            float MinRangeTemp = 0.0f, MaxRangeTemp = 0.0f;


            double[] ResultList;
            float[] ResultNum;
            Vector3[] ResultPointList;

            //多迭代次數，取到最佳點

            for (int IterationTimes = 0; IterationTimes < MaxIterations; IterationTimes++)
            {
                //隨機取得ABC三個點
                RandomPointA = Random.Range(0, Vector3List_RANSAC.Count);
                RandomPointB = Random.Range(0, Vector3List_RANSAC.Count);

                while (RandomPointA == RandomPointB)
                {
                    RandomPointB = Random.Range(0, Vector3List_RANSAC.Count);
                }

                RandomPointC = Random.Range(0, Vector3List_RANSAC.Count);

                while (RandomPointA == RandomPointC || RandomPointB == RandomPointC)
                {
                    RandomPointC = Random.Range(0, Vector3List_RANSAC.Count);
                }



                //以此三點進行平面擬合

                FitPlane_Plane.Set3Points(
                Vector3List_RANSAC[RandomPointA],
                Vector3List_RANSAC[RandomPointB],
                Vector3List_RANSAC[RandomPointC]);

                //那些符合在該平面的點有幾個
                for (int i = 0; i < Vector3List_RANSAC.Count; i++)
                {
                    Distance = Mathf.Abs(FitPlane_Plane.GetDistanceToPoint(Vector3List_RANSAC[i]));
                    if (FitRange > Distance)
                    {
                        CurrentSuitablePointCount++;
                        // ThicknessTemp is not reset between trials here, so it ends as the
                        // largest inlier distance over all trials; it only seeds MaxTDistance,
                        // which the first point of the second pass overwrites.
                        if (Distance > ThicknessTemp)
                        {
                            ThicknessTemp = Distance;
                        }
                    }
                }

                //當前擬合點個數/總點數=得出的合格擬合個數比例
                CurrentFitPointRate = (float)CurrentSuitablePointCount / (float)Vector3List_RANSAC.Count;

                if (CurrentFitPointRate > BestFitPointRate)
                {
                    //更改最佳平面三點，使OLS使用此三點
                    FinalPointA = RandomPointA;
                    FinalPointB = RandomPointB;
                    FinalPointC = RandomPointC;
                    BestFitPointRate = CurrentFitPointRate;
                }

                CurrentSuitablePointCount = 0;

            }

            FitPlane_Plane.Set3Points(Vector3List_RANSAC[FinalPointA],
            Vector3List_RANSAC[FinalPointB],
            Vector3List_RANSAC[FinalPointC]);



            //計算>OLS並更新顯示RANSAC+OLS
            Vector3List_RANSACWithOLS.Clear();
            // Same inlier collection as the display path, without the centroid or removed-point
            // count; the extent tracked here is cleared again before the second pass.
            for (int i = 0; i < Vector3List_RANSAC.Count; i++)
            {
                Distance = Mathf.Abs(FitPlane_Plane.GetDistanceToPoint(Vector3List_RANSAC[i]));
                if (FitRange > Distance)
                {
                    CurrentSuitablePointCount++;
                    Vector3List_RANSACWithOLS.Add(Vector3List_RANSAC[i]);
                    MinRange = Vector3.Distance(Vector3.zero, Vector3List_RANSAC[i]);
                    if (MinValue == Vector3.zero)
                    {
                        MinValue = Vector3List_RANSAC[i];
                        MinRangeTemp = MinRange;
                    }
                    if (MaxValue == Vector3.zero)
                    {
                        MaxValue = Vector3List_RANSAC[i];
                        MaxRangeTemp = MinRange;
                    }

                    if (MinRangeTemp > MinRange)
                    {
                        MinValue = Vector3List_RANSAC[i];
                        MinRangeTemp = MinRange;
                    }
                    else if (MaxRangeTemp < MinRange)
                    {
                        MaxValue = Vector3List_RANSAC[i];
                        MaxRangeTemp = MinRange;
                    }
                }
            }


            //RANSAC+OLS
            ResultList = CalculateOLS(Vector3List_RANSACWithOLS);
            ResultNum = new float[3];
            ResultPointList = new Vector3[3];

            ResultNum[0] = (float)((ResultList[1] + ResultList[2] + ResultList[3]) / -ResultList[0]);
            ResultPointList[0] = new Vector3(ResultNum[0], 1, 1);
            ResultNum[1] = (float)((ResultList[0] + ResultList[2] + ResultList[3]) / -ResultList[1]);
            ResultPointList[1] = new Vector3(1, ResultNum[1], 1);
            ResultNum[2] = (float)((ResultList[0] + ResultList[1] + ResultList[3]) / -ResultList[2]);
            ResultPointList[2] = new Vector3(1, 1, ResultNum[2]);



            FitPlane_Plane.Set3Points(
            ResultPointList[0],
            ResultPointList[1],
            ResultPointList[2]);


            // Both distance ranges below are seeded from the first point of the inlier list (i ==
            // 0), whether or not that point lies within FitRange of the refitted plane.
            MinRangeTemp = MaxRangeTemp = CurrentSuitablePointCount = 0;
            MinValue = MaxValue = Vector3.zero;
            float PointSumLength = 0f;
            float MinDistance = 0f;
            float MaxDistance = 0f;
            float AverageDistance = 0f;
            float MinTDistance = 0f;
            float MaxTDistance = ThicknessTemp;
            float AverageTDistance = 0f;
            // Collects two sets of statistics. Origin distance gives min, max and mean over every
            // point in the list. Plane distance gives min, max and mean over points within
            // FitRange of the refitted plane. The first set is formatted to three decimals and the
            // second to five.
            for (int i = 0; i < Vector3List_RANSACWithOLS.Count; i++)
            {
                Distance = Mathf.Abs(FitPlane_Plane.GetDistanceToPoint(Vector3List_RANSACWithOLS[i]));
                AverageDistance = Vector3.Distance(Vector3.zero, Vector3List_RANSACWithOLS[i]);
                if (i == 0)
                {
                    MinTDistance = MaxTDistance = Distance;
                    MinDistance = MaxDistance = AverageDistance;
                }
                if (AverageDistance < MinDistance)
                {
                    MinDistance = AverageDistance;
                }
                else if (AverageDistance > MaxDistance)
                {
                    MaxDistance = AverageDistance;
                }
                PointSumLength += AverageDistance;

                if (FitRange > Distance)
                {
                    CurrentSuitablePointCount++;
                    CenterPoint += Vector3List_RANSACWithOLS[i];

                    //讀取最大誤差以衡量擬合結果品質
                    if (Distance < MinTDistance)
                    {
                        MinTDistance = Distance;
                    }
                    else if (Distance > MaxTDistance)
                    {
                        MaxTDistance = Distance;
                    }

                    AverageTDistance += Distance;

                    MinRange = Vector3.Distance(Vector3.zero, Vector3List_RANSACWithOLS[i]);
                    if (MinValue == Vector3.zero)
                    {
                        MinValue = Vector3List_RANSACWithOLS[i];
                        MinRangeTemp = MinRange;
                    }
                    if (MaxValue == Vector3.zero)
                    {
                        MaxValue = Vector3List_RANSACWithOLS[i];
                        MaxRangeTemp = MinRange;
                    }

                    if (MinRangeTemp > MinRange)
                    {
                        MinValue = Vector3List_RANSACWithOLS[i];
                        MinRangeTemp = MinRange;
                    }
                    else if (MaxRangeTemp < MinRange)
                    {
                        MaxValue = Vector3List_RANSACWithOLS[i];
                        MaxRangeTemp = MinRange;
                    }

                }


            }
            // The average plane distance over the inliers of the OLS plane.
            AverageTDistance /= CurrentSuitablePointCount;
            // The origin-distance mean divides by the full list count, while AverageTDistance
            // divides by the inlier count; the two differ when the refit leaves points outside
            // FitRange.
            PointSumLength = PointSumLength / Vector3List_RANSACWithOLS.Count;

            CenterPoint /= CurrentSuitablePointCount;
            if (CurrentSuitablePointCount == 0) Debug.Log("Error");
            MinRange = Vector3.Distance(MinValue, MaxValue);

            FitPlane_Object_RANSACWithOLS.transform.parent.position = Vector3.zero;
            FitPlane_Object_RANSACWithOLS.transform.parent.LookAt(FitPlane_Plane.normal);
            FitPlane_Object_RANSACWithOLS.transform.parent.position = CenterPoint;
            FitPlane_Object_RANSACWithOLS.transform.parent.localScale = Vector3.one * MinRange;


            FitPlane_Object_RANSACWithOLS.SetActive(CanvasGroup_RANSACWithOLS.alpha == 1);

            // Each string reads min / max / mean; PointCloudPerformance receives the
            // origin-distance group first and the plane-distance group second.
            string StrGroup = MinDistance.ToString("F3") + " / " + MaxDistance.ToString("F3") + " / " + PointSumLength.ToString("F3");
            string StrGroup2 = MinTDistance.ToString("F5") + " / " + MaxTDistance.ToString("F5") + " / " + AverageTDistance.ToString("F5");
            PointCloudPerformance.Instance.ValueUpdate_Selections(StrGroup, StrGroup2, PPD2, AverageRIValue, SDRIValue);
        }
    }

    //利用OLS算法計算出一个面向最小化面向Z值的平面
    //Void，進行平面擬合，更新物件並讀取值到UICanvas
    public void FitPlaneWithOLS()
    {
        // Fits one least-squares plane to every point of Vector3List_OLS with no outlier
        // rejection, so RMS, thickness, centroid and extent all cover the whole list; point
        // construction and placement follow the same steps as the RANSAC+OLS path.
        if (Vector3List_OLS.Count >= 3)
        {

            float Distance = 0.0f;
            float BestMaxValue = 0.0f;
            float ThicknessTemp = 0.0f;
            float Variance = 0.0f;
            Vector3 MinValue = Vector3.zero, MaxValue = Vector3.zero, CenterPoint = Vector3.zero;
            float MinRange = 1.0f;
            float MinRangeTemp = 0.0f, MaxRangeTemp = 0.0f;

            double[] ResultList = CalculateOLS(Vector3List_OLS);

            float[] ResultNum = new float[3];
            Vector3[] ResultPointList = new Vector3[3];

            ResultNum[0] = (float)((ResultList[1] + ResultList[2] + ResultList[3]) / -ResultList[0]);
            ResultPointList[0] = new Vector3(ResultNum[0], 1, 1);
            ResultNum[1] = (float)((ResultList[0] + ResultList[2] + ResultList[3]) / -ResultList[1]);
            ResultPointList[1] = new Vector3(1, ResultNum[1], 1);
            ResultNum[2] = (float)((ResultList[0] + ResultList[1] + ResultList[3]) / -ResultList[2]);
            ResultPointList[2] = new Vector3(1, 1, ResultNum[2]);

            FitPlane_Plane.Set3Points(
            ResultPointList[0],
            ResultPointList[1],
            ResultPointList[2]);

            //那些符合在該平面的點有幾個
            for (int i = 0; i < Vector3List_OLS.Count; i++)
            {
                Distance = Mathf.Abs(FitPlane_Plane.GetDistanceToPoint(Vector3List_OLS[i]));
                Variance += Distance * Distance;
                CenterPoint += Vector3List_OLS[i];
                if (Distance > ThicknessTemp)
                {
                    ThicknessTemp = Distance;
                }
                MinRange = Vector3.Distance(Vector3.zero, Vector3List_OLS[i]);
                if (MinValue == Vector3.zero)
                {
                    MinValue = Vector3List_OLS[i];
                    MinRangeTemp = MinRange;
                }
                if (MaxValue == Vector3.zero)
                {
                    MaxValue = Vector3List_OLS[i];
                    MaxRangeTemp = MinRange;
                }

                if (MinRangeTemp > MinRange)
                {
                    MinValue = Vector3List_OLS[i];
                    MinRangeTemp = MinRange;
                }
                else if (MaxRangeTemp < MinRange)
                {
                    MaxValue = Vector3List_OLS[i];
                    MaxRangeTemp = MinRange;
                }
            }
            Variance = Mathf.Sqrt(Variance / Vector3List_OLS.Count);
            BestMaxValue = ThicknessTemp;
            CenterPoint /= Vector3List_OLS.Count;
            MinRange = Vector3.Distance(MinValue, MaxValue);

            FitPlane_Object_OLS.transform.parent.position = Vector3.zero;
            FitPlane_Object_OLS.transform.parent.LookAt(FitPlane_Plane.normal);
            FitPlane_Object_OLS.transform.parent.position = CenterPoint;
            FitPlane_Object_OLS.transform.parent.localScale = Vector3.one * MinRange;


            FitPlane_Object_OLS.SetActive(CanvasGroup_OLS.alpha == 1);

            NormalVector3_OLS = FitPlane_Plane.normal;
            TMP_Normal_OLS.text = "(" + NormalVector3_OLS.x.ToString("F3") + ", "
                                  + NormalVector3_OLS.y.ToString("F3") + ", "
                                  + NormalVector3_OLS.z.ToString("F3") + ")";
            TMP_Variance_OLS.text = Variance.ToString("F3");
            TMP_Thickness_OLS.text = BestMaxValue.ToString("F3") + "M";
        }
    }

    //OLS算法，返回數列
    private double[] CalculateOLS(List<Vector3> OLS)
    {
        // Solves a(x - z) + b(y - z) + d = -z for a, b and d by least squares; this equals a x + b
        // y + (1 - a - b) z + d = 0, a plane whose x, y and z coefficients sum to 1. It returns
        // [a, b, 1 - a - b, d]. Points on 0.5x + 0.25y + 0.25z - 2 = 0 give about [0.5, 0.25,
        // 0.25, -2]. A plane whose normal is perpendicular to (1,1,1) cannot be written this way.
        double[] Arr = new double[4];
        int ListCount = OLS.Count;
        //矩陣
        double[,] MatrixA = new double[ListCount, 3];
        double[,] MatrixB = new double[ListCount, 1];
        double[,] InverMatrixA;
        double[,] MulMatrixA;
        double[,] MulOppMatrixA;
        double[,] MulMOppAMatrixA;
        double[,] MulMOppAMatrixAMatrixB;

        //建立矩陣
        for (int i = 0; i < ListCount; i++)
        {
            // Row i is [x - z, y - z, 1] and B holds -z, so the three columns multiply a, b and d.
            MatrixA[i, 0] = OLS[i].x - OLS[i].z;
            MatrixA[i, 1] = OLS[i].y - OLS[i].z;
            MatrixA[i, 2] = 1;

            MatrixB[i, 0] = -OLS[i].z;
        }

        //A的轉置矩陣
        InverMatrixA = MatrixInver(MatrixA);

        // Normal equations: A^T A is 3 by 3 whatever the point count, MatrixOpp inverts it, and
        // (A^T A)^-1 A^T B yields the column [a, b, d]. If all points lie on one line, A^T A is
        // singular, and the double division by a zero determinant gives infinite or NaN
        // coefficients rather than an exception.
        MulMatrixA = MatrixMultiply(InverMatrixA, MatrixA);

        MulOppMatrixA = MatrixOpp(MulMatrixA);

        MulMOppAMatrixA = MatrixMultiply(MulOppMatrixA, InverMatrixA);

        MulMOppAMatrixAMatrixB = MatrixMultiply(MulMOppAMatrixA, MatrixB);

        Arr[0] = MulMOppAMatrixAMatrixB[0, 0];
        Arr[1] = MulMOppAMatrixAMatrixB[1, 0];
        Arr[2] = 1 - Arr[0] - Arr[1];
        Arr[3] = MulMOppAMatrixAMatrixB[2, 0];
        return Arr;
    }

    // 轉置矩陣
    private double[,] MatrixInver(double[,] matrix)
    {
        // Returns the transpose: an m by n matrix becomes n by m, with entry [i, j] taken from [j,
        // i].
        double[,] inver = new double[matrix.GetLength(1), matrix.GetLength(0)];
        for (int i = 0; i < matrix.GetLength(1); i++)
        {
            for (int j = 0; j < matrix.GetLength(0); j++)
            {
                inver[i, j] = matrix[j, i];
            }
        }
        return inver;
    }

    // 矩阵相乘
    private double[,] MatrixMultiply(double[,] matrixA, double[,] matrixB)
    {
        // Plain triple-loop product; the inner count is matrixB's row count, which equals
        // matrixA's column count in every call from CalculateOLS.
        double[,] result = new double[matrixA.GetLength(0), matrixB.GetLength(1)];
        for (int i = 0; i < matrixA.GetLength(0); i++)
        {
            for (int j = 0; j < matrixB.GetLength(1); j++)
            {
                result[i, j] = 0;
                for (int k = 0; k < matrixB.GetLength(0); k++)
                {
                    result[i, j] += matrixA[i, k] * matrixB[k, j];
                }
            }
        }
        return result;
    }

    //逆矩阵
    private double[,] MatrixOpp(double[,] matrix)
    {
        // Inverse by cofactors. For each (i, j), a copy has row i and column j zeroed and a 1
        // placed at [i, j]; its determinant equals the signed cofactor. Each cofactor is
        // multiplied by 1/determinant and the result transposed, giving adjugate over determinant.
        // Example: [[2,0],[0,4]] has cofactors 4, 0, 0, 2 and inverse [[0.5,0],[0,0.25]].
        double surplus = 1 / MatrixSurplus(matrix);
        double[,] tempMatrix = new double[matrix.GetLength(0), matrix.GetLength(1)];
        double[,] ceofactorMatrix = new double[matrix.GetLength(0), matrix.GetLength(1)];
        double[,] oppMatrix = new double[matrix.GetLength(0), matrix.GetLength(1)];
        for (int i = 0; i < matrix.GetLength(0); i++)
            for (int j = 0; j < matrix.GetLength(1); j++)
            {
                for (int h = 0; h < matrix.GetLength(0); h++)
                    for (int v = 0; v < matrix.GetLength(1); v++)
                    {
                        tempMatrix[h, v] = matrix[h, v];
                    }
                for (int h = 0; h < matrix.GetLength(1); h++) tempMatrix[i, h] = 0;
                for (int v = 0; v < matrix.GetLength(0); v++) tempMatrix[v, j] = 0;
                tempMatrix[i, j] = 1;
                ceofactorMatrix[i, j] = MatrixSurplus(tempMatrix);
                oppMatrix[i, j] = surplus * ceofactorMatrix[i, j];
            }
        return MatrixInver(oppMatrix);
    }

    //求剩余矩陣
    public static double MatrixSurplus(double[,] matrix)
    {
        // Determinant; within this class it only receives 3 by 3 matrices. The 2 by 2 branch
        // multiplies entries with even i + j into add1 and odd ones into add2, giving ad - bc. The
        // other branch uses the diagonal rule: each start column multiplies down-right, wrapping
        // to the bottom-left, into sum1, and down-left, wrapping to the bottom-right, into sum2.
        double surplus = -1;
        double[,] temp = matrix;
        int i, j, k, l, r;

        int width = temp.GetLength(0);
        int length = temp.GetLength(1);

        double add1 = 1, add2 = 1;
        double sum1 = 0, sum2 = 0;

        if (length == 2)
        {
            for (i = 0; i < width; i++)
                for (j = 0; j < length; j++)
                {
                    if ((i + j) % 2 > 0)
                    {
                        add2 *= temp[i, j];
                    }
                    else
                    {
                        add1 *= temp[i, j];
                    }
                }
            surplus = add1 - add2;
        }
        else
        {
            for (j = 0; j < length; j++)
            {
                i = 0;
                k = j;
                while (i < width && k < length)
                {
                    add1 *= temp[i, k];
                    i++;
                    k++;
                }
                // Wrap step: rows left after the diagonal runs off the right edge are taken from
                // the bottom row upward, moving left. Example for 3 by 3 with j = 2: after a02 it
                // multiplies a21 and then a10, completing a02a21a10.
                if (width - i > 0)
                {
                    l = width - i;
                    r = width - 1;
                    while (l > 0)
                    {
                        add1 *= temp[r, l - 1];
                        l--;
                        r--;
                    }
                }
                sum1 += add1;
                add1 = 1;
            }
            // Anti-diagonals for 3 by 3: j = 2 gives a02a11a20, j = 1 gives a01a10 then wraps to
            // a22, and j = 0 gives a00 then wraps to a12 and a21, all subtracted through sum2.
            for (j = length - 1; j >= 0; j--)
            {
                i = 0;
                k = j;
                while (i < width && k >= 0)
                {
                    add2 *= temp[i, k];
                    i++;
                    k--;
                }
                if (width - i > 0)
                {
                    l = width - 1;
                    r = i;
                    while (r < width)
                    {
                        add2 *= temp[r, l];
                        l--;
                        r++;
                    }
                }
                sum2 += add2;
                add2 = 1;
            }
            surplus = sum1 - sum2;
        }
        return surplus;
    }


}
