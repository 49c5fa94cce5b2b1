/*
 * Replays a shot fired by another entity. It looks up the owner entity and the item definition,
 * then has a Character owner fire that item's first projectile. Packets with an unknown owner or
 * item are dropped without effect.
 */
using UnityEngine;

namespace Networking
{
    class AllyShootHandler : MessageHandlers<AllyShoot>
    {
        public override Message.MessageID ID { get { return Message.MessageID.ALLYSHOOT; } }

        protected override void HandlePacket(AllyShoot packet, GameManager manager)
        {
            SimpleEntity entity = null;
            if (!manager.Map.Entities.TryGetValue((int)packet.OwnerId, out entity))
                return;
            JsonItem item;
            if (!manager.GameData.Items.TryGetValue(packet.ContainerType, out item))
                return;

            if(entity is Character)
            {
                Character character = entity as Character;
                // The bullet starts 0.9 units out along the firing angle; at angle 0 that is the
                // character's position plus (0.9, 0).
                character.Shoot(packet.BulletId, item.Projectiles[0], packet.Angle, character.Position + new Position(0.9f * Mathf.Cos(packet.Angle), 0.9f * Mathf.Sin(packet.Angle)));
            }
        }
    }
}
