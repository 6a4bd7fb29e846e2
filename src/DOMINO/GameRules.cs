/*
 * Base for every rule set. It holds the table (one TableDomino per slot among 28, each built with
 * its index), the values of the open ends, the teams with their score history and the start
 * domino, and declares the play, scoring and game-end methods that subclasses implement. The three
 * ReadRoundEnd overloads move a round result through the system: one builds a command from a rules
 * object's latest history entry, one builds it from a network stream, and one applies a command to
 * this object's history and start domino.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using DOMINO.SERVER.GAME_DOMINO;
using DOMINO.CLIENT;



namespace DOMINO
{
    public abstract class GameRules : Identified
    {
        /// <summary>
        /// The array has 28 slots whatever the pattern's deck size.
        /// </summary>
        public TableDomino[] mTableDominos = new TableDomino[DominoPattern.sNumDomino28];
        public int[] mTableEnds;
        public int   mTableDominosCount    ;
        public int   mScoreHistoryCount;
        public int   mStartDominoValue1;
        public int   mStartDominoValue2;

        /// <summary>
        /// Four entries are enough for the four ends of the phone patterns.
        /// </summary>
        public int[] mEndCounts = new int[4];
        public Team[]    mTeams;
        public GamePattern mPattern;
        public int mFisherId;
        public GamePlayer mStartPlayer;

        // Deck
        protected DominoDeck mDeck = new DominoDeck();

        //------------------------------------------------------------------------------------------------------------------------
        public GameRules()
        {
            for (var i = 0; i < mTableDominos.Length; i++)
                mTableDominos[i] = new TableDomino(i);
        }

        //------------------------------------------------------------------------------------------------------------------------
        public abstract  void    Init                 (GamePlayer[] _players);
        public abstract  void    GameStart            (GamePlayer[] _players);
        /// <summary>
        /// Only the count is reset; the TableDomino objects in mTableDominos are kept for reuse.
        /// </summary>
        protected virtual  void  Init                 ()
        {
            mTableDominosCount = 0;
        }
        /// <summary>
        /// Does nothing in the base class; a subclass overrides it when it tracks per-player round
        /// scores.
        /// </summary>
        public         virtual  void AddRoundScore      (int        _playerId, int _score)
        {
        }
        public abstract void    GetRoundScore        (int _teamId, out int _recorded, out int _remembered);
        public abstract void    GetRoundEndScore     (int _teamId, out int _recorded, out int _remembered, out bool _isFish, int roundId = -1);

        public abstract bool    PlayerStep           (GamePlayer _player, int _value1, int _value2, int _endId, ref int _stepScore, out TableDomino _tableDomino, int _idInScene = 0);
        //------------------------------------------------------------------------------------------------------------------------

        public abstract long    GetPlayerStepTime    (GamePlayer _curPlayer);
        /// <summary>
        /// The base rules never declare a fish from the market.
        /// </summary>
        public virtual bool     CheckMarketFish      (bool[] _marketClefts)
        {
            return false;
        }

        //------------------------------------------------------------------------------------------------------------------------
        public abstract void    SetupStart           (GamePlayer _player, DominoPattern _startDomino);
        //------------------------------------------------------------------------------------------------------------------------
        protected int    GetFirstPlayerStepPressured    (GamePlayerServer _player, ref int _value1, ref int _value2)
        {
            // Picks the values of the first domino for a player. _value1 becomes the value the
            // player holds the most dominoes of. _value2 becomes the double of _value1 if the
            // player holds it; otherwise it becomes the paired value with the highest count.
            // Returns 0 on success, or -1 if no second value was found.
            var deck = _player.mDeck;
            var info = deck.mDominoInfo;

            var maxValue = 0;
            DominoInDeck di;
            var i = 0;
            for (; i < info.Length; i++)
            {
                di = info[i];
                if (di.mCount == 0)
                    continue;

                var count = di.mCount;
                // The strict comparison keeps the lowest value on ties. If the hand is empty,
                // _value1 keeps whatever the caller passed in.
                if (count > maxValue)
                {
                    _value1 = i;
                    maxValue = count;
                }
            }

            maxValue = 0;
            var pairs = info[_value1].mPairs;
            for (i = 0; i < pairs.Length; i++)
            {
                if (!pairs[i])
                    continue;
                // Once the loop reaches _value1's own column it takes the double and stops. This
                // happens even if a partner with a higher count was already chosen at a lower
                // index.
                if (i == _value1)
                {
                    _value2 = _value1;
                    break;
                }

                di = info[i];
                var count = di.mCount;
                if (count > maxValue)
                {
                    _value2 = i;
                    maxValue = count;
                }
            }

            // _value2 is only assigned inside the loop, so this check works only if the caller
            // passes a negative starting value.
            if (_value2 < 0)
            {
                Debug.LogError("!!! First step not found 1");
                return -1;
            }
            return 0;
        }

        //------------------------------------------------------------------------------------------------------------------------
        public void      ReadRoundEnd                  (GameRules _rules, DominoCommandRoundEnd _command)
        {
            // Reads the latest history entry, so mScoreHistoryCount must be at least 1.
            var id = _rules.mScoreHistoryCount - 1;

            _command.mTeamScore = new RoundScore[2] { new RoundScore(), new RoundScore() };
            _command.mIsFish = _command.mTeamScore[0].ReadRoundEnd(_rules.mTeams[0].mScoreHistory[id]);
            // The command counts as a fish if either team's entry reports one.
            _command.mIsFish |= _command.mTeamScore[1].ReadRoundEnd(_rules.mTeams[1].mScoreHistory[id]);

            _command.mStartDominoValue1 = _rules.mStartDominoValue1;
            _command.mStartDominoValue2 = _rules.mStartDominoValue2;
        }
        public void      ReadRoundEnd                  (NetworkReader _stream, DominoCommandRoundEnd _command)
        {
            _command.mTeamScore = new RoundScore[2] { new RoundScore(), new RoundScore() };
            // The read order must match the writer: team 0, team 1, then the two start values as
            // Int32.
            _command.mIsFish = _command.mTeamScore[0].ReadRoundEnd(_stream);
            _command.mIsFish |= _command.mTeamScore[1].ReadRoundEnd(_stream);

            _command.mStartDominoValue1 = _stream.ReadInt32();
            _command.mStartDominoValue2 = _stream.ReadInt32();
        }
        public void      ReadRoundEnd                  (DominoCommandRoundEnd _command)
        {
            mFisherId = _command.mFishPlayerId;

            // An entry already allocated at this index is overwritten in place, so the history
            // list can be longer than mScoreHistoryCount. Otherwise the command's own RoundScore
            // objects are appended, and the history then shares them with the command.
            if (mScoreHistoryCount < mTeams[0].mScoreHistory.Count)
            {
                mTeams[0].mScoreHistory[mScoreHistoryCount].ReadRoundEnd(_command.mTeamScore[0]);
                mTeams[1].mScoreHistory[mScoreHistoryCount].ReadRoundEnd(_command.mTeamScore[1]);
            }
            else
            {
                mTeams[0].mScoreHistory.Add(_command.mTeamScore[0]);
                mTeams[1].mScoreHistory.Add(_command.mTeamScore[1]);
            }
            // The count advances on both branches, so IsFirstRound becomes false after the first
            // applied round end.
            mScoreHistoryCount++;

            mStartDominoValue1 = _command.mStartDominoValue1;
            mStartDominoValue2 = _command.mStartDominoValue2;
        }

        //------------------------------------------------------------------------------------------------------------------------
        public virtual bool      HasRealCross         ()
        {
            // By default there is no cross on the table, and GetRealCross returns null.
            return false;
        }
        public virtual TableDomino GetRealCross()
        {
            return null;
        }

        //------------------------------------------------------------------------------------------------------------------------
        public abstract int     GetPlayerStep                (GamePlayerServer _player, GamePlayerServer[] _players, ref int _value1, ref int _value2);
        //------------------------------------------------------------------------------------------------------------------------

        public abstract bool    IsGameEnd                    ();
        //------------------------------------------------------------------------------------------------------------------------

        public abstract void    Read                         (NetworkReader _stream);
        public abstract bool    GetGameScore                 (GamePlayer _curPlayer, bool _isCannotStep = false);

        public abstract bool    GetDominoCanUsed           (GamePlayer _curPlayer, ref List<int> _dominoCanUsed);
        public abstract void    GetDominoCanUsedFirstStep  (GamePlayer _curPlayer, ref List<int> _dominoCanUsed);
        public abstract int     EndsCanUsed                (int _value1, int _value2);
        public abstract bool    IsDominoCanUsed            (int _value1, int _value2, int _dominoEndId);
        public abstract bool    IsWinner                   (int _id);

        public         bool     IsFirstRound               ()
        {
            return (mScoreHistoryCount == 0);
        }
        public         abstract bool       IsNeedEndCleft    ();
        public         abstract bool       StepEndCleftServer(DominoDeck _deck);
        public         abstract void       StepEndCleftClient(GamePlayer[] players);
        //------------------------------------------------------------------------------------------------------------------------
        public         abstract void       TableStep         (TableDomino _tableDomino);
        //------------------------------------------------------------------------------------------------------------------------

    }
}
