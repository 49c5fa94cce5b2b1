/*
 * Registers an account from the title screen. The confirm button, or Return while it is clickable,
 * starts TryRegister. TryRegister checks that both passwords match, disables both buttons, and
 * sends the username with Utils.GetHashSha256 of the password and upper-cased username to the
 * account server. An <Error> reply shows its inner text, a reply containing Success hands the name
 * and hash to the TitleScreenController and closes, and any other reply shows a generic error.
 * Open clears the fields and re-enables the buttons.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

internal sealed class RegisterDialog : BaseDialog, IInitializable
{
	[SerializeField]
	private Button closeButton;
	[SerializeField]
	private Button confirmButton;

	[SerializeField]
	private InputField usernameField;
	[SerializeField]
	private InputField passwordField;
	[SerializeField]
	private InputField password2Field;

	[SerializeField]
	private Toggle rememberToggle;

	[SerializeField]
	private TextMeshProUGUI errorText;

	[SerializeField]
	private TitleScreenController controller;

	internal static RegisterDialog getInstance;

	public void Initialize()
	{
		// Set GetInstance
		if (getInstance == null)
		{
			getInstance = this;
		}
		else
		{
			Debug.LogWarning("Only one LoginDialog should be active at once");
		}

		closeButton.onClick.AddListener(() =>
		{
			Close();
		});
		confirmButton.onClick.AddListener(() =>
		{
			StartCoroutine(TryRegister());
		});

		gameObject.SetActive(false);
	}

	protected override void Update()
	{
		if (Input.GetKeyDown(KeyCode.Return) && confirmButton.interactable)
		{
			confirmButton.onClick.Invoke();
		}
	}

	private IEnumerator TryRegister()
	{
		// On a mismatch it shows an error and sends nothing.
		if (password2Field.text != passwordField.text)
		{
			errorText.SetText("Passwords do not match.");
			yield break;
		}

		// The buttons stay disabled until the reply is handled, which blocks a second request or
		// closing mid-request.
		confirmButton.interactable = false;
		closeButton.interactable = false;

		using UnityWebRequest request = UnityWebRequest.Get("http://" + (CameraScript.IP ?? "203.0.113.10") + ":3000/account/register?username=" + UnityWebRequest.EscapeURL(usernameField.text) + "&password=" + UnityWebRequest.EscapeURL(Utils.GetHashSha256(passwordField.text, usernameField.text.ToUpperInvariant())));
		yield return request.SendWebRequest();

		if (request.isNetworkError || request.isHttpError)
		{
			errorText.SetText("Cannot access Reign of Gilgor servers.");
		}
		else if (request.downloadHandler.text.Contains("<Error>"))
		{
			// Strips both tags so only the message between them is shown.
			string error = request.downloadHandler.text.Replace("<Error>", string.Empty);
			error = error.Replace("</Error>", string.Empty);

			errorText.SetText(error);
		}
		else if (request.downloadHandler.text.Contains("Success"))
		{
			// Passes the same hash that was sent, along with the state of the remember toggle.
			controller.OnLoginComplete(usernameField.text, Utils.GetHashSha256(passwordField.text, usernameField.text.ToUpperInvariant()), rememberToggle.isOn);

			Close();
		}
		else
		{
			errorText.SetText("An unknown error has occurred.");
		}

		// Runs after every reply; only the password mismatch exits before it.
		confirmButton.interactable = true;
		closeButton.interactable = true;
	}

	internal override void Open()
	{
		base.Open();

		usernameField.text = string.Empty;
		passwordField.text = string.Empty;
		password2Field.text = string.Empty;
		confirmButton.interactable = true;
		closeButton.interactable = true;
	}
}
