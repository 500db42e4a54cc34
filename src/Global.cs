/*
 * Acts as the scene-wide settings hub of a point cloud viewer. A singleton MonoBehaviour restores
 * saved settings at startup and pushes them into UI widgets reached through GlobalRef and into
 * other singletons such as MeshesManager, PointCloud and UDPClient; later UI changes are written
 * back the same way. Persistence follows one split throughout: when
 * SysConfig.Instance.IsStandalone is true, values go into SysConfig string fields followed by
 * RewriteConfig, otherwise into PlayerPrefs keys. Start restores state and launches a coroutine
 * that clears DataInitialization 0.3 seconds later; until then several handlers skip notifications
 * and network writes. Update polls keyboard and mouse shortcuts every frame, and most user
 * feedback goes through one shared notification.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityStandardAssets.ImageEffects;
using DG.Tweening;
using Michsky.UI.ModernUIPack;
using Michsky.UI.Shift;
using LeTai.Asset.TranslucentImage;
using TMPro;
using RTEditor;
using Draverix;
using BestHTTP.Examples.Websockets;
using SliderManager = Michsky.UI.Shift.SliderManager;
using SwitchManager = Michsky.UI.Shift.SwitchManager;
using ModalWindowManager = Michsky.UI.Shift.ModalWindowManager;
using WindowManager = Michsky.UI.ModernUIPack.WindowManager;
using NotificationManager = Michsky.UI.ModernUIPack.NotificationManager;
using UIGradient = Michsky.UI.ModernUIPack.UIGradient;
/// <summary>
/// Public methods are entry points for UI widget events or for other singletons. Overloads often
/// come in pairs: one bound to a widget, which reads the widget's state, and one that takes a plain
/// value for calls from code.
/// </summary>
public class Global : MonoBehaviour
{
    /// <summary>
    /// Set in Awake only when still null, so the first Global to wake keeps it. OnDestroy clears it
    /// only when this object is the holder, so a later duplicate can neither replace nor clear the
    /// first instance.
    /// </summary>
    public static Global Instance { get; private set; }

    private UnityEngine.UI.RawImage ColorSchemeImage;
    /// <summary>
    /// Current point color mode as handled by Color_ChangeColorMode: 0 preset gradient, 1 single
    /// color, 2 custom gradient, 3 custom types, 4 camera image. It is saved as SysConfig.ColorMode
    /// text in standalone mode and under the PlayerPrefs key ColorMode otherwise.
    /// </summary>
    [HideInInspector]
    public int ColorMode;

    /// <summary>
    /// Indexed by the multicolor dropdown's selected item and by pcTextureIdx. RainbowChange clamps
    /// into 0..Length-1 before indexing, but the dropdown paths index directly, so the dropdown
    /// must not offer more items than this array holds.
    /// </summary>
    public Texture2D[] textures;        //入口,颜色列表
    /// <summary>
    /// Parallel to textures. It is filled by the InspectorUpdate_TextureToSprite context-menu
    /// command and copied into the dropdown icons by InspectorUpdate_TextureDropDown.
    /// </summary>
    public Sprite[] textures_sprite;    //显示用,颜色列表
    /// <summary>
    /// Indexed by the single-color slider value cast to int. The handle gradient offset 1 - v/29*2
    /// runs from 1 at index 0, through about 0.31 at index 10, to -1 at index 29.
    /// </summary>
    public Texture2D[] PureColors;      //0-29,30种颜色
    /// <summary>
    /// Restored from SysConfig.BGIntensity or PlayerPrefs BGIntensity (default 100). It is updated
    /// in memory by Color_SetBGIntensity(SliderManager) while dragging and persisted by the
    /// parameterless Color_SetBGIntensity.
    /// </summary>
    [HideInInspector]
    public float BackGroundColorIntensity = 1.0f;  //背景颜色亮度倍率

    //从Controller传入的Material
    private Color BoxColor;
    /// <summary>
    /// Color_ChangeShaderMode and Color_ChangeToLastShaderMode write _ColorMode into every entry
    /// and then read it back from entry 0. The list therefore needs at least one material before
    /// either is called; an empty list makes the read of index 0 throw.
    /// </summary>
    [HideInInspector]
    public List<Material> PCMaterials;
    //GradientVisual
    public Gradient UniversalColorSpace;

    /// <summary>
    /// Values 0 to 2 (reflectance, intensity, distance) use the adjustable gradient legend and
    /// range sliders. Values 3 to 10 are the index-style modes labeled in Color_UpdateRenderModeUI;
    /// entering them forces shader mode 2 until RenderMode drops back to 2 or below.
    /// </summary>
    [HideInInspector]
    public int RenderMode;

    //从UI传入的数值
    [HideInInspector]
    public float BBoxWireframeHDR;
    [HideInInspector]
    public float UntrackedBBoxHDR;
    [HideInInspector]
    public bool ActiveCamMode;
    [HideInInspector]
    public bool ActiveNROIScale;
    /// <summary>
    /// Chooses which of the two branches in Net_PointCloudIP and Net_PointCloudPort applies, and
    /// how PointsPlayPause pauses a network source. Net_SwitchNetType sets it: the bool overload
    /// directly, the int overload as true only for index 2.
    /// </summary>
    [HideInInspector]
    public bool isWebSocketConnectLidar;
    [HideInInspector]
    public bool IsPluto;
    /// <summary>
    /// Start sets this to 6, which is already past the 5-second threshold in
    /// ExhibitionModeFilterOffTimerEvent. Exhibition mode therefore begins in the phase that turns
    /// the space filter off, unless something lowers the timer first.
    /// </summary>
    [HideInInspector]
    public float ExhibitionModeFilterOffTimer;
    [HideInInspector]
    public bool ExhibitionMode;

    /// <summary>
    /// Holds the input field's rendered text while PW_ShowPW displays UserPW, so that PW_HidePW can
    /// put the masked rendering back.
    /// </summary>
    private string TempPW;
    /// <summary>
    /// Toggled by UI_MirrorPoints; true means the point cloud pool is mirrored along x.
    /// </summary>
    private bool MirrorPoints;

    /// <summary>
    /// Refreshed by FindPointer only on frames where a mouse button goes down, so between clicks it
    /// keeps the result of the last press rather than tracking the hover state.
    /// </summary>
    [HideInInspector]
    public bool bool_PointerOnUI;

    //移动物体用
    [HideInInspector]
    public Vector3 SelectedObjCenter;
    /// <summary>
    /// Created in Start only in the branches that also subscribe OnChangeSelectObject (standalone
    /// edition "2" or the Zalvitix edition). Elsewhere it stays null, and OnChangeSelectObject is
    /// not subscribed by this class in those cases.
    /// </summary>
    private List<GameObject> ElectronicFenceSelectedObjects;
    private List<GameObject> AngleCarculateSelectedObjects;
    private bool OpenLeftBar;
    private bool RecordOpenLeftBar;

    [HideInInspector]
    public bool NeedSyncFocusCamera;
    [HideInInspector]
    public bool NeedSyncGizmoCamera;
    /// <summary>
    /// Set by OnChangeSelectObject to the mean position of the tagged selected objects whenever at
    /// least one of them matched.
    /// </summary>
    [HideInInspector]
    public Vector3 CameraFocusCenter;

    /// <summary>
    /// Awake resets this to false. Label_ChangeTextLength sets it and persists it as TextLength64.
    /// </summary>
    [HideInInspector]
    public bool TextLength64;
    /// <summary>
    /// Read by Advanced_FieldOfView as the aspect used to convert the slider's horizontal angle
    /// into Camera.main's vertical field of view.
    /// </summary>
    [HideInInspector]
    public float aspectRatio;
    /// <summary>
    /// The resolved label size, looked up from FontSizeSet with FontSizeSetIndex; it is not stored
    /// on its own.
    /// </summary>
    [HideInInspector]
    public int FontSize;
    /// <summary>
    /// Position in FontSizeSet, persisted as FontSize. The PlayerPrefs default of 3 resolves to
    /// size 6.
    /// </summary>
    [HideInInspector]
    public int FontSizeSetIndex;
    /// <summary>
    /// Thirteen sizes with valid indexes 0 to 12; for example index 4 gives 8 and index 12 gives
    /// 36. A saved index outside that range makes the lookup in Start throw and stops the rest of
    /// Start.
    /// </summary>
    private int[] FontSizeSet = new int[] { 3, 4, 5, 6, 8, 10, 12, 14, 16, 18, 20, 24, 36 };
    /// <summary>
    /// Persisted as AlignLabels, "1"/"0" in the config and 1/0 in PlayerPrefs. A missing
    /// PlayerPrefs entry counts as true.
    /// </summary>
    [HideInInspector]
    public bool TextDirectionForword = true;
    /// <summary>
    /// Flight lengths edited through the two flight input fields. Advanced_SlowFlightLength and
    /// Advanced_FastFlightLength replace a zero with 200 and 60 respectively.
    /// </summary>
    [HideInInspector]
    public int LowSpeedFlyValue = 200;
    [HideInInspector]
    public int HighSpeedFlyValue = 60;
    /// <summary>
    /// While true, the point materials use shader mode 4. The Transform overload of
    /// Analysis_BoxSelectorHighlightMode toggles it; the bool overload sets it directly.
    /// </summary>
    [HideInInspector]
    public bool HightlightMode;
    /// <summary>
    /// Cached from the first call of the Transform overload of Analysis_BoxSelectorHighlightMode
    /// and kept afterwards. The bool overload uses it without a null check, so that overload needs
    /// the Transform overload to have run once before.
    /// </summary>
    [HideInInspector]
    public Transform HighlightButton;
    private SliderManager FOVSlider;
    private SliderManager MACCSlider;
    private SliderManager KACCSlider;
    private SliderManager BGGSSlider;
    public Text DEBUGONLY;
    [HideInInspector]
    public bool BoundingBoxOn = true;
    [HideInInspector]
    public bool IsOnlineData = true;
    /// <summary>
    /// Per-type bounding box flags 0 to 10. Color_SwitchBoundingBox(bool) sets all eleven to one
    /// value; Color_SwitchBoundingBox(int) flips a single one. The matching ColorManager ColorTypeN
    /// swatch alpha mirrors each flag: 1 when on, 0.2 when off.
    /// </summary>
    [HideInInspector]
    public bool BBoxOn_Type0 = true;
    [HideInInspector]
    public bool BBoxOn_Type1 = true;
    [HideInInspector]
    public bool BBoxOn_Type2 = true;
    [HideInInspector]
    public bool BBoxOn_Type3 = true;
    [HideInInspector]
    public bool BBoxOn_Type4 = true;
    [HideInInspector]
    public bool BBoxOn_Type5 = true;
    [HideInInspector]
    public bool BBoxOn_Type6 = true;
    [HideInInspector]
    public bool BBoxOn_Type7 = true;
    [HideInInspector]
    public bool BBoxOn_Type8 = true;
    [HideInInspector]
    public bool BBoxOn_Type9 = true;
    [HideInInspector]
    public bool BBoxOn_Type10 = true;
    /// <summary>
    /// Set by PW_EnterPW from the password input field; PW_ShowPW renders it in that field.
    /// </summary>
    [HideInInspector]
    public string UserPW;

    [HideInInspector]
    public bool PivotMeshActive;
    /// <summary>
    /// Set by Advanced_DynamicPointsOnly. Turning it on also clears the accumulated mesh data at
    /// once.
    /// </summary>
    [HideInInspector]
    public bool DynamicPointsOnly;
    /// <summary>
    /// Read back from PCMaterials[0] after each shader mode write, so it reflects the material
    /// state rather than the last argument passed.
    /// </summary>
    [HideInInspector]
    public float CurrentShaderMode;
    /// <summary>
    /// Backup restored by Color_ChangeToLastShaderMode. It is written when Color_ChangeShaderMode
    /// runs with NeedRecord, and Start's standalone branch seeds it with ColorMode.
    /// </summary>
    [HideInInspector]
    public float LastShaderMode;

    /// <summary>
    /// True from construction until DataInitializationAfterStart finishes. While it is true, the
    /// grid handlers skip their notification and Net_PointCloudIP, Net_PointCloudPort,
    /// Net_ZalvitixIP and Net_ZalvitixPort ignore field edits. Input field events fired while Start
    /// fills the fields therefore neither persist nor announce anything.
    /// </summary>
    private bool DataInitialization = true;
    /// <summary>
    /// Set by Net_PointCloudBuffer(int) after it writes the buffer field. The next run of the
    /// parameterless Net_PointCloudBuffer skips applying the text and clears the flag, so that one
    /// edit event does not re-apply the value.
    /// </summary>
    private bool DontUpdatePCBufferTextAgain;
    /// <summary>
    /// When true, Color_ChangePixelSize, Advanced_DynamicPointsDecay and Advanced_StaticPointsDecay
    /// skip pushing their slider values into MeshesManager.
    /// </summary>
    private bool UpdateUIOnly;

    /// <summary>
    /// Filled in Start from the children of GlobalRef's ModalWindowsGroups in sibling order. The
    /// fixed indexes 4, 8 and 9 used elsewhere in this class refer to that order in the scene
    /// hierarchy.
    /// </summary>
    private List<ModalWindowManager> ModalWindowsGroup = new List<ModalWindowManager>();
    /// <summary>
    /// Set by Advanced_HideUISwitch. Shortcut_NoUIMode reads it to decide whether Escape restores
    /// the UI or holding H hides it.
    /// </summary>
    [HideInInspector]
    public bool NoUIMode;
    [HideInInspector]
    public bool NoLogoMode;

    [HideInInspector]
    public bool bool_EnableBoundingBoxes = true;

    /// <summary>
    /// True while a focal point tween runs; the tween's OnComplete callback clears it.
    /// </summary>
    [HideInInspector]
    public bool Focusing;
    /// <summary>
    /// Seconds H has been held. It reaches the 1-second trigger in Shortcut_NoUIMode and is reset
    /// when the UI hides or when H is released.
    /// </summary>
    private float HideUITimer;
    /// <summary>
    /// Seconds Escape has been held. ExitApp_InUpdate compares it with 1 to tell a tap from a hold
    /// and resets it when the key is released.
    /// </summary>
    private float HoldEscapeTimer;
    /// <summary>
    /// Set once a held Escape has opened exit window 4. It stops the window from being toggled
    /// again on every frame of the same hold, and is cleared on release.
    /// </summary>
    private bool EscapeLock;

    /// <summary>
    /// Read in Start from the x scale of the object named ShiftCanvas.
    /// </summary>
    private float CanvasScaleValue = 1;

    /// <summary>
    /// Starts true so the color mode changes made during startup post no notification and leave
    /// ColorModeInfo unchanged. Each mode case in Color_ChangeColorMode clears it once
    /// ColorModeSelector.index equals the applied mode, and that clearing call is still silent. In
    /// Start's standalone branch, modes 1 and 2 are given swapped selector indexes, so for them the
    /// flag stays set until a later call in which index and mode match.
    /// </summary>
    private bool RenderModeSwitchIgnore = true;

    /// <summary>
    /// Besides claiming the singleton, Awake calls ShowDeviceInfo, which flips the device info
    /// text's active state. The text's visibility at runtime is therefore the opposite of its scene
    /// state, and it is filled only when it ends up active.
    /// </summary>
    private void Awake()
    {
        // 如果Instance为空，将当前对象设置为Singleton的实例  
        if (Instance == null)
        {
            Instance = this;
        }

        //入口设定
        ShowDeviceInfo();

        // Runs on every Awake; Start does not restore this flag from saved settings.
        TextLength64 = false;
    }

    private void OnDestroy()
    {
        // 如果当前对象是Singleton的实例，释放资源  
        if (Instance == this)
        {
            Instance = null;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Fixed startup values; Color_SetBBoxWireframeHDR and Color_SetUntrackedBBoxHDR later
        // overwrite them from sliders.
        BBoxWireframeHDR = 2.4f;     //实时窗口包围盒的HDR
        UntrackedBBoxHDR = 0.8f;     //其他包围盒的HDR

        ExhibitionModeFilterOffTimer = 6f;      //用于网页的Logo

        //原有版本不检测Raycasting
        if (SysConfig.Instance.Edition != "2")
        {
            // Outside edition "2" the editor camera starts disabled. ControllerSwitch later
            // re-enables it only in edition "2", but disables it in every edition while the
            // Director panel is open.
            GlobalRef.Instance.EditorCamera.enabled = false;
        }

        // Children are collected in hierarchy order with GetComponent, which is why the hard-coded
        // window indexes depend on sibling order in the scene.
        for (int i = 0; i < GlobalRef.Instance.ModalWindowsGroups.childCount; i++)
        {
            ModalWindowsGroup.Add(GlobalRef.Instance.ModalWindowsGroups.GetChild(i).GetComponent<ModalWindowManager>());
        }

        // Config values are strings parsed with int.Parse and float.Parse, which throw on
        // malformed text; such an exception ends Start at that point and skips the remaining
        // restore steps and the initialization coroutine.
        if (SysConfig.Instance.IsStandalone)
        {
            //获取配置文件中的数据，然后写入到UI中
            //色彩配置
            ColorMode = int.Parse(SysConfig.Instance.ColorMode);
            // The config stores a single TextureIndex, so frames 0 and 1 both receive it. The
            // callee compares strings: a stored "07" parses to 7, differs from "7", and is
            // rewritten once as "7"; the second pass then finds the two equal and leaves the file
            // alone.
            for (int i = 0; i < 2; i++)
            {
                int configid = int.Parse(SysConfig.Instance.TextureIndex);
                Color_ChangeTextureByDropDown(i, configid);
            }
            LastShaderMode = ColorMode;
            // The selector lists the middle modes in reverse: mode 1 sits at index 2 and mode 2 at
            // index 1, while other modes keep their own number. ChangeColorModeTo uses the same
            // mapping; the PlayerPrefs branch below assigns ColorMode to the index directly.
            GlobalRef.Instance.ColorModeSelector.index = ColorMode == 1 ? 2 : ColorMode == 2 ? 1 : ColorMode;
            GlobalRef.Instance.ColorModeSelector.UpdateUI();
            Color_ChangeColorMode(ColorMode);

            // The value of a chained assignment is the parsed number itself, so
            // BackGroundColorIntensity gets that number even if the slider clamps its own value.
            BackGroundColorIntensity = GlobalRef.Instance.BGIntensitySlider.mainSlider.value = float.Parse(SysConfig.Instance.BGIntensity);
            GlobalRef.Instance.IntensityRangeLimitSlider.mainSlider.value = float.Parse(SysConfig.Instance.IntensityRangeLimit);
            GlobalRef.Instance.IntensityRangeLimitValue.text = GlobalRef.Instance.IntensityRangeLimitSlider.mainSlider.value.ToString("F0");
            // These two limits are taken from the slider after assignment, so they use the
            // slider's own, possibly clamped, value truncated to int.
            PointCloud.Instance.IntensityUpperLimit = (int)GlobalRef.Instance.IntensityRangeLimitSlider.mainSlider.value;
            GlobalRef.Instance.DistanceRangeLimitSlider.mainSlider.value = float.Parse(SysConfig.Instance.DistanceRangeLimit);
            GlobalRef.Instance.DistanceRangeLimitValue.text = GlobalRef.Instance.DistanceRangeLimitSlider.mainSlider.value.ToString("F1");
            // The label shows one decimal but RepeatDistance is truncated: a stored 12.7 displays
            // as "12.7" while RepeatDistance and the shader receive 12.
            PointCloud.Instance.RepeatDistance = (int)GlobalRef.Instance.DistanceRangeLimitSlider.mainSlider.value;
            // Only material 0 receives the repeat distance, here and in the Color_SetDistanceLimit
            // methods.
            MeshesManager.Instance.pointsMaterial[0].SetFloat("_RepeatDistance", PointCloud.Instance.RepeatDistance);

            //视图配置
            GlobalRef.Instance.RadialGridLiner.SetActive(SysConfig.Instance.EnableGrid != "0");    //使用文件中的数值来确定是否需要关闭径向网格
            // The grid follows EnableGrid, where any text other than "0" turns it on. GridSwitch
            // is then copied from the grid object's activeSelf, so the switch mirrors the object
            // state.
            GlobalRef.Instance.GridSwitch.isOn = GlobalRef.Instance.RadialGridLiner.activeSelf;         //根据配置内容更新UI
            FontSizeSetIndex = int.Parse(SysConfig.Instance.FontSize);
            GlobalRef.Instance.FontSizeDropdown.index = FontSizeSetIndex;
            GlobalRef.Instance.FontSizeDropdown.ChangeDropdownInfo(FontSizeSetIndex);
            // Throws if the saved index lies outside FontSizeSet's 0..12 range.
            FontSize = FontSizeSet[FontSizeSetIndex];
            TextDirectionForword = SysConfig.Instance.AlignLabels != "0";

            //网络配置
            if (SysConfig.Instance.IPLock == "1")
            {
                // With IPLock "1", the recorded IP is pushed at once to the UDP client, the
                // default WebSocket and both IP fields. Without the lock these keep their values
                // here, and DataInitializationAfterStart later copies the WebSocket's ip into the
                // fields.
                UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.WebSocket_Default.ip = GlobalRef.Instance.LiDARIPInputField_Secondary.text = GlobalRef.Instance.LiDARIPInputField.text = SysConfig.Instance.RecordIP;
            }
            if (SysConfig.Instance.PortLock == "1")
            {
                // Port equivalent of the IP lock above, using PortLock and RecordPort.
                UDPClient.Instance.lidarAMsg.LidarPort = GlobalRef.Instance.WebSocket_Default.port = GlobalRef.Instance.LiDARPortInputField_Secondary.text = GlobalRef.Instance.LiDARPortInputField.text = SysConfig.Instance.RecordPort;
            }
            if (SysConfig.Instance.O_IPLock == "1")
            {
                // The web source has its own lock pair (O_IPLock and O_PortLock); when unlocked,
                // DataInitializationAfterStart copies the socket's values into the fields instead.
                GlobalRef.Instance.WebSocket_Zalvitix.Ip = GlobalRef.Instance.ZalvitixIPInputField.text = SysConfig.Instance.O_RecordIP;
            }
            if (SysConfig.Instance.O_PortLock == "1")
            {
                GlobalRef.Instance.WebSocket_Zalvitix.Port = GlobalRef.Instance.ZalvitixPortInputField.text = SysConfig.Instance.O_RecordPort;
            }

            //其他设置
            GlobalRef.Instance.DynamicPointsDecaySlider.mainSlider.value = float.Parse(SysConfig.Instance.DynamicDecay);
            // Assigning the sliders here only stores values. The decay and pixel size values reach
            // MeshesManager after this branch, when Advanced_DynamicPointsDecay,
            // Advanced_StaticPointsDecay and Color_ChangePixelSize read the sliders.
            GlobalRef.Instance.StaticPointsDecaySlider.mainSlider.value = float.Parse(SysConfig.Instance.StaticDecay);
            GlobalRef.Instance.PixelSizeSlider.mainSlider.value = float.Parse(SysConfig.Instance.PixelSize);
            // The private overload writes NoLogo back and rewrites the config on every call, even
            // when the value is unchanged.
            Advanced_HideLogoSwitch(SysConfig.Instance.NoLogo == "1");
        }
        else
        {
            Debug.Log("ColorMode " + PlayerPrefs.GetInt("ColorMode", 0));

            //获取缓存信息,未设定时提供常量数值,然后写入到UI中
            //色彩配置
            ColorMode = PlayerPrefs.GetInt("ColorMode", 0);
            // The single-color slider is restored before the mode is applied, so case 1 of
            // Color_ChangeColorMode picks up the saved color index.
            GlobalRef.Instance.Mode_FixedSingleColor.value = PlayerPrefs.GetInt("PureColorScheme_" + 0, 0);    //由模式1中的色阶数量确定

            // Frames 0 and 1 read separate ColorScheme_ keys. Each pass also writes ColorMode 0 to
            // PlayerPrefs; this is harmless because ColorMode was read above and
            // Color_ChangeColorMode writes the real mode back right after.
            for (int i = 0; i < 2; i++)
            {
                int configid = PlayerPrefs.GetInt("ColorScheme_" + i, 0);
                Color_ChangeTextureByDropDown(i, configid);
            }

            GlobalRef.Instance.ColorModeSelector.index = ColorMode;
            GlobalRef.Instance.ColorModeSelector.UpdateUI();
            // Unlike the standalone branch, LastShaderMode is not seeded here.
            Color_ChangeColorMode(ColorMode);

            // Only case 1 acts: it applies the saved pure color texture and the slider handle
            // offset. For a slider value of 10 the offset is 1 - 10/29*2, about 0.31.
            switch (ColorMode)      //0123标准 单色 高度 距离
            {
                case 1:
                    MeshesManager.Instance.pointsMaterial[0].SetTexture("_RainbowTex", PureColors[(int)GlobalRef.Instance.Mode_FixedSingleColor.value]);
                    GlobalRef.Instance.Mode_FixedSingleColor.handleRect.GetComponent<UIGradient>().Offset = 1 - GlobalRef.Instance.Mode_FixedSingleColor.value / 29 * 2;
                    //色彩配置只设定18组，剩余提供Custom Gradient使用
                    break;
                case 0:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
            }
            // 100 is the fallback when no intensity was ever saved.
            BackGroundColorIntensity = GlobalRef.Instance.BGIntensitySlider.mainSlider.value = PlayerPrefs.GetFloat("BGIntensity", 100);
            //视图配置
            GlobalRef.Instance.RadialGridLiner.SetActive(PlayerPrefs.GetInt("ShowGrid", 0) != 0);    //缓存存储的是int 0 或者 1
            // A missing ShowGrid entry reads as 0, so the grid starts off on first run in this
            // mode.
            GlobalRef.Instance.GridSwitch.isOn = GlobalRef.Instance.RadialGridLiner.activeSelf;     //根据配置内容更新UI
            // The default index 3 resolves to size 6 through FontSizeSet.
            FontSizeSetIndex = PlayerPrefs.GetInt("FontSize", 3);
            GlobalRef.Instance.FontSizeDropdown.index = FontSizeSetIndex;
            GlobalRef.Instance.FontSizeDropdown.ChangeDropdownInfo(FontSizeSetIndex);
            FontSize = FontSizeSet[FontSizeSetIndex];
            TextDirectionForword = PlayerPrefs.GetInt("AlignLabels", 1) != 0;

            // A single stored gray level sets all three channels; the 0 default gives a black
            // background. Advanced_BackgroundGrayScale changes the color at runtime but does not
            // write this key.
            float cameraback = PlayerPrefs.GetFloat("CamerabackgroundColor", 0f);
            Camera.main.backgroundColor = new Color(cameraback, cameraback, cameraback, 1);
            // The flight values are shown back in their input fields so a later edit starts from
            // the restored number.
            LowSpeedFlyValue = PlayerPrefs.GetInt("LowSpeedFlyValue", 200);
            GlobalRef.Instance.SlowFlightLengthInputField.text = LowSpeedFlyValue.ToString();
            HighSpeedFlyValue = PlayerPrefs.GetInt("HighSpeedFlyValue", 60);
            GlobalRef.Instance.FastFlightLengthInputField.text = HighSpeedFlyValue.ToString();

            //网络配置
            UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.WebSocket_Default.ip = GlobalRef.Instance.LiDARIPInputField_Secondary.text = GlobalRef.Instance.LiDARIPInputField.text = PlayerPrefs.GetString("LockValue_PointCloudIP", "10.42.0.91");
            // Here IP and port are restored unconditionally, with built-in fallbacks, whereas the
            // standalone branch applies them only under IPLock and PortLock.
            UDPClient.Instance.lidarAMsg.LidarPort = GlobalRef.Instance.WebSocket_Default.port = GlobalRef.Instance.LiDARPortInputField_Secondary.text = GlobalRef.Instance.LiDARPortInputField.text = PlayerPrefs.GetString("LockValue_PointCloudPort", "8010/stream");
            // Empty defaults for the web source; Net_ZalvitixIP and Net_ZalvitixPort ignore
            // blank input.
            GlobalRef.Instance.WebSocket_Zalvitix.Ip = GlobalRef.Instance.ZalvitixIPInputField.text = PlayerPrefs.GetString("LockValue_WebGLIP", "");
            GlobalRef.Instance.WebSocket_Zalvitix.Port = GlobalRef.Instance.ZalvitixPortInputField.text = PlayerPrefs.GetString("LockValue_WebGLPort", "");

            //其他设置
            GlobalRef.Instance.DynamicPointsDecaySlider.mainSlider.value = PlayerPrefs.GetFloat("DynamicDecay", 0);
            // Decay values default to 0 when never saved.
            GlobalRef.Instance.StaticPointsDecaySlider.mainSlider.value = PlayerPrefs.GetFloat("StaticDecay", 0);

            //编辑配置
            GlobalRef.Instance.PixelSizeSlider.mainSlider.value = PlayerPrefs.GetFloat("PixelSize", 3);
        }

        // Runs for both branches, after the sliders are restored. Dynamic decay passes false and
        // static decay passes true as ChangeFrameDecay's second argument.
        Advanced_DynamicPointsDecay();
        Advanced_StaticPointsDecay();
        //本地读取不存在启动的问题，每帧都在采，双缓冲已经足够
        Color_ChangePixelSize();

        // The gizmo drag and selection handlers are subscribed in two cases: standalone edition
        // "2", or the Zalvitix edition. ElectronicFenceSelectedObjects is created in the same
        // cases, so OnChangeSelectObject finds the list ready.
        if (SysConfig.Instance.IsStandalone && SysConfig.Instance.Edition == "2")
        {
            EditorGizmoSystem.Instance.TranslationGizmo.GizmoDragStart += OnDragStart;
            EditorGizmoSystem.Instance.TranslationGizmo.GizmoDragUpdate += OnDragUpdate;
            EditorGizmoSystem.Instance.TranslationGizmo.GizmoDragEnd += OnDragEnd;
            EditorObjectSelection.Instance.SelectionChanged += OnChangeSelectObject;
            ElectronicFenceSelectedObjects = new List<GameObject>();
        }
        else if (EditionController.Instance.CurrentEdition == EditionController.Edition.Zalvitix)
        {
            EditorGizmoSystem.Instance.TranslationGizmo.GizmoDragStart += OnDragStart;
            EditorGizmoSystem.Instance.TranslationGizmo.GizmoDragUpdate += OnDragUpdate;
            EditorGizmoSystem.Instance.TranslationGizmo.GizmoDragEnd += OnDragEnd;
            EditorObjectSelection.Instance.SelectionChanged += OnChangeSelectObject;
            ElectronicFenceSelectedObjects = new List<GameObject>();
        }

        // Found by object name, so the canvas must exist under that exact name when Start runs.
        CanvasScaleValue = GameObject.Find("ShiftCanvas").GetComponent<RectTransform>().localScale.x;			//画布动态缩放比例
        // Runs after Start returns. Until it finishes, DataInitialization stays true and the
        // network field handlers ignore edits.
        StartCoroutine(DataInitializationAfterStart());            //之后由Update开始初始获取参数
    }

    // Update is called once per frame
    void Update()
    {
        // Shortcuts run first each frame, including FindPointer and the focus click, then the
        // raycast check, then the exhibition timer.
        ShortcutKeys();     //这里包含了左下角场景大小切换的快捷键,为了编辑器设计的Camera可用性所以放到了这里
        RayCheck_SingleObject();
        ExhibitionModeFilterOffTimerEvent();
    }

    #region 背景配置方法
    /// <summary>
    /// 左侧控制背景显示与隐藏，外部UI按钮
    /// </summary>
    /// <param name="toggle"></param>
    public void Grid_ShowAndCloseGrid(Toggle toggle)
    {
        // The grid is set first, then persisted (from the toggle in the config, from the grid's
        // activeSelf in PlayerPrefs), and the notification is skipped during initialization so
        // restoring the grid in Start stays silent.
        GlobalRef.Instance.RadialGridLiner.SetActive(toggle.isOn);

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.EnableGrid != (toggle.isOn ? "1" : "0"))
            {
                SysConfig.Instance.EnableGrid = (toggle.isOn ? "1" : "0");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("ShowGrid", GlobalRef.Instance.RadialGridLiner.activeSelf ? 1 : 0);
        }

        if (!DataInitialization)
        {
            Notifications("径向网格控制", "径向网格" + (GlobalRef.Instance.RadialGridLiner.activeSelf ? "已开启" : "已关闭"),
                "Radial grid control", "Radial grid " + (GlobalRef.Instance.RadialGridLiner.activeSelf ? "enabled" : "disabled"));
        }
    }
    /// <summary>
    /// Same steps as the Toggle overload, for callers that pass a plain bool.
    /// </summary>
    public void Grid_ShowAndCloseGrid(bool Switch)
    {
        GlobalRef.Instance.RadialGridLiner.SetActive(Switch);

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.EnableGrid != (Switch ? "1" : "0"))
            {
                SysConfig.Instance.EnableGrid = (Switch ? "1" : "0");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("ShowGrid", GlobalRef.Instance.RadialGridLiner.activeSelf ? 1 : 0);
        }

        if (!DataInitialization)
        {
            Notifications("径向网格控制", "径向网格" + (GlobalRef.Instance.RadialGridLiner.activeSelf ? "已开启" : "已关闭"),
                "Radial grid control", "Radial grid " + (GlobalRef.Instance.RadialGridLiner.activeSelf ? "enabled" : "disabled"));
        }
    }
    #endregion

    #region 颜色的UI控制部分
    /// <summary>
    /// Dropdown-bound form: the index comes from Mode_FixedMulticolor.selectedItemIndex, and i only
    /// picks the frame slot (0 or 1) in pcTextureIdx and pointsMaterial. Unlike the two-argument
    /// form it does not call ChangeDropdownInfo, since the dropdown already shows the choice.
    /// </summary>
    public void Color_ChangeTextureByDropDown(int i)
    {
        //当控制台本身是打开状态并且下拉菜单才可以更新配置文件，防止存储了不应该存储的信息
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.TextureIndex != GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex.ToString())
            {
                SysConfig.Instance.TextureIndex = GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            // In PlayerPrefs mode, choosing a scheme also stores ColorMode 0; the standalone
            // branch updates only TextureIndex.
            PlayerPrefs.SetInt("ColorMode", 0);
            PlayerPrefs.SetInt("ColorScheme_" + i, GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex);
        }

        //都需要完成渲染信息的更新
        MeshesManager.Instance.pcTextureIdx[i] = GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex;
        // The selected dropdown index is used directly as an index into textures and
        // dropdownItems.
        MeshesManager.Instance.pointsMaterial[i].SetTexture("_RainbowTex", textures[GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex]);
        Color_SetPreviewImgae(GlobalRef.Instance.Mode_FixedMulticolor.dropdownItems[GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex].itemIcon);
        Debug.Log("UpdateTextureByDropDown(int i)");
    }

    /// <summary>
    /// 根据参数直接更新渲染信息
    /// </summary>
    /// <param name="i"></param>
    /// <param name="tidx"></param>
    private void Color_ChangeTextureByDropDown(int i, int tidx)
    {
        //当控制台本身是打开状态并且下拉菜单才可以更新配置文件，防止存储了不应该存储的信息
        if (SysConfig.Instance.IsStandalone)
        {
            // One shared TextureIndex serves both frames in the config, so a change on either
            // frame overwrites it. The file is rewritten only when the string differs.
            if (SysConfig.Instance.TextureIndex != tidx.ToString())
            {
                SysConfig.Instance.TextureIndex = tidx.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("ColorScheme_" + i, tidx);
            PlayerPrefs.SetInt("ColorMode", 0);
        }

        // Storing the index in pcTextureIdx is what RainbowChange steps from on the next arrow
        // press.
        MeshesManager.Instance.pcTextureIdx[i] = tidx;
        MeshesManager.Instance.pointsMaterial[i].SetTexture("_RainbowTex", textures[tidx]);
        // tidx must be valid for both textures and the dropdown's item list, because the preview
        // icon is taken from dropdownItems[tidx].
        Color_SetPreviewImgae(GlobalRef.Instance.Mode_FixedMulticolor.dropdownItems[tidx].itemIcon);

        // Only frame 0 moves the dropdown display, so a change on frame 1 leaves the dropdown
        // showing frame 0's scheme.
        if (i == 0)
        {
            GlobalRef.Instance.Mode_FixedMulticolor.ChangeDropdownInfo(tidx);
        }
    }

    /// <summary>
    /// 按键控制时同步下拉菜单
    /// </summary>
    /// <param name="index"></param>
    public void SyncDropdown(int index)
    {
        // Changes only the dropdown's displayed item; no texture or setting is applied.
        GlobalRef.Instance.Mode_FixedMulticolor.ChangeDropdownInfo(index);
    }

    /// <summary>
    /// Central color mode switch. It stores the mode, sets ActiveCamMode for mode 4, updates the
    /// legend, and persists the mode. Then, for 0 to 4, it shows exactly one of five option panels,
    /// applies that mode's color source and shader mode, and posts a localized notification with
    /// ColorModeInfo text. Any other count is still stored and persisted but returns before
    /// touching panels or shaders.
    /// </summary>
    public void Color_ChangeColorMode(int count)
    {
        ColorMode = count;
        ActiveCamMode = count == 4;
        Color_SwitchColorSample(ColorMode);
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.ColorMode != ColorMode.ToString())
            {
                SysConfig.Instance.ColorMode = ColorMode.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("ColorMode", ColorMode);
        }

        // Shader modes per color mode are 0, 0, 1, 2, 3 for modes 0 to 4. Modes 0 and 1 share
        // shader mode 0 and differ only in the texture placed in _RainbowTex.
        switch (count)      //0123标准 单色 高度 距离
        {
            case 0:
                GlobalRef.Instance.Mode_FixedMulticolor.gameObject.SetActive(true);
                GlobalRef.Instance.Mode_FixedSingleColor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CustomGradient.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CameraImage.SetActive(false);
                GlobalRef.Instance.Mode_CustomMultiType.SetActive(false);

                Color_ChangeTextureByDropDown(0, GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex);
                Color_ChangeShaderMode(0);

                // While the startup flag is set, the notification and ColorModeInfo text are
                // skipped, so ColorModeInfo keeps its scene text until a later mode change.
                if (RenderModeSwitchIgnore)
                {
                    if (GlobalRef.Instance.ColorModeSelector.index == count)
                    {
                        RenderModeSwitchIgnore = false;
                    }
                    break;
                }

                // A language other than Chinese or English gets neither the notification nor the
                // label text.
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case (MultiLanguage.PresetLanguage.Chinese):
                        Notifications("视效配置", "多色域反射模式已就绪");
                        GlobalRef.Instance.ColorModeInfo.text = "预设渐变色";
                        break;
                    case (MultiLanguage.PresetLanguage.English):
                        Notifications("Color scheme manager", "Fixed multicolor intensity mode enabled");
                        GlobalRef.Instance.ColorModeInfo.text = "Preset Gradient";
                        break;
                    default:
                        break;
                }
                break;

            case 1:
                GlobalRef.Instance.Mode_FixedMulticolor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_FixedSingleColor.gameObject.SetActive(true);
                GlobalRef.Instance.Mode_CustomGradient.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CameraImage.SetActive(false);
                GlobalRef.Instance.Mode_CustomMultiType.SetActive(false);


                // Color_ChangePureColor reapplies the texture for the slider's current value and
                // persists mode 1.
                Color_ChangePureColor((int)GlobalRef.Instance.Mode_FixedSingleColor.value);
                Color_ChangeShaderMode(0);

                if (RenderModeSwitchIgnore)
                {
                    if (GlobalRef.Instance.ColorModeSelector.index == count)
                    {
                        RenderModeSwitchIgnore = false;
                    }
                    break;
                }

                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case (MultiLanguage.PresetLanguage.Chinese):
                        Notifications("视效配置", "单色域反射模式已就绪");
                        GlobalRef.Instance.ColorModeInfo.text = "预设单渐变色";
                        break;
                    case (MultiLanguage.PresetLanguage.English):
                        Notifications("Color scheme manager", "Fixed solid color intensity mode enabled");
                        GlobalRef.Instance.ColorModeInfo.text = "Pure Mode";
                        break;
                    default:
                        break;
                }
                break;

            case 2:
                GlobalRef.Instance.Mode_FixedMulticolor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_FixedSingleColor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CustomGradient.gameObject.SetActive(true);
                GlobalRef.Instance.Mode_CameraImage.SetActive(false);
                GlobalRef.Instance.Mode_CustomMultiType.SetActive(false);

                // ColorManager applies the gradient chosen in Mode_CustomGradient; shader mode 1
                // then selects gradient coloring.
                ColorManager.Instance.Color_ChangeCustomGradient(GlobalRef.Instance.Mode_CustomGradient.index);
                Color_ChangeShaderMode(1);

                if (RenderModeSwitchIgnore)
                {
                    if (GlobalRef.Instance.ColorModeSelector.index == count)
                    {
                        RenderModeSwitchIgnore = false;
                    }
                    break;
                }

                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case (MultiLanguage.PresetLanguage.Chinese):
                        Notifications("视效配置", "自由配置模式已就绪");
                        GlobalRef.Instance.ColorModeInfo.text = "自定义渐变色";
                        break;
                    case (MultiLanguage.PresetLanguage.English):
                        Notifications("Color scheme manager", "Custom  multicolor intensity mode enabled");
                        GlobalRef.Instance.ColorModeInfo.text = "DIY Gradient";
                        break;
                    default:
                        break;
                }

                break;

            case 3:
                GlobalRef.Instance.Mode_FixedMulticolor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_FixedSingleColor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CustomGradient.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CameraImage.SetActive(false);
                GlobalRef.Instance.Mode_CustomMultiType.SetActive(true);

                // This mode has no texture to set; the custom types panel supplies the colors.
                Color_ChangeShaderMode(2);

                if (RenderModeSwitchIgnore)
                {
                    if (GlobalRef.Instance.ColorModeSelector.index == count)
                    {
                        RenderModeSwitchIgnore = false;
                    }
                    break;
                }

                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case (MultiLanguage.PresetLanguage.Chinese):
                        Notifications("视效配置", "多类别单色配置模式已就绪");
                        GlobalRef.Instance.ColorModeInfo.text = "多类型自定义色";
                        break;
                    case (MultiLanguage.PresetLanguage.English):
                        Notifications("Color scheme manager", "Multitype single color mode enabled");
                        GlobalRef.Instance.ColorModeInfo.text = "Custom Types";
                        break;
                    default:
                        break;
                }

                break;

            case 4:
                GlobalRef.Instance.Mode_FixedMulticolor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_FixedSingleColor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CustomGradient.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CameraImage.SetActive(true);
                GlobalRef.Instance.Mode_CustomMultiType.SetActive(false);

                // NoSignalFirst runs before the notification, including during the silent startup
                // pass.
                Color_ChangeShaderMode(3);
                CamViewConfig.Instance.NoSignalFirst();

                if (RenderModeSwitchIgnore)
                {
                    if (GlobalRef.Instance.ColorModeSelector.index == count)
                    {
                        RenderModeSwitchIgnore = false;
                    }
                    break;
                }

                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case (MultiLanguage.PresetLanguage.Chinese):
                        Notifications("视效配置", "图像同步模式已就绪");       //仅限USB连接
                        GlobalRef.Instance.ColorModeInfo.text = "相机模式";   //仅限USB连接
                        break;
                    case (MultiLanguage.PresetLanguage.English):
                        Notifications("Color scheme manager", "Camera vision mode enabled");        //仅限USB连接
                        GlobalRef.Instance.ColorModeInfo.text = "Camera Mode";   //仅限USB连接
                        break;
                    default:
                        break;
                }
                break;

            // Unknown modes leave panels, shader and ColorModeInfo untouched, although ColorMode
            // has already been updated and saved.
            default:
                return;
        }

    }

    /// <summary>
    /// With NeedRecord, the previous CurrentShaderMode is saved to LastShaderMode before the write,
    /// so Color_ChangeToLastShaderMode can undo a temporary mode. Example: in shader mode 1,
    /// Color_ChangeShaderMode(4, true) stores 1 and sets 4; Color_ChangeToLastShaderMode then sets
    /// 1 again.
    /// </summary>
    public void Color_ChangeShaderMode(float ShaderMode, bool NeedRecord = false) //使用backup作为颜色模式
    {
        //实时点云材质
        if (NeedRecord)
        {
            LastShaderMode = CurrentShaderMode;
        }

        // Every material in PCMaterials gets the same mode.
        for (int i=0; i < PCMaterials.Count; i++)
        {
            PCMaterials[i].SetFloat("_ColorMode", ShaderMode);
        }

        // Read back from material 0 rather than copied from the argument.
        CurrentShaderMode = PCMaterials[0].GetFloat("_ColorMode");
    }

    /// <summary>
    /// Does not touch LastShaderMode, so calling it twice leaves the same mode in place.
    /// </summary>
    public void Color_ChangeToLastShaderMode()
    {
        for (int i = 0; i < PCMaterials.Count; i++)
        {
            PCMaterials[i].SetFloat("_ColorMode", LastShaderMode);
        }
        CurrentShaderMode = PCMaterials[0].GetFloat("_ColorMode");
    }

    /// <summary>
    /// The legend depends on both modes. For RenderMode 3 and above only the debug legend is
    /// switched on and ColorMode is ignored. Below 3 the debug legend is hidden: modes 0 to 2 show
    /// the gradient legend with its low and high labels, 3 the type legend, 4 the camera fusion
    /// legend. Unknown modes hide the debug legend and leave the others as they were.
    /// </summary>
    private void Color_SwitchColorSample(int ColorMode)
    {
        if (RenderMode < 3)
        {
            GlobalRef.Instance.DebugColorSample.SetActive(false);

            switch (ColorMode)
            {
                default:
                    return;

                case 0:
                case 1:
                case 2:     //标准
                    GlobalRef.Instance.NormalColorSample.SetActive(true);
                    GlobalRef.Instance.TypeColorSample.SetActive(false);
                    GlobalRef.Instance.LowValue.gameObject.SetActive(true);
                    GlobalRef.Instance.HighValue.gameObject.SetActive(true);
                    GlobalRef.Instance.CamFusionSample.SetActive(false);
                    break;

                case 3:     //类型
                    GlobalRef.Instance.NormalColorSample.SetActive(false);
                    GlobalRef.Instance.TypeColorSample.SetActive(true);
                    GlobalRef.Instance.LowValue.gameObject.SetActive(false);
                    GlobalRef.Instance.HighValue.gameObject.SetActive(false);
                    GlobalRef.Instance.CamFusionSample.SetActive(false);
                    break;

                case 4:     //融合
                    GlobalRef.Instance.NormalColorSample.SetActive(false);     //选择后断开原有的StandardColor对色条的控制，通配颜色的点云可视化
                    GlobalRef.Instance.TypeColorSample.SetActive(false);
                    GlobalRef.Instance.LowValue.gameObject.SetActive(false);
                    GlobalRef.Instance.HighValue.gameObject.SetActive(false);
                    GlobalRef.Instance.CamFusionSample.SetActive(true);
                    break;
            }
        }
        else
        {
            GlobalRef.Instance.DebugColorSample.SetActive(true);
        }
    }

    //左键右键的颜色模式切换
    public void ChangeColorModeTo(int type)
    {
        // The mode is applied before the selector moves, so during the startup ignore window
        // Color_ChangeColorMode compares against the selector's previous index. The selector then
        // gets the 1↔2 swap; for example, type 1 puts it on entry 2.
        Color_ChangeColorMode(type);
        GlobalRef.Instance.ColorModeSelector.index = type == 1 ? 2 : type == 2 ? 1 : type;
        GlobalRef.Instance.ColorModeSelector.UpdateUI();

        Debug.Log("Change Color Mode To: " + type);
    }
    #endregion

    #region 视图的设置视图
    /// <summary>
    /// The work happens one frame later in Color_ChangeRenderModeLater; RenderMode keeps its old
    /// value until then.
    /// </summary>
    public void Color_ChangeRenderMode(int count)
    {
        StartCoroutine(Color_ChangeRenderModeLater(count));
    }

    private IEnumerator Color_ChangeRenderModeLater(int count)
    {
        // Waits one frame before comparing the old and new modes.
        yield return null;

        // Crossing from the gradient group (0-2) into the index group (3+) records the current
        // shader mode and forces shader mode 2; crossing back restores the recorded mode. Moves
        // within one group change no shader mode: 3 to 7 stays at 2, and 0 to 2 keeps whatever the
        // color mode set.
        if (RenderMode <= 2 && count > 2)   //之前是可色阶模式,之后是确定色阶模式
        {
            //记录之前的渲染模式数值
            Color_ChangeShaderMode(2f, true);
        }
        else if (RenderMode >2 && count <= 2)   //之后是可色阶模式,之前是确定色阶模式
        {
            //使用备份的渲染模式数值
            Color_ChangeToLastShaderMode();
        }

        //更新RenderMode
        RenderMode = count;

        //更新工具条
        bool b = RenderMode <= 2;

        // In the gradient group, the intensity range slider shows for modes 0 and 1 and the
        // distance slider for mode 2. In the index group the legend is chosen by
        // Color_SwitchColorSample, which turns on the debug legend for RenderMode 3 and above.
        if (b)
        {
            GlobalRef.Instance.DebugColorSample.SetActive(false);
            GlobalRef.Instance.IntensityRangeLimitSlider.gameObject.SetActive(RenderMode != 2);
            GlobalRef.Instance.DistanceRangeLimitSlider.gameObject.SetActive(RenderMode == 2);
        }
        else
        {
            Color_SwitchColorSample(ColorMode);
        }
        
        // The range frame and the type frame are mutually exclusive. In index modes the blocker
        // fades to opaque over 0.3 seconds and catches raycasts, so the controls beneath it cannot
        // be used.
        GlobalRef.Instance.RangeLimitFrame.SetActive(b);
        GlobalRef.Instance.TypeLimitFrame.SetActive(!b);

        GlobalRef.Instance.TypeLimitBlocker.DOFade(b ? 0 : 1, 0.3f);
        GlobalRef.Instance.TypeLimitBlocker.blocksRaycasts = !b;

        // Distance coloring is a separate switch on material 0, on only for RenderMode 2.
        MeshesManager.Instance.pointsMaterial[0].SetFloat("_UseDistanceMode", RenderMode == 2 ? 1 : 0);     //固定的渲染模式

        Color_UpdateRenderModeUI(); //更新文本
    }

    /// <summary>
    /// 根据当前渲染模式更新渲染模式和色带边上的文本
    /// </summary>
    public void Color_UpdateRenderModeUI()  
    {
        // Modes 0 to 10 each set the mode name and the two legend end labels in the current
        // language; other modes and other languages leave the texts unchanged. The labels follow
        // the legend's meaning: low/high for reflectance and intensity, near/far for distance,
        // small/big for the index modes.
        switch(RenderMode)
        {
            default:
                return;

            case 0:
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "反射率模式";
                        GlobalRef.Instance.LowValue.text = "低";
                        GlobalRef.Instance.HighValue.text = "高";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Reflectance Mode";
                        GlobalRef.Instance.LowValue.text = "Low";
                        GlobalRef.Instance.HighValue.text = "High";
                        break;
                    default:
                        break;
                }
                break;

            case 1:
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "强度模式";
                        GlobalRef.Instance.LowValue.text = "低";
                        GlobalRef.Instance.HighValue.text = "高";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Intensity Mode";
                        GlobalRef.Instance.LowValue.text = "Low";
                        GlobalRef.Instance.HighValue.text = "High";
                        break;
                    default:
                        break;
                }
                break;

            case 2:
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "距离模式";
                        GlobalRef.Instance.LowValue.text = "近";
                        GlobalRef.Instance.HighValue.text = "远";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Distance Mode";
                        GlobalRef.Instance.LowValue.text = "Near";
                        GlobalRef.Instance.HighValue.text = "Far";
                        break;
                    default:
                        break;
                }
                break;

            case 3:
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "信道模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Channel";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    default:
                        break;
                }
                break;

            case 4:
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "扫描线模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Scanline";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    default:
                        break;
                }
                break;

            case 5:
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "线内序列模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Index";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    default:
                        break;
                }
                break;

            case 6:
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "兴趣区域模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "ROI";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    default:
                        break;
                }
                break;
            case 7:
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "镜面序号模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Facet";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    default:
                        break;
                }
                break;
            case 8:
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "整体顺序模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Entire Sequence";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    default:
                        break;
                }
                break;
            case 9:
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "行内顺序模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Scanline Sequence";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    default:
                        break;
                }
                break;
            case 10:
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "轴向顺序模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Axial Direction";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    default:
                        break;
                }
                break;
        }
    }
    #endregion

    #region 色彩配置
    /// <summary>
    /// Applies the slider to point set 0 on every drag step; saving is done separately by
    /// EndDrag_ChangePixelSize.
    /// </summary>
    public void Color_ChangePixelSize()
    {
        if (!UpdateUIOnly)
        {
            MeshesManager.Instance.SetPCSize(0, GlobalRef.Instance.PixelSizeSlider.mainSlider.value);
            UpdateUIOnly = false;
        }
    }

    /// <summary>
    /// Called when the drag ends, so the config or PlayerPrefs is written once per drag rather than
    /// on every step.
    /// </summary>
    public void EndDrag_ChangePixelSize()
    {
        if (SysConfig.Instance.IsStandalone)
        {
            // The standalone comparison uses two decimals, so a value of 3.004 over a stored
            // "3.00" formats the same and causes no rewrite. PlayerPrefs stores the raw float.
            if (SysConfig.Instance.PixelSize != GlobalRef.Instance.PixelSizeSlider.mainSlider.value.ToString("F2"))
            {
                SysConfig.Instance.PixelSize = GlobalRef.Instance.PixelSizeSlider.mainSlider.value.ToString("F2");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetFloat("PixelSize", GlobalRef.Instance.PixelSizeSlider.mainSlider.value);
        }
    }

    /// <summary>
    /// 颜色渐变模式的最大最小值范围
    /// </summary>
    /// <param name="Value"></param>
    /// <param name="range"></param>
    /// <returns></returns>
    public Color GetRGBByFloat(float Value, Range range)
    {
        return BoxColor;
    }

    /// <summary>
    /// 不切换模式的时候的单色颜色传入方法
    /// </summary>
    /// <param name="i"></param>
    public void Color_ChangePureColor(int i)   //i： 指示当前变化的帧，0或1
    {
        //当控制台本身是打开状态并且下拉菜单才可以更新配置文件，防止存储了不应该存储的信息
        if (SysConfig.Instance.IsStandalone)
        {
            // Choosing a pure color persists color mode 1 as a side effect.
            if (SysConfig.Instance.ColorMode != "1")
            {
                SysConfig.Instance.ColorMode = "1";
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("ColorMode", 1);
            PlayerPrefs.SetInt("PureColorScheme_" + i, (int)GlobalRef.Instance.Mode_FixedSingleColor.value);
        }

        // The texture comes from the slider value, not from i. For example, slider 29 selects
        // PureColors[29] and sets the handle offset to 1 - 29/29*2 = -1.
        MeshesManager.Instance.pointsMaterial[0].SetTexture("_RainbowTex", PureColors[(int)GlobalRef.Instance.Mode_FixedSingleColor.value]);
        GlobalRef.Instance.Mode_FixedSingleColor.handleRect.GetChild(0).GetComponent<UIGradient>().Offset = 1-GlobalRef.Instance.Mode_FixedSingleColor.value / 29 * 2;
        // The preview sprite is cut from a fixed 128 by 8 rectangle at the texture's origin, and a
        // new Sprite is created on every call.
        Sprite s = Sprite.Create(PureColors[(int)GlobalRef.Instance.Mode_FixedSingleColor.value], new Rect(0, 0, 128, 8), new Vector2(0.5f, 0.5f));
        Color_SetPreviewImgae(s);
        //更新点云的色彩渲染
    }

    /// <summary>
    /// Sets all eleven per-type flags and the master flag to one value, shows or hides the bounding
    /// box root, and dims each ColorType swatch to alpha 0.2 when off while keeping its RGB.
    /// Advanced_BoundingBoxSwitch does the same but leaves the per-type flags alone.
    /// </summary>
    public void Color_SwitchBoundingBox(bool OnOff)
    {
        BBoxOn_Type0 = BBoxOn_Type1 = BBoxOn_Type2 = BBoxOn_Type3 = BBoxOn_Type4 = BBoxOn_Type5 = BBoxOn_Type6 = BBoxOn_Type7 = BBoxOn_Type8 = BBoxOn_Type9 = BBoxOn_Type10 = bool_EnableBoundingBoxes = OnOff;
        BoundingBoxesManager.Instance.root.SetActive(bool_EnableBoundingBoxes);

        Color tempcolor;
        tempcolor = ColorManager.Instance.ColorType0.color;
        ColorManager.Instance.ColorType0.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType1.color;
        ColorManager.Instance.ColorType1.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType2.color;
        ColorManager.Instance.ColorType2.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType3.color;
        ColorManager.Instance.ColorType3.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType4.color;
        ColorManager.Instance.ColorType4.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType5.color;
        ColorManager.Instance.ColorType5.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType6.color;
        ColorManager.Instance.ColorType6.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType7.color;
        ColorManager.Instance.ColorType7.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType8.color;
        ColorManager.Instance.ColorType8.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType9.color;
        ColorManager.Instance.ColorType9.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType10.color;
        ColorManager.Instance.ColorType10.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
    }

    //当按住鼠标右键点击目标包围盒时发生的透明度切换，并且屏蔽由AnalysisConfig全局控制的切换
    /// <summary>
    /// 按下右键勾选UI按钮切换透明度
    /// </summary>
    /// <param name="type"></param>
    public void Color_SwitchBoundingBox(int type)
    {

        // Acts only while the right mouse button is held as the button event fires; without it the
        // call does nothing. Types outside 0 to 10 match no case. Example: type 3 with
        // BBoxOn_Type3 true turns it false and sets ColorType3's alpha to 0.2.
        if (Input.GetMouseButton(1))
        {
            Color tempcolor;

            switch (type)
            {
                case 0:
                    BBoxOn_Type0 = !BBoxOn_Type0;
                    tempcolor = ColorManager.Instance.ColorType0.color;
                    ColorManager.Instance.ColorType0.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (BBoxOn_Type0 ? 1f : 0.2f));
                    break;

                case 1:
                    BBoxOn_Type1 = !BBoxOn_Type1;
                    tempcolor = ColorManager.Instance.ColorType1.color;
                    ColorManager.Instance.ColorType1.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (BBoxOn_Type1 ? 1f : 0.2f));
                    break;

                case 2:
                    BBoxOn_Type2 = !BBoxOn_Type2;
                    tempcolor = ColorManager.Instance.ColorType2.color;
                    ColorManager.Instance.ColorType2.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (BBoxOn_Type2 ? 1f : 0.2f));
                    break;

                case 3:
                    BBoxOn_Type3 = !BBoxOn_Type3;
                    tempcolor = ColorManager.Instance.ColorType3.color;
                    ColorManager.Instance.ColorType3.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (BBoxOn_Type3 ? 1f : 0.2f));
                    break;

                case 4:
                    BBoxOn_Type4 = !BBoxOn_Type4;
                    tempcolor = ColorManager.Instance.ColorType4.color;
                    ColorManager.Instance.ColorType4.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (BBoxOn_Type4 ? 1f : 0.2f));
                    break;

                case 5:
                    BBoxOn_Type5 = !BBoxOn_Type5;
                    tempcolor = ColorManager.Instance.ColorType5.color;
                    ColorManager.Instance.ColorType5.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (BBoxOn_Type5 ? 1f : 0.2f));
                    break;

                case 6:
                    BBoxOn_Type6 = !BBoxOn_Type6;
                    tempcolor = ColorManager.Instance.ColorType6.color;
                    ColorManager.Instance.ColorType6.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (BBoxOn_Type6 ? 1f : 0.2f));
                    break;
                case 7:
                    BBoxOn_Type7 = !BBoxOn_Type7;
                    tempcolor = ColorManager.Instance.ColorType7.color;
                    ColorManager.Instance.ColorType7.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (BBoxOn_Type7 ? 1f : 0.2f));
                    break;
                case 8:
                    BBoxOn_Type8 = !BBoxOn_Type8;
                    tempcolor = ColorManager.Instance.ColorType8.color;
                    ColorManager.Instance.ColorType8.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (BBoxOn_Type8 ? 1f : 0.2f));
                    break;
                case 9:
                    BBoxOn_Type9 = !BBoxOn_Type9;
                    tempcolor = ColorManager.Instance.ColorType9.color;
                    ColorManager.Instance.ColorType9.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (BBoxOn_Type9 ? 1f : 0.2f));
                    break;
                case 10:
                    BBoxOn_Type10 = !BBoxOn_Type10;
                    tempcolor = ColorManager.Instance.ColorType10.color;
                    ColorManager.Instance.ColorType10.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (BBoxOn_Type10 ? 1f : 0.2f));
                    break;
            }
        }
    }

    /// <summary>
    /// 左侧下拉菜单，向左变化渐变方式
    /// </summary>

    public void ImagesLeft()
    {
        // Steps frame 0's scheme back by one; at index 0 the clamp in RainbowChange keeps it at 0.
        RainbowChange(0, -1);
    }

    /// <summary>
    /// 左侧下拉菜单，向右变化渐变方式
    /// </summary>
    public void ImagesRight()
    {
        // Steps frame 0's scheme forward by one, stopping at the last texture.
        RainbowChange(0, 1);
    }

    //i： 指示当前变化的帧，0或1
    //diff：指示变化的绝对数量
    /// <summary>
    /// 当双点云系统生效时，使用指定的色带来渲染指定的点云(Diff切换方向)
    /// </summary>
    /// <param name="i"></param>
    /// <param name="diff"></param>
    public void RainbowChange(int i, int diff)
    {
        // Clamps at the ends instead of wrapping: with 5 textures, index 4 + 1 stays 4 and 0 - 1
        // stays 0. The clamped index is persisted and applied even when it did not change.
        int temp = MeshesManager.Instance.pcTextureIdx[i] + diff;
        temp = Mathf.Clamp(temp, 0, textures.Length - 1);
        Color_ChangeTextureByDropDown(i,temp);
    }

    /// <summary>
    /// Like the two-argument Color_ChangeTextureByDropDown, but it also forces ColorMode "0" into
    /// the config and shows frame 0's texture in ColorSchemeImage instead of updating the dropdown
    /// and the preview button.
    /// </summary>
    private void UpdateTexture(int i, int tidx)
    {
        //配置文件
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.ColorMode != "0" || SysConfig.Instance.TextureIndex != tidx.ToString())
            {
                SysConfig.Instance.ColorMode = "0";
                SysConfig.Instance.TextureIndex = tidx.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("ColorMode", 0);
            PlayerPrefs.SetInt("ColorScheme_" + i, tidx);
        }

        //实时数据
        MeshesManager.Instance.pcTextureIdx[i] = tidx;
        MeshesManager.Instance.pointsMaterial[i].SetTexture("_RainbowTex", textures[tidx]);
        if (i == 0)
        {
            ColorSchemeImage.texture = textures[tidx];
        }
    }

    /// <summary>
    /// The HDR setters keep the slider value in memory only; nothing in this class persists them.
    /// </summary>
    public void Color_SetBBoxWireframeHDR(SliderManager SM)
    {
        BBoxWireframeHDR = SM.mainSlider.value;
    }
    public void Color_SetUntrackedBBoxHDR(SliderManager SM)
    {
        UntrackedBBoxHDR = SM.mainSlider.value;
    }

    /// <summary>
    /// Updates the intensity in memory during a drag; the parameterless overload saves it.
    /// </summary>
    public void Color_SetBGIntensity(SliderManager SM)
    {
        BackGroundColorIntensity = SM.mainSlider.value;
    }

    /// <summary>
    /// In standalone mode it rewrites the config on every call without comparing first, formatting
    /// with three decimals (100 becomes "100.000").
    /// </summary>
    public void Color_SetBGIntensity()
    {
        if (SysConfig.Instance.IsStandalone)
        {
            SysConfig.Instance.BGIntensity = BackGroundColorIntensity.ToString("F3");
            SysConfig.Instance.RewriteConfig();
            return;
        }

        PlayerPrefs.SetFloat("BGIntensity", BackGroundColorIntensity);
    }

    /// <summary>
    /// Shows the fallback indicator when material 0 reports a non-zero _IsFallBack; with no point
    /// materials it does nothing.
    /// </summary>
    public void Color_CheckShaderState()
    {
        if (MeshesManager.Instance.pointsMaterial.Count > 0)
        {
            GlobalRef.Instance.FallBackShader.SetActive(MeshesManager.Instance.pointsMaterial[0].GetInt("_IsFallBack") != 0);
        }
        
    }

    /// <summary>
    /// Snaps the intensity ceiling to preset values: below 800 becomes 256, strictly between 3000
    /// and 5000 becomes 4096, above 60000 becomes 65536. Other values pass through truncated to
    /// int; for example 4500.7 becomes 4096 and 1200.9 becomes 1200. The result is mirrored into
    /// PointCloud, ShowIntensityValue and the filter's range slider bounds and max label.
    /// </summary>
    public void Color_SetRangeLimit(SliderManager SM)
    {
        int slidervalue = (int)SM.mainSlider.value;

        if (slidervalue < 800)
        {
            SM.mainSlider.value = slidervalue = 256;
        }
        else if (slidervalue > 3000 && slidervalue < 5000)
        {
            SM.mainSlider.value = slidervalue = 4096;
        }
        else if (slidervalue > 60000)
        {
            SM.mainSlider.value = slidervalue = 65536;
        }

        // The label, PointCloud and the filter all receive the snapped integer, so they agree with
        // the slider after snapping.
        GlobalRef.Instance.IntensityRangeLimitValue.text = slidervalue.ToString("F0");
        PointCloud.Instance.IntensityUpperLimit = slidervalue;
        ShowIntensityValue.Instance.MaxValue = slidervalue;

        PointCloudFilter.Instance.IntensityRangeSlider.maxValue = PointCloud.Instance.IntensityUpperLimit;
        PointCloudFilter.Instance.IntensityRangeSlider.maxSlider.maxValue = PointCloud.Instance.IntensityUpperLimit;
        PointCloudFilter.Instance.IntensityRangeSlider.minSlider.maxValue = PointCloud.Instance.IntensityUpperLimit;
        PointCloudFilter.Instance.IntensityRangeMax.text = PointCloud.Instance.IntensityUpperLimit.ToString("D");
        PointCloudFilter.Instance.IntensityRange.max = PointCloud.Instance.IntensityUpperLimit;

        //UpdateForLivoxStream
        UDPClient.Instance.lidarAMsg.pa.upperLimit = 0;
    }

    /// <summary>
    /// Preset entry: int.Parse throws on non-numeric text. The number moves the slider and is
    /// applied without the snapping that the slider overload does.
    /// </summary>
    public void Color_SetRangeLimit(TMP_InputField IF)
    {
        int frompresetvalue = int.Parse(IF.text);
        GlobalRef.Instance.IntensityRangeLimitSlider.mainSlider.value = (float)frompresetvalue;

        PointCloud.Instance.IntensityUpperLimit = frompresetvalue;
        ShowIntensityValue.Instance.MaxValue = frompresetvalue;

        PointCloudFilter.Instance.IntensityRangeSlider.maxValue = PointCloud.Instance.IntensityUpperLimit;
        PointCloudFilter.Instance.IntensityRangeSlider.maxSlider.maxValue = PointCloud.Instance.IntensityUpperLimit;
        PointCloudFilter.Instance.IntensityRangeSlider.minSlider.maxValue = PointCloud.Instance.IntensityUpperLimit;
        PointCloudFilter.Instance.IntensityRangeMax.text = PointCloud.Instance.IntensityUpperLimit.ToString("D");
        PointCloudFilter.Instance.IntensityRange.max = PointCloud.Instance.IntensityUpperLimit;
    }

    /// <summary>
    /// Persists the current ceiling; in standalone mode the config is rewritten on every call.
    /// </summary>
    public void Color_SetRangeLimit()
    {
        if (SysConfig.Instance.IsStandalone)
        {
            SysConfig.Instance.IntensityRangeLimit = PointCloud.Instance.IntensityUpperLimit.ToString();
            SysConfig.Instance.RewriteConfig();
            return;
        }

        PlayerPrefs.SetFloat("IntensityRangeLimit", PointCloud.Instance.IntensityUpperLimit);
    }

    /// <summary>
    /// Updates the label and the shader during a drag without saving; the parameterless overload
    /// persists.
    /// </summary>
    public void Color_SetDistanceLimit(SliderManager SM)
    {
        float sliderValue = SM.mainSlider.value;

        GlobalRef.Instance.DistanceRangeLimitValue.text = sliderValue.ToString("F1");
        PointCloud.Instance.RepeatDistance = GlobalRef.Instance.DistanceRangeLimitSlider.mainSlider.value;
        MeshesManager.Instance.pointsMaterial[0].SetFloat("_RepeatDistance", PointCloud.Instance.RepeatDistance);
    }

    /// <summary>
    /// Keypad entry: float.Parse throws on non-numeric text. The shared slider is moved, then the
    /// value is applied and saved through the parameterless overload.
    /// </summary>
    public void Color_SetDistanceLimit(TMP_InputField IF)
    {
        float frompresetvalue = float.Parse(IF.text);                                                                           //从数字键盘的输入内容中提取float
        GlobalRef.Instance.DistanceRangeLimitSlider.mainSlider.value = frompresetvalue;                                         //因为这个UI共用同一个活动滑条，所以这样做同步设计

        Color_SetDistanceLimit();
        
    }

    /// <summary>
    /// Applies and persists in one step; in standalone mode the config is rewritten on every call.
    /// </summary>
    public void Color_SetDistanceLimit()
    {
        PointCloud.Instance.RepeatDistance = GlobalRef.Instance.DistanceRangeLimitSlider.mainSlider.value;
        MeshesManager.Instance.pointsMaterial[0].SetFloat("_RepeatDistance", PointCloud.Instance.RepeatDistance);   //那么实际执行内容仅有这一句话，在某些时候需要主动更新，某些时候被动更新，一定要区别开

        if (SysConfig.Instance.IsStandalone)
        {
            SysConfig.Instance.DistanceRangeLimit = PointCloud.Instance.RepeatDistance.ToString();
            SysConfig.Instance.RewriteConfig();
            return;
        }

        PlayerPrefs.SetFloat("DistanceRangeLimit", PointCloud.Instance.RepeatDistance);
    }

    /// <summary>
    /// The preview button shows either a gradient effect or a sprite. This form enables UIGradient
    /// and clears the sprite; the Sprite form below does the reverse.
    /// </summary>
    public void Color_SetPreviewImgae(Gradient gradient)
    {
        GlobalRef.Instance.ShowColorSettingButton.GetComponent<UIGradient>().EffectGradient = gradient;
        GlobalRef.Instance.ShowColorSettingButton.GetComponent<UIGradient>().enabled = true;
        GlobalRef.Instance.ShowColorSettingButton.sprite = null;
    }
    public void Color_SetPreviewImgae(Sprite sprite)
    {
        GlobalRef.Instance.ShowColorSettingButton.sprite = sprite;
        GlobalRef.Instance.ShowColorSettingButton.GetComponent<UIGradient>().enabled = false;
    }

    #endregion

    #region 网络的设置视图
    /// <summary>
    /// 左侧输入IP变化时要做的事情
    /// </summary>
    public void Net_PointCloudIP()
    {
        // WebSocket branch. The field text is applied only when it is non-blank, the socket is not
        // connected, initialization is over, and the text differs from the socket's ip. Accepted
        // text goes to the UDP target, the socket and the secondary field, and is then persisted,
        // logged and announced.
        if (isWebSocketConnectLidar && !string.IsNullOrWhiteSpace(GlobalRef.Instance.LiDARIPInputField.text) && !GlobalRef.Instance.WebSocket_Default.connected && !DataInitialization && GlobalRef.Instance.WebSocket_Default.ip != GlobalRef.Instance.LiDARIPInputField.text)
        {
            UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.WebSocket_Default.ip = GlobalRef.Instance.LiDARIPInputField_Secondary.text = GlobalRef.Instance.LiDARIPInputField.text;

            if (GlobalRef.Instance.WebSocket_Default.connected && GlobalRef.Instance.WebSocket_Default.EnableNetSource)        //若连接状态下更新了ip地址,则强制重连
            {
                GlobalRef.Instance.WebSocket_Default.Reconnect();
            }
            if (SysConfig.Instance.IsStandalone)
            {
                if (SysConfig.Instance.RecordIP != GlobalRef.Instance.LiDARIPInputField.text)
                {
                    SysConfig.Instance.RecordIP = GlobalRef.Instance.LiDARIPInputField.text;
                    SysConfig.Instance.RewriteConfig();
                }
            }
            else
            {
                PlayerPrefs.SetString("LockValue_PointCloudIP", GlobalRef.Instance.LiDARIPInputField.text);
            }
            Debug.Log("PointCloud ip update to: " + GlobalRef.Instance.WebSocket_Default.ip);

            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case (MultiLanguage.PresetLanguage.Chinese):
                    Notifications("网络配置", "点云网络IP地址已配置为 " + GlobalRef.Instance.LiDARIPInputField.text);
                    break;
                case (MultiLanguage.PresetLanguage.English):
                    Notifications("Network", "The IP address of point cloud source has been set to " + GlobalRef.Instance.LiDARIPInputField.text);
                    break;
                default:
                    break;
            }
        }

        // UDP branch, with the same gates but checked against the UDP client: it must not be
        // receiving and its LidarIP must differ. The WebSocket ip is left as is.
        if (!isWebSocketConnectLidar && !string.IsNullOrWhiteSpace(GlobalRef.Instance.LiDARIPInputField.text) && !UDPClient.Instance.lidarAMsg.canRecvMsg && !DataInitialization && UDPClient.Instance.lidarAMsg.LidarIP != GlobalRef.Instance.LiDARIPInputField.text)
        {
            UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.LiDARIPInputField_Secondary.text = GlobalRef.Instance.LiDARIPInputField.text;

            if (SysConfig.Instance.IsStandalone)
            {
                if (SysConfig.Instance.RecordIP != GlobalRef.Instance.LiDARIPInputField.text)
                {
                    SysConfig.Instance.RecordIP = GlobalRef.Instance.LiDARIPInputField.text;
                    SysConfig.Instance.RewriteConfig();
                }
            }
            else
            {
                PlayerPrefs.SetString("LockValue_PointCloudIP", GlobalRef.Instance.LiDARIPInputField.text);
            }
            Debug.Log("PointCloud ip update to: " + UDPClient.Instance.lidarAMsg.LidarIP);

            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case (MultiLanguage.PresetLanguage.Chinese):
                    Notifications("网络配置", "点云网络IP地址已配置为 " + GlobalRef.Instance.LiDARIPInputField.text);
                    break;
                case (MultiLanguage.PresetLanguage.English):
                    Notifications("Network", "The IP address of point cloud source has been set to " + GlobalRef.Instance.LiDARIPInputField.text);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Copies the secondary field everywhere without the blank, idle or initialization checks of
    /// Net_PointCloudIP, and persists only when the value changed; no notification is shown.
    /// </summary>
    public void Net_PointCloudIP_Secondary()
    {
        UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.WebSocket_Default.ip = GlobalRef.Instance.LiDARIPInputField.text = GlobalRef.Instance.LiDARIPInputField_Secondary.text;

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.RecordIP != GlobalRef.Instance.LiDARIPInputField.text)
            {
                SysConfig.Instance.RecordIP = GlobalRef.Instance.LiDARIPInputField.text;
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetString("LockValue_PointCloudIP", GlobalRef.Instance.LiDARIPInputField.text);
        }
    }

    /// <summary>
    /// Same as the parameterless form but takes the address from the argument; the secondary field
    /// is not updated.
    /// </summary>
    public void Net_PointCloudIP_Secondary(string IP)
    {
        UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.WebSocket_Default.ip = GlobalRef.Instance.LiDARIPInputField.text = IP;

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.RecordIP != GlobalRef.Instance.LiDARIPInputField.text)
            {
                SysConfig.Instance.RecordIP = GlobalRef.Instance.LiDARIPInputField.text;
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetString("LockValue_PointCloudIP", GlobalRef.Instance.LiDARIPInputField.text);
        }
    }
    /// <summary>
    /// 左侧输入PORT变化时要做的事情
    /// </summary>
    public void Net_PointCloudPort()
    {
        // Port counterpart of the WebSocket branch in Net_PointCloudIP, with the same gates
        // checked against the socket's port.
        if (isWebSocketConnectLidar && !string.IsNullOrWhiteSpace(GlobalRef.Instance.LiDARPortInputField.text) && !GlobalRef.Instance.WebSocket_Default.connected && !DataInitialization && GlobalRef.Instance.WebSocket_Default.port != GlobalRef.Instance.LiDARPortInputField.text)
        {
            GlobalRef.Instance.WebSocket_Default.port = GlobalRef.Instance.LiDARPortInputField_Secondary.text = GlobalRef.Instance.LiDARPortInputField.text;

            if (GlobalRef.Instance.WebSocket_Default.connected && GlobalRef.Instance.WebSocket_Default.EnableNetSource)        //若连接状态下更新了ip地址,则强制重连
            {
                GlobalRef.Instance.WebSocket_Default.Reconnect();
            }

            if (SysConfig.Instance.IsStandalone)
            {
                if (SysConfig.Instance.RecordPort != GlobalRef.Instance.LiDARPortInputField.text)
                {
                    SysConfig.Instance.RecordPort = GlobalRef.Instance.LiDARPortInputField.text;
                    SysConfig.Instance.RewriteConfig();
                }
            }
            else
            {
                PlayerPrefs.SetString("LockValue_PointCloudPort", GlobalRef.Instance.LiDARPortInputField.text);
            }
            Debug.Log("PointCloud port update to: " + GlobalRef.Instance.WebSocket_Default.port);

            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case (MultiLanguage.PresetLanguage.Chinese):
                    Notifications("网络配置", "点云网络端口号已配置为 " + GlobalRef.Instance.LiDARPortInputField.text);
                    break;
                case (MultiLanguage.PresetLanguage.English):
                    Notifications("Network", "The port of point cloud source has been set to " + GlobalRef.Instance.LiDARPortInputField.text);
                    break;
                default:
                    break;
            }
        }

        // Port counterpart of the UDP branch, gated on the UDP client not receiving and its
        // LidarPort differing.
        if (!isWebSocketConnectLidar && !string.IsNullOrWhiteSpace(GlobalRef.Instance.LiDARPortInputField.text) && !UDPClient.Instance.lidarAMsg.canRecvMsg && !DataInitialization && UDPClient.Instance.lidarAMsg.LidarPort != GlobalRef.Instance.LiDARPortInputField.text)
        {
            UDPClient.Instance.lidarAMsg.LidarPort = GlobalRef.Instance.LiDARPortInputField.text;

            if (SysConfig.Instance.IsStandalone)
            {
                if (SysConfig.Instance.RecordPort != GlobalRef.Instance.LiDARPortInputField.text)
                {
                    SysConfig.Instance.RecordPort = GlobalRef.Instance.LiDARPortInputField.text;
                    SysConfig.Instance.RewriteConfig();
                }
            }
            else
            {
                PlayerPrefs.SetString("LockValue_PointCloudPort", GlobalRef.Instance.LiDARPortInputField.text);
            }
            Debug.Log("PointCloud port update to: " + UDPClient.Instance.lidarAMsg.LidarPort);

            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case (MultiLanguage.PresetLanguage.Chinese):
                    Notifications("网络配置", "点云网络端口号已配置为 " + GlobalRef.Instance.LiDARPortInputField.text);
                    break;
                case (MultiLanguage.PresetLanguage.English):
                    Notifications("Network", "The port of point cloud source has been set to " + GlobalRef.Instance.LiDARPortInputField.text);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Copies the secondary port field everywhere without the gates, persisting when changed.
    /// </summary>
    public void Net_PointCloudPort_Secondary()
    {
        UDPClient.Instance.lidarAMsg.LidarPort = GlobalRef.Instance.WebSocket_Default.port = GlobalRef.Instance.LiDARPortInputField.text = GlobalRef.Instance.LiDARPortInputField_Secondary.text;

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.RecordPort != GlobalRef.Instance.LiDARPortInputField.text)
            {
                SysConfig.Instance.RecordPort = GlobalRef.Instance.LiDARPortInputField.text;
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetString("LockValue_PointCloudPort", GlobalRef.Instance.LiDARPortInputField.text);
        }
    }

    /// <summary>
    /// Takes the port from the argument; the secondary field is not updated.
    /// </summary>
    public void Net_PointCloudPort_Secondary(string Port)
    {
        UDPClient.Instance.lidarAMsg.LidarPort = GlobalRef.Instance.WebSocket_Default.port = GlobalRef.Instance.LiDARPortInputField.text = Port;

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.RecordPort != GlobalRef.Instance.LiDARPortInputField.text)
            {
                SysConfig.Instance.RecordPort = GlobalRef.Instance.LiDARPortInputField.text;
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetString("LockValue_PointCloudPort", GlobalRef.Instance.LiDARPortInputField.text);
        }
    }

    /// <summary>
    /// 单个点云源的唯一标识符
    /// </summary>
    public void Net_LidarID()
    {
    }

    /// <summary>
    /// 控制网络点云热插拔状态
    /// </summary>
    /// <param name="Re"></param>
    public void Net_PointCloudSwitch(bool Re)
    {
    }

    /// <summary>
    /// 控制网络自动重连延时的输入框
    /// </summary>
    public void Net_PointCloudDelay()
    {
    }

    public void Net_PointCloudBuffer()
    {
        // The flag is checked before TryParse, so while it is set maxBufferSize is left untouched,
        // as it is when the text is no number.
        // The field holds megabytes and is scaled to bytes below, e.g. 16 becomes 16 777 216.
        if (!string.IsNullOrWhiteSpace(GlobalRef.Instance.PointCloudBufferInputField.text) && !DontUpdatePCBufferTextAgain && int.TryParse(GlobalRef.Instance.PointCloudBufferInputField.text, out int maxBufferSize))
        {
            GlobalRef.Instance.WebSocket_Default.maxBufferSize = maxBufferSize * (1024 * 1024);
            Debug.Log("WebSockets.maxBufferSize: " + GlobalRef.Instance.WebSocket_Default.maxBufferSize);
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case (MultiLanguage.PresetLanguage.Chinese):
                    Notifications("网络配置", "点云网络最大缓存已配置为 " + GlobalRef.Instance.PointCloudBufferInputField.text + " MB");
                    break;
                case (MultiLanguage.PresetLanguage.English):
                    Notifications("Network", "The Max buffer of point cloud source has been set to " + GlobalRef.Instance.PointCloudBufferInputField.text + " MB");
                    break;
                default:
                    break;
            }
        }

        // The flag is cleared after one skipped call, so only the first edit event after
        // Net_PointCloudBuffer(int) is ignored.
        if (DontUpdatePCBufferTextAgain)
        {
            DontUpdatePCBufferTextAgain = false;
        }

    }

    /// <summary>
    /// 外界扩展原始IP数据时调用
    /// </summary>
    public void Net_PointCloudBuffer(int ExpandMaxBufferSize)
    {
        // Bytes are shown as whole megabytes by integer division: 20 000 000 bytes shows as 19.
        GlobalRef.Instance.PointCloudBufferInputField.text = (ExpandMaxBufferSize / 1024 / 1024).ToString();

        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case (MultiLanguage.PresetLanguage.Chinese):
                Notifications("网络配置", "最大缓存量已扩展为 " + GlobalRef.Instance.PointCloudBufferInputField.text + "Mb");
                break;
            case (MultiLanguage.PresetLanguage.English):
                Notifications("Net config", "Max buffer size expend to " + GlobalRef.Instance.PointCloudBufferInputField.text + "Mb");
                break;
            default:
                break;
        }
        // Set after the text and the notification, so it guards the next run of the parameterless
        // overload.
        DontUpdatePCBufferTextAgain = true;
    }

    /// <summary>
    /// Accepts a non-blank address after initialization when it differs from the socket's Ip.
    /// Unlike Net_PointCloudIP there is no connection-state check. Accepted text is persisted and
    /// announced.
    /// </summary>
    public void Net_ZalvitixIP()
    {
        if (!string.IsNullOrWhiteSpace(GlobalRef.Instance.ZalvitixIPInputField.text) && !DataInitialization && GlobalRef.Instance.WebSocket_Zalvitix.Ip != GlobalRef.Instance.ZalvitixIPInputField.text)
        {
            GlobalRef.Instance.WebSocket_Zalvitix.Ip = GlobalRef.Instance.ZalvitixIPInputField.text;

            Debug.Log("Zalvitix ip update to: " + GlobalRef.Instance.WebSocket_Zalvitix.Ip);

            if (SysConfig.Instance.IsStandalone)
            {
                if (SysConfig.Instance.O_RecordIP != GlobalRef.Instance.ZalvitixIPInputField.text)
                {
                    SysConfig.Instance.O_RecordIP = GlobalRef.Instance.ZalvitixIPInputField.text;
                    SysConfig.Instance.RewriteConfig();
                }
            }
            else
            {
                PlayerPrefs.SetString("LockValue_WebGLIP", GlobalRef.Instance.ZalvitixIPInputField.text);
            }

            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case (MultiLanguage.PresetLanguage.Chinese):
                    Notifications("网络配置", "网页网络IP地址已配置为 " + GlobalRef.Instance.ZalvitixIPInputField.text);
                    break;
                case (MultiLanguage.PresetLanguage.English):
                    Notifications("Network", "The IP address of web source has been set to " + GlobalRef.Instance.ZalvitixIPInputField.text);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Port counterpart of Net_ZalvitixIP, with the same gates.
    /// </summary>
    public void Net_ZalvitixPort()
    {
        if (!string.IsNullOrWhiteSpace(GlobalRef.Instance.ZalvitixPortInputField.text) && !DataInitialization && GlobalRef.Instance.WebSocket_Zalvitix.Port != GlobalRef.Instance.ZalvitixPortInputField.text)
        {
            GlobalRef.Instance.WebSocket_Zalvitix.Port = GlobalRef.Instance.ZalvitixPortInputField.text;

            Debug.Log("Zalvitix port update to: " + GlobalRef.Instance.WebSocket_Zalvitix.Port);

            if (SysConfig.Instance.IsStandalone)
            {
                if (SysConfig.Instance.O_RecordPort != GlobalRef.Instance.ZalvitixPortInputField.text)
                {
                    SysConfig.Instance.O_RecordPort = GlobalRef.Instance.ZalvitixPortInputField.text;
                    SysConfig.Instance.RewriteConfig();
                }
            }
            else
            {
                PlayerPrefs.SetString("LockValue_WebGLPort", GlobalRef.Instance.ZalvitixPortInputField.text);
            }

            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case (MultiLanguage.PresetLanguage.Chinese):
                    Notifications("网络配置", "网页网络端口号已配置为 " + GlobalRef.Instance.ZalvitixPortInputField.text);
                    break;
                case (MultiLanguage.PresetLanguage.English):
                    Notifications("Network", "The port of web source has been set to " + GlobalRef.Instance.ZalvitixPortInputField.text);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 控制网络点云热插拔状态
    /// </summary>
    /// <param name="Re"></param>
    public void Net_ZalvitixSwitch(bool Re)
    {
        // The toggle value is stored directly as DelayReconnect on the web socket, then announced.
        GlobalRef.Instance.WebSocket_Zalvitix.DelayReconnect = Re;
        Debug.Log("WebSocket_GL.DelayReconnect: " + Re);

        //切换连接Notification
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case (MultiLanguage.PresetLanguage.Chinese):
                Notifications("网络配置", "网页网络自动重连已 " + (Re ? "开启" : "关闭"));
                break;
            case (MultiLanguage.PresetLanguage.English):
                Notifications("Network", "The reconnection of web source now " + (Re ? "enabled" : "disabled"));
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// 控制网页引擎会话重连延时的输入框
    /// </summary>
    public void Net_ZalvitixDelay()
    {
    }

    /// <summary>
    /// 用于使点云端口和IP地址在一定时间内不允许覆盖以校准设定
    /// </summary>
    /// <param name="TG"></param>
    public void Net_LockIPOrPort(Toggle TG)
    {
    }

    /// <summary>
    /// 网络线路切换（非WS即UDP）（极简UDP,网页GL-UDP）
    /// </summary>
    /// <param name="UseWS"></param>
    public void Net_SwitchNetType(bool UseWS)
    {
        // Only the flag and UDPClient's UI change here; the protocol type is set by the int
        // overload.
        isWebSocketConnectLidar = UseWS;

        UDPClient.Instance.SwitchNetTypeUI(UseWS);
        Notifications("网络配置", "当前连接方式已切换为:" + (UseWS ? " WebSocket."
                                                                    : " UDP."),
                        "Network", "Current net type has been switched to " + (UseWS ? " WebSocket."
                                                                                    : " UDP.")); 
    }

    /// <summary>
    /// Index 0 selects the first protocol value of the pair and any other index selects the second;
    /// only index 2 switches to WebSocket. Example: index 1 gives the second UDP protocol value,
    /// isWebSocketConnectLidar false, and the playback warning.
    /// </summary>
    public void Net_SwitchNetType(int NT)
    {
        bool WSbool = NT == 2;
        UDPClient.Instance.beltarixLidarProtocolType = NT == 0 ? BeltarixLidarProtocol.BeltarixLidarProtocol_UDP_LivoxSCI : BeltarixLidarProtocol.BeltarixLidarProtocol_UDP; //UDP与极简UDP切换
        isWebSocketConnectLidar = WSbool;

        // Indexes other than 0 show a warning about playback while recording.
        if(NT != 0)
        {
            Notifications("网络配置", "当前连接方式可能会导致录制点云时播放卡顿",
                          "Network", "Current connection type may cause playback jam when recording point clouds");
        }
    }

    /// <summary>
    /// Only posts a tip; no setting changes.
    /// </summary>
    public void Net_SwitchNetTypeBlockTips()
    {
        Notifications("网络配置", "请在关闭网络开关后再切换连接方式!",
                        "Network", "Please change the net type after closing the network switch!");
    }
    #endregion

    #region 视图的设置视图
    /// <summary>
    /// The dropdown index maps through FontSizeSet; for example index 4 gives size 8, which
    /// TextsManager applies to the labels.
    /// </summary>
    public void Label_ChangeFontSize(Michsky.UI.ModernUIPack.CustomDropdown CDD)
    {
        FontSizeSetIndex = CDD.index;

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.FontSize != FontSizeSetIndex.ToString())
            {
                SysConfig.Instance.FontSize = FontSizeSetIndex.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("FontSize", FontSizeSetIndex);
        }

        // The size is looked up from the dropdown index again rather than from FontSizeSetIndex;
        // both hold the same value here.
        FontSize = FontSizeSet[CDD.index];
        TextsManager.Instance.UpdateTextsSize(FontSizeSet[CDD.index]);
    }

    /// <summary>
    /// Exactly one of the two direction indicators is active: B when on, A when off. The setting is
    /// persisted as AlignLabels.
    /// </summary>
    public void Label_ChangeTextDirection(bool IsOn)
    {
        TextDirectionForword = IsOn;
        LabelInfomation.Instance.TextDirectionA.SetActive(!IsOn);
        LabelInfomation.Instance.TextDirectionB.SetActive(IsOn);

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.AlignLabels != (TextDirectionForword ? "1" : "0"))
            {
                SysConfig.Instance.AlignLabels = (TextDirectionForword ? "1" : "0");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("AlignLabels", TextDirectionForword ? 1 : 0);
        }
    }

    /// <summary>
    /// Exactly one of the two length indicators is active: the 64 one when on, the 128 one when
    /// off.
    /// </summary>
    public void Label_ChangeTextLength(bool IsOn)
    {
        TextLength64 = IsOn;
        LabelInfomation.Instance.TextLength64.SetActive(IsOn);
        LabelInfomation.Instance.TextLength128.SetActive(!IsOn);

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.TextLength64 != (TextLength64 ? "1" : "0"))
            {
                SysConfig.Instance.TextLength64 = (TextLength64 ? "1" : "0");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("TextLength64", TextLength64 ? 1 : 0);
        }
    }

    /// <summary>
    /// The slider holds a horizontal angle that is converted to Unity's vertical field of view. For
    /// example, 90 degrees at aspect 16/9 gives about 58.7 degrees vertical. The marker is then
    /// adjusted with both values.
    /// </summary>
    public void Advanced_FieldOfView(SliderManager SM)
    {
        Camera.main.fieldOfView = Camera.HorizontalToVerticalFieldOfView(SM.mainSlider.value, aspectRatio);
        DirectionMarker.Instance.AdjustMarkerByFOV(Camera.main.fieldOfView, SM.mainSlider.value);
    }

    /// <summary>
    /// Slider percent to factor: 50 becomes 0.5. The keyboard setting below uses the same scaling.
    /// </summary>
    public void Advanced_MouseSensitivity(SliderManager SM)
    {
        MouseRViz.Instance.MouseSensitive = SM.mainSlider.value / 100;
    }

    public void Advanced_KeyboardSensitivity(SliderManager SM)
    {
        MouseRViz.Instance.KeyboardSensitive = SM.mainSlider.value / 100;
    }

    /// <summary>
    /// Passed through unscaled, unlike the two sensitivities above.
    /// </summary>
    public void Advanced_AccelerateSensitivity(SliderManager SM)
    {
        MouseRViz.Instance.MaxSensitiveBoost = SM.mainSlider.value;
    }

    /// <summary>
    /// One gray level sets all three channels; the change is not saved here.
    /// </summary>
    public void Advanced_BackgroundGrayScale(SliderManager SM)
    {
        float i = SM.mainSlider.value;
        Camera.main.backgroundColor = new Color(i, i, i, 1);
    }

    /// <summary>
    /// Looks up the Bloom component on Camera.main at each call.
    /// </summary>
    public void Advanced_Bloom(bool Value)
    {
        Camera.main.GetComponent<Bloom>().enabled = Value;
    }

    /// <summary>
    /// Index 0 disables the post-process layer and sets None; 1 to 3 enable it with FXAA, SMAA and
    /// TAA respectively. Any other non-zero index still enables the layer but returns before
    /// changing the antialiasing mode.
    /// </summary>
    public void Advanced_AntiAliasing(int Value)
    {
        GlobalRef.Instance.postProcessLayer.enabled = Value != 0;

        switch (Value)
        {
            default:
                return;
            case 0:
                GlobalRef.Instance.postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.None;
                break;

            case 1:
                GlobalRef.Instance.postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.FastApproximateAntialiasing;
                break;

            case 2:
                GlobalRef.Instance.postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
                break;

            case 3:
                GlobalRef.Instance.postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing;
                break;
        }
    }

    /// <summary>
    /// Shows or hides the FPS text and announces the change.
    /// </summary>
    public void Advanced_FPSCounter(bool Value)
    {
        GlobalRef.Instance.FPSText.SetActive(Value);

        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case (MultiLanguage.PresetLanguage.Chinese):
                Notifications("其他配置", "帧率显示已 " + (Value ? "开启" : "关闭"));
                break;
            case (MultiLanguage.PresetLanguage.English):
                Notifications("Other settings", "FPS Text " + (Value ? "enabled" : "disabled"));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Turning it on clears the mesh data at once; turning it off only clears the flag.
    /// </summary>
    public void Advanced_DynamicPointsOnly(bool Value)
    {
        DynamicPointsOnly = Value;

        if (DynamicPointsOnly)
        {
            MeshesManager.Instance.ClearAllMeshData();
        }
    }

    /// <summary>
    /// Stores the flag and announces it; the pivot object itself is not touched here.
    /// </summary>
    public void Advanced_CameraCenterMarker(bool Value)
    {
        PivotMeshActive = Value;

        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case (MultiLanguage.PresetLanguage.Chinese):
                Notifications("其他配置", "中心标记已 " + (Value ? "开启" : "关闭"));
                break;
            case (MultiLanguage.PresetLanguage.English):
                Notifications("Other settings", "Pivot center object " + (Value ? "enabled" : "disabled"));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same as Color_SwitchBoundingBox(bool) except that the per-type flags keep their values, so
    /// restoring the master switch brings back the earlier per-type choices.
    /// </summary>
    public void Advanced_BoundingBoxSwitch(bool Value)
    {
        bool_EnableBoundingBoxes = Value;
        BoundingBoxesManager.Instance.root.SetActive(Value);

        Color tempcolor;
        tempcolor = ColorManager.Instance.ColorType0.color;
        ColorManager.Instance.ColorType0.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType1.color;
        ColorManager.Instance.ColorType1.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType2.color;
        ColorManager.Instance.ColorType2.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType3.color;
        ColorManager.Instance.ColorType3.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType4.color;
        ColorManager.Instance.ColorType4.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType5.color;
        ColorManager.Instance.ColorType5.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType6.color;
        ColorManager.Instance.ColorType6.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType7.color;
        ColorManager.Instance.ColorType7.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType8.color;
        ColorManager.Instance.ColorType8.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType9.color;
        ColorManager.Instance.ColorType9.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
        tempcolor = ColorManager.Instance.ColorType10.color;
        ColorManager.Instance.ColorType10.color = new Color(tempcolor.r, tempcolor.g, tempcolor.b, (bool_EnableBoundingBoxes ? 1f : 0.2f));
    }

    /// <summary>
    /// A zero is rejected with a notification and replaced by 200; other integers, including
    /// negative ones, are stored. Values are saved to PlayerPrefs even in standalone mode. Text
    /// that is not an integer only produces a notification.
    /// </summary>
    public void Advanced_SlowFlightLength()
    {
        if (int.TryParse(GlobalRef.Instance.SlowFlightLengthInputField.text, out LowSpeedFlyValue))
        {
            if (LowSpeedFlyValue == 0)
            {
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case (MultiLanguage.PresetLanguage.Chinese):
                        Notifications("值错误", "请勿输入0值");
                        break;
                    case (MultiLanguage.PresetLanguage.English):
                        Notifications("Error value", "Do not enter 0 value");
                        break;
                    default:
                        break;
                }

                LowSpeedFlyValue = 200;
                PlayerPrefs.SetInt("LowSpeedFlyValue", 200);
            }
            else
            {
                PlayerPrefs.SetInt("LowSpeedFlyValue", LowSpeedFlyValue);
            }
        }
        else
        {
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case (MultiLanguage.PresetLanguage.Chinese):
                    Notifications("值错误", "请勿输入非数字字符");
                    break;
                case (MultiLanguage.PresetLanguage.English):
                    Notifications("Error value", "Do not enter non-digit characters");
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Same rules as the slow flight length, with 60 as the replacement for zero.
    /// </summary>
    public void Advanced_FastFlightLength()
    {
        if (int.TryParse(GlobalRef.Instance.FastFlightLengthInputField.text, out HighSpeedFlyValue))
        {
            if (HighSpeedFlyValue == 0)
            {
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case (MultiLanguage.PresetLanguage.Chinese):
                        Notifications("值错误", "请勿输入0值");
                        break;
                    case (MultiLanguage.PresetLanguage.English):
                        Notifications("Error value", "Do not enter 0 value");
                        break;
                    default:
                        break;
                }

                HighSpeedFlyValue = 60;
                PlayerPrefs.SetInt("HighSpeedFlyValue", 60);
            }
            else
            {
                PlayerPrefs.SetInt("HighSpeedFlyValue", HighSpeedFlyValue);
            }
        }
        else
        {
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case (MultiLanguage.PresetLanguage.Chinese):
                    Notifications("值错误", "请勿输入非数字字符");
                    break;
                case (MultiLanguage.PresetLanguage.English):
                    Notifications("Error value", "Do not enter non-digit characters");
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Applies the slider on every drag step; persistence waits for EndDrag_DynamicPointsDecay.
    /// </summary>
    public void Advanced_DynamicPointsDecay() //UI点击拖拽时自动执行
    {
        if (!UpdateUIOnly)
        {
            MeshesManager.Instance.ChangeFrameDecay(GlobalRef.Instance.DynamicPointsDecaySlider.mainSlider.value, false);
            UpdateUIOnly = false;
        }
    }

    /// <summary>
    /// The standalone check compares the default float text, so the file is rewritten only when
    /// that text changes.
    /// </summary>
    public void EndDrag_DynamicPointsDecay()
    {
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.DynamicDecay != GlobalRef.Instance.DynamicPointsDecaySlider.mainSlider.value.ToString())
            {
                SysConfig.Instance.DynamicDecay = GlobalRef.Instance.DynamicPointsDecaySlider.mainSlider.value.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetFloat("DynamicDecay", GlobalRef.Instance.DynamicPointsDecaySlider.mainSlider.value);
        }

    }

    /// <summary>
    /// Static counterpart of Advanced_DynamicPointsDecay.
    /// </summary>
    public void Advanced_StaticPointsDecay() //UI点击拖拽时自动执行
    {
        if (!UpdateUIOnly)
        {
            MeshesManager.Instance.ChangeFrameDecay(GlobalRef.Instance.StaticPointsDecaySlider.mainSlider.value, true);
            UpdateUIOnly = false;
        }
    }

    /// <summary>
    /// Static counterpart of EndDrag_DynamicPointsDecay.
    /// </summary>
    public void EndDrag_StaticPointsDecay()
    {
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.StaticDecay != GlobalRef.Instance.StaticPointsDecaySlider.mainSlider.value.ToString())
            {
                SysConfig.Instance.StaticDecay = GlobalRef.Instance.StaticPointsDecaySlider.mainSlider.value.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetFloat("StaticDecay", GlobalRef.Instance.StaticPointsDecaySlider.mainSlider.value);
        }
    }


    /// <summary>
    /// Fades the main panels and both sub-canvas groups over 0.3 seconds, turns off the
    /// translucency source on CameraRViz while hidden, hides the direction marker, and stops the
    /// main panels catching raycasts. NoUIMode then lets Shortcut_NoUIMode restore everything with
    /// Escape.
    /// </summary>
    public void Advanced_HideUISwitch(bool Value)
    {
        GlobalRef.Instance.MainPanels.DOFade(Value ? 0 : 1, 0.3f);
        SubCanvasController.Instance.HomepagePanelSubCanvasGroup.DOFade(Value ? 0 : 1, 0.3f);
        SubCanvasController.Instance.MainPanelSubCanvasGroup.DOFade(Value ? 0 : 1, 0.3f);
        GlobalRef.Instance.CameraRViz.GetComponent<TranslucentImageSource>().enabled = !Value;
        Advanced_HideDirectionMarkerSwitch(Value);
        GlobalRef.Instance.MainPanels.blocksRaycasts = !Value;
        NoUIMode = Value;
    }

    /// <summary>
    /// Hides the UI, then after the 0.3-second fade sets the switch back to off and redraws it,
    /// without calling Advanced_HideUISwitch(false).
    /// </summary>
    public void Advanced_HideUISwitch(SwitchManager SM)
    {
        Advanced_HideUISwitch(true);
        StartCoroutine(DelayOffHideUISwitch(SM));
    }

    /// <summary>
    /// The wait matches the fade length used by Advanced_HideUISwitch.
    /// </summary>
    private IEnumerator DelayOffHideUISwitch(SwitchManager SM)
    {
        yield return new WaitForSeconds(0.3f);
        SM.isOn = false;
        SM.UpdateUI();
    }

    /// <summary>
    /// Acts only while the network source is disabled: it enables the connection and sets NetSwitch
    /// on to match.
    /// </summary>
    public void Advanced_OpenLiDARSource()
    {
        if (!ws_script.Instance.EnableNetSource)
        {
            ws_script.Instance.EnableLiDARConnection(true);
            GlobalRef.Instance.NetSwitch.isOn = true;
            GlobalRef.Instance.NetSwitch.UpdateUI();
            Debug.Log("OpenOnlineDataSource | start play online data");
        }
    }

    /// <summary>
    /// With NetSwitch on, it runs an off/on cycle through ReconnectBehaviour; with it off, it
    /// invokes the switch's on events once. In both cases ShowConnectingThenHide runs alongside.
    /// </summary>
    public void Advanced_ConnectOrReconnect()
    {
        if (GlobalRef.Instance.NetSwitch.isOn)
        {
            StartCoroutine(ReconnectBehaviour());
        }
        else
        {
            GlobalRef.Instance.NetSwitch.OnEvents.Invoke();
        }

        StartCoroutine(ShowConnectingThenHide());
    }

    /// <summary>
    /// Net_PointCloudIP and Net_PointCloudPort run between the two 0.1-second waits, after the off
    /// events and before the on events. Their own checks skip a link that is still connected or
    /// receiving.
    /// </summary>
    private IEnumerator ReconnectBehaviour()
    {
        GlobalRef.Instance.NetSwitch.OffEvents.Invoke();
        yield return new WaitForSeconds(0.1f);
        Net_PointCloudIP();
        Net_PointCloudPort();
        yield return new WaitForSeconds(0.1f);
        GlobalRef.Instance.NetSwitch.OnEvents.Invoke();
    }

    /// <summary>
    /// Shows the connecting overlay for one second, then opens the Homepage top panel and the
    /// Configuration function panel while the overlay fades out.
    /// </summary>
    private IEnumerator ShowConnectingThenHide()
    {
        GlobalRef.Instance.Connecting.DOFade(1, 0.3f);
        yield return new WaitForSeconds(1);
        PanelState.Instance.OpenTopPanel(PanelState.TopPanels.Homepage);
        GlobalRef.Instance.Connecting.DOFade(0, 0.3f);
        PanelState.Instance.OpenFunctionPanel(PanelState.FunctionPanels.Configuration);
    }

    /// <summary>
    /// Only the LiDAR marker object is toggled; the value is inverted because true means hide.
    /// </summary>
    public void Advanced_HideDirectionMarkerSwitch(bool Value)
    {
        DirectionMarker.Instance.LiDARMarker.gameObject.SetActive(!Value);
    }

    /// <summary>
    /// Indexes 0 to 5 give 30, 60, 120, 144 and 240 frames per second, and -1 for unlimited; any
    /// other index leaves the rate unchanged.
    /// </summary>
    public void Advanced_ChangeTargetFrameRate(int Idx)
    {
        switch (Idx)
        {
            default:
                return;
            case 0:
                Application.targetFrameRate = 30;
                Debug.Log("Target Frame Rate: 30");
                break;
            case 1:
                Application.targetFrameRate = 60;
                Debug.Log("Target Frame Rate: 60");
                break;
            case 2:
                Application.targetFrameRate = 120;
                Debug.Log("Target Frame Rate: 120");
                break;
            case 3:
                Application.targetFrameRate = 144;
                Debug.Log("Target Frame Rate: 144");
                break;
            case 4:
                Application.targetFrameRate = 240;
                Debug.Log("Target Frame Rate: 240");
                break;
            case 5:
                Application.targetFrameRate = -1;
                Debug.Log("Target Frame Rate: Unlimited");
                break;
        }
    }

    public void Advanced_SwitchPlutoMode(SwitchManager SM)
    {
        IsPluto = SM.isOn;
    }

    /// <summary>
    /// Unlike most settings here, it writes SysConfig and rewrites the config whatever IsStandalone
    /// says.
    /// </summary>
    public void Advanced_HideLogoSwitch(SwitchManager SM)
    {
        NoLogoMode = SM.isOn;
        GlobalRef.Instance.Logo1.SetActive(!NoLogoMode);
        GlobalRef.Instance.Logo2.SetActive(!NoLogoMode);
        SysConfig.Instance.NoLogo = NoLogoMode ? "1" : "0";
        SysConfig.Instance.RewriteConfig();
    }

    /// <summary>
    /// Used by Start's standalone branch; the effect is the same as the SwitchManager overload.
    /// </summary>
    private void Advanced_HideLogoSwitch(bool Value)
    {
        NoLogoMode = Value;
        GlobalRef.Instance.Logo1.SetActive(!NoLogoMode);
        GlobalRef.Instance.Logo2.SetActive(!NoLogoMode);
        SysConfig.Instance.NoLogo = NoLogoMode ? "1" : "0";
        SysConfig.Instance.RewriteConfig();
    }

    /// <summary>
    /// Stores the flag on UDPClient.
    /// </summary>
    public void Advanced_SDKLog(bool Value) 
    {
        UDPClient.Instance.RecordLogMsg = Value;
    }

    /// <summary>
    /// The switch happens 0.3 seconds later and acts on Camera.main's TranslucentImageSource.
    /// </summary>
    public void Advanced_TranslucentEffect(bool Value)
    {
        StartCoroutine(LaterSwitch(Value));
    }

    private IEnumerator LaterSwitch(bool Value)
    {
        yield return new WaitForSeconds(0.3f);
        Camera.main.GetComponent<TranslucentImageSource>().enabled = Value;
    }

    /// <summary>
    /// Only sets the flag; ExhibitionModeFilterOffTimerEvent reacts to it in Update.
    /// </summary>
    public void Advanced_ExhibitionMode(bool Value) 
    {
        ExhibitionMode = Value;
    }

    /// <summary>
    /// While exhibition mode is on, the space filter is held on as long as the timer is below 5
    /// seconds, with the timer growing by the frame time, and held off once it reaches 5.
    /// AnimateSwitch is called only when the switch state differs from the wanted one.
    /// </summary>
    private void ExhibitionModeFilterOffTimerEvent()
    {
        if (ExhibitionMode)
        {
            if (ExhibitionModeFilterOffTimer < 5)
            {
                ExhibitionModeFilterOffTimer += Time.deltaTime;

                if (!PointCloudFilter.Instance.SpaceFilterSwitch.isOn)
                {
                    PointCloudFilter.Instance.SpaceFilterSwitch.AnimateSwitch();
                }
            }
            else
            {
                if (PointCloudFilter.Instance.SpaceFilterSwitch.isOn)
                {
                    PointCloudFilter.Instance.SpaceFilterSwitch.AnimateSwitch();
                }
            }
        }
    }

    /// <summary>
    /// Passes the raw text on without validation.
    /// </summary>
    public void Advanced_SettingFrameAveraging(TMP_InputField Frames)
    {
        UDPClient.Instance.k_mean = Frames.text;
    }

    /// <summary>
    /// Passes the raw text on without validation.
    /// </summary>
    public void Advanced_SettingNoiseThreshold(TMP_InputField NT) 
    {
        UDPClient.Instance.noise_threshold = NT.text;
    }
    #endregion

    #region 分析配置
    public void BoxSelectedDataFontAreaChanges(string data)
    {
    }

    /// <summary>
    /// Opens the points selector panel if it is closed, then shows the given data text.
    /// </summary>
    public void BoxSelectedDataNew(string data)
    {
        if (!PanelState.Instance.IsPanelOpened(PanelState.FunctionPanels.PointsSelector))   //只在状态匹配的情况下操作
        {
            PanelState.Instance.OpenFunctionPanel(PanelState.FunctionPanels.PointsSelector);
        }

        GlobalRef.Instance.PointsSelectorText.text = data;
    }

    /// <summary>
    /// Toggles highlight. Turning it on records the current shader mode and switches to mode 4;
    /// turning it off restores the recorded mode and resumes playback. Child 0 of the button shows
    /// when off and child 1 when on.
    /// </summary>
    public void Analysis_BoxSelectorHighlightMode(Transform HLB)
    {
        HightlightMode = !HightlightMode;

        if (HightlightMode)
        {
            Color_ChangeShaderMode(4f, true);
        }
        else
        {
            Color_ChangeToLastShaderMode();
        }
        
        // Runs on both edges of the toggle, for the current frame.
        PointCloud.Instance.ResetUV2(PointCloud.Instance.CurrentFramePMI);

        // Only the first Transform passed is kept; later calls reuse it.
        if (HighlightButton == null)
        {
            HighlightButton = HLB;
        }

        if (HightlightMode)
        {
            HighlightButton.GetChild(0).gameObject.SetActive(false);
            HighlightButton.GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            PointsPlayPause(false);

            HighlightButton.GetChild(0).gameObject.SetActive(true);
            HighlightButton.GetChild(1).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets rather than toggles. True records the current mode and applies 4; false applies
    /// LastShaderMode without recording. Two calls with true in a row record 4 as the backup, so a
    /// following false stays at 4. The button halves fade over 0.1 seconds instead of being
    /// activated.
    /// </summary>
    public void Analysis_BoxSelectorHighlightMode(bool IsOn)
    {
        HightlightMode = IsOn;
        Color_ChangeShaderMode(HightlightMode ? 4f : LastShaderMode, HightlightMode);
        HighlightButton.GetChild(0).GetComponent<CanvasGroup>().DOFade(HightlightMode ? 0 : 1, 0.1f);
        HighlightButton.GetChild(1).GetComponent<CanvasGroup>().DOFade(HightlightMode ? 1 : 0, 0.1f);
    }

    /// <summary>
    /// Resumes playback when leaving while highlight is on; the highlight flag and shader mode stay
    /// as they are.
    /// </summary>
    public void Analysis_BoxSelectorExitClose()
    {
        if (HightlightMode)
        {
            PointsPlayPause(false);
        }
    }
    #endregion

    #region 数据操作
    //开始读取数据时执行一次判断
    public void LocalData_CheckPlatform()
    {
    }

    /// <summary>
    /// Switching from network to local: closes the WebSocket source and hides the cars root.
    /// </summary>
    public void LocalData_CloseOnlineBeforeLocalPlay()
    {
        if (ws_script.Instance.EnableNetSource)     //由网络模式切换至本地模式
        {
            ws_script.Instance.EnableLiDARConnection(false);    //关闭WebSocket

            InitializeCarsMesh.Instance.carGrandParent.gameObject.SetActive(false);
        }
    }

    public void LocalData_FirstTimeOpenFile()
    {
    }

    //在读取数据文件之前按下停止点云按钮,需要再次单击才能播放
    public void LocalData_StopLocalBeforeConnectLiDAR()
    {
        // Acts only when a file has been loaded and playback is not paused; in that case local
        // playback is stopped.
        if (lordalio.LocalDataPlayer.Instance.ReadFile != null)
        {
            if (!lordalio.LocalDataPlayer.Instance.Pause)     //由本地模式切换至在线状态，暂停播放
            {
                lordalio.LocalDataPlayer.Instance.Player_StopPlay();
            }
        }
    }

    /// <summary>
    /// Plays only when a file is loaded and the player is not paused.
    /// </summary>
    public void LocalData_PlayLocalData()
    {
        if (lordalio.LocalDataPlayer.Instance.ReadFile != null)        //由模拟连接模式切换至本地连接模式，开始播放
        {
            if (!lordalio.LocalDataPlayer.Instance.Pause)
            {
                lordalio.LocalDataPlayer.Instance.Player_Play();
                Debug.Log("OpenLocalDataSource | start play local data");
            }
        }
    }

    #endregion

    /// <summary>
    /// After 0.3 seconds, the fields for any unlocked address are refilled from the WebSocket
    /// components' current values, while locked ones keep what Start restored. Antialiasing is then
    /// applied from the selector, and DataInitialization is cleared, after which the network field
    /// handlers accept edits.
    /// </summary>
    private IEnumerator DataInitializationAfterStart()   //获取一次已经保存的缓存,别的时候不弄,直接读取的缓存信息
    {
        //实例化缓存频率应该足够，内部实际实例化操作和颜色信息的更新是在同/不同帧的

        yield return new WaitForSeconds(0.3f);

        // Standalone locks are config strings, where "0" means unlocked.
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.IPLock == "0")
            {
                UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.LiDARIPInputField_Secondary.text = GlobalRef.Instance.LiDARIPInputField.text = GlobalRef.Instance.WebSocket_Default.ip;
            }
            if (SysConfig.Instance.PortLock == "0")
            {
                GlobalRef.Instance.LiDARPortInputField.text = GlobalRef.Instance.LiDARPortInputField_Secondary.text = GlobalRef.Instance.WebSocket_Default.port;
            }

            if (SysConfig.Instance.O_IPLock == "0")
            {
                GlobalRef.Instance.ZalvitixIPInputField.text = GlobalRef.Instance.WebSocket_Zalvitix.Ip;
            }
            if (SysConfig.Instance.O_PortLock == "0")
            {
                GlobalRef.Instance.ZalvitixPortInputField.text = GlobalRef.Instance.WebSocket_Zalvitix.Port;
            }
        }
        else
        {
            //缓存
            if (PlayerPrefs.GetInt("Lock_PointCloudIP", 0) == 0)
            {
                // In PlayerPrefs mode the locks are separate Lock_ keys, where a missing key reads
                // as 0, meaning unlocked.
                UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.LiDARIPInputField_Secondary.text = GlobalRef.Instance.LiDARIPInputField.text = GlobalRef.Instance.WebSocket_Default.ip;
            }
            if (PlayerPrefs.GetInt("Lock_PointCloudPort", 0) == 0)
            {
                GlobalRef.Instance.LiDARPortInputField.text = GlobalRef.Instance.LiDARPortInputField_Secondary.text = GlobalRef.Instance.WebSocket_Default.port;
            }

            if (PlayerPrefs.GetInt("Lock_WebGLIP", 0) == 0)
            {
                GlobalRef.Instance.ZalvitixIPInputField.text = GlobalRef.Instance.WebSocket_Zalvitix.Ip;
            }
            if (PlayerPrefs.GetInt("Lock_WebGLPort", 0) == 0)
            {
                GlobalRef.Instance.ZalvitixPortInputField.text = GlobalRef.Instance.WebSocket_Zalvitix.Port;
            }
        }

        // Applied only after the delay, from the selector's current index.
        Advanced_AntiAliasing(GlobalRef.Instance.AntiAliasingSelector.index);
        DataInitialization = false;
    }

    #region 操作

    /// <summary>
    /// Resets the orbit camera, asks MouseRViz to reset, and announces it.
    /// </summary>
    public void ResetCamera()
    {
        GlobalRef.Instance.CameraRViz.Reset();
        MouseRViz.Instance.NeedReset = true;

        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case (MultiLanguage.PresetLanguage.Chinese):
                Notifications("视角控制", "视角已重置");
                break;
            case (MultiLanguage.PresetLanguage.English):
                Notifications("Camera control", "Camera has been reset");
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// 判断UI
    /// </summary>
    public void FindPointer()
    {
        // Samples only on the frame a mouse button goes down. MouseRViz.ControlPause takes the
        // same value, so a press that starts over UI marks camera control as paused until the next
        // press.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
        {
            bool_PointerOnUI = EventSystem.current.IsPointerOverGameObject();
            MouseRViz.Instance.ControlPause = bool_PointerOnUI;
        }
    }

    /// <summary>
    /// Hold F and left-click: MeshesManager searches a 4 by 4 pixel rectangle around the cursor (±2
    /// pixels). A zero vector is treated as no hit, so the camera does not move, but the Focus
    /// panel still opens and shows 0 for reflectance and frame index.
    /// </summary>
    private void Focus_FocusThisPoint()
    {
        if (Input.GetKey(KeyCode.F))
        {
            if (Input.GetMouseButtonDown(0))
            {
                Camera PointCloudCamera = Camera.main;
                // The corners are offset so the rectangle spans from upper-left to lower-right of
                // the cursor in screen coordinates.
                Vector3 FocusPoint = MeshesManager.Instance.GetFirstPointsInRect(PointCloudCamera, Input.mousePosition + new Vector3(-2, 2, 0), Input.mousePosition + new Vector3(2, -2, 0));
                // On a hit, the focal point tweens to the point over 0.3 seconds, and Focusing
                // stays true until the tween completes.
                if (FocusPoint != Vector3.zero)
                {
                    Focusing = true;
                    DOTween.To(() => GlobalRef.Instance.CameraRViz.focalPoint,
                            x => GlobalRef.Instance.CameraRViz.focalPoint = x, FocusPoint, 0.3f).OnComplete(() =>
                            {
                                Focusing = false;
                            });
                }

                if (!PanelState.Instance.IsPanelOpened(PanelState.FunctionPanels.Focus))   //只在状态匹配的情况下操作
                {
                    PanelState.Instance.OpenFunctionPanel(PanelState.FunctionPanels.Focus);
                }

                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case (MultiLanguage.PresetLanguage.Chinese):
                        GlobalRef.Instance.Focus_Infos0.text = FocusPoint.ToString("F2");
                        GlobalRef.Instance.Focus_Infos1.text = Vector3.Distance(FocusPoint, Vector3.zero).ToString("F2") + "米";
                        Vector2 hv = FocusPoint.ToHV();
                        GlobalRef.Instance.Focus_Infos2.text = hv.x.ToString("F2") + "度";
                        GlobalRef.Instance.Focus_Infos3.text = hv.y.ToString("F2") + "度";
                        GlobalRef.Instance.Focus_Infos4.text = FocusPoint == Vector3.zero ? "0" : MeshesManager.Instance.SinglePointInformations.SPI_Reflectance.ToString();
                        GlobalRef.Instance.Focus_Infos5.text = FocusPoint == Vector3.zero ? "0" : MeshesManager.Instance.SinglePointInformations.SPI_FrameIndex.ToString();
                        break;
                    case (MultiLanguage.PresetLanguage.English):
                        GlobalRef.Instance.Focus_Infos0.text = FocusPoint.ToString("F2");
                        GlobalRef.Instance.Focus_Infos1.text = Vector3.Distance(FocusPoint, Vector3.zero).ToString("F2") + " M";
                        Vector2 hv1 = FocusPoint.ToHV();
                        GlobalRef.Instance.Focus_Infos2.text = hv1.x.ToString("F2") + " °";
                        GlobalRef.Instance.Focus_Infos3.text = hv1.y.ToString("F2") + " °";
                        GlobalRef.Instance.Focus_Infos4.text = FocusPoint == Vector3.zero ? "0" : MeshesManager.Instance.SinglePointInformations.SPI_Reflectance.ToString();
                        GlobalRef.Instance.Focus_Infos5.text = FocusPoint == Vector3.zero ? "0" : MeshesManager.Instance.SinglePointInformations.SPI_FrameIndex.ToString();
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Code-driven form: the same tween without the panel or info texts; a zero vector is ignored.
    /// </summary>
    public void Focus_FocusThisPoint(Vector3 Point)
    {
        Camera PointCloudCamera = Camera.main;

        if (Point != Vector3.zero)
        {
            Focusing = true;
            DOTween.To(() => GlobalRef.Instance.CameraRViz.focalPoint,
                    x => GlobalRef.Instance.CameraRViz.focalPoint = x, Point, 0.3f).OnComplete(() =>
                    {
                        Focusing = false;
                    });
        }
    }

    /// <summary>
    /// Runs every frame. With the Director panel open, the orbit camera is off while Director
    /// playback runs and on otherwise, and the editor camera is off. Outside that panel, holding X
    /// or M turns the orbit camera off and sets the selection rectangle color to cyan; in edition
    /// "2" it also hands control to the editor camera.
    /// </summary>
    private void ControllerSwitch()
    {
        if (PanelState.Instance.IsPanelOpened(PanelState.DirectorEnum.Director))
        {
            if (DirectorCuts.Instance.Playing)
            {
                GlobalRef.Instance.CameraRViz.enabled = false;
            }
            else
            {
                GlobalRef.Instance.CameraRViz.enabled = true;
            }

            GlobalRef.Instance.EditorCamera.enabled = false;
        }
        else
        {
            // Releasing both keys re-enables the orbit camera, and in edition "2" disables the
            // editor camera.
            if (Input.GetKey(KeyCode.X) || Input.GetKey(KeyCode.M))
            {
                GlobalRef.Instance.CameraRViz.enabled = false;
                MouseRViz.Instance.rectColor = Color.cyan;

                if (SysConfig.Instance.Edition == "2")
                {
                    GlobalRef.Instance.EditorCamera.enabled = true;
                }
            }
            else
            {
                GlobalRef.Instance.CameraRViz.enabled = true;

                if (SysConfig.Instance.Edition == "2")
                {
                    GlobalRef.Instance.EditorCamera.enabled = false;
                }
            }
        }
    }
    private void RayCheck_SingleObject()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Debug.DrawRay(ray.origin, ray.direction, Color.red);
            RaycastHit hit = new RaycastHit();
            Physics.Raycast(ray, out hit);
        }
    }

    /// <summary>
    /// 各种快捷键
    /// </summary>
    private void ShortcutKeys()
    {
        // ExitApp_InUpdate and Shortcut_NoUIMode both react to Escape. In no-UI mode a held Escape
        // restores the UI at once and, past one second, also toggles exit window 4.
        ShowFunctionPanelTab();
        ExitApp_InUpdate();
        Focus_FocusThisPoint();
        ControllerSwitch();
        FindPointer();
        Shortcut_NoUIMode();
    }


    private void Shortcut_SendFrameSwitch()
    {
    }

    /// <summary>
    /// In no-UI mode, Escape restores the UI. Otherwise holding H for one second hides it; the
    /// timer grows only while below 1, and releasing H resets it.
    /// </summary>
    private void Shortcut_NoUIMode()
    {
        if (NoUIMode)
        {
            if (UnityEngine.Input.GetKey(KeyCode.Escape))
            {
                Advanced_HideUISwitch(false);
            }
        }
        else
        {
            // GetKey counts time across frames, so a held H hides the UI after about one second of
            // frames.
            if (UnityEngine.Input.GetKey(KeyCode.H))
            {
                if (HideUITimer < 1)
                {
                    HideUITimer += UnityEngine.Time.deltaTime;
                }
                else
                {
                    Advanced_HideUISwitch(true);
                    HideUITimer = 0;
                }
            }

            if (UnityEngine.Input.GetKeyUp(KeyCode.H))
            {
                HideUITimer = 0;
            }
        }
    }
    #endregion

    #region 关于
    /// <summary>
    /// Replaces the placeholder tokens in the stored description with SysConfig's version and
    /// release time, then shows the text. Once replaced, the tokens are gone, so repeated calls
    /// leave the text as it is.
    /// </summary>
    public void UI_UpdateVersionInfo()
    {
        GlobalRef.Instance.DevelopmentInfo.descriptionText = GlobalRef.Instance.DevelopmentInfo.descriptionText.Replace("UnknownVersion", SysConfig.Instance.Version);        //修改版本号
        GlobalRef.Instance.DevelopmentInfo.descriptionText = GlobalRef.Instance.DevelopmentInfo.descriptionText.Replace("UnknownRT", SysConfig.Instance.ReleaseTime);      //修改发行时间

        GlobalRef.Instance.DevelopmentInfo.windowDescription.text = GlobalRef.Instance.DevelopmentInfo.descriptionText;     //更新UI内容
    }

    #endregion

    #region TEST

    /// <summary>
    /// A negative x scale on the pool mirrors all points across the x axis; calling again restores
    /// scale 1.
    /// </summary>
    public void UI_MirrorPoints()
    {
        MirrorPoints = !MirrorPoints;
        PointsRotater.Instance.PointCloudPool.localScale = new Vector3(MirrorPoints ? -1 : 1, 1, 1);
    }

    #endregion

    #region 密码
    /// <summary>
    /// Toggles modal window 8, so a second call closes it.
    /// </summary>
    public void PW_GetUserPassword()
    {
        ModalWindowManagerControl(8);
    }

    public void PW_EnterPW()
    {
        UserPW = GlobalRef.Instance.PWInputField.text;
        Debug.Log("PW entered");
    }

    /// <summary>
    /// Switches the field to plain alphanumeric input and swaps the rendered text for UserPW,
    /// keeping the previous rendering in TempPW.
    /// </summary>
    public void PW_ShowPW()
    {
        GlobalRef.Instance.PWInputField.contentType = TMP_InputField.ContentType.Alphanumeric;
        GlobalRef.Instance.PWInputField.inputType = TMP_InputField.InputType.Standard;
        TempPW = GlobalRef.Instance.PWInputField.textComponent.text;
        GlobalRef.Instance.PWInputField.textComponent.text = UserPW;

        Debug.Log("contentType: " + GlobalRef.Instance.PWInputField.contentType);
    }

    /// <summary>
    /// Restores password masking and puts the rendering saved by PW_ShowPW back.
    /// </summary>
    public void PW_HidePW()
    {
        GlobalRef.Instance.PWInputField.contentType = TMP_InputField.ContentType.Password;
        GlobalRef.Instance.PWInputField.inputType = TMP_InputField.InputType.Password;
        GlobalRef.Instance.PWInputField.textComponent.text = TempPW;

        Debug.Log("contentType: " + GlobalRef.Instance.PWInputField.contentType);
    }

    #endregion

    #region ModalWindowManager

    //Exit的时候弹出询问窗口
    public void Quit_ShowReasonWindow(string Title_Chn, string Description_Chn, string Title_Eng, string Description_Eng)
    {
        // Toggles window 9 first, so a call while it is open closes it. The texts are then filled
        // in the current language, both the stored strings and the visible labels; other languages
        // leave them as they were.
        ModalWindowManagerControl(9);

        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case (MultiLanguage.PresetLanguage.Chinese):
                ModalWindowsGroup[9].titleText = ModalWindowsGroup[9].windowTitle.text = Title_Chn;
                ModalWindowsGroup[9].descriptionText = ModalWindowsGroup[9].windowDescription.text = Description_Chn;
                break;
            case (MultiLanguage.PresetLanguage.English):
                ModalWindowsGroup[9].titleText = ModalWindowsGroup[9].windowTitle.text = Title_Eng;
                ModalWindowsGroup[9].descriptionText = ModalWindowsGroup[9].windowDescription.text = Description_Eng;
                break;
        }
    }

    public void TESTONLY()
    {
        Debug.Log("111111111111111111111111111111111111111111111111111111111");
    }

    //弹窗####################################
    public void ModalWindowManagerControl(ModalWindowManager ModalWindow)
    {
        // Opens the window when closed and closes it when open.
        if (!ModalWindow.isOn)
        {
            ModalWindow.ModalWindowIn();
        }
        else
        {
            ModalWindow.ModalWindowOut();
        }
    }

    /// <summary>
    /// Index form of the toggle; the index refers to the order collected in Start and throws when
    /// out of range.
    /// </summary>
    public void ModalWindowManagerControl(int ModalWindow)
    {
        if (!ModalWindowsGroup[ModalWindow].isOn)
        {
            ModalWindowsGroup[ModalWindow].ModalWindowIn();
        }
        else
        {
            ModalWindowsGroup[ModalWindow].ModalWindowOut();
        }
    }

    //检查是否有未关闭的窗口,在ESC关闭
    public void ModalWindowManagerControl()
    {
        // Closes only the first open window in hierarchy order per call, so two open windows need
        // two Escape taps.
        if (ModalWindowsGroup.Count > 0)     //判断是否满足关闭窗口的条件
        {
            for (int i = 0; i < ModalWindowsGroup.Count; i++)
            {
                if (ModalWindowsGroup[i].isOn)
                {
                    ModalWindowsGroup[i].ModalWindowOut();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Only the stored titleText and descriptionText are set before toggling; the visible text
    /// fields are not written here.
    /// </summary>
    public void ModalWindowManagerControl(int ModalWindow, string titleText, string descriptionText)
    {
        ModalWindowsGroup[ModalWindow].titleText = titleText;
        ModalWindowsGroup[ModalWindow].descriptionText = descriptionText;

        if (!ModalWindowsGroup[ModalWindow].isOn)
        {
            ModalWindowsGroup[ModalWindow].ModalWindowIn();
        }
        else
        {
            ModalWindowsGroup[ModalWindow].ModalWindowOut();
        }
    }



    #endregion

    #region Notification
    /// <summary>
    /// Opens the notification that is passed in.
    /// </summary>
    public void Notifications(NotificationManager Notification)
    {
        Notification.OpenNotification();
    }

    /// <summary>
    /// Reuses the single shared notification, so a new call replaces the text of one still showing.
    /// Both gradient children are set after opening: the main gradient by default, the red one when
    /// DefaultColor is false.
    /// </summary>
    public void Notifications(string titleText, string descriptionText, bool DefaultColor = true) //实例化后的Notification手动关闭,只有一个实例化的Notification不用管colorMode
    {
        GlobalRef.Instance.UniversalNotification.title = titleText;
        GlobalRef.Instance.UniversalNotification.description = descriptionText;
        GlobalRef.Instance.UniversalNotification.UpdateUI();
        GlobalRef.Instance.UniversalNotification.OpenNotification();
        GlobalRef.Instance.UniversalNotification.transform.GetChild(0).GetChild(0).GetComponent<UIGradient>().EffectGradient = (DefaultColor ? GlobalRef.Instance.Gradient_Main : GlobalRef.Instance.Gradient_Red);
        GlobalRef.Instance.UniversalNotification.transform.GetChild(0).GetChild(1).GetComponent<UIGradient>().EffectGradient = (DefaultColor ? GlobalRef.Instance.Gradient_Main : GlobalRef.Instance.Gradient_Red);
    }

    /// <summary>
    /// Other languages keep the previous title and description but still open the notification.
    /// </summary>
    public void Notifications(string titleTextC, string descriptionTextC, string titleTextE, string descriptionTextE, bool DefaultColor = true)
    {
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                GlobalRef.Instance.UniversalNotification.title = titleTextC;
                GlobalRef.Instance.UniversalNotification.description = descriptionTextC;
                break;
            case MultiLanguage.PresetLanguage.English:
                GlobalRef.Instance.UniversalNotification.title = titleTextE;
                GlobalRef.Instance.UniversalNotification.description = descriptionTextE;
                break;
        }

        GlobalRef.Instance.UniversalNotification.UpdateUI();
        GlobalRef.Instance.UniversalNotification.OpenNotification();
        GlobalRef.Instance.UniversalNotification.transform.GetChild(0).GetChild(0).GetComponent<UIGradient>().EffectGradient = (DefaultColor ? GlobalRef.Instance.Gradient_Main : GlobalRef.Instance.Gradient_Red);
        GlobalRef.Instance.UniversalNotification.transform.GetChild(0).GetChild(1).GetComponent<UIGradient>().EffectGradient = (DefaultColor ? GlobalRef.Instance.Gradient_Main : GlobalRef.Instance.Gradient_Red);
    }
    #endregion

    #region 编辑器IO
    //快捷查看操作按键列表

    private void ShowFunctionPanelTab()
    {
        // Tab opens or closes the function tab only while the terminal is closed, so Tab typed
        // into the terminal does not toggle it.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (GlobalRef.Instance.Terminal.IsClosed)
            {
                GlobalRef.Instance.FunctionPanelTab.AnimateWindow();
            }
        }
    }
    #endregion

    #region 未完成
    /// <summary>
    /// Posts a fixed notice in Chinese or English; other languages show nothing.
    /// </summary>
    public void Warning_Developing()
    {
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                Notifications("注意", "此项功能当前不可用,正在开发中");
                break;
            case MultiLanguage.PresetLanguage.English:
                Notifications("Attention", "This feature is currently unavailable and is under development");
                break;
        }
    }
    #endregion

    #region 退出
    //Exit
    public void ExitApp()
    {
        Application.Quit();
    }

    /// <summary>
    /// Outside the Homepage menu, the first call returns there and shows the homepage panels; on
    /// the Homepage it toggles exit window 4.
    /// </summary>
    public void ExitMenuBehaviour()
    {
        if (!PanelState.Instance.IsMenuOpened(PanelState.TopPanels.Homepage))
        {
            PanelState.Instance.OpenTopPanel(PanelState.TopPanels.Homepage);
            SubCanvasController.Instance.SwitchAllHomepagePanelAlpha(true);
        }
        else
        {
            ModalWindowManagerControl(4);
        }
    }

    /// <summary>
    /// QuitBehaviour runs first, and the scene at build index 0 loads three seconds later.
    /// </summary>
    public void ReloadApp()
    {
        ws_script.Instance.QuitBehaviour();
        StartCoroutine(WaitToReload());
    }

    private IEnumerator WaitToReload()
    {
        yield return new WaitForSeconds(3);
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Holding Escape for one second toggles exit window 4 once, and EscapeLock stops repeats until
    /// release. Releasing before one second closes the first open modal window instead. The timer
    /// and the lock reset on release.
    /// </summary>
    private void ExitApp_InUpdate()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            if (HoldEscapeTimer < 1)
            {
                HoldEscapeTimer += Time.deltaTime;
            }
            else if (HoldEscapeTimer >= 1)
            {
                // The lock is set even when already set, so only the first frame past one second
                // toggles the window.
                if (!EscapeLock)       //多用来做MsgBox,放到有选择性的地方
                {
                    ModalWindowManagerControl(4);
                }
                EscapeLock = true;
            }
        }
        else if (Input.GetKeyUp(KeyCode.Escape))
        {
            // A long hold that already reached the exit window does not also close a window on
            // release.
            if (HoldEscapeTimer < 1)        //普通界面弹窗2次则议弹回一个
            {
                ModalWindowManagerControl();
            }
            EscapeLock = false;
            HoldEscapeTimer = 0;
        }
    }
    #endregion

    #region 通用方法

    /// <summary>
    /// 获取字符串字节数
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public int GetStringBytes(string str)
    {
        //用两个字节表示一个汉字，占两个字符的位置。
        byte[] array = System.Text.Encoding.Unicode.GetBytes(str);

        // Counts UTF-16 code units from little-endian bytes: each even-index low byte adds 1, and
        // each odd-index high byte adds 1 more when non-zero. Example: "a中" gives 61 00 and 2D 4E,
        // so 1 + 2 = 3.
        int size = 0;
        for (int i = 0; i < array.GetLength(0); i++)
        {
            if (i % 2 == 0)
            {
                size++;
            }
            else
            {
                if (array[i] > 0)
                {
                    size++;
                }
            }
        }

        return size;
    }

    /// <summary>
    /// 特殊方法
    /// </summary>
    /// <param name="canvas"></param>
    /// <returns></returns>
    public GameObject GetOverUI(GameObject canvas)
    {
        // Raycasts the given canvas's GraphicRaycaster at the mouse position. The canvas needs
        // that component for the call to work.
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
        pointerEventData.position = Input.mousePosition;
        GraphicRaycaster gr = canvas.GetComponent<GraphicRaycaster>();
        List<RaycastResult> results = new List<RaycastResult>();
        gr.Raycast(pointerEventData, results);
        // Returns the first result, logging its name, or null when nothing is hit.
        if (results.Count != 0)
        {
            Debug.Log(results[0].gameObject.name);
            return results[0].gameObject;
        }
        return null;
    }

    /// <summary>
    /// 将输入的Texture2D转换为Sprite,内置
    /// </summary>
    [ContextMenu("InspectorUpdate: TextureToSprite")]
    private void InspectorUpdate_TextureToSprite()
    {
        // Editor context-menu command. textures_sprite must be at least as long as textures, since
        // each sprite is stored at the same index.
        Sprite s;
        for (int i = 0; i < textures.Length; i++)
        {
            s = Sprite.Create(textures[i], new Rect(0, 0, textures[i].width, textures[i].height), new Vector2(0.5f, 0.5f));
            textures_sprite[i] = s;
        }
    }

    /// <summary>
    /// 根据数量更新原有信息
    /// </summary>
    [ContextMenu("InspectorUpdate: TextureDropDown")]
    private void InspectorUpdate_TextureDropDown()
    {
        // Names dropdown items by their index and copies the matching sprites; the dropdown needs
        // as many items as there are textures.
        for (int i = 0; i < textures.Length; i++)
        {
            GlobalRef.Instance.Mode_FixedMulticolor.dropdownItems[i].itemName = i.ToString();
            GlobalRef.Instance.Mode_FixedMulticolor.dropdownItems[i].itemIcon = textures_sprite[i];
        }
    }

    /// <summary>
    /// 窗口左侧面板随着页面的切换而发生的自动更新,由窗口管理器管理
    /// </summary>
    /// <param name="WM"></param>
    public void WindowManager_UpdatePanel(WindowManager WM)
    {
        // Resizes the frame over 0.3 seconds to the current window's first child, plus 55 in
        // height, then clamps the frame's local position. x is kept within 0 to screen width - 100
        // - width, and y within height + 305 - screen height to 0. Example: width 400 on a scaled
        // width of 1920 gives an x limit of 1420, so a frame at x 1500 moves to 1420.
        float height = WM.windows[WM.currentWindowIndex].windowObject.transform.GetChild(0).GetComponent<RectTransform>().rect.height;
        float width = WM.windows[WM.currentWindowIndex].windowObject.transform.GetChild(0).GetComponent<RectTransform>().rect.width;

        RectTransform MainFrame = WM.transform.parent.GetComponent<RectTransform>();
        MainFrame.DOSizeDelta(new Vector2(width, height + 55), 0.3f);

        //此处修改了适配方法,原有的方法已经弃用
        RectTransform UICanvas = MainFrame.parent.parent.GetComponent<RectTransform>();
        float ScreenWidth = (UICanvas.rect.width) * Michsky.UI.Shift.CanvasManager.Instance.RealUIScale;    //屏幕宽度，低精度
        ScreenWidth = Michsky.UI.Shift.CanvasManager.Instance.ScaledWidth;

        float ScreenHeight = Michsky.UI.Shift.CanvasManager.Instance.ScaleHeight;

        // The limits use the new width and height, but the checks use the position before the
        // move. When both limits on one axis fire, the later assignment wins.
        float msgboxWidth = ScreenWidth - 100 - width;
        float msgboxHeight1 = 0;
        float msgboxHeight2 = 0;
        float msgboxHeight3 = height + 305 - ScreenHeight;

        Vector3 TempPosition = MainFrame.localPosition;
        bool move = false;
        // The four checks each replace one coordinate of TempPosition, and a single tween moves
        // the frame only if any of them fired.
        if (MainFrame.transform.localPosition.x > msgboxWidth)
        {
            TempPosition = new Vector3(msgboxWidth, TempPosition.y, 0);
            move = true;
        }
        if (MainFrame.transform.localPosition.x < msgboxHeight1)
        {
            TempPosition = new Vector3(msgboxHeight1, TempPosition.y, 0);
            move = true;
        }
        if (MainFrame.transform.localPosition.y > msgboxHeight2)
        {
            TempPosition = new Vector3(TempPosition.x, msgboxHeight2, 0);
            move = true;
        }
        if (MainFrame.transform.localPosition.y < msgboxHeight3)
        {
            TempPosition = new Vector3(TempPosition.x, msgboxHeight3, 0);
            move = true;
        }

        if (move)
        {
            MainFrame.transform.DOLocalMove(TempPosition, 0.3f);
        }
    }

    /// <summary>
    /// 获取设备状态
    /// </summary>
    public void CheckDeviceInfo()
    {
        // Builds one line per item (system, device, CPU, GPU, vendor, memory, battery), then shows
        // the text and logs it.
        StringBuilder deviceinfo = new StringBuilder();
        string infotext = "";

        infotext = "System: " + SystemInfo.operatingSystem;
        deviceinfo.AppendLine(infotext);

        infotext = "Device: " + SystemInfo.deviceModel;
        deviceinfo.AppendLine(infotext);

        infotext = "CPU: " + SystemInfo.processorType + " " + SystemInfo.processorCount.ToString() + " Core";
        deviceinfo.AppendLine(infotext);

        infotext = "GPU: " + SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsMemorySize.ToString() + " MB ID - " + SystemInfo.graphicsDeviceID.ToString();
        deviceinfo.AppendLine(infotext);

        infotext = "GPU Vendor: " + SystemInfo.graphicsDeviceVendor + " " + SystemInfo.graphicsDeviceVersion;
        deviceinfo.AppendLine(infotext);

        infotext = "Memory: " + SystemInfo.systemMemorySize.ToString() + " MB";
        deviceinfo.AppendLine(infotext);

        infotext = "Battery: " + SystemInfo.batteryLevel.ToString() + " " + SystemInfo.batteryStatus.ToString();
        deviceinfo.AppendLine(infotext);

        GlobalRef.Instance.DeviceInfoText.text = deviceinfo.ToString();
        Debug.Log("DeviceInfo: " + deviceinfo.ToString());
    }

    /// <summary>
    /// Toggles the text's visibility and gathers the info only when it becomes visible.
    /// </summary>
    public void ShowDeviceInfo()
    {
        GlobalRef.Instance.DeviceInfoText.gameObject.SetActive(!GlobalRef.Instance.DeviceInfoText.gameObject.activeSelf);
        if (GlobalRef.Instance.DeviceInfoText.gameObject.activeSelf)
        {
            CheckDeviceInfo();
        }
    }

    /// <summary>
    /// Returns the index of the first window with a matching name. No match also returns 0, which
    /// looks the same as a match on the first window.
    /// </summary>
    public int GetWindowManagerIndex(WindowManager WM, string windowname)     //上下文菜单
    {
        int AttachIndex = 0;
        for (int i = 0; i < WM.windows.Count; i++)
        {
            if (WM.windows[i].windowName == windowname)
            {
                AttachIndex = i;
                return AttachIndex;

            }
        }
        return AttachIndex;
    }

    /// <summary>
    /// Keeps a reference to the gizmo's transform for OnDragEnd.
    /// </summary>
    public void OnDragStart(RTEditor.Gizmo gizmo)
    {
        originpos = gizmo.transform;
        Debug.Log("DragStart");
    }

    /// <summary>
    /// On each drag step: marks the fence as moving, pauses camera control, updates the current
    /// fence's labels, laser frame and wall, then redraws every fence.
    /// </summary>
    public void OnDragUpdate(RTEditor.Gizmo gizmo)
    {
        ElectronicFenceGenerator.Instance.NowMovingPointsOrShape = true;
        MouseRViz.Instance.ControlPause = true;

        ElectronicFenceGenerator.Instance.UpdatePointTextAndInfoPosition();
        ElectronicFenceGenerator.Instance.CurrentEditingEFS.UpdateLaserFrame();

        ElectronicFenceGenerator.Instance.CurrentEditingEFS.UpdateWallTransform();

        for (int i = 0; i < ElectronicFenceGenerator.Instance.ElectronicFenceSystem.Count; i++)
        {
            ElectronicFenceGenerator.Instance.ElectronicFenceSystem[i].ElectronicFenceDrawer.Draw();
        }

        Debug.Log("DragUpdate");
    }

    /// <summary>
    /// Clears the moving flag, resumes camera control, and pushes the fence data to the web
    /// connection.
    /// </summary>
    public void OnDragEnd(RTEditor.Gizmo gizmo)
    {
        ElectronicFenceGenerator.Instance.NowMovingPointsOrShape = false;
        MouseRViz.Instance.ControlPause = false;
        ElectronicFenceGenerator.Instance.UpdateDataInWebConnection();

        if (originpos != gizmo.transform)
        {
            WebConnection.Instance.EFChanged = true;
            Debug.Log("EFChanged here!");
        }

        Debug.Log("DragEnd");
    }

    Transform originpos; //gizmo

    /// <summary>
    /// Selection changes are ignored while M is held. Otherwise the list is rebuilt from objects
    /// tagged ElectronicFenceSelectedObjects. The fence whose name matches each such object's
    /// grandparent becomes the one being edited, after ResetAllEFState. An empty selection clears
    /// the list and the move flags.
    /// </summary>
    public void OnChangeSelectObject(RTEditor.ObjectSelectionChangedEventArgs args)
    {
        if (!Input.GetKey(KeyCode.M))
        {
            SelectedObjCenter = Vector3.zero;
            ElectronicFenceSelectedObjects.Clear();

            if (args.SelectedObjects.Count > 0)
            {
                for (int i = 0; i < args.SelectedObjects.Count; i++)
                {
                    if (args.SelectedObjects[i].tag == "ElectronicFenceSelectedObjects")
                    {
                        ElectronicFenceSelectedObjects.Add(args.SelectedObjects[i]);
                        ElectronicFenceGenerator.Instance.ResetAllEFState();
                        for (int j = 0; j < ElectronicFenceGenerator.Instance.ElectronicFenceSystem.Count; j++)
                        {
                            if (ElectronicFenceGenerator.Instance.ElectronicFenceSystem[j].ElectronicFenceName == args.SelectedObjects[i].transform.parent.parent.name)
                            {
                                ElectronicFenceGenerator.Instance.CurrentEditingEFS = ElectronicFenceGenerator.Instance.ElectronicFenceSystem[j];
                                ElectronicFenceGenerator.Instance.UpdateCurrentEditingEFSIndex();
                                ElectronicFenceGenerator.Instance.UI_ReNameElectronicFence.text = ElectronicFenceGenerator.Instance.CurrentEditingEFS.ElectronicFenceInfo.text;

                                switch (MultiLanguage.Instance.CurrentLanguage)
                                {
                                    case MultiLanguage.PresetLanguage.Chinese:
                                        ElectronicFenceGenerator.Instance.TipsUpdate("已变更当前编辑的电子围栏为:" + ElectronicFenceGenerator.Instance.CurrentEditingEFS.ElectronicFenceName);
                                        break;
                                    case MultiLanguage.PresetLanguage.English:
                                        ElectronicFenceGenerator.Instance.TipsUpdate("Change editing E-Fence to:" + ElectronicFenceGenerator.Instance.CurrentEditingEFS.ElectronicFenceName);
                                        break;
                                }
                                break;
                            }
                        }
                        // Positions are summed for the averaging below: objects at (0,0,0) and
                        // (2,0,4) give a center of (1,0,2).
                        SelectedObjCenter += args.SelectedObjects[i].transform.position;
                    }
                }
                // Only tagged objects count, so a selection without any tagged object leaves the
                // center at zero and CameraFocusCenter unchanged.
                if (ElectronicFenceSelectedObjects.Count > 0)
                {
                    SelectedObjCenter /= ElectronicFenceSelectedObjects.Count;
                    CameraFocusCenter = SelectedObjCenter;
                }
            }
            else
            {
                ElectronicFenceGenerator.Instance.NowMovingPointsOrShape = false;
                MouseRViz.Instance.ControlPause = false;
                SelectedObjCenter = Vector3.zero;
                ElectronicFenceSelectedObjects.Clear();

            }
        }
    }
    #endregion

    #region 快捷打开暂停
    /// <summary>
    /// Toggle form: a WebSocket source uses OnPauseKey, UDP flips ifPause, and with no network
    /// source the local player toggles.
    /// </summary>
    public void PointsPlayPause()
    {
        if (ws_script.Instance.EnableNetSource)
        {
            if (isWebSocketConnectLidar)
            {
                ws_script.Instance.OnPauseKey();
            }
            else
            {
                UDPClient.Instance.ifPause = !UDPClient.Instance.ifPause;
            }
        }
        else
        {
            lordalio.LocalDataPlayer.Instance.Player_PlayPause();
        }

    }

    /// <summary>
    /// Explicit form: true pauses and false resumes on whichever source is active; for local data,
    /// false calls Player_Play.
    /// </summary>
    public void PointsPlayPause(bool Pause)
    {
        if (ws_script.Instance.EnableNetSource)
        {
            if (isWebSocketConnectLidar)
            {
                if (Pause)
                {
                    ws_script.Instance.PauseOnly();
                }
                else
                {
                    ws_script.Instance.ResumeOnly();
                }
            }
            else
            {
                UDPClient.Instance.ifPause = Pause;
            }
        }
        else
        {
            if (Pause)
            {
                lordalio.LocalDataPlayer.Instance.Player_Pause();
            }
            else
            {
                lordalio.LocalDataPlayer.Instance.Player_Play();
            }
        }
    }

    #endregion
}
