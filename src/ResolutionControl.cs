/*
 * Loads the saved screen mode and resolution index, from SysConfig when standalone or from
 * PlayerPrefs otherwise, and shows them on two HorizontalSelectors. It then applies them through
 * Unity's Screen API after a short delay. SwitchResolution and SwitchScreenMode are the entry
 * points that LaterDo and the selectors call. SwitchResolution also saves the choice, keeps a
 * CaptrueScreen cutout in step, updates the global aspect ratio and tells SubCanvasController to
 * rescale. The widths and heights arrays run in parallel and are indexed by
 * CurrentResolutionIndex, so Start must fill them before any switch call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Michsky.UI.Shift;
public class ResolutionControl : MonoBehaviour
{
    /// <summary>
    /// Index into widths and heights; the default 4 selects 1920 by 1080.
    /// </summary>
    public int CurrentResolutionIndex = 4;
    [HideInInspector]
    public int[] widths;
    [HideInInspector]
    public int[] heights;
    public bool IsFullScreen = true;

    public HorizontalSelector ResolutionSelector;
    public HorizontalSelector ScreenModeSelector;
    public Image ResolutionMask;
    public CanvasGroup ResolutionCanvasGroup;

    public Image FullScreenMask;
    public CanvasGroup FullScreenCanvasGroup;

    public Image markerImage;


    /// <summary>
    /// Mode passed to Screen.SetResolution; it stays Windowed until SwitchScreenMode sets it.
    /// </summary>
    private FullScreenMode CurrentScreenMode = FullScreenMode.Windowed;
    private bool UpdateUIOnly = false;


    public static ResolutionControl Instance;
    private void Awake()
    {
        // The first instance takes the static slot; later ones leave it unchanged.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        // 13 entries, parallel to heights: indices 0 to 6 are 16:9, 7 to 9 are square, and 10 to
        // 12 are 8:9, such as 1920 by 2160. Both arrays must keep the same length and order.
        widths = new int[] { 854, 1024, 1280, 1600, 1920,2560,3840,//16:9
                            768, 1536, 3072,
                            1920,2560, 3840 };
        heights = new int[] { 480, 576, 720, 900, 1080,1440,2160,
                              768, 1536, 3072,
                              2160,2880, 4320 };

        UpdateScreenState();
    }

    void Update()
    {

    }
    void ChangeResolution()
    {
        Screen.SetResolution(widths[CurrentResolutionIndex], heights[CurrentResolutionIndex], CurrentScreenMode);

        Debug.Log("SetResolution: " + widths[CurrentResolutionIndex].ToString() + " | " + heights[CurrentResolutionIndex].ToString() + " | " + CurrentScreenMode.ToString());

    }
    void UpdateScreenState()
    {
        if (SysConfig.Instance.IsStandalone)
        {
            //Standalone
            ScreenModeSelector.defaultIndex = ScreenModeSelector.index = int.Parse(SysConfig.Instance.ScreenMode);
            // Both config values are strings parsed with int.Parse, which throws if they are not
            // integers.
            CurrentResolutionIndex = ResolutionSelector.defaultIndex = ResolutionSelector.index = int.Parse(SysConfig.Instance.ResolutionIndex);
        }
        else
        {
            //Server
            ScreenModeSelector.defaultIndex = ScreenModeSelector.index = PlayerPrefs.GetInt("UserIsFullScreen", 2);
            ResolutionSelector.defaultIndex = ResolutionSelector.index = PlayerPrefs.GetInt("UserResolutionIndex", 4);
        }

        // Only selector position 0 counts as full screen; position 2 is the windowed value that
        // gets stored.
        IsFullScreen = ScreenModeSelector.index == 0;
        ScreenModeSelector.UpdateUI();
        ResolutionSelector.UpdateUI();
        StartCoroutine(LaterDo());
    }
    IEnumerator LaterDo()
    {
        // Applies the loaded indices 0.3 seconds of scaled time after Start.
        yield return new WaitForSeconds(0.3f);
        SwitchResolution(ResolutionSelector.index);
        // Maps selector positions to SwitchScreenMode cases: 0 is exclusive full screen, 1 is
        // maximized window and 2 is windowed. Any other value changes nothing.
        switch (ScreenModeSelector.index)
        {
            case 0:
                SwitchScreenMode(0);
                break;
            case 1:
                SwitchScreenMode(2);
                break;
            case 2:
                SwitchScreenMode(3);
                break;
        }
    }
    public CaptrueScreen CS;
    public void SwitchResolution(int index)
    {
        // The cutout follows the resolution only while it still matches the old resolution's size,
        // so a custom cutout is kept. For example, a 1920 by 1080 cutout becomes 2560 by 1440 when
        // index 5 is chosen.
        if (CS.cutoutRectH == widths[CurrentResolutionIndex] && CS.cutoutRectV == heights[CurrentResolutionIndex])
        {
            CS.UI_SetCutOutH(widths[index]);
            CS.UI_SetCutOutV(heights[index]);
        }

        CurrentResolutionIndex = index;

        if (SysConfig.Instance.IsStandalone)
        {
            // Rewrites the config file only when the stored index actually changes.
            if (SysConfig.Instance.ResolutionIndex != index.ToString())
            {
                SysConfig.Instance.ResolutionIndex = index.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("UserResolutionIndex", index);
        }
        ChangeResolution();

        // Example: index 4 gives 1920 / 1080 = 1.78; the float casts avoid integer division.
        Global.Instance.aspectRatio = (float)widths[index] / (float)heights[index];
        // These run after CurrentResolutionIndex is updated, because RefreshSubCanvasScaler reads
        // it.
        LabelInfomation.Instance.CheckLabelCamPosition();
        SubCanvasController.Instance.RefreshSubCanvasScaler();
    }

    public void SwitchScreenMode(int index)
    {
        switch (index)
        {
            case 0:
                CurrentScreenMode = FullScreenMode.ExclusiveFullScreen;
                break;
            case 1:
                CurrentScreenMode = FullScreenMode.FullScreenWindow;
                break;
            case 2:
                CurrentScreenMode = FullScreenMode.MaximizedWindow;
                break;
            case 3:
                CurrentScreenMode = FullScreenMode.Windowed;
                break;
        }
        Screen.fullScreenMode = CurrentScreenMode;
        Debug.Log("Switch Screen Mode: " + CurrentScreenMode.ToString());

    }
    public void SwitchFullScreen(bool FS)
    {
        // Repeated calls with the same value do nothing.
        if (IsFullScreen != FS)
        {
            IsFullScreen = FS;

            if (SysConfig.Instance.IsStandalone)
            {
                // Stores 0 for full screen and 2 for windowed, the selector positions that LaterDo
                // maps back to a mode.
                if (SysConfig.Instance.ScreenMode != (IsFullScreen ? "0" : "2"))
                {
                    SysConfig.Instance.ScreenMode = IsFullScreen ? "0" : "2";
                    SysConfig.Instance.RewriteConfig();
                }
            }
            else
            {
                PlayerPrefs.SetInt("UserIsFullScreen", IsFullScreen ? 0 : 2);
            }

            // Any change of mode resets the resolution to index 4, 1920 by 1080, and moves the
            // selector to match.
            if (CurrentResolutionIndex != 4)
            {
                ResolutionSelector.index = 4;
                ResolutionSelector.UpdateUI();
                SwitchResolution(4);
            }
            ResolutionMaskCheck();

            ChangeResolution();
        }
    }

    void ResolutionMaskCheck()
    {
        // In full screen the mask catches clicks and the resolution controls are dimmed to half
        // alpha.
        if (IsFullScreen)
        {
            ResolutionMask.raycastTarget = true;
            ResolutionCanvasGroup.alpha = 0.5f;
        }
        else
        {
            ResolutionMask.raycastTarget = false;
            ResolutionCanvasGroup.alpha = 1f;
        }
    }

    void FullScreenMaskCheck()
    {

    }
}
