/*
 * Carries a tile position and an unsigned 16-bit damage amount; the tile is parsed by
 * IntPosition's reading constructor and written by its Write, before the damage.
 */
namespace Networking
{
    internal sealed class ObjectDamage : Message
    {
        internal IntPosition Tile { get; set; }

        internal ushort Damage { get; set; }

        internal override MessageID ID => MessageID.OBJECT_DAMAGE;

        internal override Message CreateInstance() => new ObjectDamage();

        protected override void Read(NReader rdr)
        {
            Tile = new IntPosition(rdr);
            Damage = rdr.ReadUInt16();
        }

        protected override void Write(NWriter wtr)
        {
            Tile.Write(wtr);
            wtr.Write(Damage);
        }
    }
}
