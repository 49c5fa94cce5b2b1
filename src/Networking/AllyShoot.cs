/*
 * Describes a shot fired by another player: a bullet id byte, the shooter's 64-bit object id, a
 * 16-bit container type and a float angle. Read takes the fields in the exact order Write puts
 * them, and both sides must agree on it.
 */
namespace Networking
{
    class AllyShoot : Message
    {
        internal byte BulletId { get; set; }
        internal long OwnerId { get; set; }
        internal ushort ContainerType { get; set; }
        internal float Angle { get; set; }
        internal override MessageID ID
        {
            get { return MessageID.ALLYSHOOT; }
        }

        internal override Message CreateInstance() => new AllyShoot();

        protected override void Read(NReader rdr)
        {
            BulletId = rdr.ReadByte();
            OwnerId = rdr.ReadInt64();
            ContainerType = rdr.ReadUInt16();
            Angle = rdr.ReadSingle();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(BulletId);
            wtr.Write(OwnerId);
            wtr.Write(ContainerType);
            wtr.Write(Angle);
        }
    }
}
