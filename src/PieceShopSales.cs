/*
 * Reads six shop entries as two parallel arrays: all six 16-bit kinds first, then all six 64-bit
 * purchase amounts. Index i pairs mKind[i] with mPurchaseAmount[i].
 */
using System.IO;

namespace DataStructure
{
	public class PieceShopSales
	{
		public short[] mKind = new short[6];
		public long[] mPurchaseAmount = new long[6];

        public void Read(BinaryReader br)
		{
            for(int i =0;i<6;i++)
            {
                mKind[i] = br.ReadInt16();
            }

            for (int i = 0; i < 6; i++)
            {
                mPurchaseAmount[i] = br.ReadInt64();
            }
		}
	}
}
