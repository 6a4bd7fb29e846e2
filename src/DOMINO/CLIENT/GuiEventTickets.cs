/*
 * Tickets event, hidden for VIP users, with the star count as its reward label and TICKETS_READY
 * as its ready message.
 */
namespace DOMINO.CLIENT
{
    public class GuiEventTickets : GuiEventDay
    {
        public sealed override bool IsNotVisible()
        {
            return UserInfoClient.Instance.IsVip();
        }
        /// <summary>
        /// Interactable only for a non-VIP user who has stars in the current tournament and whose
        /// mTicketsTime has passed. For example, 3 stars with a ticket time of 9000 and the clock
        /// at 8000 leave the row disabled with a 1000-second countdown.
        /// </summary>
        protected sealed override bool IsInteractable()
        {
            return (!UserInfoClient.Instance.IsVip()
                        && UserInfoClient.Instance.mTournamentStarsId == GameManager.sTournamentId
                        && UserInfoClient.Instance.mTournamentStars > 0
                        && GetNeededTime() < GameManager.sSecondsRelative);
        }
        /// <summary>
        /// Each ineligible case returns 0, so mTicketsTime only counts when the stars belong to the
        /// current tournament.
        /// </summary>
        protected sealed override int GetNeededTime()
        {
            if (UserInfoClient.Instance.IsVip())
                return 0;
            if (UserInfoClient.Instance.mTournamentStarsId != GameManager.sTournamentId)
                return 0;
            if (UserInfoClient.Instance.mTournamentStars == 0)
                return 0;
            return UserInfoClient.Instance.mTicketsTime;
        }
        protected sealed override EnumGuiId GetReadyMessage()
        {
            return EnumGuiId.TICKETS_READY;
        }
        protected sealed override string GetChipsCount()
        {
            return UserInfoClient.Instance.mTournamentStars.ToString();
        }
    }
}
