// Stand-in for the game's lobby server: a plain TCP server on 127.0.0.1 that answers each request of
// src/C_/ConnectionLobbyClient.cs with the reply that file reads, in its layout (ids as in EnumRpc),
// computed from the request and a small state kept in memory: accounts, chips, tickets, levels,
// friends and who is online, waits and games, games played, tournaments and event rewards.
// It grants no VIP and accepts no purchase. Times go out relative to now, as the client reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.Networking;

namespace DOMINO.SERVER
{
	//------------------------------------------------------------
	public class LobbyAccount
	{
		public int mUserId;
		public int mIdInArray;
		public string mPass;
		public int mFlags;							// UserInfo.FLAG_*
		public int mLangId;
		public string mNickName = string.Empty;
		public string mAvatarUrl = string.Empty;
		public string mEmail = string.Empty;
		public int mTickets;
		public bool mIsInviteOnlyFromFriends;
		public string mIdGoogle;
		public int mIdVk;
		public long mIdOk;
		public long mIdFb;
		public int mLevel;
		public float mLevelScore;
		public int mChips;
		public int mDayChipsTime;					// when each event reward can be had next
		public int mLevelChipsTime;
		public int mRandomGameChipsTime;
		public int mTicketsTime;
		public int mTournamentId;
		public float mTournamentScore;
		public int mTournamentStars;
		public int mTournamentStarsId;
		public int mTournamentGameCount;
		public int mTournamentGameWins;
		public int mGameCount;
		public int mGameWins;
		public int mGameSurrendered;
		public int mTournaments;
		public int mRemindFlags;
		public Options mOptions;
		public List<int> mFriends = new List<int>();
		public List<LobbyGameInfo> mGames = new List<LobbyGameInfo>();
		public int mLastVisit;
		public LobbySession mSession;				// null while offline
		public int mWaitType = -1;					// the random game type waited for
		public int mWaitStart;
		public bool mWaitIsFree;
		public LobbyGame mGame;						// the game with friends accepted, or the started game
	}

	//------------------------------------------------------------
	// a game played, as one player's history keeps it (985)
	public class LobbyGameInfo
	{
		public LobbyGame mGame;
		public int mDuration;						// 0: given up
		public int mFlags;							// the seats that won, or the seat that gave up
		public bool mIsFirstWin;
	}

	//------------------------------------------------------------
	// a row of a tournament table (981, 983)
	public class LobbyTournamentUser
	{
		public int mUserId;
		public string mName;
		public float mScore;
		public int mGameCount;
		public int mGameWins;
	}

	//------------------------------------------------------------
	public class LobbySession
	{
		public TcpClient mTcp;
		public NetworkStream mStream;
		public LobbyAccount mAccount;
	}

	//------------------------------------------------------------
	public class LobbyServer
	{
		private const int sStartChips = 5000;
		private const int sStartTickets = 5;
		private const int sGamesPerTime = 10;
		private const string sGameServerHost = "127.0.0.1";
		private static LobbyAccount sNoAccount = new LobbyAccount();

		private int mPort;
		private TcpListener mListener;
		private object mLock = new object();
		private NetworkWriter mWriter = new NetworkWriter();
		private List<LobbySession> mSessions = new List<LobbySession>();
		private List<LobbyAccount> mAccounts = new List<LobbyAccount>();
		private List<LobbyAccount> mWaits = new List<LobbyAccount>();
		private Dictionary<int, LobbyGame> mGames = new Dictionary<int, LobbyGame>();
		private int mNextGameId = 1;
		private GamePattern[] mPatterns = new GamePattern[NetworkableConfig.GameDominoTypeCount];
		private int[] mWaitTimes = new int[NetworkableConfig.GameDominoTypeCount];
		private int mTournamentId;
		private int mPrevTournamentId;
		private List<LobbyTournamentUser> mPrevTournament;

		//------------------------------------------------------------
		public LobbyServer(int _port)
		{
			mPort = _port;
			for (int i = 0; i < mPatterns.Length; i++)
			{
				mPatterns[i] = GamePattern.Create(i);
			}
			mTournamentId = GetTournamentId();
			mPrevTournamentId = mTournamentId - 1;		// last week's, played before this server started: no players
		}

		public void Start()
		{
			mListener = new TcpListener(IPAddress.Loopback, mPort);
			mListener.Start();
			Thread thread = new Thread(Accept);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			mListener.Stop();
			lock (mLock)
			{
				foreach (LobbySession session in mSessions)
				{
					session.mTcp.Close();
				}
			}
		}

		//------------------------------------------------------------
		// the seam with the game server
		//------------------------------------------------------------
		// the started game with this id and secure (from 905), or null
		public LobbyGame FindGame(int _id, int _secure)
		{
			lock (mLock)
			{
				LobbyGame game;
				return mGames.TryGetValue(_id, out game) && game.mSecure == _secure && game.mIsStarted ? game : null;
			}
		}

		// the game ended: _isFirstTeamWin (seats 0 and 2 won), _awakeFlags (bit per seat: played to the end,
		// so the game counts fully). Keeps the results of its players and sends them 910.
		public void GameEnd(int _id, bool _isFirstTeamWin, int _awakeFlags)
		{
			lock (mLock)
			{
				LobbyGame game;
				if (!mGames.TryGetValue(_id, out game))
				{
					return;
				}
				mGames.Remove(_id);
				CheckTournament();

				int winFlags = 0;
				for (int i = 0; i < game.mUserIds.Length; i++)
				{
					if ((i % 2 == 0) == _isFirstTeamWin)
					{
						winFlags |= 1 << i;
					}
				}
				for (int i = 0; i < game.mUserIds.Length; i++)
				{
					LobbyAccount a = FindAccount(game.mUserIds[i]);
					if (a == null || a.mGame != game)
					{
						continue;
					}
					a.mGame = null;
					AddGameResult(a, game, (winFlags & (1 << i)) != 0, !game.mIsFree[i], (_awakeFlags & (1 << i)) != 0);
					AddGameInfo(a, game, Math.Max(1, Now() - game.mStartTime), winFlags, _isFirstTeamWin);

					NetworkWriter w = Begin(EnumRpc.RpcLobbyGameEnd);
					w.Write(mTournamentId);
					w.Write(_isFirstTeamWin);
					w.Write(_awakeFlags);
					w.Write(true);							// no reconnection needed
					Send(a.mSession);
				}
			}
		}

		// a player gave up the game (970): keeps it and sends the player 923
		public void PlayerCapitulate(int _id, int _userId)
		{
			lock (mLock)
			{
				LobbyGame game;
				LobbyAccount a = FindAccount(_userId);
				if (!mGames.TryGetValue(_id, out game) || a == null || a.mGame != game)
				{
					return;
				}
				CheckTournament();
				a.mGame = null;
				a.mGameSurrendered++;
				if (a.mTournamentId == mTournamentId)
				{
					a.mTournamentScore = Math.Max(0, a.mTournamentScore - NetworkableConfig.LevelScorePenalty);
				}
				a.mLevelScore = Math.Max(0, a.mLevelScore - NetworkableConfig.LevelScorePenalty);
				AddGameInfo(a, game, 0, 1 << game.GetSeat(_userId), false);

				Begin(EnumRpc.RpcLobbyCapitulate).Write(mTournamentId);
				Send(a.mSession);
			}
		}

		//------------------------------------------------------------
		// connections
		//------------------------------------------------------------
		private void Accept()
		{
			while (true)
			{
				TcpClient tcp;
				try
				{
					tcp = mListener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;									// stopped
				}
				LobbySession session = new LobbySession();
				session.mTcp = tcp;
				session.mStream = tcp.GetStream();
				lock (mLock)
				{
					mSessions.Add(session);
				}
				Thread thread = new Thread(() => Run(session));
				thread.IsBackground = true;
				thread.Start();
			}
		}

		private void Run(LobbySession _session)
		{
			short msgType;
			byte[] payload;
			try
			{
				while (NetworkFrame.ReadFrame(_session.mStream, out msgType, out payload))
				{
					lock (mLock)
					{
						Handle(_session, msgType, new NetworkReader(payload));
					}
				}
			}
			catch (ObjectDisposedException)
			{
			}
			catch (Exception e)
			{
				Console.WriteLine("Lobby: " + e);
			}
			lock (mLock)
			{
				mSessions.Remove(_session);
				if (_session.mAccount != null)
				{
					SignOut(_session.mAccount);
				}
			}
			_session.mTcp.Close();
		}

		private NetworkWriter Begin(EnumRpc _msgType)
		{
			mWriter.StartMessage((short)_msgType);
			return mWriter;
		}

		// finishes the message begun and sends it (not while offline)
		private void Send(LobbySession _session)
		{
			mWriter.FinishMessage();
			if (_session == null)
			{
				return;
			}
			try
			{
				NetworkFrame.Write(_session.mStream, mWriter);
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void SendBadCommand(LobbySession _session, EnumWordsId _id)
		{
			Begin(EnumRpc.RpcLobbyBadCommand).Write((int)_id);
			Send(_session);
		}

		//------------------------------------------------------------
		private void Handle(LobbySession _session, short _msgType, NetworkReader _r)
		{
			CheckTournament();
			if (_msgType == (short)EnumRpc.CmdLobbyUserInfo)
			{
				CmdLobbyUserInfo(_session, _r);
				return;
			}
			LobbyAccount a = _session.mAccount;
			if (a == null)
			{
				return;
			}
			switch ((EnumRpc)_msgType)
			{
			case EnumRpc.CmdLobbySignAccount:
				CmdLobbySignAccount(a, _r);
				break;
			case EnumRpc.CmdLobbyUpdateUserInfo:
				CmdLobbyUpdateUserInfo(a, _r);
				break;
			case EnumRpc.CmdLobbySaveOptions:
				a.mOptions = new Options();
				a.mOptions.Read(_r);
				break;
			case EnumRpc.CmdLobbyInviteFromFriends:
				a.mIsInviteOnlyFromFriends = _r.ReadBoolean();
				break;
			case EnumRpc.CmdLobbyGdrp:
				a.mFlags = _r.ReadBoolean() ? a.mFlags | UserInfo.FLAG_GDRP : a.mFlags & ~UserInfo.FLAG_GDRP;
				break;
			case EnumRpc.CmdLobbyEventRemind:
				CmdLobbyEventRemind(a, _r);
				break;
			case EnumRpc.CmdLobbyUpdateInfo:
				CmdLobbyUpdateInfo(a);
				break;
			case EnumRpc.CmdLobbyFriendsOnlineStatus:
				CmdLobbyFriendsOnlineStatus(a, _r);
				break;
			case EnumRpc.CmdLobbyGetFriends:
				CmdLobbyGetFriends(a);
				break;
			case EnumRpc.CmdLobbyFindFriend:
				CmdLobbyFindFriend(a, _r);
				break;
			case EnumRpc.CmdLobbyAddFriend:
				CmdLobbyAddFriend(a, _r);
				break;
			case EnumRpc.CmdLobbyDeleteFriend:
				a.mFriends.Remove(_r.ReadInt32());
				break;
			case EnumRpc.CmdLobbyGetFriendInfo:
				CmdLobbyGetFriendInfo(a, _r);
				break;
			case EnumRpc.CmdLobbyGameWaitStart:
				CmdLobbyGameWaitStart(a, _r);
				break;
			case EnumRpc.CmdLobbyGameWaitStop:
				CmdLobbyGameWaitStop(a);
				break;
			case EnumRpc.CmdLobbyGameWaitCheck:
				CmdLobbyGameWaitCheck(a, _r);
				break;
			case EnumRpc.CmdLobbyGameReady:
				CmdLobbyGameReady(a);
				break;
			case EnumRpc.CmdLobbyGetInvites:
				CmdLobbyGetInvites(a);
				break;
			case EnumRpc.CmdLobbyGameWithFriendsWait:
				CmdLobbyGameWithFriendsWait(a, _r);
				break;
			case EnumRpc.CmdLobbyGameWithFriendsCancel:
				CmdLobbyGameWithFriendsCancel(a, _r);
				break;
			case EnumRpc.CmdLobbyGetEventReward:
				CmdLobbyGetEventReward(a, _r);
				break;
			case EnumRpc.CmdLobbyTournamentStart:
				CmdLobbyTournamentStart(a);
				break;
			case EnumRpc.CmdLobbyCheckTournament:
				CmdLobbyCheckTournament(a);
				break;
			case EnumRpc.CmdLobbyTournamentInfo:
				CmdLobbyTournamentInfo(a, _r);
				break;
			case EnumRpc.CmdLobbyTournamentUsers:
				CmdLobbyTournamentUsers(a, _r);
				break;
			case EnumRpc.CmdLobbyGamesInfo:
				CmdLobbyGamesInfo(a, _r);
				break;
			case EnumRpc.CmdLobbyReport:
				Console.WriteLine("Report from " + a.mUserId + ": " + _r.ReadString());
				SendBadCommand(a.mSession, EnumWordsId.REPORT_OK);
				break;
			case EnumRpc.CmdLobbyCheckVip:
				CmdLobbyCheckVip(a);
				break;
			case EnumRpc.CmdLobbyProcessPurchase:
				SendBadCommand(a.mSession, EnumWordsId.PURCHASE_NOT_COMPLETE);	// no receipt is taken
				break;
			}
		}

		// 986 -> 987: no VIP is granted here, so an empty hash and no parameters
		private void CmdLobbyCheckVip(LobbyAccount _a)
		{
			NetworkWriter w = Begin(EnumRpc.RpcLobbyCheckVip);
			w.Write(string.Empty);
			w.Write(string.Empty);
			Send(_a.mSession);
		}

		//------------------------------------------------------------
		// sign-in
		//------------------------------------------------------------
		// 900: with the saved account (phase 2), as a guest (3), through a sign-in service (1 google, 4 vk, 5 ok, 6 and 7 fb)
		private void CmdLobbyUserInfo(LobbySession _session, NetworkReader _r)
		{
			int version = _r.ReadInt32();
			int phase = _r.ReadInt32();
			string token = _r.ReadString();
			string id = phase == 1 ? _r.ReadString() : phase >= 5 ? _r.ReadInt64().ToString() : _r.ReadInt32().ToString();
			_r.ReadString();								// the device id
			int langId = _r.ReadInt32();
			if (version != NetworkableConfig.Version)
			{
				SendBadCommand(_session, EnumWordsId.ERROR_BAD_VERSION);
				return;
			}

			LobbyAccount a;
			if (phase == 2 || phase == 3)
			{
				a = FindAccount(int.Parse(id));
				if (a != null && a.mPass != token)
				{
					a = null;
				}
				if (phase == 3 && id == "0")
				{
					a = NewAccount();
				}
			}
			else
			{
				// no sign-in service to ask here: a token is taken as it comes
				a = FindLinked(phase, id);
				if (a == null && !string.IsNullOrEmpty(token))
				{
					a = NewAccount();
					Link(a, phase, id);
				}
			}
			if (a == null)
			{
				Begin(EnumRpc.RpcLobbyBadLogin).Write(phase);
				Send(_session);
				return;
			}
			a.mLangId = langId;
			SignIn(_session, a, phase);
		}

		// 946: links the signed account with a sign-in service (1 google, 4 vk, 5 ok, 7 fb), or signs in
		// the account already linked with it
		private void CmdLobbySignAccount(LobbyAccount _a, NetworkReader _r)
		{
			int app = _r.ReadInt32();
			string token = _r.ReadString();
			string id = app == 1 ? _r.ReadString() : app == 7 ? _r.ReadInt64().ToString() : _r.ReadInt32().ToString();
			_r.ReadString();								// the device id
			_r.ReadInt32();									// the language
			if (string.IsNullOrEmpty(token))
			{
				Begin(EnumRpc.RpcLobbyBadLogin).Write(0);
				Send(_a.mSession);
				return;
			}
			LobbyAccount a = FindLinked(app, id);
			if (a == null)
			{
				a = _a;
				Link(a, app, id);
			}
			a.mLangId = _a.mLangId;
			SignIn(_a.mSession, a, 0);
		}

		private void SignIn(LobbySession _session, LobbyAccount _a, int _phase)
		{
			if (_session.mAccount != null && _session.mAccount != _a)
			{
				SignOut(_session.mAccount);
			}
			if (_a.mSession != null && _a.mSession != _session)
			{
				Begin(EnumRpc.RpcLobbyDisconnected);		// signed in elsewhere
				Send(_a.mSession);
				_a.mSession.mAccount = null;
			}
			_a.mSession = _session;
			_session.mAccount = _a;

			NetworkWriter w = Begin(EnumRpc.RpcLobbyUserInfo);
			w.Write(_a.mUserId);
			w.Write(_a.mIdInArray);
			w.Write(_a.mFlags);
			w.Write(_a.mLangId);
			w.Write(_a.mNickName);
			w.Write(_a.mAvatarUrl);
			w.Write(_a.mEmail);
			w.Write(Relative(0));							// VIP time: none is granted here
			w.Write(_a.mTickets);
			w.Write(_a.mIsInviteOnlyFromFriends);
			w.Write(_a.mIdVk);
			w.Write(_a.mLevel);
			w.Write(_a.mLevelScore);
			w.Write(_a.mChips);
			w.Write(Relative(_a.mDayChipsTime));
			w.Write(Relative(_a.mLevelChipsTime));
			w.Write(Relative(_a.mRandomGameChipsTime));
			w.Write(Relative(_a.mTicketsTime));
			w.Write(_a.mTournamentId);
			w.Write(_a.mTournamentScore);
			w.Write(_a.mTournamentStars);
			w.Write(_a.mTournamentStarsId);
			w.Write(_a.mTournamentGameCount);
			w.Write(_a.mTournamentGameWins);
			w.Write(_a.mGameCount);
			w.Write(_a.mGameWins);
			w.Write(_a.mGameSurrendered);
			w.Write(_a.mTournaments);
			w.Write(Relative(0));							// the ads event: no ads here
			w.Write(_a.mRemindFlags);
			w.Write(_a.mIdOk);
			w.Write(_a.mIdFb);
			w.Write(0);										// friends invited: no invitation rewards here
			w.Write(_a.mOptions != null);
			if (_a.mOptions != null)
			{
				_a.mOptions.Write(w);
			}
			w.Write(mTournamentId);
			w.Write(Relative(TimeConverter.SecondsCurWeek()));
			w.Write((_a.mFlags & UserInfo.FLAG_TOURNAMENT_END) != 0);
			w.Write(_phase);
			w.Write(_a.mPass);
			w.Write(string.Empty);							// no message for the user
			bool isInGame = _a.mGame != null && _a.mGame.mIsStarted;
			w.Write(isInGame);
			if (isInGame)
			{
				w.Write(false);								// not an invitation: the game is prepared
				WriteGamePrepare(w, _a.mGame);
			}
			Send(_session);
			_a.mFlags &= ~UserInfo.FLAG_TOURNAMENT_END;		// told

			SendDominoesInfo(_session);
		}

		private void SignOut(LobbyAccount _a)
		{
			_a.mSession.mAccount = null;
			_a.mSession = null;
			_a.mLastVisit = Now();
			LeaveWait(_a);
		}

		private LobbyAccount NewAccount()
		{
			LobbyAccount a = new LobbyAccount();
			a.mIdInArray = mAccounts.Count;
			a.mUserId = NetworkableConfig.UserMinId + 1 + a.mIdInArray;
			a.mPass = Guid.NewGuid().ToString("N");
			a.mLevel = 1;
			a.mChips = sStartChips;
			a.mTickets = sStartTickets;
			mAccounts.Add(a);
			return a;
		}

		private LobbyAccount FindAccount(int _userId)
		{
			int i = _userId - NetworkableConfig.UserMinId - 1;
			return i >= 0 && i < mAccounts.Count ? mAccounts[i] : null;
		}

		private static int GetLinkFlag(int _app)
		{
			return _app == 1 ? UserInfo.FLAG_LINK_WITH_GOOGLE : _app == 4 ? UserInfo.FLAG_LINK_WITH_VK :
				_app == 5 ? UserInfo.FLAG_LINK_WITH_OK : UserInfo.FLAG_LINK_WITH_FB;
		}

		private static string GetLinkedId(LobbyAccount _a, int _app)
		{
			return _app == 1 ? _a.mIdGoogle : _app == 4 ? _a.mIdVk.ToString() : _app == 5 ? _a.mIdOk.ToString() : _a.mIdFb.ToString();
		}

		private LobbyAccount FindLinked(int _app, string _id)
		{
			return mAccounts.Find(a => (a.mFlags & GetLinkFlag(_app)) != 0 && GetLinkedId(a, _app) == _id);
		}

		private void Link(LobbyAccount _a, int _app, string _id)
		{
			_a.mFlags |= GetLinkFlag(_app);
			if (_app == 1)
			{
				_a.mIdGoogle = _id;
			}
			else if (_app == 4)
			{
				_a.mIdVk = int.Parse(_id);
			}
			else if (_app == 5)
			{
				_a.mIdOk = long.Parse(_id);
			}
			else
			{
				_a.mIdFb = long.Parse(_id);
			}
		}

		// 928: the name, avatar and e-mail of a sign-in service (empty: unchanged)
		private void CmdLobbyUpdateUserInfo(LobbyAccount _a, NetworkReader _r)
		{
			string nickName = _r.ReadString();
			string avatarUrl = _r.ReadString();
			string email = _r.ReadString();
			if (!string.IsNullOrEmpty(nickName))
			{
				_a.mNickName = nickName;
			}
			if (!string.IsNullOrEmpty(avatarUrl))
			{
				_a.mAvatarUrl = avatarUrl;
			}
			if (!string.IsNullOrEmpty(email))
			{
				_a.mEmail = email;
			}
		}

		// 975
		private void CmdLobbyEventRemind(LobbyAccount _a, NetworkReader _r)
		{
			int bit = 1 << _r.ReadInt32();
			_a.mRemindFlags = _r.ReadBoolean() ? _a.mRemindFlags & ~bit : _a.mRemindFlags | bit;
		}

		//------------------------------------------------------------
		// lobby info, friends
		//------------------------------------------------------------
		// 934 -> 911 (online friends, online users) and 989
		private void CmdLobbyUpdateInfo(LobbyAccount _a)
		{
			int online = 0;
			int friends = 0;
			foreach (LobbyAccount a in mAccounts)
			{
				if (a.mSession != null)
				{
					online++;
					if (_a.mFriends.Contains(a.mUserId))
					{
						friends++;
					}
				}
			}
			NetworkWriter w = Begin(EnumRpc.RpcLobbyUpdateInfo);
			w.Write(friends);
			w.Write(online);
			Send(_a.mSession);

			SendDominoesInfo(_a.mSession);
		}

		// 989: by game type: the mean wait, the players in games, the players waiting
		private void SendDominoesInfo(LobbySession _session)
		{
			int[] played = new int[mPatterns.Length];
			int[] waiting = new int[mPatterns.Length];
			foreach (LobbyAccount a in mAccounts)
			{
				if (a.mGame != null && a.mGame.mIsStarted)
				{
					played[a.mGame.mType]++;
				}
				if (a.mWaitType >= 0)
				{
					waiting[a.mWaitType]++;
				}
			}
			NetworkWriter w = Begin(EnumRpc.RpcLobbyDominoesInfo);
			for (int i = 0; i < mPatterns.Length; i++)
			{
				w.Write(mWaitTimes[i]);
				w.Write(played[i]);
				w.Write(waiting[i]);
			}
			Send(_session);
		}

		// 935 -> 915
		private void CmdLobbyFriendsOnlineStatus(LobbyAccount _a, NetworkReader _r)
		{
			int id = _r.ReadInt32();
			LobbyAccount friend = FindAccount(id) ?? sNoAccount;
			NetworkWriter w = Begin(EnumRpc.RpcLobbyFriendsOnlineStatus);
			w.Write(id);
			w.Write(friend.mSession != null);
			w.Write(GetLastVisit(friend));
			Send(_a.mSession);
		}

		// 938 -> 914
		private void CmdLobbyGetFriends(LobbyAccount _a)
		{
			NetworkWriter w = Begin(EnumRpc.RpcLobbyFriends);
			w.Write(_a.mFriends.Count);
			foreach (int id in _a.mFriends)
			{
				w.Write(id);
			}
			Send(_a.mSession);
		}

		// 939 -> 916, or not found
		private void CmdLobbyFindFriend(LobbyAccount _a, NetworkReader _r)
		{
			int id = _r.ReadInt32();
			if (FindAccount(id) == null)
			{
				SendBadCommand(_a.mSession, EnumWordsId.EERROR_FRIEND_NOT_FOUND);
				return;
			}
			WritePlayerInfo(Begin(EnumRpc.RpcLobbyFindFriend), id);
			Send(_a.mSession);
		}

		// 940
		private void CmdLobbyAddFriend(LobbyAccount _a, NetworkReader _r)
		{
			int id = _r.ReadInt32();
			if (FindAccount(id) != null && id != _a.mUserId && !_a.mFriends.Contains(id))
			{
				_a.mFriends.Add(id);
			}
		}

		// 945 -> 922: the player as 916 has it
		private void CmdLobbyGetFriendInfo(LobbyAccount _a, NetworkReader _r)
		{
			int id = _r.ReadInt32();
			NetworkWriter w = Begin(EnumRpc.RpcLobbyFriendInfo);
			WritePlayerInfo(w, id);
			Send(_a.mSession);
		}

		// the layout of PlayerInfo.Read with its id (916, 922)
		private void WritePlayerInfo(NetworkWriter _w, int _userId)
		{
			LobbyAccount a = FindAccount(_userId) ?? sNoAccount;
			_w.Write(_userId);
			_w.Write(a.mNickName);
			_w.Write(Relative(0));							// VIP time: none is granted here
			_w.Write(a.mAvatarUrl);
			_w.Write(a.mTournamentStars);
			_w.Write(a.mSession != null);
			_w.Write(GetLastVisit(a));
			_w.Write(a.mLevel);
		}

		// seconds since the last visit (0: online or never seen)
		private static int GetLastVisit(LobbyAccount _a)
		{
			return _a.mSession != null || _a.mLastVisit == 0 ? 0 : Now() - _a.mLastVisit;
		}

		//------------------------------------------------------------
		// waits and games
		//------------------------------------------------------------
		// 929: waits for a random game (906), or makes a game with the friends given (917, 919; 918 to them)
		private void CmdLobbyGameWaitStart(LobbyAccount _a, NetworkReader _r)
		{
			bool isFree = _r.ReadBoolean();
			bool isAds = _r.ReadBoolean();
			int type = _r.ReadInt32();
			int[] friendIds = null;
			if (_r.ReadBoolean())
			{
				friendIds = new int[mPatterns[type].mNumPlayers - 1];
				for (int i = 0; i < friendIds.Length; i++)
				{
					friendIds[i] = _r.ReadInt32();
				}
			}
			LeaveWait(_a);
			EnumWordsId error = CheckGamePay(_a, isFree, isAds);
			if (error != EnumWordsId.NONE)
			{
				SendBadCommand(_a.mSession, error);
				return;
			}

			if (friendIds == null)
			{
				_a.mWaitType = type;
				_a.mWaitStart = Now();
				_a.mWaitIsFree = isFree;
				mWaits.Add(_a);
				if (!StartRandomGame(type, null))
				{
					SendGameWaitStart(_a);
				}
				return;
			}

			LobbyGame game = new LobbyGame(mNextGameId, type, friendIds.Length + 1, true);
			game.mUserIds[0] = _a.mUserId;
			game.mIsFree[0] = isFree;
			game.mIsReady[0] = true;
			for (int i = 0; i < friendIds.Length; i++)
			{
				LobbyAccount friend = FindAccount(friendIds[i]);
				if (friend == null || friend == _a)
				{
					SendBadCommand(_a.mSession, EnumWordsId.ERROR_BAD_FRIEND_ID);
					return;
				}
				if (friend.mIsInviteOnlyFromFriends && !friend.mFriends.Contains(_a.mUserId))
				{
					SendGameWithFriendsCancel(_a.mSession, true, friend.mUserId);
					return;
				}
				game.mUserIds[i + 1] = friend.mUserId;
			}
			mNextGameId++;
			mGames[game.mId] = game;
			_a.mGame = game;
			WriteGameInvite(Begin(EnumRpc.RpcLobbyInviteToGame), game);
			Send(_a.mSession);
			SendWaitGameWithFriends(game, _a.mUserId);
			for (int i = 1; i < game.mUserIds.Length; i++)
			{
				Begin(EnumRpc.RpcLobbyHasInviteToGame).Write(true);
				Send(FindAccount(game.mUserIds[i]).mSession);
			}
		}

		private static EnumWordsId CheckGamePay(LobbyAccount _a, bool _isFree, bool _isAds)
		{
			if (_isAds)
			{
				return EnumWordsId.ERROR_ADS_NOT_VIEWED;	// no ads here
			}
			if (_isFree)
			{
				return _a.mTickets > 0 ? EnumWordsId.NONE : EnumWordsId.ERROR_NO_TICKETS;
			}
			return _a.mChips >= NetworkableConfig.GameCost ? EnumWordsId.NONE : EnumWordsId.ERROR_NO_CHIPS;
		}

		// 906: the players waiting for the type, the seconds left of the mean wait
		private void SendGameWaitStart(LobbyAccount _a)
		{
			NetworkWriter w = Begin(EnumRpc.RpcLobbyGameStartWait);
			w.Write(mWaits.FindAll(a => a.mWaitType == _a.mWaitType).Count);
			w.Write(Math.Max(0, mWaitTimes[_a.mWaitType] - (Now() - _a.mWaitStart)));
			Send(_a.mSession);
		}

		// 930 -> 907
		private void CmdLobbyGameWaitStop(LobbyAccount _a)
		{
			if (_a.mWaitType < 0)
			{
				return;
			}
			LeaveWait(_a);
			Begin(EnumRpc.RpcLobbyGameStopWait);
			Send(_a.mSession);
		}

		// 931: still waiting -> 906, or the game starts now with bots in the free seats
		private void CmdLobbyGameWaitCheck(LobbyAccount _a, NetworkReader _r)
		{
			bool isPlayWithBot = _r.ReadBoolean();
			if (_a.mWaitType < 0)
			{
				return;
			}
			if (isPlayWithBot)
			{
				StartRandomGame(_a.mWaitType, _a);
			}
			else
			{
				SendGameWaitStart(_a);
			}
		}

		// starts a random game of _type when enough players wait for it, or at once for _withBots
		// with the others waiting and bots (negative ids) in the free seats
		private bool StartRandomGame(int _type, LobbyAccount _withBots)
		{
			int numPlayers = mPatterns[_type].mNumPlayers;
			List<LobbyAccount> players = mWaits.FindAll(a => a.mWaitType == _type);
			if (_withBots != null)
			{
				players.Remove(_withBots);
				players.Insert(0, _withBots);
			}
			else if (players.Count < numPlayers)
			{
				return false;
			}
			LobbyGame game = new LobbyGame(mNextGameId++, _type, numPlayers, false);
			for (int i = 0; i < numPlayers; i++)
			{
				if (i < players.Count)
				{
					game.mUserIds[i] = players[i].mUserId;
					game.mIsFree[i] = players[i].mWaitIsFree;
				}
				else
				{
					game.mUserIds[i] = -(i + 1);
				}
			}
			mGames[game.mId] = game;
			StartGame(game);
			return true;
		}

		// the seats are final: each player pays (a ticket or chips) and gets 905
		private void StartGame(LobbyGame _game)
		{
			int now = Now();
			_game.mIsStarted = true;
			_game.mStartTime = now;
			for (int i = 0; i < _game.mUserIds.Length; i++)
			{
				LobbyAccount a = FindAccount(_game.mUserIds[i]);
				if (a == null)
				{
					continue;
				}
				if (a.mWaitType >= 0)
				{
					mWaitTimes[_game.mType] = Math.Min((mWaitTimes[_game.mType] + now - a.mWaitStart) / 2, 1201);
					mWaits.Remove(a);
					a.mWaitType = -1;
				}
				if (_game.mIsFree[i])
				{
					a.mTickets = Math.Max(0, a.mTickets - 1);
				}
				else
				{
					a.mChips = Math.Max(0, a.mChips - NetworkableConfig.GameCost);
				}
				a.mGame = _game;
				WriteGamePrepare(Begin(EnumRpc.RpcLobbyGamePrepare), _game);
				Send(a.mSession);
			}
		}

		// the layout of ConnectionLobbyClient.PrepareToGame (905, 904)
		private static void WriteGamePrepare(NetworkWriter _w, LobbyGame _game)
		{
			_w.Write(_game.mType);
			_w.Write(_game.mIsWithFriends);					// the client keeps it as GameDominoClient's with-friends flag
			_w.Write(_game.mId);							// kept as the id in the lobby
			_w.Write(_game.mSecure);						// kept as the lobby secure
			for (int i = 0; i < _game.mUserIds.Length; i++)
			{
				_w.Write(_game.mUserIds[i]);
				_w.Write(_game.mIsFree[i]);
			}
		}

		// the layout of ConnectionLobbyClient.InviteToGame (917)
		private static void WriteGameInvite(NetworkWriter _w, LobbyGame _game)
		{
			_w.Write(_game.mType);
			_w.Write(_game.mId);
			_w.Write(_game.mSecure);
			for (int i = 0; i < _game.mUserIds.Length; i++)
			{
				_w.Write(_game.mUserIds[i]);
				_w.Write(_game.mIsReady[i]);
			}
		}

		// 932 -> 909: where the game server plays the game
		private void CmdLobbyGameReady(LobbyAccount _a)
		{
			if (_a.mGame == null || !_a.mGame.mIsStarted)
			{
				return;
			}
			NetworkWriter w = Begin(EnumRpc.RpcLobbyHandover);
			w.Write(_a.mGame.mHash);
			w.Write(_a.mGame.mIdInGameServer);
			w.Write(sGameServerHost);
			Send(_a.mSession);
		}

		// 942 -> 917 with a game with friends that waits for the player, or 918 none
		private void CmdLobbyGetInvites(LobbyAccount _a)
		{
			foreach (LobbyGame game in mGames.Values)
			{
				int seat = game.mIsStarted ? -1 : game.GetSeat(_a.mUserId);
				if (seat >= 0 && !game.mIsReady[seat])
				{
					WriteGameInvite(Begin(EnumRpc.RpcLobbyInviteToGame), game);
					Send(_a.mSession);
					return;
				}
			}
			Begin(EnumRpc.RpcLobbyHasInviteToGame).Write(false);
			Send(_a.mSession);
		}

		// 943: accepts the game with friends -> 919 to its players ready; all ready: 905
		private void CmdLobbyGameWithFriendsWait(LobbyAccount _a, NetworkReader _r)
		{
			bool isFree = _r.ReadBoolean();
			bool isAds = _r.ReadBoolean();
			LobbyGame game = FindGameWithFriends(_r.ReadInt32(), _r.ReadInt32(), _a);
			if (game == null)
			{
				SendBadCommand(_a.mSession, EnumWordsId.ERROR_BAD_GAME);
				return;
			}
			EnumWordsId error = CheckGamePay(_a, isFree, isAds);
			if (error != EnumWordsId.NONE)
			{
				SendBadCommand(_a.mSession, error);
				return;
			}
			if (_a.mGame != game)
			{
				LeaveWait(_a);
			}
			int seat = game.GetSeat(_a.mUserId);
			game.mIsReady[seat] = true;
			game.mIsFree[seat] = isFree;
			_a.mGame = game;
			SendWaitGameWithFriends(game, _a.mUserId);
			if (Array.TrueForAll(game.mIsReady, isReady => isReady))
			{
				StartGame(game);
			}
		}

		// 944: cancels the game with friends -> 920 to its other players online and to the canceller
		private void CmdLobbyGameWithFriendsCancel(LobbyAccount _a, NetworkReader _r)
		{
			LobbyGame game = FindGameWithFriends(_r.ReadInt32(), _r.ReadInt32(), _a);
			if (game != null)
			{
				CancelGame(game, _a.mUserId);
			}
			SendGameWithFriendsCancel(_a.mSession, false, _a.mUserId);
		}

		private LobbyGame FindGameWithFriends(int _id, int _secure, LobbyAccount _a)
		{
			LobbyGame game;
			return mGames.TryGetValue(_id, out game) && game.mSecure == _secure && !game.mIsStarted && game.GetSeat(_a.mUserId) >= 0 ? game : null;
		}

		// 919 to the players ready
		private void SendWaitGameWithFriends(LobbyGame _game, int _userId)
		{
			foreach (int id in _game.mUserIds)
			{
				LobbyAccount a = FindAccount(id);
				if (a.mGame == _game)
				{
					Begin(EnumRpc.RpcLobbyWaitGameWithFriends).Write(_userId);
					Send(a.mSession);
				}
			}
		}

		private void SendGameWithFriendsCancel(LobbySession _session, bool _isOnlyFriends, int _cancellerId)
		{
			NetworkWriter w = Begin(EnumRpc.RpcLobbyCancelGameWithFriends);
			w.Write(_isOnlyFriends);
			w.Write(_cancellerId);
			Send(_session);
		}

		// ends a game with friends before its start: 920 to the other players online, accepted or still invited
		// (not those in another game or a random wait)
		private void CancelGame(LobbyGame _game, int _cancellerId)
		{
			mGames.Remove(_game.mId);
			foreach (int id in _game.mUserIds)
			{
				LobbyAccount a = FindAccount(id);
				if (a.mGame == _game)
				{
					a.mGame = null;
				}
				if (id != _cancellerId && a.mGame == null && a.mWaitType < 0)
				{
					SendGameWithFriendsCancel(a.mSession, false, _cancellerId);
				}
			}
		}

		// leaves the random wait, and the game with friends not yet started
		private void LeaveWait(LobbyAccount _a)
		{
			if (_a.mWaitType >= 0)
			{
				mWaits.Remove(_a);
				_a.mWaitType = -1;
			}
			if (_a.mGame != null && !_a.mGame.mIsStarted)
			{
				CancelGame(_a.mGame, _a.mUserId);
			}
		}

		// the results of a game, as the client counts them (UserInfoClient.GameEnd)
		private void AddGameResult(LobbyAccount _a, LobbyGame _game, bool _isWin, bool _isPaid, bool _isAwake)
		{
			_a.mGameCount++;
			if (_isWin)
			{
				_a.mGameWins++;
			}
			if (_game.mIsWithFriends || !mPatterns[_game.mType].mIsTournament || !_isAwake)
			{
				return;
			}
			if (_a.mRandomGameChipsTime < Now())
			{
				_a.mFlags |= UserInfo.FLAG_RANDOM_GAME_PLAYED;
			}
			if (_a.mTournamentId == mTournamentId)
			{
				_a.mTournamentScore += _isWin ? 10 : 3;
				_a.mTournamentGameCount++;
				if (_isWin)
				{
					_a.mTournamentGameWins++;
				}
			}
			if (_isWin && _isPaid)
			{
				_a.mChips += NetworkableConfig.GameChipsReward;
			}
			_a.mLevelScore += _isWin ? NetworkableConfig.LevelScoreWinner : NetworkableConfig.LevelScoreLooser;
			float nextLevelScore = NetworkableConfig.GetNextLevelScore(_a.mLevel);
			if (_a.mLevelScore >= nextLevelScore)
			{
				_a.mLevel++;
				_a.mLevelScore -= nextLevelScore;
				_a.mLevelChipsTime = 0;
			}
		}

		private static void AddGameInfo(LobbyAccount _a, LobbyGame _game, int _duration, int _flags, bool _isFirstWin)
		{
			LobbyGameInfo info = new LobbyGameInfo();
			info.mGame = _game;
			info.mDuration = _duration;
			info.mFlags = _flags;
			info.mIsFirstWin = _isFirstWin;
			_a.mGames.Add(info);
		}

		// 984 -> 985: older games than the id given (-1: from the newest), newest first, or the newer ones
		private void CmdLobbyGamesInfo(LobbyAccount _a, NetworkReader _r)
		{
			int id = _r.ReadInt32();
			bool isAsc = _r.ReadBoolean();
			List<LobbyGameInfo> games = _a.mGames.FindAll(g => isAsc ? id < 0 || g.mGame.mId < id : g.mGame.mId > id);
			if (isAsc)
			{
				games.Reverse();
			}
			NetworkWriter w = Begin(EnumRpc.RpcLobbyGamesInfo);
			for (int i = 0; i < games.Count && i < sGamesPerTime; i++)
			{
				LobbyGameInfo info = games[i];
				w.Write(info.mGame.mId);
				w.Write(info.mDuration);
				w.Write(info.mGame.mStartTime);				// the client reads this one as a date
				w.Write(info.mGame.mType);
				w.Write(info.mFlags);
				w.Write(info.mIsFirstWin);
				for (int seat = 0; seat < NetworkableConfig.MaxPlayerCount; seat++)
				{
					w.Write(seat < info.mGame.mUserIds.Length ? info.mGame.mUserIds[seat] : 0);
				}
			}
			w.Write(-1);
			Send(_a.mSession);
		}

		//------------------------------------------------------------
		// event rewards
		//------------------------------------------------------------
		// 973 -> 974 (the event, the chips or tickets now), when the reward is due
		private void CmdLobbyGetEventReward(LobbyAccount _a, NetworkReader _r)
		{
			int type = _r.ReadInt32();
			int now = Now();
			switch ((EnumEventType)type)
			{
			case EnumEventType.DAY_CHIPS:
				if (_a.mDayChipsTime > now)
				{
					return;
				}
				_a.mChips += 100;
				_a.mDayChipsTime = now + TimeConverter.SecondsInDay;
				break;
			case EnumEventType.LEVEL_CHIPS:
				if (_a.mLevelChipsTime > now)
				{
					return;
				}
				_a.mChips += _a.mLevel * 5;
				_a.mLevelChipsTime = now + TimeConverter.SecondsInDay;
				break;
			case EnumEventType.RANDOM_GAME:
				if (_a.mRandomGameChipsTime > now || (_a.mFlags & UserInfo.FLAG_RANDOM_GAME_PLAYED) == 0)
				{
					return;
				}
				_a.mChips += 100;
				_a.mRandomGameChipsTime = now + TimeConverter.SecondsInDay;
				break;
			case EnumEventType.TICKETS:
				if (_a.mTicketsTime > now || _a.mTournamentStarsId != mTournamentId || _a.mTournamentStars == 0)
				{
					return;
				}
				_a.mTickets += _a.mTournamentStars;
				_a.mTicketsTime = now + TimeConverter.SecondsInDay;
				break;
			case EnumEventType.LINK_WITH_GOOGLE:
			case EnumEventType.LINK_WITH_VK:
			case EnumEventType.LINK_WITH_OK:
			case EnumEventType.LINK_WITH_FB:
				int linkFlag = type == 4 ? UserInfo.FLAG_LINK_WITH_GOOGLE : type == 5 ? UserInfo.FLAG_LINK_WITH_VK :
					type == 8 ? UserInfo.FLAG_LINK_WITH_OK : UserInfo.FLAG_LINK_WITH_FB;
				int rewardFlag = type == 4 ? UserInfo.FLAG_REWARD_GOOGLE : type == 5 ? UserInfo.FLAG_REWARD_VK :
					type == 8 ? UserInfo.FLAG_REWARD_OK : UserInfo.FLAG_REWARD_FB;
				if ((_a.mFlags & linkFlag) == 0 || (_a.mFlags & rewardFlag) != 0)
				{
					return;
				}
				_a.mChips += 200;
				_a.mFlags |= rewardFlag;
				break;
			case EnumEventType.STARS_TO_VIP:
				SendBadCommand(_a.mSession, EnumWordsId.PURCHASE_NOT_COMPLETE);	// the stars would buy VIP: none is granted here
				return;
			default:
				return;
			}
			NetworkWriter w = Begin(EnumRpc.RpcLobbyGetEventReward);
			w.Write(type);
			w.Write(type == (int)EnumEventType.TICKETS ? _a.mTickets : _a.mChips);
			Send(_a.mSession);
		}

		//------------------------------------------------------------
		// tournaments: one a week, from Monday
		//------------------------------------------------------------
		private static int GetTournamentId()
		{
			return TimeConverter.SecondsCurWeek() / TimeConverter.SecondsInWeek + 1;
		}

		// a new week: the tournament ends, its players get their stars for the next one
		private void CheckTournament()
		{
			int id = GetTournamentId();
			if (id == mTournamentId)
			{
				return;
			}
			List<LobbyTournamentUser> users = GetTournamentUsers(mTournamentId);
			float[] levels = new float[NetworkableConfig.TournamentParams.Length];
			NetworkableConfig.SetupPrevTournament(users.Count > 0 ? users[0].mScore : 0, ref levels);
			foreach (LobbyTournamentUser user in users)
			{
				LobbyAccount a = FindAccount(user.mUserId);
				a.mTournamentStars = NetworkableConfig.GetTournamentStars(user.mScore, levels);
				a.mTournamentStarsId = id;
				a.mFlags |= UserInfo.FLAG_TOURNAMENT_END;
			}
			mPrevTournamentId = mTournamentId;
			mPrevTournament = users;
			mTournamentId = id;
		}

		// the table of the current or the previous tournament, best first
		private List<LobbyTournamentUser> GetTournamentUsers(int _id)
		{
			if (_id != mTournamentId)
			{
				return _id == mPrevTournamentId && mPrevTournament != null ? mPrevTournament : new List<LobbyTournamentUser>();
			}
			List<LobbyTournamentUser> users = new List<LobbyTournamentUser>();
			foreach (LobbyAccount a in mAccounts)
			{
				if (a.mTournamentId == _id)
				{
					LobbyTournamentUser user = new LobbyTournamentUser();
					user.mUserId = a.mUserId;
					user.mName = a.mNickName;
					user.mScore = a.mTournamentScore;
					user.mGameCount = a.mTournamentGameCount;
					user.mGameWins = a.mTournamentGameWins;
					users.Add(user);
				}
			}
			users.Sort((x, y) => y.mScore.CompareTo(x.mScore));
			return users;
		}

		// 976 -> 977 (the tournament, the chips left)
		private void CmdLobbyTournamentStart(LobbyAccount _a)
		{
			if (_a.mTournamentId == mTournamentId)
			{
				SendBadCommand(_a.mSession, EnumWordsId.ERROR_ALREADY_IN_TOURNAMENT);
				return;
			}
			if (_a.mChips < NetworkableConfig.TournamentCost)
			{
				SendBadCommand(_a.mSession, EnumWordsId.ERROR_NO_CHIPS);
				return;
			}
			_a.mChips -= NetworkableConfig.TournamentCost;
			_a.mTournamentId = mTournamentId;
			_a.mTournamentScore = _a.mUserId * NetworkableConfig.TournamentStartScoreParam;
			_a.mTournamentGameCount = 0;
			_a.mTournamentGameWins = 0;
			_a.mTournaments++;
			NetworkWriter w = Begin(EnumRpc.RpcLobbyTournamentStart);
			w.Write(mTournamentId);
			w.Write(_a.mChips);
			Send(_a.mSession);
		}

		// 978 -> 979 (the current tournament; the end of the player's one with its stars)
		private void CmdLobbyCheckTournament(LobbyAccount _a)
		{
			bool isEnd = (_a.mFlags & UserInfo.FLAG_TOURNAMENT_END) != 0;
			NetworkWriter w = Begin(EnumRpc.RpcLobbyCheckTournament);
			w.Write(mTournamentId);
			w.Write(isEnd);
			if (isEnd)
			{
				w.Write(_a.mTournamentStars);
				w.Write(_a.mTournamentStarsId);
				_a.mFlags &= ~UserInfo.FLAG_TOURNAMENT_END;
			}
			Send(_a.mSession);
		}

		// 980 -> 981 (the current or previous tournament: players, best score, the player's place and results)
		private void CmdLobbyTournamentInfo(LobbyAccount _a, NetworkReader _r)
		{
			bool isCur = _r.ReadBoolean();
			int id = isCur ? mTournamentId : mPrevTournamentId;
			List<LobbyTournamentUser> users = GetTournamentUsers(id);
			int place = users.FindIndex(user => user.mUserId == _a.mUserId);
			NetworkWriter w = Begin(EnumRpc.RpcLobbyTournamentInfo);
			w.Write(isCur);
			w.Write(id);
			w.Write(users.Count);
			w.Write(users.Count > 0 ? users[0].mScore : 0f);
			w.Write(place + 1);
			w.Write(place < 0 ? -1f : users[place].mScore);
			w.Write(place < 0 ? 0 : users[place].mGameCount);
			w.Write(place < 0 ? 0 : users[place].mGameWins);
			Send(_a.mSession);
		}

		// 982 -> 983: the next rows down from the score (-2: from the top), or up from it, nearest first
		private void CmdLobbyTournamentUsers(LobbyAccount _a, NetworkReader _r)
		{
			int id = _r.ReadInt32();
			float score = _r.ReadSingle();
			bool isAsc = _r.ReadBoolean();
			List<LobbyTournamentUser> users = GetTournamentUsers(id).FindAll(user => isAsc ? score == -2 || user.mScore < score : user.mScore > score);
			if (!isAsc)
			{
				users.Reverse();
			}
			NetworkWriter w = Begin(EnumRpc.RpcLobbyTournamentUsers);
			w.Write(id);
			w.Write(isAsc);
			for (int i = 0; i < users.Count && i < NetworkableConfig.TournamentUsersPerTime; i++)
			{
				w.Write(users[i].mUserId);
				w.Write(users[i].mName);
				w.Write(false);								// VIP: none here
				w.Write((int)users[i].mScore);
				w.Write(users[i].mGameCount);
				w.Write(users[i].mGameWins);
			}
			w.Write(-1);
			Send(_a.mSession);
		}

		//------------------------------------------------------------
		private static int Now()
		{
			return TimeConverter.SecondsNow();
		}

		private static int Relative(int _time)
		{
			return _time - Now();
		}
	}
}
