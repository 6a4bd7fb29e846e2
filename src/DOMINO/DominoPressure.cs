/*
 * Keeps per-value counters for one id: Add and Remove change the current count and the per-value
 * tally in mPairs, while mPressure only grows between Init calls.
 */
using UnityEngine;

namespace DOMINO
{
    public class DominoPressure
    {
        public int mId;
        public int mPressure;
        public int[] mPairs;
        public int mCount;

        public DominoPressure(int _id)
        {
            mId = _id;
            mPairs = new int[DominoPattern.sDominoValueCount];
        }

        public void Init()
        {
            mPressure = 0;
            mCount = 0;
            for(int j = 0; j < DominoPattern.sDominoValueCount; j++)
            {
                mPairs[j] = 0;
            }
        }

        public void Add(int _value)
        {
            mPressure++;
            mCount++;
            // _value indexes mPairs directly, so it must lie between 0 and sDominoValueCount minus
            // one.
            mPairs[_value]++;
        }

        public void Remove(int _value)
        {
            mPairs[_value]--;
            mCount--;
        }
    }
}
