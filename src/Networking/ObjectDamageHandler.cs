/*
 * Applies damage to the wall at the packet's tile; tiles with no wall entry are ignored.
 */
namespace Networking
{
    class ObjectDamageHandler : MessageHandlers<ObjectDamage>
    {
        public override Message.MessageID ID { get { return Message.MessageID.OBJECT_DAMAGE; } }

        protected override void HandlePacket(ObjectDamage packet, GameManager manager)
        {
            Wall wall;
            if (!manager.Map.Walls.TryGetValue(packet.Tile, out wall))
                return;

            wall.Damage(packet.Damage);
        }
    }
}
