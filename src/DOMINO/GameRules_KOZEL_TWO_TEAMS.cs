/*
 * Runs the two-team Kozel round logic on top of GameRules. It keeps the two open table ends and a
 * table deck of every domino played, per-end attachment counts, the seat in mFisherId, and each
 * team's round score history. A round begins with GameStart. Moves are then applied with
 * PlayerStep, or with TableStep when replaying dominoes already placed, and GetPlayerStep computes
 * a move for a seat. When mFisherId is set, the StepEndCleft methods move the doubles of the end
 * values onto the table. GetGameScore then adds a round to both histories, and IsGameEnd and
 * IsWinner read its latest entry; seats 0 and 2 form team 0, and seats 1 and 3 form team 1.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace DOMINO
{
    /// <summary>
    /// mTableEnds slots 0 and 1 hold the open end values, with -1 in slot 0 meaning an empty table;
    /// mEndCounts counts the dominoes attached at each end after the opening one.
    /// </summary>
    public abstract class GameRules_KOZEL_TWO_TEAMS : GameRules
    {

        protected GameRules_KOZEL_TWO_TEAMS()
        {

        }

        /// <summary>
        /// Base Init runs first, then each team takes its members from _players by team index; a
        /// zero history count makes the next GameStart reload the pattern's start domino.
        /// </summary>
        public override sealed void Init(GamePlayer[] _players)
        {
            Init();
            mStartPlayer = null;
            mTeams[0].Init(_players, 0);
            mTeams[1].Init(_players, 1);

            mScoreHistoryCount = 0;
        }

        /// <summary>
        /// Same reset as Init but without base Init or re-reading players, so the next round writes
        /// score history from index 0 again.
        /// </summary>
        public override sealed void Clear()
        {
            mStartPlayer = null;
            mTeams[0].Clear();
            mTeams[1].Clear();
            mScoreHistoryCount = 0;
        }

        public override void GameStart(GamePlayer[] _players)
        {
            // Only the first round takes the pattern's start domino; later rounds keep what
            // SetupStart or ChangeStartPlayer left.
            if (mScoreHistoryCount == 0)
            {
                mStartDominoValue1 = mPattern.mStartDominoValue1;
                mStartDominoValue2 = mPattern.mStartDominoValue2;
            }

            // -1 means no seat is flagged.
            mFisherId = -1;

            // Every method detects an empty table by a negative value in end 0.
            mTableEnds[0] = -1;
            mTableEnds[1] = -1;

            mEndCounts[0] = 0;
            mEndCounts[1] = 0;
            mEndCounts[2] = 0;
            mEndCounts[3] = 0;

            // mDeck here is the table's deck, counting every domino placed this round.
            mDeck.GameStart();
            mTableDominosCount = 0;
        }

        /// <summary>
        /// Returns the step time by how many held dominoes fit: two or more gets the several-option
        /// time, exactly one the single-option time, none gets 0. Example: ends 2 and 5, one held 2
        /// and one held 5 gives count 2, so several. On an empty table a fixed start domino gives
        /// the single time.
        /// </summary>
        public override sealed long GetPlayerStepTime(GamePlayer _player)
        {
            int e = mTableEnds[0];
            if (e < 0)
                return mStartDominoValue1 < 0 ? mPattern.mGameDominoTimeStepSeveral : mPattern.mGameDominoTimeStepOne;

            DominoDeck deck = _player.mDeck;
            int count = deck.mDominoInfo[e].mCount;
            if (count > 1)
                return mPattern.mGameDominoTimeStepSeveral;

            int e2 = mTableEnds[1];
            // When both ends show the same value, adding end 1 would count the same dominoes
            // twice.
            if (e2 != e)
                count += deck.mDominoInfo[e2].mCount;

            return count > 1 ? mPattern.mGameDominoTimeStepSeveral : count > 0 ? mPattern.mGameDominoTimeStepOne : 0;
        }

        public override sealed bool IsNeedEndCleft()
        {
            int e = mTableEnds[0];

            // True once mFisherId is set while the double of end 0's value is not yet on the
            // table.
            return mFisherId > -1 && !mDeck.mDominoInfo[e].mPairs[e];
        }

        /// <summary>
        /// Takes the double of each end value, end 0 first, from _deck onto the table if held.
        /// Returns true only when _deck becomes empty, which also clears mFisherId.
        /// </summary>
        public override sealed bool StepEndCleftServer(DominoDeck _deck)
        {
            int e = mTableEnds[0];
            if (_deck.RemoveCleft(e))
            {
                mDeck.DominoAdd(e, e);
                if (_deck.mDominoCount == 0)
                {
                    mFisherId = -1;
                    return true;
                }
            }
            e = mTableEnds[1];
            if (_deck.RemoveCleft(e))
            {
                mDeck.DominoAdd(e, e);
                if (_deck.mDominoCount == 0)
                {
                    mFisherId = -1;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Client mirror of the server step: for each end whose double is missing from the table,
        /// the first seat whose RemoveCleftClient accepts it supplies it, so at most one seat per
        /// end.
        /// </summary>
        public override sealed void StepEndCleftClient(GamePlayer[] _players)
        {
            int e = mTableEnds[0];
            if (!mDeck.mDominoInfo[e].mPairs[e])
            {
                for (int i = 0; i < mPattern.mNumPlayers; i++)
                    if (_players[i].RemoveCleftClient(e, 0))
                    {
                        mDeck.DominoAdd(e, e);
                        break;
                    }
            }
            e = mTableEnds[1];
            if (!mDeck.mDominoInfo[e].mPairs[e])
            {
                for (int i = 0; i < mPattern.mNumPlayers; i++)
                    if (_players[i].RemoveCleftClient(e, 1))
                    {
                        mDeck.DominoAdd(e, e);
                        break;
                    }
            }
        }

        public override sealed void SetupStart(GamePlayer _player, DominoPattern _startDomino)
        {
            // A null start lets any domino open; mStartDominoValue2 keeps its old value, which is
            // not read while value1 is negative.
            if (_startDomino == null)
                mStartDominoValue1 = -1;
            else
            {
                mStartDominoValue1 = _startDomino.mValue1;
                mStartDominoValue2 = _startDomino.mValue2;
            }
        }


        /// <summary>
        /// Returns the end index 0 or 1 (0 for an opening move) with the domino halves in _value1
        /// and _value2, or -1 with _value1 = -1 when there is no move. On a non-empty table _value1
        /// is the half matching the chosen end. A simple first-fit search or a weighted search is
        /// used, depending on mUserId and mPattern.mIsPressured.
        /// </summary>
        public override sealed int GetPlayerStep(DOMINO.SERVER.GAME_DOMINO.GamePlayerServer _player, DOMINO.SERVER.GAME_DOMINO.GamePlayerServer[] _players, ref int _value1, ref int _value2)
        {
            _value1 = -1;
            DominoDeck deck = _player.mDeck;
            DominoInDeck[] info = deck.mDominoInfo;
            int endId = mTableEnds[0];
            DominoInDeck curInfo;
            bool[] pairs;
            if (endId < 0)
            {
                if (mStartDominoValue1 < 0)
                {
                    // Seats with a negative mUserId in a pressured pattern pass the opening to
                    // GetFirstPlayerStepPressured.
                    if ((_player.mUserId < 0) && mPattern.mIsPressured)
                        return GetFirstPlayerStepPressured(_player, ref _value1, ref _value2);

                    // Otherwise the first held domino in ascending order opens; i2 starts at i1,
                    // so each unordered pair is visited once.
                    for (int i1 = 0; i1 < info.Length; i1++)
                    {
                        curInfo = info[i1];
                        if (curInfo.mCount < 1)
                            continue;

                        _value1 = i1;
                        pairs = curInfo.mPairs;
                        for (int i2 = i1; i2 < pairs.Length; i2++)
                        {
                            if (pairs[i2])
                            {
                                _value2 = i2;
                                return 0;
                            }
                        }
                    }

                    Debug.LogError("!!! First step SIMPLE not found 5");
                    return -1;
                }
                // A fixed start domino must be in this hand, or the call fails with -1.
                if (!info[mStartDominoValue1].mPairs[mStartDominoValue2])
                {
                    Debug.LogError("!!! First step not found 2");
                    return -1;
                }


                _value1 = mStartDominoValue1;
                _value2 = mStartDominoValue2;
                return 0;
            }


            int endId2 = mTableEnds[1];
            DominoDeck deckPartner = null;
            DominoInDeck[] infoPartner = null;
            // The partner's deck is read only for paired patterns; infoPartner stays null
            // otherwise, and each use of it checks mIsPaired.
            if (mPattern.mIsPaired)
            {
                deckPartner = _player.mPartner.mDeck;
                infoPartner = deckPartner.mDominoInfo;
            }
            // Simple strategy: users above UserMinId, or any seat in a non-pressured pattern, take
            // the first held domino matching end 0, then end 1.
            if ((_player.mUserId > NetworkableConfig.UserMinId) || !mPattern.mIsPressured)
            {
                curInfo = info[endId];
                if (curInfo.mCount > 0)
                {
                    _value1 = endId;
                    pairs = curInfo.mPairs;
                    for (int i = 0; i < pairs.Length; i++)
                    {
                        if (pairs[i])
                        {
                            _value2 = i;
                            return 0;
                        }
                    }
                    _value1 = -1;
                    Debug.LogError("!!! Step SIMPLE not found 7");
                    return -1;
                }


                curInfo = info[endId2];
                if (curInfo.mCount > 0)
                {
                    _value1 = endId2;
                    pairs = curInfo.mPairs;
                    for (int i = 0; i < pairs.Length; i++)
                    {
                        if (pairs[i])
                        {
                            _value2 = i;
                            return 1;
                        }
                    }
                    _value1 = -1;
                    Debug.LogError("!!! Step SIMPLE not found 8");
                    return -1;
                }

                // Nothing fits either end, so the seat has no move.
                return -1;
            }



            curInfo = info[endId];
            DominoInDeck curInfo2 = info[endId2];
            // Weighted strategy from here; it needs at least one end playable.
            if (curInfo.mCount == 0 && curInfo2.mCount == 0)
            {
                _value1 = -1;
                return -1;
            }

            // Each end value is weighted as twice its own count, plus its table count, plus twice
            // the partner's count; _value1 and _value2 serve as scratch here. Example: own 2,
            // table 3, partner 1 gives 4+3+2 = 9.
            _value1 = (curInfo.mCount << 1) + mDeck.mDominoInfo[endId].mCount;
            _value2 = (curInfo2.mCount << 1) + mDeck.mDominoInfo[endId2].mCount;
            if (mPattern.mIsPaired)
            {
                _value1 += (infoPartner[endId].mCount << 1);
                _value2 += (infoPartner[endId2].mCount << 1);
            }


            bool stepToEnd2 = _value1 > _value2;
            int endFish = -1;
            DOMINO.SERVER.GAME_DOMINO.GamePlayerServer _playerNext;

            // A heavier end 0 sends play to end 1 when end 1 is playable; end 1 is also used when
            // nothing fits end 0.
            if ((stepToEnd2 && curInfo2.mCount > 0) || (curInfo.mCount == 0))
            {
                int curValue = 0;
                int bestValue = 0;
                _value1 = endId2;
                _value2 = -1;
                pairs = curInfo2.mPairs;
                for (int i1 = 0; i1 < pairs.Length; i1++)
                {
                    if (!pairs[i1])
                        continue;

                    // A double of the end value is played at once, leaving that end unchanged.
                    if (i1 == _value1)
                    {
                        _value2 = _value1;
                        return 1;
                    }

                    // The first other half whose table count already equals sDominoValueMax, or
                    // sDominoValueMax_1 with its double absent, is set aside as endFish instead of
                    // being weighted.
                    if (endFish < 0)
                        if (mDeck.mDominoInfo[i1].mCount == DominoPattern.sDominoValueMax || (mDeck.mDominoInfo[i1].mCount == DominoPattern.sDominoValueMax_1 && !mDeck.mDominoInfo[i1].mPairs[i1]))
                        {
                            endFish = i1;
                            continue;
                        }

                    // Other halves are weighted like the ends and the strictly highest wins, so on
                    // a tie the lower value found first stays.
                    curInfo = info[i1];
                    curValue = (curInfo.mCount << 1) + mDeck.mDominoInfo[i1].mCount;
                    if (mPattern.mIsPaired)
                        curValue += (infoPartner[i1].mCount << 1);

                    if (curValue > bestValue)
                    {
                        _value2 = i1;
                        bestValue = curValue;
                    }
                }
                if (endFish < 0)
                {
                    if (_value2 < 0)
                    {
                        _value1 = -1;
                        Debug.LogError("!!! Step not found 3");
                        return -1;
                    }
                    return 1;
                }
                else
                {
                    // If endFish was the only candidate, it is played.
                    if (_value2 < 0)
                    {
                        _value2 = endFish;
                        return 1;
                    }
                    // Otherwise endFish replaces the best choice only when the next seat's hand
                    // sum, plus its partner's when paired, exceeds this side's sum.
                    _playerNext = _players[mPattern.GetNextPlayerId(_player.mIdInGame)];
                    curValue = deck.mSum;
                    int sumNext = _playerNext.mDeck.mSum;
                    if (mPattern.mIsPaired)
                    {
                        sumNext += _playerNext.mPartner.mDeck.mSum;
                        curValue += deckPartner.mSum;
                    }
                    if (sumNext > curValue)
                        _value2 = endFish;
                }
                return 1;
            }


            // End 0 branch, following the same candidate search as the end 1 branch.
            _value1 = endId;
            _value2 = -1;
            int curValue2 = 0;
            int bestValue2 = 0;
            pairs = curInfo.mPairs;
            for (int i2 = 0; i2 < pairs.Length; i2++)
            {
                if (!pairs[i2])
                    continue;
                curInfo = info[i2];
                if (i2 == _value1)
                {
                    _value2 = _value1;
                    return 0;
                }

                if (endFish < 0)
                    if (mDeck.mDominoInfo[i2].mCount == DominoPattern.sDominoValueMax || (mDeck.mDominoInfo[i2].mCount == DominoPattern.sDominoValueMax_1 && !mDeck.mDominoInfo[i2].mPairs[i2]))
                    {
                        endFish = i2;
                        continue;
                    }

                curValue2 = (curInfo.mCount << 1) + mDeck.mDominoInfo[i2].mCount;
                if (mPattern.mIsPaired)
                    curValue2 += (infoPartner[i2].mCount << 1);

                if (curValue2 > bestValue2)
                {
                    _value2 = i2;
                    bestValue2 = curValue2;
                }
            }


            if (endFish < 0)
            {
                if (_value2 < 0)
                {
                    _value1 = -1;
                    return -1;
                }
                return 0;
            }
            else
            {
                if (_value2 < 0)
                {
                    _value2 = endFish;
                    return 0;
                }
                _playerNext = _players[mPattern.GetNextPlayerId(_player.mIdInGame)];
                // Here this side's sum excludes the pips of the endFish domino, and a tie also
                // picks endFish.
                curValue2 = deck.mSum - endFish - _value1;
                int sumNext = _playerNext.mDeck.mSum;
                if (mPattern.mIsPaired)
                {
                    sumNext += _playerNext.mPartner.mDeck.mSum;
                    curValue2 += deckPartner.mSum;
                }
                if (sumNext >= curValue2)
                    _value2 = endFish;

            }
            return 0;

        }

        public override sealed bool PlayerStep(GamePlayer _player, int _value1, int _value2, int _endId, ref int _stepScore, out TableDomino _tableDomino, int _idInScene = 0)
        {
            // Takes the next preallocated TableDomino from mTableDominos. Returns true when the
            // round ends: the hand is empty, or both ends match with sDominoValueCount of that
            // value on the table.
            _tableDomino = mTableDominos[mTableDominosCount++];
            _tableDomino.mDominoValue1 = _value1;
            _tableDomino.mDominoValue2 = _value2;
            _tableDomino.mTableEnd = _endId;
            _tableDomino.mIdInScene = _idInScene;

            if (mTableEnds[0] < 0)
            {
                mTableEnds[0] = _value1;
                mTableEnds[1] = _value2;
            }
            else
            {
                // The played end takes the domino's other half: an end showing 4 with (4,6) or
                // (6,4) becomes 6.
                mTableEnds[_endId] = mTableEnds[_endId] == _value1 ? _value2 : _value1;
                mEndCounts[_endId]++;
            }
            mDeck.DominoAdd(_value1, _value2);

            // Going out clears any flagged seat.
            if (_player.mDeck.mDominoCount == 0)
            {
                mFisherId = -1;
                return true;
            }
            int eId = mTableEnds[0];
            if (eId == mTableEnds[1])
            {
                // If the table holds sDominoValueCount dominoes with the shared end value, the
                // round ends; a seat already in mFisherId is kept.
                if (mDeck.mDominoInfo[eId].mCount == DominoPattern.sDominoValueCount)
                {
                    if (mFisherId < 0)
                        mFisherId = _player.mIdInGame;

                    return true;
                }

                // Otherwise this seat is flagged when the count reaches sDominoValueMax without
                // the double, and play continues; IsNeedEndCleft then reports true.
                if (((mFisherId < 0) && !mDeck.mDominoInfo[eId].mPairs[eId]) && (mDeck.mDominoInfo[eId].mCount == DominoPattern.sDominoValueMax))
                    mFisherId = _player.mIdInGame;

                return false;
            }
            return false;
        }

        public override sealed bool CheckMarketFish(bool[] _marketClefts)
        {
            // _marketClefts is indexed by pip value and read only for end 0's value.
            return _marketClefts[mTableEnds[0]];
        }

        public override sealed void TableStep(TableDomino _tableDomino)
        {
            // Updates the ends and the table deck like PlayerStep, but without the round-end or
            // mFisherId checks.
            if (mTableEnds[0] < 0)
            {
                mTableEnds[0] = _tableDomino.mDominoValue1;
                mTableEnds[1] = _tableDomino.mDominoValue2;
            }
            else
            {
                mTableEnds[_tableDomino.mTableEnd] = mTableEnds[_tableDomino.mTableEnd] == _tableDomino.mDominoValue1 ? _tableDomino.mDominoValue2 : _tableDomino.mDominoValue1;
                mEndCounts[_tableDomino.mTableEnd]++;
            }
            mDeck.DominoAdd(_tableDomino.mDominoValue1, _tableDomino.mDominoValue2);
        }

        public override sealed void GetRoundScore(int _teamId, out int _recorded, out int _remembered)
        {
            // Before any round is scored, both values are zero.
            if (mScoreHistoryCount == 0)
            {
                _recorded = 0;
                _remembered = 0;
                return;
            }


            RoundScore curRecord = mTeams[_teamId].mScoreHistory[mScoreHistoryCount - 1];
            _recorded = curRecord.mScoreRecorded;
            _remembered = curRecord.mScoreRemembered;
        }


        public override sealed void GetRoundEndScore(int _teamId, out int _recorded, out int _remembered, out bool _isFish, int roundId = -1)
        {
            if (mScoreHistoryCount == 0)
            {
                _recorded = 0;
                _remembered = 0;
                _isFish = false;
                return;
            }


            // A negative roundId reads the latest round; any other value indexes the history
            // directly.
            RoundScore curRecord = mTeams[_teamId].mScoreHistory[roundId < 0 ? (mScoreHistoryCount - 1) : roundId];
            _recorded = curRecord.mScoreRecorded;
            _remembered = curRecord.mScoreRemembered;
            _isFish = curRecord.mIsFish;
        }

        /// <summary>
        /// Adds a scored round for both teams; seat parity picks _curPlayer's team, and isEndFish1
        /// marks that team as holding mFisherId. Returns true when a score was recorded.
        /// </summary>
        public override sealed bool GetGameScore(GamePlayer _curPlayer, bool _isCannotStep = false)
        {
            Team curTeam, enemyTeam;
            RoundScore prevScoreMy, prevScoreEnemy, curScoreMy, curScoreEnemy;
            bool isEndFish1 = false, isEndFish2 = false;

            if ((_curPlayer.mIdInGame == 0) || (_curPlayer.mIdInGame == 2))
            {
                if (mFisherId > -1)
                {
                    isEndFish1 = mFisherId == 0 || mFisherId == 2;
                    isEndFish2 = mFisherId == 1 || mFisherId == 3;
                }
                curTeam = mTeams[0];
                enemyTeam = mTeams[1];
            }
            else
            {
                if (mFisherId > -1)
                {
                    isEndFish1 = mFisherId == 1 || mFisherId == 3;
                    isEndFish2 = mFisherId == 0 || mFisherId == 2;
                }
                curTeam = mTeams[1];
                enemyTeam = mTeams[0];
            }


            if (mScoreHistoryCount == 0)
            {
                // History entries beyond the count are reused before new ones are allocated; both
                // lists grow together, so checking one is enough.
                if (mScoreHistoryCount < curTeam.mScoreHistory.Count)
                {
                    prevScoreMy = curTeam.mScoreHistory[mScoreHistoryCount];
                    prevScoreEnemy = enemyTeam.mScoreHistory[mScoreHistoryCount];
                }
                else
                {
                    prevScoreMy = new RoundScore();
                    curTeam.mScoreHistory.Add(prevScoreMy);
                    prevScoreEnemy = new RoundScore();
                    enemyTeam.mScoreHistory.Add(prevScoreEnemy);
                }
                prevScoreMy.Clear();
                prevScoreEnemy.Clear();
                // With no previous round, previous and current share the one cleared entry at
                // index 0.
                curScoreMy = prevScoreMy;
                curScoreEnemy = prevScoreEnemy;
            }
            else
            {
                prevScoreMy = curTeam.mScoreHistory[mScoreHistoryCount - 1];
                prevScoreEnemy = enemyTeam.mScoreHistory[mScoreHistoryCount - 1];
                if (mScoreHistoryCount < curTeam.mScoreHistory.Count)
                {
                    curScoreMy = curTeam.mScoreHistory[mScoreHistoryCount];
                    curScoreEnemy = enemyTeam.mScoreHistory[mScoreHistoryCount];
                }
                else
                {
                    curScoreMy = new RoundScore();
                    curTeam.mScoreHistory.Add(curScoreMy);
                    curScoreEnemy = new RoundScore();
                    enemyTeam.mScoreHistory.Add(curScoreEnemy);
                }
            }
            // The count advances before scoring, so GetRoundScore and IsGameEnd read this round
            // afterwards.
            mScoreHistoryCount++;


            int curScore;
            int enemyScore = enemyTeam.GetGameScore();
            bool recorderFind = false;

            curScore = curTeam.GetGameScore();
            // A flagged seat or a blocked round compares team totals in CalcFishScore; otherwise
            // only the opponents' points matter.
            if (mFisherId > -1 || _isCannotStep)
            {
                curScoreMy.mIsFish = isEndFish1;
                curScoreEnemy.mIsFish = isEndFish2;
                recorderFind = CalcFishScore(prevScoreMy, prevScoreEnemy, curScoreMy, curScoreEnemy, curScore, enemyScore);
            }
            else
            {
                curScoreMy.mIsFish = false;
                curScoreEnemy.mIsFish = false;
                recorderFind = CalcScore(prevScoreMy, prevScoreEnemy, curScoreMy, curScoreEnemy, curScore, enemyScore);
            }

            ChangeStartPlayer(curScoreMy, curScoreEnemy, _curPlayer);

            return recorderFind;
        }

        protected virtual void ChangeStartPlayer(RoundScore curScoreMy, RoundScore curScoreEnemy, GamePlayer _curPlayer)
        {
            // Once either team records points, _curPlayer opens the next round with any domino.
            if (curScoreMy.mScoreRecorded > 0 || curScoreEnemy.mScoreRecorded > 0)
            {
                mStartPlayer = _curPlayer;
                mStartDominoValue1 = -1;
            }
        }

        protected virtual bool CalcScore(RoundScore prevScoreMy, RoundScore prevScoreEnemy, RoundScore curScoreMy, RoundScore curScoreEnemy, int scoreThisGameMy, int scoreThisGameEnemy)
        {
            // The opponents' points are recorded if they already had a recorded score or exceed
            // 12, and this team's remembered score is cleared; otherwise both remember. Example: 9
            // with nothing recorded is remembered, 15 is recorded.
            if (prevScoreEnemy.mScoreRecorded > 0 || scoreThisGameEnemy > 12)
            {
                curScoreEnemy.ScoreRecord(prevScoreEnemy, scoreThisGameEnemy);
                curScoreMy.ScoreClearRemembered(prevScoreMy);
                return true;
            }
            curScoreEnemy.ScoreRemember(prevScoreEnemy, scoreThisGameEnemy);
            curScoreMy.ScoreRemember(prevScoreMy, 0);

            return false;
        }
        protected virtual bool CalcFishScore(RoundScore prevScoreMy, RoundScore prevScoreEnemy, RoundScore curScoreMy, RoundScore curScoreEnemy, int scoreThisGameMy, int scoreThisGameEnemy)
        {
            // The team with the higher total takes the opponent role from CalcScore; on a tie both
            // remember the equal total. Example: 20 against 14 records 20, since 20 > 12.
            if (scoreThisGameEnemy > scoreThisGameMy)
            {
                if (prevScoreEnemy.mScoreRecorded > 0 || scoreThisGameEnemy > 12)
                {
                    curScoreEnemy.ScoreRecord(prevScoreEnemy, scoreThisGameEnemy);
                    curScoreMy.ScoreClearRemembered(prevScoreMy);
                    return true;
                }
                curScoreEnemy.ScoreRemember(prevScoreEnemy, scoreThisGameEnemy);
                curScoreMy.ScoreRemember(prevScoreMy, 0);
            }
            else if (scoreThisGameEnemy < scoreThisGameMy)
            {
                if (prevScoreMy.mScoreRecorded > 0 || scoreThisGameMy > 12)
                {
                    curScoreMy.ScoreRecord(prevScoreMy, scoreThisGameMy);
                    curScoreEnemy.ScoreClearRemembered(prevScoreEnemy);
                    return true;
                }
                curScoreMy.ScoreRemember(prevScoreMy, scoreThisGameMy);
                curScoreEnemy.ScoreRemember(prevScoreEnemy, 0);
            }
            else
            {
                curScoreMy.ScoreRemember(prevScoreMy, scoreThisGameMy);
                curScoreEnemy.ScoreRemember(prevScoreEnemy, scoreThisGameMy);
            }
            return false;
        }

        public override bool IsGameEnd()
        {
            // Needs at least one scored round, or the index is -1; equal recorded scores never end
            // the game.
            int scoreHistoryId = mScoreHistoryCount - 1;
            int recordedScore1 = mTeams[0].mScoreHistory[scoreHistoryId].mScoreRecorded;
            int recordedScore2 = mTeams[1].mScoreHistory[scoreHistoryId].mScoreRecorded;

            return recordedScore1 != recordedScore2 && ((recordedScore1 > (mPattern.mEndScore)) || (recordedScore2 > (mPattern.mEndScore)));
        }
        public override sealed void Read(NetworkReader _stream)
        {
            // Field order: the table domino count followed by three ints per domino, the history
            // count with team 0 then team 1 per round, then the start values; mIdInScene and
            // mTableEnds are not read.
            mTableDominosCount = _stream.ReadInt32();
            TableDomino curDomino;
            for (int i = 0; i < mTableDominosCount; i++)
            {
                curDomino = mTableDominos[i];
                curDomino.mDominoValue1 = _stream.ReadInt32();
                curDomino.mDominoValue2 = _stream.ReadInt32();
                curDomino.mTableEnd = _stream.ReadInt32();
            }

            mScoreHistoryCount = _stream.ReadInt32();
            List<RoundScore> scoreHistoryMy = mTeams[0].mScoreHistory;
            List<RoundScore> scoreHistoryEnemy = mTeams[1].mScoreHistory;
            RoundScore curRoundEndScore;
            for (int i = 0; i < mScoreHistoryCount; i++)
            {
                if (i < scoreHistoryMy.Count)
                {
                    curRoundEndScore = scoreHistoryMy[i];
                    curRoundEndScore.ReadRoundEnd(_stream);
                    curRoundEndScore = scoreHistoryEnemy[i];
                    curRoundEndScore.ReadRoundEnd(_stream);
                }
                else
                {
                    curRoundEndScore = new RoundScore();
                    curRoundEndScore.ReadRoundEnd(_stream);
                    scoreHistoryMy.Add(curRoundEndScore);
                    curRoundEndScore = new RoundScore();
                    curRoundEndScore.ReadRoundEnd(_stream);
                    scoreHistoryEnemy.Add(curRoundEndScore);
                }
            }

            mStartDominoValue1 = _stream.ReadInt32();
            mStartDominoValue2 = _stream.ReadInt32();
        }



        public override sealed bool GetDominoCanUsed(GamePlayer _player, ref List<int> _dominoCanUsed)
        {
            // Fills the list with flat half pairs for held dominoes touching either end, and needs
            // a non-empty table. Returns true if one of them joins the two end values while the
            // table count of one end's value equals sDominoValueMax.
            _dominoCanUsed.Clear();
            int endId = mTableEnds[0];
            int endId2 = mTableEnds[1];

            DominoDeck deck = _player.mDeck;
            DominoInDeck[] infos = deck.mDominoInfo;

            // No held domino fits, so the list stays empty.
            if (infos[endId].mCount == 0 && infos[endId2].mCount == 0)
                return false;

            bool fill = false;
            bool[] pairs;
            DominoInDeck curInfo;
            for (int i = 0; i < infos.Length; i++)
            {
                curInfo = infos[i];
                if (curInfo.mCount == 0)
                    continue;
                pairs = curInfo.mPairs;
                for (int j = i; j < pairs.Length; j++)
                {
                    if (!pairs[j])
                        continue;
                    // A double fits only when its value equals an end.
                    if (i == j)
                    {
                        if (i == endId || j == endId2)
                        {
                            _dominoCanUsed.Add(i);
                            _dominoCanUsed.Add(j);
                        }
                        continue;
                    }
                    if (!(i == endId || j == endId || i == endId2 || j == endId2))
                        continue;

                    _dominoCanUsed.Add(i);
                    _dominoCanUsed.Add(j);

                    // Once the flag is set, later dominoes are only collected.
                    if (fill)
                        continue;

                    if (mDeck.mDominoInfo[endId2].mCount == DominoPattern.sDominoValueMax)
                    {
                        if (i == endId && j == endId2 || j == endId && i == endId2)
                        {
                            fill = true;
                            continue;
                        }
                    }

                    if (mDeck.mDominoInfo[endId].mCount == DominoPattern.sDominoValueMax)
                    {
                        if (i == endId2 && j == endId || j == endId2 && i == endId)
                            fill = true;
                    }
                }
            }
            return fill;
        }

        public override sealed void GetDominoCanUsedFirstStep(GamePlayer _player, ref List<int> _dominoCanUsed)
        {
            // With a free start every held domino is listed; otherwise only the fixed start, and
            // only when held.
            _dominoCanUsed.Clear();
            DominoDeck deck = _player.mDeck;
            DominoInDeck[] infos = deck.mDominoInfo;

            if (mStartDominoValue1 < 0)
            {
                bool[] pairs;
                DominoInDeck curInfo;
                for (int i = 0; i < infos.Length; i++)
                {
                    curInfo = infos[i];
                    if (curInfo.mCount == 0)
                        continue;
                    pairs = curInfo.mPairs;
                    for (int j = i; j < pairs.Length; j++)
                    {
                        if (!pairs[j])
                            continue;

                        _dominoCanUsed.Add(i);
                        _dominoCanUsed.Add(j);
                    }
                }
            }
            else
            {
                if (infos[mStartDominoValue1].mPairs[mStartDominoValue2])
                {
                    _dominoCanUsed.Add(mStartDominoValue1);
                    _dominoCanUsed.Add(mStartDominoValue2);
                }
            }

        }

        public override sealed int EndsCanUsed(int _value1, int _value2)
        {
            // Bit 1 stands for end 0 and bit 2 for end 1; an empty table gives 1. With equal ends
            // only one bit is set, end 1 only if end 0 has more attached. Example: counts 4 and 2
            // give 2, counts 2 and 2 give 1.
            if (mTableEnds[0] < 0)
                return 1;

            int mask = 0;
            if (mTableEnds[0] == _value1 || mTableEnds[0] == _value2)
                mask = 1;

            if (mTableEnds[1] == _value1 || mTableEnds[1] == _value2)
                if (mTableEnds[1] == mTableEnds[0])
                {
                    if (mEndCounts[0] > mEndCounts[1])
                    {
                        mask &= ~1;
                        mask |= 2;
                    }
                }
                else
                {
                    mask |= 2;
                }

            return mask;
        }
        public override sealed bool IsDominoCanUsed(int _value1, int _value2, int _dominoEndId)
        {
            int endId = mTableEnds[_dominoEndId];
            // An empty end accepts anything with a free start, else only the start domino in
            // either orientation; a placed end needs one matching half.
            return endId < 0 ? mStartDominoValue1 < 0 ? true : mStartDominoValue1 == _value1 && mStartDominoValue2 == _value2 || mStartDominoValue1 == _value2 && mStartDominoValue2 == _value1 : _value1 == endId || _value2 == endId;
        }

        public override bool IsWinner(int _id)
        {
            // The lower recorded total wins: team 0 ahead means seats 1 and 3 win, and a tie goes
            // to seats 0 and 2.
            if (mTeams[0].mScoreHistory[mScoreHistoryCount - 1].mScoreRecorded > mTeams[1].mScoreHistory[mScoreHistoryCount - 1].mScoreRecorded)
                return _id == 1 || _id == 3;

            return _id == 0 || _id == 2;
        }
    }
}
