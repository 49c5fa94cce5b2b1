using System;
using System.Linq;
using System.Threading.Tasks;
using AssemblyCSharp;
using TMPro;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Xunit;
using static GameFixture;

// The jobs of a character in the world, played through keys, mouse and clicks against the server stand-in.
[Collection("Game")]
public class WorldTests
{
	static Map Map => GameManager.GetInstance.Map;
	static Transform Cam => Camera.main.transform;

	// Walks with W/A/S/D (camera unturned) until the player stands at (x, y).
	static void Walk(float x, float y)
	{
		Player p = Map.Player;
		for (int i = 0; i < 900; i++)
		{
			float dx = x - p.RenderedPosition.X, dy = y - p.RenderedPosition.Y;
			if (Math.Abs(dx) <= 0.15f && Math.Abs(dy) <= 0.15f)
				return;
			EngineLoop.HoldKey(Math.Abs(dx) > 0.15f ? (dx > 0 ? KeyCode.D : KeyCode.A) : (dy > 0 ? KeyCode.W : KeyCode.S), 1);
		}
		Assert.Fail($"walk to {x},{y} stopped at {p.RenderedPosition.X},{p.RenderedPosition.Y}");
	}

	static SimpleEntity Entity(string name) => Map.Entities.Values.FirstOrDefault(e => e.ObjectDesc.Name == name);

	static T Component<T>(string name) where T : Component => Resources.FindObjectsOfTypeAll<T>().First(c => c.name == name);

	static Vector3 ScreenOf(string name)
	{
		var corners = new Vector3[4];
		((RectTransform)Find(name).transform).GetWorldCorners(corners);
		return (corners[0] + corners[2]) / 2;
	}

	[Fact]
	public void MoveWithKeysStopsAtWallsAndWaterAndTellsTheServer()
	{
		Player p = EnterWorld();
		Position start = p.RenderedPosition;
		EngineLoop.HoldKey(KeyCode.W, 30);
		// MovementHandler: speed (tiles/s) = StatUtils.GetSpeed x ground speed (1 here), times the frame time
		Assert.Equal(start.Y + StatUtils.GetSpeed(p) * 30 * EngineLoop.FrameTime, p.RenderedPosition.Y, 2);
		Assert.Equal(start.X, p.RenderedPosition.X);
		Assert.Equal(new Vector3(p.RenderedPosition.X, p.RenderedPosition.Y, -1), Cam.position);
		// the server took the Move: its ticks give the same position back
		Until(() => p.Position.Equals(p.RenderedPosition), 3000, "server position");

		EngineLoop.HoldKey(KeyCode.W, 120);
		Assert.InRange(p.RenderedPosition.Y, 18.4f, 18.999f); // the top wall is row 19
		Walk(15.5f, 4.5f);
		EngineLoop.HoldKey(KeyCode.D, 60);
		Assert.InRange(p.RenderedPosition.X, 16.4f, 16.999f); // deep water from x 17
	}

	[Fact]
	public void CameraTurnsWithQAndEResetsWithZAndShiftsWithX()
	{
		Player p = EnterWorld();
		EngineLoop.HoldKey(KeyCode.Q, 30);
		EngineLoop.Step();
		Assert.Equal(75, Map.Rotation, 1); // 150 degrees a second for half a second
		Assert.Equal(75, Cam.eulerAngles.z, 1);
		// Walking left on the screen with the map turned, then standing: the sprite still faces left.
		EngineLoop.HoldKey(KeyCode.A, 10);
		EngineLoop.Step(2);
		Assert.True(p.SpriteChild.flipX);
		EngineLoop.HoldKey(KeyCode.E, 10);
		EngineLoop.Step();
		Assert.Equal(50, Map.Rotation, 1);
		EngineLoop.PressKey(KeyCode.Z);
		Assert.Equal(0, Map.Rotation, 1);
		Assert.Equal(0, Cam.eulerAngles.z, 1);

		EngineLoop.PressKey(KeyCode.X);
		EngineLoop.Step();
		Assert.Equal(p.RenderedPosition.Y + 3, Cam.position.y, 2);
		EngineLoop.PressKey(KeyCode.X);
		EngineLoop.Step();
		Assert.Equal(p.RenderedPosition.Y, Cam.position.y, 2);

		// The camera turned off and on again connects anew, closing the connection before.
		var before = CameraScript.CurrentNetwork;
		GameObject cam = CameraScript.GetInstance.gameObject;
		cam.SetActive(false);
		cam.SetActive(true);
		Assert.NotSame(before, CameraScript.CurrentNetwork);
		Assert.Throws<ObjectDisposedException>(() => before.skt.Available);
		InterSceneData.GoToTitleScreen();
		EngineLoop.Step(10);
	}

	[Fact]
	public void ShootTheCrabDeadForItsBagAndTheQuest()
	{
		Player p = EnterWorld();
		Walk(8.5f, 3.5f);
		Until(() => Entity("Sand Crab") != null, 12000, "crab");
		SimpleEntity crab = Entity("Sand Crab");
		EngineLoop.SetMouse(new Vector3(0, 540)); // straight left, at the crab
		EngineLoop.HoldMouse(0, 1); // one arrow: its damage shows at once, and the server lowers the crab's HP on its next tick
		Until(() => crab.Child.GetComponentsInChildren<TextMeshProUGUI>().Any(t => t.text == "-25"), 3000, "crab damage");
		Until(() => crab.HP == 75, 3000, "crab hit");
		for (int i = 0; i < 600 && Map.Entities.ContainsKey(crab.Id); i++)
			EngineLoop.HoldMouse(0, 1);
		Assert.False(Map.Entities.ContainsKey(crab.Id), "crab still alive");
		Until(() => Entity("Loot Bag") != null, 3000, "loot bag");
		Assert.Equal(new Position(4.5f, 3.5f), Entity("Loot Bag").Position);
		// the first kill completes the quest: the popup slides in and fills
		Until(() => Text("StatusText") == "100%", 3000, "quest bar");
		Assert.Equal("Quest complete: defeat a Sand Crab", Text("QuestText"));
		Assert.True(Find("QuestPopup").transform.localPosition.y < -400);

		// arrows that reach a wall: the wall shows the damage
		EngineLoop.SetMouse(new Vector3(960, 0));
		EngineLoop.HoldMouse(0, 30);
		Until(() => Resources.FindObjectsOfTypeAll<TextMeshProUGUI>().Any(t => t.name == "DamageText(Clone)" && t.gameObject.activeInHierarchy
			&& t.text.StartsWith("-") && t.transform.parent.parent.name.StartsWith("base")), 3000, "damage on the wall");
	}

	[Fact]
	public void CrabBulletsLowerTheHealthBarAndRedTheVignette()
	{
		Player p = EnterWorld();
		Until(() => Entity("Sand Crab") != null, 12000, "crab");
		Walk(9.5f, 3.5f);
		Until(() => p.HP < p.MaxHP, 12000, "hit by the crab");
		var text = Component<TextMeshProUGUI>("HealthText");
		Assert.Equal($"{p.HP}/{p.MaxHP}", text.text);
		var bar = Component<UnityEngine.UI.Image>("HealthIndicator").rectTransform;
		Until(() => Math.Abs(bar.sizeDelta.x - (float)p.HP / p.MaxHP * 525) < 1, 600, "health bar width");
		Find("GlobalVolume").GetComponent<Volume>().sharedProfile.TryGet(out Vignette vignette);
		Assert.Equal(Color.Lerp(Color.black, Color.red, 1 - p.HP / (float)p.MaxHP), vignette.color.value);
		Assert.True(vignette.color.value.r > 0);
	}

	[Fact]
	public void ChatLineAndSpeechBubble()
	{
		Player p = EnterWorld();
		EngineLoop.PressKey(KeyCode.Return);
		Assert.True(Active("ChatInput"));
		EngineLoop.Type("ChatInput", "hello there");
		EngineLoop.Step();
		EngineLoop.PressKey(KeyCode.Return);
		Assert.False(Active("ChatInput"));
		Until(() => Component<UnityEngine.UI.Text>("GameChatText").text.Contains("hello there"), 3000, "chat line");
		Assert.Contains(p.Name, Component<UnityEngine.UI.Text>("GameChatText").text);
		Assert.Contains(p.Child.GetComponentsInChildren<TextMeshProUGUI>(), t => t.text == "hello there");
		// A colour whose high byte is zero keeps all six hex digits.
		Networking.TextHandler.AddText(new Networking.Text { Name = "", Recipient = "", Message = "green", TextColor = 0x00FF00 });
		Assert.Contains("<color=#00FF00>green</color>", Component<UnityEngine.UI.Text>("GameChatText").text);
	}

	[Fact]
	public void PortalToTheRealmAndEscapeBack()
	{
		Player p = EnterWorld();
		SimpleEntity portal = Entity("Gilgor's Realm Portal");
		Assert.Equal(0.8f, portal.Child.transform.localScale.x, 3); // Size 80
		Assert.Equal(1.25f, portal.Canvas.transform.localScale.x, 3);
		Walk(16.5f, 12.5f);
		Until(() => Text("AllUseButtonText") == "Enter", 120, "portal button");
		Assert.Equal("Gilgor's Realm", Text("AllUseButtonTooltip"));
		EngineLoop.Click("AllUseButton");
		Until(() => Text("WorldNameText") == "Gilgor's Realm", 3000, "loading overlay");
		Until(() => InWorld && Map.Info.Name == "Gilgor's Realm" && !Active("LoadingScreen"), 3000, "realm");
		Assert.Equal(new Position(10.5f, 10.5f), Map.Player.RenderedPosition);
		Until(() => Find("GlobalLight").GetComponent<Light2D>().intensity == 0.8f, 3000, "realm light");

		EngineLoop.PressKey(KeyCode.R);
		Until(() => InWorld && Map.Info.Name == "Nexus" && !Active("LoadingScreen"), 3000, "nexus");
		Assert.Equal(new Position(12.5f, 10.5f), Map.Player.RenderedPosition);
	}

	[Fact]
	public void MinimapShowsMapAndObjectsAndZooms()
	{
		Player p = EnterWorld();
		EngineLoop.Step(5);
		var output = Find("MinimapOutput").GetComponent<UnityEngine.UI.RawImage>();
		var texture = (Texture2D)output.texture;
		Assert.Equal(24, texture.width);
		Assert.Equal(20, texture.height);
		var dots = output.GetComponentsInChildren<UnityEngine.UI.RawImage>().Where(r => r.name == "MinimapObject").ToList();
		Assert.Equal(Map.Entities.Count, dots.Count);
		Assert.Contains(dots, d => d.color == Color.red); // the crab

		CameraScript.MiniMapViewDistance = 10;
		EngineLoop.Scroll(-1);
		EngineLoop.Step(2);
		Assert.Equal(9.8f, CameraScript.MiniMapViewDistance, 3);
		Assert.Equal(9.8f, output.transform.localScale.x, 3);
		Assert.Equal(10 / 9.8f, dots[0].transform.localScale.x, 3);
	}

	[Fact]
	public void PlayerListTooltipTeleportsAndLocks()
	{
		Register("other");
		string other = "friend" + Guid.NewGuid().ToString("N").Substring(0, 6);
		// a second game: another player who registers, enters the Nexus and stays half a minute
		Task<string> second = Task.Run(() => RunGame("prefs-" + other + ".txt", "wait 300", "click LoginButton", "wait 30", "click RegisterButton",
			"wait 30", "type usernameField " + other, "type passwordField secret", "type password2Field secret", "click RegisterSubmitButton",
			"wait 120", "click PlayButton", "wait 120", "click CreateCharacterButton1", "wait 60", "click HunterButton", "wait 60",
			"click Create", "wait 1800"));
		Player p = EnterWorld();
		Walk(8.5f, 10.5f);
		Until(() => Text("PlayerListName0") == other, 20000, "other player listed: " + (second.IsCompleted ? second.Result : "still running"));
		EngineLoop.Click("PlayerListEntry0");
		Assert.Equal(other, Text("PlayerTooltipName"));
		EngineLoop.Click("TeleportButton");
		Until(() => p.RenderedPosition.X == 12.5f, 3000, "teleported");
		Assert.False(Active("PlayerTooltip"));

		EngineLoop.Click("PlayerListEntry0");
		EngineLoop.Click("LockButton");
		var entity = (ServerPlayer)Map.Entities.Values.First(e => e.Name == other);
		Until(() => Networking.AccountListHandler.PlayerLocked(entity), 3000, "locked");
		Until(() => Find("PlayerListName0").GetComponent<TextMeshProUGUI>().color == GameColors.GILGOR_PURPLE, 120, "locked colour");
	}

	[Fact]
	public void HudFollowsTheStats()
	{
		Player p = EnterWorld("Deceiver");
		Assert.Equal("430/430", Component<TextMeshProUGUI>("HealthText").text);
		Assert.Equal("240/240", Component<TextMeshProUGUI>("ManaText").text);
		Assert.Equal("Level 15", Text("LevelText"));
		Assert.Equal("1000", Text("Amount"));
		Assert.Equal(1f, Find("GlobalLight").GetComponent<Light2D>().intensity);
		Assert.Matches(@"Client: .* ms \(60 fps\) Server: .* ms \(\d+ tps\)", GUI.lastLabel);
		// The mana and level bars change their width only.
		EngineLoop.Step(30);
		Assert.Equal((36f, 24f), (Component<RectTransform>("ManaIndicator").sizeDelta.y, Component<RectTransform>("LevelIndicator").sizeDelta.y));

		// Left Alt with the pointer held on the stats button shows the panel while held
		EngineLoop.SetMouse(ScreenOf("StatsButton"));
		EngineLoop.Execute("keydown LeftAlt");
		EngineLoop.Execute("keydown Mouse0");
		EngineLoop.Step(2);
		Assert.True(Active("StatsPanel"));
		Assert.Equal("Speed: 29", Text("SpeedText"));
		Assert.Equal("Dexterity: 31", Text("DexterityText"));
		Assert.Equal("Defense: 0 (+4)", Text("DefenseText"));
		EngineLoop.Execute("keyup Mouse0");
		EngineLoop.Execute("keyup LeftAlt");
		EngineLoop.Step(2);
		Assert.False(Active("StatsPanel"));
	}

	// Issue 3: a level 15 Deceiver has Speed 29 and Dexterity 31; move speed reads Speed, fire rate Dexterity.
	[Fact]
	public void SpeedAndFireRateReadTheirOwnStats()
	{
		Player p = EnterWorld("Deceiver");
		Assert.Equal(29, p.PlayerStats[(int)StatUtils.PlayerStats.SPD]);
		Assert.Equal(31, p.PlayerStats[(int)StatUtils.PlayerStats.DEX]);
		Assert.Equal(6 + 29 / 14f, StatUtils.GetSpeed(p), 4);
		Assert.Equal(.0015f + 31 / 75f * (.008f - .0015f), StatUtils.GetAttackFrequency(p), 6);
		// Paralyzed stops a slowed player too.
		p.ConditionEffects.conditionEffects1 = (int)(ConditionEffects.Slowed | ConditionEffects.Paralyzed);
		p.ConditionEffects.OnUpdate();
		Assert.Equal(0, StatUtils.GetSpeed(p));
		p.ConditionEffects.conditionEffects1 = 0;
		p.ConditionEffects.OnUpdate();
	}

	// A NewTick with no statuses while no player is in the map (after a reconnect, before the new player) is skipped.
	[Fact]
	public void NewTickWithoutAPlayerIsSkipped()
	{
		Player p = EnterWorld();
		var handler = new Networking.NewTickHandler();
		var setPlayer = typeof(Map).GetProperty("Player", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		setPlayer.SetValue(Map, null);
		try
		{
			handler.Handle(new Networking.NewTick { UpdateStatuses = new ObjectStats[0], LightLevel = 0.5f }, GameManager.GetInstance);
			Assert.Equal(0.5f, Find("GlobalLight").GetComponent<Light2D>().intensity);
		}
		finally
		{
			setPlayer.SetValue(Map, p);
		}
	}
}
