/*
 * Two lobby checks against this test's own servers. The first signs in a guest from the
 * first-login page and checks that the top panel shows the user's chips, tickets and level. It
 * then starts again on the same PlayerPrefs file and expects the saved account with no first-login
 * page. The second checks the online count and the first game type's played count and wait text
 * after a guest signs in.
 */
using System.IO;
using DOMINO.CLIENT;
using DOMINO.EXAMPLE;
using Xunit;

namespace DOMINO.TESTS
{
	// Jobs 1 and 2 with the stand-in servers: guest sign-in, the saved account, the lobby info.
	[Collection("Engine")]
	public class LobbyTests
	{
		[Fact]
		public void GuestSignsInAndTheNextStartUsesTheSavedAccount()
		{
			// The file is kept for both starts, so the second start reads the account that the
			// first sign-in saved there.
			string prefs = Path.GetTempFileName();
			using (EngineRun.StartServers())
			{
				EngineRun.Start(prefs);
				Assert.True(EngineRun.RunUntil(() => IsOn(EnumLobbyPage.FIRST_LOGIN)));
				Program.Execute("GuiPageFirstLogin.OnGuest");
				Assert.True(EngineRun.RunUntil(() => IsOn(EnumLobbyPage.GAMES)));
				int userId = UserInfoClient.Instance.mUserId;
				Assert.True(userId >= NetworkableConfig.UserMinId);
				Assert.Equal(UserInfoClient.Instance.mChips.ToString(), GuiTopPanel.Instance.mChips.text);
				Assert.Equal(UserInfoClient.Instance.mTickets.ToString(), GuiTopPanel.Instance.mTickets.text);
				Assert.Equal(UserInfoClient.Instance.mLevel.ToString(), GuiTopPanel.Instance.mPrefab.mLevel.text);

				EngineRun.Start(prefs);
				bool isFirstLoginShown = false;
				// The |= latches the flag. A first-login page shown for even one frame before the
				// games page still fails the test.
				Assert.True(EngineRun.RunUntil(() => (isFirstLoginShown |= IsOn(EnumLobbyPage.FIRST_LOGIN)) || IsOn(EnumLobbyPage.GAMES)));
				Assert.False(isFirstLoginShown);
				Assert.Equal(userId, UserInfoClient.Instance.mUserId);
			}
		}

		[Fact]
		public void GamesPageShowsTheOnlineCountsAndEachGameTypesWait()
		{
			using (EngineRun.StartServers())
			{
				EngineRun.Start();
				Assert.True(EngineRun.RunUntil(() => IsOn(EnumLobbyPage.FIRST_LOGIN)));
				Program.Execute("GuiPageFirstLogin.OnGuest");
				// Only "1" is expected, because these servers serve just this test's client.
				Assert.True(EngineRun.RunUntil(() => GuiTopPanel.Instance.mOnlineUsers.text == "1"));

				Program.Execute("GuiGameSuperTypeHelper.OnSelect");
				// The games page is opened and the first helper of the first super type is checked
				// against its pattern, which is looked up by that helper's game type.
				GuiGameTypeHelper helper = GuiPageGames.Instance.mGameSuperTypes[0].mHelperGroup.GetComponentInChildren<GuiGameTypeHelper>();
				GamePattern pattern = GameManager.sGamePatterns[(int)helper.mPatternType];
				Assert.Equal(pattern.mInfoPlayedCount.ToString(), helper.mPlayedUsers.text);
				Assert.Equal(GameManagerClientLobby.GameWaitTimeString(pattern.mInfoWaitTime), helper.mWaitTime.text);
			}
		}

		private static bool IsOn(EnumLobbyPage _page)
		{
			// The current page is compared with the manager's page at the enum's index. The result
			// stays false until the manager exists.
			return GuiManager.Instance != null && GuiManager.Instance.mCurPage == GuiManager.Instance.mPages[(int)_page];
		}
	}
}
