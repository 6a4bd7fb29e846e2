/*
 * Level chips event: it is timed by UserInfoClient.mLevelChipsTime and uses LEVEL_CHIPS_READY as
 * its ready message.
 */
namespace DOMINO.CLIENT
{
    public class GuiEventLevelChips : GuiEventDay
    {
        protected sealed override int GetNeededTime()
        {
            return UserInfoClient.Instance.mLevelChipsTime;
        }
        protected sealed override EnumGuiId GetReadyMessage()
        {
            return EnumGuiId.LEVEL_CHIPS_READY;
        }

        /// <summary>
        /// The reward label is the level times five, so level 7 shows "35".
        /// </summary>
        protected sealed override string GetChipsCount()
        {
            return (UserInfoClient.Instance.mLevel * 5).ToString();
        }
    }
}
