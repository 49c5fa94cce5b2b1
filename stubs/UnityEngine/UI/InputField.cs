// Stand-in for the Unity engine (UnityEngine.UI): InputField holding its text and focus, taking typed characters and firing onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		private int m_CaretPosition;
		private bool m_HasFocus;

		public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public bool isFocused => m_HasFocus;

		public string text
		{
			get => m_Text;
			set
			{
				value = value ?? string.Empty;
				if (m_Text == value)
					return;
				m_Text = value;
				m_CaretPosition = Mathf.Clamp(m_CaretPosition, 0, m_Text.Length);
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		/// <summary>
		/// Focus is set at once here; Unity's InputField only flags activation and takes focus in
		/// its next LateUpdate.
		/// </summary>
		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
				return;
			if (!m_HasFocus)
				m_CaretPosition = m_Text.Length;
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

		/// <summary>
		/// shift is ignored here; Unity extends the selection with it.
		/// </summary>
		public void MoveTextEnd(bool shift) { m_CaretPosition = m_Text.Length; }

		// Stand-in only: focuses the field and types each character at the caret, as the keyboard
		// would.
		public void TypeText(string input)
		{
			ActivateInputField();
			if (!m_HasFocus || input == null)
				return;
			foreach (char ch in input)
			{
				m_Text = m_Text.Insert(m_CaretPosition, ch.ToString());
				m_CaretPosition++;
				m_OnValueChanged.Invoke(m_Text);
			}
		}
	}
}
