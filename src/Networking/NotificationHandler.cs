/*
 * Shows a notification's text and colour on the named entity when it is a Character. Unknown ids
 * and other entity types are dropped.
 */
namespace Networking
{
    class NotificationHandler : MessageHandlers<Notification>
    {
        public override Message.MessageID ID { get { return Message.MessageID.NOTIFICATION; } }

        protected override void HandlePacket(Notification packet, GameManager manager)
        {
            SimpleEntity entity;
            if (!manager.Map.Entities.TryGetValue((int)packet.ObjectId, out entity))
                return;

            if(entity is Character)
            {
                Character character = entity as Character;
                character.ApplyNotification(packet.Text, packet.Color, false);
            }
        }
    }
}
