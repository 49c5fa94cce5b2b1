using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;

// Token: 0x020003B8 RID: 952
[Serializable]
public sealed class GroundDescription
{
	// Token: 0x04001E24 RID: 7716
	public ushort ObjectType;

	// Token: 0x04001E25 RID: 7717
	public string Name;

	// Token: 0x04001E26 RID: 7718
	public List<string> TextureIndex;

	// Token: 0x04001E27 RID: 7719
	public bool NoWalk;

	// Token: 0x04001E28 RID: 7720
	public int Damage;

	// Token: 0x04001E29 RID: 7721
	public float PushX;

	// Token: 0x04001E2A RID: 7722
	public float PushY;

	// Token: 0x04001E2B RID: 7723
	public bool Liquid;

	// Token: 0x04001E2C RID: 7724
	public bool RandomOrientation;

	// Token: 0x04001E2D RID: 7725
	internal List<TileBase> Textures;

	// Token: 0x04001E2E RID: 7726
	internal List<Color32> AverageColors;

	// Token: 0x04001E30 RID: 7728
	public float Speed = 1f;

	// Token: 0x060013E8 RID: 5096 RVA: 0x000A44AC File Offset: 0x000A26AC
	internal void PostInitialization(Tilemap tileMap)
	{
		// Textures and AverageColors are parallel: entry i of each belongs to TextureIndex[i].
		// Both lists are rebuilt on every call.
		this.Textures = new List<TileBase>();
		this.AverageColors = new List<Color32>();
		for (int i = 0; i < this.TextureIndex.Count; i++)
		{
			this.Textures.Add(Resources.Load<TileBase>("Tiles/Ground_" + this.TextureIndex[i]));
			// A "Nothing" tile gets a transparent colour and is never sampled.
			if (this.Name == "Nothing")
			{
				this.AverageColors.Add(Color.clear);
			}
			else
			{
				// Cell (0,0) of tileMap serves as scratch space to obtain the tile's sprite, so
				// whatever was there is overwritten.
				tileMap.SetTile(Vector3Int.zero, this.Textures.Last<TileBase>());
				Sprite sprite = tileMap.GetSprite(Vector3Int.zero);
				// GetPixels needs the texture to be readable, or Unity throws.
				Color[] pixels = sprite.texture.GetPixels((int)sprite.rect.x, (int)sprite.rect.y, (int)sprite.rect.width, (int)sprite.rect.height);
				Dictionary<Color32, int> dictionary = new Dictionary<Color32, int>();
				foreach (Color c in pixels)
				{
					// Each Color converts to Color32 as a key here, so pixels that are equal at
					// byte precision are counted together.
					if (dictionary.ContainsKey(c))
					{
						dictionary[c]++;
					}
					else
					{
						dictionary.Add(c, 1);
					}
				}
				// This picks the most frequent colour, not a mean. OrderByDescending is stable, so
				// a tie goes to the colour seen first in GetPixels order, which starts at the
				// bottom row.
				this.AverageColors.Add(dictionary.OrderByDescending((KeyValuePair<Color32, int> x) => x.Value).First<KeyValuePair<Color32, int>>().Key);
			}
		}
	}
}
