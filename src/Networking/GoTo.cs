/*
 * Moves an object: its 64-bit id, then a position whose own static Read and instance Write handle
 * the coordinates, in that order both ways.
 */
namespace Networking
{
    class GoTo: Message
    {
        internal long ObjectId { get; set; }
        internal Position Position { get; set; }
        internal override MessageID ID
        {
            get { return MessageID.GOTO; }
        }

        internal override Message CreateInstance() => new GoTo();

        protected override void Read(NReader rdr)
        {
            ObjectId = rdr.ReadInt64();
            Position = Position.Read(rdr);
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(ObjectId);
            Position.Write(wtr);
        }
    }
}
