/*
 * Client side of the game server connection, built on the Unity networking layer. It registers a
 * handler for each game message, decodes the payloads into domino commands and writes the client's
 * own requests. Most handlers queue commands on GameDominoClient.Instance in a fixed order rather
 * than acting at once. Every read sequence must mirror the server's write sequence field by field.
 * DisconnectInstance and the static Update together give a closing connection one second before
 * Shutdown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;

namespace DOMINO.CLIENT
{
	public class ConnectionGameClient : NetworkClient
	{
		#region var
		/// <summary>
		/// Set to null by Clear; OnDisconnect treats null as a reason to skip the disconnected GUI.
		/// </summary>
		public UserInfoClient mUserInfo;

		/// <summary>
		/// Only one closing connection is tracked; a new DisconnectInstance call replaces this
		/// reference.
		/// </summary>
		private static ConnectionGameClient sDisconnectedInstance = null;
		private static long sDisconnectedInstanceTime;

		/// <summary>
		/// A single writer reused for every outgoing message; StartMessage begins each message
		/// anew.
		/// </summary>
		private NetworkWriter mWriter = new NetworkWriter();

		protected enum FEnumPhase : int
		{
			Idle = 0,
			Disconnected = 1,
			Connection = 2,
			Handover = 3,
			Connected = 4,
		}
		#endregion

		#region Construct
		public ConnectionGameClient()
		{
			mUserInfo = UserInfoClient.Instance;
			// Allows at most one connection for this client.
			Configure(NetworkableConfig.GetConnectionConfig(), 1);

			RegisterHandler(MsgType.Connect, OnConnect);
			RegisterHandler(MsgType.Disconnect, OnDisconnect);
			RegisterHandler(MsgType.Error, OnError);

			RegisterHandler(EnumNetworkLobbyMessageCode.BadCommand, RpcLobbyBadCommand);

			RegisterHandler(EnumNetworkGameMessageCode.GameStart, RpcGameStart);
			RegisterHandler(EnumNetworkGameMessageCode.PlayerStep, RpcGamePlayerStep);
			RegisterHandler(EnumNetworkGameMessageCode.PlayerStepCanNot, RpcGamePlayerStepCanNot);
			RegisterHandler(EnumNetworkGameMessageCode.PlayerGetMarket, RpcGamePlayerGetMarket);
			RegisterHandler(EnumNetworkGameMessageCode.RoundEnd, RpcGameRoundEnd);
			RegisterHandler(EnumNetworkGameMessageCode.GameSnap, RpcGameSnap);

			RegisterHandler(EnumNetworkGameMessageCode.GameIsNotAwake, RpcGameIsNotAwake);
		}
		#endregion

		#region Update
		/// <summary>
		/// Removes handlers and user info before Disconnect, then schedules Shutdown 1000 ms later
		/// on GameManager's millisecond clock.
		/// </summary>
		public static void DisconnectInstance(ConnectionGameClient _connection)
		{
			sDisconnectedInstance = _connection;
			sDisconnectedInstance.Clear();
			sDisconnectedInstance.Disconnect();
			sDisconnectedInstanceTime = GameManager.sMilliseconds + 1000;
		}

		/// <summary>
		/// Poll this each frame. It returns false while a closing connection is still waiting, and
		/// true when none is pending; the first call after the deadline shuts that connection down.
		/// </summary>
		public static bool Update()
		{
			if (sDisconnectedInstance == null) { return true; }
			if (sDisconnectedInstanceTime > GameManager.sMilliseconds) { return false; }
			sDisconnectedInstance.Shutdown();
			sDisconnectedInstance = null;
			return true;
		}
		#endregion

		#region Open/Close messages

		/*
		 * Clear client
		 */
		public void Clear()
		{
			UnregisterHandlers();
			mUserInfo = null;
		}

		public void UnregisterHandlers()
		{
			UnregisterHandler(MsgType.Connect);
			UnregisterHandler(MsgType.Disconnect);
			UnregisterHandler(MsgType.Error);

			//====
			UnregisterHandler(EnumNetworkLobbyMessageCode.BadCommand);
			
			//====
			UnregisterHandler(EnumNetworkGameMessageCode.GameStart);
			UnregisterHandler(EnumNetworkGameMessageCode.PlayerStep);
			UnregisterHandler(EnumNetworkGameMessageCode.PlayerStepCanNot);
			UnregisterHandler(EnumNetworkGameMessageCode.PlayerGetMarket);
			UnregisterHandler(EnumNetworkGameMessageCode.RoundEnd);
			UnregisterHandler(EnumNetworkGameMessageCode.GameSnap);

			//====
			UnregisterHandler(EnumNetworkGameMessageCode.GameIsNotAwake);
		}
		#endregion

		#region public
		/// <summary>
		/// Sends on the default reliable channel.
		/// </summary>
		public bool SendWriter(NetworkWriter writer)
		{
			return SendWriter(writer, Channels.DefaultReliable);
		}

		//---- lobby connection
		public void OnConnect(NetworkMessage _msg)
		{
			SendGameUserReady();
		}
		
		public void SendGameUserReady()
		{
			GuiManager.Instance.ProcessInput(false, EnumGuiId.WAIT_OTHER_PLAYERS);

			// Field order must match the server's reader: user id, array index, server and lobby
			// ids, game hash, secure value, in-game player id.
			mWriter.StartMessage(EnumNetworkGameMessageCode.UserReady);
			mWriter.Write(mUserInfo.mUserId);
			mWriter.Write(mUserInfo.mIdInArray);
			
			mWriter.Write(GameDominoClient.Instance.mIdInGameServer); 
			mWriter.Write(GameDominoClient.Instance.mIdInLobby); 
			mWriter.Write(GameDominoClient.Instance.mGameHash); 
			mWriter.Write(GameDominoClient.Instance.mSecure);
			mWriter.Write(GameDominoClient.Instance.mPlayerMy.mIdInGame);
			
			mWriter.FinishMessage();
			SendWriter(mWriter);
		}
		
		private void OnDisconnect(NetworkMessage _msg)
		{
			UnregisterHandlers();
			// Null after Clear, so a deliberate close does not show the disconnected GUI.
			if (mUserInfo == null) { return; }
			GuiManager.Instance.OnGameDisconnected();
		}

		private void OnError(NetworkMessage _msg)
		{
			UserInfoClient.Instance.OnLobbyDisConnect();
		}

		private void RpcLobbyBadCommand(NetworkMessage _msg)
		{
			// The payload is one int, read as a word id.
			var type = (EnumWordsId)System.Enum.ToObject(typeof(EnumWordsId), _msg.reader.ReadInt32());
			// A bad-game reply ends the game view; any other id is shown as an info panel,
			// followed by ProcessInput(true, LOADING).
			if (type == EnumWordsId.ERROR_BAD_GAME)
			{
				GuiManager.Instance.GameDestroyed();
			}
			else
			{
				GuiManager.Instance.ShowInfoPanel(type);
				GuiManager.Instance.ProcessInput(true, EnumGuiId.LOADING);
			}
		}

		private void RpcGameStart(NetworkMessage _msg)
		{
			NetworkReader reader = _msg.reader;
			
			mUserInfo.mState = EnumLobbyState.GameStart;

			DominoCommandRoundStart cmdRoundStart = new DominoCommandRoundStart();
			// Header fields in wire order: current player, the two start domino values, player
			// time, domino count.
			cmdRoundStart.mCurPlayerInGameId = reader.ReadInt32();
			cmdRoundStart.mStartDominoValue1 = reader.ReadInt32();
			cmdRoundStart.mStartDominoValue2 = reader.ReadInt32();
			cmdRoundStart.mPlayerTime = reader.ReadInt32();
			cmdRoundStart.mDominoCount = reader.ReadInt32();
			
			var deck = cmdRoundStart.mDeck;
			DominoInDeck info; bool[] pairs;
			DominoInDeck[] dominoInDecks = deck.mDominoInfo;
			// Deck encoding: for each value i there is an int count. Zero means no bytes follow
			// for i; otherwise there is one bool per partner j from i upward, so each pair is sent
			// once. If mPairs had 7 entries, i = 5 would read two bools, for 5-5 and 5-6.
			for (int i = 0; i < dominoInDecks.Length; i++)
			{
				int ci = reader.ReadInt32();
				if (ci == 0) { continue; }
				
				info = dominoInDecks[i]; pairs = info.mPairs;
				for (int j = i; j < pairs.Length; j++) { if (reader.ReadBoolean()) { deck.DominoAdd(i, j); } }
			}

			// True runs the round start immediately and calls ProcessInput(true, LOADING); false
			// queues it behind pending commands.
			bool isWorkInMainThread = reader.ReadBoolean();
			if (isWorkInMainThread)
			{
				GameDominoClient.Instance.CommandRoundStartDo(cmdRoundStart);
				GuiManager.Instance.ProcessInput(true, EnumGuiId.LOADING);
			}else
			{
				GameDominoClient.Instance.AddCommand(cmdRoundStart, false);
			}
		}

		public void SendIsNotAwake()
		{
			mWriter.StartMessage(EnumNetworkGameMessageCode.UserIsNotAwake);
			mWriter.Write(GameDominoClient.Instance.mIdInGameServer);
			mWriter.Write(GameDominoClient.Instance.mSecure);
			mWriter.FinishMessage();
			SendWriter(mWriter);
		}

		public void SendPlayerStep(int _value1, int _value2, int _tableEnd)
		{
			mWriter.StartMessage(EnumNetworkGameMessageCode.UserPlayerStep);
			mWriter.Write(_value1);
			mWriter.Write(_value2);
			mWriter.Write(_tableEnd);
			mWriter.FinishMessage();
			SendWriter(mWriter);
		}

		private void RpcGamePlayerStep(NetworkMessage _msg)
		{
			NetworkReader reader = _msg.reader;
			GameDominoClient gameClient = GameDominoClient.Instance;

			// C# evaluates arguments left to right, so the five ints are taken as player, both
			// values, table end and step score.
			DominoCommandStep step = new DominoCommandStep(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), false);
			gameClient.AddCommand(step, false);
			// A trailing bool carries that player's connection state.
			gameClient.SetPlayerConnection(step.mPlayerInGameId, reader.ReadBoolean());

			// The next player's turn preparation is queued after the step.
			int nextPlayerId = gameClient.mPattern.GetNextPlayerId(step.mPlayerInGameId);
			gameClient.AddCommand(new DominoCommandStepPrepare(nextPlayerId), false);
		}

		private void RpcGameRoundEnd(NetworkMessage _msg)
		{
			NetworkReader reader = _msg.reader;

			GameDominoClient gameClient = GameDominoClient.Instance;
			// A fishPlayerId above -1 marks a fish; if it equals firstPlayerId, the final step is
			// marked as the fisher's.
			int firstPlayerId = reader.ReadInt32();
			int fishPlayerId = reader.ReadInt32();

			DominoCommandSetupDecks cmdSetupDecks = new DominoCommandSetupDecks(gameClient.mPattern.mNumPlayers);
			DominoDeck deck;
			
			DominoInDeck info; bool[] pairs;
			DominoInDeck[] dominoInDecks;
			
			// For each player there is an int, where zero means no deck data; otherwise the same
			// per-value encoding as in RpcGameStart follows.
			for (int p = 0; p < gameClient.mPattern.mNumPlayers; p++)
			{
				int cp = reader.ReadInt32();
				if (cp == 0) { continue; }

				deck = cmdSetupDecks.mDecks[p];
				dominoInDecks = deck.mDominoInfo;

				for (int i = 0; i < dominoInDecks.Length; i++)
				{
					int ci = reader.ReadInt32();
					if (ci == 0) { continue; }

					info = dominoInDecks[i]; pairs = info.mPairs;
					for (int j = i; j < pairs.Length; j++)
					{
						if (reader.ReadBoolean()) { deck.DominoAdd(i, j); }
					}
				}
			}

			// The flag is true when a final step follows as four ints and a connection bool; false
			// means the first player could not move.
			bool isCanNot = !reader.ReadBoolean();
			if (!isCanNot)
			{
				DominoCommandStep step = new DominoCommandStep(firstPlayerId, reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), firstPlayerId == fishPlayerId);
				gameClient.AddCommand(step, false);
				gameClient.SetPlayerConnection(step.mPlayerInGameId, reader.ReadBoolean());
			}else
			{
				gameClient.CommandStepCanNotAdd(firstPlayerId, false);
			}
			// Queue order: final step or can-not, revealed decks, then fish and cleft, then round
			// end.
			gameClient.AddCommand(cmdSetupDecks, false);

			DominoCommandRoundEnd roundEnd = new DominoCommandRoundEnd();
			roundEnd.mIsGameEnd = reader.ReadBoolean();
			// mRules reads the rest of the round-end payload into the command.
			gameClient.mRules.ReadRoundEnd(reader, roundEnd);

			if (fishPlayerId > -1)
			{
				// A separate fish command is queued only when the fisher is not the player who
				// made the final step.
				if (fishPlayerId != firstPlayerId) { gameClient.AddCommand(new DominoCommandFish(fishPlayerId), false); }
				gameClient.AddCommand(new DominoCommandStepCleft(), false);
			}

			// The flag passed along is true only when the game continues.
			gameClient.AddCommand(roundEnd, !roundEnd.mIsGameEnd);
		}

		private void RpcGamePlayerStepCanNot(NetworkMessage _msg)
		{
			NetworkReader reader = _msg.reader;
			GameDominoClient gameClient = GameDominoClient.Instance;
			int nextPlayerInGameId = reader.ReadInt32();

			gameClient.CommandStepCanNotAdd(nextPlayerInGameId, true);
		}

		private void RpcGamePlayerGetMarket(NetworkMessage _msg)
		{
			NetworkReader reader = _msg.reader;
			GameDominoClient gameClient = GameDominoClient.Instance;
			int nextPlayerInGameId = reader.ReadInt32();

			// Reads the two domino values after the player id, then queues that same player's turn
			// preparation and deck centering.
			gameClient.AddCommand(new DominoCommandGetMarket(nextPlayerInGameId, reader.ReadInt32(), reader.ReadInt32()), false);
			gameClient.AddCommand(new DominoCommandStepPrepare(nextPlayerInGameId), false);
			gameClient.AddCommand(new DominoCommandCenterDeck(nextPlayerInGameId), false);
		}

		private void RpcGameIsNotAwake(NetworkMessage _msg)
		{
			GameDominoClient.Instance.IsNotAwake();
		}

		private void RpcGameSnap(NetworkMessage _msg)
		{
			NetworkReader reader = _msg.reader;
			GameDominoClient.Instance.ReadGameSnap(reader);
			GuiManager.Instance.ProcessInput(true, EnumGuiId.LOADING);
		}

		public void SendCapitulate()
		{
			// Sends the same id and secure pair as SendIsNotAwake.
			mWriter.StartMessage(EnumNetworkGameMessageCode.Capitulate);
			mWriter.Write(GameDominoClient.Instance.mIdInGameServer);
			mWriter.Write(GameDominoClient.Instance.mSecure);
			mWriter.FinishMessage();

			SendWriter(mWriter);
		}
		#endregion
	}
}
