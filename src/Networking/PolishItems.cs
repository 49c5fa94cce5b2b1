/*
 * Carries a single 64-bit ID in the field BlacksmithId, which Read fills and Write sends with no
 * other data.
 */
#region


#endregion

namespace Networking
{
    internal class PolishItems : Message
    {
        internal long BlacksmithId;

        internal override MessageID ID => MessageID.POLISH_ITEMS;

        internal override Message CreateInstance() => new PolishItems();

        protected override void Read(NReader rdr) => BlacksmithId = rdr.ReadInt64();

        protected override void Write(NWriter wtr) => wtr.Write(BlacksmithId);
    }
}
