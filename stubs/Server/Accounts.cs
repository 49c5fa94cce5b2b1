// Stand-in for the game's server: accounts, characters and items, kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
    class ItemInst
    {
        internal ushort Type;
        internal bool Soulbound;
        internal ushort XP;
        // Level 0 marks dull gear that the Old Blacksmith polishes to level 1.
        internal byte Level = 1;
        internal byte Effect;
        internal Guid UUID = Guid.NewGuid();

        internal ItemDesc Desc => Data.Items[Type];

        internal static ItemInst Of(string name, byte level = 1) => new ItemInst { Type = Data.Item(name).ObjectType, Level = level };

        // The blob Item.Read reads: a slot count, then per slot the type and, for an item, its fields.
        internal static byte[] Write(IList<ItemInst> items, bool withUUID)
        {
            MemoryStream stream = new MemoryStream();
            using (NWriter wtr = new NWriter(stream))
            {
                wtr.Write((byte)items.Count);
                foreach (ItemInst i in items)
                {
                    if (i == null)
                    {
                        wtr.Write((ushort)0);
                        continue;
                    }
                    wtr.Write(i.Type);
                    wtr.Write(i.Soulbound);
                    wtr.Write(i.XP);
                    wtr.Write(i.Level);
                    wtr.Write(string.Empty);
                    wtr.Write(i.Effect);
                    if (withUUID)
                        wtr.Write(i.UUID.ToByteArray());
                }
            }
            return stream.ToArray();
        }
    }

    class Hero
    {
        // Two skill points per five levels, so a new character has some to spend.
        internal const int StartLevel = 15;
        internal const int MaxLevel = 20;

        internal ushort Id;
        internal ObjDesc Desc;
        internal int Level = StartLevel;
        internal int Exp;
        internal int Hp, Mp;
        internal ItemInst[] Inventory = new ItemInst[32];
        internal byte[] Tree = new byte[0];
        internal string World;
        internal float X, Y;
        internal int BigColor = -1, SmallColor = -1;
        internal bool QuestDone;

        internal int ExpGoal => Level * 100;

        internal Hero(ushort id, ObjDesc desc)
        {
            Id = id;
            Desc = desc;
            for (int i = 0; i < desc.Equipment.Count; i++)
                Inventory[i] = ItemInst.Of(desc.Equipment[i]);
            Inventory[4] = ItemInst.Of("Healing Potion");
            Inventory[5] = ItemInst.Of("Healing Potion");
            Inventory[6] = ItemInst.Of("Ring of Health");
            Inventory[7] = ItemInst.Of("Ancient Ring", 0);
            Hp = MaxHp;
            Mp = MaxMp;
        }

        internal int Base(List<int> stat) => Math.Min(stat[0] + (Level - 1) * stat[1], stat[2]);

        internal HashSet<Skill> Skills() => SkillTree.Read(Tree);

        // Boosts of the equipped items (slots 0-3) and of the stat skills ("DDex3" adds one dexterity), keyed by stat.
        internal Dictionary<StatsType, int> Boosts()
        {
            Dictionary<StatsType, int> ret = new Dictionary<StatsType, int>();
            void Add(StatsType k, int v) => ret[k] = (ret.TryGetValue(k, out int old) ? old : 0) + v;
            for (int i = 0; i < 4; i++)
                if (Inventory[i]?.Desc.StatsBoost != null)
                    foreach (var kv in Inventory[i].Desc.StatsBoost)
                        Add((StatsType)kv.Key, kv.Value);
            foreach (Skill s in Skills())
            {
                string name = s.Type.ToString();
                switch (name.Substring(0, name.Length - 1))
                {
                    case "DHp": Add(StatsType.MaximumHP, 5); break;
                    case "DMp": Add(StatsType.MaximumMP, 5); break;
                    case "DAtk": Add(StatsType.Attack, 1); break;
                    case "DDef": Add(StatsType.Defense, 1); break;
                    case "DSpd": Add(StatsType.Speed, 1); break;
                    case "DVit": Add(StatsType.Vitality, 1); break;
                    case "DWis": Add(StatsType.Wisdom, 1); break;
                    case "DDex": Add(StatsType.Dexterity, 1); break;
                }
            }
            return ret;
        }

        internal int Boost(StatsType k) => Boosts().TryGetValue(k, out int v) ? v : 0;

        internal int MaxHp => Base(Desc.PlayerHitPoint) + Boost(StatsType.MaximumHP);
        internal int MaxMp => Base(Desc.PlayerMagicPoint) + Boost(StatsType.MaximumMP);
        internal int Defense => Base(Desc.PlayerDefense) + Boost(StatsType.Defense);
    }

    class Account
    {
        internal const int SlotPrice = 1000;

        internal int Id;
        internal string Name;
        internal string Password;
        internal int Silver = 1000;
        internal int MaxChars = 2;
        internal List<Hero> Chars = new List<Hero>();
        internal List<ItemInst> Vault = new List<ItemInst>();
        internal int VaultLocked = 5;
        internal List<int> Locked = new List<int>();
        internal List<int> Ignored = new List<int>();

        internal static readonly Dictionary<string, Account> All = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);

        internal static Account Verify(string name, string password)
        {
            if (name == null || !All.TryGetValue(name, out Account acc) || acc.Password != password)
                return null;
            return acc;
        }

        internal static Account Register(string name, string password)
        {
            Account acc = new Account { Id = All.Count + 1, Name = name, Password = password };
            // A vault of two pages to start with, one of each item in turn.
            ushort[] types = Data.Items.Keys.ToArray();
            for (int i = 0; i < 60; i++)
                acc.Vault.Add(new ItemInst { Type = types[i % types.Length] });
            All[name] = acc;
            return acc;
        }

        internal string Xml()
        {
            string chars = string.Concat(Chars.Select(c => $"<Char id=\"{c.Id}\"><ObjectType>{c.Desc.Type}</ObjectType><Level>{c.Level}</Level></Char>"));
            return $"<Account><Name>{System.Security.SecurityElement.Escape(Name)}</Name><Silver>{Silver}</Silver><Chars maxNumChars=\"{MaxChars}\">{chars}</Chars></Account>";
        }
    }
}
