// The saved scene's content for start-up, settings and the main UI: the modal windows and
// notification Global indexes, the widgets GlobalRef holds (selector items, slider ranges, the events
// the designers wired to Global), PanelState's panels, windows and shortcut bar, the sub-canvases,
// the resolution and language selectors, and the "ShiftCanvas" object Global finds by name.
using System;
using System.Collections.Generic;
using System.Linq;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CustomDropdown = Michsky.UI.ModernUIPack.CustomDropdown;
using NotificationManager = Michsky.UI.ModernUIPack.NotificationManager;
using UIGradient = Michsky.UI.ModernUIPack.UIGradient;
using WindowManager = Michsky.UI.ModernUIPack.WindowManager;

static class SceneMain
{
    /// <summary>The colour-mode selector's entries in their order, as the ColorMode each selects (Global.Start maps 1 and 2 the same way).</summary>
    static readonly int[] ColorModeOfEntry = { 0, 2, 1, 3, 4 };

    /// <summary>The function panels (FunctionPanels order) and the sub-function windows each one's window manager holds.</summary>
    static readonly (string panel, string cg, string[] windows)[] Panels =
    {
        ("Colors", "CG_Color", new[] { "ColorSpace", "PixelSize", "AI", "VisualEnhancement" }),
        ("Configuration", "CG_Configuration", new[] { "Net", "Fusion", "Zalvitix", "Grid", "Label", "BaseRotate" }),
        ("Analysis", "CG_Analysis", new[] { "FittingPlane", "DataMonitor", "Filter", "Performance" }),
        ("ToolBox", "CG_ToolBox", new[] { "BlindZoneAnalysis", "DilateQuantification" }),
        ("LiDAR", "CG_LiDAR", new[] { "LiDARSettings", "LiDARRecord", "LiDARUtils", "LiDARCURL" }),
        ("Debug", "CG_Debug", new string[0]),
        ("Focus", "CG_Focus", new string[0]),
        ("Director", "CG_Director", new[] { "Director", "VideoRecorder", "SlowMotion", "Captrue" }),
        ("Region", "CG_Region", new string[0]),
        ("LocalData", "CG_LocalData", new[] { "DataPlayer", "Convertor" }),
        ("PointsSelector", "CG_PointsSelector", new string[0]),
    };

    /// <summary>The shortcut bar's children in order; the saved "0/3/7" lists indices into it.</summary>
    static readonly string[] Shortcuts =
    {
        "ColorSpace", "PixelSize", "AI", "VisualEnhancement", "Net", "Fusion", "Zalvitix", "Grid", "Label", "DataPlayer",
        "DataConvertor", "Filter", "Performance", "FittingPlane", "DataMonitor", "BlindZoneAnalysis", "DilateQuantification",
        "LiDARSettings", "LiDARRecord", "LiDARUtils", "LiDARCURL", "Director", "VideoRecorder", "Captrue", "SlowMotion", "BaseRotate",
    };

    /// <summary>
    /// Builds every widget under the one ShiftCanvas object and wires each one to its handler. The
    /// three helpers at the end run last because SetupLanguage reads the NetTypeSelector made here
    /// and finds the Exit modal by its child index.
    /// </summary>
    [SceneSetup]
    static void Setup(SceneBuilder b)
    {
        // Most listeners below capture g and r, so every callback reaches these same two
        // instances.
        Global g = b.Get<Global>();
        GlobalRef r = b.Get<GlobalRef>();

        // The canvas Global finds by name, with the Shift canvas parts MultiLanguage and the panels use.
        GameObject shift = b.Named("ShiftCanvas");
        // Canvas and GraphicRaycaster are what let the UI components under this object draw and
        // receive pointer clicks.
        shift.AddComponent<Canvas>();
        shift.AddComponent<GraphicRaycaster>();
        shift.AddComponent<CanvasManager>();
        // AddComponent returns the new component, so MultiLanguage.ShiftCanvas holds the
        // EditorDemoPositionFix on this canvas object.
        b.Get<MultiLanguage>().ShiftCanvas = shift.AddComponent<EditorDemoPositionFix>();

        // Colour presets (textures and dropdown icons) and the 30 single colours, 128x8 as the preview sprite needs.
        g.textures = Enumerable.Range(0, 18).Select(i => new Texture2D(128, 8) { name = "Preset" + i }).ToArray();
        // Sprites are made in the same order as the textures, so sprite i shows preset i. The rect
        // covers the whole 128x8 texture, and Sprite.Create needs the rect to stay inside it.
        g.textures_sprite = g.textures.Select(t => Sprite.Create(t, new Rect(0, 0, 128, 8), new Vector2(0.5f, 0.5f))).ToArray();
        // The 30 entries match the 0 to 29 range given to the single-colour slider further down.
        g.PureColors = Enumerable.Range(0, 30).Select(i => new Texture2D(128, 8) { name = "Pure" + i }).ToArray();
        UIHandlers ui = b.Get<UIHandlers>();
        // Only the reference is assigned, so UIHandlers and Global share one preset array.
        ui.textures = g.textures;
        ui.fontSizes = b.Widget<TMP_Dropdown>("FontSizes", ui.transform);
        // FontSizeDropdown further down reads these options, so this list must be filled before
        // that loop runs.
        ui.fontSizes.AddOptions(new List<string> { "3", "4", "5", "6", "8", "10", "12", "14", "16", "18", "20", "24", "36" });
        // The listener ignores the new value and passes the dropdown itself, as the two toggles
        // below do, so each handler reads the widget's current state.
        ui.fontSizes.onValueChanged.AddListener(v => ui.FontSizeChange(ui.fontSizes));
        ui.showGrid = b.Widget<Toggle>("ShowGrid", ui.transform);
        ui.showGrid.onValueChanged.AddListener(on => ui.ShowGrid(ui.showGrid));
        ui.alignLabelsToggle = b.Widget<Toggle>("AlignLabels", ui.transform);
        ui.alignLabelsToggle.onValueChanged.AddListener(on => ui.AlignLabels(ui.alignLabelsToggle));

        // Modal windows in the order Global indexes them: 4 exit, 8 root password, 9 quit reason, 11 fusion.
        r.ModalWindowsGroups = b.Named("ModalWindows", shift.transform).transform;
        // Modal parents each window under ModalWindowsGroups in turn, so About is child 0 and Exit
        // is child 4. SetupLanguage reads that index back with GetChild(4).
        string[] modalNames = { "About", "Help", "Shortcuts", "Reload", "Exit", "Record", "Convert", "Firmware", "Password", "QuitReason", "Terminal", "Fusion" };
        foreach (string n in modalNames) Modal(b, n, r.ModalWindowsGroups);
        // DevelopmentInfo is parented to the canvas, outside ModalWindowsGroups, so it does not
        // shift the child indices of the twelve windows above.
        r.DevelopmentInfo = Modal(b, "DevelopmentInfo", shift.transform);
        r.DevelopmentInfo.descriptionText = "Version UnknownVersion, released UnknownRT";

        // The one notification: its frame's two gradient children are recoloured per notification.
        r.UniversalNotification = b.Widget<NotificationManager>("UniversalNotification", shift.transform);
        Transform frame = b.Named("Frame", r.UniversalNotification.transform).transform;
        b.Widget<UIGradient>("Gradient0", frame);
        b.Widget<UIGradient>("Gradient1", frame);
        r.ShowColorSettingButton = b.Widget<Image>("ShowColorSetting", shift.transform);
        r.ShowColorSettingButton.gameObject.AddComponent<UIGradient>();

        // Colour scheme widgets.
        r.ColorModeSelector = Selector(b, "ColorModeSelector", shift.transform, new[] { "Preset Gradient", "DIY Gradient", "Pure Mode", "Custom Types", "Camera Mode" }, k => g.Color_ChangeColorMode(ColorModeOfEntry[k]));
        // The entry index is passed straight through, so "Reflectance" is render mode 0 and "Axial
        // Direction" is mode 10.
        r.RenderModeSelector = Selector(b, "RenderModeSelector", shift.transform, new[] { "Reflectance", "Intensity", "Distance", "Channel", "Scanline", "Index", "ROI", "Facet", "Entire Sequence", "Scanline Sequence", "Axial Direction" }, k => g.Color_ChangeRenderMode(k));
        r.Mode_CustomGradient = Selector(b, "Mode_CustomGradient", shift.transform, Enumerable.Range(0, 6).Select(i => "Custom " + i).ToArray(), k => ColorManager.Instance.Color_ChangeCustomGradient(k));
        r.Mode_FixedMulticolor = b.Widget<CustomDropdown>("Mode_FixedMulticolor", shift.transform);
        // One item per preset texture, 18 in all. They are named "0" to "17" and show the sprite
        // with the same index.
        for (int i = 0; i < g.textures.Length; i++)
        {
            var item = new CustomDropdown.Item { itemName = i.ToString(), itemIcon = g.textures_sprite[i] };
            item.OnItemSelection.AddListener(() => g.Color_ChangeTextureByDropDown(0));
            r.Mode_FixedMulticolor.dropdownItems.Add(item);
        }
        r.Mode_FixedSingleColor = b.Widget<Slider>("Mode_FixedSingleColor", shift.transform);
        // With wholeNumbers set and the minimum left at the Slider default of 0, the handle stops
        // on 30 positions, one per PureColors entry.
        r.Mode_FixedSingleColor.maxValue = 29;
        r.Mode_FixedSingleColor.wholeNumbers = true;
        // The Slider moves this rect to show its value. The child made by Named must carry a
        // RectTransform, or the cast throws.
        r.Mode_FixedSingleColor.handleRect = (RectTransform)b.Named("Handle", r.Mode_FixedSingleColor.transform).transform;
        r.Mode_FixedSingleColor.handleRect.gameObject.AddComponent<UIGradient>();
        b.Widget<UIGradient>("HandleGradient", r.Mode_FixedSingleColor.handleRect);
        r.Mode_FixedSingleColor.onValueChanged.AddListener(v => g.Color_ChangePureColor(0));

        // Range, decay, size and background sliders with the ranges their saved values need.
        r.IntensityRangeLimitSlider = b.Slider("IntensityRangeLimitSlider", shift.transform, 1, 65536, true, sm => g.Color_SetRangeLimit(sm));
        r.DistanceRangeLimitSlider = b.Slider("DistanceRangeLimitSlider", shift.transform, 1, 500, false, sm => g.Color_SetDistanceLimit(sm));
        r.BGIntensitySlider = b.Slider("BGIntensitySlider", shift.transform, 0, 10, false, sm => g.Color_SetBGIntensity(sm));
        // The pixel-size ceiling is taken from MeshesManager.MAX_PC_SIZE rather than a literal, so
        // it follows that constant.
        r.PixelSizeSlider = b.Slider("PixelSizeSlider", shift.transform, 0, MeshesManager.MAX_PC_SIZE, false, sm => g.Color_ChangePixelSize());
        r.DynamicPointsDecaySlider = b.Slider("DynamicPointsDecaySlider", shift.transform, 0, 20, true, sm => g.Advanced_DynamicPointsDecay());
        r.StaticPointsDecaySlider = b.Slider("StaticPointsDecaySlider", shift.transform, 0, 200, true, sm => g.Advanced_StaticPointsDecay());
        r.IntensityRangeLimitValue = b.Field("IntensityRangeLimitValue", shift.transform, f => g.Color_SetRangeLimit(f));
        r.DistanceRangeLimitValue = b.Field("DistanceRangeLimitValue", shift.transform, f => g.Color_SetDistanceLimit(f));

        // Network fields and switches.
        r.LiDARIPInputField = b.Field("LiDARIPInputField", shift.transform, f => g.Net_PointCloudIP());
        r.LiDARPortInputField = b.Field("LiDARPortInputField", shift.transform, f => g.Net_PointCloudPort());
        r.LiDARIPInputField_Secondary = b.Field("LiDARIPInputField_Secondary", shift.transform, f => g.Net_PointCloudIP_Secondary());
        r.LiDARPortInputField_Secondary = b.Field("LiDARPortInputField_Secondary", shift.transform, f => g.Net_PointCloudPort_Secondary());
        r.PointCloudBufferInputField = b.Field("PointCloudBufferInputField", shift.transform, f => g.Net_PointCloudBuffer());
        r.ZalvitixIPInputField = b.Field("ZalvitixIPInputField", shift.transform, f => g.Net_ZalvitixIP());
        r.ZalvitixPortInputField = b.Field("ZalvitixPortInputField", shift.transform, f => g.Net_ZalvitixPort());
        // The index goes straight to Net_SwitchNetType, so the first entry passes 0 and WebSocket
        // passes 2. SetupLanguage attaches translated titles to this selector in the same order.
        r.NetTypeSelector = Selector(b, "NetTypeSelector", shift.transform, new[] { "UDP LivoxSCI", "UDP", "WebSocket" }, k => g.Net_SwitchNetType(k));
        // Unlike the other switches, this one calls ws_script.Instance rather than Global, and
        // passes the switch state.
        r.NetSwitch = b.Switch("NetSwitch", shift.transform, on => ws_script.Instance.EnableLiDARConnection(on));

        // View options.
        r.SlowFlightLengthInputField = b.Field("SlowFlightLengthInputField", shift.transform, f => g.Advanced_SlowFlightLength());
        r.FastFlightLengthInputField = b.Field("FastFlightLengthInputField", shift.transform, f => g.Advanced_FastFlightLength());
        r.PWInputField = b.Field("PWInputField", shift.transform, f => g.PW_EnterPW());
        // The Password content type makes the field mask what is typed. The field needs its
        // textComponent assigned before it can show any text.
        r.PWInputField.contentType = TMP_InputField.ContentType.Password;
        r.PWInputField.textComponent = b.Widget<TextMeshProUGUI>("Text", r.PWInputField.transform);
        // The entry index is passed, not the frame rate, so "Unlimited" arrives as 5 and "60" as
        // 1.
        r.TargetFPSSelector = Selector(b, "TargetFPSSelector", shift.transform, new[] { "30", "60", "120", "144", "240", "Unlimited" }, k => g.Advanced_ChangeTargetFrameRate(k));
        r.AntiAliasingSelector = Selector(b, "AntiAliasingSelector", shift.transform, new[] { "Off", "FXAA", "SMAA", "TAA" }, k => g.Advanced_AntiAliasing(k));
        r.BloomSwitch = b.Switch("BloomSwitch", shift.transform, on => g.Advanced_Bloom(on));
        r.TranslucentSwitch = b.Switch("TranslucentSwitch", shift.transform, on => g.Advanced_TranslucentEffect(on));
        r.GridSwitch = b.Switch("GridSwitch", shift.transform, on => g.Grid_ShowAndCloseGrid(on));
        r.FontSizeDropdown = b.Widget<CustomDropdown>("FontSizeDropdown", shift.transform);
        // The items are built from ui.fontSizes, which was filled earlier in this method, so both
        // font-size lists always hold the same 13 sizes in the same order.
        foreach (string s in ui.fontSizes.options.Select(o => o.text))
        {
            var item = new CustomDropdown.Item { itemName = s };
            // Every item passes the whole dropdown, so the handler reads the selection from the
            // dropdown and not from the item.
            item.OnItemSelection.AddListener(() => g.Label_ChangeFontSize(r.FontSizeDropdown));
            r.FontSizeDropdown.dropdownItems.Add(item);
        }

        // Widgets that pass themselves to their handler (set/show by object name).
        b.Slider("FieldOfView", shift.transform, 30, 150, false, sm => g.Advanced_FieldOfView(sm));
        b.Slider("MouseSensitivity", shift.transform, 1, 200, true, sm => g.Advanced_MouseSensitivity(sm));
        b.Slider("KeyboardSensitivity", shift.transform, 1, 200, true, sm => g.Advanced_KeyboardSensitivity(sm));
        b.Slider("AccelerateSensitivity", shift.transform, 1, 10, false, sm => g.Advanced_AccelerateSensitivity(sm));
        b.Slider("BackgroundGrayScale", shift.transform, 0, 1, false, sm => g.Advanced_BackgroundGrayScale(sm));
        b.Field("FrameAveraging", shift.transform, f => g.Advanced_SettingFrameAveraging(f));
        b.Field("NoiseThreshold", shift.transform, f => g.Advanced_SettingNoiseThreshold(f));
        // The variable is declared before the call that assigns it because the lambda must pass
        // the switch itself. The closure captures the variable, so by the time the switch fires it
        // holds the SwitchManager that b.Switch returned. The same holds for pluto and hide.
        SwitchManager logo = null;
        logo = b.Switch("HideLogoSwitch", shift.transform, on => g.Advanced_HideLogoSwitch(logo));
        SwitchManager pluto = null, hide = null;
        pluto = b.Switch("PlutoSwitch", shift.transform, on => g.Advanced_SwitchPlutoMode(pluto));
        // Only turning this switch on calls the handler; turning it off does nothing here.
        hide = b.Switch("HideUISwitch", shift.transform, on => { if (on) g.Advanced_HideUISwitch(hide); });
        b.Switch("FPSSwitch", shift.transform, on => g.Advanced_FPSCounter(on));
        b.Switch("PivotSwitch", shift.transform, on => g.Advanced_CameraCenterMarker(on));
        b.Switch("ExhibitionSwitch", shift.transform, on => g.Advanced_ExhibitionMode(on));
        b.Switch("SDKLogSwitch", shift.transform, on => g.Advanced_SDKLog(on));
        b.Switch("DynamicPointsOnlySwitch", shift.transform, on => g.Advanced_DynamicPointsOnly(on));
        // This is the only switch in this method given an initial state.
        b.Switch("BoundingBoxSwitch", shift.transform, on => g.Advanced_BoundingBoxSwitch(on)).isOn = true;

        // The highlight button of the points selector: child 0 shown when off, child 1 when on.
        g.HighlightButton = b.Named("HighlightButton", shift.transform).transform;
        // Creation order fixes the child indices named above: Off is made first. Only On is
        // deactivated at start.
        b.Widget<CanvasGroup>("Off", g.HighlightButton);
        b.Widget<CanvasGroup>("On", g.HighlightButton).gameObject.SetActive(false);

        SetupPanels(b, g, shift.transform);
        SetupScreen(b, shift.transform);
        SetupLanguage(b, r, shift.transform);
    }

    /// <summary>PanelState's top menus, function panels (content CanvasGroup under a FriendsPanelManager, window manager first inside), buttons and shortcut bar.</summary>
    static void SetupPanels(SceneBuilder b, Global g, Transform canvas)
    {
        PanelState ps = b.Get<PanelState>();
        ps.MenuManager = Menu(b, "MenuManager", canvas, "Homepage", "Network", "DataSource", "Settings");
        ps.MPM_Settings = Menu(b, "MPM_Settings", canvas, "Advanced", "Controls", "Visuals");
        ps.MPM_DataSource = Menu(b, "MPM_DataSource", canvas, "LiveData", "LocalData");
        Transform home = b.Named("Homepage", canvas).transform;
        // Panels are built in the order of the Panels table, each as Panel_<name> under the
        // Homepage object.
        foreach (var (panel, cg, windows) in Panels)
        {
            GameObject p = b.Named("Panel_" + panel, home);
            p.AddComponent<FriendsPanelManager>();
            CanvasGroup content = b.Widget<CanvasGroup>("Content", p.transform);
            // Each panel's content starts fully transparent.
            content.alpha = 0;
            // Reflection fills the PanelState field named in the table's second column. GetField
            // finds only public fields, and with no null check a missing name throws
            // NullReferenceException during setup.
            typeof(PanelState).GetField(cg).SetValue(ps, content);
            WindowManager wm = b.Widget<WindowManager>("WindowManager", content.transform);
            foreach (string w in windows)
            {
                // Each window is a child of the window manager with its own Content child. It is
                // registered under the same name that its button later passes to OpenPanel.
                GameObject win = b.Named(w, wm.transform);
                b.Named("Content", win.transform);
                wm.windows.Add(new WindowManager.WindowItem { windowName = w, windowObject = win });
                // The sub-function button opens its window, and the frame follows its size.
                Button button = b.Widget<Button>("B_" + w, p.transform);
                // The foreach variable w is fresh on every iteration, so each button opens its own
                // window. WindowManager_UpdatePanel runs after the window has switched.
                button.onClick.AddListener(() => { wm.OpenPanel(w); g.WindowManager_UpdatePanel(wm); });
                // The B_ and WM_ fields are optional: the null-conditional operator skips any name
                // PanelState does not declare.
                typeof(PanelState).GetField("B_" + w)?.SetValue(ps, button);
            }
            typeof(PanelState).GetField("WM_" + panel)?.SetValue(ps, wm);
        }
        // These buttons open the MPM_Settings panels made by Menu above, so the three names must
        // match the ones passed there.
        foreach (string s in new[] { "Advanced", "Controls", "Visuals" })
        {
            Button button = b.Widget<Button>("B_" + s, canvas);
            button.onClick.AddListener(() => ps.MPM_Settings.OpenPanel(s));
            // This line has no null check, so PanelState must declare B_Advanced, B_Controls and
            // B_Visuals.
            typeof(PanelState).GetField("B_" + s).SetValue(ps, button);
        }
        ps.FunctionQuickOpen = b.Named("FunctionQuickOpen", canvas).transform;
        // The entries are created in Shortcuts order and all start hidden, so an index from the
        // saved list selects the matching child of FunctionQuickOpen.
        foreach (string s in Shortcuts) b.Named("Quick_" + s, ps.FunctionQuickOpen).SetActive(false);

        SubCanvasController sub = b.Get<SubCanvasController>();
        // Both lists are replaced and then filled in step, so entry i of each list belongs to the
        // same sub-canvas.
        sub.HomepagePanelSubCanvas = new List<Transform>();
        sub.SubCanvasScaler = new List<CanvasScaler>();
        foreach (string s in new[] { "SubCanvas0", "SubCanvas1", "SubCanvas2" })
        {
            GameObject c = b.Named(s, home);
            c.AddComponent<Canvas>();
            c.AddComponent<GraphicRaycaster>();
            sub.HomepagePanelSubCanvas.Add(c.transform);
            sub.SubCanvasScaler.Add(c.AddComponent<CanvasScaler>());
        }
        // The chained assignment gives TutorialsMessages and GlobalRef one shared
        // FriendsPanelManager instance.
        b.Get<TutorialsMessages>().FunctionPanelTab = b.Get<GlobalRef>().FunctionPanelTab = b.Widget<FriendsPanelManager>("FunctionPanelTab", canvas);
    }

    /// <summary>The 13 resolution presets and the three screen modes (exclusive full screen, maximized window, windowed).</summary>
    static void SetupScreen(SceneBuilder b, Transform canvas)
    {
        ResolutionControl rc = b.Get<ResolutionControl>();
        string[] sizes = { "854x480", "1024x576", "1280x720", "1600x900", "1920x1080", "2560x1440", "3840x2160", "768x768", "1536x1536", "3072x3072", "1920x2160", "2560x2880", "3840x4320" };
        // The index is passed, so 0 selects 854x480 and 12 selects 3840x4320.
        rc.ResolutionSelector = Selector(b, "ResolutionSelector", canvas, sizes, k => rc.SwitchResolution(k));
        rc.ScreenModeSelector = Selector(b, "ScreenModeSelector", canvas, new[] { "Full Screen", "Maximized", "Windowed" }, k =>
        {
            // Entries map to screen modes 0, 2 and 3. Full screen is set true for entry 0, false
            // for entry 2, and left untouched for entry 1. For example, "Windowed" calls
            // SwitchScreenMode(3) and then SwitchFullScreen(false).
            rc.SwitchScreenMode(k == 0 ? 0 : k == 1 ? 2 : 3);
            if (k != 1) rc.SwitchFullScreen(k == 0);
        });
    }

    /// <summary>The language button and selector, and a few texts the language groups switch.</summary>
    static void SetupLanguage(SceneBuilder b, GlobalRef r, Transform canvas)
    {
        MultiLanguage ml = b.Get<MultiLanguage>();
        ml.NextLanguage = b.Widget<Button>("NextLanguage", canvas);
        // The button calls the parameterless SwitchLanguage, while the selector below passes 0 for
        // its first entry and 1 for English.
        ml.NextLanguage.onClick.AddListener(() => ml.SwitchLanguage());
        ml.LanguageSelector = Selector(b, "LanguageSelector", canvas, new[] { "中文", "English" }, k => ml.SwitchLanguage(k));
        // L builds one Languages value from a pair of texts, with the Chinese text first and the
        // English second.
        var L = new Func<string, string, MultiLanguage.Languages>((c, e) => new MultiLanguage.Languages { Chinese = c, English = e });
        // The three pairs follow the order in which NetTypeSelector's items were added in Setup.
        ml.HorizontalSelectors = new List<MultiLanguage.HorizontalSelectorGroup>
        {
            new MultiLanguage.HorizontalSelectorGroup { HorizontalSelector = r.NetTypeSelector, languages = new List<MultiLanguage.Languages> { L("极简UDP", "UDP LivoxSCI"), L("UDP", "UDP"), L("WebSocket", "WebSocket") } },
        };
        ml.TextMeshProUGUIs = new List<MultiLanguage.TextMeshProUGUIGroup>
        {
            new MultiLanguage.TextMeshProUGUIGroup { languages = L("设备信息", "Device info"), TextMeshProUGUI = new List<TextMeshProUGUI> { b.Widget<TextMeshProUGUI>("DeviceInfoTitle", canvas) } },
        };
        ml.ModalWindowManagers = new List<MultiLanguage.ModalWindowManagerGroup>
        {
            new MultiLanguage.ModalWindowManagerGroup { ModalWindowManager = r.ModalWindowsGroups.GetChild(4).GetComponent<ModalWindowManager>(), TitleText = L("退出", "Exit"), DescriptionText = L("确定退出?", "Quit the application?") },
        };
    }

    static ModalWindowManager Modal(SceneBuilder b, string name, Transform parent)
    {
        // Each window gets Title and Description text children, and its title starts as the object
        // name, for example "Exit".
        ModalWindowManager m = b.Widget<ModalWindowManager>(name, parent);
        m.windowTitle = b.Widget<TextMeshProUGUI>("Title", m.transform);
        m.windowDescription = b.Widget<TextMeshProUGUI>("Description", m.transform);
        m.titleText = name;
        return m;
    }

    /// <summary>A selector with a "Text" child showing the current item; choosing item k calls pick(k).</summary>
    static HorizontalSelector Selector(SceneBuilder b, string name, Transform parent, string[] titles, Action<int> pick)
    {
        // The label is a child named "Text".
        HorizontalSelector s = b.Widget<HorizontalSelector>(name, parent);
        s.label = b.Widget<TextMeshProUGUI>("Text", s.transform);
        for (int i = 0; i < titles.Length; i++)
        {
            // The copy is needed because every closure shares the one for-loop variable. Without
            // it, every item would call pick(titles.Length), for example pick(3) on a three-entry
            // selector.
            int k = i;
            var item = new HorizontalSelector.Item { itemTitle = titles[i] };
            item.onValueChanged.AddListener(() => pick(k));
            s.itemList.Add(item);
        }
        return s;
    }

    static MainPanelManager Menu(SceneBuilder b, string name, Transform parent, params string[] panels)
    {
        MainPanelManager m = b.Widget<MainPanelManager>(name, parent);
        // Each panel object is created under the manager and registered under its own name, which
        // OpenPanel calls must use.
        foreach (string p in panels) m.panels.Add(new MainPanelManager.PanelItem { panelName = p, panelObject = b.Named(p, m.transform) });
        return m;
    }
}
