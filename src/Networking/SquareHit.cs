/*
 * Carries a bullet ID byte and the tile square it hit, the square being read by IntPosition's
 * reading constructor and written by its Write.
 */
namespace Networking
{
    internal sealed class SquareHit : Message
    {
        internal byte BulletId { get; set; }

        internal IntPosition Square { get; set; }

        internal override MessageID ID => MessageID.SQUAREHIT;

        internal override Message CreateInstance() => new SquareHit();

        protected override void Read(NReader rdr)
        {
            BulletId = rdr.ReadByte();
            Square = new IntPosition(rdr);
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(BulletId);
            Square.Write(wtr);
        }
    }
}
