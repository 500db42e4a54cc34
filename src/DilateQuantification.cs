/*
 * Lets the user sort the points of one held point-cloud frame into a centre area and four dilation
 * areas by dragging screen rectangles, then reports counts, summed per-ROI areas, their ratios and
 * a dilation level. UI_CaptruePoints starts marking: it changes shader mode, zeroes the per-area
 * tallies, resets the frame's UV2 data and copies the frame into StoredPointsDetails.
 * UI_SelectPoints chooses the target area and whether a drag adds or removes points.
 * FindPointsInRect projects each point to the screen, updates its UV2 marker and the tallies, and
 * recomputes the statistics. Index i is shared by CurrentPMI's arrays and StoredPointsDetails, so
 * the stored list has to come from CurrentPMI's frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using TMPro;
using Michsky.UI.Shift;
using DG.Tweening;

public class DilateQuantification : MonoBehaviour
{
    /// <summary>
    /// Set in Start only when empty.
    /// </summary>
    public static DilateQuantification Instance;

    /// <summary>
    /// One entry per point of the held frame, at the same index as in CurrentPMI's arrays.
    /// </summary>
    private List<PointDetails> StoredPointsDetails = new List<PointDetails>();
    /// <summary>
    /// Inside this class TargetROI only sets the button colours in UI_SwitchROI.
    /// </summary>
    private int TargetROI = 1;
    /// <summary>
    /// Written into uv2.y of marked points: 0.15 centre, 0.25 up and down, 0.35 left and right. A
    /// uv2.y of 0 means the point is unmarked.
    /// </summary>
    private float TargetAreaLerpID = 0.15f;
    /// <summary>
    /// Index into AreaXCount and AreaXArea: 0 centre, 1 up, 2 down, 3 left, 4 right.
    /// </summary>
    private int TargetArea;

    [HideInInspector] public bool Captrue1Frame;
    [HideInInspector] public bool EnableDilateQuantification;
    public Sprite CB0; public Sprite CB2; public Sprite CB3;
    public Sprite UD0; public Sprite UD2; public Sprite UD3;
    public Sprite LR0; public Sprite LR2; public Sprite LR3;
    public Image CenterBoard;
    public Image UpArea;
    public Image DownArea;
    public Image LeftArea;
    public Image RightArea;
    public Transform UseROI1;
    public Transform UseROI2;
    public Transform UseROI3;
    public Color Color_Board;
    public Color Color_Up;
    public Color Color_Down;
    public Color Color_Left;
    public Color Color_Right;
    public TMP_InputField ROI0H;
    public TMP_InputField ROI0V;
    public TMP_InputField ROI1H;
    public TMP_InputField ROI1V;
    public TMP_InputField ROI2H;
    public TMP_InputField ROI2V;
    public TMP_InputField ROI3H;
    public TMP_InputField ROI3V;
    public PointMeshGenerator PMG;
    int[] AreaXCount = new int[5];
    float[] AreaXArea = new float[5];
    /// <summary>
    /// Indexed by a point's ROI value, so that value must be 0 to 3. UI_ChangeResolution replaces
    /// an entry with H times V.
    /// </summary>
    float[] ROIXArea = new float[] { 0.0432f, 0.010f, 0.0432f, 0.010f };
    float PcSizeRecord = 3;

    bool IncreaseMode = true;
    public SwitchManager NetSwitch;
    public SwitchManager CaptruePointsSwitch;
    public TextMeshProUGUI NormalPointsCountValue;
    public TextMeshProUGUI DilatePointsCountValue;
    public TextMeshProUGUI NormalPointsAreaValue;
    public TextMeshProUGUI DilatePointsAreaValue;
    public TextMeshProUGUI CountRatioValue;
    public TextMeshProUGUI AreaRatioValue;
    public TextMeshProUGUI CalculateState;
    public Color Color_A, Color_B, Color_C, Color_D, Color_E;
    public CanvasGroup FirstTimeTips;

    [HideInInspector] public bool PauseStore;
    [HideInInspector] public PointsMeshInstance CurrentPMI;

    Color TargetColor;
    /// <summary>
    /// Static so the nested PointDetails can use it to turn stored positions 90° about z.
    /// </summary>
    static Quaternion Q_z90 = Quaternion.Euler(0, 0, 90);

    /// <summary>
    /// FindPointsInRect combines MeshesManager's localRotation with this 90° z turn before
    /// projecting points.
    /// </summary>
    Quaternion BeltarixRotation = Quaternion.Euler(0, 0, 90);
    Quaternion localRotation = Quaternion.Euler(0, 0, 0);
    void Start()
    {
        if ((Instance == null)) { Instance = this; }
        TargetColor = Color_Board;
        EnableDilateQuantification = false;
        cam = Camera.main;
    }

    public void UI_CaptruePoints(SwitchManager SM)
    {
        EnableDilateQuantification = SM.isOn;
        if (EnableDilateQuantification)
        {
            // Switches to shader mode 4 while marking is on; the off branch restores the previous
            // mode.
            Global.Instance.Color_ChangeShaderMode(4);
            // Zeroing all five tallies makes each new capture start from empty counts.
            for (int a = 0; a < 5; a++)
            {
                AreaXCount[a] = 0;
                AreaXArea[a] = 0;
            }
            PointCloud.Instance.ResetUV2(PointCloud.Instance.CurrentFramePMI);
            // The held frame is the one the areas are marked on; each point keeps its area here.
            StorePoints();
        }
        else
        {
            Global.Instance.Color_ChangeToLastShaderMode();
        }
        Global.Instance.PointsPlayPause(EnableDilateQuantification);
    }

    Coroutine Cor_WaitToCaptrueFrame;
    /// <summary>
    /// Saves the current point size, then polls every 0.3 s, flipping CaptruePointsSwitch on each
    /// poll that still finds no stored points. Once points exist it calls PointsPlayPause(true) and
    /// sets the size of material 0 to 0.
    /// </summary>
    IEnumerator WaitToCaptrueFrame()
    {
        PcSizeRecord = MeshesManager.Instance.pointsMaterial[0].GetFloat("_PointSize");
        while (StoredPointsDetails.Count == 0)
        {
            yield return new WaitForSeconds(0.3f);
            Debug.Log("0.3秒到了!");
            if (StoredPointsDetails.Count == 0) { CaptruePointsSwitch.AnimateSwitch(); }
        }
        Global.Instance.PointsPlayPause(true);
        MeshesManager.Instance.pointsMaterial[0].SetFloat("_PointSize", 0);
    }


    public void UI_SwitchROI(int ROI)
    {
        TargetROI = ROI;
        // Only the chosen ROI button's two children get Color_Up; the others go back to
        // Color_Board.
        UseROI1.GetChild(0).GetComponent<Image>().color = TargetROI == 1 ? Color_Up : Color_Board;
        UseROI1.GetChild(1).GetComponent<Image>().color = TargetROI == 1 ? Color_Up : Color_Board;
        UseROI2.GetChild(0).GetComponent<Image>().color = TargetROI == 2 ? Color_Up : Color_Board;
        UseROI2.GetChild(1).GetComponent<Image>().color = TargetROI == 2 ? Color_Up : Color_Board;
        UseROI3.GetChild(0).GetComponent<Image>().color = TargetROI == 3 ? Color_Up : Color_Board;
        UseROI3.GetChild(1).GetComponent<Image>().color = TargetROI == 3 ? Color_Up : Color_Board;
    }

    /// <summary>
    /// Left button picks add mode and right button remove mode; with neither held the previous mode
    /// stays. Every sprite is reset to its 0 version, then the chosen area gets its 2 (add) or 3
    /// (remove) version. The area is matched by parent object name, and an unknown name leaves the
    /// target unchanged.
    /// </summary>
    public void UI_SelectPoints(Image Obj)
    {
        if (Input.GetMouseButton(0)) { IncreaseMode = true; }
        else if (Input.GetMouseButton(1)) { IncreaseMode = false; }
        CenterBoard.sprite = CB0;
        UpArea.sprite = DownArea.sprite = UD0;
        LeftArea.sprite = RightArea.sprite = LR0;
        switch (Obj.transform.parent.name)
        {
            case "CenterBoard":
                CenterBoard.sprite = IncreaseMode ? CB2 : CB3;
                TargetColor = Color_Board; TargetArea = 0; TargetAreaLerpID = 0.15f;
                break;
            case "UpArea":
                UpArea.sprite = IncreaseMode ? UD2 : UD3;
                TargetColor = Color_Up; TargetArea = 1; TargetAreaLerpID = 0.25f;
                break;
            case "DownArea":
                DownArea.sprite = IncreaseMode ? UD2 : UD3;
                TargetColor = Color_Down; TargetArea = 2; TargetAreaLerpID = 0.25f;
                break;
            case "LeftArea":
                LeftArea.sprite = IncreaseMode ? LR2 : LR3;
                TargetColor = Color_Left; TargetArea = 3; TargetAreaLerpID = 0.35f;
                break;
            case "RightArea":
                RightArea.sprite = IncreaseMode ? LR2 : LR3;
                TargetColor = Color_Right; TargetArea = 4; TargetAreaLerpID = 0.35f;
                break;
        }
    }

    /// <summary>
    /// float.Parse throws on text that is not a number and uses the current culture. For example H
    /// 0.2 and V 0.05 store 0.01.
    /// </summary>
    public void UI_ChangeResolution(int Index)
    {
        switch (Index)
        {
            case 0: ROIXArea[0] = float.Parse(ROI0H.text) * float.Parse(ROI0V.text); break;
            case 1: ROIXArea[1] = float.Parse(ROI1H.text) * float.Parse(ROI1V.text); break;
            case 2: ROIXArea[2] = float.Parse(ROI2H.text) * float.Parse(ROI2V.text); break;
            case 3: ROIXArea[3] = float.Parse(ROI3H.text) * float.Parse(ROI3V.text); break;
        }
    }

    public void UI_CloseFirstTimeTips()
    {
        // The object is switched off only after the 0.3 s fade completes.
        FirstTimeTips.DOFade(0, 0.3f).OnComplete(() => FirstTimeTips.gameObject.SetActive(false));
    }

    public void UI_EndFunction()
    {
        // Flips the switch only while it is on, so ending never turns capture on.
        if (CaptruePointsSwitch.isOn) { CaptruePointsSwitch.AnimateSwitch(); }
    }

    /// <summary>
    /// pointsNum must not exceed the arrays, and extra needs four entries per point. Each point
    /// starts unmarked with gray as its origin colour, and the mesh is activated only after every
    /// point is added.
    /// </summary>
    public void StorePoints(Vector3[] points, Color[] colors, int[] extra, int pointsNum)
    {
        // extra holds four ints per point, and the fourth is the ROI. One frame is held at a time.
        StoredPointsDetails.Clear();
        PMG.ClearMesh();
        for (int i = 0; i < pointsNum; i++)
        {
            StoredPointsDetails.Add(new PointDetails(points[i], Color.gray, extra[i * 4 + 3], -1));
            PMG.AddPoint(StoredPointsDetails[i].Position, StoredPointsDetails[i].NewColor);
        }
        Debug.Log("Finish store points");
        PMG.ActivePoint_L();
    }

    /// <summary>
    /// Same as the array overload, reading CurrentPMI's points, extra data and count.
    /// </summary>
    public void StorePoints()
    {
        StoredPointsDetails.Clear();
        PMG.ClearMesh();
        for (int i = 0; i < CurrentPMI.pointsNum; i++)
        {
            StoredPointsDetails.Add(new PointDetails(CurrentPMI.points[i], Color.gray, CurrentPMI.extra[i * 4 + 3], -1));
            PMG.AddPoint(StoredPointsDetails[i].Position, StoredPointsDetails[i].NewColor);
        }
        Debug.Log("Finish store points");
        PMG.ActivePoint_L();
    }

    // 膨胀度统计
    void CalculatePoints()
    {
        // Area 0 is the normal region and areas 1 to 4 sum to the dilated one. For example 200
        // normal ROI-0 points give area 8.64 and 50 dilated ROI-1 points give 0.5, so CountRatio
        // is 25 and AreaRatio about 5.79.
        float NormalCount = AreaXCount[0];
        float DilateCount = AreaXCount[1] + AreaXCount[2] + AreaXCount[3] + AreaXCount[4];
        float NormalArea = AreaXArea[0];
        float DilateArea = AreaXArea[1] + AreaXArea[2] + AreaXArea[3] + AreaXArea[4];
        float CountRatio = NormalCount > 0 ? (DilateCount / NormalCount) * 100 : 0;
        float AreaRatio = NormalCount > 0 ? (DilateArea / NormalArea) * 100 : 0;
        NormalPointsCountValue.text = NormalCount.ToString();
        DilatePointsCountValue.text = DilateCount.ToString();
        NormalPointsAreaValue.text = NormalArea.ToString("F2") + " rad²";
        DilatePointsAreaValue.text = DilateArea.ToString("F2") + " rad²";
        // A zero ratio prints as 0 % rather than 0.00 %.
        CountRatioValue.text = CountRatio != 0 ? CountRatio.ToString("F2") + " %" : "0 %";
        AreaRatioValue.text = AreaRatio != 0 ? AreaRatio.ToString("F2") + " %" : "0 %";
        AnalysisState(CountRatio, AreaRatio);
    }

    void AnalysisState(float CountRatio, float AreaRatio)
    {
        // Zero area ratio reports an unknown level and stops; otherwise the ratio falls into
        // 20-point bands, so 5.79 gives Mild with Color_A.
        if (AreaRatio == 0) { UpdateAnalysisState("未知膨胀级别", "Unknown Dilate Level", Color_Board); return; }
        if (AreaRatio > 0 && AreaRatio < 20) { UpdateAnalysisState("轻微膨胀", "Mild Dilate", Color_A); }
        if (AreaRatio > 20 && AreaRatio < 40) { UpdateAnalysisState("明显膨胀", "Noticeable Dilate", Color_B); }
        if (AreaRatio > 40 && AreaRatio < 60) { UpdateAnalysisState("较严重膨胀", "Moderate Dilate", Color_C); }
        if (AreaRatio > 60 && AreaRatio < 80) { UpdateAnalysisState("严重膨胀", "Severe Dilate", Color_D); }
        if (AreaRatio > 80) { UpdateAnalysisState("非常严重膨胀", "Very Severe Dilate", Color_E); }
    }

    void UpdateAnalysisState(string CH, string EN, Color State)
    {
        // Uses the Chinese text when that language is active, otherwise the English, and wraps it
        // in brackets.
        string Str = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese ? CH : EN;
        CalculateState.text = "[ " + Str + " ]";
        CalculateState.color = State;
    }

    Camera cam;
    Vector3 v;
    Vector3 camDir;          
    Vector3 camToPosDir;     
    Vector3 screenPos;

    /// <summary>
    /// The rectangle comes from the mouse-down and mouse-up screen positions, ordered by min and
    /// max so any drag direction works. Points behind the camera are skipped by the dot product
    /// before projection, and points outside the rectangle are skipped after it. Afterwards
    /// ReplaceElement_UV2 pushes the edited UV2s to the mesh and the statistics are recomputed.
    /// </summary>
    public void FindPointsInRect()
    {
        Vector3 downMousePosition = MouseRViz.Instance.downMousePosition;
        Vector3 upMousePosition = MouseRViz.Instance.upMousePosition;
        float max_y = downMousePosition.y > upMousePosition.y ? downMousePosition.y : upMousePosition.y;
        float min_y = downMousePosition.y > upMousePosition.y ? upMousePosition.y : downMousePosition.y;
        float min_x = downMousePosition.x > upMousePosition.x ? upMousePosition.x : downMousePosition.x;
        float max_x = downMousePosition.x > upMousePosition.x ? downMousePosition.x : upMousePosition.x;
        localRotation = MeshesManager.Instance.localRotation;
        camDir = cam.transform.forward;
        Quaternion combinedRotation = localRotation * BeltarixRotation;
        for (int i = 0; i < CurrentPMI.pointsNum; i++)
        {
            v = combinedRotation * CurrentPMI.points[i];
            camToPosDir = v - cam.transform.position;
            if (Vector3.Dot(camDir, camToPosDir) < 0) continue;
            screenPos = cam.WorldToScreenPoint(v);
            if (screenPos.x < min_x || screenPos.x > max_x || screenPos.y < min_y || screenPos.y > max_y) continue;
            if (IncreaseMode)
            {
                // Only unmarked points are added, so a point already in some area is never counted
                // twice.
                if (CurrentPMI.uv2s[i].y == 0)
                {
                    CurrentPMI.uv2s[i].x = 0.75f;
                    CurrentPMI.uv2s[i].y = TargetAreaLerpID;
                    StoredPointsDetails[i].AreaMarker = TargetArea;
                    AreaXCount[TargetArea]++;
                    // Adds the area of the point's ROI, so a point with ROI 1 adds 0.010.
                    AreaXArea[TargetArea] += ROIXArea[CurrentPMI.extra[i * 4 + 3]];
                }
            }
            else
            {
                // Removal matches the point's own area, as Up/Down and Left/Right share a marker value.
                if (StoredPointsDetails[i].AreaMarker == TargetArea)
                {
                    CurrentPMI.uv2s[i].x = 0;
                    CurrentPMI.uv2s[i].y = 0;
                    StoredPointsDetails[i].AreaMarker = -1;
                    AreaXCount[TargetArea]--;
                    AreaXArea[TargetArea] -= ROIXArea[CurrentPMI.extra[i * 4 + 3]];
                }
            }
            Debug.Log("TargetArea " + TargetArea + ": " + AreaXCount[TargetArea]);
        }
        CurrentPMI.ReplaceElement_UV2();
        CalculatePoints();
    }

    /// <summary>
    /// Per-point copy of the held frame: position turned by Q_z90, ROI from the extra data, and
    /// AreaMarker -1 for unmarked.
    /// </summary>
    public class PointDetails
    {
        public Vector3 Position;
        public Color OriginColor;
        public Color NewColor;
        public int ROI;
        public int AreaMarker = -1;

        public PointDetails(Vector3 V3, Color Colors, int roi, int MarkerID)
        {
            Position = Q_z90 * V3;
            OriginColor = Colors;
            // Color times float scales all four channels, so gray (0.5, 0.5, 0.5, 1) becomes
            // (0.25, 0.25, 0.25, 0.5).
            NewColor = OriginColor * 0.5f;
            ROI = roi;
            AreaMarker = MarkerID;
        }
    }
}
