/*
 * Collects per-window traffic, packet, frequency and point counters that other code adds to
 * through the public fields, and plots them on three real-time charts plus a separate AI
 * statistics chart. Update adds up frame time and, once a second has passed, turns the active
 * mode's counters into per-window values, resets them and appends one point per chart keyed by
 * Count. A lighter calculation runs on every tick even when the page is closed.
 * DataMonitorTypeSwitch picks the counter group and clears the charts so keys restart at zero,
 * while the AI chart has its own key and is cleared whenever the AI type changes.
 */
using UnityEngine;
using ChartAndGraph;
using TMPro;
using Michsky.UI.Shift;
using DG.Tweening;

public class DataMonitor : MonoBehaviour
{
    /// <summary>
    /// Awake sets this only when it is still empty, so a second instance never replaces the first,
    /// and OnDestroy clears it only if this object is the one registered.
    /// </summary>
    public static DataMonitor Instance { get; private set; }

    [Header("Data Monitor")]
    public InfoBox Infobox;
    [HideInInspector] public bool IsDataMonitorPage;
    public GraphChart DataMonitorChartA, DataMonitorChartB, DataMonitorChartC, AIChart;
    public CanvasGroup CanvasGroup_Overall, CanvasGroup_Flow, CanvasGroup_Count, CanvasGroup_Frequency;
    public GameObject GameObject_ColorTipsA, GameObject_ColorTipsB, GameObject_ColorTipsC, GameObject_ColorTipsD;
    public TextMeshProUGUI ValueTips;
    /// <summary>
    /// CurrentChartMode picks the counter group: 0 overall, 1 flow, 2 count, 3 frequency.
    /// ChartModeRecord keeps the last applied mode so choosing the same mode again does not clear
    /// the charts; both start at 0, so an early switch to 0 does nothing.
    /// </summary>
    private int CurrentChartMode;
    private int ChartModeRecord;

    /// <summary>
    /// Accumulators that other code adds to during the current window; the calculation copies each
    /// into its matching Speed field and zeroes it.
    /// </summary>
    [HideInInspector] public int Overall_FrameReceived;
    [HideInInspector] public int Overall_FrameProcessed;
    [HideInInspector] public int Overall_PointsCount;
    [HideInInspector] public int Overall_FrameReceivedOrigin;
    private float Overall_FrameReceivedSpeed;
    private float Overall_FrameProcessedSpeed;
    private float Overall_FrameReceivedOriginSpeed;
    [HideInInspector] public float Overall_PointSpeed;

    [HideInInspector] public int Static_FrameProcessedFlow;
    [HideInInspector] public int Dynamic_FrameProcessedFlow;
    [HideInInspector] public int AI_FrameProcessedFlow; // AI.jpg流量
    private float Static_FrameProcessedFlowSpeed;
    private float Dynamic_FrameProcessedFlowSpeed;
    private float AI_FrameProcessedFlowSpeed;

    [HideInInspector] public int Static_FrameProcessedCount;
    [HideInInspector] public int Dynamic_FrameProcessedCount;
    [HideInInspector] public int AI_FrameProcessedCount; // AI.jpg包数量
    private float Static_FrameProcessedCountSpeed;
    private float Dynamic_FrameProcessedCountSpeed;
    private float AI_FrameProcessedCountSpeed;

    /// <summary>
    /// Event tallies for the current window, copied unscaled into the matching Frequency fields.
    /// </summary>
    [HideInInspector] public int Frequency_StaticData;
    [HideInInspector] public int Frequency_DynamicData;
    [HideInInspector] public int Frequency_AIData; // AI帧数
    [HideInInspector] public int Frequency_GeneralData;
    private int Frequency_StaticDataFrequency;
    private int Frequency_DynamicDataFrequency;
    private int Frequency_AIDataFrequency;
    [HideInInspector] public int Frequency_GeneralDataFrequency;

    /// <summary>
    /// Seconds gathered toward the next one-second tick.
    /// </summary>
    private float DataMonitorTimer;

    [Header("AI Data Statistics")]
    public FriendsPanelManager AIDataStatistics;
    [HideInInspector] public GameObject AIDataContent;
    public GameObject NoAIDataTip;
    public HorizontalSelector AITypeSelector;
    [HideInInspector] public int AIStatisticsCount;
    [HideInInspector] public int CurrentAIType;
    bool Expanded; // AI数据面板放大状态
    int Count; // 图表统计数量，用于key值
    int AICount; // AI图表的key值

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this; // 如果实例未设置，设置为当前对象
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null; // 清除实例引用
        }
    }


    void Start()
    {
        // The content object that ExpendPanel resizes is the first child of AIDataStatistics, so
        // that object needs at least one child.
        AIDataContent = AIDataStatistics.transform.GetChild(0).gameObject;
    }

    void Update()
    {
        // Refreshed every frame, so the flag follows the panel state even between ticks.
        IsDataMonitorPage = PanelState.Instance.IsPanelOpened(PanelState.FunctionPanels.Analysis) && PanelState.Instance.IsPanelOpened(PanelState.AnalysisEnum.DataMonitor);
        // The frame that resets the timer adds no deltaTime, so a window runs a little over a
        // second: with steady 0.3 s frames the timer reaches 1.2 after four frames and the fifth
        // frame computes, spanning 1.5 s.
        if (DataMonitorTimer < 1) { DataMonitorTimer += Time.deltaTime; return; }
        else { DataMonitorTimer = 0; }
        if (IsDataMonitorPage)
        {
            DataMonitorDataCalculate();
            DataMonitorChartUpdate();
        }
        // Runs after the page calculation on each tick, whether or not the page is open.
        DataMonitorDataCalculate_Lite();
    }

    /// <summary>
    /// Type is expected to be 0 to 3. The matching group fades to full opacity and the others to
    /// 0.3 over 0.3 s, and only its colour legend stays active. Clearing first stops the new mode's
    /// first point from holding totals built up while another mode was shown.
    /// </summary>
    public void DataMonitorTypeSwitch(int Type)
    {
        if (ChartModeRecord != Type)
        {
            DataMonitorChartClear();
            ChartModeRecord = CurrentChartMode = Type;
            CanvasGroup_Overall.DOFade(Type == 0 ? 1 : 0.3f, 0.3f);
            CanvasGroup_Flow.DOFade(Type == 1 ? 1 : 0.3f, 0.3f);
            CanvasGroup_Count.DOFade(Type == 2 ? 1 : 0.3f, 0.3f);
            CanvasGroup_Frequency.DOFade(Type == 3 ? 1 : 0.3f, 0.3f);
            GameObject_ColorTipsA.SetActive(Type == 0); GameObject_ColorTipsB.SetActive(Type == 1);
            GameObject_ColorTipsC.SetActive(Type == 2); GameObject_ColorTipsD.SetActive(Type == 3);
        }
    }

    /// <summary>
    /// Each chart is fed one category, Data1, Data2 or Data3, the same names DataMonitorChartClear
    /// empties. In modes 1 to 3 chart A plots the dynamic value and chart B the static one.
    /// </summary>
    void DataMonitorChartUpdate()
    {
        switch (CurrentChartMode)
        {
            case 0:
                DataMonitorChartA.DataSource.AddPointToCategoryRealtime("Data1", Count, Overall_FrameReceivedSpeed, 0);
                DataMonitorChartB.DataSource.AddPointToCategoryRealtime("Data2", Count, Overall_FrameProcessedSpeed, 0);
                DataMonitorChartC.DataSource.AddPointToCategoryRealtime("Data3", Count, Overall_PointSpeed);
                break;
            case 1:
                DataMonitorChartA.DataSource.AddPointToCategoryRealtime("Data1", Count, Dynamic_FrameProcessedFlowSpeed);
                DataMonitorChartB.DataSource.AddPointToCategoryRealtime("Data2", Count, Static_FrameProcessedFlowSpeed);
                DataMonitorChartC.DataSource.AddPointToCategoryRealtime("Data3", Count, AI_FrameProcessedFlowSpeed);
                break;
            case 2:
                DataMonitorChartA.DataSource.AddPointToCategoryRealtime("Data1", Count, Dynamic_FrameProcessedCountSpeed);
                DataMonitorChartB.DataSource.AddPointToCategoryRealtime("Data2", Count, Static_FrameProcessedCountSpeed);
                DataMonitorChartC.DataSource.AddPointToCategoryRealtime("Data3", Count, AI_FrameProcessedCountSpeed);
                break;
            case 3:
                DataMonitorChartA.DataSource.AddPointToCategoryRealtime("Data1", Count, Frequency_DynamicDataFrequency);
                DataMonitorChartB.DataSource.AddPointToCategoryRealtime("Data2", Count, Frequency_StaticDataFrequency);
                DataMonitorChartC.DataSource.AddPointToCategoryRealtime("Data3", Count, Frequency_AIDataFrequency);
                break;
        }
        // Count is the x key of the monitor charts. The AI chart keeps its own key in AICount.
        Count++;
    }

    /// <summary>
    /// Only the current mode's counters are converted and reset, so counters of the other modes
    /// keep growing until a mode switch clears them. Dividing by 1f first makes the division
    /// floating point. Bytes are divided by 1024 twice, so 3,145,728 gives 3.0, and points by 1000
    /// twice, so 2,500,000 gives 2.5.
    /// </summary>
    void DataMonitorDataCalculate()
    {
        if (CurrentChartMode == 0)
        {
            Overall_FrameReceivedSpeed = Overall_FrameReceived / 1f / 1024 / 1024;
            Overall_FrameReceivedOriginSpeed = Overall_FrameReceivedOrigin / 1f / 1024 / 1024;
            Overall_FrameReceived = 0; Overall_FrameReceivedOrigin = 0;
            Overall_FrameProcessedSpeed = Overall_FrameProcessed / 1f / 1024 / 1024;
            Overall_FrameProcessed = 0;
            Overall_PointSpeed = Overall_PointsCount / 1f / 1000 / 1000;
            Overall_PointsCount = 0;
        }
        if (CurrentChartMode == 1)
        {
            Static_FrameProcessedFlowSpeed = Static_FrameProcessedFlow / 1f / 1024 / 1024;
            Static_FrameProcessedFlow = 0;
            Dynamic_FrameProcessedFlowSpeed = Dynamic_FrameProcessedFlow / 1f / 1024 / 1024;
            Dynamic_FrameProcessedFlow = 0;
            AI_FrameProcessedFlowSpeed = AI_FrameProcessedFlow / 1f / 1024 / 1024;
            AI_FrameProcessedFlow = 0;
        }
        else if (CurrentChartMode == 2)
        {
            // Counts are copied as they are, giving events per window.
            Static_FrameProcessedCountSpeed = Static_FrameProcessedCount;
            Static_FrameProcessedCount = 0;
            Dynamic_FrameProcessedCountSpeed = Dynamic_FrameProcessedCount;
            Dynamic_FrameProcessedCount = 0;
            AI_FrameProcessedCountSpeed = AI_FrameProcessedCount;
            AI_FrameProcessedCount = 0;
        }
        else if (CurrentChartMode == 3)
        {
            Frequency_DynamicDataFrequency = Frequency_DynamicData;
            Frequency_DynamicData = 0;
            Frequency_StaticDataFrequency = Frequency_StaticData;
            Frequency_StaticData = 0;
            Frequency_AIDataFrequency = Frequency_AIData;
            Frequency_AIData = 0;
        }
    }

    /// <summary>
    /// Runs after the chart has taken its value, so Overall_PointSpeed set here holds the raw count
    /// left in Overall_PointsCount, which is what other code reads between ticks.
    /// </summary>
    void DataMonitorDataCalculate_Lite()
    {
        Overall_PointSpeed = Overall_PointsCount;
        Overall_PointsCount = 0;
        Frequency_GeneralDataFrequency = Frequency_GeneralData;
        Frequency_GeneralData = 0;
    }

    /// <summary>
    /// Empties the three chart categories, zeroes every accumulator and restarts the x key; the
    /// Speed and Frequency result fields keep their last values.
    /// </summary>
    public void DataMonitorChartClear()
    {
        DataMonitorChartA.DataSource.ClearCategory("Data1");
        DataMonitorChartB.DataSource.ClearCategory("Data2");
        DataMonitorChartC.DataSource.ClearCategory("Data3");
        Overall_FrameReceived = Overall_FrameProcessed = Overall_PointsCount = 0;
        Overall_FrameReceivedOrigin = 0;
        Static_FrameProcessedFlow = Dynamic_FrameProcessedFlow = AI_FrameProcessedFlow = 0;
        Static_FrameProcessedCount = Dynamic_FrameProcessedCount = AI_FrameProcessedCount = 0;
        Count = Frequency_DynamicData = Frequency_StaticData = Frequency_AIData = 0;
    }

    void SyncDataText()
    {
        if (Infobox.string_infoText != null) { ValueTips.text = Infobox.string_infoText; }
    }

    // ---------------------AI数据处理部分---------------------
    public void UpdateAIStatistics()
    {
        // Plots the count gathered since the last call at the next AI key, then zeroes it so each
        // point covers one interval.
        NoAIDataTip.SetActive(false);
        AIChart.DataSource.AddPointToCategoryRealtime("AIData", AICount, AIStatisticsCount);
        AIStatisticsCount = 0;
        AICount++;
    }

    /// <summary>
    /// Selector-callback overload: it reads the index from the selector. The int overload also
    /// opens the panel and pushes the index back into the selector, and both clear the AI chart
    /// first.
    /// </summary>
    public void SwitchCurrentAIType(HorizontalSelector hs)
    {
        ClearAIStatistics();
        CurrentAIType = hs.index;
        Debug.Log("Switch " + CurrentAIType);
    }
    public void SwitchCurrentAIType(int index)
    {
        ClearAIStatistics();
        AIDataStatistics.WindowIn();
        AITypeSelector.index = CurrentAIType = index;
        AITypeSelector.UpdateUI();
        Debug.Log("Click " + CurrentAIType);
    }


    /// <summary>
    /// The no-data tip stays visible until UpdateAIStatistics plots a point.
    /// </summary>
    void ClearAIStatistics()
    {
        NoAIDataTip.SetActive(true);
        AIChart.DataSource.ClearCategory("AIData");
        AICount = AIStatisticsCount = 0;
    }

    /// <summary>
    /// Toggles between 1000 and 450 wide at a fixed 325 height over 0.3 s. The chart shows 20 keys
    /// expanded and 10 collapsed, so it keeps about the same spacing per key.
    /// </summary>
    public void ExpendPanel()
    {
        Expanded = !Expanded;
        Vector2 endVector2 = new Vector2(Expanded ? 1000 : 450, 325);
        AIDataContent.GetComponent<RectTransform>().DOSizeDelta(endVector2, 0.3f);
        AIChart.DataSource.HorizontalViewSize = Expanded ? 20 : 10;
    }

}
