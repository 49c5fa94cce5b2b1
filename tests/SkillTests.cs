using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

// The skill tree at the Skill Manager, the skill bar and Multishot, as a level 15 character (6 skill points) plays them.
[Collection("Game")]
public class SkillTests
{
	const float TileSize = 1080 / 14f; // screen pixels per tile (orthographic size 7)

	/// <summary>Walks down to the Skill Manager and opens its tree with the interact key.</summary>
	static void OpenTree()
	{
		EngineLoop.Execute("keydown S");
		GameFixture.Until(() => GameFixture.Player.RenderedPosition.Y < 8.9f, 600, "beside the Skill Manager (12.5, 7.5)");
		EngineLoop.Execute("keyup S");
		EngineLoop.Step(1);
		Assert.Equal("Skill Manager", GameFixture.Text("AllUseButtonTooltip"));
		EngineLoop.PressKey(KeyCode.LeftShift);
		GameFixture.Until(() => GameFixture.Active("SkillTree"), 60, "skill tree open");
	}

	/// <summary>Opens the tree, clicks the nodes and closes it with Escape (the close sends SetSkillTree).</summary>
	static void Pick(params string[] nodes)
	{
		OpenTree();
		foreach (string node in nodes)
			Click(node);
		CloseTree();
	}

	static void CloseTree()
	{
		EngineLoop.PressKey(KeyCode.Escape);
		GameFixture.Until(() => !GameFixture.Active("SkillTree"), 60, "skill tree closed");
		EngineLoop.Step(1); // the frame after a close is input-locked (InputHandler.FrameLock)
	}

	/// <summary>Aims dx tiles right and dy tiles up of the player (the camera follows it) and presses the first skill key.</summary>
	static void UseSkill(float dx, float dy = 0)
	{
		EngineLoop.SetMouse(new Vector3(960 + dx * TileSize, 540 + dy * TileSize, 0));
		EngineLoop.PressKey(KeyCode.Space);
	}

	static Vector3 Where(Player p) => new Vector3(p.RenderedPosition.X, p.RenderedPosition.Y);

	/// <summary>A click on a node, then a frame for the tree to follow it.</summary>
	static void Click(string node)
	{
		EngineLoop.Click(node);
		EngineLoop.Step(1);
	}

	static string Points => GameFixture.Text("SkillPointCounter");

	[Fact]
	public void TheTreeSpendsAndFreesPointsAndTheServerKeepsItForTheNextLoad()
	{
		GameFixture.EnterWorld("Hunter");
		OpenTree();
		Assert.True(GameFixture.Active("HunterHolder") && !GameFixture.Active("DecieverHolder"));
		Assert.Equal("Skill Points: 6", Points);
		Click("PowerArrow1");
		Click("PowerArrow2");
		Assert.Equal("Skill Points: 4", Points);
		Click("PowerArrow2");
		Assert.Equal("Skill Points: 5", Points);

		EngineLoop.SetMouse(GameFixture.Find("PowerArrow1").transform.position);
		GameFixture.Until(() => GameFixture.Active("SkillTooltip"), 10, "tooltip");
		Assert.Equal(("Power Arrow 1", "Active-1 Skill Point", "Fire a heavy arrow for 65 damage."),
			(GameFixture.Text("SkillTooltipName"), GameFixture.Text("SkillTooltipCost"), GameFixture.Text("SkillTooltipDescription")));

		EngineLoop.Click("SkillTreeCloseButton");
		GameFixture.Until(() => !GameFixture.Active("SkillTree") && GameFixture.Active("SkillIndicator0"), 60, "closed, skill on the bar");
		Assert.False(GameFixture.Active("SkillIndicator1"));

		EngineLoop.Step(1); // input-locked frame
		GameFixture.ToTitle();
		string character = InterSceneData.CharacterId.ToString();
		GameFixture.Until(() => GameFixture.Active(character), 600, "character list");
		EngineLoop.Click(character);
		GameFixture.Until(() => GameFixture.InWorld && !GameFixture.Active("LoadingScreen"), 1800, "world loaded again");
		OpenTree();
		Assert.Equal("Skill Points: 5", Points);
		CloseTree();
	}

	[Fact]
	public void TheSkillBarShootsAndTeleportsWithMana()
	{
		GameFixture.EnterWorld("Hunter");
		Pick("PowerArrow1");
		Player hunter = GameFixture.Player;
		int mp = hunter.MP;
		UseSkill(2);
		Assert.Contains(GameManager.GetInstance.Map.Projectiles.Keys, id => id.Item1 == hunter.Id);
		GameFixture.Until(() => hunter.MP <= mp - 30 + 5, 600, "mana spent on the server");

		Player deceiver = GameFixture.EnterWorld("Deceiver");
		Pick("Teleport1");
		float x = deceiver.RenderedPosition.X;
		UseSkill(3);
		GameFixture.Until(() => Mathf.Abs(deceiver.RenderedPosition.X - (x + 3)) < 0.1f, 600, "teleported 3 tiles right");
	}

	[Fact]
	public void MultishotFiresTheExtraBulletsItRolls()
	{
		Player player = GameFixture.EnterWorld("Hunter");
		Pick("Multishot1", "Multishot2", "Multishot3", "Multishot4", "Multishot5");
		var seen = new HashSet<byte>();
		int most = 0;
		EngineLoop.SetMouse(new Vector3(960 + 2 * TileSize, 540, 0));
		EngineLoop.Execute("keydown Mouse0");
		GameFixture.Until(() =>
		{
			var fired = GameManager.GetInstance.Map.Projectiles.Keys.Where(id => id.Item1 == player.Id && seen.Add(id.Item2)).ToList();
			most = Mathf.Max(most, fired.Count);
			return most == 3;
		}, 1200, "a shot of three bullets");
		EngineLoop.Execute("keyup Mouse0");
	}

	[Fact]
	public void UnmetRequirementsTooLittleManaAndUnpassableSpotsAreRefused()
	{
		Player player = GameFixture.EnterWorld("Deceiver");
		OpenTree();
		Click("Teleport2");
		Assert.Equal("Skill Points: 6", Points);
		Click("Teleport1");
		Assert.Equal("Skill Points: 5", Points);
		CloseTree();

		UseSkill(3.5f, -3); // floor beside the deep water
		GameFixture.Until(() => player.RenderedPosition.Y < 7, 600, "teleported down");
		EngineLoop.Step(30);
		Vector3 start = Where(player);
		UseSkill(18.5f - start.x, 4.5f - start.y); // deep water, 3 tiles away
		UseSkill(6, 0); // floor, 6 tiles away
		EngineLoop.Step(300);
		Assert.Equal(start, Where(player));

		for (int i = 0; player.MP >= 30; i++)
		{
			float y = player.RenderedPosition.Y;
			UseSkill(0, i % 2 == 0 ? 2 : -2);
			GameFixture.Until(() => Mathf.Abs(player.RenderedPosition.Y - y) > 1 || player.MP < 30, 600, "teleport " + i);
			EngineLoop.Step(10);
		}
		Vector3 spent = Where(player);
		UseSkill(0, 2);
		EngineLoop.Step(300);
		Assert.Equal(spent, Where(player));
	}
}
