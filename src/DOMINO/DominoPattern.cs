/*
 * Describes one domino by its two pip values and a ranking weight, and lazily builds one shared
 * table of all 28 dominoes from 0-0 to 6-6.
 */
namespace DOMINO
{
    public class DominoPattern
    {
        public static DominoPattern[] sPatterns_28;
        public static readonly int sDominoValueMax = 6;
        public static readonly int sDominoValueCount = sDominoValueMax + 1;
        public static readonly int sDominoValueMax_1 = sDominoValueMax - 1;
        public static readonly int sNumDomino28 = 28;

        public int mId;
        public int mValue1;
        public int mValue2;
        public int mSum;
        public int mImportance;

        public bool mIsCleft;
        public DominoPattern(int _id, int _v1, int _v2)
        {
            mId = _id;
            mValue1 = _v1;
            mValue2 = _v2;
            mSum = mValue1 + mValue2;
            mIsCleft = mValue1 == mValue2;
            // The weight is the pip sum, except that doubles get 100 minus the sum (6-6 gives 88,
            // 1-1 gives 98) and 0-0 gets 50.
            mImportance = mSum;
            if (mIsCleft)
            {
                if (mSum > 0)
                {
                    mImportance = 100 - mSum;
                }
                else
                {
                    mImportance = 50;
                }
            }
        }

        public static DominoPattern[] GetPatterns_28()
        {
            if (sPatterns_28 != null)
            {
                return sPatterns_28;
            }
            sPatterns_28 = new DominoPattern[sNumDomino28];
            int id = 0;
            DominoPattern pattern;
            for (int v1 = 0; v1 < sDominoValueCount; v1++)
            {
                // Starting v2 at v1 yields each pair once with v1 <= v2, so 0-0..0-6 get ids 0..6,
                // 1-1 gets id 7, and so on up to 6-6 as id 27.
                for (int v2 = v1; v2 < sDominoValueCount; v2++)
                {
                    pattern = new DominoPattern(id, v1, v2);
                    sPatterns_28[id++] = pattern;
                }
            }
            return sPatterns_28;
        }

    }
}
