/*
 * Holds the point-cloud filter settings and keeps three copies of them in step: the UI range
 * sliders and input fields, the Range fields read by the per-point checks, and the
 * _BoxMin/_BoxMax/_FOVMin/_FOVMax vectors on the first points material. Every range edit is also
 * written to SysConfig. Start reads defaults from the sliders, and a second later InitializeUI
 * replaces the spatial ranges with saved config values or with the material's own vectors.
 * Startfilter walks a frame's points and blanks those rejected by channel, ROI or intensity, while
 * box or field-of-view clipping is switched on the material and IsInFilterArea checks single
 * positions. A preview box is scaled to the box ranges, and DrawSector rebuilds a sector mesh from
 * the angle and distance ranges.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Linq;
using System.Collections;
using Michsky.UI.ModernUIPack;
using TMPro;
using Michsky.UI.Shift;

/// <summary>
/// Other scripts reach this component through the static Instance, which the first one to wake
/// claims.
/// </summary>
public class PointCloudFilter : MonoBehaviour
{
    #region 全局参数

    public static PointCloudFilter Instance;
    /// <summary>
    /// Recomputed by FilterOnCheck as EnableExtraFilter OR EnableSpaceFilter.
    /// </summary>
    [HideInInspector] public bool EnableFilter;
    [HideInInspector] public bool EnableExtraFilter;//开启额外信息过滤器
    [HideInInspector] public bool EnableSpaceFilter;//开启空间过滤器
    /// <summary>
    /// True selects the X/Y/Z box and false the horizontal/vertical/distance field of view; it
    /// decides both the material flags and which preview object is shown.
    /// </summary>
    [HideInInspector] public bool UseBoxFilter;//开启盒状体过滤器，否则开启视场过滤器
    public SwitchManager ExtraFilterSwitch;//额外信息过滤开关
    public SwitchManager SpaceFilterSwitch;//空间位置过滤开关
    public GameObject ZoneFilterGameObject;//盒状体过滤器范围显示物体
    public GameObject FOVFilterGameObject;//视场过滤器范围显示物体
    /// <summary>
    /// Each tip fades to 0.9 alpha and blocks raycasts while its filter is off, covering the
    /// controls behind it.
    /// </summary>
    public CanvasGroup ExtraFilterOffTipGameObject;//额外信息过滤器未开启时提示物
    public CanvasGroup SpaceFilterOffTipGameObject;//空间位置过滤器未开启时提示物
    public RangeSlider AxisXRangeSlider;//X坐标过滤区间
    public RangeSlider AxisYRangeSlider;//Y坐标过滤区间
    public RangeSlider AxisZRangeSlider;//Z坐标过滤区间

    public RangeSlider HorizontalRangeSlider;//水平视角过滤区间
    public RangeSlider VerticalRangeSlider;//垂直视角过滤区间
    public RangeSlider DistanceRangeSlider;//距离过滤区间

    public RangeSlider IntensityRangeSlider;//能量强度过滤区间

    public TMP_InputField AxisXRangeMin;//X最小值
    public TMP_InputField AxisXRangeMax;//X最大值
    public TMP_InputField AxisYRangeMin;//Y最小值
    public TMP_InputField AxisYRangeMax;//Y最大值
    public TMP_InputField AxisZRangeMin;//Z最小值
    public TMP_InputField AxisZRangeMax;//Z最大值

    public TMP_InputField HorizontalRangeMin;//水平最小值
    public TMP_InputField HorizontalRangeMax;//水平最大值
    public TMP_InputField VerticalRangeMin;//垂直最小值
    public TMP_InputField VerticalRangeMax;//垂直最大值
    public TMP_InputField DistanceRangeMin;//距离最小值
    public TMP_InputField DistanceRangeMax;//距离最大值

    public TMP_InputField IntensityRangeMin;//强度最小值
    public TMP_InputField IntensityRangeMax;//强度最大值

    public SwitchManager ROI0Switch;//ROI0开关
    public SwitchManager ROI1Switch;//ROI1开关
    public SwitchManager ROI2Switch;//ROI2开关
    public SwitchManager ROI3Switch;//ROI3开关

    /// <summary>
    /// Range is a value type, so these are plain copies: X/Y/Z mirror BoxMin/BoxMax and the angle
    /// and distance ranges mirror FOVMin/FOVMax, and each edit path updates both sides.
    /// </summary>
    [HideInInspector] public Range AxisXRange;//X轴滤波范围
    [HideInInspector] public Range AxisYRange;//Y轴滤波范围
    [HideInInspector] public Range AxisZRange;//Z轴滤波范围
    [HideInInspector] public Range HorizontalRange;//水平视角滤波范围
    [HideInInspector] public Range VerticalRange;//垂直视角滤波范围
    [HideInInspector] public Range DistanceRange;//距离滤波范围

    [HideInInspector] public Range IntensityRange;//能量强度过滤区间

    [HideInInspector] public bool EnableROI0;//开启ROI0
    [HideInInspector] public bool EnableROI1;//开启ROI1
    [HideInInspector] public bool EnableROI2;//开启ROI2
    [HideInInspector] public bool EnableROI3;//开启ROI3

    /// <summary>
    /// Indexed by channel number 0–11. Awake takes the parents of entries 0, 4 and 8 as the three
    /// channel groups.
    /// </summary>
    public SwitchManager[] ChannelSwitch_X = new SwitchManager[12];
    /// <summary>
    /// Indexed directly by the channel value stored in a point's extra data, so that value must
    /// stay below 12.
    /// </summary>
    [HideInInspector] public bool[] EnableChannel_X;//12个通道各自开启情况

    private Vector3[] NewPoints;//过滤后点位置
    private Vector2[] NewUVs;//过滤后点UV

    public GameObject ZoneGameObject;//空间区域显示游戏物体（盒状体过滤器）
    public GameObject FOVGameObject;//空间区域显示游戏物体（视场过滤器）
    /// <summary>
    /// The user's choice to see the preview. The preview only appears when this and
    /// EnableSpaceFilter are both true.
    /// </summary>
    private bool UseAreaGameObject = false;//是否开启空间区域显示游戏物体

    private GameObject Channel0_3;//通道物体组，添加额外通道切换开关
    private GameObject Channel4_7;//通道物体组，添加额外通道切换开关
    private GameObject Channel8_11;//通道物体组，添加额外通道切换开关

    private int MAX_POINTS = 327675 * 2;

    /// <summary>
    /// xyz hold the per-axis box bounds pushed to the material. Vectors parsed from config get w =
    /// 0, while the fallback keeps whatever w the material holds.
    /// </summary>
    private Vector4 BoxMin;//空间滤波盒状体X、Y、Z最小值
    private Vector4 BoxMax;//空间滤波盒状体X、Y、Z最大值
    /// <summary>
    /// x is the horizontal angle, y the vertical angle and z the distance, in the same order SetAll
    /// reads them.
    /// </summary>
    private Vector4 FOVMin;//空间滤波FOV水平、垂直、距离最小值
    private Vector4 FOVMax;//空间滤波FOV水平、垂直、距离最大值

    #endregion

    void Awake()
    {
        // Only the first instance claims the static reference. Later copies still run but are not
        // reachable through Instance.
        if (Instance == null)//赋值
        {
            Instance = this;
        }

        //获取通道物体组
        Channel0_3 = ChannelSwitch_X[0].gameObject.transform.parent.gameObject;
        // Each group object is the parent of its first switch, so the switches for channels 0–3,
        // 4–7 and 8–11 must each sit under one shared parent for SwitchChannelGroup to show them
        // together.
        Channel4_7 = ChannelSwitch_X[4].gameObject.transform.parent.gameObject;
        Channel8_11 = ChannelSwitch_X[8].gameObject.transform.parent.gameObject;
    }

    void Start()
    {
        // With every ROI on, no point is dropped for its ROI until a switch is turned off.
        EnableROI0 = EnableROI1 = EnableROI2 = EnableROI3 = true;//ROI各项默认“开启”

        // All twelve channels start enabled. ChannelSwitch later copies each switch's state into
        // this array.
        EnableChannel_X = new bool[12];
        for (int i = 0; i < EnableChannel_X.Length; ++i) EnableChannel_X[i] = true;//12个通道各自开启情况

        NewPoints = new Vector3[SysConfig.Instance.MAXPOINTS];
        NewUVs = new Vector2[SysConfig.Instance.MAXPOINTS];

        // These slider readings only hold for about a second. InitializeUI then overwrites the six
        // spatial ranges, while IntensityRange keeps this slider value.
        AxisXRange = GetRangeFromRangeSlider(AxisXRangeSlider);
        AxisYRange = GetRangeFromRangeSlider(AxisYRangeSlider);
        AxisZRange = GetRangeFromRangeSlider(AxisZRangeSlider);
        HorizontalRange = GetRangeFromRangeSlider(HorizontalRangeSlider);
        VerticalRange = GetRangeFromRangeSlider(VerticalRangeSlider);
        DistanceRange = GetRangeFromRangeSlider(DistanceRangeSlider);

        IntensityRange = GetRangeFromRangeSlider(IntensityRangeSlider);

        // Both previews start hidden with UseAreaGameObject off, so nothing shows until
        // HideOrShowAreaGameObject(true) is called while the space filter is on.
        ZoneGameObject.SetActive(false);
        FOVGameObject.SetActive(false);
        UseAreaGameObject = false;
        mesh = FOVGameObject.GetComponent<MeshFilter>().mesh;
        // Sets how many angular slices DrawSector builds. Assigning it here overrides any
        // Inspector value.
        pieces = 8;
        UseBoxFilter = false;

        StartCoroutine(InitializeUI());//延迟启用
    }

    /// <summary>
    /// Restores the saved box and field-of-view bounds and pushes them to the material, ranges,
    /// sliders and text fields. Each of the four config strings is used if non-empty; otherwise the
    /// matching vector already on the material is kept. A saved string must hold at least three
    /// '/'-separated numbers in x/y/z order, e.g. "-5/-5/0" gives (-5, -5, 0, 0). With fewer parts
    /// or non-numeric text, float.Parse or the list index throws and the coroutine ends before the
    /// UI is filled.
    /// </summary>
    IEnumerator InitializeUI()
    {
        // Until this wait ends, the filter runs on the slider-derived ranges set in Start.
        yield return new WaitForSeconds(1);
        List<string> ValueArray = new List<string>();
        float x = 0, y = 0, z = 0;
        #region 盒状体过滤器
        if (string.IsNullOrEmpty(SysConfig.Instance.FilterBoxMin) == false)
        {
            string[] Values = SysConfig.Instance.FilterBoxMin.Split('/');
            ValueArray = Values.ToList();

            x = float.Parse(ValueArray[0]);
            y = float.Parse(ValueArray[1]);
            z = float.Parse(ValueArray[2]);

            // w is fixed at 0 for parsed vectors.
            BoxMin = new Vector4(x, y, z, 0);
            ValueArray.Clear();
        }
        else BoxMin = MeshesManager.Instance.pointsMaterial[0].GetVector("_BoxMin");

        if (string.IsNullOrEmpty(SysConfig.Instance.FilterBoxMax) == false)
        {
            string[] Values = SysConfig.Instance.FilterBoxMax.Split('/');
            ValueArray = Values.ToList();

            x = float.Parse(ValueArray[0]);
            y = float.Parse(ValueArray[1]);
            z = float.Parse(ValueArray[2]);

            BoxMax = new Vector4(x, y, z, 0);
            ValueArray.Clear();
        }
        else BoxMax = MeshesManager.Instance.pointsMaterial[0].GetVector("_BoxMax");
        #endregion
        #region FOV过滤器
        if (string.IsNullOrEmpty(SysConfig.Instance.FilterFOVMin) == false)
        {
            string[] Values = SysConfig.Instance.FilterFOVMin.Split('/');
            ValueArray = Values.ToList();

            x = float.Parse(ValueArray[0]);
            y = float.Parse(ValueArray[1]);
            z = float.Parse(ValueArray[2]);

            FOVMin = new Vector4(x, y, z, 0);
            ValueArray.Clear();
        }
        else FOVMin = MeshesManager.Instance.pointsMaterial[0].GetVector("_FOVMin");

        if (string.IsNullOrEmpty(SysConfig.Instance.FilterFOVMax) == false)
        {
            string[] Values = SysConfig.Instance.FilterFOVMax.Split('/');
            ValueArray = Values.ToList();

            x = float.Parse(ValueArray[0]);
            y = float.Parse(ValueArray[1]);
            z = float.Parse(ValueArray[2]);

            FOVMax = new Vector4(x, y, z, 0);
            ValueArray.Clear();
        }
        else FOVMax = MeshesManager.Instance.pointsMaterial[0].GetVector("_FOVMax");
        #endregion

        #region 设置UI参数
        // Values that were just read from the material are also written back, so config-loaded and
        // material-held bounds leave the material in the same state.
        MeshesManager.Instance.pointsMaterial[0].SetVector("_BoxMin", BoxMin);
        MeshesManager.Instance.pointsMaterial[0].SetVector("_BoxMax", BoxMax);
        MeshesManager.Instance.pointsMaterial[0].SetVector("_FOVMin", FOVMin);
        MeshesManager.Instance.pointsMaterial[0].SetVector("_FOVMax", FOVMax);

        // The ranges are rebuilt from the vectors, so IsInFilterArea and the preview use the same
        // bounds the material receives.
        AxisXRange = new Range(BoxMin.x, BoxMax.x);
        AxisYRange = new Range(BoxMin.y, BoxMax.y);
        AxisZRange = new Range(BoxMin.z, BoxMax.z);
        HorizontalRange = new Range(FOVMin.x, FOVMax.x);
        VerticalRange = new Range(FOVMin.y, FOVMax.y);
        DistanceRange = new Range(FOVMin.z, FOVMax.z);

        // The text fields are filled from the vectors directly rather than from the slider labels.
        RangeToRangeSlider(AxisXRangeSlider, AxisXRange);
        RangeToRangeSlider(AxisYRangeSlider, AxisYRange);
        RangeToRangeSlider(AxisZRangeSlider, AxisZRange);
        RangeToRangeSlider(HorizontalRangeSlider, HorizontalRange);
        RangeToRangeSlider(VerticalRangeSlider, VerticalRange);
        RangeToRangeSlider(DistanceRangeSlider, DistanceRange);

        AxisXRangeMin.text = BoxMin.x.ToString();
        AxisXRangeMax.text = BoxMax.x.ToString();
        AxisYRangeMin.text = BoxMin.y.ToString();
        AxisYRangeMax.text = BoxMax.y.ToString();
        AxisZRangeMin.text = BoxMin.z.ToString();
        AxisZRangeMax.text = BoxMax.z.ToString();
        HorizontalRangeMin.text = FOVMin.x.ToString();
        HorizontalRangeMax.text = FOVMax.x.ToString();
        VerticalRangeMin.text = FOVMin.y.ToString();
        VerticalRangeMax.text = FOVMax.y.ToString();
        DistanceRangeMin.text = FOVMin.z.ToString();
        DistanceRangeMax.text = FOVMax.z.ToString();
        #endregion
    }
    /// <summary>
    /// Sets both handles of a RangeSlider from a Range. The max handle is stored mirrored: with
    /// minValue 0 and maxValue 100, an upper bound of 80 puts maxSlider.value at 0 + 100 - 80 = 20.
    /// InputFieldResult uses the same mirrored formula.
    /// </summary>
    void RangeToRangeSlider(RangeSlider rs, Range r)
    {
        rs.minSlider.value = r.min;
        rs.maxSlider.value = rs.maxValue + rs.minValue - r.max;
    }
    void Update()
    {
        // QuickSwitch is polled every frame because Input.GetKeyDown only reports the frame in
        // which the key went down.
        QuickSwitch();
    }

    /// <summary>
    /// 开启额外信息过滤器
    /// </summary>
    public void EnableExtraFilterSwitch(SwitchManager sm)
    {
        // Reads the switch that raised the event. The bool overload below works the other way
        // round and pushes the state into ExtraFilterSwitch.
        EnableExtraFilter = sm.isOn;
        if (EnableExtraFilter)
        {
            // Fading the tip out and letting raycasts through uncovers the filter controls. DOFade
            // animates over 0.3 s, while blocksRaycasts changes at once.
            ExtraFilterOffTipGameObject.DOFade(0.0f, 0.3f);
            ExtraFilterOffTipGameObject.blocksRaycasts = false;
        }
        else
        {
            ExtraFilterOffTipGameObject.DOFade(0.9f, 0.3f);
            ExtraFilterOffTipGameObject.blocksRaycasts = true;
        }
        FilterOnCheck();
    }

    /// <summary>
    /// 开启额外信息过滤器
    /// </summary>
    public void EnableExtraFilterSwitch(bool Enable)
    {
        // Assigning ExtraFilterSwitch.isOn keeps the UI switch in step when code turns the filter
        // off, as Startfilter does when a frame has no extra data.
        EnableExtraFilter = ExtraFilterSwitch.isOn = Enable;
        if (EnableExtraFilter)
        {
            ExtraFilterOffTipGameObject.DOFade(0.0f, 0.3f);
            ExtraFilterOffTipGameObject.blocksRaycasts = false;
        }
        else
        {
            ExtraFilterOffTipGameObject.DOFade(0.9f, 0.3f);
            ExtraFilterOffTipGameObject.blocksRaycasts = true;
        }
        FilterOnCheck();
    }

    /// <summary>
    /// 开启空间位置过滤器
    /// </summary>
    public void EnableSpaceFilterSwitch(SwitchManager sm)
    {
        // Order matters. SwitchSpaceFilter always sets one of the two material flags to 1, so the
        // zeroing at the end must come after it to actually turn off spatial clipping.
        EnableSpaceFilter = sm.isOn;
        if (EnableSpaceFilter)
        {
            SpaceFilterOffTipGameObject.DOFade(0.0f, 0.3f);
            SpaceFilterOffTipGameObject.blocksRaycasts = false;
        }
        else
        {
            SpaceFilterOffTipGameObject.DOFade(0.9f, 0.3f);
            SpaceFilterOffTipGameObject.blocksRaycasts = true;
        }
        FilterOnCheck();
        // Refreshes the preview so it appears or hides along with the filter, depending on
        // UseAreaGameObject.
        AreaGameObjectState(UseAreaGameObject);
        SwitchSpaceFilter(UseBoxFilter);
        if (!EnableSpaceFilter)
        {
            MeshesManager.Instance.pointsMaterial[0].SetFloat("_UseBoxFilter", 0);
            MeshesManager.Instance.pointsMaterial[0].SetFloat("_UseFOVFilter", 0);
        }
    }

    /// <summary>
    /// 开启空间位置过滤器
    /// </summary>
    public void EnableSpaceFilterSwitch(bool Enable)
    {
        // Unlike the extra-filter overload, this one does not update SpaceFilterSwitch, so the UI
        // switch keeps its own state.
        EnableSpaceFilter = Enable;
        if (EnableSpaceFilter)
        {
            SpaceFilterOffTipGameObject.DOFade(0.0f, 0.3f);
            SpaceFilterOffTipGameObject.blocksRaycasts = false;
        }
        else
        {
            SpaceFilterOffTipGameObject.DOFade(0.9f, 0.3f);
            SpaceFilterOffTipGameObject.blocksRaycasts = true;
        }
        FilterOnCheck();
        AreaGameObjectState(UseAreaGameObject);
        SwitchSpaceFilter(UseBoxFilter);
        if (!EnableSpaceFilter)
        {
            MeshesManager.Instance.pointsMaterial[0].SetFloat("_UseBoxFilter", 0);
            MeshesManager.Instance.pointsMaterial[0].SetFloat("_UseFOVFilter", 0);
        }
    }

    /// <summary>
    /// 过滤器开关检查
    /// </summary>
    void FilterOnCheck()
    {
        // Called after either filter flag changes so the combined flag never lags behind the two
        // it is derived from.
        EnableFilter = EnableExtraFilter || EnableSpaceFilter;

        if (EnableFilter) Debug.Log("过滤器启用");
        else Debug.Log("过滤器停用");
    }

    /// <summary>
    /// RangeSlider改变时同步TMP_InputField中的数据
    /// </summary>
    /// <param name="RS"></param>
    public void SliderChangeInputField(RangeSlider RS)
    {
        // Dispatches on the slider's GameObject name, so slider objects must be named exactly as
        // the cases. Any other name skips the range update but still re-pushes and saves the
        // current bounds.
        switch (RS.name)
        {
            case "AxisXRange":
                // The input texts copy the slider labels verbatim, so they show whatever
                // formatting the labels use.
                AxisXRangeMin.text = AxisXRangeSlider.minSliderLabel.text;
                AxisXRangeMax.text = AxisXRangeSlider.maxSliderLabel.text;
                // Only one component of the box vector is patched, so the other axes keep their
                // values.
                AxisXRange = GetRangeFromRangeSlider(AxisXRangeSlider);
                BoxMin.x = AxisXRange.min;
                BoxMax.x = AxisXRange.max;
                Debug.Log("AxisXRange update min: " + AxisXRange.min + " max: " + AxisXRange.max);
                break;
            case "AxisYRange":
                AxisYRangeMin.text = AxisYRangeSlider.minSliderLabel.text;
                AxisYRangeMax.text = AxisYRangeSlider.maxSliderLabel.text;
                AxisYRange = GetRangeFromRangeSlider(AxisYRangeSlider);
                BoxMin.y = AxisYRange.min;
                BoxMax.y = AxisYRange.max;
                Debug.Log("AxisYRange update min: " + AxisYRange.min + " max: " + AxisYRange.max);
                break;
            case "AxisZRange":
                AxisZRangeMin.text = AxisZRangeSlider.minSliderLabel.text;
                AxisZRangeMax.text = AxisZRangeSlider.maxSliderLabel.text;
                AxisZRange = GetRangeFromRangeSlider(AxisZRangeSlider);
                BoxMin.z = AxisZRange.min;
                BoxMax.z = AxisZRange.max;
                Debug.Log("AxisZRange update min: " + AxisZRange.min + " max: " + AxisZRange.max);
                break;
            case "HorizontalRange":
                HorizontalRangeMin.text = HorizontalRangeSlider.minSliderLabel.text;
                HorizontalRangeMax.text = HorizontalRangeSlider.maxSliderLabel.text;
                HorizontalRange = GetRangeFromRangeSlider(HorizontalRangeSlider);
                FOVMin.x = HorizontalRange.min;
                FOVMax.x = HorizontalRange.max;
                Debug.Log("HorizontalRange update min: " + HorizontalRange.min + " max: " + HorizontalRange.max);
                break;
            case "VerticalRange":
                VerticalRangeMin.text = VerticalRangeSlider.minSliderLabel.text;
                VerticalRangeMax.text = VerticalRangeSlider.maxSliderLabel.text;
                VerticalRange = GetRangeFromRangeSlider(VerticalRangeSlider);
                FOVMin.y = VerticalRange.min;
                FOVMax.y = VerticalRange.max;
                Debug.Log("VerticalRange update min: " + VerticalRange.min + " max: " + VerticalRange.max);
                break;
            case "DistanceRange":
                DistanceRangeMin.text = DistanceRangeSlider.minSliderLabel.text;
                DistanceRangeMax.text = DistanceRangeSlider.maxSliderLabel.text;
                DistanceRange = GetRangeFromRangeSlider(DistanceRangeSlider);
                FOVMin.z = DistanceRange.min;
                FOVMax.z = DistanceRange.max;
                Debug.Log("DistanceRange update min: " + DistanceRange.min + " max: " + DistanceRange.max);
                break;
            // Intensity has no material vector. It only feeds Startfilter's check, although the
            // save below still runs.
            case "IntensityRange":
                IntensityRangeMin.text = IntensityRangeSlider.minSliderLabel.text;
                IntensityRangeMax.text = IntensityRangeSlider.maxSliderLabel.text;
                IntensityRange = GetRangeFromRangeSlider(IntensityRangeSlider);
                Debug.Log("IntensityRange update min: " + IntensityRange.min + " max: " + IntensityRange.max);
                break;
        }
        //重新计算空间区域游戏物体参数
        ReCalculateAreaGameObject();

        // All four vectors are pushed after each edit even though only one range changed, which
        // keeps the material matching the fields.
        MeshesManager.Instance.pointsMaterial[0].SetVector("_BoxMin", BoxMin);
        MeshesManager.Instance.pointsMaterial[0].SetVector("_BoxMax", BoxMax);
        MeshesManager.Instance.pointsMaterial[0].SetVector("_FOVMin", FOVMin);
        MeshesManager.Instance.pointsMaterial[0].SetVector("_FOVMax", FOVMax);

        //保存数据到配置文件
        SysConfig.Instance.FilterBoxMin = BoxMin.ToCustomString();
        // Each change event triggers RewriteConfig. InitializeUI later reads these strings by
        // splitting on '/', so ToCustomString's output must be readable that way.
        SysConfig.Instance.FilterBoxMax = BoxMax.ToCustomString();
        SysConfig.Instance.FilterFOVMin = FOVMin.ToCustomString();
        SysConfig.Instance.FilterFOVMax = FOVMax.ToCustomString();
        SysConfig.Instance.RewriteConfig();
    }

    /// <summary>
    /// Validates one typed bound, writes it into r and the matching slider handle, and returns the
    /// accepted value. Range is a struct, hence ref: without it the clamped min or max would change
    /// only a copy. For a min, input below rs.minValue is clamped to it, and input above r.max
    /// becomes r.max - 1. For a max, input above rs.maxValue is clamped, and input below r.min
    /// becomes r.min + 1. Unparsable text is replaced by the current slider value, and a
    /// notification is shown.
    /// </summary>
    float InputFieldResult(TMP_InputField input, RangeSlider rs, ref Range r, bool IsMin)
    {
        float result;
        if (float.TryParse(input.text, out result))
        {
            if (IsMin)
            {
                if (result < rs.minValue)
                {
                    r.min = rs.minValue;
                    rs.minSlider.value = rs.minValue;
                }
                else if (result > r.max)
                {
                    // Keeps min one unit below max rather than equal to it: with max 10, typing 15
                    // gives min 9, and the field is rewritten to show 9.
                    r.min = r.max - 1;
                    rs.minSlider.value = r.max - 1;
                    input.text = r.min.ToString();
                }
                else
                {
                    r.min = result;
                    rs.minSlider.value = result;
                }
                Debug.Log("Change range min to " + r.min);
                result = r.min;
            }
            else
            {
                if (result > rs.maxValue)
                {
                    r.max = rs.maxValue;
                    // On the mirrored max handle, the highest bound maps to minValue, matching
                    // RangeToRangeSlider's maxValue + minValue - maxValue.
                    rs.maxSlider.value = rs.minValue;
                }
                else if (result < r.min)
                {
                    r.max = r.min + 1;
                    // Mirrored position as in RangeToRangeSlider: on a 0..100 slider, a new max of
                    // 31 gives a handle value of 69.
                    rs.maxSlider.value = rs.maxValue + rs.minValue - r.max;
                    input.text = r.max.ToString();
                }
                else
                {
                    r.max = result;
                    rs.maxSlider.value = rs.maxValue + rs.minValue - result;
                }
                Debug.Log("Change range max to " + r.max);
                result = r.max;
            }
        }
        else
        {
            // On bad text the field is reset from the slider. The min side reads minSlider.value
            // directly, while the max side uses CurrentUpperValue rather than the mirrored
            // maxSlider.value.
            if(IsMin)
            {
                input.text = rs.minSlider.value.ToString();
                result = rs.minSlider.value;
            }
            else
            {
                input.text = rs.CurrentUpperValue.ToString();
                result = rs.CurrentUpperValue;
            }
            Global.Instance.Notifications("点云过滤器", "请输入正确格式的数值", "Point cloud filter", "Please enter numbers in the correct format", true);
        }
        return result;
    }

    /// <summary>
    /// InputFfield改变时同步RangeSlider中的数据
    /// </summary>
    /// <param name="IF"></param>
    public void InputFieldChangeSlider(TMP_InputField IF)
    {
        float temp;
        // Finds the range by the parent object's name and the side by the field's own name. Each
        // pair of fields must therefore sit under an object named like its slider, and each field
        // must be called MinLabel or MaxLabel.
        switch (IF.transform.parent.name)
        {
            case "AxisXRange":

                if (IF.name == "MinLabel")
                {
                    // The accepted value, clamped if needed, goes into the box vector, so the
                    // material gets the same bound as AxisXRange.
                    temp = InputFieldResult(AxisXRangeMin, AxisXRangeSlider, ref AxisXRange, true);
                    BoxMin.x = temp;
                }
                if (IF.name == "MaxLabel")
                {
                    temp = InputFieldResult(AxisXRangeMax, AxisXRangeSlider, ref AxisXRange, false);
                    BoxMax.x = temp;
                }

                Debug.Log("AxisXRange update min: " + AxisXRange.min + " max: " + AxisXRange.max);
                break;
            case "AxisYRange":
                if(IF.name =="MinLabel")
                {
                    temp = InputFieldResult(AxisYRangeMin, AxisYRangeSlider, ref AxisYRange, true);
                    BoxMin.y = temp;
                }
                if (IF.name == "MaxLabel")
                {
                    temp = InputFieldResult(AxisYRangeMax, AxisYRangeSlider, ref AxisYRange, false);
                    BoxMax.y = temp;
                }

                Debug.Log("AxisYRange update min: " + AxisYRange.min + " max: " + AxisYRange.max);
                break;
            case "AxisZRange":
                if (IF.name == "MinLabel")
                {
                    temp = InputFieldResult(AxisZRangeMin, AxisZRangeSlider, ref AxisZRange, true);
                    BoxMin.z = temp;
                }
                if (IF.name == "MaxLabel")
                {
                    temp = InputFieldResult(AxisZRangeMax, AxisZRangeSlider, ref AxisZRange, false);
                    BoxMax.z = temp;
                }

                Debug.Log("AxisZRange update min: " + AxisZRange.min + " max: " + AxisZRange.max);
                break;
            case "HorizontalRange":
                if (IF.name == "MinLabel")
                {
                    temp = InputFieldResult(HorizontalRangeMin, HorizontalRangeSlider, ref HorizontalRange, true);
                    FOVMin.x = temp;
                }
                if (IF.name == "MaxLabel")
                {
                    temp = InputFieldResult(HorizontalRangeMax, HorizontalRangeSlider, ref HorizontalRange, false);
                    FOVMax.x = temp;
                }

                Debug.Log("HorizontalRange update min: " + HorizontalRange.min + " max: " + HorizontalRange.max);
                break;
            case "VerticalRange":
                if (IF.name == "MinLabel")
                {
                    temp = InputFieldResult(VerticalRangeMin, VerticalRangeSlider, ref VerticalRange, true);
                    FOVMin.y = temp;
                }
                if (IF.name == "MaxLabel")
                {
                    temp = InputFieldResult(VerticalRangeMax, VerticalRangeSlider, ref VerticalRange, false);
                    FOVMax.y = temp;
                }

                Debug.Log("VerticalRange update min: " + VerticalRange.min + " max: " + VerticalRange.max);
                break;
            case "DistanceRange":
                if (IF.name == "MinLabel")
                {
                    temp = InputFieldResult(DistanceRangeMin, DistanceRangeSlider, ref DistanceRange, true);
                    FOVMin.z = temp;
                }
                if (IF.name == "MaxLabel")
                {
                    temp = InputFieldResult(DistanceRangeMax, DistanceRangeSlider, ref DistanceRange, false);
                    FOVMax.z = temp;
                }

                Debug.Log("DistanceRange update min: " + DistanceRange.min + " max: " + DistanceRange.max);
                break;
            case "IntensityRange":
                if (IF.name == "MinLabel")
                {
                    // Intensity results land only in IntensityRange, through ref. No material
                    // vector holds them.
                    InputFieldResult(IntensityRangeMin, IntensityRangeSlider, ref IntensityRange, true);
                }
                if (IF.name == "MaxLabel")
                {
                    InputFieldResult(IntensityRangeMax, IntensityRangeSlider, ref IntensityRange, false);
                }

                Debug.Log("IntensityRange update min: " + IntensityRange.min + " max: " + IntensityRange.max);
                break;
        }

        //重新计算空间区域游戏物体参数
        ReCalculateAreaGameObject();

        // Same push-and-save sequence as SliderChangeInputField, so typed and dragged edits end in
        // the same state.
        MeshesManager.Instance.pointsMaterial[0].SetVector("_BoxMin", BoxMin);
        MeshesManager.Instance.pointsMaterial[0].SetVector("_BoxMax", BoxMax);
        MeshesManager.Instance.pointsMaterial[0].SetVector("_FOVMin", FOVMin);
        MeshesManager.Instance.pointsMaterial[0].SetVector("_FOVMax", FOVMax);

        //保存数据到配置文件
        SysConfig.Instance.FilterBoxMin = BoxMin.ToCustomString();
        SysConfig.Instance.FilterBoxMax = BoxMax.ToCustomString();
        SysConfig.Instance.FilterFOVMin = FOVMin.ToCustomString();
        SysConfig.Instance.FilterFOVMax = FOVMax.ToCustomString();
        SysConfig.Instance.RewriteConfig();
    }

    /// <summary>
    /// 切换空间过滤器类型【盒状体过滤器、视场过滤器】
    /// </summary>
    /// <param name="IsZoneFilter"></param>
    public void SwitchSpaceFilter(bool IsZoneFilter)
    {
        // Exactly one of the two material flags is set to 1, and the matching range panel is
        // shown. EnableSpaceFilterSwitch zeroes both flags afterwards when the filter is off. The
        // preview is refreshed at the end so it follows the new type.
        UseBoxFilter = IsZoneFilter;
        MeshesManager.Instance.pointsMaterial[0].SetFloat("_UseBoxFilter", UseBoxFilter?1:0);
        MeshesManager.Instance.pointsMaterial[0].SetFloat("_UseFOVFilter", UseBoxFilter?0:1);
        ZoneFilterGameObject.SetActive(UseBoxFilter);
        FOVFilterGameObject.SetActive(!UseBoxFilter);
        Debug.Log(UseBoxFilter? "ZoneFilter active!" : "FOVFilter active!");

        AreaGameObjectState(UseAreaGameObject);
    }

    /// <summary>
    /// 切换通道组
    /// </summary>
    public void SwitchChannelGroup()
    {
        // Cycles the three channel panels forward: if 0–3 is visible it shows 4–7, if 4–7 is
        // visible it shows 8–11, otherwise it shows 0–3. If no panel is active, the last case
        // applies and 0–3 reappears.
        int Group = Channel0_3.activeSelf? 0: Channel4_7.activeSelf?1:2;
        Channel0_3.SetActive(Group==2);
        Channel4_7.SetActive(Group==0);
        Channel8_11.SetActive(Group==1);
    }

    /// <summary>
    /// 通道开关
    /// </summary>
    /// <param name="channel"></param>
    public void ChannelSwitch(int channel)
    {
        // channel must be 0–11 because it indexes both arrays. The switch's state is read rather
        // than toggled, so the flag cannot drift from the UI.
        EnableChannel_X[channel] = ChannelSwitch_X[channel].isOn;
        Debug.Log("Channel" + channel + (EnableChannel_X[channel] ? " active!" : " deactive!"));
    }
    /// <summary>
    /// ROI开关
    /// </summary>
    public void ROISwitch(int ROI)
    {
        // Values other than 0–3 fall to default and change nothing.
        switch (ROI)
        {
            case 0:
                EnableROI0 = ROI0Switch.isOn;
                Debug.Log("ROI0 " + (EnableROI0? "active!":"deactive!"));
                break;
            case 1:
                EnableROI1 = ROI1Switch.isOn;
                Debug.Log("ROI1 " + (EnableROI1 ? "active!" : "deactive!"));
                break;
            case 2:
                EnableROI2 = ROI2Switch.isOn;
                Debug.Log("ROI2 " + (EnableROI2 ? "active!" : "deactive!"));
                break;
            case 3:
                EnableROI3 = ROI3Switch.isOn;
                Debug.Log("ROI3 " + (EnableROI3 ? "active!" : "deactive!"));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 提取RangeSlider的区间
    /// </summary>
    /// <param name="RS"></param>
    /// <returns></returns>
    private Range GetRangeFromRangeSlider(RangeSlider RS)
    {
        // Because Range is a struct, its fields can be filled without new. The result is a
        // snapshot, detached from the slider.
        Range TempRange;
        TempRange.min = RS.CurrentLowerValue;
        TempRange.max = RS.CurrentUpperValue;
        return TempRange;
    }

    /// <summary>
    /// 每帧开始时从第一个点迭代点云信息并筛选
    /// </summary>
    /// <param name="Instance">点云实例，包含MeshData</param>
    /// <param name="PointCount">当前帧的有效点云个数</param>
    /// <returns></returns>
    public int Startfilter(PointsMeshInstance Instance, int PointCount)
    {
        // Runs the extra-information checks over the first PointCount points and returns how many
        // passed. Rejected points are neither removed nor compacted: ClearMeshData blanks them in
        // place, so indices still line up with extra and Finalintensities. With EnableExtraFilter
        // off, every point passes and the result equals PointCount. Each point owns four extra
        // entries: entry 0 is its channel and entry 3 its ROI id.
        int NewIndex = 0;
        for (int i = 0; i < PointCount; ++i)
        {
            //额外信息过滤
            if (EnableExtraFilter)
            {
                // When a frame carries no extra data, the filter turns itself off and notifies
                // once. After EnableExtraFilterSwitch(false), EnableExtraFilter is false for the
                // rest of the loop, and the triggering point is still counted.
                if (Instance.extra != null)
                {
                    //通道过滤
                    if ((!EnableChannel_X[Instance.extra[i * 4]]))
                    {
                        // continue skips NewIndex++, so a cleared point is not counted.
                        ClearMeshData(Instance, i);//清除当前点云数据
                        continue;
                    }
                    //ROI_0过滤
                    if ((!EnableROI0) && Instance.extra[i * 4 + 3] == 0)
                    {
                        ClearMeshData(Instance, i);//清除当前点云数据
                        continue;
                    }
                    //ROI_1过滤
                    if ((!EnableROI1) && Instance.extra[i * 4 + 3] == 1)
                    {
                        ClearMeshData(Instance, i);//清除当前点云数据
                        continue;
                    }
                    //ROI_2过滤
                    if ((!EnableROI2) && Instance.extra[i * 4 + 3] == 2)
                    {
                        ClearMeshData(Instance, i);//清除当前点云数据
                        continue;
                    }
                    //ROI_3过滤
                    if ((!EnableROI3) && Instance.extra[i * 4 + 3] == 3)
                    {
                        ClearMeshData(Instance, i);//清除当前点云数据
                        continue;
                    }
                    //强度过滤
                    if (IntensityRange.min > Instance.Finalintensities[i] || IntensityRange.max < Instance.Finalintensities[i])
                    {
                        // Both bounds are inclusive: a point exactly at IntensityRange.min or max
                        // is kept.
                        ClearMeshData(Instance, i);//清除当前点云数据
                        continue;
                    }
                }
                else
                {
                    EnableExtraFilterSwitch(false);
                    // Only Chinese and English produce a message. Any other language falls through
                    // without one, though the filter is still switched off.
                    switch (MultiLanguage.Instance.CurrentLanguage)
                    {
                        case MultiLanguage.PresetLanguage.Chinese:
                            Global.Instance.Notifications("点云过滤器", "无额外信息", true);
                            break;
                        case MultiLanguage.PresetLanguage.English:
                            Global.Instance.Notifications("Point cloud filter", "No extra information", true);
                            break;
                        default:
                            break;
                    }
                }
            }

            // Reached only by points that no check rejected.
            NewIndex++;
        }
        return NewIndex;
    }

    /// <summary>
    /// Blanks a point in place: position at the origin, zero uv, uv2 of (1, 1) and black colour.
    /// The arrays keep their length, so the point still occupies its slot.
    /// </summary>
    private void ClearMeshData(PointsMeshInstance Instance, int Index)
    {
        Instance.points[Index] = Vector3.zero;
        Instance.uvs[Index] = Vector2.zero;
        Instance.uv2s[Index] = Vector2.one;
        Instance.colors[Index] = Color.black;
    }

    /// <summary>
    /// 供UI面板使用
    /// </summary>
    [HideInInspector]
    public void HideOrShowAreaGameObject()
    {
    }
    /// <summary>
    /// 供UI面板使用，代表开启或关闭空间区域显示游戏物体
    /// </summary>
    /// <param name="IsOn"></param>
    public void HideOrShowAreaGameObject(bool IsOn)
    {
        // The stored choice survives filter toggles. AreaGameObjectState re-applies it whenever
        // the space filter or its type changes.
        UseAreaGameObject = IsOn;
        AreaGameObjectState(UseAreaGameObject);
    }

    /// <summary>
    /// 根据开启关闭空间区域显示游戏物体 显示对应过滤器范围物体
    /// </summary>
    /// <param name="enable"></param>
    private void AreaGameObjectState(bool enable)
    {
        // The preview needs both the user's choice and the space filter. The matching shape is
        // recomputed when it is shown.
        if (enable && EnableSpaceFilter)
        {
            if (UseBoxFilter) { ZoneGameObject.SetActive(true); FOVGameObject.SetActive(false); }
            else { ZoneGameObject.SetActive(false); FOVGameObject.SetActive(true); }
            ReCalculateAreaGameObject();
        }
        else
        {
            ZoneGameObject.SetActive(false);
            FOVGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 重新计算空间区域显示物体
    /// </summary>
    private void ReCalculateAreaGameObject()
    {
        // Box mode sets the preview's scale to the range widths and its world position to their
        // midpoints: X from -2 to 4 gives scale 6 and position 1. The FOV branch rebuilds the
        // sector mesh through SetAll, even while the preview is hidden.
        if (UseBoxFilter)
        {
            Vector3 size = new Vector3(AxisXRange.max - AxisXRange.min, AxisYRange.max - AxisYRange.min, AxisZRange.max - AxisZRange.min);
            Vector3 pos = new Vector3(AxisXRange.max + AxisXRange.min, AxisYRange.max + AxisYRange.min, AxisZRange.max + AxisZRange.min);
            pos /= 2;
            ZoneGameObject.transform.localScale = size;//通过局部缩放赋值尺寸值
            ZoneGameObject.transform.position = pos;
        }
        else
        {
            SetAll();
        }
    }

    /// <summary>
    /// Rebuilds the field-of-view preview mesh as a slab between innerRadius and outterRadius,
    /// bounded by two horizontal and two vertical angles in degrees. The object is yawed to the
    /// middle of RealLeftArc..RealRightArc, so the vertices are built symmetric about its local z
    /// axis, from -HalfArc to +HalfArc.
    /// </summary>
    public void DrawSector()
    {
        // Example: left -30 and right 90 give HalfArc 60, so the mesh spans -60..60 and the yaw
        // below becomes -30 + 60 = 30.
        HalfArc = (RealRightArc - RealLeftArc) / 2;
        LeftArc = -HalfArc;
        RightArc = HalfArc;

        // The x and z Euler angles are kept; only the yaw changes.
        v3 = FOVGameObject.transform.localEulerAngles;
        FOVGameObject.transform.localEulerAngles = new Vector3(v3.x, RealLeftArc + HalfArc, v3.z);

        // Vertices come in pieces + 1 columns of four: index 0 outer top, 1 outer bottom, 2 inner
        // bottom, 3 inner top. Triangles are 8 per gap between columns plus 4 for the end caps,
        // three indices each. With pieces 8 that is 36 vertices and 204 indices.
        Vector3[] points = new Vector3[(pieces + 1) * 4];
        int[] triangles = new int[(pieces * 8 + 4) * 3];
        float angle = 0;

        for (int i = 0; i <= pieces; i++)
        {
            if (i == pieces)
            {
                // The last column sits exactly on RightArc, since i * RightArc / pieces with i ==
                // pieces equals RightArc.
                angle = i * RightArc / pieces * Mathf.PI / 180;
                points[i * 4].x = outterRadius * Mathf.Sin(angle);
                // Top vertices share the height r·sin(TopArc), and z is then sqrt(r² - x² - y²),
                // so the vertex stays at distance r from the object's origin. This needs x² + y² ≤
                // r²; otherwise Mathf.Pow of a negative base returns NaN.
                points[i * 4].y = outterRadius * Mathf.Sin(TopArc * Mathf.PI / 180);
                points[i * 4].z = Mathf.Pow((Mathf.Pow(outterRadius, 2) - Mathf.Pow(points[i * 4].x, 2) -
                                                            Mathf.Pow(points[i * 4].y, 2)), 0.5f);
                points[i * 4 + 3].x = innerRadius * Mathf.Sin(angle);
                points[i * 4 + 3].y = innerRadius * Mathf.Sin(TopArc * Mathf.PI / 180);
                points[i * 4 + 3].z = Mathf.Pow((Mathf.Pow(innerRadius, 2) - Mathf.Pow(points[i * 4 + 3].x, 2) -
                                                            Mathf.Pow(points[i * 4 + 3].y, 2)), 0.5f);




                points[i * 4 + 1].x = outterRadius * Mathf.Sin(angle);
                // -r·sin(-BottomArc) equals r·sin(BottomArc), so a negative BottomArc puts the
                // bottom edge below the horizon.
                points[i * 4 + 1].y = -outterRadius * Mathf.Sin(-BottomArc * Mathf.PI / 180);
                points[i * 4 + 1].z = Mathf.Pow((Mathf.Pow(outterRadius, 2) - Mathf.Pow(points[i * 4 + 1].x, 2) -
                Mathf.Pow(points[i * 4 + 1].y, 2)), 0.5f);
                points[i * 4 + 2].x = innerRadius * Mathf.Sin(angle);
                points[i * 4 + 2].y = -innerRadius * Mathf.Sin(-BottomArc * Mathf.PI / 180);
                points[i * 4 + 2].z = Mathf.Pow((Mathf.Pow(innerRadius, 2) - Mathf.Pow(points[i * 4 + 2].x, 2) -
                Mathf.Pow(points[i * 4 + 2].y, 2)), 0.5f);
            }
            else if (i == 0)
            {
                // pieces * LeftArc / pieces reduces to LeftArc, so the first column lies on the
                // left edge.
                angle = pieces * LeftArc / pieces * Mathf.PI / 180;
                points[i * 4].x = outterRadius * Mathf.Sin(angle);
                points[i * 4].y = outterRadius * Mathf.Sin(TopArc * Mathf.PI / 180);
                points[i * 4].z = Mathf.Pow((Mathf.Pow(outterRadius, 2) - Mathf.Pow(points[i * 4].x, 2) -
                                                            Mathf.Pow(points[i * 4].y, 2)), 0.5f);
                points[i * 4 + 3].x = innerRadius * Mathf.Sin(angle);
                points[i * 4 + 3].y = innerRadius * Mathf.Sin(TopArc * Mathf.PI / 180);
                points[i * 4 + 3].z = Mathf.Pow((Mathf.Pow(innerRadius, 2) - Mathf.Pow(points[i * 4 + 3].x, 2) -
                                                            Mathf.Pow(points[i * 4 + 3].y, 2)), 0.5f);




                points[i * 4 + 1].x = outterRadius * Mathf.Sin(angle);
                points[i * 4 + 1].y = -outterRadius * Mathf.Sin(-BottomArc * Mathf.PI / 180);
                points[i * 4 + 1].z = Mathf.Pow((Mathf.Pow(outterRadius, 2) - Mathf.Pow(points[i * 4 + 1].x, 2) -
                Mathf.Pow(points[i * 4 + 1].y, 2)), 0.5f);
                points[i * 4 + 2].x = innerRadius * Mathf.Sin(angle);
                points[i * 4 + 2].y = -innerRadius * Mathf.Sin(-BottomArc * Mathf.PI / 180);
                points[i * 4 + 2].z = Mathf.Pow((Mathf.Pow(innerRadius, 2) - Mathf.Pow(points[i * 4 + 2].x, 2) -
                Mathf.Pow(points[i * 4 + 2].y, 2)), 0.5f);
            }
            else if (i != 0 && i != pieces)
            {
                // Since LeftArc is -HalfArc and RightArc is HalfArc, the product is negative
                // whenever HalfArc is non-zero. For a positive HalfArc both branches give the same
                // angle, e.g. HalfArc 60, pieces 8, i 2: (60 + 60) * 2 / 8 - 60 = -30 degrees.
                if (LeftArc * RightArc < 0)    //表示跨0度
                {
                    angle = ((Mathf.Abs(RightArc) + Mathf.Abs(LeftArc)) * i / pieces + LeftArc) * Mathf.PI / 180;
                }
                else
                {
                    angle = ((RightArc - LeftArc) * i / pieces + LeftArc) * Mathf.PI / 180;
                }
                points[i * 4].x = outterRadius * Mathf.Sin(angle);
                points[i * 4].y = outterRadius * Mathf.Sin(TopArc * Mathf.PI / 180);
                points[i * 4].z = Mathf.Pow((Mathf.Pow(outterRadius, 2) - Mathf.Pow(points[i * 4].x, 2) -
                                                            Mathf.Pow(points[i * 4].y, 2)), 0.5f);
                points[i * 4 + 3].x = innerRadius * Mathf.Sin(angle);
                points[i * 4 + 3].y = innerRadius * Mathf.Sin(TopArc * Mathf.PI / 180);
                points[i * 4 + 3].z = Mathf.Pow((Mathf.Pow(innerRadius, 2) - Mathf.Pow(points[i * 4 + 3].x, 2) -
                                                            Mathf.Pow(points[i * 4 + 3].y, 2)), 0.5f);




                points[i * 4 + 1].x = outterRadius * Mathf.Sin(angle);
                points[i * 4 + 1].y = -outterRadius * Mathf.Sin(-BottomArc * Mathf.PI / 180);
                points[i * 4 + 1].z = Mathf.Pow((Mathf.Pow(outterRadius, 2) - Mathf.Pow(points[i * 4 + 1].x, 2) -
                Mathf.Pow(points[i * 4 + 1].y, 2)), 0.5f);
                points[i * 4 + 2].x = innerRadius * Mathf.Sin(angle);
                points[i * 4 + 2].y = -innerRadius * Mathf.Sin(-BottomArc * Mathf.PI / 180);
                points[i * 4 + 2].z = Mathf.Pow((Mathf.Pow(innerRadius, 2) - Mathf.Pow(points[i * 4 + 2].x, 2) -
                Mathf.Pow(points[i * 4 + 2].y, 2)), 0.5f);
            }
        }
        // Each gap between columns i and i + 1 gets four quads of two triangles: outer face (0,1),
        // bottom (1,2), inner face (2,3) and top (3,0).
        for (int i = 0; i < pieces; ++i)
        {
            triangles[i * 24] = i * 4;
            triangles[i * 24 + 1] = (i + 1) * 4;
            triangles[i * 24 + 2] = (i + 1) * 4 + 1;
            triangles[i * 24 + 3] = i * 4;
            triangles[i * 24 + 4] = (i + 1) * 4 + 1;
            triangles[i * 24 + 5] = i * 4 + 1;

            triangles[i * 24 + 6] = i * 4 + 1;
            triangles[i * 24 + 7] = (i + 1) * 4 + 1;
            triangles[i * 24 + 8] = (i + 1) * 4 + 2;
            triangles[i * 24 + 9] = i * 4 + 1;
            triangles[i * 24 + 10] = (i + 1) * 4 + 2;
            triangles[i * 24 + 11] = i * 4 + 2;

            triangles[i * 24 + 12] = i * 4 + 2;
            triangles[i * 24 + 13] = (i + 1) * 4 + 2;
            triangles[i * 24 + 14] = (i + 1) * 4 + 3;
            triangles[i * 24 + 15] = i * 4 + 2;
            triangles[i * 24 + 16] = (i + 1) * 4 + 3;
            triangles[i * 24 + 17] = i * 4 + 3;

            triangles[i * 24 + 18] = i * 4 + 3;
            triangles[i * 24 + 19] = (i + 1) * 4 + 3;
            triangles[i * 24 + 20] = (i + 1) * 4;
            triangles[i * 24 + 21] = i * 4 + 3;
            triangles[i * 24 + 22] = (i + 1) * 4;
            triangles[i * 24 + 23] = i * 4;

        }
        // End caps: the first column closes with vertices 0–3 and the last with 4·pieces to
        // 4·pieces + 3. The last cap is wound in the opposite order, so the two caps face opposite
        // directions.
        triangles[pieces * 24] = 0;
        triangles[pieces * 24 + 1] = 1;
        triangles[pieces * 24 + 2] = 3;
        triangles[pieces * 24 + 3] = 1;
        triangles[pieces * 24 + 4] = 2;
        triangles[pieces * 24 + 5] = 3;

        triangles[pieces * 24 + 6] = 4 * pieces;
        triangles[pieces * 24 + 7] = 4 * pieces + 2;
        triangles[pieces * 24 + 8] = 4 * pieces + 1;
        triangles[pieces * 24 + 9] = 4 * pieces;
        triangles[pieces * 24 + 10] = 4 * pieces + 3;
        triangles[pieces * 24 + 11] = 4 * pieces + 2;
        // Vertices are assigned before triangles. Otherwise, when pieces has grown, the new
        // indices could point past the old vertex array.
        FOVGameObject.GetComponent<MeshFilter>().mesh.vertices = points;
        FOVGameObject.GetComponent<MeshFilter>().mesh.triangles = triangles;
        Debug.Log("Finish DrawSector");
    }




    /// <summary>
    /// Copies the field-of-view ranges into the sector parameters: horizontal min/max become the
    /// left/right edges, vertical max/min the top/bottom, and distance max/min the outer/inner
    /// radius. It then redraws.
    /// </summary>
    void SetAll()
    {
        RealRightArc = HorizontalRange.max;
        RealLeftArc = HorizontalRange.min;

        TopArc = VerticalRange.max;
        BottomArc = VerticalRange.min;

        outterRadius = DistanceRange.max;
        innerRadius = DistanceRange.min;
        DrawSector();
    }





    /// <summary>
    /// Each setter changes one sector parameter and redraws at once. The next SetAll overwrites
    /// them from the ranges.
    /// </summary>
    public void SetLeftArc(float num)
    {
        RealLeftArc = num;
        DrawSector();
    }
    public void SetRightArc(float num)
    {
        RealRightArc = num;
        DrawSector();
    }

    public void SetTopArc(float num)
    {
        TopArc = num;
        DrawSector();
    }
    public void SetBottom(float num)
    {
        BottomArc = num;
        DrawSector();
    }
    public void OutLineDis(float num)
    {
        outterRadius = num;
        DrawSector();
    }
    public void innLineDis(float num)
    {
        innerRadius = num;
        DrawSector();
    }
    Mesh mesh;
    public int pieces;
    /// <summary>
    /// The Real edges are the user's angles in degrees. LeftArc and RightArc are the same span
    /// re-centred on zero by DrawSector.
    /// </summary>
    public float RealLeftArc;
    public float RealRightArc;
    float HalfArc;
    public float LeftArc;
    public float RightArc;
    /// <summary>
    /// TopArc and BottomArc are vertical angles in degrees. The radii come from DistanceRange, the
    /// same bounds IsInFilterArea compares with Position.magnitude.
    /// </summary>
    public float TopArc;
    public float BottomArc;
    public float outterRadius;
    public float innerRadius;
    Vector3 v3;





    /// <summary>
    /// 快速开关空间过滤器
    /// </summary>
    private void QuickSwitch()
    {
        // GetKey for a held Ctrl plus GetKeyDown for F fires once per press. The switch's own
        // wiring handles what follows AnimateSwitch.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.F))
        {
            SpaceFilterSwitch.AnimateSwitch();
        }
    }

    /// <summary>
    /// Returns true when the space filter is off or the position lies inside the active region,
    /// with inclusive bounds. Box mode tests x, y and z against the axis ranges. FOV mode tests the
    /// horizontal and vertical parts from ToHV, then the length of Position.
    /// </summary>
    public bool IsInFilterArea(Vector3 Position)
    {
        if(EnableSpaceFilter)
        {
            if(UseBoxFilter)
            {
                if (AxisXRange.min > Position.x || AxisXRange.max < Position.x) return false;
                if (AxisYRange.min > Position.y || AxisYRange.max < Position.y) return false;
                if (AxisZRange.min > Position.z || AxisZRange.max < Position.z) return false;
            }
            else
            {
                // The vertical part is negated before its test, so VerticalRange is matched
                // against -HV.y, not HV.y.
                Vector2 HV = Position.ToHV();//水平垂直角度合并表示
                if (HorizontalRange.min > HV.x || HorizontalRange.max < HV.x) return false;//水平角度过滤
                if (VerticalRange.min > -HV.y || VerticalRange.max < -HV.y) return false;//互为反数
                float Distance = Position.magnitude;//距离大小
                if (DistanceRange.min > Distance || DistanceRange.max < Distance) return false;//距离过滤
            }
        }
        return true;
    }
}
