/*
 * Random-game chips event timed by UserInfoClient.mRandomGameChipsTime. Until a random game has
 * been played, the row asks the user to play. The button reads PLAY, the ready message is
 * RANDOM_PLAY, and OnGet switches the lobby to the GAMES page instead of sending a claim. After a
 * game is played, the button reads GET and OnGet claims through the base.
 */
namespace DOMINO.CLIENT
{
    public class GuiEventRandomGameChips : GuiEventDay
    {
        protected sealed override int GetNeededTime()
        {
            return UserInfoClient.Instance.mRandomGameChipsTime;
        }
        protected sealed override EnumGuiId GetReadyMessage()
        {
            return (UserInfoClient.Instance.IsRandomGamePlayed()) ? EnumGuiId.RANDOM_GAME_CHIPS_READY : EnumGuiId.RANDOM_PLAY;
        }
        protected sealed override string GetChipsCount()
        {
            return "100";
        }

        protected sealed override void Setup(bool _isInteractable)
        {
            base.Setup(_isInteractable);

            // When the row is not interactable, the base Setup has already hidden mGetText.
            if (_isInteractable)
            {
                mGetText.gameObject.SetActive(true);

                if (UserInfoClient.Instance.IsRandomGamePlayed())
                    mGetText.text = LocalizeManager.GetGuiText(EnumGuiId.GET);
                else
                    mGetText.text = LocalizeManager.GetGuiText(EnumGuiId.PLAY);
            }
        }
        public sealed override void OnGet()
        {
            if (UserInfoClient.Instance.IsRandomGamePlayed())
                base.OnGet();
            else
                GuiManager.Instance.SelectPage(EnumLobbyPage.GAMES);
        }
    }
}
