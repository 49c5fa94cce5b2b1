using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json.Linq;
using Xunit;

// The map editor's scene runs in a second process (host "editor"): the game's scene is built in this one.
[Collection("Game")]
public class EditorTests
{
	// Screen points: palette entry i (three columns 40 px apart, rows 40 px down) and cell (x, y) at the start view.
	static string Entry(int i) => $"mouse {120 + i % 3 * 40} {854 - i / 3 * 40}";
	static string Cell(int x, int y) => $"mouse {973 + x * 27} {553 + y * 27}";
	const string Press = "mousebutton 0 1";

	[Fact]
	public void PaintedCellsComeBackAfterSaveAndLoad()
	{
		string maps = Path.Combine(GameFixture.Work, "Assets/Resources/Maps");
		string output = GameFixture.RunGame("prefs-editor.txt", "editor", new[]
		{
			Entry(0), Press, Cell(0, 0), Press, Cell(1, 0), Press,        // Forest Grass
			Entry(2), Press, Cell(2, 1), Press,                          // Stone Floor
			"click ModeButton", "click ModeButton", Cell(1, 1), Press, "click ModeButton", // Region with no pick paints nothing
			"click DrawButton", Cell(1, 0), Press,                         // Erase
			"click DrawButton", Cell(0, 0), Press, Cell(0, 1), Press,      // Select picks Forest Grass, then draws it
			"click ModeButton", Entry(4), Press, Cell(0, 0), Press,      // Object: Stone Wall
			"click ModeButton", Entry(0), Press, Cell(2, 1), Press,      // Region: Spawn
			"click ModeButton", "click ModeButton", "type SearchField skill", Entry(0), "wait 1", "show", Press,
			Cell(1, 0), "key RightArrow 2", "scroll -5", "wait 1", Press, // Skill Manager, panned right 1 and zoomed out: cell (3, 0)
			"click SaveButton",
			"mouse 1200 800", Press, "click LoadButton", "click SaveButton", // a cell painted after the save is gone after the load
		});
		Assert.Contains("TooltipText \"Skill Manager\"", output);

		string saved = File.ReadAllText(Path.Combine(maps, "Current.json"));
		Assert.Equal(saved, File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(maps, "Backups")))));
		JObject map = JObject.Parse(saved);
		using var zlib = new ZLibStream(new MemoryStream(map["data"].ToObject<byte[]>()), CompressionMode.Decompress);
		using var reader = new BinaryReader(zlib);
		var cells = new List<string>();
		for (int i = 0; i < (int)map["width"] * (int)map["height"]; i++)
		{
			JToken loc = map["dict"][(reader.ReadByte() << 8) | reader.ReadByte()];
			string cell = $"{loc["ground"]}/{loc["obj"]?["id"]}/{loc["region"]}";
			if (cell != "//")
				cells.Add($"{i % (int)map["width"]},{i / (int)map["width"]} {cell}");
		}
		Assert.Equal(new[] { "0,0 Forest Grass/Stone Wall/", "3,0 /Skill Manager/", "0,1 Forest Grass//", "2,1 Stone Floor//Spawn" }, cells);
	}
}
