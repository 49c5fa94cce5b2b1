// The prefabs under Resources "Prefabs/...", kept under a hidden holder so that only their copies take part in the scene.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
	static Transform prefabs;

	static GameObject Prefab(GameObject go)
	{
		Resources.Register("Prefabs/" + go.name, go);
		return go;
	}

	static void BuildPrefabs()
	{
		prefabs = Root("Prefabs", false).transform;

		string[] particles = { "HitParticle", "PlayerSpawnParticle", "MagicParticle", "ProjectileDeathParticle", "PortalParticle",
			"ReaperParticle", "CustomMagicParticle", "HealParticle", "InstantHealParticle" };
		foreach (string name in particles)
		{
			GameObject particle = Obj(name, prefabs);
			particle.AddComponent<ParticleSystem>();
			Prefab(particle);
		}

		GameObject canvas = UI("GameEntityCanvas", prefabs, 0, 0, 3, 3);
		canvas.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
		Prefab(canvas);

		Prefab(UI("DamageText", prefabs, 0, 0, 3, 1)).AddComponent<TextMeshProUGUI>().raycastTarget = false;
		Prefab(UI("GameEntityNameText", prefabs, 0, 0, 3, 0.5f)).AddComponent<TextMeshProUGUI>().raycastTarget = false;

		Image popup = Img("MessagePopup", prefabs, 0, 0, 5, 1, false);
		Tmp("MessagePopupText", popup.transform, 0, 0, 4.8f, 0.8f, string.Empty);
		Prefab(popup.gameObject);

		Image hp = Img("HpOutline", prefabs, 0, 0, 1, 0.15f, false);
		Img("HpInside", hp.transform, 0, 0, 0.95f, 0.1f, false).color = Color.green;
		Prefab(hp.gameObject);

		// Inventory slots: InventoryDisplay reads the background's local y as the first row's.
		Prefab(Img("ItemBackground", prefabs, 0, -100, 100, 100).gameObject);
		Prefab(Img("BaseItem", prefabs, 0, 0, 80, 80, false).gameObject);

		// Options rows: a label Text with a Button (its Image first) holding the "OptionLineValue" Text
		Text line = Txt("OptionLine", prefabs, 0, 0, 400, 36, string.Empty);
		Button value = Btn("OptionLineButton", line.transform, 400, 0, 240, 36, null);
		Txt("OptionLineValue", value.transform, 0, 0, 240, 36, string.Empty);
		Prefab(line.gameObject);

		Text slider = Txt("OptionSlider", prefabs, 0, 0, 400, 36, string.Empty);
		Img("OptionSliderBar", slider.transform, 400, 0, 240, 20).gameObject.AddComponent<Slider>();
		Prefab(slider.gameObject);
		Object.DestroyImmediate(prefabs.gameObject);
	}
}
