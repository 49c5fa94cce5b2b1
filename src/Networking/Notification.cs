/*
 * Carries an object ID, a text string and an ARGB color, read and written in that same order, with
 * the color handled by ARGB's own Read and Write.
 */
namespace Networking
{
    internal class Notification : Message
    {
        internal long ObjectId { get; set; }

        internal string Text { get; set; }

        internal ARGB Color { get; set; }

        internal override MessageID ID => MessageID.NOTIFICATION;

        internal override Message CreateInstance() => new Notification();

        protected override void Read(NReader rdr)
        {
            ObjectId = rdr.ReadInt64();
            Text = rdr.ReadUTF();
            Color = ARGB.Read(rdr);
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(ObjectId);
            wtr.WriteUTF(Text);
            Color.Write(wtr);
        }
    }
}
