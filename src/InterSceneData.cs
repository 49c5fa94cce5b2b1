/*
 * Carries login and character choices between the title screen and the game world, which are root
 * objects switched on and off, and switches back to the title.
 */
using System.Linq;
using UnityEngine;

internal static class InterSceneData {
	internal static bool EnterSelectScreen=false;
	internal static string Username;
	internal static string Password;
	internal static ushort CharacterId;
	internal static bool NewCharacter;
	/// <summary>
	/// Searches every loaded object, inactive ones included; First throws if none has this name.
	/// </summary>
	internal static GameObject TitleScene=

		Resources.FindObjectsOfTypeAll<GameObject>().First(x => x.name.Equals("TitleScreen"));
	internal static GameObject GameWorldScene=

		Resources.FindObjectsOfTypeAll<GameObject>().First(x => x.name.Equals("GameWorld"));
	internal static void GoToTitleScreen() {
		GameManager.GetInstance.Map.Dispose();
		GameManager.GetInstance.GameLoader.Disconnect();
		EnterSelectScreen=true;
		AudioHandler.FadeOutMusic(0.75f, "FirstSong");
		GameWorldScene.SetActive(false);
		TitleScene.SetActive(true);
		TitleScene.GetComponentInChildren<StarRandomizer>().gameObject.ChangeChildrenUIAlpha(10000f);
	}
}
