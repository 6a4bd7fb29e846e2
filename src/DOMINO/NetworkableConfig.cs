/*
 * Shared constants for ports, limits, rewards and tournament tiers, plus helpers that build the
 * connection settings, the level score curve and star ratings from tournament thresholds.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace DOMINO
{
    public static class NetworkableConfig
    {
        public const int Version = 41;
        public const int ServerPortAddition = 1;
        public const int ServerPortLobby = 7000;
        public const int ServerPortScene = 8000;
        /// <summary>
        /// Each WebSocket port sits 500 times ServerPortAddition above its base port: 7500 for the
        /// lobby and 8500 for the scene.
        /// </summary>
        public const int ServerPortLobbyWebSocket = ServerPortLobby + ServerPortAddition * 500;
        public const int ServerPortGameWebSocket = ServerPortScene + ServerPortAddition * 500;

        public const string LobbyServerHost = "203.0.113.10";

        public const int GameDominoTypeCount = 8;
        public const int AvatarSize = 128;
        public const int GameDominoMaxTeamPlayerCount = 2;
        public const int MaxTimeZoneSeconds = 12 * 60 * 60;
        public const int DominoInHandMaxCount = 21;
        public const int DominoInDeckMaxCount = 28;
        public const int TimeBetweenRounds = 10000;
        public const int UserMinId = 100000;

        public const int DisconnectTimeout = 30000;

        /// <summary>
        /// Two teams of GameDominoMaxTeamPlayerCount players each, which gives four.
        /// </summary>
        public const int MaxPlayerCount = 2 * GameDominoMaxTeamPlayerCount;


        public const float LevelScorePenalty = 20;
        public const float LevelScoreWinner = 10;
        public const float LevelScoreLooser = 3;

        /// <summary>
        /// Fractions of a maximum score; SetupPrevTournament scales them into the four star
        /// thresholds.
        /// </summary>
        public static readonly float[] TournamentParams = new float[] { 0.3f, 0.55f, 0.75f, 0.9f };

        public const int GameCost = 100;
        public const int GameChipsReward = 200;
        public const int TournamentCost = 3000;

        public const float VipStarExpUp = 0.2f;

        public const int TournamentUsersPerTime = 10;
        public const float TournamentStartScoreParam = 1e-7f;
        public const int EventsCount = 11;

        public static ConnectionConfig GetConnectionConfig()
        {
            ConnectionConfig cc = new ConnectionConfig();

            // Channel ids follow the order of AddChannel, so the reliable sequenced channel is 0
            // and the unreliable one is 1; swapping these lines changes which id each sender must
            // use.
            cc.AddChannel(QosType.ReliableSequenced);
            cc.AddChannel(QosType.Unreliable);
            cc.DisconnectTimeout = DisconnectTimeout;

            return cc;
        }

        public static float GetNextLevelScore(int _curLevel)
        {
            // Grows with the square root of the level: level 4 gives 200, level 9 gives 300 and
            // level 0 gives 0.
            return 100 * Mathf.Sqrt(_curLevel);
        }

        public static void SetupPrevTournament(float _maxScore, ref float[] _TournamentParamsPrev)
        {
            // Fills the caller's array in place, so it must hold at least TournamentParams.Length
            // entries; a max score of 1000 gives 300, 550, 750 and 900.
            for(int i = 0; i < TournamentParams.Length; ++i)
            {
                _TournamentParamsPrev[i] = TournamentParams[i] * _maxScore;
            }
        }

        public static int GetTournamentStars(float _score, float[] _TournamentParamsPrev)
        {
            // A score below 1 always gets one star, whatever the thresholds are.
            if (_score < 1)
            {
                return 1;
            }

            if (_score < _TournamentParamsPrev[2])
            {
                if (_score < _TournamentParamsPrev[0])
                {
                    return 1;
                }
                return _score < _TournamentParamsPrev[1]? 2: 3;
            }

            // Each threshold crossed adds a star: with thresholds 300, 550, 750 and 900, a score
            // of 800 passes the third but not the fourth and gets 4.
            return _score < _TournamentParamsPrev[3] ? 4 : 5;
        }
    }
}
