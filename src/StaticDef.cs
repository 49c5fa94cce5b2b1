/// <summary>
/// A static object record: a ushort object type, then its stat list, then a position. Read and
/// Write use that same order.
/// </summary>
internal struct StaticDef
{
    internal ushort ObjectType;
    internal StaticStats Stats;
    internal IntPosition Position;

    internal static StaticDef Read(NReader rdr)
    {
        StaticDef ret = new StaticDef();

        ret.ObjectType = rdr.ReadUInt16();
        ret.Stats = StaticStats.Read(rdr);
        ret.Position = new IntPosition(rdr);

        return ret;
    }
    internal void Write(NWriter wtr)
    {
        wtr.Write(ObjectType);
        Stats.Write(wtr);
        Position.Write(wtr);
    }
}
