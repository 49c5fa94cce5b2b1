/*
 * After a character is created, stores its id for later scenes and marks the given object as the
 * local player.
 */
namespace Networking
{
    internal class CreateSuccessHandler: MessageHandlers<CreateSuccess>
    {
        public override Message.MessageID ID { get { return Message.MessageID.CREATE_SUCCESS; } }

        protected override void HandlePacket(CreateSuccess packet, GameManager manager)
        {
            InterSceneData.CharacterId = packet.CharacterID;
            manager.Map.SetPlayerId(packet.ObjectID);
        }
    }
}
