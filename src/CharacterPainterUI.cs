/*
 * A single panel instance registers itself in Initialize, wires its buttons and hides. The static
 * Open then shows it and takes input focus. Close, by its button or Escape, hands focus back to
 * Map. Each paint button sends a Paint message over the current network, carrying whatever the
 * three fields hold.
 */
using Networking;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Character Painter's panel: sets or removes the big or small outfit colour, with the RGB
/// typed into the three fields (0-255).
/// </summary>
internal sealed class CharacterPainterUI : MonoBehaviour, IInitializable
{
    [SerializeField] private InputField redField;
    [SerializeField] private InputField greenField;
    [SerializeField] private InputField blueField;

    [SerializeField] private Button setBigButton;
    [SerializeField] private Button setSmallButton;
    [SerializeField] private Button removeBigButton;
    [SerializeField] private Button removeSmallButton;
    [SerializeField] private Button closeButton;

    /// <summary>
    /// Set only by Initialize, so Open needs Initialize to have run first; until then this is null.
    /// </summary>
    private static CharacterPainterUI getInstance;

    public void Initialize()
    {
        getInstance = this;

        setBigButton.onClick.AddListener(() => Send(Paint.Type.SetBig));
        setSmallButton.onClick.AddListener(() => Send(Paint.Type.SetSmall));
        removeBigButton.onClick.AddListener(() => Send(Paint.Type.RemoveBig));
        removeSmallButton.onClick.AddListener(() => Send(Paint.Type.RemoveSmall));
        closeButton.onClick.AddListener(() => Close());

        gameObject.SetActive(false);
    }

    internal static void Open()
    {
        getInstance.gameObject.SetActive(true);
        InputHandler.Focus = typeof(CharacterPainterUI);
    }

    private void Close()
    {
        InputHandler.Focus = typeof(Map);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Unity calls Update only on an active object, so Escape closes only an open panel.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            Close();
    }

    /// <summary>
    /// ByteParseFast adds each character's distance from '0' and cuts the sum to a byte, so "300"
    /// gives 44 and an empty field gives 0. Remove requests carry the typed colour too.
    /// </summary>
    private void Send(Paint.Type request)
    {
        CameraScript.CurrentNetwork.SendMessage(new Paint()
        {
            Request = request,
            Color = new RGB()
            {
                R = Utils.ByteParseFast(redField.text),
                G = Utils.ByteParseFast(greenField.text),
                B = Utils.ByteParseFast(blueField.text)
            }
        });
    }
}
