/*
 * Shows the player's account page: level progress, user id, which social accounts are linked, the
 * invite-only-from-friends toggle and the language choice. It also links to sign-in, account
 * change, the guest account, the report page, the Play Market and the user agreement. Select pulls
 * every value from the shared UserInfoClient instance. Unselect pushes the invite toggle back to
 * the lobby connection only when it has changed. A language switch takes two steps: OnLanguage
 * records the pick and opens a confirmation, and that page's OK or Cancel callback either commits
 * the pick or restores the dropdown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    //===================================================================================
    public class GuiPageProfile : GuiPage
    {
        /// <summary>
        /// Set by Init so other pages can reach this page; it holds the most recently initialized
        /// instance.
        /// </summary>
        public static GuiPageProfile Instance;

        public Text mUserId;

        public GameObject mSignButton;
        public GameObject mChangeButton;

        public GameObject mGuestButton;

        public Text mGoogleText;
        public Text mVkText;
        public Text mOkText;
        public Text mFbText;
        public GameObject mGuestRoot;

        public Toggle mIsInviteOnlyFromFriends;

        public Dropdown mLanguageDD;
        /// <summary>
        /// Dropdown index i maps to mLanguageIds[i], so the dropdown options must keep this order:
        /// index 0 is Russian and index 1 is English.
        /// </summary>
        private SystemLanguage[] mLanguageIds = new SystemLanguage[] { SystemLanguage.Russian, SystemLanguage.English };
        /// <summary>
        /// Index picked in the dropdown that is still waiting for confirmation.
        /// </summary>
        private int mCurLanguageId;
        /// <summary>
        /// Index of the last confirmed language; a cancelled change rolls the dropdown back to it.
        /// </summary>
        private int mLastLanguageId;

        public Slider mLevelScoreSlider;
        public Text mLevelScoreInfo;

        [Tooltip("Закладка общих настроек игры.")]
        public GuiTabOptions mTabOptions;

        //-----------------------------------------------------------------------------------
        public GuiPageProfile()
        {
        }

        //-----------------------------------------------------------------------------------
        public sealed override EnumGuiId GetTitleText()
        {
            return EnumGuiId.PAGE_PROFILE;
        }

        //-----------------------------------------------------------------------------------
        public override void Init()
        {
            Instance = this;

            // Matches the active language to its dropdown index. If the language is not in
            // mLanguageIds, the dropdown keeps its value and both index fields stay at 0.
            for (int i = 0; i < mLanguageIds.Length; i++)
            {
                if (mLanguageIds[i] == LocalizeManager.sLanguage)
                {
                    mLanguageDD.value = i;
                    mCurLanguageId = i;
                    mLastLanguageId = i;
                }
            }

            base.Init();
        }

        //-----------------------------------------------------------------------------------
        public sealed override void Select(GuiPage _prevPage)
        {
            mTabOptions.Select();

            // maxValue is set before value because a Slider clamps value to its range; in the
            // other order, a score above the old maximum would be cut.
            mLevelScoreSlider.maxValue = UserInfoClient.Instance.mNextLevelScore;
            mLevelScoreSlider.value = UserInfoClient.Instance.mLevelScore;
            // Shows progress as score/next, with the score cast to int so that no fraction
            // appears; for example, 150 and 400 give 150/400.
            mLevelScoreInfo.text = (int)UserInfoClient.Instance.mLevelScore + "/" +
                UserInfoClient.Instance.mNextLevelScore;

            mUserId.text = UserInfoClient.Instance.mUserId.ToString();

            // Rebuilds the linked-account rows and the sign, change and guest buttons from the
            // same user info.
            OnSigned();

            // Reloaded from user info on each opening, so a change that was never sent on an
            // earlier visit is discarded here.
            mIsInviteOnlyFromFriends.isOn = UserInfoClient.Instance.mIsInviteOnlyFromFriends;
            
            base.Select(_prevPage);
        }

        //-----------------------------------------------------------------------------------
        public sealed override void Unselect(bool _isRealUnselect)
        {
            mTabOptions.Unselect();

            // Checked before base.Unselect, while the page still counts as open. The change is
            // sent only when the toggle differs from the stored value and a lobby connection
            // exists. The stored value is updated only after sending, so without a connection the
            // toggle falls back to the old value on the next Select.
            if (mIsSelected && mIsInviteOnlyFromFriends.isOn != UserInfoClient.Instance.mIsInviteOnlyFromFriends &&
                UserInfoClient.sLobbyConnectionClient != null)
            {
                UserInfoClient.sLobbyConnectionClient.SendInviteFromFriends(mIsInviteOnlyFromFriends.isOn);
                UserInfoClient.Instance.mIsInviteOnlyFromFriends = mIsInviteOnlyFromFriends.isOn;
            }

            base.Unselect(_isRealUnselect);
        }

        //-----------------------------------------------------------------------------------
        public void OnChange()
        {
            GameManagerClientLobby.Instance.ChangeAccount();
        }

        //-----------------------------------------------------------------------------------
        public void OnGuest()
        {
            // Input is blocked with the authorization message before the manager starts the
            // guest-account switch.
            GuiManager.Instance.ProcessInput(false, EnumGuiId.AUTHORIZATION);
            GameManagerClientLobby.Instance.OnGuestAccount();
        }

        //-----------------------------------------------------------------------------------
        public void OnComment()
        {
            GuiManager.Instance.GotoPlayMarket();
        }

        //-----------------------------------------------------------------------------------
        public void OnReport()
        {
            // Passes this page as the previous page, so the report page's Cancel and AllOk return
            // here.
            GuiPageSendReport.Instance.Select(this);
        }

        //-----------------------------------------------------------------------------------
        public void OnUserAgreement()
        {
            string agreement = LocalizeManager.LoadUserAgreement();
            // Nothing opens when the agreement text cannot be loaded or is empty.
            if (string.IsNullOrEmpty(agreement))
                return;

            GuiPageOk.Instance.Select(this, agreement, null, EnumGuiId.OK, EnumGuiId.CONFIRMATION, false);
        }

        //-----------------------------------------------------------------------------------
        public void OnSign()
        {
            // Input is blocked with the authorization message before the manager starts sign-in.
            GuiManager.Instance.ProcessInput(false, EnumGuiId.AUTHORIZATION);
            GameManagerClientLobby.Instance.SignAccount();
        }

        //-----------------------------------------------------------------------------------
        public void OnSigned()
        {
            // Stays true only if none of the four providers is linked, which is when the guest
            // block is shown.
            bool isGuest = true;

            if (UserInfoClient.Instance.IsLinkWithGoogle())
            {
                mGoogleText.gameObject.SetActive(true);
                mGoogleText.text = UserInfoClient.Instance.mEmail;
                isGuest = false;
            }
            else
            {
                mGoogleText.gameObject.SetActive(false);
            }

            if (UserInfoClient.Instance.IsLinkWithVk())
            {
                mVkText.gameObject.SetActive(true);
                mVkText.text = UserInfoClient.Instance.mIdVk.ToString();
                isGuest = false;
            }
            else
            {
                mVkText.gameObject.SetActive(false);
            }

            if (UserInfoClient.Instance.IsLinkWithOk())
            {
                mOkText.gameObject.SetActive(true);
                mOkText.text = UserInfoClient.Instance.mIdOk.ToString();
                isGuest = false;
            }
            else
            {
                mOkText.gameObject.SetActive(false);
            }

            if (UserInfoClient.Instance.IsLinkWithFb())
            {
                mFbText.gameObject.SetActive(true);
                mFbText.text = UserInfoClient.Instance.mIdFb.ToString();
                isGuest = false;
            }
            else
            {
                mFbText.gameObject.SetActive(false);
            }

            mGuestRoot.SetActive(isGuest);

            // The sign button stays visible until all four providers are linked; a single missing
            // link keeps it visible.
            mSignButton.SetActive(!(UserInfoClient.Instance.IsLinkWithGoogle() &&
                UserInfoClient.Instance.IsLinkWithVk() &&
                UserInfoClient.Instance.IsLinkWithOk() &&
                UserInfoClient.Instance.IsLinkWithFb()));
            mChangeButton.SetActive(true);
            mLanguageDD.gameObject.SetActive(true);

            // Shown only when the player is linked through at least one provider and a guest
            // account also exists.
            mGuestButton.SetActive(!isGuest && UserInfoClient.Instance.HasGuestAccount());
        }

        //-----------------------------------------------------------------------------------
		public void OnLanguage(int _langId)
        {
            // Choosing the language already in use does nothing, so no confirmation appears.
            if (mLanguageIds[_langId] == LocalizeManager.sLanguage)
                return;

            // Only the pending index changes here; the language itself changes in OnLanguageChange
            // after confirmation.
            mCurLanguageId = _langId;
            GuiPageOkCancel.Instance.Select(this, EnumGuiId.LANGUAGE_CHANGE,
                OnLanguageChange, OnLanguageChangeCancel,
                EnumGuiId.OK, EnumGuiId.CANCEL, null, false);
        }

        //-----------------------------------------------------------------------------------
        private void OnLanguageChange()
        {
            // Commits the pending index, so a later cancel restores this language.
            mLastLanguageId = mCurLanguageId;
            GameManagerClientLobby.Instance.OnLanguageChange(mLanguageIds[mCurLanguageId]);
        }

        //-----------------------------------------------------------------------------------
        private void OnLanguageChangeCancel()
        {
            // RefreshShownValue updates the dropdown caption to the restored option; the page is
            // then selected again to leave the confirmation page.
            mLanguageDD.value = mLastLanguageId;
            mLanguageDD.RefreshShownValue();
            mCurLanguageId = mLastLanguageId;
            GuiManager.Instance.SelectPage(this);
        }
    }
}
