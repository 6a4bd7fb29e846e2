/*
 * Per-value record of a domino set: mPairs flags which partner values are present for this value
 * and mCount counts them, with GameStart clearing both before a new game.
 */
namespace DOMINO
{
    public class DominoInDeck
    {
        public int mId;
        public int mCount;
        public bool[] mPairs = new bool[DominoPattern.sDominoValueCount];

        public DominoInDeck(int _id)
        {
            mId = _id;
        }

        public void GameStart()
        {
            mCount = 0;
            for (int i = 0; i < DominoPattern.sDominoValueCount; i++)
            {
                mPairs[i] = false;
            }
        }

        public void Add(int _value2)
        {
            mCount++;
            mPairs[_value2] = true;
        }

        public void Remove(int _value2)
        {
            mPairs[_value2] = false;
            mCount--;
        }
    }
}
