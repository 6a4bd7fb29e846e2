/*
 * Tracks a set of dominoes by pip value: each of the seven DominoInDeck entries records which
 * partner values are present, alongside totals for domino count, pip sum and doubles. Call
 * GameStart before reuse to zero everything; DominoAdd and DominoRemove keep the per-value tables
 * and totals in step, and CheckRetake reads them to decide whether the set is too lopsided.
 */
using System.Collections.Generic;

namespace DOMINO
{
    public class DominoDeck
    {
        public int mStartCleftCount;
        public int mDominoCount;
        public int mSum;

        /// <summary>
        /// Indexed by pip value 0..6; a non-double is recorded under both of its values, a double
        /// only once.
        /// </summary>
        public DominoInDeck[] mDominoInfo = new DominoInDeck[DominoPattern.sDominoValueCount];

        public DominoDeck()
        {
            for (int i = 0; i < mDominoInfo.Length; i++)
            {
                mDominoInfo[i] = new DominoInDeck(i);
            }
        }

        public void GameStart()
        {
            mSum = 0;
            mDominoCount = 0;
            mStartCleftCount = 0;
            for (int i = 0; i < mDominoInfo.Length; i++)
            {
                mDominoInfo[i].GameStart();
            }
        }

        public bool RemoveCleft(int _value)
        {
            // Only doubles are looked up here; if the double is absent the deck is left untouched
            // and false is returned.
            if (mDominoInfo[_value].mPairs[_value])
            {
                mDominoCount--;
                mDominoInfo[_value].Remove(_value);
                mSum -= _value + _value;
                return true;
            }
            else
            {
                return false;
            }
        }

        public void DominoAdd(DominoPattern _domino)
        {
            mDominoCount++;
            mSum += _domino.mValue1 + _domino.mValue2;
            mDominoInfo[_domino.mValue1].Add(_domino.mValue2);
            // A double such as 3-3 adds to entry 3 once and counts toward mStartCleftCount instead
            // of a second entry.
            if (_domino.mIsCleft)
            {
                mStartCleftCount++;
            }
            else
            {
                mDominoInfo[_domino.mValue2].Add(_domino.mValue1);
            }
        }

        public void DominoAdd(int _value1, int _value2)
        {
            mDominoCount++;
            mSum += _value1 + _value2;
            mDominoInfo[_value1].Add(_value2);
            if (_value1 == _value2)
            {
                mStartCleftCount++;
            }
            else
            {
                mDominoInfo[_value2].Add(_value1);
            }
        }

        public void DominoRemove(int _value1, int _value2)
        {
            mDominoInfo[_value1].Remove(_value2);
            if (_value1 == _value2)
            {
                mStartCleftCount--;
            }
            else
            {
                mDominoInfo[_value2].Remove(_value1);
            }
            mDominoCount--;
            mSum -= _value1 + _value2;
        }

        public bool HasDomino(int _value1, int _value2)
        {
            return mDominoInfo[_value1].mPairs[_value2];
        }

        public bool CheckRetake()
        {
            // Retake when there are five or more doubles, or when any value sits on six or more
            // dominoes; e.g. 4-0, 4-1, 4-2, 4-3, 4-4 and 4-5 give entry 4 an mCount of 6.
            if (mStartCleftCount > 4)
            {
                return true;
            }
            for (int i = 0; i < mDominoInfo.Length; i++)
            {
                if (mDominoInfo[i].mCount > 5)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
