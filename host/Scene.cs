// The one scene of the game, built in code: what the scripts look up and the inspector would fill.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static partial class Scene
{
	public static GameObject TitleScreen { get; private set; }
	public static GameObject GameWorld { get; private set; }

	/// <summary>The game's scene: roots TitleScreen (shown) and GameWorld (hidden until a character is picked).</summary>
	public static void BuildGame()
	{
		// UI input needs an EventSystem, so it is the first root made.
		Root("EventSystem", true).AddComponent<EventSystem>();
		BuildPrefabs();

		GameObject audio = Root("AudioHandler", true);
		// All four sources loop. They go on before AudioHandler, so they are already on the object
		// when that component is added.
		for (int i = 0; i < 4; i++)
			audio.AddComponent<AudioSource>().loop = true;
		audio.AddComponent<AudioHandler>();

		// ErrorCanvas has no parent, so it stays visible whichever of TitleScreen or GameWorld is
		// shown. Its two texts start empty.
		Canvas error = MakeCanvas("ErrorCanvas", null);
		Txt("ErrorTitle", error.transform, 0, 80, 760, 60, string.Empty);
		Txt("ErrorText", error.transform, 0, -20, 760, 140, string.Empty);

		// Both roots are made inactive. Unity does not wake their components until activation, so
		// Set can fill every field first. Only TitleScreen is switched on, at the very end.
		TitleScreen = Root("TitleScreen", false);
		GameWorld = Root("GameWorld", false);
		BuildTitle(TitleScreen.transform);
		BuildWorld(GameWorld.transform);

		// The quick dialog has no parent root, so hiding TitleScreen or GameWorld never hides it.
		Canvas dialogs = MakeCanvas("DialogCanvas", null);
		BuildQuickDialog(dialogs.transform);

		// This must stay last so the title's components wake with every reference, including the
		// dialog canvases, already in place.
		TitleScreen.SetActive(true);
	}

	/// <summary>
	/// Every title panel comes from here, so each one fills Width by Height and carries the same
	/// "Movable" tag.
	/// </summary>
	static GameObject Movable(string name, Canvas canvas)
	{
		GameObject panel = UI(name, canvas.transform, 0, 0, Width, Height);
		panel.tag = "Movable";
		return panel;
	}

	static void BuildTitle(Transform root)
	{
		Add(root.gameObject, "GameColors");
		TitleScreenController controller = root.gameObject.AddComponent<TitleScreenController>();

		GameObject grid = Obj("StarGrid", root);
		grid.AddComponent<Grid>();
		GameObject stars = Obj("Stars", grid.transform, -20, -20);
		Tilemap starMap = stars.AddComponent<Tilemap>();
		stars.AddComponent<TilemapRenderer>();
		StarRandomizer randomizer = stars.AddComponent<StarRandomizer>();
		randomizer.Tile = new TileBase[] { Resources.Load<TileBase>("Tiles/Star0"), Resources.Load<TileBase>("Tiles/Star1"), Resources.Load<TileBase>("Tiles/Star2") };
		controller.Stars = starMap;

		// LoadingCanvas is the only title canvas made with the flag set.
		Canvas start = MakeCanvas("StartCanvas", root, false);
		Canvas select = MakeCanvas("CharacterSelectCanvas", root, false);
		Canvas creation = MakeCanvas("CharacterCreationCanvas", root, false);
		Canvas blank = MakeCanvas("BlankCanvas", root, false);
		Canvas credits = MakeCanvas("CreditCanvas", root, false);
		Canvas loading = MakeCanvas("LoadingCanvas", root, true);
		// These two are filled by field name, so the strings must match the controller's fields
		// exactly.
		Set(controller, "startCanvas", start);
		Set(controller, "loadingCanvas", loading);
		controller.CharacterSelectCanvas = select;
		controller.CharacterCreationCanvas = creation;
		controller.BlankCanvas = blank;
		controller.CreditCanvas = credits;

		// Start: the login state, Login/Logout and Play
		Transform p = Movable("StartPanel", start).transform;
		Txt("TitleText", p, 0, 300, 900, 120, "Reign of Gilgor").gameObject.AddComponent<HeaderColor>().Speed = 0.5f;
		Tmp("LoggedInText", p, 0, 120, 600, 40, "Logged out");
		// The login button gets no listener here; its label is a separate TMP child,
		// "LoginButtonText".
		Button login = Btn("LoginButton", p, 0, 30, 300, 60, null);
		Tmp("LoginButtonText", login.transform, 0, 0, 300, 60, "Login");
		Button play = Btn("PlayButton", p, 0, -60, 300, 60, null, controller.OnPlay);
		Tmp("PlayButtonText", play.transform, 0, 0, 300, 60, "Play");
		Btn("CreditsButton", p, 0, -150, 300, 60, "Credits", () => controller.SwipeLeftTo(credits));

		// Credits
		p = Movable("CreditsPanel", credits).transform;
		Tmp("CreditsText", p, 0, 100, 900, 300, "Reign of Gilgor\nArt by FENROREX");
		TextMeshProUGUI link = Tmp("CreditsLink", p, 0, -100, 600, 40, "<link=\"https://example.com/\">example.com</link>");
		// TMP text must be a raycast target for Hyperlink to get the pointer click on the link.
		link.raycastTarget = true;
		link.gameObject.AddComponent<Hyperlink>();
		Btn("CreditsBackButton", p, 0, -300, 300, 60, "Back", () => controller.SwipeRightTo(start));

		// Loading
		p = Movable("LoadingPanel", loading).transform;
		Tmp("LoadingText", p, 0, 40, 1200, 60, string.Empty);
		Tmp("LoadingSubtext", p, 0, -30, 1200, 40, string.Empty);

		// Blank (between the title and the world)
		Movable("BlankPanel", blank);

		// Selection is built first because the creation panel needs its handler.
		CharacterSelectionHandler selection = BuildCharacterSelect(select, controller, start, creation);
		BuildCharacterCreation(creation, controller, select, selection);

		// Login and register dialogs
		Canvas dialogs = MakeCanvas("TitleDialogCanvas", root);
		BuildLoginDialog(dialogs.transform, controller);
		BuildRegisterDialog(dialogs.transform, controller);
	}

	static CharacterSelectionHandler BuildCharacterSelect(Canvas select, TitleScreenController controller, Canvas start, Canvas creation)
	{
		GameObject panel = Movable("CharacterSelectPanel", select);
		panel.AddComponent<Image>().raycastTarget = false;
		CharacterSelectionHandler handler = panel.AddComponent<CharacterSelectionHandler>();
		Transform p = panel.transform;
		handler.Controller = controller;
		handler.CharacterCreationCanvas = creation;
		handler.CharacterBackground = Art("Sprites/CharacterBackground");
		handler.Header = Txt("Header", p, 0, 380, 800, 60, "$USER's Characters");
		handler.ErrorText = Txt("CharacterErrorText", p, 0, -430, 800, 40, string.Empty);
		GameObject mask = UI("Selections", p, 0, 0, 560, 700);
		handler.SelectionsMask = mask.AddComponent<RectMask2D>();
		Button buy = Btn("BuySlotButton", mask.transform, 0, -75, 500, 44, "Buy Character Slot", handler.OnSlotPurchase);
		RectTransform buyRect = (RectTransform)buy.transform;
		// The anchors move to the top centre of the mask, so the earlier centred position is
		// replaced. The button ends up 75 below the mask's top edge.
		buyRect.anchorMin = buyRect.anchorMax = new Vector2(0.5f, 1);
		buyRect.anchoredPosition = new Vector2(0, -75);
		handler.BuyCharacterSlotButton = buyRect;
		Btn("SelectBackButton", p, -800, 450, 200, 60, "Back", () => controller.SwipeLeftTo(start));
		return handler;
	}

	static void BuildCharacterCreation(Canvas creation, TitleScreenController controller, Canvas select, CharacterSelectionHandler selection)
	{
		Transform p = Movable("CharacterCreationPanel", creation).transform;
		GameObject classes = UI("ClassSelection", p, 0, 0, 800, 600);
		CreationHandler handler = classes.AddComponent<CreationHandler>();
		handler.SelectionHandler = selection;
		Transform c = classes.transform;

		// The class cards: every child with "Button" in its name is a card (CreationHandler.Start)
		string[] cards = { "HunterButton", "WizardButton", "WarriorButton", "DeceiverButton" };
		string[] names = { "Hunter", "Wizard", "Warrior", "Deceiver" };
		for (int i = 0; i < cards.Length; i++)
		{
			string card = cards[i];
			// The closure captures the per-pass copy `card`, so each card reports its own name.
			// The cards sit at x = -270, -90, 90 and 270.
			Button button = Btn(card, c, -270 + i * 180, 0, 150, 150, null, () => handler.ButtonClicked(card));
			Img("Icon", button.transform, 0, 14.31f, 64, 64, false).sprite = Art("Sprites/Players");
			Txt("ClassText", button.transform, 0, -40, 140, 30, names[i]);
		}

		handler.classDescription = Txt("ClassDescription", c, 0, 0, 380, 60, string.Empty);
		// Alpha 0 hides the text without deactivating it.
		handler.classDescription.color = new Color(1, 1, 1, 0);

		Image equipment = Img("EquipmentBackground", c, 0, 0, 300, 60, false);
		equipment.type = Image.Type.Sliced;
		equipment.color = new Color(1, 1, 1, 0);
		string[] slots = { "Bow", "Staff", "Dagger", "Sword", "Katana", "Wand", "Robe", "Leather", "Armor", "Ring", "Artifact" };
		for (int i = 0; i < slots.Length; i++)
		{
			// Slots 0-5 (weapons) share x = -90, 6-8 (garments) x = -30, Ring x = 30 and Artifact
			// x = 90.
			Image slot = Img(slots[i], equipment.transform, i < 6 ? -90 : i < 9 ? -30 : i == 9 ? 30 : 90, 0, 50, 50, false);
			slot.type = Image.Type.Simple;
		}
		handler.equipmentBackground = equipment;

		handler.createCharacterButton = Btn("Create", c, 0, 0, 200, 50, "Create", handler.OnCreateClicked);
		handler.closeSelectionButton = Btn("CloseSelection", c, 0, 0, 40, 40, "X", handler.OnSelectionExit);
		// Create and close start fully transparent and take no clicks. The `true` also finds a
		// label on an inactive child.
		foreach (Button b in new[] { handler.createCharacterButton, handler.closeSelectionButton })
		{
			Image image = b.GetComponent<Image>();
			image.color = new Color(1, 1, 1, 0);
			image.raycastTarget = false;
			b.GetComponentInChildren<Text>(true).color = new Color(1, 1, 1, 0);
		}

		// Back resets the creation state before swiping back to the selection canvas.
		handler.closeWindowButton = Btn("CreationBackButton", p, -800, 450, 200, 60, "Back", () =>
		{
			handler.OnCloseWindow();
			controller.SwipeLeftTo(select);
		});
	}

	static void BuildLoginDialog(Transform parent, TitleScreenController controller)
	{
		GameObject dialog = Img("LoginDialog", parent, 0, 0, 600, 450).gameObject;
		dialog.AddComponent<MouseDragBehavior>();
		// Components like this one are added by type name, and every Set below fills a field by
		// its name.
		Component login = Add(dialog, "LoginDialog");
		Transform d = dialog.transform;
		Txt("LoginTitle", d, 0, 180, 500, 50, "Login");
		Txt("usernameLabel", d, -200, 100, 150, 40, "Username");
		Set(login, "usernameField", Field("usernameField", d, 60, 100, 350, 40));
		Txt("passwordLabel", d, -200, 40, 150, 40, "Password");
		Set(login, "passwordField", Field("passwordField", d, 60, 40, 350, 40));
		Set(login, "rememberToggle", MakeToggle("rememberToggle", d, -150, -20, "Remember me"));
		Set(login, "errorText", Tmp("LoginErrorText", d, 0, -70, 550, 40, string.Empty));
		Set(login, "loginButton", Btn("LoginSubmitButton", d, -120, -150, 200, 50, "Login"));
		Set(login, "registerButton", Btn("RegisterButton", d, 120, -150, 200, 50, "Register"));
		Set(login, "closeButton", Btn("LoginCloseButton", d, 270, 195, 40, 40, "X"));
		Set(login, "controller", controller);
		// Both login dialogs start hidden.
		dialog.SetActive(false);
	}

	static void BuildRegisterDialog(Transform parent, TitleScreenController controller)
	{
		GameObject dialog = Img("RegisterDialog", parent, 0, 0, 600, 500).gameObject;
		dialog.AddComponent<MouseDragBehavior>();
		Component register = Add(dialog, "RegisterDialog");
		Transform d = dialog.transform;
		Txt("RegisterTitle", d, 0, 210, 500, 50, "Register");
		Txt("usernameLabel", d, -200, 130, 150, 40, "Username");
		Set(register, "usernameField", Field("usernameField", d, 60, 130, 350, 40));
		Txt("passwordLabel", d, -200, 70, 150, 40, "Password");
		Set(register, "passwordField", Field("passwordField", d, 60, 70, 350, 40));
		Txt("password2Label", d, -200, 10, 150, 40, "Confirm");
		Set(register, "password2Field", Field("password2Field", d, 60, 10, 350, 40));
		Set(register, "rememberToggle", MakeToggle("rememberToggle", d, -150, -50, "Remember me"));
		Set(register, "errorText", Tmp("RegisterErrorText", d, 0, -110, 550, 40, string.Empty));
		Set(register, "confirmButton", Btn("RegisterSubmitButton", d, 0, -180, 250, 50, "Register"));
		Set(register, "closeButton", Btn("RegisterCloseButton", d, 270, 220, 40, 40, "X"));
		Set(register, "controller", controller);
		dialog.SetActive(false);
	}

	static void BuildQuickDialog(Transform parent)
	{
		GameObject dialog = Img("QuickDialog", parent, 0, 0, 700, 400).gameObject;
		dialog.AddComponent<MouseDragBehavior>();
		Component quick = Add(dialog, "QuickDialog");
		Transform d = dialog.transform;
		Set(quick, "HeaderText", Txt("QuickDialogHeader", d, 0, 160, 600, 50, string.Empty));
		Set(quick, "mainText", Tmp("QuickDialogText", d, 0, 20, 640, 200, string.Empty));
		Button button = Btn("QuickDialogButton", d, 0, -140, 300, 60, null);
		Set(quick, "Button1", button);
		Set(quick, "Button1Text", Tmp("QuickDialogButtonText", button.transform, 0, 0, 300, 60, string.Empty));
		Set(quick, "CloseButton", Btn("QuickDialogCloseButton", d, 320, 170, 40, 40, "X"));
		// The quick dialog starts hidden and is draggable like the title dialogs.
		dialog.SetActive(false);
	}
}
