/*
 * Carries a skill use: the skill type, a bullet ID, a position and an angle, in that order.
 */
namespace Networking
{
    internal class UseSkill : Message
    {
        internal SkillTree.SkillType Skill { get; set; }

        internal byte BulletId { get; set; }

        internal Position Position { get; set; }

        internal Structures.Angle Angle { get; set; }

        internal override MessageID ID => MessageID.USE_SKILL;

        internal override Message CreateInstance() => new UseSkill();

        protected override void Read(NReader rdr)
        {
            // The order differs from SkillShoot, which puts the bullet ID first; the skill type is
            // again an unsigned 16-bit value.
            Skill = (SkillTree.SkillType)rdr.ReadUInt16();
            BulletId = rdr.ReadByte();
            Position = Position.Read(rdr);
            Angle = Structures.Angle.Read(rdr);
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write((ushort)Skill);
            wtr.Write(BulletId);
            Position.Write(wtr);
            Angle.Write(wtr);
        }
    }
}
