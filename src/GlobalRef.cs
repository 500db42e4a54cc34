/*
 * Gives the rest of the program one static access point, GlobalRef.Instance, to scene objects: UI
 * selectors, switches, input fields, texts, sliders, panels, cameras, gradients and network
 * clients. Each public field is serialized by Unity, so references are stored with the scene and
 * set on the component rather than looked up in code. Awake publishes the first GlobalRef to wake
 * as Instance. Other scripts, such as LiveDataController, then read fields like NetSwitch through
 * it. Every field carries a FieldCategoryAttribute naming a group, and the attribute itself only
 * stores that name.
 */
using UnityEngine;
using Michsky.UI.ModernUIPack;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine.UI;
using RTEditor;
using CommandTerminal;
using UnityEngine.Rendering.PostProcessing;
using BestHTTP.Examples.Websockets;

/// <summary>
/// Allowed on fields only and at most once per field, so each reference belongs to exactly one
/// category.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
public class FieldCategoryAttribute : System.Attribute
{
    /// <summary>
    /// A free-form group label. Below, it repeats the field's declared type name, for example
    /// "SwitchManager" or "Slider", except that mixed component types share "Other".
    /// </summary>
    public string category;

    /// <summary>
    /// Stores the label unchanged; null or empty text is not checked.
    /// </summary>
    public FieldCategoryAttribute(string category)
    {
        this.category = category;
    }
}

/// <summary>
/// Holds references only and has no behaviour apart from publishing itself in Awake. Each field
/// that refers to a scene object stays null until it is assigned on the component in the scene.
/// </summary>
public class GlobalRef : MonoBehaviour
{
    /// <summary>
    /// Only Awake sets this, and nothing in this class resets it. A read made before this
    /// component's Awake, for instance from another object's Awake, can still find null. Reads from
    /// Start onward find it set, as long as this component is active in the loaded scene.
    /// </summary>
    public static GlobalRef Instance;

    //！GameObjects------------------------------------

    [FieldCategory("GameObject")]
    public GameObject Mode_CustomMultiType;

    [FieldCategory("GameObject")]
    public GameObject Mode_CameraImage;

    [FieldCategory("GameObject")]
    public GameObject NormalColorSample;

    [FieldCategory("GameObject")]
    public GameObject TypeColorSample;

    [FieldCategory("GameObject")]
    public GameObject DebugColorSample;

    [FieldCategory("GameObject")]
    public GameObject CamFusionSample;

    [FieldCategory("GameObject")]
    public GameObject FallBackShader;

    [FieldCategory("GameObject")]
    public GameObject Logo1;

    [FieldCategory("GameObject")]
    public GameObject Logo2;

    [FieldCategory("GameObject")]
    public GameObject RadialGridLiner;

    [FieldCategory("GameObject")]
    public GameObject FPSText;

    [FieldCategory("GameObject")]
    public GameObject RangeLimitFrame;

    [FieldCategory("GameObject")]
    public GameObject TypeLimitFrame;

    [FieldCategory("GameObject")]
    public GameObject SingleNetBlock1;

    [FieldCategory("GameObject")]
    public GameObject SingleNetBlock2;

    [FieldCategory("GameObject")]
    public GameObject FusionNetBlock1;

    [FieldCategory("GameObject")]
    public GameObject FusionNetBlock2;

    //！Transforms----------------------------------

    [FieldCategory("Transform")]
    public Transform ModalWindowsGroups;  //弹窗列表

    //! Cameras--------------------------------
    [FieldCategory("Camera")]
    public Camera FusionCamera; //融合Camera

    [FieldCategory("Camera")]
    public Camera MainCamera;

    //！HorizontalSelectors------------------------

    [FieldCategory("HorizontalSelector")]
    public HorizontalSelector TargetFPSSelector; //电脑告诉你单位时间内播放的画面数量。游戏一般为30~60

    [FieldCategory("HorizontalSelector")]
    public HorizontalSelector AntiAliasingSelector; //锯齿优化

    [FieldCategory("HorizontalSelector")]
    public HorizontalSelector ColorModeSelector; //上色模式

    [FieldCategory("HorizontalSelector")]
    public HorizontalSelector RenderModeSelector; //渲染模式

    [FieldCategory("HorizontalSelector")]
    public HorizontalSelector Mode_CustomGradient;

    [FieldCategory("HorizontalSelector")]
    public HorizontalSelector NetTypeSelector;

    // ！SwitchManagers-----------------------------

    [FieldCategory("SwitchManager")]
    public SwitchManager BloomSwitch; //点云泛光

    [FieldCategory("SwitchManager")]
    public SwitchManager TranslucentSwitch;  //点云透叠

    [FieldCategory("SwitchManager")]
    public SwitchManager VSyncSwitch;

    /// <summary>
    /// LiveDataController reads isOn here and invokes OnEvents and OffEvents directly. Anything
    /// wired to those events therefore also runs when that code calls them, not only when the
    /// switch is toggled.
    /// </summary>
    [FieldCategory("SwitchManager")]
    public SwitchManager NetSwitch;

    [FieldCategory("SwitchManager")]
    public SwitchManager GridSwitch;

    // ！TMP_InputField------------------------------

    [FieldCategory("TMP_InputField")]
    public TMP_InputField LiDARIPInputField;   //修改主IP

    [FieldCategory("TMP_InputField")]
    public TMP_InputField LiDARPortInputField;  //修改主端口

    [FieldCategory("TMP_InputField")]
    public TMP_InputField LiDARIPInputField_Secondary;  //修改次IP

    [FieldCategory("TMP_InputField")]
    public TMP_InputField LiDARPortInputField_Secondary;  //修改次端口

    [FieldCategory("TMP_InputField")]
    public TMP_InputField PointCloudBufferInputField;

    [FieldCategory("TMP_InputField")]
    public TMP_InputField ZalvitixIPInputField;

    [FieldCategory("TMP_InputField")]
    public TMP_InputField ZalvitixPortInputField;

    [FieldCategory("TMP_InputField")]
    public TMP_InputField SlowFlightLengthInputField;

    [FieldCategory("TMP_InputField")]
    public TMP_InputField FastFlightLengthInputField;

    [FieldCategory("TMP_InputField")]
    public TMP_InputField PWInputField;

    [FieldCategory("TMP_InputField")]
    public TMP_InputField IntensityRangeLimitValue;

    [FieldCategory("TMP_InputField")]
    public TMP_InputField DistanceRangeLimitValue;

    /// <summary>
    /// Four lettered IP and port pairs, A to D, each kept as its own two fields. They are separate
    /// from the primary and secondary IP and port fields above.
    /// </summary>
    [FieldCategory("TMP_InputField")]
    public TMP_InputField LiDARIP_A;
    [FieldCategory("TMP_InputField")]
    public TMP_InputField LiDARPort_A;

    [FieldCategory("TMP_InputField")]
    public TMP_InputField LiDARIP_B;
    [FieldCategory("TMP_InputField")]
    public TMP_InputField LiDARPort_B;

    [FieldCategory("TMP_InputField")]
    public TMP_InputField LiDARIP_C;
    [FieldCategory("TMP_InputField")]
    public TMP_InputField LiDARPort_C;

    [FieldCategory("TMP_InputField")]
    public TMP_InputField LiDARIP_D;
    [FieldCategory("TMP_InputField")]
    public TMP_InputField LiDARPort_D;

    // ！TextMeshProUGUIs--------------------------

    [FieldCategory("TextMeshProUGUI")]
    public TextMeshProUGUI DeviceInfoText;  //设备信息

    [FieldCategory("TextMeshProUGUI")]
    public TextMeshProUGUI ColorModeInfo; //上色模式

    [FieldCategory("TextMeshProUGUI")]
    public TextMeshProUGUI RenderModeInfo; //渲染模式

    [FieldCategory("TextMeshProUGUI")]
    public TextMeshProUGUI LowValue;

    [FieldCategory("TextMeshProUGUI")]
    public TextMeshProUGUI HighValue;

    [FieldCategory("TextMeshProUGUI")]
    public TextMeshProUGUI Focus_Infos0;

    [FieldCategory("TextMeshProUGUI")]
    public TextMeshProUGUI Focus_Infos1;

    [FieldCategory("TextMeshProUGUI")]
    public TextMeshProUGUI Focus_Infos2;

    [FieldCategory("TextMeshProUGUI")]
    public TextMeshProUGUI Focus_Infos3;

    [FieldCategory("TextMeshProUGUI")]
    public TextMeshProUGUI Focus_Infos4;

    [FieldCategory("TextMeshProUGUI")]
    public TextMeshProUGUI Focus_Infos5;

    [FieldCategory("TextMeshProUGUI")]
    public TextMeshProUGUI PointsSelectorText;

    // ！CanvasGroups--------------------------

    [FieldCategory("CanvasGroup")]
    public CanvasGroup Connecting;

    [FieldCategory("CanvasGroup")]
    public CanvasGroup MainPanels;

    [FieldCategory("CanvasGroup")]
    public CanvasGroup TypeLimitBlocker;

    //！CustomDropdowns-----------------------

    [FieldCategory("CustomDropdown")]
    public CustomDropdown FontSizeDropdown;

    [FieldCategory("CustomDropdown")]
    public CustomDropdown Mode_FixedMulticolor;

    // ！SliderManagers-------------------------

    [FieldCategory("SliderManager")]
    public SliderManager DynamicPointsDecaySlider; //动态点拖尾

    [FieldCategory("SliderManager")]
    public SliderManager StaticPointsDecaySlider; //静态点拖尾

    [FieldCategory("SliderManager")]
    public SliderManager PixelSizeSlider;

    [FieldCategory("SliderManager")]
    public SliderManager BGIntensitySlider;

    [FieldCategory("SliderManager")]
    public SliderManager IntensityRangeLimitSlider;

    [FieldCategory("SliderManager")]
    public SliderManager DistanceRangeLimitSlider;

    //！Sliders-----------------------

    [FieldCategory("Slider")]
    public UnityEngine.UI.Slider Mode_FixedSingleColor;

    //！Images-----------------------
    [FieldCategory("Image")]
    public Image ShowColorSettingButton;

    //！NotificationManagers----------------------------------

    [FieldCategory("NotificationManager")]
    public NotificationManager UniversalNotification;  //默认通知

    //！ModalWindowManagers---------------------------

    [FieldCategory("ModalWindowManager")]
    public ModalWindowManager DevelopmentInfo;

    //￥FriendsPanelManagers-------------------------

    [FieldCategory("FriendsPanelManager")]
    public FriendsPanelManager FunctionPanelTab;

    [FieldCategory("FriendsPanelManager")]
    public FriendsPanelManager CamConfig;

    //！Gradient-------------------------------

    [FieldCategory("Gradient")]
    public Gradient Gradient_Main;

    /// <summary>
    /// Like Gradient_Main, this is a Gradient value edited and saved inline on this component
    /// rather than a reference to another scene object.
    /// </summary>
    [FieldCategory("Gradient")]
    public Gradient Gradient_Red;

    //！Others---------------------

    [FieldCategory("Other")]
    public MouseRViz CameraRViz;  //鼠标监听

    [FieldCategory("Other")]
    public EditorCamera EditorCamera;  //编辑相机

    /// <summary>
    /// Two independent WebSocket clients of different types. One handles the default stream and the
    /// other the Zalvitix source, matching the Zalvitix IP and port fields.
    /// </summary>
    [FieldCategory("Other")]
    public ws_script WebSocket_Default;

    [FieldCategory("Other")]
    public WebConnection WebSocket_Zalvitix;

    [FieldCategory("Other")]
    public PostProcessLayer postProcessLayer;  //相机后处理

    [FieldCategory("Other")]
    public Terminal Terminal;


    /// <summary>
    /// Keeps the first instance only. A second GlobalRef leaves Instance pointing at the first, and
    /// it is neither destroyed nor disabled, so its fields can only be reached through a direct
    /// reference to it.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
}
