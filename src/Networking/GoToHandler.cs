/*
 * Forwards a GoTo packet to the named entity's OnGoTo; ids not on the map are ignored.
 */
namespace Networking
{
    class GoToHandler : MessageHandlers<GoTo>
    {
        public override Message.MessageID ID { get { return Message.MessageID.GOTO; } }

        protected override void HandlePacket(GoTo packet, GameManager manager)
        {
            SimpleEntity entity;
            if (!manager.Map.Entities.TryGetValue((int)packet.ObjectId, out entity))
                return;

            entity.OnGoTo(packet);
        }
    }
}
