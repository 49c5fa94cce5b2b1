/*
 * Starts loading the named destination first, then tells the map to reconnect with the new game
 * id.
 */
namespace Networking
{
    class ReconnectHandler : MessageHandlers<Reconnect>
    {
        public override Message.MessageID ID { get { return Message.MessageID.RECONNECT; } }

        protected override void HandlePacket(Reconnect packet, GameManager manager)
        {
            LoadingHandler.GetInstance.Load(packet.Name, manager);
            manager.Map.OnReconnect(packet.GameId);
        }
    }
}
