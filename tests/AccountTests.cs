/*
 * Drive the shared game through its start canvas to test the login and register dialogs, their
 * error texts, logging out and remember-me. Most tests begin from LoggedOut, which gives them a
 * fresh account whose password is "secret" and leaves the canvas logged out. OpenRegister fills
 * the register dialog without sending it, so each test picks its own way to submit. Each step
 * waits on shown text or objects within a frame limit. The remember-me test instead starts
 * separate game processes and checks the lines they print.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameFixture;

[Collection("Game")]
public class AccountTests
{
	/// <summary>
	/// Register logs the new account in, so the click here logs it out. The returned name is used
	/// later both to log in again and as a name already taken.
	/// </summary>
	static string LoggedOut()
	{
		string name = Register("acct");
		EngineLoop.Click("LoginButton");
		Until(() => Text("LoggedInText") == "Logged out", 60, "logged out");
		return name;
	}

	/// <summary>
	/// The dialog is left filled but not sent. A second password that differs from the first lets
	/// the mismatch error be reached.
	/// </summary>
	static void OpenRegister(string name, string password, string password2)
	{
		EngineLoop.Click("LoginButton");
		Until(() => Active("RegisterButton"), 60, "login dialog");
		EngineLoop.Click("RegisterButton");
		Until(() => Active("password2Field"), 60, "register dialog");
		EngineLoop.Type("usernameField", name);
		EngineLoop.Type("passwordField", password);
		EngineLoop.Type("password2Field", password2);
	}

	/// <summary>
	/// Checks interactable, not presence: the play button is found while logged out, but it must
	/// take no clicks.
	/// </summary>
	static bool PlayEnabled => Find("PlayButton").GetComponent<Button>().interactable;

	[Fact]
	public void RegisteringWithReturnLogsInAndEnablesPlay()
	{
		LoggedOut();
		Assert.False(PlayEnabled);
		// Six hex characters of a new GUID make a name that no account registered earlier can
		// share.
		string name = "newbie" + Guid.NewGuid().ToString("N").Substring(0, 6);
		OpenRegister(name, "pw1", "pw1");
		// Return submits the dialog, so no submit button is clicked.
		EngineLoop.PressKey(KeyCode.Return);
		Until(() => Text("LoggedInText") == "Logged in as: " + name, 600, "registered");
		Assert.Equal("Logout", Text("LoginButtonText"));
		Assert.True(PlayEnabled);
		Assert.False(Active("RegisterDialog"));
	}

	[Fact]
	public void LoggingInThroughTheDialog()
	{
		string name = LoggedOut();
		EngineLoop.Click("LoginButton");
		Until(() => Active("LoginSubmitButton"), 60, "login dialog");
		EngineLoop.Type("usernameField", name);
		EngineLoop.Type("passwordField", "secret");
		EngineLoop.PressKey(KeyCode.Return);
		Until(() => Text("LoggedInText") == "Logged in as: " + name, 600, "logged in");
		Assert.True(PlayEnabled);
		Assert.False(Active("LoginDialog"));
	}

	[Fact]
	public void LoggingOutClearsTheLogin()
	{
		Register("leaver");
		EngineLoop.Click("LoginButton");
		Until(() => Text("LoggedInText") == "Logged out", 60, "logged out");
		Assert.Equal("Login", Text("LoginButtonText"));
		Assert.False(PlayEnabled);
		// The label alone is not enough: the username kept in InterSceneData must be emptied too.
		Assert.Equal(string.Empty, InterSceneData.Username);
		EngineLoop.Click("LoginButton");
		Until(() => Active("LoginDialog"), 60, "the button opens the login dialog again");
		EngineLoop.Click("LoginCloseButton");
	}

	// Each error shows the text and leaves the dialog usable: mending the input and trying again works.
	[Fact]
	public void RegisterAndLoginErrorsShowAndLeaveTheDialogsUsable()
	{
		string taken = LoggedOut();
		// "secre" against "secret" gives the mismatch. EngineLoop.Type then adds "t" to the field,
		// making "secre" + "t" = "secret", so the second submit passes that check and fails only
		// because LoggedOut already registered the name.
		OpenRegister(taken, "secret", "secre");
		EngineLoop.Click("RegisterSubmitButton");
		Until(() => Text("RegisterErrorText") == "Passwords do not match.", 60, "mismatch");
		EngineLoop.Type("password2Field", "t");
		EngineLoop.Click("RegisterSubmitButton");
		Until(() => Text("RegisterErrorText") == "Username is already taken", 600, "taken");
		EngineLoop.Click("RegisterCloseButton");
		Until(() => !Active("RegisterDialog"), 60, "register dialog closed");

		EngineLoop.Click("LoginButton");
		Until(() => Active("LoginSubmitButton"), 60, "login dialog");
		EngineLoop.Type("usernameField", taken);
		// The same pattern for login: "secre" is refused, then adding "t" gives the right password
		// and the retry logs in.
		EngineLoop.Type("passwordField", "secre");
		EngineLoop.Click("LoginSubmitButton");
		Until(() => Text("LoginErrorText") == "Incorrect username or password", 600, "wrong password");
		EngineLoop.Type("passwordField", "t");
		EngineLoop.Click("LoginSubmitButton");
		Until(() => Text("LoggedInText") == "Logged in as: " + taken, 600, "retried login");
	}

	// Three starts of the game sharing one prefs file: remember off, then on.
	[Fact]
	public void RememberMeLogsARestartedGameInByItself()
	{
		// The three runs share the prefs file but use different game processes. Each name carries
		// the same suffix, so the names are new on the server.
		string prefs = "prefs-remember.txt", suffix = Guid.NewGuid().ToString("N").Substring(0, 6);
		// "wait 300" gives the game time to start before the first "show" prints the texts. When
		// remember is off, "wait 1" stands in the toggle click's place.
		string[] RegisterAs(string name, bool remember) => new[]
		{
			"wait 300", "show", "click LoginButton", "wait 5", "click RegisterButton", "wait 5", "type usernameField " + name,
			"type passwordField secret", "type password2Field secret", remember ? "click rememberToggle" : "wait 1",
			"click RegisterSubmitButton", "wait 120", "show",
		};
		// The first run registers with remember off and is logged in during that run.
		Assert.Contains("LoggedInText \"Logged in as: forget" + suffix + "\"", RunGame(prefs, RegisterAs("forget" + suffix, false)));
		string second = RunGame(prefs, RegisterAs("keep" + suffix, true));
		// Only the output before the first click is searched, which is the start-up "show".
		// Because it reads "Logged out", the first run's login was not remembered.
		Assert.Contains("LoggedInText \"Logged out\"", second.Substring(0, second.IndexOf("clicked LoginButton")));
		Assert.Contains("LoggedInText \"Logged in as: keep" + suffix + "\"", second);
		// The third run gives no input and is logged in at start-up, by the login remembered in
		// the second run.
		Assert.Contains("LoggedInText \"Logged in as: keep" + suffix + "\"", RunGame(prefs, "wait 300", "show"));
	}
}
