/*
 * Reports an error as a 32-bit code and a text description. Unlike most messages its properties
 * are public, so Message.ToString lists them.
 */
using UnityEngine;

namespace Networking
{
    class Failure : Message
    {
        public int ErrorId { get; set; }
        public string ErrorDescription { get; set; }

        internal override MessageID ID
        {
            get { return MessageID.FAILURE; }
        }

        internal override Message CreateInstance() => new Failure();

        protected override void Read(NReader rdr)
        {
            ErrorId = rdr.ReadInt32();
            ErrorDescription = rdr.ReadUTF();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(ErrorId);
            wtr.WriteUTF(ErrorDescription);
        }
    }
}
