/*
 * Runs coroutines for one entity: a flash timer that clears the shader's flash rate after a delay,
 * and a sprite cycle for cycling texture types. The cycle starts in OnEnable when Parent is set
 * and the texture type cycles, and stops in OnDisable. If Parent is assigned after enabling, the
 * cycle only starts once StartSpriteCycle is called.
 */
using System.Collections;
using UnityEngine;
#pragma warning disable

[DisallowMultipleComponent]
internal sealed class EntityCourotineLoader : MonoBehaviour
{
    internal SimpleEntity Parent { private get; set; }
    private Coroutine spriteCycle;

    internal void StartFlashTimer(float ms)
    {
        // Stopping by name cancels a DisableFlash that is still waiting, so a new call replaces
        // the old delay and the flash ends after the latest duration.
        StopCoroutine(nameof(DisableFlash));
        StartCoroutine(nameof(DisableFlash), ms);
    }

    internal IEnumerator DisableFlash(float ms)
    {
        yield return new WaitForSeconds(ms / 1000f);
        // Setting _FlashRate to 0 ends the flash on the sprite's material.
        Parent.SpriteChild.material.SetFloat("_FlashRate", 0);
    }

    /// <summary>
    /// Ensure sprite cycle is running for compatible textures
    /// </summary>
    private void OnEnable()
    {
        if (Parent == null)
            return;
        switch (Parent.ObjectDesc.Texture.Type)
        {
            // Random cycle picks a random texture each cycle and cycle steps through them in order;
            // other types do not cycle.
            case ObjectDescription.TextureData.TEXTURETYPE_RANDOMCYCLE:
            case ObjectDescription.TextureData.TEXTURETYPE_CYCLE:
                StartSpriteCycle();
                break;
        }
        return;
    }

    /// <summary>
    /// Kill sprite cycle to conserve resources
    /// </summary>
    private void OnDisable()
    {
        if (spriteCycle != null) {
            StopCoroutine(spriteCycle);
            spriteCycle = null;
        }
        return;
    }

    /// <summary>
    /// Start the sprite cycle for animated textures
    /// </summary>
    internal void StartSpriteCycle()
    {
        // The null check stops a second cycle from running alongside the first; OnDisable clears
        // the handle so the cycle can start again.
        if (spriteCycle == null)
            spriteCycle = StartCoroutine(SpriteCycle());
        return;
    }

    private IEnumerator SpriteCycle()
    {
        // The index is incremented before use, so a CYCLE texture first shows texture 1, then 2,
        // and wraps modulo the texture count.
        int textureCycleIndex = 0;
        while (true)
        {
            switch (Parent.ObjectDesc.Texture.Type)
            {
                case ObjectDescription.TextureData.TEXTURETYPE_RANDOMCYCLE:
                    Parent.SpriteChild.sprite = Parent.ObjectDesc.Textures[
                        Parent.Manager.GlobalRandom.Next(0, Parent.ObjectDesc.Textures.Count)
                    ];
                    break;
                case ObjectDescription.TextureData.TEXTURETYPE_CYCLE:
                    textureCycleIndex++;
                    Parent.SpriteChild.sprite = Parent.ObjectDesc.Textures[
                        textureCycleIndex % Parent.ObjectDesc.Textures.Count
                    ];
                    break;
            }
            // On a liquid tile, the sinking version replaces the sprite just chosen.
            if (Parent.Manager.Map.GetTile(Parent.RenderedPosition).Liquid)
            {
                Parent.SpriteChild.sprite = Utils.GetSinkingSprite(Parent.SpriteChild.sprite);
            }
            // CycleSpeed is in milliseconds and is read on every pass, so a change takes effect on
            // the next wait.
            yield return new WaitForSeconds(Parent.ObjectDesc.Texture.CycleSpeed / 1000f);
        }
    }
}
