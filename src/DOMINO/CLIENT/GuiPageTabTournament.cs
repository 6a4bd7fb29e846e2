/*
 * Shows a scrolling tournament leaderboard that loads ranks in pages as the user scrolls. The rows
 * form a doubly linked list from mFirstUser to mLastUser, and their prefabs sit in the same
 * sibling order. Select, or a My/Top click handled in Update, asks the lobby connection for the
 * tournament header. TournamentInfo then fills the pinned own row and starts CheckUsers, which
 * requests more rows when the first or last row moves away from the viewport edge. Each row
 * arriving through AddTournamentUser is linked at one end and queued in mCheckUsers, and Update
 * moves one queued row one step per frame until the scores are in order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DominoNetwork;

namespace DOMINO.CLIENT
{
	public abstract class GuiPageTabTournament : GuiPageTab
	{
		/// <summary>
		/// Header text; TournamentNotStarted also reuses it for the not-started error message.
		/// </summary>
		public Text						mTournamentDesc;
		
		/// <summary>
		/// Pinned copy of the player's own row. It is shown at the top or bottom edge of the
		/// viewport when the own row in the list is scrolled out of view or not loaded.
		/// </summary>
		public GuiTournamentPrefab		mUserInfoMyPrefab;
		public GameObject				mNotInTournament;
		public GameObject				mScrollViewRoot;
		public RectTransform			mTournamentViewport;
		public Transform				mTournamentUsersList;
		public GameObject				mTournamentUserPrefab;
		/// <summary>
		/// Loading row, moved to the first or last sibling position depending on which end is being
		/// fetched.
		/// </summary>
		public GameObject				mLoadingPrefab;
		
		/// <summary>
		/// Filled by NetworkableConfig.SetupPrevTournament from the max score and passed to every
		/// star computation; it is sized from NetworkableConfig.TournamentParams on the first
		/// Select.
		/// </summary>
		protected float[]				mTournamentParamsPrev;
		/// <summary>
		/// Set to -1 by Init, so the first Select never matches GameManager.sTournamentId and
		/// always requests fresh data.
		/// </summary>
		protected int					mTournamentId = -1;
		protected Vector3[]				mTempCorners;
		/// <summary>
		/// x holds the world y of the viewport's bottom edge and y holds that of its top edge,
		/// taken once from GetWorldCorners.
		/// </summary>
		protected Vector2				mTournamentViewportPos;
		protected bool					mIsUsersLoading;
		/// <summary>
		/// 0 means no timer is armed; a positive value is a GameManager.sMilliseconds deadline
		/// before which CheckUsers does nothing.
		/// </summary>
		protected long					mCheckUsersTime;

		protected bool					mIsInTournament;
		/// <summary>
		/// Set when no further rows exist toward the top (or, for mIsLastLoaded, the bottom), so no
		/// request is sent toward that end; FindUserInfo clears it when it trims that end.
		/// </summary>
		protected bool					mIsFirstLoaded;
		protected bool					mIsLastLoaded;
		protected int					mTournamentUsersCount;
		protected float					mTournamentMaxScore;

		/// <summary>
		/// Data of the pinned own row; its mPrefab is mUserInfoMyPrefab.
		/// </summary>
		protected TournamentUserInfo	mUserInfoMy;		
		protected TournamentUserInfo	mFirstUser;		
		protected TournamentUserInfo	mLastUser;
		
		/// <summary>
		/// Prefab of the own row inside the scrolling list, or null when that row is not loaded.
		/// </summary>
		protected GuiTournamentPrefab	mUserInfoMyInTournament;
		
		/// <summary>
		/// Rows whose position still has to be checked against their neighbours' scores; Update
		/// always works on the last element.
		/// </summary>
		ReusableSecondHandList<TournamentUserInfo> mCheckUsers;
		
		/// <summary>
		/// 0 means no reset, 1 means rebuild around the own row, 2 means rebuild from the top.
		/// OnMyClick and OnTopClick set it, and Update and TournamentInfo consume it.
		/// </summary>
		int								mResetParam = 0;
		
		/// <summary>
		/// True for the current-tournament tab. It decides whether own stats come from local data
		/// or from the server, and it is passed to SendTournamentInfo.
		/// </summary>
		protected bool					mIsCur;
		
		//==========================================================================================
		
		protected GuiPageTabTournament()
		{
		}
		
		//==========================================================================================

		protected abstract EnumGuiId GetTournamentDesc();

		//==========================================================================================

		void Update()
		{
			// Nothing is queued for reordering, so this frame handles a pending reset or a due
			// page load instead.
			if (mCheckUsers == null || mCheckUsers.Count == 0)
			{
				// A reset waits until any running load has finished; IsNotReady can clear the
				// loading flag to let it through.
				if (!mIsUsersLoading)
				{
					if (mResetParam > 0)
					{
						// Both reset kinds clear the list and request the header again; the
						// difference is applied in TournamentInfo, which seeds the own row only
						// for 1.
						if (mResetParam == 1)
						{
							mIsUsersLoading = true;
							GuiManager.Instance.ProcessInput(false, EnumGuiId.LOADING);
							ResetTournament();
							UserInfoClient.sLobbyConnectionClient.SendTournamentInfo(mIsCur);
						}
						else if (mResetParam == 2)
						{
							mIsUsersLoading = true;
							GuiManager.Instance.ProcessInput(false, EnumGuiId.LOADING);
							ResetTournament();
							UserInfoClient.sLobbyConnectionClient.SendTournamentInfo(mIsCur);
						}
					}
					else if (mCheckUsersTime > 0)
					{
						// A timer is armed, either by a scroll check or by the end of a batch, so
						// CheckUsers decides whether it has elapsed.
						CheckUsers();
					}
				}

				return;
			}
			
			// One swap per frame: the newest queued row is compared with both neighbours. Example:
			// rows scored 10 then 30 with 30 queued swap once, and 30 becomes the upper row.
			TournamentUserInfo  uNext = mCheckUsers[mCheckUsers.Count - 1];
			TournamentUserInfo  uPrev = uNext.mPrev;
			
			if (uPrev != null && uPrev.mScore < uNext.mScore)
			{
				UserInfoReplace(uNext, uPrev);
				return;
			}
			
			uPrev = uNext.mNext;
			if (uPrev != null && uPrev.mScore > uNext.mScore)
			{
				UserInfoReplace(uPrev, uNext);
				return;
			}

			// A row leaves the queue only when neither neighbour is out of order, so a row several
			// places off moves over several frames.
			mCheckUsers.Remove(uNext);
		}

		//==========================================================================================

		void ResetTournament()
		{
			// Unlinks every row and hands each to GuiPageStatistic.RemoveUserInfo; the pinned own
			// row data is kept. Both ends are marked not loaded, so paging can restart.
			TournamentUserInfo  tui = mFirstUser;
			mFirstUser = null;
			mLastUser = null;
			mUserInfoMyInTournament = null;	
			mIsFirstLoaded = false;
			mIsLastLoaded = false;
			while (tui != null)
			{
				TournamentUserInfo  tmp = tui;
				tui = tui.mNext;
				
				GuiPageStatistic.RemoveUserInfo(tmp);
			}
		}

		//==========================================================================================

		public bool IsNotReady()
		{
			// True while a My/Top reset is pending. In that case a running load is abandoned (flag
			// and timer cleared) so that Update can start the reset.
			bool rc = (mResetParam > 0);
			if (rc && mIsUsersLoading)
			{
				mCheckUsersTime = 0;
				mIsUsersLoading = false;
			}
			return rc;
		}

		//==========================================================================================

		void UserInfoReplace(TournamentUserInfo _next, TournamentUserInfo _prev)
		{
			// _prev is the row directly above _next. The two swap so _next moves up one place and
			// _prev moves down one, then the first/last pointers, stars, prefabs and pinned own
			// row follow.
			_next.mPrev = _prev.mPrev;
			_prev.mNext = _next.mNext;
			if (_next.mPrev != null)
			{
				_next.mPrev.mNext = _next;
			}
			if (_prev.mNext != null)
			{
				_prev.mNext.mPrev = _prev;
			}
			
			_prev.mPrev = _next;
			_next.mNext = _prev;
			
			_prev.mPlace++;
			_next.mPlace--;
			
			if (_prev == mFirstUser)
			{
				mFirstUser = _next;
			}
			if (_next == mLastUser)
			{
				mLastUser = _prev;
			}
			
			_prev.mStars = NetworkableConfig.GetTournamentStars(_prev.mScore, mTournamentParamsPrev);
			_prev.mPrefab.Setup();

			_next.mStars = NetworkableConfig.GetTournamentStars(_next.mScore, mTournamentParamsPrev);
			_next.mPrefab.Setup();
			
			if (mUserInfoMy != null)
			{
				if (mUserInfoMy.mUserId == _next.mUserId)
				{
					mUserInfoMy.mPlace = _next.mPlace;
					mUserInfoMy.mStars = _next.mStars;
					mUserInfoMy.mPrefab.Setup();
				}
				if (mUserInfoMy.mUserId == _prev.mUserId)
				{
					mUserInfoMy.mPlace = _prev.mPlace;
					mUserInfoMy.mStars = _prev.mStars;
					mUserInfoMy.mPrefab.Setup();
				}
			}
			
			// _prev takes _next's sibling index; since _prev sat directly before it, this moves
			// _prev one slot later and _next one slot earlier, matching the list.
			_prev.mPrefab.transform.SetSiblingIndex(_next.mPrefab.transform.GetSiblingIndex());
		}
		
		//==========================================================================================

		public override void Init()
		{
			// Hides everything until TournamentInfo arrives; the subclass sets mIsCur before this
			// runs.
			mTournamentId = -1;	
			mIsFirstLoaded = false;
			mIsLastLoaded = false;
			mNotInTournament.SetActive(false);
			mTournamentDesc.gameObject.SetActive(false);
			mScrollViewRoot.SetActive(false);
			mLoadingPrefab.SetActive(false);
			mUserInfoMyPrefab.gameObject.SetActive(false);
			mTournamentUserPrefab.SetActive(false);
			mIsInTournament = false;			
			mIsUsersLoading = false;
			
			base.Init();
		}

		//==========================================================================================
		
		public sealed override void Select()
		{
			// Viewport edges are measured once, on the first selection, and reused for every
			// scroll check.
			if (mTempCorners == null)
			{
				mTempCorners = new Vector3[4];
				mTournamentViewport.GetWorldCorners(mTempCorners);
				mTournamentViewportPos = new  Vector2(mTempCorners[0].y, mTempCorners[1].y);
			}
			if (mCheckUsers == null)
			{
				mCheckUsers = new ReusableSecondHandList<TournamentUserInfo>();
			}
			if (mTournamentParamsPrev == null)
			{
				mTournamentParamsPrev = new float[NetworkableConfig.TournamentParams.Length];
			}

			// If a different tournament than the loaded one is current, the list is cleared and
			// the header requested again; otherwise only a scroll check runs.
			if (mTournamentId != GameManager.sTournamentId)
			{
				ResetTournament();

				if (UserInfoClient.sLobbyConnectionClient != null)
				{
					mIsUsersLoading = true;
					GuiManager.Instance.ProcessInput(false, EnumGuiId.LOADING);
					UserInfoClient.sLobbyConnectionClient.SendTournamentInfo(mIsCur);
				}
			}
			else
			{
				CheckUsers();
			}

			base.Select();
		}

		//==========================================================================================
		
		public void TournamentInfo(int _id, int _count, float _maxScore, int _place, float _score, int _gameCount, int _gameWins)
		{
			// Header reply: sets the description and star parameters, then the pinned own row. A
			// negative _score means the player is not in this tournament.
			mTournamentId = _id;	
			mTournamentUsersCount = _count;
			mTournamentMaxScore = _maxScore;
			mTournamentDesc.gameObject.SetActive(true);
			mTournamentDesc.text = LocalizeManager.GetGuiText(GetTournamentDesc(), _id, mTournamentUsersCount);

			mScrollViewRoot.SetActive(true);

			NetworkableConfig.SetupPrevTournament(mTournamentMaxScore, ref mTournamentParamsPrev);
			
			if (_score < 0)
			{
				mIsInTournament = false;
				mUserInfoMyPrefab.gameObject.SetActive(false);
				mNotInTournament.SetActive(true);
			}
			else
			{
				mIsInTournament = true;
				mNotInTournament.SetActive(false);
				
				if (mUserInfoMy == null)
				{
					mUserInfoMy = GuiPageStatistic.GetUserInfo();
					mUserInfoMy.mPrefab = mUserInfoMyPrefab;
				}
				
				mUserInfoMy.mUserId = UserInfoClient.Instance.mUserId;
				mUserInfoMy.mName = LocalizeManager.GetGuiText(EnumGuiId.YOU);
				mUserInfoMy.mPlace = _place;
				// For the current tournament, the live local score and game counts are used
				// instead of the values sent.
				if (mIsCur)
				{
					mUserInfoMy.mScore = UserInfoClient.Instance.mTournamentScore;
					mUserInfoMy.mGameCount = UserInfoClient.Instance.mTournamentGameCount;
					mUserInfoMy.mGameWins = UserInfoClient.Instance.mTournamentGameWins;
				}
				else
				{
					mUserInfoMy.mScore = _score;
					mUserInfoMy.mGameCount = _gameCount;
					mUserInfoMy.mGameWins = _gameWins;
				}
				mUserInfoMy.mIsVip = UserInfoClient.Instance.IsVip();
				mUserInfoMy.mStars = NetworkableConfig.GetTournamentStars(mUserInfoMy.mScore, mTournamentParamsPrev);
				
				mUserInfoMyPrefab.Init(mUserInfoMy);
			}

			// After My, the empty list is seeded with a copy of the own row at the player's place,
			// so paging grows up and down from there. After Top, the empty list makes CheckUsers
			// send its initial request.
			if (mResetParam == 1 && mIsInTournament)
			{
				TournamentUserInfo userInfo = GuiPageStatistic.GetUserInfo();
				userInfo.Init(mUserInfoMy);
				mResetParam = 0;
				
				AddTournamentUser(userInfo, false, 0);
			}
			
			mResetParam = 0;
			
			// Loading is released here so that CheckUsers can go on to fetch rows.
			mIsUsersLoading = false;			
			CheckUsers();
		}

		//==========================================================================================
		
		public void UpdateTournamentUser(TournamentUserInfo _userInfo)
		{
			// Stars are computed from the score using the loaded tournament's parameters. For the
			// own row, the pinned copy takes over its place and stars, and its prefab is
			// remembered for CheckUserInfoMy.
			_userInfo.mStars = NetworkableConfig.GetTournamentStars(_userInfo.mScore, mTournamentParamsPrev);

			if (_userInfo.mUserId == UserInfoClient.Instance.mUserId)
			{
				_userInfo.mName = LocalizeManager.GetGuiText(EnumGuiId.YOU);
				if (mIsInTournament)
				{
					if (mUserInfoMy != null)
					{
						mUserInfoMy.mPlace = _userInfo.mPlace;
						mUserInfoMy.mStars = _userInfo.mStars;
						mUserInfoMy.mPrefab.Setup();
					}
					if (mUserInfoMyInTournament == null)
					{
						mUserInfoMyInTournament = _userInfo.mPrefab;
					}
				}
			}

			_userInfo.mPrefab.Init(_userInfo);
			// Queued so that Update can move it into score order.
			mCheckUsers.Add(_userInfo);
		}

		//==========================================================================================
		
		public void AddTournamentUser(TournamentUserInfo _userInfo, bool _isAsc, int count)
		{
			mLoadingPrefab.SetActive(false);

			// A null user ends a batch. A count of 0 means no rows came back in that direction, so
			// that end is marked fully loaded; the 1-second timer delays the next request.
			if (_userInfo == null)
			{
				mCheckUsersTime = GameManager.sMilliseconds + 1000;
				if (count == 0)
				{
					if (_isAsc)
					{
						mIsLastLoaded = true;
					}
					else
					{
						mIsFirstLoaded = true;
					}
				}
				CheckUserInfoMy();
				mIsUsersLoading = false;			
				CheckUsers();
				return;
			}

			AddTournamentUserPrivate(_userInfo, _isAsc);
		}

		//==========================================================================================
		
		void AddTournamentUserPrivate(TournamentUserInfo _userInfo, bool _isAsc)
		{
			// The own row gets the localized name and, in the current tournament, the live local
			// stats.
			if (mIsInTournament)
			{
				if (_userInfo.mUserId == mUserInfoMy.mUserId)
				{
					_userInfo.mName = LocalizeManager.GetGuiText(EnumGuiId.YOU);
					if (mIsCur)
					{
						_userInfo.mScore = UserInfoClient.Instance.mTournamentScore;
						_userInfo.mGameCount = UserInfoClient.Instance.mTournamentGameCount;
						_userInfo.mGameWins = UserInfoClient.Instance.mTournamentGameWins;
					}
					_userInfo.mIsVip = UserInfoClient.Instance.IsVip();
				}
			}

			// Recycled entries from FindUserInfo keep their prefab; only new entries instantiate a
			// row.
			if (_userInfo.mPrefab == null)
			{
				GameObject  go = GameObject.Instantiate(mTournamentUserPrefab, mTournamentUsersList);
				_userInfo.mPrefab = go.GetComponent<GuiTournamentPrefab>();
				go.SetActive(true);
			}

			// The first row takes the player's known place if it is the own row, otherwise place
			// 1.
			if (mFirstUser == null)
			{
				if (_userInfo.mUserId == UserInfoClient.Instance.mUserId && mUserInfoMy != null)
				{
					_userInfo.mPlace = mUserInfoMy.mPlace;
				}
				else
				{
					_userInfo.mPlace = 1;
				}
				mFirstUser = _userInfo;
				mLastUser = _userInfo;
			}
			else if (_isAsc)
			{
				// Appended rows count up from the last place, and prepended rows count down from
				// the first.
				_userInfo.mPlace = mLastUser.mPlace + 1;
				
				mLastUser.mNext = _userInfo;
				_userInfo.mPrev = mLastUser;
				mLastUser = _userInfo;
				_userInfo.mPrefab.transform.SetAsLastSibling();
			}
			else
			{
				_userInfo.mPlace = mFirstUser.mPlace - 1;

				_userInfo.mNext = mFirstUser;
				mFirstUser.mPrev = _userInfo;
				mFirstUser = _userInfo;
				_userInfo.mPrefab.transform.SetAsFirstSibling();
				
				// Example: prepending before a row at place 1 gives place 0, so the whole list is
				// numbered again from 1.
				if (_userInfo.mPlace < 1)
				{
					// renumber all ranks (the new one is set up below)
					int place = 1;
					TournamentUserInfo user = mFirstUser;
					while (user != null)
					{
						user.mPlace = place++;
						if (user.mPrefab != null && user != _userInfo)
						{
							user.mPrefab.Setup();
						}
						user = user.mNext;
					}
				}
			}

			UpdateTournamentUser(_userInfo);
		}
		
		//==========================================================================================
		
		public TournamentUserInfo FindUserInfo(int _id, bool _isAsc)
		{
			// Supplies the entry for an incoming user id: the listed one if present, otherwise a
			// pooled one from GuiPageStatistic.
			if (!mIsSelected || mFirstUser == null)
			{
				return GuiPageStatistic.GetUserInfo();
			}
			
			TournamentUserInfo  user = mFirstUser;
			while (user != null)
			{
				if (user.mUserId == _id)
				{
					return user;
				}
				user = user.mNext;
			}

			// With more than 20 children, the row at the end opposite the load direction is
			// unlinked and returned for reuse with its prefab. That end is marked not loaded so
			// that scrolling back fetches it again.
			if (mTournamentUsersList.childCount > 20)
			{
				if (_isAsc)
				{
					mIsFirstLoaded = false;
					user = mFirstUser;
					mFirstUser = mFirstUser.mNext;
					mFirstUser.mPrev = null;
					user.mNext = null;
					user.mPrev = null;
					if (user.mPrefab == mUserInfoMyInTournament)
					{
						mUserInfoMyInTournament = null;
					}
					return user;
				}
				else
				{
					mIsLastLoaded = false;
					user = mLastUser;
					mLastUser = mLastUser.mPrev;
					mLastUser.mNext = null;
					user.mNext = null;
					user.mPrev = null;
					if (user.mPrefab == mUserInfoMyInTournament)
					{
						mUserInfoMyInTournament = null;
					}
					return user;
				}
			}

			return GuiPageStatistic.GetUserInfo();
		}

		//==========================================================================================
		
		void CheckUserInfoMy()
		{
			if (!mIsInTournament)
			{
				return;
			}
			
			// The own row is not in the loaded list, so the pinned copy is always shown.
			if (mUserInfoMyInTournament == null)
			{
				mUserInfoMy.mPrefab.gameObject.SetActive(true);
				return;
			}
			
			RectTransform  t = mUserInfoMyInTournament.GetComponent<RectTransform>();
			t.GetWorldCorners(mTempCorners);

			// Corner 1 is the row's top-left. If it is above the viewport top, the row has
			// scrolled out upward and the copy is pinned to the top; if corner 0 is below the
			// bottom, the copy is pinned to the bottom; otherwise the copy is hidden.
			if (mTempCorners[1].y > mTournamentViewportPos.y)
			{
				t = mUserInfoMy.mPrefab.GetComponent<RectTransform>();
				t.pivot = new Vector2(0.5f, 1);
				t.anchorMin = new Vector2(0, 1);
				t.anchorMax = new Vector2(1, 1);
				t.anchoredPosition = new Vector2(0, 0);
				mUserInfoMy.mPrefab.gameObject.SetActive(true);
			}
			else if (mTempCorners[0].y < mTournamentViewportPos.x)
			{
				t = mUserInfoMy.mPrefab.GetComponent<RectTransform>();
				t.pivot = new Vector2(0.5f, 0);
				t.anchorMin = new Vector2(0, 0);
				t.anchorMax = new Vector2(1, 0);
				t.anchoredPosition = new Vector2(0, 0);
				mUserInfoMy.mPrefab.gameObject.SetActive(true);
			}
			else
			{
				mUserInfoMy.mPrefab.gameObject.SetActive(false);
			}
		}

		//==========================================================================================

		public void OnCheckUsers()
		{
			CheckUserInfoMy();
			CheckUsers();
		}
		
		//==========================================================================================

		void CheckUsers()
		{
			// Works in two phases. While the timer is 0, it only shows the loading row and arms a
			// 1-second timer; once that has elapsed, it sends the request. Nothing happens while a
			// load runs or the timer is in the future.
			if (mIsUsersLoading || mCheckUsersTime > GameManager.sMilliseconds)
			{
				return;
			}
			
			if (mCheckUsersTime == 0)
			{
				if (mFirstUser == null)
				{
					// With an empty list, the timer is armed at the current time so the next
					// Update goes straight to the request phase.
					mCheckUsersTime = GameManager.sMilliseconds;
					return;
				}

				// check show loading bar
				RectTransform  t = mFirstUser.mPrefab.GetComponent<RectTransform>();
				// There are 10 world units of slack: the top row must be at least that far below
				// the viewport top, or the bottom row that far above the viewport bottom, before a
				// load is signalled.
				t.GetWorldCorners(mTempCorners);

				// FIRST
				if (!mIsFirstLoaded && mTempCorners[1].y < mTournamentViewportPos.y - 10)
				{
					mCheckUsersTime = GameManager.sMilliseconds + 1000;
					mLoadingPrefab.transform.SetAsFirstSibling();
					mLoadingPrefab.SetActive(true);
				}
				else
				{
					// LAST
					t = mLastUser.mPrefab.GetComponent<RectTransform>();
					t.GetWorldCorners(mTempCorners);
					if (!mIsLastLoaded && mTempCorners[0].y > mTournamentViewportPos.x + 10)
					{
						mCheckUsersTime = GameManager.sMilliseconds + 1000;
						mLoadingPrefab.transform.SetAsLastSibling();
						mLoadingPrefab.SetActive(true);
					}
				}
				return;
			}
			
			// Waits for the reorder queue to empty, because the first or last row's score is sent
			// with the request.
			if (mCheckUsers.Count > 0)
			{
				return;
			}
			
			// Resetting the timer to 0 makes the next check start again with the loading-row
			// phase.
			mCheckUsersTime = 0;
			// check load users
			if (mFirstUser == null)
			{
				mIsUsersLoading = true;
				if (UserInfoClient.sLobbyConnectionClient != null)
				{
					mIsFirstLoaded = true;
					// With an empty list, the first page is requested and the top end counts as
					// loaded.
					UserInfoClient.sLobbyConnectionClient.SendTournamentUsers(mTournamentId, -2, true);
				}
			}
			else
			{
				// FIRST
				RectTransform  t = mFirstUser.mPrefab.GetComponent<RectTransform>();
				t.GetWorldCorners(mTempCorners);
				if (!mIsFirstLoaded && mTempCorners[1].y < mTournamentViewportPos.y - 10)
				{
					mIsUsersLoading = true;
					mLoadingPrefab.transform.SetAsFirstSibling();
					mLoadingPrefab.SetActive(true);
					if (UserInfoClient.sLobbyConnectionClient != null)
					{
						// Rows above are requested using the top row's score with _isAsc false, so
						// they are prepended.
						UserInfoClient.sLobbyConnectionClient.SendTournamentUsers(mTournamentId, mFirstUser.mScore, false);
					}
				}
				else
				{
					// LAST
					t = mLastUser.mPrefab.GetComponent<RectTransform>();
					t.GetWorldCorners(mTempCorners);
					if (!mIsLastLoaded && mTempCorners[0].y > mTournamentViewportPos.x + 10)
					{
						mIsUsersLoading = true;
						mLoadingPrefab.transform.SetAsLastSibling();
						mLoadingPrefab.SetActive(true);
						if (UserInfoClient.sLobbyConnectionClient != null)
						{
							// Rows below are requested using the bottom row's score with _isAsc
							// true, so they are appended.
							UserInfoClient.sLobbyConnectionClient.SendTournamentUsers(mTournamentId, mLastUser.mScore, true);
						}
					}
					else
					{
						// Neither end needs more rows, so the loading row is hidden.
						mLoadingPrefab.SetActive(false);
					}
				}
			}
		}
		
		//==========================================================================================
		
		public void TournamentNotStarted()
		{
			// Ignored unless this tab is selected; it replaces the list with the error text in the
			// header.
			if (!mIsSelected)
			{
				return;
			}
			
			mScrollViewRoot.SetActive(false);
			mTournamentDesc.gameObject.SetActive(true);
			mTournamentDesc.text = LocalizeManager.GetText(EnumWordsId.ERROR_TOURNAMENT_NOT_START);
		}
		
		//==========================================================================================
		
		public void OnStartTournament()
		{
			UserInfoClient.Instance.TournamentStart();
		}

		//==========================================================================================
		
		public void OnMyClick()
		{
			if (mIsInTournament)
			{
				GuiManager.Instance.ProcessInput(false, EnumGuiId.LOADING);
				// Only flags the reset; Update performs it once no load is running and the queue
				// is empty.
				mResetParam = 1;
			}
		}

		//==========================================================================================
		
		public void OnTopClick()
		{
			if (mIsInTournament)
			{
				GuiManager.Instance.ProcessInput(false, EnumGuiId.LOADING);
				mResetParam = 2;
			}
		}

		//==========================================================================================
		
		public void OnUserInfo(GuiTournamentPrefab _prefab)
		{
			TournamentUserInfo  ui = _prefab.mUserInfo;
			// ignore myself
			if (ui.mUserId == UserInfoClient.Instance.mUserId)
			{
				return;
			}
			
			// A friend with a prefab opens the delete-friend page; anyone else is looked up
			// through the lobby, with the loading overlay shown.
			PlayerInfoClient  pic = UserInfoClient.Instance.GetFriend(ui.mUserId);
			if (pic != null && pic.mPrefab != null)
			{
				GuiPageAddDeleteFriend.Instance.SelectToDelete(GuiPageStatistic.Instance, pic.mPrefab);
				return;
			}

			if (UserInfoClient.sLobbyConnectionClient != null)
			{
				GuiManager.Instance.ProcessInput(false, EnumGuiId.LOADING);
				UserInfoClient.sLobbyConnectionClient.SendFindFriend(ui.mUserId);
			}
		}

		//==========================================================================================
	}
}
