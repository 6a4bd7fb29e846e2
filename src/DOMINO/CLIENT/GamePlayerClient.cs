/*
 * Client-side view of one player at the table: it keeps the player's info, deck, GUI panel and
 * scene deck in step. Bots are players with a negative user id. The local player uses
 * GamePlayerClientMy, which sets mIsMy.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public class GamePlayerClient : GamePlayer
    {
        public PlayerInfoClient mInfo;
        public SceneDeckHelper mSceneDeck;
        public bool mIsMy, mIsBot, mIsUnknown;
        public GuiPlayer mGui;

        public GamePlayerClient(int _idInGame, PlayerInfoClient _info, bool _isUnknown) : base(_idInGame)
        {
            mInfo = _info;
            mIsBot = mInfo.mUserId < 0;
            mIsUnknown = _isUnknown;
        }
        /// <summary>
        /// A null deck reuses or creates this player's own deck and resets it; a given deck
        /// replaces it.
        /// </summary>
        public void GameStart(DominoDeck _deck)
        {
            GameStart();
            if (_deck == null)
            {
                if (mDeck == null)
                    mDeck = new DominoDeck();
                mDeck.GameStart();
            }
            else
                mDeck = _deck;
        }
        protected sealed override void DeckGameStart()
        {
            if (mDeck == null)
                mDeck = new DominoDeck();
            mDeck.GameStart();
        }
        public void InitGui(GuiPlayer _gui, SceneDeckHelper _deck)
        {
            mSceneDeck = _deck;
            mSceneDeck.gameObject.SetActive(true);
            mGui = _gui;
            // The second argument is true for the local player, bots, unknown players and friends.
            mGui.Init(mInfo, mIsMy || mIsBot || mIsUnknown || UserInfoClient.Instance.HasFriend(mInfo.mUserId), mIsUnknown);
        }
        public void GamePlayerStepScene(int _dominoInDeckId)
        {
            // An index inside the current deck count replaces that domino in the scene; any other
            // index removes the last one.
            if(_dominoInDeckId < mDeck.mDominoCount)
                mSceneDeck.ReplaceDomino(_dominoInDeckId);
            else
                mSceneDeck.RemoveLastDomino();
        }
        /// <summary>
        /// Clears the unknown flag even when no GUI exists yet, so a later InitGui sees the player
        /// as known.
        /// </summary>
        public void OnPlayerInfoLoaded()
        {
            mIsUnknown = false;
            if(mGui == null)
                return;
            mGui.InitPrefab(mInfo, UserInfoClient.Instance.HasFriend(mInfo.mUserId), mIsUnknown);
        }
        public void OnFriendsLoaded()
        {
            if (mGui == null)
                return;
            mGui.OnFriendsLoaded(UserInfoClient.Instance.HasFriend(mInfo.mUserId));
        }
    }
    public sealed class GamePlayerClientMy : GamePlayerClient
    {
        GamePattern mPattern;

        public GamePlayerClientMy(int _idInGame, PlayerInfoClient _info, GamePattern _pattern) : base(_idInGame, _info, false)
        {
            mIsMy = true;
            mPattern = _pattern;
        }
    }
}
