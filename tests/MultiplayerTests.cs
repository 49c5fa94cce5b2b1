using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
	sealed class OtherGame : IDisposable
	{
		readonly Process process;
		readonly StringBuilder output = new StringBuilder();
		internal readonly string Name = "other" + Guid.NewGuid().ToString("N").Substring(0, 6);

		internal OtherGame()
		{
			process = Start(Path.Combine(Root, "host/bin/Debug/net10.0/host.dll"), null, new Dictionary<string, string>
			{
				["GILGOR_HOST"] = Host,
				["UNITY_PLAYERPREFS"] = Path.Combine(Work, Name + ".txt"),
				["UNITY_DATAPATH"] = Path.Combine(Work, "Assets"),
			});
			process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			process.BeginOutputReadLine();
			Do("wait 240", "click LoginButton", "wait 30", "click RegisterButton", "wait 30", "type usernameField " + Name, "type passwordField secret",
				"type password2Field secret", "click RegisterSubmitButton", "wait 120", "click PlayButton", "wait 200", "click CreateCharacterButton1",
				"wait 120", "click HunterButton", "wait 60", "click Create");
		}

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
			if (!process.WaitForExit(20000))
				process.Kill(true);
		}
	}

	// Steps this game in about real time (the other game runs in real time) until the condition holds.
	static void Wait(Func<bool> condition, string what, int seconds = 90)
	{
		var clock = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(clock.Elapsed.TotalSeconds < seconds, what + " not reached\n" + EngineLoop.Show());
			EngineLoop.Step(1);
			System.Threading.Thread.Sleep(10);
		}
	}

	static ServerPlayer Other(OtherGame other) =>
		GameManager.GetInstance.Map.Entities.Values.OfType<ServerPlayer>().FirstOrDefault(p => !(p is Player) && p.Name == other.Name);

	static IEnumerable<TextMeshProUGUI> Texts(Character c) => c.Canvas.GetComponentsInChildren<TextMeshProUGUI>();

	static void Key(KeyCode key)
	{
		EngineLoop.Step(1);
		EngineLoop.PressKey(key);
	}

	[Fact]
	public void EachPlayerSeesTheOtherMoveListAndTeleportTo()
	{
		Player me = EnterWorld();
		using var other = new OtherGame();
		Wait(() => Other(other) != null, "the other player");
		ServerPlayer them = Other(other);
		Assert.Contains(Texts(them), t => t.name == "GameEntityNameText(Clone)" && t.text == other.Name);
		Wait(() => Enumerable.Range(0, 6).Any(i => Text("PlayerListName" + i) == other.Name), "the player list");

		float x = them.Position.X;
		other.Do("wait 300", "key D 40");
		Wait(() => them.Position.X > x + 1, "the other's move");
		EngineLoop.Click("PlayerListEntry" + Enumerable.Range(0, 6).First(i => Text("PlayerListName" + i) == other.Name));
		Assert.Equal(other.Name, Text("PlayerTooltipName"));
		EngineLoop.Click("TeleportButton");
		Wait(() => Vector2.Distance(new Vector2(me.Position.X, me.Position.Y), new Vector2(them.Position.X, them.Position.Y)) < 0.5f, "teleported to the other");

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
		Wait(() => Resources.FindObjectsOfTypeAll<UnityEngine.UI.Text>().Any(t => t.name == "GameChatText" && t.text.Contains(other.Name + "</color>: <color=#FFFFFF>hello from " + other.Name)), "the other's chat line");
		Assert.Contains(Texts(them), t => t.name == "MessagePopupText" && t.text == "hello from " + other.Name);
		Assert.DoesNotContain(Texts(me), t => t.name == "MessagePopupText" && t.text.Contains(other.Name));

		Key(KeyCode.Return);
		EngineLoop.Type("ChatInput", "hi back");
		Key(KeyCode.Return);
		other.Do("mouse 1400 540", "mousebutton 0 90");
		Wait(() => GameManager.GetInstance.Map.Projectiles.Keys.Any(k => k.Item1 == them.Id), "the other's arrows");
		other.Do("show");
		Wait(() => other.Output.Contains("MessagePopupText \"hi back\""), "this player's chat at the other");
	}
}
