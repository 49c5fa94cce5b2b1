/*
 * Carries the slot of the item being used and the position it is used at, each serialized by its
 * own type's Read and Write, slot first.
 */
namespace Networking
{
    internal sealed class UseItem : Message
    {
        internal ObjectSlot SlotObject { get; set; }

        internal Position ItemUsePos { get; set; }

        internal override MessageID ID => MessageID.USEITEM;

        internal override Message CreateInstance() => new UseItem();

        protected override void Read(NReader rdr)
        {
            SlotObject = ObjectSlot.Read(rdr);
            ItemUsePos = Position.Read(rdr);
        }

        protected override void Write(NWriter wtr)
        {
            SlotObject.Write(wtr);
            ItemUsePos.Write(wtr);
        }
    }
}
