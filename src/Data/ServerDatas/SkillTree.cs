/*
 * Reads a skill-tree entry as 12 bytes (kind, level, unlock time), the same layout as
 * Instance.Skilltree.
 */
using System.IO;

namespace DataStructure
{
    public class SkillTree
    {
        public short mKind;
        public short mLevel;
        public long mUnlockTime;

        public void Read(BinaryReader br)
        {
            mKind = br.ReadInt16();
            mLevel = br.ReadInt16();
            mUnlockTime = br.ReadInt64();
        }
    }
}
