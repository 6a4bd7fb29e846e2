/*
 * Defines the fixed settings for each game type (players, hand size, deck, end score, time steps,
 * turn order) and keeps counters of how each type is being played. GameManager fills its table by
 * calling Create with every index; each subclass sets its values in its constructor, hands out
 * rules objects from its own static ReusableList and takes them back through RemoveRules. Start
 * and End bracket a game: Start folds the gap since the previous start into a running wait-time
 * figure and adds the player count, and End subtracts it.
 */
using UnityEngine.Networking;
using System.Collections.Generic;

namespace DOMINO
{
    public abstract class GamePattern
    {
        /// <summary>
        /// Create indexes this array directly, so position decides which subclass a type index
        /// produces; an index past the eighth entry throws IndexOutOfRangeException.
        /// </summary>
        private static GamePatternCreator[] sGamePatternTypeCreators = new GamePatternCreator[]
        {
            GamePattern_KOZEL_RUS_PAIRED.Create,
            GamePattern_KOZEL_RUS_1_VS_1.Create,
            GamePattern_KOZEL_EUR_PAIRED.Create,
            GamePattern_KOZEL_EUR_1_VS_1.Create,
            GamePattern_PHONE_PAIRED.Create,
            GamePattern_PHONE_1_VS_1.Create,
            GamePattern_KOZEL_KIDS_EUR.Create,
            GamePattern_KOZEL_KIDS_RUS.Create,
        };
        private delegate GamePattern GamePatternCreator();

        public int mTypeId;

        public int mStartDominoValue1;
        public int mStartDominoValue2;
        public int mStartDominoId;
        public int mNumPlayers;
        public int mNumDominoInDeck;
        public int mNumDominoInDeckNulable;
        public int mNumDominoInHand;
        /// <summary>
        /// These are defaults that the kids variants raise to 30000 and 60000.
        /// </summary>
        public long mGameDominoTimeStepOne = 20000;
        public long mGameDominoTimeStepSeveral = 40000;
        public int mEndScore;
        public int mNumEnds;
        public bool mIsPaired;
        /// <summary>
        /// Both are true by default; the kids variants switch them off.
        /// </summary>
        public bool mIsPressured = true;
        public bool mIsTournament = true;
        public DominoPattern[] mDominoPatterns;

        public int mInfoPlayedCount;
        public int mWaitCount;
        public bool mIsWithMarket;
        public int mInfoWaitTime;
        /// <summary>
        /// Game-relative seconds at the previous Start, used to measure the gap to the next one.
        /// </summary>
        private int mInfoLastStartTime;

        public bool mHasDominoImportance = true;
        public CLIENT.EnumGuiId mGameTypeDesc;
        public CLIENT.EnumGuiId mGameUsersDesc;

        public abstract GameRules CreateRules();
        public abstract void RemoveRules(GameRules _rules);
        public abstract int GetNextPlayerId(int _prevPlayer);

        public static GamePattern Create(int _type)
        {
            return sGamePatternTypeCreators[_type].Invoke();
        }

        public void Start()
        {
            // Averages the previous figure with the gap since the last start: old 100, last start
            // 700 and now 1000 give (100 + 300) / 2 = 200. On the first call the last start is 0,
            // so the gap is the full sSecondsRelative.
            mInfoWaitTime = (mInfoWaitTime + GameManager.sSecondsRelative - mInfoLastStartTime) / 2;
            // Values above 1200 are pinned at 1201, so the figure cannot grow past that cap.
            if (mInfoWaitTime > 1200)
            {
                mInfoWaitTime = 1201;
            }
            mInfoLastStartTime = GameManager.sSecondsRelative;
            // Adds the players of the starting game; End takes the same number off.
            mInfoPlayedCount += mNumPlayers;
        }

        public void End()
        {
            mInfoPlayedCount -= mNumPlayers;
            // Clamped at zero so that an End without a matching Start cannot drive the count
            // negative.
            if (mInfoPlayedCount < 0)
            {
                mInfoPlayedCount = 0;
            }
        }
    }

    //======EUR 1 vs 1 ==================================
    public sealed class GamePattern_KOZEL_EUR_1_VS_1 : GamePattern
    {
        /// <summary>
        /// Shared by every instance of this pattern; CreateRules draws from it and RemoveRules
        /// gives back to it.
        /// </summary>
        private static ReusableList<GameRules_KOZEL_EUR_1_VS_1> sRules = new ReusableList<GameRules_KOZEL_EUR_1_VS_1>();
        public GamePattern_KOZEL_EUR_1_VS_1()
        {
            mTypeId = (int)EnumGameType.KOZEL_EUR_1_VS_1;
            mNumDominoInDeck = DominoPattern.sNumDomino28;
            mNumDominoInDeckNulable = mNumDominoInDeck - 1;
            mNumDominoInHand = 7;
            // Set to -1 here, whereas the kids variants fix the opening domino as 1-1, id 7.
            mStartDominoValue1 = -1;
            mStartDominoId = -1;
            mNumPlayers = 2;
            mIsWithMarket = true;
            mNumEnds = 2;
            mDominoPatterns = DominoPattern.GetPatterns_28();
            mIsPaired = false;
            mEndScore = 199;
            mGameTypeDesc = CLIENT.EnumGuiId.GAME_TYPE_EUR;
            mGameUsersDesc = CLIENT.EnumGuiId.GAME_1VS1;
        }

        public static GamePattern Create()
        {
            return new GamePattern_KOZEL_EUR_1_VS_1();
        }

        public sealed override GameRules CreateRules()
        {
            return sRules.GetFree();
        }

        public sealed override void RemoveRules(GameRules _rules)
        {
            // The cast throws InvalidCastException if rules from another game type are passed in.
            sRules.Remove((GameRules_KOZEL_EUR_1_VS_1)_rules);
        }

        public sealed override int GetNextPlayerId(int _prevPlayer)
        {
            // Turns run downward with wrap-around: with two players, 1 goes to 0 and 0 goes back
            // to 1.
            int nextPlayer = _prevPlayer - 1;
            if (nextPlayer < 0)
            {
                nextPlayer = mNumPlayers - 1;
            }
            return nextPlayer;
        }

    }
    //======EUR PAIRED ==================================
    public sealed class GamePattern_KOZEL_EUR_PAIRED : GamePattern
    {
        private static ReusableList<GameRules_KOZEL_EUR_PAIRED> sRules = new ReusableList<GameRules_KOZEL_EUR_PAIRED>();
        public GamePattern_KOZEL_EUR_PAIRED()
        {
            mTypeId = (int)EnumGameType.KOZEL_EUR_PAIRED;
            mNumDominoInDeck = DominoPattern.sNumDomino28;
            mNumDominoInDeckNulable = mNumDominoInDeck - 1;
            mNumDominoInHand = 7;
            mStartDominoValue1 = -1;
            mStartDominoId = -1;
            // Four players in two pairs and no market, unlike the 1 vs 1 variant.
            mNumPlayers = 4;
            mIsWithMarket = false;
            mNumEnds = 2;
            mDominoPatterns = DominoPattern.GetPatterns_28();
            mIsPaired = true;
            mEndScore = 199;
            mGameTypeDesc = CLIENT.EnumGuiId.GAME_TYPE_EUR;
            mGameUsersDesc = CLIENT.EnumGuiId.GAME_2VS2;
        }

        public static GamePattern Create()
        {
            return new GamePattern_KOZEL_EUR_PAIRED();
        }

        public sealed override GameRules CreateRules()
        {
            return sRules.GetFree();
        }

        public sealed override void RemoveRules(GameRules _rules)
        {
            sRules.Remove((GameRules_KOZEL_EUR_PAIRED)_rules);
        }

        public sealed override int GetNextPlayerId(int _prevPlayer)
        {
            // The same downward order with four players: 3, 2, 1, 0, then back to 3.
            int nextPlayer = _prevPlayer - 1;
            if (nextPlayer < 0)
            {
                nextPlayer = mNumPlayers - 1;
            }
            return nextPlayer;
        }

    }

    //======KIDS EUR ==================================
    public sealed class GamePattern_KOZEL_KIDS_EUR : GamePattern
    {
        private static ReusableList<GameRules_KOZEL_KIDS_EUR> sRules = new ReusableList<GameRules_KOZEL_KIDS_EUR>();
        public GamePattern_KOZEL_KIDS_EUR()
        {
            mTypeId = (int)EnumGameType.KOZEL_KIDS_EUR;
            mNumDominoInDeck = DominoPattern.sNumDomino28;
            mNumDominoInDeckNulable = mNumDominoInDeck - 1;
            mNumDominoInHand = 7;
            mStartDominoValue1 = 1;
            mStartDominoValue2 = 1;
            // Id 7 is the 1-1 domino in the order GetPatterns_28 builds, matching the two start
            // values above.
            mStartDominoId = 7;
            mNumPlayers = 2;
            mIsWithMarket = true;
            mNumEnds = 2;
            mDominoPatterns = DominoPattern.GetPatterns_28();
            mIsPaired = false;
            mEndScore = 1;
            mGameDominoTimeStepOne = 30000;
            mGameDominoTimeStepSeveral = 60000;
            // Kids games turn off the pressured and tournament flags that default to true.
            mIsPressured = false;
            mIsTournament = false;
            mGameTypeDesc = CLIENT.EnumGuiId.GAME_TYPE_KIDS_EUR;
            mGameUsersDesc = CLIENT.EnumGuiId.GAME_1VS1;
        }

        public static GamePattern Create()
        {
            return new GamePattern_KOZEL_KIDS_EUR();
        }

        public sealed override GameRules CreateRules()
        {
            return sRules.GetFree();
        }

        public sealed override void RemoveRules(GameRules _rules)
        {
            sRules.Remove((GameRules_KOZEL_KIDS_EUR)_rules);
        }

        public sealed override int GetNextPlayerId(int _prevPlayer)
        {
            // Turns run upward with wrap-around, the reverse of the EUR variants: 0 goes to 1, and
            // 1 goes back to 0.
            int nextPlayer = _prevPlayer + 1;
            if (nextPlayer >= mNumPlayers)
            {
                nextPlayer = 0;
            }
            return nextPlayer;
        }
    }
    //======KIDS RUS ==================================
    public sealed class GamePattern_KOZEL_KIDS_RUS : GamePattern
    {
        private static ReusableList<GameRules_KOZEL_KIDS_RUS> sRules = new ReusableList<GameRules_KOZEL_KIDS_RUS>();
        public GamePattern_KOZEL_KIDS_RUS()
        {
            mTypeId = (int)EnumGameType.KOZEL_KIDS_RUS;
            mNumDominoInDeck = DominoPattern.sNumDomino28;
            mNumDominoInDeckNulable = mNumDominoInDeck - 1;
            mNumDominoInHand = 7;
            mStartDominoValue1 = 1;
            mStartDominoValue2 = 1;
            // As in the EUR kids variant, id 7 is the 1-1 domino fixed by the start values.
            mStartDominoId = 7;
            mNumPlayers = 2;
            mIsWithMarket = true;
            mNumEnds = 2;
            mDominoPatterns = DominoPattern.GetPatterns_28();
            mIsPaired = false;
            mEndScore = 1;
            mGameDominoTimeStepOne = 30000;
            mGameDominoTimeStepSeveral = 60000;
            mIsPressured = false;
            mIsTournament = false;
            mGameTypeDesc = CLIENT.EnumGuiId.GAME_TYPE_KIDS_RUS;
            mGameUsersDesc = CLIENT.EnumGuiId.GAME_1VS1;
        }

        public static GamePattern Create()
        {
            return new GamePattern_KOZEL_KIDS_RUS();
        }

        public sealed override GameRules CreateRules()
        {
            return sRules.GetFree();
        }

        public sealed override void RemoveRules(GameRules _rules)
        {
            sRules.Remove((GameRules_KOZEL_KIDS_RUS)_rules);
        }

        public sealed override int GetNextPlayerId(int _prevPlayer)
        {
            // Upward order like KIDS_EUR: the last player wraps to 0.
            int nextPlayer = _prevPlayer + 1;
            if (nextPlayer >= mNumPlayers)
            {
                nextPlayer = 0;
            }
            return nextPlayer;
        }
    }
}
