/*
 * Switches every registered UI element between Chinese and English text. Nested serializable group
 * classes each pair one or more UI components with a Languages text pair, or a list of them. Their
 * UpdateUI methods write the text chosen by MatchText into those components, and MatchText reads
 * the static Instance's CurrentLanguage. UpdateLanguage runs every group, and both SwitchLanguage
 * overloads set CurrentLanguage, persist the choice to SysConfig or PlayerPrefs, then call
 * UpdateLanguage and OtherUpdate. Because the component also runs in edit mode, Update watches
 * CurrentLanguage there and reapplies texts when it changes, while the context-menu methods
 * search, normalise, gather or export the stored texts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Michsky.UI.ModernUIPack;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Application = UnityEngine.Application;

/// <summary>
/// ExecuteAlways makes Awake, Start and Update run in the editor too, so Start and Update check
/// Application.IsPlaying to separate play-mode start-up from edit-mode previewing.
/// </summary>
[ExecuteAlways]
public class MultiLanguage : MonoBehaviour
{
    /// <summary>
    /// One text in both supported languages. The two field initialisers are what a freshly created
    /// entry holds until it is edited in the inspector.
    /// </summary>
    [Serializable]
    public class Languages
    {
        public string Chinese = "CHN";
        public string English = "ENG";
    }

    #region Group
    /*            UI Group               */
    [Serializable]
    public class MainPanelButtonGroup
    {
        /// <summary>
        /// Key used by the lookup methods below and by FindThisText. UpdateUI fills it from the
        /// component's GameObject name the first time it runs with an empty value.
        /// </summary>
        public string UID = "";
        public Languages languages = new Languages();
        public MainPanelButton MainPanelButton = new MainPanelButton();
        /// <summary>
        /// Returns without change when no button is assigned; otherwise one MatchText call supplies
        /// every label.
        /// </summary>
        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(UID) && MainPanelButton != null)
            {
                UID = MainPanelButton.name;
            }

            if (MainPanelButton != null)
            {
                string NowText = "";
                // The chained assignment gives the normal, highlighted and pressed labels the same
                // text and captures it in NowText so buttonText gets it too; with an incomplete
                // pair all of them become empty.
                MainPanelButton.normalText.text = NowText = MainPanelButton.highlightedText.text = MainPanelButton.pressedText.text = MatchText(languages);
                MainPanelButton.buttonText = NowText;
            }
        }
    }
    [Serializable]
    public class SettingsButtonGroup
    {
        public string UID = "";
        public Languages TitleText= new Languages();
        public Languages DescriptionText = new Languages();
        public SettingsButton SettingsButton = new SettingsButton();
        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(UID) && SettingsButton != null)
            {
                UID = SettingsButton.name;
            }
            if (SettingsButton != null)
            {
                // buttonTitle, title and the visible buttonTitleObj label all take the title,
                // while the description is set separately and also becomes empty when its own pair
                // is incomplete.
                SettingsButton.buttonTitle = SettingsButton.title = SettingsButton.buttonTitleObj.text = MatchText(TitleText);
                SettingsButton.description = MatchText(DescriptionText);
            }
        }
    }
    [Serializable]
    public class MainButtonGroup
    {
        public string UID = "";
        public Languages languages = new Languages();
        public MainButton MainButton;
        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(UID) && MainButton != null)
            {
                UID = MainButton.name;
            }

            if (MainButton != null)
            {
                string NowText = "";
                // Same pattern as MainPanelButtonGroup: all three state labels plus buttonText
                // receive one translated text.
                MainButton.normalText.text = NowText = MainButton.highlightedText.text = MainButton.pressedText.text = MatchText(languages);
                MainButton.buttonText = NowText;
            }
        }
    }
    [Serializable]
    public class HorizontalSelectorGroup
    {
        public string UID = "";
        /// <summary>
        /// One entry per selector item, matched by position, so languages[i] translates
        /// itemList[i].
        /// </summary>
        public List<Languages> languages = new List<Languages>();
        public HorizontalSelector HorizontalSelector = new HorizontalSelector();
        /// <summary>
        /// Does nothing without a selector; an empty languages list still rewrites the visible
        /// label from the current item.
        /// </summary>
        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(UID) && HorizontalSelector != null)
            {
                UID = HorizontalSelector.name;
            }
            if (HorizontalSelector != null)
            {
                // The loop runs over languages, so itemList must have at least as many items;
                // extra items keep their existing titles.
                for (int i = 0; i < languages.Count; i++)
                {
                    HorizontalSelector.itemList[i].itemTitle = MatchText(languages[i]);
                }
                // Rewrites the child named Text to the retranslated title at the current index so
                // the visible label changes at once; the selector needs such a child with a
                // TextMeshProUGUI, and index must be a valid itemList position.
                HorizontalSelector.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = HorizontalSelector.itemList[HorizontalSelector.index].itemTitle;
            }
        }
    }
    [Serializable]
    public class DropdownMultiSelectGroup
    {
        public string UID = "";
        /// <summary>
        /// A single pair serves the whole dropdown and is applied as a substring replacement inside
        /// every item name, not as a whole title.
        /// </summary>
        public Languages languages = new Languages();
        public DropdownMultiSelect DropdownMultiSelect;
        /// <summary>
        /// UID is filled inside the loop, so it only happens on the first pass; with no dropdown
        /// items UID stays unset.
        /// </summary>
        public void UpdateUI()
        {
            for (int i = 0; i < DropdownMultiSelect.dropdownItems.Count; i++)
            {
                if (string.IsNullOrEmpty(UID) && DropdownMultiSelect != null)
                {
                    UID = DropdownMultiSelect.name;
                }
                if (DropdownMultiSelect != null)
                {
                    bool isChinese = (Instance.CurrentLanguage == PresetLanguage.Chinese);
                    // Picks the text of the language being left and the one being entered.
                    // Example: with English Speed and Chinese text X, switching to Chinese turns
                    // an item named Max Speed into Max X, and switching back reverses it.
                    string originalText = isChinese ? languages.English : languages.Chinese;
                    string translatedText = isChinese ? languages.Chinese : languages.English;

                    // Item names that do not contain originalText are left as they are, so
                    // applying the same language twice changes nothing further.
                    DropdownMultiSelect.dropdownItems[i].itemName = DropdownMultiSelect.dropdownItems[i].itemName.Replace(originalText, translatedText);
                }
            }
        }
    }
    [Serializable]
    public class CustomDropdownGroup
    {
        public string UID = "";
        /// <summary>
        /// One pair per dropdown item, matched by position, so the list needs at least
        /// dropdownItems.Count entries.
        /// </summary>
        public List<Languages> languages = new List<Languages>();
        public CustomDropdown CustomDropdown;
        public void UpdateUI()
        {
            for (int i = 0; i < CustomDropdown.dropdownItems.Count; i++)
            {
                if (string.IsNullOrEmpty(UID) && CustomDropdown != null)
                {
                    UID = CustomDropdown.name;
                }
                if (CustomDropdown != null)
                {
                    bool isChinese = (Instance.CurrentLanguage == PresetLanguage.Chinese);
                    // A shorter languages list throws inside this try; the catch logs the
                    // dropdown's GameObject name to identify it and rethrows, which also stops
                    // UpdateLanguage before the groups that follow.
                    try
                    {
                        CustomDropdown.dropdownItems[i].itemName = isChinese ? languages[i].Chinese : languages[i].English;

                    }
                    catch (Exception)
                    {
                        Debug.Log(CustomDropdown.gameObject.name);
                        throw;
                    }
                }
            }
            // Redraws the dropdown once all item names have been replaced.
            CustomDropdown.UpdateUI();
        }
    }
    [Serializable]
    public class InputFieldGroup
    {
        /// <summary>
        /// Unlike the other groups, UpdateUI here never fills UID, so lookups and FindThisText only
        /// match this group when UID is set by hand.
        /// </summary>
        public string UID = "";
        public Languages InputFieldText = new Languages();
        public Languages PlaceHolderText = new Languages();
        /// <summary>
        /// Every listed input field receives the same translated text and every placeholder the
        /// same placeholder text; null entries are skipped.
        /// </summary>
        public List<TMP_InputField> InputField;
        public List<TextMeshProUGUI> PlanceHolder = new List<TextMeshProUGUI>();
        public void UpdateUI()
        {
            for (int i = 0; i < InputField.Count; i++)
            {
                if (InputField[i] != null)
                {
                    // Setting text replaces whatever the field currently holds, including anything
                    // typed into it.
                    InputField[i].text = MatchText(InputFieldText);
                }
            }
            for (int i = 0; i < PlanceHolder.Count; i++)
            {
                if (PlanceHolder[i] != null)
                {
                    PlanceHolder[i].text = MatchText(PlaceHolderText);
                }
            }
        }
    }
    [Serializable]
    public class TooltipContentGroup
    {
        public string UID = "";
        public Languages languages = new Languages();
        public TooltipContent TooltipContent;
        /// <summary>
        /// Both the single tooltip and every tooltip in this list get the same description.
        /// </summary>
        public List<TooltipContent> TooltipContents;
        public void UpdateUI()
        {
            if (TooltipContent != null)
            {
                if (string.IsNullOrEmpty(UID))
                {
                    UID = TooltipContent.name;
                }
                TooltipContent.description = MatchText(languages);
            }
            // The list is read without a null check, so it must exist. UID comes from the single
            // tooltip first, and from the first list entry only when no single tooltip is
            // assigned.
            if (TooltipContents.Count > 0)
            {
                if (string.IsNullOrEmpty(UID))
                {
                    UID = TooltipContents[0].name;
                }
                for (int i = 0; i < TooltipContents.Count; i++)
                {
                    TooltipContents[i].description = MatchText(languages);
                }
            }

        }
    }
    [Serializable]
    public class ModalWindowManagerGroup
    {
        public string UID = "";
        public Languages TitleText = new Languages();
        public Languages DescriptionText = new Languages();
        public ModalWindowManager ModalWindowManager;
        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(UID) && ModalWindowManager != null)
            {
                UID = ModalWindowManager.name;
            }

            if (ModalWindowManager != null)
            {
                // The title is always overwritten, even with an empty string when its pair is
                // incomplete.
                ModalWindowManager.titleText = ModalWindowManager.windowTitle.text = MatchText(TitleText);
                string description = MatchText(DescriptionText);
                // An incomplete description pair leaves the window's current description in place
                // instead of blanking it.
                if (!string.IsNullOrEmpty(description))
                {
                    ModalWindowManager.descriptionText = ModalWindowManager.windowDescription.text = description;
                }
            }
        }
    }
    [Serializable]
    public class PieChartGroup
    {
        public string UID = "";
        /// <summary>
        /// One pair per chart slice by position; it needs at least chartData.Count entries.
        /// </summary>
        public List<Languages> languages;
        public PieChart PieChart;
        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(UID) && PieChart != null)
            {
                UID = PieChart.name;
            }
            if (PieChart != null)
            {
                for (int i = 0; i < PieChart.chartData.Count; i++)
                {
                    // Slice i takes the translation in languages[i], and the chart is then redrawn
                    // from chartData so the new names show.
                    PieChart.chartData[i].name = MatchText(languages[i]);
                    PieChart.UpdateIndicators();
                    PieChart.SetData(PieChart.chartData);
                }
            }
        }
    }
    [Serializable]
    public class ShortcutButtonGroup
    {
        public string UID = "";
        public Languages languages;
        public ShortcutButton ShortcutButton;
        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(UID) && ShortcutButton != null)
            {
                UID = ShortcutButton.name;
            }

            if (ShortcutButton != null)
            {
                // The new text is stored in buttonText, and the button's own UpdateUI is called
                // afterwards to redraw it.
                ShortcutButton.buttonText = MatchText(languages);
                ShortcutButton.UpdateUI();
            }
        }
    }
    [Serializable]
    public class TextMeshProUGUIGroup
    {
        public string UID = "";
        public Languages languages = new Languages();
        /// <summary>
        /// All listed labels show the same text, and the first non-null one names the group when
        /// UID is empty.
        /// </summary>
        public List<TextMeshProUGUI> TextMeshProUGUI;
        public void UpdateUI()
        {
            // An empty list leaves UID empty, since it is only ever taken from a label.
            for (int i = 0; i < TextMeshProUGUI.Count; i++)
            {
                if (string.IsNullOrEmpty(UID) && TextMeshProUGUI[i] != null)
                {
                    UID = TextMeshProUGUI[i].name;
                }

                if (TextMeshProUGUI[i] != null)
                {
                    TextMeshProUGUI[i].text = MatchText(languages);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Set by Awake and, in edit mode, by Update. MatchText and the dropdown groups read
    /// CurrentLanguage through it, so it must be set before any text is applied.
    /// </summary>
    public static MultiLanguage Instance;
    /// <summary>
    /// Chinese is 0 and English is 1, the same numbers used for the language index stored in
    /// PlayerPrefs and SysConfig.Language and for LanguageSelector.
    /// </summary>
    public enum PresetLanguage { Chinese, English };
    /// <summary>
    /// Language shown now; it must be set before UpdateLanguage runs. In edit mode, changing it in
    /// the inspector triggers a refresh through RefreshLanguage.
    /// </summary>
    public PresetLanguage CurrentLanguage;
    /// <summary>
    /// Last language applied by RefreshLanguage. It starts at Chinese, the enum default, so an
    /// edit-mode refresh only happens once CurrentLanguage differs from it.
    /// </summary>
    private PresetLanguage LanguageRecord;

    [Header("Font")]
    [TextArea]
    public string CurrentFontText = "";

    /// <summary>
    /// Substring that FindThisText searches for in group UIDs.
    /// </summary>
    public string FindThis;
    /// <summary>
    /// LanguageLoop invokes this button's onClick listeners.
    /// </summary>
    public Button NextLanguage;
    /// <summary>
    /// Start sets this selector to the start-up language index and redraws it.
    /// </summary>
    public HorizontalSelector LanguageSelector;
    /// <summary>
    /// UIFix is called on it after language changes: by RefreshLanguage, by SwitchLanguage(int),
    /// and half a second after LanguageLoop.
    /// </summary>
    public EditorDemoPositionFix ShiftCanvas;

    /// <summary>
    /// Group lists edited in the inspector. UpdateLanguage, FindThisText and the text tools each
    /// walk them in their own loops, so a new group type needs a list here and a loop in each of
    /// those methods.
    /// </summary>
    public List<MainPanelButtonGroup> MainPanelButtons;
    public List<SettingsButtonGroup> SettingsButtons;
    public List<MainButtonGroup> MainButtons;
    public List<HorizontalSelectorGroup> HorizontalSelectors;
    public List<DropdownMultiSelectGroup> DropdownMultiSelects;
    public List<CustomDropdownGroup> CustomDropdowns;
    public List<InputFieldGroup> InputFields;
    public List<TooltipContentGroup> TooltipContents;
    public List<ModalWindowManagerGroup> ModalWindowManagers;
    public List<PieChartGroup> PieCharts;
    public List<ShortcutButtonGroup> ShortcutButtons;
    public List<TextMeshProUGUIGroup> TextMeshProUGUIs;
    /// <summary>
    /// Input for RestoreFontText: every character in it not yet in CurrentFontText is appended
    /// there.
    /// </summary>
    [TextArea]
    public string CheckTexts;

    /// <summary>
    /// Finds the first group whose UID equals WordTag exactly and replaces its pair; with no match
    /// nothing happens. Because Languages is a class, the group keeps the passed object itself, so
    /// later edits to that object show in the group too. The methods below follow the same pattern
    /// for their own lists.
    /// </summary>
    private void UpdateMainPanelButton(string WordTag, Languages languages)
    {
        if (MainPanelButtons.Exists(target => target.UID.Equals(WordTag)))
        {
            MainPanelButtons.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }

    /// <summary>
    /// Replaces both the title pair and the description pair of the matching settings group.
    /// </summary>
    private void AddSettingsButton(string WordTag, Languages TitleText, Languages DescriptionText)
    {
        if (SettingsButtons.Exists(target => target.UID.Equals(WordTag)))
        {
            SettingsButtonGroup temp = SettingsButtons.Find(target => target.UID.Equals(WordTag));
            temp.TitleText = TitleText;
            temp.DescriptionText = DescriptionText;
        }
    }

    private void AddMainButton(string WordTag, Languages languages)
    {
        if (MainButtons.Exists(target => target.UID.Equals(WordTag)))
        {
            MainButtons.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }

    /// <summary>
    /// Replaces the whole per-item list, whose order must follow the selector's itemList.
    /// </summary>
    private void AddHorizontalSelector(string WordTag, List<Languages> languages)
    {
        if (HorizontalSelectors.Exists(target => target.UID.Equals(WordTag)))
        {
            HorizontalSelectors.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }

    private void AddDropdownMultiSelect(string WordTag, Languages languages)
    {
        if (DropdownMultiSelects.Exists(target => target.UID.Equals(WordTag)))
        {
            DropdownMultiSelects.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }

    private void AddCustomDropdown(string WordTag, Languages languages)
    {

    }

    /// <summary>
    /// Replaces both pairs of the matching input-field group, leaving its field and placeholder
    /// lists as they are.
    /// </summary>
    private void AddInputField(string WordTag, Languages InputFieldText, Languages PlanceHolderText)
    {
        if (InputFields.Exists(target => target.UID.Equals(WordTag)))
        {
            InputFieldGroup temp = InputFields.Find(target => target.UID.Equals(WordTag));
            temp.InputFieldText = InputFieldText;
            temp.PlaceHolderText = PlanceHolderText;
        }
    }

    private void AddTooltipContent(string WordTag, Languages languages)
    {
        if (TooltipContents.Exists(target => target.UID.Equals(WordTag)))
        {
            TooltipContents.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }

    private void AddModalWindowManager(string WordTag, Languages TitleText, Languages DescriptionText)
    {
        if (ModalWindowManagers.Exists(target => target.UID.Equals(WordTag)))
        {
            ModalWindowManagerGroup temp = ModalWindowManagers.Find(target => target.UID.Equals(WordTag));
            temp.TitleText = TitleText;
            temp.DescriptionText = DescriptionText;
        }
    }

    /// <summary>
    /// The list replaces the chart's per-slice translations and must keep the order of chartData.
    /// </summary>
    private void AddPieChart(string WordTag, List<Languages> languages)
    {
        if (PieCharts.Exists(target => target.UID.Equals(WordTag)))
        {
            PieCharts.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }

    private void AddShortcutButton(string WordTag, Languages languages)
    {
        if (ShortcutButtons.Exists(target => target.UID.Equals(WordTag)))
        {
            ShortcutButtons.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }

    private void AddTextMeshProUGUI(string WordTag, Languages languages)
    {
        if (TextMeshProUGUIs.Exists(target => target.UID.Equals(WordTag)))
        {
            TextMeshProUGUIs.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }

    private void Awake()
    {
        // The first instance to wake keeps the static reference, and later ones leave it as it is.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start()
    {
        // Only in play mode; the edit-mode path goes through Update.
        if (Application.IsPlaying(gameObject))
        {
            int LanguageIndex = 0;
            // The stored index comes from PlayerPrefs unless running standalone, where
            // SysConfig.Language holds it as text. PlayerPrefs gives 1, English, when no key
            // exists yet.
            if (SysConfig.Instance.IsStandalone == false)
            {
                LanguageIndex = PlayerPrefs.GetInt("CurrentLanguage", 1);
            }
            else
            {
                // int.Parse throws unless SysConfig.Language is an integer string such as 0 or 1.
                LanguageIndex = int.Parse(SysConfig.Instance.Language);
            }

            // On first start-up the stored value is ignored and the index follows the operating
            // system language: ChineseSimplified gives 0 and French gives 1. SwitchLanguage then
            // stores that choice.
            if (SysConfig.Instance.FirstTimeStartUp == "1")
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Chinese:
                    case SystemLanguage.ChineseTraditional:
                    case SystemLanguage.ChineseSimplified:
                        LanguageIndex = 0; // Chinese
                        break;
                    default:
                        LanguageIndex = 1; // Default to English
                        break;
                }
            }


            // SwitchLanguage sets CurrentLanguage, persists the index and applies all texts; the
            // selector is then set to the same index so it shows the active language.
            SwitchLanguage(LanguageIndex);
            LanguageSelector.defaultIndex = LanguageSelector.index = LanguageIndex;
            LanguageSelector.UpdateUI();
            // Applies every group's text again after the selector has been redrawn.
            UpdateLanguage();
        }
    }

    private void Update()
    {
        // In edit mode only, this keeps Instance available for MatchText and reapplies texts
        // whenever CurrentLanguage has been changed in the inspector.
        if (!Application.IsPlaying(gameObject))
        {
            if (Instance == null)
            {
                Instance = this;
            }
            RefreshLanguage();
        }
    }

    /// <summary>
    /// Returns an empty string for any tag.
    /// </summary>
    public string GetTagLanguage(string tag)
    {
        return "";
    }

    /// <summary>
    /// Applies the current language to every group of every list in a fixed order. It only reads
    /// CurrentLanguage and persists nothing, and a group that throws stops the ones after it.
    /// </summary>
    [ContextMenu("UpdateLanguage")]
    public void UpdateLanguage()
    {
        for (int i = 0; i < MainPanelButtons.Count; i++)
        {
            MainPanelButtons[i].UpdateUI();
        }
        for (int i = 0; i < SettingsButtons.Count; i++)
        {
            SettingsButtons[i].UpdateUI();
        }
        for (int i = 0; i < HorizontalSelectors.Count; i++)
        {
            HorizontalSelectors[i].UpdateUI();
        }
        for (int i = 0; i < DropdownMultiSelects.Count; i++)
        {
            DropdownMultiSelects[i].UpdateUI();
        }
        for (int i = 0; i < CustomDropdowns.Count; i++)
        {
            CustomDropdowns[i].UpdateUI();
        }
        for (int i = 0; i < InputFields.Count; i++)
        {
            InputFields[i].UpdateUI();
        }
        for (int i = 0; i < MainButtons.Count; i++)
        {
            MainButtons[i].UpdateUI();
        }
        for (int i = 0; i < TooltipContents.Count; i++)
        {
            TooltipContents[i].UpdateUI();
        }
        for (int i = 0; i < ModalWindowManagers.Count; i++)
        {
            ModalWindowManagers[i].UpdateUI();
        }
        for (int i = 0; i < PieCharts.Count; i++)
        {
            PieCharts[i].UpdateUI();
        }
        for (int i = 0; i < ShortcutButtons.Count; i++)
        {
            ShortcutButtons[i].UpdateUI();
        }
        for (int i = 0; i < TextMeshProUGUIs.Count; i++)
        {
            TextMeshProUGUIs[i].UpdateUI();
        }
    }

    [ContextMenu("UseCodeRecordLaguage")]
    public void UseCodeRecordLaguage()
    {

    }

    public void RefreshLanguage()
    {
        // Runs only when CurrentLanguage differs from the last applied value, so calling it every
        // edit-mode frame costs one comparison when nothing changed.
        if (LanguageRecord != CurrentLanguage)
        {
            UpdateLanguage();
            LanguageRecord = CurrentLanguage;
            ShiftCanvas.UIFix();
            Debug.Log("Switch language to " + CurrentLanguage.ToString());
        }
    }

    /// <summary>
    /// Toggles between the two languages and persists the new one. Standalone builds write
    /// SysConfig only when its stored value differs; other builds always write PlayerPrefs. Unlike
    /// SwitchLanguage(int), this does not call ShiftCanvas.UIFix.
    /// </summary>
    public void SwitchLanguage()
    {
        switch (CurrentLanguage)
        {
            case PresetLanguage.Chinese:
                CurrentLanguage = PresetLanguage.English;
                if (SysConfig.Instance.IsStandalone)
                {
                    if (SysConfig.Instance.Language != "1")
                    {
                        SysConfig.Instance.Language = "1";
                        SysConfig.Instance.RewriteConfig();
                    }
                }
                else
                {
                    PlayerPrefs.SetInt("CurrentLanguage", 1);
                }
                break;
            case PresetLanguage.English:
                CurrentLanguage = PresetLanguage.Chinese;
                if (SysConfig.Instance.IsStandalone)
                {
                    if (SysConfig.Instance.Language != "0")
                    {
                        SysConfig.Instance.Language = "0";
                        SysConfig.Instance.RewriteConfig();
                    }
                }
                else
                {
                    PlayerPrefs.SetInt("CurrentLanguage", 0);
                }
                break;
            default:
                break;
        }
        // Texts are applied only after CurrentLanguage has changed, since every group reads it.
        UpdateLanguage();
        OtherUpdate();
    }

    /// <summary>
    /// Sets the language from an index, where 0 is Chinese and 1 is English; any other index leaves
    /// CurrentLanguage unchanged.
    /// </summary>
    public void SwitchLanguage(int LanguageIndex)
    {
        switch (LanguageIndex)
        {
            case 0:
                CurrentLanguage = PresetLanguage.Chinese;
                break;
            case 1:
                CurrentLanguage = PresetLanguage.English;
                break;
            default:
                break;
        }
        if (SysConfig.Instance.IsStandalone)
        {
            // The comparison is between strings, so index 1 matches a stored 1, and the config
            // file is rewritten only when the value changes.
            if (SysConfig.Instance.Language != LanguageIndex.ToString())
            {
                SysConfig.Instance.Language = LanguageIndex.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("CurrentLanguage", LanguageIndex);
        }
        UpdateLanguage();
        OtherUpdate();
        // Re-lays out the canvas after all texts have changed.
        ShiftCanvas.UIFix();
    }

    [ContextMenu("UpdateDevInfo")]

    public void UpdateDevInfo()
    {
    }

    public void UpdateDevInfo(string RT, string Version, string SDK)
    {
    }

    /// <summary>
    /// Calls into the Instance of three other classes after a switch, so each must be set whenever
    /// SwitchLanguage runs.
    /// </summary>
    private void OtherUpdate()
    {
        Global.Instance.Color_UpdateRenderModeUI();
        ElectronicFenceGenerator.Instance.ReNameTextCheck();
        LidarController.Instance.UI_ChangeTool();
    }

    /// <summary>
    /// Logs where FindThis occurs as a case-sensitive substring of a UID. It reports only the first
    /// matching group in each list before moving to the next list, and CustomDropdowns are not
    /// searched; nothing happens when FindThis is empty.
    /// </summary>
    [ContextMenu("FindThisText")]
    public void FindThisText()
    {
        if (!string.IsNullOrEmpty(FindThis))
        {
            for (int i = 0; i < MainPanelButtons.Count; i++)
            {
                if (MainPanelButtons[i].UID.Contains(FindThis))
                {
                    Debug.Log(FindThis + " in MainPanelButtons Group, tag: " + MainPanelButtons[i].UID + " Index: " + i.ToString());
                    break;
                }
            }

            for (int i = 0; i < SettingsButtons.Count; i++)
            {
                if (SettingsButtons[i].UID.Contains(FindThis))
                {
                    Debug.Log(FindThis + " in SettingsButtons Group, tag: " + SettingsButtons[i].UID + " Index: " + i.ToString());
                    break;
                }
            }

            for (int i = 0; i < MainButtons.Count; i++)
            {
                if (MainButtons[i].UID.Contains(FindThis))
                {
                    Debug.Log(FindThis + " in MainButtons Group, tag: " + MainButtons[i].UID + " Index: " + i.ToString());
                    break;
                }
            }

            for (int i = 0; i < HorizontalSelectors.Count; i++)
            {
                if (HorizontalSelectors[i].UID.Contains(FindThis))
                {
                    Debug.Log(FindThis + " in HorizontalSelectors Group, tag: " + HorizontalSelectors[i].UID + " Index: " + i.ToString());
                    break;
                }
            }

            for (int i = 0; i < DropdownMultiSelects.Count; i++)
            {
                if (DropdownMultiSelects[i].UID.Contains(FindThis))
                {
                    Debug.Log(FindThis + " in HorizontalSelectors Group, tag: " + DropdownMultiSelects[i].UID + " Index: " + i.ToString());
                    break;
                }
            }

            for (int i = 0; i < InputFields.Count; i++)
            {
                if (InputFields[i].UID.Contains(FindThis))
                {
                    Debug.Log(FindThis + " in InputFields Group, tag: " + InputFields[i].UID + " Index: " + i.ToString());
                    break;
                }
            }

            for (int i = 0; i < TooltipContents.Count; i++)
            {
                if (TooltipContents[i].UID.Contains(FindThis))
                {
                    Debug.Log(FindThis + " in TooltipContents Group, tag: " + TooltipContents[i].UID + " Index: " + i.ToString());
                    break;
                }
            }

            for (int i = 0; i < ModalWindowManagers.Count; i++)
            {
                if (ModalWindowManagers[i].UID.Contains(FindThis))
                {
                    Debug.Log(FindThis + " in ModalWindowManagers Group, tag: " + ModalWindowManagers[i].UID + " Index: " + i.ToString());
                    break;
                }
            }

            for (int i = 0; i < PieCharts.Count; i++)
            {
                if (PieCharts[i].UID.Contains(FindThis))
                {
                    Debug.Log(FindThis + " in PieCharts Group, tag: " + PieCharts[i].UID + " Index: " + i.ToString());
                    break;
                }
            }

            for (int i = 0; i < ShortcutButtons.Count; i++)
            {
                if (ShortcutButtons[i].UID.Contains(FindThis))
                {
                    Debug.Log(FindThis + " in ShortcutButtons Group, tag: " + ShortcutButtons[i].UID + " Index: " + i.ToString());
                    break;
                }
            }

            for (int i = 0; i < TextMeshProUGUIs.Count; i++)
            {
                if (TextMeshProUGUIs[i].UID.Contains(FindThis))
                {
                    Debug.Log(FindThis + " in TextMeshProUGUIs Group, tag: " + TextMeshProUGUIs[i].UID + " Index: " + i.ToString());
                    break;
                }
            }
            Debug.Log("Search finished!!!");
        }
    }

    /// <summary>
    /// This returns an empty string when either text is null or empty, whatever the current
    /// language. Otherwise it picks the text of the current language.
    /// </summary>
    public static string MatchText(Languages languages)
    {

        string NowText = "";
        if (!string.IsNullOrEmpty(languages.Chinese) && !string.IsNullOrEmpty(languages.English))
        {
            // With the default pair CHN and ENG and English current, this returns ENG. Instance
            // must be set, because it is read here.
            NowText = Instance.CurrentLanguage == PresetLanguage.Chinese ? languages.Chinese : languages.English;
        }
        return NowText;
    }

    /// <summary>
    /// Runs the listeners of NextLanguage as if it were clicked, then re-lays out the canvas after
    /// a 0.5 second delay.
    /// </summary>
    public void LanguageLoop()
    {
        NextLanguage.onClick.Invoke();
        StartCoroutine(WaitToUIFix());
    }

    private IEnumerator WaitToUIFix()
    {
        // WaitForSeconds counts scaled time, so a time scale of zero holds back UIFix until the
        // time scale is raised again.
        yield return new WaitForSeconds(0.5f);
        ShiftCanvas.UIFix();
    }

    /// <summary>
    /// Collects both languages of every stored text and logs each distinct non-whitespace character
    /// once, sorted by character code. For example, texts ab a and ba log ab. CustomDropdowns are
    /// not included.
    /// </summary>
    [ContextMenu("CalculateFontText")]
    public void CalculateFontText()
    {
        List<string> AllText = new List<string>();
        for (int i = 0; i < MainPanelButtons.Count; i++)
        {
            AllText.Add(MainPanelButtons[i].languages.Chinese);
            AllText.Add(MainPanelButtons[i].languages.English);
        }
        for (int i = 0; i < SettingsButtons.Count; i++)
        {
            AllText.Add(SettingsButtons[i].TitleText.Chinese);
            AllText.Add(SettingsButtons[i].TitleText.English);
            AllText.Add(SettingsButtons[i].DescriptionText.Chinese);
            AllText.Add(SettingsButtons[i].DescriptionText.English);
        }
        for (int i = 0; i < MainButtons.Count; i++)
        {
            AllText.Add(MainButtons[i].languages.Chinese);
            AllText.Add(MainButtons[i].languages.English);
        }
        for (int i = 0; i < HorizontalSelectors.Count; i++)
        {
            for (int j = 0; j < HorizontalSelectors[i].languages.Count; j++)
            {
                AllText.Add(HorizontalSelectors[i].languages[j].Chinese);
                AllText.Add(HorizontalSelectors[i].languages[j].English);
            }
        }
        for (int i = 0; i < DropdownMultiSelects.Count; i++)
        {
            AllText.Add(DropdownMultiSelects[i].languages.Chinese);
            AllText.Add(DropdownMultiSelects[i].languages.English);
        }

        for (int i = 0; i < InputFields.Count; i++)
        {
            AllText.Add(InputFields[i].InputFieldText.Chinese);
            AllText.Add(InputFields[i].InputFieldText.English);
            AllText.Add(InputFields[i].PlaceHolderText.Chinese);
            AllText.Add(InputFields[i].PlaceHolderText.English);
        }
        for (int i = 0; i < TooltipContents.Count; i++)
        {
            AllText.Add(TooltipContents[i].languages.Chinese);
            AllText.Add(TooltipContents[i].languages.English);
        }
        for (int i = 0; i < ModalWindowManagers.Count; i++)
        {
            AllText.Add(ModalWindowManagers[i].TitleText.Chinese);
            AllText.Add(ModalWindowManagers[i].TitleText.English);
            AllText.Add(ModalWindowManagers[i].DescriptionText.Chinese);
            AllText.Add(ModalWindowManagers[i].DescriptionText.English);
        }
        for (int i = 0; i < PieCharts.Count; i++)
        {
            for (int j = 0; j < PieCharts[i].languages.Count; j++)
            {
                AllText.Add(PieCharts[i].languages[j].Chinese);
                AllText.Add(PieCharts[i].languages[j].English);
            }
        }
        for (int i = 0; i < ShortcutButtons.Count; i++)
        {
            AllText.Add(ShortcutButtons[i].languages.Chinese);
            AllText.Add(ShortcutButtons[i].languages.English);
        }
        for (int i = 0; i < TextMeshProUGUIs.Count; i++)
        {
            // Text groups without a pair are skipped here.
            if (TextMeshProUGUIs[i].languages != null)
            {
                AllText.Add(TextMeshProUGUIs[i].languages.Chinese);
                AllText.Add(TextMeshProUGUIs[i].languages.English);
            }
        }
        // string.Join treats null entries as empty. Distinct keeps the first occurrence of each
        // character, and Array.Sort then orders the characters by their numeric char value.
        char[] charArray = RemoveWhitespace(string.Join("", AllText)).Distinct().ToArray();
        Array.Sort(charArray);
        Debug.Log(new string(charArray));
    }

    /// <summary>
    /// Rewrites the Chinese side of every stored text so that the ASCII comma, full stop, question
    /// mark, exclamation mark and colon become their full-width forms; for example, OK? becomes
    /// OK？. Every occurrence is replaced, English texts are untouched, and the stored data changes,
    /// not just the display.
    /// </summary>
    [ContextMenu("ReplaceChinesePunctuation")]
    public void ReplaceChinesePunctuation()
    {
        //过滤中文符号
        for (int i = 0; i < MainPanelButtons.Count; i++)
        {
            MainPanelButtons[i].languages.Chinese = MainPanelButtons[i].languages.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        for (int i = 0; i < SettingsButtons.Count; i++)
        {
            SettingsButtons[i].TitleText.Chinese = SettingsButtons[i].TitleText.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
            SettingsButtons[i].DescriptionText.Chinese = SettingsButtons[i].DescriptionText.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        for (int i = 0; i < MainButtons.Count; i++)
        {
            MainButtons[i].languages.Chinese = MainButtons[i].languages.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        for (int i = 0; i < HorizontalSelectors.Count; i++)
        {
            for (int j = 0; j < HorizontalSelectors[i].languages.Count; j++)
            {
                HorizontalSelectors[i].languages[j].Chinese = HorizontalSelectors[i].languages[j].Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
            }
        }

        for (int i = 0; i < DropdownMultiSelects.Count; i++)
        {
            DropdownMultiSelects[i].languages.Chinese = DropdownMultiSelects[i].languages.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        for (int i = 0; i < InputFields.Count; i++)
        {
            InputFields[i].InputFieldText.Chinese = InputFields[i].InputFieldText.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
            InputFields[i].PlaceHolderText.Chinese = InputFields[i].PlaceHolderText.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        for (int i = 0; i < TooltipContents.Count; i++)
        {
            TooltipContents[i].languages.Chinese = TooltipContents[i].languages.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        for (int i = 0; i < ModalWindowManagers.Count; i++)
        {
            ModalWindowManagers[i].TitleText.Chinese = ModalWindowManagers[i].TitleText.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
            ModalWindowManagers[i].DescriptionText.Chinese = ModalWindowManagers[i].DescriptionText.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        for (int i = 0; i < PieCharts.Count; i++)
        {
            for (int j = 0; j < PieCharts[i].languages.Count; j++)
            {
                PieCharts[i].languages[j].Chinese = PieCharts[i].languages[j].Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
            }
        }
        for (int i = 0; i < ShortcutButtons.Count; i++)
        {
            ShortcutButtons[i].languages.Chinese = ShortcutButtons[i].languages.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        for (int i = 0; i < TextMeshProUGUIs.Count; i++)
        {
            if (TextMeshProUGUIs[i].languages != null)
            {
                TextMeshProUGUIs[i].languages.Chinese = TextMeshProUGUIs[i].languages.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
            }
        }
        Debug.Log("Replace Chinese Punctuation All Done");
    }

    /// <summary>
    /// Removes every run of whitespace, including line breaks, so a b followed by a newline and c
    /// becomes abc.
    /// </summary>
    static string RemoveWhitespace(string input)
    {
        // 使用正则表达式匹配所有空格和换行符并将其替换为空字符串
        return Regex.Replace(input, @"\s+", "");
    }

    /// <summary>
    /// Appends each character of CheckTexts that is missing from CurrentFontText, in order of first
    /// appearance, and logs it; the set is updated along the way so repeated characters are added
    /// once. Whitespace counts too: CurrentFontText ab with CheckTexts bca c becomes abc followed
    /// by a space. A notice is logged when nothing was added.
    /// </summary>
    public void RestoreFontText()
    {
        HashSet<char> currentFontTextSet = new HashSet<char>(CurrentFontText);
        bool flag = true;
        foreach (char c in CheckTexts)
        {
            if (!currentFontTextSet.Contains(c))
            {
                flag = false;
                CurrentFontText += c;
                currentFontTextSet.Add(c); // 更新已有文本的集合
                Debug.Log("Add new text: " + c);
            }
        }
        if (flag)
        {
            Debug.Log("No new characters found to add to CurrentFontText.");
        }
    }

    /// <summary>
    /// Builds parallel Chinese and English lists from every stored pair, so row i of both always
    /// comes from one pair, and writes them to Languages.csv through SaveToCSV. CustomDropdowns are
    /// not exported.
    /// </summary>
    [ContextMenu("SroteFontText")]
    public void SroteFontText()
    {
        List<string> chineseTexts = new List<string>();
        List<string> englishTexts = new List<string>();
        for (int i = 0; i < MainPanelButtons.Count; i++)
        {
            chineseTexts.Add(MainPanelButtons[i].languages.Chinese);
            englishTexts.Add(MainPanelButtons[i].languages.English);
        }
        for (int i = 0; i < SettingsButtons.Count; i++)
        {
            chineseTexts.Add(SettingsButtons[i].TitleText.Chinese);
            englishTexts.Add(SettingsButtons[i].TitleText.English);
            chineseTexts.Add(SettingsButtons[i].DescriptionText.Chinese);
            englishTexts.Add(SettingsButtons[i].DescriptionText.English);
        }
        for (int i = 0; i < MainButtons.Count; i++)
        {
            chineseTexts.Add(MainButtons[i].languages.Chinese);
            englishTexts.Add(MainButtons[i].languages.English);
        }
        for (int i = 0; i < HorizontalSelectors.Count; i++)
        {
            for (int j = 0; j < HorizontalSelectors[i].languages.Count; j++)
            {
                chineseTexts.Add(HorizontalSelectors[i].languages[j].Chinese);
                englishTexts.Add(HorizontalSelectors[i].languages[j].English);
            }
        }
        for (int i = 0; i < DropdownMultiSelects.Count; i++)
        {
            chineseTexts.Add(DropdownMultiSelects[i].languages.Chinese);
            englishTexts.Add(DropdownMultiSelects[i].languages.English);
        }
        for (int i = 0; i < InputFields.Count; i++)
        {
            chineseTexts.Add(InputFields[i].InputFieldText.Chinese);
            englishTexts.Add(InputFields[i].InputFieldText.English);
            chineseTexts.Add(InputFields[i].PlaceHolderText.Chinese);
            englishTexts.Add(InputFields[i].PlaceHolderText.English);
        }
        for (int i = 0; i < TooltipContents.Count; i++)
        {
            chineseTexts.Add(TooltipContents[i].languages.Chinese);
            englishTexts.Add(TooltipContents[i].languages.English);
        }
        for (int i = 0; i < ModalWindowManagers.Count; i++)
        {
            chineseTexts.Add(ModalWindowManagers[i].TitleText.Chinese);
            englishTexts.Add(ModalWindowManagers[i].TitleText.English);
            chineseTexts.Add(ModalWindowManagers[i].DescriptionText.Chinese);
            englishTexts.Add(ModalWindowManagers[i].DescriptionText.English);
        }
        for (int i = 0; i < PieCharts.Count; i++)
        {
            for (int j = 0; j < PieCharts[i].languages.Count; j++)
            {
                chineseTexts.Add(PieCharts[i].languages[j].Chinese);
                englishTexts.Add(PieCharts[i].languages[j].English);
            }
        }
        for (int i = 0; i < ShortcutButtons.Count; i++)
        {
            chineseTexts.Add(ShortcutButtons[i].languages.Chinese);
            englishTexts.Add(ShortcutButtons[i].languages.English);
        }
        for (int i = 0; i < TextMeshProUGUIs.Count; i++)
        {
            if (TextMeshProUGUIs[i].languages != null)
            {
                chineseTexts.Add(TextMeshProUGUIs[i].languages.Chinese);
                englishTexts.Add(TextMeshProUGUIs[i].languages.English);
            }
        }
        SaveToCSV(chineseTexts, englishTexts, "Languages.csv");
    }

    /// <summary>
    /// Writes a header row and one quoted row per pair into StreamingAssets, replacing any existing
    /// file. Commas inside texts become full-width commas, so A,B is written as A，B inside quotes.
    /// Both lists are read by the same index and must have the same length, and Encoding.UTF8
    /// writes a byte order mark first.
    /// </summary>
    void SaveToCSV(List<string> chineseList, List<string> englishList, string fileName)
    {
        StringBuilder csv = new StringBuilder();
        csv.AppendLine("Chinese,English");

        for (int i = 0; i < chineseList.Count; i++)
        {
            string replacedChinese = chineseList[i].Replace(",", "，");
            string replacedEnglish = englishList[i].Replace(",", "，");
            csv.AppendLine($"\"{replacedChinese}\",\"{replacedEnglish}\"");
        }
        string path = Path.Combine(Application.streamingAssetsPath, fileName);
        File.WriteAllText(path, csv.ToString(), Encoding.UTF8);
        Debug.Log("CSV file saved to " + path);
    }
}
