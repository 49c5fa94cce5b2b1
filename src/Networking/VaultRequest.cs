/*
 * Carries a vault search: a page byte and a search term string, held together in a nested struct.
 */
namespace Networking
{
    internal sealed class VaultRequest : Message
    {
        internal struct SearchData
        {
            internal byte Page;
            internal string SearchTerm;
        }

        /// <summary>
        /// Search is a field, not a property, so Read can assign Search.Page in place; through a
        /// property those member assignments on a struct would not compile.
        /// </summary>
        internal VaultRequest.SearchData Search = default(VaultRequest.SearchData);

        internal override MessageID ID => MessageID.VAULTREQUEST;

        internal override Message CreateInstance() => new VaultRequest();

        protected override void Read(NReader rdr) {
            Search.Page = rdr.ReadByte();
            Search.SearchTerm = rdr.ReadUTF();
        }

        protected override void Write(NWriter wtr) {
            wtr.Write(Search.Page);
            wtr.WriteUTF(Search.SearchTerm);
        }
    }
}
