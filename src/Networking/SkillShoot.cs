/*
 * Carries a skill projectile: bullet ID, owner ID, skill type, start position, angle and damage,
 * in one fixed order shared by Read and Write.
 */
namespace Networking
{
    internal class SkillShoot : Message
    {
        internal byte BulletId { get; set; }

        internal long OwnerId { get; set; }

        internal SkillTree.SkillType Skill { get; set; }

        internal Position StartingPos { get; set; }

        internal Structures.Angle Angle { get; set; }

        internal short Damage { get; set; }

        internal override MessageID ID => MessageID.SKILL_SHOOT;

        internal override Message CreateInstance() => new SkillShoot();

        protected override void Read(NReader rdr)
        {
            BulletId = rdr.ReadByte();
            OwnerId = rdr.ReadInt64();
            // The skill type travels as an unsigned 16-bit value, so its numeric values must fit 0
            // to 65535.
            Skill = (SkillTree.SkillType)rdr.ReadUInt16();
            StartingPos = Position.Read(rdr);
            Angle = Structures.Angle.Read(rdr);            
            // Damage is a signed 16-bit value, from -32768 to 32767.
            Damage = rdr.ReadInt16();
        }

        protected override void Write(NWriter wtr)
        {
            wtr.Write(BulletId);
            wtr.Write(OwnerId);
            wtr.Write((ushort)Skill);
            StartingPos.Write(wtr);
            Angle.Write(wtr);
            wtr.Write(Damage);
        }
    }
}
