/*
 * Defines the effect kinds and a message carrying one effect: its kind, a target ID, two positions
 * and an ARGB color.
 */
namespace Networking
{
    /// <summary>
    /// Values count up from Unknown at 0, so ThrowProjectile is 16; the message sends them as one
    /// byte, so the order here fixes each wire value and reordering changes what a received byte
    /// means.
    /// </summary>
    internal enum EffectType
    {
        Unknown,
        Heal,
        Teleport,
        Stream,
        Throw,
        Nova,
        Poison,
        Line,
        Burst,
        Flow,
        Ring,
        Lightning,
        Collapse,
        Coneblast,
        Jitter,
        Flash,
        ThrowProjectile
    }

    internal class ShowEffect : Message
    {
        internal EffectType EffectType { get; set; }

        internal long TargetId { get; set; }

        internal Position PosA { get; set; }

        internal Position PosB { get; set; }

        internal ARGB Color { get; set; }

        internal override MessageID
            ID => MessageID.SHOWEFFECT;

        internal override Message CreateInstance() => new ShowEffect();

        protected override void Read(NReader rdr)
        {
            // Every field is sent for every effect kind; nothing is skipped by kind.
            EffectType = (EffectType)rdr.ReadByte();
            TargetId = rdr.ReadInt64();
            PosA = Position.Read(rdr);
            PosB = Position.Read(rdr);
            Color = ARGB.Read(rdr);
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write((byte)EffectType);
            wtr.Write(TargetId);
            PosA.Write(wtr);
            PosB.Write(wtr);
            Color.Write(wtr);
        }
    }
}
