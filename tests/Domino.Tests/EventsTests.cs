using System.IO;
using DOMINO.CLIENT;
using DOMINO.EXAMPLE;
using Xunit;

namespace DOMINO.TESTS
{
	// Jobs 8 and 9 with the stand-in servers: the events, the tournament and the statistics.
	[Collection("Engine")]
	public class EventsTests
	{
		// Job 8: the daily chips (973/974) update the chips, the top panel and the event, which then waits for
		// its next time and is not offered; a remind toggle (975) comes back with the next sign-in; a link event
		// goes to sign-in (the plug-in's error); the stars to VIP end in the server's refusal, with no VIP.
		[Fact]
		public void EventRewardWaitsForItsNextTimeAndRemindLinkAndStarsToVipAnswer()
		{
			// Kept, so the start near the end signs in the same account and shows what the server
			// saved.
			string prefs = Path.GetTempFileName();
			using (EngineRun.StartServers())
			{
				EngineRun.SignInAsGuest(prefs);
				Program.Execute("GuiManager.SelectPage EVENTS");
				GuiEvent day = GuiPageEvents.Instance.mEvents[(int)EnumEventType.DAY_CHIPS];
				Assert.True(day.mGetButton.interactable);
				int chips = UserInfoClient.Instance.mChips;
				Program.Execute("GuiEventDayChips.OnGet");
				// The server's answer arrives over frames, so the check runs in a loop.
				Assert.True(EngineRun.RunUntil(() => UserInfoClient.Instance.mChips == chips + 100));
				Assert.Equal((chips + 100).ToString(), GuiTopPanel.Instance.mChips.text);
				Assert.False(day.mGetButton.interactable);
				Assert.True(day.mTimer.gameObject.activeSelf);
				// The event's next time lies in the future.
				Assert.True(day.mTime > GameManager.sSecondsRelative);

				// Only the level-chips reminder is toggled. After the next start it is expected
				// off, while the day-chips reminder, left alone, stays on.
				Program.Execute("GuiEventLevelChips.OnRemind");

				Program.Execute("GuiEventLinkGoogle.OnGet");
				Assert.True(EngineRun.RunUntil(() => GuiPageOk.Instance.mIsSelected));
				// StartsWith, since the plug-in's error text follows the localized message.
				Assert.StartsWith(LocalizeManager.GetGuiText(EnumGuiId.AUTH_ERROR), GuiPageOk.Instance.mMessage.text);
				Program.Execute("GuiPageOk.SelectPrevPage");

				Program.Execute("GuiEventStarsToVip.OnChange");
				// Cleared before the answer, so the awaited text can only come from the purchase
				// reply.
				GuiManager.Instance.ResetInfoPanel();
				Program.Execute("GuiPageOkCancel.Ok");
				Assert.True(EngineRun.RunUntil(() => GuiManager.Instance.mInfoPanel.mText.text == LocalizeManager.GetText(EnumWordsId.PURCHASE_NOT_COMPLETE)));
				Assert.False(UserInfoClient.Instance.IsVip());

				// the page is left before the next start in this process: its Select keeps a static event's handler till Unselect
				Program.Execute("GuiManager.SelectPage GAMES");
				EngineRun.Start(prefs);
				Assert.True(EngineRun.RunUntil(() => GuiPageGames.Instance != null && GuiPageGames.Instance.mIsSelected));
				Assert.False(UserInfoClient.Instance.IsRemindEvent((int)EnumEventType.LEVEL_CHIPS));
				Assert.True(UserInfoClient.Instance.IsRemindEvent((int)EnumEventType.DAY_CHIPS));
				// The next time of the daily chips comes back from the server, still in the
				// future.
				Assert.True(UserInfoClient.Instance.mDayChipsTime > GameManager.sSecondsRelative);
				Assert.False(UserInfoClient.Instance.IsVip());
			}
		}

		// Job 9: taking part (976/977) takes the chips; with too few left the store is offered; a game given up
		// shows in the games history (984/985); the current table (980-983) has the user's place, loads the rows
		// above it from there, with the user taking part, and a row opens that player (939/916); the previous table
		// says the user was not in it.
		[Fact]
		public void TournamentTakesChipsAndTheStatisticShowsTablesHistoryAndPlayers()
		{
			using (EngineRun.StartServers())
			{
				EngineRun.SignInAsGuest();
				// This first guest takes part first and is the other row of the table.
				int otherId = UserInfoClient.Instance.mUserId;
				TakePartInTournament();
				// A new prefs file, so a second guest is made. Its chips are read before it takes
				// part.
				EngineRun.SignInAsGuest(Path.GetTempFileName());
				int chips = UserInfoClient.Instance.mChips;
				TakePartInTournament();
				Assert.Equal(chips - NetworkableConfig.TournamentCost, UserInfoClient.Instance.mChips);
				Assert.Equal(UserInfoClient.Instance.mChips.ToString(), GuiTopPanel.Instance.mChips.text);
				Assert.True(GuiPageGames.Instance.mIsSelected);

				// The chips left are below the cost, so the store is offered and not taken up.
				Program.Execute("GuiManager.OnAddTickets");
				Program.Execute("GuiPageOkCancel.Ok");
				Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.TOURNAMENT_NO_CHIPS), GuiPageOkCancel.Instance.mMessage.text);
				Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.GOTO_STORE), GuiPageOkCancel.Instance.mOkText.text);
				Program.Execute("GuiPageOkCancel.Cancel");

				GiveUpAGame();
				Program.Execute("GuiManager.SelectPage STATISTIC");
				GuiGameInfoPrefab game = null;
				// The row is assigned inside the condition, so the one found is the one checked
				// below.
				Assert.True(EngineRun.RunUntil(() => (game = GuiPageStatistic.Instance.mPersonalTab.mGameInfoRoot.GetComponentInChildren<GuiGameInfoPrefab>()) != null));
				Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.SURRENDERED), game.mWinGui.text);
				Assert.Equal("1", GuiPageStatistic.Instance.mPersonalTab.mSurrendered.text);

				GuiPageTabTournamentCur tab = GuiPageStatistic.Instance.mTournamentCurTab;
				Program.Execute("GuiPageStatistic.OnTabSelected 1");
				// Two rows: the first guest and this one.
				Assert.True(EngineRun.RunUntil(() => tab.mTournamentUsersList.GetComponentsInChildren<GuiTournamentPrefab>().Length == 2));
				Program.Execute("GuiPageTabTournamentCur.OnMyClick");
				Assert.True(EngineRun.RunUntil(() => tab.mTournamentUsersList.GetComponentsInChildren<GuiTournamentPrefab>().Length == 2));
				GuiTournamentPrefab[] rows = tab.mTournamentUsersList.GetComponentsInChildren<GuiTournamentPrefab>();
				Assert.Equal(new[] { "1", "2" }, new[] { rows[0].mPlace.text, rows[1].mPlace.text });
				// Both scores are 0, and the first guest is expected first.
				Assert.Equal(otherId, rows[0].mUserInfo.mUserId);
				Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.YOU), rows[1].mNameText.text);
				// The game given up keeps the score at 0.
				Assert.False(tab.mNotInTournament.activeSelf);		// the game given up keeps the score at 0
				Assert.Equal("0", GuiTopPanel.Instance.mTournamentScore.text);

				// a row loaded upward above the first place: the places count again from 1; then the user's score
				// passes the row above, with rows on both sides: the list keeps its links
				TournamentUserInfo top = TournamentUser(otherId + 1000, 5), bottom = TournamentUser(otherId + 1001, 0);
				TournamentUserInfo other = rows[0].mUserInfo, me = rows[1].mUserInfo;
				// false adds top above the first row and true adds bottom below the last. The
				// places are counted again from 1, giving 1 to 4.
				GuiPageStatistic.Instance.AddTournamentUser(GameManager.sTournamentId, top, false);
				GuiPageStatistic.Instance.AddTournamentUser(GameManager.sTournamentId, bottom, true);
				Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { top.mPlace, other.mPlace, me.mPlace, bottom.mPlace });
				// A score of 1 passes the other's 0 but not top's 5, so the user moves from place
				// 3 to place 2.
				me.mScore = 1;
				GuiPageStatistic.Instance.UpdateTournamentUser(GameManager.sTournamentId, me);
				Assert.True(EngineRun.RunUntil(() => me.mPlace == 2));
				// The links expected after the move: top, me, other, bottom.
				Assert.Equal(new[] { me, other, bottom, other }, new[] { top.mNext, me.mNext, other.mNext, bottom.mPrev });

				tab.OnUserInfo(rows[0]);
				Assert.True(EngineRun.RunUntil(() => GuiPageAddDeleteFriend.Instance.mIsSelected));
				Assert.Equal(otherId.ToString(), GuiPageAddDeleteFriend.Instance.mFriendPrefab.mUserIdText.text);
				Program.Execute("GuiPageAddDeleteFriend.OnCancel");

				Program.Execute("GuiPageStatistic.OnTabSelected 2");
				Assert.True(EngineRun.RunUntil(() => GuiPageStatistic.Instance.mTournamentPrevTab.mNotInTournament.activeSelf));
				// The previous tournament is the current id minus 1.
				Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.TOURNAMENT_PREV_DESC, (GameManager.sTournamentId - 1).ToString(), "0"),
					GuiPageStatistic.Instance.mTournamentPrevTab.mTournamentDesc.text);
			}
		}

		//------------------------------------------------------------------------------

		// A row of the tournament table, as 983 brings it.
		private static TournamentUserInfo TournamentUser(int _userId, float _score)
		{
			// A row object from the page, filled in as the server's row would be.
			TournamentUserInfo user = GuiPageStatistic.GetUserInfo();
			user.mUserId = _userId;
			user.mName = "Player";
			user.mScore = _score;
			return user;
		}

		// The tournament event's button, confirmed: the games page comes back with the tournament on.
		private static void TakePartInTournament()
		{
			Program.Execute("GuiEventTournament.OnStart");
			Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.IS_START_TOURNAMENT), GuiPageOkCancel.Instance.mMessage.text);
			Program.Execute("GuiPageOkCancel.Ok");
			Assert.True(EngineRun.RunUntil(() => UserInfoClient.Instance.IsInTournament() && GuiPageGames.Instance.mIsSelected));
		}

		// A random Kozel 1 vs 1 for a ticket with a bot, given up at once.
		private static void GiveUpAGame()
		{
			// true includes inactive helpers. Every match is selected in turn, so the last
			// matching helper is the one that counts.
			foreach (GuiGameTypeHelper helper in GuiPageGames.Instance.GetComponentsInChildren<GuiGameTypeHelper>(true))
			{
				if (!helper.mIsWithFriends && helper.mPatternType == EnumGameType.KOZEL_RUS_1_VS_1)
				{
					GuiManager.Instance.OnGameSelect(helper);
				}
			}
			Program.Execute("GuiManager.StartGame true");
			Assert.True(EngineRun.RunUntil(() => GuiPageGameRandom.Instance.mIsSelected));
			// Set directly, so the game starts with a bot. The wait is 15 seconds.
			GuiPageGameRandom.Instance.mPlayWithBotToggle.isOn = true;
			Assert.True(EngineRun.RunUntil(() => UserInfoClient.Instance.mState == EnumLobbyState.GameStart, 15));
			Program.Execute("GuiManager.OnCapitulate");
			// Ok confirms giving up, so the game ends and the games page comes back.
			Program.Execute("GuiPageOkCancel.Ok");
			Assert.True(EngineRun.RunUntil(() => GuiPageGames.Instance.mIsSelected));
		}
	}
}
