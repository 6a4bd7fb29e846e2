/*
 * Base class for a player seat: its id in the game, its partner, its deck, and the state of a
 * player who is not awake. GameStart resets that state and then hands deck setup to the subclass.
 * The class also scores the dominoes left in the hand.
 */
using UnityEngine;
using DOMINO;
using DOMINO.CLIENT;



namespace DOMINO
{
    public abstract class GamePlayer
    {
        public int mIdInGame;

        public bool mIsNotAwake;
        public int mIsNotAwakeTime;

        public GamePlayer mPartner;

        public DominoDeck mDeck;

        public GamePlayer(int _idInGame)
        {
            mIdInGame = _idInGame;
        }
        public void    GameStart            ()
        {
            mIsNotAwakeTime = 0;
            DeckGameStart();
        }
        public virtual   bool    RemoveCleftClient    (int _value, int _end)
        {
            // The deck's row for _value is checked at column _value, which means the player holds
            // the double. Casting this to GamePlayerClient throws for any player that is not a
            // client.
            if (mDeck.mDominoInfo[_value].mPairs[_value])
            {
                GameDominoClient.Instance.CommandStepDo((GamePlayerClient)this, _value, _value, _end, 0);
                return true;
            }
            return false;
        }
        public int     GetGameScore         ()
        {
            var sum = 0;
            // An empty hand scores 0 before any tally is made.
            if (mDeck.mDominoCount == 0)
                return 0;

            var info = mDeck.mDominoInfo;
            for (var value = 0; value < info.Length; value++)
            {
                var curInfo = info[value];
                if (curInfo.mCount == 0)
                    continue;

                var pairs = curInfo.mPairs;
                // Starting at value means each domino is counted once, from its lower half. For
                // example, holding 2-5 and 3-3 sums 7 + 6 = 13.
                for (var i = value; i < info.Length; i++)
                {
                    if (pairs[i])
                        sum += value + i;
                }
            }
            // A hand that holds one domino worth 0, which can only be 0-0, scores 10 instead of 0.
            if ((sum == 0) && (mDeck.mDominoCount == 1))
                sum = 10;

            return sum;
        }


        //------------------------------------------------------------------------------------------------------------------------
        protected abstract   void    DeckGameStart        ();
    }
}
