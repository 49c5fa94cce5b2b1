// The game world part of the scene: map grid, pools, HUD, menus and the camera.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static partial class Scene
{
	/// <summary>
	/// Set at the end of BuildWorld. The inventory's exit listener reads it only when clicked, by
	/// which time it is filled.
	/// </summary>
	static CameraScript cameraScript;

	static void BuildWorld(Transform root)
	{
		GameObject grid = Obj("Grid", root);
		grid.AddComponent<Grid>();
		GameObject tilemap = Obj("Tilemap", grid.transform);
		tilemap.AddComponent<Tilemap>();
		tilemap.AddComponent<TilemapRenderer>();

		GameObject globalLight = Obj("GlobalLight", root);
		globalLight.AddComponent<Light2D>().lightType = Light2D.LightType.Global;
		Light2D pointLight = Obj("BasePointLight", globalLight.transform).AddComponent<Light2D>();
		pointLight.lightType = Light2D.LightType.Point;
		pointLight.pointLightOuterRadius = 3;
		// the template of the entities' lights stays off, so the world's light level (NewTick) reaches the global light
		pointLight.gameObject.SetActive(false);
		// LightContainer gets the same inactive template as EntityPool.
		Set(Add(globalLight, "LightContainer"), "BasePointLight", pointLight);

		Set(Add(Obj("EntityPool", root), "EntityPool"), "basePointLight", pointLight);
		Add(Obj("Particles", root), "ParticleHandler");

		GameObject volume = Obj("GlobalVolume", root);
		Volume v = volume.AddComponent<Volume>();
		// The profile is made in code, with the vignette override active.
		VolumeProfile profile = ScriptableObject.CreateInstance<VolumeProfile>();
		profile.Add<Vignette>(true);
		v.sharedProfile = profile;
		volume.AddComponent<PostEffects>();

		GameObject input = Obj("InputHandler", root);
		Component inputHandler = Add(input, "InputHandler");

		Canvas canvas = MakeCanvas("GameCanvas", root);
		Transform c = canvas.transform;
		canvas.gameObject.AddComponent<PartyManager>();

		// Built first so that its Update (hiding it each frame) runs before the panels' that show it; drawn on top below.
		BuildEquipmentTooltip(c);
		BuildSidebar(c);
		BuildChat(c, inputHandler);
		BuildInventory(c);
		BuildItemSelection(c);
		BuildPause(c);
		BuildOptions(c);
		BuildSkillTree(c);
		BuildVault(c);
		BuildPainter(c);
		BuildPlayerTooltip(c);
		BuildQuestPopup(c);
		BuildSkillTooltip(c);
		// Moved to the end so it is drawn above every panel built after it.
		c.Find("EquipmentTooltip").SetAsLastSibling();
		// HeldItem follows the tooltip, so a held item is drawn above it.
		Add(Img("HeldItem", c, 0, 0, 80, 80, false).gameObject, "HeldItemHandler");
		// The loading overlay is added last among the canvas children, so it covers everything
		// else.
		BuildLoading(c);

		// The camera starts last, once the loading overlay and the panels it needs have started.
		GameObject cam = Obj("Main Camera", root, 0, 0);
		// The camera sits at local z = -1, in front of the world at z = 0.
		cam.transform.localPosition = new Vector3(0, 0, -1);
		cam.tag = "MainCamera";
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 7;
		cam.AddComponent<AudioListener>();
		cam.AddComponent<FPS>();
		CameraScript script = cam.AddComponent<CameraScript>();
		Set(script, "input", inputHandler);
		Shader shader = Shader.Find("Sprites/Default");
		// Each material is its own instance of the one shader, so changing one leaves the other
		// two alone.
		Set(script, "StaticMaterial", new Material(shader) { name = "StaticMaterial" });
		Set(script, "GameEntityMaterial", new Material(shader) { name = "GameEntityMaterial" });
		Set(script, "PlayerMaterial", new Material(shader) { name = "PlayerMaterial" });
		cameraScript = script;
	}

	static void BuildSidebar(Transform c)
	{
		Transform s = Img("SidebarHolder", c, 760, 0, 400, Height).transform;

		GameObject minimap = UI("Minimap", s, 0, 330, 380, 380);
		minimap.AddComponent<RectMask2D>();
		RawImage output = UI("MinimapOutput", minimap.transform, 0, 0, 100, 100).AddComponent<RawImage>();
		output.raycastTarget = false;
		Set(minimap.AddComponent<MinimapHandler>(), "output", output);

		GameObject health = UI("HealthBar", s, 0, 100, 380, 36);
		Image healthIndicator = Img("HealthIndicator", health.transform, 0, 0, 380, 36, false);
		healthIndicator.color = Color.green;
		Tmp("HealthText", health.transform, 0, 0, 380, 36, string.Empty);
		Add(health, "HealthBarManager");

		GameObject mana = UI("ManaBar", s, 0, 55, 380, 36);
		Img("ManaIndicator", mana.transform, 0, 0, 380, 36, false).color = Color.blue;
		Tmp("ManaText", mana.transform, 0, 0, 380, 36, string.Empty);
		List<Image> skillIndicators = new List<Image>();
		for (int i = 0; i < 5; i++)
			skillIndicators.Add(Img("SkillIndicator" + i, mana.transform, -150 + i * 75, -45, 48, 48, false));
		Set(mana.AddComponent<ManaBarManager>(), "skillIndicators", skillIndicators);

		GameObject level = UI("LevelBar", s, 0, -40, 380, 24);
		Img("LevelIndicator", level.transform, 0, 0, 380, 24, false).color = Color.yellow;
		Tmp("LevelText", level.transform, 0, 0, 380, 24, string.Empty);
		level.AddComponent<LevelBarManager>();

		// Stats: held pointer with Left Alt shows the panel
		Image statsButton = Img("StatsButton", s, 160, -40, 40, 40);
		StatsButtonHandler stats = statsButton.gameObject.AddComponent<StatsButtonHandler>();
		// The stats panel is a child of the canvas, not the sidebar, so it is placed by canvas
		// position.
		GameObject statsPanel = Img("StatsPanel", c, 450, 0, 300, 320, false).gameObject;
		string[] statNames = { "Attack", "Defense", "Speed", "Dexterity", "Vitality", "Wisdom", "Evasion" };
		for (int i = 0; i < statNames.Length; i++)
			Tmp(statNames[i] + "Text", statsPanel.transform, 0, 120 - i * 40, 280, 36, statNames[i] + ": 0");
		statsPanel.SetActive(false);
		stats.background = statsPanel;
		PointerEvents pointer = statsButton.gameObject.AddComponent<PointerEvents>();
		pointer.Down = stats.PointerDown;
		pointer.Up = stats.PointerUp;

		// Equipment panel (pivot at its top), the four slots, the interact button and the bag slots
		GameObject equipment = Img("Equipment", s, 0, -100, 370, 100).gameObject;
		((RectTransform)equipment.transform).pivot = new Vector2(0.5f, 1);
		// Changing the pivot moves the rect, so the position is set again. The top edge then sits
		// at y = -100.
		equipment.transform.localPosition = new Vector3(0, -100, 0);
		string[] slots = { "WeaponSlot", "GarmentSlot", "RingSlot", "OtherSlot" };
		for (int i = 0; i < slots.Length; i++)
			Img(slots[i], equipment.transform, -120 + i * 80, -50, 70, 70);
		Button allUse = Btn("AllUseButton", equipment.transform, 0, -170, 200, 50, null);
		Txt("AllUseButtonText", allUse.transform, 0, 0, 200, 50, string.Empty);
		Txt("AllUseButtonTooltip", equipment.transform, 0, -120, 360, 40, string.Empty);
		Add(UI("ContainerDisplay", equipment.transform, -120, -140, 320, 160), "GenericInventory");

		// Players nearby
		GameObject list = UI("PlayerList", s, 0, -420, 380, 200);
		PlayerListHandler players = list.AddComponent<PlayerListHandler>();
		Image[] images = new Image[6];
		TextMeshProUGUI[] names = new TextMeshProUGUI[6];
		for (int i = 0; i < 6; i++)
		{
			// This copy stops every listener from seeing the final value of i.
			int index = i;
			// There are two columns at x = -95 and 95, with i / 2 giving the row: y = 60, 0 or
			// -60. For example, i = 5 gives (95, -60).
			images[i] = Img("PlayerListEntry" + i, list.transform, -95 + (i % 2) * 190, 60 - (i / 2) * 60, 180, 50);
			images[i].gameObject.AddComponent<Button>().onClick.AddListener(() => players.PlayerClicked(index));
			names[i] = Tmp("PlayerListName" + i, images[i].transform, 20, 0, 130, 40, string.Empty);
			// Entries start hidden until there are players to list.
			images[i].gameObject.SetActive(false);
		}
		Set(players, "images", images);
		Set(players, "names", names);
	}

	static void BuildChat(Transform c, Component inputHandler)
	{
		GameObject chat = Img("GameChat", c, -650, -280, 600, 360).gameObject;
		Txt("GameChatText", chat.transform, 0, 0, 560, 340, string.Empty);
		Img("GameChatScrollbar", chat.transform, 290, 0, 20, 360).gameObject.AddComponent<Scrollbar>();
		InputField chatInput = Field("ChatInput", c, -650, -490, 600, 40);
		Set(inputHandler, "gameChat", chat);
		Set(inputHandler, "chatInput", chatInput.gameObject);

		// RecentChat covers the same rectangle as GameChat.
		GameObject recent = UI("RecentChat", c, -650, -280, 600, 360);
		for (int i = 0; i < 5; i++)
			Tmp(i.ToString(), recent.transform, 0, -150 + i * 60, 580, 56, string.Empty).raycastTarget = true;
		recent.AddComponent<RecentChatHandler>();
	}

	static void BuildInventory(Transform c)
	{
		GameObject inventory = Img("InventoryDisplay", c, 0, 325, 1100, 560).gameObject;
		Component display = Add(inventory, "InventoryDisplay");
		Set(display, "keybindTip", Txt("InventoryKeybindTip", inventory.transform, 0, -500, 900, 40, "X: Drop   C: Vault   Middle click: Use").gameObject);
		Btn("InventoryExitButton", inventory.transform, 520, 240, 40, 40, "X", () => cameraScript.OnInventoryExit());
		inventory.SetActive(false);
	}

	static void BuildItemSelection(Transform c)
	{
		GameObject selection = UI("ItemSelection", c, 0, 0, 400, 400);
		ItemSelectionHandler handler = selection.AddComponent<ItemSelectionHandler>();
		string[] sections = { "TopSection", "TopRightSection", "BottomRightSection", "BottomSection", "BottomLeftSection", "TopLeftSection" };
		for (int i = 0; i < sections.Length; i++)
		{
			// Sections start at the top (π/2) and step 60° clockwise. i = 1 gives (129.9, 75), the
			// top right.
			float angle = Mathf.PI / 2 - i * Mathf.PI / 3;
			Image section = Img(sections[i], selection.transform, 150 * Mathf.Cos(angle), 150 * Mathf.Sin(angle), 110, 110, false);
			// "TopSection" becomes "TopItem", and so on for each section.
			Img(sections[i].Replace("Section", "Item"), section.transform, 0, 0, 80, 80, false);
			// The section's name is also the handler's field name.
			Set(handler, sections[i], section);
		}
	}

	static void BuildPause(Transform c)
	{
		GameObject pause = Img("PauseMenu", c, 0, 0, 500, 450).gameObject;
		PauseHandler handler = pause.AddComponent<PauseHandler>();
		Txt("PauseTitle", pause.transform, 0, 180, 400, 50, "Paused");
		Set(handler, "returnButton", Btn("ResumeButton", pause.transform, 0, 90, 350, 60, "Resume"));
		Set(handler, "optionsButton", Btn("PauseOptionsButton", pause.transform, 0, 10, 350, 60, "Options"));
		Set(handler, "inventoryButton", Btn("PauseInventoryButton", pause.transform, 0, -70, 350, 60, "Inventory"));
		Set(handler, "characterButton", Btn("CharacterSelectButton", pause.transform, 0, -150, 350, 60, "Character Select"));
	}

	static void BuildOptions(Transform c)
	{
		GameObject options = UI("Options", c, 0, 0, 1000, 800);
		OptionsHandler handler = options.AddComponent<OptionsHandler>();
		GameObject background = Img("OptionsBackground", options.transform, 0, 0, 1000, 800).gameObject;
		UI("OptionsContent", background.transform, 0, 0, 1000, 700);
		string[] tabs = { "General", "Controls", "Video", "Audio" };
		for (int i = 0; i < tabs.Length; i++)
		{
			// This per-pass copy lets each tab report its own name.
			string tab = tabs[i];
			Btn(tab + "Tab", background.transform, -330 + i * 200, 360, 180, 50, tab, () => handler.TabButtonPressed(tab));
		}
		Btn("OptionsExitButton", background.transform, 470, 370, 40, 40, "X", handler.ExitButtonPressed);
	}

	/// <summary>
	/// A family's position in these arrays is its column in the tree.
	/// </summary>
	static readonly string[] DeceiverTree = { "Evasion", "Disguise", "Confuse", "Teleport", "Clone", "Daze", "DDex", "DWis", "DDef", "DMp", "DSpd", "DVit", "DAtk", "DHp" };
	static readonly string[] HunterTree = { "PowerArrow", "Slow", "Paralyze", "Multishot" };

	static void BuildSkillTree(Transform c)
	{
		GameObject tree = Img("SkillTree", c, 0, 0, 1500, 950).gameObject;
		SkillTreeUI ui = tree.AddComponent<SkillTreeUI>();
		GameObject deceiver = UI("DecieverHolder", tree.transform, 0, -20, 1400, 800);
		GameObject hunter = UI("HunterHolder", tree.transform, 0, -20, 1400, 800);
		foreach (SkillTree.SkillType type in Enum.GetValues(typeof(SkillTree.SkillType)))
		{
			string name = type.ToString();
			// For example, "Slow2" gives family "Slow" and rank 2. Rank comes from the last
			// character alone.
			string family = name.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
			int rank = name[name.Length - 1] - '0';
			int column = Array.IndexOf(DeceiverTree, family);
			GameObject holder = deceiver;
			float spacing = 95;
			if (column < 0)
			{
				// Anything not in the Deceiver tree goes to the Hunter holder. Paralyze shares
				// Slow's column.
				column = Array.IndexOf(HunterTree, family == "Paralyze" ? "Slow" : family);
				holder = hunter;
				spacing = 250;
			}
			// Columns are centred on x = 0. With the Hunter's 3 columns and 250 spacing,
			// PowerArrow lands at -250 and Slow at 0. Rank 1 is at y = 320, with each further rank
			// 105 lower.
			int columns = holder == deceiver ? DeceiverTree.Length : HunterTree.Length - 1;
			Image node = Img(name, holder.transform, (column - (columns - 1) / 2f) * spacing, 320 - (rank - 1) * 105, 70, 70);
			node.gameObject.AddComponent<Button>();
			// All ranks of a family share one icon.
			Img("SkillIcon", node.transform, 0, 0, 56, 56, false).sprite = Art("Sprites/Skills/" + family);
			node.gameObject.AddComponent<SkillNode>();
		}
		// The Hunter tree starts hidden, so the Deceiver tree is the one shown.
		hunter.SetActive(false);
		Set(ui, "DecieverHolder", deceiver);
		Set(ui, "HunterHolder", hunter);
		Set(ui, "skillPointCounter", Tmp("SkillPointCounter", tree.transform, 0, 430, 500, 50, "Skill Points: 0"));
		Set(ui, "lockedSprite", Art("Sprites/SkillLocked"));
		Set(ui, "closeButton", Btn("SkillTreeCloseButton", tree.transform, 710, 435, 50, 50, "X"));
		tree.SetActive(false);
	}

	static void BuildVault(Transform c)
	{
		GameObject vault = Img("VaultDisplay", c, 0, 0, 1000, 1000).gameObject;
		Component display = Add(vault, "VaultDisplay");
		Transform v = vault.transform;
		TMP_InputField search = Img("VaultSearchField", v, 0, 440, 500, 50).gameObject.AddComponent<TMP_InputField>();
		Tmp("VaultSearchText", search.transform, 0, 0, 480, 50, string.Empty);
		Set(display, "searchField", search);
		Set(display, "closeButton", Btn("VaultCloseButton", v, 470, 470, 40, 40, "X"));
		Set(display, "leftButton", Btn("VaultLeftButton", v, -300, -60, 100, 50, "<"));
		Set(display, "rightButton", Btn("VaultRightButton", v, 300, -60, 100, 50, ">"));
		Set(display, "lockedSprite", Art("Sprites/VaultLocked"));
		vault.SetActive(false);
	}

	static void BuildPainter(Transform c)
	{
		GameObject painter = Img("CharacterPainter", c, 0, 0, 600, 420).gameObject;
		painter.AddComponent<MouseDragBehavior>();
		Component ui = Add(painter, "CharacterPainterUI");
		Transform t = painter.transform;
		Txt("PainterTitle", t, 0, 170, 500, 50, "Character Painter");
		string[] colours = { "red", "green", "blue" };
		for (int i = 0; i < colours.Length; i++)
		{
			// "red" becomes the "Red" label, and the field name "redField" matches
			// CharacterPainterUI's field.
			string label = char.ToUpper(colours[i][0]) + colours[i].Substring(1);
			Txt("Painter" + label + "Label", t, -180, 100 - i * 55, 150, 40, label);
			Set(ui, colours[i] + "Field", Field("Painter" + label + "Field", t, 40, 100 - i * 55, 250, 40));
		}
		Set(ui, "setBigButton", Btn("SetBigColorButton", t, -140, -80, 260, 45, "Set Big Colour"));
		Set(ui, "setSmallButton", Btn("SetSmallColorButton", t, 140, -80, 260, 45, "Set Small Colour"));
		Set(ui, "removeBigButton", Btn("RemoveBigColorButton", t, -140, -140, 260, 45, "Remove Big Colour"));
		Set(ui, "removeSmallButton", Btn("RemoveSmallColorButton", t, 140, -140, 260, 45, "Remove Small Colour"));
		Set(ui, "closeButton", Btn("PainterCloseButton", t, 275, 185, 40, 40, "X"));
	}

	static void BuildPlayerTooltip(Transform c)
	{
		GameObject tooltip = Img("PlayerTooltip", c, 0, 0, 260, 420).gameObject;
		Component handler = tooltip.AddComponent<PlayerTooltip>();
		Transform t = tooltip.transform;
		Set(handler, "nameText", Txt("PlayerTooltipName", t, 0, 180, 240, 40, string.Empty));
		Set(handler, "playerSprite", Img("PlayerTooltipSprite", t, 0, 110, 80, 80, false));
		string[] buttons = { "teleport", "message", "block", "trade", "gamble", "lock" };
		for (int i = 0; i < buttons.Length; i++)
		{
			string label = char.ToUpper(buttons[i][0]) + buttons[i].Substring(1);
			// "teleport" gives TeleportButton and the field "teleportButton". Rows run from y = 40
			// down in steps of 45.
			Set(handler, buttons[i] + "Button", Btn(label + "Button", t, 0, 40 - i * 45, 220, 40, label));
		}
	}

	static void BuildQuestPopup(Transform c)
	{
		GameObject popup = Img("QuestPopup", c, 765, -650, 380, 120, false).gameObject;
		QuestPopup quest = popup.AddComponent<QuestPopup>();
		quest.QuestText = Tmp("QuestText", popup.transform, 0, 25, 360, 50, string.Empty);
		// The bar starts 0 wide, matching the "0%" text.
		quest.StatusBar = (RectTransform)Img("StatusBar", popup.transform, 0, -30, 0, 27.5f, false).transform;
		quest.StatusText = Tmp("StatusText", popup.transform, 0, -30, 335, 27.5f, "0%");
	}

	static void BuildSkillTooltip(Transform c)
	{
		GameObject tooltip = Img("SkillTooltip", c, 0, 0, 600, 250, false).gameObject;
		SkillTooltipHandler handler = tooltip.AddComponent<SkillTooltipHandler>();
		Transform t = tooltip.transform;
		Set(handler, "icon", Img("SkillTooltipIcon", t, -240, 70, 80, 80, false));
		Set(handler, "label", Tmp("SkillTooltipName", t, 40, 90, 480, 40, string.Empty));
		Set(handler, "typeCost", Tmp("SkillTooltipCost", t, 40, 45, 480, 36, string.Empty));
		Set(handler, "description", Tmp("SkillTooltipDescription", t, 0, -50, 560, 120, string.Empty));
		tooltip.SetActive(false);
	}

	static void BuildEquipmentTooltip(Transform c)
	{
		Transform t = Img("EquipmentTooltip", c, 0, 0, 450, 560, false).transform;
		Tmp("Name", t, 40, 245, 340, 40, string.Empty);
		Img("Image", t, -180, 245, 60, 60, false);
		Img("LevelBackground", t, 0, 200, 400, 24, false);
		Img("LevelProgressBar", t, 0, 200, 395, 20, false);
		Txt("LevelText", t, 0, 200, 400, 24, string.Empty);
		Txt("Description", t, 0, 140, 420, 80, string.Empty);
		Img("Divider", t, 0, 95, 420, 4, false);
		string[] lines = { "Shots", "Damage", "RateOfFire", "Range", "StatBoosts", "Tips", "Usable", "ExtData" };
		// Lines stack downward with a 5 gap, each centred in its own height. Shots is centred at
		// 55, Damage at 20, and StatBoosts (90 high) at -115.
		float y = 70;
		foreach (string line in lines)
		{
			float h = line == "StatBoosts" || line == "ExtData" ? 90 : 30;
			Txt(line, t, 0, y - h / 2, 420, h, line == "Tips" ? "Middle click to use" : string.Empty);
			y -= h + 5;
		}
		// The handler is added after its named children exist.
		t.gameObject.AddComponent<EquipmentTooltipHandler>();
	}

	static void BuildLoading(Transform c)
	{
		Image black = Img("LoadingScreen", c, 0, 0, Width, Height);
		black.color = Color.black;
		Img("whiteBG", black.transform, 0, 0, Width, Height).color = Color.white;
		Txt("WorldNameText", black.transform, 0, 0, 1200, 100, string.Empty);
		black.gameObject.AddComponent<LoadingHandler>();
	}
}
