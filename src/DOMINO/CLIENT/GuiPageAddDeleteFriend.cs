/*
 * Shows one friend card in either add or delete mode and sends the user's choice back to the
 * friends page. SelectToAdd and SelectToDelete set the mode, show the matching button and fill the
 * card before base Select records the caller as the page to return to. Delete goes through a
 * confirmation dialog first. Add, confirmed delete and cancel all end in OnCancel, which returns
 * to that page.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
	public class GuiPageAddDeleteFriend : GuiPage
	{
		public static GuiPageAddDeleteFriend Instance = null;

		public FriendInfoPrefab mFriendPrefab;
		public GameObject mAddButton;
		public GameObject mDeleteButton;

		/// <summary>
		/// Picks the title returned by GetTitleText; SelectToAdd sets it and SelectToDelete clears
		/// it.
		/// </summary>
		private bool mIsToAdd;

		//---------------------------------------------------------------
		/// <summary>
		/// initialize at begin of game
		/// </summary>
		public override void Init()
		{
			Instance = this;
			// The card owns its own info object, so SelectToDelete copies the chosen friend's data
			// into it instead of sharing that friend's record.
			mFriendPrefab.mInfo = new PlayerInfoClient();
			base.Init();
		}

		public void SelectToAdd(GuiPage _prevPage)
		{
			mIsToAdd = true;
			mAddButton.SetActive(true);
			mDeleteButton.SetActive(false);
			mFriendPrefab.Init();
			GameManagerClientLobby.Instance.AddFriendWaitAvatar(mFriendPrefab);
			base.Select(_prevPage);
		}

		public void SelectToDelete(GuiPage _prevPage, FriendInfoPrefab _friend)
		{
			mIsToAdd = false;
			mDeleteButton.SetActive(true);
			mAddButton.SetActive(false);
			mFriendPrefab.mInfo.Init(_friend.mInfo);
			mFriendPrefab.Init();
			// A loaded avatar is reused directly, and so is the current sprite when avatar loading
			// is off; otherwise the card waits for its avatar.
			if (_friend.mIsAvatarLoaded || !OptionsClient.Instance.mLoadAvatars)
			{
				mFriendPrefab.SetAvatar(_friend.mAvatar.sprite);
			}
			else
			{
				GameManagerClientLobby.Instance.AddFriendWaitAvatar(mFriendPrefab);
			}
			base.Select(_prevPage);
		}

		public void OnDeleteFriendConfirm()
		{
			GuiPageOkCancel.Instance.Select(GuiPageFriends.Instance
				, EnumGuiId.DELETE_FRIEND_CONFIRM
				, OnDeleteFriend
				, OnCancel
				, EnumGuiId.DELETE
				, EnumGuiId.CANCEL);
			// The dialog returns to the friends page on its own, so this page is hidden instead of
			// being left open underneath it.
			Unselect(true);
		}

		private void OnDeleteFriend()
		{
			GuiPageFriends.Instance.OnDeleteFriend(mFriendPrefab.mInfo.mUserId);
			OnCancel();
		}

		public void OnAddFriend()
		{
			GuiPageFriends.Instance.OnAddFriend(mFriendPrefab);
			if (mPrevPage == GuiPageStatistic.Instance)
			{
				GuiPageStatistic.Instance.mIsNormalSelection = false;
			}
			OnCancel();
		}

		public void OnCancel()
		{
			if (mPrevPage == GuiPageStatistic.Instance)
			{
				GuiPageStatistic.Instance.mIsNormalSelection = false;
			}
			SelectPrevPage();
		}

		public sealed override EnumGuiId GetTitleText() { return mIsToAdd ? EnumGuiId.PAGE_ADD_FRIEND : EnumGuiId.PAGE_DELETE_FRIEND; }
	}
}
