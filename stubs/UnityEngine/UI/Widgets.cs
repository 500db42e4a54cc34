// Stand-in for Unity's UI widgets (UnityEngine.UI): Selectable, Button, Toggle, Slider, Dropdown and
// ScrollRect. Unity is not on this machine and nothing is drawn: each widget holds its value and
// fires its events as Unity does (setting a value from code fires the change event when the value
// changes; the ...WithoutNotify calls don't). Through IUserValue the host acts as a user would.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        /// <summary>Interactable, and not switched off by a CanvasGroup above it.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable, IUserValue
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool m_IsOn;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (notify) onValueChanged.Invoke(m_IsOn);
        }
        /// <summary>"True"/"False"; a user switching it (accepts 1/0, true/false).</summary>
        public string UserValue
        {
            get => m_IsOn ? "True" : "False";
            set { if (IsInteractable()) isOn = value.Trim() == "1" || value.Trim().Equals("true", StringComparison.OrdinalIgnoreCase); }
        }
    }

    public class Slider : Selectable, IUserValue
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float m_MinValue, m_MaxValue = 1f, m_Value;
        bool m_WholeNumbers;
        [SerializeField] RectTransform m_HandleRect;
        public RectTransform handleRect { get => m_HandleRect; set => m_HandleRect = value; }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
        public float value { get => m_Value; set => Set(value, true); }
        public float normalizedValue
        {
            get => Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value);
            set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
        }
        public void SetValueWithoutNotify(float input) => Set(input, false);
        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
        /// <summary>The value (invariant culture); a user dragging it to a value.</summary>
        public string UserValue
        {
            get => value.ToString(CultureInfo.InvariantCulture);
            set { if (IsInteractable()) this.value = float.Parse(value, CultureInfo.InvariantCulture); }
        }
    }

    /// <summary>What Dropdown and TMPro's TMP_Dropdown share; TCaption is the text showing the choice.</summary>
    public abstract class DropdownBase<TCaption> : Selectable, IUserValue where TCaption : Component, IUserValue
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        int m_Value;
        [SerializeField] TCaption m_CaptionText;
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public int value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int input, bool notify)
        {
            int v = Mathf.Clamp(input, 0, Math.Max(0, options.Count - 1));
            if (m_Value == v) return;
            m_Value = v;
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(m_Value);
        }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<string> list) { foreach (string s in list) options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        /// <summary>Shows the chosen option's text in the caption.</summary>
        public void RefreshShownValue()
        {
            if (m_CaptionText != null) m_CaptionText.UserValue = m_Value < options.Count ? options[m_Value].text ?? "" : "";
        }
        /// <summary>The chosen index; a user choosing the entry at an index.</summary>
        public string UserValue
        {
            get => m_Value.ToString(CultureInfo.InvariantCulture);
            set { if (IsInteractable()) this.value = int.Parse(value, CultureInfo.InvariantCulture); }
        }
    }

    public class Dropdown : DropdownBase<Text> { }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        float m_Horizontal, m_Vertical = 1f;
        public RectTransform content { get; set; }
    }
}
