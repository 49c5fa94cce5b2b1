/*
 * Test item handling in the world, each test on a new Hunter character: tooltips, moving items
 * between slots, using and dropping them, loot bags, quick equip, the vault, the blacksmith and
 * the painter. The helpers move the mouse onto a slot's position and hold a button for one frame.
 * A first click picks the item up and a second click on another slot puts it down. Results are
 * read from Me.Inventory, where 0 is the weapon slot and 2 the ring slot, and each numbered
 * backpack slot has the same index. Keys: T toggles the inventory, X drops, C sends to the vault,
 * LeftShift interacts and takes all, and Alpha3 opens quick equip.
 */
using System;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameFixture;

// Items: inventory, equipment, loot bags, quick equip, vault, blacksmith and painter, as a player handles them.
[Collection("Game")]
public class ItemTests
{
	static Player Me => GameFixture.Player;
	/// <summary>
	/// Gets a panel's child by its name, for example slot "6" of InventoryDisplay or "vault_0" of
	/// VaultDisplay.
	/// </summary>
	static GameObject Slot(string panel, string name) => Find(panel).transform.Find(name).gameObject;

	/// <summary>
	/// Two frames let the UI register the hover before a click or key, which is what the tooltip
	/// and the X and C keys act on.
	/// </summary>
	static void Point(GameObject o)
	{
		EngineLoop.SetMouse(o.transform.position);
		EngineLoop.Step(2);
	}

	static void ClickOn(GameObject o, int button = 0)
	{
		Point(o);
		EngineLoop.HoldMouse(button, 1);
		EngineLoop.Step(1);
	}

	/// <summary>
	/// Gives null for an empty slot. BaseItem.Name has no tier prefix, so it is "Ring of Health"
	/// where the tooltip shows "T1 Ring of Health".
	/// </summary>
	static string Item(int slot) => Me.Inventory[slot]?.BaseItem.Name;

	static void OpenInventory()
	{
		EngineLoop.PressKey(KeyCode.T);
		// Waits until the panels have finished sliding in, InventoryDisplay to y 325 and OtherSlot
		// to y -400 within 1, so that clicks land on the slots.
		Until(() => Math.Abs(Find("InventoryDisplay").transform.localPosition.y - 325) < 1 && Math.Abs(Find("OtherSlot").transform.localPosition.y + 400) < 1, 600, "inventory open");
	}

	static void CloseInventory()
	{
		EngineLoop.PressKey(KeyCode.T);
		Until(() => !Active("InventoryDisplay"), 600, "inventory closed");
	}

	/// <summary>
	/// Moves along x first, with A or D, until within 0.2, and then along y, with S or W, one frame
	/// at a time. For example, from (10.5, 12) to (14.5, 10.5) it holds D and then S. It fails
	/// after 600 frames.
	/// </summary>
	static void WalkTo(float x, float y)
	{
		for (int i = 0; i < 600; i++)
		{
			Position p = Me.RenderedPosition;
			float dx = x - p.X, dy = y - p.Y;
			if (Math.Abs(dx) < 0.2f && Math.Abs(dy) < 0.2f)
				return;
			EngineLoop.HoldKey(Math.Abs(dx) >= 0.2f ? (dx < 0 ? KeyCode.A : KeyCode.D) : (dy < 0 ? KeyCode.S : KeyCode.W), 1);
		}
		Assert.Fail("did not reach " + x + "," + y);
	}

	// Walks up to an NPC and presses the interact key.
	static void Interact(float x, float y, string name)
	{
		WalkTo(x, y);
		// The use button's tooltip names the NPC only once it is in reach, and only then is
		// LeftShift pressed.
		Until(() => Text("AllUseButtonTooltip") == name, 120, name + " offered");
		EngineLoop.PressKey(KeyCode.LeftShift);
	}

	[Fact]
	public void InventorySwapsDropsVaultsUsesAndShowsTheTooltip()
	{
		EnterWorld();
		OpenInventory();
		Point(Slot("InventoryDisplay", "6"));
		Assert.Equal("T1 Ring of Health", Text("Name"));
		Assert.Equal("A ring that strengthens its wearer.", Text("Description"));
		Assert.Contains("Health Points: <color=#DBDE64>20</color>", Text("StatBoosts"));

		ClickOn(Slot("InventoryDisplay", "6"));
		ClickOn(Slot("InventoryDisplay", "9"));
		Until(() => Item(9) == "Ring of Health" && Item(6) == null, 600, "swapped");

		// Wearing the ring raises the maximum, so the potion has health to give back.
		ClickOn(Slot("InventoryDisplay", "9"));
		ClickOn(Find("RingSlot"));
		Until(() => Me.MaxHP > Me.HP + 10, 600, "ring worn");
		// Mouse button 2 uses the potion in slot 4, which heals up to the maximum the ring raised.
		ClickOn(Slot("InventoryDisplay", "4"), 2);
		Until(() => Item(4) == null && Me.HP == Me.MaxHP, 300, "potion used");

		Point(Slot("InventoryDisplay", "5"));
		EngineLoop.PressKey(KeyCode.X);
		// The dropped potion appears as a Container entity with the potion in its first slot.
		Until(() => Item(5) == null && GameManager.GetInstance.Map.Entities.Values.OfType<Container>().Any(b => b.Inventory[0]?.BaseItem.Name == "Healing Potion"), 600, "dropped in a bag");
		Point(Slot("InventoryDisplay", "7"));
		EngineLoop.PressKey(KeyCode.C);
		Until(() => Item(7) == null, 600, "sent to the vault");
		CloseInventory();
	}

	[Fact]
	public void EquipmentMovesGearAndRefusesAnotherType()
	{
		EnterWorld();
		OpenInventory();
		ClickOn(Find("WeaponSlot"));
		ClickOn(Find("RingSlot"));
		// A weapon cannot go in the ring slot: after 30 frames the bow is still held, slot 0 still
		// lists it and ring slot 2 stays empty.
		EngineLoop.Step(30);
		Assert.True(Active("HeldItem"));
		Assert.Equal(("Short Bow", null), (Item(0), Item(2)));

		// The held bow is put in the empty backpack slot 10.
		ClickOn(Slot("InventoryDisplay", "10"));
		Until(() => Item(10) == "Short Bow" && Item(0) == null, 600, "bow to the backpack");
		ClickOn(Slot("InventoryDisplay", "7"));
		ClickOn(Find("RingSlot"));
		Until(() => Item(2) == "Ancient Ring" && Item(7) == null, 600, "ring worn");
		ClickOn(Slot("InventoryDisplay", "10"));
		ClickOn(Find("WeaponSlot"));
		Until(() => Item(0) == "Short Bow" && Item(10) == null, 600, "bow back");
		CloseInventory();
	}

	[Fact]
	public void LootBagClaimsAllOneOrADraggedItem()
	{
		EnterWorld();
		// Away from the bags that others leave at the spawn.
		WalkTo(18.5f, 6.5f);
		OpenInventory();
		// The three items are dropped one at a time, each waited on. The check after this loop
		// expects all three in one bag.
		foreach (string slot in new[] { "4", "5", "7" })
		{
			Point(Slot("InventoryDisplay", slot));
			EngineLoop.PressKey(KeyCode.X);
			Until(() => Me.Inventory[int.Parse(slot)] == null, 600, "dropped " + slot);
		}
		// Finds the bag under the player, within a squared distance of less than 1.
		Func<Container> bag = () => GameManager.GetInstance.Map.Entities.Values.OfType<Container>().FirstOrDefault(b => b.DistToPlayerSqr < 1);
		// It also waits for the third slot's item view, so the container panel is fully drawn
		// before it is clicked.
		Until(() => bag()?.Inventory.Count(i => i != null) == 3 && Find("ContainerDisplay").transform.Find("2/BaseItem(Clone)").gameObject.activeSelf, 600, "bag of three shown");

		// A click with Control held takes only that item, which goes to slot 4, the first free
		// slot.
		EngineLoop.Execute("keydown LeftControl");
		ClickOn(Slot("ContainerDisplay", "0"));
		EngineLoop.Execute("keyup LeftControl");
		Until(() => Item(4) == "Healing Potion" && bag().Inventory[0] == null, 600, "claimed one");

		ClickOn(Slot("ContainerDisplay", "1"));
		ClickOn(Slot("InventoryDisplay", "12"));
		Until(() => Item(12) == "Healing Potion" && bag().Inventory[1] == null, 600, "dragged one");

		// LeftShift takes the rest: the ring goes to slot 5, the next free slot, and the empty bag
		// disappears.
		EngineLoop.PressKey(KeyCode.LeftShift);
		Until(() => Item(5) == "Ancient Ring" && bag() == null, 600, "claimed all, bag gone");
		CloseInventory();
	}

	[Fact]
	public void QuickEquipPutsTheAimedItemOn()
	{
		EnterWorld();
		// Holding Alpha3 opens the wheel; with no ring worn it offers the backpack's two rings.
		EngineLoop.Execute("keydown Alpha3");
		EngineLoop.Step(2);
		Assert.True(Active("TopItem") && Active("TopRightItem") && !Active("BottomRightItem"));
		// Top holds the first ring of the backpack, top right the second.
		Position p = Me.RenderedPosition;
		// The mouse is aimed 2 right and 1.2 up of the player, at the top-right entry, which is
		// the Ancient Ring in slot 7. Ring of Health stays in slot 6.
		EngineLoop.SetMouse(CameraScript.self.WorldToScreenPoint(new Vector3(p.X + 2, p.Y + 1.2f, 0)));
		EngineLoop.Step(2);
		EngineLoop.Execute("keyup Alpha3");
		EngineLoop.Step(2);
		// Releasing the key closes the wheel at once; the equip itself is then waited for.
		Assert.False(Active("TopSection"));
		Until(() => Item(2) == "Ancient Ring" && Item(7) == null && Item(6) == "Ring of Health", 600, "ring equipped");
	}

	[Fact]
	public void VaultPagesSearchesAndMovesItemsBothWays()
	{
		EnterWorld();
		Interact(10.5f, 10.5f, "Vault Terminal");
		// Counts the 55 vault slots that show an item view. Locked slots show one too, with the
		// VaultLocked sprite.
		Func<int> shown = () => Enumerable.Range(0, 55).Count(i => Slot("VaultDisplay", "vault_" + i).transform.Find("BaseItem(Clone)").gameObject.activeSelf);
		Until(() => shown() == 55 && Find("VaultRightButton").GetComponent<Button>().interactable, 600, "vault open");
		Assert.Equal("VaultLocked", Slot("VaultDisplay", "vault_54").transform.Find("BaseItem(Clone)").GetComponent<Image>().sprite.name);
		Assert.False(Find("VaultLeftButton").GetComponent<Button>().interactable);

		EngineLoop.Click("VaultRightButton");
		// Page two shows 15 filled slots against 55 on page one, and can go back.
		Until(() => shown() == 10 + 5 && Find("VaultLeftButton").GetComponent<Button>().interactable, 600, "page two");
		EngineLoop.Click("VaultLeftButton");
		Until(() => shown() == 55, 600, "page one");

		EngineLoop.Type("VaultSearchField", "Potion");
		// With the search, 11 slots show. Taking one potion out gives 10, and putting it back
		// gives 11 again.
		Until(() => shown() == 6 + 5, 600, "six potions");
		ClickOn(Slot("VaultDisplay", "vault_0"));
		ClickOn(Slot("VaultDisplay", "inv_10"));
		Until(() => Item(10) == "Healing Potion" && shown() == 5 + 5, 600, "vault to backpack");
		ClickOn(Slot("VaultDisplay", "inv_10"));
		ClickOn(Slot("VaultDisplay", "vault_3"));
		Until(() => Item(10) == null && shown() == 6 + 5, 600, "backpack to vault");
		EngineLoop.Click("VaultCloseButton");
		Assert.False(Active("VaultDisplay"));
	}

	[Fact]
	public void BlacksmithPolishesOnceThenHasNothingToPolish()
	{
		EnterWorld();
		Assert.Equal(0, Me.Inventory[7].Level);
		Interact(14.5f, 10.5f, "Old Blacksmith");
		// The price is shown as 10 followed by a TMP sprite tag.
		Until(() => Text("QuickDialogHeader") == "Old Blacksmith" && Text("QuickDialogButtonText") == "Polish 10 <sprite=6>", 60, "dialog");
		EngineLoop.Click("QuickDialogButton");
		Until(() => Text("QuickDialogText") == "I've polished your gear for you. Come again soon with more!", 600, "polished");
		// 1000 silver - 10 = 990, and the ring in slot 7 goes from level 0 to 1.
		Until(() => Text("Amount") == "990" && Me.Inventory[7].Level == 1, 600, "paid, ring polished");
		EngineLoop.Click("QuickDialogButton");
		Assert.False(Active("QuickDialog"));

		// Open, the dialog may take the same key press as its confirmation.
		EngineLoop.PressKey(KeyCode.LeftShift);
		Until(() => Active("QuickDialog"), 600, "dialog again");
		if (Text("QuickDialogButtonText") != "Close")
			EngineLoop.Click("QuickDialogButton");
		Until(() => Text("QuickDialogText") == "You have no ancient gear for me to polish. Find some and come back.", 600, "nothing to polish");
		EngineLoop.Click("QuickDialogButton");
	}

	[Fact]
	public void PainterSetsAndRemovesTheOutfitColours()
	{
		EnterWorld();
		Interact(12.5f, 12.5f, "Character Painter");
		Until(() => Active("CharacterPainter"), 60, "painter");
		EngineLoop.Type("PainterRedField", "255");
		EngineLoop.Type("PainterGreenField", "10");
		EngineLoop.Type("PainterBlueField", "20");
		EngineLoop.Click("SetBigColorButton");
		// 255, 10 and 20 are 0xFF, 0x0A and 0x14, packed as 0xFF0A14. The material flag
		// _UseBigColor then turns on.
		Until(() => Me.BigColor == 0xFF0A14, 600, "big colour");
		Material material = Me.SpriteChild.material;
		Assert.Equal(1, material.GetInt(Shader.PropertyToID("_UseBigColor")));
		EngineLoop.Click("SetSmallColorButton");
		Until(() => Me.SmallColor == 0xFF0A14, 600, "small colour");
		EngineLoop.Click("RemoveBigColorButton");
		// Removing a colour sets it to -1 and turns the material flag back to 0.
		Until(() => Me.BigColor == -1 && material.GetInt(Shader.PropertyToID("_UseBigColor")) == 0, 600, "big colour removed");
		EngineLoop.Click("RemoveSmallColorButton");
		Until(() => Me.SmallColor == -1, 600, "small colour removed");
		EngineLoop.Click("PainterCloseButton");
		Assert.False(Active("CharacterPainter"));
	}
}
