/*
 * Test the character select screen that the play button opens: its list rows, the header naming
 * the account, the silver amount, the class cards, creating and reloading characters, and buying
 * slots. Rows reads the text of each child of Selections except the buy button, and Silver reads
 * the TMP amount under the header's coin. Play first leaves the select canvas and waits for it to
 * go, then presses play, so the list is rebuilt for the current account. Characters are made
 * through the fixture's Register and EnterWorld, which use new accounts.
 */
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameFixture;

[Collection("Game")]
public class CharacterTests
{
	// The rows of the character list below the buy button: "Level N Class" or "Create Character".
	static string[] Rows() => Find("Selections").transform.Cast<Transform>().Where(t => t.name != "BuySlotButton")
		.Select(t => t.GetComponentInChildren<Text>().text).ToArray();

	static string Header() => Find("Header").GetComponent<Text>().text;

	static string Silver() => Find("Header").transform.Find("SilverCoin/Amount").GetComponent<TMPro.TMP_Text>().text;

	static void Play()
	{
		EngineLoop.Click("SelectBackButton");
		// the list reloads when its canvas is enabled again, so the swipe away must end first
		Until(() => !Active("CharacterSelectCanvas"), 600, "start canvas");
		EngineLoop.Click("PlayButton");
	}

	[Fact]
	public void PlayListsTheCharactersTheFreeSlotsAndTheSilver()
	{
		EnterWorld("Hunter");
		string name = InterSceneData.Username;
		ToTitle();
		Play();
		// A new account's character is listed at level 15, followed by one free slot, and the
		// account starts with 1000 silver.
		Until(() => Rows().SequenceEqual(new[] { "Level 15 Hunter", "Create Character" }) && Silver() == "1000", 600, "character list");
		Assert.Equal(name + "'s Characters", Header()); // the account's own name, also after another's

	}

	[Fact]
	public void EachClassCardShowsItsClassAndCreatesItInTheNexus()
	{
		// Each class gets a new account, so its list has one free slot, whose button is
		// CreateCharacterButton1.
		foreach (string name in new[] { "Hunter", "Wizard", "Warrior", "Deceiver" })
		{
			Register(name.ToLowerInvariant());
			EngineLoop.Click("PlayButton");
			Until(() => Active("CreateCharacterButton1"), 600, "character list");
			EngineLoop.Click("CreateCharacterButton1");
			Until(() => Active(name + "Button"), 600, "class cards");
			EngineLoop.Click("CloseSelection");
			// Any card left expanded is closed, and two frames pass before the class card is
			// clicked.
			EngineLoop.Step(2);
			EngineLoop.Click(name + "Button");
			EngineLoop.Step(30);
			ClassData data = ClassData.CharacterDescriptions[name + "Button"];
			Assert.Equal(data.Description, Text("ClassDescription"));
			// GetComponentsInChildren returns the background's own Image first, and Skip(1) drops
			// it. The slot names are sorted so that they are compared as a set: Artifact, Ring and
			// the class's garment and weapon types.
			string[] shown = Find("EquipmentBackground").GetComponentsInChildren<Image>().Skip(1).Select(i => i.name).OrderBy(n => n).ToArray();
			Assert.Equal(new[] { "Artifact", data.Garment.ToString(), "Ring", data.Weapon.ToString() }.OrderBy(n => n), shown);
			EngineLoop.Click("Create");
			Until(() => InWorld && !Active("LoadingScreen"), 1800, name + " in the world");
			Assert.Equal((name, "Nexus"), (GameFixture.Player.ObjectDesc.Name, GameManager.GetInstance.Map.Info.Name));
		}
	}

	[Fact]
	public void BackAtTheTitleTheNewCharacterIsListedAndLoads()
	{
		Player created = EnterWorld("Wizard");
		ToTitle();
		Until(() => Rows().Contains("Level 15 Wizard"), 600, "listed");
		Transform row = Find("Selections").transform.Cast<Transform>().First(t => t.GetComponentInChildren<Text>().text == "Level 15 Wizard");
		EngineLoop.Click(row.name);
		// The check `Player != created` waits for a newly loaded Player, not the one left from the
		// first visit.
		Until(() => InWorld && GameFixture.Player != created && !Active("LoadingScreen"), 1800, "loaded");
		Assert.Equal("Wizard", GameFixture.Player.ObjectDesc.Name);
		ToTitle();
		// Loading an existing character must not add a second row.
		Until(() => Rows().SequenceEqual(new[] { "Level 15 Wizard", "Create Character" }), 600, "still one character");
	}

	// A new account has 1000 silver, the price of one slot.
	[Fact]
	public void BuyingASlotWithAndWithoutEnoughSilver()
	{
		string name = Register("buyer");
		EngineLoop.Click("PlayButton");
		Until(() => Header() == name + "'s Characters" && Rows().Length == 2 && Silver() == "1000", 600, "character list");
		// The first buy spends all 1000 silver and adds a row, 2 → 3.
		EngineLoop.Click("BuySlotButton");
		Until(() => Rows().Length == 3, 600, "slot bought");
		// The client still lets this click through, so the refusal text comes from the server.
		EngineLoop.Click("BuySlotButton");
		Until(() => Text("CharacterErrorText") == "Not enough silver", 600, "server refuses");
		Play();
		// After the reload the silver reads 0, so the next buy is refused by the client, within 60
		// frames and with its own wording.
		Until(() => Rows().Length == 3 && Silver() == "0", 600, "list reloaded");
		EngineLoop.Click("BuySlotButton");
		Until(() => Text("CharacterErrorText") == "Insufficient Silver", 60, "client refuses");
	}
}
