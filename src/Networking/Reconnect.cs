/*
 * Carries a name string and a 32-bit game ID, read and written in that order, with the name going
 * through ReadUTF and WriteUTF.
 */
namespace Networking
{
    internal class Reconnect : Message
    {
        internal string Name { get; set; }

        internal int GameId { get; set; }

        internal override MessageID ID => MessageID.RECONNECT;

        internal override Message CreateInstance() => new Reconnect();

        protected override void Read(NReader rdr)
        {
            Name = rdr.ReadUTF();
            GameId = rdr.ReadInt32();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.WriteUTF(Name);
            wtr.Write(GameId);
        }
    }
}
