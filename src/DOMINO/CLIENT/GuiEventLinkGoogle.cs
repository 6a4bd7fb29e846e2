/*
 * Event that rewards an account linked with Google, hidden once IsRewardGoogle reports the reward
 * taken. IsInteractable always returns true, so the row is enabled on every Select regardless of
 * time. The button text is GET when the account is linked and SIGN when it is not. When linked,
 * OnGet sends the claim through the base; otherwise it opens AUTHORIZATION and starts SignAccount.
 */
namespace DOMINO.CLIENT
{
    public class GuiEventLinkGoogle : GuiEventDay
    {
        protected sealed override bool IsInteractable()
        {
            return true;
        }

        public sealed override bool IsNotVisible()
        {
            return UserInfoClient.Instance.IsRewardGoogle();
        }
        protected sealed override int GetNeededTime()
        {
            return 0;
        }
        protected sealed override EnumGuiId GetReadyMessage()
        {
            // Unlinked accounts get LINK_GOOGLE_ERROR as their ready message.
            return (UserInfoClient.Instance.IsLinkWithGoogle()) ? EnumGuiId.LINK_WITH_GOOGLE_READY : EnumGuiId.LINK_GOOGLE_ERROR;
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

                if (UserInfoClient.Instance.IsLinkWithGoogle())
                    mGetText.text = LocalizeManager.GetGuiText(EnumGuiId.GET);
                else
                    mGetText.text = LocalizeManager.GetGuiText(EnumGuiId.SIGN);
            }
            else
                mGetText.gameObject.SetActive(false);
        }

        public sealed override void OnGet()
        {
            if (UserInfoClient.Instance.IsLinkWithGoogle())
                base.OnGet();
            else
            {
                GuiManager.Instance.ProcessInput(false, EnumGuiId.AUTHORIZATION);
                GameManagerClientLobby.Instance.SignAccount();
            }
        }
    }
}
