/*
 * Carries a one-byte bullet ID followed by a 64-bit object ID, read and written in that order; the
 * bullet ID only spans 0 to 255.
 */
namespace Networking
{
    internal class PlayerHit : Message
    {
        internal byte BulletId { get; set; }

        internal long ObjectId { get; set; }

        internal override MessageID ID => MessageID.PLAYERHIT;

        internal override Message CreateInstance() => new PlayerHit();

        protected override void Read(NReader rdr)
        {
            BulletId = rdr.ReadByte();
            ObjectId = rdr.ReadInt64();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(BulletId);
            wtr.Write(ObjectId);
        }
    }
}
