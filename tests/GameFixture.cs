using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Collections.Generic;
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
	internal static string RunGame(string prefs, params string[] commands)
	{
		var p = Start(Path.Combine(Root, "host/bin/Debug/net10.0/host.dll"), null, new Dictionary<string, string>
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

	internal static GameObject Find(string name) => EngineLoop.Find(name);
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
