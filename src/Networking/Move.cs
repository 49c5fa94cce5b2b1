/*
 * Carries one Position, which is serialized entirely by Position's own Read and Write.
 */
namespace Networking
{
    internal class Move : Message
    {
        internal Position Position { get; set; }

        internal override MessageID ID => MessageID.MOVE;

        internal override Message CreateInstance() => new Move();

        protected override void Read(NReader rdr) => Position = Position.Read(rdr);

        protected override void Write(NWriter wtr) => Position.Write(wtr);
    }
}
