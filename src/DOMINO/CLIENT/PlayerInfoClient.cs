/*
 * Client player info that adds a FriendInfoPrefab reference; each constructor only forwards to the
 * matching PlayerInfo constructor.
 */
using DOMINO.CLIENT.READY_GAME;

namespace DOMINO.CLIENT
{
    public class PlayerInfoClient : PlayerInfo
    {
        public FriendInfoPrefab mPrefab;

        public PlayerInfoClient() : base() { }
        public PlayerInfoClient(int _userId) : base(_userId) { }
        public PlayerInfoClient(UserInfo _userInfo) : base(_userInfo) { }
        public PlayerInfoClient(PlayerInfo _playerInfo) : base (_playerInfo) {  }
    }
}
