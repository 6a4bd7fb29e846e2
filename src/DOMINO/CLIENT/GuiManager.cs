/*
 * Drives the client's interface between the lobby and the game table: it holds the lobby pages and
 * in-game widgets, switches between them, and sends server and user events to the right page,
 * dialog, panel or sound. Awake registers the static Instance and resets widgets, and Start loads
 * sounds and prefabs, creates GameDominoClient and leaves input blocked behind the fast loader
 * until a later call such as LoginComplete opens it. Choosing a game fills the mGameStarter
 * fields, and StartGamePrivate checks tickets, chips or ads before it starts practice, friend play
 * or a random wait. GamePrepare then loads or reuses the game scene, and OnGameSceneLoaded starts
 * either the local solitaire or the networked game. mIsInLobby, mCurPage and mIsProcessInput are
 * shared by most handlers, and PrepareReturnToLobby turns the game view back into the lobby after
 * a game end, a disconnect or a loss of focus.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiManager : MonoBehaviour
    {
        // --- public:Singleton ---
        public static GuiManager Instance;

        // --- public:Common ---

        [HideInInspector] public bool mIsInLobby = true; //true:In Lobby; false:In game

        // --- public:Inspector ---

        [Header("Common")]
        public GameObject mLobbyRoot;
        public GameObject mGameRoot;
        public GuiSolitarePyramid mSolitarePyramid;
        public GuiTopPanel mGuiTopPanel;
        /// <summary>
        /// Indexed by (int)EnumLobbyPage in SelectPage, so the array order must match the enum
        /// values, e.g. mPages[(int)EnumLobbyPage.STORE] must be the store page.
        /// </summary>
        public GuiPage[] mPages;
    /// <summary>
    /// Hidden in Awake and copied into mScoreDetailPanel and mScoreGamePanel by OnGameInit, but
    /// only for two players or paired four-player games.
    /// </summary>
    public GuiScoreDetailPanel mScoreDetailPanel2;
        public GuiScoreGamePanel mScoreGamePanel2;

        [Header("GameRoot")]
        public GuiProgressBarMy mProgressBarMy;
        /// <summary>
        /// Indexed by player id in OnPlayerInfo and handed whole to GameDominoClient when a game or
        /// solitaire starts.
        /// </summary>
        public GuiPlayer[] mGuiPlayers;
        public GuiPlayerMessage mInGameMessage;
        /// <summary>
        /// Shown when a game is prepared and hidden again by PrepareReturnToLobby; its handler is
        /// OnCapitulate.
        /// </summary>
        public GameObject mCapitulateButton;

        [Header("InfoPanel")]
        public GuiInfoPanel mInfoPanel;
        public Sprite mAvatarSprite;
        public Sprite mFishSprite;

        [Header("System panel")]
        public GameObject mSystemButtons;
        public GameObject mOfflineTitle;
        /// <summary>
        /// Hidden in Awake and again each time ProcessInput(true) opens input.
        /// </summary>
        public GameObject mOfflineLoadingButton;
        public GameObject mOfflineButton;

        /// <summary>
        /// Shown for each selected page by OnPageSelected and hidden by OnPageUnSelected.
        /// </summary>
        public GuiWindow mGuiWindow;

        [Tooltip("Затенение при загрузке.")]
        public GuiFastLoader mFastLoader;

        [Tooltip("Версия игры.")]
        public Text mVersionText;

        public AudioSource mAudioSource;
        /// <summary>
        /// Only made visible through SetupAwake while a game is running; GamePrepare, GameEnd and
        /// IsNotAwake hide it.
        /// </summary>
        public GameObject mAwakeButton;
        public GameObject mFriendsVkButton;
        public GameObject mFriendsOkButton;
        public GameObject mFriendsFbButton;
        /// <summary>
        /// Driven only by ShowFbFakeAdsTimer, which also blocks and restores input around it.
        /// </summary>
        public GuiProgressBarMy mFbFakeAdsProgress;

        [HideInInspector]
        public GameObject mDominoPrefab; 
        [HideInInspector]
        public GameObject mTableEndHelperPrefab;

        // --- private ---

        private const int cPractice = 8;

        /// <summary>
        /// Set only by OnPageSelected for lobby pages and cleared by OnPageUnSelected when the
        /// closing page is the current one, so it is null while no lobby page is open;
        /// IsPageSelected reads its mType without a null check and so needs a page to be open.
        /// </summary>
        public GuiPage mCurPage
        {
            get;
            private set;
        }

        /// <summary>
        /// Loaded in Start; OnButtonClick plays it without checking mIsSoundOn.
        /// </summary>
        private AudioClip mSoundButtonClick;
        /// <summary>
        /// Each array holds every clip found in its Resources folder, and the play methods pick one
        /// at random per event.
        /// </summary>
        private AudioClip[] mSoundDominoStep;
        private AudioClip[] mSoundDominoGet;
        private AudioClip[] mSoundDominoFaceUp;

        /// <summary>
        /// Cleared by SetupSoundEffectLevel when the level is zero or below; it mutes the three
        /// domino sounds but not the button click.
        /// </summary>
        private bool mIsSoundOn;
        /// <summary>
        /// Set by PlayerStepPrepare and PlayerStepCanNot, cleared at round end, game end, scene
        /// load and by CommandStepCanNotFinish; each of them unselects the old player before
        /// replacing it.
        /// </summary>
        private GuiPlayer mGuiPlayerCur; // Тот кто сейчас ходит
        /// <summary>
        /// Null until OnGameInit picks the two-player panels; ShowScore, RoundEnd and
        /// OnScoreChanged use these fields without a null check.
        /// </summary>
        private GuiScoreDetailPanel mScoreDetailPanel;
        private GuiScoreGamePanel mScoreGamePanel;

        /// <summary>
        /// Written only by ProcessInput and read through IsProcessInput.
        /// </summary>
        private bool mIsProcessInput;   // Обрабатывать ли click`i
        [HideInInspector]
        public GameScene mGameScene;

        /// <summary>
        /// Set by RoundEnd on the last round and by GameEnd; OnCapitulate reads it to leave the
        /// table directly instead of asking to capitulate.
        /// </summary>
        private bool mIsReadyReturnToLobby; // Надо ли вернуться в лоббим или это только end раунда

        /// <summary>
        /// Set from GameEnd and consumed once by OnReturnToLobby.
        /// </summary>
        private bool mIsNeedReconnect; // Если пора обновить версию нужно перегрузиться

        [HideInInspector]
        public bool mIsRealPause; // Эта переменная нужна только в методе OnApplicationFocus

        // Параметры для старта игры
        [HideInInspector]
        public int mGameStarterType;
        [HideInInspector]
        public bool mGameStarterIsWithFriend;
        [HideInInspector]
        public bool mGameStarterIsMy;

        [HideInInspector]
        public bool mGameStarterIsFree;
        [HideInInspector]
        public bool mGameStarterIsAds;
        /// <summary>
        /// Set by OnSolitaireGameSelect and passed to GameDominoClient.SolitaireGameStart when a
        /// practice scene loads.
        /// </summary>
        private int mSelectedSolitaireType;

        private GuiGameTypeHelper mNextGameHelper;

        // --- monobehaviour ---

        void Update()
        {
            // The game client gets its per-frame tick only while a game view is active; in the
            // lobby it is not advanced at all.
            if (!mIsInLobby)
            {
                GameDominoClient.Instance.Update();
            }
        }

        void Awake()
        {
            // Registering here rather than in Start makes Instance available to other objects'
            // Start methods.
            Instance = this;

            mOfflineLoadingButton.SetActive(false);
            mOfflineButton.SetActive(true);

            Canvas _canvas = GetComponent<Canvas>();

            // A canvas that renders through a camera needs it set; Camera.main is the camera
            // tagged MainCamera at the time Awake runs.
            _canvas.worldCamera = Camera.main;

            mIsSoundOn = true;

            // Если DontDestroyOnLoad то Awake срабатывает только один раз
            mGuiTopPanel.Init();

            mFriendsVkButton.SetActive(false);
            mFriendsOkButton.SetActive(false);
            mFriendsFbButton.SetActive(false);

            // The social buttons and score panels start hidden; later code turns them on when they
            // are needed.
            mFbFakeAdsProgress.Hide();

            mScoreDetailPanel2.gameObject.SetActive(false);
            mScoreGamePanel2.gameObject.SetActive(false);
        }

        // --- public ---

        void Start()
        {
            // Keeps the whole interface alive when the game scene is loaded, which is why Awake
            // runs only once.
            DontDestroyOnLoad(this.gameObject);

            // Blocking input shows the loader; it is hidden and shown again below so that it ends
            // up showing the LOADING caption after the pages are set up.
            ProcessInput(false);
            mIsInLobby = true;

            mFastLoader.Hide();
            // Every page is initialized before any page can be selected through SelectPage.
            for (int i = 0; i < mPages.Length; i++)
            {
                mPages[i].Init();
            }
            mVersionText.text = Application.version;

            mLobbyRoot.SetActive(true);
            mGameRoot.gameObject.SetActive(false);
            mGuiTopPanel.gameObject.SetActive(true);

            mFastLoader.Show(EnumGuiId.LOADING);

            mProgressBarMy.gameObject.SetActive(false);
            mInGameMessage.gameObject.SetActive(false);
            mIsReadyReturnToLobby = false;
            // mIsReadyReturnToLobby starts false so that capitulating in the first game asks for
            // confirmation.
            mCapitulateButton.SetActive(true);

            mSoundButtonClick = Resources.Load<AudioClip>("Sound/ButtonClick");

            mSoundDominoStep = Resources.LoadAll<AudioClip>("Sound/DominoSetup");
            mSoundDominoGet = Resources.LoadAll<AudioClip>("Sound/DominoGet");
            mSoundDominoFaceUp = Resources.LoadAll<AudioClip>("Sound/DominoReplace");

            mDominoPrefab = Resources.Load<GameObject>("Model/DominoPrefab");
            mTableEndHelperPrefab = Resources.Load<GameObject>("Model/TableEndHelper");

            // Created here because Update calls GameDominoClient.Instance.Update as soon as
            // mIsInLobby turns false.
            GameDominoClient.Instance = new GameDominoClient();

            SwitchOnlineMode(true);

            mGuiWindow.Hide();

            // Hands control to the lobby client once the interface and assets are ready; input
            // stays blocked until a later ProcessInput(true).
            UserInfoClient.Instance.OnLobbyLoaded();
        }

        /// <summary>
        /// Ignored in the lobby and after the game has reached END, where the result is already
        /// shown and the player leaves through OnReturnToLobby; otherwise the game is dropped and
        /// the lobby is restored with the connection error.
        /// </summary>
        public void OnGameDisconnected()
        {
            if (!mIsInLobby && GameDominoClient.Instance.mState != EnumGameState.END)
            {
                UserInfoClient.Instance.GameDestroyed();
                PrepareReturnToLobby(true);
            }
        }

        /// <summary>
        /// In the lobby, closes the open page and shows the bad-connection message whose button
        /// runs the lobby exit.
        /// </summary>
        public void OnLobbyDisConnect()
        {
            if (!mIsInLobby) // Если игра не закончина, то пришедшее сообщение о ошибке мы обарбатываем при разрыве подключения к игровму серверу, здесь мы обрабатываем только общие случаи, тогда когда мы находимся в лобби
            {
                return;
            }

            UnselectCurPage();
            ShowMessage(EnumGuiId.ERROR_BAD_CONNECTION_TO_SERVER, new GuiPageOk.OkHandler(GameManagerClientLobby.Instance.OnExit), EnumGuiId.EXIT);
        }

        /// <summary>
        /// true hides the loader and the offline loading button; false shows the loader with the
        /// given caption, e.g. ProcessInput(false, EnumGuiId.CONNECT_TO_GAME_SERVER).
        /// </summary>
        public void ProcessInput(bool isWork, EnumGuiId _stringId = EnumGuiId.LOADING)
        {
            if (isWork)
            {
                mOfflineLoadingButton.SetActive(false);

                mFastLoader.Hide();
            }
            else
            {
                mFastLoader.Show(_stringId);
            }
            mIsProcessInput = isWork;
        }

        public bool IsProcessInput()
        {
            return mIsProcessInput;
        }

        /// <summary>
        /// Text messages are dropped during a game, and the format overloads below go through this
        /// one, so they are dropped too; the two enum overloads without format arguments show even
        /// in a game.
        /// </summary>
        public void ShowMessage(string _txt)
        {
            if (!mIsInLobby) // Сообщения показываем только в лобби
            {
                return;
            }
            ProcessInput(true);
            // The current page, possibly null, is passed as the page to go back to after OK.
            GuiPageOk.Instance.Select(mCurPage, _txt);
        }

        public void ShowMessage(EnumWordsId _message, GuiPageOk.OkHandler _onOk = null, EnumGuiId _okText = EnumGuiId.OK)
        {
            ProcessInput(true);
            GuiPageOk.Instance.Select(mCurPage, _message, _onOk, _okText);
        }
        public void ShowMessage(EnumGuiId _message, GuiPageOk.OkHandler _onOk = null, EnumGuiId _okText = EnumGuiId.OK)
        {
            ProcessInput(true);
            GuiPageOk.Instance.Select(mCurPage, _message, _onOk, _okText);
        }
        /// <summary>
        /// Fills the localized text with the arguments, e.g. a text "Wait {0}" with vars "5" gives
        /// "Wait 5".
        /// </summary>
        public void ShowMessage(EnumWordsId stringId, params string[] vars)
        {
            ShowMessage(String.Format(LocalizeManager.GetText(stringId), vars));
        }
        public void ShowMessage(EnumGuiId stringId, params string[] vars)
        {
            ShowMessage(String.Format(LocalizeManager.GetGuiText(stringId), vars));
        }
        /// <summary>
        /// Casts the page id to an index into mPages.
        /// </summary>
        public void SelectPage(EnumLobbyPage _pageId)
        {
            SelectPage(mPages[(int)_pageId]);
        }
        public void SelectPageCommon()
        {
            SelectPage(EnumLobbyPage.GAMES);
        }
        /// <summary>
        /// Opens input first, then refuses the store while offline or disconnected; reselecting the
        /// current page does nothing, and otherwise the new page receives the current one as its
        /// previous page.
        /// </summary>
        public void SelectPage(GuiPage _nextPage)
        {
            ProcessInput(true);
            if ((GameManagerClientLobby.sIsOffline || UserInfoClient.Instance.mState == EnumLobbyState.Disconnected) && _nextPage.mType == EnumLobbyPage.STORE)
            {
                // mCurPage is null when the OK of a question dialog led here, so that dialog is
                // sent back to the page it came from instead of leaving no page open.
                if (mCurPage == null) // Ok of a question (GotoStore): back to its page
                {
                    GuiPageOkCancel.Instance.SelectPrevPage();
                }
                return;
            }
            if (this.mCurPage == _nextPage)
            {
                return;
            }
            _nextPage.Select(mCurPage);
        }
        /// <summary>
        /// Called back by a page after it opens; non-lobby pages get the window but do not become
        /// mCurPage and do not touch input.
        /// </summary>
        public void OnPageSelected(GuiPage _curPage, bool _isLobby = true)
        {
            mGuiWindow.Show(_curPage);
            if (_isLobby)
            {
                this.mCurPage = _curPage;
                ProcessInput(true);
            }
        }
        /// <summary>
        /// Another page may already be current, so mCurPage is cleared only when it is the page
        /// that is closing.
        /// </summary>
        public void OnPageUnSelected(GuiPage _curPage, bool _isLobby = true)
        {
            mGuiWindow.Hide();
            if (this.mCurPage == _curPage)
            {
                this.mCurPage = null;
            }
        }
        public void UnselectCurPage()
        {
            if (mCurPage == null)
            {
                return;
            }
            // true is passed on every call in this class.
            mCurPage.Unselect(true);
        }
        /// <summary>
        /// In the lobby, goes back to the games list; in a game, restores the lobby as a failed
        /// exit through PrepareReturnToLobby(true).
        /// </summary>
        public void GameDestroyed()
        {
            UserInfoClient.Instance.GameDestroyed();
            if (mIsInLobby)
            {
                SelectPage(EnumLobbyPage.GAMES);
                ProcessInput(true);
            }
            else
            {
                PrepareReturnToLobby(true);
            }
        }

        /// <summary>
        /// Tips are shown while waiting and hidden again on cancel or when the game is prepared.
        /// </summary>
        public void GameWithFriendsWaitStart(int _userId)
        {
            ShowTipsAndTricks();
            GuiPageGameWithFriends.Instance.WaitGameStart(_userId, this.mCurPage);
            ProcessInput(true);
        }
        /// <summary>
        /// Tips are hidden even when the call is then ignored because the player is already at the
        /// table.
        /// </summary>
        public void GameWithFriendsWaitCancel(bool _isOnlyFriends, int _cancellerId)
        {
            HideTipsAndTricks();
            if (!mIsInLobby) // В случаем, когда отсоединились и сразу получаем это сообщения от сервера
            {
                return;
            }
            if (_isOnlyFriends)
            {
                GuiPageGames.Instance.Select(mCurPage);
                ShowMessage(LocalizeManager.GetGuiText(EnumGuiId.GAME_ONLY_WITH_FRIENDS_CANCELED, _cancellerId.ToString()));
                return;
            }

            // When the player cancelled the wait, or the waiting page is closed, control falls
            // through to the games list below.
            if (_cancellerId != UserInfoClient.Instance.mUserId)
            {
                ShowInfoPanel(EnumGuiId.GAME_WITH_FRIENDS_CANCELED);

                if (GuiPageGameWithFriends.Instance.mIsSelected) // В случае когда на конкретную игру ставим ждать и вышли и молча вернулись
                {
                    GuiPageGameWithFriends.Instance.GameCanceled(_cancellerId);
                    return;
                }
            }
            GuiPageGames.Instance.Select(mCurPage);
            ProcessInput(true);
        }
        /// <summary>
        /// Compares the open page's type with the given id.
        /// </summary>
        public bool IsPageSelected(EnumLobbyPage _pageId)
        {
            return (mCurPage.mType == _pageId);
        }
        /// <summary>
        /// Resets the info panel and opens the games list; the store is created and initialized
        /// only when the player is online.
        /// </summary>
        public void LoginComplete()
        {
            ResetInfoPanel();

            GuiPageGames.Instance.LoginComplete();
            SelectPage(GuiPageGames.Instance);
            ProcessInput(true);

            if (GameManagerClientLobby.sIsOffline)
            {
                return;
            }

            if (Store.Instance == null)
            {
                Store.Instance = new Store();
            }
            if (!Store.Instance.IsInitialized())
            {
                Store.Instance.Initialize(false);
            }
        }
        public void GameWaitStart(int _waitPlayersCount, int _waitTime, bool _isStarted)
        {
            // The wait time is stored on the shared pattern of the chosen game type, so every
            // later reader of that pattern sees the server's value.
            GameManager.sGamePatterns[mGameStarterType].mInfoWaitTime = _waitTime;

            if (!_isStarted) // из ожидания в ожидание другое не закрываем. // mCurPage - Может быть null, если сервер дал старт прим. к завершению игры, когда все вышли
            {
                // A fresh wait closes the current page unless it is already the random-wait page;
                // a wait that has started keeps whatever page is open.
                if (mCurPage != null && mCurPage != GuiPageGameRandom.Instance)
                {
                    UnselectCurPage();
                }
            }
            GuiPageGameRandom.Instance.Select(_waitPlayersCount, _waitTime, _isStarted);
        }
        public void GameWaitStop()
        {
            // The current page, possibly null, is passed as the page the games list replaces.
            GuiPageGames.Instance.Select(mCurPage);
        }

        // --- Game Root ---

        void ShowGameMessage(EnumWordsId textId)
        {
        }

        public void BuyPremium(int _premium)
        {
            PremiumChanged(_premium);
        }
        public void PremiumChanged(int _premium)
        {
        }

        /// <summary>
        /// Switches to game mode before the scene exists; setting mIsInLobby to false here starts
        /// GameDominoClient.Update on the next frame.
        /// </summary>
        public void GamePrepare()
        {
            HideTipsAndTricks();
            mFastLoader.Show(EnumGuiId.GAME_PREPARE);

            if (mCurPage != null && mCurPage.mType == EnumLobbyPage.GAME_RANDOM)
            {
                GuiPageGameRandom.Instance.GamePrepare();
            }

            mIsInLobby = false;
            mAwakeButton.SetActive(false);
            mSolitarePyramid.gameObject.SetActive(false);

            mInGameMessage.gameObject.SetActive(false);
            mCapitulateButton.SetActive(true);
            mIsReadyReturnToLobby = false;

            // Without a cached scene this only starts loading build index 2 and does not call
            // OnGameSceneLoaded itself; with a cached one it continues at once.
            if (mGameScene == null)
            {
                SceneManager.LoadSceneAsync(2);
            }
            else
            {
                OnGameSceneLoaded(mGameScene);
            }
        }
        /// <summary>
        /// Closes the lobby page, swaps the roots and resets the per-game widgets, then starts
        /// either practice, which opens input at once, or the networked game, which keeps input
        /// blocked while connecting and reports readiness to the server.
        /// </summary>
        public void OnGameSceneLoaded(GameScene _scene)
        {
            mGameScene = _scene;

            if (mCurPage != null)
            {
                mCurPage.Unselect(true);
            }

            mLobbyRoot.gameObject.SetActive(false);
            mGameRoot.gameObject.SetActive(true);
            mInGameMessage.gameObject.SetActive(false);
            mIsReadyReturnToLobby = false;

            if (mScoreGamePanel != null)
            {
                mScoreGamePanel.gameObject.SetActive(false);
            }
            mGuiPlayerCur = null;

            _scene.gameObject.SetActive(true);

            if (mGameStarterType == cPractice)
            {
                GameDominoClient.Instance.SolitaireGameStart(mSelectedSolitaireType, _scene, mGuiPlayers);
                mCapitulateButton.SetActive(true);

                ProcessInput(true);
            }
            else
            {
                GameDominoClient.Instance.OnGameSceneLoaded(_scene, mGuiPlayers);

                ProcessInput(false, EnumGuiId.CONNECT_TO_GAME_SERVER);
                UserInfoClient.Instance.SendGameReady();
                if (!GameManagerClientLobby.sIsOffline)
                {
                    // The retry loop runs only online; offline the single SendGameReady above is
                    // all that is sent.
                    StartCoroutine(WaitGameReady_Coroutine());
                }
            }
        }

        /// <summary>
        /// The first check comes 10 seconds after the start; for example, if the state leaves
        /// LobbyGameReady at 25 seconds, readiness is resent at 10 and 20 seconds and the loop ends
        /// at 30.
        /// </summary>
        IEnumerator WaitGameReady_Coroutine()
        {
            // Повторяем отправку готовности, пока сервер не переведёт нас из состояния ожидания, т.к. первый запрос может не дойти
            while (true)
            {
                yield return new WaitForSeconds(10);
                if (UserInfoClient.Instance.mState != EnumLobbyState.LobbyGameReady)
                {
                    break;
                }
                UserInfoClient.Instance.SendGameReady();
            }
        }

        /// <summary>
        /// The panels of the last game are hidden first; other player counts, e.g. three unpaired
        /// players, leave both fields pointing at those hidden panels, or null before any
        /// two-player game.
        /// </summary>
        public void OnGameInit(GamePattern _pattern)
        {
            if (mScoreDetailPanel != null)
            {
                mScoreDetailPanel.gameObject.SetActive(false);
            }
            if (mScoreGamePanel != null)
            {
                mScoreGamePanel.gameObject.SetActive(false);
            }

            if (_pattern.mNumPlayers == 2 || (_pattern.mNumPlayers == 4 && _pattern.mIsPaired))
            {
                mScoreDetailPanel = mScoreDetailPanel2;
                // The detail panel is started and then hidden again; it is shown later through
                // ShowScore.
                mScoreDetailPanel.OnGameStart(); // Мы запустили его в качестве detail

                mScoreDetailPanel.gameObject.SetActive(false);

                mScoreGamePanel = mScoreGamePanel2;
                mScoreGamePanel.Init();

                mScoreGamePanel.gameObject.SetActive(true);
            }

            mInfoPanel.Reset();
        }

        public void ShowScore()
        {
            mScoreDetailPanel.Select(null);
        }

        /// <summary>
        /// Clears the active player, updates both score panels and either marks the table ready to
        /// leave or announces the next round with a countdown.
        /// </summary>
        public void RoundEnd(DominoCommandRoundEnd _command)
        {
            if (mGuiPlayerCur != null)
            {
                mGuiPlayerCur.Unselect();
                mGuiPlayerCur = null;
            }

            mScoreDetailPanel.OnScoreChanged();
            mScoreGamePanel.OnRoundEnd();

            if (_command.mIsGameEnd)
            {
                mIsReadyReturnToLobby = true; // После закрытия detail panel переходим в лоббим
            }
            else
            {
                mInGameMessage.Show(EnumGuiId.ROUND_END, 3f);
                // The round-end command goes along with the countdown, which lasts
                // NetworkableConfig.TimeBetweenRounds.
                ShowProgressBar(NetworkableConfig.TimeBetweenRounds, EnumGuiId.ROUND_START_SECONDS, _command); // И через 10 секунд закрываем это все
            }
        }
        public void OnScoreChanged()
        {
            mScoreGamePanel.OnScoreChanged();
        }

        /// <summary>
        /// Shows the win or loss message, hides the awake button and marks the table ready to
        /// leave, so the capitulate button now returns to the lobby.
        /// </summary>
        public void GameEnd(bool _isWin, bool _isNeedReconnect)
        {
            if (mGuiPlayerCur != null)
            {
                mGuiPlayerCur.Unselect();
                mGuiPlayerCur = null;

            }

            mIsNeedReconnect = _isNeedReconnect; // Должен сделать обновление версии - выходим не через lobby, в а напрямую disconnect и пытаемся соединится заново
            EnumGuiId _txtId;
            if (_isWin)
            {
                _txtId = EnumGuiId.WIN;
            }
            else
            {
                _txtId = EnumGuiId.LOOSE;
            }

            mInGameMessage.Show(_txtId, 5f);

            mAwakeButton.SetActive(false);
            mIsReadyReturnToLobby = true;

            // A player marked as not awake is vibrated so the result is noticed away from the
            // screen.
            if (GameDominoClient.Instance.mPlayerMy.mIsNotAwake)
            {
                OnVibrate(); // Завершение игры может не произойти у стола, позаботимся об этом.
            }
        }
        /// <summary>
        /// Restores the lobby as a normal exit and opens the games list; with a pending version
        /// update it then shows the upgrade prompt and clears the flag so that it shows once.
        /// </summary>
        public void OnReturnToLobby()
        {
            PrepareReturnToLobby(false);
            GuiPageGames.Instance.Select(mCurPage);
            UserInfoClient.Instance.ReturnToLobby();

            if (mIsNeedReconnect)
            {
                UserInfoClient.Instance.BadVersion();
                mIsNeedReconnect = false;
                return;
            }
        }

        /// <summary>
        /// Turns the game view back into the lobby and stops the camera zoom; _isNotOk picks
        /// between a quiet return and a connection-error path that either hands over to the lobby
        /// disconnect handling or opens the games list with an error notice.
        /// </summary>
        public void PrepareReturnToLobby(bool _isNotOk = true)
        {
            mIsInLobby = true;
            CameraZoom.Instance.EndWork();

            mLobbyRoot.gameObject.SetActive(true);
            mGameRoot.gameObject.SetActive(false);
            if (mScoreGamePanel != null)
            {
                mScoreGamePanel.gameObject.SetActive(false);
            }
            mIsReadyReturnToLobby = false;
            mCapitulateButton.SetActive(false);

            mProgressBarMy.Hide();

            if (mGameScene != null)
            {
                mGameScene.gameObject.SetActive(false);
            }
            // The games page is kept open because both branches below select it again.
            if (mCurPage != GuiPageGames.Instance)
            {
                UnselectCurPage();
            }
            if (_isNotOk)
            {
                if (UserInfoClient.Instance.mState == EnumLobbyState.Disconnected)
                {
                    UserInfoClient.Instance.OnLobbyDisConnect();
                }
                else
                {
                    GuiPageGames.Instance.Select(mCurPage);
                    ShowInfoPanel(EnumGuiId.ERROR_BAD_CONNECTION_TO_SERVER);
                }
            }
            else
            {
                GuiPageGames.Instance.Select(mCurPage);
            }
        }

        // --- Player panel ---

        public bool PlayerStepPrepare(DominoCommand _command, GuiPlayer _player, long _time)
        {
            if (mGuiPlayerCur != null && mGuiPlayerCur != _player) // Если ход перешёл, но этот игрок не закончил анимацию
            {
                mGuiPlayerCur.Unselect();
            }
            bool isRealSelect = mGuiPlayerCur != _player;
            mGuiPlayerCur = _player;
            return mGuiPlayerCur.StepPrepare(_command, _time, isRealSelect);
        }

        /// <summary>
        /// Makes the player active, shows the no-move message for 3 seconds and clears the
        /// selection after a second.
        /// </summary>
        public void PlayerStepCanNot(GuiPlayer _player)
        {
            if (mGuiPlayerCur != null && mGuiPlayerCur != _player) // Если ход перешёл, но этот игрок не закончил анимацию
            {
                mGuiPlayerCur.Unselect();
            }
            mGuiPlayerCur = _player;

            mGuiPlayerCur.Select(null);
            mGuiPlayerCur.mMessage.Show(EnumGuiId.PLAYER_NO_STEP, 3f);
            StartCoroutine(CommandStepCanNotFinish(_player));
        }

        /// <summary>
        /// After one second the selection is cleared only if the same player is still active; if
        /// the turn moved on, the new player is left alone.
        /// </summary>
        IEnumerator CommandStepCanNotFinish(GuiPlayer _player)
        {
            yield return new WaitForSeconds(1);
            if (mGuiPlayerCur == _player)
            {
                mGuiPlayerCur.Unselect();
                mGuiPlayerCur = null;
            }
        }

        // Это для вывода на панель

        public void ShowProgressBar(int _time, EnumGuiId _info = EnumGuiId.SECONDS, DominoCommand _command = null)
        {
            mProgressBarMy.Show(_time, _info, _command);
        }

        // --- InfoPanel ---

        public void OnVipChanged(int _itemId)
        {
            GuiTopPanel.Instance.OnVipChanged();
            if (_itemId > -1)
            {
                ShowInfoPanel(EnumGuiId.PURCHASE_COMPLETE, LocalizeManager.GetGuiText(EnumGuiId.VIP_ACCOUNT), LocalizeManager.GetGuiText(GuiPageStore.Instance.GetProductNameId(_itemId)));
            }
        }
        public void OnChipsChanged(int _itemId)
        {
            GuiTopPanel.Instance.ChipsChanged();
            if (_itemId > -1)
            {
                ShowInfoPanel(EnumGuiId.PURCHASE_COMPLETE, GuiPageStore.Instance.GetProductName(_itemId), LocalizeManager.GetGuiText(EnumGuiId.CHIPS));
            }
        }

        /// <summary>
        /// The player id indexes mGuiPlayers directly, so it must lie inside that array.
        /// </summary>
        public void OnPlayerInfo(int _playerId, bool _isShow)
        {
            mGuiPlayers[_playerId].OnInfo(_isShow);
        }

        /// <summary>
        /// Sets the static offline flag before the login callback so that LoginComplete skips the
        /// store.
        /// </summary>
        public void OnPlayOffline()
        {
            GameManagerClientLobby.sIsOffline = true;
            SwitchOnlineMode(false);
            UserInfoClient.Instance.OnLogedIn();
        }

        /// <summary>
        /// When CheckOfflineVip returns true the player is offered the store instead of offline
        /// play; input is opened again in both cases.
        /// </summary>
        public void OnTryOffline()
        {
            ProcessInput(false);
            if (UserInfoClient.Instance.CheckOfflineVip())
            {
                GuiPageOkCancel.Instance.Select(mCurPage, EnumGuiId.ONLY_VIP_OFFLINE, new GuiPageOkCancel.OkCancelHandler(GotoStore), null, EnumGuiId.GOTO_STORE, EnumGuiId.CANCEL);
            }
            else
            {
                OnPlayOffline();
            }
            ProcessInput(true);
        }

        public void ShowInfoPanel(EnumWordsId stringId, params string[] vars)
        {
            mInfoPanel.Show(String.Format(LocalizeManager.GetText(stringId), vars));
        }
        public void ShowInfoPanel(EnumGuiId stringId, params string[] vars)
        {
            mInfoPanel.Show(String.Format(LocalizeManager.GetGuiText(stringId), vars));
        }
        public void ShowInfoPanel(string _text)
        {
            mInfoPanel.Show(_text);
        }

        public void ShowTipsAndTricks()
        {
            mInfoPanel.ShowTandT();
        }
        public void HideTipsAndTricks()
        {
            mInfoPanel.HideTandT();
        }

        public void ResetInfoPanel()
        {
            mInfoPanel.Reset();
        }

        /// <summary>
        /// Joins the localized game type and player count texts with ". ", giving "TypeText.
        /// UsersText".
        /// </summary>
        public String GetGameDescription(GamePattern _pattern)
        {
            return LocalizeManager.GetGuiText(_pattern.mGameTypeDesc) + ". " + LocalizeManager.GetGuiText(_pattern.mGameUsersDesc);
        }

        public void OnButtonClick()
        {
            mAudioSource.PlayOneShot(mSoundButtonClick);
        }

        public void OnDominoStep()
        {
            if (mIsSoundOn)
            {
                // The upper bound is exclusive here, giving an index from 0 to Length - 1.
                mAudioSource.PlayOneShot(mSoundDominoStep[RandomGenerator.Range(0, mSoundDominoStep.Length)]);
            }
        }

        /// <summary>
        /// Vibrates only when the vibration option is on.
        /// </summary>
        public void OnVibrate()
        {
            if (OptionsClient.Instance.mVibration)
            {
                Handheld.Vibrate();
            }
        }
        /// <summary>
        /// The level is a percentage, e.g. 50 sets the volume to 0.5; zero or below only switches
        /// domino sounds off, so the button click keeps the previous volume.
        /// </summary>
        public void SetupSoundEffectLevel(int soundLevel)
        {
            if (soundLevel > 0)
            {
                mAudioSource.volume = soundLevel * 0.01f;
                mIsSoundOn = true;
            }
            else
            {
                mIsSoundOn = false;
            }
        }

        public void OnDominoGet()
        {
            if (mIsSoundOn)
            {
                mAudioSource.PlayOneShot(mSoundDominoGet[RandomGenerator.Range(0, mSoundDominoGet.Length)]);
            }
        }

        public void OnDominoFaceUp()
        {
            if (mIsSoundOn)
            {
                mAudioSource.PlayOneShot(mSoundDominoFaceUp[RandomGenerator.Range(0, mSoundDominoFaceUp.Length)]);
            }
        }

        /// <summary>
        /// The button is changed only during a game that has not ended; in the lobby or after END
        /// the call is ignored.
        /// </summary>
        public void SetupAwake(bool _isAwake)
        {
            if (!mIsInLobby && GameDominoClient.Instance != null && GameDominoClient.Instance.mState != EnumGameState.END)
            {
                mAwakeButton.SetActive(_isAwake);
            }
        }

        /// <summary>
        /// The button's handler reports to the server; IsNotAwake is what hides the button
        /// afterwards.
        /// </summary>
        public void OnNotAwake()
        {
            UserInfoClient.Instance.SendIsNotAwake();
        }

        public void IsNotAwake()
        {
            mAwakeButton.SetActive(false);
        }

        /// <summary>
        /// Practice and finished games leave at once, offline games capitulate without asking, and
        /// an online game asks first with no previous page; Cancel only closes the dialog.
        /// </summary>
        public void OnCapitulate()
        {
            if (mGameStarterType == cPractice)
            {
                OnReturnToLobby();
                return;
            }
            if (mIsReadyReturnToLobby)
            {
                OnReturnToLobby();
                return;
            }
            if (GameManagerClientLobby.sIsOffline)
            {
                UserInfoClient.Instance.Capitulate();
                return;
            }
            GuiPageOkCancel.Instance.Select(null, EnumGuiId.IS_CAPITULATE, new GuiPageOkCancel.OkCancelHandler(DoCapitulate), new GuiPageOkCancel.OkCancelHandler(UnselectCurPage), EnumGuiId.CAPITULATE, EnumGuiId.CANCEL, null, true);
        }

        /// <summary>
        /// Sends nothing when there is no game connection.
        /// </summary>
        private void DoCapitulate()
        {
            if (UserInfoClient.sGameConnectionClient != null)
            {
                UserInfoClient.sGameConnectionClient.SendCapitulate(); // После этого все равно должны получить в ответ команду LeaveGame или GameEnd, иначе выйти из игры мы не сможем
            }
        }

        /// <summary>
        /// Losing focus during a game, or while the lobby client is not in its lobby state, drops
        /// the game, pauses the lobby client and leaves input blocked; the next focus gain then
        /// keeps the screen awake and reconnects. Losing focus offline, when already paused or
        /// fully in the lobby only restores the system sleep setting.
        /// </summary>
        public void OnApplicationFocus(bool _isFocused)
        {
            if (_isFocused)
            {
                if (!mIsRealPause)
                {
                    return;
                }
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                mIsRealPause = false;
                UserInfoClient.Instance.OnLobbyLoaded();
            }
            else
            {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                if (GameManagerClientLobby.sIsOffline || mIsRealPause || (mIsInLobby && UserInfoClient.Instance.IsInLobby()))
                {
                    return;
                }
                HideTipsAndTricks();
                mIsRealPause = true;
                PrepareReturnToLobby(false);
                UserInfoClient.Instance.GameDestroyed();
                UserInfoClient.Instance.OnPause();
                GuiPageGames.Instance.Select(mCurPage);
                ProcessInput(false);
            }
        }

        /// <summary>
        /// The quit is cancelled so that the game is dropped, the lobby client paused and the exit
        /// done through GameManagerClientLobby.OnExit.
        /// </summary>
        public void OnApplicationQuit()
        {
            Application.CancelQuit();
            ProcessInput(false);
            UserInfoClient.Instance.GameDestroyed();
            UserInfoClient.Instance.OnPause();
            GameManagerClientLobby.Instance.OnExit();
        }

        /// <summary>
        /// Upgrade opens the store page, and cancel exits the client.
        /// </summary>
        public void BadVersion()
        {
                GuiPageOkCancel.Instance.Select(null, EnumGuiId.ERROR_BAD_VERSION, new GuiPageOkCancel.OkCancelHandler(GotoPlayMarket), new GuiPageOkCancel.OkCancelHandler(GameManagerClientLobby.Instance.OnExit), EnumGuiId.UPGRADE, EnumGuiId.CANCEL);
        }
        public void GotoPlayMarket()
        {
            GameManagerClientLobby.Instance.OpenUrl("market://details?id=com.example.domino3d");
        }
        public void GotoStore()
        {            
            SelectPage(EnumLobbyPage.STORE);
        }
        public void AdsNotViewed()
        {
            // The no-tickets page receives the current page as its previous page.
            GuiPageNoTickets.Instance.Select(mCurPage);
        }
        /// <summary>
        /// VIP players only get a notice; others are asked whether to start the tournament.
        /// </summary>
        public void OnAddTickets()
        {
            if (UserInfoClient.Instance.IsVip())
            {
                GuiPageOk.Instance.Select(mCurPage, EnumGuiId.TICKETS_ADD_VIP);
            }
            else
            {
                GuiPageOkCancel.Instance.Select(mCurPage, EnumGuiId.TICKETS_ADD, new GuiPageOkCancel.OkCancelHandler(UserInfoClient.Instance.TournamentStart), null, EnumGuiId.PARTICIPATE, EnumGuiId.CANCEL);
            }
        }
        /// <summary>
        /// The same score text is shown either as a notice, when already in the tournament, or as
        /// an offer to join.
        /// </summary>
        public void OnTournament()
        {
            if (UserInfoClient.Instance.IsInTournament())
            {
                GuiPageOk.Instance.Select(mCurPage, EnumGuiId.TOURNAMENT_SCORE);
            }
            else
            {
                GuiPageOkCancel.Instance.Select(mCurPage, EnumGuiId.TOURNAMENT_SCORE, new GuiPageOkCancel.OkCancelHandler(UserInfoClient.Instance.TournamentStart), null, EnumGuiId.PARTICIPATE, EnumGuiId.CANCEL);
            }
        }

        /// <summary>
        /// Switches the system buttons, offline title and top panel together.
        /// </summary>
        public void SwitchOnlineMode(bool _isOnline)
        {
            mSystemButtons.SetActive(_isOnline);
            mOfflineTitle.SetActive(!_isOnline);
            mGuiTopPanel.SwitchOnlineMode(_isOnline);
        }

        public void OnTryConnect()
        {
            UserInfoClient.Instance.OnLobbyLoaded();
        }

        /// <summary>
        /// Input stays blocked with the ADS caption while the timer runs; hiding the timer opens
        /// input again.
        /// </summary>
        public void ShowFbFakeAdsTimer(bool _isShow)
        {
            if (_isShow)
            {
                ProcessInput(false, EnumGuiId.ADS);
                mFbFakeAdsProgress.Show(20000L, EnumGuiId.ADS_LEFT, null);
            }
            else
            {
                ProcessInput(true);
                mFbFakeAdsProgress.Hide();
            }
        }

        /// <summary>
        /// A new selection resets the starter to free, without ads and started by this player;
        /// offline, friend games offer to reconnect and other games start an offline wait, while
        /// online every choice goes through the no-tickets page.
        /// </summary>
        public void OnGameSelect(GuiGameTypeHelper _helper)
        {
            mGameStarterIsFree = true;
            mGameStarterIsAds = false;

            mGameStarterIsMy = true;

            mNextGameHelper = _helper;
            mGameStarterType = (int)_helper.mPatternType;
            mGameStarterIsWithFriend = _helper.mIsWithFriends;

            if (GameManagerClientLobby.sIsOffline)
            {
                if (_helper.mIsWithFriends)
                {
                    GuiPageOkCancel.Instance.Select(mCurPage, EnumGuiId.PLAY_OFFLINE_WITH_FRIENDS, new GuiPageOkCancel.OkCancelHandler(OnTryConnect), null, EnumGuiId.CONNECT, EnumGuiId.CANCEL);
                }
                else
                {
                    ProcessInput(false);
                    GameManagerClientLobby.Instance.OfflineGameWaitStart(mGameStarterType);
                }
            }
            else
            {
                GuiPageNoTickets.Instance.Select(mCurPage);
            }
        }

        /// <summary>
        /// An invitation makes this player a guest in a friend game of the given type and opens the
        /// waiting page on top of the friends page.
        /// </summary>
        public void OnInviteGameSelect(int _typeId) // Вызывается из друга
        {
            mGameStarterIsFree = true;
            mGameStarterIsAds = false;
            
            mGameStarterType = _typeId;
            mGameStarterIsWithFriend = true;
            mGameStarterIsMy = false;
            UnselectCurPage();
            GuiPageGameWithFriends.Instance.Select(GuiPageFriends.Instance);
            OnVibrate();
        }
  
        public void StartGameAds()
        {
            StartGamePrivate(true, true);
        }
        public void StartGame(bool _isFree)
        {
            StartGamePrivate(_isFree, false);
        }
        /// <summary>
        /// Free ad games need an ad already viewed, other free games need a game entry and paid
        /// games need chips; any failed check offers the store and stops. The game then starts as
        /// practice, a friend game that this player hosts or joins, or a random wait sent to the
        /// server with input blocked.
        /// </summary>
        private void StartGamePrivate(bool _isFree, bool _isAds)
        {
            mGameStarterIsFree = _isFree;
            mGameStarterIsAds = _isAds;

            if (mGameStarterIsFree)
            {
                if (mGameStarterIsAds)
                {
                    if (!UserInfoClient.Instance.IsAdsViewed())
                    {
                        GuiPageOkCancel.Instance.Select(mCurPage, EnumGuiId.VISIT_STORE, new GuiPageOkCancel.OkCancelHandler(GotoStore), null, EnumGuiId.GOTO_STORE, EnumGuiId.CANCEL);
                        return;
                    }
                }
                else if (UserInfoClient.Instance.HasNotGameEnter())
                {
                    GuiPageOkCancel.Instance.Select(mCurPage, EnumWordsId.ERROR_NO_TICKETS, new GuiPageOkCancel.OkCancelHandler(GotoStore), null, EnumGuiId.GOTO_STORE, EnumGuiId.CANCEL);
                    return;
                }
            }
            else
            {
                if (UserInfoClient.Instance.HasNotGameChips())
                {
                    GuiPageOkCancel.Instance.Select(mCurPage, EnumWordsId.ERROR_NO_CHIPS, new GuiPageOkCancel.OkCancelHandler(GotoStore), null, EnumGuiId.GOTO_STORE, EnumGuiId.CANCEL);
                    return;
                }
            }

            // For example, practice started for free without ads passes only the game entry check
            // and then prepares a local game.
            if (mGameStarterType == cPractice)
            {
                UnselectCurPage();
                UserInfoClient.Instance.GamePrepare(true);
            }
            else if (mGameStarterIsWithFriend)
            {
                if (mGameStarterIsMy)
                {
                    GuiPageFriends.Instance.SelectForGame(GameManager.sGamePatterns[mGameStarterType], mCurPage);
                }
                else
                {
                    GuiPageGameWithFriends.Instance.StartWaitGame(mCurPage);
                }
            }
            else
            {
                ProcessInput(false);
                UserInfoClient.Instance.SendGameWaitStart(mGameStarterType, null);
            }
        }

        /// <summary>
        /// Picks the practice type and keeps the chosen solitaire type; the start itself then goes
        /// through the no-tickets page like other games.
        /// </summary>
        public void OnSolitaireGameSelect(GuiSolitaireHelper _button)
        {
            mGameStarterIsMy = true;

            mGameStarterType = cPractice;
            mSelectedSolitaireType = (int)_button.mType;
            GuiPageNoTickets.Instance.Select(mCurPage);
        }
    }
}
