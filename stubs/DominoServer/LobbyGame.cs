// Stand-in for the game's lobby server: a game as the lobby makes it (a random game, or one with
// friends) and hands it to the game server, which looks it up by id and secure (LobbyServer.FindGame)
// and reports its end (LobbyServer.GameEnd, LobbyServer.PlayerCapitulate).

namespace DOMINO.SERVER
{
	//------------------------------------------------------------
	public class LobbyGame
	{
		public int mId;					// the id in the lobby (905, 917)
		public int mSecure;				// (905, 917)
		public string mHash;			// (909)
		public int mIdInGameServer;		// (909)
		public int mType;				// the pattern's index (GamePattern.Create)
		public bool mIsWithFriends;
		public bool mIsStarted;			// 905 sent: the seats are final
		public int mStartTime;			// seconds (TimeConverter)
		public int[] mUserIds;			// by seat; a bot's id is negative
		public bool[] mIsFree;			// by seat: plays for a ticket, else for chips
		public bool[] mIsReady;			// by seat: with friends, has accepted the game

		public LobbyGame(int _id, int _type, int _numPlayers, bool _isWithFriends)
		{
			mId = _id;
			mSecure = System.Random.Shared.Next(1, int.MaxValue);
			mHash = System.Guid.NewGuid().ToString("N");
			mIdInGameServer = _id;
			mType = _type;
			mIsWithFriends = _isWithFriends;
			mUserIds = new int[_numPlayers];
			mIsFree = new bool[_numPlayers];
			mIsReady = new bool[_numPlayers];
		}

		public int GetSeat(int _userId)
		{
			return System.Array.IndexOf(mUserIds, _userId);
		}
	}
}
