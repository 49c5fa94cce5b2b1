/*
 * Tests the options menu, audio, pause menu and title screen through input sent via EngineLoop. It
 * also holds the shared helpers, Key, OpenOptions, CloseOptions, Row, Point, Press, ClickRow and
 * Drag, that MultiplayerTests uses. Before any click, the helpers use Until to wait for animated
 * panels to slide into place. Tests that change options switch them back, so later tests in the
 * Game collection see the defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AssemblyCSharp;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameFixture;

[Collection("Game")]
public class OptionsTests
{
	/// <summary>
	/// The first AudioSource on AudioHandler plays the music.
	/// </summary>
	static AudioSource Music => Find("AudioHandler").GetComponents<AudioSource>()[0];
	// The Realm's grounds blend the tracks (Player.Tick) and the blend stays after leaving: start from the first track alone.
	static void FirstTrackOnly()
	{
		AudioHandler.musicVolumes[0] = 1;
		for (int i = 1; i < AudioHandler.musicVolumes.Length; i++) AudioHandler.musicVolumes[i] = 0;
		AudioHandler.UpdateVolume();
	}

	internal static void Key(KeyCode key)
	{
		// A frame is stepped before each press, so two consecutive Key calls never land in the
		// same frame.
		EngineLoop.Step(1);
		EngineLoop.PressKey(key);
	}

	internal static void OpenOptions(string tab)
	{
		// O toggles the menu (CloseOptions presses it too), so it is pressed only when the menu is
		// closed.
		if (!Active("OptionsBackground"))
			Key(KeyCode.O);
		Until(() => Active(tab + "Tab"), 60, "options");
		EngineLoop.Click(tab + "Tab");
		// The 90 frames give the tab's rows time to start sliding in.
		EngineLoop.Step(90);
	}

	internal static void CloseOptions()
	{
		Key(KeyCode.O);
		Until(() => !Active("OptionsBackground"), 300, "options closed");
	}

	// The options row (or slider) with that label, once it has slid into place.
	internal static GameObject Row(string label)
	{
		// Finds an active Text whose object name starts with "Option" and whose text equals the
		// label. First throws if there is none.
		GameObject row = UnityEngine.Object.FindObjectsOfType<Text>().Select(t => t.gameObject)
			.First(o => o.activeInHierarchy && o.name.StartsWith("Option") && o.GetComponent<Text>().text == label);
		// In place means the row's rounded x is -200 and the background's rounded y is 0.
		Until(() => Mathf.Round(row.transform.localPosition.x) == -200 && Mathf.Round(Find("OptionsBackground").transform.localPosition.y) == 0, 300, label);
		return row;
	}

	internal static string Value(string label) => Row(label).GetComponentsInChildren<Text>().First(t => t.name == "OptionLineValue").text;

	// A press and release of the left button at a point of the screen, through the EventSystem.
	internal static void Press(Vector3 at)
	{
		EngineLoop.SetMouse(at);
		EngineLoop.Step(1);
		// Holds button 0, the left button, for one frame.
		EngineLoop.HoldMouse(0, 1);
		EngineLoop.Step(1);
	}

	internal static Vector3 Point(GameObject g, float along = 0.5f)
	{
		var c = new Vector3[4];
		((RectTransform)g.transform).GetWorldCorners(c);
		// Corner 0 is bottom-left and corner 2 is top-right. For x from 100 to 300 with along =
		// 0.25, the point is x = 150 at mid-height.
		return new Vector3(c[0].x + (c[2].x - c[0].x) * along, (c[0].y + c[2].y) / 2, 0);
	}

	internal static void ClickRow(string label) => Press(Point(Row(label).GetComponentInChildren<Button>().gameObject));

	// A press at one point, moved with the button held to another, then released.
	internal static void Drag(Vector3 from, Vector3 to)
	{
		EngineLoop.SetMouse(from);
		EngineLoop.Step(1);
		EngineLoop.Execute("keydown Mouse0");
		EngineLoop.Step(1);
		// Moves in two steps, to 20% and then 100% of the way.
		foreach (float f in new[] { 0.2f, 1 })
		{
			EngineLoop.SetMouse(from + (to - from) * f);
			EngineLoop.Step(1);
		}
		EngineLoop.Execute("keyup Mouse0");
		EngineLoop.Step(1);
	}

	static void SetSlider(string label, float value)
	{
		GameObject bar = Row(label).GetComponentInChildren<Slider>().gameObject;
		// A value of 1 aims 1.2 of the way along, past the right end, so the slider lands on its
		// maximum. For example, 0.5 aims at the middle.
		Drag(Point(bar), Point(bar, value == 1 ? 1.2f : value));
	}

	[Fact]
	public void BoolOptionsTakeEffectAndAKeyCanBeRebound()
	{
		Player player = EnterWorld();
		OpenOptions("General");
		// These are the defaults every test expects to start from.
		Assert.Equal(new[] { "Disabled", "Disabled", "Disabled" }, new[] { Value("HP Bars"), Value("Health Meter Text"), Value("Offset Camera") });
		ClickRow("HP Bars");
		ClickRow("Offset Camera");
		Assert.Equal(("Enabled", "Enabled"), (Value("HP Bars"), Value("Offset Camera")));
		OpenOptions("Controls");
		ClickRow("Inventory");
		Assert.Equal("Press Key...", Value("Inventory"));
		// While the row reads "Press Key...", the next key pressed becomes the binding.
		Key(KeyCode.I);
		Assert.Equal("I", Value("Inventory"));
		CloseOptions();

		// HP bars show once the player's stats come again (a move); the camera sits 3 units ahead of the player.
		EngineLoop.HoldKey(KeyCode.W, 10);
		Until(() => player.HpBar != null && Find("HpOutline(Clone)") != null, 300, "hp bar");
		Transform cam = Camera.main.transform;
		// Precision 1 compares the distances after rounding to one decimal place.
		Assert.Equal(3, Vector2.Distance(cam.position, player.Child.transform.position), 1);
		Key(KeyCode.I);
		Until(() => Active("InventoryDisplay"), 60, "inventory on I");
		Key(KeyCode.I);
		Until(() => !Active("InventoryDisplay"), 600, "inventory closed on I");
		// T, the old binding, must no longer open the inventory.
		Key(KeyCode.T);
		EngineLoop.Step(10);
		Assert.False(Active("InventoryDisplay"));

		// Escape and the exit button close the options too; back to the defaults for the other tests.
		OpenOptions("General");
		ClickRow("HP Bars");
		ClickRow("Offset Camera");
		OpenOptions("Controls");
		ClickRow("Inventory");
		Key(KeyCode.Escape); // with the rebind pending: it closes, and Escape is no binding
		Until(() => !Active("OptionsBackground"), 300, "closed on Escape");
		OpenOptions("Controls");
		Assert.Equal("I", Value("Inventory"));
		ClickRow("Inventory");
		// Puts the Inventory binding back to its default, T.
		Key(KeyCode.T);
		Assert.Equal("T", Value("Inventory"));
		EngineLoop.Click("OptionsExitButton");
		Until(() => !Active("OptionsBackground"), 300, "closed by the exit button");
		Assert.False(Active("PauseMenu"));
	}

	[Fact]
	public void VolumeSlidersSetTheMusicAndSoundVolumes()
	{
		EnterWorld();
		FirstTrackOnly();
		Until(() => Music.clip.name == "SafeZone" && Music.volume == 1, 300, "world music");
		OpenOptions("Audio");
		SetSlider("Master Volume", 0.5f);
		SetSlider("SFX Volume", 0.25f);
		// Music takes the master volume. Sound players get master times SFX: 0.5 × 0.25 = 0.125.
		Assert.Equal(0.5f, Music.volume, 2);
		AudioSource[] sounds = Find("AudioHandler").GetComponentsInChildren<AudioSource>().Where(s => s.gameObject.name == "AudioPlayer").ToArray();
		Assert.NotEmpty(sounds);
		Assert.All(sounds, s => Assert.Equal(0.125f, s.volume, 2));
		OpenOptions("General");
		// Leaving the tab and coming back shows the slider kept its value.
		OpenOptions("Audio");
		Assert.Equal(0.5f, Row("Master Volume").GetComponentInChildren<Slider>().value, 2);
		SetSlider("Master Volume", 1);
		SetSlider("SFX Volume", 1);
		Assert.Equal(1, Music.volume);
		CloseOptions();
	}

	[Fact]
	public void OptionsAreKeptAcrossARestart()
	{
		EnterWorld();
		string name = GameFixture.Player.Name;
		OpenOptions("General");
		ClickRow("HP Bars");
		OpenOptions("Controls");
		ClickRow("Inventory");
		Key(KeyCode.I);
		// Snapshots the prefs while HP Bars is Enabled and Inventory is bound to I, before the
		// options are put back to the defaults.
		File.Copy(Path.Combine(Work, "prefs-main.txt"), Path.Combine(Work, "prefs-restart.txt"), true);
		ClickRow("Inventory");
		Key(KeyCode.T);
		OpenOptions("General");
		ClickRow("HP Bars");
		CloseOptions();

		// RunGame starts a fresh game on the copied prefs and returns its printed screens.
		string shown = RunGame("prefs-restart.txt", "wait 240", "click LoginButton", "wait 30", "type usernameField " + name, "type passwordField secret",
			"click LoginSubmitButton", "wait 120", "click PlayButton", "wait 200", "click 1", "wait 600", "key O", "wait 120", "show",
			"click ControlsTab", "wait 120", "show", "key O", "wait 120", "key I", "wait 60", "show");
		Assert.Matches("\"HP Bars\"\\s+OptionLineButton\\s+OptionLineValue \"Enabled\"", shown);
		Assert.Matches("\"Inventory\"\\s+OptionLineButton\\s+OptionLineValue \"I\"", shown);
		Assert.Contains("    InventoryDisplay", shown);
	}

	[Fact]
	public void ThePauseMenuResumesOpensOptionsAndInventoryAndGoesBackToCharacterSelect()
	{
		Player first = EnterWorld();
		Key(KeyCode.Escape);
		Until(() => Active("PauseMenu"), 60, "pause");
		EngineLoop.Click("ResumeButton");
		Assert.False(Active("PauseMenu"));
		EngineLoop.Step(2);
		Key(KeyCode.Escape);
		Until(() => Active("PauseMenu"), 60, "pause");
		EngineLoop.Click("PauseOptionsButton");
		Until(() => Active("OptionsBackground") && !Active("PauseMenu"), 60, "options from pause");
		CloseOptions();
		EngineLoop.Step(1);
		Key(KeyCode.Escape);
		Until(() => Active("PauseMenu"), 60, "pause");
		EngineLoop.Click("PauseInventoryButton");
		Until(() => Active("InventoryDisplay") && !Active("PauseMenu"), 60, "inventory from pause");
		EngineLoop.Step(1);
		Key(KeyCode.Escape);
		Until(() => !Active("InventoryDisplay"), 600, "inventory closed");
		EngineLoop.Step(2);

		ToTitle();
		Until(() => Named("1") != null && Active("nameText"), 600, "character list");
		Assert.Equal("Level " + first.Level + " Hunter", Text("nameText"));
		// Character select leaves the map with no entities.
		Assert.False(GameManager.GetInstance.Map.Entities.Any());
		EngineLoop.Click("1");
		Until(() => InWorld && InputHandler.Focus == typeof(Map), 1800, "back in the world");
		EngineLoop.Step(120);
		Assert.True(InWorld);
		Assert.Equal(first.Name, GameFixture.Player.Name);
		// Re-entering gives the same character a new entity id.
		Assert.NotEqual(first.Id, GameFixture.Player.Id);
	}

	[Fact]
	public void MusicFollowsTheScreenAndClicksPlaySounds()
	{
		if (!InWorld) EnterWorld();
		FirstTrackOnly();
		ToTitle();
		Until(() => Music.clip.name == "FirstSong" && Music.isPlaying && Music.volume == 1, 300, "title song after the fade");
		Until(() => Named("1") != null, 600, "character list");
		EngineLoop.Click("1");
		AudioSource click = Find("AudioHandler").GetComponentsInChildren<AudioSource>().First(s => s.name == "AudioPlayer" && s.isPlaying && s.clip.name == "Special Click 03");
		// The click is played at a pitch between 0.67 and 1.33.
		Assert.InRange(click.pitch, 0.67f, 1.33f);
		Until(() => InWorld && InputHandler.Focus == typeof(Map), 1800, "back in the world");
		Until(() => Music.clip.name == "SafeZone" && Music.isPlaying && Music.volume == 1, 300, "world music");
		AudioSource whoosh = Find("AudioHandler").GetComponentsInChildren<AudioSource>().First(s => s.clip?.name == "Special Click 13");
		// The whoosh plays at one of two pitches, 0.75 or 1.25.
		Assert.Contains(whoosh.pitch, new[] { 0.75f, 1.25f });
	}

	[Fact]
	public void DraggedPanelsMoveLinksOpenAndTheTitleFades()
	{
		if (InWorld) ToTitle();
		if (Active("SelectBackButton")) EngineLoop.Click("SelectBackButton");
		Until(() => Active("LoginButton"), 300, "start canvas");
		EngineLoop.Step(150);
		Assert.Equal(GameColors.GILGOR_PURPLE, Find("TitleText").GetComponent<Text>().color);
		if (Text("LoginButtonText") == "Logout") EngineLoop.Click("LoginButton");
		EngineLoop.Click("LoginButton");
		Until(() => Active("LoginDialog"), 60, "login dialog");
		Transform dialog = Find("LoginDialog").transform;
		// A 120,60 drag moves the dialog by 96,48, four fifths of the mouse movement.
		Vector3 before = dialog.position, at = before + new Vector3(-280, -210, 0);
		Drag(at, at + new Vector3(120, 60, 0));
		Assert.Equal(before + new Vector3(96, 48, 0), dialog.position);
		EngineLoop.Click("LoginCloseButton");

		EngineLoop.Click("CreditsButton");
		Until(() => Active("CreditsLink"), 300, "credits");
		EngineLoop.Step(120);
		// Console output is redirected to capture the OpenURL line the click prints. The finally
		// block restores it.
		TextWriter stdout = Console.Out;
		var printed = new StringWriter();
		Console.SetOut(printed);
		try { EngineLoop.Click("CreditsLink"); }
		finally { Console.SetOut(stdout); }
		Assert.Contains("OpenURL: https://example.com/", printed.ToString());
		EngineLoop.Click("CreditsBackButton");
	}

	[Fact]
	public void TheTmpValidatorsTakeDigitsAndFormatPhoneNumbers()
	{
		// A standalone field, not part of any screen. With CustomValidator, each typed character
		// goes through inputValidator.
		var go = new GameObject("ValidatedField");
		TMP_InputField field = go.AddComponent<TMP_InputField>();
		field.characterValidation = TMP_InputField.CharacterValidation.CustomValidator;
		try
		{
			field.inputValidator = ScriptableObject.CreateInstance<TMP_DigitValidator>();
			EngineLoop.Type("ValidatedField", "a1b2-3");
			Assert.Equal("123", field.text);
			// The field is cleared before the validator is switched, so the phone test starts from
			// empty.
			field.text = string.Empty;
			field.inputValidator = ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>();
			EngineLoop.Type("ValidatedField", "555x1234567");
			Assert.Equal("(555) 123-4567", field.text);
		}
		finally { UnityEngine.Object.DestroyImmediate(go); }
	}
}
