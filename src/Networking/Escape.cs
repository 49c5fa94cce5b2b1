/*
 * Carries no data of its own: the body is one 32-bit integer, which Write always sets to 1 and
 * Read consumes and ignores.
 */
using UnityEngine;

namespace Networking
{
    class Escape: Message
    {
        internal override MessageID ID
        {
            get
            {
                return MessageID.ESCAPE;
            }
        }

        internal override Message CreateInstance() => new Escape();

        protected override void Read(NReader rdr)
        {
            rdr.ReadInt32();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(1);
        }
    }
}
