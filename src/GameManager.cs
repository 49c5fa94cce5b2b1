/*
 * Builds the single GameManager that game-scene code reaches through GetInstance, bundling the
 * shared game data, entity pool, tilemap-backed Map, one random generator and the silver sidebar
 * display.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;

internal class GameManager {
	internal static GameManager GetInstance;
	internal EmbeddedData GameData;
	internal Map Map;
	internal System.Random GlobalRandom;
	internal CameraScript GameLoader;
	internal EntityPool ObjectPool;
	internal SilverDisplay SilverDisplay;

	/// <summary>
	/// Only the first call builds the manager; later calls ignore parent.
	/// </summary>
	internal static GameManager Initialize(CameraScript parent) {
		if(GetInstance==null)
			GetInstance=new GameManager(parent);
		return GetInstance;
	}
	private GameManager(CameraScript parent) {
		GameLoader=parent;
		GameData=TitleScreenController.GameData;
		ObjectPool=EntityPool.GetInstance;
		// GetInstance is still null here, so Map must use the manager passed in.
		Map=new Map(GameObject.Find("Grid").GetComponentInChildren<Tilemap>(), this);
		GlobalRandom=new System.Random();
		SilverDisplay=new SilverDisplay(GameObject.Find("SidebarHolder").transform, GameData, new Vector2(-210f, 158f));
		SilverDisplay.SetScale(1, 1);
	}
}
