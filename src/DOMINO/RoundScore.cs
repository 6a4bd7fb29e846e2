/*
 * Running score for a round, where each update derives the new values from the previous round: a
 * recorded part, and a remembered part that is either banked into it, dropped or added to.
 */
using UnityEngine.Networking;

namespace DOMINO
{
    public class RoundScore
    {
        public bool mIsFish;
        public int mScoreRecorded;
        public int mScoreRemembered;

        public RoundScore()
        {
        }

        public void Clear()
        {
            mIsFish = false;
            mScoreRecorded = 0;
            mScoreRemembered = 0;
        }

        public void ScoreRecord(RoundScore _prev, int _curScore)
        {
            mScoreRemembered = 0;
            // Banks the remembered part: a previous 50 recorded and 15 remembered plus 10 now give
            // 75 recorded and 0 remembered.
            mScoreRecorded = _prev.mScoreRecorded + _prev.mScoreRemembered + _curScore;
        }

        public void ScoreClearRemembered(RoundScore _prev, int _roundScore = 0)
        {
            mScoreRemembered = 0;
            // The previous remembered points are dropped, not added.
            mScoreRecorded = _prev.mScoreRecorded + _roundScore;
        }

        public void ScoreRemember(RoundScore _prev, int _curScore, int _roundScore = 0)
        {
            mScoreRecorded = _prev.mScoreRecorded;
            mScoreRemembered = _prev.mScoreRemembered + _curScore;
            // Only a positive round score is added to the recorded part.
            if (_roundScore > 0)
            {
                mScoreRecorded += _roundScore;
            }
        }

        public bool ReadRoundEnd(NetworkReader _stream)
        {
            // Reads in the order flag, recorded, remembered, and returns the flag.
            mIsFish = _stream.ReadBoolean();
            mScoreRecorded = _stream.ReadInt32();
            mScoreRemembered = _stream.ReadInt32();
            return mIsFish;
        }

        public bool ReadRoundEnd(RoundScore _pattern)
        {
            mIsFish = _pattern.mIsFish;
            mScoreRecorded = _pattern.mScoreRecorded;
            mScoreRemembered = _pattern.mScoreRemembered;
            return mIsFish;
        }
    }
}
