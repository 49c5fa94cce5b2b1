/*
 * Handle casts the message to T before HandlePacket, so a handler whose ID names another message
 * type throws on the cast.
 */
namespace Networking
{
    abstract class MessageHandlers<T>: IMessage where T : Message
    {
        public abstract Message.MessageID ID { get; }
        protected abstract void HandlePacket(T packet, GameManager manager);
        public void Handle(Message packet, GameManager manager) => HandlePacket((T)packet, manager);
    }
}
