/*
 * Carries two object slots, serialized one after the other, each through ObjectSlot's own Read and
 * Write.
 */
namespace Networking
{
    internal class InvSwap : Message
    {
        internal ObjectSlot SlotObject1 { get; set; }

        internal ObjectSlot SlotObject2 { get; set; }

        internal override MessageID ID => MessageID.INVSWAP;

        internal override Message CreateInstance() => new InvSwap();

        protected override void Read(NReader rdr)
        {
            // The read order must match the write order below, or the receiver would get the two
            // slots swapped.
            SlotObject1 = ObjectSlot.Read(rdr);
            SlotObject2 = ObjectSlot.Read(rdr);
        }

        protected override void Write(NWriter wtr)
        {
            SlotObject1.Write(wtr);
            SlotObject2.Write(wtr);
        }
    }
}
