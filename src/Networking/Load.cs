/*
 * Carries one character ID as an unsigned 16-bit value, so only IDs from 0 to 65535 can be sent;
 * no other field is read or written.
 */
namespace Networking
{
    internal class Load : Message
    {
        internal ushort CharacterId { get; set; }

        internal override MessageID ID => MessageID.LOAD;

        internal override Message CreateInstance() => new Load();

        protected override void Read(NReader rdr) {
            CharacterId = rdr.ReadUInt16();
        }

        protected override void Write(NWriter wtr) {
            wtr.Write(CharacterId);
        }
    }
}
