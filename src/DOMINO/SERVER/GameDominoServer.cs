/*
 * Runs one domino game: it deals hands, times each turn, takes a submitted step or asks the rules
 * for one, manages the market draw pile, and queues the results as commands on
 * GameDominoClient.Instance. Init builds the rules from mPattern and waits in WAIT_USERS while
 * UserReady counts players. Start then deals and enters START. Update must be called repeatedly
 * and returns true only on the call that ends a round. SendRoundEnd then sets END or
 * BETWEEN_ROUNDS, and Update re-deals once the pause expires, or at once after RETAKE.
 */
using UnityEngine;
using System;

using DOMINO.CLIENT;

namespace DOMINO.SERVER
{
    namespace GAME_DOMINO
    {

        public class GameDominoServer : Game
        {
		    public int			mLobbyId	= new int();
		    public int			mLobbySecure = new int();	// сетевой ключ
		    private int			mReadyCount = new int();
		    public GamePlayerServer mCurPlayer;
		    /// <summary>
		    /// The constructor fills slots 0 to 3, so MaxPlayerCount must be at least 4; the loops
		    /// only visit the first mPattern.mNumPlayers slots.
		    /// </summary>
		    public GamePlayerServer[]	mPlayers = new GamePlayerServer[NetworkableConfig.MaxPlayerCount];
		    /// <summary>
		    /// Draw pile that Start fills with every undealt tile and Update takes from the top;
		    /// only the first mMarketDominosCount entries are valid, and all undealt tiles must fit
		    /// in the 21 slots.
		    /// </summary>
		    public DominoPattern[]		mMarketDominos = new DominoPattern[21];
		    public int			mStepDominoValue1 = new int();
		    public int			mStepDominoValue2 = new int();  // значение доминошки по второй половине пары
		    public int			mStepEnd = new int();	// какой конец стола должен принять сделанный шаг. равно -1 если шаг недопустим. 
		    /// <summary>
		    /// Millisecond deadline on GameManager.sMilliseconds: in START it ends the current
		    /// turn, and in BETWEEN_ROUNDS it triggers the next deal.
		    /// </summary>
		    public long			mUpdateEndTime = new long();
		    public int			mMarketDominosCount = new int();
		    /// <summary>
		    /// Indexed by value: an entry is true while the market holds a tile with mIsCleft set
		    /// and that mValue1; the array is passed to mRules.CheckMarketFish.
		    /// </summary>
		    private bool[]		mMarketCleftFlags = new bool[DominoPattern.sDominoValueCount];
		    /// <summary>
		    /// Turns in a row on which a player could neither step nor draw; any step resets it,
		    /// and reaching mNumPlayers ends the round as blocked.
		    /// </summary>
		    private int			mPlayersCannotStepCount = new int();

		    public GameDominoServer():base()
		    {
			    mPlayers[0] = new GamePlayerServer (0, this);
			    mPlayers[1] = new GamePlayerServer (1, this);
			    mPlayers[2] = new GamePlayerServer (2, this);
			    mPlayers[3] = new GamePlayerServer (3, this);

			    mPlayers[0].mPartner = mPlayers[2];
			    mPlayers[1].mPartner = mPlayers[3];
			    mPlayers[2].mPartner = mPlayers[0];
			    mPlayers[3].mPartner = mPlayers[1];
		    }							

		    /// <summary>
		    /// Starts a new game in WAIT_USERS. mPattern must already be set, since the rules are
		    /// built from it, and nothing is dealt until Start.
		    /// </summary>
		    public void Init()
		    {
			    mReadyCount = 0;
			    mStepDominoValue1 = -1;
			    mMarketDominosCount = 0;
			    mUpdateEndTime = GameManager.sMilliseconds + 60000;

			    mRules = mPattern.CreateRules();
			    mRules.Init(mPlayers);

			    SetupPhase(EnumGameState.WAIT_USERS);
		    }			

		    public sealed override void Clear()
		    {
			    SetupPhase(EnumGameState.IDLE);

			    for(int i=0; i<mPattern.mNumPlayers; i++)
			    {
				    mPlayers[i].Clear();
			    }

			    mPattern.RemoveRules(mRules);
			    mRules = null;
			    mPattern = null;

			    mCurPlayer = null;
			    mLobbySecure = -1;
			    mMarketDominosCount = 0;
		    }		

		    private void SetupPhase(EnumGameState _phase)
		    {
			    mState = _phase;
		    }

            /// <summary>
            /// Deals a round. The state stays WAIT_USERS while dealing and becomes START at the
            /// end, unless a hand needs a retake. _isGameStart is only forwarded to SendGameStart,
            /// and Update passes false for deals after BETWEEN_ROUNDS.
            /// </summary>
            public void Start(bool _isGameStart = true)
		    {
			    SetupPhase(EnumGameState.WAIT_USERS);
			    mStartTime = GameManager.sMilliseconds;
			    mStepDominoValue1 = -1;
			    mMarketDominosCount = 0;
			    mPlayersCannotStepCount = 0;
			    mRules.GameStart(mPlayers);
			
			    int[] _numbers = new int[DominoPattern.sNumDomino28];
			    int _r1, _r2;
			    GamePlayerServer _pla;
			    DominoPattern[] _dominos = mPattern.mDominoPatterns;
			    DominoPattern _DominoPat, _DominoStart = null ;
			    // A start player named by the rules is used as is; otherwise a random seat starts
			    // and may be handed the pattern's start domino.
			    mCurPlayer = (GamePlayerServer)mRules.mStartPlayer;
			
			    if (mCurPlayer != null)
			    {
				    mCurPlayer.GameStart();
			    }
			    else
			    {
				    mCurPlayer = mPlayers[RandomGenerator.Range(0, mPattern.mNumPlayers)];
				    mCurPlayer.GameStart();

				    if (mPattern.mStartDominoId > -1)
				    {
					    // The tile is added after GameStart so it stays in the starting hand;
					    // _DominoStart then keeps it out of the pool.
					    mCurPlayer.mDeck.DominoAdd(mPattern.mStartDominoValue1, mPattern.mStartDominoValue2);
					    _DominoStart = mPattern.mDominoPatterns[mPattern.mStartDominoId];
				    }
			    }

			    //	Init numbers
			    for(int i=0; i<mPattern.mNumDominoInDeck; i++)
				    _numbers[i] = i;
			
			    int _max = mPattern.mNumDominoInDeckNulable;
			    int _maxD = mPattern.mNumDominoInDeck;
			    // Removes the start tile from the pool: its slot gets the id _max, and both bounds
			    // shrink by one. Example with 28 tiles, _max 27 and start id 5: slot 5 becomes 27
			    // and _max becomes 26, so id 5 is gone while 27 stays reachable.
			    if (_DominoStart != null)
			    {
				    _numbers[_DominoStart.mId] = _max;

				    _max--;
				    _maxD--;
			    }

			    int _temp;
			    // Randomize
			    for(int i=0; i<_maxD; i++)
			    {
				    _r1 = (int)(RandomGenerator.Get()*(_max));
				    _temp = _numbers[i];
				    _numbers[i] = _numbers[_r1];
				    _numbers[_r1] = _temp;
			    }

			
			    DominoDeck _deck;

			    for (int i=0; i<mPattern.mNumPlayers; i++)
			    {
				    _pla = mPlayers[i];
				    _deck = _pla.mDeck;

				    if (_pla != mCurPlayer)
				    {
					    _pla.GameStart();
				    }

				    // Fill hand
				    while (_deck.mDominoCount < mPattern.mNumDominoInHand)
				    {
					    _r1 = (int)(RandomGenerator.Get()*(_max));
					    _r2 = _numbers[_r1];
					    _DominoPat = _dominos[_r2];
					
					    // Swap-remove: the last pool entry fills the slot just taken and the pool
					    // shrinks, so each tile can be dealt only once.
					    _numbers[_r1] = _numbers[_max--];

					    _deck.DominoAdd( _DominoPat);
				    }

				    // A hand that needs a retake stops the deal; mCurPlayer is cleared, and the
				    // next Update calls Start to re-deal everything.
				    if (_deck.CheckRetake())
				    {
					    mCurPlayer = null;
					    mState = EnumGameState.RETAKE;
					    return;
				    }
			    }			

			    if (mCurPlayer == null)
			    {
				    mState = EnumGameState.RETAKE;
				    return;
			    }

			    // The first turn lasts sPlayerExtraPeriod, plus a full step time when mIsNotAwake
			    // is set, which Ready does for every seat given a connection.
			    mUpdateEndTime = mStartTime + sPlayerExtraPeriod;

			    if (mCurPlayer.mIsNotAwake)
			    {
				    mUpdateEndTime += mPattern.mGameDominoTimeStepSeveral;
			    }

			    mRules.SetupStart(mCurPlayer, _DominoStart);

			    if (mPattern.mIsWithMarket)
			    {
				    for (int i=0; i<DominoPattern.sDominoValueCount; i++)
					    mMarketCleftFlags[i] = false;

				    while( _max >= 0)
				    {
					    _r1 = (int)(RandomGenerator.Get()*(_max));
					    _r2 = _numbers[_r1];
					    _DominoPat = _dominos[_r2];
					
					    _numbers[_r1] = _numbers[_max--];

					    mMarketDominos[mMarketDominosCount++] = _DominoPat;
					    if (_DominoPat.mIsCleft)
					    {
						    mMarketCleftFlags[_DominoPat.mValue1] = true;
					    }
				    }
			    }
			
			    for (int i=0; i<mPattern.mNumPlayers; i++)
			    {
				    _pla = mPlayers[i];

				    if (_pla.mConnection != null)
				    {
					    _pla.mConnection.SendGameStart(mCurPlayer.mIdInGame, _DominoStart, (int)mPattern.mGameDominoTimeStepSeveral, _isGameStart);
				    }
			    }

			    SetupPhase(EnumGameState.START);
		    }		
		
            /// <summary>
            /// One tick of play. A step stored by PlayerStep is applied as soon as Update runs.
            /// Without one, Update waits for mUpdateEndTime and then asks the rules, whose answer
            /// leads to a step, a market draw or a pass.
            /// </summary>
            public bool Update()
		    {
			    if (mState == EnumGameState.RETAKE)
			    {
				    Start();
			
				    return false;
			    }
			
			    if (mState != EnumGameState.START)
			    {
				    if (mState == EnumGameState.BETWEEN_ROUNDS && GameManager.sMilliseconds > mUpdateEndTime)
				    {
					    Start( false);
				    }

				    return false;
			    }

			    if (mUpdateEndTime > GameManager.sMilliseconds && mStepDominoValue1 < 0)
			    {
				    return false;
			    }

			    if (mStepDominoValue1 < 0)
			    {
				    // The rules fill both values for the current player and return the table end,
				    // or a negative end when no tile fits.
				    mStepEnd = mRules.GetPlayerStep( mCurPlayer, mPlayers, ref mStepDominoValue1, ref mStepDominoValue2);

				    if (mStepEnd < 0)
				    {

					    mStepDominoValue1 = -1;

					    if (mPattern.mIsWithMarket)
					    {
						    // The last market tile is drawn only when a fisher is set. With
						    // mFisherId -1 and one tile left, the player cannot draw; with two
						    // left, they draw one and one remains.
						    if (mMarketDominosCount > 1 || (mRules.mFisherId > -1 && mMarketDominosCount > 0))
						    {
							    mMarketDominosCount--;
							    DominoPattern _market = mMarketDominos[mMarketDominosCount];
							    mMarketDominos[mMarketDominosCount] = null;
							
							    if (_market.mIsCleft)
							    {
								    mMarketCleftFlags[_market.mValue1] = false;
							    }

							    mCurPlayer.mDeck.DominoAdd( _market);
							    mUpdateEndTime = GameManager.sMilliseconds + sPlayerExtraPeriod;

							    if (mCurPlayer.mIsNotAwake)
							    {
								    mCurPlayer.mIsNotAwakeTime = GameManager.sSecondsRelative + 20;
								    mUpdateEndTime += mRules.GetPlayerStepTime( mCurPlayer);
							    }

							    SendGamePlayerGetMarket( _market.mValue1, _market.mValue2);

							    return false;
						    }

						    mPlayersCannotStepCount++;

						    if (mPlayersCannotStepCount >= mPattern.mNumPlayers)
						    {
							    SendRoundEnd( false);
							    return true;
						    }
					    }

					    SendGamePlayerStepCanNot();
					    StepToNextPlayer();
					
					    return false;
				    }

				    // For a player whose mUserId is above NetworkableConfig.UserMinId, the rules'
				    // step is thrown away and another mGameDominoTimeStepSeveral is given for a
				    // move through PlayerStep. The rules' answer still decides whether that player
				    // must draw or pass.
				    if (mCurPlayer.mUserId > NetworkableConfig.UserMinId)
				    {
					    mStepEnd = -1;
					    mStepDominoValue1 = -1;
					    mStepDominoValue2 = -1;
					    mUpdateEndTime = GameManager.sMilliseconds + mPattern.mGameDominoTimeStepSeveral;
					    return false;
				    }
			    }

			    mPlayersCannotStepCount = 0;

			    mCurPlayer.mDeck.DominoRemove( mStepDominoValue1, mStepDominoValue2);

			    int _stepValue = 0;
			    TableDomino _tail;

			    // The round ends when the rules report it after placing the tile, or when a fisher
			    // is set and CheckMarketFish rejects the current market flags.
			    if(mRules.PlayerStep( mCurPlayer, mStepDominoValue1, mStepDominoValue2, mStepEnd, ref _stepValue, out _tail)
				    || (mRules.mFisherId > -1 && !mRules.CheckMarketFish(mMarketCleftFlags)))
			    {
				    SendRoundEnd( true, mStepDominoValue1, mStepDominoValue2, _stepValue);
				    return true;
			    }

			    SendPlayerStep( mStepDominoValue1, mStepDominoValue2, _stepValue);

			    StepToNextPlayer();

			    return false;
		    }

		    /// <summary>
		    /// Passes the turn to the seat given by mPattern.GetNextPlayerId and clears the pending
		    /// step, so Update waits for a new one.
		    /// </summary>
		    private void StepToNextPlayer()
		    {
			    mCurPlayer = mPlayers[mPattern.GetNextPlayerId(mCurPlayer.mIdInGame)];
			    mStepDominoValue1 = -1;
			    mStepEnd = -1;

			    mUpdateEndTime = GameManager.sMilliseconds + sPlayerExtraPeriod;

			    if (mCurPlayer.mIsNotAwake)
			    {
				    mUpdateEndTime += mRules.GetPlayerStepTime( mCurPlayer);
			    }
		    }

            public bool IsEnded()
		    {
			    return mState == EnumGameState.END;
		    }		

		    public void Close()
		    {
			    SetupPhase( EnumGameState.IDLE);
		    }		

		    public bool UserDisconnected( GamePlayerServer _player)
		    {
			    return false;
		    }

            public GamePlayerServer GetPlayer(int _playerId, int _userId)
		    {
			    if (_playerId < 0 || _playerId >= mPattern.mNumPlayers)
				    return null;


			    GamePlayerServer _player = mPlayers[_playerId];

			    if (_player.mUserId != _userId)
				    return null;

			    return _player;
		    }

            /// <summary>
            /// Returns true only on the call whose increment makes mReadyCount equal mNumPlayers;
            /// outside WAIT_USERS, or with a mismatched seat or user, it returns false and changes
            /// nothing.
            /// </summary>
            public bool UserReady(int _playerId, int _userId, ConnectionGameOffline _connection)
		    {
			    if (_playerId < 0 || _playerId >= mPattern.mNumPlayers)
				    return false;

			    GamePlayerServer _player = mPlayers[_playerId];

			    if (_player.mUserId != _userId)
				    return false;

			    bool _result = false;

			    if (mState == EnumGameState.WAIT_USERS)
			    {
				    if( !_player.mIsReady)
				    {
					    mReadyCount++;
					    _result = (mReadyCount == mPattern.mNumPlayers);
				    }

				    if (_connection != null)
				    {
					    _player.Ready( _connection);
				    }

			    }							
			    else
			    {

			    }
			
			    return _result;
		    }

		    /// <summary>
		    /// Stores a move for the next Update only if it is this player's turn, the end and both
		    /// values are in range, the hand holds the tile and the rules accept it there;
		    /// otherwise the move is dropped silently.
		    /// </summary>
		    public void PlayerStep( GamePlayerServer _player, int _value1, int _value2, int _tableEnd)
		    {
			    if (_player != mCurPlayer 
				    || _tableEnd < 0 || _tableEnd >= mPattern.mNumEnds
				    || _value1 < 0 || _value1 > DominoPattern.sDominoValueMax || _value2 < 0 || _value2 > DominoPattern.sDominoValueMax 
				    || !_player.mDeck.HasDomino(_value1, _value2) || !mRules.IsDominoCanUsed(_value1, _value2, _tableEnd))
			    {
				    return;
			    }

			    mStepEnd = _tableEnd;
			    mStepDominoValue1 = _value1;
			    mStepDominoValue2 = _value2;
		    }

		    public bool CheckOnlyBots()
		    {
			    for(int i=0; i<mPattern.mNumPlayers; i++)
			    {
				    if (mPlayers[i].mUserId > -1)
					    return false;
			    }

			    return true;
		    }

		    // Network
		    private void ClearNetwork()
		    {
		    }

		    private void SendGamePlayerStepCanNot()
		    {
			    GameDominoClient.Instance.CommandStepCanNotAdd( mCurPlayer.mIdInGame, true);
		    }

		    private void SendGamePlayerGetMarket( int _value1, int _value2)
		    {
			    GameDominoClient.Instance.AddCommand( new DominoCommandGetMarket( mCurPlayer.mIdInGame, _value1, _value2), false);
			    GameDominoClient.Instance.AddCommand( new DominoCommandStepPrepare( mCurPlayer.mIdInGame), false);
			    GameDominoClient.Instance.AddCommand( new DominoCommandCenterDeck(mCurPlayer.mIdInGame), false);
		    }

		    private void SendPlayerStep(int _value1, int _value2, int _stepScore)
		    {
			    GameDominoClient _client = GameDominoClient.Instance;
			    _client.AddCommand( new DominoCommandStep( mCurPlayer.mIdInGame, _value1, _value2, mStepEnd, _stepScore, false), false);
			    // Flags the seat to the client when the player has mIsNotAwake set or a negative
			    // mUserId, then prepares the next seat using the client's own pattern.
			    _client.SetPlayerConnection(  mCurPlayer.mIdInGame, mCurPlayer.mIsNotAwake || mCurPlayer.mUserId < 0);
			    _client.AddCommand( new DominoCommandStepPrepare( _client.mPattern.GetNextPlayerId( mCurPlayer.mIdInGame)), false);
		    }

		    /// <summary>
		    /// Queues the round-end commands: every non-empty hand is revealed, the rules compute
		    /// scores, and the state moves to END or BETWEEN_ROUNDS. _isNormal is true when a step
		    /// ended the round and false when every player was blocked.
		    /// </summary>
		    private void SendRoundEnd( bool _isNormal, int _value1 = -1, int _value2 = -1, int _stepScore = 0)
		    {
			    int _curPlayerId = mCurPlayer.mIdInGame;
			    bool _curIsNotAwake = mCurPlayer.mIsNotAwake;
			    int _fisherId = mRules.mFisherId;
			    GameDominoClient _client = GameDominoClient.Instance;

			    int _num = _client.mPattern.mNumPlayers;
			    DominoCommandSetupDecks _commd = new DominoCommandSetupDecks( _num);
			    GamePlayerServer _pla;
			    DominoDeck _deck, _deckAdd;
			    DominoInDeck[] _info;
			    DominoInDeck _dominoinfo;
			    int _cnt;
			    bool[] _pairs;
			    bool _cleft = mRules.IsNeedEndCleft();
			
			    //	Decks	
			    for( int i=0; i<_num; i++)
			    {
				    _pla = mPlayers[i];
				    _deck = _pla.mDeck;
				    _cnt = _deck.mDominoCount;
				
				    if (_cnt == 0)
					    continue;

				    _deckAdd = _commd.mDecks[i];
				    _info = _deck.mDominoInfo;
				
				    // Only entries with k not below j are read, so a pair is added with its
				    // smaller value first; a tile marked at [2][5] and [5][2] is added once, as
				    // (2, 5).
				    for( int j=0; j<_info.Length; j++)
				    {
					    _dominoinfo = _info[j];
					    if (_dominoinfo.mCount == 0)
						    continue;

					    _pairs = _dominoinfo.mPairs;
					    for(int k=j; k<_pairs.Length; k++)
					    {
						    if (!_pairs[k])
							    continue;

						    _deckAdd.DominoAdd( j, k);
					    }
				    }

				    // When the rules need a cleft end, the first hand accepted by
				    // StepEndCleftServer becomes mCurPlayer for scoring; hands after it are not
				    // checked.
				    if( _cleft && mRules.StepEndCleftServer( _deck))
				    {
					    mCurPlayer = _pla;
					    _cleft = false;
				    }
			    }

			    if (_isNormal)
			    {
				    mRules.GetGameScore( mCurPlayer, false);

				    DominoCommandStep _step = new DominoCommandStep( _curPlayerId, _value1, _value2, mStepEnd, _stepScore, _fisherId == _curPlayerId);
				    _client.AddCommand( _step, false);
				    _client.SetPlayerConnection( _step.mPlayerInGameId, _curIsNotAwake);
			    }
			    else
			    {
				    mRules.GetGameScore( mCurPlayer, true);
				    _client.CommandStepCanNotAdd( _curPlayerId, false);
			    }

			    DominoCommandGameEnd _cGameEnd = null;
			
			    if ( mRules.IsGameEnd())
			    {
				    // Bit i is set for each seat with mIsNotAwake; for example, seats 0 and 2 give
				    // 0b101, which is 5.
				    int _flags = 0;
				    for( int i=0; i<mPattern.mNumPlayers; i++)
				    {
					    if (mPlayers[i].mIsNotAwake)
						    _flags |= (1 << i);
				    }
				
				    _cGameEnd = new DominoCommandGameEnd( mRules.IsWinner(0), _flags, false);
				    SetupPhase( EnumGameState.END);
			    }
			    else
			    {
				    mUpdateEndTime = GameManager.sMilliseconds + NetworkableConfig.TimeBetweenRounds + sPlayerExtraPeriod;
				    SetupPhase( EnumGameState.BETWEEN_ROUNDS);
			    }

			    _client.AddCommand( _commd, false);

			    DominoCommandRoundEnd _cRoundEnd = new DominoCommandRoundEnd();
			    _cRoundEnd.mIsGameEnd = mRules.IsGameEnd();
			    _cRoundEnd.mFishPlayerId = _fisherId;
			    _client.mRules.ReadRoundEnd( mRules, _cRoundEnd);

			    if (_fisherId > -1)
			    {
				    if (_fisherId != mCurPlayer.mIdInGame)
					    _client.AddCommand( new DominoCommandFish( _fisherId), false);

				    _client.AddCommand( new DominoCommandStepCleft(), false);
			    }

			    _client.AddCommand( _cRoundEnd, !_cRoundEnd.mIsGameEnd);
			    if (_cGameEnd != null)
				    GameDominoClient.Instance.AddCommand( _cGameEnd, false);
		    }
	    }

	    /// <summary>
	    /// A seat: mUserId, the owning game, an optional offline connection and the ready flag.
	    /// InitBot and Capitulate set mUserId to -1, which CheckOnlyBots treats as no user.
	    /// </summary>
	    public class GamePlayerServer : GamePlayer
	    {
		    public int mUserId;
		    public GameDominoServer mGame;
		    public ConnectionGameOffline mConnection;
			public bool mIsReady;

            public GamePlayerServer(int _idInGame, GameDominoServer _Game):base(_idInGame)
		    {
			    mGame = _Game;
			    mDeck = new DominoDeck();
		    }

		    protected sealed override void DeckGameStart()
		    {
			    mDeck.GameStart();
		    }

		    public void Clear()
		    {
			    mIsReady = false;
			    mConnection = null;
		    }

		    public void InitBot()
		    {
			    mUserId = -1;
			    mIsReady = false;
			    mConnection = null;
			    mIsNotAwake = false;
		    }

		    /// <summary>
		    /// A seat with a connection gets mIsNotAwake, which lengthens its turns, and the
		    /// connection is linked back to it; without a connection, the seat becomes ready with
		    /// no extra time.
		    /// </summary>
		    public void Ready(ConnectionGameOffline _connection)
		    {
			    if (_connection == null)
			    {
				    mIsNotAwake = false;
			    }
			    else
			    {
				    mIsNotAwake = true;
				    _connection.mPlayer = this;
			    }

			    mConnection = _connection;
			    mIsReady = true;
		    }

            /// <summary>
            /// Gives the seat up to a bot: the connection is unlinked in both directions, and
            /// mIsReady stays true so the seat still counts as ready.
            /// </summary>
            public void Capitulate()
            {
                mUserId = -1;

                if (mConnection != null)
                {
                    mConnection.mPlayer = null;
                    mConnection = null;
                }

                mIsReady = true;
                mIsNotAwake = false;
            }
    	}
    }
}
