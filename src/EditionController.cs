using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene singleton for the product edition and the parts of the UI that depend on it: the
/// complexity level (0-3) and the AI and marketing item groups. Standalone builds keep the choices
/// in SysConfig (Edition, Complexity, UseAI, UseMarketing); other builds use PlayerPrefs.
/// Global.Start and WebConnection.Start read CurrentEdition, so it is settled in Awake.
/// </summary>
public class EditionController : MonoBehaviour
{
    public static EditionController Instance;

    /// <summary>
    /// The values match SysConfig's Edition setting: "2" is the Zalvitix (web platform) edition,
    /// the one that edits electronic fences with the gizmo and connects to the web platform.
    /// </summary>
    public enum Edition
    {
        Standard = 0,
        Professional = 1,
        Zalvitix = 2,
    }

    /// <summary>
    /// Inspector default; replaced in Awake by SysConfig's Edition when that holds a known number.
    /// </summary>
    public Edition CurrentEdition = Edition.Standard;

    /// <summary>
    /// Items shown from a complexity level on: level 0 shows none of them, level 1 the first list,
    /// level 2 the first two, level 3 all three.
    /// </summary>
    public List<GameObject> ComplexityItems_Level1 = new List<GameObject>();
    public List<GameObject> ComplexityItems_Level2 = new List<GameObject>();
    public List<GameObject> ComplexityItems_Level3 = new List<GameObject>();

    //AI相关功能 / 市场展示相关功能
    public List<GameObject> IndependentItems_AI = new List<GameObject>();
    public List<GameObject> IndependentItems_Marketing = new List<GameObject>();

    [HideInInspector]
    public int CurrentComplexity = 3;
    [HideInInspector]
    public bool UseAI = true;
    [HideInInspector]
    public bool UseMarketing = true;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // SysConfig's Awake runs first (scene order) and has read the file by now.
        if (SysConfig.Instance != null && SysConfig.Instance.IsStandalone)
        {
            if (int.TryParse(SysConfig.Instance.Edition, out int edition) && System.Enum.IsDefined(typeof(Edition), edition))
            {
                CurrentEdition = (Edition)edition;
            }
        }
        Debug.Log("Current edition: " + CurrentEdition);
    }

    /// <summary>
    /// Applies the saved complexity, AI and marketing choices. A missing or unreadable value keeps
    /// the field default (full complexity, both groups on).
    /// </summary>
    private void Start()
    {
        if (SysConfig.Instance.IsStandalone)
        {
            if (int.TryParse(SysConfig.Instance.Complexity, out int level) && level >= 0 && level <= 3)
            {
                CurrentComplexity = level;
            }
            if (!string.IsNullOrEmpty(SysConfig.Instance.UseAI))
            {
                UseAI = SysConfig.Instance.UseAI == "1";
            }
            if (!string.IsNullOrEmpty(SysConfig.Instance.UseMarketing))
            {
                UseMarketing = SysConfig.Instance.UseMarketing == "1";
            }
        }
        else
        {
            CurrentComplexity = Mathf.Clamp(PlayerPrefs.GetInt("Complexity", CurrentComplexity), 0, 3);
            UseAI = PlayerPrefs.GetInt("UseAI", UseAI ? 1 : 0) == 1;
            UseMarketing = PlayerPrefs.GetInt("UseMarketing", UseMarketing ? 1 : 0) == 1;
        }

        // Only shows/hides here: nothing is saved back and no notification is raised at start.
        ApplyComplexity(CurrentComplexity);
        SetItemsActive(IndependentItems_AI, UseAI);
        SetItemsActive(IndependentItems_Marketing, UseMarketing);
    }

    /// <summary>
    /// Shows the item groups up to Level and hides the ones above it, then saves the level. The
    /// caller (Set_Complexity) has already checked that Level is 0-3.
    /// </summary>
    public void UISwitchComplexity(int Level)
    {
        ApplyComplexity(Level);

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.Complexity != Level.ToString())
            {
                SysConfig.Instance.Complexity = Level.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("Complexity", Level);
        }

        Debug.Log("Complexity switched to " + Level);
        Global.Instance.Notifications("系统复杂度", "系统复杂度已切换为 " + Level, "System complexity", "System complexity switched to " + Level);
    }

    /// <summary>
    /// Shows or hides the AI item group and saves the choice as UseAI "1"/"0".
    /// </summary>
    public void SwitchIndependentItems_AI(bool Enable)
    {
        UseAI = Enable;
        SetItemsActive(IndependentItems_AI, Enable);

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.UseAI != (Enable ? "1" : "0"))
            {
                SysConfig.Instance.UseAI = (Enable ? "1" : "0");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("UseAI", Enable ? 1 : 0);
        }

        Debug.Log("AI functions " + (Enable ? "enabled" : "disabled"));
        Global.Instance.Notifications("AI功能", "AI相关功能" + (Enable ? "已开启" : "已关闭"), "AI functions", "AI related functions " + (Enable ? "enabled" : "disabled"));
    }

    /// <summary>
    /// Shows or hides the marketing item group and saves the choice as UseMarketing "1"/"0".
    /// </summary>
    public void SwitchIndependentItems_Marketing(bool Enable)
    {
        UseMarketing = Enable;
        SetItemsActive(IndependentItems_Marketing, Enable);

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.UseMarketing != (Enable ? "1" : "0"))
            {
                SysConfig.Instance.UseMarketing = (Enable ? "1" : "0");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("UseMarketing", Enable ? 1 : 0);
        }

        Debug.Log("Marketing functions " + (Enable ? "enabled" : "disabled"));
        Global.Instance.Notifications("市场功能", "市场相关功能" + (Enable ? "已开启" : "已关闭"), "Marketing functions", "Marketing related functions " + (Enable ? "enabled" : "disabled"));
    }

    private void ApplyComplexity(int Level)
    {
        CurrentComplexity = Level;
        SetItemsActive(ComplexityItems_Level1, Level >= 1);
        SetItemsActive(ComplexityItems_Level2, Level >= 2);
        SetItemsActive(ComplexityItems_Level3, Level >= 3);
    }

    // Empty slots left in the inspector lists are skipped.
    private void SetItemsActive(List<GameObject> Items, bool Active)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i] != null)
            {
                Items[i].SetActive(Active);
            }
        }
    }
}
