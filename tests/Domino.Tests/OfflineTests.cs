using System;
using UnityEngine;
using DOMINO.CLIENT;
using DOMINO.EXAMPLE;
using Xunit;

namespace DOMINO.TESTS
{
	// Job 4: the offline game against bots, a VIP perk behind UserInfoClient.CheckOfflineVip, which stays in force.
	[Collection("Engine")]
	public class OfflineTests
	{
		// Without VIP: the disconnect message offers no offline play, and OnTryOffline shows the only-VIP message
		// with the store button; the client stays online.
		[Fact]
		public void WithoutVipOfflinePlayIsRefused()
		{
			// Without servers the start ends on the OK page of the disconnect message, so the
			// asserts wait for that page first.
			EngineRun.Start();
			Assert.True(EngineRun.RunUntil(() => GuiPageOk.Instance != null && GuiPageOk.Instance.mIsSelected));
			// The offline entry must not be on screen at all, not merely refused later.
			Assert.DoesNotContain(LocalizeManager.GetGuiText(EnumGuiId.PLAY_OFFLINE), EngineLoop.Screen());

			Program.Execute("GuiManager.OnTryOffline");

			Assert.True(GuiPageOkCancel.Instance.mIsSelected);
			Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.ONLY_VIP_OFFLINE), GuiPageOkCancel.Instance.mMessage.text);
			Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.GOTO_STORE), GuiPageOkCancel.Instance.mOkText.text);
			// The refusal leaves sIsOffline false, so the client is still online.
			Assert.False(GameManagerClientLobby.sIsOffline);
		}

		// Begun behind the check as OfflineGameWaitStart begins it (Kozel RUS 1 vs 1): the user steps through the
		// clickable dominoes and table ends, the in-process GameDominoServer plays the bot, rounds follow until one
		// side passes the end score; the lower score wins (a remembered bonus follows the score), and OnCapitulate
		// then returns to the lobby.
		[Fact]
		public void OfflineGameBegunBehindTheCheckPlaysToItsEndAndReturnsToTheLobby()
		{
			EngineRun.Start();
			Assert.True(EngineRun.RunUntil(() => GuiPageOk.Instance != null && GuiPageOk.Instance.mIsSelected));
			// sFramesPerSecond is static and shared by the whole Engine collection, so the finally
			// block puts it back.
			int framesPerSecond = EngineLoop.sFramesPerSecond;
			try
			{
				// The game is set up directly, without OnTryOffline and its VIP check. The user id
				// is one past UserMinId.
				UserInfoClient.Instance.mUserId = NetworkableConfig.UserMinId + 1;
				GameManagerClientLobby.sIsOffline = true;
				GamePattern pattern = GameManager.sGamePatterns[GAME_DOMINO_PATTERN.GAME_PATTERN_KOZEL_DOMINO_RUS_1_VS_1];
				// The second seat gets -1 instead of a user id; that seat is the bot's.
				GameDominoClient.Instance.Init(pattern, false, -1, -1, new int[] { UserInfoClient.Instance.mUserId, -1 });
				UserInfoClient.Instance.GamePrepare(true);

				EngineLoop.sFramesPerSecond = 1000;
				Assert.True(EngineRun.PlayToGameEnd(60));

				GuiScoreGamePanelTwoTeams score = (GuiScoreGamePanelTwoTeams)GuiManager.Instance.mScoreGamePanel2;
				// Only the first space-separated word is parsed, so a score text such as "37 12"
				// reads as 37.
				int scoreMy = int.Parse(score.mScoreMy.text.Split(' ')[0]);
				int scoreEnemy = int.Parse(score.mScoreEnemy.text.Split(' ')[0]);
				Assert.True(Math.Max(scoreMy, scoreEnemy) > pattern.mEndScore);
				// The lower score wins, and equal scores expect LOOSE.
				Assert.Equal(LocalizeManager.GetGuiText(scoreMy < scoreEnemy ? EnumGuiId.WIN : EnumGuiId.LOOSE), GuiManager.Instance.mInGameMessage.mText.text);

				Program.Execute("GuiManager.OnCapitulate");
				Assert.True(EngineRun.RunUntil(() => GuiPageGames.Instance.mIsSelected));
				Assert.Equal(EnumLobbyState.LogedIn, UserInfoClient.Instance.mState);
				Assert.True(GuiManager.Instance.mLobbyRoot.activeSelf);
				Assert.False(GuiManager.Instance.mGameRoot.activeSelf);
			}
			finally
			{
				// This is reset even on failure, so later tests in the collection start online.
				GameManagerClientLobby.sIsOffline = false;
				EngineLoop.sFramesPerSecond = framesPerSecond;
			}
		}
	}
}
