/*
 * Reports a created character as a 64-bit object id followed by a 16-bit character id. Read and
 * Write keep that order, so changing one means changing the other.
 */
using UnityEngine;

namespace Networking
{
    class CreateSuccess : Message
    {
        internal long ObjectID { get; set; }
        internal ushort CharacterID { get; set; }
        internal override MessageID ID
        {
            get { return MessageID.CREATE_SUCCESS; }
        }

        internal override Message CreateInstance() => new CreateSuccess();

        protected override void Read(NReader rdr)
        {
            ObjectID = rdr.ReadInt64();
            CharacterID = rdr.ReadUInt16();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(ObjectID);
            wtr.Write(CharacterID);
        }
    }
}
