// Stand-in for the Michsky "Shift" UI asset (namespace Michsky.UI.Shift): its slider, switch,
// selector, modal window and panel components, with the members the project calls (a few of them,
// such as SwitchOn/SwitchOff, FriendsPanelManager.WindowIn/WindowOut and the CanvasManager sizes,
// the project added to its copy). Nothing is drawn: each widget holds its value and fires its
// events; modal windows print to standard output when they open. Unity is not on this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Michsky.UI.Shift
{
    /// <summary>A Slider with a text showing its value.</summary>
    public class SliderManager : MonoBehaviour, IUserValue
    {
        public Slider mainSlider;
        public TextMeshProUGUI valueText;

        void Awake()
        {
            if (mainSlider == null) return;
            mainSlider.onValueChanged.AddListener(v => ShowValue());
            ShowValue();
        }
        void ShowValue()
        {
            if (valueText != null) valueText.text = mainSlider.value.ToString(mainSlider.wholeNumbers ? "0" : "0.##", CultureInfo.InvariantCulture);
        }
        /// <summary>The slider's value; a user dragging the slider to a value.</summary>
        public string UserValue { get => mainSlider.UserValue; set => mainSlider.UserValue = value; }
    }

    /// <summary>An on/off switch: switching it fires OnEvents or OffEvents.</summary>
    public class SwitchManager : MonoBehaviour, IUserValue
    {
        public bool isOn;
        public Animator switchAnimator;
        public UnityEvent OnEvents = new UnityEvent();
        public UnityEvent OffEvents = new UnityEvent();

        /// <summary>Flips the switch and fires the matching events.</summary>
        public void AnimateSwitch() { if (isOn) SwitchOff(); else SwitchOn(); }
        public void SwitchOn() { isOn = true; UpdateUI(); OnEvents.Invoke(); }
        public void SwitchOff() { isOn = false; UpdateUI(); OffEvents.Invoke(); }
        /// <summary>Shows isOn without firing anything.</summary>
        public void UpdateUI()
        {
            if (switchAnimator != null) switchAnimator.Play(isOn ? "Switch On" : "Switch Off");
        }
        /// <summary>"True"/"False"; a user switching it to that state (accepts 1/0, true/false).</summary>
        public string UserValue
        {
            get => isOn ? "True" : "False";
            set { bool on = value.Trim() == "1" || value.Trim().Equals("true", StringComparison.OrdinalIgnoreCase); if (on != isOn) AnimateSwitch(); }
        }
    }

    /// <summary>A modal window with a title and a description; opening it prints them.</summary>
    public class ModalWindowManager : MonoBehaviour
    {
        public TextMeshProUGUI windowTitle;
        public TextMeshProUGUI windowDescription;
        public string titleText = "";
        public string descriptionText = "";
        public bool isOn;

        /// <summary>Opens the window, showing titleText and descriptionText when they are set.</summary>
        public void ModalWindowIn()
        {
            if (!string.IsNullOrEmpty(titleText) && windowTitle != null) windowTitle.text = titleText;
            if (!string.IsNullOrEmpty(descriptionText) && windowDescription != null) windowDescription.text = descriptionText;
            isOn = true;
            string title = windowTitle != null ? windowTitle.text : titleText;
            string description = windowDescription != null ? windowDescription.text : descriptionText;
            (Debug.Output ?? Console.Out).WriteLine("[modal] " + title + ": " + description);
        }
        public void ModalWindowOut() { isOn = false; }
    }

    /// <summary>Steps through a list of items; choosing one fires that item's event.</summary>
    public class HorizontalSelector : MonoBehaviour, IUserValue
    {
        [Serializable]
        public class Item
        {
            public string itemTitle = "Item Title";
            public UnityEvent onValueChanged = new UnityEvent();
        }
        public List<Item> itemList = new List<Item>();
        public int index;
        public int defaultIndex;
        public TextMeshProUGUI label;

        void Awake() { index = defaultIndex; UpdateUI(); }
        /// <summary>Shows the current item's title without firing anything.</summary>
        public void UpdateUI()
        {
            if (label != null && index >= 0 && index < itemList.Count) label.text = itemList[index].itemTitle;
        }
        void Select(int i)
        {
            if (i < 0 || i >= itemList.Count) throw new ArgumentOutOfRangeException(nameof(i), i, name + " has " + itemList.Count + " items");
            index = i;
            UpdateUI();
            itemList[i].onValueChanged.Invoke();
        }
        /// <summary>The index; a user stepping to the item at an index (or with that title).</summary>
        public string UserValue
        {
            get => index.ToString(CultureInfo.InvariantCulture);
            set => Select(int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : itemList.FindIndex(x => x.itemTitle == value));
        }
    }

    /// <summary>A star that marks an entry as a favourite.</summary>
    public class FavoriteButton : MonoBehaviour, IUserValue
    {
        public enum FavoriteItem { TRUE, FALSE }
        public FavoriteItem isFavorite = FavoriteItem.FALSE;
        /// <summary>"True"/"False"; a user marking or unmarking it (accepts 1/0, true/false).</summary>
        public string UserValue
        {
            get => isFavorite == FavoriteItem.TRUE ? "True" : "False";
            set => isFavorite = value.Trim() == "1" || value.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) ? FavoriteItem.TRUE : FavoriteItem.FALSE;
        }
    }

    /// <summary>A side panel that slides in and out.</summary>
    public class FriendsPanelManager : MonoBehaviour
    {
        bool m_Open;
        public void WindowIn() { m_Open = true; Show(); }
        public void WindowOut() { m_Open = false; Show(); }
        public void AnimateWindow() { m_Open = !m_Open; Show(); }
        /// <summary>Where the slide animation ends: the content (first child's CanvasGroup) at full or zero alpha.</summary>
        void Show() { CanvasGroup g = transform.childCount > 0 ? transform.GetChild(0).GetComponent<CanvasGroup>() : null; if (g != null) g.alpha = m_Open ? 1 : 0; }
    }

    /// <summary>Top-level panels, one shown at a time, switched by name.</summary>
    public class MainPanelManager : MonoBehaviour
    {
        [Serializable]
        public class PanelItem
        {
            public string panelName = "";
            public GameObject panelObject;
        }
        public List<PanelItem> panels = new List<PanelItem>();
        public int currentPanelIndex;

        /// <summary>Shows the panel of that name and hides the others; an unknown name does nothing.</summary>
        public void OpenPanel(string newPanel)
        {
            int i = panels.FindIndex(p => p.panelName == newPanel);
            if (i < 0) return;
            currentPanelIndex = i;
            for (int k = 0; k < panels.Count; k++)
                if (panels[k].panelObject != null) panels[k].panelObject.SetActive(k == i);
        }
    }

    public class SettingsButton : MonoBehaviour
    {
        public string title = "";
        public string buttonTitle = "";
        public string description = "";
        public TextMeshProUGUI buttonTitleObj;
    }

    public class MainButton : MonoBehaviour
    {
        public string buttonText = "";
        public TextMeshProUGUI normalText, highlightedText, pressedText;
    }

    public class MainPanelButton : MonoBehaviour
    {
        public string buttonText = "";
        public TextMeshProUGUI normalText, highlightedText, pressedText;
    }

    public class ShortcutButton : MonoBehaviour
    {
        public string buttonText = "";
        public TextMeshProUGUI normalText;
        /// <summary>Shows buttonText.</summary>
        public void UpdateUI() { if (normalText != null) normalText.text = buttonText; }
    }

    /// <summary>Sits on the Shift canvas; UIFix re-lays out the UI, and no layout pass runs here.</summary>
    public class EditorDemoPositionFix : MonoBehaviour
    {
        public void UIFix() { }
    }

    /// <summary>The Shift canvas: its scale factor and the screen's size in canvas units.</summary>
    public class CanvasManager : MonoBehaviour
    {
        public static CanvasManager Instance;
        void Awake() => Instance = this;
        /// <summary>Screen pixels per canvas unit (the canvas's scale factor).</summary>
        public float RealUIScale { get { Canvas c = GetComponent<Canvas>(); return c != null && c.scaleFactor > 0f ? c.scaleFactor : 1f; } }
        public float ScaledWidth => Screen.width / RealUIScale;
        public float ScaleHeight => Screen.height / RealUIScale;
    }
}
