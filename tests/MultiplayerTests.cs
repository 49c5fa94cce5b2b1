/*
 * Exercises two players in one world: this game, stepped in-process through EngineLoop, and a
 * second game process started from the host build and driven by text commands on its standard
 * input. That process's standard output is collected so assertions can search it. Each two-player
 * test enters the world, starts an OtherGame that registers a fresh account and creates a Hunter,
 * then waits for that player to show up among the map's entities. Other tests check that server
 * events reach the screen, that a bad login shows the error canvas, and that the network handler
 * reads awkwardly split frames from a local TCP listener.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using AssemblyCSharp;
using TMPro;
using UnityEngine;
using Xunit;
using static GameFixture;

// Two players in one world: this game and a second game process (host) fed typed commands.
[Collection("Game")]
public class MultiplayerTests
{
	/// <summary>
	/// Owns the second process. The constructor launches it and queues the sign-up script, and
	/// Dispose asks it to quit.
	/// </summary>
	sealed class OtherGame : IDisposable
	{
		readonly Process process;
		readonly StringBuilder output = new StringBuilder();
		/// <summary>
		/// A random six-character hex suffix gives each run a new account. The same string is the
		/// player name that Other and the output checks search for.
		/// </summary>
		internal readonly string Name = "other" + Guid.NewGuid().ToString("N").Substring(0, 6);

		internal OtherGame()
		{
			// Both games talk to the same server host. The child gets its own prefs file under
			// Work, named after the player, and shares the Assets data path.
			process = Start(Path.Combine(Root, "host/bin/Debug/net10.0/host.dll"), null, new Dictionary<string, string>
			{
				["GILGOR_HOST"] = Host,
				["UNITY_PLAYERPREFS"] = Path.Combine(Work, Name + ".txt"),
				["UNITY_DATAPATH"] = Path.Combine(Work, "Assets"),
			});
			// This handler runs on a reader thread, so the lock keeps appends from racing the
			// Output getter.
			process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			process.BeginOutputReadLine();
			// The script is only queued here and runs at the child's own pace, so the constructor
			// returns before the character exists. Callers must Wait for Other(other) to become
			// non-null.
			Do("wait 240", "click LoginButton", "wait 30", "click RegisterButton", "wait 30", "type usernameField " + Name, "type passwordField secret",
				"type password2Field secret", "click RegisterSubmitButton", "wait 120", "click PlayButton", "wait 200", "click CreateCharacterButton1",
				"wait 120", "click HunterButton", "wait 60", "click Create");
		}

		/// <summary>
		/// Flush runs after every line is written, so a batch of commands reaches the child
		/// together.
		/// </summary>
		internal void Do(params string[] commands)
		{
			foreach (string c in commands)
				process.StandardInput.WriteLine(c);
			process.StandardInput.Flush();
		}

		internal string Output { get { lock (output) return output.ToString(); } }

		public void Dispose()
		{
			Do("quit");
			// Allows 20000 ms for a clean quit. After that, Kill(true) ends the whole process
			// tree.
			if (!process.WaitForExit(20000))
				process.Kill(true);
		}
	}

	// Steps this game in about real time (the other game runs in real time) until the condition holds.
	static void Wait(Func<bool> condition, string what, int seconds = 90)
	{
		// The limit is real time rather than frames, because the other process runs on its own
		// clock.
		var clock = Stopwatch.StartNew();
		while (!condition())
		{
			// A timeout fails the test with a dump of this game's state from EngineLoop.Show().
			Assert.True(clock.Elapsed.TotalSeconds < seconds, what + " not reached\n" + EngineLoop.Show());
			EngineLoop.Step(1);
			// The 10 ms sleep after each frame keeps this game from running ahead of the other
			// process.
			System.Threading.Thread.Sleep(10);
		}
	}

	/// <summary>
	/// Excludes this game's own Player and matches by the other's generated name. It returns null
	/// until the server has sent that player.
	/// </summary>
	static ServerPlayer Other(OtherGame other) =>
		GameManager.GetInstance.Map.Entities.Values.OfType<ServerPlayer>().FirstOrDefault(p => !(p is Player) && p.Name == other.Name);

	static IEnumerable<TextMeshProUGUI> Texts(Character c) => c.Canvas.GetComponentsInChildren<TextMeshProUGUI>();

	static void Key(KeyCode key) => OptionsTests.Key(key);

	// Walks with W/A/S/D until the player stands at (x, y).
	static void WalkTo(Player me, float x, float y)
	{
		// Each key is held while the remaining offset points its way by more than 0.1. For
		// example, dx = -2 and dy = 0.05 press only A.
		var keys = new Dictionary<string, Func<float, float, bool>>
		{
			["A"] = (dx, dy) => dx < -0.1f, ["D"] = (dx, dy) => dx > 0.1f, ["S"] = (dx, dy) => dy < -0.1f, ["W"] = (dx, dy) => dy > 0.1f,
		};
		// Gives up after 900 frames, or stops once within 0.15 of the target.
		for (int i = 0; i < 900 && Vector2.Distance(new Vector2(me.RenderedPosition.X, me.RenderedPosition.Y), new Vector2(x, y)) > 0.15f; i++)
		{
			foreach (var k in keys)
				EngineLoop.Execute((k.Value(x - me.RenderedPosition.X, y - me.RenderedPosition.Y) ? "keydown " : "keyup ") + k.Key);
			EngineLoop.Step(1);
		}
		// Releases every key so no movement carries into the following steps.
		foreach (string k in keys.Keys)
			EngineLoop.Execute("keyup " + k);
		EngineLoop.Step(1);
		// The final check allows 0.5 because the loop may end on its frame bound.
		Assert.True(Vector2.Distance(new Vector2(me.RenderedPosition.X, me.RenderedPosition.Y), new Vector2(x, y)) < 0.5f, "walked to " + x + "," + y + " but at " + me.RenderedPosition.X + "," + me.RenderedPosition.Y);
	}

	// Holds the left button aimed at a world point until the condition holds (a bound in frames).
	static bool ShootAt(Vector3 world, Func<bool> until)
	{
		// Converts the world point to screen coordinates through the main camera.
		EngineLoop.SetMouse(Camera.main.WorldToScreenPoint(world));
		EngineLoop.Execute("keydown Mouse0");
		// Waits at most 240 frames. The result is returned so the caller can assert on it.
		bool seen = EngineLoop.WaitUntil(until, 240);
		EngineLoop.Execute("keyup Mouse0");
		EngineLoop.Step(1);
		return seen;
	}

	[Fact]
	public void EachPlayerSeesTheOtherMoveListAndTeleportTo()
	{
		Player me = EnterWorld();
		using var other = new OtherGame();
		Wait(() => Other(other) != null, "the other player");
		ServerPlayer them = Other(other);
		// The other's name label sits on its own canvas, and the list is checked across its six
		// slots.
		Assert.Contains(Texts(them), t => t.name == "GameEntityNameText(Clone)" && t.text == other.Name);
		Wait(() => Enumerable.Range(0, 6).Any(i => Text("PlayerListName" + i) == other.Name), "the player list");

		float x = them.Position.X;
		// The other's script waits, then holds D. Success means its position grows by more than
		// one unit.
		other.Do("wait 300", "key D 40");
		Wait(() => them.Position.X > x + 1, "the other's move");
		// Clicks the list entry whose slot index shows the other's name.
		EngineLoop.Click("PlayerListEntry" + Enumerable.Range(0, 6).First(i => Text("PlayerListName" + i) == other.Name));
		Assert.Equal(other.Name, Text("PlayerTooltipName"));
		EngineLoop.Click("TeleportButton");
		Wait(() => Vector2.Distance(new Vector2(me.Position.X, me.Position.Y), new Vector2(them.Position.X, them.Position.Y)) < 0.5f, "teleported to the other");

		// "show" makes the other process print its UI texts. The regex accepts any PlayerListName
		// slot.
		other.Do("wait 60", "show");
		Wait(() => other.Output.Contains("GameEntityNameText(Clone) \"" + me.Name + "\"") && System.Text.RegularExpressions.Regex.IsMatch(other.Output, "PlayerListName\\d \"" + me.Name + "\""), "the other sees this player");
	}

	[Fact]
	public void EachSeesTheOthersChatAndShots()
	{
		Player me = EnterWorld();
		using var other = new OtherGame();
		Wait(() => Other(other) != null, "the other player");
		ServerPlayer them = Other(other);

		other.Do("wait 300", "key Return", "wait 5", "type ChatInput hello from " + other.Name, "key Return");
		// The chat line is matched with its color markup around the speaker's name.
		Wait(() => Resources.FindObjectsOfTypeAll<UnityEngine.UI.Text>().Any(t => t.name == "GameChatText" && t.text.Contains(other.Name + "</color>: <color=#FFFFFF>hello from " + other.Name)), "the other's chat line");
		Assert.Contains(Texts(them), t => t.name == "MessagePopupText" && t.text == "hello from " + other.Name);
		// The popup appears only above the speaker, never above this player.
		Assert.DoesNotContain(Texts(me), t => t.name == "MessagePopupText" && t.text.Contains(other.Name));

		Key(KeyCode.Return);
		EngineLoop.Type("ChatInput", "hi back");
		Key(KeyCode.Return);
		// The other aims and holds mouse button 0. Projectile keys are tuples whose first item is
		// the owner's id.
		other.Do("mouse 1400 540", "mousebutton 0 90");
		Wait(() => GameManager.GetInstance.Map.Projectiles.Keys.Any(k => k.Item1 == them.Id), "the other's arrows");
		other.Do("show");
		Wait(() => other.Output.Contains("MessagePopupText \"hi back\""), "this player's chat at the other");
	}

	[Fact]
	public void TheServersEventsReachTheScreen()
	{
		Player me = EnterWorld();
		// Turns Particle Master on for the heal particles checked below. The finally block toggles
		// it back for later tests.
		OptionsTests.OpenOptions("Video");
		OptionsTests.ClickRow("Particle Master");
		OptionsTests.CloseOptions();
		try
		{
			WalkTo(me, 8.5f, 6.5f);
			// An arrow into the wall west of here: SquareHit comes back as ObjectDamage, a number on that wall.
			Assert.True(ShootAt(new Vector3(6.5f, 7.5f, 0), () => UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>()
				.Any(t => t.name == "DamageText(Clone)" && t.text.StartsWith("-") && t.transform.root.name == "baseFace(Clone)")), "damage on the wall");

			// Arrows into the crab: EnemyHit comes back as Damage, a number on the crab.
			Wait(() => GameManager.GetInstance.Map.Entities.Values.OfType<Character>().Any(e => e.Name == "Sand Crab"), "the crab", 30);
			Character crab = GameManager.GetInstance.Map.Entities.Values.OfType<Character>().First(e => e.Name == "Sand Crab");
			Assert.True(ShootAt(crab.Child.transform.position, () => crab.HasCanvas() && Texts(crab).Any(t => t.text.StartsWith("-"))), "damage on the crab");

			// Its bubbles hit this player: Damage and a red flash (ShowEffect).
			Wait(() => Texts(me).Any(t => t.name == "DamageText(Clone)" && t.text.StartsWith("-")) && me.SpriteChild.material.GetFloat("_FlashRate") == 8, "damage and a flash on this player", 30);

			// A potion (middle button on its inventory slot): the heal effect and a Notification of the health gained.
			Key(KeyCode.T);
			// The inventory counts as open once it has slid to a rounded y of 325.
			Until(() => Active("InventoryDisplay") && Mathf.Round(Find("InventoryDisplay").transform.localPosition.y) == 325, 300, "inventory");
			// The potion slot is the child named "4".
			GameObject slot = Find("InventoryDisplay").GetComponentsInChildren<Transform>().First(t => t.name == "4").gameObject;
			EngineLoop.SetMouse(OptionsTests.Point(slot));
			EngineLoop.Step(1);
			EngineLoop.HoldMouse(2, 1);
			Wait(() => Texts(me).Any(t => t.text.StartsWith("+")), "the heal notification", 30);
			Assert.Contains(me.Child.GetComponentsInChildren<ParticleSystem>(), p => p.name.StartsWith("InstantHealParticle"));
			Key(KeyCode.T);
		}
		finally
		{
			OptionsTests.OpenOptions("Video");
			OptionsTests.ClickRow("Particle Master");
			OptionsTests.CloseOptions();
		}
	}

	[Fact]
	public void AHelloWithABadLoginShowsTheErrorCanvas()
	{
		if (InWorld) ToTitle();
		Register("failure");
		EngineLoop.Click("PlayButton");
		Until(() => Named("CreateCharacterButton") != null, 600, "character list");
		// The password the game's Hello carries no longer matches the account's.
		InterSceneData.Password = "not the password";
		EngineLoop.Click(Named("CreateCharacterButton").name);
		Until(() => Active("HunterButton"), 600, "class cards");
		EngineLoop.Step(2);
		EngineLoop.Click("HunterButton");
		Until(() => Active("Create"), 600, "create button");
		EngineLoop.Step(30);
		EngineLoop.Click("Create");
		Wait(() => Active("ErrorCanvas"), "the error canvas", 30);
		Assert.Equal(("Login failed", "Incorrect username or password."), (Text("ErrorTitle"), Text("ErrorText")));
		Assert.Equal(Color.red, Find("ErrorTitle").GetComponent<UnityEngine.UI.Text>().color);
		// A failed Hello leaves the map without a local player.
		Assert.Null(GameManager.GetInstance.Map.Player);
		Find("ErrorCanvas").SetActive(false);
		// Returns to the title so later tests start from a known screen.
		InterSceneData.GoToTitleScreen();
		EngineLoop.Step(10);
	}

	[Fact]
	public void TheOtherSeesThisPlayersSkillShot()
	{
		Player me = EnterWorld();
		using var other = new OtherGame();
		WalkTo(me, 12.5f, 8.5f);
		Key(KeyCode.LeftShift);
		// LeftShift opens the skill tree, where PowerArrow1 is learned before the shot.
		Until(() => Active("SkillTree"), 120, "skill tree from the Skill Manager");
		EngineLoop.Click("PowerArrow1");
		EngineLoop.Click("SkillTreeCloseButton");
		Until(() => !Active("SkillTree"), 300, "skill tree closed");
		Wait(() => Other(other) != null, "the other player");
		other.Do("wait 300", "show");
		// The shot needs at least 30 MP and the other already seeing this player.
		Wait(() => other.Output.Contains("GameEntityNameText(Clone) \"" + me.Name + "\"") && me.MP >= 30, "the other in the world, and mana");
		// Aims two units to the right of this player; Space then fires the skill.
		EngineLoop.SetMouse(Camera.main.WorldToScreenPoint(me.Child.transform.position + new Vector3(2, 0, 0)));
		Key(KeyCode.Space);
		Assert.Contains(GameManager.GetInstance.Map.Projectiles.Keys, k => k.Item1 == me.Id);
		// Thirty pairs of "wait 2" and "show" make the other print repeatedly while the projectile
		// is in flight.
		other.Do(Enumerable.Repeat(new[] { "wait 2", "show" }, 30).SelectMany(c => c).ToArray());
		Wait(() => other.Output.Contains("projectile_" + me.Id + "_"), "this player's skill shot at the other");
	}

	// The game's receive goes on through a header split over two segments, a message of an unknown id and frames already waiting.
	[Fact]
	public void SplitHeadersUnknownIdsAndWaitingFramesAreAllRead()
	{
		if (InWorld) ToTitle();
		// Port 0 lets the system pick a free port.
		var listener = new TcpListener(IPAddress.Parse(Host), 0);
		listener.Start();
		var handler = new Networking.NetworkHandler(GameManager.GetInstance);
		// The handler's own socket is replaced, through reflection, by one connected to the local
		// listener.
		handler.skt.Dispose();
		var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		socket.Connect((IPEndPoint)listener.LocalEndpoint);
		typeof(Networking.NetworkHandler).GetField("skt", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(handler, socket);
		using Socket server = listener.AcceptSocket();
		listener.Stop();
		// NoDelay keeps the separate sends below from being merged by Nagle buffering.
		server.NoDelay = true;
		// pendings is a static queue shared by handlers. It is cleared so leftovers from earlier
		// tests don't count.
		var pendings = (ConcurrentQueue<Networking.Message>)typeof(Networking.NetworkHandler).GetField("pendings", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		pendings.Clear();
		handler.BeginHandling();

		// Write returns the number of bytes it filled in the 256-byte buffer, and Take trims the
		// frame to that length.
		byte[] Frame(string message)
		{
			var buff = new byte[256];
			return buff.Take(new Networking.Text { Name = "", Recipient = "", Message = message }.Write(buff)).ToArray();
		}
		// Picks the first id from 1 to 255 that has no entry in Message.Packets.
		byte unknown = Enumerable.Range(1, 255).Select(i => (byte)i).First(i => !Networking.Message.Packets.ContainsKey((Networking.Message.MessageID)i));
		// Sends a frame with the unknown id and three payload bytes, which the reader must skip.
		server.Send(new byte[] { 0, 0, 0, 3, unknown, 1, 2, 3 });
		byte[] one = Frame("one");
		// Sends the first two bytes, then pauses 300 ms, so the header arrives in two segments.
		server.Send(one.Take(2).ToArray());
		System.Threading.Thread.Sleep(300);
		server.Send(one.Skip(2).ToArray());
		// "two" and "three" arrive in one send, so the second frame is already waiting.
		server.Send(Frame("two").Concat(Frame("three")).ToArray());

		var got = new List<string>();
		// Polls up to 100 times, 50 ms apart (about 5 s), until three texts are read.
		for (int i = 0; i < 100 && got.Count < 3; i++, System.Threading.Thread.Sleep(50))
			while (pendings.TryDequeue(out Networking.Message m))
				if (m is Networking.Text t) got.Add(t.Message);
		// Disposed before the assert, so the handler is shut down even when the check fails.
		handler.Dispose();
		Assert.Equal(new[] { "one", "two", "three" }, got);
	}
}
