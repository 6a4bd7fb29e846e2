/*
 * Teams group players for scoring. A paired team holds two seats two apart and adds their game
 * scores, and a single team wraps one player. Each team keeps a list of round scores.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DOMINO
{
    public abstract class Team
    {
        public List<RoundScore> mScoreHistory = new List<RoundScore>();

        public abstract void Init(GamePlayer[] _players, int _firstPlayerId);
        public abstract void Clear();
        public abstract int GetGameScore();
        public abstract GamePlayer GetPlayer(int _idInGame);
    }


    public sealed class TeamPaired : Team
    {
        public GamePlayer[] mPlayers = new GamePlayer[2];

        /// <summary>
        /// The partner is two seats on, so with four seats _firstPlayerId must be 0 or 1, giving
        /// seats 0 and 2 or seats 1 and 3.
        /// </summary>
        public sealed override void Init(GamePlayer[] _players, int _firstPlayerId)
        {
			mPlayers[1] = _players[_firstPlayerId+ 2];
			mPlayers[0] = _players[_firstPlayerId];			
        }

        public sealed override void Clear()
        {
            mPlayers[0] = null;
            mPlayers[1] = null;
        }

        public sealed override int GetGameScore()
        {
            return mPlayers[0].GetGameScore() + mPlayers[1].GetGameScore();
        }

        /// <summary>
        /// Any id other than the first member's returns the second member, even an id outside the
        /// team.
        /// </summary>
        public sealed override GamePlayer GetPlayer(int _idInGame)
        {
            return (mPlayers[0].mIdInGame == _idInGame) ? mPlayers[0] : mPlayers[1];
        }
    }

    public sealed class TeamSingle : Team
    {
        public GamePlayer mPlayer;

        public sealed override void Init(GamePlayer[] _players, int _firstPlayerId)
        {
			mPlayer = _players[_firstPlayerId];

        }

        public sealed override void Clear()
        {
            mPlayer = null;
		}


        public sealed override int GetGameScore()
        {
            return mPlayer.GetGameScore();
        }

        /// <summary>
        /// The id is ignored because the team has one player.
        /// </summary>
        public sealed override GamePlayer GetPlayer(int _idInGame)
        {
            return mPlayer;
        }
    }
}
