/*
 * Names one slot to claim: the container's 64-bit object id and a signed 16-bit slot number,
 * written and read back in that order.
 */
using UnityEngine;

namespace Networking
{
    class InvClaim : Message
    {
        internal long ContainerId { get; set; }
        internal short SlotId { get; set; }
        internal override MessageID ID
        {
            get { return MessageID.INVCLAIM; }
        }

        internal override Message CreateInstance() => new InvClaim();

        protected override void Read(NReader rdr)
        {
            ContainerId = rdr.ReadInt64();
            SlotId = rdr.ReadInt16();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(ContainerId);
            wtr.Write(SlotId);
        }
    }
}
