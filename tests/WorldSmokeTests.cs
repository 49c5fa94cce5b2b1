using AssemblyCSharp;
using Xunit;

[Collection("Game")]
public class WorldSmokeTests
{
	[Fact]
	public void ANewHunterEntersTheNexus()
	{
		Player player = GameFixture.EnterWorld("Hunter");
		Assert.Equal("Nexus", GameManager.GetInstance.Map.Info.Name);
	}
}
