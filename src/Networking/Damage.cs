namespace Networking
{
    /// <summary>
    /// Damage shown over a target: int64 target id, uint16 damage, then a byte that is 1 when it
    /// pierced armour.
    /// </summary>
    internal class Damage : Message
    {
        internal long TargetId { get; set; }
        internal ushort Dmg { get; set; }
        internal bool Pierce { get; set; }

        internal override MessageID ID => MessageID.DAMAGE;

        internal override Message CreateInstance() => new Damage();

        protected override void Read(NReader rdr)
        {
            TargetId = rdr.ReadInt64();
            Dmg = rdr.ReadUInt16();
            Pierce = rdr.ReadBoolean();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(TargetId);
            wtr.Write(Dmg);
            wtr.Write(Pierce);
        }
    }
}
