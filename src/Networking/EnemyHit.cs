/*
 * Reports a bullet hit: one byte of bullet id followed by the target's 64-bit object id, read back
 * in the order they are written.
 */
using UnityEngine;

namespace Networking
{
    class EnemyHit: Message
    {
        internal byte BulletId { get; set; }
        internal long TargetId { get; set; }

        internal override MessageID ID
        {
            get { return MessageID.ENEMYHIT; }
        }

        internal override Message CreateInstance() => new EnemyHit();

        protected override void Read(NReader rdr)
        {
            BulletId = rdr.ReadByte();
            TargetId = rdr.ReadInt64();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(BulletId);
            wtr.Write(TargetId);
        }
    }
}
