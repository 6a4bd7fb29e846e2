using DOMINO.CLIENT;
using DOMINO.EXAMPLE;
using Xunit;

namespace DOMINO.TESTS
{
	// Jobs 3, 4 and 10: a question's answer leaves the user on a page the program goes on from.
	[Collection("Engine")]
	public class DialogTests
	{
		// With no connection the store stays closed and its question goes back to the bad-connection message;
		// the language question's Cancel goes back to the profile; the give-up question's Cancel leaves the table
		// with no lobby page over it, though an earlier question had a page before it.
		[Fact]
		public void QuestionsReturnToTheirPage()
		{
			EngineRun.Start();
			Assert.True(EngineRun.RunUntil(() => GuiPageOk.Instance != null && GuiPageOk.Instance.mIsSelected));
			Program.Execute("GuiManager.OnTryOffline");
			Program.Execute("GuiPageOkCancel.Ok");
			// Going offline answers the store question and comes back to the bad-connection
			// message, whose button says Exit.
			Assert.True(GuiPageOk.Instance.mIsSelected);
			Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.EXIT), GuiPageOk.Instance.mOkText.text);

			// The servers start only now, so the part above runs with no connection at all.
			using (EngineRun.StartServers())
			{
				EngineRun.SignInAsGuest();
				Program.Execute("GuiManager.SelectPage PROFILE");
				Program.Execute("GuiPageProfile.OnLanguage 0");
				Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.LANGUAGE_CHANGE), GuiPageOkCancel.Instance.mMessage.text);
				Program.Execute("GuiPageOkCancel.Cancel");
				Assert.True(GuiManager.Instance.mCurPage is GuiPageProfile);

				Program.Execute("GuiManager.SelectPage GAMES");
				Program.Execute("GuiManager.OnGameSelect " + (int)EnumGameType.KOZEL_RUS_1_VS_1);
				Program.Execute("GuiManager.StartGame true");
				Assert.True(EngineRun.RunUntil(() => GuiPageGameRandom.Instance.mIsSelected));
				Program.Execute("GuiPageGameRandom.OnStopWait");
				// Cancel on the stop-waiting question keeps the wait going.
				Program.Execute("GuiPageOkCancel.Cancel");
				Program.Execute("Toggle.set_isOn true");
				Assert.True(EngineRun.RunUntil(() => GameDominoClient.Instance.mState == EnumGameState.START));
				Program.Execute("GuiManager.OnCapitulate");
				// Cancel on the give-up question keeps the game but leaves no current page, not
				// the lobby page that came before.
				Program.Execute("GuiPageOkCancel.Cancel");
				Assert.Null(GuiManager.Instance.mCurPage);
				Assert.False(GuiPageGameRandom.Instance.gameObject.activeSelf);
			}
		}
	}
}
