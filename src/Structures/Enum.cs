/*
 * Declares player classes stored as single bytes, plus activated-effect kinds that Json.NET reads
 * and writes by name rather than number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Structures
{
    /// <summary>
    /// The byte backing limits values to 0–255.
    /// </summary>
    public enum Class : byte
    {
        Hunter = 0,
        Wizard = 1,
        Warrior = 2,
        Deceiver = 3,
    }

    /// <summary>
    /// With StringEnumConverter, Heal is written as "Heal" rather than 7, so renaming a member
    /// changes the expected JSON text.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ActivateEffects
    {
        /// <summary>
        /// As zero, Nothing is what an unassigned ActivateEffects field holds by default.
        /// </summary>
        Nothing = 0,
        Shoot = 1,
        StatBoostSelf = 2,
        StatBoostAura = 3,
        BulletNova = 4,
        ConditionEffectAura = 5,
        ConditionEffectSelf = 6,
        Heal = 7,
        HealNova = 8,
        Magic = 9,
        MagicNova = 10,
        Teleport = 11,
        VampireBlast = 12,
        Trap = 13,
        StasisBlast = 14,
        Lightning = 15,
        PoisonGrenade = 16,
        RemoveNegativeConditions = 17,
        RemoveNegativeConditionsSelf = 18,
        IncrementStat = 19,
        Create = 20,
        DazeBlast = 21,
        ClearConditionEffectAura = 22,
        ClearConditionEffectSelf = 23,
        Dye = 24,
        ShurikenAbility = 25,
        GenericActivate = 26,
        Unlock = 27,
        MysteryDyes = 28,
        BulletCreate = 29,
        QuestChest = 30,
        UnlockVault = 31,
        UnlockSkill = 32,
    }
}
