// Stand-in for the Michsky "Modern UI Pack" asset (namespace Michsky.UI.ModernUIPack): its window
// manager, notification, gradient effect, dropdowns, range slider, tooltip, pie chart and buttons,
// with the members the project calls (CustomDropdown.Item's copy constructor and LaunchURL's two
// URLs the project added to its copy). Nothing is drawn: each widget holds its value and fires its
// events; notifications print to standard output when they open. Unity is not on this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Michsky.UI.ModernUIPack
{
    /// <summary>Windows, one shown at a time, switched by name.</summary>
    public class WindowManager : MonoBehaviour
    {
        [Serializable]
        public class WindowItem
        {
            public string windowName = "";
            public GameObject windowObject;
        }
        public List<WindowItem> windows = new List<WindowItem>();
        public int currentWindowIndex;

        /// <summary>Shows the window of that name and hides the others; an unknown name does nothing.</summary>
        public void OpenPanel(string newPanel)
        {
            int i = windows.FindIndex(w => w.windowName == newPanel);
            if (i < 0) return;
            currentWindowIndex = i;
            for (int k = 0; k < windows.Count; k++)
                if (windows[k].windowObject != null) windows[k].windowObject.SetActive(k == i);
        }
    }

    /// <summary>A notification with a title and a description; opening it prints them.</summary>
    public class NotificationManager : MonoBehaviour
    {
        public string title = "";
        public string description = "";
        public TextMeshProUGUI titleObj;
        public TextMeshProUGUI descriptionObj;

        /// <summary>Shows title and description in the texts.</summary>
        public void UpdateUI()
        {
            if (titleObj != null) titleObj.text = title;
            if (descriptionObj != null) descriptionObj.text = description;
        }
        public void OpenNotification() => (Debug.Output ?? Console.Out).WriteLine("[notification] " + title + ": " + description);
    }

    /// <summary>A gradient colouring a UI graphic; holds the gradient and its offset.</summary>
    public class UIGradient : MonoBehaviour
    {
        public Gradient EffectGradient = new Gradient();
        public float Offset;
    }

    /// <summary>A dropdown list of named items; choosing one fires that item's OnItemSelection.</summary>
    public class CustomDropdown : MonoBehaviour, IUserValue
    {
        [Serializable]
        public class Item
        {
            public string itemName = "Dropdown Item";
            public Sprite itemIcon;
            public UnityEvent OnItemSelection = new UnityEvent();
            public Item() { }
            /// <summary>A copy of an item: same name and icon; choosing the copy runs the original's listeners too.</summary>
            public Item(Item item)
            {
                itemName = item.itemName;
                itemIcon = item.itemIcon;
                OnItemSelection.AddListener(item.OnItemSelection.Invoke);
            }
        }
        public List<Item> dropdownItems = new List<Item>();
        public int selectedItemIndex;
        public int index { get => selectedItemIndex; set => selectedItemIndex = value; }
        public TextMeshProUGUI selectedText;
        public Image selectedImage;

        void Awake() => SetupDropdown();
        /// <summary>Builds the list from dropdownItems (nothing to draw) and shows the selected item.</summary>
        public void SetupDropdown() => UpdateUI();
        /// <summary>Shows the item at an index as the selected one, without firing anything.</summary>
        public void ChangeDropdownInfo(int itemIndex) { selectedItemIndex = itemIndex; UpdateUI(); }
        /// <summary>Shows the selected item's name and icon.</summary>
        public void UpdateUI()
        {
            if (selectedItemIndex < 0 || selectedItemIndex >= dropdownItems.Count) return;
            if (selectedText != null) selectedText.text = dropdownItems[selectedItemIndex].itemName;
            if (selectedImage != null) selectedImage.sprite = dropdownItems[selectedItemIndex].itemIcon;
        }
        void Choose(int i)
        {
            if (i < 0 || i >= dropdownItems.Count) throw new ArgumentOutOfRangeException(nameof(i), i, name + " has " + dropdownItems.Count + " items");
            ChangeDropdownInfo(i);
            dropdownItems[i].OnItemSelection.Invoke();
        }
        /// <summary>The selected index; a user choosing the item at an index (or with that name).</summary>
        public string UserValue
        {
            get => selectedItemIndex.ToString(CultureInfo.InvariantCulture);
            set => Choose(int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : dropdownItems.FindIndex(x => x.itemName == value));
        }
    }

    /// <summary>A dropdown of items each switched on or off.</summary>
    public class DropdownMultiSelect : MonoBehaviour, IUserValue
    {
        [Serializable]
        public class Item
        {
            public string itemName = "Dropdown Item";
            public bool isOn;
            public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        }
        public List<Item> dropdownItems = new List<Item>();

        /// <summary>Builds the list from dropdownItems; nothing is drawn here.</summary>
        public void SetupDropdown() { }
        /// <summary>One "1"/"0" per item; a user switching the items that differ (each fires its event).</summary>
        public string UserValue
        {
            get => string.Concat(dropdownItems.Select(x => x.isOn ? "1" : "0"));
            set
            {
                for (int i = 0; i < dropdownItems.Count && i < value.Length; i++)
                {
                    bool on = value[i] == '1';
                    if (on == dropdownItems[i].isOn) continue;
                    dropdownItems[i].isOn = on;
                    dropdownItems[i].onValueChanged.Invoke(on);
                }
            }
        }
    }

    /// <summary>
    /// Two sliders over minValue..maxValue choosing a range: the min slider holds the lower value; the
    /// max slider runs the other way, so it holds maxValue + minValue - the upper value.
    /// </summary>
    public class RangeSlider : MonoBehaviour, IUserValue
    {
        public Slider minSlider;
        public Slider maxSlider;
        public TextMeshProUGUI minSliderLabel;
        public TextMeshProUGUI maxSliderLabel;
        public float minValue;
        public float maxValue = 100f;

        public float CurrentLowerValue => minSlider.value;
        public float CurrentUpperValue => maxValue + minValue - maxSlider.value;

        /// <summary>Spans both sliders over the range, with the handles at its ends.</summary>
        void Awake()
        {
            foreach (Slider s in new[] { minSlider, maxSlider })
            {
                if (s == null) continue;
                s.maxValue = maxValue;
                s.minValue = minValue;
                s.value = minValue;
                // The labels follow first, so the scene's own listeners on the slider read them current.
                s.onValueChanged.m_Listeners.Insert(0, (UnityEngine.Events.UnityAction<float>)(v => ShowValues()));
            }
            ShowValues();
        }
        void ShowValues()
        {
            if (minSlider == null || maxSlider == null) return;
            if (minSliderLabel != null) minSliderLabel.text = CurrentLowerValue.ToString("0.##", CultureInfo.InvariantCulture);
            if (maxSliderLabel != null) maxSliderLabel.text = CurrentUpperValue.ToString("0.##", CultureInfo.InvariantCulture);
        }
        /// <summary>"lower upper"; a user dragging the two handles to those values.</summary>
        public string UserValue
        {
            get => CurrentLowerValue.ToString(CultureInfo.InvariantCulture) + " " + CurrentUpperValue.ToString(CultureInfo.InvariantCulture);
            set
            {
                string[] v = value.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                minSlider.value = float.Parse(v[0], CultureInfo.InvariantCulture);
                maxSlider.value = maxValue + minValue - float.Parse(v[1], CultureInfo.InvariantCulture);
            }
        }
    }

    public class TooltipContent : MonoBehaviour
    {
        public string description = "";
    }

    /// <summary>A pie chart: holds its slices (nothing is drawn).</summary>
    public class PieChart : MonoBehaviour
    {
        [Serializable]
        public class PieChartData
        {
            public string name = "";
            public float value;
        }
        public List<PieChartData> chartData = new List<PieChartData>();

        public void ChangeValue(int itemIndex, float itemValue) => chartData[itemIndex].value = itemValue;
        public void SetData(List<PieChartData> data) { if (!ReferenceEquals(data, chartData)) chartData = new List<PieChartData>(data); }
        /// <summary>Refreshes the legend from chartData; nothing is drawn here.</summary>
        public void UpdateIndicators() { }
    }

    /// <summary>A button with a text; clicking it fires clickEvent.</summary>
    public class ButtonManagerBasic : MonoBehaviour
    {
        public string buttonText = "";
        public TextMeshProUGUI normalText;
        public UnityEvent clickEvent = new UnityEvent();
        /// <summary>Shows buttonText.</summary>
        public void UpdateUI() { if (normalText != null) normalText.text = buttonText; }
    }

    /// <summary>Opens a web page; the project keeps one URL per language.</summary>
    public class LaunchURL : MonoBehaviour
    {
        public string ChineseURL = "";
        public string EnglishURL = "";
    }
}
