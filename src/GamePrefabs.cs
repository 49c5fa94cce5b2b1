/*
 * Loads a fixed set of prefab templates from Resources once, when GamePrefabs is first touched. It
 * exposes them as static properties, so spawning code can clone particles, damage text, canvases,
 * option widgets and item visuals without loading them again. GetObject gives the same objects by
 * property name, for callers that hold the name as a string.
 */
using System.Reflection;
using UnityEngine;

internal static class GamePrefabs {
	public static GameObject HitParticle { get; set; }
	public static GameObject PlayerSpawnParticle { get; set; }
	public static GameObject MagicParticle { get; set; }
	public static GameObject ProjectileDeathParticle { get; set; }
	public static GameObject HpOutline { get; set; }
	public static GameObject OptionLine { get; set; }
	public static GameObject OptionSlider { get; set; }
	public static GameObject DamageText { get; set; }
	public static GameObject GameEntityCanvas { get; set; }
	public static GameObject GameEntityNameText { get; set; }
	public static GameObject ItemBackground { get; set; }
	public static GameObject BaseItem { get; set; }
	public static GameObject PortalParticle { get; set; }
	public static GameObject ReaperParticle { get; set; }
	public static GameObject CustomMagicParticle { get; set; }
	public static GameObject HealParticle { get; set; }
	public static GameObject MessagePopup { get; set; }
	public static GameObject InstantHealParticle { get; set; }

	/// <summary>
	/// Paths are relative to a Resources folder. Resources.Load returns null for a path it cannot
	/// find, so the matching property stays null instead of failing here.
	/// </summary>
	static GamePrefabs() {
		HitParticle=Resources.Load<GameObject>("Prefabs/HitParticle");
		PlayerSpawnParticle=Resources.Load<GameObject>("Prefabs/PlayerSpawnParticle");
		MagicParticle=Resources.Load<GameObject>("Prefabs/MagicParticle");
		ProjectileDeathParticle=Resources.Load<GameObject>("Prefabs/ProjectileDeathParticle");
		HpOutline=Resources.Load<GameObject>("Prefabs/HpOutline");
		OptionLine=Resources.Load<GameObject>("Prefabs/OptionLine");
		OptionSlider=Resources.Load<GameObject>("Prefabs/OptionSlider");
		DamageText=Resources.Load<GameObject>("Prefabs/DamageText");
		GameEntityCanvas=Resources.Load<GameObject>("Prefabs/GameEntityCanvas");
		GameEntityNameText=Resources.Load<GameObject>("Prefabs/GameEntityNameText");
		ItemBackground=Resources.Load<GameObject>("Prefabs/ItemBackground");
		BaseItem=Resources.Load<GameObject>("Prefabs/BaseItem");
		PortalParticle=Resources.Load<GameObject>("Prefabs/PortalParticle");
		ReaperParticle=Resources.Load<GameObject>("Prefabs/ReaperParticle");
		CustomMagicParticle=Resources.Load<GameObject>("Prefabs/CustomMagicParticle");
		HealParticle=Resources.Load<GameObject>("Prefabs/HealParticle");
		MessagePopup=Resources.Load<GameObject>("Prefabs/MessagePopup");
		InstantHealParticle=Resources.Load<GameObject>("Prefabs/InstantHealParticle");
	}
	/// <summary>
	/// Looks the name up by reflection among public static properties, with exact case, so
	/// "HitParticle" returns the HitParticle prefab. A name with no such property gives a null
	/// PropertyInfo, and GetValue then throws.
	/// </summary>
	internal static GameObject GetObject(string objectName) {
		PropertyInfo prop=typeof(GamePrefabs).GetProperty(objectName, BindingFlags.Static|BindingFlags.Public);
		return (GameObject) prop.GetValue(null, null);
	}
}
