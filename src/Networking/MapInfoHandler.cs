/*
 * Responds to map info by sending a request to the server, then stores the info and notifies the
 * Discord and minimap controllers. The request creates a character when one is pending creation
 * and otherwise loads the existing one.
 */
namespace Networking
{
    class MapInfoHandler : MessageHandlers<MapInfo>
    {
        public override Message.MessageID ID { get { return Message.MessageID.MAPINFO; } }

        protected override void HandlePacket(MapInfo packet, GameManager manager)
        {
            if (InterSceneData.NewCharacter)
            {
                CameraScript.CurrentNetwork.SendMessage(new Create()
                {
                    ClassType = InterSceneData.CharacterId
                });
                // The flag is cleared after Create is sent, so later map infos send Load instead.
                InterSceneData.NewCharacter = false;
            }
            else
            {
                CameraScript.CurrentNetwork.SendMessage(new Load()
                {
                    CharacterId = InterSceneData.CharacterId
                });
            }
            
            GameManager.GetInstance.Map.Info = packet;
            DiscordController.GetInstance.OnMapInfo(packet);
            MinimapHandler.GetInstance.OnMapInfo(packet);
        }
    }
}
