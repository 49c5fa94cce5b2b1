/*
 * Extension helpers that derive a ServerPlayer's effective stats, attack frequency, shot cooldown
 * and movement speed from its stat and boost arrays and its condition effects.
 */
using UnityEngine;

internal static class StatUtils
{
    private const float MIN_ATTACK_FREQ = .0015f;
    private const float MAX_ATTACK_FREQ = .008f;

    /// <summary>
    /// Sums the base stat and the boost at the index given by PlayerStats; DEX, for example, is
    /// index 7.
    /// </summary>
    internal static int GetStats(this ServerPlayer player, int id)
    {
        return player.PlayerStats[id] + player.Boosts[id];
    }

    internal static float GetAttackFrequency(this ServerPlayer player)
    {
        if (player.ConditionEffects.HasConditionEffect(ConditionEffects.Dazed))
        {
            return MIN_ATTACK_FREQ;
        }

        // Interpolates linearly with effective DEX over 75: DEX 0 gives 0.0015, DEX 75 gives
        // 0.008, and higher DEX goes past the maximum because nothing clamps it.
        return MIN_ATTACK_FREQ + (GetStats(player, (int)PlayerStats.DEX) / 75f) * (MAX_ATTACK_FREQ - MIN_ATTACK_FREQ);
    }

    internal static float GetShootCooldown(this ServerPlayer player, Item item)
    {
        if (item == null)
        {
            return 0;
        }

        // The cooldown is the reciprocal of the frequency times the reciprocal of RateOfFire; at
        // DEX 75, a rate of 1 gives 125 and a rate of 2 gives 62.5.
        return (1f / GetAttackFrequency(player) * (1f / item.BaseItem.RateOfFire));
    }

    internal static float GetSpeed(this ServerPlayer player)
    {
        // SPD 28 gives 6 + 2 = 8, and Speedy raises that to 12.
        float speed = 6 + GetStats(player, (int)PlayerStats.SPD) / 14f;
        if (player.ConditionEffects.HasConditionEffect(ConditionEffectIndex.Speedy))
        {
            speed *= 1.5f;
        }

        // Paralyzed is checked before Slowed, so it gives 0 even when both apply.
        if (player.ConditionEffects.HasConditionEffect(ConditionEffectIndex.Paralyzed))
        {
            return 0;
        }

        if (player.ConditionEffects.HasConditionEffect(ConditionEffectIndex.Slowed))
        {
            // Slowed quarters the base speed recomputed without the Speedy bonus, so SPD 28 gives
            // 2.
            return (6 + GetStats(player, (int)PlayerStats.SPD) / 14f) / 4;
        }

        return speed;
    }

    /// <summary>
    /// The member order fixes the index used in the PlayerStats and Boosts arrays.
    /// </summary>
    internal enum PlayerStats : int
    {
        HP,
        MP,
        ATK,
        DEF,
        SPD,
        VIT,
        WIS,
        DEX,
        EVA
    }
}
