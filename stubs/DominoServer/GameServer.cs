// Stand-in for the game's game server: a plain TCP server on 127.0.0.1 (port 8000 + the additional port,
// default 1 as the client's) that plays the games which LobbyServer starts (905, 909). A client names its game
// with UserReady (LobbyServer.FindGame); each game is the project's GameDominoServer, which deals and
// keeps the state, with the project's GameRules playing the bots' seats and scoring. GameDominoServer
// hands its events to the in-process client, so GameServerGame runs the same round loop and writes the
// events in the layouts of src/Assets/Scripts/PuzzleLike/_client/Game/ConnectionGameClient.cs instead.
// A game's end goes back to the lobby (LobbyServer.GameEnd: 910), and so does giving up (923).
// The setting DOMINO_SERVER_FAST=1 runs the games' clock ten times faster (for tests), but for the pause
// between rounds, which keeps its length. A seat's client that joins a game under way gets the game (963).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DOMINO.SERVER.GAME_DOMINO;
using UnityEngine.Networking;

namespace DOMINO.SERVER
{
	//------------------------------------------------------------
	// One online game: GameDominoServer with its seats' connections in place of ConnectionGameOffline.
	public class GameServerGame : GameDominoServer
	{
		public LobbyGame mLobbyGame;
		public NetworkStream[] mStreams = new NetworkStream[4];		// by seat, while its client is connected
		public int mAwakeFlags;
		private int mPlayersCannotStepCount;
		private NetworkWriter mWriter = new NetworkWriter();

		public GameServerGame(LobbyGame _lobbyGame)
		{
			mLobbyGame = _lobbyGame;
			mPattern = GameManager.sGamePatterns[_lobbyGame.mType];
			mLobbyId = _lobbyGame.mId;
			mLobbySecure = _lobbyGame.mSecure;
			mIsWithFriends = _lobbyGame.mIsWithFriends;
			Init();
			for (int i = 0; i < mPattern.mNumPlayers; i++)
			{
				if (_lobbyGame.mUserIds[i] < 0)
				{
					mPlayers[i].InitBot();
					UserReady(i, -1, null);
				}
				else
				{
					mPlayers[i].mUserId = _lobbyGame.mUserIds[i];
				}
			}
		}

		// a seat's client is connected and ready (GamePlayerServer.Ready with a connection); true: all are
		public bool UserReady(GamePlayerServer _player, NetworkStream _stream)
		{
			bool isAllReady = UserReady(_player.mIdInGame, _player.mUserId, null);
			_player.mIsReady = true;
			_player.mIsNotAwake = true;
			mStreams[_player.mIdInGame] = _stream;
			return isAllReady;
		}

		// GameDominoServer.Start, then GameStart to each seat with its hand
		public void StartRound(bool _isGameStart)
		{
			Start(_isGameStart);
			if (mState != EnumGameState.START)
			{
				return;
			}
			mPlayersCannotStepCount = 0;
			for (int i = 0; i < mPattern.mNumPlayers; i++)
			{
				DominoDeck deck = mPlayers[i].mDeck;
				mWriter.StartMessage(EnumNetworkGameMessageCode.GameStart);
				mWriter.Write(mCurPlayer.mIdInGame);
				mWriter.Write(mRules.mStartDominoValue1);
				mWriter.Write(mRules.mStartDominoValue2);
				mWriter.Write((int)mPattern.mGameDominoTimeStepSeveral);
				mWriter.Write(deck.mDominoCount);
				WriteDeck(deck);
				mWriter.Write(_isGameStart);
				Send(i);
			}
		}

		// GameDominoServer.Update with the events sent to the seats; true when a round ended
		public bool UpdateNetwork()
		{
			if (mState == EnumGameState.RETAKE)
			{
				StartRound(true);
				return false;
			}

			if (mState != EnumGameState.START)
			{
				if (mState == EnumGameState.BETWEEN_ROUNDS && GameManager.sMilliseconds > mUpdateEndTime)
				{
					StartRound(false);
				}
				return false;
			}

			if (mUpdateEndTime > GameManager.sMilliseconds && mStepDominoValue1 < 0)
			{
				return false;
			}

			if (mStepDominoValue1 < 0)
			{
				mStepEnd = mRules.GetPlayerStep(mCurPlayer, mPlayers, ref mStepDominoValue1, ref mStepDominoValue2);
				if (mStepEnd < 0)
				{
					mStepDominoValue1 = -1;
					if (mPattern.mIsWithMarket)
					{
						if (mMarketDominosCount > 1 || (mRules.mFisherId > -1 && mMarketDominosCount > 0))
						{
							mMarketDominosCount--;
							DominoPattern market = mMarketDominos[mMarketDominosCount];
							mMarketDominos[mMarketDominosCount] = null;

							mCurPlayer.mDeck.DominoAdd(market);
							mUpdateEndTime = GameManager.sMilliseconds + sPlayerExtraPeriod;
							if (mCurPlayer.mIsNotAwake)
							{
								mCurPlayer.mIsNotAwakeTime = GameManager.sSecondsRelative + 20;
								mUpdateEndTime += mRules.GetPlayerStepTime(mCurPlayer);
							}

							mWriter.StartMessage(EnumNetworkGameMessageCode.PlayerGetMarket);
							mWriter.Write(mCurPlayer.mIdInGame);
							mWriter.Write(market.mValue1);
							mWriter.Write(market.mValue2);
							SendAll();
							return false;
						}

						mPlayersCannotStepCount++;
						if (mPlayersCannotStepCount >= mPattern.mNumPlayers)
						{
							SendRoundEnd(false);
							return true;
						}
					}

					mWriter.StartMessage(EnumNetworkGameMessageCode.PlayerStepCanNot);
					mWriter.Write(mCurPlayer.mIdInGame);
					SendAll();
					StepToNextPlayer();
					return false;
				}

				if (mCurPlayer.mUserId > NetworkableConfig.UserMinId)
				{
					mStepEnd = -1;
					mStepDominoValue1 = -1;
					mStepDominoValue2 = -1;
					mUpdateEndTime = GameManager.sMilliseconds + mPattern.mGameDominoTimeStepSeveral;
					return false;
				}
			}

			mPlayersCannotStepCount = 0;
			mCurPlayer.mDeck.DominoRemove(mStepDominoValue1, mStepDominoValue2);

			int stepValue = 0;
			TableDomino tail;
			if (mRules.PlayerStep(mCurPlayer, mStepDominoValue1, mStepDominoValue2, mStepEnd, ref stepValue, out tail)
				|| (mRules.mFisherId > -1 && !mRules.CheckMarketFish(GetMarketCleftFlags())))
			{
				SendRoundEnd(true, mStepDominoValue1, mStepDominoValue2, stepValue);
				return true;
			}

			mWriter.StartMessage(EnumNetworkGameMessageCode.PlayerStep);
			mWriter.Write(mCurPlayer.mIdInGame);
			mWriter.Write(mStepDominoValue1);
			mWriter.Write(mStepDominoValue2);
			mWriter.Write(mStepEnd);
			mWriter.Write(stepValue);
			mWriter.Write(mCurPlayer.mIsNotAwake || mCurPlayer.mUserId < 0);
			SendAll();

			StepToNextPlayer();
			return false;
		}

		// 963 to a seat whose client joins the game under way, in the layout of GameDominoClient.ReadGameSnap: the state,
		// each seat's domino count (the seat's own hand with it), the rules as their Read takes them, the current seat
		// and its time left
		public void SendSnap(int _seat)
		{
			mWriter.StartMessage(EnumNetworkGameMessageCode.GameSnap);
			mWriter.Write((int)mState);
			for (int i = 0; i < mPattern.mNumPlayers; i++)
			{
				DominoDeck deck = mPlayers[i].mDeck;
				mWriter.Write(deck.mDominoCount);
				if (i == _seat && deck.mDominoCount > 0)
				{
					WriteDeck(deck);
				}
			}
			mWriter.Write(mRules.mTableDominosCount);
			for (int i = 0; i < mRules.mTableDominosCount; i++)
			{
				TableDomino domino = mRules.mTableDominos[i];
				mWriter.Write(domino.mDominoValue1);
				mWriter.Write(domino.mDominoValue2);
				mWriter.Write(domino.mTableEnd);
			}
			if (mRules is GameRules_PHONE_TWO_TEAMS)
			{
				// the cross's id, then each team's score of this round (GetRoundScore adds it to the last round's)
				TableDomino cross = mRules.GetRealCross();
				mWriter.Write(cross == null ? -1 : cross.mIdInArray);
				for (int t = 0; t < 2; t++)
				{
					int recorded, remembered, recordedEnd;
					bool isFish;
					mRules.GetRoundScore(t, out recorded, out remembered);
					mRules.GetRoundEndScore(t, out recordedEnd, out remembered, out isFish);
					mWriter.Write(recorded - recordedEnd);
				}
			}
			mWriter.Write(mRules.mScoreHistoryCount);
			for (int i = 0; i < mRules.mScoreHistoryCount; i++)
			{
				WriteRoundScore(i);
			}
			mWriter.Write(mRules.mStartDominoValue1);
			mWriter.Write(mRules.mStartDominoValue2);
			mWriter.Write(mCurPlayer.mIdInGame);
			mWriter.Write((int)((mUpdateEndTime - GameManager.sMilliseconds) / GameServer.sTimeScale));
			Send(_seat);
		}

		// each team's score of the round _id of the history
		private void WriteRoundScore(int _id)
		{
			for (int t = 0; t < 2; t++)
			{
				RoundScore score = mRules.mTeams[t].mScoreHistory[_id];
				mWriter.Write(score.mIsFish);
				mWriter.Write(score.mScoreRecorded);
				mWriter.Write(score.mScoreRemembered);
			}
		}

		// 988 to the seat that says it is awake again
		public void SendIsNotAwake(int _seat)
		{
			mWriter.StartMessage(EnumNetworkGameMessageCode.GameIsNotAwake);
			Send(_seat);
		}

		//------------------------------------------------------------
		private void StepToNextPlayer()
		{
			mCurPlayer = mPlayers[mPattern.GetNextPlayerId(mCurPlayer.mIdInGame)];
			mStepDominoValue1 = -1;
			mStepEnd = -1;

			mUpdateEndTime = GameManager.sMilliseconds + sPlayerExtraPeriod;
			if (mCurPlayer.mIsNotAwake)
			{
				mUpdateEndTime += mRules.GetPlayerStepTime(mCurPlayer);
			}
		}

		// the doubles still in the market (GameDominoServer keeps them as it takes from the market)
		private bool[] GetMarketCleftFlags()
		{
			bool[] flags = new bool[DominoPattern.sDominoValueCount];
			for (int i = 0; i < mMarketDominosCount; i++)
			{
				if (mMarketDominos[i].mIsCleft)
				{
					flags[mMarketDominos[i].mValue1] = true;
				}
			}
			return flags;
		}

		// GameDominoServer.SendRoundEnd in the layout of ConnectionGameClient.RpcGameRoundEnd
		private void SendRoundEnd(bool _isNormal, int _value1 = -1, int _value2 = -1, int _stepScore = 0)
		{
			int curPlayerId = mCurPlayer.mIdInGame;
			bool curIsNotAwake = mCurPlayer.mIsNotAwake;
			int fisherId = mRules.mFisherId;
			bool cleft = mRules.IsNeedEndCleft();

			mWriter.StartMessage(EnumNetworkGameMessageCode.RoundEnd);
			mWriter.Write(curPlayerId);
			mWriter.Write(fisherId);
			for (int i = 0; i < mPattern.mNumPlayers; i++)
			{
				DominoDeck deck = mPlayers[i].mDeck;
				mWriter.Write(deck.mDominoCount);
				if (deck.mDominoCount == 0)
				{
					continue;
				}
				WriteDeck(deck);

				if (cleft && mRules.StepEndCleftServer(deck))
				{
					mCurPlayer = mPlayers[i];
					cleft = false;
				}
			}

			mWriter.Write(_isNormal);
			mRules.GetGameScore(mCurPlayer, !_isNormal);
			if (_isNormal)
			{
				mWriter.Write(_value1);
				mWriter.Write(_value2);
				mWriter.Write(mStepEnd);
				mWriter.Write(_stepScore);
				mWriter.Write(curIsNotAwake);
			}

			bool isGameEnd = mRules.IsGameEnd();
			if (isGameEnd)
			{
				mAwakeFlags = 0;
				for (int i = 0; i < mPattern.mNumPlayers; i++)
				{
					if (mPlayers[i].mIsNotAwake)
					{
						mAwakeFlags |= 1 << i;
					}
				}
				mState = EnumGameState.END;
			}
			else
			{
				mUpdateEndTime = GameManager.sMilliseconds + (NetworkableConfig.TimeBetweenRounds + sPlayerExtraPeriod) * GameServer.sTimeScale;
				mState = EnumGameState.BETWEEN_ROUNDS;
			}

			mWriter.Write(isGameEnd);
			WriteRoundScore(mRules.mScoreHistoryCount - 1);
			mWriter.Write(mRules.mStartDominoValue1);
			mWriter.Write(mRules.mStartDominoValue2);
			SendAll();
		}

		// a hand as ConnectionGameClient reads it: per value its count, then whether it pairs with each value from it up
		private void WriteDeck(DominoDeck _deck)
		{
			DominoInDeck[] dominoInDecks = _deck.mDominoInfo;
			for (int i = 0; i < dominoInDecks.Length; i++)
			{
				mWriter.Write(dominoInDecks[i].mCount);
				if (dominoInDecks[i].mCount == 0)
				{
					continue;
				}
				bool[] pairs = dominoInDecks[i].mPairs;
				for (int j = i; j < pairs.Length; j++)
				{
					mWriter.Write(pairs[j]);
				}
			}
		}

		private void SendAll()
		{
			for (int i = 0; i < mPattern.mNumPlayers; i++)
			{
				Send(i);
			}
		}

		// finishes the message begun and sends it to the seat's client (a dropped client loses its seat's stream)
		private void Send(int _seat)
		{
			mWriter.FinishMessage();
			if (mStreams[_seat] == null)
			{
				return;
			}
			try
			{
				NetworkFrame.Write(mStreams[_seat], mWriter);
			}
			catch (Exception)
			{
				mStreams[_seat] = null;
			}
		}
	}

	//------------------------------------------------------------
	public class GameServerSession
	{
		public TcpClient mTcp;
		public NetworkStream mStream;
		public GameServerGame mGame;
		public GamePlayerServer mPlayer;
	}

	//------------------------------------------------------------
	public class GameServer
	{
		private const int sUpdatePeriod = 30;

		private int mPort;
		private LobbyServer mLobby;
		private TcpListener mListener;
		private object mLock = new object();
		private NetworkWriter mWriter = new NetworkWriter();
		private Dictionary<int, GameServerGame> mGames = new Dictionary<int, GameServerGame>();
		private Stopwatch mClock = new Stopwatch();
		public static int sTimeScale;

		//------------------------------------------------------------
		public GameServer(int _port, LobbyServer _lobby)
		{
			mPort = _port;
			mLobby = _lobby;
			sTimeScale = Environment.GetEnvironmentVariable("DOMINO_SERVER_FAST") == "1" ? 10 : 1;
			// the patterns that the rules take (GameManager.Awake makes them in the client)
			for (int i = 0; i < GameManager.sGamePatterns.Length; i++)
			{
				GameManager.sGamePatterns[i] ??= GamePattern.Create(i);
			}
		}

		public void Start()
		{
			mListener = new TcpListener(IPAddress.Loopback, mPort);
			mListener.Start();
			mClock.Start();
			Thread thread = new Thread(Accept);
			thread.IsBackground = true;
			thread.Start();
			thread = new Thread(Update);
			thread.IsBackground = true;
			thread.Start();
		}

		//------------------------------------------------------------
		// the games' loop, as GameManagerClientLobby.Update runs its GameDominoServer
		private void Update()
		{
			List<GameServerGame> ended = new List<GameServerGame>();
			while (true)
			{
				lock (mLock)
				{
					GameManager.sMilliseconds = mClock.ElapsedMilliseconds * sTimeScale;
					foreach (GameServerGame game in mGames.Values)
					{
						if (game.UpdateNetwork() && game.IsEnded())
						{
							ended.Add(game);
						}
					}
					foreach (GameServerGame game in ended)
					{
						mLobby.GameEnd(game.mLobbyId, game.mRules.IsWinner(0), game.mAwakeFlags);
						RemoveGame(game);
					}
					ended.Clear();
				}
				Thread.Sleep(sUpdatePeriod);
			}
		}

		private void RemoveGame(GameServerGame _game)
		{
			mGames.Remove(_game.mLobbyId);
			_game.Clear();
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
					return;
				}
				GameServerSession session = new GameServerSession();
				session.mTcp = tcp;
				session.mStream = tcp.GetStream();
				Thread thread = new Thread(() => Run(session));
				thread.IsBackground = true;
				thread.Start();
			}
		}

		private void Run(GameServerSession _session)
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
				Console.WriteLine("Game: " + e);
			}
			lock (mLock)
			{
				// GameDominoServer.UserDisconnected: the seat plays on
				if (_session.mGame != null && _session.mGame.mStreams[_session.mPlayer.mIdInGame] == _session.mStream)
				{
					_session.mGame.mStreams[_session.mPlayer.mIdInGame] = null;
				}
			}
			_session.mTcp.Close();
		}

		private void Handle(GameServerSession _session, short _msgType, NetworkReader _r)
		{
			if (_msgType == EnumNetworkGameMessageCode.UserReady)
			{
				CmdGameUserReady(_session, _r);
				return;
			}
			GamePlayerServer player = _session.mPlayer;
			if (player == null || _session.mGame.mState == EnumGameState.IDLE)
			{
				return;										// not seated, or the game is over
			}
			if (_msgType == EnumNetworkGameMessageCode.UserPlayerStep)
			{
				// as GameManagerClientLobby.OfflinePlayerStep
				if (_session.mGame.mState != EnumGameState.START)
				{
					return;
				}
				if (!player.mIsNotAwake)
				{
					player.mIsNotAwakeTime = GameManager.sSecondsRelative + 30;
					player.mIsNotAwake = true;
				}
				_session.mGame.PlayerStep(player, _r.ReadInt32(), _r.ReadInt32(), _r.ReadInt32());
			}
			else if (_msgType == EnumNetworkGameMessageCode.UserIsNotAwake)
			{
				// as GameManagerClientLobby.OfflineIsNotAwake
				player.mIsNotAwakeTime = GameManager.sSecondsRelative + 30;
				player.mIsNotAwake = true;
				_session.mGame.SendIsNotAwake(player.mIdInGame);
			}
			else if (_msgType == EnumNetworkGameMessageCode.Capitulate)
			{
				CmdGameCapitulate(_session);
			}
		}

		// 967: the client names its game (909's id in the lobby and secure from 905) and seat; all seats
		// ready -> the first GameStart; a game under way -> 963 to the seat; an unknown game -> 901 ERROR_BAD_GAME
		private void CmdGameUserReady(GameServerSession _session, NetworkReader _r)
		{
			int userId = _r.ReadInt32();
			_r.ReadInt32();										// the id in the lobby's array
			_r.ReadInt32();										// the id in the game server (909)
			int idInLobby = _r.ReadInt32();
			string hash = _r.ReadString();
			int secure = _r.ReadInt32();
			int idInGame = _r.ReadInt32();

			GameServerGame game;
			if (!mGames.TryGetValue(idInLobby, out game))
			{
				LobbyGame lobbyGame = mLobby.FindGame(idInLobby, secure);
				if (lobbyGame != null)
				{
					game = new GameServerGame(lobbyGame);
					mGames[idInLobby] = game;
				}
			}
			GamePlayerServer player = game == null || game.mLobbySecure != secure || game.mLobbyGame.mHash != hash ? null : game.GetPlayer(idInGame, userId);
			if (player == null)
			{
				mWriter.StartMessage(EnumNetworkLobbyMessageCode.BadCommand);
				mWriter.Write((int)EnumWordsId.ERROR_BAD_GAME);
				mWriter.FinishMessage();
				NetworkFrame.Write(_session.mStream, mWriter);
				return;
			}
			_session.mGame = game;
			_session.mPlayer = player;
			if (game.UserReady(player, _session.mStream))
			{
				game.StartRound(true);
			}
			else if (game.mState == EnumGameState.START || game.mState == EnumGameState.BETWEEN_ROUNDS)
			{
				game.SendSnap(idInGame);
			}
		}

		// 970: the seat goes to a bot (GamePlayerServer.Capitulate), the lobby keeps the loss and sends 923;
		// a game left with bots only ends
		private void CmdGameCapitulate(GameServerSession _session)
		{
			GameServerGame game = _session.mGame;
			GamePlayerServer player = _session.mPlayer;
			int userId = player.mUserId;
			player.Capitulate();
			game.mStreams[player.mIdInGame] = null;
			_session.mGame = null;
			_session.mPlayer = null;
			mLobby.PlayerCapitulate(game.mLobbyId, userId);
			if (game.CheckOnlyBots())
			{
				mLobby.GameEnd(game.mLobbyId, false, 0);
				RemoveGame(game);
			}
		}
	}
}
