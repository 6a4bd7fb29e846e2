using System;
using System.IO;
using DOMINO.CLIENT;
using DOMINO.EXAMPLE;
using Xunit;

namespace DOMINO.TESTS
{
	// Job 3: the random online game with the stand-in lobby and game servers.
	[Collection("Engine")]
	public class OnlineGameTests
	{
		// Kids' Kozel (European) 1 vs 1 for a ticket, with a bot (905, 932, 909, the game server): the user steps
		// through the clickable dominoes and table ends until the game ends with a win or a loss (910);
		// OnCapitulate then returns to the lobby.
		[Fact]
		public void RandomGameWithABotIsPlayedToItsEndAndReturnsToTheLobby()
		{
			using (EngineRun.StartServers(true))
			{
				EngineRun.SignInAsGuest();
				// The ticket count is read before the wait, so the game's fee shows as exactly one
				// less.
				int tickets = UserInfoClient.Instance.mTickets;
				WaitForGame(EnumGameType.KOZEL_KIDS_EUR);
				Program.Execute("Toggle.set_isOn true");

				Assert.True(EngineRun.PlayToGameEnd(40));
				Assert.Equal(tickets - 1, UserInfoClient.Instance.mTickets);

				// the game's own one-second waits pass; then the bot could not step and the user's step came within the second:
				// the user's turn stays shown
				EngineRun.RunUntil(() => false, 1.5);
				GuiPlayer my = GameDominoClient.Instance.mPlayerMy.mGui;
				// The opponent is the only player whose gui is not the user's.
				GuiManager.Instance.PlayerStepCanNot(Array.Find(GameDominoClient.Instance.mPlayers, _p => _p.mGui != my).mGui);
				GuiManager.Instance.PlayerStepPrepare(null, my, 30000);
				// The result must be false: the progress bar has to stay active for the whole 2
				// seconds.
				Assert.False(EngineRun.RunUntil(() => !my.mProgressBar.gameObject.activeSelf, 2));

				Program.Execute("GuiManager.OnCapitulate");
				Assert.True(EngineRun.RunUntil(() => GuiPageGames.Instance.mIsSelected));
				Assert.Equal(EnumLobbyState.LogedIn, UserInfoClient.Instance.mState);
				Assert.False(GuiManager.Instance.mGameRoot.activeSelf);
			}
		}

		// Stop waiting (930/907): after the confirmation the games page is back and no ticket is paid.
		[Fact]
		public void WaitForARandomGameIsStopped()
		{
			using (EngineRun.StartServers())
			{
				EngineRun.SignInAsGuest();
				int tickets = UserInfoClient.Instance.mTickets;
				WaitForGame(EnumGameType.KOZEL_RUS_PAIRED);

				Program.Execute("GuiPageGameRandom.OnStopWait");
				Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.STOP_WAIT_GAME), GuiPageOkCancel.Instance.mMessage.text);
				Program.Execute("GuiPageOkCancel.Ok");
				Assert.True(EngineRun.RunUntil(() => UserInfoClient.Instance.mState == EnumLobbyState.LogedIn));
				Assert.True(GuiPageGames.Instance.mIsSelected);
				// The count is unchanged because stopping the wait takes no ticket.
				Assert.Equal(tickets, UserInfoClient.Instance.mTickets);
			}
		}

		// Mid-game OnCapitulate asks first; giving up (970) counts a surrendered game (923) and returns to the lobby.
		[Fact]
		public void GameIsGivenUpMidwayAfterTheQuestion()
		{
			using (EngineRun.StartServers())
			{
				EngineRun.SignInAsGuest();
				WaitForGame(EnumGameType.KOZEL_RUS_1_VS_1);
				Program.Execute("Toggle.set_isOn true");
				// The test waits for START so that the capitulation falls mid-game.
				Assert.True(EngineRun.RunUntil(() => GameDominoClient.Instance.mState == EnumGameState.START));

				Program.Execute("GuiManager.OnCapitulate");
				Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.IS_CAPITULATE), GuiPageOkCancel.Instance.mMessage.text);
				// While the question is open, nothing is given up yet and the lobby state stays
				// GameStart.
				Assert.Equal(EnumLobbyState.GameStart, UserInfoClient.Instance.mState);
				Program.Execute("GuiPageOkCancel.Ok");
				Assert.True(EngineRun.RunUntil(() => GuiPageGames.Instance.mIsSelected));
				Assert.Equal(EnumLobbyState.LogedIn, UserInfoClient.Instance.mState);
				// This expects exactly 1, which holds only for a fresh guest with no earlier
				// surrendered games.
				Assert.Equal(1, UserInfoClient.Instance.mGameSurrendered);
				Assert.False(GuiManager.Instance.mGameRoot.activeSelf);
			}
		}

		// Back into the game under way: the client's connection drops and the program starts again with its PlayerPrefs;
		// the sign-in brings it back to its game (904, 932, 909) and the game server sends the game (963): the hand and
		// the table as they were, and the user steps on.
		[Fact]
		public void GameUnderWayComesBackAfterARestart()
		{
			using (EngineRun.StartServers(true))
			{
				// The temp file holds the PlayerPrefs for both starts, so the restart signs in as
				// the same guest.
				string prefs = Path.GetTempFileName();
				EngineRun.SignInAsGuest(prefs);
				WaitForGame(EnumGameType.PHONE_1_VS_1);
				Program.Execute("Toggle.set_isOn true");
				// One step is made before the restart, so the table is not empty when it comes
				// back.
				Step();
				Assert.True(EngineRun.RunUntil(() => Dominoes() != "", 30));
				GameDominoClient game = GameDominoClient.Instance;
				string dominoes = Dominoes();
				// These values are captured before the restart to compare with the game sent back.
				int hand = game.mPlayerMy.mDeck.mDominoCount, table = game.mRules.mTableDominosCount;

				// The servers stay up inside the using block, so the game goes on while the client
				// starts again.
				EngineRun.Start(prefs);
				// The wait is for a new GameDominoClient instance; the old one's screen must not
				// satisfy it.
				Assert.True(EngineRun.RunUntil(() => GameDominoClient.Instance != game && Dominoes() != "", 30));
				Assert.Equal(dominoes, Dominoes());
				Assert.Equal(hand, GameDominoClient.Instance.mPlayerMy.mDeck.mDominoCount);
				Assert.Equal(table, GameDominoClient.Instance.mRules.mTableDominosCount);
				Step();
			}
		}

		//------------------------------------------------------------------------------

		// The clickable dominoes, as `screen` lists them.
		private static string Dominoes()
		{
			// Screen order is kept, so equal strings mean the same dominoes in the same click
			// order. An empty string means there is nothing clickable.
			return string.Join(" ", Array.FindAll(Program.ScreenText().Split('\n'), _l => _l.Contains(": domino")));
		}

		// The user's step: the first clickable domino, then the first table end if it asks for one.
		private static void Step()
		{
			Assert.True(EngineRun.RunUntil(() => Dominoes() != "", 30));
			int hand = GameDominoClient.Instance.mPlayerMy.mDeck.mDominoCount;
			Program.Execute("click 0");
			// A domino that fits more than one end lists the table ends as the new clickables, and
			// the first one is taken.
			if (Program.ScreenText().Contains("click 0: table end"))
			{
				Program.Execute("click 0");
			}
			// The step counts as done only once the hand has shrunk.
			Assert.True(EngineRun.RunUntil(() => GameDominoClient.Instance.mPlayerMy.mDeck.mDominoCount < hand));
		}

		// The random game of _type for a ticket: its wait page (906).
		private static void WaitForGame(EnumGameType _type)
		{
			Program.Execute("GuiManager.OnGameSelect " + (int)_type);	// the games page's helpers go in type order
			Program.Execute("GuiManager.StartGame true");
			Assert.True(EngineRun.RunUntil(() => GuiPageGameRandom.Instance.mIsSelected));
		}
	}
}
