/// <summary>
/// Stat keys of ObjectStats, one byte on the wire. Numbers follow StatsCodes; the stats it lacks
/// take numbers above its last one.
/// </summary>
internal enum StatsType : byte
{
    MaximumHP = 0,
    Hp = 1,
    Size = 2,
    MaximumMP = 3,
    MP = 4,
    ExperienceGoal = 5,
    Experience = 6,
    Level = 7,
    Inventory = 8,
    Attack = 20,
    Defense = 21,
    Speed = 22,
    Vitality = 26,
    Wisdom = 27,
    Dexterity = 28,
    Condition = 29,
    Name = 31,
    Silver = 35,
    AccountId = 38,
    HpBst = 46,
    MPBoost = 47,
    AttackBst = 48,
    DefenseBst = 49,
    SpeedBst = 50,
    VitalityBst = 51,
    WisdomBst = 52,
    DexterityBst = 53,
    Sink = 60,
    Condition2 = 96,
    Evasion = 107,
    TintColor = 108,
    PetId = 109,
    BigColors = 110,
    SmallColors = 111,

    // Other names the callers use for the same stats.
    MaxHp = MaximumHP,
    MaxMP = MaximumMP,
    Mp = MP,
    MpBst = MPBoost,
    OutfitBigColor = BigColors,
    OutfitSmallColor = SmallColors,
}

internal static class StatsTypeExtensions
{
    /// <summary>
    /// The value is a UTF string.
    /// </summary>
    internal static bool IsUTF(this StatsType stat) => stat == StatsType.Name;

    /// <summary>
    /// The value is a uint16 length and that many bytes.
    /// </summary>
    internal static bool IsByteArray(this StatsType stat) => stat == StatsType.Inventory;
}
