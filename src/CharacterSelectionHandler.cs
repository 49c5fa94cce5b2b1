/*
 * Builds the title screen's character list from account data fetched over HTTP. Each enable, once
 * the controller is initialized, requests the account; the XML reply sets the silver shown by the
 * header, fills in the user name, and adds one clickable row per character plus "Create Character"
 * rows up to the account's slot limit. The selections list and maxChars are shared by OnXml,
 * AddCreateButton, the scroll handler and BuySlot, so a purchased slot appends a row and pushes
 * the buy button down. Picking a character stores its id, fades the title screen out and switches
 * scenes.
 */
using System.Xml.XPath;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System;
using System.IO;
using System.Text;
using System.Linq;

public class CharacterSelectionHandler : MonoBehaviour
{
    /// <summary>
    /// Offset of the first row below the top of the mask: a row's y is index * -50 - 25, so row 0
    /// sits at -25 and row 2 at -125.
    /// </summary>
    private const ushort DISTANCE_FROM_HEADER = 25;
    /// <summary>
    /// Scroll-limit unit. The row spacing of 50 is written out separately elsewhere.
    /// </summary>
    private const int MOVE_AMOUNT = 50;

    /// <summary>
    /// The decoded UTF-8 byte order mark. Its length is how many characters GetData cuts from the
    /// start of every successful reply before parsing.
    /// </summary>
    private static readonly string byteOrderMarkUtf8 = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());

    public Sprite CharacterBackground;
    public Text Header;
    /// <summary>
    /// Holds the header text containing $USER, captured on the first OnXml, so later reloads
    /// substitute into the template rather than an already-filled name.
    /// </summary>
    private string headerTemplate;
    public TitleScreenController Controller;
    public RectTransform BuyCharacterSlotButton;
    public Canvas CharacterCreationCanvas;
    public Text ErrorText;
    public RectMask2D SelectionsMask;

    /// <summary>
    /// Created in Start. OnXml sets it from the reply, and OnSlotPurchase reads it for the silver
    /// check.
    /// </summary>
    private SilverDisplay silverDisplay;
    private SilverDisplay buySlotSilverDisplay;
    private readonly List<GameObject> selections = new List<GameObject>();
    /// <summary>
    /// Account slot limit from the reply. BuySlot raises it by one on success.
    /// </summary>
    private int maxChars;

    private void Start()
    {
        // Shows the fixed slot price of 1000 on the buy button, matching the check in
        // OnSlotPurchase.
        buySlotSilverDisplay = new SilverDisplay(BuyCharacterSlotButton, TitleScreenController.GameData, new Vector2(190, 0));
        buySlotSilverDisplay.SetScale(0.4f, 0.4f);
        buySlotSilverDisplay.SetAmount(1000, false);

        silverDisplay = new SilverDisplay(Header.transform, TitleScreenController.GameData, new Vector2(-300, 0));
    }

    private void OnEnable()
    {
        // Refetches on every enable, so returning to this canvas rebuilds the list from fresh
        // server data.
        if (Controller.initialized)
            StartCoroutine(GetData());
    }

    private IEnumerator GetData()
    {
        using UnityWebRequest request = UnityWebRequest.Get("http://" + (CameraScript.IP ?? "203.0.113.10") + ":3000/account/verify?username=" + InterSceneData.Username + "&password=" + InterSceneData.Password);
        // The coroutine resumes only when the response or a failure arrives, so OnXml runs at
        // least one frame later.
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            ErrorText.text = "Cannot access Reign of Gilgor servers.";
        }
        else if (request.downloadHandler.text.Contains("<Error>"))
        {
            // Strips the tags and keeps the server's message text for display.
            string error = request.downloadHandler.text.Replace("<Error>", string.Empty);
            error = error.Replace("</Error>", string.Empty);
            ErrorText.text = error;
        }
        else
        {
            // Assumes the reply starts with a byte order mark: that many leading characters are
            // dropped whatever they are.
            StringReader textReader = new StringReader(request.downloadHandler.text.Remove(0, byteOrderMarkUtf8.Length));
            this.OnXml(XElement.Load(textReader));
        }
    }

    private void Update()
    {
        float axis = Input.GetAxis("Mouse ScrollWheel");
        if (axis != 0 && selections.Count > 0)
        {
            // The step is scaled by 150: an axis value of 0.1 gives 15 units. A positive axis
            // moves entries down.
            float moveAmount = Input.GetAxis("Mouse ScrollWheel") * 150;

            // A step that would take the first entry below -50 or the buy button above -400 (-8 *
            // 50) is discarded whole, not clamped. For example, with the first entry at -25 a step
            // of 30 gives -55, so nothing moves.
            if ((selections.First().transform as RectTransform).anchoredPosition.y - moveAmount < -MOVE_AMOUNT || BuyCharacterSlotButton.anchoredPosition.y - moveAmount > -8 * MOVE_AMOUNT)
                return;

            foreach (GameObject g in selections)
                GameObjectUtils.Move(g, g.transform.position.x, g.transform.position.y - moveAmount, 0);

            // The buy button moves with the rows so it stays directly below the last one.
            GameObjectUtils.Move(BuyCharacterSlotButton.gameObject, BuyCharacterSlotButton.gameObject.transform.position.x, BuyCharacterSlotButton.gameObject.transform.position.y - moveAmount, 0);
        }
    }

    /// <summary>
    /// Expects Silver, Name, and a Chars element with a maxNumChars attribute. Each Char needs an
    /// id attribute and ObjectType and Level children.
    /// </summary>
    internal void OnXml(XElement xml)
    {
        silverDisplay.SetAmount(Utils.IntParseFast(xml.Element("Silver").Value), false);

        maxChars = Utils.IntParseFast(xml.Element("Chars").Attribute("maxNumChars").Value);

        headerTemplate = headerTemplate ?? Header.text;
        Header.text = headerTemplate.Replace("$USER", xml.Element("Name").Value);
        // Destroy takes effect later in the frame, so the list is also cleared to drop the old
        // rows, create rows included, before rebuilding.
        selections.ForEach(selection => Destroy(selection));
        selections.Clear();
        // "//Char" is an absolute XPath, so it matches Char elements anywhere in the document, not
        // only under Chars.
        XElement[] chars = xml.Element("Chars").XPathSelectElements("//Char").ToArray();

        ColorBlock buttonColor = BuyCharacterSlotButton.GetComponent<Button>().colors;

        int row = 0;
        foreach (XElement charElement in chars)
        {
            // The object is named by the character id. The click handler parses that name back
            // into a ushort.
            GameObject selection = new GameObject(charElement.Attribute("id").Value);
            RectTransform selectionRect = selection.AddComponent<RectTransform>();
            selectionRect.SetParent(SelectionsMask.transform);
            selectionRect.anchorMin = new Vector2(0.5f, 1);
            selectionRect.anchorMax = new Vector2(0.5f, 1);
            // Post-increment: the first character lands at -25 and the second at -75.
            selectionRect.anchoredPosition = new Vector2(0, (row++ * -50) - DISTANCE_FROM_HEADER);
            selectionRect.sizeDelta = new Vector2(500, 44);

            Image background = selection.AddComponent<Image>();
            background.type = Image.Type.Sliced;
            background.sprite = CharacterBackground;

            Button button = selection.AddComponent<Button>();
            button.onClick.AddListener(() => this.OnSelection(Utils.UShortParseFast(selection.name)));
            button.onClick.AddListener(() => AudioHandler.PlaySound("Fantasy/Special Click 03", 0.33f));

            button.colors = buttonColor;

            GameObject icon = new GameObject("icon");
            Image image = icon.AddComponent<Image>();
            icon.transform.SetParent(selection.transform);
            icon.transform.localPosition = new Vector2(-185, 0);
            (icon.transform as RectTransform).sizeDelta = new Vector2(24, 24);

            GameObject nameText = new GameObject("nameText");
            nameText.transform.SetParent(selection.transform);
            nameText.transform.localPosition = new Vector2(-40, 0);

            Text text = nameText.AddComponent<Text>();
            GameFonts.Configure(text, TextAnchor.MiddleLeft, 12);
            (nameText.transform as RectTransform).sizeDelta = new Vector2(250, 20);

            // An unparsable or unknown object type leaves the icon and label empty, but the row
            // stays clickable.
            if (ushort.TryParse(charElement.Element("ObjectType").Value, out ushort objectType) && TitleScreenController.GameData.objects.ContainsKey(objectType))
            {
                ObjectDescription description = TitleScreenController.GameData.objects[objectType];
                image.sprite = description.Textures[0];
                text.text = "Level " + charElement.Element("Level").Value + " " + description.Name;
            }

            GameObjectUtils.SetScale(selection, 1, 1, 0);
            this.selections.Add(selection);
        }

        // Fills the remaining slots: with 2 characters and a limit of 4, rows 2 and 3 become
        // create buttons. With no free slot, the buy button is not repositioned here.
        for (int i = chars.Length; i < maxChars; i++)
            AddCreateButton(i);
    }

    /// <summary>
    /// index is the row position. The row goes at index * -50 - 25 and the buy button moves one row
    /// lower.
    /// </summary>
    private void AddCreateButton(int index)
    {
        GameObject characterCreationSelection = new GameObject("CreateCharacterButton" + (index + 1));
        RectTransform characterCreationRect = characterCreationSelection.AddComponent<RectTransform>();
        characterCreationRect.SetParent(SelectionsMask.transform);
        characterCreationRect.anchorMin = new Vector2(0.5f, 1);
        characterCreationRect.anchorMax = new Vector2(0.5f, 1);
        characterCreationRect.sizeDelta = new Vector2(500, 44);
        characterCreationRect.anchoredPosition = new Vector2(0, (index * -50) - DISTANCE_FROM_HEADER);

        Image characterCreationBackground = characterCreationSelection.AddComponent<Image>();
        characterCreationBackground.type = Image.Type.Sliced;
        characterCreationBackground.sprite = this.CharacterBackground;

        Button characterCreationButton = characterCreationSelection.AddComponent<Button>();
        characterCreationButton.onClick.AddListener(() => { this.Controller.SwipeRightTo(this.CharacterCreationCanvas); });
        characterCreationButton.onClick.AddListener(() => { AudioHandler.PlaySound("Fantasy/Special Click 03", 0.33f); });

        characterCreationButton.colors = BuyCharacterSlotButton.GetComponent<Button>().colors;

        GameObject nameText = new GameObject("text");
        nameText.transform.SetParent(characterCreationSelection.transform);
        nameText.transform.localPosition = Vector2.zero;

        Text text = nameText.AddComponent<Text>();
        GameFonts.Configure(text, TextAnchor.MiddleCenter, 12);
        (nameText.transform as RectTransform).sizeDelta = new Vector2(250, 20);

        text.text = "Create Character";

        GameObjectUtils.SetScale(characterCreationSelection, 1, 1, 0);
        this.selections.Add(characterCreationSelection);

        // For index 3 the button lands at -225.
        BuyCharacterSlotButton.anchoredPosition = new Vector2(0, ((index + 1) * -50) - DISTANCE_FROM_HEADER);
    }

    private void OnSelection(ushort id)
    {
        InterSceneData.CharacterId = id;
        // Runs on the Controller, so the coroutine is unaffected if this handler's object is
        // deactivated during the swipe.
        this.Controller.StartCoroutine(LoadGame());
    }

    internal IEnumerator LoadGame()
    {
        Controller.SwipeRightTo(Controller.BlankCanvas);

        // Lowers the stars' children alpha by 7.5 each frame until it reaches zero. Only then does
        // it wait for the swipe to finish.
        while (Controller.Stars.color.a > 0)
        {
            yield return null;
            Utils.ChangeChildrenUIAlpha(Controller.Stars.gameObject, -7.5f);
        }

        while (Controller.Moving)
            yield return null;

        // The title scene is hidden before the game world is shown.
        InterSceneData.TitleScene.SetActive(false);
        InterSceneData.GameWorldScene.SetActive(true);
    }

    public void OnSlotPurchase()
    {
        // Uses the locally shown silver; the server still decides in BuySlot.
        if (silverDisplay.GetAmount() < 1000)
        {
            buySlotSilverDisplay.SetTextColor(Color.red);
            ErrorText.text = "Insufficient Silver";
            return;
        }

        StartCoroutine(BuySlot());
    }

    private IEnumerator BuySlot()
    {
        using var request = UnityWebRequest.Get("http://" + (CameraScript.IP ?? "203.0.113.10") + ":3000/account/purchaseCharSlot?username=" + InterSceneData.Username + "&password=" + InterSceneData.Password);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            // Expects an Image on this same GameObject, which is tinted red on any failure.
            gameObject.GetComponent<Image>().color = Color.red;
            ErrorText.text = request.error;
        }
        else if (request.downloadHandler.text.Contains("<Error>"))
        {
            string error = request.downloadHandler.text.Replace("<Error>", string.Empty);
            error = error.Replace("</Error>", string.Empty);
            gameObject.GetComponent<Image>().color = Color.red;
            ErrorText.text = error;
        }
        else if (request.downloadHandler.text.Contains("Success"))
        {
            // With a limit of 4 this becomes 5, and a create row is added at index 4 (-225),
            // moving the buy button to -275. The shown silver is not updated.
            maxChars++;
            AddCreateButton(maxChars - 1);
        }
        else
        {
            gameObject.GetComponent<Image>().color = Color.red;
            ErrorText.text = "An unknown error has occurred...";
        }
    }
}
