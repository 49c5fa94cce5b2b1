/*
 * Sends the client's build version, a game id, a GUID string, a password and a block of map bytes.
 * The three strings use the UTF helpers, and Read keeps the same field order as Write.
 */
using Networking;

namespace Networking
{
    class Hello : Message
    {
        internal string BuildVersion { get; set; }
        internal int GameId { get; set; }
        internal string GUID { get; set; }
        internal string Password { get; set; }
        internal byte[] MapInfo { get; set; }
        internal override MessageID ID
        {
            get { return MessageID.HELLO; }
        }

        internal override Message CreateInstance() => new Hello();

        protected override void Read(NReader rdr)
        {
            BuildVersion = rdr.ReadUTF();
            GameId = rdr.ReadInt32();
            GUID = rdr.ReadUTF();
            Password = rdr.ReadUTF();
            // MapInfo travels as a 32-bit length followed by the raw bytes; the length is read
            // first and handed to ReadBytes.
            MapInfo = rdr.ReadBytes(rdr.ReadInt32());
        }

        protected override void Write(NWriter wtr)
        {
            wtr.WriteUTF(BuildVersion);
            wtr.Write(GameId);
            wtr.WriteUTF(GUID);
            wtr.WriteUTF(Password);
            wtr.Write(MapInfo.Length);
            wtr.Write(MapInfo);
        }
    }
}
