/*
 * Carries one chat string, read with ReadUTF and written with WriteUTF, so both ends share one
 * string encoding.
 */
namespace Networking
{
    internal class PlayerText : Message
    {
        internal string Text { get; set; }

        internal override MessageID ID => MessageID.PLAYERTEXT;

        internal override Message CreateInstance() => new PlayerText();

        protected override void Read(NReader rdr) => Text = rdr.ReadUTF();

        protected override void Write(NWriter wtr) => wtr.WriteUTF(Text);
    }
}
