/*
 * Carries a boolean success flag followed by a message string, read and written in that order.
 */
namespace Networking
{
    internal class Result : Message
    {
        internal bool Success { get; set; }

        internal string Message { get; set; }

        internal override MessageID ID => MessageID.RESULT;

        internal override Message CreateInstance() => new Result();

        protected override void Read(NReader rdr)
        {
            Success = rdr.ReadBoolean();
            Message = rdr.ReadUTF();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(Success);
            wtr.WriteUTF(Message);
        }
    }
}
