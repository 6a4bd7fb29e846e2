/*
 * European one-on-one Kozel rules with two single-player teams and two table ends. GameStart
 * chooses who leads each round, and CalcScore and CalcFishScore decide which side records points.
 * The start player is never changed in the middle of a round.
 */
using UnityEngine;
using UnityEngine.Networking;
using DOMINO;
using DOMINO.SERVER;
using DOMINO.SERVER.GAME_DOMINO;



namespace DOMINO
{
    public sealed class GameRules_KOZEL_EUR_1_VS_1 : GameRules_KOZEL_TWO_TEAMS
    {
        public GameRules_KOZEL_EUR_1_VS_1()
        {
            mTeams = new Team[2] {new TeamSingle(), new TeamSingle() };
            mPattern = GameManager.sGamePatterns[GAME_DOMINO_PATTERN.GAME_PATTERN_NO_KOZEL_DOMINO];
            mTableEnds = new int[2];
        }

        public sealed override void GameStart    (GamePlayer[] _players)
        {
            // The base GameStart runs first, then the start value is cleared to -1.
            base.GameStart(_players);

            mStartDominoValue1 = -1;

            // The first round picks a random player. Later rounds pass the lead to the seat after
            // the previous start player, so mStartPlayer must already have been set by an earlier
            // round.
            var playerId = (mScoreHistoryCount == 0) ? RandomGenerator.Range(0, mPattern.mNumPlayers) : mPattern.GetNextPlayerId(mStartPlayer.mIdInGame);
            mStartPlayer = _players[playerId];
        }

        protected sealed override void ChangeStartPlayer(RoundScore curScoreMy, RoundScore curScoreEnemy, GamePlayer _curPlayer)
        {
        }

        protected sealed override bool CalcScore(RoundScore prevScoreMy,
                                        RoundScore prevScoreEnemy,
                                        RoundScore curScoreMy,
                                        RoundScore curScoreEnemy,
                                        int scoreThisGameMy,
                                        int scoreThisGameEnemy)
        {
            // The side passed as "my" records both round scores together. For example, 12 and 20
            // record 32 for my side, and the enemy's remembered score is cleared.
            curScoreMy.ScoreRecord(prevScoreMy, scoreThisGameMy + scoreThisGameEnemy);
            curScoreEnemy.ScoreClearRemembered(prevScoreEnemy);
            return true;
        }

        protected sealed override bool CalcFishScore(RoundScore prevScoreMy,
                                        RoundScore prevScoreEnemy,
                                        RoundScore curScoreMy,
                                        RoundScore curScoreEnemy,
                                        int scoreThisGameMy,
                                        int scoreThisGameEnemy)
        {
            // On a fish, the side holding fewer points records the sum. For example, my 12 against
            // enemy 20 records 32 for my side.
            if (scoreThisGameEnemy > scoreThisGameMy)
            {
                curScoreMy.ScoreRecord(prevScoreMy, scoreThisGameEnemy + scoreThisGameMy);
                curScoreEnemy.ScoreClearRemembered(prevScoreEnemy);
                return true;
            }
            else if (scoreThisGameEnemy < scoreThisGameMy)
            {
                curScoreEnemy.ScoreRecord(prevScoreEnemy, scoreThisGameEnemy + scoreThisGameMy);
                curScoreMy.ScoreClearRemembered(prevScoreMy);
                return true;
            }

            // On a tie neither side records points, both remembered scores are cleared, and the
            // method returns false.
            curScoreEnemy.ScoreClearRemembered(prevScoreEnemy);
            curScoreMy.ScoreClearRemembered(prevScoreMy);
            return false;
        }

        public sealed override bool IsWinner(int _id)
        {
            // Compares the recorded scores of the latest round. Team 0 wins only if its score is
            // strictly greater, so a tie goes to id 1.
            if (mTeams[0].mScoreHistory[mScoreHistoryCount - 1].mScoreRecorded > mTeams[1].mScoreHistory[mScoreHistoryCount - 1].mScoreRecorded)
                return _id == 0;
            return _id == 1;
        }
    }
}
