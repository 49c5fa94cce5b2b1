/*
 * Names one slot of an object by its Int64 id and a slot byte, read and written in that order.
 */
using UnityEngine;




internal struct ObjectSlot
{
    internal long ObjectId;
    internal byte SlotId;

    internal static ObjectSlot Read(NReader rdr)
    {
        return new ObjectSlot()
        {
            ObjectId = rdr.ReadInt64(),
            SlotId = rdr.ReadByte()
        };
    }

    internal void Write(NWriter wtr)
    {
        wtr.Write(ObjectId);
        wtr.Write(SlotId);
    }
}
