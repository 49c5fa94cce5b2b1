/*
 * Shows a one-button dialog. Open sets the header, body and button label, and wires the button to
 * the caller's callback followed by Close. OnResult reuses the dialog to show a server Result,
 * swaps the message for its entry in the conversion map given to Open when a key matches, and
 * makes the button a plain Close. Return or the interact key clicks the button.
 */
using Networking;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

internal sealed class QuickDialog : BaseDialog, IInitializable
{
	public Button CloseButton;

	public UnityEngine.UI.Text HeaderText;

	public Button Button1;
	public TextMeshProUGUI Button1Text;
	public TextMeshProUGUI mainText;
	private Dictionary<string, string> resultConversions;

	// Singleton accessor
	internal static QuickDialog GetInstance;



	public void Initialize()
	{
		// Set GetInstance
		if (GetInstance == null)
		{
			GetInstance = this;
		}
		else if (GetInstance != this)
		{
			Debug.LogWarning("Only one QuickDialog should be active at once");
		}


		CloseButton.onClick.AddListener(() =>
		{
			Close();
		});


		gameObject.SetActive(false);
	}

	protected override void Update()
	{
		// Replaces BaseDialog.Update: Enter or the configured interact key triggers Button1's
		// listeners.
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(OptionsHandler.GetKeyCode("interactKey")))
		{
			Button1.onClick.Invoke();
		}
	}

	internal void Open(string Header, string Dialog, string ButtonText, UnityAction callback, Dictionary<string, string> results = null)
	{
		Open();

		HeaderText.text = Header;
		mainText.text = Dialog;
		Button1Text.text = ButtonText;

		resultConversions = results;

		// Clears listeners from any earlier use so callbacks don't stack; the caller's callback
		// runs before Close.
		Button1.onClick.RemoveAllListeners();
		Button1.onClick.AddListener(callback);
		Button1.onClick.AddListener(() => { Close(); });
	}
	internal void OnResult(Result packet)
	{
		Open();

		string message = packet.Message;
		// Unmatched messages are shown unchanged, and the map stays set until the next Open.
		if (resultConversions != null && resultConversions.TryGetValue(packet.Message, out string converted))
			message = converted;

		mainText.text = message;
		Button1Text.text = "Close";

		Button1.onClick.RemoveAllListeners();
		Button1.onClick.AddListener(() =>
		{
			Close();
		});
	}

	internal override void Close()
	{
		// Clears the button listeners so a stale callback cannot fire on a later open.
		Button1.onClick.RemoveAllListeners();

		base.Close();
	}
}
