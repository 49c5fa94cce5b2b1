/*
 * Carries an object's type code and its stats over the wire: a UInt16 type, then an ObjectStats
 * block, in both directions.
 */
using UnityEngine;




internal struct ObjectDef
{
    internal ushort ObjectType;
    internal ObjectStats Stats;

    internal static ObjectDef Read(NReader rdr)
    {
        return new ObjectDef()
        {
            ObjectType = rdr.ReadUInt16(),
            Stats = ObjectStats.Read(rdr),
        };
    }

    internal void Write(NWriter wtr)
    {
        wtr.Write(ObjectType);
        Stats.Write(wtr);
    }
}
