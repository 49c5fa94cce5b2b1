/*
 * Data model for one item definition as deserialized from JSON, with nested projectile and
 * condition-effect types. After loading, PostInitialization resolves its texture indices into
 * sprites through the embedded data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Structures;
using UnityEngine;

[Serializable]
public class JsonItem
{
	public ushort ObjectType;

	public string Name;

	public string TextureFile;

	public List<int> TextureIndex;

	public string Type;

	public int SetType;

	public string Description;

	public List<string> ExtData;

	public int Shots;

	public bool Usable;

	public int BagType;

	public int MpCost;

	public bool Consumable;

	public bool Potion;

	public float Cooldown;

	public int MpEndCost;

	public List<JsonItem.CustomProjectile> Projectiles;

	public Dictionary<int, int> StatsBoost;

	public List<ActivateEffect> ActivateEffects;

	public int Bag;

	/// <summary>
	/// Excluded from serialization and stays null until PostInitialization fills it.
	/// </summary>
	[NonSerialized]
	internal List<Sprite> Textures;

	/// <summary>
	/// These initializers give defaults that stay in place when the source omits the value: Tier
	/// -1, RateOfFire 1 and ArcGap 11.25.
	/// </summary>
	public int Tier = -1;

	public float RateOfFire = 1f;

	public float ArcGap = 11.25f;

	internal void PostInitialization(EmbeddedData embedded)
	{
		this.Textures = new List<Sprite>();
		// Adds one sprite per TextureIndex entry, in list order, all taken from the same
		// TextureFile.
		for (int i = 0; i < this.TextureIndex.Count; i++)
		{
			this.Textures.Add(embedded.GetSprite(this.TextureFile, this.TextureIndex[i]));
		}
	}

	[Serializable]
	public class CustomProjectile
	{
		public string Name;

		public int Damage;

		public int Speed;

		public int LifeTime;

		public bool Wavy;

		public bool Boomerang;

		public bool Parametric;

		public float Magnitude;

		public float Amplitude;

		public float Frequency;

		public float Orbit;

		public bool MultiHit;

		public bool ArmorPiercing;

		public List<JsonItem.ConditionEffect> Effects;

		public int EffectProbability;

		public int Size = 100;

		public CustomProjectile()
		{
		}
	}

	[Serializable]
	public class ConditionEffect
	{
		/// <summary>
		/// Serialized as the enum member's name rather than its number.
		/// </summary>
		[JsonConverter(typeof(StringEnumConverter))]
		public ConditionEffectIndex Effect { get; set; }

		public int DurationMS { get; set; }

		public ConditionEffect()
		{
		}
	}
}
