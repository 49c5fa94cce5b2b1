/*
 * Loads skill definitions from embedded JSON, links each skill to the skills that require it, and
 * converts sets of skills and locks to and from byte arrays. Init must run before Read, because
 * Read resolves stored numbers through SkillLookup. Skills are stored as UInt16 type numbers and
 * locks as single bytes, with no count prefix, so readers stop at the end of the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using UnityEngine;

public sealed class SkillTree
{
    /// <summary>
    /// Numbers are persisted by Write and Read, so they must stay fixed. Evasion1 through Daze4 are
    /// 0 to 28, Daze5 is pinned to 30, which leaves 29 unused, and DDex1 continues at 31.
    /// </summary>
    public enum SkillType : ushort
    {
        Evasion1,
        Evasion2,
        Evasion3,
        Evasion4,
        Evasion5,
        Disguise1,
        Disguise2,
        Disguise3,
        Disguise4,
        Disguise5,
        Confuse1,
        Confuse2,
        Confuse3,
        Confuse4,
        Confuse5,
        Teleport1,
        Teleport2,
        Teleport3,
        Teleport4,
        Teleport5,
        Clone1,
        Clone2,
        Clone3,
        Clone4,
        Clone5,
        Daze1,
        Daze2,
        Daze3,
        Daze4,
        Daze5 = 30,
        DDex1,
        DWis1,
        DDef1,
        DMp1,
        DSpd1,
        DVit1,
        DAtk1,
        DHp1,
        DDex2,
        DWis2,
        DDef2,
        DMp2,
        DSpd2,
        DVit2,
        DAtk2,
        DHp2,
        DDex3,
        DWis3,
        DDef3,
        DMp3,
        DSpd3,
        DVit3,
        DAtk3,
        DHp3,
        DDex4,
        DWis4,
        DDef4,
        DMp4,
        DSpd4,
        DVit4,
        DAtk4,
        DHp4,
        DSpd5,
        DVit5,
        DAtk5,
        DDex5,
        DWis5,
        DDef5,
        DSpd6,
        DVit6,
        DAtk6,
        DDex6,
        DWis6,
        DDef6,
        DSpd7,
        DVit7,
        DAtk7,
        DDex7,
        DWis7,
        DDef7,
        PowerArrow1,
        PowerArrow2,
        PowerArrow3,
        PowerArrow4,
        PowerArrow5,
        Slow1,
        Slow2,
        Paralyze3,
        Paralyze4,
        Paralyze5,
        Multishot1,
        Multishot2,
        Multishot3,
        Multishot4,
        Multishot5, 
    }
    /// <summary>
    /// LockRead casts stored bytes to this enum, so None must stay 0 and Multishot 8.
    /// </summary>
    public enum SkillLock : byte
    {
        None,
        Diguise,
        Confuse,
        Teleport,
        Clone,
        Daze,
        Slow,
        PowerArrow,
        Multishot,
    }

    private static List<Skill> Skills;
    internal static Dictionary<SkillType, Skill> SkillLookup;

    public static void Init()
    {
        Skills = JsonConvert.DeserializeObject<List<Skill>>(EmbeddedData.SKILLJSON);

        // Dictionary.Add throws on a repeated Type, so every skill in the JSON needs a distinct
        // type.
        SkillLookup = new Dictionary<SkillType, Skill>(new SkillTypeComparer());
        foreach (Skill skill in Skills)
        {
            SkillLookup.Add(skill.Type, skill);
        }

        // Second pass, so a requirement may name a skill listed later in the JSON. Each
        // requirement must be in SkillLookup, or the indexer throws. A skill requiring A and B
        // joins both A's and B's Next lists.
        foreach (Skill skill in Skills)
        {
            foreach (SkillType type in skill.Requirements)
            {
                SkillLookup[type].Next.Add(skill);
            }
        }

    }

    internal static HashSet<Skill> Read(byte[] bytes)
    {
        HashSet<Skill> ret = new HashSet<Skill>();
        // An empty array also yields an empty set, because the loop ends at once.
        if (bytes == null) return ret;
        try
        {
            NReader rdr = new NReader(new MemoryStream(bytes));
            while (rdr.BaseStream.Position != rdr.BaseStream.Length)
            {
                SkillType ability = (SkillType)rdr.ReadUInt16();
                // Unknown numbers are logged and skipped, so the rest still loads.
                if (SkillLookup.TryGetValue(ability, out Skill skill))
                {
                    ret.Add(skill);
                }
                else
	            {
                    Debug.LogError(string.Format("Failed to load skill {0}", ability));
                }
            };
        }
        catch
        {
            // Any exception discards what was read so far and returns an empty set instead of a
            // partial one.
            Debug.LogError("Failed to load skills");
            return new HashSet<Skill>();
        }
        return ret;
    }

    internal static byte[] Write(HashSet<Skill> skills)
    {
        MemoryStream stream = new MemoryStream();
        using (NWriter wtr = new NWriter(stream))
        {
            foreach (Skill skill in skills)
            {
                wtr.Write((ushort)skill.Type);
            }
        }
        // Taken after the writer is disposed; MemoryStream.ToArray still works on a closed stream.
        return stream.ToArray();
    }

    internal static HashSet<SkillLock> LockRead(byte[] bytes)
    {
        HashSet<SkillLock> ret = new HashSet<SkillLock>();
        if (bytes == null) return ret;
        try
        {
            NReader rdr = new NReader(new MemoryStream(bytes));
            while (rdr.BaseStream.Position != rdr.BaseStream.Length)
            {
                // Each byte becomes one lock without a range check; repeated bytes collapse in the
                // set.
                ret.Add((SkillLock)rdr.ReadByte());
            };
        }
        catch
        {
            Debug.LogError("Failed to load unlocked skills");
            return new HashSet<SkillLock>();
        }
        return ret;
    }
}

internal sealed class SkillTypeComparer : IEqualityComparer<SkillTree.SkillType>
{
    public bool Equals(SkillTree.SkillType x, SkillTree.SkillType y)
    {
        return x == y;
    }

    /// <summary>
    /// Hashes to the numeric value, so Daze5 hashes to 30.
    /// </summary>
    public int GetHashCode(SkillTree.SkillType x)
    {
        return (ushort)x;
    }
}

[Serializable]
public class Skill : IEquatable<Skill>
{
    [JsonConverter(typeof(StringEnumConverter))]
    public SkillTree.SkillType Type;
    [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
    public SkillTree.SkillType[] Requirements;
    public int SkillPointCost;
    public string Name;
    public string Description;
    [JsonConverter(typeof(StringEnumConverter))]
    public SkillTree.SkillLock Lock;
    [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
    public Structures.Class[] UsableClasses;
    public int ManaCost;
    public JsonItem.CustomProjectile Projectile;
    public Structures.ActivateEffect[] ActivateEffects;

    internal bool Passive { get { return ManaCost == 0; } }

    /// <summary>
    /// Skills whose Requirements list this one; filled by Init.
    /// </summary>
    internal List<Skill> Next;

    public Skill()
    {
        Next = new List<Skill>();
    }

    public override bool Equals(object obj)
    {
        if (obj.GetType() != typeof(Skill))
            return false;
        return Equals((Skill)obj);
    }

    /// <summary>
    /// Identity is the Type alone, so sets treat two instances with the same Type as one, even if
    /// their other fields differ.
    /// </summary>
    public bool Equals(Skill other)
    {
        return Type == other.Type;
    }

    public override int GetHashCode()
    {
        return Type.GetHashCode();
    }
}
