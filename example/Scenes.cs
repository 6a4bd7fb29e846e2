// The game's scenes and the prefabs that the code loads or instantiates, as the Unity project holds them:
// scene 0 the game manager and the camera, scene 1 the lobby canvas with GuiManager, scene 2 the table.
// The builders create the objects and wire the fields that the code uses; the art stays blank.
using UnityEngine;
using UnityEngine.UI;
using DOMINO.CLIENT;

namespace DOMINO.EXAMPLE
{
	/// <summary>
	/// Nothing is loaded from assets: each builder creates GameObjects, adds components and fills
	/// their public fields by hand. A reference field left unset here stays unset for the code that
	/// reads it, so a new field on one of these components needs its own line in the matching
	/// builder.
	/// </summary>
	public static class Scenes
	{
		// Registers the builders of scenes 0, 1 and 2 and the prefabs that the code loads by path.
		public static void Register()
		{
			// The indices are the ones SceneManager.LoadSceneAsync takes. Program.Main calls
			// Register before it loads scene 0, so all three builders are registered before any
			// scene is requested.
			EngineLoop.RegisterScene(0, BuildStart);
			EngineLoop.RegisterScene(1, BuildLobby);
			EngineLoop.RegisterScene(2, BuildTable);
			// BuildModels has no scene index; it goes to EngineLoop.Build instead, and the paths
			// it registers are the "Model/..." names that Resources lookups use.
			EngineLoop.Build(BuildModels);
		}

		//------------------------------------------------------------------------------

		private static void BuildStart()
		{
			GameObject manager = new GameObject("GameManagerClientLobby");
			// The lobby manager is a root object, and the camera is hung under it further down.
			GameManagerClientLobby lobby = manager.AddComponent<GameManagerClientLobby>();
			// The four materials are empty Material objects, so these fields hold an object rather
			// than nothing.
			lobby.mNormalMaterial = new Material();
			lobby.mSelectionMaterial = new Material();
			lobby.mKidsMaterial = new Material();
			lobby.mKidsSelectionMaterial = new Material();
			GameObject camera = new GameObject("Main Camera");
			// Passing false keeps the camera's local values as they are. As a child of the
			// manager, the camera goes wherever the manager object goes and is removed with it, as
			// in any Unity hierarchy.
			camera.transform.SetParent(manager.transform, false);
			camera.AddComponent<Camera>();
			camera.AddComponent<CameraZoom>();
		}

		//------------------------------------------------------------------------------

		private static void BuildTable()
		{
			GameScene scene = new GameObject("GameScene").AddComponent<GameScene>();
			// The table's size is 10 by 6, stored on GameScene as mSizeX and mSizeZ.
			scene.mSizeX = 10;
			scene.mSizeZ = 6;
			// Both connectors are plain children of GameScene. Other code parents objects to these
			// transforms, so they must exist before the table scene runs.
			scene.mTableConnector = new GameObject("TableConnector").transform;
			scene.mTableConnector.SetParent(scene.transform, false);
			scene.mMyMessageConnector = new GameObject("MyMessageConnector").transform;
			scene.mMyMessageConnector.SetParent(scene.transform, false);
			// There are four decks, the same count as the four GuiPlayer panels in the lobby.
			scene.mDecks = new SceneDeckHelper[4];
			for (int i = 0; i < 4; i++)
			{
				GameObject deck = new GameObject("Deck" + i);
				deck.transform.SetParent(scene.transform, false);
				// Deck 0 gets the SceneDeckHelperMy subclass, and decks 1 to 3 get the base
				// SceneDeckHelper. Code that expects a SceneDeckHelperMy should therefore look
				// only at index 0.
				scene.mDecks[i] = i == 0 ? deck.AddComponent<SceneDeckHelperMy>() : deck.AddComponent<SceneDeckHelper>();
			}
		}

		//------------------------------------------------------------------------------

		private static void BuildModels()
		{
			GameObject domino = MakeModel<DominoPrefab>("DominoPrefab");
			// The domino prefab's collider starts disabled. Program.Clickables lists only
			// components whose BoxCollider is enabled, so a new domino cannot be clicked until
			// code turns its collider on.
			domino.GetComponent<BoxCollider>().enabled = false;
			Resources.RegisterPrefab("Model/DominoPrefab", domino);
			// The table-end prefab keeps its collider enabled, so every active table end built
			// from it is clickable as soon as it exists.
			Resources.RegisterPrefab("Model/TableEndHelper", MakeModel<TableEndHelper>("TableEndHelper"));
		}

		// A domino model: its mesh has the uv entries that DominoPrefab.SetupDomino sets.
		private static GameObject MakeModel<T>(string _name) where T : Component
		{
			GameObject model = new GameObject(_name);
			// The uv array holds 121 zero vectors; its length is the part that matters here.
			model.AddComponent<MeshFilter>().mesh.uv = new Vector2[121];
			model.AddComponent<MeshRenderer>();
			model.AddComponent<BoxCollider>();
			// T is added last, so the mesh filter, renderer and collider are already on the object
			// when T is attached and can be found from it.
			model.AddComponent<T>();
			return model;
		}

		//------------------------------------------------------------------------------

		private static void BuildLobby()
		{
			// Make with a null parent gives a root object. The Canvas, GuiManager and AudioSource
			// all sit on this one object.
			GameObject canvas = Make(null, "Canvas");
			canvas.AddComponent<Canvas>();
			GuiManager gui = canvas.AddComponent<GuiManager>();
			Transform root = canvas.transform;
			gui.mAudioSource = canvas.AddComponent<AudioSource>();
			// Both sprites are new, empty Sprite objects, so the fields are never null.
			gui.mAvatarSprite = new Sprite();
			gui.mFishSprite = new Sprite();

			gui.mLobbyRoot = Make(root, "LobbyRoot");
			Transform lobby = gui.mLobbyRoot.transform;
			gui.mGuiTopPanel = BuildTopPanel(lobby);
			// The system-buttons object is created here, before the pages. BuildEvents further
			// down puts the events mark under its transform, so this order is required.
			gui.mSystemButtons = Make(lobby, "SystemButtons");
			gui.mOfflineTitle = Make(lobby, "OfflineTitle");
			gui.mOfflineLoadingButton = Make(lobby, "OfflineLoadingButton");
			gui.mOfflineButton = Make(lobby, "OfflineButton");
			gui.mFriendsVkButton = Make(lobby, "FriendsVkButton");
			gui.mFriendsOkButton = Make(lobby, "FriendsOkButton");
			gui.mFriendsFbButton = Make(lobby, "FriendsFbButton");
			gui.mVersionText = MakeText(lobby, "Version");

			gui.mGameRoot = Make(root, "GameRoot");
			// The in-game root starts inactive, so only the lobby part shows when the scene opens.
			gui.mGameRoot.SetActive(false);
			Transform game = gui.mGameRoot.transform;
			gui.mGuiPlayers = new GuiPlayer[4];
			for (int i = 0; i < 4; i++)
			{
				// The four players are named Player0 to Player3, matching the four decks in the
				// table scene.
				gui.mGuiPlayers[i] = BuildPlayer(game, "Player" + i);
			}
			gui.mInGameMessage = MakeMessage(game, "InGameMessage");
			gui.mProgressBarMy = MakeProgressBarMy(game, "ProgressBarMy");
			gui.mCapitulateButton = Make(game, "CapitulateButton");
			gui.mAwakeButton = Make(game, "AwakeButton");
			// The pyramid panel's three buttons are made as children of the panel, so they show
			// and hide along with it.
			gui.mSolitarePyramid = Make<GuiSolitarePyramid>(game, "SolitarePyramid");
			gui.mSolitarePyramid.mRedealButton = MakeButton(gui.mSolitarePyramid.transform, "Redeal");
			gui.mSolitarePyramid.mRedealCurrentButton = MakeButton(gui.mSolitarePyramid.transform, "RedealCurrent");
			gui.mSolitarePyramid.mInfoButton = MakeButton(gui.mSolitarePyramid.transform, "Info");
			// The panel is kept in a local of the two-team type so its ScoreMy and ScoreEnemy
			// texts can be filled. Only then is it stored in mScoreGamePanel2.
			GuiScoreGamePanelTwoTeams scoreGame = Make<GuiScoreGamePanelTwoTeams>(game, "ScoreGamePanel");
			scoreGame.mScoreMy = MakeText(scoreGame.transform, "ScoreMy");
			scoreGame.mScoreEnemy = MakeText(scoreGame.transform, "ScoreEnemy");
			gui.mScoreGamePanel2 = scoreGame;
			gui.mScoreDetailPanel2 = BuildScoreDetailPanel(game);

			// The window sits directly under the canvas and is not part of LobbyRoot or GameRoot,
			// so hiding either root does not hide it.
			gui.mGuiWindow = Make<GuiWindow>(root, "Window");
			gui.mGuiWindow.mTitle = MakeText(gui.mGuiWindow.transform, "Title");
			gui.mGuiWindow.mInfoButton = Make(gui.mGuiWindow.transform, "InfoButton");

			Transform pages = Make(root, "Pages").transform;
			// Each page carries its own EnumLobbyPage in mType, which MakePage sets. The second
			// argument of BuildEvents is the system-buttons transform made above.
			gui.mPages = new GuiPage[]
			{
				BuildGames(pages),
				BuildFriends(pages),
				BuildGameWithFriends(pages),
				BuildGameRandom(pages),
				BuildStore(pages),
				BuildNoTickets(pages),
				BuildAddDeleteFriend(pages),
				BuildOkCancel(pages),
				BuildOk(pages),
				BuildProfile(pages),
				BuildSendReport(pages),
				MakePage<GuiPageFriendsSocials>(pages, EnumLobbyPage.FRIENDS_SOCIALS),
				MakePage<GuiPageFirstLogin>(pages, EnumLobbyPage.FIRST_LOGIN),
				BuildEvents(pages, gui.mSystemButtons.transform),
				BuildStatistic(pages),
			};

			gui.mInfoPanel = Make<GuiInfoPanel>(root, "InfoPanel");
			gui.mInfoPanel.mText = MakeText(gui.mInfoPanel.transform, "Text");
			// The info panel's hide position is (0, Screen.height), read once while the lobby is
			// being built. A later change in screen height does not move it.
			gui.mInfoPanel.mHidePos = new Vector2(0, Screen.height);
			gui.mFastLoader = Make<GuiFastLoader>(root, "FastLoader");
			gui.mFastLoader.mMessage = MakeText(gui.mFastLoader.transform, "Message");
			gui.mFastLoader.mClickText = MakeText(gui.mFastLoader.transform, "ClickText");
			// The fake-ads progress bar uses the same builder as mProgressBarMy, but it sits under
			// the canvas itself rather than under GameRoot.
			gui.mFbFakeAdsProgress = MakeProgressBarMy(root, "FbFakeAdsProgress");
		}

		//------------------------------------------------------------------------------

		private static GuiTopPanel BuildTopPanel(Transform _parent)
		{
			GuiTopPanel top = Make<GuiTopPanel>(_parent, "TopPanel");
			Transform t = top.transform;
			// The top panel's user info comes from MakeFriendInfo, so it has the same avatar,
			// name, level and stars children as a friend entry.
			top.mPrefab = MakeFriendInfo<FriendInfoPrefab>(t, "User");
			top.mOnlineUsers = MakeText(t, "OnlineUsers");
			top.mVipTimer = MakeTimer(t, "VipTimer");
			top.mVip = Make(t, "Vip");
			top.mNoVip = Make(t, "NoVip");
			top.mOnlineFriendsRoot = Make(t, "OnlineFriends");
			top.mOnlineFriends = MakeText(top.mOnlineFriendsRoot.transform, "Count");
			// The cast to RectTransform works because Make always creates its object with a
			// RectTransform.
			top.mRatingStarsRoot = (RectTransform)Make(t, "RatingStars").transform;
			top.mRatingStarsRoot.gameObject.AddComponent<Animation>();
			top.mLevelScoreInfo = MakeText(t, "LevelScoreInfo");
			// The maximum is 1, so the level-score slider's value is read as a fraction of the
			// bar.
			top.mLevelScoreSlider = MakeSlider(t, "LevelScore", 1);
			top.mChips = MakeText(t, "Chips");
			top.mTickets = MakeText(t, "Tickets");
			top.mTournamentScore = MakeText(t, "TournamentScore");
			top.mCTT = Make(t, "CTT");
			return top;
		}

		private static GuiPlayer BuildPlayer(Transform _parent, string _name)
		{
			GuiPlayer player = Make<GuiPlayer>(_parent, _name);
			Transform t = player.transform;
			player.mAvatarRoot = (RectTransform)Make(t, "Avatar").transform;
			player.mLevelBg = Make(t, "LevelBg");
			// The progress bar is a Slider object with a GuiProgressBar added to the same object.
			player.mProgressBar = Make<Slider>(t, "ProgressBar").gameObject.AddComponent<GuiProgressBar>();
			player.mMessage = MakeMessage(t, "Message");
			player.mPlayerInfo = MakeFriendInfo<FriendInfoPrefab>(t, "Info");
			player.mFriendButton = Make(t, "FriendButton");
			return player;
		}

		private static GuiScoreDetailPanel BuildScoreDetailPanel(Transform _parent)
		{
			GuiScoreDetailPanelTwoTeams panel = Make<GuiScoreDetailPanelTwoTeams>(_parent, "ScoreDetailPanel");
			panel.mGameInfo = MakeText(panel.transform, "GameInfo");
			panel.mScoreContainer = (RectTransform)Make(panel.transform, "Scores").transform;
			// This score row is a live child of mScoreContainer, and the same object is also
			// stored as mScorePrefab. In contrast, the fish image is made as a root and passed
			// through EngineLoop.Prefab.
			GuiScoreHelperTwoTeams score = Make<GuiScoreHelperTwoTeams>(panel.mScoreContainer, "Score");
			score.mRoundId = MakeText(score.transform, "RoundId");
			score.mScore1 = MakeText(score.transform, "Score1");
			score.mScore2 = MakeText(score.transform, "Score2");
			score.mFishRect1 = (RectTransform)Make(score.transform, "Fish1").transform;
			score.mFishRect2 = (RectTransform)Make(score.transform, "Fish2").transform;
			panel.mScorePrefab = score.gameObject;
			panel.mImageFish = EngineLoop.Prefab(Make<Image>(null, "ImageFish").gameObject);
			return panel;
		}

		//------------------------------------------------------------------------------

		private static GuiPage BuildGames(Transform _pages)
		{
			GuiPageGames page = MakePage<GuiPageGames>(_pages, EnumLobbyPage.GAMES);
			GuiGameSuperTypeHelper superType = Make<GuiGameSuperTypeHelper>(page.transform, "Games");
			superType.mWaitRoot = Make(superType.transform, "WaitRoot");
			superType.mWaitCount = MakeText(superType.mWaitRoot.transform, "WaitCount");
			superType.mHelperGroup = Make<GuiGameTypeHelperGroup>(superType.transform, "Helpers");
			page.mGameSuperTypes = new GuiGameSuperTypeHelper[] { superType };
			// The loop makes two buttons for each game type: first all the random ones, then all
			// the with-friends ones, plus one extra slot for the pyramid. For example, with a
			// COUNT of 3 there are 7 slots. i=0..2 give Random0..2, i=3..5 give WithFriends for
			// types 3%3=0, 4%3=1 and 5%3=2, and slot 6 is Pyramid.
			int count = (int)EnumGameType.COUNT;
			superType.mTypes = new EnumGameType[count];
			GuiGameHelper[] helpers = new GuiGameHelper[count * 2 + 1];
			for (int i = 0; i < count * 2; i++)
			{
				EnumGameType type = (EnumGameType)(i % count);
				// The button's name is the prefix followed by the game type's enum name.
				GuiGameTypeHelper helper = MakeButton(superType.mHelperGroup.transform, (i < count ? "Random" : "WithFriends") + type).gameObject.AddComponent<GuiGameTypeHelper>();
				helper.mPatternType = type;
				// Only the first half of the loop fills mTypes, so it holds each game type once,
				// in enum order.
				helper.mIsWithFriends = i >= count;
				helper.mWaitTime = MakeText(helper.transform, "WaitTime");
				helper.mPlayedUsers = MakeText(helper.transform, "PlayedUsers");
				helper.mWaitRoot = Make(helper.transform, "WaitRoot");
				helper.mWaitCount = MakeText(helper.mWaitRoot.transform, "WaitCount");
				helpers[i] = helper;
				if (i < count)
				{
					superType.mTypes[i] = type;
				}
			}
			// The last slot, count*2, holds a GuiSolitaireHelper, not a GuiGameTypeHelper. Code
			// that walks mHelpers should not assume every entry is a GuiGameTypeHelper.
			helpers[count * 2] = MakeButton(superType.mHelperGroup.transform, "Pyramid").gameObject.AddComponent<GuiSolitaireHelper>();
			superType.mHelperGroup.mHelpers = helpers;
			return page;
		}

		private static GuiPage BuildFriends(Transform _pages)
		{
			GuiPageFriends page = MakePage<GuiPageFriends>(_pages, EnumLobbyPage.FRIENDS);
			Transform t = page.transform;
			page.mTopPanelFriends = Make(t, "TopPanelFriends");
			// The friend-id field is not stored in any page field. The `input` command finds it
			// through its index among the live InputFields.
			Make<InputField>(page.mTopPanelFriends.transform, "FriendId");
			page.mTopPanelGame = Make(t, "TopPanelGame");
			Transform game = page.mTopPanelGame.transform;
			page.mGameType = MakeText(game, "GameType");
			page.mGamePlayerCount = MakeText(game, "GamePlayerCount");
			page.mGamePlayerNum = MakeText(game, "GamePlayerNum");
			page.mGamePartnerRoot = Make(game, "GamePartnerRoot");
			page.mGamePartner = MakeText(page.mGamePartnerRoot.transform, "GamePartner");
			page.mSelectPlayers = Make(game, "SelectPlayers");
			page.mGameStartButton = MakeButton(t, "GameStartButton");
			page.mFriendsViewport = (RectTransform)Make(t, "Viewport").transform;
			page.mFriendsList = Make(page.mFriendsViewport, "Friends").transform;

			// The friend row is made as a root, not under the list, and is then handed to
			// EngineLoop.Prefab. The Button uses an Image on the same object as its graphic, so
			// the whole row takes taps.
			FriendPrefab friend = MakeFriendInfo<FriendPrefab>(null, "FriendPrefab");
			friend.gameObject.AddComponent<Button>().targetGraphic = friend.gameObject.AddComponent<Image>();
			friend.mLastVisitText = MakeText(friend.transform, "LastVisit");
			friend.mPartnerButton = Make(friend.transform, "PartnerButton");
			friend.mEnemyButton = Make(friend.transform, "EnemyButton");
			friend.mToPartnerButton = Make(friend.transform, "ToPartnerButton");
			page.mFriendPrefab = EngineLoop.Prefab(friend.gameObject);
			return page;
		}

		private static GuiPage BuildGameWithFriends(Transform _pages)
		{
			GuiPageGameWithFriends page = MakePage<GuiPageGameWithFriends>(_pages, EnumLobbyPage.GAME_WITH_FRIENDS);
			Transform t = page.transform;
			page.mGameType = MakeText(t, "GameType");
			page.mResult = MakeText(t, "Result");
			page.mStartTime = MakeText(t, "StartTime");
			page.mDuration = MakeText(t, "Duration");
			// There are four friend slots, one for each possible seat. Each slot has Wait, Ready
			// and Cancel children added on top of the common friend-info parts.
			page.mFriends = new FriendGamePrefab[4];
			for (int i = 0; i < 4; i++)
			{
				FriendGamePrefab friend = MakeFriendInfo<FriendGamePrefab>(t, "Friend" + i);
				friend.mWait = Make(friend.transform, "Wait");
				friend.mReady = Make(friend.transform, "Ready");
				friend.mCancel = Make(friend.transform, "Cancel");
				page.mFriends[i] = friend;
			}
			page.mStartButtons = Make(t, "StartButtons");
			page.mStartWaitButton = Make(page.mStartButtons.transform, "StartWaitButton");
			page.mGameInfoButtons = Make(t, "GameInfoButtons");
			return page;
		}

		private static GuiPage BuildGameRandom(Transform _pages)
		{
			GuiPageGameRandom page = MakePage<GuiPageGameRandom>(_pages, EnumLobbyPage.GAME_RANDOM);
			Transform t = page.transform;
			page.mGameType = MakeText(t, "GameType");
			page.mPlayers = new GuiPlayerWaitHelper[4];
			for (int i = 0; i < 4; i++)
			{
				page.mPlayers[i] = Make<GuiPlayerWaitHelper>(t, "Player" + i);
				page.mPlayers[i].mFinded = Make(page.mPlayers[i].transform, "Finded");
				page.mPlayers[i].mNotFinded = Make(page.mPlayers[i].transform, "NotFinded");
			}
			page.mWaitTimer = MakeTimer(t, "WaitTimer");
			// The listener ignores the new value and simply calls OnPlayWithBot. So a `toggle`
			// command on this toggle runs the handler just as a tap would.
			page.mPlayWithBotToggle = Make<Toggle>(t, "PlayWithBot");
			page.mPlayWithBotToggle.onValueChanged.AddListener(_isOn => page.OnPlayWithBot());
			return page;
		}

		private static GuiPage BuildStore(Transform _pages)
		{
			GuiPageStore page = MakePage<GuiPageStore>(_pages, EnumLobbyPage.STORE);
			Transform t = page.transform;
			page.mRatingStars = MakeSlider(t, "RatingStars", 5);
			page.mStarsDiscountText = MakeText(t, "StarsDiscount");
			// The types array and the names array are parallel: entry i of one goes with entry i
			// of the other. They must keep the same length and order, or a product gets the wrong
			// label or the index runs past the end of names.
			EnumStoreProductDesc[] types = new EnumStoreProductDesc[]
			{
				EnumStoreProductDesc.VIP_1_0, EnumStoreProductDesc.VIP_3_0, EnumStoreProductDesc.VIP_6_0, EnumStoreProductDesc.VIP_12_0,
				EnumStoreProductDesc.CHIPS_1000, EnumStoreProductDesc.CHIPS_3000, EnumStoreProductDesc.CHIPS_5000, EnumStoreProductDesc.CHIPS_10000,
			};
			EnumGuiId[] names = new EnumGuiId[]
			{
				EnumGuiId.VIP_1_MONTHS, EnumGuiId.VIP_3_MONTHS, EnumGuiId.VIP_6_MONTHS, EnumGuiId.VIP_1_YEAR,
				EnumGuiId.CHIPS_1000, EnumGuiId.CHIPS_3000, EnumGuiId.CHIPS_5000, EnumGuiId.CHIPS_10000,
			};
			page.mProducts = new GuiStoreProduct[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				// Each product object is named after its EnumStoreProductDesc value. Its localized
				// name comes from a GuiLocalizedText placed on the Name text.
				GuiStoreProduct product = Make<GuiStoreProduct>(t, types[i].ToString());
				product.mProductType = types[i];
				product.mName = MakeText(product.transform, "Name");
				product.mNameId = product.mName.gameObject.AddComponent<GuiLocalizedText>();
				product.mNameId.mId = names[i];
				product.mPriceText = MakeText(product.transform, "Price");
				page.mProducts[i] = product;
			}
			return page;
		}

		private static GuiPage BuildNoTickets(Transform _pages)
		{
			// The no-tickets page has separate Win and WithoutWin objects, along with three
			// buttons that are kept only as GameObjects.
			GuiPageNoTickets page = MakePage<GuiPageNoTickets>(_pages, EnumLobbyPage.NO_TICKETS);
			Transform t = page.transform;
			page.mTickets = MakeText(t, "Tickets");
			page.mChips = MakeText(t, "Chips");
			page.mFreeButton = Make(t, "FreeButton");
			page.mVipFreeButton = Make(t, "VipFreeButton");
			page.mChipsButton = Make(t, "ChipsButton");
			page.mWin = Make(t, "Win");
			page.mWithoutWin = Make(t, "WithoutWin");
			return page;
		}

		private static GuiPage BuildAddDeleteFriend(Transform _pages)
		{
			GuiPageAddDeleteFriend page = MakePage<GuiPageAddDeleteFriend>(_pages, EnumLobbyPage.ADD_DELETE_FRIEND);
			// This friend entry is a live child of the page, stored in mFriendPrefab; it is not a
			// root made with EngineLoop.Prefab.
			page.mFriendPrefab = MakeFriendInfo<FriendInfoPrefab>(page.transform, "Friend");
			page.mAddButton = Make(page.transform, "AddButton");
			page.mDeleteButton = Make(page.transform, "DeleteButton");
			return page;
		}

		private static GuiPage BuildOkCancel(Transform _pages)
		{
			GuiPageOkCancel page = MakePage<GuiPageOkCancel>(_pages, EnumLobbyPage.OK_CANCEL);
			page.mBg = Make<Image>(page.transform, "Bg");
			page.mMessage = MakeText(page.transform, "Message");
			page.mOkText = MakeText(page.transform, "OkText");
			page.mCancelText = MakeText(page.transform, "CancelText");
			return page;
		}

		private static GuiPage BuildOk(Transform _pages)
		{
			GuiPageOk page = MakePage<GuiPageOk>(_pages, EnumLobbyPage.OK);
			page.mBg = Make<Image>(page.transform, "Bg");
			page.mMessage = MakeText(page.transform, "Message");
			page.mOkText = MakeText(page.transform, "OkText");
			return page;
		}

		private static GuiPage BuildProfile(Transform _pages)
		{
			GuiPageProfile page = MakePage<GuiPageProfile>(_pages, EnumLobbyPage.PROFILE);
			Transform t = page.transform;
			page.mUserId = MakeText(t, "UserId");
			page.mLevelScoreInfo = MakeText(t, "LevelScoreInfo");
			// Like the top panel's level bar, this slider has a maximum of 1.
			page.mLevelScoreSlider = MakeSlider(t, "LevelScore", 1);
			page.mGuestRoot = Make(t, "GuestRoot");
			page.mGoogleText = MakeText(t, "Google");
			page.mVkText = MakeText(t, "Vk");
			page.mOkText = MakeText(t, "Ok");
			page.mFbText = MakeText(t, "Fb");
			page.mSignButton = Make(t, "SignButton");
			page.mChangeButton = Make(t, "ChangeButton");
			page.mGuestButton = Make(t, "GuestButton");
			page.mIsInviteOnlyFromFriends = Make<Toggle>(t, "InviteOnlyFromFriends");
			page.mLanguageDD = Make<Dropdown>(t, "Language");
			GuiTabOptions options = Make<GuiTabOptions>(t, "Options");
			options.mLowGraphics = Make<Toggle>(options.transform, "LowGraphics");
			options.mMediumGraphics = Make<Toggle>(options.transform, "MediumGraphics");
			options.mHighGraphics = Make<Toggle>(options.transform, "HighGraphics");
			// Sound level runs from 0 to 100.
			options.mSoundLevel = MakeSlider(options.transform, "SoundLevel", 100);
			options.mVibration = Make<Toggle>(options.transform, "Vibration");
			options.mGdrp = Make<Toggle>(options.transform, "Gdrp");
			options.mLoadAvatars = Make<Toggle>(options.transform, "LoadAvatars");
			// Each graphics toggle's listener passes that same toggle to OnChangeGraphicLevel. A
			// C# foreach variable is fresh on each pass, so each of the three lambdas keeps its
			// own toggle.
			foreach (Toggle graphics in new Toggle[] { options.mLowGraphics, options.mMediumGraphics, options.mHighGraphics })
			{
				graphics.onValueChanged.AddListener(_isOn => options.OnChangeGraphicLevel(graphics));
			}
			// These listeners ignore the value they are given and call the handler with no
			// arguments. That matches how the `slider` and `toggle` commands trigger them.
			options.mSoundLevel.onValueChanged.AddListener(_value => options.OnChangeSoundEffectLevel());
			options.mVibration.onValueChanged.AddListener(_isOn => options.OnVibration());
			options.mGdrp.onValueChanged.AddListener(_isOn => options.OnGdrp());
			options.mLoadAvatars.onValueChanged.AddListener(_isOn => options.OnLoadAvatars());
			page.mTabOptions = options;
			return page;
		}

		private static GuiPage BuildSendReport(Transform _pages)
		{
			GuiPageSendReport page = MakePage<GuiPageSendReport>(_pages, EnumLobbyPage.SEND_REPORT);
			page.mMessage = Make<InputField>(page.transform, "Message");
			return page;
		}

		// The events in EnumEventType order; the mark of ready events is on the lobby's events button.
		private static GuiPage BuildEvents(Transform _pages, Transform _eventsButton)
		{
			GuiPageEvents page = MakePage<GuiPageEvents>(_pages, EnumLobbyPage.EVENTS);
			Transform t = page.transform;
			// The HasEvents mark is parented to _eventsButton, not to the page, so it stays
			// visible while the events page is hidden.
			page.mHasEvents = Make(_eventsButton, "HasEvents");
			// Stars-to-VIP is made before the array because it needs an extra reward-VIP button
			// added to it. It then goes into its own place in the list.
			GuiEventStarsToVip starsToVip = MakeEvent<GuiEventStarsToVip>(t, EnumEventType.STARS_TO_VIP, EnumGuiId.STARS_TO_VIP_LABEL);
			starsToVip.mRewardVipButton = MakeButton(starsToVip.transform, "RewardVipButton");
			page.mEvents = new GuiEvent[]
			{
				MakeEvent<GuiEventDayChips>(t, EnumEventType.DAY_CHIPS, EnumGuiId.EVENT_DAY),
				MakeEvent<GuiEventLevelChips>(t, EnumEventType.LEVEL_CHIPS, EnumGuiId.EVENT_LEVEL),
				MakeEvent<GuiEventRandomGameChips>(t, EnumEventType.RANDOM_GAME, EnumGuiId.EVENT_RANDOM_GAME),
				MakeEvent<GuiEventTickets>(t, EnumEventType.TICKETS, EnumGuiId.EVENT_TICKETS),
				MakeEvent<GuiEventLinkGoogle>(t, EnumEventType.LINK_WITH_GOOGLE, EnumGuiId.EVENT_GOOGLE),
				MakeEvent<GuiEventLinkVK>(t, EnumEventType.LINK_WITH_VK, EnumGuiId.EVENT_VK),
				MakeEvent<GuiEventTournament>(t, EnumEventType.TOURNAMENT, EnumGuiId.EVENT_TOURNAMENT),
				starsToVip,
				MakeEvent<GuiEventLinkOK>(t, EnumEventType.LINK_WITH_OK, EnumGuiId.EVENT_OK),
				MakeEvent<GuiEventLinkFb>(t, EnumEventType.LINK_WITH_FB, EnumGuiId.EVENT_FB),
				MakeEvent<GuiEventInviteFriends>(t, EnumEventType.INVITE_FRIENDS, EnumGuiId.EVENT_INVITE_FRIENDS),
			};
			return page;
		}

		// An event with its name, and the label of its get button (which some events set themselves).
		private static T MakeEvent<T>(Transform _parent, EnumEventType _type, EnumGuiId _name) where T : GuiEvent
		{
			// The event object is named after its EnumEventType value.
			T ev = Make<T>(_parent, _type.ToString());
			Transform t = ev.transform;
			ev.mEventType = _type;
			ev.mName = MakeText(t, "Name");
			ev.mName.gameObject.AddComponent<GuiLocalizedText>().mId = _name;
			ev.mReward = MakeText(t, "Reward");
			ev.mTimer = MakeTimer(t, "Timer");
			ev.mIcon = MakeButton(t, "Icon");
			ev.mIconType = MakeButton(t, "IconType");
			ev.mBg = MakeButton(t, "Bg");
			ev.mRewardButton = MakeButton(t, "RewardButton");
			// The get-button text is a plain string looked up once through
			// LocalizeManager.GetGuiText. Unlike mName, it has no GuiLocalizedText on it.
			ev.mGetButton = MakeButton(t, "GetButton");
			ev.mGetText = MakeText(ev.mGetButton.transform, "GetText");
			ev.mGetText.text = LocalizeManager.GetGuiText(EnumGuiId.GET);
			return ev;
		}

		// The size of the statistic lists' viewports: the rows are not laid out and sit at the middle, inside it,
		// so a list loads its next rows up and down (984, 982) as one scrolled to its ends does.
		private static readonly Vector2 sListViewportSize = new Vector2(0, 1000);

		// Each tab's toggle is on: the click on a tab comes with its toggle turned on.
		private static GuiPage BuildStatistic(Transform _pages)
		{
			GuiPageStatistic page = MakePage<GuiPageStatistic>(_pages, EnumLobbyPage.STATISTIC);
			Transform t = page.transform;
			page.mPersonalTab = BuildPersonalTab(t);
			page.mTournamentCurTab = BuildTournamentTab<GuiPageTabTournamentCur>(t, "TournamentCur", EnumGuiId.DO_NOT_IN_TOURNAMENT_CUR);
			page.mTournamentPrevTab = BuildTournamentTab<GuiPageTabTournamentPrev>(t, "TournamentPrev", EnumGuiId.DO_NOT_IN_TOURNAMENT_PREV);
			foreach (GuiPageTab tab in new GuiPageTab[] { page.mPersonalTab, page.mTournamentCurTab, page.mTournamentPrevTab })
			{
				// The toggle's name is the tab object's name with "Tab" added, for example
				// "PersonalTab". GuiPageTabHelper links the toggle to its tab.
				Toggle toggle = Make<Toggle>(t, tab.name + "Tab");
				toggle.isOn = true;
				toggle.gameObject.AddComponent<GuiPageTabHelper>().mTab = tab;
			}
			return page;
		}

		private static GuiPageTabPersonal BuildPersonalTab(Transform _parent)
		{
			GuiPageTabPersonal tab = Make<GuiPageTabPersonal>(_parent, "Personal");
			Transform t = tab.transform;
			tab.mWins = MakeText(t, "Wins");
			tab.mSurrendered = MakeText(t, "Surrendered");
			tab.mTournaments = MakeText(t, "Tournaments");
			tab.mGamesViewportRoot = Make(t, "Games");
			tab.mGamesViewport = (RectTransform)Make(tab.mGamesViewportRoot.transform, "Viewport").transform;
			// Giving the viewport the shared size of 1000 high keeps the unlaid-out rows inside
			// it.
			tab.mGamesViewport.sizeDelta = sListViewportSize;
			tab.mGameInfoRoot = Make(tab.mGamesViewport, "List").transform;
			// The Loading object is a child of the list itself, alongside the rows.
			tab.mLoadingPrefab = Make(tab.mGameInfoRoot, "Loading");
			// The game-info row is made as a root with four texts and handed to EngineLoop.Prefab.
			// Rows are then made from this template rather than from a live child.
			GuiGameInfoPrefab row = Make<GuiGameInfoPrefab>(null, "GameInfoPrefab");
			row.mStartTimeGui = MakeText(row.transform, "StartTime");
			row.mDurationGui = MakeText(row.transform, "Duration");
			row.mTypeGui = MakeText(row.transform, "Type");
			row.mWinGui = MakeText(row.transform, "Win");
			tab.mGameInfoPrefab = EngineLoop.Prefab(row.gameObject);
			return tab;
		}

		private static T BuildTournamentTab<T>(Transform _parent, string _name, EnumGuiId _notInTournament) where T : GuiPageTabTournament
		{
			T tab = Make<T>(_parent, _name);
			Transform t = tab.transform;
			tab.mTournamentDesc = MakeText(t, "Desc");
			tab.mNotInTournament = Make(t, "NotInTournament");
			// The not-in-tournament message is localized, with the id chosen by the caller. The
			// current tab and the previous tab pass different ids.
			MakeText(tab.mNotInTournament.transform, "Message").gameObject.AddComponent<GuiLocalizedText>().mId = _notInTournament;
			// The player's own row is a live child of the tab, made with the same row builder as
			// the prefab for other users. The two look alike, but only the other-users row goes
			// through EngineLoop.Prefab.
			tab.mUserInfoMyPrefab = MakeTournamentRow(t, "UserInfoMy");
			tab.mScrollViewRoot = Make(t, "Users");
			tab.mTournamentViewport = (RectTransform)Make(tab.mScrollViewRoot.transform, "Viewport").transform;
			tab.mTournamentViewport.sizeDelta = sListViewportSize;
			tab.mTournamentUsersList = Make(tab.mTournamentViewport, "List").transform;
			tab.mLoadingPrefab = Make(tab.mTournamentUsersList, "Loading");
			tab.mTournamentUserPrefab = EngineLoop.Prefab(MakeTournamentRow(null, "TournamentUserPrefab").gameObject);
			return tab;
		}

		private static GuiTournamentPrefab MakeTournamentRow(Transform _parent, string _name)
		{
			// A tournament row is a button with GuiTournamentPrefab on the same object, so rows
			// can be tapped. It is a root when _parent is null.
			GuiTournamentPrefab row = MakeButton(_parent, _name).gameObject.AddComponent<GuiTournamentPrefab>();
			Transform t = row.transform;
			row.mPlace = MakeText(t, "Place");
			row.mNameText = MakeText(t, "Name");
			row.mPoints = MakeText(t, "Points");
			row.mWins = MakeText(t, "Wins");
			row.mStars = MakeSlider(t, "Stars", 5);
			row.mVip = Make(t, "Vip");
			return row;
		}

		//------------------------------------------------------------------------------

		// A UI object (with a RectTransform) under _parent, or a root when _parent is null.
		private static GameObject Make(Transform _parent, string _name)
		{
			// The RectTransform is passed to the constructor, so the object has one from the start
			// instead of a plain Transform.
			GameObject go = new GameObject(_name, typeof(RectTransform));
			// Passing false keeps the new object's local position, rotation and scale instead of
			// adjusting them to keep its world pose under the parent.
			go.transform.SetParent(_parent, false);
			return go;
		}

		private static T Make<T>(Transform _parent, string _name) where T : Component
		{
			return Make(_parent, _name).AddComponent<T>();
		}

		private static Text MakeText(Transform _parent, string _name)
		{
			return Make<Text>(_parent, _name);
		}

		private static Button MakeButton(Transform _parent, string _name)
		{
			Button button = Make<Button>(_parent, _name);
			// The button's target graphic is an Image on the button's own object.
			button.targetGraphic = button.gameObject.AddComponent<Image>();
			return button;
		}

		private static Slider MakeSlider(Transform _parent, string _name, float _maxValue)
		{
			Slider slider = Make<Slider>(_parent, _name);
			// Only the maximum is set here. The minimum and the starting value keep the Slider's
			// defaults.
			slider.maxValue = _maxValue;
			return slider;
		}

		private static TimerReverse MakeTimer(Transform _parent, string _name)
		{
			Text text = MakeText(_parent, _name);
			// The timer sits on the same object as its Text and writes through mTimerText.
			TimerReverse timer = text.gameObject.AddComponent<TimerReverse>();
			timer.mTimerText = text;
			return timer;
		}

		private static GuiProgressBarMy MakeProgressBarMy(Transform _parent, string _name)
		{
			// The bar is a Slider object with GuiProgressBarMy added, and its Info text is a
			// child.
			GuiProgressBarMy bar = Make<Slider>(_parent, _name).gameObject.AddComponent<GuiProgressBarMy>();
			bar.mInfoText = MakeText(bar.transform, "Info");
			return bar;
		}

		private static GuiPlayerMessage MakeMessage(Transform _parent, string _name)
		{
			GuiPlayerMessage message = Make<GuiPlayerMessage>(_parent, _name);
			message.mText = MakeText(message.transform, "Text");
			message.mFishImage = Make<Image>(message.transform, "Fish");
			return message;
		}

		/// <summary>
		/// This fills only the fields declared on FriendInfoPrefab. Callers that use a subclass,
		/// such as FriendPrefab or FriendGamePrefab, add their own extra children afterwards.
		/// </summary>
		private static T MakeFriendInfo<T>(Transform _parent, string _name) where T : FriendInfoPrefab
		{
			T info = Make<T>(_parent, _name);
			Transform t = info.transform;
			info.mAvatar = Make<Image>(t, "Avatar");
			info.mVipFrame = Make(t, "VipFrame");
			info.mOnlineImage = Make<Image>(t, "Online");
			info.mNameText = MakeText(t, "Name");
			info.mUserIdText = MakeText(t, "UserId");
			info.mLevel = MakeText(t, "Level");
			info.mRatingStars = MakeSlider(t, "RatingStars", 5);
			return info;
		}

		// A page starts hidden: GuiManager selects it.
		private static T MakePage<T>(Transform _pages, EnumLobbyPage _type) where T : GuiPage
		{
			// The page object is named after its EnumLobbyPage value, and mType records the same
			// value.
			T page = Make<T>(_pages, _type.ToString());
			page.mType = _type;
			page.gameObject.SetActive(false);
			return page;
		}
	}
}
