// Stand-in for the TextMeshPro package (namespace TMPro): TMP_Text and its UI and 3D texts,
// TMP_InputField and TMP_Dropdown. Unity is not on this machine and nothing is drawn: a text holds
// its string, size and colour; the input field and dropdown hold their value and fire their events
// as the package does. Through IUserValue the host reads them and acts as a user would.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic, IUserValue
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public float fontSize { get; set; } = 36f;
        public string UserValue { get => text; set => text = value; }
    }

    /// <summary>A text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>A text placed in the 3D scene.</summary>
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable, IUserValue
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        [SerializeField] TMP_Text m_TextComponent;
        public TMP_Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public bool readOnly { get; set; }
        public bool onFocusSelectAll { get; set; } = true;

        /// <summary>Setting the text fires onValueChanged when it changes, as the package does.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                if (m_Text == (value ?? "")) return;
                m_Text = value ?? "";
                UpdateLabel();
                onValueChanged.Invoke(m_Text);
            }
        }
        /// <summary>Moves the caret to the start; with nothing drawn there is no view to scroll, and typing replaces the whole text.</summary>
        public void MoveTextStart(bool shift) { }
        /// <summary>Shows the text in the text component, masked for a password.</summary>
        void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = contentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
        }

        /// <summary>The text; a user typing it in and pressing Enter (change, end edit, submit). A read-only or disabled field takes nothing.</summary>
        public string UserValue
        {
            get => m_Text;
            set
            {
                if (readOnly || !IsInteractable()) return;
                text = value;
                onEndEdit.Invoke(m_Text);
                onSubmit.Invoke(m_Text);
            }
        }
    }

    public class TMP_Dropdown : UnityEngine.UI.DropdownBase<TMP_Text> { }
}
