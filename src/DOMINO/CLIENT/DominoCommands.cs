/*
 * Command objects for the domino client. Each one carries the data of one game event, and Do hands
 * the object to the matching handler on GameDominoClient.Instance. Network and offline code create
 * them and either queue them with AddCommand or run them directly, so the fields must be filled
 * before Do runs. The solitaire commands carry no data and only select a handler.
 */
using DOMINO.SERVER.GAME_DOMINO;
using UnityEngine.Networking;

namespace DOMINO.CLIENT
{
	/// <summary>
	/// Base of every game event; Do applies the event through GameDominoClient.
	/// </summary>
	public abstract class DominoCommand
	{
		public abstract void Do();
	}

	//=================================================================
	public sealed class DominoCommandFirstStepPrepare : DominoCommandStepPrepare
	{
		public long mPlayerTime;
		/// <summary>
		/// When false, Do uses the ordinary step-prepare handler with mPlayerTime instead of the
		/// first-step handler.
		/// </summary>
		public bool mIsRealFirsStep;

		public DominoCommandFirstStepPrepare(int _playerInGameId, long _playerTime, bool _IsRealFirsStep = true) : base(_playerInGameId)
		{
			mPlayerTime = _playerTime; mIsRealFirsStep = _IsRealFirsStep;
		}

		public sealed override void Do() 
		{
			if (mIsRealFirsStep)
			{
				GameDominoClient.Instance.CommandFirstStepPrepareDo(this);
			}else
			{
				// Passes the stored time, where the base class passes -1L.
				GameDominoClient.Instance.CommandStepPrepareDo(this, mPlayerTime);
			}
		}
	}

	 //=================================================================
	 public class DominoCommandRoundStart : DominoCommand
	{
		public int mCurPlayerInGameId;
		public int mStartDominoValue1;
		public int mStartDominoValue2;
		public int mPlayerTime;

		public int mDominoCount;
		/// <summary>
		/// Filled through DominoAdd by whoever builds the command.
		/// </summary>
		public DominoDeck mDeck = new DominoDeck();

		public DominoCommandRoundStart()
		{
			// Resets the deck before any DominoAdd call from the reader.
			mDeck.GameStart();
		}
		public sealed override void Do()
		{
			GameDominoClient.Instance.CommandRoundStartDo(this);
		}
	}

	//=================================================================
	public sealed class DominoCommandSetupDecks : DominoCommand
	{
		public DominoDeck[] mDecks;

		public DominoCommandSetupDecks(int _numPlayers)
		{
			// One freshly reset deck per player, indexed by the player loop in RpcGameRoundEnd.
			mDecks = new DominoDeck[_numPlayers];
			for (int i = 0; i < _numPlayers; i++)
			{
				mDecks[i] = new DominoDeck(); mDecks[i].GameStart();
			}
		}
		public sealed override void Do()
		{
			GameDominoClient.Instance.CommandSetupDecks(this);
		}
	}

	//=================================================================
	public sealed class DominoCommandRoundEnd : DominoCommand
	{
		/// <summary>
		/// Read from the wire in RpcGameRoundEnd, where it also decides the flag passed to
		/// AddCommand.
		/// </summary>
		public bool mIsGameEnd;
		public bool mIsFish;
		
		public int mFishPlayerId;

		public int mStartDominoValue1;
		public int mStartDominoValue2;
		public RoundScore[] mTeamScore;

		public sealed override void Do()
		{
			GameDominoClient.Instance.CommandRoundEndDo(this);
		}
	}

	//=================================================================
	public sealed class DominoCommandGameEnd : DominoCommand
	{
		public bool mIsFirstTeamWin;
		public bool mIsNeedReconnect;
		public int mAwakeFlags;
		public DominoCommandGameEnd(bool _isFirstTeamWin, int _awakeFlags, bool _isNeedReconnect) 
		{
			mIsFirstTeamWin = _isFirstTeamWin; mAwakeFlags = _awakeFlags; mIsNeedReconnect = _isNeedReconnect;
		}

		public sealed override void Do()
		{
			GameDominoClient.Instance.CommandGameEndDo(this);
		}
	}

	//=================================================================
	public class DominoCommandStepPrepare : DominoCommand
	{
		public int mPlayerInGameId;
		public DominoCommandStepPrepare(int _playerInGameId) { mPlayerInGameId = _playerInGameId; }

		public override void Do()
		{
			// -1L means no player time is supplied.
			GameDominoClient.Instance.CommandStepPrepareDo(this, -1L);
		}
	}

	//=================================================================
	public sealed class DominoCommandStepCleft : DominoCommand
	{
		public sealed override void Do()
		{
			GameDominoClient.Instance.CommandStepCleftDo(this);
		}
	}

	//=================================================================
	public sealed class DominoCommandStepCanNot : DominoCommand
	{
		public int mPlayerInGameId;
		public DominoCommandStepCanNot(int _playerInGameId) { mPlayerInGameId = _playerInGameId; }

		public sealed override void Do()
		{
			GameDominoClient.Instance.CommandStepCanNotDo(this);
		}
	}

	//=================================================================
	public sealed class DominoCommandGetMarket : DominoCommand
	{
		public int mPlayerInGameId;
		public int mValue1;
		public int mValue2;
		/// <summary>
		/// Not set by the constructor.
		/// </summary>
		public int mPlayerTime;

		public DominoCommandGetMarket(int _playerInGameId, int _value1, int _value2)
		{
			mPlayerInGameId = _playerInGameId; mValue1 = _value1; mValue2 = _value2;
		}

		public sealed override void Do()
		{
			GameDominoClient.Instance.CommandGetMarketDo(this);
		}
	}

	//=================================================================
	public sealed class DominoCommandStep : DominoCommand
	{
		public int mPlayerInGameId;
		public int mDominoValue1;
		public int mDominoValue2;
		public int mTableEnd;
		public int mStepScore;
		/// <summary>
		/// True when the fisher made this step; RpcGameRoundEnd sets it by comparing the first and
		/// fish player ids.
		/// </summary>
		public bool mIsFisher;

		public DominoCommandStep(int _playerInGameId, int _dominoValue1, int _dominoValue2, int _tableEnd, int _stepScore, bool _isFisher)
		{
			mPlayerInGameId = _playerInGameId;
			mDominoValue1 = _dominoValue1;
			mDominoValue2 = _dominoValue2;
			mTableEnd = _tableEnd;
			mStepScore = _stepScore;
			mIsFisher = _isFisher;
		}

		public sealed override void Do()
		{
			GameDominoClient.Instance.CommandStepDo(this);
		}
	}

	//=================================================================
	public sealed class DominoCommandCenterDeck : DominoCommand
	{
		public int mPlayerInGameId;
		public DominoCommandCenterDeck(int _playerInGameId) { mPlayerInGameId = _playerInGameId; }
		public sealed override void Do()
		{
			GameDominoClient.Instance.CommandCenterDeckDo(this);
		}
	}

	//=================================================================
	public class DominoCommandFish : DominoCommand
	{
		/// <summary>
		/// Set from fishPlayerId only when it differs from the player of the final step.
		/// </summary>
		public int mFishPlayerId;
		public DominoCommandFish(int _playerId) { mFishPlayerId = _playerId; }
		public override void Do()
		{
			GameDominoClient.Instance.CommandFishDo(this);
		}
	}

	//=================================================================
	public sealed class SolitaireCommandWin : DominoCommand
	{
		/// <summary>
		/// Carries no data; Do only selects the solitaire handler.
		/// </summary>
		public sealed override void Do()
		{
			GameDominoClient.Instance.CommandSolitaireWinDo(this);
		}
	}

	//=================================================================
	public sealed class SolitaireCommandStart : DominoCommand
	{
		public sealed override void Do()
		{
			GameDominoClient.Instance.CommandSolitaireStartDo(this);
		}
	}

	//=================================================================
	public sealed class SolitaireCommandStartFaceUp : DominoCommand
	{
		public sealed override void Do()
		{
			GameDominoClient.Instance.CommandSolitaireStartFaceUpDo(this);
		}
	}

	//=================================================================
	public sealed class SolitaireCommandRedeal : DominoCommand
	{
		public sealed override void Do()
		{
			GameDominoClient.Instance.CommandSolitaireRedealDo(this);
		}
	}

	//=================================================================
	public sealed class SolitaireCommandProcessInput : DominoCommand
	{
		public sealed override void Do()
		{
			GameDominoClient.Instance.CommandSolitaireProcessInputDo(this);
		}
	}
}
