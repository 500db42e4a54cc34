/*
 * Runs a blind zone test on lidar point clouds: it stores a set number of frames, filters the
 * points by ROI region and by horizontal, vertical and distance ranges, then reports average
 * distance and intensity, a theoretical point count, POD and a plane-fit precision.
 * UI_StartCalculate clears the shared lists, counters and angle bounds and sets CurrentProgress to
 * StorePoints. Each later call to Progress_StorePoints adds one frame until the frame slider's
 * count is reached. The next call starts a chain of coroutines (ROI check, FOV check, POD
 * calculation, RANSAC plane fit), each starting the next, and the calculate button stays blocked
 * until the fit ends. A separate preview path, PreviewPointsFilter, colours each frame's points by
 * ROI through the same filters and clears CapturePreview, which RepeatPreview sets again every 3
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Michsky.UI.ModernUIPack;
using DG.Tweening;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BlindZoneAnalysis : MonoBehaviour
{
    /// <summary>
    /// Calculation stages. CurrentProgress moves StorePoints, ROICheck, FOVCheck, CalculatePOD,
    /// CalculatePrecision and is only set back to StorePoints by UI_StartCalculate. Any value other
    /// than StorePoints makes Progress_StorePoints ignore incoming frames.
    /// </summary>
    public enum _CurrentProgress
    {
        Standby,//待机
        StorePoints,//存储点
        ROICheck,//roi校验
        FOVCheck,//fov校验
        CalculatePOD,//POD方程计算
        CalculatePrecision//精度计算
    }
    /// <summary>
    /// One lidar point as used by both the calculation and the preview; the filters switch a point
    /// off by clearing Enable instead of removing it from the list.
    /// </summary>
    public class PointDetails
    {
        public Vector3 Position;//storepoint
        public Vector2 HV;//fov check
        public float Distance;
        public float Intensity;
        /// <summary>
        /// Read from the fourth int of each point's four-int block in the extra array;
        /// PreviewPointsFilter uses it as an index into a four-colour array, so values are taken to
        /// be 0–3.
        /// </summary>
        public int ROI;//roi 0:sparse 1:95 2:500 3:1020 
        public bool Enable;
        /// <summary>
        /// Shared rotation of 90° about Z, applied to every incoming point before its angles are
        /// taken.
        /// </summary>
        static Quaternion Q_z90 = Quaternion.Euler( 0f, 0f, 90f );
        /// <summary>
        /// Constructor used by the preview, where Intensity is not needed and stays 0.
        /// </summary>
        public PointDetails(Vector3 V3, int R)
        {
            //此处把Y作为前方的必要性存疑
            Position = Q_z90 * V3;
            // After the ToHV result is swapped, HV.x is the value tested against the horizontal
            // range slider and HV.y the one tested against the vertical slider.
            HV = Position.ToHV();
            HV = new Vector2(HV.y, HV.x);
            // Taken from the unrotated vector; a rotation keeps length, so this equals
            // Position.magnitude.
            Distance = V3.magnitude;
            ROI = R;
            Enable = true;
        }
        public PointDetails(Vector3 V3, int R,float intensity)
        {
            Position = Q_z90 * V3;
            HV = Position.ToHV();
            HV = new Vector2(HV.y, HV.x);
            Distance = V3.magnitude;
            Intensity = intensity;
            ROI = R;
            Enable = true;
        }
    }
    /// <summary>
    /// Set in Start only when still null, so the first instance to start keeps it.
    /// </summary>
    public static BlindZoneAnalysis Instance;
    [Header("参数设置")]
    public Michsky.UI.Shift.SwitchManager FOVFilterSwitch;//FOV过滤开关
    /// <summary>
    /// True whenever at least one of the four ROI flags is off; set in UI_ROISwitch.
    /// </summary>
    bool ROIFilterEnabled = false;//Roi过滤开关
    public bool ROI0 = true, ROI1 = true, ROI2 = true, ROI3 = true;
    /// <summary>
    /// Counts how many of ROI1–ROI3 are on. It starts at 3 to match their default true values and
    /// is only changed by UI_ROISwitch.
    /// </summary>
    int ROI123 = 3;//1、2、3计数
    /// <summary>
    /// Points whose ROI equals this value count as the ROI region: they pass the ROI check, feed
    /// the ROI angle bounds and give Num_Roi. At -1, Num_Roi is 0 and only ROI0 points pass a
    /// filtered ROI check.
    /// </summary>
    int TargetROI = 3;//为-1时不取ROI1/2/3，0-3时取指定ROI
    int DefaultROI = 3;//-1时无默认，0-3时才有效
    public RangeSlider RS_HorizontalRange, RS_VerticalRange, RS_DistanceRange;
    public TMP_InputField IF_HRange_Min, IF_HRange_Max;//暂存水平角最大最小值
    public TMP_InputField IF_VRange_Min, IF_VRange_Max;//暂存竖直角最大最小值
    public TMP_InputField IF_DRange_Min, IF_DRange_Max;//暂存距离最大最小值
    public TMP_InputField IF_HRes_Sparse, IF_VRes_Sparse;//水平角、竖直角分辨率
    public TMP_InputField IF_HRes_Roi, IF_VRes_Roi;//水平角、竖直角分辨率
    /// <summary>
    /// mainSlider.value is the number of frames Progress_StorePoints stores before the analysis
    /// starts.
    /// </summary>
    public Michsky.UI.Shift.SliderManager MultiFrameSlider;//多帧选部分
    [Header("最终计算")]
    public TextMeshProUGUI Text_AvgDistanceValue;//最终平均值（平均距离/平均强度）
    public TextMeshProUGUI Text_PrecisionValue;//最终精度
    public TextMeshProUGUI Text_TheoreticalValue;//最终理论值
    public TextMeshProUGUI Text_ActualValue;//最终实际值
    public TextMeshProUGUI Text_PODValue;//最终POD
    public TextMeshProUGUI Text_CalculateState;//计算状态
    public TextMeshProUGUI Text_AvgIntensityValue;//最终平均值（平均距离/平均强度）
    [Header("当前状态")]
    public _CurrentProgress CurrentProgress;//当前计算进度
    [Header("场景物体")]
    public CanvasGroup FOVFilterBlocker;//FOV过滤器组件
    public CanvasGroup FirstTimeTips;//首次提示组件
    public Image UseROI0;// ROI0/1/2/3形状
    public Image UseROI1, UseROI2, UseROI3;// ROI0/1/2/3形状
    public CanvasGroup CalculateButton;//开始计算按钮
    public CanvasGroup AreaPreviewButton;//区域预览开关
    [Header("常用颜色")]
    public Color DefaultColor;//白色
    public Color DisableColor;//灰色
    public Color ROIColor;//绿色
    [Header("其他")]
    public PointMeshGenerator PMG;//区域预览PMG脚本
    /// <summary>
    /// Set true by UI_FovFilterSwitch, UI_ROISwitch and RepeatPreview, and set false at the end of
    /// PreviewPointsFilter.
    /// </summary>
    [HideInInspector] public bool CapturePreview = false;//为真时按帧率提取点数据
    [HideInInspector] public bool ShowPreview = false;//区域预览是否开启
    /// <summary>
    /// Every point of every stored frame, in arrival order; the ROI and FOV passes only flip Enable
    /// on these entries.
    /// </summary>
    List<PointDetails> StoredPointsDetails = new List<PointDetails>();//点云储存
    /// <summary>
    /// Holds the same PointDetails objects as StoredPointsDetails that passed both checks; RANSAC
    /// samples and scores only these.
    /// </summary>
    List<PointDetails> FinalPointsDetails = new List<PointDetails>();//用于储存可用于精度计算的点
    /// <summary>
    /// Cached so the yields in the check loops do not allocate a new wait object each time.
    /// </summary>
    WaitForSeconds WFS02 = new WaitForSeconds(0.2f);//统计成功点分帧时用的waitforseconds
    WaitForSeconds WFS01 = new WaitForSeconds(0.1f);//统计成功点分帧时用的waitforseconds
    /// <summary>
    /// Counts points across all stored frames. It is divided by FrameStoredCounter using integer
    /// division, so the per-frame figure is rounded down.
    /// </summary>
    int ActualPointCounter = 0;//计数满足条件的点，除以总帧数得出最终实际值
    int FrameStoredCounter = 0;//计数帧数
    /// <summary>
    /// Angle bounds of accepted points that are not in TargetROI. They start at the ±100 sentinels
    /// and are widened by UpdateMinMax.
    /// </summary>
    public Vector2 HV_Min_Sparse;
    public Vector2 HV_Max_Sparse;
    /// <summary>
    /// Angle bounds of accepted points whose ROI equals TargetROI; they feed Num_Roi and the
    /// overlap test.
    /// </summary>
    public Vector2 HV_Min_Roi;
    public Vector2 HV_Max_Roi;
    float AvgDistance = 0;//储存满足条件的点的距离总和，除以可用点数量得出平均值
    float AvgIntensity = 0;//储存满足条件的点的反射率强度总和，除以可用点数量得出平均值
    /// <summary>
    /// Incremented once per preview build in PreviewPointsFilter; RepeatPreview copies it into
    /// PreviewIndexRecord on each cycle.
    /// </summary>
    int PreviewIndex = 0;
    int PreviewIndexRecord = 0;
    /// <summary>
    /// Indices of the three distinct points drawn in each RANSAC iteration.
    /// </summary>
    int RandomPointAIndex = 0, RandomPointBIndex = 0, RandomPointCIndex = 0;
    /// <summary>
    /// Redefined by Set3Points in every iteration, so no state carries over between fits.
    /// </summary>
    Plane FitPlane_Plane;
    Coroutine RepeatPreviewCor;
    private void Start()
    {
        if (Instance == null)
            Instance = this;
        // Max starts at -100 and min at 100, so the first accepted point with both components
        // inside (-100, 100) replaces all four values.
        HV_Max_Sparse = HV_Max_Roi = new Vector2(-100,-100);
        HV_Min_Sparse = HV_Min_Roi = new Vector2(100, 100);
    }
    private void Update()
    {
    }
    /// <summary>
    /// 切换FOV过滤开关
    /// </summary>

    public void UI_FovFilterSwitch()
    {
        // When the filter is turned on, the blocker fades out and is deactivated only in
        // OnComplete, after the fade. When it is turned off, the blocker is activated first so its
        // fade back to 0.9 can be seen.
        if (FOVFilterSwitch.isOn)
            FOVFilterBlocker.DOFade(0f, 0.3f).OnComplete(()=> { FOVFilterBlocker.gameObject.SetActive(false); });
        else
        {
            FOVFilterBlocker.gameObject.SetActive(true);
            FOVFilterBlocker.DOFade(0.9f, 0.3f);
        }
        // A running preview is cleared and capture is requested again, so the next preview build
        // uses the new filter state.
        if (ShowPreview)
        {
            PMG.ClearMesh();
            CapturePreview = true;
        }
        Global.Instance.Notifications("盲区测试", "FOV过滤器已" + (FOVFilterSwitch.isOn ? "开启" : "关闭"),
            "Blind Zone Analysis", "FOV filter " + (FOVFilterSwitch.isOn ? "enabled" : "disabled"), true);
    }
    /// <summary>
    /// 切换ROI过滤开关
    /// </summary>
    /// <param name="index">区域序数0~3</param>
    public void UI_ROISwitch(int index)
    {
        // Toggles one ROI flag and recolours its shape. For ROI1–ROI3 the on colour is ROIColor if
        // that region is DefaultROI, otherwise DefaultColor. The first child of the shape's parent
        // takes that colour at once, and ROI123 is kept in step with the flag.
        Color tempColor;
        switch (index)
        {
            case 0:
                ROI0 = !ROI0;
                tempColor = ROI0 ? DefaultColor : DisableColor;
                UseROI0.DOColor(tempColor, 0.3f);
                break;
            case 1:
                ROI1 = !ROI1;
                Color thecolor = DefaultROI == 1 ? ROIColor : DefaultColor;
                tempColor = ROI1 ? thecolor : DisableColor;
                UseROI1.DOColor(tempColor , 0.3f);
                UseROI1.gameObject.transform.parent.GetChild(0).GetComponent<Image>().color = thecolor;
                ROI123 += ROI1 ? 1 : -1;
                break;
            case 2:
                ROI2 = !ROI2;
                thecolor = DefaultROI == 2 ? ROIColor : DefaultColor;
                tempColor = ROI2 ? thecolor : DisableColor;
                UseROI2.DOColor(tempColor, 0.3f);
                UseROI2.gameObject.transform.parent.GetChild(0).GetComponent<Image>().color = thecolor;
                ROI123 += ROI2 ? 1 : -1;
                break;
            case 3:
                ROI3 = !ROI3;
                thecolor = DefaultROI == 3 ? ROIColor : DefaultColor;
                tempColor = ROI3 ? thecolor : DisableColor;
                UseROI3.DOColor(tempColor, 0.3f);
                UseROI3.gameObject.transform.parent.GetChild(0).GetComponent<Image>().color = thecolor;
                ROI123 += ROI3 ? 1 : -1;
                break;
        }
        //如果不是将所有Roi都开启则开启Roi过滤
        ROIFilterEnabled = !(ROI0 && ROI1 && ROI2 && ROI3);
        //如果Roi过滤开关开启，但也不是只有单个Roi区域开启的情况下
        if (ROIFilterEnabled)
        {
            // The filter is on but two or three of ROI1–ROI3 are still on, a mix the calculation
            // does not take. The button is faded and stops blocking raycasts, which blocks clicks
            // on it. Example: ROI0 off and ROI1–ROI3 on gives ROI123 = 3, so the button is
            // blocked.
            if (ROI123 > 1)
            {
                TargetROI = DefaultROI;
                CalculateButton.DOFade(0.25f, 0.3f);
                CalculateButton.blocksRaycasts = false;
                Global.Instance.Notifications("盲区测试", "请选择单个或全选ROI区域",
            "Blind Zone Analysis", "Please select single or all ROI region.", true);
            }
            if (ROI123 <= 1)
            {
                //那么->单个/没有开启
                TargetROI = ROI123 == 1 ? ROI1 ? 1 : ROI2 ? 2 : ROI3 ? 3 : 0 : -1;
                CalculateButton.DOFade(1f, 0.3f);
                CalculateButton.blocksRaycasts = true;
            }
        }
        else
        {
            // With all four regions on, the ROI region falls back to the default, and the
            // calculation counts every stored point without checking ROI.
            TargetROI = DefaultROI;
            CalculateButton.DOFade(1f, 0.3f);
            CalculateButton.blocksRaycasts = true;
            Global.Instance.Notifications("盲区测试", "已关闭ROI过滤",
            "Blind Zone Analysis", "ROI filter disabled.", true);
        }
        if (ShowPreview)
        {
            PMG.ClearMesh();
            CapturePreview = true;
        }
        Debug.Log("ROI123: " + ROI123);
    }
    /// <summary>
    /// 设定区域1~3为rOI
    /// </summary>
    /// <param name="index">区域序数1~3</param>
    public void UI_DefaultRoiSwitch(int index)
    {
        // Acts only in the frame the right mouse button went down, so a left click on the same
        // control does nothing here. Choosing the current default again clears the default to -1.
        if (Input.GetMouseButtonDown(1))
        {
            if (DefaultROI != index)
            {
                Color tempColor;
                // The old default is recoloured to the plain colour (or the disabled colour if it
                // is off), and its marker child goes back to DefaultColor.
                switch (DefaultROI)
                {
                    case 1:
                        tempColor = ROI1 ? DefaultColor : DisableColor;
                        UseROI1.DOColor(tempColor, 0.3f);
                        UseROI1.gameObject.transform.parent.GetChild(0).GetComponent<Image>().color = DefaultColor;
                        break;
                    case 2:
                        tempColor = ROI2 ? DefaultColor : DisableColor;
                        UseROI2.DOColor(tempColor, 0.3f);
                        UseROI2.gameObject.transform.parent.GetChild(0).GetComponent<Image>().color = DefaultColor;
                        break;
                    case 3:
                        tempColor = ROI3 ? DefaultColor : DisableColor;
                        UseROI3.DOColor(tempColor, 0.3f);
                        UseROI3.gameObject.transform.parent.GetChild(0).GetComponent<Image>().color = DefaultColor;
                        break;
                }
                // The new default gets ROIColor on its shape, or DisableColor if the region is
                // off, and its marker child always gets ROIColor.
                switch (index)
                {
                    case 1:
                        tempColor = ROI1 ? ROIColor : DisableColor;
                        UseROI1.DOColor(tempColor, 0.3f);
                        UseROI1.gameObject.transform.parent.GetChild(0).GetComponent<Image>().color = ROIColor;
                        break;
                    case 2:
                        tempColor = ROI2 ? ROIColor : DisableColor;
                        UseROI2.DOColor(tempColor, 0.3f);
                        UseROI2.gameObject.transform.parent.GetChild(0).GetComponent<Image>().color = ROIColor;
                        break;
                    case 3:
                        tempColor = ROI3 ? ROIColor : DisableColor;
                        UseROI3.DOColor(tempColor, 0.3f);
                        UseROI3.gameObject.transform.parent.GetChild(0).GetComponent<Image>().color = ROIColor;
                        break;
                }
                DefaultROI = index;
            }
            else
                DefaultROI = -1;
            // The calculation reads TargetROI, which follows the default unless a single ROI is filtered.
            if (!ROIFilterEnabled || ROI123 > 1) TargetROI = DefaultROI;
        }
    }
    /// <summary>
    /// Fov上限和下限滑块改变时触发
    /// </summary>
    /// <param name="RS">滑块</param>
    public void UI_RangeSliderChange(RangeSlider RS)
    {
        // The slider's object name picks which pair of input fields mirrors its labels. Then all
        // three sliders are written to the point material, whichever one changed.
        switch (RS.name)
        {
            case "HorizontalRange":
                IF_HRange_Min.text = RS.minSliderLabel.text;
                IF_HRange_Max.text = RS.maxSliderLabel.text;
                break;
            case "VerticalRange":
                IF_VRange_Min.text = RS.minSliderLabel.text;
                IF_VRange_Max.text = RS.maxSliderLabel.text;
                break;
            case "DistanceRange":
                IF_DRange_Min.text = RS.minSliderLabel.text;
                IF_DRange_Max.text = RS.maxSliderLabel.text;
                break;
        }
        // Lower bounds of horizontal angle, vertical angle and distance, packed into x, y and z
        // for the _FOVMin property of the first points material.
        Vector4 FOVMin = new Vector4(RS_HorizontalRange.minSlider.value, RS_VerticalRange.minSlider.value, RS_DistanceRange.minSlider.value, 0);
        // InputValueCheck stores the max slider reversed, as maxValue + minValue − upper. So
        // −value gives the upper bound when the slider's range is symmetric, and maxValue − value
        // does so when it starts at 0. Example: range −60..60 with upper 40 gives value −40, and
        // −(−40) = 40.
        Vector4 FOVMax = new Vector4(-RS_HorizontalRange.maxSlider.value, -RS_VerticalRange.maxSlider.value, RS_DistanceRange.maxValue - RS_DistanceRange.maxSlider.value, 0);
        MeshesManager.Instance.pointsMaterial[0].SetVector("_FOVMin", FOVMin);
        MeshesManager.Instance.pointsMaterial[0].SetVector("_FOVMax", FOVMax);
    }
    /// <summary>
    /// Fov上限和下限滑块改变时触发
    /// </summary>
    /// <param name="IF">文本框</param>
    public void UI_RangeSliderChange(TMP_InputField IF)
    {
        // float.Parse throws a FormatException on text that is not a number, before any slider is
        // touched.
        float OriginalValue = float.Parse(IF.text);
        string AfterConversion;
        // The parent's name picks the slider; a field named MinLabel edits the lower bound, and
        // any other field edits the upper bound.
        switch (IF.transform.parent.name)
        {
            case "HorizontalRange":
                AfterConversion = InputValueCheck(OriginalValue, RS_HorizontalRange, IF.name == "MinLabel");
                IF.text = AfterConversion;
                break;
            case "VerticalRange":
                AfterConversion = InputValueCheck(OriginalValue, RS_VerticalRange, IF.name == "MinLabel");
                IF.text = AfterConversion;
                break;
            case "DistanceRange":
                AfterConversion = InputValueCheck(OriginalValue, RS_DistanceRange, IF.name == "MinLabel");
                IF.text = AfterConversion;
                break;
        }
        Vector4 FOVMin = new Vector4(RS_HorizontalRange.minSlider.value, RS_VerticalRange.minSlider.value, RS_DistanceRange.minSlider.value, 0);
        Vector4 FOVMax = new Vector4(-RS_HorizontalRange.maxSlider.value, -RS_VerticalRange.maxSlider.value, RS_DistanceRange.maxValue - RS_DistanceRange.maxSlider.value, 0);
        MeshesManager.Instance.pointsMaterial[0].SetVector("_FOVMin", FOVMin);
        MeshesManager.Instance.pointsMaterial[0].SetVector("_FOVMax", FOVMax);
    }
    /// <summary>
    /// 将文本框数值约束在数值区间内
    /// </summary>
    /// <param name="value">原始值</param>
    /// <param name="RS">数值区间</param>
    /// <param name="IsMin">是否为_Min</param>
    /// <returns>约束后的值</returns>
    string InputValueCheck(float value,RangeSlider RS,bool IsMin)
    {
        float valueAfter = 0;
        if (IsMin)
        {
            // Clamped to at least minValue and kept below the current upper bound. Example: on
            // 0..100 with upper 50, typing 70 gives 49 and typing −5 gives 0.
            valueAfter = value < RS.minValue ? RS.minValue : value < RS.CurrentUpperValue ? value : RS.CurrentUpperValue - 1;
            RS.minSlider.value = valueAfter;
        }
        else
        {
            // Clamped to at most maxValue and kept above the current lower bound. Example: with
            // lower 20, typing 10 gives 21. The max slider is then set reversed, so on 0..100 its
            // value becomes 79.
            valueAfter = value > RS.maxValue ? RS.maxValue : value > RS.CurrentLowerValue ? value : RS.CurrentLowerValue + 1;
            RS.maxSlider.value = RS.maxValue + RS.minValue - valueAfter;
        }
        return valueAfter.ToString();
    }
    /// <summary>
    /// 设置存储帧数
    /// </summary>
    public void UI_MultiFrameChange()
    {
    }
    /// <summary>
    /// 开启/关闭区域预览
    /// </summary>
    public void UI_AreaPreview()
    {
        // _UseFOVFilter is 1 only while the preview is on. Turning the preview off starts nothing;
        // the running RepeatPreview loop stops at its next check of ShowPreview.
        ShowPreview = !ShowPreview;
        AreaPreviewButton.DOFade(ShowPreview ? 1 : 0.25f, 0.3f);
        MeshesManager.Instance.pointsMaterial[0].SetFloat("_UseFOVFilter", (ShowPreview) ? 1 : 0);
        // The preview is taken again every 3 seconds while it is on.
        if (ShowPreview) RepeatPreviewCor = StartCoroutine(RepeatPreview());
    }
    /// <summary>
    /// 区域预览改为循环提取
    /// </summary>
    /// <returns></returns>
    public IEnumerator RepeatPreview()
    {
        // Re-reads ShowPreview after each 3-second wait, so the loop ends within one wait of the
        // preview being switched off.
        while (ShowPreview)
        {
            PMG.ClearMesh();
            PreviewIndexRecord = PreviewIndex;
            CapturePreview = true;
            yield return new WaitForSeconds(3);
        }
    }
    /// <summary>
    /// 关闭首次弹出的功能信息
    /// </summary>
    public void UI_ConfirmedTips()
    {
        // Deactivated only after the fade ends, so the fade can be seen.
        FirstTimeTips.DOFade(0, 0.3f).OnComplete(() => 
        {
            FirstTimeTips.gameObject.SetActive(false);
        });

    }
    /// <summary>
    /// 开始计算POD与精度
    /// </summary>
    public void UI_StartCalculate()
    {
        // Only resets state and arms StorePoints; storing starts with the next
        // Progress_StorePoints call. The button is blocked only once storing finishes.
        StoredPointsDetails.Clear();
        FinalPointsDetails.Clear();
        ActualPointCounter = 0;
        FrameStoredCounter = 0;
        AvgIntensity = AvgDistance = 0;
        HV_Max_Sparse = HV_Max_Roi = new Vector2(-100, -100);
        HV_Min_Sparse = HV_Min_Roi = new Vector2(100, 100);
        CurrentProgress = _CurrentProgress.StorePoints;
        Text_AvgDistanceValue.text = Text_PrecisionValue.text = Text_TheoreticalValue.text
            = Text_ActualValue.text = Text_PODValue.text = Text_AvgIntensityValue.text = "";
        Debug.Log("start calculate");
    }
    /// <summary>
    /// roi过滤/fov过滤 存储到一个列表
    /// </summary>
    /// <param name="points_new">接收到的roi过滤后的点</param>
    public void Progress_StorePoints(Vector3[] points_new,int[] intensities,int[] reflectances,int[] extra_new, int pointsNum_new)
    {
        // Called once per frame of data. extra_new holds four ints per point, and the fourth is
        // the ROI. RenderMode 0 stores reflectances as Intensity; any other mode stores
        // intensities.
        Debug.Log("1 -- start store points");
        UpdateCalculateState("正在储存点云", "Storing Points");
        // Only frames arriving while storing is armed are used.
        if (CurrentProgress == _CurrentProgress.StorePoints)
        {
            // Example with the slider at 5: calls one to five each store a frame, and the sixth
            // call stores nothing and starts the ROI check instead.
            if (FrameStoredCounter < MultiFrameSlider.mainSlider.value)
            {
                if (Global.Instance.RenderMode == 0)
                {
                    for (int i = 0; i < pointsNum_new; i++)
                    {
                        StoredPointsDetails.Add(new PointDetails(points_new[i], extra_new[i * 4 + 3], reflectances[i]));
                    }
                }
                else
                {
                    for (int i = 0; i < pointsNum_new; i++)
                    {
                        StoredPointsDetails.Add(new PointDetails(points_new[i], extra_new[i * 4 + 3], intensities[i]));
                    }
                }
                FrameStoredCounter++;
                Debug.Log("1 -- Add " + FrameStoredCounter + " PMI done");
                UpdateCalculateState("已储存" + FrameStoredCounter + "帧点云", "Stored " + FrameStoredCounter + " Frames");
            }
            else
            {
                Debug.Log("1 -- Finish add " + FrameStoredCounter + " PMI");
                UpdateCalculateState("已储存" + FrameStoredCounter + "帧点云", "Stored " + FrameStoredCounter + " Frames");
                // The coroutine runs at once up to its first yield, so later stages can already
                // have started before this method returns.
                StartCoroutine(Progress_ROICheck());
                CurrentProgress = _CurrentProgress.ROICheck;
                // The button stays faded and unclickable until FitPlaneWithRANSAC finishes.
                CalculateButton.DOFade(0.25f, 0.3f);
                CalculateButton.blocksRaycasts = false;
            }
        }
    }
    /// <summary>
    /// roi统一过滤
    /// </summary>
    /// <returns></returns>
    IEnumerator Progress_ROICheck()
    {
        // With the filter on, a point is kept if its ROI is TargetROI, or if it is 0 and ROI0 is
        // on. Every other point is disabled, and the counter counts only kept points. The check
        // pauses 0.2 s at index 0 and every 40000 points to refresh the status text.
        Debug.Log("3 -- start ROI Check");
        UpdateCalculateState("正在校验ROI", "Checking ROI");
        //是否使用roi过滤
        if (ROIFilterEnabled)
        {
            for (int i = 0; i < StoredPointsDetails.Count; i++)
            {
                if (StoredPointsDetails[i].ROI == TargetROI || (ROI0 && StoredPointsDetails[i].ROI == 0))
                {
                    ActualPointCounter++;
                }
                else
                {
                    StoredPointsDetails[i].Enable = false;
                }
                if (i % 40000 == 0)
                {
                    float percentage = (float)i / StoredPointsDetails.Count * 100;
                    UpdateCalculateState("正在校验FOV: " + percentage.ToString("F2") + "%", "Checking FOV: " + percentage.ToString("F2") + "%");
                    Debug.Log("3 -- ROI per 40000 Checking");
                    yield return WFS02;
                }
            }
        }
        else//不过滤时
            ActualPointCounter += StoredPointsDetails.Count;
        Debug.Log("3 -- Finish ROI Check");
        CurrentProgress = _CurrentProgress.FOVCheck;
        StartCoroutine(Progress_FOVCheck());
        yield return null;
    }
    /// <summary>
    /// fov统一过滤
    /// </summary>
    /// <returns></returns>
    IEnumerator Progress_FOVCheck()
    {
        // With the filter on, each still-enabled point is tested against horizontal, then
        // vertical, then distance range, with bounds inclusive. The first range it fails disables
        // it and takes it off the counter. Points that pass add to the distance and intensity sums
        // and the angle bounds, and join FinalPointsDetails. Only passing points at indices that
        // are multiples of 40000 trigger a pause.
        Debug.Log("4 -- start FOV Check");
        //避免fov过滤时遍历存储的点
        if (FOVFilterSwitch.isOn)
        {
            UpdateCalculateState("正在校验FOV", "Checking FOV");
            for (int i = 0; i < StoredPointsDetails.Count; i++)
            {
                if (StoredPointsDetails[i].Enable)
                {
                    if (RS_HorizontalRange.CurrentLowerValue > StoredPointsDetails[i].HV.x || RS_HorizontalRange.CurrentUpperValue < StoredPointsDetails[i].HV.x)
                    {
                        StoredPointsDetails[i].Enable = false;
                        ActualPointCounter--;
                    }
                    else if (RS_VerticalRange.CurrentLowerValue > StoredPointsDetails[i].HV.y || RS_VerticalRange.CurrentUpperValue < StoredPointsDetails[i].HV.y)
                    {
                        StoredPointsDetails[i].Enable = false;
                        ActualPointCounter--;
                    }
                    else if (RS_DistanceRange.CurrentLowerValue > StoredPointsDetails[i].Distance || RS_DistanceRange.CurrentUpperValue < StoredPointsDetails[i].Distance)
                    {
                        StoredPointsDetails[i].Enable = false;
                        ActualPointCounter--;
                    }
                    else
                    {
                        AvgDistance += StoredPointsDetails[i].Distance;
                        AvgIntensity += StoredPointsDetails[i].Intensity;
                        CalculateHVMinMax(StoredPointsDetails[i].HV, StoredPointsDetails[i].ROI);
                        FinalPointsDetails.Add(StoredPointsDetails[i]);
                        if (i % 40000 == 0)
                        {
                            float percentage = (float)i / StoredPointsDetails.Count * 100;
                            UpdateCalculateState("正在校验FOV: " + percentage.ToString("F2") + "%", "Checking FOV: " + percentage.ToString("F2") + "%");
                            Debug.Log("4 -- FOV per 40000 Checking");
                            yield return WFS02;
                        }
                    }
                }
            }
            Debug.Log("4 -- Finish FOV Check");
            CurrentProgress = _CurrentProgress.CalculatePOD;
            StartCoroutine(Progress_Calculate());
            yield return null;
        }
        else//当fov不过滤时
        {
            Debug.Log("4 -- Skip FOV Check");
            UpdateCalculateState("正在校验数据", "Checking Data");
            // With the filter off, the counter is left as the ROI check set it, and every
            // still-enabled point is accepted.
            for (int i = 0; i < StoredPointsDetails.Count; i++)
            {
                // Points rejected by the ROI pass are left out here too.
                if (!StoredPointsDetails[i].Enable) continue;
                AvgDistance += StoredPointsDetails[i].Distance;
                AvgIntensity += StoredPointsDetails[i].Intensity;
                CalculateHVMinMax(StoredPointsDetails[i].HV, StoredPointsDetails[i].ROI);
                FinalPointsDetails.Add(StoredPointsDetails[i]);
                if (i % 40000 == 0)
                {
                    float percentage = (float)i / StoredPointsDetails.Count * 100;
                    UpdateCalculateState("正在校验FOV: " + percentage.ToString("F2") + "%", "Checking FOV: " + percentage.ToString("F2") + "%");
                    Debug.Log("4 -- Checking per 40000 Checking");
                    yield return WFS02;
                }
            }
            CurrentProgress = _CurrentProgress.CalculatePOD;
            StartCoroutine(Progress_Calculate());
        }
        yield return null;
    }
    /// <summary>
    /// 计算精度
    /// </summary>
    /// <returns></returns>
    IEnumerator Progress_Calculate()
    {
        Debug.Log("5 -- start Calculate AvgDistance");
        UpdateCalculateState("正在计算距离", "Calculating Distance");
        // Sums become means over the accepted points; if none passed, the float 0/0 gives NaN for
        // both.
        AvgDistance /= FinalPointsDetails.Count;
        Text_AvgDistanceValue.text = AvgDistance.ToString("F2") + "M";
        AvgIntensity /= FinalPointsDetails.Count;
        Text_AvgIntensityValue.text = AvgIntensity.ToString("F2");
        Debug.Log("5 -- start Calculate Actual/Theoretical Value");
        UpdateCalculateState("正在计算POD", "Calculating POD");
        // Integer mean of points per frame, for example 450123 over 5 frames gives 90024. It
        // throws DivideByZeroException if the frame slider was 0 and no frame was stored.
        Text_ActualValue.text = (ActualPointCounter / FrameStoredCounter).ToString();
        // The four resolutions are parsed from the input fields and throw on text that is not a
        // number.
        float HRes_Roi = float.Parse(IF_HRes_Roi.text);
        float VRes_Roi = float.Parse(IF_VRes_Roi.text);
        float HRes_Sparse = float.Parse(IF_HRes_Sparse.text);
        float VRes_Sparse = float.Parse(IF_VRes_Sparse.text);
        // Expected ROI point count is (horizontal span / horizontal resolution) × (vertical span /
        // vertical resolution). Example: a 20 by 10 span at 0.1 by 0.1 gives 200 × 100 = 20000.
        float Num_Roi = TargetROI == -1 ? 0 : ((HV_Max_Roi.x - HV_Min_Roi.x) / HRes_Roi)
            * ((HV_Max_Roi.y - HV_Min_Roi.y) / VRes_Roi);
        float Num_Sparse = 0;
        float Num_Overlap = 0;
        if (TargetROI != -1)
            Debug.Log("5 -- ROI x range:"+(HV_Max_Roi.x - HV_Min_Roi.x) + " ROI y range:" +(HV_Max_Roi.y - HV_Min_Roi.y));
        // The sparse area is counted when ROI0 is on, or when the number of ROI1–ROI3 regions on
        // is anything but exactly one.
        if (ROI0 || ROI123 != 1)
        {
            Num_Sparse = ((HV_Max_Sparse.x - HV_Min_Sparse.x) / HRes_Sparse)
                * ((HV_Max_Sparse.y - HV_Min_Sparse.y) / VRes_Sparse);
            // The ROI box counted at the sparse resolution, for example 20 by 10 at 0.2 by 0.2
            // gives 100 × 50 = 5000.
            Num_Overlap = TargetROI == -1 ? 0 : ((HV_Max_Roi.x - HV_Min_Roi.x) / HRes_Sparse)
                * ((HV_Max_Roi.y - HV_Min_Roi.y) / VRes_Sparse);
            Debug.Log("5 -- Sparse x range:" + (HV_Max_Sparse.x - HV_Min_Sparse.x) + " Sparse y range:" + (HV_Max_Sparse.y - HV_Min_Sparse.y));
            // When the two boxes intersect at all (strict comparisons), the whole ROI box at
            // sparse resolution is taken off the sparse count. Example: sparse 120 by 25 at 0.2 by
            // 0.2 gives 75000, minus 5000 leaves 70000, plus 20000 from the ROI gives 90000.
            if (TargetROI != -1 &&
            HV_Max_Roi.x > HV_Min_Sparse.x && HV_Min_Roi.x < HV_Max_Sparse.x
            && HV_Max_Roi.y > HV_Min_Sparse.y && HV_Min_Roi.y < HV_Max_Sparse.y)//ROI区域在Sparse区域内，减去重复计算的理论值
                Num_Sparse -= Num_Overlap;
        }
        float Num_Theoretical = Num_Sparse + Num_Roi;
        Text_TheoreticalValue.text = Num_Theoretical.ToString("F0");
        // Simplifies to actual / theoretical × 100. Example: 88200 actual against 90000
        // theoretical gives 98.00%, and anything over 102 is shown in red.
        float POD = 100 + ((ActualPointCounter / FrameStoredCounter) - Num_Theoretical) / Num_Theoretical * 100;
        Text_PODValue.text = POD.ToString("F2") + "%";
        Text_PODValue.color = POD > 102 ? Color.red : Color.white;
        CurrentProgress = _CurrentProgress.CalculatePrecision;
        // Fit tolerance 1 in the units of Position, with 500 random tries.
        StartCoroutine(FitPlaneWithRANSAC(1,500));
        Debug.Log("5 -- Finish POD Calculate");
        yield return null;
    }
    /// <summary>
    /// Points in TargetROI widen the ROI box. All other accepted points, including other ROI1–ROI3
    /// points when the ROI filter is off, widen the sparse box.
    /// </summary>
    void CalculateHVMinMax(Vector2 HV, int ROI)
    {
        if (ROI == TargetROI)
        {
            UpdateMinMax(ref HV_Min_Roi, ref HV_Max_Roi, HV);
        }
        else
        {
            UpdateMinMax(ref HV_Min_Sparse, ref HV_Max_Sparse, HV);
        }
    }
    /// <summary>
    /// The ref parameters let one routine update either pair of bound fields in place; each axis is
    /// widened on its own.
    /// </summary>
    void UpdateMinMax(ref Vector2 currentMin, ref Vector2 currentMax, Vector2 HV)
    {
        if (HV.x < currentMin.x)
        {
            currentMin.x = HV.x;
        }
        if (HV.x > currentMax.x)
        {
            currentMax.x = HV.x;
        }

        if (HV.y < currentMin.y)
        {
            currentMin.y = HV.y;
        }
        if (HV.y > currentMax.y)
        {
            currentMax.y = HV.y;
        }
    }
    void UpdateCalculateState(string CH, string EN)
    {
        // Chinese text is shown only when the Chinese preset is active; every other language gets
        // the English text.
        string currentLanguage = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese ? CH : EN;
        Text_CalculateState.text = "[ " + currentLanguage + " ]";
    }
    /// <summary>
    /// 利用RANSAC方法多次拟合平面求精度
    /// </summary>
    /// <param name="FitRange">拟合范围(+/-FitRange范围内的都算符合)</param>
    /// <param name="MaxIterations">最大试验次数</param>
    /// <returns></returns>
    public IEnumerator FitPlaneWithRANSAC(float FitRange,int MaxIterations)
    {
        Debug.Log("6 -- Calculating precision, final points: " + FinalPointsDetails.Count);
        UpdateCalculateState("开始精度计算", "Precision Calculate");
        // Three distinct indices are drawn below; with fewer than three points the redraw loops
        // could never end, so the fit is skipped.
        if (FinalPointsDetails.Count >= 3)
        {
            int FitCount = 0;//当前拟合成功点计数器
            float FinalFitRate = 0;//从众多次拟合中得到的最大平面拟合成功比例
            float CurrentFitRate = 0;//当前拟合成功比例
            float CurrentStandardDeviation = 0;//当前拟合方差
            float FinalStandardDeviation = 0;//从众多次拟合中得到的最小平面拟合方差
            float DistanceToPoint = 0;
            // Each try builds a plane through three distinct random accepted points. Points closer
            // than FitRange count as inliers, and their RMS distance is taken. The RMS of the try
            // with the largest inlier share is kept, and on ties the earlier try wins.
            for (int FitTimes = 0; FitTimes < MaxIterations; FitTimes++)
            {
                RandomPointAIndex = Random.Range(0, FinalPointsDetails.Count);
                RandomPointBIndex = Random.Range(0, FinalPointsDetails.Count);
                while (RandomPointAIndex == RandomPointBIndex)
                {
                    RandomPointBIndex = Random.Range(0, FinalPointsDetails.Count);
                }
                RandomPointCIndex = Random.Range(0, FinalPointsDetails.Count);
                while (RandomPointAIndex == RandomPointCIndex || RandomPointBIndex == RandomPointCIndex)
                {
                    RandomPointCIndex = Random.Range(0, FinalPointsDetails.Count);
                }
                FitPlane_Plane.Set3Points(FinalPointsDetails[RandomPointAIndex].Position,
                    FinalPointsDetails[RandomPointBIndex].Position,
                    FinalPointsDetails[RandomPointCIndex].Position);
                for (int j = 0; j < FinalPointsDetails.Count; j++)
                {
                    DistanceToPoint = Mathf.Abs(FitPlane_Plane.GetDistanceToPoint(FinalPointsDetails[j].Position));
                    if (DistanceToPoint < FitRange)
                    {
                        CurrentStandardDeviation += DistanceToPoint * DistanceToPoint;
                        FitCount++;
                    }
                }
                //计算方差
                CurrentStandardDeviation = Mathf.Sqrt(CurrentStandardDeviation / FitCount);

                CurrentFitRate = (float)FitCount / FinalPointsDetails.Count;
                if (CurrentFitRate > FinalFitRate)
                {
                    FinalFitRate = CurrentFitRate;
                    FinalStandardDeviation = CurrentStandardDeviation;

                }
                // Reset for the next try, since the accumulators are declared outside the loop.
                FitCount = 0;
                CurrentStandardDeviation = CurrentFitRate = 0;
                // Every fifth try pauses 0.1 s. FitTimes / 5 is integer division, so with 500
                // tries the shown percentage runs 0 to 99; for example, try 250 shows 50.
                if (FitTimes % 5 == 0)
                {
                    float percentage = FitTimes / 5;
                    UpdateCalculateState("精度计算: " + percentage.ToString() + "%", "Precision Calculate: " + percentage.ToString() + "%");
                    yield return WFS01;
                }
            }
            // Shows 0.0000 if no try had any inlier.
            Text_PrecisionValue.text = FinalStandardDeviation.ToString("F4");
        }
        else
            Debug.Log("No enough points when fit plane");
        // The button is re-enabled two seconds later, on both the fitted path and the
        // too-few-points path.
        UpdateCalculateState("完成计算", "Finish Calculate");
        yield return new WaitForSeconds(2f);
        UpdateCalculateState("可开始计算", "Ready to calculate");
        CalculateButton.DOFade(1f, 0.3f);
        CalculateButton.blocksRaycasts = true;
    }
    /// <summary>
    /// 最简单的fov过滤操作，用roi颜色代表四个roi，绿黄红白
    /// </summary>
    /// <param name="positions">当前帧vector3转换而来的点</param>
    public void PreviewPointsFilter(Vector3[] positions,int[] extra, int maxPoints)
    {
        // Index matches the ROI value: 0 white, 1 green, 2 yellow, 3 red.
        Color[] colors = new Color[4] { Color.white, Color.green, Color.yellow, Color.red };
        for (int i = 0; i < maxPoints; i++)
        {
            PointDetails pd = new PointDetails(positions[i], extra[i * 4 + 3]);
            if (ROIFilterEnabled)
            {
                // Unlike the calculation, the preview keeps every region whose flag is on, not
                // only TargetROI and ROI0.
                if ((pd.ROI == 0 && !ROI0) || (pd.ROI == 1 && !ROI1) || (pd.ROI == 2 && !ROI2) || (pd.ROI == 3 && !ROI3))
                    continue;
            }
            if (FOVFilterSwitch.isOn)
            {
                // Same inclusive range tests as Progress_FOVCheck, applied to every point of the
                // frame.
                if (RS_HorizontalRange.CurrentLowerValue > pd.HV.x || RS_HorizontalRange.CurrentUpperValue < pd.HV.x ||
                    RS_VerticalRange.CurrentLowerValue > pd.HV.y || RS_VerticalRange.CurrentUpperValue < pd.HV.y ||
                    RS_DistanceRange.CurrentLowerValue > pd.Distance || RS_DistanceRange.CurrentUpperValue < pd.Distance)
                {
                    continue;
                }
            }
            PMG.AddPoint(pd.Position, colors[pd.ROI]);
        }
        PMG.ActivePoint_L();
        // Clearing the flag and advancing PreviewIndex marks this capture as done until
        // RepeatPreview or a filter toggle asks for another.
        CapturePreview = false;
        PreviewIndex++;
    }
}
