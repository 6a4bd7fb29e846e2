/*
 * Builds the round-start command for a local game from a server-side player object instead of
 * network bytes. It produces the same DominoCommandRoundStart that the networked client decodes,
 * then runs it at once or queues it.
 */
using DG.Tweening;
using DOMINO.SERVER.GAME_DOMINO;
using DOMINO.SERVER.GAME_DOMINO.COMMANDS;
using UnityEngine.Networking;
using UnityEngine;

namespace DOMINO.CLIENT
{
	public class ConnectionGameOffline
	{
		public GamePlayerServer mPlayer;

		public void SendGameStart(int _curPlayerInGameId, DominoPattern _startDomino, int _time, bool _isGameStart)
		{
			UserInfoClient.Instance.mState = EnumLobbyState.GameStart;

			DominoCommandRoundStart cmdRoundStart = new DominoCommandRoundStart();
			cmdRoundStart.mCurPlayerInGameId = _curPlayerInGameId;
			if (_startDomino == null)
			{
				// -1 marks that there is no start domino; mStartDominoValue2 keeps its default of
				// 0.
				cmdRoundStart.mStartDominoValue1 = -1;
			}else
			{
				cmdRoundStart.mStartDominoValue1 = _startDomino.mValue1;
				cmdRoundStart.mStartDominoValue2 = _startDomino.mValue2;
			}
			cmdRoundStart.mPlayerTime = _time;

			var playerDeck = mPlayer.mDeck;
			var deck = cmdRoundStart.mDeck;
			cmdRoundStart.mDominoCount = playerDeck.mDominoCount;

			DominoInDeck info; bool[] pairs;
			DominoInDeck[] dominoInDecks = playerDeck.mDominoInfo;
			// Copies every present pair, visiting j from i upward so each pair is added once.
			for (int i = 0; i < dominoInDecks.Length; i++)
			{
				info = dominoInDecks[i];
				if (info.mCount == 0) { continue; }
				
				pairs = info.mPairs;
				for (int j = i; j < pairs.Length; j++)
				{
					if (pairs[j]) { deck.DominoAdd(i, j); }
				}
			}

			// True applies the command immediately and calls ProcessInput(true, LOADING); false
			// queues it instead.
			if (_isGameStart)
			{
				GameDominoClient.Instance.CommandRoundStartDo(cmdRoundStart);
				GuiManager.Instance.ProcessInput(true, EnumGuiId.LOADING);
			}else
			{
				GameDominoClient.Instance.AddCommand(cmdRoundStart, false);
			}
		}
	}
}
