/*
 * Runs the client side of a domino match as a queue of commands. AddCommand either runs a command
 * at once or queues it. Each *Do handler sets mCurCommand and usually a millisecond deadline in
 * mCurCommandTime. The command ends when Update sees the deadline pass or when code calls
 * CommandFinish, and CommandFinish then starts the next queued command. While mIsPreStart is set,
 * incoming commands wait in mPreStartCommands until RoundStart or CommandRoundEndDo moves them
 * into the main queue. A reusable pool of scene dominoes is laid out as hands, market and table.
 * Table positions come from per-end cursors that walk outward and turn at the table bounds. A
 * solitaire mode, marked by a null mPattern, reuses the same queue, pool and scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace DOMINO.CLIENT
{
    /// <summary>
    /// The constructor publishes the newest instance through the static Instance, so every caller
    /// of Instance talks to the object constructed last.
    /// </summary>
    public class GameDominoClient : Game
    {
		public static readonly Vector3 Vector3Zero = Vector3.zero;
		public static readonly Vector3 Vector3One = Vector3.one;
        public static readonly Quaternion QuaternionIdentity = Quaternion.identity;
        /// <summary>
        /// Rotation of a quarter turn about z, kept alongside the other shared layout rotations.
        /// </summary>
        public static readonly Quaternion QuaternionIdentityMarket = Quaternion.Euler(0, 0, 90);
        /// <summary>
        /// Yaw applied by SetupCross to a first domino with two different values, so that its long
        /// axis lies along x.
        /// </summary>
        public static readonly Quaternion QuaternionFirstStep = Quaternion.Euler(0, -90, 0);
        /// <summary>
        /// A quarter turn about x, used by RoundRestart to lay each pooled domino in the starting
        /// row so that its local z extent becomes its height.
        /// </summary>
        public static readonly Quaternion QuaternionDominoStart = Quaternion.Euler(90, 0, 0);
        /// <summary>
        /// Passed to FaceUp when CommandSetupDecks lays other players' revealed dominoes on the
        /// table.
        /// </summary>
        public static readonly Quaternion QuaternionEnemyFaceUp = Quaternion.Euler(180, 0, 0);

        public static readonly Color DominoSelectedColor = new Color(1f, 0.41f, 0.41f, 1f);

        /// <summary>
        /// Set in the constructor and never cleared here, so it keeps pointing at the last
        /// constructed game.
        /// </summary>
        public static GameDominoClient Instance;

        public int mIdInLobby;
        /// <summary>
        /// Lobby secure value copied from Init; it is only stored here.
        /// </summary>
        public int mSecure;
        public int mIdInGameServer;
		public string mGameHash = string.Empty;
		/// <summary>
		/// Indexed by in-game player id, sized to mPattern.mNumPlayers in Init and nulled by Clear.
		/// </summary>
		public GamePlayerClient[] mPlayers;
        public GamePlayerClientMy mPlayerMy;
        public GamePlayerClient mCurPlayer;
		public GameObject mTableEndHelperPrefab;

        /// <summary>
        /// Pool of scene dominoes, created once by PrepareSceneDominoes and reused by later games;
        /// a domino's mIdInScene equals its index here.
        /// </summary>
        public DominoPrefab[] mSceneDominos { get; protected set; }

        /// <summary>
        /// Main FIFO of commands waiting to run after mCurCommand finishes.
        /// </summary>
        private Queue<DominoCommand> mCommands = new Queue<DominoCommand>();

        /// <summary>
        /// Commands that arrive while mIsPreStart is true. They are held here so none runs before
        /// the deal is laid out.
        /// </summary>
        private Queue<DominoCommand> mPreStartCommands = new Queue<DominoCommand>();
        /// <summary>
        /// Reusable buffer that the rules fill by ref with the dominoes the local player may play;
        /// it is then passed to the scene deck for highlighting.
        /// </summary>
        public List<int> mDominoCanUsed = new List<int>();

        /// <summary>
        /// Absolute deadline measured on GameManager.sMilliseconds. Update finishes the current
        /// command once the deadline is reached, while -1 means it waits for an explicit
        /// CommandFinish.
        /// </summary>
        private long mCurCommandTime;
        public DominoCommand mCurCommand { get; protected set; }

		/// <summary>
		/// Half of the expanded domino length along local z. It is the step from a connection point
		/// to the domino's centre when the domino lies lengthwise.
		/// </summary>
		private float mDominoConnectShift;
		/// <summary>
		/// Half of the expanded domino width along local x. It is the step used for dominoes with
		/// equal values, which lie crosswise.
		/// </summary>
		private float mDominoConnectShiftCleft;
		/// <summary>
		/// Midpoints of the two short edges (min z and max z) of the expanded bounds; only their
		/// difference is kept, as a unit direction and a half length.
		/// </summary>
		private Vector3 mDominoConnect1;
		private Vector3 mDominoConnect2;
		private Vector3 mDominoConnectDir;

		/// <summary>
		/// Same as the lengthwise points, but taken on the min x and max x faces; they give the
		/// crosswise direction and half width for doubles.
		/// </summary>
		private Vector3 mDominoConnect1Cleft;
		private Vector3 mDominoConnect2Cleft;
		private Vector3 mDominoConnectDirCleft;

		/// <summary>
		/// One cursor per table end. mPos is where the next domino attaches, mDir the unit
		/// direction that end grows in, and mIsLastCleft whether the last piece there was a double.
		/// </summary>
		private TableEndConnector[] mTableEndConnectors = new TableEndConnector[]{ 
            new TableEndConnector(),
            new TableEndConnector(),
            new TableEndConnector(),
            new TableEndConnector()
        };
        /// <summary>
        /// Per end, an index 0..3 into that end's mEndBounds row. An index below 2 means the
        /// coordinate must not exceed the bound, otherwise it must not fall below it, and index % 2
        /// picks x (0) or z (1). Each corner turn advances it cyclically.
        /// </summary>
        private int[] mEndDirrectionId = new int[4];
        /// <summary>
        /// Per end, four limits indexed as max x, max z, min x, min z. SetupTableConnectors fills
        /// them from the scene size and the half widths, and SetupDominoInEnd pulls them inward as
        /// the chain spirals.
        /// </summary>
        private float[][] mEndBounds = new float[4][];

        /// <summary>
        /// User ids whose profiles are still unknown. CheckUnknowns requests one at a time, and
        /// OnPlayerInfoLoaded asks for the next.
        /// </summary>
        private Queue<int> mUnknownPlayers = new Queue<int>();

        public GameScene mGameScene;
        /// <summary>
        /// World size of the first pooled domino's renderer bounds, measured when the pool is
        /// created.
        /// </summary>
        public Vector3 mDominoSize;
        /// <summary>
        /// mDominoSize plus 0.002 on each axis, used as spacing so neighbouring dominoes keep a
        /// small gap.
        /// </summary>
        public Vector3 mDominoSizeExpanded;
        public Vector3 mDominoSizeHalf;

        /// <summary>
        /// Only assigned for patterns with a market and in solitaire. Otherwise it keeps whatever
        /// an earlier game set.
        /// </summary>
        public SceneDeckHelper mMarketDeck { get; protected set; }
        public Transform mTableConnector { get; protected set; }

        /// <summary>
        /// Four preview objects, one per table end, shown where the selected domino could be placed
        /// when more than one end accepts it.
        /// </summary>
        private TableEndHelper[] mTableEndHelpers;
        private DominoPrefab mDominoSelected;
        /// <summary>
        /// Set when the rules first report a real cross during a step. The next
        /// CommandStepPrepareDo consumes it and rebuilds the table layout around the cross.
        /// </summary>
        private TableDomino mRealCrossDomino;
        private Material mLastMaterial;

		/// <summary>
		/// True from Init until RoundStart or CommandRoundEndDo releases the held commands. While
		/// true, AddCommand only collects commands.
		/// </summary>
		private bool mIsPreStart = true;

        /// <summary>
        /// Creates the pool on first use and only reactivates it afterwards. Every call reapplies
        /// the material, because the kids patterns use a different material.
        /// </summary>
        private void PrepareSceneDominoes()
        {
            // A null mPattern (solitaire) falls through to the normal material.
            Material mat = (mPattern != null && (mPattern.mTypeId == GAME_DOMINO_PATTERN.GAME_PATTERN_KOZEL_KIDS_RUS || mPattern.mTypeId == GAME_DOMINO_PATTERN.GAME_PATTERN_KOZEL_KIDS_EUR)) ? 
                GameManagerClientLobby.Instance.mKidsMaterial : GameManagerClientLobby.Instance.mNormalMaterial;
            if (mSceneDominos == null)
            {
                // The pool size is DominoPattern.sNumDomino28, whatever the deck size of the
                // current pattern.
                mSceneDominos = new DominoPrefab[DominoPattern.sNumDomino28];
                for (int i = 0; i < DominoPattern.sNumDomino28; i++)
                {
					GameObject go = GameObject.Instantiate(GuiManager.Instance.mDominoPrefab, GameManagerClientLobby.Instance.transform);
                    go.GetComponent<Renderer>().material = mat;
                    DominoPrefab dp = go.GetComponent<DominoPrefab>();
                    dp.mIdInScene = i;
                    mSceneDominos[i] = dp;
                    go.SetActive(true);
                }

                // All layout sizes derive from this one measurement. Changing the domino prefab's
                // mesh or scale changes every spacing and turn on the table.
                Bounds bounds = mSceneDominos[0].GetComponent<Renderer>().bounds;
                mDominoSize = bounds.size;
                mDominoSizeHalf = mDominoSize * 0.5f;

                // Bounds.Expand grows the size by the amount on each axis. For example, a size of
                // (0.02, 0.01, 0.04) becomes (0.022, 0.012, 0.042).
                bounds.Expand(0.002f);
                mDominoSizeExpanded = bounds.size;

                Vector3 min = bounds.min;
                Vector3 max = bounds.max;
                Vector3 center = bounds.center;

                // The connection points lie on the centre line at the two z faces. With z from
                // -0.021 to 0.021, the distance is 0.042, mDominoConnectDir becomes (0,0,1) and
                // mDominoConnectShift becomes 0.021.
                mDominoConnect1.Set(center.x, 0, min.z);
                mDominoConnect2.Set(center.x, 0, max.z);
                mDominoConnectDir = mDominoConnect2 - mDominoConnect1;
                mDominoConnectShift = mDominoConnectDir.magnitude;
                mDominoConnectDir /= mDominoConnectShift;
                // The shift is halved after normalising, so it is the centre-to-edge distance and
                // not the full length.
                mDominoConnectShift *= 0.5f;


                // The same construction across x gives the crosswise axis and half width used for
                // doubles.
                mDominoConnect1Cleft.Set(min.x, 0, center.z);
                mDominoConnect2Cleft.Set(max.x, 0, center.z);
                mDominoConnectDirCleft = mDominoConnect2Cleft - mDominoConnect1Cleft;
                mDominoConnectShiftCleft = mDominoConnectDirCleft.magnitude;
                mDominoConnectDirCleft /= mDominoConnectShiftCleft;
                mDominoConnectShiftCleft *= 0.5f;
            }
            else
            {
                for (int i = 0; i < DominoPattern.sNumDomino28; i++)
                {
                    mSceneDominos[i].gameObject.SetActive(true);
                    mSceneDominos[i].GetComponent<Renderer>().material = mat;
                }
            }
            
			if (mPattern != null)
			{
				// Pool entries beyond the pattern's deck size are hidden. For example, a deck of
				// 28 with a pool of 28 hides none.
				for (int i = mPattern.mNumDominoInDeck; i < DominoPattern.sNumDomino28; i++)
				{
					mSceneDominos[i].gameObject.SetActive(false);
				}
			}
        }

        /// <summary>
        /// Starts in IDLE; Init must run before any command handling, because mPattern, mRules and
        /// mPlayers are null until then.
        /// </summary>
        public GameDominoClient()
        {
            Instance = this;
            mState = EnumGameState.IDLE;
        }

        /// <summary>
        /// Builds the player table from the lobby's id list, creates rules, prepares the pool and
        /// starts resolving unknown profiles. It must precede OnGameSceneLoaded, which expects
        /// mPlayerMy to be set.
        /// </summary>
        public void Init(GamePattern _pattern, bool _isWithFriends, int _idInLobby, int _lobbySecure, int[]_players)
        {
			mIsPreStart = true;
            mPattern = _pattern;
            mIsWithFriends = _isWithFriends;
            // _players must hold at least mNumPlayers entries, and each index becomes that
            // player's in-game id.
            mPlayers = new GamePlayerClient[mPattern.mNumPlayers];

            mIdInLobby = _idInLobby;
            mSecure = _lobbySecure;
            mCurPlayer = null;

            // The rules object is created per game, and Clear returns it to the pattern through
            // RemoveRules.
            mRules = _pattern.CreateRules();
			mRules.Init(mPlayers);
            mCommandGameEnd = null;

			// Called after mPattern is set, so the pattern's deck size decides which pool entries
			// stay visible.
			PrepareSceneDominoes();

			mDominoSelected = null;
            mCurCommand = null;
            mCurCommandTime = -1;

            PlayerInfoClient playerInfo;
            int id;
            bool isBot;
            for (int i = 0; i < mPattern.mNumPlayers; i++)
            {
                isBot = false;
                id = _players[i];
                // A negative id takes one of two routes. If its magnitude is above
                // NetworkableConfig.UserMinId, it becomes a positive user id flagged as a bot and
                // is handled like a user below. Otherwise it stays a negative placeholder bot with
                // a localized name and no profile lookup.
                if (id < 0)
                {
                    if (-id > NetworkableConfig.UserMinId)
                    {
                        id = -id;
                        isBot = true;
                    }
                    else
                    {
                        playerInfo = new PlayerInfoClient(id);
                        playerInfo.mNickName = LocalizeManager.GetGuiText(EnumGuiId.BOT);

                        mPlayers[i] = new GamePlayerClient(i, playerInfo, false);

                        continue;
                    }
                }

                // A match with the logged-in user creates the local player, whose info comes from
                // the top panel rather than from a lookup.
                if (id == UserInfoClient.Instance.mUserId)
                {
                    mPlayerMy = new GamePlayerClientMy(i, GuiTopPanel.Instance.mPrefab.mInfo, mPattern);
                    mPlayers[i] = mPlayerMy;
                }
                else
                {
                    // In friend games, a known friend's info is reused and skips the network
                    // request. The bot flag still carries over.
                    if (mIsWithFriends)
                    {
                        playerInfo = GuiPageGameWithFriends.Instance.GetFriend(id);
                        if (playerInfo != null)
                        {
                            if (isBot)
                            {
                                playerInfo.mIsRealBot = true;
                            }
                            mPlayers[i] = new GamePlayerClient(i, playerInfo, false);

                            continue;
                        }
                    }
                    
                    playerInfo = new PlayerInfoClient(id);
                    if (isBot)
                    {
                        playerInfo.mIsRealBot = true;
                    }

                    // Players not found locally get an empty info object and are queued for a
                    // profile request.
                    mPlayers[i] = new GamePlayerClient(i, playerInfo, true);

                    mUnknownPlayers.Enqueue(id);
                }
            }

            // Partner indexing reads slots 0 to 3, so a paired pattern assumes exactly four
            // players.
            if (mPattern.mIsPaired)
            {
                // первый с третьим, второй с четвертым
                mPlayers[0].mPartner = mPlayers[2];
                mPlayers[2].mPartner = mPlayers[0];
                mPlayers[1].mPartner = mPlayers[3];
                mPlayers[3].mPartner = mPlayers[1];
            }

			// Clears commands left over from a previous game before this game's first commands
			// arrive.
			mPreStartCommands.Clear();

            mState = EnumGameState.INIT;

            // Starts the profile request chain. Only the first unknown id is sent here.
            CheckUnknowns();
        }

        /// <summary>
        /// Sends at most one profile request per call. If there is no lobby connection, the id
        /// stays queued until a later call.
        /// </summary>
        public void CheckUnknowns()
        {
            if (mUnknownPlayers.Count > 0 && UserInfoClient.sLobbyConnectionClient != null)
            {
                UserInfoClient.sLobbyConnectionClient.SendGetFriendInfo(mUnknownPlayers.Dequeue());
            }
        }

        /// <summary>
        /// Linear search over the current pattern's players; returns null when no player has that
        /// user id.
        /// </summary>
        public GamePlayerClient GetPlayer(int _userId)
        {
            GamePlayerClient player;
            for (int i = 0; i < mPattern.mNumPlayers; i++)
            {
                player = mPlayers[i];
                if (player.mInfo.mUserId == _userId)
                {
                    return player;
                }
            }

            return null;
        }

        /// <summary>
        /// Finishes one profile, then requests the next, so queued ids are fetched strictly one
        /// after another.
        /// </summary>
        public void OnPlayerInfoLoaded(GamePlayerClient _player)
        {
            _player.OnPlayerInfoLoaded();

            CheckUnknowns();
        }

        /// <summary>
        /// A null pattern means solitaire mode, so its game and queue are cleared too. The scene
        /// domino pool and the table end helpers survive for reuse.
        /// </summary>
        public sealed override void Clear()
        {
            if (mPattern == null)
            {
                ClearSolitaire();
            }

            // Balances the subscription made in OnGameSceneLoaded; without it a finished game
            // would keep receiving friend updates.
            UserInfoClient.OnFriendsLoaded -= OnFriendsLoaded;
            mPreStartCommands.Clear();
			mIsPreStart = true;
			mState = EnumGameState.IDLE;
            // RemoveRules dereferences mPattern, so the rules are released before mPattern is
            // nulled below.
            if (mRules != null)
            {
                mPattern.RemoveRules(mRules);
                mRules = null;
            }

			mPattern = null;
            mPlayers = null;
            mCurPlayer = null;

            mCommands.Clear();
			mPreStartCommands.Clear();
		}

		/// <summary>
		/// The per-frame watchdog that ends commands by time. Commands with no deadline (-1) or no
		/// current command are left alone.
		/// </summary>
		public void Update()
        {
            if (mCurCommand == null)
            {
                return;
            }

            if (mCurCommandTime < 0)
            {
                return;
            }

            // Waits until the deadline passes. Between rounds, queued commands cut the wait short.
            // For example, a round end set at 10000 + TimeBetweenRounds still finishes on the next
            // frame if commands are queued.
            if(mCurCommandTime >= GameManager.sMilliseconds && !(mState == EnumGameState.BETWEEN_ROUNDS && mCommands.Count > 0))
            {
                return;
            }

            CommandFinish(mCurCommand);
        }

		public void EnemyDisconnected()
        {
            Debug.Log("EnemyDisconnected");
        }

		private void End(bool _isUpperWin, bool _isAbsoluteWinUpper, bool _isAbsoluteWinLower)
		{
			mState = EnumGameState.IDLE;
		}

		#region MY_GAME

		/// <summary>
		/// Adapts per-scene objects. A new scene's table connector is raised by half a domino
		/// height and the local message bubble is anchored over its 3D marker. The table end
		/// helpers are created once and afterwards only get a new material.
		/// </summary>
		private void CheckNewScene(GameScene _scene, GuiPlayer _myPlayer)
        {
            bool newScene = mGameScene != _scene;
            // The lift runs only the first time a scene object is seen; repeating it would raise
            // the connector by another half height each game.
            if (newScene)
            {
                mGameScene = _scene;

                Vector3 connectorPos = mGameScene.mTableConnector.transform.position;
                connectorPos.y += mDominoSizeHalf.y;
                mGameScene.mTableConnector.transform.position = connectorPos;
                mTableConnector = mGameScene.mTableConnector;

                Transform messageTransform = _myPlayer.mMessage.transform;

                // Projects the 3D marker to screen space, then into the parent rect's local space.
                // The null camera is the form RectTransformUtility expects for an overlay canvas.
                Vector2 screenPoint = Camera.main.WorldToScreenPoint(mGameScene.mMyMessageConnector.position);
                Vector2 anchoredPosition;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    messageTransform.parent.GetComponent<RectTransform>(),
                    screenPoint,
                    null,
                    out anchoredPosition);

                messageTransform.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
            }

            // Resets the scale each time, whether or not the scene is new.
            mTableConnector.localScale = Vector3One;

            if (mPattern != null)
            {
                var selectionMaterial = (mPattern.mTypeId == GAME_DOMINO_PATTERN.GAME_PATTERN_KOZEL_KIDS_RUS || mPattern.mTypeId == GAME_DOMINO_PATTERN.GAME_PATTERN_KOZEL_KIDS_EUR) ? GameManagerClientLobby.Instance.mKidsSelectionMaterial :
                    GameManagerClientLobby.Instance.mSelectionMaterial;

                // The helpers are parented to the connector of the scene current at their creation
                // and reused after that.
                if (mTableEndHelpers == null)
                {
                    mTableEndHelpers = new TableEndHelper[4];
                    TableEndHelper helper;
                    for (int i = 0; i < 4; i++)
                    {
                        GameObject go = GameObject.Instantiate(
                            GuiManager.Instance.mTableEndHelperPrefab, mGameScene.mTableConnector);

                        helper = go.GetComponent<TableEndHelper>();
                        helper.mEndId = i;
                        go.GetComponent<Renderer>().material = selectionMaterial;

                        go.SetActive(false);

                        mTableEndHelpers[i] = helper;
                    }
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        mTableEndHelpers[i].GetComponent<Renderer>().material = selectionMaterial;
                    }
                }
            }
        }

        /// <summary>
        /// Binds players to GUI slots and scene decks, rotating from the local player's id so that
        /// slot 0 is always the local player. With four players and local id 2, slots 0..3 get
        /// players 2, 3, 0, 1.
        /// </summary>
        public void OnGameSceneLoaded(GameScene _scene, GuiPlayer[] _guiPlayers)
        {
            CheckNewScene(_scene, _guiPlayers[0]);

            // Lays out the starting row before the deals, using the scene just bound by
            // CheckNewScene.
            RoundRestart();

            int playersCount = mPattern.mNumPlayers;
            int id = mPlayerMy.mIdInGame;
            GuiPlayer guiPlayer;

            guiPlayer = _guiPlayers[0];
            guiPlayer.gameObject.SetActive(true);
            mPlayers[id++].InitGui(guiPlayer, _scene.mDecks[0]);
            if (id >= playersCount)
            {
                id = 0;
            }
            if (playersCount == 4)
            {
                guiPlayer = _guiPlayers[1];
                guiPlayer.gameObject.SetActive(true);
                mPlayers[id++].InitGui(guiPlayer, _scene.mDecks[1]);
                if (id >= playersCount)
                {
                    id = 0;
                }

                guiPlayer = _guiPlayers[2];
                guiPlayer.gameObject.SetActive(true);
                mPlayers[id++].InitGui(guiPlayer, _scene.mDecks[2]);
                if (id >= playersCount)
                {
                    id = 0;
                }

                guiPlayer = _guiPlayers[3];
                guiPlayer.gameObject.SetActive(true);
                mPlayers[id++].InitGui(guiPlayer, _scene.mDecks[3]);
            }
            else if (playersCount == 3)
            {
                guiPlayer = _guiPlayers[1];
                guiPlayer.gameObject.SetActive(true);
                mPlayers[id++].InitGui(guiPlayer, _scene.mDecks[1]);
                if (id >= playersCount)
                {
                    id = 0;
                }

                _guiPlayers[2].gameObject.SetActive(false);
                if (mPattern.mIsWithMarket)
                {
                    mMarketDeck = _scene.mDecks[2];
                    mMarketDeck.gameObject.SetActive(true);
                }
                else
                {
                    _scene.mDecks[2].gameObject.SetActive(false);
                }

                guiPlayer = _guiPlayers[3];
                guiPlayer.gameObject.SetActive(true);
                mPlayers[id++].InitGui(guiPlayer, _scene.mDecks[3]);
            }
            else
            {
                _guiPlayers[1].gameObject.SetActive(false);
                if (mPattern.mIsWithMarket)
                {
                    mMarketDeck = _scene.mDecks[1];
                    mMarketDeck.gameObject.SetActive(true);
                }
                else
                {
                    _scene.mDecks[1].gameObject.SetActive(false);
                }

                guiPlayer = _guiPlayers[2];
                guiPlayer.gameObject.SetActive(true);
                mPlayers[id++].InitGui(guiPlayer, _scene.mDecks[2]);

                _guiPlayers[3].gameObject.SetActive(false);
                _scene.mDecks[3].gameObject.SetActive(false);
            }

            GuiManager.Instance.OnGameInit(mPattern);

            // Subscribed on every scene load; Clear removes it.
            UserInfoClient.OnFriendsLoaded += OnFriendsLoaded;
        }

        private void OnFriendsLoaded()
        {
            // The guard covers events arriving after Clear has nulled the pattern and players.
            if (mPattern == null || mPlayers == null)
            {
                return;
            }
            for (int i = 0; i < mPattern.mNumPlayers; i++)
            {
                if (mPlayers[i] != null)
                {
                    mPlayers[i].OnFriendsLoaded();
                }
            }
        }

        /// <summary>
        /// Stacks the deck's dominoes in a centred row along z and clears every scene deck. It then
        /// resets the table cursors for a fresh round.
        /// </summary>
        public void RoundRestart()
        {
            Transform dominoTransform;
            Vector3 pos = Vector3Zero;

            float domSize = mDominoSizeExpanded.y;
            // After the quarter turn about x, the local z extent is vertical, so lifting by half
            // of it rests the domino on the connector.
            pos.y = mDominoSizeHalf.z;
            // Centres the row. With 28 dominoes and spacing s, the first sits at z = -14s and the
            // last at 13s, because positions step by s.
            pos.z = -mPattern.mNumDominoInDeck * 0.5f * domSize;
            for (int i = 0; i < mPattern.mNumDominoInDeck; i++)
            {
                dominoTransform = mSceneDominos[i].transform;
                dominoTransform.SetParent(mGameScene.mTableConnector);
                dominoTransform.localPosition = pos;
                dominoTransform.localRotation = QuaternionDominoStart;
                dominoTransform.localScale = Vector3One;
                dominoTransform.gameObject.SetActive(true);

                pos.z += domSize;
            }

            foreach (SceneDeckHelper sceneDeck in mGameScene.mDecks)
            {
                sceneDeck.Clear();
            }

            SetupTableConnectors();
        }

        /// <summary>
        /// Resets every end cursor to the origin and sets the starting direction of each end: end 0
        /// +x, end 1 -x, end 2 +z, end 3 -z. It also rebuilds the spiral limits, and is called on
        /// round restart and when a cross is relaid.
        /// </summary>
        private void SetupTableConnectors()
        {
            // End 0 first checks max x and end 1 min x. Each turn rotates direction (x, z) to (-z,
            // x), and the index moves on to the next limit in the row.
            mEndDirrectionId[0] = 0;
            mEndDirrectionId[1] = 2;

            // End 0 runs east to the edge, north to the top, west to min x, then south until z
            // reaches half a domino width. With four ends, its westward run stops at half a width
            // east of the centre, so it does not cross end 2's column.
            mEndBounds[0] = new float[] {
                mGameScene.mSizeX,
                mGameScene.mSizeZ,
                mPattern.mNumEnds == 2 ? -mGameScene.mSizeX : mDominoConnectShiftCleft,
                mDominoConnectShiftCleft,
            };

            // End 1 mirrors end 0: west, south, east, then north until z reaches minus half a
            // width. Its eastward run stops west of the centre when four ends are used.
            mEndBounds[1] = new float[]{

                mPattern.mNumEnds == 2 ? mGameScene.mSizeX : -mDominoConnectShiftCleft,
                -mDominoConnectShiftCleft,
                -mGameScene.mSizeX,
                -mGameScene.mSizeZ,
            };

            TableEndConnector endConnector;
            // Rows and cursors for ends 2 and 3 are refreshed only in four-end patterns. In
            // two-end games, the older arrays stay unread.
            if (mPattern.mNumEnds == 4)
            {
                mEndBounds[2] = new float[]{
                    -mDominoConnectShiftCleft,
                    mGameScene.mSizeZ,
                    -mGameScene.mSizeX,
                    mDominoConnectShiftCleft,
                };

                mEndBounds[3] = new float[]{
                    mGameScene.mSizeX,
                    -mDominoConnectShiftCleft,
                    mDominoConnectShiftCleft,
                    -mGameScene.mSizeZ,
                };

                mEndDirrectionId[2] = 1;
                mEndDirrectionId[3] = 3;

                endConnector = mTableEndConnectors[2];
                endConnector.mPos = Vector3Zero;
                endConnector.mDir = new Vector3(0, 0, 1);

                endConnector = mTableEndConnectors[3];
                endConnector.mPos = Vector3Zero;
                endConnector.mDir = new Vector3(0, 0, -1);
            }

            endConnector = mTableEndConnectors[0];
            endConnector.mPos = Vector3Zero;
            endConnector.mDir = new Vector3(1, 0, 0);

            endConnector = mTableEndConnectors[1];
            endConnector.mPos = Vector3Zero;
            endConnector.mDir = new Vector3(-1, 0, 0);
        }

        /// <summary>
        /// Begins a round from the server with a five-second deadline. The starting row is rebuilt
        /// only for later rounds, because OnGameSceneLoaded already did it for the first.
        /// </summary>
        public void CommandRoundStartDo(DominoCommandRoundStart _command)
        {
            mCurCommand = _command;
            mCurCommandTime = GameManager.sMilliseconds + 5000;

			mPlayerMy.GameStart(_command.mDeck);

			if (!mRules.IsFirstRound())
            {
                RoundRestart();
            }

            RoundStart(_command.mCurPlayerInGameId, _command.mPlayerTime);
            // The start domino values are stored after RoundStart, which has already queued the
            // first-step preparation that later reads them through the rules.
            mRules.mStartDominoValue1 = _command.mStartDominoValue1;
            mRules.mStartDominoValue2 = _command.mStartDominoValue2;
        }

		/// <summary>
		/// Deals the pool into hands and market, starting with the local player. It serves both a
		/// real round start and a snapshot restore. In a restore, _isRealStart is false and
		/// sceneDominosCount skips pool entries already used for the table.
		/// </summary>
		public void RoundStart(int _curPlayerInGameId, long _playerTime, bool _isRealStart = true, int sceneDominosCount = 0)
        {
            mRealCrossDomino = null;

            CameraZoom.Instance.StartWork(mGameScene);

            GuiManager.Instance.mProgressBarMy.Hide();


            mCurPlayer = mPlayers[_curPlayerInGameId];

			if (_isRealStart)
			{
				mRules.GameStart(mPlayers);
			}

			SceneDeckHelper deck;
			DominoPrefab domPrefab = null;
			DominoDeck dominoDeck;
			float domWidth;
            float startShift;
            float startDelay;
            Vector3 newPos;

			int playerInGame;

			GamePlayerClient player;
			int playersCount = mPattern.mNumPlayers;

            domWidth = mDominoSizeExpanded.x;
            // Centres a hand row on x. With 7 dominoes and width w, the shift is -3w, so the
            // dominoes sit at -3w .. 3w.
            startShift = (1 - mPattern.mNumDominoInHand) * 0.5f * domWidth;
            // The real deal staggers dominoes 0.15 apart from 0. A restore starts the running
            // delay at -1000 and passes it to AddDomino.
            startDelay = _isRealStart ?  0 : -1000;
            newPos = Vector3Zero;

            int i = mPlayerMy.mIdInGame;
            for (int cnt = mPattern.mNumPlayers; cnt > 0; cnt--)
            {
                player = mPlayers[i++];
                player.mIsNotAwake = true;

                if (i >= playersCount)
                {
                    i = 0;
                }

                deck = player.mSceneDeck;
                if (player == mPlayerMy)
                {
                    dominoDeck = player.mDeck;

					if (!_isRealStart)
					{
						// In a restore, hands have differing sizes, so each hand is centred on its
						// own current count.
						startShift = (1 - dominoDeck.mDominoCount) * 0.5f * domWidth;
					}

					if (dominoDeck.mDominoCount == 0)
					{
						continue;
					}

					DominoInDeck[] cells = dominoDeck.mDominoInfo;
                    DominoInDeck pairs;

                    playerInGame = 0;
                    // Walks only pairs with k >= a, so each unordered domino value pair is visited
                    // once. Pool entries are taken in that order.
                    for (int a = 0; a < cells.Length; a++)
                    {
                        pairs = cells[a];
                        if (pairs.mCount == 0)
                        {
                            continue;
                        }

                        for (int k = a; k < pairs.mPairs.Length; k++)
                        {
                            if (pairs.mPairs[k])
                            {
                                domPrefab = mSceneDominos[sceneDominosCount++];

                                newPos.x = startShift + domWidth * playerInGame;

                                deck.AddDomino(newPos, domPrefab, null, startDelay);
                                startDelay += 0.15f;

                                // Gives the just-added scene domino its values and slot index in
                                // the local hand.
                                deck.SetupDomino(playerInGame, a, k);

                                playerInGame++;
                            }
                        }

                    }
                }
                else
                {
	                // For other players, a real start sets their count to the pattern's hand size.
	                // A restore keeps the count read from the snapshot.
	                if(_isRealStart)
					{
						player.GameStart();
						player.mDeck.mDominoCount = mPattern.mNumDominoInHand;
					}
					else
					{
						startShift = (1 - player.mDeck.mDominoCount) * 0.5f * domWidth;
					}


					dominoDeck = player.mDeck;

                    if (dominoDeck.mDominoCount == 0)
                    {
                        continue;
                    }

                    for (int k = 0; k < dominoDeck.mDominoCount; k++)
                    {
                        domPrefab = mSceneDominos[sceneDominosCount++];

                        newPos.x = startShift + domWidth * k;

                        deck.AddDomino(newPos, domPrefab, null, startDelay);
                        startDelay += 0.15f;
                    }
                }
            }

            // Everything left in the deck goes to the market, spaced by the expanded y size. For
            // example, 28 dominoes with two hands of 7 leave 14, so the first sits at -6.5 steps.
            if (mPattern.mIsWithMarket)
            {
				startShift = (1 - (mPattern.mNumDominoInDeck - sceneDominosCount)) * 0.5f * mDominoSizeExpanded.y;
				mMarketDeck.Clear(false);
                newPos = Vector3Zero;
                for (i = 0; sceneDominosCount < mPattern.mNumDominoInDeck; i++)
                {
                    newPos.x = startShift + i * mDominoSizeExpanded.y;
                    domPrefab = mSceneDominos[sceneDominosCount++];
                    mMarketDeck.AddDomino(newPos, domPrefab, null, startDelay);

                    startDelay += 0.15f;
                }
            }

            // The last domino dealt gets the current command as its wait command. domPrefab starts
            // null, so at least one domino must have been dealt above.
            domPrefab.mWaitCommand = mCurCommand;

			// A real start queues the opening move and enters START. A restore that is still in
			// START queues it too, passing whether mTableEnds[0] is negative.
			if (_isRealStart)
			{
				mCommands.Enqueue(new DominoCommandFirstStepPrepare(mCurPlayer.mIdInGame, _playerTime, true));
				mState = EnumGameState.START;
			}
			else if (mState == EnumGameState.START)
			{
				mCommands.Enqueue(new DominoCommandFirstStepPrepare(mCurPlayer.mIdInGame, _playerTime, mRules.mTableEnds[0] < 0));
			}

			// Held commands are appended after the first-step preparation, so they run in arrival
			// order behind it.
			while (mPreStartCommands.Count > 0)
			{
				mCommands.Enqueue(mPreStartCommands.Dequeue());
			}

			mIsPreStart = false;
		}

        /// <summary>
        /// Updates a player's online indicator. When the local player disconnects while marked not
        /// awake and the mark's time has passed, the mark is cleared and the awake GUI is shown.
        /// </summary>
        public void SetPlayerConnection(int _idInGame, bool _isConnected)
        {
            GamePlayerClient player = mPlayers[_idInGame];
            if (!_isConnected && player == mPlayerMy)
            {
                if (mPlayerMy.mIsNotAwake && mPlayerMy.mIsNotAwakeTime < GameManager.sSecondsRelative)
                {
                    mPlayerMy.mIsNotAwake = false;
                    GuiManager.Instance.SetupAwake(true);
                }
            }
            player.mGui.SetupOnline(_isConnected);
        }

        /// <summary>
        /// Moves the market's last domino to a player's hand, with a two-second deadline. Only the
        /// local player learns the values; other hands just grow by one.
        /// </summary>
        public void CommandGetMarketDo(DominoCommandGetMarket _command)
        {
            mCurCommand = _command;
            mCurCommandTime = GameManager.sMilliseconds + 2000;

            CheckStepEndPlayerMy();

            mCurPlayer = mPlayers[_command.mPlayerInGameId];

			DominoPrefab dp = mMarketDeck.TakeLastDomino();
            if (mCurPlayer == mPlayerMy)
            {
                dp.Setup(_command.mValue1, _command.mValue2);
                mCurPlayer.mDeck.DominoAdd(_command.mValue1, _command.mValue2);
            }
            else
            {
                mCurPlayer.mDeck.mDominoCount += 1;
            }

            // Receives the current command, which hands the command's completion to the hand deck.
            mCurPlayer.mSceneDeck.AddDominoFromMarket(dp, mCurCommand);
        }

        /// <summary>
        /// Re-centres a hand and finishes right away, so the deadline set above never comes into
        /// play. CommandFinish then starts the next queued command within this call.
        /// </summary>
        public void CommandCenterDeckDo(DominoCommandCenterDeck _command)
        {
            mCurCommand = _command;
            mCurCommandTime = GameManager.sMilliseconds + 1000;

            mPlayers[_command.mPlayerInGameId].mSceneDeck.Center(int.MaxValue);

            CommandFinish(_command);
        }

        /// <summary>
        /// Queues a pass for this player and, unless _isPrepare is false, the preparation of the
        /// next player's turn as the pattern orders them.
        /// </summary>
        public void CommandStepCanNotAdd(int _playerInGameId, bool _isPrepare = true)
        {
            AddCommand(new DominoCommandStepCanNot(_playerInGameId));
            if (_isPrepare)
            {
                AddCommand(new DominoCommandStepPrepare(mPattern.GetNextPlayerId(_playerInGameId)));
            }
        }

        /// <summary>
        /// Shows the pass on the passing player's GUI, with a one-second deadline. The local turn
        /// UI is closed first, because mCurPlayer changes.
        /// </summary>
        public void CommandStepCanNotDo(DominoCommandStepCanNot _command)
        {
            mCurCommand = _command;
            mCurCommandTime = GameManager.sMilliseconds + 1000;

            CheckStepEndPlayerMy();

            mCurPlayer = mPlayers[_command.mPlayerInGameId];

            GuiManager.Instance.PlayerStepCanNot(mCurPlayer.mGui);
        }

        /// <summary>
        /// Opens the first move of a round. Every player gets the prepare GUI, but dominoes are
        /// highlighted only under the conditions below, using the rules' first-step choice.
        /// </summary>
        public void CommandFirstStepPrepareDo(DominoCommandFirstStepPrepare _command)
        {
            mCurCommand = _command;
            mCurCommandTime = GameManager.sMilliseconds + 1000;

            CheckStepEndPlayerMy();

            mCurPlayer = mPlayers[_command.mPlayerInGameId];

            GuiManager.Instance.PlayerStepPrepare(mCurCommand, mCurPlayer.mGui, _command.mPlayerTime);

            // Highlighting needs the current player to be the local one with mIsNotAwake set.
            if (mPlayerMy != mCurPlayer || !mPlayerMy.mIsNotAwake)
            {// если не мой ход, ничего не подсвечиваем
                return;
            }

            // A remaining time below 1 skips the highlight and vibration.
            if (_command.mPlayerTime < 1)
            {
                return;
            }

            GuiManager.Instance.OnVibrate();

            mRules.GetDominoCanUsedFirstStep(mCurPlayer, ref mDominoCanUsed);

            mPlayerMy.mSceneDeck.DominoCanUsed(mDominoCanUsed);
        }

        /// <summary>
        /// Opens a normal turn. A cross that appeared during the previous step is relaid first,
        /// because highlights and previews depend on the cursors it resets.
        /// </summary>
        public void CommandStepPrepareDo(DominoCommandStepPrepare _command, long _palyerTime = -1)
        {
            mCurCommand = _command;
            mCurCommandTime = GameManager.sMilliseconds + 1000;

			if (mRealCrossDomino != null)
			{
				// Relays around the newest table domino, whose index is mTableDominosCount - 1,
				// and clears the pending cross so it is handled once.
				SetupNewCross(mRules.mTableDominosCount - 1);
				mRealCrossDomino = null;
			}
            CheckStepEndPlayerMy();

            mCurPlayer = mPlayers[_command.mPlayerInGameId];

			// A negative time means use the default: the rules' step time for the local player, or
			// the pattern's time for others. Otherwise it is an absolute time turned into
			// remaining time. For example, 25000 at a clock of 20000 gives 5000.
			_palyerTime = _palyerTime < 0 ? mCurPlayer == mPlayerMy ? mRules.GetPlayerStepTime(mCurPlayer) : mPattern.mGameDominoTimeStepSeveral  :
				_palyerTime - GameManager.sMilliseconds;

			if (mPlayerMy == mCurPlayer && mPlayerMy.mIsNotAwake)
			{
				GuiManager.Instance.OnVibrate();
				mRules.GetDominoCanUsed(mCurPlayer, ref mDominoCanUsed);
				mPlayerMy.mSceneDeck.DominoCanUsed(mDominoCanUsed);
			}

            // When PlayerStepPrepare returns true, the command finishes at once instead of waiting
            // out its deadline.
            if (GuiManager.Instance.PlayerStepPrepare(mCurCommand, mCurPlayer.mGui, _palyerTime))
            {
                CommandFinish(mCurCommand);
            }
        }

        /// <summary>
        /// Marks the player who closed the round with a fish message and resets the rules' fisher
        /// id, so the message is not shown twice.
        /// </summary>
        public void CommandFishDo(DominoCommandFish _command)
        {
            mCurCommand = _command;
            mCurCommandTime = GameManager.sMilliseconds + 1000;

            CheckStepEndPlayerMy();

            mCurPlayer = mPlayers[_command.mFishPlayerId];

            if (GuiManager.Instance.PlayerStepPrepare(mCurCommand, mCurPlayer.mGui, 0))
            {
                CommandFinish(mCurCommand);
            }

            mCurPlayer.mGui.mMessage.ShowFish();

            mRules.mFisherId = -1;
        }

        /// <summary>
        /// mCurCommand is null while the rules run StepEndCleftClient; the command becomes current
        /// only afterwards, with a one-second deadline.
        /// </summary>
        public void CommandStepCleftDo(DominoCommandStepCleft _command)
        {
            mCurCommand = null;
            mRules.StepEndCleftClient(mPlayers);
            mCurCommand = _command;
            mCurCommandTime = GameManager.sMilliseconds + 1000;
        }

        /// <summary>
        /// Plays one domino from the server. If the move belongs to someone other than mCurPlayer,
        /// their turn UI is opened first with zero time.
        /// </summary>
        public void CommandStepDo(DominoCommandStep _command)
        {
            mCurCommand = _command;
            mCurCommandTime = GameManager.sMilliseconds + 1000;

            if (mCurPlayer.mIdInGame != _command.mPlayerInGameId)
            {
                // запущеный игроком экшон закончен, выставляем ход игкрока
                CheckStepEndPlayerMy();
                mCurPlayer = mPlayers[_command.mPlayerInGameId];

                GuiManager.Instance.PlayerStepPrepare(mCurCommand, mCurPlayer.mGui, 0);
            }

            // The overload finishes by animating the domino with this command, tying the command's
            // end to the animation.
            CommandStepDo(mCurPlayer, _command.mDominoValue1, _command.mDominoValue2, _command.mTableEnd, _command.mStepScore);

            if (_command.mIsFisher)
            {
                mCurPlayer.mGui.mMessage.ShowFish();
                mRules.mFisherId = -1;
            }
        }

        /// <summary>
        /// Picks the scene domino, updates rules and table cursors, and animates the domino to its
        /// table slot. Side effects follow the order below: direction and cross state are read
        /// before PlayerStep changes them.
        /// </summary>
        public void CommandStepDo(GamePlayerClient _player, int _value1, int _value2, int _tableEnd, int _stepScore)
        {
            DominoPrefab domino;
            if (_player == mPlayerMy)
            {
                domino = _player.mSceneDeck.GetDomino(_value1, _value2);
            }
            else
            {
                // Other players' hands carry value info only if it has been revealed. With no
                // entry in the column for value1, or no matching domino, any hand domino stands in
                // and gets the played values.
                if (_player.mDeck.mDominoInfo[_value1].mCount == 0)
                {
                    domino = _player.mSceneDeck.GetRandomDomino();
                }
                else
                {
                    domino = _player.mSceneDeck.GetDomino(_value1, _value2);
                    if (domino == null)
                    {
                        domino = _player.mSceneDeck.GetRandomDomino();
                    }
                }
                domino.Setup(_value1, _value2);
            }

            domino.transform.SetParent(mTableConnector);
            
            // Compares with the end's open value before PlayerStep updates it. For an open 5,
            // (5,3) is positive and (3,5) is flipped.
            bool isPositiveDir = mRules.mTableEnds[_tableEnd] == domino.mValue1;
            // Captured before the step so a cross created by this very move can be detected below.
            bool hasCross = mRules.HasRealCross();

            float[] newPos = new float[2];
            TableDomino tableDomino;
            int lastRealDominoId = -1;
            mRules.PlayerStep(_player, _value1, _value2, _tableEnd, ref lastRealDominoId, out tableDomino, domino.mIdInScene);

            Quaternion rotation = QuaternionIdentity;
            // The first table domino sits at the origin, and SetupCross places the end cursors
            // around it.
            if (mRules.mTableDominosCount == 1)
            {
                newPos[0] = 0;
                newPos[1] = 0;
                bool isCleft = _value1 == _value2;
                SetupCross(isCleft, ref rotation);
            }
            else
            {
                // A cross appearing now is only remembered here; CommandStepPrepareDo relays it at
                // the next turn.
                if (mRules.HasRealCross() && !hasCross)
                {
                    mRealCrossDomino = mRules.GetRealCross();
                }
                SetupDominoInEnd(tableDomino, isPositiveDir, ref newPos, ref rotation);
            }

            _player.mDeck.DominoRemove(_value1, _value2);
            _player.GamePlayerStepScene(domino.mIdInDeck);
            GuiManager.Instance.OnDominoGet();

            // A positive step score goes into the round score and shows "+score" over the player.
            if (_stepScore > 0)
            {
                mRules.AddRoundScore(_player.mIdInGame, _stepScore);
                _player.mGui.mMessage.Show("+"+_stepScore);
                GuiManager.Instance.OnScoreChanged();
            }

            domino.Goto(newPos, rotation, mCurCommand, 1, 0f, 1.5f, 0.6f);
        }


        /// <summary>
        /// Lays other players' remaining hands face up from the command's decks, replacing each
        /// player's mDeck, with a two-second deadline. The local player is skipped.
        /// </summary>
        public void CommandSetupDecks(DominoCommandSetupDecks _command)
        {
            mCurCommand = _command;
            mCurCommandTime = GameManager.sMilliseconds + 2000;

            GamePlayerClient player;
            SceneDeckHelper deckHelper;
			DominoPrefab domPrefab = null;
            DominoDeck dominoDeck;
            DominoInDeck dominoInDeckColumn;
            bool[] dominoPairs;
            int deckAddId;

            for (int i = 0; i < mPattern.mNumPlayers; i++)
            {
                player = mPlayers[i];
                if (player == mPlayerMy)
                {
                    continue;
                }

                deckHelper = player.mSceneDeck;
                dominoDeck = _command.mDecks[i];
                player.mDeck = dominoDeck;
				if(dominoDeck.mDominoCount == 0)
				{
					continue;
				}

                DominoInDeck[] dominoInDeckRow = dominoDeck.mDominoInfo;

                deckAddId = 0;
                for (int col = 0; col < dominoInDeckRow.Length; col++)
                {
                    dominoInDeckColumn = dominoInDeckRow[col];
                    if (dominoInDeckColumn.mCount == 0)
                    {
                        continue;
                    }

                    dominoPairs = dominoInDeckColumn.mPairs;
                    // Walks pairs with row >= col, so each domino appears once, and deckAddId
                    // numbers the slots in that order.
                    for (int row = col; row < dominoPairs.Length; row++)
                    {
                        if (dominoPairs[row])
                        {
                            domPrefab = deckHelper.SetupDomino(deckAddId, col, row);

                            domPrefab.FaceUp(QuaternionEnemyFaceUp);

                            deckAddId++;
                        }
                    }
                }
            }

			// With no domino revealed, nothing would end the command, so it finishes immediately.
			// Otherwise the last revealed domino carries it.
			if (domPrefab == null)
			{
				CommandFinish(mCurCommand);
				return;
			}

			domPrefab.mWaitCommand = mCurCommand;
        }

        /// <summary>
        /// Applies round results and waits TimeBetweenRounds before the next command. The wait is
        /// cut short by Update once commands are queued.
        /// </summary>
        public void CommandRoundEndDo(DominoCommandRoundEnd _command)
        {
            mRules.ReadRoundEnd(_command);
            mCurCommand = _command;
			mCurCommandTime = GameManager.sMilliseconds + NetworkableConfig.TimeBetweenRounds;

			CheckStepEndPlayerMy();

            GuiManager.Instance.OnDominoFaceUp();
            GuiManager.Instance.RoundEnd(_command);

			// Releases commands held during pre-start, so a restore that ends in a round end does
			// not strand them.
			while (mPreStartCommands.Count > 0)
			{
				mCommands.Enqueue(mPreStartCommands.Dequeue());
			}
			mIsPreStart = false;

			// At game end, the command finishes at once and the stored game-end command is queued.
			// OnGameEnd stores it when it arrives before the state became END.
			if (_command.mIsGameEnd)
            {
                mState = EnumGameState.END;
                CommandFinish(mCurCommand);
                if (mCommandGameEnd != null)
                {
                    AddCommand(mCommandGameEnd);
                }
            }
            else
            {
                mState = EnumGameState.BETWEEN_ROUNDS;
            }
        }

		/// <summary>
		/// Game-end command received before the state reached END; it is replayed by
		/// CommandRoundEndDo.
		/// </summary>
		private DominoCommandGameEnd mCommandGameEnd;
		/// <summary>
		/// Only CommandSolitaireProcessInputDo sets this true and SolitaireGameStart sets it false.
		/// Solitaire selection is ignored until it is true.
		/// </summary>
		public bool mIsProcessInput;

		/// <summary>
		/// Reports the result to the user info and the GUI.
		/// </summary>
		public void CommandGameEndDo(DominoCommandGameEnd _command)
        {
            mState = EnumGameState.END;

            // In both branches, ids 0 and 2 win when mIsFirstTeamWin is true, and ids 1 and 3 win
            // when it is false.
            bool iWin = ((mPattern.mTypeId == GAME_DOMINO_PATTERN.GAME_PATTERN_KOZEL_KIDS_EUR || mPattern.mTypeId == GAME_DOMINO_PATTERN.GAME_PATTERN_KOZEL_KIDS_RUS)? 
                (!_command.mIsFirstTeamWin ? (mPlayerMy.mIdInGame == 1 || mPlayerMy.mIdInGame == 3) : mPlayerMy.mIdInGame == 0 || mPlayerMy.mIdInGame == 2)
                    : (_command.mIsFirstTeamWin ? (mPlayerMy.mIdInGame == 0 || mPlayerMy.mIdInGame == 2) : mPlayerMy.mIdInGame == 1 || mPlayerMy.mIdInGame == 3));

            // One bit per in-game id. Id 2 gives mask 4, and the awake flag tests that bit in
            // mAwakeFlags.
            int iMask = 1 << mPlayerMy.mIdInGame;
            UserInfoClient.Instance.GameEnd(iWin, mIsWithFriends || !mPattern.mIsTournament, (_command.mAwakeFlags & iMask) == iMask);

            GuiManager.Instance.GameEnd(iWin, _command.mIsNeedReconnect);
        }

        /// <summary>
        /// Rebuilds the table from the rules' domino list after a snapshot. Table domino i uses
        /// pool entry i and gets that mIdInScene. Returns the count, so RoundStart deals hands from
        /// the following pool indices.
        /// </summary>
        private int SnapTableDominos()
        {
            float[] newPos = new float[2];
			Quaternion rotation = QuaternionIdentity;
			DominoPrefab domPrefab;
            Transform dominoTransform;
			Vector3 endPos = Vector3Zero;

			TableDomino tableDomino = mRules.mTableDominos[0];
			SetupCross(tableDomino.mDominoValue1 == tableDomino.mDominoValue2, ref rotation);

			domPrefab = mSceneDominos[0];

			tableDomino.mIdInScene = 0;
			domPrefab.Setup(tableDomino.mDominoValue1, tableDomino.mDominoValue2);

			dominoTransform = domPrefab.transform;
			dominoTransform.SetParent(mTableConnector);
			dominoTransform.localPosition = endPos;
			dominoTransform.localRotation = rotation;
			dominoTransform.localScale = Vector3.one;

			// Each domino is fed to TableStep after its placement, so the end values read for the
			// next domino reflect the chain so far.
			mRules.TableStep(tableDomino);

            for (int i = 1; i < mRules.mTableDominosCount; i++)
            {
                // Recomputed for every domino, so the cross test below fires on the domino that
                // creates the cross.
                bool hasCross = mRules.HasRealCross();

                tableDomino = mRules.mTableDominos[i];
                SetupDominoInEnd(tableDomino, mRules.mTableEnds[tableDomino.mTableEnd] == tableDomino.mDominoValue1, ref newPos, ref rotation);

                endPos.x = newPos[0];
                endPos.z = newPos[1];

                domPrefab = mSceneDominos[i];

                tableDomino.mIdInScene = i;
                domPrefab.Setup(tableDomino.mDominoValue1, tableDomino.mDominoValue2);

                dominoTransform = domPrefab.transform;
                dominoTransform.SetParent(mTableConnector);
                dominoTransform.localPosition = endPos;
                dominoTransform.localRotation = rotation;
                dominoTransform.localScale = Vector3.one;

                mRules.TableStep(tableDomino);

                // A cross found during the rebuild is relaid at once without animation, using
                // Translate.
                if (!hasCross && mRules.HasRealCross())
                {
                    mRealCrossDomino = mRules.GetRealCross();
                    SetupNewCross(i, false);
                    hasCross = true;
                }
            }
            // Cleared so the next CommandStepPrepareDo does not relay the cross a second time.
            mRealCrossDomino = null;

            return mRules.mTableDominosCount;
        }

        /// <summary>
        /// Relays the table once a real cross exists. The cursors are reset, the cross domino goes
        /// to the origin and the latest domino is placed on its own end. Then the chain on the
        /// other side is walked outward through mEnds and reassigned to that end. _isNormal
        /// animates with Goto; false moves dominoes instantly.
        /// </summary>
        private void SetupNewCross(int _lastDominoId, bool _isNormal = true)
        {
            SetupTableConnectors();

            float[] newPos = new float[2];
            Quaternion rotation = QuaternionIdentity;
            DominoPrefab domPrefab;
            TableDomino tableDomino;
			Vector3 p;

			// Open value of each end while relaying; all four start at the cross's value.
			int[] crossUsedEnd = new int[]{ -1, -1, -1, -1 };

            int crossValue = mRealCrossDomino.mDominoValue1;

            bool isCleft = crossValue == mRealCrossDomino.mDominoValue2;
            SetupCross(isCleft, ref rotation);

            // newPos is still zero here, because SetupCross sets only rotation and cursors, so the
            // cross lands on the origin.
            domPrefab = mSceneDominos[mRealCrossDomino.mIdInScene];
            if (_isNormal)
            {
                // Only the cross's animation carries mCurCommand; the other moves pass null.
                domPrefab.Goto(newPos, rotation, mCurCommand, 0, 0f, 2f, 0.6f);
            }
            else
            {
                p = new Vector3(newPos[0], 0, newPos[1]);
                domPrefab.Translate(p, rotation);
            }

            crossUsedEnd[0] = crossValue;
            crossUsedEnd[1] = crossValue;
            crossUsedEnd[2] = crossValue;
            crossUsedEnd[3] = crossValue;

            tableDomino = mRules.mTableDominos[_lastDominoId];
            domPrefab = mSceneDominos[tableDomino.mIdInScene];

            // The chain to rebuild is on end 1 when the cross lies on end 0, and on end 0
            // otherwise.
            int neirTable = mRealCrossDomino.mTableEnd == 0 ? 1 : 0;
            bool isPositiveDir = tableDomino.mDominoValue1 == crossUsedEnd[tableDomino.mTableEnd];
            SetupDominoInEnd(tableDomino, isPositiveDir, ref newPos, ref rotation);
            if (_isNormal)
            {
                domPrefab.Goto(newPos, rotation, null, 0, 0f, 2f, 0.6f);
                GuiManager.Instance.OnDominoFaceUp();
            }
            else
            {
                p = new Vector3(newPos[0], 0, newPos[1]);
                domPrefab.Translate(p, rotation);
            }
            // The end's open value becomes the domino's far value: value2 when it was joined by
            // value1, and value1 otherwise.
            crossUsedEnd[tableDomino.mTableEnd] = isPositiveDir ? tableDomino.mDominoValue2 : tableDomino.mDominoValue1;


            tableDomino = mRealCrossDomino.mEnds[neirTable];
            while (tableDomino != null)
            {
                domPrefab = mSceneDominos[tableDomino.mIdInScene];

                isPositiveDir = tableDomino.mDominoValue1 == crossUsedEnd[neirTable];
                // Each domino in the walked chain is moved onto end neirTable before its position
                // is computed.
                tableDomino.mTableEnd = neirTable;
                SetupDominoInEnd(tableDomino, isPositiveDir, ref newPos, ref rotation);

                if (_isNormal)
                {
                    domPrefab.Goto(newPos, rotation, null, 0, 0f, 2f, 0.6f);
                    GuiManager.Instance.OnDominoFaceUp();
                }
                else
                {
                    p = new Vector3(newPos[0], 0, newPos[1]);
                    domPrefab.Translate(p, rotation);
                }

                crossUsedEnd[tableDomino.mTableEnd] = isPositiveDir ? tableDomino.mDominoValue2 : tableDomino.mDominoValue1;

                tableDomino = tableDomino.mEnds[neirTable];
            }
        }

        /// <summary>
        /// Places the end cursors around a first domino at the origin and returns its rotation. The
        /// cursors' mDir must have been set by SetupTableConnectors first.
        /// </summary>
        private void SetupCross(bool _isCleft, ref Quaternion rotation)
        {
            float[] neirPos = new float[2];

            TableEndConnector endConnector;

            // A double stays unrotated with its long side along z, so ends 0 and 1 open half a
            // width away on x. With half width 0.011, they sit at x = ±0.011.
            if (_isCleft)
            {
                endConnector = mTableEndConnectors[0];
                neirPos[0] = endConnector.mDir.x * mDominoConnectShiftCleft;
                neirPos[1] = endConnector.mDir.z * mDominoConnectShiftCleft;
                endConnector.mPos.x = neirPos[0];
                endConnector.mPos.z = neirPos[1];
                endConnector.mIsLastCleft = true;

                endConnector = mTableEndConnectors[1];
                endConnector.mPos.x = -neirPos[0];
                endConnector.mPos.z = -neirPos[1];
                endConnector.mIsLastCleft = true;

                // With a real cross, ends 2 and 3 open along z at half a length, because the
                // double's long side faces them.
                if (mRules.HasRealCross())
                {
                    endConnector = mTableEndConnectors[2];
                    neirPos[0] = endConnector.mDir.x * mDominoConnectShift;
                    neirPos[1] = endConnector.mDir.z * mDominoConnectShift;
                    endConnector.mPos.x = neirPos[0];
                    endConnector.mPos.z = neirPos[1];
                    endConnector.mIsLastCleft = false;

                    endConnector = mTableEndConnectors[3];
                    endConnector.mPos.x = -neirPos[0];
                    endConnector.mPos.z = -neirPos[1];
                    endConnector.mIsLastCleft = false;
                }

                rotation = QuaternionIdentity;
            }
            else
            {
                // A non-double is yawed so its long side runs along x. Ends 0 and 1 then sit at
                // ±half length, and ends 2 and 3 at ±half width.
                endConnector = mTableEndConnectors[0];
                neirPos[0] = endConnector.mDir.x * mDominoConnectShift;
                neirPos[1] = endConnector.mDir.z * mDominoConnectShift;
                endConnector.mPos.x = neirPos[0];
                endConnector.mPos.z = neirPos[1];
                endConnector.mIsLastCleft = false;

                endConnector = mTableEndConnectors[1];
                endConnector.mPos.x = -neirPos[0];
                endConnector.mPos.z = -neirPos[1];
                endConnector.mIsLastCleft = false;

                if (mRules.HasRealCross())
                {
                    endConnector = mTableEndConnectors[2];
                    neirPos[0] = endConnector.mDir.x * mDominoConnectShiftCleft;
                    neirPos[1] = endConnector.mDir.z * mDominoConnectShiftCleft;
                    endConnector.mPos.x = neirPos[0];
                    endConnector.mPos.z = neirPos[1];
                    endConnector.mIsLastCleft = false;

                    endConnector = mTableEndConnectors[3];
                    endConnector.mPos.x = -neirPos[0];
                    endConnector.mPos.z = -neirPos[1];
                    endConnector.mIsLastCleft = false;
                }

                rotation = QuaternionFirstStep;
            }
        }

        /// <summary>
        /// Advances the cursor of the domino's end and returns the domino's centre and yaw. It
        /// changes the cursor, the end's bounds and direction index, so each call must match
        /// exactly one placed domino, in table order.
        /// </summary>
        private void SetupDominoInEnd(TableDomino _tableDomino, bool _isPositiveDir, ref float[] newConnectorPos, ref Quaternion rotation)
        {
            if (mPattern == null || mPattern.mDominoPatterns == null || _tableDomino == null)
            {
                Debug.Log("!!!");
            }
            TableEndConnector endConnector;
            float[] neirPos = new float[2];
            float[] domWidthXYZ = new float[2];

            endConnector = mTableEndConnectors[_tableDomino.mTableEnd];
            Vector3 domAngle;

            // A double is centred half a width ahead and laid crosswise; it never triggers a turn.
            if (_tableDomino.mDominoValue1 == _tableDomino.mDominoValue2)
            {
                domWidthXYZ[0] = endConnector.mDir.x * mDominoConnectShiftCleft;
                domWidthXYZ[1] = endConnector.mDir.z * mDominoConnectShiftCleft;
                newConnectorPos[0] = endConnector.mPos.x + domWidthXYZ[0];
                newConnectorPos[1] = endConnector.mPos.z + domWidthXYZ[1];

                domAngle = mDominoConnectDirCleft;
                endConnector.mIsLastCleft = true;
            }
            else
            {
                // The centre is half a length ahead, and neirPos is the domino's far edge, two
                // half lengths from the cursor.
                domWidthXYZ[0] = endConnector.mDir.x * mDominoConnectShift;
                domWidthXYZ[1] = endConnector.mDir.z * mDominoConnectShift;
                newConnectorPos[0] = endConnector.mPos.x + domWidthXYZ[0];
                newConnectorPos[1] = endConnector.mPos.z + domWidthXYZ[1];

                neirPos[0] = newConnectorPos[0] + domWidthXYZ[0];
                neirPos[1] = newConnectorPos[1] + domWidthXYZ[1];

                int endId = mEndDirrectionId[_tableDomino.mTableEnd];
                bool isPos = endId < 2;
                int endIdInt = endId % 2;

                // If the far edge passes the active bound, that bound is pulled inward by half a
                // length (the subtraction moves lower bounds up too). The direction index then
                // advances and the domino is placed around the corner.
                if ((isPos && neirPos[endIdInt] > mEndBounds[_tableDomino.mTableEnd][endId])
                        || (!isPos && neirPos[endIdInt] < mEndBounds[_tableDomino.mTableEnd][endId]))
                {// кость домина не помещается по длине стола, смещаем угол + шкурна угла по макс допуску и помещаем в угол
                    mEndBounds[_tableDomino.mTableEnd][endId] -= domWidthXYZ[endIdInt];
                    mEndDirrectionId[_tableDomino.mTableEnd]++;
                    if (mEndDirrectionId[_tableDomino.mTableEnd] > 3)
                    {
                        mEndDirrectionId[_tableDomino.mTableEnd] = 0;
                    }

                    // Corner placement backs off half a width, rotates the direction (x, z) to
                    // (-z, x), then moves ahead by a full length after a double, or by half a
                    // length plus half a width otherwise.
                    newConnectorPos[0] = endConnector.mPos.x - endConnector.mDir.x * mDominoConnectShiftCleft;
                    newConnectorPos[1] = endConnector.mPos.z - endConnector.mDir.z * mDominoConnectShiftCleft;

                    domWidthXYZ[0] = endConnector.mDir.x;
                    endConnector.mDir.x = -endConnector.mDir.z;
                    endConnector.mDir.z = domWidthXYZ[0];

                    if (endConnector.mIsLastCleft)
                    {
                        newConnectorPos[0] += endConnector.mDir.x * (mDominoConnectShift * 2);
                        newConnectorPos[1] += endConnector.mDir.z * (mDominoConnectShift * 2);
                    }
                    else
                    {
                        newConnectorPos[0] += endConnector.mDir.x * (mDominoConnectShift + mDominoConnectShiftCleft);
                        newConnectorPos[1] += endConnector.mDir.z * (mDominoConnectShift + mDominoConnectShiftCleft);
                    }
                    domWidthXYZ[0] = endConnector.mDir.x * mDominoConnectShift;
                    domWidthXYZ[1] = endConnector.mDir.z * mDominoConnectShift;
                }
                else
                {
                    // neirPos now marks the far edge of the following domino. If that one would
                    // not fit, this domino is already turned, so the chain never strands a domino
                    // past the bound.
                    neirPos[0] += domWidthXYZ[0];
                    neirPos[1] += domWidthXYZ[1];

                    if ((isPos && neirPos[endIdInt] > mEndBounds[_tableDomino.mTableEnd][endId])
                        || (!isPos && neirPos[endIdInt] < mEndBounds[_tableDomino.mTableEnd][endId]))
                    {// если дна кость не помещается, то данный конец стола уже занят, смещаем его на 1 домино и будем выставлять на новое место
                        mEndBounds[_tableDomino.mTableEnd][endId] -= domWidthXYZ[endIdInt];
                        mEndDirrectionId[_tableDomino.mTableEnd]++;
                        if (mEndDirrectionId[_tableDomino.mTableEnd] > 3)
                        {
                            mEndDirrectionId[_tableDomino.mTableEnd] = 0;
                        }
                        // After a double, the early turn repeats the corner offsets. Otherwise it
                        // steps half a width forward, turns, and moves half a width sideways.
                        if (endConnector.mIsLastCleft)
                        {
                            newConnectorPos[0] = endConnector.mPos.x - endConnector.mDir.x * mDominoConnectShiftCleft;
                            newConnectorPos[1] = endConnector.mPos.z - endConnector.mDir.z * mDominoConnectShiftCleft;
                            domWidthXYZ[0] = endConnector.mDir.x;
                            endConnector.mDir.x = -endConnector.mDir.z;
                            endConnector.mDir.z = domWidthXYZ[0];
                            newConnectorPos[0] += endConnector.mDir.x * (mDominoConnectShift * 2);
                            newConnectorPos[1] += endConnector.mDir.z * (mDominoConnectShift * 2);
                        }
                        else
                        {
                            newConnectorPos[0] = endConnector.mPos.x + endConnector.mDir.x * mDominoConnectShiftCleft;
                            newConnectorPos[1] = endConnector.mPos.z + endConnector.mDir.z * mDominoConnectShiftCleft;
                            domWidthXYZ[0] = endConnector.mDir.x;
                            endConnector.mDir.x = -endConnector.mDir.z;
                            endConnector.mDir.z = domWidthXYZ[0];
                            newConnectorPos[0] += endConnector.mDir.x * mDominoConnectShiftCleft;
                            newConnectorPos[1] += endConnector.mDir.z * mDominoConnectShiftCleft;
                        }

                        domWidthXYZ[0] = endConnector.mDir.x * mDominoConnectShift;
                        domWidthXYZ[1] = endConnector.mDir.z * mDominoConnectShift;
                    }
                }

                // A flipped axis puts the matching value against the chain when the domino joins
                // by value2.
                domAngle = _isPositiveDir ? mDominoConnectDir : -mDominoConnectDir;
                endConnector.mIsLastCleft = false;
            }

            // The cursor moves to the domino's far edge in the current direction, ready for the
            // next piece.
            endConnector.mPos.x = newConnectorPos[0] + domWidthXYZ[0];
            endConnector.mPos.z = newConnectorPos[1] + domWidthXYZ[1];

            // The unsigned angle between the domino's axis and the end direction gets its sign
            // from the axis rotated 90 degrees. For axis (0,0,1) and direction (1,0,0), this gives
            // +90, and Euler(0, 90, 0) turns +z onto +x.
            float ang = Vector3.Angle(domAngle, endConnector.mDir);
            domWidthXYZ[0] = domAngle.x;
            domAngle.x = domAngle.z;
            domAngle.z = -domWidthXYZ[0];
            domAngle.y = 0;
            if (Vector3.Dot(domAngle, endConnector.mDir) < 0)
            {
                ang = -ang;
            }

            rotation = Quaternion.Euler(0, ang, 0);
		}

        /// <summary>
        /// Computes the same position and yaw as SetupDominoInEnd without changing cursors, bounds
        /// or direction indexes. It serves previews of a domino that may not be played. A negative
        /// end means an empty table: the origin, with identity yaw for a double and the first-step
        /// yaw otherwise.
        /// </summary>
        private void CalcDominoInEnd(int _value1, int _value2, int _tableEnd, ref float[] newConnectorPos, ref Quaternion rotation)
        {
            TableEndConnector endConnector;
            float[] domWidthXYZ = new float[2];

            if (_tableEnd < 0)
            {
                endConnector = mTableEndConnectors[0];
                newConnectorPos[0] = 0;
                newConnectorPos[1] = 0;

                if (_value1 == _value2)
                {
                    domWidthXYZ[0] = endConnector.mDir.x;
                    domWidthXYZ[1] = endConnector.mDir.z;
                    rotation = QuaternionIdentity;
                }
                else
                {
                    domWidthXYZ[0] = endConnector.mDir.x;
                    domWidthXYZ[1] = endConnector.mDir.z;
                    rotation = QuaternionFirstStep;
                }
            }
            else
            {
                endConnector = mTableEndConnectors[_tableEnd];
                Vector3 domAngle;

                if (_value1 == _value2)
                {
                    domWidthXYZ[0] = endConnector.mDir.x * mDominoConnectShiftCleft;
                    domWidthXYZ[1] = endConnector.mDir.z * mDominoConnectShiftCleft;
                    newConnectorPos[0] = endConnector.mPos.x + domWidthXYZ[0];
                    newConnectorPos[1] = endConnector.mPos.z + domWidthXYZ[1];

                    domAngle = mDominoConnectDirCleft;
                }
                else
                {
                    float[] neirPos = new float[2];

                    domWidthXYZ[0] = endConnector.mDir.x * mDominoConnectShift;
                    domWidthXYZ[1] = endConnector.mDir.z * mDominoConnectShift;
                    newConnectorPos[0] = endConnector.mPos.x + domWidthXYZ[0];
                    newConnectorPos[1] = endConnector.mPos.z + domWidthXYZ[1];

                    neirPos[0] = newConnectorPos[0] + domWidthXYZ[0];
                    neirPos[1] = newConnectorPos[1] + domWidthXYZ[1];

                    int endId = mEndDirrectionId[_tableEnd];
                    bool isPos = endId < 2;
                    int endIdInt = endId % 2;

                    if ((isPos && neirPos[endIdInt] > mEndBounds[_tableEnd][endId])
                            || (!isPos && neirPos[endIdInt] < mEndBounds[_tableEnd][endId]))
                    {// кость домина не помещается по длине стола, смещаем угол + шкурна угла по макс допуску и помещаем в угол
                        newConnectorPos[0] = endConnector.mPos.x - endConnector.mDir.x * mDominoConnectShiftCleft;
                        newConnectorPos[1] = endConnector.mPos.z - endConnector.mDir.z * mDominoConnectShiftCleft;

                        // The turned direction is only held in domWidthXYZ, and the stored cursor
                        // direction stays as it was.
                        domWidthXYZ[0] = -endConnector.mDir.z;
                        domWidthXYZ[1] = endConnector.mDir.x;

                        if (endConnector.mIsLastCleft)
                        {
                            newConnectorPos[0] += domWidthXYZ[0] * (mDominoConnectShift * 2);
                            newConnectorPos[1] += domWidthXYZ[1] * (mDominoConnectShift * 2);
                        }
                        else
                        {
                            newConnectorPos[0] += domWidthXYZ[0] * (mDominoConnectShift + mDominoConnectShiftCleft);
                            newConnectorPos[1] += domWidthXYZ[1] * (mDominoConnectShift + mDominoConnectShiftCleft);
                        }
                    }
                    else
                    {
                        neirPos[0] += domWidthXYZ[0];
                        neirPos[1] += domWidthXYZ[1];

                        if ((isPos && neirPos[endIdInt] > mEndBounds[_tableEnd][endId])
                            || (!isPos && neirPos[endIdInt] < mEndBounds[_tableEnd][endId]))
                        {// если дна кость не помещается, то данный конец стола уже занят, смещаем его на 1 домино и будем выставлять на новое место
                            if (endConnector.mIsLastCleft)
                            {
                                newConnectorPos[0] = endConnector.mPos.x - endConnector.mDir.x * mDominoConnectShiftCleft;
                                newConnectorPos[1] = endConnector.mPos.z - endConnector.mDir.z * mDominoConnectShiftCleft;
                                domWidthXYZ[0] = -endConnector.mDir.z;
                                domWidthXYZ[1] = endConnector.mDir.x;
                                newConnectorPos[0] += domWidthXYZ[0] * (mDominoConnectShift * 2);
                                newConnectorPos[1] += domWidthXYZ[1] * (mDominoConnectShift * 2);
                            }
                            else
                            {
                                newConnectorPos[0] = endConnector.mPos.x + endConnector.mDir.x * mDominoConnectShiftCleft;
                                newConnectorPos[1] = endConnector.mPos.z + endConnector.mDir.z * mDominoConnectShiftCleft;
                                domWidthXYZ[0] = -endConnector.mDir.z;
                                domWidthXYZ[1] = endConnector.mDir.x;
                                newConnectorPos[0] += domWidthXYZ[0] * mDominoConnectShiftCleft;
                                newConnectorPos[1] += domWidthXYZ[1] * mDominoConnectShiftCleft;
                            }
                        }
                    }

                    // The direction is decided from the rules' current open value of the end
                    // against _value1.
                    domAngle = mRules.mTableEnds[_tableEnd] == _value1 ? mDominoConnectDir : -mDominoConnectDir;
                }

                Vector3 endDir;

                // Outside a turn, endDir is the direction scaled by a half width or half length.
                // Angle and the sign test do not depend on that length.
                endDir = new Vector3(domWidthXYZ[0], 0, domWidthXYZ[1]);

                float ang = Vector3.Angle(domAngle, endDir);
                domWidthXYZ[0] = domAngle.x;
                domAngle.x = domAngle.z;
                domAngle.z = -domWidthXYZ[0];
                domAngle.y = 0;
                if (Vector3.Dot(domAngle, endDir) < 0)
                {
                    ang = -ang;
                }

                rotation = Quaternion.Euler(0, ang, 0);
            }
        }

        /// <summary>
        /// Handles a tap on a local hand domino during the local turn. If only one end accepts it,
        /// the step is sent immediately. If several do, previews appear at each accepting end. A
        /// null pattern routes the tap to solitaire.
        /// </summary>
        public void OnDominoSelect(DominoPrefab _domino)
        {
            if (mPattern == null)
            {
                OnDominoSelectSolitaire(_domino);
                return;
            }

            if (mCurPlayer != mPlayerMy)
            {
                return;
            }

            // Tapping the selected domino again does nothing; tapping another clears the previous
            // previews first.
            if (mDominoSelected != null)
            {
                if (mDominoSelected == _domino)
                {
                    return;
                }
                mDominoSelected = null;
                OnDominoUnselect();
            }

            // Bit i set means table end i accepts the domino, and 0 means it cannot be played.
            int endsCanUsed = mRules.EndsCanUsed(_domino.mValue1, _domino.mValue2);
            if (endsCanUsed == 0)
            {
                return;
            }

            // A single set bit maps straight to its end: 1 to end 0, 2 to end 1, 4 to end 2 and 8
            // to end 3.
            if (endsCanUsed == 1)
            {
                mDominoSelected = _domino;
                OnDominoStep(0);
                return;
            }

            if (endsCanUsed == 2)
            {
                mDominoSelected = _domino;
                OnDominoStep(1);
                return;
            }

            if (endsCanUsed == 4)
            {
                mDominoSelected = _domino;
                OnDominoStep(2);
                return;
            }

            if (endsCanUsed == 8)
            {
                mDominoSelected = _domino;
                OnDominoStep(3);
                return;
            }

            // From here several bits are set. For example, mask 5 shows previews at ends 0 and 2
            // only.
            float[] tmpPos = new float[2];
            Quaternion tmpRot = Quaternion.identity;

            Vector3 helperPos = Vector3Zero;

			TableEndHelper end;
			if ((endsCanUsed & 1) == 1)
            {
                CalcDominoInEnd(_domino.mValue1, _domino.mValue2, 0, ref tmpPos, ref tmpRot);
                end = mTableEndHelpers[0];

                DominoPrefab.SetupDomino(end.gameObject, _domino.mValue1, _domino.mValue2);
                helperPos.Set(tmpPos[0], 0, tmpPos[1]);
				end.transform.localPosition = helperPos;
                end.transform.localRotation = tmpRot;
                end.gameObject.SetActive(true);
            }

            if ((endsCanUsed & 2) == 2)
            {
                CalcDominoInEnd(_domino.mValue1, _domino.mValue2, 1, ref tmpPos, ref tmpRot);
                end = mTableEndHelpers[1];

                DominoPrefab.SetupDomino(end.gameObject, _domino.mValue1, _domino.mValue2);

                helperPos.Set(tmpPos[0], 0, tmpPos[1]);
				end.transform.localPosition = helperPos;
                end.transform.localRotation = tmpRot;
                end.gameObject.SetActive(true);
            }

            if ((endsCanUsed & 4) == 4)
            {
                CalcDominoInEnd(_domino.mValue1, _domino.mValue2, 2, ref tmpPos, ref tmpRot);
                end = mTableEndHelpers[2];

                DominoPrefab.SetupDomino(end.gameObject, _domino.mValue1, _domino.mValue2);

                helperPos.Set(tmpPos[0], 0, tmpPos[1]);
				end.transform.localPosition = helperPos;
                end.transform.localRotation = tmpRot;
                end.gameObject.SetActive(true);
            }

            if ((endsCanUsed & 8) == 8)
            {
                CalcDominoInEnd(_domino.mValue1, _domino.mValue2, 3, ref tmpPos, ref tmpRot);
                end = mTableEndHelpers[3];

                DominoPrefab.SetupDomino(end.gameObject, _domino.mValue1, _domino.mValue2);

                helperPos.Set(tmpPos[0], 0, tmpPos[1]);
				end.transform.localPosition = helperPos;
                end.transform.localRotation = tmpRot;
                end.gameObject.SetActive(true);
            }

            // The chosen domino is marked, and DominoCanNotUsed receives its deck index.
            mDominoSelected = _domino;
            mDominoSelected.CanUsed();
            mPlayerMy.mSceneDeck.DominoCanNotUsed(mDominoSelected.mIdInDeck);
        }

        /// <summary>
        /// Hides all four previews. It needs mTableEndHelpers, which CheckNewScene creates only
        /// when a pattern is set.
        /// </summary>
        private void OnDominoUnselect()
        {
            for (int id = 0; id < mTableEndHelpers.Length; id++)
            {
                mTableEndHelpers[id].gameObject.SetActive(false);
            }
            mDominoSelected = null;
        }

        /// <summary>
        /// Sends the chosen move to the server. The board changes only when the server's step
        /// command comes back through the queue.
        /// </summary>
        public void OnDominoStep(int _tableEnd)
        {
            if (mCurPlayer != mPlayerMy || mDominoSelected == null)
            {
                return;
            }

            // Pushes the not-awake deadline 30 seconds past the move.
            mPlayerMy.mIsNotAwakeTime = GameManager.sSecondsRelative + 30;

            UserInfoClient.Instance.SendPlayerStep(mDominoSelected.mValue1, mDominoSelected.mValue2, _tableEnd);

            mPlayerMy.mSceneDeck.DominoCanNotUsed(-1);

            OnDominoUnselect();
        }

        /// <summary>
        /// Closes the local turn UI (previews and highlights) before a handler changes mCurPlayer.
        /// Most handlers call it first.
        /// </summary>
        private void CheckStepEndPlayerMy()
        {
            if (mCurPlayer == mPlayerMy)
            {
                OnDominoUnselect();

                mPlayerMy.mSceneDeck.DominoCanNotUsed(-1);
            }
        }
        public DominoCommand mLastcommand { get; protected set; }

		/// <summary>
		/// Routes a command to one of three places. During pre-start it is held. If something is
		/// running or queued, it waits in mCommands. Otherwise it runs now. _isPrestart lets this
		/// command through, then holds later ones.
		/// </summary>
		public void AddCommand(DominoCommand _command, bool _isPrestart = false)
		{
			if (mIsPreStart)
			{
				mPreStartCommands.Enqueue(_command);
				return;
			}
			if (_isPrestart)
			{
				mIsPreStart = true;
			}
            if (mCommands.Count > 0 || mCurCommand != null)
            {
                mCommands.Enqueue(_command);
            }
            else
            {
                // Handlers normally set mCurCommand; one that does not leaves the queue empty and
                // idle, so the next AddCommand also runs at once.
                _command.Do();
                mLastcommand = _command;
            }
        }

        /// <summary>
        /// Ends the current command and starts the next queued one. A stale finish from a command
        /// that is no longer current is ignored, while null forces a finish.
        /// </summary>
        public void CommandFinish(DominoCommand _command)
        {
            if (_command != null && mCurCommand != _command)
            {
				return;
            }

            mCurCommand = null;
            mCurCommandTime = -1;

            if (mCommands.Count > 0)
            {
                // One command is started per call. Handlers that finish on the spot call back in,
                // which drains further.
                mLastcommand = mCommands.Dequeue();

				mLastcommand.Do();
            }
        }

		/// <summary>
		/// Marks the local player not awake with a 30-second mark and shows the GUI prompt.
		/// </summary>
		public void IsNotAwake()
        {
            mPlayerMy.mIsNotAwake = true;
            mPlayerMy.mIsNotAwakeTime = GameManager.sSecondsRelative + 30;

            GuiManager.Instance.IsNotAwake();
        }

        /// <summary>
        /// Queues the game end once the state is END. Earlier, it is stored for CommandRoundEndDo
        /// to queue after the last round.
        /// </summary>
        public void OnGameEnd(DominoCommandGameEnd _command)
        {
            if (mState == EnumGameState.END)
            {
                AddCommand(_command);
            }
            else
            {
                mCommandGameEnd = _command;
            }
        }

        /// <summary>
        /// Restores a running game from a snapshot stream. The reads must follow the writer's
        /// order: state, then a count per player and, for the local player only, an int per column
        /// followed by a bool per pair k &gt;= column when the int is non-zero. Then come the
        /// rules, the current player and the remaining time.
        /// </summary>
        public void ReadGameSnap(NetworkReader _stream)
        {
            UserInfoClient.Instance.mState = EnumLobbyState.GameStart;
            mState = (EnumGameState)Enum.ToObject(typeof(EnumGameState), _stream.ReadInt32());

            int dominoCountRemained;
            GamePlayerClient player;
            for (int i = 0; i < mPattern.mNumPlayers; i++)
            {
                player = mPlayers[i];
                dominoCountRemained = _stream.ReadInt32();

				player.GameStart();

				if (player != mPlayerMy)
                {
                    player.mDeck.mDominoCount = dominoCountRemained;
                }
                else
                {
                    // With zero dominoes left, the local player's column data is absent, so
                    // nothing more is read for this player.
                    if (dominoCountRemained == 0)
                    {
                        continue;
                    }

                    DominoDeck dominoDeck = player.mDeck;
                    DominoInDeck[] dominos = dominoDeck.mDominoInfo;
                    int val;
                    for (int o = 0; o < dominos.Length; o++)
                    {
                        val = _stream.ReadInt32();
                        if (val == 0)
                        {
                            continue;
                        }

                        DominoInDeck dominoPairs = dominos[o];
                        bool[] pairs = dominoPairs.mPairs;
                        for (int k = o; k < pairs.Length; k++)
                        {
                            if (_stream.ReadBoolean())
                            {
                                dominoDeck.DominoAdd(o, k);
                            }
                        }
                    }
                }
            }

            mTableConnector = GuiManager.Instance.mGameScene.mTableConnector;
            
			int dominoSceneCount = 0;

			mRules.GameStart(mPlayers);
			mRules.Read(_stream);

			if ( mRules.mTableDominosCount > 0)
			{
                // Table dominoes take the first pool entries. RoundStart deals hands from the
                // returned count onward.
                dominoSceneCount = SnapTableDominos();
            }

			mCurCommand = null;
			// A deadline of 0 makes Update finish any command current after RoundStart on its next
			// check.
			mCurCommandTime = 0;

			// C# evaluates arguments left to right, so the player id is read before the relative
			// time, and the time is made absolute here.
			RoundStart(_stream.ReadInt32() , GameManager.sMilliseconds + _stream.ReadInt32(), false, dominoSceneCount);

			GuiManager.Instance.OnGameInit(mPattern);
			GuiManager.Instance.OnScoreChanged();

			// Forces the queue to resume, starting the first-step preparation queued by RoundStart
			// in the START state and any held commands.
			CommandFinish(null);
        }

        #endregion MY_GAME

        #region SOLITAIRE

        public SolitaireGame mCurGame { get; protected set; }

        /// <summary>
        /// Starts solitaire. A null mPattern marks the mode for Clear and OnDominoSelect, and
        /// pre-start is off so commands run directly. Deck slot 1 is the market.
        /// </summary>
        public void SolitaireGameStart(int _type, GameScene _scene, GuiPlayer[] _guiPlayers)
        {
			mIsProcessInput = false;
            mPattern = null;
			mIsPreStart = false;
			mCommands.Clear();
			mCurPlayer = null;

			PrepareSceneDominoes();

			CheckNewScene(_scene, _guiPlayers[0]);

			mDominoSelected = null;
			mMarketDeck = _scene.mDecks[1];
			mMarketDeck.gameObject.SetActive(true);
			mMarketDeck.Clear(false);

			mCurGame = SolitaireGame.Create(_type);

			// Queued with a one-second timer before mCurGame.Init runs, so the start handler runs
			// after Init.
			AddSolitaireCommand(new SolitaireCommandStart(), true, 1000);

			mCurGame.Init(_guiPlayers);
		}

		/// <summary>
		/// With _isCur set and nothing running, the command becomes current and, because
		/// mCurCommand is now set, AddCommand also queues it. When Update finishes it after _time
		/// ms, CommandFinish dequeues and runs the same command. With _time -1, it waits for an
		/// explicit CommandFinish.
		/// </summary>
		public void AddSolitaireCommand(DominoCommand _command, bool _isCur = false, long _time = -1)
        {
            if (_isCur && mCurCommand == null)
            {
                mCurCommand = _command;
                if (_time > -1)
                {
                    mCurCommandTime = GameManager.sMilliseconds + _time;
                }
                else
                {
                    mCurCommandTime = -1;
                }
            }

            AddCommand(_command);
        }


        public void CommandSolitaireStartDo(DominoCommand _command)
        {
            mCurCommand = _command;
            mCurGame.Start(_command);
        }

        public void CommandSolitaireRedealDo(DominoCommand _command)
        {
            mCurCommand = _command;
            mCurGame.AfterRedeal(_command);
        }

        public void CommandSolitaireStartFaceUpDo(DominoCommand _command)
        {
            mCurCommand = _command;
            mCurGame.StartFaceUp();
        }

        /// <summary>
        /// Enables solitaire input but does not set mCurCommand.
        /// </summary>
        public void CommandSolitaireProcessInputDo(DominoCommand _command)
        {
            mIsProcessInput = true;
            mCurGame.ProcessInputDo();
        }

        /// <summary>
        /// Taps are dropped until the solitaire game has enabled input.
        /// </summary>
        public void OnDominoSelectSolitaire(DominoPrefab _domino)
        {
            if (!mIsProcessInput)
            {
                return;
            }

            mCurGame.OnDominoSelect(_domino);
        }

        public void CommandSolitaireWinDo(DominoCommand _command)
        {
            GuiManager.Instance.mInGameMessage.Show(EnumGuiId.GAME_WIN, 5f);
        }
        #endregion SOLITAIRE

        /// <summary>
        /// Drops the current and queued commands before clearing the solitaire game. mCurGame stays
        /// assigned.
        /// </summary>
        private void ClearSolitaire()
        {
            mCurCommand = null;
            mCommands.Clear();

            if (mCurGame != null)
            {
				mCurGame.Clear();
            }
        }
    }
}
