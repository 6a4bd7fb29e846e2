/*
 * Runs a four-end domino game for two teams, in which a move scores when the open ends add up to a
 * multiple of five. It tracks the table ends, picks move times and automatic moves, checks which
 * dominoes and ends a player may use, applies moves and turns round results into recorded team
 * scores. GameStart resets the table state. After that, only PlayerStep (with scoring and
 * round-end checks) or TableStep (bookkeeping only) change it, and both add the placed domino to
 * the table deck mDeck. The query methods read that state, and they use ends 2 and 3 only after a
 * cross exists and both ends 0 and 1 have counts. GetGameScore closes a round into each team's
 * history and advances mScoreHistoryCount, and IsGameEnd and IsWinner read the newest entry.
 * Players 0 and 2 form team 0 and all other ids form team 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DOMINO.SERVER.GAME_DOMINO;


namespace DOMINO 
{
	/// <summary>
	/// Almost every override here is sealed, so a subclass can only replace GameStart and IsWinner
	/// among these members.
	/// </summary>
	public abstract class GameRules_PHONE_TWO_TEAMS : GameRules
	{
		/// <summary>
		/// Set when the first domino is a double, or when a domino follows a double remembered in
		/// mEndCleft. Once it is set, the linear chain in mEnds stops being extended and only
		/// mEndCounts grow.
		/// </summary>
		protected bool mIsRealCross;
		/// <summary>
		/// Index into mTableDominos of the double that forms the cross, or -1 when there is none;
		/// GetRealCross maps -1 to null.
		/// </summary>
		private int mRealCrossId;
		/// <summary>
		/// Holds, for linear ends 0 and 1, a double placed there before any cross existed. The next
		/// domino placed at that end turns this double into the cross.
		/// </summary>
		protected TableDomino [] mEndCleft = new TableDomino [2];

        /// <summary>
        /// Scoring value of each end. A double end counts both halves and a plain end counts its
        /// exposed half. For example, an end showing 4-4 scores 8 and a plain end showing 4 scores
        /// 4.
        /// </summary>
        protected int [] mEndScores = new int [4];
		/// <summary>
		/// Points scored during the current round per team; index 0 is the team of players 0 and 2.
		/// </summary>
		protected int[] mRoundScores = new int[2];

		/// <summary>
		/// Outermost TableDomino on each linear end while no cross exists. Each new domino links
		/// back to the previous one through its mEnds entry on the opposite side.
		/// </summary>
		TableDomino [] mEnds = new TableDomino[2];

		/// <summary>
		/// Whether the domino exposing each end is a double. EndsCanUsed uses it to decide whether
		/// two ends with equal value and score are really interchangeable.
		/// </summary>
		protected bool [] mEndIsCleft = new bool[4];


		protected GameRules_PHONE_TWO_TEAMS(){}
		
		/// <summary>
		/// Runs the parameterless Init first, then gives each team its players by team index and
		/// restarts the score history.
		/// </summary>
		public sealed override void Init(GamePlayer[] _players)
		{
			Init ();

			mStartPlayer = null;
			mTeams[0].Init (_players, 0);
			mTeams[1].Init (_players, 1);
			mScoreHistoryCount = 0;
		}
		
		/// <summary>
		/// Like Init, but it keeps the team assignment and does not call the parameterless Init.
		/// </summary>
		public sealed override void Clear()
		{
			mStartPlayer = null;
			
			mTeams[0].Clear();
			mTeams[1].Clear();
			
			mScoreHistoryCount = 0;
		}
		
		/// <summary>
		/// Resets all per-round table state. The start domino is taken from the pattern only in the
		/// first round. In later rounds it stays as SetupStart or GetGameScore left it, and
		/// GetGameScore sets -1, meaning any domino may open.
		/// </summary>
		public override void GameStart(GamePlayer [] _players)
		{
			if (mScoreHistoryCount == 0) 
			{	
				mStartDominoValue1 = mPattern.mStartDominoValue1;
				mStartDominoValue2 = mPattern.mStartDominoValue2;
			}
			
			// -1 means the round has not been blocked; PlayerStep stores the id of the player
			// whose move blocked every end.
			mFisherId = -1;
			// A negative value at end 0 is how every method here recognises an empty table.
			mTableEnds [0] = -1;
			mTableEnds [1] = -1;
            mTableEnds[2] = -1;
            mTableEnds[3] = -1;
            mEndScores [0] = 0;
			mEndScores [1] = 0;
            mEndScores[2] = 0;
            mEndScores[3] = 0;
            mEndCounts [0] = 0;
			mEndCounts [1] = 0;
            mEndCounts[2] = 0;
            mEndCounts[3] = 0;
            // mTableDominosCount must return to 0 together with mDeck, because PlayerStep reuses
            // slots from mTableDominos by that count.
            mDeck.GameStart ();
			mEndCleft [0] = null;
			mEndCleft [1] = null;
			mIsRealCross = false;
			mRoundScores [0] = 0;
			mRoundScores [1] = 0;
			mTableDominosCount = 0;
			mRealCrossId = -1;
			mEnds [0] = null;
			mEnds [1] = null;
			mEndIsCleft [0] = false;
			mEndIsCleft [1] = false;
            mEndIsCleft[2] = false;
            mEndIsCleft[3] = false;
        }
		
		/// <summary>
		/// Returns the several-moves time if the player may have more than one option, the one-move
		/// time if exactly one holding matches, and 0 if none does. Ends with equal value and equal
		/// score are counted only once. For example, if ends 0 and 1 both show 3 and score 3, a
		/// player holding one domino with a 3 gets the one-move time, not the several-moves time.
		/// </summary>
		public sealed override long GetPlayerStepTime (GamePlayer _player)
		{
			int end1 = mTableEnds [0];
			
			// With no fixed start domino the player may open with any domino, so the longer time
			// is given.
			if (end1 < 0)		// первый ход
				return mStartDominoValue1 < 0 ? mPattern.mGameDominoTimeStepSeveral : mPattern.mGameDominoTimeStepOne;
			
			DominoDeck deckSelf = _player.mDeck;
			int stepCount = deckSelf.mDominoInfo [end1].mCount;
			
			if (stepCount > 1)	// возможны несколько ходов ==> время на ход = несколько ходов
				return mPattern.mGameDominoTimeStepSeveral;
			
			int end2 = mTableEnds [1];
			// The second end is added only when it differs from the first in value or in score,
			// which prevents double counting.
			if (end2 != end1 || mEndScores [1] != mEndScores [0])	{	// два разных конца стола и их два
				stepCount += deckSelf.mDominoInfo [end2].mCount;
				if (stepCount > 1)	// возможны несколько ходов ==> время на ход = несколько ходов
					return mPattern.mGameDominoTimeStepSeveral;	
			}
			
			// Without an active cross only ends 0 and 1 exist, so the tally is already final here.
			if (!mIsRealCross || mEndCounts[0] == 0 || mEndCounts [1] == 0)	// до и после раскрытия конца это можно проверить одинаково
				return stepCount > 1 ? mPattern.mGameDominoTimeStepSeveral : stepCount > 0 ? mPattern.mGameDominoTimeStepOne : 0;

            // End 2 counts only if it matches neither end 0 nor end 1 in both value and score.
            int end3 = mTableEnds[2];
            if (end3 != end1 || mEndScores[2] != mEndScores[0])
            {
                if (end3 != end2 || mEndScores[2] != mEndScores[1])
                {
                    stepCount += deckSelf.mDominoInfo[end3].mCount;
                    if (stepCount > 1)  // возможны несколько ходов ==> время на ход = несколько ходов
                        return mPattern.mGameDominoTimeStepSeveral;
                }
            }

            // End 3 must likewise differ from each of ends 0, 1 and 2.
            int end4 = mTableEnds[3];
            if (end4 != end1 || mEndScores[3] != mEndScores[0])
            {
                if (end4 != end2 || mEndScores[3] != mEndScores[1])
                {
                    if (end4 != end3 || mEndScores[3] != mEndScores[2])
                    {
                        stepCount += deckSelf.mDominoInfo[end4].mCount;
                        if (stepCount > 1)  // возможны несколько ходов ==> время на ход = несколько ходов
                            return mPattern.mGameDominoTimeStepSeveral;
                    }
                }
            }

            return stepCount > 1 ? mPattern.mGameDominoTimeStepSeveral : stepCount > 0 ? mPattern.mGameDominoTimeStepOne : 0;
		}

		
		/// <summary>
		/// This variant has no separate end-cleft phase, so this method and StepEndCleftServer
		/// always report false.
		/// </summary>
		public sealed override bool IsNeedEndCleft()
		{
			return false;
		}

		
		public sealed override bool StepEndCleftServer(DominoDeck _deck)
		{
			return false;
		}
		
		
		public sealed override TableDomino GetRealCross()
		{
			return mRealCrossId < 0 ? null : mTableDominos [mRealCrossId];
		}
		
		
		/// <summary>
		/// For each active end whose double is not yet recorded in mDeck, players are tried in
		/// index order. The first player whose RemoveCleftClient returns true for that end has the
		/// double added to mDeck, and the search for that end stops. Ends 2 and 3 are handled only
		/// when the cross is active and ends 0 and 1 both have counts.
		/// </summary>
		public sealed override void StepEndCleftClient(GamePlayer [] _players)
		{
			int endValue = mTableEnds [0];
			// A true mPairs[v] entry for value v in the table deck means the v-v double is already
			// on the table.
			if (!mDeck.mDominoInfo [endValue].mPairs [endValue])
			{
				for (int i = 0; i < mPattern.mNumPlayers; i++)
				{
					if (_players[i].RemoveCleftClient(endValue, 0))
					{
						mDeck.DominoAdd(endValue, endValue);
						break;
					}
				}
			}
			endValue = mTableEnds [1];
			if (!mDeck.mDominoInfo [endValue].mPairs [endValue])
			{
				for (int i = 0; i < mPattern.mNumPlayers; i++)
				{
					if (_players[i].RemoveCleftClient(endValue, 1))
					{
						mDeck.DominoAdd(endValue, endValue);
						break;
					}
				}
			}
			
			if (!mIsRealCross || mEndCounts [0] == 0 || mEndCounts [1] == 0)
				return;
            endValue = mTableEnds[2];
            if (!mDeck.mDominoInfo[endValue].mPairs[endValue])
            {
                for (int i = 0; i < mPattern.mNumPlayers; i++)
                {
                    if (_players[i].RemoveCleftClient(endValue, 2))
                    {
                        mDeck.DominoAdd(endValue, endValue);
                        break;
                    }
                }
            }

            endValue = mTableEnds[3];
            if (!mDeck.mDominoInfo[endValue].mPairs[endValue])
            {
                for (int i = 0; i < mPattern.mNumPlayers; i++)
                {
                    if (_players[i].RemoveCleftClient(endValue, 3))
                    {
                        mDeck.DominoAdd(endValue, endValue);
                        break;
                    }
                }
            }
        }

		
		/// <summary>
		/// A null start domino stores -1, which GetDominoCanUsedFirstStep, GetPlayerStep and
		/// IsDominoCanUsed read as "any domino may open". In that case mStartDominoValue2 is left
		/// unchanged.
		/// </summary>
		public sealed override void SetupStart(GamePlayer _player, DominoPattern _startDomino)
		{
			mStartPlayer = _player;

			if (_startDomino == null)
			{
				mStartDominoValue1 = -1;
				return;
			}
			
			mStartDominoValue1 = _startDomino.mValue1;
			mStartDominoValue2 = _startDomino.mValue2;
		}
		
		
		/// <summary>
		/// Chooses a move for a server-side player. The domino halves go into _value1 and _value2,
		/// and the return value is the end index 0 to 3, or -1 when no move was found. The opening
		/// move always returns end 0.
		/// </summary>
		public sealed override int GetPlayerStep(SERVER.GAME_DOMINO.GamePlayerServer _player, SERVER.GAME_DOMINO.GamePlayerServer [] _players, ref int _value1, ref int _value2)
		{	
			// On failure _value1 stays -1 while _value2 keeps whatever the caller passed in.
			_value1 = -1;

			int end1 = mTableEnds [0];
			DominoDeck deckSelf = _player.mDeck;
			
			DominoInDeck [] dominoInfoSelf = deckSelf.mDominoInfo;
			DominoInDeck dominoInfoSelfValue;
			
			if (end1 < 0)		// первый ход
			{
				if (mStartDominoValue1 < 0)
				{
					// A negative user id takes the bot path: it opens with 5-5 if held and
					// otherwise defers to GetFirstPlayerStepPressured.
					if (_player.mUserId < 0)    // бот
					{
						if (dominoInfoSelf[5].mPairs[5])
						{
							_value1 = 5;
							_value2 = 5;	
							return 0;
						}
						return GetFirstPlayerStepPressured(_player, ref _value1, ref _value2);
					}
					else   // симпл
					{
						// Takes the first held domino in index order of i and then j, so the
						// lowest first value wins.
						for (int i = 0; i < dominoInfoSelf.Length; i++)
						{
							dominoInfoSelfValue = dominoInfoSelf[i];
							if (dominoInfoSelfValue.mCount == 0)
								continue;
							
							_value1 = i;
							bool [] pairs = dominoInfoSelfValue.mPairs;
							for (int j = 0; j < pairs.Length; j++)
							{
								if (pairs[j])
								{
									_value2 = j;
									return 0;
								}
							}
						}
						Debug.LogError("!!! First step SIMPLE not found 5");
						return -1;
					}
				}
	
				// A fixed start domino must be in the player's hand; otherwise the error is logged
				// and no move is returned.
				if (!dominoInfoSelf[mStartDominoValue1].mPairs[mStartDominoValue2])
				{
					Debug.LogError("!!! First step not found 2");
					return -1;
				}
				
				_value1 = mStartDominoValue1;
				_value2 = mStartDominoValue2;
				return 0;
			}
			
			// не первый ход
			DominoDeck deckPartner = null;
			DominoInDeck [] dominoInfoPartner = null;
			// The partner's hand is read only in paired patterns, where it adds to the count used
			// by the fallback choice.
			if (mPattern.mIsPaired)
			{
				deckPartner = _player.mPartner.mDeck;
				dominoInfoPartner = deckPartner.mDominoInfo;
			}
			int end2 = mTableEnds [1];

            int end3 = mTableEnds[2];
            int end4 = mTableEnds[3];

            // Players with ids above NetworkableConfig.UserMinId take the first match found at end
            // 0, then end 1, then ends 2 and 3. A later end is skipped when its value repeats an
            // earlier one.
            if (_player.mUserId > NetworkableConfig.UserMinId)  // симпл
            {
				dominoInfoSelfValue = dominoInfoSelf [end1];
				// If the count says a value is held but no pair flag is set, the method logs an
				// error and gives up instead of trying the remaining ends.
				if (dominoInfoSelfValue.mCount > 0)	{
					_value1 = end1;
					bool [] pairs = dominoInfoSelfValue.mPairs;
					for (int j = 0; j < pairs.Length; j++)
					{
						if (pairs[j])
						{
							_value2 = j;
							return 0;
						}
					}
					
					Debug.LogError("!!! Step SIMPLE not found 7");
					return -1;
				}

				if (end2 != end1)	{
					dominoInfoSelfValue = dominoInfoSelf[end2];
					if (dominoInfoSelfValue.mCount > 0)	{
	                    _value1 = end2;
						bool [] pairs = dominoInfoSelfValue.mPairs;
						for (int j = 0; j < pairs.Length; j++)
						{
							if (pairs[j])
							{
								_value2 = j;
								return 0;
							}
						}

                        Debug.LogError("!!! Step SIMPLE not found 8");
						return -1;
					}
				}

                // Ends 2 and 3 are playable only after the cross exists and both ends 0 and 1 have
                // counts.
                if (!mIsRealCross || mEndCounts [0] == 0 || mEndCounts [1] == 0)
					return -1;

                if (end3 != end2 && end3 != end1)
                {
                    dominoInfoSelfValue = dominoInfoSelf[end3];
                    if (dominoInfoSelfValue.mCount > 0)
                    {
                        _value1 = end3;
                        bool[] pairs = dominoInfoSelfValue.mPairs;
                        for (int j = 0; j < pairs.Length; j++)
                        {
                            if (pairs[j])
                            {
                                _value2 = j;
                                return 0;
                            }
                        }

                        Debug.LogError("!!! Step SIMPLE not found 9");
                        return -1;
                    }
                }

                if (end4 != end3 && end4 != end2 && end4 != end1)
                {
                    dominoInfoSelfValue = dominoInfoSelf[end4];
                    if (dominoInfoSelfValue.mCount > 0)
                    {
                        _value1 = end4;
                        bool[] pairs = dominoInfoSelfValue.mPairs;
                        for (int j = 0; j < pairs.Length; j++)
                        {
                            if (pairs[j])
                            {
                                _value2 = j;
                                return 0;
                            }
                        }

                        Debug.LogError("!!! Step SIMPLE not found 10");
                        return -1;
                    }
                }
				return -1;								
			}
			
			// не СИМПЛ
			int bestEnd = -1;
			int bestDomino = -1;
			int bestEndRound = -1;
			int scoreRound;
			int bestScoreRound = 0;
			int bestEndMax = -1;
			int bestDominoMax = -1;
			int bestEndRoundMax = -1;
			int countMax;
			int bestCountMax = 0;

			dominoInfoSelfValue = dominoInfoSelf [end1];
			if (dominoInfoSelfValue.mCount > 0)	{
				bool [] pairs = dominoInfoSelfValue.mPairs;
				for (int j = 0; j < pairs.Length; j++)	{
					if (pairs[j])
					{
						// The new exposed half j replaces this end's score. When j equals the end
						// value the domino is a double and counts twice. For example, with other
						// end scores 4, 0 and 0, playing 3-6 on an end showing 3 gives 6+4=10,
						// which is 2 points, and 3-3 gives 3+3+4=10 as well.
						scoreRound = j + mEndScores[1] + mEndScores[2] + mEndScores[3];

						if (end1 == j)
							scoreRound += j;

						if (scoreRound % 5 == 0)	{
							scoreRound /= 5;
							if (scoreRound > bestScoreRound)	{
								bestEnd = end1;
								bestDomino = j;
								bestEndRound = 0;
								bestScoreRound = scoreRound;
								// A move that has just become the best scorer skips the fallback
								// count.
								continue;
							}
						}

						// Once any scoring move is found the fallback is no longer updated, and
						// scoring moves always win over it.
						if (bestScoreRound == 0)	{
							countMax = dominoInfoSelf[j].mCount + mDeck.mDominoInfo[j].mCount;
							if (mPattern.mIsPaired)
								countMax += dominoInfoPartner[j].mCount;

							if (countMax > bestCountMax)	
							{
								bestEndMax = end1;
								bestDominoMax = j;
								bestEndRoundMax = 0;
								bestCountMax = countMax;
							}
						}
					}
				}
			}

			// End 1 is skipped when it duplicates end 0 in both value and score, so the same
			// option is not weighed twice.
			if (end2 != end1 || mEndScores [1] != mEndScores [0]) {
				dominoInfoSelfValue = dominoInfoSelf [end2];
				if (dominoInfoSelfValue.mCount > 0)	{
					bool [] pairs = dominoInfoSelfValue.mPairs;
					for (int j = 0; j < pairs.Length; j++)	{
						if (pairs[j])
						{
							scoreRound = mEndScores [0] + j + mEndScores [2] + mEndScores[3];
							
							if (end2 == j)
								scoreRound += j;
							
							if (scoreRound % 5 == 0)	{
								scoreRound /= 5;
								if (scoreRound > bestScoreRound)	{
									bestEnd = end2;
									bestDomino = j;
									bestEndRound = 1;
									bestScoreRound = scoreRound;
									continue;
								}
							}
							
							if (bestScoreRound == 0)	{
								countMax = dominoInfoSelf[j].mCount + mDeck.mDominoInfo[j].mCount;
								if (mPattern.mIsPaired)
									countMax += dominoInfoPartner[j].mCount;
								
								if (countMax > bestCountMax)	
								{
									bestEndMax = end2;
									bestDominoMax = j;
									bestEndRoundMax = 1;
									bestCountMax = countMax;
								}
							}
						}
					}
				}
			}

			// Without an active cross the decision is made on ends 0 and 1 alone: the scoring
			// move, otherwise the fallback, otherwise -1.
			if (!mIsRealCross || mEndCounts [0] == 0 || mEndCounts [1] == 0)
			{
				if (bestEnd < 0) {
					if (bestEndMax < 0)
						return -1;
					
					_value1 = bestEndMax;
					_value2 = bestDominoMax;
					return bestEndRoundMax;
				}
				
				_value1 = bestEnd;
				_value2 = bestDomino;
				return bestEndRound;
			}

            // End 2 is weighed only if it is distinct from ends 0 and 1 by value or score; the
            // same test is applied to end 3 below.
            if (end3 != end2 || mEndScores[2] != mEndScores[1])
            {
                if (end3 != end1 || mEndScores[2] != mEndScores[0])
                {
                    dominoInfoSelfValue = dominoInfoSelf[end3];
                    if (dominoInfoSelfValue.mCount > 0)
                    {
                        bool[] pairs = dominoInfoSelfValue.mPairs;
                        for (int j = 0; j < pairs.Length; j++)
                        {
                            if (pairs[j])
                            {
                                scoreRound = mEndScores[0] + mEndScores[1] + j + mEndScores[3];

                                if (end3 == j)
                                    scoreRound += j;

                                if (scoreRound % 5 == 0)
                                {
                                    scoreRound /= 5;
                                    if (scoreRound > bestScoreRound)
                                    {
                                        bestEnd = end3;
                                        bestDomino = j;
                                        bestEndRound = 2;
                                        bestScoreRound = scoreRound;
                                        continue;
                                    }
                                }

                                if (bestScoreRound == 0)
                                {
                                    countMax = dominoInfoSelf[j].mCount + mDeck.mDominoInfo[j].mCount;
                                    if (mPattern.mIsPaired)
                                        countMax += dominoInfoPartner[j].mCount;

                                    if (countMax > bestCountMax)
                                    {
                                        bestEndMax = end3;
                                        bestDominoMax = j;
                                        bestEndRoundMax = 2;
                                        bestCountMax = countMax;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (end4 != end3 || mEndScores[3] != mEndScores[2])
            {
                if (end4 != end2 || mEndScores[3] != mEndScores[1])
                {
                    if (end4 != end1 || mEndScores[3] != mEndScores[0])
                    {
                        dominoInfoSelfValue = dominoInfoSelf[end4];
                        if (dominoInfoSelfValue.mCount > 0)
                        {
                            bool[] pairs = dominoInfoSelfValue.mPairs;
                            for (int j = 0; j < pairs.Length; j++)
                            {
                                if (pairs[j])
                                {
                                    scoreRound = mEndScores[0] + mEndScores[1] + mEndScores[2] + j;

                                    if (end4 == j)
                                        scoreRound += j;

                                    if (scoreRound % 5 == 0)
                                    {
                                        scoreRound /= 5;
                                        if (scoreRound > bestScoreRound)
                                        {
                                            bestEnd = end4;
                                            bestDomino = j;
                                            bestEndRound = 3;
                                            bestScoreRound = scoreRound;
                                            continue;
                                        }
                                    }

                                    if (bestScoreRound == 0)
                                    {
                                        countMax = dominoInfoSelf[j].mCount + mDeck.mDominoInfo[j].mCount;
                                        if (mPattern.mIsPaired)
                                            countMax += dominoInfoPartner[j].mCount;

                                        if (countMax > bestCountMax)
                                        {
                                            bestEndMax = end4;
                                            bestDominoMax = j;
                                            bestEndRoundMax = 3;
                                            bestCountMax = countMax;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The same priority as the two-end case applies: a scoring move, then the fallback,
            // then -1.
            if (bestEnd < 0)
			{
				if (bestEndMax < 0)
					return -1;
				
				_value1 = bestEndMax;
				_value2 = bestDominoMax;
				return bestEndRoundMax;
			}
			
			_value1 = bestEnd;
			_value2 = bestDomino;
			return bestEndRound;
		}
		
		
		/// <summary>
		/// Applies a move and returns true when the round must end. That happens when a team passes
		/// mPattern.mEndScore, when the player's hand is empty, or when every active end is
		/// blocked. A _stepScore of -1 turns scoring off, and otherwise _stepScore receives the
		/// points earned. Requires that the previous round was closed by GetGameScore when
		/// mScoreHistoryCount is above zero.
		/// </summary>
		public sealed override bool PlayerStep(GamePlayer _player, int _value1, int _value2, int _endId, ref int _stepScore, out TableDomino _tableDomino, int _idInScene = 0)
		{
			bool isFirst = mTableEnds [0] < 0;
			
			bool isDouble = _value1 == _value2;
			// TableDomino objects are preallocated and reused in order; nothing here checks the
			// array bound.
			_tableDomino = mTableDominos [mTableDominosCount++];
			_tableDomino.mDominoValue1 = _value1;
			_tableDomino.mDominoValue2 = _value2;
			_tableDomino.mTableEnd = _endId;
			_tableDomino.mIdInScene = _idInScene;
			
			// An opening double forms the cross at once: all four ends show its value, while only
			// ends 0 and 1 get a score of twice that value. For example, 6-6 gives each of those
			// two ends a score of 12.
			if (isFirst)
			{
				mIsRealCross = isDouble;
				if (isDouble)
					mRealCrossId = _tableDomino.mIdInArray;
				mTableEnds [0] = _value1;
				mTableEnds [1] = _value2;
				if (isDouble)
				{	
					mTableEnds [2] = _value1;
                    mTableEnds[3] = _value1;
                    mEndScores [0] = mEndScores [1] = _value1 + _value2;
                    mEndIsCleft[0] = true;
                    mEndIsCleft[1] = true;
                    mEndIsCleft[2] = true;
                    mEndIsCleft[3] = true;
                }
                else
				{
					mEndScores [0] = _value1;
					mEndScores [1] = _value2;
                }
				_tableDomino.mEnds[0] = null;
				_tableDomino.mEnds[1] = null;
				mEnds[0] = _tableDomino;
				mEnds[1] = _tableDomino;
			}
			else
			{
				// With a cross in place only the per-end counts change; the linked chain and
				// mEndCleft are no longer maintained.
				if (mIsRealCross)
				{
					mEndCounts [_endId]++;
				}
				else
				{
					mEnds[_endId].mEnds[_endId] = _tableDomino;
					_tableDomino.mEnds[_endId] = null;
					_tableDomino.mEnds[_endId == 0 ? 1 : 0] = mEnds[_endId];
					mEnds[_endId] = _tableDomino;

					// If this end held a remembered double, the current placement turns it into
					// the cross. Ends 2 and 3 open with the double's value and this end's count
					// starts at 1.
					TableDomino cleft = mEndCleft [_endId];
					if (cleft == null)
					{
						if (isDouble)
							mEndCleft [_endId] = _tableDomino;
					}
					else
					{
						mIsRealCross = true;
						mRealCrossId = cleft.mIdInArray;
						mTableEnds [2] = mTableEnds [3] = cleft.mDominoValue1;
                        mEndCounts [_endId] = 1;
						mEndCounts [_endId == 0 ? 1 : 0] = cleft.mIdInArray;
					}
				}
					
				// A plain domino exposes whichever half does not match the current end value. For
				// example, on an end showing 4, both 4-2 and 2-4 leave the end showing 2 with a
				// score of 2.
				if (isDouble)
				{
					mEndIsCleft [_endId] = true;
					mEndScores [_endId] = _value1 + _value2;
					mTableEnds [_endId] = _value1;
				}
				else
				{
					mEndIsCleft [_endId] = false;
					if (mTableEnds [_endId] == _value1)
					{
						mEndScores [_endId] = _value2;
						mTableEnds [_endId] = _value2;
					}
					else
					{
						mEndScores [_endId] = _value1;
						mTableEnds [_endId] = _value1;
					}
				}
			}
				
			// Recording the domino in the table deck feeds the blocked-end checks below and the
			// double lookups in other methods.
			mDeck.DominoAdd(_value1, _value2);
			
			if (_stepScore > -1)
			{	
				if (isFirst)
				{
					// Opening with 5-5 scores 2 points, but only in the first round or while the
					// player's team's last recorded score is below
					// GamePattern_PHONE.sMaxCountFromHands.
					if (_value1 == 5 && _value2 == 5)
					{
						if (mScoreHistoryCount == 0)
							_stepScore = 2;
						else
						{
							Team team;
							if (_player.mIdInGame == 0 || _player.mIdInGame == 2)	
								team = mTeams[0];
							else
								team = mTeams[1];

							if (team.mScoreHistory [mScoreHistoryCount - 1].mScoreRecorded 
							    < GamePattern_PHONE.sMaxCountFromHands)
								_stepScore = 2;
						}
					}
				}
				else
				{
                    // Later moves score the sum of the four end scores divided by five when it
                    // divides evenly, and nothing otherwise. For example, end scores 5, 10, 0 and
                    // 0 give 15, which is 3 points.
                    _stepScore = mEndScores[0] + mEndScores[1] + mEndScores[2] + mEndScores[3];
					if (_stepScore % 5 == 0)
					{
						_stepScore /= 5;					
					}
					else
					{
						_stepScore = 0;
					}
				}

				// The round ends as soon as the team's round points plus its last recorded total
				// exceed mPattern.mEndScore.
				if (_stepScore > 0)
				{
					if (_player.mIdInGame == 0 || _player.mIdInGame == 2)
					{
						mRoundScores[0] += _stepScore;
						if (mRoundScores[0] + 
						    (mScoreHistoryCount == 0 ? 0 : mTeams[0].mScoreHistory[mScoreHistoryCount - 1].mScoreRecorded) >
						    mPattern.mEndScore)
							return true;
					}
					else
					{
						mRoundScores[1] += _stepScore;
						if (mRoundScores[1] +
						    (mScoreHistoryCount == 0 ? 0 : mTeams[1].mScoreHistory[mScoreHistoryCount - 1].mScoreRecorded) >
						    mPattern.mEndScore)
							return true;
					} 	
				}
			}
			
			if (_player.mDeck.mDominoCount == 0)
				return true;
			
			// An end stays open while the table deck holds fewer than
			// DominoPattern.sDominoValueCount dominoes with its value. When ends 0 and 1 and, with
			// a cross, ends 2 and 3 have all reached that count, the round is blocked and
			// mFisherId records the mover.
			if (mDeck.mDominoInfo [mTableEnds [0]].mCount < DominoPattern.sDominoValueCount)
				return false;

            if (mDeck.mDominoInfo [mTableEnds [1]].mCount < DominoPattern.sDominoValueCount)
				return false;
			
            if (mIsRealCross)
            {
                if (mDeck.mDominoInfo[mTableEnds[2]].mCount < DominoPattern.sDominoValueCount)
                    return false;
                if (mDeck.mDominoInfo[mTableEnds[3]].mCount < DominoPattern.sDominoValueCount)
                    return false;
            }
			mFisherId = _player.mIdInGame;
			return true;
		}
		
		
		/// <summary>
		/// Performs the same table bookkeeping as PlayerStep for a domino that already carries its
		/// end in mTableEnd. It does no scoring, no round-end checks and no slot allocation, so the
		/// caller supplies a TableDomino with mIdInArray already set.
		/// </summary>
		public sealed override void TableStep(TableDomino _tableDomino)
		{
			bool isDouble = _tableDomino.mDominoValue1 == _tableDomino.mDominoValue2;
			int tableEnd = _tableDomino.mTableEnd;

			int value1 = _tableDomino.mDominoValue1;
			int value2 = _tableDomino.mDominoValue2;
			
			if (mTableEnds [0] < 0)
			{
				mIsRealCross = isDouble;
				if (isDouble)
					mRealCrossId = _tableDomino.mIdInArray;
				mTableEnds [0] = value1;
				mTableEnds [1] = value2;
				
				if (_tableDomino.mDominoValue1 == _tableDomino.mDominoValue2)
				{
					mTableEnds [2] = value1;
                    mTableEnds [3] = value1;
					mEndScores [0] = mEndScores [1] = value1 + value2;
					mEndIsCleft [0] = mEndIsCleft [1] = mEndIsCleft [2] = mEndIsCleft [3] = true;
				}
				else
				{
					mEndScores [0] = value1;
					mEndScores [1] = value2;
				}
				
				_tableDomino.mEnds[0] = null;
				_tableDomino.mEnds[1] = null;
				mEnds[0] = _tableDomino;
				mEnds[1] = _tableDomino;
			}
			else
			{
				if (mIsRealCross)
				{
					mEndCounts [tableEnd]++;
				}
				else
				{
					mEnds[tableEnd].mEnds[tableEnd] = _tableDomino;
					_tableDomino.mEnds[tableEnd] = null;
					_tableDomino.mEnds[tableEnd == 0 ? 1 : 0] = mEnds[tableEnd];
					mEnds[tableEnd] = _tableDomino;

					TableDomino cleft = mEndCleft [tableEnd];
					if (cleft == null)
					{
						if (isDouble)
							mEndCleft [tableEnd] = _tableDomino;
					}
					else
					{
						mIsRealCross = true;
						mRealCrossId = cleft.mIdInArray;
						mTableEnds [2] = mTableEnds [3] = cleft.mDominoValue1;
                        mEndCounts [tableEnd] = 1;
						mEndCounts [tableEnd == 0 ? 1 : 0] = cleft.mIdInArray;
					}
				}
					
				// Unlike PlayerStep, a double does not rewrite mTableEnds here. A double played on
				// an end already shows that end's value, so the end value does not change.
				mEndIsCleft [tableEnd] = isDouble;
				if (isDouble)
				{
					mEndScores [tableEnd] = value1 + value2;
				}
				else
				{
					if (mTableEnds[tableEnd] == value1)
					{
						mEndScores [tableEnd] = value2;
						mTableEnds [tableEnd] = value2;	
					}
					else
					{
						mEndScores [tableEnd] = value1;
						mTableEnds [tableEnd] = value1;	
					}
				}
			}
			mDeck.DominoAdd(value1, value2);
		}
		
		
		public sealed override bool HasRealCross()
		{
			return mIsRealCross;
		}

		
		/// <summary>
		/// Player ids 0 and 2 add to team 0 and every other id adds to team 1.
		/// </summary>
		public sealed override void AddRoundScore(int _playerId, int _score)
		{
			mRoundScores [(_playerId == 0 || _playerId == 2) ? 0 : 1] += _score;
		}
		

		/// <summary>
		/// Returns the running total: the last recorded score plus the current round's points. The
		/// remembered part comes only from history.
		/// </summary>
		public sealed override void GetRoundScore(int _teamId, out int _recorded, out int _remembered)
		{	
			if (mScoreHistoryCount == 0) {
				_recorded = 0;
				_remembered = 0;
			}
			else
			{
				RoundScore rScore = mTeams[_teamId].mScoreHistory[mScoreHistoryCount - 1];
				_recorded = rScore.mScoreRecorded;
				_remembered = rScore.mScoreRemembered;
			}

			_recorded += mRoundScores[_teamId];
		}


		/// <summary>
		/// Reads a stored round: the latest one when roundId is negative, or the given index
		/// otherwise. Before any round has been recorded it reports zeros and no fish. The current
		/// round's points are not included.
		/// </summary>
		public sealed override void GetRoundEndScore(int _teamId, out int _recorded, out int _remembered, out bool _isFish, int roundId = -1)
		{
			if (mScoreHistoryCount == 0)
			{
				_recorded = 0;
				_remembered = 0;
				_isFish = false;
			}
			else
			{
				RoundScore score = mTeams[_teamId].mScoreHistory[roundId < 0 ? mScoreHistoryCount - 1 : roundId];
				_recorded = score.mScoreRecorded;
				_remembered = score.mScoreRemembered;
				_isFish = score.mIsFish;
			}
		}
		
		
		/// <summary>
		/// Closes the round. team1 is the current player's team. Each team gets a RoundScore entry
		/// at index mScoreHistoryCount, reusing a list element left from an earlier game when one
		/// exists and appending a new one otherwise. Fish or cannot-step rounds go to
		/// CalcFishScore, and all other rounds go to CalcScore. Returns what those methods return,
		/// or true for the all-fives case.
		/// </summary>
		public sealed override bool GetGameScore(GamePlayer _curPlayer, bool _isCannotStep = false)
		{
			Team team1;
            Team team2;
            RoundScore score1prev;
            RoundScore score2prev;
            RoundScore score1cur;
            RoundScore score2cur;

            int roundScore1;
            int roundScore2;

            if (_curPlayer.mIdInGame == 0 || _curPlayer.mIdInGame == 2)
            {
				roundScore1 = mRoundScores [0];
				roundScore2 = mRoundScores [1];
				team1 = mTeams [0];
				team2 = mTeams [1];
			}
			else
			{
				roundScore1 = mRoundScores [1];
				roundScore2 = mRoundScores [0];
				team1 = mTeams [1];
				team2 = mTeams [0];
			}
			// In the first round there is no previous entry, so the previous and current
			// RoundScore are the same cleared object and ScoreRecord receives it as both.
			if (mScoreHistoryCount == 0)
			{
				if (mScoreHistoryCount < team1.mScoreHistory.Count)
				{
					score1prev = team1.mScoreHistory[mScoreHistoryCount];
					score2prev = team2.mScoreHistory[mScoreHistoryCount];
				}
				else
				{
					score1prev = new RoundScore();
					team1.mScoreHistory.Add(score1prev);
					score2prev = new RoundScore();
					team2.mScoreHistory.Add(score2prev);
				}
				
				score1prev.Clear();
				score2prev.Clear();
				
				score1cur = score1prev;
				score2cur = score2prev;
			}
			else
			{
				score1prev = team1.mScoreHistory[mScoreHistoryCount - 1];
				score2prev = team2.mScoreHistory[mScoreHistoryCount - 1];
				if (mScoreHistoryCount < team1.mScoreHistory.Count)
				{
					score1cur = team1.mScoreHistory[mScoreHistoryCount];
					score2cur = team2.mScoreHistory[mScoreHistoryCount];
				}
				else
				{
					score1cur = new RoundScore();
					team1.mScoreHistory.Add(score1cur);
					score2cur = new RoundScore();
					team2.mScoreHistory.Add(score2cur);
				}
			}
			
			// The count advances before scoring, so IsGameEnd, IsWinner and GetRoundScore
			// afterwards read this new entry as index count-1.
			mScoreHistoryCount++;
			int teamScore2 = team2.GetGameScore();

			bool isRecorded = false;
			if (mFisherId > -1 || _isCannotStep)
			{
				score1cur.mIsFish = mFisherId > -1;
				score2cur.mIsFish = false;
				
				// A block with a cross, all four ends showing 5 and ends 2 and 3 both used passes
				// mEndScore + 1 to the current team's ScoreRecord. This early return skips the
				// start-player rotation below.
				if (mTableEnds [0] == 5 && mTableEnds [1] == 5 && mTableEnds [2] == 5 && mTableEnds [3] == 5 && mIsRealCross  && mEndCounts [2] > 0 && mEndCounts [3] > 0) 
				{	
                    score1cur.ScoreRecord(score1prev, mPattern.mEndScore + 1);
				    score2cur.ScoreClearRemembered (score2prev, roundScore2);
					return true;
				}

				int teamScore1 = team1.GetGameScore();
				isRecorded = CalcFishScore(score1prev, score2prev, score1cur, score2cur, teamScore1, teamScore2, roundScore1, roundScore2);
			}
			else
			{
				score1cur.mIsFish = false;
				score2cur.mIsFish = false;
				isRecorded = CalcScore(score1prev, score2prev, score1cur, score2cur, teamScore2, roundScore1, roundScore2);
			}

			// The next starter comes from the team opposite the current starter, at the id that
			// mPattern.GetNextPlayerId gives. Setting mStartDominoValue1 to -1 lets later rounds
			// open with any domino.
			if (mStartPlayer.mIdInGame == 0 || mStartPlayer.mIdInGame == 2)
				team2 = mTeams [1];
			else
				team2 = mTeams [0];

			mStartPlayer = team2.GetPlayer (mPattern.GetNextPlayerId(mStartPlayer.mIdInGame));
			mStartDominoValue1 = -1;

			return isRecorded;
		}

		/// <summary>
		/// The team that finished records the opponents' hand total, rounded up to a multiple of
		/// five and divided by five, plus its own round points. Once its previous recorded score
		/// plus its round points reach sMaxCountFromHands, only its round points are recorded. For
		/// example, an enemy hand of 23 gives 4 plus 1 for the remainder, and with 2 round points
		/// the team records 7.
		/// </summary>
		protected bool CalcScore(RoundScore prevScoreMy, RoundScore prevScoreEnemy, RoundScore curScoreMy, RoundScore curScoreEnemy, int scoreThisGameEnemy, int roundScoreMy, int roundScoreEnemy)
		{
			if (prevScoreMy.mScoreRecorded + roundScoreMy < GamePattern_PHONE.sMaxCountFromHands)
			{
				int calcScore = scoreThisGameEnemy % 5;
				if (calcScore > 0)
				    calcScore = 1;
				scoreThisGameEnemy /= 5;
				scoreThisGameEnemy += calcScore;
				scoreThisGameEnemy += roundScoreMy;
			}
			else
			{
				scoreThisGameEnemy = roundScoreMy;
			}

            curScoreMy.ScoreRecord(prevScoreMy, scoreThisGameEnemy);
            curScoreEnemy.ScoreClearRemembered(prevScoreEnemy, roundScoreEnemy);
            return true;
            
        }

		/// <summary>
		/// In a blocked round the team with the lower hand total records the other team's total,
		/// using the same rounding and cap as CalcScore. The other team only has its remembered
		/// score cleared.
		/// </summary>
		protected bool CalcFishScore(RoundScore prevScoreMy, RoundScore prevScoreEnemy, RoundScore curScoreMy, RoundScore curScoreEnemy, int scoreThisGameMy, int scoreThisGameEnemy, int roundScoreMy, int roundScoreEnemy)
		{
			int calcScore;

			if (scoreThisGameEnemy > scoreThisGameMy)
			{
				if (prevScoreMy.mScoreRecorded + roundScoreMy < GamePattern_PHONE.sMaxCountFromHands)
				{
					calcScore = scoreThisGameEnemy % 5;
					if (calcScore > 0)
						calcScore = 1;
					scoreThisGameEnemy /= 5;
					scoreThisGameEnemy += calcScore;
					scoreThisGameEnemy += roundScoreMy;
				}
				else
				{
					scoreThisGameEnemy = roundScoreMy;
				}

                curScoreMy.ScoreRecord(prevScoreMy, scoreThisGameEnemy);
                curScoreEnemy.ScoreClearRemembered(prevScoreEnemy, roundScoreEnemy);
                return true;
			}
			
			if (scoreThisGameEnemy < scoreThisGameMy)
			{
				if (prevScoreEnemy.mScoreRecorded + roundScoreEnemy < GamePattern_PHONE.sMaxCountFromHands)
				{
					calcScore = scoreThisGameMy % 5;
					if (calcScore > 0)
						calcScore = 1;
					scoreThisGameMy /= 5;
					scoreThisGameMy += calcScore;
					scoreThisGameMy += roundScoreEnemy;
				}
				else
				{
					scoreThisGameMy = roundScoreEnemy;
				}

                curScoreEnemy.ScoreRecord(prevScoreEnemy, scoreThisGameMy);
                curScoreMy.ScoreClearRemembered(prevScoreMy, roundScoreMy);
                return true;
            }

			// With equal hand totals neither team records a hand score and the method returns
			// false.
			curScoreMy.ScoreClearRemembered(prevScoreMy, roundScoreMy);
			curScoreEnemy.ScoreClearRemembered(prevScoreEnemy, roundScoreEnemy);
            return false;
		}
		
		/// <summary>
		/// The game ends when either team's latest recorded score exceeds mPattern.mEndScore,
		/// unless both are equal. Needs at least one recorded round, because index count-1 is read
		/// directly.
		/// </summary>
		public sealed override bool IsGameEnd()
		{
			int id = mScoreHistoryCount - 1;
			int score1 = mTeams [0].mScoreHistory [id].mScoreRecorded;
			int score2 = mTeams [1].mScoreHistory [id].mScoreRecorded;
			
			return score1 != score2 && (score1 > mPattern.mEndScore || score2 > mPattern.mEndScore);
		}
		
		
		/// <summary>
		/// Reads table dominoes (values and end only), the cross index, the round points, the score
		/// history (team 0's entry, then team 1's entry, for each round) and finally the start
		/// domino. The order must match the writer exactly. History elements from earlier games are
		/// reused before new ones are appended.
		/// </summary>
		public sealed override void Read(UnityEngine.Networking.NetworkReader _stream)
		{
			mTableDominosCount = _stream.ReadInt32 ();
			
			TableDomino dom;
			for (int i = 0; i < mTableDominosCount; i++)
			{
				dom = mTableDominos[i];
				dom.mDominoValue1 = _stream.ReadInt32 ();
				dom.mDominoValue2 = _stream.ReadInt32 ();
				dom.mTableEnd = _stream.ReadInt32 ();
			}
			
			mRealCrossId = _stream.ReadInt32 ();
			mRoundScores [0] = _stream.ReadInt32 ();
			mRoundScores [1] = _stream.ReadInt32 ();
			
			mScoreHistoryCount = _stream.ReadInt32 ();
			List<RoundScore> firstHistory = mTeams [0].mScoreHistory;
			List<RoundScore> secondHistory = mTeams [1].mScoreHistory;
			
			RoundScore score;
			
			for (int i = 0; i < mScoreHistoryCount; i++)
			{
				if (i < firstHistory.Count)
				{
					score = firstHistory[i];
					score.ReadRoundEnd(_stream);
					score = secondHistory[i];
					score.ReadRoundEnd(_stream);
				}
				else
				{
					score = new RoundScore();
					score.ReadRoundEnd(_stream);
					firstHistory.Add(score);
					score = new RoundScore();
					score.ReadRoundEnd(_stream);
					secondHistory.Add(score);
				}
			}
			
			mStartDominoValue1 = _stream.ReadInt32 ();
			mStartDominoValue2 = _stream.ReadInt32 ();
		}


		/// <summary>
		/// Fills _dominoCanUsed with flattened value pairs, two ints per domino, for the dominoes
		/// that fit an active end, and returns false at once if none of the end values is held. The
		/// result is true only if some non-double candidate fails the test below for both its newly
		/// exposed value and every other active end. The test is a table count below
		/// sDominoValueCount, together with either a count below sDominoValueMax or that value's
		/// double already being placed.
		/// </summary>
		public sealed override bool GetDominoCanUsed(GamePlayer _player, ref List<int> _dominoCanUsed)
		{	
			_dominoCanUsed.Clear();
			
			int end1 = mTableEnds [0];
            int end2 = mTableEnds [1];
            int end3 = mTableEnds[2];
            int end4 = mTableEnds[3];

            DominoDeck playerDeck = _player.mDeck;
			DominoInDeck [] playerInfo = playerDeck.mDominoInfo;
			
			if (playerInfo[end1].mCount == 0 && playerInfo[end2].mCount == 0)	
			{	
                if (!mIsRealCross || (playerInfo[end3].mCount == 0 && playerInfo[end4].mCount == 0))	
					return false;
			}
			
			bool hasStep = false;
			bool [] pairs;
			DominoInDeck infoStepFirst;
			int end;
			int valueUsed;
			DominoInDeck infoStepUsed;

			for (int i = 0; i < playerInfo.Length; i++)
			{
				infoStepFirst = playerInfo[i];
				if (infoStepFirst.mCount == 0)
					continue;
				
				pairs = infoStepFirst.mPairs;
				// Starting j at i visits each combination with i not above j only once.
				for (int j = i; j < pairs.Length; j++)
				{
					if (!pairs[j])
						continue;

					// A double is listed when it matches any end, with ends 2 and 3 counting
					// whenever mIsRealCross is set. A double never sets the returned flag.
					if (i == j)
					{
						if (i == end1 || i == end2 || (mIsRealCross && (i == end3 || i == end4)))
						{
							_dominoCanUsed.Add(i);
							_dominoCanUsed.Add(j);
						}
						else
						{
							continue;
						}
					}
					else
					{
						end = -1;
						
						// End 0 is tested before end 1, so a domino matching both is checked only
						// against end 0. It can still be listed again if it also matches end 2 or
						// 3.
						if (i == end1 || j == end1)	
						{
							end = 0;
							_dominoCanUsed.Add(i);
							_dominoCanUsed.Add(j);
							valueUsed = i == end1 ? j : i;
							infoStepUsed = mDeck.mDominoInfo[valueUsed];
							if (infoStepUsed.mCount < DominoPattern.sDominoValueCount &&
							    (infoStepUsed.mCount < DominoPattern.sDominoValueMax ||
							 infoStepUsed.mPairs[valueUsed]))
								continue;
						}
						else if (i == end2 || j == end2)
						{
							end = 1;
							_dominoCanUsed.Add(i);
							_dominoCanUsed.Add(j);
                            valueUsed = i == end2 ? j : i;
							infoStepUsed = mDeck.mDominoInfo[valueUsed];
							if (infoStepUsed.mCount < DominoPattern.sDominoValueCount &&
							    (infoStepUsed.mCount < DominoPattern.sDominoValueMax ||
							     infoStepUsed.mPairs[valueUsed]))
								continue;
						}
					
						if (mIsRealCross && mEndCounts [0] > 0 && mEndCounts [1] > 0)
						{
							if (i == end3 || j == end3)
							{
								end = 2;
								_dominoCanUsed.Add(i);
								_dominoCanUsed.Add(j);
                                valueUsed = i == end3 ? j : i;
								infoStepUsed = mDeck.mDominoInfo[valueUsed];
								if (infoStepUsed.mCount < DominoPattern.sDominoValueCount &&
								    (infoStepUsed.mCount < DominoPattern.sDominoValueMax ||
								     infoStepUsed.mPairs[valueUsed]))
									continue;
							}
							else if (i == end4 || j == end4)
							{
								end = 3;
								_dominoCanUsed.Add(i);
								_dominoCanUsed.Add(j);
                                valueUsed = i == end4 ? j : i;
								infoStepUsed = mDeck.mDominoInfo[valueUsed];
								if (infoStepUsed.mCount < DominoPattern.sDominoValueCount &&
								    (infoStepUsed.mCount < DominoPattern.sDominoValueMax ||
								     infoStepUsed.mPairs[valueUsed]))
									continue;
							}
							else if (end < 0)
							{
								continue;
							}
						}
						else if (end < 0)
						{
							continue;
						}
						
						// After the flag is set, the remaining candidates are only collected and
						// no longer tested.
						if (hasStep)
							continue;

						// Each end other than the one just played must also fail the test for the
						// flag to be set.
						if (end != 0)
						{
							valueUsed = mTableEnds [0];
							infoStepUsed = mDeck.mDominoInfo[valueUsed];
							if (infoStepUsed.mCount < DominoPattern.sDominoValueCount &&
							    (infoStepUsed.mCount < DominoPattern.sDominoValueMax ||
							     infoStepUsed.mPairs[valueUsed]))
								continue;
						}
						
						if (end != 1)
						{
							valueUsed = mTableEnds [1];
							infoStepUsed = mDeck.mDominoInfo[valueUsed];
							if (infoStepUsed.mCount < DominoPattern.sDominoValueCount &&
							    (infoStepUsed.mCount < DominoPattern.sDominoValueMax ||
							     infoStepUsed.mPairs[valueUsed]))
								continue;
						}

						if (mIsRealCross && mEndCounts [0] > 0 && mEndCounts [1] > 0)
						{
                            if (end != 2)
                            {
                                valueUsed = mTableEnds[2];
                                infoStepUsed = mDeck.mDominoInfo[valueUsed];
                                if (infoStepUsed.mCount < DominoPattern.sDominoValueCount &&
                                    (infoStepUsed.mCount < DominoPattern.sDominoValueMax ||
                                     infoStepUsed.mPairs[valueUsed]))
                                    continue;
                            }

                            if (end != 3)
                            {
                                valueUsed = mTableEnds[3];
                                infoStepUsed = mDeck.mDominoInfo[valueUsed];
                                if (infoStepUsed.mCount < DominoPattern.sDominoValueCount &&
                                    (infoStepUsed.mCount < DominoPattern.sDominoValueMax ||
                                     infoStepUsed.mPairs[valueUsed]))
                                    continue;
                            }
						}
                            
						hasStep = true;
					}
				}
			}
			
			return hasStep;
		}
		

		/// <summary>
		/// With no fixed start domino every held domino is listed. Otherwise only the start domino
		/// is listed, and only if the player holds it.
		/// </summary>
		public sealed override void GetDominoCanUsedFirstStep(GamePlayer _player, ref List<int> _dominoCanUsed)
		{
			_dominoCanUsed.Clear();
			
			DominoDeck playerDeck = _player.mDeck;
			DominoInDeck [] playerInfo = playerDeck.mDominoInfo;
			
			if (mStartDominoValue1 < 0)
			{
				bool [] pairs;
				DominoInDeck infoFirst;
				for (int i = 0; i < playerInfo.Length; i++)
				{
					infoFirst = playerInfo[i];
					if (infoFirst.mCount == 0)
						continue;
					
					pairs = infoFirst.mPairs;
					for (int j = i; j < pairs.Length; j++)
					{
						if (pairs[j])
						{
							_dominoCanUsed.Add(i);
							_dominoCanUsed.Add(j);
						}
					}
				}
			}
			else
			{
				if (playerInfo[mStartDominoValue1].mPairs[mStartDominoValue2])
				{
					_dominoCanUsed.Add(mStartDominoValue1);
					_dominoCanUsed.Add(mStartDominoValue2);
				}
			}
		}
		
		
		/// <summary>
		/// Returns a bit mask of usable ends, with bit 0 for end 0 up to bit 3 for end 3, and 1 on
		/// an empty table. Two ends that match in value, score and double status are merged into
		/// the one with the smaller mEndCounts, and the lower index is kept on a tie. For example,
		/// ends 0 and 1 both showing a plain 4 with counts 3 and 1 give 2 for a 4-2 domino, while
		/// the same ends with equal counts give 1.
		/// </summary>
		public sealed override int EndsCanUsed(int _value1, int _value2)
		{
			if (mTableEnds [0] < 0)
				return 0x01;
			
			int step = 0x00;
			if (mTableEnds[0] == _value1 || mTableEnds [0] == _value2)
				step = 1;
			
			if (mTableEnds[1] == _value1 || mTableEnds [1] == _value2)
			{
				if (mTableEnds[1] == mTableEnds [0] && mEndScores [1] == mEndScores [0])	
				{
					if ((!mEndIsCleft [0] && !mEndIsCleft [1]) || (mEndIsCleft [0] && mEndIsCleft [1]))	
					{	
						if (mEndCounts [0] > mEndCounts [1])	
						{
							step &= ~1;
							step |= 2;
						}
					}
					else
					{
						step |= 2;						
					}
				}
				else
				{
					step |= 2;						
				}
			}

			// Ends 2 and 3 are considered only after the cross exists and both ends 0 and 1 have
			// counts. Each is compared with an already set bit so that an equivalent end replaces
			// it rather than adding to it.
			if (mIsRealCross && mEndCounts [0] > 0 && mEndCounts [1] > 0) {
				if (mTableEnds [2] == _value1 || mTableEnds [2] == _value2) {
					if ((step & 1) == 1 && mTableEnds [2] == mTableEnds [0] && mEndScores [2] == mEndScores [0]
					    && ((!mEndIsCleft [0] && !mEndIsCleft[2]) || (mEndIsCleft [0] && mEndIsCleft[2]))) {
						if (mEndCounts [0] > mEndCounts [2]) {	
							step &= ~1;
							step |= 0x04;
						}
					} else if ((step & 2) == 2 && mTableEnds [2] == mTableEnds [1] && mEndScores [2] == mEndScores [1]
					           && ((!mEndIsCleft[2] && !mEndIsCleft [1]) || (mEndIsCleft[2] && mEndIsCleft [1]))) {
						if (mEndCounts [1] > mEndCounts [2]) {	
							step &= ~2;
							step |= 0x04;
						}
					} else {
						step |= 0x04;						
					}
				}

                if (mTableEnds[3] == _value1 || mTableEnds[3] == _value2)
                {
                    if ((step & 1) == 1 && mTableEnds[3] == mTableEnds[0] && mEndScores[3] == mEndScores[0]
                        && ((!mEndIsCleft[0] && !mEndIsCleft[3]) || (mEndIsCleft[0] && mEndIsCleft[3])))
                    {
                        if (mEndCounts[0] > mEndCounts[3])
                        {
                            step &= ~1;
                            step |= 0x08;
                        }
                    }
                    else if ((step & 2) == 2 && mTableEnds[3] == mTableEnds[1] && mEndScores[3] == mEndScores[1]
                             && ((!mEndIsCleft[3] && !mEndIsCleft[1]) || (mEndIsCleft[3] && mEndIsCleft[1])))
                    {
                        if (mEndCounts[1] > mEndCounts[3])
                        {
                            step &= ~2;
                            step |= 0x08;
                        }
                    }
                    else if ((step & 4) == 4 && mTableEnds[3] == mTableEnds[2] && mEndScores[3] == mEndScores[2]
                             && ((!mEndIsCleft[3] && !mEndIsCleft[2]) || (mEndIsCleft[3] && mEndIsCleft[2])))
                    {
                        if (mEndCounts[2] > mEndCounts[3])
                        {
                            step &= ~4;
                            step |= 0x08;
                        }
                    }
                    else
                    {
                        step |= 0x08;
                    }
                }
            }

            return step;
		}
		
		
		/// <summary>
		/// On an empty table any domino is allowed if no start domino is fixed; otherwise only the
		/// start domino, in either orientation. Otherwise one half must equal the chosen end's
		/// value.
		/// </summary>
		public sealed override bool IsDominoCanUsed(int _value1, int _value2, int _dominoEndId)
		{
			int v = mTableEnds [_dominoEndId];
			if (v < 0)
				return mStartDominoValue1 < 0 ||((mStartDominoValue1 == _value1 && mStartDominoValue2 == _value2) || (mStartDominoValue1 == _value2 && mStartDominoValue2 == _value1));
	
			return _value1 == v || _value2 == v;
		}

        /// <summary>
        /// The team with the higher latest recorded score wins. On a tie the method reports ids 1
        /// and 3 as winners, and it needs at least one recorded round.
        /// </summary>
        public override bool IsWinner(int _id)
        {
            if (mTeams[0].mScoreHistory[mScoreHistoryCount - 1].mScoreRecorded > mTeams[1].mScoreHistory[mScoreHistoryCount - 1].mScoreRecorded)
            {
                return _id == 0 || _id == 2;
            }
            else
            {
                return _id == 1 || _id == 3;
            }
        }

    }
}
