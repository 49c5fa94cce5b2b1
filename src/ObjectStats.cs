/*
 * Serializes an object's id, position and typed stat values in one layout shared by Read and
 * Write: Int64 id, position, a count byte, then per stat a type byte and a value whose encoding
 * the type selects.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using System.Data;



internal struct ObjectStats
{
    internal long Id;
    internal Position Pos;
    internal KeyValuePair<StatsType, object>[] Stats; // Key - Value

    internal static ObjectStats Read(NReader rdr)
    {
        // Initializer members are evaluated in written order, so the count byte is read after Id
        // and Pos, as the layout requires.
        ObjectStats ret = new ObjectStats() {
            Id = rdr.ReadInt64(),
            Pos = Position.Read(rdr),
            Stats = new KeyValuePair<StatsType, object>[rdr.ReadByte()],
        };

        for (int i = 0; i < ret.Stats.Length; i++)
        {
            StatsType stat = (StatsType)rdr.ReadByte();
            if (stat.IsUTF())
                ret.Stats[i] = new KeyValuePair<StatsType, object>(stat, rdr.ReadUTF());
            else if (stat.IsByteArray())
                ret.Stats[i] = new KeyValuePair<StatsType, object>(stat, rdr.ReadBytes(rdr.ReadUInt16()));
            else
                ret.Stats[i] = new KeyValuePair<StatsType, object>(stat, rdr.ReadInt32());
        }

        return ret;
    }

    internal void Write(NWriter wtr)
    {
        wtr.Write(Id);
        Pos.Write(wtr);
        var stats = Stats.Where(i => i.Value != null);
        // Null values are dropped before counting. The count is cast to byte, so 256 stats would
        // be written as 0.
        wtr.Write((byte)stats.Count());
        foreach (var stat in stats)
        {
            wtr.Write((byte)stat.Key);
            if (stat.Key.IsUTF())
                wtr.WriteUTF(stat.Value.ToString());
            else if (stat.Key.IsByteArray())
            {
                byte[] value = (byte[])stat.Value;
                wtr.Write((ushort)value.Length);
                wtr.Write(value);
            }
            else
                wtr.Write((int)stat.Value);
        }
    }
}
