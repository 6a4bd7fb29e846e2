/*
 * Russian paired rules that bind two teams of two, the matching pattern and two table ends, and
 * take all play and scoring from GameRules_KOZEL_TWO_TEAMS.
 */
using UnityEngine;
using UnityEngine.Networking;
using DOMINO;
using DOMINO.SERVER;
using DOMINO.SERVER.GAME_DOMINO;
using DOMINO.CLIENT;



namespace DOMINO
{
    public sealed class GameRules_KOZEL_RUS_PAIRED : GameRules_KOZEL_TWO_TEAMS
    {
        public GameRules_KOZEL_RUS_PAIRED()
        {
            mTeams = new Team[2] { new TeamPaired(), new TeamPaired() };
            mPattern = GameManager.sGamePatterns[GAME_DOMINO_PATTERN.GAME_PATTERN_KOZEL_DOMINO_RUS_PAIRED];
            mTableEnds = new int[2];
        }
    }
}
