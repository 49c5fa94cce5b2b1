/*
 * Passes each vault result message straight to OnResult on the VaultDisplay instance from
 * GetInstance.
 */
namespace Networking
{
    sealed class VaultResultHandler: MessageHandlers<VaultResult>
    {
        public override Message.MessageID ID
        {
            get { return Message.MessageID.VAULTRESULT; }
        }
        protected override void HandlePacket(VaultResult packet, GameManager manager)
        {
            VaultDisplay.GetInstance.OnResult(packet);
        }
    }
}
