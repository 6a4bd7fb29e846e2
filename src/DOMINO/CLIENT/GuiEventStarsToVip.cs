/*
 * Exchange of tournament stars for VIP; the row is hidden for VIP users. It is interactable only
 * for a non-VIP user holding exactly 5 stars whose star id matches the current
 * GameManager.sTournamentId. Because GetNeededTime returns 0, no countdown gates it. Setup copies
 * that state onto mRewardVipButton.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiEventStarsToVip : GuiEventDay
    {
        public Button mRewardVipButton;

        protected sealed override bool IsInteractable()
        {
            return (!UserInfoClient.Instance.IsVip() && UserInfoClient.Instance.mTournamentStars == 5 && UserInfoClient.Instance.mTournamentStarsId == GameManager.sTournamentId);
        }

        public sealed override bool IsNotVisible()
        {
            return UserInfoClient.Instance.IsVip();
        }
        protected sealed override int GetNeededTime()
        {
            return 0;
        }
        protected sealed override EnumGuiId GetReadyMessage()
        {
            return EnumGuiId.STARS_TO_VIP_READY;
        }

        protected sealed override string GetChipsCount()
        {
            return string.Empty;
        }

        protected sealed override void Setup(bool _isInteractable)
        {
            base.Setup(_isInteractable);

            if (_isInteractable)
                mRewardVipButton.interactable = true;
            else
                mRewardVipButton.interactable = false;

        }

        /// <summary>
        /// Opens an OK/Cancel page with STARS_TO_VIP_PROMPT and the EXCHANGE and CANCEL buttons.
        /// OnGet runs only on confirm, and cancel has no callback.
        /// </summary>
        public void OnChange()
        {
            GuiPageOkCancel.Instance.Select(GuiPageEvents.Instance, EnumGuiId.STARS_TO_VIP_PROMPT, OnGet, null, EnumGuiId.EXCHANGE, EnumGuiId.CANCEL);
        }

    }
}
