/*
 * Loads, shows, edits and stores the colors of a visualization UI: AI box type colors, sixteen
 * mark type colors, an AI car gradient, six custom intensity gradients and a box transparency.
 * Start reads them from SysConfig strings when SysConfig.Instance.IsStandalone is set, or from
 * PlayerPrefs otherwise, and bakes the six gradients into rows of CustomTexture2DGroup. Button
 * handlers open ColorPicker or GradientPicker and record the edit target in CurrentPickerEditing,
 * ChooseAIColor or ChooseMarkColor; the picker callbacks read that state, and
 * currentWindowIndexRecord, to update previews, materials and storage. Update cancels open pickers
 * whenever the color panel's window changes.
 */
using System.Collections.Generic;
using Michsky.UI.ModernUIPack;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;

/// <summary>
/// Singleton MonoBehaviour. Start and Update dereference SysConfig.Instance, GlobalRef.Instance,
/// PanelState.Instance and MeshesManager.Instance, so those must already exist when they run.
/// </summary>
public class ColorManager : MonoBehaviour
{
    #region 组件
    /// <summary>
    /// Picker whose CDone is called by ChooseColorButtonClick to finish a pick that is still open
    /// before a new one starts.
    /// </summary>
    public ColorPicker CP;
    /// <summary>
    /// Swatches for the AI box types. Start restores types 0, 1 and 3 through 10 from PlayerPrefs,
    /// each only when its HaveUserAITypeColor flag is 1 and the stored hex is not FFFFFFFF.
    /// </summary>
    public Image ColorType0;
    public Image ColorType1;
    public Image ColorType2;
    public Image ColorType3;
    public Image ColorType4;
    public Image ColorType5;
    public Image ColorType6;
    public Image ColorType7;
    public Image ColorType8;
    public Image ColorType9;
    public Image ColorType10;
    /// <summary>
    /// Preview of the AI car gradient. Start replaces its gradient when one is saved,
    /// ChooseAIGradientButtonClick opens the picker on it, and SetGradient replaces it live while
    /// the window index is 2.
    /// </summary>
    public UIGradient UIGradient_CarImage;
    public UIGradient uiGradient_IntensityIcon;
    /// <summary>
    /// Box transparency slider. Start sets its value from SysConfig.AIAlpha or the AIAlpha pref,
    /// and EndDrag_SaveAIAlpha stores it after a drag.
    /// </summary>
    public Slider BBoxTransparentSlider;
    public Slider MinCarLengthLimit;
    public Slider MaxCarLengthLimit;
    /// <summary>
    /// Image the open color picker writes into. ChooseColorButtonClick sets it before opening the
    /// picker, and SetColor and ColorFinished both read it.
    /// </summary>
    public Image CurrentEditImage;
    /// <summary>
    /// True from a color button click until ColorFinished runs; a click while it is true first
    /// finishes the earlier pick through CP.CDone.
    /// </summary>
    bool Editing;
    /// <summary>
    /// 256 by 1 strip that GenerateSprite fills from MainGradient.
    /// </summary>
    public Texture2D IntensityTexture2D;
    #endregion

    #region 变量
    /// <summary>
    /// Set by the first Awake only; a later instance leaves the existing reference unchanged.
    /// </summary>
    public static ColorManager Instance;
    public bool EditingColor = false;
    public bool EditingGradient = false;
    /// <summary>
    /// Last seen PanelState.Instance.WM_Colors.currentWindowIndex. SetGradient edits the intensity
    /// gradient when this is 0 and the AI gradient when it is 2, so with the starting value of 12
    /// neither branch runs until Update has copied the live index here.
    /// </summary>
    int currentWindowIndexRecord = 12;//窗口变化记录
    /// <summary>
    /// Working key lists for the intensity gradients. Start fills and clears the color list per
    /// slot; SetGradient passes both lists to GradientRecord, which overwrites or extends the color
    /// list in place.
    /// </summary>
    List<GradientAlphaKey> Intensity_alphaKeys = new List<GradientAlphaKey>();
    List<GradientColorKey> Intensity_colorKeys = new List<GradientColorKey>();
    /// <summary>
    /// Key count of the slot Start is currently loading from PlayerPrefs.
    /// </summary>
    int Intensity_alphaKeys_Count;//强度色域二级色域位置定义保存量
    int Intensity_colorKeys_Count;//强度色域主色域位置定义保存量
    /// <summary>
    /// Keys of the AI gradient as loaded by Start; GradientRecord later overwrites or extends
    /// AI_colorKeys on each live change.
    /// </summary>
    List<GradientAlphaKey> AI_alphaKeys = new List<GradientAlphaKey>();
    List<GradientColorKey> AI_colorKeys = new List<GradientColorKey>();
    /// <summary>
    /// Key counts read for the AI gradient in Start, each defaulting to 2.
    /// </summary>
    int AI_alphaKeys_Count;//AI色域二级色域位置定义保存量
    int AI_colorKeys_Count;//AI色域主色域位置定义保存量

    /// <summary>
    /// Parents of the mark type swatches. Their children are gathered into TypeColorImages in child
    /// order, part 0 first, and Color_SwitchTwoPartsTypeColor shows one parent at a time.
    /// </summary>
    public Transform TypeColorsPart0;//分配型号显示识别色-部分0
    public Transform TypeColorsPart1;//分配型号显示识别色-部分1
    /// <summary>
    /// Parent of the sample images; each child except the last goes into TypeColorsSamplesImages,
    /// which ColorFinished indexes by ChooseMarkColor.
    /// </summary>
    public Transform TypeColorsSamples;//类型颜色样本
    /// <summary>
    /// Filled in Start with part 0 children and then part 1 children. The PlayerPrefs load reads
    /// indices 0 to 15, and the standalone load and CustomTypeColorRecord walk the whole list, so
    /// this order is also the order of the stored hex values.
    /// </summary>
    [HideInInspector] public List<Image> TypeColorImages;//除总识别色外，14色的分配型号显示识别色
    [HideInInspector] public List<Image> TypeColorsSamplesImages;//填充类型颜色样本的Images组件

    bool IsFirstSelectTypeColor = true;
    /// <summary>
    /// Six custom gradients, one per row of CustomTexture2DGroup. The array length also bounds the
    /// slot loop in Start and sets the wrap point of PrivOrNextCustomColor.
    /// </summary>
    public Gradient[] CustomGradientList = new Gradient[6];//自定义色
    /// <summary>
    /// 256 by 10 lookup texture: row j holds CustomGradientList[j] sampled at 256 points, and rows
    /// at or past the list length are black. It is set as _RainbowTex on the first points material.
    /// </summary>
    public Texture2D CustomTexture2DGroup;
    /// <summary>
    /// Shows the neighbouring custom gradient picked by PrivOrNextCustomColor without changing the
    /// selected slot.
    /// </summary>
    public UIGradient HelperGradient;//自定义色预览
    /// <summary>
    /// Gradient of the active custom slot; ChooseIntensityGradientButtonClick opens the picker on
    /// it and SetGradient replaces it live.
    /// </summary>
    public UIGradient MainGradient;
    /// <summary>
    /// Shown or hidden by ShowCustomizeTip.
    /// </summary>
    public GameObject CustomizeTip;
    #endregion

    /// <summary>
    /// Registers the singleton in Awake, which Unity runs for active objects before any Start, so
    /// other components can reach Instance from their own Start.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }


    /// <summary>
    /// Builds the swatch lists, then loads the custom gradients, bakes the lookup texture, and
    /// restores the AI gradient, AI colors, mark colors and box transparency. The swatch lists are
    /// filled first because the mark color load indexes TypeColorImages.
    /// </summary>
    private void Start()
    {
        #region 初始化
        string key;//读档名
        float alpha;
        float time;
        Color color;
        Gradient newGradient_Intensity = new Gradient();
        Gradient newGradient_AI = new Gradient();
        GradientAlphaKey[] newGradientAlphaKeys;
        #endregion

        #region 界面初始化
        // Part 0 children come first, so a part 1 child ends up at part 0's child count plus its
        // own child index.
        for (int i = 0; i < TypeColorsPart0.childCount; i++)
        {
            TypeColorImages.Add(TypeColorsPart0.GetChild(i).GetComponent<Image>());
        }
        for (int i = 0; i < TypeColorsPart1.childCount; i++)
        {
            TypeColorImages.Add(TypeColorsPart1.GetChild(i).GetComponent<Image>());
        }
        // The loop stops one short, so the last child of TypeColorsSamples is left out of the
        // sample list.
        for (int i = 0; i < TypeColorsSamples.childCount - 1; i++)
        {
            TypeColorsSamplesImages.Add(TypeColorsSamples.GetChild(i).GetComponent<Image>());
        }
        // Part 1 is hidden once its swatches are collected, leaving part 0 on screen;
        // Color_SwitchTwoPartsTypeColor toggles the parts later.
        TypeColorsPart1.gameObject.SetActive(false);
        #endregion

        #region 数据加载
        //强度色域主色域位置准备
        newGradientAlphaKeys = new GradientAlphaKey[2];
        // Fully opaque from start to end. These alpha keys are applied only to gradients loaded
        // from PlayerPrefs; the standalone strings set color keys alone.
        newGradientAlphaKeys[0] = new GradientAlphaKey(1, 0);
        newGradientAlphaKeys[1] = new GradientAlphaKey(1, 1);
        //强度色域
        if (SysConfig.Instance.IsStandalone)
        {
            // Each of the six config strings holds time_hex entries separated by '/'. For example,
            // 0.00_FF0000FF/1.00_0000FFFF gives two keys: red at time 0 and blue at time 1, with
            // alpha forced to 1 by HexToColor. The same block repeats once per slot.
            List<string> CGList = new List<string>();
            string[] Singular_Keys = new string[2];
            CGList = SysConfig.Instance.CustomGradient0.Split('/').ToList();
            for (int i = 0; i < CGList.Count; i++)
            {
                Singular_Keys = CGList[i].Split('_');
                // Part 0 of each entry is the key time and part 1 the hex; an entry without '_'
                // throws when index 1 is read.
                Intensity_colorKeys.Add(new GradientColorKey(HexToColor(Singular_Keys[1], true), float.Parse(Singular_Keys[0])));
            }
            CGList.Clear();
            newGradient_Intensity.colorKeys = Intensity_colorKeys.ToArray();
            // The shared key list is cleared after ToArray so the next slot starts empty.
            Intensity_colorKeys.Clear();
            CustomGradientList[0] = newGradient_Intensity;
            // A new Gradient follows each assignment, so no two slots share one Gradient object.
            newGradient_Intensity = new Gradient();
            CGList = SysConfig.Instance.CustomGradient1.Split('/').ToList();
            for (int i = 0; i < CGList.Count; i++)
            {
                Singular_Keys = CGList[i].Split('_');
                Intensity_colorKeys.Add(new GradientColorKey(HexToColor(Singular_Keys[1], true), float.Parse(Singular_Keys[0])));
            }
            CGList.Clear();
            newGradient_Intensity.colorKeys = Intensity_colorKeys.ToArray();
            Intensity_colorKeys.Clear();
            CustomGradientList[1] = newGradient_Intensity;
            newGradient_Intensity = new Gradient();
            CGList = SysConfig.Instance.CustomGradient2.Split('/').ToList();
            for (int i = 0; i < CGList.Count; i++)
            {
                Singular_Keys = CGList[i].Split('_');
                Intensity_colorKeys.Add(new GradientColorKey(HexToColor(Singular_Keys[1], true), float.Parse(Singular_Keys[0])));
            }
            CGList.Clear();
            newGradient_Intensity.colorKeys = Intensity_colorKeys.ToArray();
            Intensity_colorKeys.Clear();
            CustomGradientList[2] = newGradient_Intensity;
            newGradient_Intensity = new Gradient();
            CGList = SysConfig.Instance.CustomGradient3.Split('/').ToList();
            for (int i = 0; i < CGList.Count; i++)
            {
                Singular_Keys = CGList[i].Split('_');
                Intensity_colorKeys.Add(new GradientColorKey(HexToColor(Singular_Keys[1], true), float.Parse(Singular_Keys[0])));
            }
            CGList.Clear();
            newGradient_Intensity.colorKeys = Intensity_colorKeys.ToArray();
            Intensity_colorKeys.Clear();
            CustomGradientList[3] = newGradient_Intensity;
            newGradient_Intensity = new Gradient();
            CGList = SysConfig.Instance.CustomGradient4.Split('/').ToList();
            for (int i = 0; i < CGList.Count; i++)
            {
                Singular_Keys = CGList[i].Split('_');
                Intensity_colorKeys.Add(new GradientColorKey(HexToColor(Singular_Keys[1], true), float.Parse(Singular_Keys[0])));
            }
            CGList.Clear();
            newGradient_Intensity.colorKeys = Intensity_colorKeys.ToArray();
            Intensity_colorKeys.Clear();
            CustomGradientList[4] = newGradient_Intensity;
            newGradient_Intensity = new Gradient();
            CGList = SysConfig.Instance.CustomGradient5.Split('/').ToList();
            for (int i = 0; i < CGList.Count; i++)
            {
                Singular_Keys = CGList[i].Split('_');
                Intensity_colorKeys.Add(new GradientColorKey(HexToColor(Singular_Keys[1], true), float.Parse(Singular_Keys[0])));
            }
            CGList.Clear();
            newGradient_Intensity.colorKeys = Intensity_colorKeys.ToArray();
            Intensity_colorKeys.Clear();
            CustomGradientList[5] = newGradient_Intensity;
            newGradient_Intensity = new Gradient();
            // The saved default index is written to both defaultIndex and index before the
            // selector redraws; the config string must parse as an int.
            GlobalRef.Instance.Mode_CustomGradient.defaultIndex = GlobalRef.Instance.Mode_CustomGradient.index = int.Parse(SysConfig.Instance.DefaultCustomGradientIndex);
            GlobalRef.Instance.Mode_CustomGradient.UpdateUI();
        }
        else
        {
            // Slots whose HaveUserIntensityGradient flag is 0 keep whatever CustomGradientList
            // already holds and only log an error.
            key = "Gradient_Intensity_";
            for (int i = 0; i < CustomGradientList.Length; i++)
            {
                if (PlayerPrefs.GetInt("HaveUserIntensityGradient" + i, 0) != 0)
                {
                    key = "Gradient_Intensity_" + i + "_";
                    // The count defaults to 2. A missing key time defaults to j / (count - 1),
                    // which spreads the keys evenly: with 3 keys the times are 0, 0.5 and 1.
                    Intensity_colorKeys_Count = PlayerPrefs.GetInt(key + "colorCount", 2);
                    for (int j = 0; j < Intensity_colorKeys_Count; j++)
                    {
                        // Colors loaded here keep their stored alpha, unlike the standalone path,
                        // which forces alpha to 1.
                        color = HexToColor(PlayerPrefs.GetString(key + "Color_" + j, "FFFFFFFF"), false);
                        time = PlayerPrefs.GetFloat(key + "ColorTime_" + j, ((float)j) / ((float)(Intensity_colorKeys_Count - 1)));
                        Intensity_colorKeys.Add(new GradientColorKey(color, time));
                    }
                    newGradient_Intensity.alphaKeys = newGradientAlphaKeys;
                    newGradient_Intensity.colorKeys = Intensity_colorKeys.ToArray();
                    // The slot takes the built gradient before a new Gradient replaces the local,
                    // so the next slot does not overwrite this one.
                    CustomGradientList[i] = newGradient_Intensity;
                    Intensity_colorKeys.Clear();
                    newGradient_Intensity = new Gradient();
                }
                else
                {
                    Debug.LogError(i + " no setting new ");
                }
            }
            // Same default-index handling as the standalone branch, read from PlayerPrefs with 0
            // as the fallback.
            GlobalRef.Instance.Mode_CustomGradient.defaultIndex = GlobalRef.Instance.Mode_CustomGradient.index = PlayerPrefs.GetInt("DefaultCustomGradientIndex", 0);
            GlobalRef.Instance.Mode_CustomGradient.UpdateUI();
        }
        // Bakes all six slots into CustomTexture2DGroup after either load path has filled
        // CustomGradientList.
        GenerateT2D();
        #endregion

        #region 其他数据加载
        //AI渐变色
        if (PlayerPrefs.GetInt("HaveUserAIGradient", 0) == 1)
        {
            key = "Gradient_AI_";
            // Both counts default to 2, and missing times default to an even spread, as for the
            // intensity gradients.
            AI_alphaKeys_Count = PlayerPrefs.GetInt(key + "alphaCount", 2);
            AI_colorKeys_Count = PlayerPrefs.GetInt(key + "colorCount", 2);
            for (int i = 0; i < AI_alphaKeys_Count; i++)
            {
                alpha = PlayerPrefs.GetFloat(key + "Alpha_" + i, 1);
                time = PlayerPrefs.GetFloat(key + "AlphaTime_" + i, ((float)i) / ((float)(AI_alphaKeys_Count - 1)));
                AI_alphaKeys.Add(new GradientAlphaKey(alpha, time));
            }
            for (int j = 0; j < AI_colorKeys_Count; j++)
            {
                color = HexToColor(PlayerPrefs.GetString(key + "Color_" + j, "FFFFFFFF"), false);
                time = PlayerPrefs.GetFloat(key + "ColorTime_" + j, ((float)j) / ((float)(AI_colorKeys_Count - 1)));
                AI_colorKeys.Add(new GradientColorKey(color, time));
            }
            newGradient_AI.alphaKeys = AI_alphaKeys.ToArray();
            newGradient_AI.colorKeys = AI_colorKeys.ToArray();
            // The rebuilt gradient goes straight to the car preview, which later serves as the
            // starting point of the AI gradient picker.
            UIGradient_CarImage.EffectGradient = newGradient_AI;
        }

        //AI识别条色
        if (PlayerPrefs.GetInt("HaveUserAITypeColor0", 0) == 1)
        {
            key = "AITypeColor_0";
            if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
            {
                ColorType0.color = HexToColor(PlayerPrefs.GetString(key), true);
            }
        }
        if (PlayerPrefs.GetInt("HaveUserAITypeColor1", 0) == 1)
        {
            key = "AITypeColor_1";
            if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
            {
                ColorType1.color = HexToColor(PlayerPrefs.GetString(key), true);
            }
        }
        if (PlayerPrefs.GetInt("HaveUserAITypeColor3", 0) == 1)
        {
            key = "AITypeColor_3";
            if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
            {
                ColorType3.color = HexToColor(PlayerPrefs.GetString(key), true);
            }
        }
        if (PlayerPrefs.GetInt("HaveUserAITypeColor4", 0) == 1)
        {
            key = "AITypeColor_4";
            if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
            {
                ColorType4.color = HexToColor(PlayerPrefs.GetString(key), true);
            }
        }
        if (PlayerPrefs.GetInt("HaveUserAITypeColor5", 0) == 1)
        {
            key = "AITypeColor_5";
            if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
            {
                ColorType5.color = HexToColor(PlayerPrefs.GetString(key), true);
            }
        }
        if (PlayerPrefs.GetInt("HaveUserAITypeColor6", 0) == 1)
        {
            key = "AITypeColor_6";
            if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
            {
                ColorType6.color = HexToColor(PlayerPrefs.GetString(key), true);
            }
        }
        if (PlayerPrefs.GetInt("HaveUserAITypeColor7", 0) == 1)
        {
            key = "AITypeColor_7";
            if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
            {
                ColorType7.color = HexToColor(PlayerPrefs.GetString(key), true);
            }
        }
        if (PlayerPrefs.GetInt("HaveUserAITypeColor8", 0) == 1)
        {
            key = "AITypeColor_8";
            if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
            {
                ColorType8.color = HexToColor(PlayerPrefs.GetString(key), true);
            }
        }
        if (PlayerPrefs.GetInt("HaveUserAITypeColor9", 0) == 1)
        {
            key = "AITypeColor_9";
            if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
            {
                ColorType9.color = HexToColor(PlayerPrefs.GetString(key), true);
            }
        }
        if (PlayerPrefs.GetInt("HaveUserAITypeColor10", 0) == 1)
        {
            key = "AITypeColor_10";
            if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
            {
                ColorType10.color = HexToColor(PlayerPrefs.GetString(key), true);
            }
        }

        //读取类型颜色
        if (SysConfig.Instance.IsStandalone)
        {
            List<string> csvict = new List<string>();
            csvict = SysConfig.Instance.CustomTypeColors.Split('/').ToList();
            for (int i = 0; i < csvict.Count; i++)
            {
                TypeColorImages[i].color = HexToColor(csvict[i], true);
                // Each swatch's first child holds a TextMeshProUGUI label that is given the same
                // color as the swatch.
                TypeColorImages[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = TypeColorImages[i].color;
            }
        }
        else
        {
            //读取分配型号显示识别色
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor0", 0) == 1)
            {
                key = "MarkTypeColor_0";
                Image img = TypeColorImages[0];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor1", 0) == 1)
            {
                key = "MarkTypeColor_1";
                Image img = TypeColorImages[1];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor2", 0) == 1)
            {
                key = "MarkTypeColor_2";
                Image img = TypeColorImages[2];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor3", 0) == 1)
            {
                key = "MarkTypeColor_3";
                Image img = TypeColorImages[3];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor4", 0) == 1)
            {
                key = "MarkTypeColor_4";
                Image img = TypeColorImages[4];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor5", 0) == 1)
            {
                key = "MarkTypeColor_5";
                Image img = TypeColorImages[5];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor6", 0) == 1)
            {
                key = "MarkTypeColor_6";
                Image img = TypeColorImages[6];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor7", 0) == 1)
            {
                key = "MarkTypeColor_7";
                Image img = TypeColorImages[7];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor8", 0) == 1)
            {
                key = "MarkTypeColor_8";
                Image img = TypeColorImages[8];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor9", 0) == 1)
            {
                key = "MarkTypeColor_9";
                Image img = TypeColorImages[9];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor10", 0) == 1)
            {
                key = "MarkTypeColor_10";
                Image img = TypeColorImages[10];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor11", 0) == 1)
            {
                key = "MarkTypeColor_11";
                Image img = TypeColorImages[11];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor12", 0) == 1)
            {
                key = "MarkTypeColor_12";
                Image img = TypeColorImages[12];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor13", 0) == 1)
            {
                key = "MarkTypeColor_13";
                Image img = TypeColorImages[13];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor14", 0) == 1)
            {
                key = "MarkTypeColor_14";
                Image img = TypeColorImages[14];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
            if (PlayerPrefs.GetInt("HaveUserMarkTypeColor15", 0) == 1)
            {
                key = "MarkTypeColor_15";
                Image img = TypeColorImages[15];
                if (PlayerPrefs.GetString(key, "FFFFFFFF") != "FFFFFFFF")
                {
                    img.color = HexToColor(PlayerPrefs.GetString(key), true);
                    img.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = img.color;
                }
            }
        }

        // Standalone mode parses the stored string; PlayerPrefs falls back to 0 when nothing is
        // saved.
        if (SysConfig.Instance.IsStandalone)
        {
            //包围箱透明度
            BBoxTransparentSlider.value = float.Parse(SysConfig.Instance.AIAlpha);
        }
        else
        {
            BBoxTransparentSlider.value = PlayerPrefs.GetFloat("AIAlpha", 0);
        }

        #endregion
    }

    /// <summary>
    /// Polls the color panel's window index every frame. On a change it cancels the color picker or
    /// gradient picker whose editing flag is set, then records the new index so the next frame sees
    /// no change.
    /// </summary>
    private void Update()
    {
        if (currentWindowIndexRecord != PanelState.Instance.WM_Colors.currentWindowIndex)
        {
            if (EditingColor)
            {
                ColorPicker.Cancel();
            }
            if (EditingGradient)
            {
                GradientPicker.Cancel();
            }
            // Recording the index after the cancels also switches which gradient SetGradient
            // edits.
            currentWindowIndexRecord = PanelState.Instance.WM_Colors.currentWindowIndex;
        }
    }

    #region 功能函数
    /// <summary>
    /// 根据主色域生成2D纹理
    /// </summary>
    void GenerateSprite()
    {
        // Samples MainGradient at x / 256 for each of the 256 columns, so column 0 is time 0 and
        // column 255 is about 0.996; the single row gets the same color per column.
        IntensityTexture2D = new Texture2D(256, 1);
        for (int x = 0; x < IntensityTexture2D.width; x++)
        {
            for (int y = 0; y < IntensityTexture2D.height; y++)
            {
                IntensityTexture2D.SetPixel(x, y, MainGradient.EffectGradient.Evaluate(x / 256.0f));
            }
        }
        // Apply uploads the pixels set above to the GPU copy of the texture.
        IntensityTexture2D.Apply();
    }

    /// <summary>
    /// 点击颜色图像区域打开拾色器开始进行相关交互
    /// </summary>
    /// <param name="Type"></param>
    public void ChooseColorButtonClick(Image Type)
    {
        // Finishes a pick still open from an earlier click before this click replaces
        // CurrentEditImage and the selection state.
        if (Editing)
        {
            CP.CDone();
        }
        Editing = true;
        CurrentEditImage = Type;
        // The clicked Image's name picks the target: AIBoxType names set mode 1 and ChooseAIColor,
        // and MarkType names set mode 2 and ChooseMarkColor. Each case opens ColorPicker on the
        // image's current color, with SetColor as the live callback and ColorFinished as the
        // finish callback. Only Chinese and English open a picker, and an unmatched name leaves
        // Editing true with no picker open.
        switch (Type.name)
        {
            #region AI
            // Within a case the two languages differ only in the picker title.
            case "AIBoxType0":
                CurrentPickerEditing = 1;
                ChooseAIColor = 0;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择未知类型识别色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose UNKNOWN color", SetColor, ColorFinished, true);
                        break;
                }

                break;
            case "AIBoxType1":
                CurrentPickerEditing = 1;
                ChooseAIColor = 1;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择行人识别色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose PEDESTRAIN color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "AIBoxType3":
                CurrentPickerEditing = 1;
                ChooseAIColor = 3;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择自行车识别色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose BIKE color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "AIBoxType4":
                CurrentPickerEditing = 1;
                ChooseAIColor = 4;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择区域识别色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose REGION color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "AIBoxType5":
                CurrentPickerEditing = 1;
                ChooseAIColor = 5;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择标记识别色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose MARKER color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "AIBoxType6":
                CurrentPickerEditing = 1;
                ChooseAIColor = 6;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择总识别色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose TOTAL color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "AIBoxType7":
                CurrentPickerEditing = 1;
                ChooseAIColor = 7;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择总识别色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose WARNING color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "AIBoxType8":
                CurrentPickerEditing = 1;
                ChooseAIColor = 8;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择总识别色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose STATIC_OBJ color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "AIBoxType9":
                CurrentPickerEditing = 1;
                ChooseAIColor = 9;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择总识别色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose NEAR_CURB color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "AIBoxType10":
                CurrentPickerEditing = 1;
                ChooseAIColor = 10;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择总识别色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose SUSPENDED color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            #endregion
            #region 分配识别色
            // Mark numbers 0 to 15 map straight to ChooseMarkColor, which later picks the
            // PlayerPrefs key and indexes TypeColorsSamplesImages.
            case "MarkType0":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 0;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择0号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 0 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType1":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 1;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择1号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 1 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType2":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 2;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择2号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 2 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType3":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 3;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择3号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 3 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType4":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 4;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择4号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 4 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType5":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 5;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择5号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 5 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType6":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 6;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择6号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 6 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType7":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 7;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择7号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 7 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType8":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 8;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择8号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 8 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType9":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 9;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择9号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 9 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType10":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 10;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择10号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 10 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType11":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 11;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择11号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 11 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType12":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 12;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择12号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 12 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType13":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 13;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择13号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 13 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType14":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 14;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择14号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 14 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            case "MarkType15":
                CurrentPickerEditing = 2;
                ChooseMarkColor = 15;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        ColorPicker.Create(Type.color, "选择15号标记色", SetColor, ColorFinished, true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        ColorPicker.Create(Type.color, "Choose mark 15 color", SetColor, ColorFinished, true);
                        break;
                }
                break;
            #endregion
        }
    }

    /// <summary>
    /// 拾色实时选定颜色
    /// </summary>
    /// <param name="currentColor"></param>
    private void SetColor(Color currentColor)
    {
        // Live preview of the picked color on the edited swatch; in mode 2 the swatch's label
        // follows it.
        CurrentEditImage.color = currentColor;
        if (CurrentPickerEditing == 2)
        {
            CurrentEditImage.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = currentColor;
        }
        // Mark 4 also drives the visualization: its color goes to the _TintColor of PlaneMat and
        // the _wireColor of LineMat with alpha fixed at 0.35. For example, an opaque red arrives
        // as (1, 0, 0, 0.35).
        if (CurrentPickerEditing == 2 && ChooseMarkColor == 4)
        {
            currentColor = new Color(currentColor.r, currentColor.g, currentColor.b, 0.35f);
            VisualEnhancement.Instance.PlaneMat.SetColor("_TintColor", currentColor);//反应到可视化区
            VisualEnhancement.Instance.LineMat.SetColor("_wireColor", currentColor);
        }
    }

    /// <summary>
    /// Picker mode set on click, 1 for an AI box color and 2 for a mark color; ColorFinished resets
    /// mode 1 to 0.
    /// </summary>
    int CurrentPickerEditing;//0无、1识别色、2非识别色
    int ChooseAIColor;//用于拾色完成后判断需要赋值的识别色
    int ChooseMarkColor;//用于拾色完成后判断需要赋值的车识别色
    /// <summary>
    /// 拾色结束事件
    /// </summary>
    /// <param name="finishedColor"></param>
    private void ColorFinished(Color finishedColor)
    {
        // Mode 1 stores the color as hex under the AI type's key and sets the flag that Start
        // checks before reloading it.
        if (CurrentPickerEditing == 1)
        {
            switch (ChooseAIColor)
            {
                case 0:
                    // ColorToHex keeps alpha in the stored hex, but Start reloads these colors
                    // with alpha forced to 1.
                    PlayerPrefs.SetString("AITypeColor_0", ColorToHex(finishedColor));
                    PlayerPrefs.SetInt("HaveUserAITypeColor0", 1);
                    break;
                case 1:
                    PlayerPrefs.SetString("AITypeColor_1", ColorToHex(finishedColor));
                    PlayerPrefs.SetInt("HaveUserAITypeColor1", 1);
                    break;
                case 3:
                    PlayerPrefs.SetString("AITypeColor_3", ColorToHex(finishedColor));
                    PlayerPrefs.SetInt("HaveUserAITypeColor3", 1);
                    break;
                case 4:
                    PlayerPrefs.SetString("AITypeColor_4", ColorToHex(finishedColor));
                    PlayerPrefs.SetInt("HaveUserAITypeColor4", 1);
                    break;
                case 5:
                    PlayerPrefs.SetString("AITypeColor_5", ColorToHex(finishedColor));
                    PlayerPrefs.SetInt("HaveUserAITypeColor5", 1);
                    break;
                case 6:
                    PlayerPrefs.SetString("AITypeColor_6", ColorToHex(finishedColor));
                    PlayerPrefs.SetInt("HaveUserAITypeColor6", 1);
                    break;
                case 7:
                    PlayerPrefs.SetString("AITypeColor_7", ColorToHex(finishedColor));
                    PlayerPrefs.SetInt("HaveUserAITypeColor7", 1);
                    break;
                case 8:
                    PlayerPrefs.SetString("AITypeColor_8", ColorToHex(finishedColor));
                    PlayerPrefs.SetInt("HaveUserAITypeColor8", 1);
                    break;
                case 9:
                    PlayerPrefs.SetString("AITypeColor_9", ColorToHex(finishedColor));
                    PlayerPrefs.SetInt("HaveUserAITypeColor9", 1);
                    break;
                case 10:
                    PlayerPrefs.SetString("AITypeColor_10", ColorToHex(finishedColor));
                    PlayerPrefs.SetInt("HaveUserAITypeColor10", 1);
                    break;
            }
            CurrentPickerEditing = 0;
        }
        else if (CurrentPickerEditing == 2)
        {
            // Mode 2 keeps the swatch label in the finished color, then saves either the whole
            // swatch list to the config or one PlayerPrefs entry.
            CurrentEditImage.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = finishedColor;
            if (SysConfig.Instance.IsStandalone)
            {
                // Standalone mode rewrites every mark color, not only the edited one, and writes
                // the config file.
                CustomTypeColorRecord();
            }
            else
            {
                switch (ChooseMarkColor)
                {
                    case 0:
                        PlayerPrefs.SetString("MarkTypeColor_0", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor0", 1);
                        break;
                    case 1:
                        PlayerPrefs.SetString("MarkTypeColor_1", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor1", 1);
                        break;
                    case 2:
                        PlayerPrefs.SetString("MarkTypeColor_2", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor2", 1);
                        break;
                    case 3:
                        PlayerPrefs.SetString("MarkTypeColor_3", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor3", 1);
                        break;
                    case 4:
                        PlayerPrefs.SetString("MarkTypeColor_4", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor4", 1);
                        // Mark 4 reapplies the materials with alpha 0.35. finishedColor keeps that
                        // alpha afterwards, so on this path the sample image below receives it
                        // too.
                        finishedColor = new Color(finishedColor.r, finishedColor.g, finishedColor.b, 0.35f);
                        VisualEnhancement.Instance.PlaneMat.SetColor("_TintColor", finishedColor);//反应到可视化区
                        VisualEnhancement.Instance.LineMat.SetColor("_wireColor", finishedColor);
                        break;
                    case 5:
                        PlayerPrefs.SetString("MarkTypeColor_5", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor5", 1);
                        break;
                    case 6:
                        PlayerPrefs.SetString("MarkTypeColor_6", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor6", 1);
                        break;
                    case 7:
                        PlayerPrefs.SetString("MarkTypeColor_7", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor7", 1);
                        break;
                    case 8:
                        PlayerPrefs.SetString("MarkTypeColor_8", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor8", 1);
                        break;
                    case 9:
                        PlayerPrefs.SetString("MarkTypeColor_9", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor9", 1);
                        break;
                    case 10:
                        PlayerPrefs.SetString("MarkTypeColor_10", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor10", 1);
                        break;
                    case 11:
                        PlayerPrefs.SetString("MarkTypeColor_11", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor11", 1);
                        break;
                    case 12:
                        PlayerPrefs.SetString("MarkTypeColor_12", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor12", 1);
                        break;
                    case 13:
                        PlayerPrefs.SetString("MarkTypeColor_13", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor13", 1);
                        break;
                    case 14:
                        PlayerPrefs.SetString("MarkTypeColor_14", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor14", 1);
                        break;
                    case 15:
                        PlayerPrefs.SetString("MarkTypeColor_15", ColorToHex(finishedColor));
                        PlayerPrefs.SetInt("HaveUserMarkTypeColor15", 1);
                        break;
                }
            }
            // The sample image at the mark's index shows the result, so TypeColorsSamplesImages
            // needs an entry for every mark index that can be picked.
            TypeColorsSamplesImages[ChooseMarkColor].color = finishedColor;
        }
        // Clearing Editing here means the next click does not call CP.CDone.
        Editing = false;
        Debug.Log("已选择颜色 " + ColorUtility.ToHtmlStringRGBA(finishedColor));
    }
    /// <summary>
    /// 选择渐变色相关交互
    /// </summary>
    public void ChooseAIGradientButtonClick()
    {
        // Opens the gradient picker on the current AI gradient; SetGradient applies changes only
        // while currentWindowIndexRecord is 2.
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                GradientPicker.Create(UIGradient_CarImage.EffectGradient, "选择车辆渐变识别色!", SetGradient, GradientFinished);
                break;
            case MultiLanguage.PresetLanguage.English:
                GradientPicker.Create(UIGradient_CarImage.EffectGradient, "Choose car AI gradient!", SetGradient, GradientFinished);
                break;
        }
    }
    /// <summary>
    /// Opens the picker on the active custom gradient; SetGradient writes changes to slot
    /// GlobalRef.Instance.Mode_CustomGradient.index while currentWindowIndexRecord is 0.
    /// </summary>
    public void ChooseIntensityGradientButtonClick()
    {
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                GradientPicker.Create(MainGradient.EffectGradient, "选择自定义反射色域!", SetGradient, GradientFinished);
                break;
            case MultiLanguage.PresetLanguage.English:
                GradientPicker.Create(MainGradient.EffectGradient, "Choose intensity gradient!", SetGradient, GradientFinished);
                break;
        }
    }
    /// <summary>
    /// 用户选择渐变色过程中的实时反馈
    /// </summary>
    /// <param name="currentGradient"></param>
    private void SetGradient(Gradient currentGradient)
    {
        // Window 0 handles every live change: the gradient goes into the active slot and
        // MainGradient, only that texture row is redrawn, the texture is rebound, the keys are
        // written to PlayerPrefs with the slot flag, and the slot's config string is rebuilt in
        // memory.
        if(currentWindowIndexRecord==0)
        {
            // One Gradient object becomes both the slot entry and MainGradient's gradient.
            CustomGradientList[GlobalRef.Instance.Mode_CustomGradient.index] = MainGradient.EffectGradient = currentGradient;
            GenerateT2D(GlobalRef.Instance.Mode_CustomGradient.index);
            MeshesManager.Instance.pointsMaterial[0].SetTexture("_RainbowTex", CustomTexture2DGroup);//写入主点云材质
            GradientRecord(currentGradient, Intensity_alphaKeys, Intensity_colorKeys, "Gradient_Intensity_" + GlobalRef.Instance.Mode_CustomGradient.index.ToString() + "_");
            PlayerPrefs.SetInt("HaveUserIntensityGradient" + GlobalRef.Instance.Mode_CustomGradient.index.ToString(), 1);//记档
            // This only updates SysConfig fields; the config file is written by GradientFinished.
            CustomGradientRecord();
            // Refreshes the preview image with the gradient being edited.
            Global.Instance.Color_SetPreviewImgae(currentGradient);
        }
        else if(currentWindowIndexRecord == 2)
        {
            // Window 2 previews the AI gradient on the car image and stores its color keys under
            // the Gradient_AI_ prefix with the flag Start checks.
            UIGradient_CarImage.EffectGradient = currentGradient;//反应到预览区
            GradientRecord(currentGradient, AI_alphaKeys, AI_colorKeys, "Gradient_AI_");//记档
            PlayerPrefs.SetInt("HaveUserAIGradient", 1);//记档
        }
    }
    /// <summary>
    /// 用户选择渐变色结束回调
    /// </summary>
    /// <param name="finishedGradient"></param>
    private void GradientFinished(Gradient finishedGradient)
    {
        // After a window 0 edit all rows are redrawn and the texture is rebound; in standalone
        // mode the config built by CustomGradientRecord is then written to disk.
        if(currentWindowIndexRecord == 0)
        {
            GenerateT2D();
            MeshesManager.Instance.pointsMaterial[0].SetTexture("_RainbowTex", CustomTexture2DGroup);//写入主点云材质
            if (SysConfig.Instance.IsStandalone)
            {
                SysConfig.Instance.RewriteConfig();//选取结束时再更新硬盘
            }
        }
        // Logs the key count of the result whichever window was active.
        Debug.Log("You chose a Gradient with " + finishedGradient.colorKeys.Length + " Color keys");
    }

    /// <summary>
    /// 传参保存上次选择的渐变色
    /// </summary>
    /// <param name="gradient"></param>
    /// <param name="gradientAlphaKey"></param>
    /// <param name="gradientColorKey"></param>
    /// <param name="PrefCode"></param>
    void GradientRecord(Gradient gradient, List<GradientAlphaKey> gradientAlphaKey, List<GradientColorKey> gradientColorKey, string PrefCode)
    {
        //自动扩展color点
        for (int j = 0; j < gradient.colorKeys.Length; j++)
        {

            // The list grows by one when j reaches its count and is overwritten otherwise; it
            // never shrinks. colorCount is set below to the gradient's own key count, so a later
            // load reads only that many entries. For example, saving 4 keys and then a 2-key
            // gradient leaves Color_2 and Color_3 in PlayerPrefs but sets colorCount to 2.
            if (gradientColorKey.Count == j)
            {
                gradientColorKey.Add(gradient.colorKeys[j]);
                // Each key's color is stored as RRGGBBAA hex and its time as a float, under the
                // prefix plus the key index.
                PlayerPrefs.SetString(PrefCode + "Color_" + j, ColorToHex(gradient.colorKeys[j].color));
                PlayerPrefs.SetFloat(PrefCode + "ColorTime_" + j, gradient.colorKeys[j].time);
            }
            else
            {
                gradientColorKey[j] = gradient.colorKeys[j];
                PlayerPrefs.SetString(PrefCode + "Color_" + j, ColorToHex(gradient.colorKeys[j].color));
                PlayerPrefs.SetFloat(PrefCode + "ColorTime_" + j, gradient.colorKeys[j].time);
            }
        }
        // Start reads this back as the number of color keys to load for this prefix.
        PlayerPrefs.SetInt(PrefCode + "colorCount", gradient.colorKeys.Length);
    }

    /// <summary>
    /// Rounds each channel to 0..255 and writes two uppercase hex digits per channel as RRGGBBAA:
    /// Color(1, 0.25, 0, 1) becomes 255, 64, 0, 255 and so FF4000FF.
    /// </summary>
    public static string ColorToHex(Color color)//颜色转hex
    {
        int r = Mathf.RoundToInt(color.r * 255);
        int g = Mathf.RoundToInt(color.g * 255);
        int b = Mathf.RoundToInt(color.b * 255);
        int a = Mathf.RoundToInt(color.a * 255);
        return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", r, g, b, a);
    }//颜色转hex
    /// <summary>
    /// Reads the first eight characters as RRGGBBAA pairs; a shorter string or a non-hex pair
    /// throws. FF4000FF yields (1, 0.251, 0, 1). With IgnoreAlpha set, the AA pair is still parsed
    /// but the returned alpha is 1.
    /// </summary>
    public static Color HexToColor(string hex, bool IgnoreAlpha)//hex转颜色
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        byte a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);

        float tr = r / 255f;
        float tg = g / 255f;
        float tb = b / 255f;
        float ta = a / 255f;
        if (IgnoreAlpha)
        {
            return new Color(tr, tg, tb, 1);
        }
        else
        {
            return new Color(tr, tg, tb, ta);
        }
    }

    /// <summary>
    /// Previews the neighbouring slot in HelperGradient without changing the selected index. It
    /// wraps both ways: with six slots, next from 5 shows slot 0 and previous from 0 shows slot 5.
    /// </summary>
    public void PrivOrNextCustomColor(bool IsNext)//切换为上一个自定义色
    {
        if (IsNext)
        {
            if (GlobalRef.Instance.Mode_CustomGradient.index == CustomGradientList.Length - 1)
            {
                HelperGradient.EffectGradient = CustomGradientList[0];
            }
            else
            {
                HelperGradient.EffectGradient = CustomGradientList[GlobalRef.Instance.Mode_CustomGradient.index + 1];
            }
        }
        else
        {
            if (GlobalRef.Instance.Mode_CustomGradient.index == 0)
            {
                HelperGradient.EffectGradient = CustomGradientList[CustomGradientList.Length - 1];
            }
            else
            {
                HelperGradient.EffectGradient = CustomGradientList[GlobalRef.Instance.Mode_CustomGradient.index - 1];
            }
        }
        // The preview image follows the neighbouring gradient, not the active one.
        Global.Instance.Color_SetPreviewImgae(HelperGradient.EffectGradient);
    }

    /// <summary>
    /// GlobalRef.Instance.Mode_CustomGradient点击后切换自定义色
    /// </summary>
    /// <param name="index"></param>
    public void Color_ChangeCustomGradient(int index)
    {
        // Switches the active slot: MainGradient and the preview take the slot's gradient, and the
        // index is saved as the default that Start restores.
        MainGradient.EffectGradient = CustomGradientList[index];
        Global.Instance.Color_SetPreviewImgae(CustomGradientList[index]);
        if (SysConfig.Instance.IsStandalone)
        {
            SysConfig.Instance.DefaultCustomGradientIndex = index.ToString();
            // Standalone mode writes the config file on every switch.
            SysConfig.Instance.RewriteConfig();
        }
        else
        {
            PlayerPrefs.SetInt("DefaultCustomGradientIndex", index);
        }
        MeshesManager.Instance.pointsMaterial[0].SetTexture("_RainbowTex", CustomTexture2DGroup);//写入主点云材质
        // The shader receives index / 10 + 0.01, so index 2 sends 0.21 and index 5 sends 0.51.
        MeshesManager.Instance.pointsMaterial[0].SetFloat("_CustomColorID", ((float)index) / 10f + 0.01f);//反应水面调色
    }

    /// <summary>
    /// 保存自定义色
    /// </summary>
    void CustomGradientRecord()
    {
        // Serializes the active MainGradient as time_hex entries joined by '/', with times at two
        // decimals, in the format Start parses. Two keys, red at 0 and blue at 1, give
        // 0.00_FF0000FF/1.00_0000FFFF.
        string val = "";
        for (int i = 0; i < MainGradient.EffectGradient.colorKeys.Length; i++)
        {
            val += MainGradient.EffectGradient.colorKeys[i].time.ToString("F2") + "_" + ColorToHex(MainGradient.EffectGradient.colorKeys[i].color) + "/";
        }
        // Drops the trailing '/' left by the loop.
        val = val.Remove(val.Length - 1, 1);
        // The string goes to the config field of the active slot; an index outside 0 to 5 leaves
        // every field unchanged.
        switch (GlobalRef.Instance.Mode_CustomGradient.index)
        {
            case 0:
                SysConfig.Instance.CustomGradient0 = val;
                break;
            case 1:
                SysConfig.Instance.CustomGradient1 = val;
                break;
            case 2:
                SysConfig.Instance.CustomGradient2 = val;
                break;
            case 3:
                SysConfig.Instance.CustomGradient3 = val;
                break;
            case 4:
                SysConfig.Instance.CustomGradient4 = val;
                break;
            case 5:
                SysConfig.Instance.CustomGradient5 = val;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 切换分配识别色为部分0色/难度选项-自定义/点击选项-部分0色
    /// </summary>
    /// <param name="part"></param>
    public void Color_SwitchTwoPartsTypeColor(int part)
    {
        // Exactly one part is visible for 0 or 1; any other value hides both.
        TypeColorsPart0.gameObject.SetActive(part == 0 ? true : false);
        TypeColorsPart1.gameObject.SetActive(part == 1 ? true : false);
    }

    /// <summary>
    /// 分配型号颜色码直接写入csv
    /// </summary>
    void CustomTypeColorRecord()
    {
        // Joins the hex, alpha included, of every swatch in TypeColorImages order, which is the
        // order Start reapplies, and writes the config file on every call.
        string val = "";
        for (int i = 0; i < TypeColorImages.Count; i++)
        {
            val += ColorToHex(TypeColorImages[i].color) + "/";
        }
        val = val.Remove(val.Length - 1, 1);
        SysConfig.Instance.CustomTypeColors = val;
        SysConfig.Instance.RewriteConfig();
        Debug.Log(val);
    }

    public void EndDrag_SaveAIAlpha(Michsky.UI.Shift.SliderManager AIAlpha)
    {
        // Standalone mode compares the two-decimal strings, so moving from 0.50 to 0.503 writes
        // nothing to disk; PlayerPrefs always stores the raw float.
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.AIAlpha != AIAlpha.mainSlider.value.ToString("F2"))
            {
                SysConfig.Instance.AIAlpha = AIAlpha.mainSlider.value.ToString("F2");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetFloat("AIAlpha", AIAlpha.mainSlider.value);
        }
    }

    /// <summary>
    /// Rebuilds every row and can also be run from the component's context menu.
    /// </summary>
    [ContextMenu("GenerateT2D")]
    public void GenerateT2D()/*使用CustomGradientList计算CustomTexture2DGroup*/
    {
        // Created once on first use, 256 by 10 without mipmaps; later calls reuse it, so its size
        // stays fixed.
        if (CustomTexture2DGroup == null)
        {
            CustomTexture2DGroup = new Texture2D(256, 10, TextureFormat.BGRA32, false);
        }
        Color _color;
        // Column i samples at i / 255, so column 0 is time 0, column 255 is time 1 and column 128
        // is about 0.502.
        for (int i = 0; i < 256; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                if (j < CustomGradientList.Length)
                {
                    _color = CustomGradientList[j].Evaluate(i / 255.0f);
                }
                else
                {
                    // Rows with no gradient are painted black.
                    _color = Color.black;
                }
                CustomTexture2DGroup.SetPixel(i, j, _color);
            }
        }
        // Point filtering keeps adjacent rows and columns from blending when sampled, and clamping
        // stops the edges from wrapping.
        CustomTexture2DGroup.filterMode = FilterMode.Point;
        CustomTexture2DGroup.wrapMode = TextureWrapMode.Clamp;
        CustomTexture2DGroup.Apply();
        Debug.Log("自定义色全局重绘");
    }
    /// <summary>
    /// 使用CustomGradientList[index]局部刷新自定义色
    /// </summary>
    /// <param name="index"></param>
    public void GenerateT2D(int index)/*使用CustomGradientList计算CustomTexture2DGroup*/
    {
        // Uses the same texture as the full redraw but rewrites only the row at index; index must
        // be a valid CustomGradientList slot below 10.
        if (CustomTexture2DGroup == null)
        {
            CustomTexture2DGroup = new Texture2D(256, 10, TextureFormat.BGRA32, false);
        }
        Color _color;
        for (int i = 0; i < 256; i++)
        {
            // Same column sampling as the full redraw, limited to one gradient.
            _color = CustomGradientList[index].Evaluate(i / 255.0f);
            CustomTexture2DGroup.SetPixel(i, index, _color);
        }
        CustomTexture2DGroup.filterMode = FilterMode.Point;
        CustomTexture2DGroup.wrapMode = TextureWrapMode.Clamp;
        CustomTexture2DGroup.Apply();
        Debug.Log("自定义色独立重绘 " + index);
    }

    /// <summary>
    /// 显示隐藏自定义色区域上方的提示
    /// </summary>
    /// <param name="On"></param>
    public void ShowCustomizeTip(bool On)
    {
        // Toggles the tip object above the custom color area.
        CustomizeTip.SetActive(On);
    }
    #endregion
}
