using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Structures;
using UnityEngine;

// Token: 0x020003B5 RID: 949
[Serializable]
public class JsonItem
{
	// Token: 0x04001E07 RID: 7687
	public ushort ObjectType;

	// Token: 0x04001E08 RID: 7688
	public string Name;

	// Token: 0x04001E09 RID: 7689
	public string TextureFile;

	// Token: 0x04001E0A RID: 7690
	public List<int> TextureIndex;

	// Token: 0x04001E0B RID: 7691
	public string Type;

	// Token: 0x04001E0C RID: 7692
	public int SetType;

	// Token: 0x04001E0D RID: 7693
	public string Description;

	// Token: 0x04001E0E RID: 7694
	public List<string> ExtData;

	// Token: 0x04001E0F RID: 7695
	public int Shots;

	// Token: 0x04001E10 RID: 7696
	public bool Usable;

	// Token: 0x04001E11 RID: 7697
	public int BagType;

	// Token: 0x04001E12 RID: 7698
	public int MpCost;

	// Token: 0x04001E13 RID: 7699
	public bool Consumable;

	// Token: 0x04001E14 RID: 7700
	public bool Potion;

	// Token: 0x04001E15 RID: 7701
	public float Cooldown;

	// Token: 0x04001E16 RID: 7702
	public int MpEndCost;

	// Token: 0x04001E17 RID: 7703
	public List<JsonItem.CustomProjectile> Projectiles;

	// Token: 0x04001E18 RID: 7704
	public Dictionary<int, int> StatsBoost;

	// Token: 0x04001E19 RID: 7705
	public List<ActivateEffect> ActivateEffects;

	// Token: 0x04001E1A RID: 7706
	public int Bag;

	// Token: 0x04001E1E RID: 7710
	[NonSerialized]
	internal List<Sprite> Textures;

	// Token: 0x04001E1F RID: 7711
	public int Tier = -1;

	// Token: 0x04001E20 RID: 7712
	public float RateOfFire = 1f;

	// Token: 0x04001E21 RID: 7713
	public float ArcGap = 11.25f;

	// Token: 0x060013DF RID: 5087 RVA: 0x000A42D4 File Offset: 0x000A24D4
	internal void PostInitialization(EmbeddedData embedded)
	{
		// Textures is NonSerialized and rebuilt here, one sprite per TextureIndex entry in the
		// same order, all from TextureFile. TextureIndex must be non-null. Fields with
		// initialisers, such as Tier = -1 and ArcGap = 11.25, keep those values when the JSON
		// omits them.
		this.Textures = new List<Sprite>();
		for (int i = 0; i < this.TextureIndex.Count; i++)
		{
			this.Textures.Add(embedded.GetSprite(this.TextureFile, this.TextureIndex[i]));
		}
	}

	// Token: 0x020003B6 RID: 950
	[Serializable]
	public class CustomProjectile
	{
		// Token: 0x04001E22 RID: 7714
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

		/// <summary>
		/// Each entry's Effect is read from its enum name by StringEnumConverter, not from a
		/// number.
		/// </summary>
		public List<JsonItem.ConditionEffect> Effects;

		public int EffectProbability;

		// Token: 0x04001E23 RID: 7715
		public int Size = 100;

		// Token: 0x060013E1 RID: 5089 RVA: 0x00077934 File Offset: 0x00075B34
		public CustomProjectile()
		{
		}
	}

	// Token: 0x020003B7 RID: 951
	[Serializable]
	public class ConditionEffect
	{
		// Token: 0x1700060E RID: 1550
		// (get) Token: 0x060013E3 RID: 5091 RVA: 0x0007799E File Offset: 0x00075B9E
		// (set) Token: 0x060013E4 RID: 5092 RVA: 0x000077A7 File Offset: 0x000059A7
		[JsonConverter(typeof(StringEnumConverter))]
		public ConditionEffectIndex Effect { get; set; }

		// Token: 0x1700060F RID: 1551
		// (get) Token: 0x060013E5 RID: 5093 RVA: 0x000777DC File Offset: 0x000759DC
		// (set) Token: 0x060013E6 RID: 5094 RVA: 0x000777E5 File Offset: 0x000759E5
		public int DurationMS { get; set; }

		// Token: 0x060013E7 RID: 5095 RVA: 0x00077934 File Offset: 0x00075B34
		public ConditionEffect()
		{
		}
	}
}
