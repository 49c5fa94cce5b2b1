using UnityEngine;




/// <summary>
/// Wire layout: an 8-byte object id followed by a 1-byte slot id. Read and Write must stay
/// symmetric.
/// </summary>
internal struct ObjectSlot
{
    internal long ObjectId;
    internal byte SlotId;

    internal static ObjectSlot Read(NReader rdr)
    {
        ObjectSlot ret = new ObjectSlot()
        {
            ObjectId = rdr.ReadInt64(),
            SlotId = rdr.ReadByte()
        };
        return ret;
    }

    internal void Write(NWriter wtr)
    {
        wtr.Write(ObjectId);
        wtr.Write(SlotId);
    }
}
