/*
 * Carries a world update made of five lists: changed tiles, new objects, removed object IDs, new
 * statics and removed static positions. Each list is sent as an unsigned 16-bit count followed by
 * its entries, and the lists always appear in the order Write emits them. Read rebuilds each array
 * at the received size and fills it entry by entry.
 */
namespace Networking
{
    internal class Update : Message
    {
        internal TileData[] Tiles { get; set; }

        internal ObjectDef[] NewObjects { get; set; }

        internal long[] RemovedObjectIds { get; set; }

        internal ObjectDef[] NewStatics { get; set; }

        internal IntPosition[] RemovedStatics { get; set; }

        internal override MessageID ID => MessageID.UPDATE;

        internal override Message CreateInstance() => new Update();

        protected override void Read(NReader rdr)
        {
            // An empty list still arrives as a zero count, and Read then makes a zero-length array
            // rather than leaving the property null.
            Tiles = new TileData[rdr.ReadUInt16()];
            for (int i = 0; i < Tiles.Length; i++)
            {
                Tiles[i] = TileData.Read(rdr);
            }

            NewObjects = new ObjectDef[rdr.ReadUInt16()];
            for (int i = 0; i < NewObjects.Length; i++)
            {
                NewObjects[i] = ObjectDef.Read(rdr);
            }

            RemovedObjectIds = new long[rdr.ReadUInt16()];
            for (int i = 0; i < RemovedObjectIds.Length; i++)
            {
                RemovedObjectIds[i] = rdr.ReadInt64();
            }


            NewStatics = new ObjectDef[rdr.ReadUInt16()];
            for (int i = 0; i < NewStatics.Length; i++)
            {
                NewStatics[i] = ObjectDef.Read(rdr);
            }

            RemovedStatics = new IntPosition[rdr.ReadUInt16()];
            for (int i = 0; i < RemovedStatics.Length; i++)
            {
                RemovedStatics[i] = new IntPosition(rdr);
            }
        }

        protected override void Write(NWriter wtr)
        {
            // Each Length is cast to ushort, so a list holds at most 65535 entries; none of the
            // five arrays may be null, as Length is read directly.
            wtr.Write((ushort)Tiles.Length);

            foreach (TileData tile in Tiles)
            {
                tile.Write(wtr);
            }

            wtr.Write((ushort)NewObjects.Length);
            foreach (ObjectDef def in NewObjects)
                def.Write(wtr);

            wtr.Write((ushort)RemovedObjectIds.Length);

            foreach (long objectId in RemovedObjectIds)
                wtr.Write(objectId);

            wtr.Write((ushort)NewStatics.Length);
            foreach (ObjectDef def in NewStatics)
                def.Write(wtr);

            wtr.Write((ushort)RemovedStatics.Length);
            foreach (IntPosition position in RemovedStatics)
                position.Write(wtr);
        }
    }
}
