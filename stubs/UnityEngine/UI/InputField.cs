// Stand-in for the Unity engine: the UI InputField; text is validated, limited and shown in its text component, onValueChanged follows every change and onEndEdit the end of editing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard = 0,
            Autocorrected = 1,
            IntegerNumber = 2,
            DecimalNumber = 3,
            Alphanumeric = 4,
            Name = 5,
            EmailAddress = 6,
            Password = 7,
            Pin = 8,
            Custom = 9
        }

        public enum CharacterValidation
        {
            None = 0,
            Integer = 1,
            Decimal = 2,
            Alphanumeric = 3,
            Name = 4,
            EmailAddress = 5
        }

        public enum LineType
        {
            SingleLine = 0,
            MultiLineSubmit = 1,
            MultiLineNewline = 2
        }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private Text m_TextComponent;

        [SerializeField] private Graphic m_Placeholder;

        [SerializeField] private ContentType m_ContentType = ContentType.Standard;

        [SerializeField] private CharacterValidation m_CharacterValidation = CharacterValidation.None;

        [SerializeField] private LineType m_LineType = LineType.SingleLine;

        [SerializeField] private int m_CharacterLimit;

        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        [SerializeField] private string m_Text = string.Empty;

        private OnValidateInput m_OnValidateInput;

        private bool m_AllowInput;

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        private void SetText(string value, bool sendCallback)
        {
            if (m_Text == value)
            {
                return;
            }
            value = (value ?? string.Empty).Replace("\0", string.Empty);
            if (m_LineType == LineType.SingleLine)
            {
                value = value.Replace("\n", string.Empty).Replace("\t", string.Empty);
            }
            if (m_OnValidateInput != null || m_CharacterValidation != CharacterValidation.None)
            {
                var validator = m_OnValidateInput ?? Validate;
                var count = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, value.Length) : value.Length;
                var result = string.Empty;
                for (int i = 0; i < count; i++)
                {
                    var c = validator(result, result.Length, value[i]);
                    if (c != '\0')
                    {
                        result += c;
                    }
                }
                m_Text = result;
            }
            else
            {
                m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
            }
            UpdateLabel();
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>
        /// Unity's text setter and this stub both send each character through this method. Name
        /// validation here only keeps or drops characters, while Unity's also changes letter case,
        /// capitalising the first letter of each word.
        /// </summary>
        protected char Validate(string text, int pos, char ch)
        {
            switch (m_CharacterValidation)
            {
                case CharacterValidation.Integer:
                    if (char.IsDigit(ch) || (ch == '-' && pos == 0 && !text.Contains("-")))
                    {
                        return ch;
                    }
                    return '\0';
                case CharacterValidation.Decimal:
                    if (char.IsDigit(ch) || (ch == '-' && pos == 0 && !text.Contains("-")))
                    {
                        return ch;
                    }
                    if ((ch == '.' || ch == ',') && !text.Contains(".") && !text.Contains(","))
                    {
                        return ch;
                    }
                    return '\0';
                case CharacterValidation.Alphanumeric:
                    return char.IsLetterOrDigit(ch) ? ch : '\0';
                case CharacterValidation.Name:
                    return char.IsLetter(ch) || ch == ' ' || ch == '\'' || ch == '-' ? ch : '\0';
                // Here '@' and '.' pass like any other listed character. Unity's email validation
                // takes only one '@' and never two '.' in a row.
                case CharacterValidation.EmailAddress:
                    return char.IsLetterOrDigit(ch) || "@.!#$%&'*+-/=?^_`{|}~".IndexOf(ch) >= 0 ? ch : '\0';
                default:
                    return ch;
            }
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                var hidden = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
                m_TextComponent.text = hidden ? new string('*', m_Text.Length) : m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }

        /// <summary>
        /// Unity also starts editing here, with a caret and keyboard input. This stub only sets
        /// m_AllowInput and takes no keystrokes, so text changes only through the text property.
        /// </summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            m_AllowInput = true;
        }

        public void DeactivateInputField()
        {
            if (!m_AllowInput)
            {
                return;
            }
            m_AllowInput = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
