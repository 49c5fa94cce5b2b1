/*
 * Carries a chat line: sender name, object ID, recipient, message text and two 32-bit colors, read
 * and written in that same order.
 */
namespace Networking
{
    internal class Text : Message
    {
        internal string Name { get; set; }

        internal long ObjectId { get; set; }

        internal string Recipient { get; set; }

        internal string Message { get; set; }

        /// <summary>
        /// Both colors are raw 32-bit ints here, not the ARGB struct that other messages serialize.
        /// </summary>
        internal int NameColor { get; set; }

        internal int TextColor { get; set; }

        internal override MessageID ID => MessageID.TEXT;

        internal override Message CreateInstance() => new Text();

        protected override void Read(NReader rdr)
        {
            Name = rdr.ReadUTF();
            ObjectId = rdr.ReadInt64();
            Recipient = rdr.ReadUTF();
            Message = rdr.ReadUTF();
            NameColor = rdr.ReadInt32();
            TextColor = rdr.ReadInt32();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.WriteUTF(Name);
            wtr.Write(ObjectId);
            wtr.WriteUTF(Recipient);
            wtr.WriteUTF(Message);
            wtr.Write(NameColor);
            wtr.Write(TextColor);
        }
    }
}
