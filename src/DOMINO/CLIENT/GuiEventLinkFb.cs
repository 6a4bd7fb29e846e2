/*
 * Event that rewards an account linked through Fb. It stays visible until IsRewardFb reports the
 * reward taken. GetNeededTime is 0 and IsInteractable is not overridden, so the row is enabled
 * once the relative clock is above zero. When enabled, the button reads GET if the account is
 * linked and SIGN if not. OnGet either sends the claim through the base or opens AUTHORIZATION and
 * starts SignAccount.
 */
namespace DOMINO.CLIENT
{
    public class GuiEventLinkFb : GuiEventDay
    {
        public sealed override bool IsNotVisible()
        {
            return UserInfoClient.Instance.IsRewardFb();
        }
        protected sealed override int GetNeededTime()
        {
            return 0;
        }
        protected sealed override EnumGuiId GetReadyMessage()
        {
            // Linked accounts get the ready message; unlinked ones get LINK_FB_ERROR.
            return (UserInfoClient.Instance.IsLinkWithFb()) ? EnumGuiId.LINK_WITH_FB_READY : EnumGuiId.LINK_FB_ERROR;
        }

        protected sealed override string GetChipsCount()
        {
            return "200";
        }
        protected sealed override void Setup(bool _isInteractable)
        {
            base.Setup(_isInteractable);
            if (_isInteractable)
            {
                mGetText.gameObject.SetActive(true);
                if (UserInfoClient.Instance.IsLinkWithFb())
                    mGetText.text = LocalizeManager.GetGuiText(EnumGuiId.GET);
                else
                    mGetText.text = LocalizeManager.GetGuiText(EnumGuiId.SIGN);
            }
            else
                mGetText.gameObject.SetActive(false);
        }
        public sealed override void OnGet()
        {
            if (UserInfoClient.Instance.IsLinkWithFb())
                base.OnGet();
            else
            {
                GuiManager.Instance.ProcessInput(false, EnumGuiId.AUTHORIZATION);
                GameManagerClientLobby.Instance.SignAccount();
            }
        }
    }
}
