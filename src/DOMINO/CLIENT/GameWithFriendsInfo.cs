/*
 * Plain data for a game set up with friends: the pattern, game ids and per-seat user state, with
 * one slot for each possible player.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public class GameWithFriendsUserInfo
    {
        public int mUserId;
        public bool mIsReady, mIsUnknown;
        public FriendGamePrefab mPrefab;
    }
    public class GameWithFriendsInfo
    {
        public GamePattern mPattern;
        public int mGameId, mGameSecure, mMyInGameId;
        public int mId;
        public GameWithFriendsUserInfo[] mUserInfos = new GameWithFriendsUserInfo[NetworkableConfig.MaxPlayerCount];

        public GameWithFriendsInfo()
        {
            mId = 0;
            // Every slot is filled, so code can index any seat up to MaxPlayerCount without a null
            // check.
            for (int i = 0; i < NetworkableConfig.MaxPlayerCount; i++)
                mUserInfos[i] = new GameWithFriendsUserInfo();
        }
    }
}
