/*
 * Shows one player's seat: an avatar panel and an info panel that slide between hide and show
 * positions, a progress bar and a friend button. Hover (OnInfo) and selection (Select/Unselect)
 * only set flags and end times, and Update moves the panels each frame from them. Leaving the
 * pointer hides the info panel one second later, and hovering again within that time cancels the
 * hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DOMINO.CLIENT
{
	public class GuiPlayer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public RectTransform		mAvatarRoot;
		public GuiProgressBar		mProgressBar;
		public GuiPlayerMessage		mMessage;
		public FriendInfoPrefab		mPlayerInfo;
		public GameObject			mFriendButton;
		
		// animation
		public Vector2				mAvatarHidePos;
		public Vector2				mAvatarShowPos;
		public float				mAvatarAnimateTime;

		public Vector2				mInfoHidePos;
		public Vector2				mInfoShowPos;
		public float				mInfoAnimateTime;
		
		public GameObject			mLevelBg;

		/// <summary>
		/// mIsSelected is set by Select and keeps the avatar shown; mIsInfo is set by hover and
		/// shows the info panel.
		/// </summary>
		bool						mIsSelected;
		bool						mIsInfo;
		/// <summary>
		/// End times of running animations in GameManager.sSeconds; 0 means none is running.
		/// </summary>
		float						mInfoTime;
		float						mAvatarTime;
		/// <summary>
		/// GameManager.sMilliseconds time at which the hover info hides; 0 means no hide is
		/// pending.
		/// </summary>
		long						mInfoHideTime;
		
		RectTransform				mPlayerInfoRoot;

		//==========================================================================================

		public void Init(PlayerInfoClient _info, bool _isFriend, bool _isNotLoadAvatar)
		{
			// Both panels start at their hidden positions, with all timers cleared.
			if (mAvatarRoot != null)
			{
				mAvatarRoot.anchoredPosition = mAvatarHidePos;
			}

			mMessage.Close();
			gameObject.SetActive(true);

			if (mPlayerInfo != null)
			{
				InitPrefab(_info, _isFriend, _isNotLoadAvatar);
				mPlayerInfoRoot = mPlayerInfo.GetComponent<RectTransform>();
				mPlayerInfoRoot.anchoredPosition = mInfoHidePos;
			}

			mIsSelected = false;
			mIsInfo = false;
			mInfoHideTime = 0;
			mInfoTime = 0;
			mAvatarTime = 0;

			if (mLevelBg != null)
			{
				mLevelBg.SetActive(false);
			}
		}
		
		//==========================================================================================

		public void InitPrefab(PlayerInfoClient _info, bool _isFriend, bool _isNotLoadAvatar)
		{
			// The friend button is shown only for players who are not friends.
			mFriendButton.SetActive(!_isFriend);
			mPlayerInfo.Init(_info);
		}

		//==========================================================================================
		
		public void OnFriendsLoaded(bool _isFriend)
		{
			if (mFriendButton != null)
			{
				mFriendButton.SetActive(!_isFriend);
			}
		}

		//==========================================================================================

		public void SetupOnline(bool _isOnline)
		{
			if (mPlayerInfo == null)
			{
				return;
			}
			
			mPlayerInfo.SetupOnline(_isOnline);
		}

		//==========================================================================================
		
		public void AddToFriend()
		{
			if (mFriendButton != null)
			{
				mFriendButton.SetActive(false);
			}

			GuiPageFriends.Instance.AddFriend(mPlayerInfo, false);
		}
		
		//==========================================================================================
		
		public void OnPointerEnter(PointerEventData eventData)
		{
			OnInfo(true);
		}
		
		//==========================================================================================
		
		public void OnPointerExit(PointerEventData eventData)
		{
			OnInfo(false);
		}
		
		//==========================================================================================
		
		public void OnInfo(bool _isShow)
		{
			if (mAvatarRoot == null)
			{
				return;
			}

			if (_isShow)
			{
				// Hovering again cancels a pending hide.
				mInfoHideTime = 0;
				if (!mIsInfo)
				{
					// A selected player's avatar is already shown, so only the info panel
					// animates.
					if (!mIsSelected)
					{
						// The level background appears only for ids above
						// NetworkableConfig.UserMinId with a level above 0.
						if (mPlayerInfo != null && mPlayerInfo.mInfo.mUserId > NetworkableConfig.UserMinId && mPlayerInfo.mInfo.mLevel > 0)
						{
							mLevelBg.SetActive(true);
						}
						mAvatarTime = GameManager.sSeconds + mAvatarAnimateTime;
					}
					mIsInfo = true;
					mInfoTime = GameManager.sSeconds + mInfoAnimateTime;
				}
			}
			else
			{
				// The hide is delayed by 1000 ms rather than happening at once.
				mInfoHideTime = GameManager.sMilliseconds + 1000;
			}
		}

		//==========================================================================================

		void Update()
		{
			// The direction is read from mIsSelected and mIsInfo each frame, not stored when the
			// animation starts.
			if (mAvatarTime > 0)
			{
				if (mAvatarTime < GameManager.sSeconds)
				{
					if (mIsSelected || mIsInfo)
					{
						mAvatarRoot.anchoredPosition = mAvatarShowPos;
					}
					else
					{
						mLevelBg.SetActive(false);
						mAvatarRoot.anchoredPosition = mAvatarHidePos;
					}
					
					mAvatarTime = 0;
				}
				else
				{
					// delta is the seconds left, used as the Lerp factor (clamped to 0..1). With
					// 0.4 s left while showing, the avatar sits 40% of the way from show toward
					// hide and reaches show at 0.
					float  delta	= mAvatarTime - GameManager.sSeconds;
					mAvatarRoot.anchoredPosition = (mIsSelected || mIsInfo) ? Vector2.Lerp(mAvatarShowPos, mAvatarHidePos, delta) : 
																	 	   	  Vector2.Lerp(mAvatarHidePos, mAvatarShowPos, delta);
				}
			}
			if (mInfoTime > 0)
			{
				if (mInfoTime < GameManager.sSeconds)
				{
					mPlayerInfoRoot.anchoredPosition = mIsInfo ? mInfoShowPos : mInfoHidePos;
					
					mInfoTime = 0;
				}
				else
				{
					float  delta	= mInfoTime - GameManager.sSeconds;
					mPlayerInfoRoot.anchoredPosition = mIsInfo ? Vector2.Lerp(mInfoShowPos, mInfoHidePos, delta) : 
																 Vector2.Lerp(mInfoHidePos, mInfoShowPos, delta);
				}
			}
			
			// The delayed hide: the info panel slides back, and the avatar does too unless the
			// player is selected.
			if (mInfoHideTime > 0 && mInfoHideTime < GameManager.sMilliseconds)
			{
				mIsInfo = false;
				mInfoTime = GameManager.sSeconds + mInfoAnimateTime;
				mInfoHideTime = 0;
				
				if (!mIsSelected)
				{
					mAvatarTime = GameManager.sSeconds + mAvatarAnimateTime;
				}
			}
		}
		
		//==========================================================================================

		public void Unselect()
		{
			mIsSelected = false;
			// The avatar stays shown while hover info is open; otherwise it animates back.
			if (mAvatarRoot != null && !mIsInfo)
			{
				mAvatarTime = GameManager.sSeconds + mAvatarAnimateTime;
			}

			mProgressBar.Hide();
		}

		//==========================================================================================

		public void Select(DominoCommand _command)
		{
			mIsSelected = true;
			if (mAvatarRoot != null && !mIsInfo)
			{
				if (mPlayerInfo != null && mPlayerInfo.mInfo.mUserId > NetworkableConfig.UserMinId && mPlayerInfo.mInfo.mLevel > 0)
				{
					mLevelBg.SetActive(true);
				}
				mAvatarTime = GameManager.sSeconds + mAvatarAnimateTime;
			}

			// With a command, AfterSelectionCoroutine calls CommandFinish on it one second later.
			if (_command != null)
			{
				StartCoroutine(AfterSelectionCoroutine(_command));
			}
		}
		
		//==========================================================================================

		IEnumerator AfterSelectionCoroutine(DominoCommand _command)
		{
			yield return new WaitForSeconds(1.0f);
			
			GameDominoClient.Instance.CommandFinish(_command);
		}
		
		//==========================================================================================

		public bool StepPrepare(DominoCommand _command, long playerTime = 0, bool _isRealSelect = true)
		{
			// Returns false only when a real selection has a positive playerTime and so hands the
			// command to the delayed finish. Example: StepPrepare(cmd, 15) returns false, while
			// StepPrepare(cmd) and StepPrepare(cmd, 15, false) return true.
			if (_isRealSelect)
			{
				if (playerTime > 0)
				{
					Select(_command);
					_isRealSelect = false;
				}
				else
				{
					Select(null);
				}
			}
			else
			{
				_isRealSelect = true;
			}

			// The progress bar appears only for a positive time and when not offline.
			if (playerTime > 0 && !GameManagerClientLobby.sIsOffline)
			{
				mProgressBar.Show(playerTime, EnumGuiId.SECONDS);
			}
			else
			{
				mProgressBar.Hide();
			}
			
			return _isRealSelect;
		}

		//==========================================================================================
	}
}
