/*
 * Applies each server tick. It records MSPT and TPS in static fields, updates the player count and
 * Discord status, and sets the global light level. Once a local player exists, it also applies
 * each status update to its entity and redraws the static view.
 */
namespace Networking
{
    class NewTickHandler : MessageHandlers<NewTick>
    {
        public override Message.MessageID ID { get { return Message.MessageID.NEWTICK; } }

        protected override void HandlePacket(NewTick packet, GameManager manager)
        {
            MSPT = packet.MSPT;
            TPS = packet.TPS;
            manager.Map.CurrentPlayers = packet.PlayersInWorld;
            DiscordController.GetInstance.OnNewTick(packet);

            // The Light2D is looked up among the parents of the static base point light on every
            // tick.
            LightContainer.StaticBasePointLight.GetComponentInParent<UnityEngine.Experimental.Rendering.Universal.Light2D>().intensity = packet.LightLevel;

            // With no player, no status is applied and RenderStaticView is skipped for this tick.
            if (manager.Map.Player == null)
                return;

            foreach (var status in packet.UpdateStatuses)
            {
                SimpleEntity entity;
                // Statuses for ids not on the map are skipped.
                if (!manager.Map.Entities.TryGetValue(status.Id, out entity))
                    continue;
                entity.OnUpdate(status);
            }

            manager.Map.RenderStaticView();
        }

        internal static float MSPT;
        internal static float TPS;
    }
}
