/*
 * Login dialog that checks credentials with an account web service and passes them to the title
 * screen controller on success. TryLogin runs as a coroutine started by the login button or the
 * Return key, and the dialog's buttons stay disabled until the reply arrives. Open resets the
 * fields and buttons and closes the register dialog.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

sealed class LoginDialog : BaseDialog, IInitializable
{
    [SerializeField] private Button closeButton;
    [SerializeField] private Button loginButton;
    [SerializeField] private Button registerButton;

    [SerializeField] private InputField usernameField;
    [SerializeField] private InputField passwordField;

    [SerializeField] private Toggle rememberToggle;

    [SerializeField] private TextMeshProUGUI errorText;

    [SerializeField] private TitleScreenController controller;

    /// <summary>
    /// Set by the first instance to run Initialize; later instances only log a warning.
    /// </summary>
    internal static LoginDialog GetInstance;

    public void Initialize()
    {
        if (GetInstance == null)
            GetInstance = this;
        else
            Debug.LogWarning("Only one LoginDialog should be active at once");

        closeButton.onClick.AddListener(() =>
        {
            Close();
        });

        loginButton.onClick.AddListener(() =>
        {
            StartCoroutine(TryLogin());
        });

        registerButton.onClick.AddListener(() =>
        {
            Close();
            RegisterDialog.getInstance.Open();
        });

        gameObject.SetActive(false); //start with it closed
    }

    protected override void Update()
    {
        // Invoke skips the interactable check, so Return does nothing while a login is pending.
        if (Input.GetKeyDown(KeyCode.Return) && loginButton.interactable)
            loginButton.onClick.Invoke();
    }

    private IEnumerator TryLogin()
    {
        // Disabling all three buttons blocks a second request, and also closing or switching
        // dialogs, while a request is in flight.
        loginButton.interactable = false;
        closeButton.interactable = false;
        registerButton.interactable = false;

        using UnityWebRequest request = UnityWebRequest.Get("http://" + (CameraScript.IP ?? "203.0.113.10") + ":3000/account/verify?username=" + UnityWebRequest.EscapeURL(usernameField.text)
            + "&password=" + Utils.GetHashSha256(passwordField.text, usernameField.text.ToUpperInvariant()));
        // The password is sent only as the output of Utils.GetHashSha256 with the upper-cased
        // username. The same call is repeated on success, so the controller receives exactly the
        // value that was sent.
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            errorText.text = "Cannot access Reign of Gilgor servers.";
        }
        else
        {
            // A reply containing an Error tag counts as a refusal; the tags are stripped and the
            // remaining text is shown as the message.
            if (request.downloadHandler.text.Contains("<Error>"))
            {
                string error = request.downloadHandler.text.Replace("<Error>", string.Empty);
                error = error.Replace("</Error>", string.Empty);
                errorText.text = error;
            }
            else
            {
                controller.OnLoginComplete(usernameField.text, Utils.GetHashSha256(passwordField.text, usernameField.text.ToUpperInvariant()), rememberToggle.isOn);
                Close();
            }
        }

        // Reached on every outcome and re-enables the buttons; on success the dialog has already
        // closed.
        loginButton.interactable = true;
        closeButton.interactable = true;
        registerButton.interactable = true;
    }

    internal override void Open()
    {
        base.Open();

        RegisterDialog.getInstance.Close();

        // Clears the inputs and re-enables the buttons, so a reopened dialog never shows a
        // previous attempt or stays locked.
        GetInstance.usernameField.text = string.Empty;
        GetInstance.passwordField.text = string.Empty;
        GetInstance.loginButton.interactable = true;
        GetInstance.closeButton.interactable = true;
        GetInstance.registerButton.interactable = true;
    }
}
