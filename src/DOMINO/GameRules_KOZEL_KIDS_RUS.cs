/*
 * Kids Russian rules with two single-player teams and two table ends. IsGameEnd always returns
 * true, so the game is over whenever it is checked; play and scoring come from
 * GameRules_KOZEL_TWO_TEAMS.
 */
using UnityEngine;
using UnityEngine.Networking;
using DOMINO;
using DOMINO.SERVER;
using DOMINO.SERVER.GAME_DOMINO;



namespace DOMINO
{
    public sealed class GameRules_KOZEL_KIDS_RUS : GameRules_KOZEL_TWO_TEAMS
    {
        public GameRules_KOZEL_KIDS_RUS()
        {
            mTeams = new Team[2] {new TeamSingle(), new TeamSingle() };
            mPattern = GameManager.sGamePatterns[GAME_DOMINO_PATTERN.GAME_PATTERN_KOZEL_KIDS_RUS];
            mTableEnds = new int[2];
        }
        public sealed override bool IsGameEnd()
        {
            return true;
        }
    }
}
