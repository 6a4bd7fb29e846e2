/*
 * Abstract base holding a game's pattern, rules, state, start time and friends flag.
 */
using UnityEngine.Networking;

namespace DOMINO
{
    public abstract class Game : OccupyableSecondHand
    {
        protected const long sPlayerExtraPeriod = 3000;

        public GamePattern mPattern;
        protected long mStartTime;
        public EnumGameState mState;
        public GameRules mRules;
        public bool mIsWithFriends;

    }
}
