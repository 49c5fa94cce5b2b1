/*
 * Carries a vault page result: an inventory byte array prefixed by its 16-bit length, then a page
 * count byte and a locked amount byte.
 */
namespace Networking
{
    internal sealed class VaultResult : Message
    {
        internal byte[] newInv;

        internal byte pages;

        internal byte lockedAmount;

        internal override MessageID ID => MessageID.VAULTRESULT;

        internal override Message CreateInstance() => new VaultResult();

        protected override void Read(NReader rdr) {
            newInv = rdr.ReadBytes(rdr.ReadUInt16());
            pages = rdr.ReadByte();
            lockedAmount = rdr.ReadByte();
        }

        protected override void Write(NWriter wtr) {
            // The length is cast to ushort, so newInv must stay under 65536 bytes for the prefix
            // to match.
            wtr.Write((ushort)newInv.Length);
            wtr.Write(newInv);
            wtr.Write(pages);
            wtr.Write(lockedAmount);
        }
    }
}
