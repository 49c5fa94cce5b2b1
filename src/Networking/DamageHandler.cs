/*
 * Routes a damage packet to its target's OnDamage. Targets missing from the map, or that are not
 * Characters, are ignored.
 */
using UnityEngine;

namespace Networking
{
    class DamageHandler : MessageHandlers<Damage>
    {
        public override Message.MessageID ID { get { return Message.MessageID.DAMAGE; } }

        protected override void HandlePacket(Damage packet, GameManager manager)
        {
            SimpleEntity entity;
            if (!manager.Map.Entities.TryGetValue((int)packet.TargetId, out entity))
                return;

            if(entity is Character)
            {
                Character character = entity as Character;
                character.OnDamage(packet);
            }
        }
    }
}
