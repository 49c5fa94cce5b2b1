/*
 * Carries one 16-bit class type for a new character; the body is that single value, written and
 * read back unchanged.
 */
namespace Networking
{
    class Create: Message
    {
        internal ushort ClassType { get; set; }

        internal override MessageID ID
        {
            get { return MessageID.CREATE; }
        }

        internal override Message CreateInstance() => new Create();

        protected override void Read(NReader rdr)
        {
            ClassType = rdr.ReadUInt16();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(ClassType);
        }
    }
}
