/*
 * Describes an enemy volley: the shooter's object id, a bullet id and index, the base angle,
 * damage, the number of shots, the angle step between them and an offset flag. Read mirrors Write
 * field by field, so the order of these statements is the wire format.
 */
using UnityEngine;

namespace Networking
{
    sealed class EnemyShoot: Message
    {
        internal long OwnerId { get; set; }
        internal byte BulletId { get; set; }
        internal int BulletIndex { get; set; }
        internal float Angle { get; set; }
        internal ushort Damage { get; set; }
        internal byte NumShots { get; set; }
        internal float AngleInc { get; set; }
        internal bool Offset { get; set; }

        internal override MessageID ID
        {
            get { return MessageID.ENEMYSHOOT; }
        }

        internal override Message CreateInstance() => new EnemyShoot();

        protected override void Read(NReader rdr)
        {
            OwnerId = rdr.ReadInt64();
            BulletId = rdr.ReadByte();
            BulletIndex = rdr.ReadInt32();
            Angle = rdr.ReadSingle();
            Damage = rdr.ReadUInt16();
            // NumShots is a byte, so one message can describe at most 255 shots.
            NumShots = rdr.ReadByte();
            AngleInc = rdr.ReadSingle();
            Offset = rdr.ReadBoolean();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(OwnerId);
            wtr.Write(BulletId);
            wtr.Write(BulletIndex);
            wtr.Write(Angle);
            wtr.Write(Damage);
            wtr.Write(NumShots);
            wtr.Write(AngleInc);
            wtr.Write(Offset);
        }
    }
}
