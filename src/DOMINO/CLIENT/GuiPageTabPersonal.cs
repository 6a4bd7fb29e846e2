/*
 * Shows the player's own totals and a scrolling list of past games, which loads from the lobby in
 * pages as the list edges come into view. Game rows form a singly linked list ordered by
 * descending id, with mFirstGameInfo the newest and mLastGameInfo the oldest, and GetGamePrefab
 * keeps the on-screen row order matching it. Loading runs as a timer-driven state machine:
 * mCheckGamesTime holds a deadline, Update calls CheckGames once that deadline passes, and
 * EndGamesInfo closes a request and schedules the next check one second later. mIsGamesLoading
 * blocks checks while a request is outstanding.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiPageTabPersonal : GuiPageTab
    {
        public Transform mGameInfoRoot;
        public GameObject mGameInfoPrefab;
        public RectTransform mGamesViewport;
        public GameObject mLoadingPrefab;
        public GameObject mGamesViewportRoot;

        public Text mWins;
        public Text mSurrendered;

        public Text mTournaments;

        /// <summary>
        /// Set once the initial request has been sent; it suppresses the top-edge loading
        /// indicator.
        /// </summary>
        private bool mIsFirstLoaded;
        /// <summary>
        /// Set when a page of older games comes back empty; it stops further bottom-edge requests.
        /// </summary>
        private bool mIsLastLoaded;
        private bool mIsGamesLoading;

        private GuiGameInfoPrefab mFirstGameInfo;
        private GuiGameInfoPrefab mLastGameInfo;

        /// <summary>
        /// Reused buffer for GetWorldCorners, which fills it in the order bottom-left, top-left,
        /// top-right, bottom-right.
        /// </summary>
        private Vector3[] mTempCorners;
        /// <summary>
        /// World y of the viewport's bottom (x) and top (y), captured on the first Select.
        /// </summary>
        private Vector2 mGamesViewportPos;

        /// <summary>
        /// Zero means idle, and each CheckGames call then measures the edges. A positive value is
        /// the GameManager.sMilliseconds time after which the deferred pass runs.
        /// </summary>
        long mCheckGamesTime;

        //-----------------------------------------------------------------------------------
        public GuiPageTabPersonal()
        {
        }

        //-----------------------------------------------------------------------------------
        void Update()
        {
            // Polls only while a deferred check is pending and no request is in flight.
            if (!mIsGamesLoading && mCheckGamesTime > 0)
            {
                CheckGames();
            }
        }

        //-----------------------------------------------------------------------------------
        public sealed override void Init()
        {
            // Allows loading to start over; existing rows are kept.
            mIsFirstLoaded = false;
            mIsLastLoaded = false;

            mGameInfoPrefab.SetActive(false);

            base.Init();
        }

        //-----------------------------------------------------------------------------------
        public sealed override void Select()
        {         
            // The viewport bounds are measured only once, so a later change to the viewport's
            // position or size is not picked up.
            if (mTempCorners == null)
            {
                mTempCorners = new Vector3[4];
                mGamesViewport.GetWorldCorners(mTempCorners);
                mGamesViewportPos = new Vector2(mTempCorners[0].y, mTempCorners[1].y);
            }

            mLoadingPrefab.SetActive(false);

            // With no rows yet, the list stays hidden until the first row arrives, and the first
            // request is scheduled. Otherwise, games newer than the newest shown row are
            // requested.
            if (mFirstGameInfo == null)
            {
                mGamesViewportRoot.SetActive(false);
                CheckGames();
            }
            else
            {
                if (UserInfoClient.sLobbyConnectionClient != null)
                {
                    mIsGamesLoading = true;
                    UserInfoClient.sLobbyConnectionClient.SendGamesInfo(mFirstGameInfo.mId, false);
                }
            }

            mWins.text = UserInfoClient.Instance.mGameWins + "/" + UserInfoClient.Instance.mGameCount;
            mSurrendered.text = UserInfoClient.Instance.mGameSurrendered.ToString();
            mTournaments.text = UserInfoClient.Instance.mTournaments.ToString();
            base.Select();
        }

        //-----------------------------------------------------------------------------------
        public GuiGameInfoPrefab GetGamePrefab(int _id)
        {
            // The template is inactive, so each copy is activated explicitly.
            GameObject gameInfoObject = Instantiate(mGameInfoPrefab, mGameInfoRoot);
            GuiGameInfoPrefab game = gameInfoObject.GetComponent<GuiGameInfoPrefab>();
            gameInfoObject.SetActive(true);
            if (mFirstGameInfo == null)
            {
                mGamesViewportRoot.SetActive(true);
                mFirstGameInfo = mLastGameInfo = game;
                return game;
            }
            else
            {
                // Ids are kept in descending order from first to last. An id above the newest is
                // prepended, an id below the oldest is appended, and any other id is walked into
                // place.
                if (_id > mFirstGameInfo.mId)
                {
                    game.mNext = mFirstGameInfo;
                    mFirstGameInfo = game;
                    game.transform.SetAsFirstSibling();
                    return game;
                }
                else if (_id < mLastGameInfo.mId)
                {
                    mLastGameInfo.mNext = game;
                    mLastGameInfo = game;
                    game.transform.SetAsLastSibling();
                    return game;
                }
                else
                {
                    // Inserts before the first row with a smaller id. With rows 9, 7, 4 and id 5,
                    // the walk passes 9 and 7 and finds 4 smaller at index 2. Row 7 then points to
                    // the new row, the new row points to 4, and it takes sibling index 2.
                    GuiGameInfoPrefab cur = mFirstGameInfo;
                    GuiGameInfoPrefab prev = cur;
                    int index = 0;
                    while (cur != null)
                    {
                        if (cur.mId < _id)
                        {
                            prev.mNext = game;
                            game.mNext = cur;
                            game.transform.SetSiblingIndex(index);
                            return game;
                        }
                        else if (cur.mId == _id)
                        {
                            // A row with this id already exists, so the new copy is destroyed and
                            // the existing row returned; repeated data updates that row instead of
                            // duplicating it.
                            game.mNext = null;
                            DestroyImmediate(game.gameObject);
                            return cur;
                        }
                        prev = cur;
                        cur = cur.mNext;
                        ++index;
                    }
                }
            }
            // Reached only if the walk ends without a match; the copy is destroyed and null
            // returned.
            DestroyImmediate(game.gameObject);
            return null;
        }

        //-----------------------------------------------------------------------------------
        public void EndGamesInfo(int count)
        {
            // Sets the next check one second ahead. The CheckGames call below therefore returns at
            // once, and Update runs it after the delay.
            mCheckGamesTime = GameManager.sMilliseconds + 1000;

            // An empty page means no older games remain.
            if (count == 0)
            {
                mIsLastLoaded = true;
            }
            mIsGamesLoading = false;

            CheckGames();
        }
        //-----------------------------------------------------------------------------------
        public void CheckGames()
        {
            if (mIsGamesLoading || mCheckGamesTime > GameManager.sMilliseconds)
                return;

            // Idle pass: it only measures the edges. If an edge is in view, it shows the loading
            // row and starts the one-second delay.
            if (mCheckGamesTime == 0)
            {
                if (mFirstGameInfo == null)
                {
                    // With no rows, the deferred pass is scheduled for now, so the next Update
                    // sends the first request.
                    mCheckGamesTime = GameManager.sMilliseconds;
                    return;
                }
                var rectTransform = mFirstGameInfo.GetComponent<RectTransform>();
                rectTransform.GetWorldCorners(mTempCorners);

                // The newest row's top has dropped more than 10 units below the viewport top,
                // meaning the list is pulled down past its start.
                if (!mIsFirstLoaded && mTempCorners[1].y < mGamesViewportPos.y - 10)
                {
                    mCheckGamesTime = GameManager.sMilliseconds + 1000;
                    mLoadingPrefab.transform.SetAsFirstSibling();
                    mLoadingPrefab.SetActive(true);
                    return;
                }

                rectTransform = mLastGameInfo.GetComponent<RectTransform>();
                rectTransform.GetWorldCorners(mTempCorners);

                // The oldest row's bottom is more than 10 units above the viewport bottom, so the
                // end of the list is in view.
                if (!mIsLastLoaded && mTempCorners[0].y > mGamesViewportPos.x + 10)
                {
                    mCheckGamesTime = GameManager.sMilliseconds + 1000;
                    mLoadingPrefab.transform.SetAsLastSibling();
                    mLoadingPrefab.SetActive(true);
                    return;
                }
            }
            else
            { 
                // Deferred pass: the state returns to idle, then a request is sent if one is still
                // needed.
                mCheckGamesTime = 0;
                if (mFirstGameInfo == null)
                {
                    mIsFirstLoaded = true;
                    if (UserInfoClient.sLobbyConnectionClient != null)
                    {
                        mIsFirstLoaded = true;
                        // The arguments -1 and true ask for the first page of games.
                        UserInfoClient.sLobbyConnectionClient.SendGamesInfo(-1, true);
                    }
                }
                else
                {
                    // Only the bottom edge is checked again here. If it is still in view, games
                    // older than the oldest row are requested, and mIsGamesLoading blocks further
                    // checks until EndGamesInfo.
                    var rectTransform = mLastGameInfo.GetComponent<RectTransform>();
                    rectTransform.GetWorldCorners(mTempCorners);

                    if (!mIsLastLoaded && mTempCorners[0].y > mGamesViewportPos.x + 10)
                    {
                        mIsGamesLoading = true;
                        mLoadingPrefab.transform.SetAsLastSibling();
                        mLoadingPrefab.SetActive(true);
                        if (UserInfoClient.sLobbyConnectionClient != null)
                        {
                            UserInfoClient.sLobbyConnectionClient.SendGamesInfo(mLastGameInfo.mId, true);
                        }
                        return;
                    }
                    // When the bottom edge is no longer in view, the loading row is hidden,
                    // including one that was shown for the top edge.
                    mLoadingPrefab.SetActive(false);
                }
            }        
        }

        //-----------------------------------------------------------------------------------
        public void OnGameClick(GuiGameInfoPrefab _gameInfo)
        {
            // Fills the friends-game page's shared game-info object from this row and opens that
            // page.
            GameWithFriendsInfo info = GuiPageGameWithFriends.Instance.GetGameInfo();
            info.mPattern = GameManager.sGamePatterns[_gameInfo.mType];
            info.mGameId = -1;
            info.mGameSecure = -1;

            GameWithFriendsUserInfo userInfo = info.mUserInfos[0];
            userInfo.mUserId = _gameInfo.mUserId1;
            userInfo.mIsReady = false;
            // mMyInGameId is set to the slot holding the local player's id; if no slot matches, it
            // keeps its previous value.
            if (userInfo.mUserId == UserInfoClient.Instance.mUserId)
                info.mMyInGameId = 0;

            userInfo = info.mUserInfos[1];
            userInfo.mUserId = _gameInfo.mUserId2;
            userInfo.mIsReady = false;
            if (userInfo.mUserId == UserInfoClient.Instance.mUserId)
                info.mMyInGameId = 1;

            // Slots 2 and 3 are filled only for patterns with more than two players; otherwise
            // they keep their earlier contents.
            if (info.mPattern.mNumPlayers > 2)
            {
                userInfo = info.mUserInfos[2];
                userInfo.mUserId = _gameInfo.mUserId3;
                userInfo.mIsReady = false;
                if (userInfo.mUserId == UserInfoClient.Instance.mUserId)
                    info.mMyInGameId = 2;

                userInfo = info.mUserInfos[3];
                userInfo.mUserId = _gameInfo.mUserId4;
                userInfo.mIsReady = false;
                if (userInfo.mUserId == UserInfoClient.Instance.mUserId)
                    info.mMyInGameId = 3;
            }

            GuiPageGameWithFriends.Instance.mResult.text = _gameInfo.mWinGui.text;
            GuiPageGameWithFriends.Instance.mStartTime.text = _gameInfo.mStartTimeGui.text;
            GuiPageGameWithFriends.Instance.mDuration.text = _gameInfo.mDurationGui.text;

            // This statistic page is passed as the page to return to.
            GuiPageGameWithFriends.Instance.Select(GuiPageStatistic.Instance);
        }
    }
}
