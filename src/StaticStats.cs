/*
 * Holds a stat list serialized as a count byte, then for each entry a type byte followed by a UTF
 * string or a 32-bit int, depending on IsUTF. Read and Write share this layout.
 */
using System.Collections.Generic;
using System.Linq;

internal struct StaticStats
{
    internal KeyValuePair<StatsType, object>[] Stats;

    internal static StaticStats Read(NReader rdr)
    {
        StaticStats ret = new StaticStats();

        // A single count byte caps a read list at 255 entries.
        ret.Stats = new KeyValuePair<StatsType, object>[rdr.ReadByte()];
        for (int i = 0; i < ret.Stats.Length; i++)
        {
            StatsType key = (StatsType)rdr.ReadByte();
            if (key.IsUTF())
                ret.Stats[i] = new KeyValuePair<StatsType, object>(key, rdr.ReadUTF());
            else
                ret.Stats[i] = new KeyValuePair<StatsType, object>(key, rdr.ReadInt32());
        }

        return ret;
    }
    internal void Write(NWriter wtr)
    {
        // Null values are skipped and the count reflects only the rest. Each non-UTF value must be
        // a boxed int for the cast below.
        IEnumerable<KeyValuePair<StatsType, object>> stats = Stats.Where(x => x.Value != null);
        wtr.Write((byte)stats.Count());
        foreach (KeyValuePair<StatsType, object> stat in stats)
        {
            wtr.Write((byte)stat.Key);
            if (stat.Key.IsUTF())
                wtr.WriteUTF(stat.Value.ToString());
            else
                wtr.Write((int)stat.Value);
        }
    }
}
