/*
 * Names an account list and one account in it. The body is two 32-bit integers, list id then
 * account id, kept in the same order on both sides.
 */
namespace Networking
{
    sealed class EditAccountList : Message
    {
        internal int AccountListId { get; set; }
        internal int AccountId { get; set; }
        internal override MessageID ID
        {
            get { return MessageID.EDITACCOUNTLIST; }
        }

        internal override Message CreateInstance() => new EditAccountList();

        protected override void Read(NReader rdr)
        {
            AccountListId = rdr.ReadInt32();
            AccountId = rdr.ReadInt32();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(AccountListId);
            wtr.Write(AccountId);
        }
    }
}
