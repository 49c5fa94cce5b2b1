// The map editor's scene (src/Editor.cs): its camera, the three tilemaps, the palettes and the buttons.
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static partial class Scene
{
	/// <summary>The map editor's scene (`dotnet run --project host -- editor`).</summary>
	public static void BuildEditor()
	{
		// The game data comes from the title scene's own loading (TitleScreenController.LoadGame), then that scene goes.
		BuildGame();
		// The wait gives up after 3600 if LoginButton is never found.
		EngineLoop.WaitUntil(() => EngineLoop.Find("LoginButton") != null, 3600);
		// Every root goes, including the game's EventSystem, which is why a new one is made below.
		// DestroyImmediate clears the old objects before new ones with the same names exist.
		foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
			Object.DestroyImmediate(root);
		// CreateDirectory does nothing if the folder is already there.
		Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources/Maps/Backups"));

		Root("EventSystem", true).AddComponent<EventSystem>();

		GameObject grid = Root("Grid", true);
		grid.AddComponent<Grid>();
		foreach (string name in new[] { "GroundTilemap", "ObjectTilemap", "RegionTilemap" })
		{
			GameObject map = Obj(name, grid.transform);
			map.AddComponent<Tilemap>();
			map.AddComponent<TilemapRenderer>();
		}

		Canvas canvas = MakeCanvas("EditorCanvas", null);
		Transform c = canvas.transform;
		// The three content areas share one rectangle inside the palette.
		GameObject palette = Img("Palette", c, -800, 0, 320, Height).gameObject;
		Transform p = palette.transform;
		UI("TileContent", p, 0, 150, 300, 400);
		UI("ObjectContent", p, 0, 150, 300, 400);
		UI("RegionContent", p, 0, 150, 300, 400);
		InputField search = Field("SearchField", p, 0, 430, 280, 40);
		Button draw = Btn("DrawButton", p, -75, 490, 140, 40, "Draw");
		Button mode = Btn("ModeButton", p, 75, 490, 140, 40, "Ground");
		Image tooltip = Img("Tooltip", c, 0, 0, 240, 40, false);
		Txt("TooltipText", tooltip.transform, 0, 0, 230, 36, string.Empty);

		GameObject cam = Root("Main Camera", true);
		// z = -10 keeps the tilemaps at z = 0 in front of the camera.
		cam.transform.position = new Vector3(0, 0, -10);
		cam.tag = "MainCamera";
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 20;
		Editor editor = cam.AddComponent<Editor>();
		editor.DrawButton = draw;
		editor.ModeButton = mode;
		editor.SearchField = search;
		editor.tooltip = tooltip.gameObject;

		// These listeners are added after Editor exists because they are its methods.
		Btn("SaveButton", p, -75, -500, 140, 40, "Save", editor.Save);
		Btn("LoadButton", p, 75, -500, 140, 40, "Load", editor.LoadJSON);
	}
}
