/*
 * Stores the latest skill tree data and unlocked skills as byte arrays, replacing earlier values.
 * Both stay null until the first packet.
 */
using UnityEngine;

namespace Networking
{
    class SetSkillTreeHandler : MessageHandlers<SetSkillTree>
    {
        public override Message.MessageID ID { get { return Message.MessageID.SET_SKILL_TREE; } }

        protected override void HandlePacket(SetSkillTree packet, GameManager manager)
        {
            TreeData = packet.TreeData;
            UnlockedSkills = packet.UnlockedSkills;
        }

        internal static byte[] TreeData;
        internal static byte[] UnlockedSkills;
    }
}
