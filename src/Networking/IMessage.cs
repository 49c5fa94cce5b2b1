/*
 * Message types expose an ID and handle a received packet using the manager.
 */
namespace Networking
{
    internal interface IMessage
    {
        Message.MessageID ID { get; }

        void Handle(Message packet, GameManager manager);
    }
}
