/*
 * Carries one server tick: its ID, server time, two float rate figures, the player count, a list
 * of object stat updates and a light level. The stat list is prefixed with its count so the reader
 * knows how many ObjectStats entries to parse before the trailing light level.
 */
namespace Networking
{
    internal sealed class NewTick : Message
    {
        internal int TickId { get; set; }

        internal long ServerTime { get; set; }

        internal float TPS { get; set; }

        internal float MSPT { get; set; }
        
        internal ushort PlayersInWorld { get; set; }

        internal ObjectStats[] UpdateStatuses { get; set; }

        internal float LightLevel { get; set; }

        internal override MessageID ID => MessageID.NEWTICK;

        internal override Message CreateInstance() => new NewTick();

        protected override void Read(NReader rdr)
        {
            TickId = rdr.ReadInt32();
            ServerTime = rdr.ReadInt64();
            TPS = rdr.ReadSingle();
            MSPT = rdr.ReadSingle();
            PlayersInWorld = rdr.ReadUInt16();
            // The count is written and read as unsigned.
            UpdateStatuses = new ObjectStats[rdr.ReadUInt16()];
            for (int i = 0; i < UpdateStatuses.Length; i++)
                UpdateStatuses[i] = ObjectStats.Read(rdr);
            LightLevel = rdr.ReadSingle();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(TickId);
            wtr.Write(ServerTime);
            wtr.Write(TPS);
            wtr.Write(MSPT);
            wtr.Write(PlayersInWorld);
            // The count holds up to 65535 entries; with more, the cast keeps only the low 16 bits,
            // e.g. 65537 becomes 1.
            wtr.Write((ushort)UpdateStatuses.Length);
            foreach (ObjectStats status in UpdateStatuses)
                status.Write(wtr);
            wtr.Write(LightLevel);
        }
    }
}
