/*
 * Runs the character-creation panel, where a grid of class buttons can expand one class into a
 * detail card. Start caches every child whose name contains "Button" together with its starting
 * local position. ButtonClicked records the chosen button, places the detail widgets at its
 * position, fills in its description and equipment, and switches animation on. While animating is
 * set, Update moves the panel toward the expanded layout if a button is selected, or back to the
 * grid if not. OnCreateClicked reads the selected button to choose the character and starts
 * loading the game.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class CreationHandler : MonoBehaviour {

    public Text classDescription;
    public Button createCharacterButton;
    public Image equipmentBackground;

    public Button closeSelectionButton;
    public Button closeWindowButton;

    /// <summary>
    /// Keyed by GameObject name, so two children with the same name would make Add in Start throw.
    /// </summary>
    private readonly Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();
    /// <summary>
    /// Home positions that the collapse branch of Update returns each class button to.
    /// </summary>
    private readonly Dictionary<string, Vector3> buttonPositions = new Dictionary<string, Vector3>();

    public CharacterSelectionHandler SelectionHandler;

    /// <summary>
    /// Null means no class is expanded; Update picks its branch from this.
    /// </summary>
    Transform selected;

    /// <summary>
    /// Stays true after OnSelectionExit so the collapse can play; only OnCloseWindow clears it,
    /// after which Update does nothing.
    /// </summary>
    bool animating;

    void Start() {
        // GetComponentsInChildren also returns this object's own Transform, so its name is tested
        // too.
        var items = GetComponentsInChildren<Transform>().Where(transform => transform.gameObject.name.Contains("Button"));
        foreach (var item in items) {
            buttons.Add(item.gameObject.name, item.gameObject);
            buttonPositions.Add(item.gameObject.name, item.transform.localPosition);
        }
    }

    void Update() {
        if (!animating) return;

        if (selected != null) {
            Utils.ChangeUIAlpha(closeWindowButton.gameObject, -7.5f);

            Utils.AnimateMoveLocal(selected, Vector2.zero);
            Utils.AnimateSizeDelta(selected, new Vector2(400, 300), 7.5f);

            // First throws if the button has no Image named "Icon"; ClassText below works the same
            // way.
            Transform icon = selected.GetComponentsInChildren<Image>().First(child => child.name == "Icon").transform;
            Utils.AnimateMoveLocal(icon, new Vector2(0, 105));

            Transform classText = selected.GetComponentsInChildren<Text>().First(child => child.name == "ClassText").transform;
            Utils.AnimateMoveLocal(classText, new Vector2(0, 60));

            Utils.ChangeUIAlpha(classDescription, 7.5f);
            Utils.AnimateMoveLocal(classDescription, new Vector2(0, 30));

            Utils.ChangeUIAlpha(equipmentBackground, 7.5f);
            Utils.AnimateMoveLocal(equipmentBackground, new Vector2(0, -30));

            Utils.ChangeUIAlpha(closeSelectionButton.gameObject, 7.5f);
            Utils.AnimateMoveLocal(closeSelectionButton, new Vector2(175, 125));

            // Clicks on the close button are turned on only once its alpha reads exactly 1.
            if (Utils.GetUIColor(closeSelectionButton).a == 1)
                closeSelectionButton.GetComponent<Image>().raycastTarget = true;

            Utils.ChangeUIAlpha(createCharacterButton.gameObject, 7.5f, false);
            Utils.ChangeUIAlpha(createCharacterButton.GetComponentInChildren<Text>(), 7.5f, false);
            Utils.AnimateMoveLocal(createCharacterButton, new Vector2(0, -105));

            if (Utils.GetUIColor(createCharacterButton).a == 1)
                createCharacterButton.GetComponent<Image>().raycastTarget = true;

            // Every class button except the selected one is faded.
            foreach (var item in buttons.Where(item => item.Key != selected.gameObject.name))
                Utils.ChangeUIAlpha(item.Value, -7.5f);
        } else {
            Utils.ChangeUIAlpha(closeWindowButton.gameObject, 7.5f);

            Utils.ChangeUIAlpha(classDescription, -7.5f);
            Utils.ChangeUIAlpha(equipmentBackground, -7.5f);

            Utils.ChangeUIAlpha(closeSelectionButton.gameObject, -7.5f);
            Utils.AnimateMoveLocal(closeSelectionButton, Vector2.zero);
            closeSelectionButton.GetComponent<Image>().raycastTarget = false;

            Utils.ChangeUIAlpha(createCharacterButton.gameObject, -7.5f, false);
            Utils.ChangeUIAlpha(createCharacterButton.GetComponentInChildren<Text>(), -7.5f, false);
            createCharacterButton.GetComponent<Image>().raycastTarget = false;

            foreach (var item in buttons) {
                Utils.ChangeUIAlpha(item.Value, 7.5f);
                Utils.AnimateSizeDelta(item.Value, new Vector2(150, 150));
                // Only buttons moved away from home, in practice the one that was expanded, get
                // their position, icon and text reset.
                if (item.Value.transform.localPosition != buttonPositions[item.Value.name]) {
                    Utils.AnimateMoveLocal(item.Value.transform, buttonPositions[item.Value.name]);

                    Transform icon = item.Value.GetComponentsInChildren<Image>().First(child => child.name == "Icon").transform;
                    Utils.AnimateMoveLocal(icon, new Vector2(0, 14.31f));

                    Transform classText = item.Value.GetComponentsInChildren<Text>().First(child => child.name == "ClassText").transform;
                    Utils.AnimateMoveLocal(classText, new Vector2(0, -40f));
                }
            }
        }
    }

    public void ButtonClicked(string buttonName) {
        foreach (var item in buttons)
            item.Value.GetComponent<Button>().interactable = false;

        selected = buttons[buttonName].transform;
        // The chained assignment starts all four detail widgets at the clicked button's position,
        // so Update moves them outward from there.
        classDescription.transform.localPosition = equipmentBackground.transform.localPosition = closeSelectionButton.transform.localPosition = createCharacterButton.transform.localPosition = selected.localPosition;
        // buttonName must be a key in both buttons and CharacterDescriptions, or a
        // KeyNotFoundException is thrown.
        classDescription.text = ClassData.CharacterDescriptions[buttonName].Description;
        // Passing true includes inactive images. Only Simple images are toggled: Ring and Artifact
        // always stay on, plus the images named after this class's Weapon and Garment.
        foreach (var image in equipmentBackground.GetComponentsInChildren<Image>(true).Where(image => image.type == Image.Type.Simple))
            image.gameObject.SetActive(image.gameObject.name == "Ring" ||
                image.gameObject.name == "Artifact" ||
                image.gameObject.name == ClassData.CharacterDescriptions[buttonName].Weapon.ToString() ||
                image.gameObject.name == ClassData.CharacterDescriptions[buttonName].Garment.ToString());
        animating = true;
        closeWindowButton.interactable = false;
    }

    /// <summary>
    /// Clearing selected makes Update run its collapse branch on the following frames.
    /// </summary>
    public void OnSelectionExit() {
        selected = null;
        closeWindowButton.interactable = true;
        foreach (var item in buttons)
            item.Value.GetComponent<Button>().interactable = true;
    }

    public void OnCloseWindow() => animating = false;

    public void OnCreateClicked() {
        // Removes every "Button" from the name, so a button named FooButton looks up "Foo";
        // selected must be set, so this relies on a prior ButtonClicked.
        InterSceneData.CharacterId = TitleScreenController.GameData.id2type_object[selected.gameObject.name.Replace("Button", "")];
        InterSceneData.NewCharacter = true;
        StartCoroutine(SelectionHandler.LoadGame());
    }
}
