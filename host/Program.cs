// Start of the game: builds the scene (the map editor's with the argument "editor") and runs the engine loop.
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		if (args.Length > 0 && args[0] == "editor")
			Scene.BuildEditor();
		else
			Scene.BuildGame();
		EngineLoop.Run();
	}
}
