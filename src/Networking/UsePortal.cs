/*
 * Carries one 64-bit object ID, with the same single-field layout as the teleport message but its
 * own message ID.
 */
namespace Networking
{
    internal class UsePortal : Message
    {
        internal long ObjectId { get; set; }

        internal override MessageID ID => MessageID.USEPORTAL;

        internal override Message CreateInstance() => new UsePortal();

        protected override void Read(NReader rdr) => ObjectId = rdr.ReadInt64();

        protected override void Write(NWriter wtr) => wtr.Write(ObjectId);
    }
}
