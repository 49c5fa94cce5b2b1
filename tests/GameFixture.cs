using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One game, built as host/ builds it, against one server stand-in, for the whole run: the client keeps static state.
public sealed class GameFixture : IDisposable
{
	internal static readonly string Root = FindRoot();
	// The loopback address the server stand-in and the games use (GILGOR_HOST, default 127.0.0.1).
	internal static readonly string Host = Environment.GetEnvironmentVariable("GILGOR_HOST") ?? "127.0.0.1";
	internal static readonly string Work = Path.Combine(Path.GetTempPath(), "gilgor-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
	private readonly Process server;

	public GameFixture()
	{
		Directory.CreateDirectory(Work);
		server = Start(Path.Combine(Root, "stubs/Server/bin/Debug/net10.0/Server.dll"), null, new Dictionary<string, string> { ["GILGOR_HOST"] = Host });
		server.BeginOutputReadLine(); // read, so that the server never waits on a full pipe
		WaitForPort(3000);
		WaitForPort(2060);
		Environment.SetEnvironmentVariable("GILGOR_HOST", Host);
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Work, "prefs-main.txt"));
		Environment.SetEnvironmentVariable("UNITY_DATAPATH", Path.Combine(Work, "Assets"));
		Scene.BuildGame();
		Assert.True(EngineLoop.WaitUntil(() => Text("LoggedInText") == "Logged out" && Active("LoginButton"), 1200), EngineLoop.Show());
	}

	public void Dispose()
	{
		try { server.Kill(true); } catch { }
	}

	private static string FindRoot()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj")))
			dir = Path.GetDirectoryName(dir);
		return dir;
	}

	internal static Process Start(string dll, string args, Dictionary<string, string> env = null)
	{
		var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + (args ?? ""))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			WorkingDirectory = Path.GetDirectoryName(dll),
		};
		if (env != null)
			foreach (var e in env)
				info.Environment[e.Key] = e.Value;
		var p = Process.Start(info);
		p.ErrorDataReceived += (s, e) => { };
		p.BeginErrorReadLine();
		return p;
	}

	/// <summary>A second game process (host), fed typed commands; returns all it printed.</summary>
	internal static string RunGame(string prefs, params string[] commands) => RunGame(prefs, null, commands);

	/// <summary>The same with host arguments ("editor": the map editor's scene).</summary>
	internal static string RunGame(string prefs, string args, string[] commands)
	{
		var p = Start(Path.Combine(Root, "host/bin/Debug/net10.0/host.dll"), args, new Dictionary<string, string>
		{
			["GILGOR_HOST"] = Host,
			["UNITY_PLAYERPREFS"] = Path.Combine(Work, prefs),
			["UNITY_DATAPATH"] = Path.Combine(Work, "Assets"),
		});
		var output = p.StandardOutput.ReadToEndAsync();
		foreach (string c in commands)
			p.StandardInput.WriteLine(c);
		p.StandardInput.WriteLine("quit");
		if (!p.WaitForExit(120000))
			p.Kill(true);
		return output.Result;
	}

	private static void WaitForPort(int port)
	{
		for (int i = 0; i < 600; i++)
		{
			try { using var c = new TcpClient(Host, port); return; }
			catch (SocketException) { System.Threading.Thread.Sleep(100); }
		}
		throw new TimeoutException("server stand-in did not open port " + port);
	}

	private static int accounts;

	/// <summary>Registers a new account through the start canvas and the register dialog (remember off).</summary>
	internal static string Register(string prefix = "player")
	{
		if (InWorld) ToTitle();
		if (Active("SelectBackButton")) { EngineLoop.Click("SelectBackButton"); Until(() => !Active("CharacterSelectCanvas"), 600, "start canvas"); }
		Until(() => Active("LoggedInText"), 600, "start canvas");
		if (Text("LoginButtonText") == "Logout") EngineLoop.Click("LoginButton");
		string name = prefix + (++accounts) + Guid.NewGuid().ToString("N").Substring(0, 4);
		EngineLoop.Click("LoginButton");
		Until(() => Active("RegisterButton"), 120, "login dialog");
		EngineLoop.Click("RegisterButton");
		Until(() => Active("password2Field"), 120, "register dialog");
		EngineLoop.Type("usernameField", name);
		EngineLoop.Type("passwordField", "secret");
		EngineLoop.Type("password2Field", "secret");
		EngineLoop.Click("RegisterSubmitButton");
		Until(() => Text("LoggedInText") == "Logged in as: " + name, 600, "registered " + name);
		return name;
	}

	internal static bool InWorld => GameManager.GetInstance?.Map?.Player != null && Scene.GameWorld.activeInHierarchy;
	internal static Player Player => GameManager.GetInstance.Map.Player;

	/// <summary>A new account's new character of that class, standing in the Nexus.</summary>
	internal static Player EnterWorld(string className = "Hunter")
	{
		Register(className.ToLowerInvariant());
		var before = new HashSet<GameObject>(Resources.FindObjectsOfTypeAll<UnityEngine.UI.Button>().Select(b => b.gameObject)); // an earlier account's list shows until this one's arrives
		EngineLoop.Click("PlayButton");
		Until(() => Named("CreateCharacterButton") is GameObject b && !before.Contains(b), 600, "character list");
		EngineLoop.Click(Named("CreateCharacterButton").name);
		Until(() => Active(className + "Button"), 600, "class cards");
		EngineLoop.Click("CloseSelection"); // the card expanded at the last creation stays so until closed
		EngineLoop.Step(2);
		EngineLoop.Click(className + "Button");
		Until(() => Active("Create"), 600, "create button");
		EngineLoop.Step(30);
		EngineLoop.Click("Create");
		Until(() => InWorld && !Active("LoadingText"), 1800, "world loaded");
		Until(() => !Active("LoadingScreen"), 600, "loading overlay gone");
		Until(() => InputHandler.Focus == typeof(Map), 6000, "input on the map");
		return Player;
	}

	/// <summary>Pause, then back to character select (InterSceneData.GoToTitleScreen).</summary>
	internal static void ToTitle()
	{
		EngineLoop.PressKey(KeyCode.Escape);
		Until(() => Active("CharacterSelectButton"), 120, "pause menu");
		EngineLoop.Click("CharacterSelectButton");
		Until(() => Scene.TitleScreen.activeInHierarchy, 600, "title screen");
	}

	internal static GameObject Find(string name) => EngineLoop.Find(name);
	/// <summary>The first active button whose name starts with the prefix.</summary>
	internal static GameObject Named(string prefix) =>
		UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().Select(b => b.gameObject).FirstOrDefault(o => o.activeInHierarchy && o.name.StartsWith(prefix));
	internal static bool Active(string name) => EngineLoop.Find(name) != null;
	internal static string Text(string name)
	{
		GameObject o = EngineLoop.Find(name);
		if (o == null) return null;
		var t = o.GetComponent<TMPro.TMP_Text>();
		if (t != null) return t.text;
		var u = o.GetComponent<UnityEngine.UI.Text>();
		return u != null ? u.text : null;
	}
	internal static void Until(Func<bool> condition, int frames = 1200, string what = null) =>
		Assert.True(EngineLoop.WaitUntil(condition, frames), (what ?? "condition") + " not reached\n" + EngineLoop.Show());
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }

/// <summary>Jobs run in the order of their names, as a player takes them in one session.</summary>
public sealed class ByName : ITestCaseOrderer
{
	public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> cases) where TTestCase : ITestCase =>
		cases.OrderBy(c => c.TestMethod.TestClass.Class.Name).ThenBy(c => c.TestMethod.Method.Name, StringComparer.Ordinal);
}
