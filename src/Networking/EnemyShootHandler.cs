/*
 * Replays an enemy volley. It finds the owner, picks a projectile description by index and sets
 * its Damage from the packet. It then fires NumShots bullets fanned out by AngleInc.
 */
using UnityEngine;

namespace Networking
{
    class EnemyShootHandler : MessageHandlers<EnemyShoot>
    {
        public override Message.MessageID ID { get { return Message.MessageID.ENEMYSHOOT; } }

        protected override void HandlePacket(EnemyShoot packet, GameManager manager)
        {
            SimpleEntity entity = null;
            if (!manager.Map.Entities.TryGetValue((int)packet.OwnerId, out entity))
                return;
            // The index must lie inside Projectiles; with Count 2, only BulletIndex 0 or 1 passes.
            if (entity.ObjectDesc.Projectiles.Count < packet.BulletIndex + 1)
                return;

            var character = entity as Character;
            if (character == null) //enemy should inherit Character
                return;

            var desc = entity.ObjectDesc.Projectiles[packet.BulletIndex];
            desc.Damage = packet.Damage;

            for (int i = 0; i < packet.NumShots; i++)
            {
                // Shot i uses angle Angle + AngleInc*i and id BulletId+i cast to byte, so ids
                // wrap: BulletId 254 with 3 shots gives 254, 255, 0.
                float angle = packet.Angle + packet.AngleInc * i;
                // With Offset set, each shot starts 0.9 units along its own angle from
                // RenderedPosition; otherwise Shoot's default start is used.
                if (packet.Offset)
                    character.Shoot((byte)(packet.BulletId + i), desc, angle, character.RenderedPosition + new Position(0.9f * Mathf.Cos(angle), 0.9f * Mathf.Sin(angle)));
                else character.Shoot((byte)(packet.BulletId + i), desc, angle);
            }
        }
    }
}
