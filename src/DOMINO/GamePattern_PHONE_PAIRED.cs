/*
 * Defines the four-player paired phone game on the shared phone settings, with no market. Create
 * builds a pattern. CreateRules and RemoveRules lend and return GameRules_PHONE_PAIRED objects
 * through a static pool shared by every instance of this class.
 */
using System.Collections.Generic;
using UnityEngine;
using DOMINO;
using DOMINO.CLIENT;



namespace DOMINO
{
    public sealed class GamePattern_PHONE_PAIRED : GamePattern_PHONE
    {
        public GamePattern_PHONE_PAIRED()
        {
            mTypeId = GAME_DOMINO_PATTERN_TYPE.PATTERN_GAME_PHONE_PAIRED;

            mNumPlayers = 4;

            mIsWithMarket = false;
            mIsPaired = true;

            mGameTypeDesc = EnumGuiId.GAME_TYPE_PHONE;
            mGameUsersDesc = EnumGuiId.GAME_2VS2;
        }

        public static GamePattern Create()
        {
            return new GamePattern_PHONE_PAIRED();
        }
        public sealed override GameRules CreateRules()
        {
            return sRules.GetFree();
        }
        public sealed override void RemoveRules(GameRules _rules)
        {
            // Any rules object of another type makes this cast throw, so only objects from this
            // pattern's CreateRules belong here.
            sRules.Remove((GameRules_PHONE_PAIRED)_rules);
        }
        public sealed override int GetNextPlayerId(int _prevPlayer)
        {
            var nextPlayer = _prevPlayer + 1;
            // With four players the turns run 0, 1, 2, 3 and then back to 0.
            if (nextPlayer >= mNumPlayers)
                nextPlayer = 0;
            return nextPlayer;
        }


        //------------------------------------------------------------------------------------------------------------------------
        private static ReusableList< GameRules_PHONE_PAIRED >    sRules = new ReusableList<GameRules_PHONE_PAIRED>();
    }
}
