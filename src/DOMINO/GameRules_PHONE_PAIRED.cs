/*
 * Sets up phone rules for two paired teams, using the PHONE_PAIRED pattern and four table end
 * slots.
 */
namespace DOMINO
{
    public sealed class GameRules_PHONE_PAIRED : GameRules_PHONE_TWO_TEAMS
    {
        public GameRules_PHONE_PAIRED()
        {
            mTeams = new TeamPaired[2]{ new TeamPaired(), new TeamPaired() };
            mPattern = GameManager.sGamePatterns[GAME_DOMINO_PATTERN_TYPE.PATTERN_GAME_PHONE_PAIRED];
            mTableEnds = new int[4];
        }
    }
}
