/*
 * Carries one 64-bit object ID and nothing else, with the same layout as the portal-use message
 * but its own message ID.
 */
namespace Networking
{
    internal class Teleport : Message
    {
        internal long ObjectId { get; set; }

        internal override MessageID ID => MessageID.TELEPORT;

        internal override Message CreateInstance() => new Teleport();

        protected override void Read(NReader rdr) => ObjectId = rdr.ReadInt64();

        protected override void Write(NWriter wtr) => wtr.Write(ObjectId);
    }
}
