using System;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;			// NetworkMatch, MatchInfo, MatchInfoSnapshot

namespace DOMINO.CLIENT {

/// <summary>
/// Lobby connection. Message codes are bare numbers, and every code registered in the constructor
/// must also appear in UnregisterHandlers.
/// </summary>
public class ConnectionLobbyClient : NetworkClient {			// connection on client to server
	public UserInfoClient mUserInfo;

	private static ConnectionLobbyClient sDisconnectedInstance = null;
	private NetworkWriter mWriter = new NetworkWriter ();
	private static long sDisconnectedInstanceTime;

//	--------------------------------------

	public ConnectionLobbyClient() {
		mUserInfo = UserInfoClient.Instance;

		Configure(NetworkableConfig.GetConnectionConfig(), 1);			// must initialize for one connection!

		// Keep this list in step with UnregisterHandlers. A code left registered still fires after
		// Clear.
		RegisterHandler (MsgType.Connect, OnConnectLobby);
		RegisterHandler (MsgType.Disconnect, OnDisconnectLobby);
		RegisterHandler (MsgType.Error, OnErrorLobby);

		RegisterHandler (901, RpcLobbyBadCommand);
		RegisterHandler (904, RpcLobbyUserInfo);
		RegisterHandler (925, RpcLobbyBadLogin);

		RegisterHandler (905, RpcLobbyGamePrepare);
		RegisterHandler (906, RpcLobbyGameWaitStart);
		RegisterHandler (907, RpcLobbyGameWaitStop);
		RegisterHandler (908, RpcLobbyEnemyDisconnected);
		RegisterHandler (909, RpcLobbyHandover);
		RegisterHandler (910, RpcLobbyGameEnd);
		RegisterHandler (912, RpcLobbyAddGameTicket);
		RegisterHandler (913, RpcLobbyPurchaseComplete);

		RegisterHandler (911, RpcLobbyUpdateInfo);
		RegisterHandler (989, RpcLobbyDominoesInfo);

		RegisterHandler (917, RpcLobbyInviteToGame);
		RegisterHandler (918, RpcLobbyHasInviteToGame);
		RegisterHandler (919, RpcLobbyWaitGameWithFriends);
		RegisterHandler (920, RpcLobbyCancelGameWithFriends);
		RegisterHandler (921, RpcLobbyDisconnected);

		RegisterHandler (974, RpcLobbyGetEventReward);
		RegisterHandler (977, RpcLobbyTournamentStart);
		RegisterHandler (979, RpcLobbyCheckTournament);
		RegisterHandler (981, RpcLobbyTournamentInfo);
		RegisterHandler (983, RpcLobbyTournamentUsers);
		RegisterHandler (985, RpcLobbyGamesInfo);
		RegisterHandler (987, RpcLobbyCheckVip);

		RegisterHandler (914, RpcLobbyFriends);
		RegisterHandler (915, RpcLobbyFriendsOnlineStatus);
		RegisterHandler (916, RpcLobbyFindFriend);
		RegisterHandler (922, RpcLobbyFriendInfo);
		RegisterHandler (923, RpcLobbyCapitulate);
	}

//	--------------------------------------
//	----------------- static -------------
//	--------------------------------------

	public static void DisconnectInstance(ConnectionLobbyClient _connection) {
		// Clear comes before Disconnect, so OnDisconnectLobby sees a null mUserInfo and does not
		// report a lobby drop.
		sDisconnectedInstance = _connection;
		sDisconnectedInstance.Clear ();
		sDisconnectedInstance.Disconnect ();
		// Shorter delay than the game connection: 500 ms before Shutdown.
		sDisconnectedInstanceTime = GameManager.sMilliseconds + 500;
	}

	/// <summary>
	/// false while a shutdown is pending. true when idle or once it is done.
	/// </summary>
	public static bool Update() {
		if (sDisconnectedInstance == null)
			return true;

		if (sDisconnectedInstanceTime > GameManager.sMilliseconds)
			return false;

		sDisconnectedInstance.Shutdown ();
		sDisconnectedInstance = null;

		return true;
	}

//	--------------------------------------
//	----------------- MsgType ------------
//	--------------------------------------

	public void UnregisterHandlers() {
		UnregisterHandler (MsgType.Connect);
		UnregisterHandler (MsgType.Disconnect);
		UnregisterHandler (MsgType.Error);

		UnregisterHandler (901);
		UnregisterHandler (904);
		UnregisterHandler (925);
		UnregisterHandler (905);
		UnregisterHandler (906);
		UnregisterHandler (907);
		UnregisterHandler (908);
		UnregisterHandler (909);
		UnregisterHandler (910);
		UnregisterHandler (912);
		UnregisterHandler (913);

		UnregisterHandler (989);
		UnregisterHandler (911);

		UnregisterHandler (917);
		UnregisterHandler (918);
		UnregisterHandler (919);
		UnregisterHandler (920);
		UnregisterHandler (921);

		UnregisterHandler (974);
		UnregisterHandler (977);
		UnregisterHandler (979);
		UnregisterHandler (981);
		UnregisterHandler (983);
		UnregisterHandler (985);
		UnregisterHandler (987);

		UnregisterHandler (914);
		UnregisterHandler (915);
		UnregisterHandler (916);
		UnregisterHandler (922);
		UnregisterHandler (923);
	}

	public void Clear() {
		UnregisterHandlers ();

		mUserInfo = null;
	}

	public void OnConnectLobby(NetworkMessage _msg) {
		UserInfoClient.Instance.OnConnect ();
	}

	private void OnDisconnectLobby(NetworkMessage _msg) {
		UnregisterHandlers ();
		if (mUserInfo == null)
			return;

		UserInfoClient.Instance.OnLobbyDisConnect ();
	}

	public bool SendWriter(NetworkWriter writer) {
		// Channel 0 for every lobby message.
		return base.SendWriter(writer, 0);
	}

	private void OnErrorLobby(NetworkMessage _msg) {
		UserInfoClient.Instance.OnLobbyDisConnect ();
	}

//	--------------------------------------

	private void RpcLobbyBadCommand(NetworkMessage _msg) {
		NetworkReader _reader = _msg.reader;

		EnumWordsId _id = (EnumWordsId)Enum.ToObject(typeof(EnumWordsId), _reader.ReadInt32());

		switch (_id) {
		case EnumWordsId.ERROR_NO_TICKETS:
			GuiManager.Instance.SelectPage (EnumLobbyPage.NO_TICKETS);
			break;

		case EnumWordsId.ERROR_BAD_GAME:
			GuiManager.Instance.GameDestroyed ();
			break;

		case EnumWordsId.ERROR_BAD_VERSION:
			UserInfoClient.Instance.BadVersion ();
			break;

		case EnumWordsId.ERROR_NO_GAME_SERVERS:
			// No servers: drop back to logged-in, close the page, then show the localised text
			// through default.
			UserInfoClient.Instance.mState = EnumLobbyState.LogedIn;
			GuiManager.Instance.UnselectCurPage ();
			goto default;

		case EnumWordsId.ERROR_ADS_NOT_VIEWED:
			UserInfoClient.Instance.SetAdsViewed (false);
			GuiManager.Instance.AdsNotViewed ();
			break;

		case EnumWordsId.PURCHASE_NOT_COMPLETE:
			GuiManager.Instance.ShowInfoPanel(EnumWordsId.PURCHASE_NOT_COMPLETE);
			break;

		case EnumWordsId.ERROR_TOURNAMENT_NOT_START:
			// Handled by the statistics page only while it is selected. Otherwise the plain
			// message is shown.
			if (GuiPageStatistic.Instance.mIsSelected)
				GuiPageStatistic.Instance.TournamentNotStarted ();
			else
				goto default;
			break;

		case EnumWordsId.REPORT_OK:
			// Always falls through to default, so the text is shown even after the report page has
			// been notified.
			if (GuiPageSendReport.Instance.mIsSelected)
				GuiPageSendReport.Instance.AllOk ();
			goto default;

		default:
			string text = LocalizeManager.GetText (_id);
			// Ids with no localised text are silently ignored.
			if (string.IsNullOrEmpty (text))
				return;
			GuiManager.Instance.ShowMessage (text);
			break;
		}
	}

	private void RpcLobbyDisconnected(NetworkMessage _msg) {
		GuiManager.Instance.ShowMessage (EnumGuiId.DISCONNECTED, GameManagerClientLobby.Instance.OnExit);
	}

//	--------------------------------------
//	------------ requests ----------------
//	--------------------------------------

	public void SendGetUserInfoVk(string _token, int vkId) {
		// Login message 900: version, platform code, token, platform id, device id, language. The
		// id's type differs by platform (int, long or string), so the server must read it by code.
		mWriter.StartMessage (900);
		mWriter.Write (NetworkableConfig.Version);
		mWriter.Write (4);						// vk application
		mWriter.Write (_token);					// token
		mWriter.Write (vkId);
		mWriter.Write (SystemInfo.deviceUniqueIdentifier);
		mWriter.Write (UserInfoClient.Instance.mLangId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendGetUserInfoOk(string _authKey, long _id) {
		mWriter.StartMessage (900);
		mWriter.Write (NetworkableConfig.Version);
		mWriter.Write (5);						// ok application
		mWriter.Write (_authKey);					// token
		mWriter.Write (_id);
		mWriter.Write (SystemInfo.deviceUniqueIdentifier);
		mWriter.Write (UserInfoClient.Instance.mLangId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendGetUserInfoFb(string _authKey, long _id) {
		mWriter.StartMessage (900);
		mWriter.Write (NetworkableConfig.Version);
		mWriter.Write (6);						// facebook application
		mWriter.Write (_authKey);					// auth key
		mWriter.Write (_id);
		mWriter.Write (SystemInfo.deviceUniqueIdentifier);
		mWriter.Write (UserInfoClient.Instance.mLangId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}
		
	public void SendGetUserInfoFbMy(string _authKey, long _id) {
		mWriter.StartMessage (900);
		mWriter.Write (NetworkableConfig.Version);
		mWriter.Write (7);						// FbMyWeb application
		mWriter.Write (_authKey);					// auth key
		mWriter.Write (_id);
		mWriter.Write (SystemInfo.deviceUniqueIdentifier);
		mWriter.Write (UserInfoClient.Instance.mLangId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendGetUserInfoGoogle(string _token, string _id) {
		mWriter.StartMessage (900);
		mWriter.Write (NetworkableConfig.Version);
		mWriter.Write (1);						// google play application
		mWriter.Write (_token);					// token
		mWriter.Write (_id);
		mWriter.Write (SystemInfo.deviceUniqueIdentifier);
		mWriter.Write (UserInfoClient.Instance.mLangId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	/// <summary>
	/// Generic login: _phase sits where the platform code does, and the id is an int.
	/// </summary>
	public void SendGetUserInfo(int _phase, string _token, int userId = 0) {
		mWriter.StartMessage (900);
		mWriter.Write (NetworkableConfig.Version);
		mWriter.Write (_phase);
		mWriter.Write (_token);					// token
		mWriter.Write (userId);
		mWriter.Write(SystemInfo.deviceUniqueIdentifier);
		mWriter.Write(UserInfoClient.Instance.mLangId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	/// <summary>
	/// Account linking (946) has no version field, unlike 900.
	/// </summary>
	public void SendSignAccountGoogle(string _token, string _userId) {
		mWriter.StartMessage (946);
		mWriter.Write (1);						// google play application
		mWriter.Write (_token);					// token
		mWriter.Write (_userId);					// userId
		mWriter.Write (SystemInfo.deviceUniqueIdentifier);
		mWriter.Write (UserInfoClient.Instance.mLangId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendSignAccountVk(string _token, int userId) {
		mWriter.StartMessage (946);
		mWriter.Write (4);						// vk application
		mWriter.Write (_token);					// access token
		mWriter.Write (userId);					// userId
		mWriter.Write (SystemInfo.deviceUniqueIdentifier);
		mWriter.Write (UserInfoClient.Instance.mLangId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendSignAccountOk(string _token, int userId) {
		mWriter.StartMessage (946);
		mWriter.Write (5);						// ok application
		mWriter.Write (_token);					// access token
		mWriter.Write (userId);					// userId
		mWriter.Write (SystemInfo.deviceUniqueIdentifier);
		mWriter.Write (UserInfoClient.Instance.mLangId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendSignAccountFb(string _token, long userId) {
		mWriter.StartMessage (946);
		// Code 7 is the same code that SendGetUserInfoFbMy uses for login, not 6.
		mWriter.Write (7);						// FbMyWeb application
		mWriter.Write (_token);					// access token
		mWriter.Write (userId);					// userId
		mWriter.Write (SystemInfo.deviceUniqueIdentifier);
		mWriter.Write (UserInfoClient.Instance.mLangId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendInviteFromFriends(bool _isInviteFromFriends) {
		mWriter.StartMessage (947);
		mWriter.Write (_isInviteFromFriends);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendUserInfo(string _nickName, string _avatar, string _email) {
		mWriter.StartMessage (928);
		mWriter.Write (_nickName);
		mWriter.Write (_avatar);
		mWriter.Write (_email);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	
	private void RpcLobbyBadLogin(NetworkMessage _msg) {
		UserInfoClient.Instance.BadLogin (_msg.reader.ReadInt32 ());
	}

	public void RpcLobbyUserInfo(NetworkMessage _msg) {
		NetworkReader _reader = _msg.reader;

		// Reassigned because Clear may have nulled it, and later handlers dereference it.
		mUserInfo = UserInfoClient.Instance;
		mUserInfo.Read (_reader);

		// Optional options block, present only when this flag is true.
		if (_reader.ReadBoolean()) {
			OptionsClient.Instance.Read (_reader);
			OptionsClient.Instance.Init ();
		}
		GameManager.sTournamentId = _reader.ReadInt32 ();
		// The server's offset is shifted by sSecondsRelative into local time. The next tournament
		// is one week after the current one.
		GameManagerClientLobby.sTournamentTimeCur = _reader.ReadInt32() + GameManager.sSecondsRelative;
		GameManagerClientLobby.sTournamentTimeNext = GameManagerClientLobby.sTournamentTimeCur + TimeConverter.SecondsInWeek;

		// The arguments are read left to right in wire order: bool, int, string. The user message
		// string follows.
		mUserInfo.OnLoginComplete (_reader.ReadBoolean (), _reader.ReadInt32 (), _reader.ReadString ());
		string _userMessage = _reader.ReadString ();
		if (!string.IsNullOrEmpty (_userMessage))
			GuiManager.Instance.ShowInfoPanel (_userMessage);

		GuiManager.Instance.ProcessInput (false, EnumGuiId.LOADING);

		// Already in a game: a second flag chooses an invite game or a direct game. Either way the
		// game record follows.
		if (_reader.ReadBoolean ()) {
// already in game
			mUserInfo.mState = EnumLobbyState.GameWaitStart;
			if (_reader.ReadBoolean ())
				InviteToGame (_reader);
			else
				PrepareToGame (_reader);
		} else
			SendGetInvites ();

		// The friends list is requested on every login.
		SendGetFriends ();
	}

	void InviteToGame(NetworkReader r) {
		GameWithFriendsInfo _gameInfo = GuiPageGameWithFriends.Instance.GetGameInfo ();
		// The int indexes sGamePatterns directly, so it must be within the array's range.
		_gameInfo.mPattern	= GameManager.sGamePatterns[r.ReadInt32()];
		_gameInfo.mGameId	= r.ReadInt32();
		_gameInfo.mGameSecure	= r.ReadInt32();

		GameWithFriendsUserInfo _userInfo;
		for (int i = 0; i < _gameInfo.mPattern.mNumPlayers; i++) {
			_userInfo	= _gameInfo.mUserInfos[i];
			_userInfo.mUserId	= r.ReadInt32();
			_userInfo.mIsReady	= r.ReadBoolean();
			// My slot is found by user id. If it is not found, mMyInGameId keeps its old value.
			if (_userInfo.mUserId == UserInfoClient.Instance.mUserId)
				_gameInfo.mMyInGameId = i;
		}

		GuiManager.Instance.OnInviteGameSelect (_gameInfo.mPattern.mTypeId);
	}

	/// <summary>
	/// _isReal stays false on the login path and is true only when called from message 905.
	/// </summary>
	void PrepareToGame (NetworkReader r, bool _isReal = false) {
		GamePattern _pattern = GameManager.sGamePatterns[r.ReadInt32()];
		bool _isPlayWithBot	= r.ReadBoolean();
		int _serverIp	= r.ReadInt32();
		int _gameId	= r.ReadInt32();
		int[] playerIds	= new int[_pattern.mNumPlayers];
		bool _isFree;
		for (int i = 0; i < _pattern.mNumPlayers; i++) {
			// Each slot is an id followed by a free flag. Only my own slot's flag is kept.
			playerIds[i] = r.ReadInt32();	
			_isFree	= r.ReadBoolean();
			if (playerIds [i] == mUserInfo.mUserId)
				GuiManager.Instance.mGameStarterIsFree = _isFree;
		}
		GameDominoClient.Instance.Init (_pattern, _isPlayWithBot, _serverIp, _gameId, playerIds);
		mUserInfo.GamePrepare (_isReal);
	}

	public void SendGetInvites() {
		GuiManager.Instance.ProcessInput (false, EnumGuiId.LOADING);
		mWriter.StartMessage (942);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	private void RpcLobbyUpdateInfo(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;
		mUserInfo.mOnlineFriendsCount = r.ReadInt32 ();
		GameManagerClientLobby.Instance.UpdateInfo (r.ReadInt32 ());
	}
			
	private void RpcLobbyDominoesInfo(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;
		// A fixed GameDominoTypeCount triples are read. The server must send exactly that many.
		for (int i = 0; i < NetworkableConfig.GameDominoTypeCount; i++) {
			GameManager.sGamePatterns [i].mInfoWaitTime = r.ReadInt32 ();
			GameManager.sGamePatterns [i].mInfoPlayedCount = r.ReadInt32 ();
			GameManager.sGamePatterns [i].mWaitCount = r.ReadInt32 ();
		}
		GameManagerClientLobby.Instance.UpdateDominoesInfo ();
	}

	
	public void SendGameWaitStart(int _gameType, int[] _friendIds = null) {
// from ui
		mWriter.StartMessage (929);
		mWriter.Write (GuiManager.Instance.mGameStarterIsFree);
		mWriter.Write (GuiManager.Instance.mGameStarterIsAds);
		mWriter.Write (_gameType);
		// The ids are written without a count, after a flag that says whether they are present.
		if (_friendIds == null)
			mWriter.Write (false);
		else {
			mWriter.Write (true);
			foreach (int i in _friendIds)
				mWriter.Write (i);
		}
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendAddGameTicket(bool _isEvent) {
		mWriter.StartMessage (949);
		mWriter.Write (_isEvent);	// is_event?
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	void RpcLobbyAddGameTicket(NetworkMessage _msg) {
	}

	private void RpcLobbyGameWaitStart(NetworkMessage _msg) {
		mUserInfo.GameWaitStart (_msg.reader.ReadInt32(), _msg.reader.ReadInt32());
	}

	public void SendGameWaitStop() {
		mWriter.StartMessage (930);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	private void RpcLobbyGameWaitStop(NetworkMessage _msg) {
		mUserInfo.GameWaitStop ();
	}

	private void RpcLobbyInviteToGame(NetworkMessage _msg) {
		InviteToGame (_msg.reader);
	}

	
	public void SendGameWaitCheck(bool _isPlayWithBot) {
		mWriter.StartMessage (931);
		mWriter.Write (_isPlayWithBot);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	private void RpcLobbyGamePrepare(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;
		// A prepare is accepted only while waiting for a game. Any other state is treated as a
		// drop.
		if ((mUserInfo.mState != EnumLobbyState.GameWaitStart) && (mUserInfo.mState != EnumLobbyState.SendGameWaitStart)) {
			GuiManager.Instance.ShowMessage (EnumGuiId.DISCONNECTED, GameManagerClientLobby.Instance.OnExit);
			return;
		}
		PrepareToGame (r, true);
	}
	
	public void SendGameReady() {
		mWriter.StartMessage (932);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	private void RpcLobbyEnemyDisconnected(NetworkMessage _msg) {
		GameDominoClient.Instance.EnemyDisconnected ();
	}

	private void RpcLobbyHandover(NetworkMessage _msg) {
		// Ignored unless the lobby game is ready. It then reads hash, game server id and host, in
		// that order.
		if (mUserInfo.mState != EnumLobbyState.LobbyGameReady)
			return;
		NetworkReader r = _msg.reader;
		GameDominoClient.Instance.mGameHash = r.ReadString ();
		GameDominoClient.Instance.mIdInGameServer = r.ReadInt32 ();
		string host = r.ReadString ();
		mUserInfo.HandoverToGame (host);
	}

	private void RpcLobbyGameEnd(NetworkMessage _msg) {
		// A game end counts only while a game is preparing or running.
		if ((mUserInfo.mState != EnumLobbyState.GameStart) && (mUserInfo.mState != EnumLobbyState.GamePrepare)) {
			return;
		}
		NetworkReader r = _msg.reader;
		GameManager.sTournamentId = r.ReadInt32 ();
		// The third flag is inverted before use.
		GameDominoClient.Instance.OnGameEnd (new DominoCommandGameEnd (r.ReadBoolean(), r.ReadInt32(), !r.ReadBoolean()));
	}

	private void RpcLobbyPurchaseComplete(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;
		GameManagerClientLobby.Instance.PurchaseComplete (r.ReadInt32 (), r.ReadString (), r.ReadInt32 ());
	}

//----------------
	public void SendSaveOptions(Options _opt) {
		mWriter.StartMessage (933);
		_opt.Write (mWriter);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendLobbyUpdateInfo() {
		mWriter.StartMessage (934);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendLobbyFriendOnlineStatus(int _friendId) {
		mWriter.StartMessage (935);
		mWriter.Write (_friendId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendProcessPurchase(string _receipt) {
		mWriter.StartMessage (937);
		mWriter.Write (2);
		mWriter.Write (_receipt);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

//----------------
	public void SendGetFriendInfo(int _id) {
		mWriter.StartMessage (945);
		// Ids below -UserMinId are sent negated, others as they are. With a UserMinId of 100, -150
		// is sent as 150 and -50 as -50.
		mWriter.Write (_id < -NetworkableConfig.UserMinId ? -_id : _id);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

//----------------
	public void SendGetFriends() {
		mWriter.StartMessage (938);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendFindFriend(int _friendId) {
		mWriter.StartMessage (939);
		mWriter.Write (_friendId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendAddFriend(int _friendId) {
		mWriter.StartMessage (940);
		mWriter.Write (_friendId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendDeleteFriend(int _friendId) {
		mWriter.StartMessage (941);
		mWriter.Write (_friendId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	private void RpcLobbyFriendInfo(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;
		int _id = r.ReadInt32 ();
		PlayerInfoClient _player;
		// In a game, the record fills only an unknown in-game player. Otherwise the record is left
		// unread and unknowns are rechecked.
		if (UserInfoClient.Instance.IsInGame()) {
			GamePlayerClient _inGamePlayer = GameDominoClient.Instance.GetPlayer (_id);
			if ((_inGamePlayer != null) && _inGamePlayer.mIsUnknown) {
				_inGamePlayer.mInfo.Read (r, false);
				GameDominoClient.Instance.OnPlayerInfoLoaded (_inGamePlayer);
			} else
				GameDominoClient.Instance.CheckUnknowns ();
		} else {
			_player = UserInfoClient.Instance.GetFriend (_id);
			// For a stranger, a throwaway PlayerInfoClient is filled. It reaches only the
			// game-with-friends page.
			if (_player == null) {
				_player = new PlayerInfoClient (_id);
				_player.Read (r, false);
			} else {
				_player.Read (r, false);
				GuiPageFriends.Instance.OnFriendInfoLoaded (_player);
			}
			if (GuiPageGameWithFriends.Instance.mIsSelected) {
				GuiPageGameWithFriends.Instance.OnFriendInfoLoaded (_player);
			}
		}
	}

	private void RpcLobbyFriends(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;
		int _count	= r.ReadInt32();
		// A count of zero or less adds nothing, but FriendsLoaded is still called.
		if (_count > 0) {
			for (int i = 0; i < _count; i++)
				mUserInfo.AddFriend (r.ReadInt32 ());
		}
		mUserInfo.FriendsLoaded ();
	}

	private void RpcLobbyFriendsOnlineStatus(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;
		UserInfoClient.Instance.SetFriendOnlineStatus (r.ReadInt32(), r.ReadBoolean(), r.ReadInt32());
	}

	private void RpcLobbyFindFriend(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;
		PlayerInfoClient _info = GuiPageAddDeleteFriend.Instance.mFriendPrefab.mInfo;
		_info.Read (r, true);
		// Returns to the statistics page if it is selected, otherwise to the friends page.
		GuiPageAddDeleteFriend.Instance.SelectToAdd (GuiPageStatistic.Instance.mIsSelected ? (GuiPage)GuiPageStatistic.Instance : GuiPageFriends.Instance);
	}

	void RpcLobbyCapitulate(NetworkMessage _msg) {
		GameManager.sTournamentId = _msg.reader.ReadInt32 ();
		mUserInfo.Capitulate ();
		SendGetInvites ();
	}

//----------------
	public void SendWithFriendsWait(int _gameId, int _gameSecure) {
		mWriter.StartMessage (943);
		mWriter.Write (GuiManager.Instance.mGameStarterIsFree);
		mWriter.Write (GuiManager.Instance.mGameStarterIsAds);
		mWriter.Write (_gameId);
		mWriter.Write (_gameSecure);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	private void RpcLobbyWaitGameWithFriends(NetworkMessage _msg) {
		mUserInfo.WaitGameWithFriends (_msg.reader.ReadInt32 ());
	}

	private void RpcLobbyCancelGameWithFriends(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;
		mUserInfo.CancelGameWithFriends (r.ReadBoolean (), r.ReadInt32 ());
	}

	public void SendWithFriendsCancel(int _gameId, int _gameSecure) {
		mWriter.StartMessage (944);
		mWriter.Write (_gameId);
		mWriter.Write (_gameSecure);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	private void RpcLobbyHasInviteToGame(NetworkMessage _msg) {
		mUserInfo.HasInviteToGame (_msg.reader.ReadBoolean());
	}

	void RpcLobbyGetEventReward(NetworkMessage _msg) {
		int _type = _msg.reader.ReadInt32 ();
		// An invite-friends reward carries three ints. Every other type carries one.
		if (_type == (int)EnumEventType.INVITE_FRIENDS)
			mUserInfo.GetEventRewardInviteFriends (_msg.reader.ReadInt32 (), _msg.reader.ReadInt32(), _msg.reader.ReadInt32());
		else
			mUserInfo.GetEventReward (_type, _msg.reader.ReadInt32());
	}

	private void RpcLobbyTournamentStart(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;
		UserInfoClient.Instance.TournamentStartFromServer (r.ReadInt32 (), r.ReadInt32 ());
	}

	public void SendLobbyReport(string _report) {
		mWriter.StartMessage (948);
		mWriter.Write (_report);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendLobbyEventRemind(int _type, bool _isRemind) {
		mWriter.StartMessage (975);
		mWriter.Write (_type);	// 0 - turnament, 10 - friends
		mWriter.Write (_isRemind);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendLobbyGdrp(bool _isGdrp) {
		mWriter.StartMessage (990);
		mWriter.Write (_isGdrp);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendLobbyTournamentStart(bool _isVip) {
		mWriter.StartMessage (976);
		mWriter.Write (_isVip);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendLobbyGetUserIdByOtherId(int _id, long _vkId) {
		mWriter.StartMessage (971);
		mWriter.Write (_id);
		mWriter.Write (_vkId);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendGetEventReward(int _id) {
		mWriter.StartMessage (973);	// request from ui
		mWriter.Write (_id);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendGetInviteReward(int _id, int _count) {
		mWriter.StartMessage (973);	// request from ui
		mWriter.Write ((int)EnumEventType.INVITE_FRIENDS);	// type
		mWriter.Write (_id);
		mWriter.Write (_count);
		// The hash covers userId, id, count and mFriendsInvited as decimal strings joined without
		// separators. User 12, id 3 and count 5 give "1235" followed by mFriendsInvited. The
		// server must build the same string.
		mWriter.Write (GameManager.GetMd5Hash (mUserInfo.mUserId.ToString () + _id.ToString () + _count.ToString () + mUserInfo.mFriendsInvited));
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	public void SendCheckTournament() {
		mWriter.StartMessage (978);
		mWriter.Write (GameManager.sTournamentId);	// id
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	void RpcLobbyCheckTournament(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;
		int _id = r.ReadInt32 ();	// id
		if (r.ReadBoolean ()) {
			mUserInfo.SetTournamentEnd (true);
			mUserInfo.mTournamentStars = r.ReadInt32 ();
			mUserInfo.mTournamentStarsId = r.ReadInt32 ();
		}
		UserInfoClient.Instance.CheckTournament (_id);
	}

	public void SendTournamentInfo(bool _isCur) {
		mWriter.StartMessage (980);
		mWriter.Write (_isCur);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	void RpcLobbyTournamentInfo(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;
		// Read left to right in wire order: bool, int, int, float, int, float, int, int.
		GuiPageStatistic.Instance.TournamentInfo (r.ReadBoolean(), r.ReadInt32(), r.ReadInt32(), r.ReadSingle(), r.ReadInt32(), r.ReadSingle(), 
			r.ReadInt32(), r.ReadInt32());
	}

	public void SendTournamentUsers(int _tId, float _score, bool _isAsc) {
		mWriter.StartMessage (982);
		mWriter.Write (_tId);
		mWriter.Write (_score);
		mWriter.Write (_isAsc);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	void RpcLobbyTournamentUsers(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;

		int _tId = r.ReadInt32 ();	// id
		if (GuiPageStatistic.Instance.IsNotReady (_tId))
			return;

		bool _isAsc = r.ReadBoolean ();
		int infoCount = 0;
		int userId;
		// The list ends at the first negative user id. Each record is name, vip, score, games and
		// wins. The final call with null marks the load as complete and passes the count.
		while ((userId = r.ReadInt32())>=0) {
			infoCount ++;

			TournamentUserInfo _userInfo = GuiPageStatistic.Instance.FindUserInfo (_tId, userId, _isAsc);
			_userInfo.mName = r.ReadString ();
			_userInfo.mIsVip	= r.ReadBoolean();
			_userInfo.mScore = r.ReadInt32 ();
			_userInfo.mGameCount = r.ReadInt32 ();
			_userInfo.mGameWins = r.ReadInt32 ();
			// A reused entry with the same id is updated in place. A new one takes the id and is
			// appended.
			if (_userInfo.mUserId == userId)
				GuiPageStatistic.Instance.UpdateTournamentUser (_tId, _userInfo);
			else {
				_userInfo.mUserId = userId;
				GuiPageStatistic.Instance.AddTournamentUser (_tId, _userInfo, _isAsc, 0);
			}
		}
		// ставим данные о том, что загружено всё:
		GuiPageStatistic.Instance.AddTournamentUser (_tId, null, _isAsc, infoCount);
	}

	public void SendGamesInfo(int _id, bool _isAsc) {
		mWriter.StartMessage (984);
		mWriter.Write (_id);
		mWriter.Write (_isAsc);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	void RpcLobbyGamesInfo(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;
		int _id;
		int _count = 0;
		// The list ends at the first negative game id. infoCount counts skipped records too.
		while ((_id = r.ReadInt32 ())>=0) {
			_count++;
			GuiGameInfoPrefab _item = GuiPageStatistic.Instance.mPersonalTab.GetGamePrefab (_id);
			if (_item == null) {
				// the record's other fields: 8 ints and a bool
				for (int i = 0; i < 8; i++)
					r.ReadInt32 ();
				r.ReadBoolean ();
				continue;
			}
			int _duration = r.ReadInt32();
			_item.mId = _id;
			_item.mDuration = _duration;
			_item.mStartTime = r.ReadInt32();
			_item.mType = r.ReadInt32();
			_item.mFlags = r.ReadInt32();
			_item.mIsFirstWin = r.ReadBoolean();
			_item.mUserId1 = r.ReadInt32();
			_item.mUserId2 = r.ReadInt32();
			_item.mUserId3 = r.ReadInt32();
			_item.mUserId4 = r.ReadInt32();
			// User ids below -UserMinId are stored negated, the same rule SendGetFriendInfo
			// applies.
			if (_item.mUserId1 < -NetworkableConfig.UserMinId)
				_item.mUserId1 = -_item.mUserId1;
			if (_item.mUserId2 < -NetworkableConfig.UserMinId)
				_item.mUserId2 = -_item.mUserId2;
			if (_item.mUserId3 < -NetworkableConfig.UserMinId)
				_item.mUserId3 = -_item.mUserId3;
			if (_item.mUserId4 < -NetworkableConfig.UserMinId)
				_item.mUserId4 = -_item.mUserId4;
			_item.Init ();
		}
		GuiPageStatistic.Instance.mPersonalTab.EndGamesInfo (_count);
	}

//	----------------------------
	public void SendCheckVip(string _hash) {
		mWriter.StartMessage (986);
		// Null and empty values are both written as string.Empty.
		mWriter.Write (string.IsNullOrEmpty(SystemInfo.deviceUniqueIdentifier) ? string.Empty : SystemInfo.deviceUniqueIdentifier);
		mWriter.Write (string.IsNullOrEmpty(_hash) ? string.Empty : _hash);
		mWriter.FinishMessage ();
		SendWriter (mWriter);
	}

	void RpcLobbyCheckVip(NetworkMessage _msg) {
		NetworkReader r = _msg.reader;
		UserInfoClient.Instance.CheckVip (r.ReadString(), r.ReadString());
	}

} // end of class

} // end of namespace
