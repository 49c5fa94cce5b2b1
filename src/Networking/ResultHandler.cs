/*
 * Forwards each result packet to the quick dialog instance.
 */
namespace Networking
{
    class ResultHandler : MessageHandlers<Result>
    {
        public override Message.MessageID ID { get { return Message.MessageID.RESULT; } }

        protected override void HandlePacket(Result packet, GameManager manager)
        {
            QuickDialog.GetInstance.OnResult(packet);
        }
    }
}
