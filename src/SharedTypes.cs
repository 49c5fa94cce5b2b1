/// <summary>
/// Declares shared game types: an interface for objects holding an item inventory and an object
/// description, an interface with a single Initialize method, and enums for garment kinds, weapon
/// kinds and status conditions. Conditions exist twice: ConditionEffectIndex numbers each
/// condition, and ConditionEffects turns each number into one bit of a 64-bit mask, so many
/// conditions can be combined in a single ulong.
/// </summary>
internal interface IContainer {
    Item[] Inventory {
        get; set;
    }

    ObjectDescription ObjectDesc {
        get; set;
    }
}

public interface IInitializable {
    void Initialize();
}

/// <summary>
/// Values are set explicitly from 0 to 2, so each number stays fixed if members are reordered.
/// </summary>
internal enum GarmentType : int {
    Robe = 0,
    Leather = 1,
    Armor = 2,
}

/// <summary>
/// These numbers are the bit positions ConditionEffects shifts by.
/// </summary>
public enum ConditionEffectIndex : int {
    Dead = 0,
    Quiet = 1,
    Weak = 2,
    Slowed = 3,
    Sick = 4,
    Dazed = 5,
    Stunned = 6,
    Blind = 7,
    Hallucinating = 8,
    Drunk = 9,
    Confused = 10,
    StunImmune = 11,
    Invisible = 12,
    Paralyzed = 13,
    Speedy = 14,
    Bleeding = 15,
    ArmorBreakImmune = 16,
    Healing = 17,
    Damaging = 18,
    Berserk = 19,
    Paused = 20,
    Stasis = 21,
    StasisImmune = 22,
    Invincible = 23,
    Invulnerable = 24,
    Armored = 25,
    ArmorBroken = 26,
    Hexed = 27,
    NinjaSpeedy = 28,
    Unstable = 29,
    Darkness = 30,
    SlowedImmune = 31,
    DazedImmune = 32,
    ParalyzeImmune = 33,
    Petrify = 34,
    PetrifyImmune = 35,
    /// <summary>
    /// Curse is 37, not 36, so no condition uses bit 36 of the mask.
    /// </summary>
    Curse = 37,
    CurseImmune = 38,
    HPBoost = 39,
    MPBoost = 40,
    AttBoost = 41,
    DefBoost = 42,
    SpdBoost = 43,
    DexBoost = 44,
    VitBoost = 45,
    WisBoost = 46,
    Hidden = 47,
    Muted = 48,
    Recovering = 49,
    Exposed = 50,
    Silenced = 51,
    BloodLust = 52,
    /// <summary>
    /// For a ulong, C# uses only the low six bits of a shift count, so shifting by 255 would equal
    /// shifting by 63, the bit ConditionEffects gives Nothing directly.
    /// </summary>
    Nothing = 255
}

/// <summary>
/// Each flag is one bit at its index, e.g. Dazed at 5 is 1 &lt;&lt; 5 = 32; combine flags with |
/// and test them with &amp;. The (ulong) cast before each shift matters: an int 1 &lt;&lt; 37 would
/// use 37 &amp; 31 = 5 and give 32 instead of bit 37.
/// </summary>
internal enum ConditionEffects : ulong {
    Dead = (ulong)1 << (int)ConditionEffectIndex.Dead,
    Quiet = (ulong)1 << (int)ConditionEffectIndex.Quiet,
    Weak = (ulong)1 << (int)ConditionEffectIndex.Weak,
    Slowed = (ulong)1 << (int)ConditionEffectIndex.Slowed,
    Sick = (ulong)1 << (int)ConditionEffectIndex.Sick,
    Dazed = (ulong)1 << (int)ConditionEffectIndex.Dazed,
    Stunned = (ulong)1 << (int)ConditionEffectIndex.Stunned,
    Blind = (ulong)1 << (int)ConditionEffectIndex.Blind,
    Hallucinating = (ulong)1 << (int)ConditionEffectIndex.Hallucinating,
    Drunk = (ulong)1 << (int)ConditionEffectIndex.Drunk,
    Confused = (ulong)1 << (int)ConditionEffectIndex.Confused,
    StunImmune = (ulong)1 << (int)ConditionEffectIndex.StunImmune,
    Invisible = (ulong)1 << (int)ConditionEffectIndex.Invisible,
    Paralyzed = (ulong)1 << (int)ConditionEffectIndex.Paralyzed,
    Speedy = (ulong)1 << (int)ConditionEffectIndex.Speedy,
    Bleeding = (ulong)1 << (int)ConditionEffectIndex.Bleeding,
    ArmorBreakImmune = (ulong)1 << (int)ConditionEffectIndex.ArmorBreakImmune,
    Healing = (ulong)1 << (int)ConditionEffectIndex.Healing,
    Damaging = (ulong)1 << (int)ConditionEffectIndex.Damaging,
    Berserk = (ulong)1 << (int)ConditionEffectIndex.Berserk,
    Paused = (ulong)1 << (int)ConditionEffectIndex.Paused,
    Stasis = (ulong)1 << (int)ConditionEffectIndex.Stasis,
    StasisImmune = (ulong)1 << (int)ConditionEffectIndex.StasisImmune,
    Invincible = (ulong)1 << (int)ConditionEffectIndex.Invincible,
    Invulnerable = (ulong)1 << (int)ConditionEffectIndex.Invulnerable,
    Armored = (ulong)1 << (int)ConditionEffectIndex.Armored,
    ArmorBroken = (ulong)1 << (int)ConditionEffectIndex.ArmorBroken,
    Hexed = (ulong)1 << (int)ConditionEffectIndex.Hexed,
    NinjaSpeedy = (ulong)1 << (int)ConditionEffectIndex.NinjaSpeedy,
    Unstable = (ulong)1 << (int)ConditionEffectIndex.Unstable,
    Darkness = (ulong)1 << (int)ConditionEffectIndex.Darkness,
    SlowedImmune = (ulong)1 << (int)ConditionEffectIndex.SlowedImmune,
    DazedImmune = (ulong)1 << (int)ConditionEffectIndex.DazedImmune,
    ParalyzeImmune = (ulong)1 << (int)ConditionEffectIndex.ParalyzeImmune,
    Petrify = (ulong)1 << (int)ConditionEffectIndex.Petrify,
    PetrifyImmune = (ulong)1 << (int)ConditionEffectIndex.PetrifyImmune,
    Curse = (ulong)1 << (int)ConditionEffectIndex.Curse,
    CurseImmune = (ulong)1 << (int)ConditionEffectIndex.CurseImmune,
    HPBoost = (ulong)1 << (int)ConditionEffectIndex.HPBoost,
    MPBoost = (ulong)1 << (int)ConditionEffectIndex.MPBoost,
    AttBoost = (ulong)1 << (int)ConditionEffectIndex.AttBoost,
    DefBoost = (ulong)1 << (int)ConditionEffectIndex.DefBoost,
    SpdBoost = (ulong)1 << (int)ConditionEffectIndex.SpdBoost,
    DexBoost = (ulong)1 << (int)ConditionEffectIndex.DexBoost,
    VitBoost = (ulong)1 << (int)ConditionEffectIndex.VitBoost,
    WisBoost = (ulong)1 << (int)ConditionEffectIndex.WisBoost,
    Hidden = (ulong)1 << (int)ConditionEffectIndex.Hidden,
    Muted = (ulong)1 << (int)ConditionEffectIndex.Muted,
    Recovering = (ulong)1 << (int)ConditionEffectIndex.Recovering,
    Exposed = (ulong)1 << (int)ConditionEffectIndex.Exposed,
    Silenced = (ulong)1 << (int)ConditionEffectIndex.Silenced,
    BloodLust = (ulong)1 << (int)ConditionEffectIndex.BloodLust,
    /// <summary>
    /// Nothing takes the top bit, 1 &lt;&lt; 63, above every indexed flag, which reach only bit 52.
    /// </summary>
    Nothing = (ulong)1 << 63
}

/// <summary>
/// Weapon kinds numbered 0 to 5 with explicit values, so each number stays fixed if members are
/// reordered.
/// </summary>
internal enum WeaponType : int {
    Bow = 0,
    Staff = 1,
    Dagger = 2,
    Sword = 3,
    Katana = 4,
    Wand = 5
}
