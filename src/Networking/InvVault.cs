/*
 * Carries a single slot index as one byte, with the same one-field layout as the inventory-drop
 * message but its own message ID.
 */
#region


#endregion

namespace Networking
{
    internal class InvVault : Message
    {
        internal byte SlotId { get; set; }

        internal override MessageID ID => MessageID.INVVAULT;

        internal override Message CreateInstance() => new InvVault();

        protected override void Read(NReader rdr) => SlotId = rdr.ReadByte();

        protected override void Write(NWriter wtr) => wtr.Write(SlotId);
    }
}
