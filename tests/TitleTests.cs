using Xunit;

[Collection("Game")]
public class TitleTests
{
	// The fixture builds the game as host/ does; the title screen loaded the game data and shows the start canvas.
	[Fact]
	public void TheTitleScreenLoadsTheGameDataAndShowsTheStartCanvas()
	{
		Assert.NotNull(TitleScreenController.GameData);
		Assert.Equal("Logged out", GameFixture.Text("LoggedInText"));
		Assert.Equal("Login", GameFixture.Text("LoginButtonText"));
		Assert.False(GameFixture.Find("PlayButton").GetComponent<UnityEngine.UI.Button>().interactable);
	}
}
