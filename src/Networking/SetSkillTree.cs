/*
 * Carries two raw byte arrays, each prefixed by its length: the tree data with a 16-bit count and
 * the unlocked skills with an 8-bit count.
 */
namespace Networking
{
    internal sealed class SetSkillTree : Message
    {
        internal byte[] TreeData { get; set; }

        internal byte[] UnlockedSkills { get; set; }

        internal override MessageID ID => MessageID.SET_SKILL_TREE;

        internal override Message CreateInstance()
        {
            return new SetSkillTree();
        }

        protected override void Read(NReader rdr)
        {
            this.TreeData = rdr.ReadBytes(rdr.ReadUInt16());
            this.UnlockedSkills = rdr.ReadBytes(rdr.ReadByte());
        }

        protected override void Write(NWriter wtr)
        {
            // Lengths are cast down, so TreeData must stay under 65536 bytes and UnlockedSkills
            // under 256 for each prefix to match the bytes after it.
            wtr.Write((ushort)this.TreeData.Length);
            wtr.Write(this.TreeData);
            wtr.Write((byte)this.UnlockedSkills.Length);
            wtr.Write(this.UnlockedSkills);
        }
    }
}
