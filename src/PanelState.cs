/*
 * Routes requests to open top-level menus, function panels and the windows or buttons inside them,
 * and tracks which shortcut buttons are shown on a shortcut bar. Callers pass either enum values
 * or plain names. Both forms first switch the top menu through MenuManager, then bring in a
 * FriendsPanelManager. After a 0.1 second coroutine delay, they either select a window by name in
 * a WindowManager or invoke a sub-function button's onClick. The shortcut bar is the set of active
 * children under FunctionQuickOpen. Its layout is saved to SysConfig as slash-separated child
 * indices after every add or remove, and restored in Awake. Panel lookups are filled in Start, so
 * the open calls are only usable after Start has run.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

using Michsky.UI.ModernUIPack;

using System;

using UnityEngine.Events;

using Michsky.UI.Shift;

public class PanelState : MonoBehaviour
{
    /// <summary>
    /// Each CanvasGroup's alpha is what IsPanelOpened reads, and each group's parent object must
    /// carry a FriendsPanelManager, because Start looks it up there.
    /// </summary>
    [Header("各功能的第一个子物体content")]
    public CanvasGroup CG_Color;
    public CanvasGroup CG_Configuration;
    public CanvasGroup CG_Analysis;
    public CanvasGroup CG_ToolBox;
    public CanvasGroup CG_LiDAR;
    public CanvasGroup CG_Debug;
    public CanvasGroup CG_Focus;
    public CanvasGroup CG_Director;
    public CanvasGroup CG_Region;
    public CanvasGroup CG_LocalData;
    public CanvasGroup CG_Advanced;
    public CanvasGroup CG_Controls;
    public CanvasGroup CG_Visuals;
    public CanvasGroup CG_PointsSelector;

    /// <summary>
    /// Filled in Start from the parent of the matching CG_ field; they stay null until then, so any
    /// OpenFunctionPanel call made earlier would fail on them.
    /// </summary>
    FriendsPanelManager P_Color;
    FriendsPanelManager P_Configuration;
    FriendsPanelManager P_Analysis;
    FriendsPanelManager P_ToolBox;
    FriendsPanelManager P_LiDAR;
    FriendsPanelManager P_Debug;
    FriendsPanelManager P_Focus;
    FriendsPanelManager P_Director;
    FriendsPanelManager P_Region;
    FriendsPanelManager P_LocalData;
    FriendsPanelManager P_PointsSelector;

    [Header("各功能的控制结构")]
    public Button B_Advanced;//高级设置
    public Button B_Controls;//控制
    public Button B_Visuals;//可视化设置

    [Header("对应content下第一个子物体windowmanager")]
    public WindowManager WM_Colors;
    public WindowManager WM_Analysis;
    public WindowManager WM_ToolBox;
    public WindowManager WM_Configuration;
    public WindowManager WM_Director;

    [Header("MainPanelManager")]
    public MainPanelManager MPM_DataSource;
    public MainPanelManager MPM_Settings;
    public MainPanelManager MenuManager;

    [Header("面板子功能按钮")]
    public Button B_ColorSpace;
    public Button B_PixelSize;
    public Button B_AI;
    public Button B_VisualEnhancement;
    public Button B_Net;
    public Button B_Fusion;
    public Button B_Zalvitix;
    public Button B_Grid;
    public Button B_Label;
    public Button B_DataPlayer;
    public Button B_Convertor;
    public Button B_Filter;
    public Button B_Performance;
    public Button B_FittingPlane;
    public Button B_DataMonitor;
    public Button B_SlowMotion;
    public Button B_BlindZoneAnalysis;
    public Button B_DilateQuantification;
    public Button B_LiDARSettings;
    public Button B_LiDARRecord;
    public Button B_LiDARUtils;
    public Button B_LiDARCURL;
    public Button B_Director;
    public Button B_VideoRecorder;
    public Button B_BaseRotate;
    public Button B_Captrue;

    [Header("功能快捷键父级")]
    public Transform FunctionQuickOpen;

    //静态实例
    public static PanelState Instance;

    //已开启功能的数量
    private int ActivedQuickButton = 0;

    /// <summary>
    /// Scratch buffer for the saved shortcut layout, for example "0/3/7"; it is rebuilt from
    /// scratch on every RecordShotcuts call.
    /// </summary>
    private string RecordString;

    /// <summary>
    /// The first instance to wake becomes Instance. A later copy leaves Instance unchanged but
    /// still restores shortcuts on its own FunctionQuickOpen.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // Restoring happens in Awake, so it runs before any Start. It therefore relies on
        // SysConfig.Instance already existing with its CustomShotcutFunctions loaded.
        SyncShotcuts();
    }

    private void Start()
    {
        // Each function panel's manager sits one level above its first content child, so the
        // lookup goes through transform.parent.
        P_Color = CG_Color.transform.parent.GetComponent<FriendsPanelManager>();
        P_Configuration = CG_Configuration.transform.parent.GetComponent<FriendsPanelManager>();
        P_Analysis = CG_Analysis.transform.parent.GetComponent<FriendsPanelManager>();
        P_ToolBox = CG_ToolBox.transform.parent.GetComponent<FriendsPanelManager>();
        P_LiDAR = CG_LiDAR.transform.parent.GetComponent<FriendsPanelManager>();
        P_Debug = CG_Debug.transform.parent.GetComponent<FriendsPanelManager>();
        P_Focus = CG_Focus.transform.parent.GetComponent<FriendsPanelManager>();
        P_Director = CG_Director.transform.parent.GetComponent<FriendsPanelManager>();
        P_Region = CG_Region.transform.parent.GetComponent<FriendsPanelManager>();
        P_LocalData = CG_LocalData.transform.parent.GetComponent<FriendsPanelManager>();
        P_PointsSelector = CG_PointsSelector.transform.parent.GetComponent<FriendsPanelManager>();
    }

    /// <summary>
    /// True only when the menu currently selected by index has exactly the enum member's name; it
    /// reads panels[currentPanelIndex], so that index must be within the list.
    /// </summary>
    public bool IsMenuOpened(TopPanels M)
    {
        if (MenuManager.panels[MenuManager.currentPanelIndex].panelName == M.ToString())
            return true;
        else
            return false;
    }

    /// <summary>
    /// A panel counts as open only when its content alpha is exactly 1, so a panel part way through
    /// a fade reads as closed. A value with no case returns false.
    /// </summary>
    public bool IsPanelOpened(FunctionPanels P)
    {
        bool result = false;
        switch (P)
        {
            case FunctionPanels.Colors:
                result = CG_Color.alpha == 1;
                break;
            case FunctionPanels.Configuration:
                result = CG_Configuration.alpha == 1;
                break;
            case FunctionPanels.Analysis:
                result = CG_Analysis.alpha == 1;
                break;
            case FunctionPanels.ToolBox:
                result = CG_ToolBox.alpha == 1;
                break;
            case FunctionPanels.LiDAR:
                result = CG_LiDAR.alpha == 1;
                break;
            case FunctionPanels.Debug:
                result = CG_Debug.alpha == 1;
                break;
            case FunctionPanels.Focus:
                result = CG_Focus.alpha == 1;
                break;
            case FunctionPanels.Director:
                result = CG_Director.alpha == 1;
                break;
            case FunctionPanels.Region:
                result = CG_Region.alpha == 1;
                break;
            case FunctionPanels.LocalData:
                result = CG_LocalData.alpha == 1;
                break;
            case FunctionPanels.PointsSelector:
                result = CG_PointsSelector.alpha == 1;
                break;
        }
        return result;
    }

    public bool IsPanelOpened(ColorsEnum P)
    {
        // Requires both the Colors panel to be fully shown and its current window to carry the
        // enum member's name. For example, ColorsEnum.AI is open only if the window at
        // currentWindowIndex is named "AI".
        if (IsPanelOpened(FunctionPanels.Colors) && WM_Colors.windows[WM_Colors.currentWindowIndex].windowName == P.ToString())
            return true;
        return false;
    }
    public bool IsPanelOpened(AnalysisEnum P)
    {
        // Same two-part test as the Colors overload, applied to the Analysis panel and
        // WM_Analysis.
        if (IsPanelOpened(FunctionPanels.Analysis) && WM_Analysis.windows[WM_Analysis.currentWindowIndex].windowName == P.ToString())
            return true;
        return false;
    }

    public bool IsPanelOpened(ToolBoxEnum P)
    {
        // Same two-part test, applied to the ToolBox panel and WM_ToolBox.
        if (IsPanelOpened(FunctionPanels.ToolBox) && WM_ToolBox.windows[WM_ToolBox.currentWindowIndex].windowName == P.ToString())
            return true;
        return false;
    }

    public bool IsPanelOpened(DirectorEnum P)
    {
        // Same two-part test, applied to the Director panel and WM_Director.
        if (IsPanelOpened(FunctionPanels.Director) && WM_Director.windows[WM_Director.currentWindowIndex].windowName == P.ToString())
            return true;
        return false;
    }

    public void OpenFunctionPanel(FunctionPanels P)
    {
        // Index 0 is treated as the homepage, so from any other top menu the homepage is opened
        // first and its panels are made visible before the function panel slides in.
        if (MenuManager.currentPanelIndex != 0)
            OpenTopPanel(TopPanels.Homepage);
        switch (P)
        {
            case FunctionPanels.Colors:
                P_Color.WindowIn();
                break;
            case FunctionPanels.Configuration:
                P_Configuration.WindowIn();
                break;
            case FunctionPanels.Analysis:
                P_Analysis.WindowIn();
                break;
            case FunctionPanels.ToolBox:
                P_ToolBox.WindowIn();
                break;
            case FunctionPanels.LiDAR:
                P_LiDAR.WindowIn();
                break;
            case FunctionPanels.Debug:
                P_Debug.WindowIn();
                break;
            case FunctionPanels.Focus:
                P_Focus.WindowIn();
                break;
            case FunctionPanels.Director:
                P_Director.WindowIn();
                break;
            case FunctionPanels.Region:
                P_Region.WindowIn();
                break;
            case FunctionPanels.LocalData:
                P_LocalData.WindowIn();
                break;
            case FunctionPanels.PointsSelector:
                P_PointsSelector.WindowIn();
                break;
        }
    }

    public void OpenTopPanel(TopPanels M)
    {
        // The menu is chosen by the enum member's name, so renaming a TopPanels member breaks the
        // match with MenuManager's panel names.
        MenuManager.OpenPanel(M.ToString());
        if (M == TopPanels.Homepage)
            SubCanvasController.Instance.SwitchAllHomepagePanelAlpha(true);
    }

    //重载
    public void OpenFunction(ColorsEnum P)
    {
        // The order matters: first the homepage, then the Colors function panel, then, 0.1 seconds
        // later, the named window inside WM_Colors. ColorsEnum.AI, for example, ends with
        // WM_Colors.OpenPanel("AI").
        OpenTopPanel(TopPanels.Homepage);
        OpenFunctionPanel(FunctionPanels.Colors);
        StartCoroutine(DelayOpenPanel(WM_Colors, P.ToString()));
    }
    public void OpenFunction(AnalysisEnum P)
    {
        OpenTopPanel(TopPanels.Homepage);
        // Same three steps for Analysis. The window name comes from the AnalysisEnum member, for
        // example "FittingPlane".
        OpenFunctionPanel(FunctionPanels.Analysis);
        StartCoroutine(DelayOpenPanel(WM_Analysis, P.ToString()));
    }
    public void OpenFunction(ToolBoxEnum P)
    {
        OpenTopPanel(TopPanels.Homepage);
        OpenFunctionPanel(FunctionPanels.ToolBox);
        // Same three steps for ToolBox, with WM_ToolBox choosing the window.
        StartCoroutine(DelayOpenPanel(WM_ToolBox, P.ToString()));
    }

    public void OpenFunction(ConfigurationEnum P)
    {
        OpenTopPanel(TopPanels.Homepage);
        OpenFunctionPanel(FunctionPanels.Configuration);
        // Same three steps for Configuration, with WM_Configuration choosing the window, for
        // example "BaseRotate".
        StartCoroutine(DelayOpenPanel(WM_Configuration, P.ToString()));
    }

    public void OpenFunction(SettingsEnum P)
    {
        // Settings sub-pages are not behind a function panel, so there is no delay coroutine. The
        // Settings menu opens and MPM_Settings switches pages at once by fixed names.
        OpenTopPanel(TopPanels.Settings);
        switch (P)
        {
            case SettingsEnum.Advanced:
                MPM_Settings.OpenPanel("Advanced");
                break;
            case SettingsEnum.Controls:
                MPM_Settings.OpenPanel("Controls");
                break;
            case SettingsEnum.Visuals:
                MPM_Settings.OpenPanel("Visuals");
                break;
        }
    }

    public void OpenFunction(DataSourceEnum P)
    {
        // Opens the DataSource top menu, then picks its page through MPM_DataSource by a fixed
        // name. Any member outside the two cases only switches the top menu.
        OpenTopPanel(TopPanels.DataSource);
        switch (P)
        {
            case DataSourceEnum.LiveData:
                MPM_DataSource.OpenPanel("LiveData");
                break;
            case DataSourceEnum.LocalData:
                MPM_DataSource.OpenPanel("LocalData");
                break;
        }

    }
    public void OpenFunction(DirectorEnum P)
    {
        OpenTopPanel(TopPanels.Homepage);
        // Same three steps for Director, with WM_Director choosing the window, for example
        // "VideoRecorder".
        OpenFunctionPanel(FunctionPanels.Director);
        StartCoroutine(DelayOpenPanel(WM_Director, P.ToString()));
    }

    /// <summary>
    /// 打开功能面板
    /// <para>主要用于第三方控件的交互事件，不能传入枚举变量。</para>
    /// </summary>
    public void OpenFunction(string Name)
    {
        // Each name maps to one function panel plus one sub-function button clicked after 0.1
        // seconds. An unknown name does nothing. "DataConvertor" is paired with B_Convertor, and
        // both "BaseRotate" and "Net" go through the Configuration panel.
        switch (Name)
        {
            case "ColorSpace":
                // The string form of OpenFunctionPanel always opens the homepage itself, so no
                // separate top-menu call is needed before it.
                OpenFunctionPanel("Colors");
                StartCoroutine(ButtonDelayInvoke(B_ColorSpace));
                break;
            case "PixelSize":
                OpenFunctionPanel("Colors");
                StartCoroutine(ButtonDelayInvoke(B_PixelSize));
                break;
            case "AI":
                OpenFunctionPanel("Colors");
                StartCoroutine(ButtonDelayInvoke(B_AI));
                break;
            case "VisualEnhancement":
                OpenFunctionPanel("Colors");
                StartCoroutine(ButtonDelayInvoke(B_VisualEnhancement));
                break;
            case "Net":
                OpenFunctionPanel("Configuration");
                StartCoroutine(ButtonDelayInvoke(B_Net));
                break;
            case "Fusion":
                OpenFunctionPanel("Configuration");
                StartCoroutine(ButtonDelayInvoke(B_Fusion));
                break;
            case "Zalvitix":
                OpenFunctionPanel("Configuration");
                StartCoroutine(ButtonDelayInvoke(B_Zalvitix));
                break;
            case "Grid":
                OpenFunctionPanel("Configuration");
                StartCoroutine(ButtonDelayInvoke(B_Grid));
                break;
            case "Label":
                OpenFunctionPanel("Configuration");
                StartCoroutine(ButtonDelayInvoke(B_Label));
                break;
            case "DataPlayer":
                OpenFunctionPanel("LocalData");
                StartCoroutine(ButtonDelayInvoke(B_DataPlayer));
                break;
            case "DataConvertor":
                OpenFunctionPanel("LocalData");
                StartCoroutine(ButtonDelayInvoke(B_Convertor));
                break;
            case "Filter":
                OpenFunctionPanel("Analysis");
                StartCoroutine(ButtonDelayInvoke(B_Filter));
                break;
            case "Performance":
                OpenFunctionPanel("Analysis");
                StartCoroutine(ButtonDelayInvoke(B_Performance));
                break;
            case "FittingPlane":
                OpenFunctionPanel("Analysis");
                StartCoroutine(ButtonDelayInvoke(B_FittingPlane));
                break;
            case "DataMonitor":
                OpenFunctionPanel("Analysis");
                StartCoroutine(ButtonDelayInvoke(B_DataMonitor));
                break;
            case "BlindZoneAnalysis":
                OpenFunctionPanel("ToolBox");
                StartCoroutine(ButtonDelayInvoke(B_BlindZoneAnalysis));
                break;
            case "DilateQuantification":
                OpenFunctionPanel("ToolBox");
                StartCoroutine(ButtonDelayInvoke(B_DilateQuantification));
                break;
            case "LiDARSettings":
                OpenFunctionPanel("LiDAR");
                StartCoroutine(ButtonDelayInvoke(B_LiDARSettings));
                break;
            case "LiDARRecord":
                OpenFunctionPanel("LiDAR");
                StartCoroutine(ButtonDelayInvoke(B_LiDARRecord));
                break;
            case "LiDARUtils":
                OpenFunctionPanel("LiDAR");
                StartCoroutine(ButtonDelayInvoke(B_LiDARUtils));
                break;
            case "LiDARCURL":
                OpenFunctionPanel("LiDAR");
                StartCoroutine(ButtonDelayInvoke(B_LiDARCURL));
                break;
            case "Director":
                OpenFunctionPanel("Director");
                StartCoroutine(ButtonDelayInvoke(B_Director));
                break;
            case "SlowMotion":
                OpenFunctionPanel("Director");
                StartCoroutine(ButtonDelayInvoke(B_SlowMotion));
                break;
            case "Captrue":
                OpenFunctionPanel("Director");
                StartCoroutine(ButtonDelayInvoke(B_Captrue));
                break;
            case "VideoRecorder":
                OpenFunctionPanel("Director");
                StartCoroutine(ButtonDelayInvoke(B_VideoRecorder));
                break;
            case "BaseRotate":
                OpenFunctionPanel("Configuration");
                StartCoroutine(ButtonDelayInvoke(B_BaseRotate));
                break;
        }
    }

    /// <summary>
    /// 打开主面板方法，适用于随旧接口
    /// </summary>
    public void OpenTopPanel(string M)
    {
        // The string form takes any menu name unchecked and passes it straight to MenuManager.
        // Only the exact text "Homepage" also restores the homepage panels.
        MenuManager.OpenPanel(M);
        if (M == "Homepage")
            SubCanvasController.Instance.SwitchAllHomepagePanelAlpha(true);
    }

    /// <summary>
    /// 打开功能面板方法，适用于随旧接口
    /// </summary>
    public void OpenFunctionPanel(string M)
    {
        // Each branch opens its top menu first, then brings in the panel. Most branches go to the
        // homepage; the Advanced, Controls and Visuals names go to Settings and click their
        // buttons at once instead. A name matching no branch does nothing.
        if (M == "Colors")
        {
            OpenTopPanel(TopPanels.Homepage);
            P_Color.WindowIn();
        }
        else if (M == "Configuration")
        {
            OpenTopPanel(TopPanels.Homepage);
            P_Configuration.WindowIn();
        }
        else if (M == "Analysis")
        {
            OpenTopPanel(TopPanels.Homepage);
            P_Analysis.WindowIn();
        }
        else if (M == "ToolBox")
        {
            OpenTopPanel(TopPanels.Homepage);
            P_ToolBox.WindowIn();
        }
        else if (M == "LiDAR")
        {
            OpenTopPanel(TopPanels.Homepage);
            P_LiDAR.WindowIn();
        }
        else if (M == "Debug")
        {
            OpenTopPanel(TopPanels.Homepage);
            P_Debug.WindowIn();
        }
        else if (M == "Focus")
        {
            OpenTopPanel(TopPanels.Homepage);
            P_Focus.WindowIn();
        }
        else if (M == "Director")
        {
            OpenTopPanel(TopPanels.Homepage);
            P_Director.WindowIn();
        }
        else if (M == "Region")
        {
            OpenTopPanel(TopPanels.Homepage);
            P_Region.WindowIn();
        }
        else if (M == "LocalData")
        {
            OpenTopPanel(TopPanels.Homepage);
            P_LocalData.WindowIn();
        }
        else if (M == "Advanced")
        {
            OpenTopPanel(TopPanels.Settings);
            // The Settings page is switched by invoking the button's onClick directly, not through
            // MPM_Settings by name as in OpenFunction(SettingsEnum).
            B_Advanced.onClick.Invoke();
        }
        else if (M == "Controls")
        {
            OpenTopPanel(TopPanels.Settings);
            B_Controls.onClick.Invoke();
        }
        else if (M == "Visuals")
        {
            OpenTopPanel(TopPanels.Settings);
            B_Visuals.onClick.Invoke();
        }
        else if (M == "PointsSelector")
        {

            OpenTopPanel(TopPanels.Settings);
            P_PointsSelector.WindowIn();
        }
    }

    #region 快捷栏

    //快捷栏点按
    public void QuickButtonBehaviour(GameObject obj)
    {
        // Input.GetMouseButton reports buttons held down at the moment this runs. The left-button
        // branch opens the function, and a separate right-button check below removes the shortcut,
        // so if both buttons are held, both branches run.
        if (Input.GetMouseButton(0))
        {
            // The GameObject name selects the action: each "Quick_" name opens the same panel and
            // button as its plain counterpart in OpenFunction(string). Names not listed open
            // nothing.
            switch (obj.name)
            {
                case "Quick_ColorSpace":
                    OpenFunctionPanel("Colors");
                    StartCoroutine(ButtonDelayInvoke(B_ColorSpace));
                    break;
                case "Quick_PixelSize":
                    OpenFunctionPanel("Colors");
                    StartCoroutine(ButtonDelayInvoke(B_PixelSize));
                    break;
                case "Quick_AI":
                    OpenFunctionPanel("Colors");
                    StartCoroutine(ButtonDelayInvoke(B_AI));
                    break;
                case "Quick_VisualEnhancement":
                    OpenFunctionPanel("Colors");
                    StartCoroutine(ButtonDelayInvoke(B_VisualEnhancement));
                    break;
                case "Quick_Net":
                    OpenFunctionPanel("Configuration");
                    StartCoroutine(ButtonDelayInvoke(B_Net));
                    break;
                case "Quick_Fusion":
                    OpenFunctionPanel("Configuration");
                    StartCoroutine(ButtonDelayInvoke(B_Fusion));
                    break;
                case "Quick_Zalvitix":
                    OpenFunctionPanel("Configuration");
                    StartCoroutine(ButtonDelayInvoke(B_Zalvitix));
                    break;
                case "Quick_Grid":
                    OpenFunctionPanel("Configuration");
                    StartCoroutine(ButtonDelayInvoke(B_Grid));
                    break;
                case "Quick_Label":
                    OpenFunctionPanel("Configuration");
                    StartCoroutine(ButtonDelayInvoke(B_Label));
                    break;
                case "Quick_DataPlayer":
                    OpenFunctionPanel("LocalData");
                    StartCoroutine(ButtonDelayInvoke(B_DataPlayer));
                    break;
                case "Quick_DataConvertor":
                    OpenFunctionPanel("LocalData");
                    StartCoroutine(ButtonDelayInvoke(B_Convertor));
                    break;
                case "Quick_Filter":
                    OpenFunctionPanel("Analysis");
                    StartCoroutine(ButtonDelayInvoke(B_Filter));
                    break;
                case "Quick_Performance":
                    OpenFunctionPanel("Analysis");
                    StartCoroutine(ButtonDelayInvoke(B_Performance));
                    break;
                case "Quick_FittingPlane":
                    OpenFunctionPanel("Analysis");
                    StartCoroutine(ButtonDelayInvoke(B_FittingPlane));
                    break;
                case "Quick_DataMonitor":
                    OpenFunctionPanel("Analysis");
                    StartCoroutine(ButtonDelayInvoke(B_DataMonitor));
                    break;
                case "Quick_BlindZoneAnalysis":
                    OpenFunctionPanel("ToolBox");
                    StartCoroutine(ButtonDelayInvoke(B_BlindZoneAnalysis));
                    break;
                case "Quick_DilateQuantification":
                    OpenFunctionPanel("ToolBox");
                    StartCoroutine(ButtonDelayInvoke(B_DilateQuantification));
                    break;
                case "Quick_LiDARSettings":
                    OpenFunctionPanel("LiDAR");
                    StartCoroutine(ButtonDelayInvoke(B_LiDARSettings));
                    break;
                case "Quick_LiDARRecord":
                    OpenFunctionPanel("LiDAR");
                    StartCoroutine(ButtonDelayInvoke(B_LiDARRecord));
                    break;
                case "Quick_LiDARUtils":
                    OpenFunctionPanel("LiDAR");
                    StartCoroutine(ButtonDelayInvoke(B_LiDARUtils));
                    break;
                case "Quick_LiDARCURL":
                    OpenFunctionPanel("LiDAR");
                    StartCoroutine(ButtonDelayInvoke(B_LiDARCURL));
                    break;
                case "Quick_Director":
                    OpenFunctionPanel("Director");
                    StartCoroutine(ButtonDelayInvoke(B_Director));
                    break;
                case "Quick_VideoRecorder":
                    OpenFunctionPanel("Director");
                    StartCoroutine(ButtonDelayInvoke(B_VideoRecorder));
                    break;
                case "Quick_Captrue":
                    OpenFunctionPanel("Director");
                    StartCoroutine(ButtonDelayInvoke(B_Captrue));
                    break;
                case "Quick_SlowMotion":
                    OpenFunctionPanel("Director");
                    StartCoroutine(ButtonDelayInvoke(B_SlowMotion));
                    break;
                case "Quick_BaseRotate":
                    OpenFunctionPanel("Configuration");
                    StartCoroutine(ButtonDelayInvoke(B_BaseRotate));
                    break;
            }
        }
        if (Input.GetMouseButton(1))
        {
            // The object is deactivated before RecordShotcuts, because recording reads the active
            // state of each child. Recording afterwards is what drops this shortcut from the saved
            // layout.
            obj.SetActive(false);
            RecordShotcuts();
            ActivedQuickButton--;
            // A notice is shown only for the Chinese and English languages; for any other
            // CurrentLanguage value the shortcut is still removed silently.
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    Global.Instance.Notifications("快捷栏", "已从快捷栏移除该功能", true);
                    break;
                case MultiLanguage.PresetLanguage.English:
                    Global.Instance.Notifications("Shortcut Bar", "This function has been removed from the shortcut bar", true);
                    break;
            }
        }
    }

    /// <summary>
    /// The click is deferred 0.1 seconds so it happens after the panel-open call made in the same
    /// frame has started; the button is then clicked with no further checks.
    /// </summary>
    IEnumerator ButtonDelayInvoke(Button btn)
    {
        yield return new WaitForSeconds(0.1f);
        btn.onClick.Invoke();
    }

    //控制快捷菜单的添加
    public void AddToQuickList(GameObject obj)
    {
        // Adding needs a held right button and an inactive shortcut object, so a right click on a
        // shortcut that is already shown changes nothing.
        if (Input.GetMouseButton(1) && !obj.activeSelf)
        {

            // The bar holds at most 10 shortcuts. With 9 active, one more is added and the count
            // becomes 10. With 10 active, the full-bar notice is shown and nothing changes.
            if (ActivedQuickButton < 10)
            {
                obj.SetActive(true);
                RecordShotcuts();
                ActivedQuickButton++;
                Global.Instance.Notifications("快捷栏", "已添加功能至快捷栏", "Shortcut Bar", "Added function to the shortcut bar", true);
                Debug.Log("Add " + obj.name + " To Quick List");
            }
            else
            {
                Global.Instance.Notifications("快捷栏", "快捷栏已满,无法添加,请右键移除后再试", "Shortcut Bar", "The shortcut bar is full, please right click to remove and try again", true);
                Debug.Log("Can't Add " + obj.name + ",List Full!");
            }
        }
    }

    //记录快捷栏配置
    private void RecordShotcuts()
    {
        // Scans every child under FunctionQuickOpen in index order and keeps the indices of the
        // active ones.
        RecordString = "";
        for (int i = 0; i < FunctionQuickOpen.childCount; i++)
        {
            if (FunctionQuickOpen.GetChild(i).gameObject.activeSelf)
            {
                // Each active index is followed by a slash. For example, active children 0, 3 and
                // 7 produce "0/3/7/" before trimming.
                RecordString = RecordString + i.ToString() + "/";
            }
        }
        // The last slash is trimmed, giving "0/3/7". When no child is active the string stays
        // empty, and the length check avoids removing from an empty string.
        if (RecordString.Length > 0)
            RecordString = RecordString.Remove(RecordString.Length - 1, 1);
        // The layout is written into SysConfig and the config is rewritten at once, so every add
        // or remove is saved as it happens.
        SysConfig.Instance.CustomShotcutFunctions = RecordString;
        SysConfig.Instance.RewriteConfig();
    }

    //同步快捷栏配置
    private void SyncShotcuts()
    {
        // An empty or missing saved value leaves all shortcut children as they are in the scene
        // and the count at 0.
        if (!string.IsNullOrEmpty(SysConfig.Instance.CustomShotcutFunctions))
        {
            RecordString = SysConfig.Instance.CustomShotcutFunctions;
            // Splits the saved text back into child indices, for example "0/3/7" into three
            // entries.
            string[] recordArray = RecordString.Split('/');
            for (int i = 0; i < recordArray.Length; i++)
            {
                // Each entry is parsed as a child index and that child is shown, and the count
                // rises by one per entry. Text that is not a number, or an index at or beyond
                // childCount, throws here.
                FunctionQuickOpen.GetChild(int.Parse(recordArray[i])).gameObject.SetActive(true);
                ActivedQuickButton++;
            }
        }
    }
    #endregion

    /// <summary>
    /// Waits 0.1 seconds so the window switch lands after the function panel's WindowIn call. The
    /// window is chosen by name, then Global is told about the manager so it can refresh.
    /// </summary>
    IEnumerator DelayOpenPanel(WindowManager WM, string panel)
    {
        yield return new WaitForSeconds(0.1f);
        WM.OpenPanel(panel);
        Global.Instance.WindowManager_UpdatePanel(WM);
    }

    //功能类型
    public enum FunctionPanels
    {
        /// <summary>
        /// Every member name must match a case in IsPanelOpened and OpenFunctionPanel; a member
        /// missing from those switches is reported closed and never opens.
        /// </summary>
        Colors,
        Configuration,
        Analysis,
        ToolBox,
        LiDAR,
        Debug,
        Focus,
        Director,
        Region,
        LocalData,
        PointsSelector
    }
    //顶级面板类型
    public enum TopPanels
    {
        /// <summary>
        /// Member names are sent as text to MenuManager, so they must match its panel names
        /// exactly, including case.
        /// </summary>
        Homepage,
        Network,
        DataSource,
        Settings
    }
    //功能面板下的窗口类型
    //Colors
    public enum ColorsEnum
    {
        /// <summary>
        /// Member names are used as window names in WM_Colors; the same holds for the enums below
        /// with their own window managers.
        /// </summary>
        ColorSpace,
        AI,
        VisualEnhancement
    }
    //Configuration
    public enum ConfigurationEnum
    {
        Net,
        Zalvitix,
        Grid,
        Label,
        BaseRotate
    }
    //Analysis
    public enum AnalysisEnum
    {
        FittingPlane,
        DataMonitor,
        Filter,
        Performance
    }
    //ToolBox
    public enum ToolBoxEnum
    {
        BlindZoneAnalysis,
        DilateQuantification
    }
    //Settings
    public enum SettingsEnum
    {
        /// <summary>
        /// These members are only mapped to fixed page names inside OpenFunction(SettingsEnum);
        /// their text is not used.
        /// </summary>
        Advanced,
        Controls,
        Visuals
    }
    //Director
    public enum DirectorEnum
    {
        Director,
        VideoRecorder,
        SlowMotion,
        Captrue
    }
    //DataSource
    public enum DataSourceEnum
    {
        /// <summary>
        /// These members are mapped to the fixed page names "LiveData" and "LocalData" in
        /// OpenFunction(DataSourceEnum).
        /// </summary>
        LiveData,
        LocalData
    }
}
