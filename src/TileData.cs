/// <summary>
/// A tile record: a ushort Tile followed by X and Y as 32-bit ints. Read and Write use the same
/// order.
/// </summary>
internal struct TileData
{
    internal ushort Tile;
    internal int X;
    internal int Y;

    internal static TileData Read(NReader rdr)
    {
        return new TileData
        {
            Tile = rdr.ReadUInt16(),
            X = rdr.ReadInt32(),
            Y = rdr.ReadInt32()
        };
    }
    internal void Write(NWriter wtr)
    {
        wtr.Write(Tile);
        wtr.Write(X);
        wtr.Write(Y);
    }
}
