/*
 * Public profile of a player, built from a user id, a UserInfo or another PlayerInfo, and sent
 * with times shifted by GameManager.sSecondsRelative so each side can hold them against its own
 * offset.
 */
using UnityEngine.Networking;

namespace DOMINO
{
    public class PlayerInfo : Identified
    {
        public int mUserId;
        public string mNickName;
        public string mAvatarUrl;
        public int mVipTime;
        public int mTournamentStars;

        public bool mIsOnline;
        public int mLastVisit;
        public int mLevel;
        public bool mIsRealBot;

        public PlayerInfo()
        {
        }

        public PlayerInfo(int _userId)
        {
            Init(_userId);
        }

        public PlayerInfo(UserInfo _userInfo)
        {
            Init(_userInfo);
        }

        public PlayerInfo(PlayerInfo _pattern)
        {
            Init(_pattern);
        }

        /// <summary>
        /// Resets every field except mIsRealBot, which keeps its previous value.
        /// </summary>
        public void Init(int _userId)
        {
            mUserId = _userId;
            mAvatarUrl = null;
            mVipTime = 0;
            mNickName = string.Empty;
            mTournamentStars = 0;
            mIsOnline = false;
            mLastVisit = 0;
            mLevel = 0;
        }

        public void Init(PlayerInfo _pattern)
        {
            mUserId = _pattern.mUserId;
            mNickName = _pattern.mNickName;
            mVipTime = _pattern.mVipTime;
            mAvatarUrl = _pattern.mAvatarUrl;
            mTournamentStars = _pattern.mTournamentStars;
            mIsOnline = _pattern.mIsOnline;
            mLastVisit = _pattern.mLastVisit;
            mLevel = _pattern.mLevel;
            mIsRealBot = _pattern.mIsRealBot;
        }

        /// <summary>
        /// Marks the player online with no last visit; mIsRealBot is left as it was.
        /// </summary>
        public void Init(UserInfo _userInfo)
        {
            mUserId = _userInfo.mUserId;
            mNickName = _userInfo.mNickName;
            mVipTime = _userInfo.mVipTime;
            mAvatarUrl = _userInfo.mAvatarUrl;
            mTournamentStars = _userInfo.mTournamentStars;
            mIsOnline = true;
            mLastVisit = 0;
            mLevel = _userInfo.mLevel;
        }

        public void Write(NetworkWriter _stream)
        {
            _stream.Write(mUserId);
            _stream.Write(mNickName);
            // Sent relative to the sender's offset and shifted back by the receiver's: 1600 with
            // an offset of 1000 goes out as 600 and becomes 5600 where the offset is 5000.
            _stream.Write(mVipTime - GameManager.sSecondsRelative);
            _stream.Write(mAvatarUrl);
            _stream.Write(mTournamentStars);
            _stream.Write(mIsOnline);
            // Sends the time elapsed since the last visit, or 0 when none is set; with an offset
            // of 1000 and a last visit of 700 that is 300.
            _stream.Write(mLastVisit > 0 ? GameManager.sSecondsRelative - mLastVisit : 0);
            _stream.Write(mLevel);
        }

        public void Read(NetworkReader _stream, bool _isIdReaded)
        {
            if (_isIdReaded)
            {
                mUserId = _stream.ReadInt32();
            }
            mNickName = _stream.ReadString();
            mVipTime = _stream.ReadInt32() + GameManager.sSecondsRelative;
            mAvatarUrl = _stream.ReadString();
            mTournamentStars = _stream.ReadInt32();
            mIsOnline = _stream.ReadBoolean();
            // Stored as received, so after Read this holds the elapsed value rather than a time on
            // the sSecondsRelative scale.
            mLastVisit = _stream.ReadInt32();
            mLevel = _stream.ReadInt32();
        }

        public override sealed void Clear()
        {
        }
    }
}
