/*
 * Russian one-on-one rules that bind two single-player teams, the matching pattern and two table
 * ends, and take all play and scoring from GameRules_KOZEL_TWO_TEAMS.
 */
using UnityEngine;
using UnityEngine.Networking;
using DOMINO;
using DOMINO.SERVER;
using DOMINO.SERVER.GAME_DOMINO;



namespace DOMINO
{
    public sealed class GameRules_KOZEL_RUS_1_VS_1 : GameRules_KOZEL_TWO_TEAMS
    {
        public GameRules_KOZEL_RUS_1_VS_1()
        {
            mTeams = new Team[2] { new TeamSingle(), new TeamSingle() };
            mPattern = GameManager.sGamePatterns[GAME_DOMINO_PATTERN.GAME_PATTERN_KOZEL_DOMINO_RUS_1_VS_1];
            mTableEnds = new int[2];
        }
    }
}
