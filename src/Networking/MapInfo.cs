/*
 * Describes a map: its size, name, random seed, background, difficulty, teleport rule, music, two
 * boost values, a player cap and a dungeon flag. Read and Write walk the fields in one fixed order
 * that differs from the declaration order, so the wire layout is set by those two methods alone.
 */
namespace Networking
{
    internal class MapInfo : Message
    {
        internal ushort Width { get; set; }

        internal ushort Height { get; set; }

        internal string Name { get; set; }

        /// <summary>
        /// A signed byte, so the range is -128 to 127.
        /// </summary>
        internal sbyte Difficulty { get; set; }

        internal int Seed { get; set; }

        internal byte Background { get; set; }

        internal bool AllowTeleport { get; set; }

        internal string Music { get; set; }

        /// <summary>
        /// EventBoost, EnemyBoost and MaxPlayers are unsigned 16-bit values, from 0 to 65535.
        /// </summary>
        internal ushort EventBoost { get; set; }
        
        internal ushort EnemyBoost { get; set; }
        
        internal ushort MaxPlayers { get; set; }
        
        internal bool Dungeon { get; set; }

        internal override MessageID ID => MessageID.MAPINFO;

        internal override Message CreateInstance() => new MapInfo();

        protected override void Read(NReader rdr)
        {
            Width = rdr.ReadUInt16();
            Height = rdr.ReadUInt16();
            Name = rdr.ReadUTF();
            // Seed and Background come before Difficulty here although Difficulty is declared
            // earlier; Write keeps the same order, and the two methods must be changed together.
            Seed = rdr.ReadInt32();
            Background = rdr.ReadByte();
            Difficulty = rdr.ReadSByte();
            AllowTeleport = rdr.ReadBoolean();
            Music = rdr.ReadUTF();
            EventBoost = rdr.ReadUInt16();
            EnemyBoost = rdr.ReadUInt16();
            MaxPlayers = rdr.ReadUInt16();
            Dungeon = rdr.ReadBoolean();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(Width);
            wtr.Write(Height);
            wtr.WriteUTF(Name);
            wtr.Write(Seed);
            wtr.Write(Background);
            wtr.Write(Difficulty);
            wtr.Write(AllowTeleport);
            wtr.WriteUTF(Music);
            wtr.Write(EventBoost);
            wtr.Write(EnemyBoost);
            wtr.Write(MaxPlayers);
            wtr.Write(Dungeon);
        }
    }
}
