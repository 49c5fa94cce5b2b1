/*
 * Displays chat. Each text packet goes to the recent-chat list and is appended to the in-game chat
 * box. If its ObjectId names a Character on the map, the packet also goes to that character. Both
 * UI targets are found once through Resources.FindObjectsOfTypeAll, which also returns inactive
 * objects. They must therefore exist when the class is first touched. AddText lets other code post
 * a line without the entity step.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Networking
{
    class TextHandler : MessageHandlers<Text>
    {
        public override Message.MessageID ID { get { return Message.MessageID.TEXT; } }
        /// <summary>
        /// Takes the first RecentChatHandler found; an empty result throws.
        /// </summary>
        private static readonly RecentChatHandler recentChatHandler = Resources.FindObjectsOfTypeAll<RecentChatHandler>()[0];
        /// <summary>
        /// Takes the first object named "GameChat" and gets its Text component, including inactive
        /// children.
        /// </summary>
        private static readonly UnityEngine.UI.Text gameChatText = Resources.FindObjectsOfTypeAll<GameObject>().First(x => x.name.Equals("GameChat")).GetComponentInChildren<UnityEngine.UI.Text>(true);
        protected override void HandlePacket(Text packet, GameManager manager)
        {
            AddText(packet);
            SimpleEntity entity;
            if (manager.Map.Entities.TryGetValue((int)packet.ObjectId, out entity) && entity is Character)
            {
                Character character = entity as Character;
                character.OnText(packet);
            }
        }

        internal static void AddText(Text packet)
        {
            recentChatHandler.OnNewChat(packet);

            // New lines are built onto the existing text, so the chat box grows by one line per
            // message.
            StringBuilder builder = new StringBuilder(gameChatText.text);
            // The coloured name and ": " are added only when the name has visible characters;
            // nameless messages show just the text.
            if (!Utils.IsNullOrWhiteSpace(packet.Name))
            {
                // Hex is padded to six digits: 0x00FF00 becomes "<color=#00FF00>".
                builder.Append(string.Format("<color=#{0:X6}>", packet.NameColor));
                builder.Append(packet.Name);
                builder.Append("</color>");
                builder.Append(": ");
            }
            // The message is wrapped in TextColor and ends with a newline.
            builder.Append(string.Format("<color=#{0:X6}>", packet.TextColor));
            builder.Append(packet.Message);
            builder.Append("</color>");
            builder.Append("\n");
            gameChatText.text = builder.ToString();
        }
    }
}
