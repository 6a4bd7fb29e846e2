/*
 * Runs the persistent lobby-side game manager: it starts up language and camera, drives the
 * network connections and exit each frame, and loads avatars one at a time from a queue. It runs
 * offline games against a local GameDominoServer with bot seats, and turns sign-in callbacks from
 * a native Android plugin into user-info or account-link requests. It also holds static
 * time-formatting helpers and purchase handling. Awake must run before other code reads Instance.
 * Start loads the next scene while this object persists. mIsNormalConnect picks between login and
 * account linking for the next sign-in result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DOMINO.SERVER.GAME_DOMINO;

namespace DOMINO.CLIENT
{
    public class GameManagerClientLobby : GameManager
    {
        /// <summary>
        /// Singleton set in Awake; other code reaches the manager through it.
        /// </summary>
        public static GameManagerClientLobby Instance;

        public delegate void OnInfoUpdatedHandler();
        /// <summary>
        /// Raised by UpdateInfo after sOnlineUsers changes; subscribers read the static value.
        /// </summary>
        public static event OnInfoUpdatedHandler OnInfoUpdated;
        public static event OnInfoUpdatedHandler OnDominoesInfoUpdated;

        //Время турнира
        public static int sTournamentTimeNext, sTournamentTimeCur;

        public static bool sIsOffline = false;
        const string sAdsName = "rewardedVideo";

        /// <summary>
        /// Avatar currently being downloaded; null means the next frame may dequeue another from
        /// mFriendsWaitAvatar.
        /// </summary>
        IGuiAvatarObject mCurFriendWaitAvatar;
        /// <summary>
        /// Download request for mCurFriendWaitAvatar; it is disposed and cleared once finished.
        /// </summary>
        WWW mCurFriendWaitAvatarWWW;
        /// <summary>
        /// Avatars waiting to load, processed strictly one at a time by Update.
        /// </summary>
        Queue<IGuiAvatarObject> mFriendsWaitAvatar = new Queue<IGuiAvatarObject>();

        bool mIsAdsInitialized;
        /// <summary>
        /// Filled lazily by PrepareJavaObject: the plugin class and the current Unity activity
        /// passed to it.
        /// </summary>
        AndroidJavaObject mJavaObjectMy, mJavaObjectUnity;
        public static int sOnlineUsers;

        const string sLanguage = "Language";

        public Material mNormalMaterial;
        public Material mSelectionMaterial;

        public Material mKidsMaterial;
        public Material mKidsSelectionMaterial;

        [HideInInspector]
        UserInfoClient mUserInfo;
        [HideInInspector]
        OptionsClient mOptions;
        [HideInInspector]
        public string[] mSigningParams;
        public bool mIsExit;
        /// <summary>
        /// True means the next sign-in result logs the user in; false means it links the account to
        /// the current user, and is reset to true after one link request.
        /// </summary>
        bool mIsNormalConnect = true;

        /// <summary>
        /// Created on the first offline game and reused for later ones; Clear resets it between
        /// games.
        /// </summary>
        DOMINO.SERVER.GAME_DOMINO.GameDominoServer mGameDominoServer;
        /// <summary>
        /// True while an offline game is running on mGameDominoServer; Update and the Offline*
        /// methods do nothing with the server when false.
        /// </summary>
        bool mIsPlayGame;

        /// <summary>
        /// Widens the field of view on screens narrower than a 1.6 aspect ratio. For 1024x768, the
        /// ratio is 1.333 and scaleheight is 1.2, giving a field of view of 48. For 1920x1080, the
        /// ratio is 1.778 and scaleheight is 0.9, so it stays at 40.
        /// </summary>
        private void RescaleCamera()
        {
            float designRatio = 1.6f; 
            Camera camera = Camera.main;
            float width = Screen.width, height = Screen.height;
            float realRatio = width / height;
            float scaleheight = designRatio / realRatio;
            if (scaleheight > 1)
            {
                camera.fieldOfView =  40 * scaleheight;
            }
            else
            {
                camera.fieldOfView = 40;
            }

            // CameraZoom is initialized after the field of view is set.
            CameraZoom.Instance.Init();
        }
        //---------------------------------------------------------------------------------------
        public sealed override void Awake()
        {
            base.Awake();
            Instance = this;

            mUserInfo = new UserInfoClient();
            mOptions = new OptionsClient();

            // Keeps this manager alive when Start loads the next scene.
            DontDestroyOnLoad(gameObject);
            Application.runInBackground = true;
        }
        //---------------------------------------------------------------------------------------
        public void OnLanguageChange(SystemLanguage _lang)
        {
            PlayerPrefs.SetInt(sLanguage, (int)_lang);
            PlayerPrefs.Save();
            // The language only takes effect on the next launch: Start reads the saved value, and
            // OnExit makes Update quit the app.
            OnExit();
        }
        public sealed override void Start()
        {
            base.Start();
            Time.timeScale = 1;
            // -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on.
            Screen.sleepTimeout = -1;
            RescaleCamera();
            // Uses the saved language if present, else the device language. Anything other than
            // Russian falls back to English, and the result is saved back.
            SystemLanguage lang = SystemLanguage.English;
            if (PlayerPrefs.HasKey(sLanguage))
                lang = (SystemLanguage)Enum.ToObject(typeof(SystemLanguage), PlayerPrefs.GetInt(sLanguage));
            else
                lang = Application.systemLanguage;

            if (lang != SystemLanguage.Russian)
                lang = SystemLanguage.English;

            LocalizeManager.LoadTextAssets(lang);
            UserInfoClient.Instance.mLangId = (int)lang;
            PlayerPrefs.SetInt(sLanguage, UserInfoClient.Instance.mLangId);
            PlayerPrefs.Save();

            SceneManager.LoadSceneAsync(1);//постоянная загрузка сцены
        }
        /// <summary>
        /// Queued avatars are ignored entirely while avatar loading is switched off in options.
        /// </summary>
        public void AddFriendWaitAvatar(IGuiAvatarObject _friend)
        {
            if (!OptionsClient.Instance.mLoadAvatars)
                return;
            mFriendsWaitAvatar.Enqueue(_friend);
        }
        public sealed override void Update()
        {
            base.Update();
            // && short-circuits, so ConnectionGameClient.Update is skipped on frames where the
            // lobby update returns false. The app quits only when both return true after OnExit
            // set mIsExit.
            if(ConnectionLobbyClient.Update() && ConnectionGameClient.Update() && mIsExit)
            {
                Application.Quit();
                return;
            }
            // The ended-game check only runs on frames where the server's Update returns true; an
            // ended game is cleared and offline play stops.
            if (mGameDominoServer != null && mIsPlayGame && mGameDominoServer.Update())
                if (mGameDominoServer.IsEnded())
                {
                    mGameDominoServer.Clear();
                    mIsPlayGame = false;
                }

            if (!OptionsClient.Instance.mLoadAvatars)
                return;
            // Avatar loading is a small state machine across frames: one frame dequeues and starts
            // a request, and later frames poll it until done.
            if (mCurFriendWaitAvatar == null)
            {
                if (mFriendsWaitAvatar.Count == 0)
                    return;
                mCurFriendWaitAvatar = mFriendsWaitAvatar.Dequeue();
                // Entries that compare equal to null or already have an avatar are dropped without
                // a request.
                if (mCurFriendWaitAvatar.Equals(null) || mCurFriendWaitAvatar.IsAvatarLoaded())
                {
                    mCurFriendWaitAvatar = null;
                    mCurFriendWaitAvatarWWW = null;
                    return;
                }
                // An empty URL still gets SetAvatar(null) so the receiver is notified.
                if (string.IsNullOrEmpty(mCurFriendWaitAvatar.GetAvatarUrl()))
                {
                    mCurFriendWaitAvatar.SetAvatar(null);
                    mCurFriendWaitAvatar = null;
                    mCurFriendWaitAvatarWWW = null;
                    return;
                }
                // The requested size is appended as a query parameter.
                mCurFriendWaitAvatarWWW = new WWW(mCurFriendWaitAvatar.GetAvatarUrl() + "?sz=" + NetworkableConfig.AvatarSize);
                return;
            }
            // A current entry with no request receives a null avatar and is released.
            if(mCurFriendWaitAvatarWWW == null)
            {
                mCurFriendWaitAvatar.SetAvatar(null);
                mCurFriendWaitAvatar = null;
                return;
            }
            if (mCurFriendWaitAvatarWWW.isDone)
            {
                Texture2D texture = mCurFriendWaitAvatarWWW.texture;
                if (texture != null)
                {
                    // Crops a centered square of at most AvatarSize per side. With AvatarSize 100,
                    // a 160x80 texture gives start (30, 0) and size (100, 80); smaller sides are
                    // used whole.
                    Vector2 start = Vector2.zero;
                    Vector2 size = new Vector2(NetworkableConfig.AvatarSize, NetworkableConfig.AvatarSize);
                    if (texture.width > NetworkableConfig.AvatarSize)
                        start.x = (texture.width - NetworkableConfig.AvatarSize) * 0.5f;
                    else if (texture.width < NetworkableConfig.AvatarSize)
                        size.x = texture.width;
                    if (texture.height > NetworkableConfig.AvatarSize)
                        start.y = (texture.height - NetworkableConfig.AvatarSize) * 0.5f;
                    else if (texture.height < NetworkableConfig.AvatarSize)
                        size.y = texture.height;
                    mCurFriendWaitAvatar.SetAvatar(Sprite.Create(texture, new Rect(start.x, start.y, size.x, size.y), new Vector2(0.5f, 0.5f)));
                }
                else
                    mCurFriendWaitAvatar.SetAvatar(null);
                mCurFriendWaitAvatar = null;
                // Releases the request's resources after the texture has been handed to the
                // sprite.
                mCurFriendWaitAvatarWWW.Dispose();
                mCurFriendWaitAvatarWWW = null;
            }
        }
        public void OnExit()
        {
            // Blocks input behind the loading page; the actual quit happens in Update once both
            // connections report true.
            GuiManager.Instance.ProcessInput(false, EnumGuiId.LOADING);
            GuiManager.Instance.UnselectCurPage();
            mIsExit = true;
        }
        public void OfflineGameWaitStart(int _gameType)
        {
            // When CheckOfflineVip returns true, the offline game is not set up and the
            // lobby-disconnect GUI path runs instead.
            if(UserInfoClient.Instance.CheckOfflineVip())
            {
                GuiManager.Instance.OnLobbyDisConnect();
                return;
            }
            GamePattern pattern = GameManager.sGamePatterns[_gameType];
            // Seat 0 is the local user; every other seat is filled with -1.
            int[] userIds = new int[pattern.mNumPlayers];
            for (int i = 1; i < pattern.mNumPlayers; i++)
                userIds[i] = -1;
            userIds[0] = UserInfoClient.Instance.mUserId;
            GameDominoClient.Instance.Init(pattern, false, -1, -1, userIds);

            mUserInfo.GamePrepare(true);
        }
        /// <summary>
        /// Sets up the local server as an offline game with lobby ids of -1. Seats 1 and up become
        /// bots marked ready with no connection. Seat 0 gets the user and a ConnectionGameOffline.
        /// </summary>
        public void OfflineGameReady()
        {
            if (mGameDominoServer == null)
                mGameDominoServer = new DOMINO.SERVER.GAME_DOMINO.GameDominoServer();
            mGameDominoServer.IsOccupied = true;
            mGameDominoServer.mPattern = GameDominoClient.Instance.mPattern;
            mGameDominoServer.mLobbyId = -1;
            mGameDominoServer.mLobbySecure = -1;
            mGameDominoServer.mIsWithFriends = false;
            mGameDominoServer.Init();
            for (int i = 1; i < mGameDominoServer.mPattern.mNumPlayers; i++)
            {
                GamePlayerServer player = mGameDominoServer.mPlayers[i];
                player.InitBot();
                mGameDominoServer.UserReady(i, -1, null);
            }
            GamePlayerServer player0 = mGameDominoServer.mPlayers[0];
            player0.mUserId = UserInfoClient.Instance.mUserId;
            // Start runs only if readying seat 0 reports true; mIsPlayGame is set in either case.
            if (mGameDominoServer.UserReady(0, player0.mUserId, new ConnectionGameOffline()))
                mGameDominoServer.Start(true);
            mIsPlayGame = true;
        }
        public void OfflinePlayerStep(int _value1, int _value2, int _tableEnd)
        {
            if (mGameDominoServer == null || !mIsPlayGame)
                return;
            GamePlayerServer player = mGameDominoServer.mPlayers[0];
            // Moves are ignored unless the offline game is in the START state.
            if (player == null || player.mGame.mState != EnumGameState.START)
                return;
            // The first step after the flag is cleared sets a not-awake deadline 30 seconds past
            // sSecondsRelative. An already pending deadline is not pushed back.
            if(!player.mIsNotAwake)
            {
                player.mIsNotAwakeTime = sSecondsRelative + 30;
                player.mIsNotAwake = true;
            }
            player.mGame.PlayerStep(player, _value1, _value2, _tableEnd);
        }
        public void OfflineIsNotAwake()
        {
            if (mGameDominoServer == null || !mIsPlayGame)
                return;
            GamePlayerServer player = mGameDominoServer.mPlayers[0];
            // Unlike OfflinePlayerStep, this always resets the deadline to 30 seconds ahead, then
            // tells the client game.
            player.mIsNotAwakeTime = sSecondsRelative + 30;
            player.mIsNotAwake = true;
            GameDominoClient.Instance.IsNotAwake();
        }
        public void OfflineReturnToLobby()
        {
            if (mGameDominoServer == null || !mIsPlayGame)
                return;
            mGameDominoServer.Clear();
            mIsPlayGame = false;
        }
        //---------------------------------------------------------------------------------------
        private void PrepareJavaObject()
        {
            // Runs once; later calls reuse the cached class and activity.
            if (mJavaObjectMy != null)
                return;
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            mJavaObjectUnity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            mJavaObjectMy = new AndroidJavaClass("com.eltador.dominoandroid.DominoPlugin");
        }
        public void OnSignInError(string _err)
        {
            GuiManager.Instance.ShowMessage(LocalizeManager.GetGuiText(EnumGuiId.AUTH_ERROR) + "\n" + _err);
        }
        /// <summary>
        /// Expects "token,playerId,a,b" with a non-empty token and an integer id. On success
        /// mSigningParams becomes [a, b, null, null] for CheckSigningParams; for example "t,42,x,y"
        /// gives okToken "t", id 42 and [x, y, null, null]. Any failure clears mSigningParams and
        /// shows AUTH_ERROR.
        /// </summary>
        public void OnSignInOk(string _token)
        {
            if(string.IsNullOrEmpty(_token))
            {
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            mSigningParams = _token.Split(',');
            if (mSigningParams.Length != 4)
            {
                mSigningParams = null;
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            string okToken = mSigningParams[0];
            if (string.IsNullOrEmpty(okToken))
            {
                mSigningParams = null;
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            int playerId;
            if(!int.TryParse(mSigningParams[1], out playerId))
            {
                mSigningParams = null;
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }          
            mSigningParams[0] = mSigningParams[2];
            mSigningParams[1] = mSigningParams[3];
            mSigningParams[2] = null;
            mSigningParams[3] = null;

            // Login fetches user info; link mode sends the account link and switches back to login
            // mode.
            if (mIsNormalConnect)
                mUserInfo.GetUserInfoOk(okToken, playerId);
            else
            {
                mIsNormalConnect = true;
                mUserInfo.SendSignAccountOk(okToken, playerId);
            }
        }
        /// <summary>
        /// Same four-part layout and validation as OnSignInOk, ending with the login or link
        /// request for this sign-in method.
        /// </summary>
        public void OnSignInVk(string _token)
        {
            if (string.IsNullOrEmpty(_token))
            {
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            mSigningParams = _token.Split(',');
            if (mSigningParams.Length != 4)
            {
                mSigningParams = null;
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            string vkToken = mSigningParams[0];
            if (string.IsNullOrEmpty(vkToken))
            {
                mSigningParams = null;
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            int playerId;
            if (!int.TryParse(mSigningParams[1], out playerId))
            {
                mSigningParams = null;
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            mSigningParams[0] = mSigningParams[2];
            mSigningParams[1] = mSigningParams[3];
            mSigningParams[2] = null;
            mSigningParams[3] = null;

            if (mIsNormalConnect)
                mUserInfo.GetUserInfoVk(vkToken, playerId);
            else
            {
                mIsNormalConnect = true;
                mUserInfo.SendSignAccountVk(vkToken, playerId);
            }
        }
        /// <summary>
        /// Expects three parts with a 64-bit numeric id. Afterwards only slot 0 keeps a value (part
        /// 2); slots 1 and 2 are null.
        /// </summary>
        public void OnSignInFb(string _token)
        {
            if (string.IsNullOrEmpty(_token))
            {
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            mSigningParams = _token.Split(',');
            if (mSigningParams.Length != 3)
            {
                mSigningParams = null;
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            string fbToken = mSigningParams[0];
            if (string.IsNullOrEmpty(fbToken))
            {
                mSigningParams = null;
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            long playerId;
            if (!long.TryParse(mSigningParams[1], out playerId))
            {
                mSigningParams = null;
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            mSigningParams[0] = mSigningParams[2];
            mSigningParams[1] = null;
            mSigningParams[2] = null;

            if (mIsNormalConnect)
                mUserInfo.GetUserInfoFbMy(fbToken, playerId);
            else
            {
                mIsNormalConnect = true;
                mUserInfo.SendSignAccountFb(fbToken, playerId);
            }
        }
        /// <summary>
        /// Expects five parts: token, a non-empty string id, then three more. Slot 0 gets part 2,
        /// slot 1 the picture URL (part 4), and slot 2 part 3.
        /// </summary>
        public void OnSignInGoogle(string _token)
        {
            if (string.IsNullOrEmpty(_token))
            {
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            mSigningParams = _token.Split(',');
            if (mSigningParams.Length != 5)
            {
                mSigningParams = null;
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            string googleToken = mSigningParams[0];
            if (string.IsNullOrEmpty(googleToken))
            {
                mSigningParams = null;
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            string playerId = mSigningParams[1];
            if (string.IsNullOrEmpty(playerId))
            {
                mSigningParams = null;
                GuiManager.Instance.ShowMessage(EnumGuiId.AUTH_ERROR, null, EnumGuiId.OK);
                return;
            }
            mSigningParams[0] = mSigningParams[2];
            string playerName = mSigningParams[3];
            string playerPicUrl = mSigningParams[4];

            if (!string.IsNullOrEmpty(playerPicUrl))
            {
                // Rewrites the size marker in the picture URL to AvatarSize; with AvatarSize 200,
                // "/s96-c/" becomes "/s200-c/".
                playerPicUrl = playerPicUrl.Replace("=s96-ns", "=s" + NetworkableConfig.AvatarSize + "-ns");
                playerPicUrl = playerPicUrl.Replace("/s96-c/", "/s" + NetworkableConfig.AvatarSize + "-c/");
            }
            mSigningParams[1] = playerPicUrl;
            mSigningParams[2] = playerName;
            mSigningParams[3] = null;
            mSigningParams[4] = null;
            
            if (mIsNormalConnect)
                mUserInfo.GetUserInfoGoogle(googleToken, playerId);
            else
            {
                mIsNormalConnect = true;
                mUserInfo.SendSignAccountGoogle(googleToken, playerId);
            }
        }
        /// <summary>
        /// Clears previous sign-in data, then asks the plugin to show sign-in with the language id
        /// and the methods enabled by the four flags.
        /// </summary>
        public void OnLobbyConnect(bool _isGoogle, bool _isVk, bool _isOk, bool _isFb)
        {
            mSigningParams = null;
            if (mIsNormalConnect)
                mUserInfo.OnLobbyConnect();
            PrepareJavaObject();
            mJavaObjectMy.CallStatic("SignIn", mJavaObjectUnity, UserInfoClient.Instance.mLangId, _isGoogle, _isVk, _isOk, _isFb);
        }
        public void SignAccount()
        {
            mIsNormalConnect = false;
            // Link mode offers only the methods not yet linked to the current user.
            OnLobbyConnect(!UserInfoClient.Instance.IsLinkWithGoogle(), !UserInfoClient.Instance.IsLinkWithVk(), !UserInfoClient.Instance.IsLinkWithOk(), !UserInfoClient.Instance.IsLinkWithFb());
        }
        /// <summary>
        /// Login mode offers every sign-in method.
        /// </summary>
        public void ChangeAccount()
        {
            mIsNormalConnect = true;
            OnLobbyConnect(true, true, true, true);
        }
        public void OnGuestAccount()
        {
            mUserInfo.GetUserInfo(3);
        }
        //--------------------------------------------------------------------------
        public void UpdateInfo(int _online)
        {
            sOnlineUsers = _online;
            if (OnInfoUpdated != null)
                OnInfoUpdated();
        }
        public void UpdateDominoesInfo()
        {
            if (OnDominoesInfoUpdated != null)
                OnDominoesInfoUpdated();
        }
        public static string GetTimerReverseString(int _expire)
        {
            return GetTimeString(_expire - sSecondsRelative);
        }
        /// <summary>
        /// Splits seconds into days, hours, minutes and seconds. Below a day, 3725 gives "01:02:05"
        /// and 125 gives "02:05". A past expiry in GetTimerReverseString gives a negative value;
        /// division truncates toward zero, so it falls to the minutes:seconds form.
        /// </summary>
        public static string GetTimeString(int _seconds)
        {
            int days = _seconds / TimeConverter.SecondsInDay;
            int ostSec = _seconds % TimeConverter.SecondsInDay;
            int hours = ostSec / 3600;
            ostSec %= 3600;
            int minutes = ostSec / 60;
            ostSec %= 60;
            if (days > 0)
                return string.Format(LocalizeManager.GetGuiText(EnumGuiId.DAYS_STRING, days, hours, minutes, ostSec));
            if (hours > 0)
                return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, ostSec);
            return string.Format("{0:D2}:{1:D2}", minutes, ostSec);
        }
        public static string GameWaitTimeString(int _sec)
        {
            // 1200 seconds is 20 minutes. 0 or more uses the "more than" text, 60 to 1200 shows
            // whole minutes, and 1 to 59 shows the less-than-a-minute text.
            if (_sec == 0 || _sec > 1200)
                return LocalizeManager.GetGuiText(EnumGuiId.MORE_THAN_20_MIN);      
            int mins = _sec / 60;
            if (mins > 0)
                return mins + " " + LocalizeManager.GetGuiText(EnumGuiId.MINUTE_SYMBOL);
            return LocalizeManager.GetGuiText(EnumGuiId.LESS_ONE_MINUTE);
        }
        public static string GetTimeAgoString(int _seconds)
        {
            // 2592000 seconds is 30 days; anything older uses the month text. Otherwise the
            // largest whole unit is used, and anything under a minute shows 1 minute.
            int temp = _seconds / 2592000;
            if (temp > 0)
                return LocalizeManager.GetGuiText(EnumGuiId.TIME_AGO_MONTH);
            temp = _seconds / TimeConverter.SecondsInDay;
            if (temp > 0)
                return LocalizeManager.GetGuiText(EnumGuiId.TIME_AGO, temp, LocalizeManager.GetGuiText(EnumGuiId.DAYS_SYMBOL));
            temp = _seconds / 3600;
            if (temp > 0)
                return LocalizeManager.GetGuiText(EnumGuiId.TIME_AGO, temp, LocalizeManager.GetGuiText(EnumGuiId.HOURS_SYMBOL));
            temp = _seconds / 60;
            return LocalizeManager.GetGuiText(EnumGuiId.TIME_AGO, temp > 0 ? temp : 1, LocalizeManager.GetGuiText(EnumGuiId.MINUTE_SYMBOL));
        }

        public void PurchaseComplete(int _itemId, string _transactionId, int _changedValue)
        {
            // The store is told for every item before the id is checked.
            Store.Instance.PurchaseComplete(_transactionId);
            // Ids 27–30 set the chip count to the new total. Ids 1–24 change VIP status, where a
            // positive value is a duration turned into an expiry time by adding sSecondsRelative.
            // Every other id only calls ProcessInput on the loading page.
            if (_itemId > 26 && _itemId < 31)
            {
                mUserInfo.mChips = _changedValue;
                GuiManager.Instance.OnChipsChanged(_itemId);
            }
            else if(_itemId > 0 && _itemId < 25)
            {
                if (_changedValue > 0)
                    _changedValue += sSecondsRelative;
                UserInfoClient.Instance.OnVipChanged(_itemId, _changedValue);
            }
            else
            {
                GuiManager.Instance.ProcessInput(true, EnumGuiId.LOADING);
                return;
            }
        }
        /// <summary>
        /// Fills nickname, avatar URL and email only where the user's field is empty and the
        /// sign-in value is not. Slots not used are set to empty so SendUserInfo sends only new
        /// values, and the request goes out only if at least one field was filled.
        /// </summary>
        public void CheckSigningParams()
        {
            if (mSigningParams == null || mSigningParams.Length < 3)
                return;
            bool isNeedSend = false;
            if (string.IsNullOrEmpty(mUserInfo.mNickName) && !string.IsNullOrEmpty(mSigningParams[0]))
            {
                mUserInfo.mNickName = mSigningParams[0];
                isNeedSend = true;
            }
            else
                mSigningParams[0] = string.Empty;
            if (string.IsNullOrEmpty(mUserInfo.mAvatarUrl))
            {
                if(string.IsNullOrEmpty(mSigningParams[1]))
                    mSigningParams[1] = string.Empty;
                else
                {
                    mUserInfo.mAvatarUrl = mSigningParams[1];
                    isNeedSend = true;
                }
            }
            else
                mSigningParams[1] = string.Empty;
            if (string.IsNullOrEmpty(mUserInfo.mEmail) && !string.IsNullOrEmpty(mSigningParams[2]))
            {
                mUserInfo.mEmail = mSigningParams[2];
                isNeedSend = true;
            }
            else
                mSigningParams[2] = string.Empty;
            if (isNeedSend)
                mUserInfo.SendUserInfo(mSigningParams[0], mSigningParams[1], mSigningParams[2]);
        }
        public void OpenUrl(string _url)
        {
            Application.OpenURL(_url);
        }
    }
}
