/*
 * Passes quest completion packets straight to the quest popup instance.
 */
namespace Networking
{
    class QuestCompleteHandler : MessageHandlers<QuestComplete>
    {
        public override Message.MessageID ID { get { return Message.MessageID.QUEST_COMPLETE; } }

        protected override void HandlePacket(QuestComplete packet, GameManager manager)
        {
            QuestPopup.GetInstance.OnPacket(packet);
        }
    }
}
