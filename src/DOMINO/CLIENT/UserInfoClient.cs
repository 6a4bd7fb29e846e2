/*
 * Keeps the local player's client-side state for the domino lobby: a lobby state machine in
 * mState, static lobby and game connections, a friends cache, a port offset, and a VIP record
 * cached in PlayerPrefs for offline play. Server replies arrive through public methods such as
 * OnLoginComplete, CheckVip, GameWaitStart, GetEventReward and Read. These update the inherited
 * UserInfo fields, persist credentials and drive GuiManager pages and panels. Outgoing requests go
 * through sLobbyConnectionClient or sGameConnectionClient, or to GameManagerClientLobby when
 * sIsOffline is set. Login runs OnLobbyLoaded, OnConnect and GetUserInfo, then OnLoginComplete and
 * OnLogedIn on success, while a failed login steps through phases in BadLogin.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace DOMINO.CLIENT
{
    //====================================================================================
    public class UserInfoClient : UserInfo
    {
        /// <summary>
        /// PlayerPrefs keys: Id and Pass hold the last logged-in account, GuestId and GuestPass the
        /// guest account, H, P, T1 and U the cached VIP record read by CheckOfflineVip, N, L and
        /// the O keys the nick, level and options restored with it, and Port the saved port offset.
        /// </summary>
        private static string sPlayerPref_Id = "Id";
        private static string sPlayerPref_Pass = "Pass";
        private static string sPlayerPref_GuestId = "GuestId";
        private static string sPlayerPref_GuestPass = "GuestPass";
        private static string sPlayerPref_VipHash = "H";
        private static string sPlayerPref_VipParams = "P";
        private static string sPlayerPref_VipTime = "T1";
        private static string sPlayerPref_VipUserId = "U";
        private static string sPlayerPref_Nick = "N";
        private static string sPlayerPref_Level = "L";
        private static string sPlayerPref_GraphicLevel = "OGL";
        private static string sPlayerPref_SoundEffectLevel = "OSL";
        private static string sPlayerPref_Vibration = "OV";
        private static string sPlayerPref_Port = "Port";
        //------------------------------------------------------------
        public delegate void OnFriendOnlineStatusHandler(int _uid, bool _isOnline, int _lastVisit);
        public delegate void OnTournamentChangedHandler(bool _isActive);
        public delegate void OnUserInfoChangedHandler();
        //------------------------------------------------------------
        public EnumLobbyState mState = EnumLobbyState.Connection;
        //------------------------------------------------------------
        public static ConnectionLobbyClient sLobbyConnectionClient = null;
        public static ConnectionGameClient sGameConnectionClient = null;
        /// <summary>
        /// Set in the constructor, so it refers to the most recently constructed instance.
        /// </summary>
        public static UserInfoClient Instance;
        //------------------------------------------------------------
        public Dictionary<int, PlayerInfoClient> mFriends = new Dictionary<int, PlayerInfoClient>();
        public int mOnlineFriendsCount;
        public float mNextLevelScore = 0;
        /// <summary>
        /// Added to the lobby and scene base ports. The retry logic toggles it between 0 and 1, and
        /// OnLoginComplete saves it under the Port key.
        /// </summary>
        public int mAdditionalPort = 1;
        //------------------------------------------------------------
        public UserInfoClient()
        {
            // Restores the offset saved by the last successful login; with none saved it stays 1.
            // mUserId of -1 marks that no user is logged in.
            Instance = this;

            if (PlayerPrefs.HasKey(sPlayerPref_Port))
            {
                mAdditionalPort = PlayerPrefs.GetInt(sPlayerPref_Port);
            }

            mUserId = -1;
            mOnlineFriendsCount = 0;
        }
        //------------------------------------------------------------
        public static event OnUserInfoChangedHandler OnUserInfoChanged;
        public static event OnTournamentChangedHandler OnTournamentChanged;
        public static event OnFriendOnlineStatusHandler OnFriendOnlineStatus;
        public static event OnUserInfoChangedHandler OnFriendsLoaded;
        //------------------------------------------------------------
        public PlayerInfoClient GetFriend(int _id)
        {
            // Returns null both for unknown ids and for ids added by AddFriend(int) without data,
            // so callers cannot tell these apart; HasFriend can.
            PlayerInfoClient result = null;
            mFriends.TryGetValue(_id, out result);
            return result;
        }
        //------------------------------------------------------------
        public void OnLobbyConnect()
        {
            mState = EnumLobbyState.Connected;
        }
        //------------------------------------------------------------
        public void OnLobbyDisConnect()
        {
            // The connection is dropped first, so any OnLobbyLoaded call below opens a fresh
            // client instead of reusing this one.
            if (sLobbyConnectionClient != null)
            {
                ConnectionLobbyClient.DisconnectInstance(sLobbyConnectionClient);
                sLobbyConnectionClient = null;
            }

            // One retry on the other port, made only while still in Connection state and only when
            // the offset in use equals the saved one (0 if none is saved). Example: saved Port 1
            // and offset 1 give state ConnectionBadVersion and offset 0, then a reconnect on base
            // port + 0. A later disconnect is past Connection state and does not retry. On a first
            // run the offset 1 differs from the default 0, so no retry happens.
            if (mState == EnumLobbyState.Connection)
            {
                int port = PlayerPrefs.HasKey(sPlayerPref_Port) ? PlayerPrefs.GetInt(sPlayerPref_Port) : 0;
                if (mAdditionalPort == port)
                {
                    mState = EnumLobbyState.ConnectionBadVersion;
                    mAdditionalPort = mAdditionalPort > 0 ? 0 : 1;
                    OnLobbyLoaded();
                    return;
                }
            }

            // During a real pause the state is left unchanged and no dialog is shown.
            if (GuiManager.Instance.mIsRealPause)
            {
                return;
            }

            mState = EnumLobbyState.Disconnected;

            // CheckOfflineVip returns true when the cached VIP record is rejected and cleared, and
            // that case goes to GuiManager.OnLobbyDisConnect. When it returns false, the page is
            // unselected and a dialog offers PLAY_OFFLINE or EXIT.
            if (CheckOfflineVip())
            {
                GuiManager.Instance.OnLobbyDisConnect();
                return;
            }

            GuiManager.Instance.UnselectCurPage();
            GuiPageOkCancel.Instance.Select(null, EnumGuiId.ERROR_BAD_CONNECTION_TO_SERVER,
                    GuiManager.Instance.OnPlayOffline, GameManagerClientLobby.Instance.OnExit,
                    EnumGuiId.PLAY_OFFLINE, EnumGuiId.EXIT);
        }
        //------------------------------------------------------------
        public bool CheckOfflineVip()
        {
            // Validates the record written by CheckVip step by step. Each failed step clears it
            // through ResetVipParams and returns true. If every step passes, the user id, VIP
            // time, nick, level and options are loaded from it and the method returns false.
            if (!PlayerPrefs.HasKey(sPlayerPref_VipTime))
            {
                ResetVipParams();
                return true;
            }

            // T1 holds the time of the last accepted check in coded form. A value below 1 or later
            // than the current sSecondsRelative is rejected: a stored 1000 with the clock at 900
            // fails.
            int vipTime = LoadCodedInt(sPlayerPref_VipTime);
            if (vipTime < 1 || vipTime > GameManager.sSecondsRelative)
            {
                ResetVipParams();
                return true;
            }

            if (!PlayerPrefs.HasKey(sPlayerPref_VipParams))
            {
                ResetVipParams();
                return true;
            }

            string checked_pref = PlayerPrefs.GetString(sPlayerPref_VipParams);
            if (string.IsNullOrEmpty(checked_pref))
            {
                ResetVipParams();
                return true;
            }

            // After decoding, P is split on commas. Field 0 must equal the H hash, field 1 the
            // user id stored under U, field 2 is the VIP expiry and field 3 a device identifier.
            // Fewer than four fields rejects the record.
            checked_pref = CrackIsOnlyOne.Decode(checked_pref);
            string[] data = checked_pref.Split(',');
            if (data.Length < 4)
            {
                ResetVipParams();
                return true;
            }

            if (!PlayerPrefs.HasKey(sPlayerPref_VipHash))
            {
                ResetVipParams();
                return true;
            }

            string real_hash = PlayerPrefs.GetString(sPlayerPref_VipHash);
            if (string.IsNullOrEmpty(real_hash) || !real_hash.Equals(data[0]))
            {
                ResetVipParams();
                return true;
            }

            if (!PlayerPrefs.HasKey(sPlayerPref_VipUserId))
            {
                ResetVipParams();
                return true;
            }

            int real_user_id = LoadCodedInt(sPlayerPref_VipUserId);

            int user_id = LoadCodedInt(sPlayerPref_VipUserId);
            // The user id parsed from field 1 must match the coded value stored under U.
            if(!int.TryParse(data[1], out user_id) || user_id != real_user_id)
            {
                ResetVipParams();
                return true;
            }

            // The record holds only on the device whose SystemInfo.deviceUniqueIdentifier matches
            // field 3.
            if (!data[3].Equals(SystemInfo.deviceUniqueIdentifier))
            {
                ResetVipParams();
                return true;
            }

            int time;
            // An expiry that does not parse, or that lies before the current time, ends offline
            // VIP.
            if(!int.TryParse(data[2], out time) || time < GameManager.sSecondsRelative)
            {
                ResetVipParams();
                return true;
            }

            mVipTime = time;
            mUserId = user_id;

            if (PlayerPrefs.HasKey(sPlayerPref_Nick))
            {
                mNickName = PlayerPrefs.GetString(sPlayerPref_Nick);
            }

            // Moves the T1 stamp to now, so the next check compares against this moment.
            SaveCodedInt(GameManager.sSecondsRelative, sPlayerPref_VipTime);

            if (PlayerPrefs.HasKey(sPlayerPref_Level))
            {
                mLevel = PlayerPrefs.GetInt(sPlayerPref_Level);
            }

            if (PlayerPrefs.HasKey(sPlayerPref_GraphicLevel))
            {
                OptionsClient.Instance.SetupGraphicLevel(PlayerPrefs.GetInt(sPlayerPref_GraphicLevel));
            }

            if (PlayerPrefs.HasKey(sPlayerPref_SoundEffectLevel))
            {
                OptionsClient.Instance.SetupSoundEffectLevel(PlayerPrefs.GetInt(sPlayerPref_SoundEffectLevel));
            }

            if (PlayerPrefs.HasKey(sPlayerPref_Vibration))
            {
                OptionsClient.Instance.mVibration = (PlayerPrefs.GetInt(sPlayerPref_Vibration) == 0) ? false : true;
            }

            PlayerPrefs.Save();

            return false;
        }
        //------------------------------------------------------------
        public void BadVersion()
        {
            // Uses the same single-retry rule as OnLobbyDisConnect, but the connection is kept, so
            // OnLobbyLoaded calls ReconnectToNewHost on it with the toggled offset. When no retry
            // applies, GuiManager reports the bad version.
            if (mState == EnumLobbyState.Connection)
            {
                int port = PlayerPrefs.HasKey(sPlayerPref_Port) ? PlayerPrefs.GetInt(sPlayerPref_Port) : 0;
                if (mAdditionalPort == port)
                {
                    mState = EnumLobbyState.ConnectionBadVersion;
                    mAdditionalPort = mAdditionalPort > 0 ? 0 : 1;
                    OnLobbyLoaded();
                    return;
                }
            }

            GuiManager.Instance.BadVersion();
        }
        //------------------------------------------------------------
        public void OnPause()
        {
            // Marks the lobby as Disconnected before the connection is dropped.
            mState = EnumLobbyState.Disconnected;

            if (sLobbyConnectionClient != null)
            {
                ConnectionLobbyClient.DisconnectInstance(sLobbyConnectionClient);
                sLobbyConnectionClient = null;
            }
        }
        //------------------------------------------------------------
        public bool IsInLobby()
        {
            // Depends on the declaration order of EnumLobbyState: every state declared before
            // GameStart counts as being in the lobby.
            return (mState < EnumLobbyState.GameStart);
        }
        //------------------------------------------------------------
        public void GameDestroyed()
        {
            // Clears the game and closes only the game connection; the lobby connection stays
            // open.
            GameDominoClient.Instance.Clear();

            if (sGameConnectionClient != null)
            {
                ConnectionGameClient.DisconnectInstance(sGameConnectionClient);
                sGameConnectionClient = null;
            }
        }
        //------------------------------------------------------------
        public void Capitulate()
        {
            // Offline games return straight to the lobby with no penalty. Online, the surrender is
            // counted and LevelScorePenalty is taken from the level score, and from the tournament
            // score when in the current tournament. Each score is clamped at 0: a score of 3 minus
            // a penalty of 5 is stored as 0.
            if (GameManagerClientLobby.sIsOffline)
            {
                GameManagerClientLobby.Instance.OfflineReturnToLobby();
            }
            else
            {
                mGameSurrendered++;
                if (mTournamentId == GameManager.sTournamentId)
                {
                    mTournamentScore -= NetworkableConfig.LevelScorePenalty;
                    if (mTournamentScore < 0)
                    {
                        mTournamentScore = 0;
                    }
                }

                mLevelScore -= NetworkableConfig.LevelScorePenalty;
                if (mLevelScore < 0)
                {
                    mLevelScore = 0;
                }
                UserInfoChanged();
            }

            // In both branches the game is torn down and the state returns to LogedIn.
            GameDestroyed();

            GuiManager.Instance.PrepareReturnToLobby(false);
            mState = EnumLobbyState.LogedIn;
        }

        //------------------------------------------------------------
        public void OnLobbyLoaded()
        {
            GuiManager.Instance.ProcessInput(false, EnumGuiId.AUTHORIZATION);

            // In ConnectionBadVersion with a live client, the existing client is pointed at the
            // new port and the method ends. With no client it falls through and opens a new one.
            // Any other state restarts from Connection with a fresh client.
            if (mState == EnumLobbyState.ConnectionBadVersion)
            {
                if (sLobbyConnectionClient != null)
                {
                    sLobbyConnectionClient.ReconnectToNewHost(NetworkableConfig.LobbyServerHost, NetworkableConfig.ServerPortLobby + mAdditionalPort);
                    return;
                }
            }
            else
            {
                mState = EnumLobbyState.Connection;
                if (sLobbyConnectionClient != null)
                {
                    ConnectionLobbyClient.DisconnectInstance(sLobbyConnectionClient);
                    sLobbyConnectionClient = null;
                }
            }


            // The offline loading button is shown only when a valid VIP record was loaded, that
            // is, when CheckOfflineVip returned false.
            if (!CheckOfflineVip())
            {
                GuiManager.Instance.mOfflineLoadingButton.SetActive(true);
            }

            // Connects to the lobby base port plus the current offset.
            sLobbyConnectionClient = new ConnectionLobbyClient();
            sLobbyConnectionClient.Connect(NetworkableConfig.LobbyServerHost, NetworkableConfig.ServerPortLobby + mAdditionalPort);
        }
        //------------------------------------------------------------
        public void OnConnect()
        {
            // After switching to online mode, it logs in automatically with phase 2 when a saved
            // account id of at least UserMinId and a non-empty password exist. Otherwise it shows
            // the first-login page.
            GameManagerClientLobby.sIsOffline = false;
            GuiManager.Instance.SwitchOnlineMode(true);

            if (PlayerPrefs.HasKey(sPlayerPref_Id))
            {
                int id = PlayerPrefs.GetInt(sPlayerPref_Id);
                if (id >= NetworkableConfig.UserMinId)
                {
            if (PlayerPrefs.HasKey(sPlayerPref_Pass) && !string.IsNullOrEmpty(PlayerPrefs.GetString(sPlayerPref_Pass)))
            {
                GetUserInfo(2);
                return;
            }
                }
            }

            GuiManager.Instance.SelectPage(EnumLobbyPage.FIRST_LOGIN);
        }
        //------------------------------------------------------------
        public void GetUserInfoVk(string _token, int _userId)
        {
            // As in the other request wrappers below, a missing lobby connection is handled as a
            // disconnect and nothing is sent.
            if (sLobbyConnectionClient == null)
            {
                OnLobbyDisConnect();
                return;
            }
            sLobbyConnectionClient.SendGetUserInfoVk(_token, _userId);
        }

        //------------------------------------------------------------
        public void GetUserInfoOk(string _token, long _userId)
        {
            if (sLobbyConnectionClient == null)
            {
                OnLobbyDisConnect();
                return;
            }
            sLobbyConnectionClient.SendGetUserInfoOk(_token, _userId);
        }
        //------------------------------------------------------------
        public void GetUserInfoFb(string _token, long _userId)
        {
            if (sLobbyConnectionClient == null)
            {
                OnLobbyDisConnect();
                return;
            }
            sLobbyConnectionClient.SendGetUserInfoFb(_token, _userId);
        }
        //------------------------------------------------------------
        public void GetUserInfoFbMy(string _token, long _userId)
        {
            if (sLobbyConnectionClient == null)
            {
                OnLobbyDisConnect();
                return;
            }
            sLobbyConnectionClient.SendGetUserInfoFbMy(_token, _userId);
        }
        //------------------------------------------------------------
        public void GetUserInfoGoogle(string _token, string _id)
        {
            if (sLobbyConnectionClient == null)
            {
                OnLobbyDisConnect();
                return;
            }
            // Unlike the VK, OK and Facebook variants, this one calls ProcessInput(false,
            // AUTHORIZATION) before sending.
            GuiManager.Instance.ProcessInput(false, EnumGuiId.AUTHORIZATION);
            sLobbyConnectionClient.SendGetUserInfoGoogle(_token, _id);
        }
        //------------------------------------------------------------
        public void GetUserInfo(int _phase)
        {
            if (sLobbyConnectionClient == null)
            {
                OnLobbyDisConnect();
                return;
            }
            GuiManager.Instance.ProcessInput(false, EnumGuiId.AUTHORIZATION);

            // Phase 1 is sent as phase 2. Phase 2 uses the saved account id and password when that
            // id is at least UserMinId. Every other case, including phase 0 and a missing or low
            // saved id, falls through to a guest request with phase 3.
            if (_phase == 1)
            {
                _phase = 2;
            }
            if (_phase == 2)
            {
                if (PlayerPrefs.HasKey(sPlayerPref_Id))
                {
                    int id = PlayerPrefs.GetInt(sPlayerPref_Id);
                    if (id >= NetworkableConfig.UserMinId)
                    {
                        sLobbyConnectionClient.SendGetUserInfo(_phase, PlayerPrefs.GetString(sPlayerPref_Pass), id);
                        return;
                    }
                }
            }

            // With no saved guest, id 0 and an empty password are sent.
            sLobbyConnectionClient.SendGetUserInfo(3, PlayerPrefs.HasKey(sPlayerPref_GuestPass) ? PlayerPrefs.GetString(sPlayerPref_GuestPass) : string.Empty,
                PlayerPrefs.HasKey(sPlayerPref_GuestId) ? PlayerPrefs.GetInt(sPlayerPref_GuestId) : 0);
        }
        //------------------------------------------------------------
        public void SendSignAccountGoogle(string _token, string _userId)
        {
            // Sends the SignAccount request for a Google account, with the same connection guard
            // as the login wrappers.
            if (sLobbyConnectionClient == null)
            {
                OnLobbyDisConnect();
                return;
            }
            sLobbyConnectionClient.SendSignAccountGoogle(_token, _userId);
        }
        //------------------------------------------------------------
        public void SendSignAccountVk(string _token, int _userId)
        {
            if (sLobbyConnectionClient == null)
            {
                OnLobbyDisConnect();
                return;
            }
            sLobbyConnectionClient.SendSignAccountVk(_token, _userId);
        }
        //------------------------------------------------------------
        public void SendSignAccountOk(string _token, int _userId)
        {
            if (sLobbyConnectionClient == null)
            {
                OnLobbyDisConnect();
                return;
            }
            sLobbyConnectionClient.SendSignAccountOk(_token, _userId);
        }
        //------------------------------------------------------------
        public void SendSignAccountFb(string _token, long _userId)
        {
            if (sLobbyConnectionClient == null)
            {
                OnLobbyDisConnect();
                return;
            }
            sLobbyConnectionClient.SendSignAccountFb(_token, _userId);
        }
        //------------------------------------------------------------
        public void BadLogin(int _phase)
        {
            // Once logged in, a failure only shows a message. Before that, each phase falls back
            // one step. Phase 1 shows AUTH_ERROR and retries with the saved account (2). Phase 2
            // clears the saved account and retries as guest (3). Phase 3 clears the guest entry
            // and retries as guest with id 0 and an empty password.
            if (mState == EnumLobbyState.LogedIn)
            {
                GuiManager.Instance.ShowMessage(EnumWordsId.ERROR_BAD_LOGIN);
                return;
            }

            if (_phase == 1)
            {
                GuiManager.Instance.ShowInfoPanel(EnumGuiId.AUTH_ERROR);
                GetUserInfo(2);
            }
            else if (_phase == 2)
            {
                PlayerPrefs.SetInt(sPlayerPref_Id, 0);
                PlayerPrefs.SetString(sPlayerPref_Pass, string.Empty);
                PlayerPrefs.Save();
                GetUserInfo(3);
            }
            else if (_phase == 3)
            {
                PlayerPrefs.SetInt(sPlayerPref_GuestId, 0);
                PlayerPrefs.SetString(sPlayerPref_GuestPass, string.Empty);
                PlayerPrefs.Save();
                GetUserInfo(3);
            }
            else
            {
                GuiManager.Instance.ShowMessage(EnumWordsId.ERROR_BAD_LOGIN);
            }
        }
        //------------------------------------------------------------
        public bool HasGuestAccount()
        {
            // True only for a saved guest id of at least UserMinId that differs from the current
            // user, so a user logged in as that guest gets false.
            if (!PlayerPrefs.HasKey(sPlayerPref_GuestId))
            {
                return false;
            }

            int guest_id = PlayerPrefs.GetInt(sPlayerPref_GuestId);
            return (guest_id >= NetworkableConfig.UserMinId && guest_id != mUserId);
        }
        //------------------------------------------------------------
        public void OnLoginComplete(bool _isTournamentEnd, int _phase, string _pass)
        {
            // Friend prefabs are destroyed before the dictionary is cleared; null placeholders and
            // friends without a prefab are skipped.
            SetTournamentEnd(_isTournamentEnd);

            if (mFriends.Count > 0)
            {
                foreach (PlayerInfoClient fr in mFriends.Values)
                {
                    if (fr != null && fr.mPrefab != null)
                    {
                        Object.DestroyImmediate(fr.mPrefab.gameObject);
                    }
                }
                mFriends.Clear();
            }

            // A user id below UserMinId is only logged and is still saved below.
            if (mUserId < NetworkableConfig.UserMinId)
            {
                Debug.Log("PlayerPrefs mUserId: " + mUserId);
            }
            PlayerPrefs.SetInt(sPlayerPref_Id, mUserId);
            PlayerPrefs.SetString(sPlayerPref_Pass, _pass);

            // Phase 3 also stores the credentials as the guest account. Phase 0 with a guest id
            // equal to this user clears the guest entry, after which HasGuestAccount returns
            // false.
            if (_phase == 3)
            {
                PlayerPrefs.SetInt(sPlayerPref_GuestId, mUserId);
                PlayerPrefs.SetString(sPlayerPref_GuestPass, _pass);
            }
            else if (_phase == 0 && PlayerPrefs.HasKey(sPlayerPref_GuestId) && 
                                    PlayerPrefs.GetInt(sPlayerPref_GuestId) == mUserId)
            {
                PlayerPrefs.SetInt(sPlayerPref_GuestId, 0);
                PlayerPrefs.SetString(sPlayerPref_GuestPass, string.Empty);
            }

            // Saving the offset here is what lets the port retry in OnLobbyDisConnect and
            // BadVersion match on later connections.
            PlayerPrefs.SetInt(sPlayerPref_Port, mAdditionalPort);
            PlayerPrefs.Save();

            // Only phase 0 reports the profile as signed and shows the SIGNED panel.
            if (_phase == 0)
            {
                GuiPageProfile.Instance.OnSigned();
                GuiManager.Instance.ShowInfoPanel(EnumGuiId.SIGNED);
            }

            OnLogedIn();
        }
        //------------------------------------------------------------
        public void SendUserInfo(string _nickName, string _avatar, string _email)
        {
            if (sLobbyConnectionClient == null)
            {
                OnLobbyDisConnect();
                return;
            }
            sLobbyConnectionClient.SendUserInfo(_nickName, _avatar, _email);
        }
        //------------------------------------------------------------
        public void OnLogedIn()
        {
            // Offline, the lobby connection is closed; online, signing params are checked.
            if (GameManagerClientLobby.sIsOffline)
            {
                if (sLobbyConnectionClient != null)
                {
                    ConnectionLobbyClient.DisconnectInstance(sLobbyConnectionClient);
                    sLobbyConnectionClient = null;
                }
            }
            else
            {
                GameManagerClientLobby.Instance.CheckSigningParams();
            }

            mState = EnumLobbyState.LogedIn;
            UserInfoChanged();

            GuiManager.Instance.LoginComplete();

            // Offline logins stop here, with no tournament or VIP check.
            if (GameManagerClientLobby.sIsOffline)
            {
                return;
            }

            // A pending tournament end is shown. Otherwise listeners learn whether a tournament id
            // is set.
            if (IsTournamentEnd())
            {
                TournamentEnd();
            }
            else if(OnTournamentChanged != null)
            {
                OnTournamentChanged(mTournamentId > 0);
            }

            // An active VIP asks the server for a check, sending the stored hash or null, and
            // CheckVip handles the reply. An expired VIP clears the cached record.
            if (mVipTime > GameManager.sSecondsRelative)
            {
                string hash = null;
                if (PlayerPrefs.HasKey(sPlayerPref_VipHash))
                {
                    hash = PlayerPrefs.GetString(sPlayerPref_VipHash);
                }

                sLobbyConnectionClient.SendCheckVip(hash);
            }
            else
            {
                ResetVipParams();
            }
        }
        //------------------------------------------------------------
        private void ResetVipParams()
        {
            // Removes only the four VIP keys; the nick, level and option keys stay.
            PlayerPrefs.DeleteKey(sPlayerPref_VipHash);
            PlayerPrefs.DeleteKey(sPlayerPref_VipParams);
            PlayerPrefs.DeleteKey(sPlayerPref_VipTime);
            PlayerPrefs.DeleteKey(sPlayerPref_VipUserId);
            PlayerPrefs.Save();
        }
        //------------------------------------------------------------
        public void OnVipChanged(int _itemId, int _changedValue)
        {
            // _changedValue is an absolute time in sSecondsRelative units, as GetEventReward
            // passes now plus the reward. The cache is cleared and the check is sent with a null
            // hash, so the reply cannot match H and CheckVip stores a new record.
            mVipTime = _changedValue;
            GuiManager.Instance.OnVipChanged(_itemId);

            ResetVipParams();
            sLobbyConnectionClient.SendCheckVip(null);
        }
        //------------------------------------------------------------
        public void CheckVip(string _hash, string _params)
        {
            // An empty hash from the server clears the record. A hash that differs from H rewrites
            // the full record with nick, level and options, and with T1 set to now. A matching
            // hash leaves everything untouched.
            if(string.IsNullOrEmpty(_hash))
            {
                ResetVipParams();
                return;
            }

            string real_hash = null;
            if (PlayerPrefs.HasKey(sPlayerPref_VipHash))
            {
                real_hash = PlayerPrefs.GetString(sPlayerPref_VipHash);
            }

            if(string.IsNullOrEmpty(real_hash) || !_hash.Equals(real_hash))
            {
                PlayerPrefs.SetString(sPlayerPref_VipHash, _hash);
                PlayerPrefs.SetString(sPlayerPref_VipParams, _params);
                PlayerPrefs.SetString(sPlayerPref_Nick, mNickName);
                SaveCodedInt(GameManager.sSecondsRelative, sPlayerPref_VipTime);
                // U and T1 are written with SaveCodedInt, so CheckOfflineVip must read them with
                // LoadCodedInt.
                SaveCodedInt(mUserId, sPlayerPref_VipUserId);
                PlayerPrefs.SetInt(sPlayerPref_Level, mLevel);
                PlayerPrefs.SetInt(sPlayerPref_GraphicLevel, OptionsClient.Instance.mGraphicLevel);
                PlayerPrefs.SetInt(sPlayerPref_SoundEffectLevel, OptionsClient.Instance.mSoundEffectLevel);
                PlayerPrefs.SetInt(sPlayerPref_Vibration, OptionsClient.Instance.mVibration ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
        //------------------------------------------------------------
        private void SaveCodedInt(int _value, string _userPref)
        {
            // The four swaps amount to exchanging byte 0 with byte 1 and byte 2 with byte 3. On a
            // little-endian platform, 1 is [01,00,00,00], becomes [00,01,00,00] and is saved as
            // 256.
            byte[] bytes = System.BitConverter.GetBytes(_value);
            byte b = bytes[3];
            bytes[3] = bytes[0];
            bytes[0] = b;

            b = bytes[2];
            bytes[2] = bytes[1];
            bytes[1] = b;

            b = bytes[3];
            bytes[3] = bytes[1];
            bytes[1] = b;

            b = bytes[2];
            bytes[2] = bytes[0];
            bytes[0] = b;

            _value = System.BitConverter.ToInt32(bytes, 0);
            PlayerPrefs.SetInt(_userPref, _value);
        }
        //------------------------------------------------------------
        private int LoadCodedInt(string _userPref)
        {
            // These four swaps also reduce to exchanging bytes 0 with 1 and 2 with 3, so this
            // method undoes SaveCodedInt and 256 reads back as 1. A missing key reads 0, which
            // stays 0.
            int _value = PlayerPrefs.GetInt(_userPref);
            byte[] bytes = System.BitConverter.GetBytes(_value);
            byte b = bytes[2];
            bytes[2] = bytes[0];
            bytes[0] = b;

            b = bytes[3];
            bytes[3] = bytes[1];
            bytes[1] = b;

            b = bytes[2];
            bytes[2] = bytes[1];
            bytes[1] = b;

            b = bytes[3];
            bytes[3] = bytes[0];
            bytes[0] = b;

            _value = System.BitConverter.ToInt32(bytes, 0);
            return _value;
        }
        //------------------------------------------------------------
        public void UserInfoChanged()
        {
            if (OnUserInfoChanged != null)
            {
                OnUserInfoChanged();
            }
        }
        //------------------------------------------------------------
        public void FriendsLoaded()
        {
            if (OnFriendsLoaded != null)
            {
                OnFriendsLoaded();
            }
        }
        //------------------------------------------------------------
        public void GetFriendInfo(int _friendId)
        {
            // Does nothing when there is no lobby connection.
            if(sLobbyConnectionClient != null)
            {
                sLobbyConnectionClient.SendGetFriendInfo(_friendId);
            }
        }
        //------------------------------------------------------------
        public void AddFriend(int _friendId)
        {
            // Adds the id with a null value, so HasFriend is true while GetFriend still returns
            // null. An existing entry is overwritten with null.
            mFriends[_friendId] = null;
        }
        //------------------------------------------------------------
        public void AddFriend(PlayerInfoClient _friend)
        {
            // A missing entry or null placeholder receives the new object. An existing object is
            // kept and refreshed with Init, so references to it stay valid.
            PlayerInfoClient fr = GetFriend(_friend.mUserId);
            if(fr == null)
            {
                mFriends[_friend.mUserId] = _friend;
                return;
            }
            
            fr.Init(_friend);
        }
        //------------------------------------------------------------
        public void RemoveFriend(int _id)
        {
            mFriends.Remove(_id);
        }
        //------------------------------------------------------------
        public bool HasFriend(int _friendId)
        {
            return mFriends.ContainsKey(_friendId);
        }
        //------------------------------------------------------------
        public void HasInviteToGame(bool _hasInvites)
        {
            // Invites are fetched only when logged in; in any other state the HAS_INVITES panel is
            // shown instead. A false flag calls ProcessInput(true, LOADING).
            if(_hasInvites)
            {
                if(mState == EnumLobbyState.LogedIn)
                {
                    if(sLobbyConnectionClient != null)
                    {
                        sLobbyConnectionClient.SendGetInvites();
                    }
                }
                else
                {
                    GuiManager.Instance.ShowInfoPanel(EnumGuiId.HAS_INVITES);
                }
            }
            else
            {
                GuiManager.Instance.ProcessInput(true, EnumGuiId.LOADING);
            }
        }
        //------------------------------------------------------------
        public void SendGameWaitStop()
        {
            // Runs only in GameWaitStart. The SendGameWaitStop state marks the pending request, so
            // GameWaitStop accepts exactly one server confirmation.
            if (mState != EnumLobbyState.GameWaitStart)
            {
                return;
            }

            mState = EnumLobbyState.SendGameWaitStop;

            GuiManager.Instance.ProcessInput(false, EnumGuiId.LOADING);
            if(sLobbyConnectionClient != null)
            {
                sLobbyConnectionClient.SendGameWaitStop();
            }
        }
        //------------------------------------------------------------
        public void GameWaitStop()
        {
            // Confirmations are ignored when no stop was requested. An accepted one returns to
            // LogedIn and refreshes invites.
            if (mState != EnumLobbyState.SendGameWaitStop)
            {
                return;
            }

            mState = EnumLobbyState.LogedIn;
            GuiManager.Instance.GameWaitStop();

            if(sLobbyConnectionClient != null)
            {
                sLobbyConnectionClient.SendGetInvites();
            }
        }
        //------------------------------------------------------------
        public void SendGameReady()
        {
            // The state is set before the request is routed to the offline manager or the server.
            mState = EnumLobbyState.LobbyGameReady;

            if(GameManagerClientLobby.sIsOffline)
            {
                GameManagerClientLobby.Instance.OfflineGameReady();
            }
            else if(sLobbyConnectionClient != null)
            {
                sLobbyConnectionClient.SendGameReady();
            }
        }
        //------------------------------------------------------------
        public void SendPlayerStep(int _value1, int _value2, int _tableEnd)
        {
            if (GameManagerClientLobby.sIsOffline)
            {
                GameManagerClientLobby.Instance.OfflinePlayerStep(_value1, _value2, _tableEnd);
                return;
            }

            if (sGameConnectionClient != null)
            {
                sGameConnectionClient.SendPlayerStep(_value1, _value2, _tableEnd);
            }
        }
        //------------------------------------------------------------
        public void ReturnToLobby()
        {
            // The state is set to LogedIn before the game is torn down and invites are refreshed.
            mState = EnumLobbyState.LogedIn;
            GameDestroyed();

            if (sLobbyConnectionClient != null)
            {
                sLobbyConnectionClient.SendGetInvites();
            }
        }
        //------------------------------------------------------------
        public void GameEnd(bool _isWin, bool _isWithFriends, bool _isNotAwake)
        {
            // Offline results change no statistics.
            if (GameManagerClientLobby.sIsOffline)
            {
                return;
            }

            // A game with friends, or one where _isNotAwake is false, only updates game and win
            // counts. The rewards below run only for a game without friends where _isNotAwake is
            // true.
            if (_isWithFriends || !_isNotAwake)
            {
                mGameCount++;

                if (_isWin)
                {
                    mGameWins++;
                }

                UserInfoChanged();
                return;
            }

            // The random-game event is marked once its reward time has passed and it is not yet
            // marked as played.
            if (mRandomGameChipsTime < GameManager.sSecondsRelative && !IsRandomGamePlayed())
            {
                GuiPageEvents.Instance.RandomGamePlayed();
                SetRandomGamePlayed(true);
            }

            // The tournament score gains 10 for a win and 3 otherwise, only within the current
            // tournament.
            if (mTournamentId == GameManager.sTournamentId)
            {
                mTournamentScore += _isWin ? 10 : 3;
            }

            // The chips-win panel appears only when the game was not started for free.
            bool player_pay = !GuiManager.Instance.mGameStarterIsFree;

            if (_isWin && player_pay)
            {
                GuiManager.Instance.ShowInfoPanel(EnumGuiId.GAME_WIN_CHIPS);
            }

            // base.GameEnd returns true on level up, and the next-level threshold is then
            // recomputed from mLevel.
            if (base.GameEnd(_isWin, player_pay, mNextLevelScore))
            {
                GuiManager.Instance.ShowInfoPanel(EnumGuiId.LEVEL_UP);
                mNextLevelScore = NetworkableConfig.GetNextLevelScore(mLevel);
                GuiPageEvents.Instance.LevelChipsReady();
            }

            UserInfoChanged();
        }
        //------------------------------------------------------------
        public void RemoveGameTicket()
        {
            // Never goes below zero.
            mTickets--;
            if(mTickets < 0)
            {
                mTickets = 0;
            }
        }
        //------------------------------------------------------------
        public void HandoverToGame(string _host)
        {
            // Any earlier game connection is closed before the new one connects to _host at the
            // scene base port plus the offset.
            mState = EnumLobbyState.Handover;

            if (sGameConnectionClient != null)
            {
                ConnectionGameClient.DisconnectInstance(sGameConnectionClient);
                sGameConnectionClient = null;
            }

            sGameConnectionClient = new ConnectionGameClient();
            sGameConnectionClient.Connect(_host, NetworkableConfig.ServerPortScene + mAdditionalPort);
        }
        //------------------------------------------------------------
        public void SendGameWaitStart(int _gameType, int[] _friendIds = null)
        {
            // The state changes even without a lobby connection, in which case no request is sent.
            mState = EnumLobbyState.SendGameWaitStart;

            if(sLobbyConnectionClient != null)
            {
                sLobbyConnectionClient.SendGameWaitStart(_gameType, _friendIds);
            }
        }
        //------------------------------------------------------------
        public void GameWaitStart(int _waitPlayersCount, int _waitTime)
        {
            // Accepted only while a wait start is pending or already running. The third argument
            // tells the GUI whether this is a repeat update, so it is computed before the state
            // changes.
            if(mState != EnumLobbyState.SendGameWaitStart && mState != EnumLobbyState.GameWaitStart)
            {
                return;
            }

            GuiManager.Instance.GameWaitStart(_waitPlayersCount,_waitTime, mState == EnumLobbyState.GameWaitStart);
            mState = EnumLobbyState.GameWaitStart;
        }
        //------------------------------------------------------------
        public void GetEventRewardInviteFriends(int _reward, int _friendsInvited, int _rewardCount)
        {
            // The chip total is replaced, not increased. The panel shows _rewardCount times 100,
            // so 3 shows "300".
            mChips = _reward;
            mFriendsInvited = _friendsInvited;

            GuiTopPanel.Instance.ChipsChanged();
            GuiPageEvents.Instance.GetRewardInviteFriends();
            GuiManager.Instance.ShowInfoPanel(EnumGuiId.INVITE_FRIENDS_REWARD, (_rewardCount * 100).ToString());
        }
        //------------------------------------------------------------
        public void GetEventReward(int _id, int _reward)
        {
            // Chip and ticket values are new totals that are assigned, not added. Timed rewards
            // reopen one day after now. Ids 6 and anything above 9 are ignored.
            switch (_id)
            {
                case 0:
                    mChips = _reward;
                    mDayChipsTime = GameManager.sSecondsRelative + TimeConverter.SecondsInDay;

                    GuiTopPanel.Instance.ChipsChanged();
                    GuiPageEvents.Instance.GetDayChips();
                    GuiManager.Instance.ShowInfoPanel(EnumGuiId.DAY_CHIPS_REWARD);
                    break;
                case 1:
                    mChips = _reward;
                    mLevelChipsTime = GameManager.sSecondsRelative + TimeConverter.SecondsInDay;

                    GuiTopPanel.Instance.ChipsChanged();
                    GuiPageEvents.Instance.GetLevelChips();
                    GuiManager.Instance.ShowInfoPanel(EnumGuiId.LEVEL_CHIPS_REWARD);
                    break;
                case 2:
                    mChips = _reward;
                    mRandomGameChipsTime = GameManager.sSecondsRelative + TimeConverter.SecondsInDay;

                    GuiTopPanel.Instance.ChipsChanged();
                    GuiPageEvents.Instance.GetRandomGameChips();
                    GuiManager.Instance.ShowInfoPanel(EnumGuiId.RANDOM_GAME_CHIPS_REWARD);
                    break;
                case 3:
                    mTickets = _reward;
                    mTicketsTime = GameManager.sSecondsRelative + TimeConverter.SecondsInDay;

                    GuiTopPanel.Instance.TicketsChanged();
                    GuiPageEvents.Instance.GetTickets();
                    GuiManager.Instance.ShowInfoPanel(EnumGuiId.TICKETS_REWARD, _reward.ToString());
                    break;
                case 4:
                    mChips = _reward;
                    SetRewardGoogle();

                    GuiTopPanel.Instance.ChipsChanged();
                    GuiPageEvents.Instance.GetRewardLinkGoogle();
                    GuiManager.Instance.ShowInfoPanel(EnumGuiId.LINK_REWARD);
                    break;
                case 5:
                    mChips = _reward;
                    SetRewardVk();

                    GuiTopPanel.Instance.ChipsChanged();
                    GuiPageEvents.Instance.GetRewardLinkVk();
                    GuiManager.Instance.ShowInfoPanel(EnumGuiId.LINK_REWARD);
                    break;
                case 8:
                    mChips = _reward;
                    SetRewardOk();

                    GuiTopPanel.Instance.ChipsChanged();
                    GuiPageEvents.Instance.GetRewardLinkOk();
                    GuiManager.Instance.ShowInfoPanel(EnumGuiId.LINK_REWARD);
                    break;
                case 9:
                    mChips = _reward;
                    SetRewardFb();

                    GuiTopPanel.Instance.ChipsChanged();
                    GuiPageEvents.Instance.GetRewardLinkFb();
                    GuiManager.Instance.ShowInfoPanel(EnumGuiId.LINK_REWARD);
                    break;
                case 7:
                    // _reward is seconds added to now: 3600 at time 5000 gives a VIP time of 8600
                    // through OnVipChanged, after the tournament stars are reset.
                    mTournamentStars = 0;
                    mTournamentStarsId = 0;

                    OnVipChanged(-1, _reward + GameManager.sSecondsRelative);
                    GuiManager.Instance.ShowInfoPanel(EnumGuiId.STARS_TO_VIP_REWARD);
                    break;
            }
        }
        //------------------------------------------------------------
        public void WaitGameWithFriends(int _userId)
        {
            // Only the user's own id moves the state to GameWaitStart; the GUI is told for any id.
            if(_userId == mUserId)
            {
                mState = EnumLobbyState.GameWaitStart;
            }

            GuiManager.Instance.GameWithFriendsWaitStart(_userId);
        }
        //------------------------------------------------------------
        public void CancelGameWithFriends(bool _isOnlyFriends, int _cancellerId)
        {
            // Returns to LogedIn whoever cancelled, then refreshes invites.
            mState = EnumLobbyState.LogedIn;

            GuiManager.Instance.GameWithFriendsWaitCancel(_isOnlyFriends, _cancellerId);

            if(sLobbyConnectionClient != null)
            {
                sLobbyConnectionClient.SendGetInvites();
            }
        }
        //------------------------------------------------------------
        public void GamePrepare(bool _isReal)
        {
            // Costs apply only online. A free start through ads resets the ads-viewed flag. A free
            // start without ads costs a non-VIP user a ticket when _isReal. A paid start costs
            // GameCost chips when _isReal, clamped at 0.
            mState = EnumLobbyState.GamePrepare;

            if (!GameManagerClientLobby.sIsOffline)
            {
                if (GuiManager.Instance.mGameStarterIsFree)
                {
                    if (GuiManager.Instance.mGameStarterIsAds)
                    {
                        SetAdsViewed(false);
                    }
                    else if (mVipTime < GameManager.sSecondsRelative)
                    {
                        if (_isReal)
                        {
                            RemoveGameTicket();
                        }

                        // The ticket display refreshes even when _isReal is false and no ticket
                        // was taken.
                        GuiTopPanel.Instance.TicketsChanged();
                    }
                }
                else if (_isReal)
                {
                    mChips -= NetworkableConfig.GameCost;
                    if (mChips < 0)
                    {
                        mChips = 0;
                    }
                    GuiTopPanel.Instance.ChipsChanged();
                }
            }
            GuiManager.Instance.GamePrepare();
        }
        //------------------------------------------------------------
        public bool IsInGame()
        {
            // Only these four states count as in game; the waiting states such as GameWaitStart do
            // not.
            return (mState == EnumLobbyState.GamePrepare || 
                mState == EnumLobbyState.LobbyGameReady ||
                mState == EnumLobbyState.Handover ||
                mState == EnumLobbyState.GameStart);
        }
        //------------------------------------------------------------
        public void Read(NetworkReader _stream)
        {
            // Fields must be read in the exact order and types the server writes them, since one
            // read out of place shifts every field after it.
            mUserId = _stream.ReadInt32();
            mIdInArray = _stream.ReadInt32();
            mFlags = _stream.ReadInt32();
            mLangId = _stream.ReadInt32();
            mNickName = _stream.ReadString();
            mAvatarUrl = _stream.ReadString();
            mEmail = _stream.ReadString();
            // Time fields arrive as offsets and are stored as absolute sSecondsRelative values: a
            // VIP offset of 3600 read at time 1000 becomes 4600. An offset of 0 equals now, which
            // the checks against mVipTime treat as not active.
            mVipTime = _stream.ReadInt32() + GameManager.sSecondsRelative;
            mTickets = _stream.ReadInt32();
            mIsInviteOnlyFromFriends = _stream.ReadBoolean();
            mIdVk = _stream.ReadInt32();
            mLevel = _stream.ReadInt32();
            mLevelScore = _stream.ReadSingle();
            // Derived from the level just read, so it must follow the mLevel read.
            mNextLevelScore = NetworkableConfig.GetNextLevelScore(mLevel);
            mChips = _stream.ReadInt32();
            mDayChipsTime = _stream.ReadInt32() + GameManager.sSecondsRelative;
            mLevelChipsTime = _stream.ReadInt32() + GameManager.sSecondsRelative;
            mRandomGameChipsTime = _stream.ReadInt32() + GameManager.sSecondsRelative;
            mTicketsTime = _stream.ReadInt32() + GameManager.sSecondsRelative;
            mTournamentId = _stream.ReadInt32();
            mTournamentScore = _stream.ReadSingle();
            mTournamentStars = _stream.ReadInt32();
            mTournamentStarsId = _stream.ReadInt32();
            mTournamentGameCount = _stream.ReadInt32();
            mTournamentGameWins = _stream.ReadInt32();
            mGameCount = _stream.ReadInt32();
            mGameWins = _stream.ReadInt32();
            mGameSurrendered = _stream.ReadInt32();
            mTournaments = _stream.ReadInt32();
            mEventAdsTime = _stream.ReadInt32() + GameManager.sSecondsRelative;
            mRemindFlags = _stream.ReadInt32();
            mIdOk = _stream.ReadInt64();
            mIdFb = _stream.ReadInt64();
            mFriendsInvited = _stream.ReadInt32();
        }
        //------------------------------------------------------------
        public void SendReport(string _report)
        {
            // Without a lobby connection the report is dropped and input is left as it is.
            if(sLobbyConnectionClient == null)
            {
                return;
            }

            GuiManager.Instance.ProcessInput(false, EnumGuiId.LOADING);
            sLobbyConnectionClient.SendLobbyReport(_report);
        }

        //------------------------------------------------------------
        public void SetFriendOnlineStatus(int _uid, bool _isOnline, int _lastVisit)
        {
            // Listeners hear about any uid, but only a cached, non-null friend has its stored
            // status updated.
            if (OnFriendOnlineStatus != null)
            {
                OnFriendOnlineStatus(_uid, _isOnline, _lastVisit);
            }

            PlayerInfoClient friend = GetFriend(_uid);
            if (friend != null)
            {
                friend.mIsOnline = _isOnline;
                friend.mLastVisit = _lastVisit;
            }
        }
        //------------------------------------------------------------
        public void TournamentStart()
        {
            // A VIP user starts at once with no confirmation. Otherwise, chips below
            // TournamentCost lead to a store offer, and enough chips lead to a confirmation whose
            // OK calls the parameterless TournamentStartReady.
            if (mVipTime > GameManager.sSecondsRelative)
            {
                TournamentStartReady(true);
                return;
            }

            if (mChips < NetworkableConfig.TournamentCost)
            {
                GuiPageOkCancel.Instance.Select(GuiManager.Instance.mCurPage, EnumGuiId.TOURNAMENT_NO_CHIPS,
                    GuiManager.Instance.GotoStore, null, EnumGuiId.GOTO_STORE, EnumGuiId.CANCEL);
                return;
            }

            GuiPageOkCancel.Instance.Select(GuiManager.Instance.mCurPage, EnumGuiId.IS_START_TOURNAMENT,
                    TournamentStartReady, null, EnumGuiId.OK, EnumGuiId.CANCEL);

        }
        //------------------------------------------------------------
        private void TournamentStartReady()
        {
            // Parameterless overload so it can serve as the dialog callback for a paid start.
            TournamentStartReady(false);
        }
        //------------------------------------------------------------
        private void TournamentStartReady(bool _isVip)
        {
            // Without a lobby connection nothing is sent and input is not changed.
            if (sLobbyConnectionClient != null)
            {
                GuiManager.Instance.ProcessInput(false, EnumGuiId.LOADING);
                sLobbyConnectionClient.SendLobbyTournamentStart(_isVip);
            }
        }
        //------------------------------------------------------------
        public void TournamentStartFromServer(int _id, int chips)
        {
            // Chips are set to the server's total. The starting score is mUserId multiplied by
            // TournamentStartScoreParam.
            mTournamentId = _id;
            mTournamentScore = mUserId * NetworkableConfig.TournamentStartScoreParam;
            mTournaments++;
            mChips = chips;

            GuiTopPanel.Instance.ChipsChanged();
            if (OnTournamentChanged != null)
            {
                OnTournamentChanged(true);
            }

            GuiPageEvents.Instance.StartTournament();
            GuiPageStatistic.Instance.StartTournament();
            GuiManager.Instance.SelectPage(EnumLobbyPage.GAMES);
            GuiManager.Instance.ShowInfoPanel(EnumGuiId.TOURNAMENT_STARTED);
        }
        //------------------------------------------------------------
        public void CheckTournament(int _tournamentId)
        {
            // Offline calls are ignored and a pending end takes priority. Otherwise a tournament
            // id that differs from the global one replaces it, opens a one-week window from now
            // and resets the user's tournament fields.
            if(GameManagerClientLobby.sIsOffline)
            {
                return;
            }

            if (IsTournamentEnd())
            {
                TournamentEnd();
                GuiPageEvents.Instance.CheckTournament();
            }
            else if (_tournamentId != GameManager.sTournamentId)
            {
                GameManager.sTournamentId = _tournamentId;
                GameManagerClientLobby.sTournamentTimeCur = GameManager.sSecondsRelative;
                GameManagerClientLobby.sTournamentTimeNext = GameManager.sSecondsRelative + TimeConverter.SecondsInWeek;

                mTournamentId = 0;
                mTournamentScore = 0;
                mTournamentStars = 0;
                mTournamentStarsId = 0;
                GuiManager.Instance.ShowInfoPanel(EnumGuiId.TOURNAMENT_NEW_STARTED);
                GuiPageEvents.Instance.CheckTournament();
            }
        }
        //------------------------------------------------------------
        void TournamentEnd()
        {
            // Clears the flag stored through SetTournamentEnd in OnLoginComplete, then notifies
            // listeners and shows the stars earned.
            SetTournamentEnd(false);

            if(OnTournamentChanged != null)
            {
                OnTournamentChanged(false);
            }
            GuiManager.Instance.ShowInfoPanel(EnumGuiId.TOURNAMENT_END, mTournamentStars.ToString());
        }
        //------------------------------------------------------------
        public bool IsInTournament()
        {
            return (mTournamentId == GameManager.sTournamentId);
        }
        //------------------------------------------------------------
        public void SendIsNotAwake()
        {
            if (GameManagerClientLobby.sIsOffline)
            {
                GameManagerClientLobby.Instance.OfflineIsNotAwake();
                return;
            }

            if (sGameConnectionClient != null)
            {
                sGameConnectionClient.SendIsNotAwake();
            }
        }
        //------------------------------------------------------------
        public bool SetRemindClient(int _type)
        {
            // Flips the remind flag for _type, reports the new value to the server when connected,
            // and returns it.
            bool isRemind = !IsRemindEvent(_type);
            SetRemindEvent(_type, isRemind);


            if (sLobbyConnectionClient != null)
            {
                sLobbyConnectionClient.SendLobbyEventRemind(_type, isRemind);
            }
            return isRemind;
        }

        //------------------------------------------------------------
        public void SetupAccessGdrp(bool _isAccess)
        {
            // The local flag is always set; the server is told only when a lobby connection
            // exists.
            SetAccessGdrp(_isAccess);
            if(sLobbyConnectionClient != null)
            {
                sLobbyConnectionClient.SendLobbyGdrp(_isAccess);
            }
        }
    }
}
