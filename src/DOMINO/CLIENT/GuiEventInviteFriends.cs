/*
 * Friend-invite event row built on GuiEventDay. IsInteractable always returns false and
 * GetNeededTime returns 0, so Select always applies the disabled setup and a reset
 * UpdateUnselected reports false. GetReadyMessage returns COUNT, so no ready panel is shown, and
 * OnGet does nothing. When the row is enabled, Setup uses HasReward to choose GET or INVITE as the
 * button text; otherwise it hides that text.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public class GuiEventInviteFriends : GuiEventDay
    {
        bool mIsCheck;
        int mSocialsFriendsCount;

        protected sealed override bool IsInteractable() { return false; }
        protected sealed override int GetNeededTime() { return 0; }
        protected sealed override EnumGuiId GetReadyMessage() { return EnumGuiId.COUNT; }

        bool HasReward() { return false; }

        protected sealed override string GetChipsCount() { return "х100"; }

        void CheckFriends()
        {
        }
        public void OnSocialFriends(int _count)
        {
            if (_count > 50)
                _count = 50;
        }
        /// <summary>
        /// On reset, mIsCheck is cleared before CheckFriends and the base check run.
        /// </summary>
        public sealed override bool UpdateUnselected(bool _isReset)
        {
            if (_isReset) mIsCheck = false;
            CheckFriends();
            return base.UpdateUnselected(_isReset);
        }

        protected sealed override void Setup(bool _isInteractable)
        {
            base.Setup(_isInteractable);
            CheckFriends();
            if (_isInteractable)
            {
                mGetText.gameObject.SetActive(true);
                if (HasReward())
                    mGetText.text = LocalizeManager.GetGuiText(EnumGuiId.GET);
                else
                    mGetText.text = LocalizeManager.GetGuiText(EnumGuiId.INVITE);
            }
            else
                mGetText.gameObject.SetActive(false);
        }

        public sealed override void OnGet() { }
    }
}
