/*
 * Drives a step-through "super slow motion" view of one captured point-cloud frame, revealing it
 * point by point. Button_CaptureCurrentFrame clears any earlier capture, turns the mode on and
 * sets NeedCapture. StoreCurrentFrame then supplies the point total, re-ranges the slider and
 * shows the frame ID. After that, Update, the previous/next buttons and the slider all move
 * CurrentSlowMotionIndex within 0..SlowMotionTotalPoints. Each move goes through
 * UpdateSlowMotionMesh, which hands the index to PointCloud.Instance.UpdateMesh and refreshes the
 * "[index/total]" text. Update also repeats length changes while a hold button is pressed,
 * speeding up the longer it is held.
 */
using UnityEngine;
using UnityEngine.UI;
using Michsky.UI.Shift;
using TMPro;

public class SuperSlowMotion : MonoBehaviour
{
    /// <summary>
    /// Despite its name, this is the number of seconds between automatic steps: Update adds frame
    /// time until the timer exceeds it. The frequency buttons keep it between 0 and 1.
    /// </summary>
    [Header("慢动作更换的最小频率为 0.1"), Tooltip("恒定setting频率，然后调整length")]
    /// <summary>
    /// 每帧增加的更新频率
    /// </summary>
    public float SlowMotionUpdateFrequency = 1f;
    /// <summary>
    /// Points added per automatic step; both length-changing methods keep it between 1 and 1000.
    /// </summary>
    [Tooltip("每频率增加的frame数")]
    /// <summary>
    /// 每频率增加的更新帧数
    /// </summary>
    public int SlowMotionUpdateLength = 1;

    [Space(10)]
    public Image PlayIcon;
    public Sprite Play;
    public Sprite Pause;
    public TextMeshProUGUI CaptureTip;
    /// <summary>
    /// 被截取是第几帧
    /// </summary>
    int FrameIndex = 0;
    public GameObject Capture_0, Capture_1;
    public TextMeshProUGUI PlayStateTips, UpdateLengthTips;
    /// <summary>
    /// 截取到的帧所包含的点数
    /// </summary>
    [HideInInspector]
    public int SlowMotionTotalPoints = 0;
    /// <summary>
    /// 是否开启超慢动作模式
    /// </summary>
    [HideInInspector]
    public bool IsSuperSlowMotionMode = false;
    /// <summary>
    /// Toggled by Button_PlayOrPause, cleared by manual stepping and by ResetSuperSlowMotionMode.
    /// </summary>
    bool IsPlaying = false;
    /// <summary>
    /// 截取下来的帧是否需要捕获数据
    /// </summary>
    [HideInInspector]
    public bool NeedCapture;
    /// <summary>
    /// 截取下来的帧是第几个index的点
    /// </summary>
    public int CurrentSlowMotionIndex = 0;
    public SliderManager SuperSlowMotionSlider;
    float SlowMotionUpdateTimer = 0;

    public static SuperSlowMotion Instance;

    /// <summary>
    /// The first instance to wake becomes the shared Instance; later instances neither replace it
    /// nor destroy themselves.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start()
    {
        UpdateStateTips();
        CaptureTip.text = "Captrue!";
    }

    #region Update
    private void Update()
    {
        // Stepping pauses while the slider is dragged, so the timer cannot overwrite the index the
        // drag is setting.
        if (IsPlaying && IsSuperSlowMotionMode && !IsDragingSlider)
        {
            // At most one step happens per frame: a frame either adds time or steps and resets.
            // With a frequency of 0, a step therefore happens every second frame.
            if (SlowMotionUpdateTimer <= SlowMotionUpdateFrequency)
            {
                SlowMotionUpdateTimer += Time.deltaTime;
            }
            else
            {
                // With a total of 100 and a length of 30, index 90 gives 120, which is not below
                // 100, so the index is clamped to 100. The next step wraps it to 0, so the last
                // point is always shown before wrapping.
                if (CurrentSlowMotionIndex < SlowMotionTotalPoints)
                {
                    if (CurrentSlowMotionIndex + SlowMotionUpdateLength < SlowMotionTotalPoints)
                    {
                        CurrentSlowMotionIndex += SlowMotionUpdateLength;
                    }
                    else
                    {
                        CurrentSlowMotionIndex = SlowMotionTotalPoints;
                    }
                }
                else if (CurrentSlowMotionIndex == SlowMotionTotalPoints)
                {
                    CurrentSlowMotionIndex = 0;
                }

                UpdateSlowMotionMesh();
                Slider_UpdateSliderUI();

                SlowMotionUpdateTimer = 0;
            }
        }

        #region HoldDown to change LENGTH
        // The delay counts from Button_HoldDownChangeUpdateLength. Nothing changes for the first
        // 0.4 s. After that the length changes every frame: by 1 until 1.6 s, by 2 until 2 s, by 5
        // until 3 s, then by 10. The speed therefore follows the frame rate.
        if (IsHoldChangeLengthIncreasing || IsHoldChangeLengthDecreasing)
        {
            ChangeLengthTimer += Time.deltaTime;
            if (ChangeLengthTimer >= 0.4f && ChangeLengthTimer < 1.6f)
            {
                Button_ChangeUpdateLength(IsHoldChangeLengthIncreasing, 1);
            }
            else if (ChangeLengthTimer >= 1.6f && ChangeLengthTimer < 2f)
            {
                Button_ChangeUpdateLength(IsHoldChangeLengthIncreasing, 2);
            }
            else if (ChangeLengthTimer >= 2f && ChangeLengthTimer < 3f)
            {
                Button_ChangeUpdateLength(IsHoldChangeLengthIncreasing, 5);
            }
            else if (ChangeLengthTimer >= 3f)
            {
                Button_ChangeUpdateLength(IsHoldChangeLengthIncreasing, 10);
            }
        } 
        #endregion
    }
    #endregion

    /// <summary>
    /// 在捕获一帧的时候更新参数
    /// </summary>
    /// <param name="frameIndex">截取的第几帧</param>
    /// <param name="total">截取到的点总数</param>
    public void StoreCurrentFrame(int total, int frameIndex)
    {
        SlowMotionTotalPoints = total;
        FrameIndex = frameIndex;
        Slider_InitializeSliderUI();
        UpdateCaptrueButtonUI(true);
        Debug.Log("StoreCurrentFrame TotalPoints: " + SlowMotionTotalPoints);
        Global.Instance.PointsPlayPause(true);
    }

    /// <summary>
    /// Capture_0 is visible before a capture and Capture_1 after it.
    /// </summary>
    void UpdateCaptrueButtonUI(bool CaptrueDone)
    {
        if (CaptrueDone)
        {
            CaptureTip.text = "ID:" + FrameIndex;
        }
        else
        {
            CaptureTip.text = "Captrue!";
        }
        Capture_0.SetActive(!CaptrueDone);
        Capture_1.SetActive(CaptrueDone);
    }

    /// <summary>
    /// Only acts in the mode. It resets first, then calls PointsPlayPause(false) and restores the
    /// previous shader mode.
    /// </summary>
    public void Button_StopSlowMotionMode()
    {
        if (IsSuperSlowMotionMode)
        {
            Global.Instance.Notifications("超慢动作", "已恢复数据播放", "Slow motion", "Data playback has resumed", true);
            ResetSuperSlowMotionMode();
            Global.Instance.PointsPlayPause(false);
            Global.Instance.Color_ChangeToLastShaderMode();
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", true);
        }
    }

    #region 超慢动作的播放和进度

    /// <summary>
    /// Does nothing outside the mode. Inside it, it clears the total, index, timer and play state
    /// and shrinks the slider range to 0..0. The UI then shows the empty state.
    /// </summary>
    public void ResetSuperSlowMotionMode()
    {
        if (IsSuperSlowMotionMode)
        {
            SlowMotionTotalPoints = 0;
            FrameIndex = 0;
            SlowMotionUpdateTimer = 0;
            CurrentSlowMotionIndex = 0;
            IsSuperSlowMotionMode = IsPlaying = false;
            UpdateCaptrueButtonUI(false);
            UpdatePlayIconImage();
            Slider_InitializeSliderUI();
            UpdateStateTips();
        }
    }

    /// <summary>
    /// Every index change ends here. With PhantomMode on, colour mode 2 is forced before the mesh
    /// is redrawn for the current index.
    /// </summary>
    public void UpdateSlowMotionMesh()
    {
        if (PhantomMode && Global.Instance.ColorMode != 2)
        {
            Global.Instance.ChangeColorModeTo(2);
        }

        PointCloud.Instance.UpdateMesh(CurrentSlowMotionIndex);
        UpdateStateTips();
    }

    /// <summary>
    /// Play and pause only toggle in the mode; otherwise the user gets a notification to capture
    /// first.
    /// </summary>
    public void Button_PlayOrPause()
    {
        if (IsSuperSlowMotionMode)
        {
            IsPlaying = !IsPlaying;
            UpdatePlayIconImage();
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", true);
        }
    }

    void UpdatePlayIconImage()
    {
        if (IsPlaying)
        {
            PlayIcon.sprite = Play;
        }
        else
        {
            PlayIcon.sprite = Pause;
        }
    }

    /// <summary>
    /// With points, shows for example "[30/100]". Without points, shows a Chinese or English empty
    /// label; any other language leaves the text as it was.
    /// </summary>
    void UpdateStateTips()
    {
        if (SlowMotionTotalPoints > 0)
        {
            PlayStateTips.text = "[" + CurrentSlowMotionIndex + "/" + SlowMotionTotalPoints + "]";
        }
        else
        {
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    {
                        PlayStateTips.text = "[空]";
                        break;
                    }
                case MultiLanguage.PresetLanguage.English:
                    {
                        PlayStateTips.text = "[Empty]";
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Manual stepping pauses playback and always moves exactly one point, ignoring
    /// SlowMotionUpdateLength. With a total of 100, previous from 0 jumps to 100 and next from 100
    /// jumps to 0.
    /// </summary>
    public void Button_PreviousOrNext(bool IsPrevious)
    {
        if (IsSuperSlowMotionMode)
        {
            IsPlaying = false;
            UpdatePlayIconImage();

            if (IsPrevious)
            {
                if (CurrentSlowMotionIndex > 0)
                {
                    CurrentSlowMotionIndex--;
                }
                else if (CurrentSlowMotionIndex == 0)
                {
                    CurrentSlowMotionIndex = SlowMotionTotalPoints;
                }
            }
            else
            {
                if (CurrentSlowMotionIndex < SlowMotionTotalPoints)
                {
                    CurrentSlowMotionIndex++;
                }
                else if (CurrentSlowMotionIndex == SlowMotionTotalPoints)
                {
                    CurrentSlowMotionIndex = 0;
                }
            }
            UpdateSlowMotionMesh();
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", true);
        }
    }

    /// <summary>
    /// 修改播放的频率
    /// </summary>
    public void Button_ChangeUpdateFrequency(bool IsIncrease)
    {
        // Changes by 0.1 seconds, then clamps to 0..1.
        if (IsIncrease)
        {
            SlowMotionUpdateFrequency += 0.1f;
        }
        else
        {
            SlowMotionUpdateFrequency -= 0.1f;
        }
        SlowMotionUpdateFrequency = Mathf.Clamp(SlowMotionUpdateFrequency, 0f, 1f);
    }

    /// <summary>
    /// 拖动滑动条修改播放的频率
    /// </summary>
    public void Slider_ChangeUpdateFrequency(Slider slider)
    {
        // The slider value is divided by -10, so a slider value of -5 gives 0.5 seconds; no clamp
        // is applied here.
        SlowMotionUpdateFrequency = slider.value / -10;
    }

    /// <summary>
    /// 修改每轮播放所间隔的点数长度
    /// </summary>
    public void Button_ChangeUpdateLength(bool IsIncrease)
    {
        if (IsIncrease)
        {
            SlowMotionUpdateLength += 1;
        }
        else
        {
            SlowMotionUpdateLength -= 1;
        }
        SlowMotionUpdateLength = Mathf.Clamp(SlowMotionUpdateLength, 1, 1000);
        UpdateLengthTips.text = SlowMotionUpdateLength.ToString();
    }

    /// <summary>
    /// 修改每轮播放所间隔的点数长度
    /// </summary>
    public void Button_ChangeUpdateLength(bool IsIncrease, int Length)
    {
        if (IsIncrease)
        {
            SlowMotionUpdateLength += Length;
        }
        else
        {
            SlowMotionUpdateLength -= Length;
        }
        SlowMotionUpdateLength = Mathf.Clamp(SlowMotionUpdateLength, 1, 1000);
        UpdateLengthTips.text = SlowMotionUpdateLength.ToString();
    }

    /// <summary>
    /// 按住不放修改
    /// </summary>
    /// <param name="IsIncrease"></param>
    public void Button_HoldDownChangeUpdateLength(bool IsIncrease)
    {
        ChangeLengthTimer = 0;
        IsHoldChangeLengthIncreasing = IsIncrease;
        IsHoldChangeLengthDecreasing = !IsIncrease;
    }

    /// <summary>
    /// 松开按钮
    /// </summary>
    /// <param name="IsUp">True是因为pointerup,false是因为exit</param>
    public void Button_HoldUpChangeUpdateLength(bool IsUp)
    {
        IsHoldChangeLengthIncreasing = IsHoldChangeLengthDecreasing = false;
        if (IsUp)
        {
            Debug.Log("Holding finished, pointer up");
        }
        else
        {
            Debug.Log("Holding finished, pointer exit");
        }
    }

    /// <summary>
    /// 截取点云播放的当前帧
    /// </summary>
    public void Button_CaptureCurrentFrame()
    {
        ResetSuperSlowMotionMode();
        IsSuperSlowMotionMode = !IsSuperSlowMotionMode;

        if (IsSuperSlowMotionMode)
        {
            //开启超慢动作模式就要捕获一帧新的点云数据
            NeedCapture = true;
            Global.Instance.Color_ChangeShaderMode(4, true);
            UpdateSlowMotionMesh();
        }
        else
        {
            Global.Instance.PointsPlayPause(false);
            Global.Instance.Color_ChangeToLastShaderMode();
        }
    }

    /// <summary>
    /// Mirrors the index onto the slider after each automatic step.
    /// </summary>
    void Slider_UpdateSliderUI()
    {
        if (IsSuperSlowMotionMode)
        {
            SuperSlowMotionSlider.mainSlider.value = CurrentSlowMotionIndex;
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", true);
        }
    }

    /// <summary>
    /// With no captured points, the slider range becomes 0..0.
    /// </summary>
    void Slider_InitializeSliderUI()
    {
        SuperSlowMotionSlider.mainSlider.value = 0;
        SuperSlowMotionSlider.mainSlider.maxValue = SlowMotionTotalPoints;
        SuperSlowMotionSlider.mainSlider.minValue = 0;
        Debug.Log("Max value change to " + SlowMotionTotalPoints);
    }

    /// <summary>
    /// Setting IsDragingSlider stops Update from stepping until Slider_EndDragSlider clears it.
    /// </summary>
    public void Slider_BeginDragSlider()
    {
        if (IsSuperSlowMotionMode)
        {
            IsDragingSlider = true;
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", true);
        }
    }

    public void Slider_EndDragSlider()
    {
        if (IsSuperSlowMotionMode)
        {
            IsDragingSlider = false;
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", true);
        }
    }

    /// <summary>
    /// The two hold flags are set as opposites by Button_HoldDownChangeUpdateLength and both
    /// cleared by Button_HoldUpChangeUpdateLength.
    /// </summary>
    bool IsDragingSlider, IsHoldChangeLengthIncreasing, IsHoldChangeLengthDecreasing, ChangeNextLength;
    float ChangeLengthTimer;

    /// <summary>
    /// The slider's float value is cast to int, which drops any fraction, and then becomes the
    /// index for the redraw.
    /// </summary>
    public void Slider_DragSlider()
    {
        if (IsSuperSlowMotionMode)
        {
            CurrentSlowMotionIndex = ((int)SuperSlowMotionSlider.mainSlider.value);
            UpdateSlowMotionMesh();
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", true);
        }
    }

    /// <summary>
    /// A click on the slider applies its value the same way a drag does.
    /// </summary>
    public void Slider_PointerClickSlider()
    {
        if (IsSuperSlowMotionMode)
        {
            CurrentSlowMotionIndex = (int)SuperSlowMotionSlider.mainSlider.value;
            UpdateSlowMotionMesh();
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", true);
        }
    }
    #endregion

    /// <summary>
    /// Read by UpdateSlowMotionMesh on every redraw to force colour mode 2.
    /// </summary>
    [HideInInspector]
    public bool PhantomMode = false;
    [HideInInspector]
    public int IsCputrueFromOnlineData = 0;

    /// <summary>
    /// Toggles phantom mode and swaps the button's first two children: child 0 is shown while the
    /// mode is off, child 1 while it is on. The button needs at least two children.
    /// </summary>
    public void Button_PhantomMode(Transform button)
    {
        PhantomMode = !PhantomMode;
        button.GetChild(0).gameObject.SetActive(!PhantomMode);
        button.GetChild(1).gameObject.SetActive(PhantomMode);
        Debug.Log("PhantomMode: " + PhantomMode);
    }
}
