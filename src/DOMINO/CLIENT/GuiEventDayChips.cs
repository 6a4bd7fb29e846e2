/*
 * Daily chips event: its availability comes from UserInfoClient.mDayChipsTime, its ready message
 * is DAY_CHIPS_READY, and its reward label is fixed at "100".
 */
namespace DOMINO.CLIENT
{
    public class GuiEventDayChips : GuiEventDay
    {
        protected sealed override int GetNeededTime()
        {
            return UserInfoClient.Instance.mDayChipsTime;
        }
        protected sealed override EnumGuiId GetReadyMessage()
        {
            return EnumGuiId.DAY_CHIPS_READY;
        }
        protected sealed override string GetChipsCount()
        {
            return "100";
        }
    }
}
