/*
 * Configures a two-player game on a 28-domino deck with seven dominoes per hand, a market, two
 * open ends and an end score of 100, and hands out rules objects for it. Create builds a fresh
 * pattern. CreateRules takes a free GameRules_KOZEL_RUS_1_VS_1 from a static pool shared by every
 * instance of this class, and RemoveRules hands it back to that pool. GetNextPlayerId drives the
 * turn order.
 */
using System.Collections.Generic;
using UnityEngine;
using DOMINO;
using DOMINO.CLIENT;



namespace DOMINO
{
    public sealed class GamePattern_KOZEL_RUS_1_VS_1 : GamePattern
    {
        public GamePattern_KOZEL_RUS_1_VS_1()
        {
            mTypeId = GAME_DOMINO_PATTERN_TYPE.GAME_DOMINO_PATTERN_KOZEL_RUS_1_VS_1;

            mNumDominoInDeck = DominoPattern.sNumDomino28;
            mNumDominoInDeckNulable = mNumDominoInDeck - 1;
            mNumDominoInHand = 7;
            mStartDominoValue1 = 1;
            mStartDominoValue2 = 1;
            mStartDominoId = 7;
            mNumPlayers = 2;

            mIsWithMarket = true;
            mNumEnds = 2;
            mDominoPatterns = DominoPattern.GetPatterns_28();
            mIsPaired = false;
            mEndScore = 100;

            mGameTypeDesc = EnumGuiId.GAME_TYPE_RUS;
            mGameUsersDesc = EnumGuiId.GAME_1VS1;
        }

        public static GamePattern    Create                   ()
        {
            return new GamePattern_KOZEL_RUS_1_VS_1();
        }
        public sealed override GameRules CreateRules()
        {
            return sRules.GetFree();
        }
        public sealed override void RemoveRules(GameRules _rules)
        {
            // The cast requires the object to be a GameRules_KOZEL_RUS_1_VS_1; any other rules
            // type throws here instead of entering the pool.
            sRules.Remove((GameRules_KOZEL_RUS_1_VS_1)_rules);
        }
        public sealed override int GetNextPlayerId(int _prevPlayer)
        {
            var nextPlayer = _prevPlayer + 1;
            // With mNumPlayers at 2 the turns alternate 0, 1, 0; any id at or past the player
            // count wraps to 0.
            if (nextPlayer >= mNumPlayers)
                nextPlayer = 0;
            return nextPlayer;
        }


        //------------------------------------------------------------------------------------------------------------------------
        private static ReusableList< GameRules_KOZEL_RUS_1_VS_1 >    sRules = new ReusableList<GameRules_KOZEL_RUS_1_VS_1>();
    }
}
