/*
 * Shows the lobby of a game with friends and keeps its seats up to date. GetGameInfo hands out the
 * shared mGameInfo and increments its mId. Select rebuilds the seats only when that mId has
 * changed; otherwise it reselects the page and resumes fetching unknown players. Select also
 * subscribes to UserInfoClient.OnFriendOnlineStatus, which Unselect removes. Meanwhile Update asks
 * the lobby for one other player's online status every 20 relative seconds. Players missing from
 * the friend list are queued and requested one at a time, and each answer in OnFriendInfoLoaded
 * triggers the next request. The start, ready and cancel paths go through the lobby connection and
 * GuiManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    //-------------------------------------------------------------------------
    public class GuiPageGameWithFriends : GuiPage
    {
        public static GuiPageGameWithFriends Instance;

        // Members.
        [Tooltip("Cписок друзей.")]
        public FriendGamePrefab[]               mFriends;
        [Tooltip("Кнопка старта.")]
        public GameObject                       mStartWaitButton;
        /// <summary>
        /// Filled through GetGameInfo. Select, Update and the seat lookups read mPattern and
        /// mUserInfos from it without a null check.
        /// </summary>
        [HideInInspector]
        public GameWithFriendsInfo              mGameInfo;

        public Text                             mGameType;
        public Text                             mResult;
        public Text                             mStartTime;
        public Text                             mDuration;

        public GameObject                       mStartButtons;
        public GameObject                       mGameInfoButtons;

        // Variables.
        private FriendGamePrefab[]              mActiveFriends;
        /// <summary>
        /// The mId of the info last laid out. The starting value -1 makes the first Select build
        /// the seats.
        /// </summary>
        private int                             mLastGameInfoId = -1;
        /// <summary>
        /// Ids of seated players missing from the friend list. CheckUnknowns drains it one request
        /// per call.
        /// </summary>
        private Queue<int>                      mUnknownFriends = new Queue<int>();
        /// <summary>
        /// Set by GameCanceled and cleared by each full Select. Once it is set, OnCancelGame leaves
        /// without asking for confirmation.
        /// </summary>
        private bool                            mIsCanceled = false;

        /// <summary>
        /// mOnlineTime is the next status poll time in GameManager.sSecondsRelative.
        /// mCurVisibleOnline is the mUserInfos index to poll next, and mLastVisibleOnline is the
        /// index polled last.
        /// </summary>
        private int                             mOnlineTime;
        private int                             mCurVisibleOnline;
        private int                             mLastVisibleOnline;


        //---------------------------------------------------------------------
        public sealed override EnumGuiId GetTitleText()
        {
            // A negative game id means the game is still being created. In Select the same test
            // shows the info buttons instead of the start buttons.
            return mGameInfo.mGameId < 0 ? EnumGuiId.CREATE_GAME : EnumGuiId.TITLE_PLAY_WITH_FRIENDS;
        }


        //---------------------------------------------------------------------
        public GameWithFriendsInfo GetGameInfo()
        {
            // Creates the info on first use and increments mId on every call. The next Select
            // therefore sees a new id and rebuilds the seats, even when the same object is reused.
            if (mGameInfo == null)
            {
                mGameInfo = new GameWithFriendsInfo();
            }
            mGameInfo.mId++;

            return mGameInfo;
        }


        //---------------------------------------------------------------------
        public sealed override bool HasInfo()
        {
            return true;
        }


        //---------------------------------------------------------------------
        public sealed override string InfoAssetName()
        {
            // Uses the same prefix pairing as the random-game page, but keyed on this game's
            // pattern instead of the starter type. Unknown types give null.
            switch (mGameInfo.mPattern.mTypeId)
            {
                case GameRandomType.WITH_BOTS:
                case GameRandomType.WITHOUT_BOTS:
                    return "rules_rus_";
                case GameRandomType.WITH_BOTS_500:
                case GameRandomType.WITHOUT_BOTS_500:
                    return "rules_eur_";
                case GameRandomType.WITH_BOTS_PHONE:
                case GameRandomType.WITHOUT_BOTS_PHONE:
                    return "rules_phone_";
            }

            return null;
        }


        //---------------------------------------------------------------------
        public sealed override bool IsInfoBg()
        {
            return true;
        }


        //---------------------------------------------------------------------
        public override void Init()
        {
            Instance = this;

            // Each prefab gets its own info object, which Select later fills in place. The seat
            // layouts in Select index mFriends 0 to 3, so at least four prefabs are needed.
            // mActiveFriends has the same length as mFriends.
            for (int i = 0; i < mFriends.Length; ++i)
            {
                mFriends[i].mInfo = new PlayerInfoClient();
            }

            mActiveFriends = new FriendGamePrefab[mFriends.Length];

            base.Init();
        }


        //---------------------------------------------------------------------
        public override void Select(GuiPage _prevPage)
        {
            // Added on every Select, including the quick reselect path. Unselect removes it.
            UserInfoClient.OnFriendOnlineStatus += OnFriendOnlineStatus;

            // Same info as last time, so the seats are kept as they are and only the
            // unknown-player requests continue.
            if (mLastGameInfoId == mGameInfo.mId)
            {
                base.Select(_prevPage);
                CheckUnknowns();
                return;
            }

            mLastGameInfoId = mGameInfo.mId;
            mUnknownFriends.Clear();
            if (mGameInfo.mGameId < 0)
            {
                mGameInfoButtons.SetActive(true);
                mStartButtons.SetActive(false);
            }
            else
            {
                mGameInfoButtons.SetActive(false);
                mStartButtons.SetActive(true);
            }
            mGameType.text = GuiManager.Instance.GetGameDescription(mGameInfo.mPattern);


            // Active seats map to fixed prefabs. 4 players use 0 to 3. 3 players use 0, 1 and 3,
            // with 2 hidden. Any other count uses 0 and 3, with 1 and 2 hidden. Unused
            // mActiveFriends entries are set to null so the loops over them skip those seats.
            if (mGameInfo.mPattern.mNumPlayers == 4)
            {
                mActiveFriends[0] = mFriends[0];
                mActiveFriends[0].gameObject.SetActive(true);
                mActiveFriends[1] = mFriends[1];
                mActiveFriends[1].gameObject.SetActive(true);
                mActiveFriends[2] = mFriends[2];
                mActiveFriends[2].gameObject.SetActive(true);
                mActiveFriends[3] = mFriends[3];
                mActiveFriends[3].gameObject.SetActive(true);
            }
            else if (mGameInfo.mPattern.mNumPlayers == 3)
            {
                mActiveFriends[0] = mFriends[0];
                mActiveFriends[0].gameObject.SetActive(true);
                mFriends[2].gameObject.SetActive(false);
                mActiveFriends[1] = mFriends[1];
                mActiveFriends[1].gameObject.SetActive(true);
                mActiveFriends[2] = mFriends[3];
                mActiveFriends[2].gameObject.SetActive(true);
                mActiveFriends[3] = null;
            }
            else
            {
                mActiveFriends[0] = mFriends[0];
                mActiveFriends[0].gameObject.SetActive(true);
                mFriends[1].gameObject.SetActive(false);
                mFriends[2].gameObject.SetActive(false);
                mActiveFriends[1] = mFriends[3];
                mActiveFriends[1].gameObject.SetActive(true);
                mActiveFriends[2] = null;
                mActiveFriends[3] = null;
            }


            // Reads mUserInfos starting at mMyInGameId and wraps at the player count, so that
            // entry lands on active seat 0 and the rest follow in order. For example, with 3
            // players and mMyInGameId 2, entries 2, 0 and 1 go to mFriends 0, 1 and 3.
            int inGameId = mGameInfo.mMyInGameId;
            for (int i = 0; i < mGameInfo.mPattern.mNumPlayers; ++i)
            {
                GameWithFriendsUserInfo userInfo = mGameInfo.mUserInfos[inGameId++];
                if (inGameId >= mGameInfo.mPattern.mNumPlayers)
                {
                    inGameId = 0;
                }

                userInfo.mPrefab = mActiveFriends[i];

                // The local player is filled from UserInfoClient, named with the localized YOU
                // text and marked online. The start button shows only while this player is not
                // ready.
                if (userInfo.mUserId == UserInfoClient.Instance.mUserId)
                {
                    userInfo.mPrefab.mInfo.Init(UserInfoClient.Instance);
                    userInfo.mPrefab.mInfo.mNickName = LocalizeManager.GetGuiText(EnumGuiId.YOU);
                    userInfo.mPrefab.mInfo.mIsOnline = true;
                    userInfo.mIsUnknown = false;
                    userInfo.mPrefab.Init();
                    userInfo.mPrefab.Ready(userInfo.mIsReady);

                    mStartWaitButton.SetActive(!userInfo.mIsReady);
                }
                else
                {
                    PlayerInfoClient info = UserInfoClient.Instance.GetFriend(userInfo.mUserId);
                    // A player missing from the friend list gets a placeholder built from the id
                    // and is queued for an info request. Known friends reuse the friend's data and
                    // avatar prefab.
                    if (info == null)
                    {
                        mUnknownFriends.Enqueue(userInfo.mUserId);
                        userInfo.mPrefab.Init(userInfo.mUserId);
                        userInfo.mPrefab.Ready(userInfo.mIsReady);
                        userInfo.mIsUnknown = true;
                    }
                    else
                    {
                        userInfo.mPrefab.mInfo.Init(info);
                        userInfo.mIsUnknown = false;
                        userInfo.mPrefab.Init();
                        userInfo.mPrefab.Ready(userInfo.mIsReady);
                        userInfo.mPrefab.LoadAvatar(info.mPrefab);
                    }
                }
            }

            mIsCanceled = false;

            // Restarts the status rotation from entry 0 and delays the first poll by 20 relative
            // seconds.
            mCurVisibleOnline = 0;
            mOnlineTime = GameManager.sSecondsRelative + 20;

            // CheckUnknowns runs after the base selection because it sends nothing while
            // mIsSelected is false.
            base.Select(_prevPage);
            CheckUnknowns();
        }

        //---------------------------------------------------------------------
        public sealed override void Update()
        {
            base.Update();
            // Moves to the next entry only if the current one was already polled, then skips the
            // local player once. For example, with 4 players, last polled 3 and the local player
            // at 0: 3 wraps to 0, then moves to 1, and entry 1's user is queried.
            if (mOnlineTime < GameManager.sSecondsRelative)
            {
                if (mCurVisibleOnline == mLastVisibleOnline)
                {
                    mCurVisibleOnline++;
                    if (mCurVisibleOnline >= mGameInfo.mPattern.mNumPlayers)
                    {
                        mCurVisibleOnline = 0;
                    }
                }

                if (mGameInfo.mUserInfos[mCurVisibleOnline].mUserId == UserInfoClient.Instance.mUserId)
                {
                    mCurVisibleOnline++;
                    if (mCurVisibleOnline >= mGameInfo.mPattern.mNumPlayers)
                    {
                        mCurVisibleOnline = 0;
                    }
                }

                // Reset before the send, so a missing connection still waits another 20 seconds
                // before the next try.
                mOnlineTime = GameManager.sSecondsRelative + 20;

                if (UserInfoClient.sLobbyConnectionClient != null)
                {
                    UserInfoClient.sLobbyConnectionClient.SendLobbyFriendOnlineStatus(mGameInfo.mUserInfos[mCurVisibleOnline].mUserId);
                }

                mLastVisibleOnline = mCurVisibleOnline;
            }
        }

        //---------------------------------------------------------------------
        private void OnFriendOnlineStatus(int _uid, bool _isOnline, int _lastVisit)
        {
            for (int i = 0; i < mGameInfo.mPattern.mNumPlayers; ++i)
            {
                GameWithFriendsUserInfo userInfo = mGameInfo.mUserInfos[i];
                // Ids match with either sign, as in the other lookups here. Only the first
                // matching entry is updated.
                if (userInfo.mUserId == _uid || userInfo.mUserId == -_uid)
                {
                    userInfo.mPrefab.SetupOnline(_isOnline);
                    break;
                }
            }
        }


        //---------------------------------------------------------------------
        public void StartWaitGame(GuiPage _prevPage)
        {
            // Unselects the calling page. If this page is not selected yet, it selects it with its
            // own stored previous page, so the back target stays as it was.
            if (_prevPage != null && _prevPage != this)
            {
                _prevPage.Unselect(true);
            }

            if (!mIsSelected)
            {
                base.Select(mPrevPage);
            }

            mStartWaitButton.SetActive(false);
            // Input is switched off with the LOADING text before the wait request. The request
            // carries the game id and mGameSecure.
            GuiManager.Instance.ProcessInput(false, EnumGuiId.LOADING);
            if (UserInfoClient.sLobbyConnectionClient != null)
            {
                UserInfoClient.sLobbyConnectionClient.SendWithFriendsWait(mGameInfo.mGameId, mGameInfo.mGameSecure);
            }
        }


        //---------------------------------------------------------------------
        private void CheckUnknowns()
        {
            if (!mIsSelected)
            {
                return;
            }

            // Dequeue happens inside the connection check, so without a connection the id stays
            // queued for a later call. Each call sends at most one request.
            if (mUnknownFriends.Count > 0)
            {
                if (UserInfoClient.sLobbyConnectionClient != null)
                {
                    UserInfoClient.sLobbyConnectionClient.SendGetFriendInfo(mUnknownFriends.Dequeue());
                }
            }
        }


        //---------------------------------------------------------------------
        public void OnFriendInfoLoaded(PlayerInfoClient _info)
        {
            if (!mIsSelected)
            {
                return;
            }

            for (int i = 0; i < mGameInfo.mPattern.mNumPlayers; ++i)
            {
                GameWithFriendsUserInfo userInfo = mGameInfo.mUserInfos[i];
                // A match reinitialises the seat from the loaded info and then requests the next
                // unknown player. Info that matches no entry stops the chain until the next
                // Select.
                if (userInfo.mUserId == _info.mUserId || userInfo.mUserId == -_info.mUserId)
                {
                    userInfo.mPrefab.Init(_info);
                    userInfo.mIsUnknown = false;
                    userInfo.mPrefab.Ready(userInfo.mIsReady);

                    userInfo.mPrefab.LoadAvatar(_info.mPrefab);
                    CheckUnknowns();
                    break;
                }
            }
        }


        //---------------------------------------------------------------------
        public PlayerInfoClient GetFriend(int _id)
        {
            // Returns the seat info for a seated, resolved player matched by either sign of the
            // id. Gives null if there is no game info, no match, or the player is still unknown.
            if (mGameInfo == null)
            {
                return null;
            }

            for (int i = 0; i < mGameInfo.mPattern.mNumPlayers; ++i)
            {
                var userInfo = mGameInfo.mUserInfos[i];
                if (userInfo.mUserId == _id || userInfo.mUserId == -_id)
                {
                    return userInfo.mIsUnknown ? null : userInfo.mPrefab.mInfo;
                }
            }

            return null;
        }

        //---------------------------------------------------------------------
        public override void Unselect(bool _isRealUnselect)
        {
            // Removes the handler added in Select, so status events stop reaching this page once
            // it is hidden.
            UserInfoClient.OnFriendOnlineStatus -= OnFriendOnlineStatus;

            StopAllCoroutines();

            base.Unselect(_isRealUnselect);
        }


        //---------------------------------------------------------------------
        public void OnWaitGame()
        {
            // Opens the no-tickets page with this page as its previous page.
            GuiPageNoTickets.Instance.Select(this);
        }


        //---------------------------------------------------------------------
        public void WaitGameStart(int _userId, GuiPage _prevPage)
        {
            if (_prevPage != null && _prevPage != this)
            {
                _prevPage.Unselect(true);
            }

            if (!mIsSelected)
            {
                base.Select(mPrevPage);
            }

            // Marks the matching active seat as online and ready. Null entries are the unused
            // seats left by the layout.
            foreach (var friend in mActiveFriends)
            {
                if (friend != null && (friend.mInfo.mUserId == _userId || friend.mInfo.mUserId == -_userId))
                {
                    friend.SetupOnline(true);
                    friend.Ready(true);
                    break;
                }
            }
        }


        //---------------------------------------------------------------------
        public void OnCancelGame()
        {
            // A game still being created goes back through base.SelectPrevPage, because this
            // class's own SelectPrevPage would call OnCancelGame again.
            if (mGameInfo.mGameId < 0)
            {
                base.SelectPrevPage();
            }
            else
            {
                // After GameCanceled, the player leaves through GuiManager without a prompt.
                // Otherwise a confirmation appears, and its OK sends the cancel request.
                if(mIsCanceled)
                {
                    GuiManager.Instance.GameWithFriendsWaitCancel(false, UserInfoClient.Instance.mUserId);
                }
                else
                {
                    GuiManager.Instance.HideTipsAndTricks();
                    GuiPageOkCancel.Instance.Select(this, EnumGuiId.GAME_WITH_FRIEND_CANCEL, OnCancelGameConfirm);
                }
            }
        }


        //---------------------------------------------------------------------
        private void OnCancelGameConfirm()
        {
            GuiManager.Instance.ProcessInput(false, EnumGuiId.LOADING);
            if (UserInfoClient.sLobbyConnectionClient != null)
            {
                UserInfoClient.sLobbyConnectionClient.SendWithFriendsCancel(mGameInfo.mGameId, mGameInfo.mGameSecure);
            }
        }


        //---------------------------------------------------------------------
        public sealed override void OnEscPressed()
        {
            OnCancelGame();
        }


        //---------------------------------------------------------------------
        public sealed override void SelectPrevPage()
        {
            OnCancelGame();
        }


        //---------------------------------------------------------------------
        public void GameCanceled(int _cancelerId)
        {
            // Makes the next OnCancelGame skip the prompt, marks the seat of the player who
            // cancelled, and hides the start button so waiting cannot begin.
            mIsCanceled = true;

            foreach (var friend in mActiveFriends)
            {
                if(friend != null && (friend.mInfo.mUserId == _cancelerId || friend.mInfo.mUserId == -_cancelerId))
                {
                    friend.Cancel();
                    break;
                }
            }


            mStartWaitButton.SetActive(false);
        }
    }
}
