/*
 * Carries a single inventory slot index, which Read and Write handle as one byte and the only
 * field of the payload.
 */
#region


#endregion

namespace Networking
{
    internal class InvDrop : Message
    {
        internal byte SlotId { get; set; }

        internal override MessageID ID => MessageID.INVDROP;

        internal override Message CreateInstance() => new InvDrop();

        protected override void Read(NReader rdr) => SlotId = rdr.ReadByte();

        protected override void Write(NWriter wtr) => wtr.Write(SlotId);
    }
}
