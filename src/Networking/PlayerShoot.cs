/*
 * Carries a bullet ID byte, a Position handled by Position's own Read and Write, and a float
 * angle, serialized in that order on both sides.
 */
namespace Networking
{
    internal class PlayerShoot : Message
    {
        internal byte BulletId { get; set; }

        internal Position Position { get; set; }

        internal float Angle { get; set; }

        internal override MessageID ID => MessageID.PLAYERSHOOT;

        internal override Message CreateInstance() => new PlayerShoot();

        protected override void Read(NReader rdr)
        {
            BulletId = rdr.ReadByte();
            Position = Position.Read(rdr);
            Angle = rdr.ReadSingle();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(BulletId);
            Position.Write(wtr);
            wtr.Write(Angle);
        }
    }
}
