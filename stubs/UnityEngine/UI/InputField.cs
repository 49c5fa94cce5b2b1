// Stand-in for the Unity engine (UnityEngine.UI): InputField holding its text, validating typed characters and firing its events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class EndEditEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private int m_CharacterLimit;
		[SerializeField] private CharacterValidation m_CharacterValidation = CharacterValidation.None;
		[SerializeField] private ContentType m_ContentType = ContentType.Standard;
		[SerializeField] private bool m_ReadOnly;
		[SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
		[SerializeField] private EndEditEvent m_OnDidEndEdit = new EndEditEvent();
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		private int m_Caret;
		private bool m_HasFocus;

		public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
		public Graphic placeholder { get => m_Placeholder; set => m_Placeholder = value; }
		public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = Math.Max(0, value); }
		public CharacterValidation characterValidation { get => m_CharacterValidation; set => m_CharacterValidation = value; }
		public ContentType contentType { get => m_ContentType; set { m_ContentType = value; UpdateLabel(); } }
		public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
		public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
		public EndEditEvent onEndEdit { get => m_OnDidEndEdit; set => m_OnDidEndEdit = value; }
		public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public OnValidateInput onValidateInput;
		public bool isFocused => m_HasFocus;
		public int caretPosition { get => m_Caret; set => m_Caret = Mathf.Clamp(value, 0, m_Text.Length); }

		public string text
		{
			get => m_Text;
			set => SetText(value, true);
		}

		public void SetTextWithoutNotify(string input) => SetText(input, false);

		private void SetText(string value, bool sendCallback)
		{
			value = value ?? string.Empty;
			if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
				value = value.Substring(0, m_CharacterLimit);
			if (m_Text == value)
				return;
			m_Text = value;
			m_Caret = Mathf.Clamp(m_Caret, 0, m_Text.Length);
			UpdateLabel();
			if (sendCallback)
				m_OnValueChanged.Invoke(m_Text);
		}

		private void UpdateLabel()
		{
			if (m_TextComponent != null)
				m_TextComponent.text = m_ContentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
			if (m_Placeholder != null)
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
				return;
			if (!m_HasFocus)
				m_Caret = m_Text.Length;
			m_HasFocus = true;
		}

		public void DeactivateInputField()
		{
			if (!m_HasFocus)
				return;
			m_HasFocus = false;
			m_OnDidEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData) => ActivateInputField();
		public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();

		protected override void OnDisable()
		{
			DeactivateInputField();
		}

		public void MoveTextEnd(bool shift) { m_Caret = m_Text.Length; }
		public void MoveTextStart(bool shift) { m_Caret = 0; }

		// Stand-in only: focuses the field and types each character as the keyboard would,
		// through onValidateInput or the character validation, at the caret; a newline submits
		// and ends the edit, as Enter does in a single-line field.
		public void TypeText(string input)
		{
			ActivateInputField();
			if (!m_HasFocus || input == null)
				return;
			foreach (char ch in input)
			{
				if (ch == '\n' || ch == '\r')
				{
					m_OnSubmit.Invoke(m_Text);
					DeactivateInputField();
					return;
				}
				Append(ch);
			}
		}

		protected virtual void Append(char input)
		{
			if (m_ReadOnly || char.IsSurrogate(input))
				return;
			if (onValidateInput != null)
				input = onValidateInput(m_Text, m_Caret, input);
			else if (m_CharacterValidation != CharacterValidation.None)
				input = Validate(m_Text, m_Caret, input);
			if (input == 0)
				return;
			if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit)
				return;
			int at = m_Caret;
			m_Text = m_Text.Insert(at, input.ToString());
			m_Caret = at + 1;
			UpdateLabel();
			m_OnValueChanged.Invoke(m_Text);
		}

		protected char Validate(string text, int pos, char ch)
		{
			switch (m_CharacterValidation)
			{
				case CharacterValidation.Integer:
					if (ch >= '0' && ch <= '9') return ch;
					if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
					return (char)0;
				case CharacterValidation.Decimal:
					if (ch >= '0' && ch <= '9') return ch;
					if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
					if ((ch == '.' || ch == ',') && !text.Contains(".") && !text.Contains(",")) return ch;
					return (char)0;
				case CharacterValidation.Alphanumeric:
					return char.IsLetterOrDigit(ch) && ch < 128 ? ch : (char)0;
				case CharacterValidation.Name:
					return char.IsLetter(ch) || ch == ' ' || ch == '\'' || ch == '-' ? ch : (char)0;
				case CharacterValidation.EmailAddress:
					return char.IsLetterOrDigit(ch) || "@.!#$%&'*+-/=?^_`{|}~".IndexOf(ch) >= 0 ? ch : (char)0;
			}
			return ch;
		}
	}
}
