/*
 * Shows the player's friends and, when a game pattern is set, lets the player pick friends and a
 * partner to invite to a game. Cards are created lazily: CheckFriends walks the friend keys from a
 * remembered index, makes a loading card for the first friend without info, requests that info and
 * stops until OnFriendInfoLoaded or OnFriendsLoaded runs it again. The keys of cards inside the
 * viewport collect in mVisibleFriends, which Update polls one at a time for online status. Picking
 * and unpicking friends update mFriendsForGame and mPartner and refresh the game panel through
 * OnFriendsForGameChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace DOMINO.CLIENT
{
	public class GuiPageFriends : GuiPage
	{
		public static GuiPageFriends Instance = null;

		private const int sUpdateOnlinePeriod = 30000;

		[Tooltip("Cписок друзей.")]
		public Transform mFriendsList;
		[Tooltip("Префаб друга.")]
		public GameObject mFriendPrefab;
		[Tooltip("Топ панель для поиска друзей.")]
		public GameObject mTopPanelFriends;
		[Tooltip("Топ панель для игры с друзьями.")]
		public GameObject mTopPanelGame;
		[Tooltip("Тип игры.")]
		public Text mGameType;
		[Tooltip("Количество выбранных игроков.")]
		public Text mGamePlayerCount;
		[Tooltip("Необходимое количество игроков.")]
		public Text mGamePlayerNum;
		[Tooltip("Партнер.")]
		public GameObject mGamePartnerRoot;
		[Tooltip("Партнер.")]
		public Text mGamePartner;
		[Tooltip("Кнопка начала игры.")]
		public Button mGameStartButton;
		[Tooltip(".")]
		public RectTransform mFriendsViewport;
		public Sprite mNormalSprite;
		public Sprite mPartnerSprite;
		public Sprite mEnemySprite;
		public GameObject mSelectPlayers;

		private List<FriendPrefab> mFriendsForGame = new List<FriendPrefab>();
		private FriendPrefab mPartner = null;

		/// <summary>
		/// Reused buffer for GetWorldCorners, which fills bottom-left, top-left, top-right and
		/// bottom-right, so entries 0 and 1 give the bottom and top y.
		/// </summary>
		private Vector3[] mTempCorners = new Vector3[4];
		/// <summary>
		/// World y of the viewport's bottom (x) and top (y), captured once in Init; visibility
		/// tests assume the viewport keeps that position.
		/// </summary>
		private Vector2 mFriendsViewportPos;

		/// <summary>
		/// Index in the friend key list where scans start. CheckFriends moves it to the first
		/// visible card it finds, and OnDeleteFriend lowers it by one.
		/// </summary>
		private int mFirstVisibleFriend = 0;
		/// <summary>
		/// Relative second before which the empty-ID error is not shown again, so that message
		/// appears at most once every 30 seconds.
		/// </summary>
		private int mErrorTime = 0;

		/// <summary>
		/// True while one friend's info request is pending. OnCheckFriends returns at once and the
		/// online poll waits.
		/// </summary>
		private bool mIsFriendInfoLoading = false;
		/// <summary>
		/// A positive value is the millisecond time at which Update runs a delayed scan. A negative
		/// value is the start time of the last scan, negated. Zero means no scan has run yet.
		/// </summary>
		private long mCheckFriendsTime = 0;
		/// <summary>
		/// Set when the pending request is for the last key in the list, which turns on the
		/// throttling in OnCheckFriends; cleared when the full list loads.
		/// </summary>
		private bool mIsLastFriendLoaded = false;

		/// <summary>
		/// pattern of game (null for only friends visualizing)
		/// </summary>
		[HideInInspector]
		public GamePattern mPattern = null;
		/// <summary>
		/// Pattern in effect at the last Unselect; Select keeps the chosen friends only if the new
		/// pattern has the same type id.
		/// </summary>
		[HideInInspector]
		public GamePattern mLastPattern = null;

		// Кеширование онлайн
		private List<int> mVisibleFriends = new List<int>();
		/// <summary>
		/// Relative second before which no online request is sent; each request moves it 20 seconds
		/// ahead.
		/// </summary>
		private int mOnlineTime = 0;
		/// <summary>
		/// Position in mVisibleFriends of the friend to poll next. OnFriendOnlineStatus advances it
		/// when a reply arrives.
		/// </summary>
		private int mCurVisibleOnline = 0;
		private int mLastVisibleOnline = 0;

		//---------------------------------------------------------------
		public sealed override EnumGuiId GetTitleText() { return mPattern == null ? EnumGuiId.PAGE_FRIENDS : EnumGuiId.PAGE_FRIENDS_FOR_GAME; }
		
		//---------------------------------------------------------------
		/// <summary>
		/// catch user keys press
		/// </summary>
		public sealed override void Update()
		{
			base.Update();
			// Runs a scan that OnCheckFriends delayed; CheckFriends makes the field negative, so
			// it fires once.
			if (mCheckFriendsTime > 0 && mCheckFriendsTime < GameManager.sMilliseconds)
			{
				CheckFriends();
			}
			// Проверка онлайна.
			if (mOnlineTime < GameManager.sSecondsRelative && !mIsFriendInfoLoading && mVisibleFriends.Count > 0)
			{
				// If no reply moved the index since the last request, it is advanced here instead,
				// so each round moves on by exactly one friend either way.
				if (mCurVisibleOnline == mLastVisibleOnline)
				{
					mCurVisibleOnline++;
				}
				// Wraps to the start; example: with 3 visible friends, index 2 without a reply
				// becomes 3 and wraps to 0.
				if (mCurVisibleOnline >= mVisibleFriends.Count)
				{
					mCurVisibleOnline = 0;
				}
				mOnlineTime = GameManager.sSecondsRelative + 20;
				if (UserInfoClient.sLobbyConnectionClient != null)
				{
					UserInfoClient.sLobbyConnectionClient.SendLobbyFriendOnlineStatus(mVisibleFriends[mCurVisibleOnline]);
				}
				mLastVisibleOnline = mCurVisibleOnline;
			}
		}

		//---------------------------------------------------------------
		/// <summary>
		/// initialize at begin of game
		/// </summary>
		public override void Init()
		{
			Instance = this;

			//---Init friends list
			mFriendPrefab.SetActive(false);
			// This subscription is added once in Init, while the friends-loaded handler is added
			// in each Select and removed in Unselect.
			UserInfoClient.OnFriendOnlineStatus += OnFriendOnlineStatus;

			mFriendsViewport.GetWorldCorners(mTempCorners);
			mFriendsViewportPos = new Vector2(mTempCorners[0].y, mTempCorners[1].y);

			base.Init();
		}

		private void OnFriendOnlineStatus(int _uid, bool _isOnline, int _lastVisit)
		{
			PlayerInfoClient friend = UserInfoClient.Instance.GetFriend(_uid);
			if (friend != null)
			{
				friend.mIsOnline = _isOnline;
				friend.mLastVisit = _lastVisit;
				// Besides the reference check, Equals(null) on a Unity object is also true once
				// that object is destroyed, so a card that was already destroyed is skipped.
				if (friend.mPrefab != null && !friend.mPrefab.Equals(null))
				{
					friend.mPrefab.SetupOnline();
				}
			}
			// Counts the reply so that Update does not advance the poll index a second time for
			// it.
			mCurVisibleOnline++;
		}

		//---------------------------------------------------------------
		private void OnFriendsLoaded()
		{
			// When the whole list arrives, both loading flags are cleared and a scan creates cards
			// for the new keys.
			mIsFriendInfoLoading = false;
			mIsLastFriendLoaded = false;
			CheckFriends();
		}

		//---------------------------------------------------------------
		public override void Select(GuiPage _prevPage)
		{
			// Added on every Select and removed in Unselect, so friends-list updates only reach
			// this page while it is open.
			UserInfoClient.OnFriendsLoaded += OnFriendsLoaded;
			if (mPattern == null)
			{
				ResetGameParams();
				mTopPanelFriends.SetActive(true);
				mTopPanelGame.SetActive(false);
				mGameStartButton.gameObject.SetActive(false);
			}
			else
			{
				// Earlier picks survive only when the page reopens for the same game type;
				// otherwise every picked card is reset.
				if (mLastPattern == null || mLastPattern.mTypeId != mPattern.mTypeId)
				{
					ResetGameParams();
				}
				mTopPanelFriends.SetActive(false);
				mTopPanelGame.SetActive(true);
				mGameStartButton.gameObject.SetActive(true);
				mGameType.text = GuiManager.Instance.GetGameDescription(mPattern);
				mGamePlayerNum.text = mPattern.mNumPlayers.ToString();
				OnFriendsForGameChanged();
			}
			base.Select(_prevPage);
			// Each open rescans, rebuilding the visible list used for the online poll.
			CheckFriends();
		}
		//---------------------------------------------------------------
		private void ResetGameParams()
		{
			if (mFriendsForGame.Count > 0)
			{
				foreach (FriendPrefab info in mFriendsForGame)
				{
					info.Reset();
				}
			}

			mLastPattern = null;
			mPartner = null;
			mFriendsForGame.Clear();
		}
		//---------------------------------------------------------------
		private bool IsFriendPrefabNotVisible(RectTransform rectTransform)
		{
			rectTransform.GetWorldCorners(mTempCorners);
			// A card counts as hidden only when it lies fully above or fully below the viewport; a
			// card that partly overlaps counts as visible.
			return mTempCorners[0].y > mFriendsViewportPos.y || mTempCorners[1].y < mFriendsViewportPos.x;
		}

		//---------------------------------------------------------------
		public void OnCheckFriends()
		{
			if (mIsFriendInfoLoading)
			{
				return;
			}

			// Throttling applies only after the last friend has been requested. A scheduled future
			// time means a scan is already pending. If the last scan started less than 1000 ms
			// ago, one is scheduled 1000 ms from now instead. Example: a scan at 5000 ms is stored
			// as -5000; a call at 5400 gives 400 < 1000, so Update rescans at 6400.
			if (mIsLastFriendLoaded)
			{
				if (mCheckFriendsTime > GameManager.sMilliseconds)
				{
					return;
				}

				if (mCheckFriendsTime < 0 && (mCheckFriendsTime + GameManager.sMilliseconds) < 1000)
				{
					mCheckFriendsTime = GameManager.sMilliseconds + 1000;
					return;
				}
			}
			CheckFriends();
		}
		//---------------------------------------------------------------
		private void CheckFriends()
		{
			// Stored negated so that Update does not treat it as a schedule and OnCheckFriends can
			// measure the time since this scan.
			mCheckFriendsTime = -GameManager.sMilliseconds;
			var friendsInfo = UserInfoClient.Instance.mFriends;
			if (friendsInfo.Count == 0)
			{
				return;
			}
			mVisibleFriends.Clear();
			// The keys are copied into a list so friends can be reached by index;
			// mFirstVisibleFriend and every scan position refer to this list.
			List<int> keys = new List<int>(friendsInfo.Keys);

			int key;
			PlayerInfoClient friend;
			bool isAllUpInvisible = true;
			int allUpInvisibleIndex = mFirstVisibleFriend;
			// The first loop walks toward lower indices from the remembered one, collecting
			// visible friends. It stops at the first hidden card or after index 0.
			while (mFirstVisibleFriend > -1)
			{
				key = keys[mFirstVisibleFriend];
				friend = friendsInfo[key];
				// A friend without info gets a placeholder record and a loading card, its info is
				// requested and the scan ends. OnFriendInfoLoaded restarts the scan, so friends
				// load one request at a time.
				if (friend == null)
				{
					mIsFriendInfoLoading = true;
					if (mFirstVisibleFriend == keys.Count - 1)
					{
						mIsLastFriendLoaded = true;
					}
					friend = new PlayerInfoClient(key);
					friendsInfo[key] = friend;
					GameObject friendGameObject = Instantiate(mFriendPrefab, mFriendsList);
					friend.mPrefab = friendGameObject.GetComponent<FriendPrefab>();
					friend.mPrefab.mInfo = friend;
					((FriendPrefab)friend.mPrefab).Loading();
					friendGameObject.transform.localScale = Vector3.one;
					friendGameObject.SetActive(true);
					UserInfoClient.Instance.GetFriendInfo(key);
					return;
				}

				if (IsFriendPrefabNotVisible(friend.mPrefab.GetComponent<RectTransform>()))
				{
					break;
				}
				if (isAllUpInvisible)
				{
					isAllUpInvisible = false;
					allUpInvisibleIndex = mFirstVisibleFriend;
				}

				mVisibleFriends.Add(keys[mFirstVisibleFriend]);
				mFirstVisibleFriend--;
			}
			// Walking past index 0 leaves -1, which is reset to the first key.
			if (mFirstVisibleFriend < 0)
			{
				mFirstVisibleFriend = 0;
			}

			// If the card at the remembered index was already hidden, the scan looks toward higher
			// indices for the first visible card and makes it the new start.
			if (isAllUpInvisible)
			{
				// we have to check lower part
				while (allUpInvisibleIndex < keys.Count)
				{
					key = keys[allUpInvisibleIndex];
					friend = friendsInfo[key];
					// Friends without info or a card count as hidden here and are skipped.
					if (friend == null || friend.mPrefab == null ||
						IsFriendPrefabNotVisible(friend.mPrefab.GetComponent<RectTransform>()))
					{
						allUpInvisibleIndex++;
					}
					else
					{
						// this is from first visible friend
						mFirstVisibleFriend = allUpInvisibleIndex;
						break;
					}
				}
			}

			// No visible card at or after the start: the start resets to 0 and the scan ends.
			if (allUpInvisibleIndex >= keys.Count)
			{
				// all invisible
				mFirstVisibleFriend = 0;
				return;
			}

			// The second loop walks toward higher indices from the first visible card, adding
			// visible friends. It stops at the first hidden card or at a friend that still needs
			// loading.
			for (int i = allUpInvisibleIndex; i < keys.Count; i++)
			{
				key = keys[i];
				friend = friendsInfo[key];
				if (friend == null)
				{
					mIsFriendInfoLoading = true;
					if (i == keys.Count - 1)
					{
						mIsLastFriendLoaded = true;
					}
					friend = new PlayerInfoClient(key);
					friendsInfo[key] = friend;
					GameObject friendGameObject = Instantiate(mFriendPrefab, mFriendsList);
					friend.mPrefab = friendGameObject.GetComponent<FriendPrefab>();
					friend.mPrefab.mInfo = friend;
					((FriendPrefab)friend.mPrefab).Loading();
					friendGameObject.transform.localScale = Vector3.one;
					friendGameObject.SetActive(true);
					UserInfoClient.Instance.GetFriendInfo(key);
					return;
				}

				if (IsFriendPrefabNotVisible(friend.mPrefab.GetComponent<RectTransform>()))
				{
					return;
				}
				mVisibleFriends.Add(keys[i]);
			}
		}

		/// <summary>
		/// Once a requested friend arrives, its card is initialized and queued for its avatar, and
		/// the scan resumes to load the next one.
		/// </summary>
		public void OnFriendInfoLoaded(PlayerInfoClient _info)
		{
			AddFriendPrivate(_info);
			GameManagerClientLobby.Instance.AddFriendWaitAvatar(_info.mPrefab);
			mIsFriendInfoLoading = false;
			CheckFriends();
		}

		//---------------------------------------------------------------
		public sealed override void Unselect(bool _isRealUnselect)
		{
			UserInfoClient.OnFriendsLoaded -= OnFriendsLoaded;
			// Saves the pattern for the same-type check in Select, then clears it so a later plain
			// Select opens the friend list.
			mLastPattern = mPattern;
			mPattern = null;
			base.Unselect(_isRealUnselect);
		}

		//---------------------------------------------------------------
		/// <summary>
		/// select page for game invite
		/// </summary>
		public void SelectForGame(GamePattern _pattern, GuiPage _curPage)
		{
			// The calling page is hidden here, while Select records the games page as the page to
			// return to.
			if (_curPage != null && _curPage != this)
			{
				_curPage.Unselect(true);
			}
			mPattern = _pattern;
			mPartner = null;
			Select(GuiPageGames.Instance);
		}

		//---------------------------------------------------------------
		public void AddFriend(PlayerInfoClient _friendInfo)
		{
			UserInfoClient.Instance.AddFriend(_friendInfo);
			AddFriendPrivate(_friendInfo);
			// The avatar is queued only when avatar loading is on; the card is initialized in
			// AddFriendPrivate either way.
			if (OptionsClient.Instance.mLoadAvatars)
			{
				GameManagerClientLobby.Instance.AddFriendWaitAvatar(_friendInfo.mPrefab);
			}
			GuiManager.Instance.ShowInfoPanel(EnumGuiId.FRIEND_ADDED);
		}

		//---------------------------------------------------------------
		public void AddFriend(FriendInfoPrefab _friend, bool _isForce = true)
		{
			// Tells the server first, then adds a copy of the card's info locally. A loaded avatar
			// is reused, and an unloaded one is queued only when _isForce is true.
			if (UserInfoClient.sLobbyConnectionClient != null)
			{
				UserInfoClient.sLobbyConnectionClient.SendAddFriend(_friend.mInfo.mUserId);
			}
			PlayerInfoClient info = new PlayerInfoClient(_friend.mInfo);
			UserInfoClient.Instance.AddFriend(info);
			AddFriendPrivate(info);
			if (OptionsClient.Instance.mLoadAvatars)
			{
				if (_friend.mIsAvatarLoaded)
				{
					info.mPrefab.SetAvatar(_friend.mAvatar.sprite);
				}
				else if (_isForce)
				{
					GameManagerClientLobby.Instance.AddFriendWaitAvatar(info.mPrefab);
				}
			}
			GuiManager.Instance.ShowInfoPanel(EnumGuiId.FRIEND_ADDED);
		}

		private void AddFriendPrivate(PlayerInfoClient _friend)
		{
			// A card is created only once per friend, but Init runs on every call to refresh it
			// from the info.
			if (_friend.mPrefab == null)
			{
				GameObject friendGameObject = Instantiate(mFriendPrefab, mFriendsList);
				_friend.mPrefab = friendGameObject.GetComponent<FriendPrefab>();
				_friend.mPrefab.mInfo = _friend;
				friendGameObject.transform.localScale = Vector3.one;
				friendGameObject.SetActive(true);
			}
			_friend.mPrefab.Init();
		}

		//---------------------------------------------------------------
		/// <summary>
		/// find friend by id from input
		/// </summary>
		public void OnFindFriend(InputField _input)
		{
			if (string.IsNullOrEmpty(_input.text))
			{
				// Only the empty-input error is limited to once every 30 seconds; the other errors
				// below are shown every time.
				if (mErrorTime < GameManager.sSecondsRelative)
				{
					GuiManager.Instance.ShowInfoPanel(EnumWordsId.ERROR_BAD_FRIEND_ID);
					mErrorTime = GameManager.sSecondsRelative + 30;
				}
				return;
			}
			int friendId = int.Parse(_input.text);
			if (UserInfoClient.Instance.HasFriend(friendId))
			{
				GuiManager.Instance.ShowMessage(EnumGuiId.FRIEND_ALLREADY_EXIST, new string[] { friendId.ToString() });
				return;
			}
			// IDs below the configured minimum and the player's own ID are refused. The input is
			// cleared only when a search is actually sent.
			if (friendId < NetworkableConfig.UserMinId || friendId == UserInfoClient.Instance.mUserId)
			{
				GuiManager.Instance.ShowMessage(EnumWordsId.ERROR_BAD_FRIEND_ID);
				return;
			}
			_input.text = string.Empty;
			if (UserInfoClient.sLobbyConnectionClient != null)
			{
				UserInfoClient.sLobbyConnectionClient.SendFindFriend(friendId);
			}
		}

		//---------------------------------------------------------------
		/// <summary>
		/// add friend to friendlist
		/// </summary>
		public void OnAddFriend(FriendInfoPrefab _friend)
		{
			int friendId = _friend.mInfo.mUserId;
			// A duplicate only shows an info panel; nothing is sent.
			if (UserInfoClient.Instance.HasFriend(friendId))
			{
				GuiManager.Instance.ShowInfoPanel(EnumGuiId.FRIEND_ALLREADY_EXIST, new string[] { friendId.ToString() });
				return;
			}
			AddFriend(_friend);
		}

		//---------------------------------------------------------------
		/// <summary>
		/// delete friend from friendlist
		/// </summary>
		public void OnDeleteFriend(int _friendId)
		{
			PlayerInfoClient playerInfo = UserInfoClient.Instance.GetFriend(_friendId);
			if (playerInfo != null && playerInfo.mPrefab != null)
			{
				// The card is destroyed at once, before the friend record is removed.
				DestroyImmediate(playerInfo.mPrefab.gameObject);
			}
			UserInfoClient.Instance.RemoveFriend(_friendId);
			// the friends after the removed one move up one place in the list
			if (mFirstVisibleFriend > 0)
			{
				mFirstVisibleFriend--;
			}
			GuiManager.Instance.ShowInfoPanel(EnumGuiId.FRIEND_REMOVED);
			if (UserInfoClient.sLobbyConnectionClient != null)
			{
				UserInfoClient.sLobbyConnectionClient.SendDeleteFriend(_friendId);
			}
		}

		//---------------------------------------------------------------
		public void OnSelectFriend(FriendPrefab _friend)
		{
			// Выбор игрока для игры.
			if (mPattern == null)
			{
				// With no game pattern, tapping a friend opens the delete page for that friend.
				GuiPageAddDeleteFriend.Instance.SelectToDelete(this, _friend);
				return;
			}
			//----------
			if (_friend.mIsForGame)
			{
				// The card moves to sibling index equal to the pick count before removal. If it
				// was the partner in a paired game, the first remaining pick becomes the partner,
				// and that call also refreshes the panel.
				_friend.transform.SetSiblingIndex(mFriendsForGame.Count);
				mFriendsForGame.Remove(_friend);
				_friend.Reset();
				if (mPattern.mIsPaired && mPartner == _friend)
				{
					mPartner = null;
					if (mFriendsForGame.Count > 0)
					{
						OnFriendSetPartner(mFriendsForGame[0]);
						return;
					}
				}
			}
			else
			{
				// The local player takes one seat, so at most mNumPlayers - 1 friends can be
				// picked. Example: with 4 players and 3 picks, another tap only resets that card.
				if (mFriendsForGame.Count + 1 >= mPattern.mNumPlayers)
				{
					_friend.Reset();
					return;
				}
				mFriendsForGame.Add(_friend);
				// In a paired game, the first picked friend becomes the partner automatically.
				if (mPattern.mIsPaired && mFriendsForGame.Count == 1)
				{
					OnFriendSetPartner(_friend);
					return;
				}
				_friend.SetupForGame(false, mFriendsForGame.Count, mPattern.mIsPaired);
			}
			OnFriendsForGameChanged();
		}
		//---------------------------------------------------------------
		private void OnFriendsForGameChanged()
		{
			if (mPattern.mIsPaired)
			{
				if (mPartner == null)
				{
					mGamePartnerRoot.SetActive(false);
					mSelectPlayers.SetActive(true);
				}
				else
				{
					mGamePartnerRoot.SetActive(true);
					mGamePartner.text = mPartner.mInfo.mNickName;
					mSelectPlayers.SetActive(false);
				}
			}
			else
			{
				mGamePartnerRoot.SetActive(false);
				mSelectPlayers.SetActive(true);
			}
			// The count includes the local player, and start is enabled only once it reaches
			// mNumPlayers.
			int count = mFriendsForGame.Count + 1;
			mGamePlayerCount.text = count.ToString();
			mGameStartButton.interactable = count >= mPattern.mNumPlayers;
		}
		//---------------------------------------------------------------
		public void OnFriendSetPartner(FriendPrefab _friend)
		{
			if (!mPattern.mIsPaired)
			{
				return;
			}
			if (mPartner != null)
			{
				// The old partner is shown again as an ordinary pick, numbered with the current
				// pick count.
				mPartner.SetupForGame(false, mFriendsForGame.Count, mPattern.mIsPaired);
			}
			mPartner = _friend;
			mPartner.SetupForGame(true, 1, false);
			OnFriendsForGameChanged();
		}
		//---------------------------------------------------------------
		public void OnStartGame()
		{
			// Starts only when the picks fill every seat exactly.
			if (mPattern.mNumPlayers != mFriendsForGame.Count + 1)
			{
				return;
			}
			GuiManager.Instance.ProcessInput(false, EnumGuiId.LOADING_INVITES);
			int[] firendIds = new int[mPattern.mNumPlayers - 1];
			int index = 0;
			// In a paired game, slot 1 always holds the partner and the other picks fill slots 0,
			// 2, 3 and so on. Example: picks A, partner B and C give [A, B, C].
			if (mPattern.mIsPaired)
			{
				firendIds[1] = mPartner.mInfo.mUserId;
				foreach (FriendPrefab friend in mFriendsForGame)
				{
					if (friend.mInfo.mUserId == firendIds[1])
					{
						continue;
					}
					firendIds[index++] = friend.mInfo.mUserId;
					if (index == 1)
					{
						index++;
					}
				}
			}
			else
			{
				foreach (FriendPrefab friend in mFriendsForGame)
				{
					firendIds[index++] = friend.mInfo.mUserId;
				}
			}
			UserInfoClient.Instance.SendGameWaitStart(mPattern.mTypeId, firendIds);
		}
	}
}
