/*
 * Replays a skill shot. The owner comes from the map and the skill from SkillTree.SkillLookup. A
 * Character owner fires the skill's projectile at the packet's angle in radians from the given
 * start. A missing owner or skill drops the packet.
 */
using UnityEngine;

namespace Networking
{
    class SkillShootHandler : MessageHandlers<SkillShoot>
    {
        public override Message.MessageID ID { get { return Message.MessageID.SKILL_SHOOT; } }

        protected override void HandlePacket(SkillShoot packet, GameManager manager)
        {
            SimpleEntity entity = null;
            if (!manager.Map.Entities.TryGetValue((int)packet.OwnerId, out entity))
                return;
            Skill skill;
            if (!SkillTree.SkillLookup.TryGetValue(packet.Skill, out skill))
                return;

            if(entity is Character)
            {
                Character character = entity as Character;
                character.Shoot(packet.BulletId, skill.Projectile, packet.Angle.Rad, packet.StartingPos);
            }
        }
    }
}
