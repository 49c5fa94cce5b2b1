using Xunit;

[Collection("Game")]
public class TitleTests
{
	// The game as `dotnet run --project host` starts it: the title screen loads the game data and shows the start canvas.
	[Fact]
	public void TheTitleScreenLoadsTheGameDataAndShowsTheStartCanvas()
	{
		string shown = GameFixture.RunGame("prefs-title.txt", "wait 240", "show");
		Assert.Contains("LoggedInText \"Logged out\"", shown);
		Assert.Contains("LoginButtonText \"Login\"", shown);
		Assert.DoesNotContain("Cannot access", shown);
	}
}
