/*
 * Describes a projectile's look. PostInitialization turns its texture indices into sprites and its
 * hex color strings into Colors, and the processed fields stay unset until that call.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class ProjectileDescription
{
    public string Name;
    internal List<Sprite> Textures;
    public int TextureType;
    public string TextureFile;
    public List<int> TextureIndex;
    public int TextureRotation;
    public int RotateSpeed;
    public string LightColor;
    internal Color LightColorProcessed;
    public float LightIntensity = 0;
    public string ParticleEffect;
    public bool Invisible;
    public string TintColor;
    internal Color TintColorProcessed;
    public float TintIntensity = 1.0f;

    internal void PostInitialization(EmbeddedData embedded)
    {
        Textures = new List<Sprite>();
        // TextureIndex has no default list, so it must be set before this runs.
        for (int i = 0; i < TextureIndex.Count; i++)
        {
            Textures.Add(embedded.GetSprite(TextureFile, TextureIndex[i]));
        }

        if (!Utils.IsNullOrWhiteSpace(LightColor))
        {
            if (!ColorUtility.TryParseHtmlString("#" + LightColor, out LightColorProcessed))
            {
                Debug.LogError("Error loading color " + LightColor + " in Projectile.cs. Projectile: " + Name);
            }
        }

        if (!Utils.IsNullOrWhiteSpace(TintColor))
        {
            if (!ColorUtility.TryParseHtmlString("#" + TintColor, out TintColorProcessed))
            {
                Debug.LogError("Error loading color " + TintColor + " in Projectile.cs. Projectile: " + Name);
            }
            // Scales all four channels, alpha included, by 2 to the power TintIntensity. The
            // default 1.0 doubles the color, so 0.5 red becomes 1.0, while 0 leaves it as it is.
            // This runs even if parsing failed.
            TintColorProcessed *= Mathf.Pow(2, TintIntensity);
        }
    }
}
