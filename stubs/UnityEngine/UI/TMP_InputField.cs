// Stand-in for the Unity engine (TMPro): TMP_InputField holding its text, handing typed characters to its validator, and TMP_InputValidator.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	[Serializable]
	public abstract class TMP_InputValidator : ScriptableObject
	{
		public abstract char Validate(ref string text, ref int pos, char ch);
	}

	public class TMP_InputField : Selectable
	{
		public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SelectionEvent : UnityEvent<string> { }

		[SerializeField] protected TMP_Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private int m_CharacterLimit;
		[SerializeField] private CharacterValidation m_CharacterValidation = CharacterValidation.None;
		[SerializeField] private ContentType m_ContentType = ContentType.Standard;
		[SerializeField] private TMP_InputValidator m_InputValidator;
		[SerializeField] private bool m_ReadOnly;
		[SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
		[SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		private int m_StringPosition;
		private bool m_HasFocus;

		public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
		public Graphic placeholder { get => m_Placeholder; set => m_Placeholder = value; }
		public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = Math.Max(0, value); }
		public CharacterValidation characterValidation { get => m_CharacterValidation; set => m_CharacterValidation = value; }
		public ContentType contentType { get => m_ContentType; set { m_ContentType = value; UpdateLabel(); } }
		public TMP_InputValidator inputValidator { get => m_InputValidator; set => m_InputValidator = value; }
		public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
		public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
		public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
		public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
		public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }
		public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public OnValidateInput onValidateInput;
		public bool isFocused => m_HasFocus;
		public int caretPosition { get => m_StringPosition; set => m_StringPosition = Mathf.Clamp(value, 0, m_Text.Length); }
		public int stringPosition { get => m_StringPosition; set => caretPosition = value; }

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
			m_StringPosition = Mathf.Clamp(m_StringPosition, 0, m_Text.Length);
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
				m_StringPosition = m_Text.Length;
			m_HasFocus = true;
		}

		public void DeactivateInputField(bool clearSelection = false)
		{
			if (!m_HasFocus)
				return;
			m_HasFocus = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			m_OnSelect.Invoke(m_Text);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			m_OnDeselect.Invoke(m_Text);
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
		}

		public void MoveTextEnd(bool shift) { m_StringPosition = m_Text.Length; }
		public void MoveTextStart(bool shift) { m_StringPosition = 0; }

		// Stand-in only: focuses the field and types each character as the keyboard would, handing
		// it to onValidateInput or the character validation (a CustomValidator's inputValidator
		// edits the text itself, as in TextMeshPro); a newline submits and ends the edit.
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
			int insertionPosition = m_StringPosition;
			if (onValidateInput != null)
				input = onValidateInput(m_Text, insertionPosition, input);
			else if (m_CharacterValidation == CharacterValidation.CustomValidator)
			{
				input = Validate(m_Text, insertionPosition, input);
				if (input == 0)
					return;
				UpdateLabel();
				m_OnValueChanged.Invoke(m_Text);
				return;
			}
			else if (m_CharacterValidation != CharacterValidation.None)
				input = Validate(m_Text, insertionPosition, input);
			if (input == 0)
				return;
			if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit)
				return;
			m_Text = m_Text.Insert(insertionPosition, input.ToString());
			m_StringPosition = insertionPosition + 1;
			UpdateLabel();
			m_OnValueChanged.Invoke(m_Text);
		}

		protected char Validate(string text, int pos, char ch)
		{
			switch (m_CharacterValidation)
			{
				case CharacterValidation.CustomValidator:
					if (m_InputValidator == null)
						return ch;
					char result = m_InputValidator.Validate(ref text, ref pos, ch);
					m_Text = text;
					m_StringPosition = Mathf.Clamp(pos, 0, m_Text.Length);
					return result;
				case CharacterValidation.Digit:
					return ch >= '0' && ch <= '9' ? ch : (char)0;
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
