/*
 * Picks a tint for a character's sprite material in priority order: transition, hit flash, glow,
 * then none. Each setter bumps updateCount, and Tick writes the material only when that count has
 * changed since its last write. Hit runs a 0.1-second timer on the owner's CoroutineLoader that
 * clears the flash.
 */
using System.Collections;
using UnityEngine;

internal sealed class TintEntityHandler
{
    private static readonly int tintHash = Shader.PropertyToID("_Tint");
    private readonly Character self;
    private int updateCount;
    private int lastUpdate;
    private bool transitionAnimationActive;
    private bool hitting;
    private Color glowColor;
    private int glowData;
    private Coroutine hitTimerStorage;

    internal TintEntityHandler(Character owner) => self = owner;

    internal void Tick()
    {
        // Nothing has changed since the last write, so the material is left untouched.
        if (updateCount == lastUpdate)
        {
            return;
        }
        if (transitionAnimationActive)
        {
            self.SpriteChild.material.SetColor(tintHash, Color.white * 10);
        }
        else if (hitting)
        {
            self.SpriteChild.material.SetColor(tintHash, Color.red * 8);
        }
        else if (glowData != 0)
        {
            self.SpriteChild.material.SetColor(tintHash, glowColor * 6);
        }
        else
        {
            self.SpriteChild.material.SetColor(tintHash, Color.clear);
        }
        lastUpdate = updateCount;
    }

    internal void Transitioning(bool value)
    {
        transitionAnimationActive = value;
        updateCount++;
    }

    internal void Hit()
    {
        hitting = true;
        updateCount++;
        // Stopping the running timer makes a repeated hit restart the full 0.1-second flash
        // instead of ending early.
        if (!(hitTimerStorage is null))
        {
            self.CoroutineLoader.StopCoroutine(hitTimerStorage);
        }
        hitTimerStorage = self.CoroutineLoader.StartCoroutine(HitTimer());
    }

    private IEnumerator HitTimer()
    {
        yield return new WaitForSeconds(0.1f);
        hitting = false;
        updateCount++;
    }

    internal void SetColor(int color)
    {
        // Setting the same value again does nothing. A value of 0 means no glow; glowColor keeps
        // its old value but is not used.
        if (color == glowData)
        {
            return;
        }
        glowData = color;
        if (glowData != 0) 
        {
            glowColor = new RGB(glowData);
        }
        updateCount++;
    }
}
