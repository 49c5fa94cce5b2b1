// Stand-in for the game's server: the game data, read from the JSON files in data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using core.models;
using Newtonsoft.Json;

namespace GameServer
{
    class GroundDesc
    {
        public string Name;
        public bool NoWalk;
    }

    class ObjDesc
    {
        [JsonIgnore] public ushort Type;
        public string Class;
        public string Name;
        public bool Enemy;
        public string DungeonName;
        public List<string> SlotTypes = new List<string>();
        public List<string> Equipment = new List<string>();
        public List<string> Loot = new List<string>();
        public List<int> PlayerHitPoint, PlayerMagicPoint, PlayerAttack, PlayerDefense, PlayerSpeed, PlayerVitality, PlayerWisdom, PlayerDexterity;
        public int MaxHitPoints;
        public int Size = 100;
        public int Exp;
        public List<JsonItem.CustomProjectile> Projectiles;
    }

    class EffectDesc
    {
        public string Effect;
        public int Amount;
    }

    class ItemDesc
    {
        public ushort ObjectType;
        public string Name;
        public string Type;
        public bool Usable;
        public bool Consumable;
        public List<JsonItem.CustomProjectile> Projectiles;
        public Dictionary<int, int> StatsBoost;
        public List<EffectDesc> ActivateEffects;
    }

    class PlacedObj
    {
        public string Name;
        public float X, Y;
    }

    class WorldDesc
    {
        public string Name;
        public string Music;
        public bool AllowTeleport;
        public float LightLevel;
        public float[] Spawn;
        public Dictionary<string, string[]> Legend;
        public List<string> Rows;
        public List<PlacedObj> Objects;
    }

    class ListOf<T>
    {
        public List<T> data;
    }

    static class Data
    {
        internal static List<GroundDesc> Grounds;
        internal static List<ObjDesc> Objects;
        internal static Dictionary<ushort, ItemDesc> Items;
        internal static Dictionary<SkillTree.SkillType, Skill> Skills;
        internal static List<WorldDesc> Worlds;
        internal static string GameDataXml;

        internal static void Load(string dir)
        {
            string Read(string name) => File.ReadAllText(Path.Combine(dir, name));

            Grounds = JsonConvert.DeserializeObject<ListOf<GroundDesc>>(Read("ground.json")).data;
            Objects = JsonConvert.DeserializeObject<ListOf<ObjDesc>>(Read("objects.json")).data;
            for (int i = 0; i < Objects.Count; i++)
                Objects[i].Type = (ushort)i;
            Items = JsonConvert.DeserializeObject<ListOf<ItemDesc>>(Read("items.json")).data.ToDictionary(x => x.ObjectType);
            EmbeddedData.SKILLJSON = Read("skills.json");
            SkillTree.Init();
            Skills = SkillTree.SkillLookup;
            Worlds = JsonConvert.DeserializeObject<ListOf<WorldDesc>>(Read("worlds.json")).data;

            // What /app/getGameData answers: each JSON compressed as the client decompresses it, in hex.
            string Packed(string name) => Convert.ToHexString(Compressor.Compress(Encoding.ASCII.GetBytes(Read(name))));
            GameDataXml = "<GameData><Objects>" + Packed("objects.json") + "</Objects><Ground>" + Packed("ground.json") +
                "</Ground><Items>" + Packed("items.json") + "</Items><Projectiles>" + Packed("projectiles.json") +
                "</Projectiles><Skills>" + Packed("skills.json") + "</Skills></GameData>";
        }

        internal static ObjDesc Object(string name) => Objects.First(x => x.Name == name);

        internal static ushort Ground(string name) => (ushort)Grounds.FindIndex(x => x.Name == name);

        internal static ItemDesc Item(string name) => Items.Values.First(x => x.Name == name);
    }
}
