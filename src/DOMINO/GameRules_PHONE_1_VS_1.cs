/*
 * Sets up phone rules for two single-player teams, using the PHONE_1_VS_1 pattern and four table
 * end slots.
 */
namespace DOMINO
{
    public sealed class GameRules_PHONE_1_VS_1 : GameRules_PHONE_TWO_TEAMS
    {
        public GameRules_PHONE_1_VS_1()
        {
            mTeams = new TeamSingle[2]{ new TeamSingle(), new TeamSingle() };
            mPattern = GameManager.sGamePatterns[GAME_DOMINO_PATTERN_TYPE.PATTERN_GAME_PHONE_1_VS_1];
            mTableEnds = new int[4];
        }
    }
}
