/*
 * Holds one object's definition as deserialized data, plus the sprites and colors derived from it
 * by PostInitialization. That method loads a sprite for each texture index from the embedded data
 * and picks each sprite's most frequent opaque, non-black pixel color. It also parses the light
 * color. Textures, TopTextures, the color lists and LightColorProcessed stay null or default until
 * it runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;

[Serializable]
public class ObjectDescription
{
    [Serializable]
    public class TextureData
    {
        /// <summary>
        /// Values for Type; PostInitialization replaces any of them with TEXTURETYPE_FIRST when
        /// Index has exactly one entry.
        /// </summary>
        internal const int TEXTURETYPE_FIRST = 0;
        internal const int TEXTURETYPE_ANIMATED = 1;
        internal const int TEXTURETYPE_RANDOM = 2;
        internal const int TEXTURETYPE_CYCLE = 3;
        internal const int TEXTURETYPE_RANDOMCYCLE = 4;

        public int Type;
        /// <summary>
        /// Frame indices into File; each yields one sprite in Textures, at the same position.
        /// </summary>
        public List<int> Index = new List<int>();
        public int CycleSpeed;
        public string File;
        public string TopFile;
        public List<int> TopIndex = new List<int>();
    }

    public ushort ObjectType;
    public string Class;
    public string Name;
    public TextureData Texture;
    public bool Interactable;
    public bool Enemy;
    public bool God;
    public bool Quest;
    public bool Cube;
    public bool OccupySquare;
    public bool BlocksSight;
    public bool Static;
    /// <summary>
    /// Hex color without a leading '#'; PostInitialization adds it before parsing, so "FF8800"
    /// becomes "#FF8800".
    /// </summary>
    public string LightColor;
    public int LightProb;
    public int LightIntensity;
    public List<JsonItem.CustomProjectile> Projectiles;
    public string DungeonName;

    public List<int> PlayerHitPoint = new List<int>();
    public List<int> PlayerMagicPoint = new List<int>();
    public List<int> PlayerAttack = new List<int>();
    public List<int> PlayerDefense = new List<int>();
    public List<int> PlayerSpeed = new List<int>();
    public List<int> PlayerVitality = new List<int>();
    public List<int> PlayerWisdom = new List<int>();
    public List<int> PlayerDexterity = new List<int>();
    public List<string> SlotTypes = new List<string>();

    [NonSerialized]
    internal List<Sprite> Textures;
    [NonSerialized]
    internal List<Sprite> TopTextures;

    //These aren't actually in JSON, but it makes it easier in Object.cs
    [NonSerialized]
    internal Color LightColorProcessed;
    /// <summary>
    /// One entry per sprite in Textures, at the same index; a sprite with no counted pixel gets
    /// Color.clear, so the two lists stay aligned.
    /// </summary>
    internal List<Color32> AverageColors;
    /// <summary>
    /// Only top sprites with at least one counted pixel add an entry, so this list can be shorter
    /// than TopTextures and its indices need not match.
    /// </summary>
    internal List<Color32> AverageTopColors;

    internal void PostInitialization(EmbeddedData embedded)
    {
        Textures = new List<Sprite>();
        AverageColors = new List<Color32>();
        AverageTopColors = new List<Color32>();

        if (Texture.Index.Count == 1)
        {
            Texture.Type = TextureData.TEXTURETYPE_FIRST;
        }

        for (int i = 0; i < Texture.Index.Count; i++)
        {
            Sprite sprite = embedded.GetSprite(Texture.File, Texture.Index[i]);
            Textures.Add(sprite);

            // Reads only the sprite's rectangle within the shared texture; the float rect values
            // are truncated to ints.
            Color[] pixels = sprite.texture.GetPixels((int)sprite.rect.x,
                (int)sprite.rect.y, (int)sprite.rect.width, (int)sprite.rect.height);

            // Keys are Color32, to which each Color converts implicitly, so a fully opaque pixel
            // is counted with alpha 255.
            Dictionary<Color32, int> counts = new Dictionary<Color32, int>();
            for (int j = 0; j < pixels.Length; j++)
            {
                // Skips partly transparent and pure black pixels. With 200 opaque red, 40 opaque
                // white and 50 black pixels, black is ignored and red wins with 200.
                if (pixels[j].a != 1 || pixels[j].r + pixels[j].g + pixels[j].b == 0)
                    continue;

                if (counts.ContainsKey(pixels[j]))
                {
                    counts[pixels[j]]++;
                    continue;
                }
                counts.Add(pixels[j], 1);
            }

            var sorted = counts.OrderByDescending(x => x.Value);
            if (sorted.Count() > 0)
                AverageColors.Add(sorted.First().Key);
            else
                AverageColors.Add(Color.clear);
        }

        TopTextures = new List<Sprite>();
        for (int i = 0; i < Texture.TopIndex.Count; i++)
        {
            Sprite topSprite = embedded.GetSprite(Texture.TopFile, Texture.TopIndex[i]);
            TopTextures.Add(topSprite);

            Color[] topPixels = topSprite.texture.GetPixels((int)topSprite.rect.x,
                (int)topSprite.rect.y, (int)topSprite.rect.width, (int)topSprite.rect.height);

            Dictionary<Color32, int> topCounts = new Dictionary<Color32, int>();
            for (int j = 0; j < topPixels.Length; j++)
            {
                if (topPixels[j].a != 1 || topPixels[j].r + topPixels[j].g + topPixels[j].b == 0)
                    continue;

                if (topCounts.ContainsKey(topPixels[j]))
                {
                    topCounts[topPixels[j]]++;
                    continue;
                }

                topCounts.Add(topPixels[j], 1);
            }

            // Unlike the main textures, a top sprite with no counted pixel is only logged and adds
            // no color.
            if (topCounts.Count == 0)
            {
                Debug.Log(Name + "Has no average top colors");
                continue;
            }
            var sortedTop = topCounts.OrderByDescending(x => x.Value);

            AverageTopColors.Add(sortedTop.First().Key);
        }



        if (!Utils.IsNullOrWhiteSpace(LightColor))
        {
            // A failed parse is logged and loading continues.
            if (!ColorUtility.TryParseHtmlString("#" + LightColor, out LightColorProcessed))
            {
                Debug.LogError(string.Format("Error loading color {0} in Object.cs. ObjectType: {1}",
                            LightColor, ObjectType));
            }
        }
    }
}
