/*
 * Carries a slot byte and a 16-byte Guid.
 */
namespace Networking
{
    using System;

    internal sealed class VaultInv : Message
    {
        internal Guid UUID { get; set; }
        internal byte SlotId { get; set; }

        internal override MessageID ID => MessageID.VAULTINV;

        internal override Message CreateInstance() => new VaultInv();

        protected override void Read(NReader rdr)
        {
            // The slot is read before the Guid although UUID is declared first; Guid.ToByteArray
            // and the Guid(byte[]) constructor share one byte order, so the value round-trips.
            SlotId = rdr.ReadByte();
            UUID = new Guid(rdr.ReadBytes(16));
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(SlotId);
            wtr.Write(UUID.ToByteArray());
        }
    }
}
