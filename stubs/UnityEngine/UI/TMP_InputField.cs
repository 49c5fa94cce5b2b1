// Stand-in for the Unity engine (TMPro): TMP_InputField holding its text and focus, handing typed characters to its validator, and TMP_InputValidator.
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

		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private CharacterValidation m_CharacterValidation = CharacterValidation.None;
		[SerializeField] private TMP_InputValidator m_InputValidator;
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		private int m_StringPosition;
		private bool m_HasFocus;

		public CharacterValidation characterValidation { get => m_CharacterValidation; set => m_CharacterValidation = value; }
		public TMP_InputValidator inputValidator { get => m_InputValidator; set => m_InputValidator = value; }
		public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public bool isFocused => m_HasFocus;
		public int caretPosition { get => m_StringPosition; set => m_StringPosition = Mathf.Clamp(value, 0, m_Text.Length); }

		public string text
		{
			get => m_Text;
			set
			{
				value = value ?? string.Empty;
				if (m_Text == value)
					return;
				m_Text = value;
				m_StringPosition = Mathf.Clamp(m_StringPosition, 0, m_Text.Length);
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
				return;
			if (!m_HasFocus)
				m_StringPosition = m_Text.Length;
			m_HasFocus = true;
		}

		public void DeactivateInputField()
		{
			m_HasFocus = false;
		}

		public override void OnSelect(BaseEventData eventData) => ActivateInputField();
		public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();

		protected override void OnDisable()
		{
			DeactivateInputField();
		}

		// Stand-in only: focuses the field and types each character as the keyboard would.
		public void TypeText(string input)
		{
			ActivateInputField();
			if (!m_HasFocus || input == null)
				return;
			foreach (char ch in input)
				Append(ch);
		}

		// As TextMeshPro: with CharacterValidation.CustomValidator the inputValidator gets the text
		// and caret by reference and makes the edit itself; a returned 0 sends no onValueChanged.
		// Other validations are not modelled: the character is inserted at the caret.
		private void Append(char input)
		{
			if (m_CharacterValidation == CharacterValidation.CustomValidator && m_InputValidator != null)
			{
				string text = m_Text;
				int pos = m_StringPosition;
				char result = m_InputValidator.Validate(ref text, ref pos, input);
				m_Text = text;
				m_StringPosition = Mathf.Clamp(pos, 0, m_Text.Length);
				if (result == 0)
					return;
				m_OnValueChanged.Invoke(m_Text);
				return;
			}
			m_Text = m_Text.Insert(m_StringPosition, input.ToString());
			m_StringPosition++;
			m_OnValueChanged.Invoke(m_Text);
		}
	}
}
