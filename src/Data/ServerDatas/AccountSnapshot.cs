/*
 * Reads only an account ID and a 34-byte UTF-16 name, 38 bytes in all.
 */
using System.IO;
using System.Text;

namespace DataStructure
{
    public class AccountSnapshot
    {
        public int mAccountID;
        public string mName;

        public void Read(BinaryReader br)
        {
            // Use 32-bits for legacy configuration.
            mAccountID = br.ReadInt32();
            mName = Encoding.Unicode.GetString(br.ReadBytes(34));
            mName = GameUtility.TrimString(mName);
        }
    }
}
