/*
 * Carries two lists of account ids, locked and ignored, in one message. Read and Write use the
 * same layout, so a field moved in one must move in the other, and Write needs both arrays set.
 */
namespace Networking
{
    sealed class AccountList: Message
    {
        internal int[] LockedIds { get; set; }
        internal int[] IgnoredIds { get; set; }
        internal override MessageID ID
        {
            get { return MessageID.ACCOUNTLIST; }
        }

        internal override Message CreateInstance() => new AccountList();

        protected override void Read(NReader rdr)
        {
            // Each list is a 16-bit count that sizes the array, then that many 32-bit ids, so an
            // empty list is just a zero count; for [5, 9] the stream holds 2, then 5, then 9.
            LockedIds = new int[rdr.ReadUInt16()];
            for (var i = 0; i < LockedIds.Length; i++)
                LockedIds[i] = rdr.ReadInt32();
            IgnoredIds = new int[rdr.ReadUInt16()];
            for (var i = 0; i < IgnoredIds.Length; i++)
                IgnoredIds[i] = rdr.ReadInt32();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write((ushort)LockedIds.Length);
            foreach (var id in LockedIds)
                wtr.Write(id);

            wtr.Write((ushort)IgnoredIds.Length);
            foreach (var id in IgnoredIds)
                wtr.Write(id);
        }
    }
}
