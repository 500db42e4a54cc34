/*
 * Shows one clickable text label per indexed item and can draw a line from each label to its
 * item's projected 3D position. Labels are built from a prefab on demand, and LabelInfoParts is
 * kept index-aligned with the children of LabelInfo. Callers feed AddOrUpdateInfo with indices 0
 * to MaxCount-1. The last index of a batch hides surplus slots, places the label camera and
 * resizes the panel. The display settings are loaded in Start from SysConfig when standalone,
 * otherwise from PlayerPrefs, and each change handler writes its value back to the same store.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Michsky.UI.ModernUIPack;
using Michsky.UI.Shift;
using UnityEngine.EventSystems;

public class LabelInfomation : MonoBehaviour
{
    /// <summary>
    /// One flag per filter entry, 16 in all, serialized by GetIgnoreString as a 16-character string
    /// of '1' and '0'; SetIgnoreList reads character i into flag i, so a stored string shorter than
    /// 16 characters makes Substring throw.
    /// </summary>
    [HideInInspector]
    public bool[] UseInfos = new bool[16];


    public GameObject LabelInfoPrefeb;

    /// <summary>
    /// Entry i belongs to the i-th label created under LabelInfo, because each part is added in the
    /// same step as its Instantiate; loops bounded by LabelInfo.childCount index into this list on
    /// that basis.
    /// </summary>
    public List<LabelInfoPart> LabelInfoParts  =new List<LabelInfoPart>();
    public GameObject LabelInfoCamera;
    public GameObject AlwaysLink;
    public GameObject FontSize;
    public GameObject TextDirection;
    public GameObject EnableLabel;
    public GameObject NoInfo;
    public bool EnableLabels=true;
    /// <summary>
    /// Looked up in InitialConfiguration, so they stay null until Start has run in play mode.
    /// </summary>
    SwitchManager SM_AlwaysLink,SM_TextDirection, SM_EnableLabel;

    public Transform LabelInfo, LabelInfo3D;
    /// <summary>
    /// When true, every visible slot draws its line and points whatever its own ActiveLineRender
    /// flag says.
    /// </summary>
    public bool AlwaysActive=false;
    /// <summary>
    /// When false, AddOrUpdateInfo hides every label instead of updating it.
    /// </summary>
    public bool LabelLinkMode;
    
    public bool AlignLabels = false;

    /// <summary>
    /// Character count of the first label with NUL characters removed; used for the panel width.
    /// </summary>
    [HideInInspector]
    public int MaxString;
    public GameObject LabelTypeA,LabelTypeB,TextDirectionA,TextDirectionB,AlwaysLinkA,AlwaysLinkB,EnableLabelA,EnableLabelB;
    public GameObject TextLength64,TextLength128;
    public DropdownMultiSelect InfoFilterGameobject;
    public SwitchManager LabelMode;
    /// <summary>
    /// Point size taken from FontSizeSet; FontSizeSetIndex below is the position in that table and
    /// is what gets persisted.
    /// </summary>
    [HideInInspector]
    public int FontSizeValue;
    [HideInInspector]
    public int FontSizeSetIndex;

    public CustomDropdown FontSizeDropdown;

    /// <summary>
    /// Thirteen sizes, so valid indices run 0 to 12; a stored index outside that range throws when
    /// used, and the PlayerPrefs default of 3 selects size 6.
    /// </summary>
    int[] FontSizeSet = new int[]{ 3, 4, 5, 6, 8, 10, 12, 14, 16, 18, 20, 24, 36 };
    
    /// <summary>
    /// The first instance to wake becomes the shared Instance; later ones leave it unchanged and
    /// are not destroyed.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    

    void Start()
    {
        // Skips setup outside play mode, so nothing touches the UI or settings stores in the
        // editor.
        if(Application.IsPlaying(gameObject))
            InitialConfiguration();
    }

    void Update()
    {
        
    }
    /// <summary>
    /// Pushes the stored settings into the switches, then fires each switch's On or Off events so
    /// whatever is bound to them runs once with the loaded state, then restores the filter flags.
    /// </summary>
    void InitialConfiguration()
    {
        SM_AlwaysLink=AlwaysLink.GetComponentInChildren<SwitchManager>();
        SM_TextDirection=TextDirection.GetComponentInChildren<SwitchManager>();
        SM_EnableLabel=EnableLabel.GetComponentInChildren<SwitchManager>();
        if (SysConfig.Instance.IsStandalone)
        {
            SM_AlwaysLink.isOn = SysConfig.Instance.LinkAlways == "1";
            LabelMode.isOn = SysConfig.Instance.LabelMode == "1";
            // Align counts as on for any value except "0", while the other switches need exactly
            // "1".
            SM_TextDirection.isOn = SysConfig.Instance.AlignLabels != "0";
            SM_EnableLabel.isOn = SysConfig.Instance.EnableLabel == "1";
            // int.Parse throws if the stored font size is not a number.
            FontSizeSetIndex = int.Parse(SysConfig.Instance.FontSize);
            FontSizeDropdown.index = FontSizeSetIndex;
            // The dropdown's index and label are updated before FontSizeValue is derived from the
            // same index.
            FontSizeDropdown.ChangeDropdownInfo(FontSizeSetIndex);
            FontSizeValue = FontSizeSet[FontSizeSetIndex];
            AlignLabels = SysConfig.Instance.AlignLabels != "0";
        }
        else
        {
            // Defaults when a key is missing: link, mode and enable off, align on, font index 3.
            SM_AlwaysLink.isOn = PlayerPrefs.GetInt("LinkAlways", 0) == 1;
            LabelMode.isOn = PlayerPrefs.GetInt("LabelMode", 0) == 1;
            SM_TextDirection.isOn = PlayerPrefs.GetInt("AlignLabels", 1) != 0;
            SM_EnableLabel.isOn = PlayerPrefs.GetInt("EnableLabel", 0) == 1;
            FontSizeSetIndex = PlayerPrefs.GetInt("FontSize", 3);
            FontSizeDropdown.index = FontSizeSetIndex;
            FontSizeDropdown.ChangeDropdownInfo(FontSizeSetIndex);
            FontSizeValue = FontSizeSet[FontSizeSetIndex];
            AlignLabels = PlayerPrefs.GetInt("AlignLabels", 1) != 0;
        }
        
        // Firing the events, not only setting isOn, is what applies the loaded state through the
        // handlers bound to each switch.
        if (SM_AlwaysLink.isOn)
        {
            SM_AlwaysLink.OnEvents.Invoke();
        }
        else
        {
            SM_AlwaysLink.OffEvents.Invoke();
        }
        if (LabelMode.isOn)
        {
            LabelMode.OnEvents.Invoke();
        }
        else
        {
            LabelMode.OffEvents.Invoke();
        }
        if (SM_TextDirection.isOn)
        {
            SM_TextDirection.OnEvents.Invoke();
        }
        else
        {
            SM_TextDirection.OffEvents.Invoke();
        }
        if (SM_EnableLabel.isOn)
        {
            SM_EnableLabel.OnEvents.Invoke();
        }
        else
        {
            SM_EnableLabel.OffEvents.Invoke();
        }
        SetIgnoreList();
    }
    /// <summary>
    /// Creates the label for Index if needed, otherwise updates its text and 3D point, then redraws
    /// its line; indices must arrive in order without gaps, since a new part is appended at the end
    /// of the list, not at Index.
    /// </summary>
    public void AddOrUpdateInfo(int Index,string info, Vector3 P3D,int MaxCount)
    {
        if (EnableLabels)
        {
            if (LabelLinkMode)
            {
                if (LabelInfo.childCount <= Index)
                {
                    // Prefab contract: the root carries ButtonManagerBasic, child 2 is the 2D
                    // anchor and child 3 is the 3D point holding the LineRenderer.
                    GameObject go = Instantiate(LabelInfoPrefeb, LabelInfo);
                    LabelInfoPart lip = new LabelInfoPart();
                    lip.LabelInfoButton = go.GetComponent<ButtonManagerBasic>();
                    lip.PointIn2DTransform = go.transform.GetChild(2).transform;
                    lip.PointIn3DTransform = go.transform.GetChild(3).transform;
                    lip.Info = info;
                    lip.PointIn3D = P3D;
                    lip.LR = lip.PointIn3DTransform.GetComponent<LineRenderer>();
                    LabelInfoParts.Add(lip);
                    // The 3D point leaves the label's hierarchy only after both child indices were
                    // read, so lookups by position are not shifted.
                    lip.PointIn3DTransform.parent = LabelInfo3D;
                    // The lambda captures this slot's Index, so a click always toggles the line of
                    // the slot the button was created for.
                    lip.LabelInfoButton.clickEvent.AddListener(() => { ShowLink(Index); });

                }
                else
                {
                    LabelInfoParts[Index].Info = info;
                    LabelInfoParts[Index].PointIn3D = P3D;
                }
                // WorldToScreenPoint gives pixel x and y plus depth in z; z is zeroed so the point
                // lies on the z=0 plane in pixel units, the plane CheckLabelCamPosition frames,
                // and the line runs from there to the 2D anchor.
                if (LabelInfoParts[Index].ActiveLineRender || AlwaysActive)
                {
                    LabelInfoParts[Index].PointIn3DTransform.position = Camera.main.WorldToScreenPoint(LabelInfoParts[Index].PointIn3D);
                    LabelInfoParts[Index].PointIn3DTransform.position = new Vector3(LabelInfoParts[Index].PointIn3DTransform.position.x, LabelInfoParts[Index].PointIn3DTransform.position.y, 0.0f);
                    LabelInfoParts[Index].LR.SetPosition(0, LabelInfoParts[Index].PointIn3DTransform.position);
                    LabelInfoParts[Index].LR.SetPosition(1, LabelInfoParts[Index].PointIn2DTransform.position);
                }
                LabelInfoParts[Index].LabelInfoButton.buttonText = LabelInfoParts[Index].Info;
                LabelInfoParts[Index].LabelInfoButton.UpdateUI();
                // Both end points follow the line state, so a hidden link also hides its markers.
                if (AlwaysActive)
                {
                    LabelInfoParts[Index].PointIn3DTransform.gameObject.SetActive(true);
                    LabelInfoParts[Index].PointIn2DTransform.gameObject.SetActive(true);
                }
                else
                {
                    LabelInfoParts[Index].PointIn3DTransform.gameObject.SetActive(LabelInfoParts[Index].ActiveLineRender);
                    LabelInfoParts[Index].PointIn2DTransform.gameObject.SetActive(LabelInfoParts[Index].ActiveLineRender);
                }
                // The last index of a batch: with MaxCount 3 and 5 existing slots, slots 0 to 2
                // are shown and slots 3 and 4 are hidden with their line toggles cleared.
                if (Index == MaxCount - 1)
                {
                    for (int i = 0; i < LabelInfo.childCount; i++)
                    {
                        if (i < MaxCount)
                        {
                            LabelInfoParts[i].LabelInfoButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            LabelInfoParts[i].LabelInfoButton.gameObject.SetActive(false);
                            LabelInfoParts[i].PointIn2DTransform.gameObject.SetActive(false);
                            LabelInfoParts[i].PointIn3DTransform.gameObject.SetActive(false);
                            LabelInfoParts[i].ActiveLineRender = false;
                        }
                    }
                    if (LabelLinkMode)
                    {
                        LabelInfoCamera.SetActive(true);
                    }
                    else
                    {
                        LabelInfoCamera.SetActive(false);
                    }
                    CheckLabelCamPosition();
                    // Started once per batch; the width is recomputed one frame later.
                    StartCoroutine(RecalculateMaxString());
                }
            }
            else
            {
                // Outside link mode every slot is hidden and its line toggle cleared on each call.
                for (int i = 0; i < LabelInfo.childCount; i++)
                {
                    LabelInfoParts[i].LabelInfoButton.gameObject.SetActive(false);
                    LabelInfoParts[i].PointIn2DTransform.gameObject.SetActive(false);
                    LabelInfoParts[i].PointIn3DTransform.gameObject.SetActive(false);
                    LabelInfoParts[i].ActiveLineRender = false;
                }
            }
        }
        // Runs even when labels are disabled.
        NoInfo.SetActive(false);
    }
    /// <summary>
    /// Same as the overload above, except that a slot whose TrackID changes has its line toggle
    /// cleared, so a link opened for one track does not carry over to another.
    /// </summary>
    public void AddOrUpdateInfo(int Index, string info, Vector3 P3D, int MaxCount, int TrackID)
    {
        if (EnableLabels)
        {
            if (LabelLinkMode)
            {
                if (LabelInfo.childCount <= Index)
                {
                    GameObject go = Instantiate(LabelInfoPrefeb, LabelInfo);
                    LabelInfoPart lip = new LabelInfoPart();
                    lip.LabelInfoButton = go.GetComponent<ButtonManagerBasic>();
                    lip.PointIn2DTransform = go.transform.GetChild(2).transform;
                    lip.PointIn3DTransform = go.transform.GetChild(3).transform;
                    lip.Info = info;
                    int[] obEnterCount = new int[info.Split('\n').Length];

                    lip.TrackID = TrackID;

                    lip.PointIn3D = P3D;
                    lip.LR = lip.PointIn3DTransform.GetComponent<LineRenderer>();
                    LabelInfoParts.Add(lip);
                    lip.PointIn3DTransform.parent = LabelInfo3D;
                    lip.LabelInfoButton.clickEvent.AddListener(() => { ShowLink(Index); });

                }
                else
                {
                    LabelInfoParts[Index].Info = info;
                    LabelInfoParts[Index].PointIn3D = P3D;
                }
                // A freshly created part already has this TrackID, so only reused slots can be
                // reset here.
                if (LabelInfoParts[Index].TrackID != TrackID)
                {
                    LabelInfoParts[Index].TrackID = TrackID;
                    LabelInfoParts[Index].ActiveLineRender = false;
                }
                // Projection only happens for drawn lines, so hidden slots keep their old line
                // positions.
                if (LabelInfoParts[Index].ActiveLineRender || AlwaysActive)
                {
                    LabelInfoParts[Index].PointIn3DTransform.position = Camera.main.WorldToScreenPoint(LabelInfoParts[Index].PointIn3D);
                    LabelInfoParts[Index].PointIn3DTransform.position = new Vector3(LabelInfoParts[Index].PointIn3DTransform.position.x, LabelInfoParts[Index].PointIn3DTransform.position.y, 0.0f);
                    LabelInfoParts[Index].LR.SetPosition(0, LabelInfoParts[Index].PointIn3DTransform.position);
                    LabelInfoParts[Index].LR.SetPosition(1, LabelInfoParts[Index].PointIn2DTransform.position);
                }
                LabelInfoParts[Index].LabelInfoButton.buttonText = LabelInfoParts[Index].Info;
                LabelInfoParts[Index].LabelInfoButton.UpdateUI();
                if (AlwaysActive)
                {
                    LabelInfoParts[Index].PointIn3DTransform.gameObject.SetActive(true);
                    LabelInfoParts[Index].PointIn2DTransform.gameObject.SetActive(true);
                }
                else
                {
                    LabelInfoParts[Index].PointIn3DTransform.gameObject.SetActive(LabelInfoParts[Index].ActiveLineRender);
                    LabelInfoParts[Index].PointIn2DTransform.gameObject.SetActive(LabelInfoParts[Index].ActiveLineRender);
                }
                // Same end-of-batch handling as the first overload.
                if (Index == MaxCount - 1)
                {
                    for (int i = 0; i < LabelInfo.childCount; i++)
                    {
                        if (i < MaxCount)
                        {
                            LabelInfoParts[i].LabelInfoButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            LabelInfoParts[i].LabelInfoButton.gameObject.SetActive(false);
                            LabelInfoParts[i].PointIn2DTransform.gameObject.SetActive(false);
                            LabelInfoParts[i].PointIn3DTransform.gameObject.SetActive(false);
                            LabelInfoParts[i].ActiveLineRender = false;
                        }
                    }
                    if (LabelLinkMode)
                    {
                        LabelInfoCamera.SetActive(true);
                    }
                    else
                    {
                        LabelInfoCamera.SetActive(false);
                    }
                    CheckLabelCamPosition();
                    StartCoroutine(RecalculateMaxString());
                }
            }
            else
            {
                for (int i = 0; i < LabelInfo.childCount; i++)
                {
                    LabelInfoParts[i].LabelInfoButton.gameObject.SetActive(false);
                    LabelInfoParts[i].PointIn2DTransform.gameObject.SetActive(false);
                    LabelInfoParts[i].PointIn3DTransform.gameObject.SetActive(false);
                    LabelInfoParts[i].ActiveLineRender = false;
                }
            }
        }
        NoInfo.SetActive(false);
    }
    /// <summary>
    /// Only flips the flag; the line appears or disappears on the next AddOrUpdateInfo call for
    /// that slot, and nothing happens outside link mode.
    /// </summary>
    public void ShowLink(int Index)
    {
        if (LabelLinkMode)
        {
            LabelInfoParts[Index].ActiveLineRender = !LabelInfoParts[Index].ActiveLineRender;
        }
    }

    /// <summary>
    /// The A and B objects show opposite states; the config file is rewritten only when the stored
    /// value differs, while PlayerPrefs is written every time.
    /// </summary>
    public void Label_SwitchLinkAlwaysActive(bool IsOn)
    {
        AlwaysActive = IsOn;
        AlwaysLinkA.SetActive(!AlwaysActive);
        AlwaysLinkB.SetActive(AlwaysActive);
        if (SysConfig.Instance.IsStandalone)
        {
            if(SysConfig.Instance.LinkAlways != (AlwaysActive?"1":"0"))
            {
                SysConfig.Instance.LinkAlways = (AlwaysActive ? "1" : "0");
                SysConfig.Instance.RewriteConfig();
            }
            
        }
        else
        {
            PlayerPrefs.SetInt("LinkAlways", AlwaysActive ? 1 : 0);
        }
    }

    /// <summary>
    /// Flips the mode. Link mode shows the AlwaysLink and EnableLabel settings and hides FontSize
    /// and TextDirection, the reverse of text mode.
    /// </summary>
    public void Label_ChangeLabelType()
    {
        LabelLinkMode = !LabelLinkMode;
        AlwaysLink.SetActive(LabelLinkMode);
        EnableLabel.SetActive(LabelLinkMode);

        FontSize.SetActive(!LabelLinkMode);
        TextDirection.SetActive(!LabelLinkMode);
        LabelTypeA.SetActive(!LabelLinkMode);
        LabelTypeB.SetActive(LabelLinkMode);
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.LabelMode != (LabelLinkMode ? "1" : "0"))
            {
                SysConfig.Instance.LabelMode = (LabelLinkMode ? "1" : "0");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("LabelMode", LabelLinkMode ? 1 : 0);
        }
    }

    /// <summary>
    /// Same as the toggle above, but sets the mode to the switch value, so firing it repeatedly
    /// gives the same result.
    /// </summary>
    public void Label_ChangeLabelType(bool IsOn)
    {
        LabelLinkMode = IsOn;
        AlwaysLink.SetActive(LabelLinkMode);
        EnableLabel.SetActive(LabelLinkMode);

        FontSize.SetActive(!LabelLinkMode);
        TextDirection.SetActive(!LabelLinkMode);
        LabelTypeA.SetActive(!LabelLinkMode);
        LabelTypeB.SetActive(LabelLinkMode);
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.LabelMode != (LabelLinkMode ? "1" : "0"))
            {
                SysConfig.Instance.LabelMode = (LabelLinkMode ? "1" : "0");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("LabelMode", LabelLinkMode ? 1 : 0);
        }
    }

    /// <summary>
    /// Turns the first two children of this object on or off together with the flag; while off,
    /// AddOrUpdateInfo only hides NoInfo.
    /// </summary>
    public void Label_SwitchEnableState(bool IsOn)
    {
        EnableLabels = IsOn;
        transform.GetChild(0).gameObject.SetActive(EnableLabels);
        transform.GetChild(1).gameObject.SetActive(EnableLabels);
        EnableLabelA.SetActive(!EnableLabels);
        EnableLabelB.SetActive(EnableLabels);
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.EnableLabel != (EnableLabels ? "1" : "0"))
            {
                SysConfig.Instance.EnableLabel = (EnableLabels ? "1" : "0");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("EnableLabel", EnableLabels ? 1 : 0);
        }
    }
    /// <summary>
    /// Puts the camera at the screen centre, far enough back that its vertical field of view spans
    /// Screen.height units of the z=0 plane, one unit per pixel; for a 1080 pixel height and a 60
    /// degree view, z = -540 / tan 30° ≈ -935.3.
    /// </summary>
    public void CheckLabelCamPosition()
    {
        Vector3 pos = new Vector3();
        pos.x = Screen.width / 2.0f;
        pos.y = Screen.height / 2.0f;

        pos.z = -pos.y / Mathf.Tan(LabelInfoCamera.GetComponent<Camera>().fieldOfView / 2.0f * Mathf.Deg2Rad);
        LabelInfoCamera.transform.position = pos;
    }
    /// <summary>
    /// type must lie between 0 and 15; the toggled flags are stored in the same 16-character form
    /// SetIgnoreList reads.
    /// </summary>
    public void ChangeInfoIgnoreState(int type)
    {
        UseInfos[type] = !UseInfos[type];
        string Str = GetIgnoreString();
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.IgnoreList != Str)
            {
                SysConfig.Instance.IgnoreList = Str;
                SysConfig.Instance.RewriteConfig();
            }

        }
        else
        {
            PlayerPrefs.SetString("IgnoreList", Str);
        }
    }

    /// <summary>
    /// Persists the index, not the size, then sends the looked-up size to TextsManager; a dropdown
    /// index above 12 throws on the lookup.
    /// </summary>
    public void ChangeFontSize(CustomDropdown CDD)
    {
        FontSizeSetIndex = CDD.index;
        if (SysConfig.Instance.IsStandalone)
        {
            if(SysConfig.Instance.FontSize != FontSizeSetIndex.ToString())
            {
                SysConfig.Instance.FontSize = FontSizeSetIndex.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("FontSize", FontSizeSetIndex);
        }
        FontSizeValue = FontSizeSet[CDD.index];
        
        TextsManager.Instance.UpdateTextsSize(FontSizeSet[CDD.index]);
    }
    /// <summary>
    /// Only stores and persists the flag; nothing here changes the TextDirection objects.
    /// </summary>
    public void ChangeAlignLabel(Toggle tg)
    {
        
        
        AlignLabels = tg.isOn;
        if (SysConfig.Instance.IsStandalone)
        {
            if(SysConfig.Instance.AlignLabels != (AlignLabels ? "1" : "0"))
            {
                SysConfig.Instance.AlignLabels = (AlignLabels ? "1" : "0");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("AlignLabels", AlignLabels ? 1 : 0);
        }

    }

    /// <summary>
    /// Character i is "1" when filter i is on, so all sixteen on gives "1111111111111111".
    /// </summary>
    string GetIgnoreString()
    {
        string Str = "";
        for (int i = 0; i < UseInfos.Length; i++)
        {
            Str += UseInfos[i] ? "1" : "0";
        }
        return Str;
    }

    /// <summary>
    /// Standalone uses the config string as it stands, while PlayerPrefs falls back to all sixteen
    /// on; the dropdown must list at least 16 items.
    /// </summary>
    void SetIgnoreList()
    {
        string Str = "";
        if (SysConfig.Instance.IsStandalone)
        {
            Str = SysConfig.Instance.IgnoreList;
        }
        else
        {
            Str = PlayerPrefs.GetString("IgnoreList", "1111111111111111");
        }
        for (int i = 0; i < UseInfos.Length; i++)
        {
            // The chained assignment sets the flag and the matching dropdown item from the same
            // character.
            InfoFilterGameobject.dropdownItems[i].isOn= UseInfos[i] = Str.Substring(i, 1) == "1";
        }
        // Called after all items are set, so the dropdown is rebuilt once with the final states.
        InfoFilterGameobject.SetupDropdown();
    }
    /// <summary>
    /// Waits one frame, then sizes the panel from the first label only, at 10 pixels per character
    /// plus 10, with a fixed height of 840: a 30-character label gives a width of 310.
    /// </summary>
    IEnumerator RecalculateMaxString()
    {
        
        yield return 0;
        if (LabelInfoParts.Count > 0)
        {
            string temp = LabelInfoParts[0].Info.Replace("\0", "");

            MaxString = temp.Length;
            LabelInfo.GetComponent<RectTransform>().sizeDelta = new Vector2(10 * MaxString + 10, 840f);
        }
    }
    /// <summary>
    /// State of one label slot; serializable so the list shows in the inspector.
    /// </summary>
    [System.Serializable]
    public class LabelInfoPart
    {
        public ButtonManagerBasic LabelInfoButton;
        public Transform PointIn3DTransform;
        public Transform PointIn2DTransform;
        public string Info;
        public Vector3 PointIn3D;
        /// <summary>
        /// Per-slot line toggle, flipped by ShowLink and cleared when the slot is hidden or its
        /// track changes.
        /// </summary>
        public bool ActiveLineRender;
        public LineRenderer LR;
        /// <summary>
        /// Compared by the TrackID overload of AddOrUpdateInfo to detect that a slot now shows a
        /// different track.
        /// </summary>
        public int TrackID;
        /// <summary>
        /// Writes the slot's text to the log.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            Debug.Log(Info);
        }
    }

    /// <summary>
    /// Set in Awake by the first instance.
    /// </summary>
    public static LabelInfomation Instance;
}
