/*
 * Describes one ground tile type with its movement, push and damage settings, and after loading
 * turns its texture names into tile assets plus one colour per texture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;

[Serializable]
public sealed class GroundDescription
{
	public ushort ObjectType;

	public string Name;

	public List<string> TextureIndex;

	public bool NoWalk;

	public int Damage;

	public float PushX;

	public float PushY;

	public bool Liquid;

	public bool RandomOrientation;

	internal List<TileBase> Textures;

	internal List<Color32> AverageColors;

	public float Speed = 1f;

	/// <summary>
	/// Must run before Textures or AverageColors are read; it rebuilds both lists, one entry each
	/// per TextureIndex name. The tilemap's origin cell is overwritten with each tile so that
	/// tile's sprite can be sampled.
	/// </summary>
	internal void PostInitialization(Tilemap tileMap)
	{
		this.Textures = new List<TileBase>();
		this.AverageColors = new List<Color32>();
		for (int i = 0; i < this.TextureIndex.Count; i++)
		{
			this.Textures.Add(Resources.Load<TileBase>("Tiles/Ground_" + this.TextureIndex[i]));
			if (this.Name == "Nothing")
			{
				this.AverageColors.Add(Color.clear);
			}
			else
			{
				tileMap.SetTile(Vector3Int.zero, this.Textures.Last<TileBase>());
				Sprite sprite = tileMap.GetSprite(Vector3Int.zero);
				Color[] pixels = sprite.texture.GetPixels((int)sprite.rect.x, (int)sprite.rect.y, (int)sprite.rect.width, (int)sprite.rect.height);
				Dictionary<Color32, int> counts = new Dictionary<Color32, int>();
				foreach (Color c in pixels)
				{
					if (counts.ContainsKey(c))
					{
						counts[c]++;
					}
					else
					{
						counts.Add(c, 1);
					}
				}
				// Stores the most frequent pixel colour rather than a mean; because the ordering
				// is stable, ties go to the colour seen first.
				this.AverageColors.Add(counts.OrderByDescending((KeyValuePair<Color32, int> x) => x.Value).First<KeyValuePair<Color32, int>>().Key);
			}
		}
	}
}
