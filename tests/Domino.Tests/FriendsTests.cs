using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using DOMINO.CLIENT;
using DOMINO.EXAMPLE;
using Xunit;

namespace DOMINO.TESTS
{
	// Jobs 6 and 7 with the stand-in servers: the friends page, and a game with a friend whose client is
	// the example run as its own program.
	[Collection("Engine")]
	public class FriendsTests
	{
		// Job 6: an empty field or one's own id gives the message and sends nothing; a player found by id (939)
		// is added (940), comes back with the next sign-in (938, 945) with name, level and online state, and is
		// deleted (941) for good; a list whose first row is scrolled out is checked again after its last row goes.
		[Fact]
		public void FriendIsFoundAddedListedAndDeleted()
		{
			// The prefs file of the player who adds friends, reused by every later start of that
			// player.
			string prefs = Path.GetTempFileName();
			using (EngineRun.StartServers())
			{
				EngineRun.SignInAsGuest();
				int friendId = UserInfoClient.Instance.mUserId;
				// The first two guests are made only for their ids. Each gets a temp prefs file of
				// its own.
				EngineRun.SignInAsGuest();
				int secondId = UserInfoClient.Instance.mUserId;
				EngineRun.SignInAsGuest(prefs);
				Program.Execute("GuiManager.SelectPage FRIENDS");
				// Cleared, so the awaited text is the bad-id message and not an earlier one.
				GuiManager.Instance.ResetInfoPanel();
				// `input 0` with nothing after it leaves field 0 empty.
				Program.Execute("input 0");
				Program.Execute("GuiPageFriends.OnFindFriend 0");
				Assert.True(EngineRun.RunUntil(() => GuiManager.Instance.mInfoPanel.mText.text == LocalizeManager.GetText(EnumWordsId.ERROR_BAD_FRIEND_ID)));
				// One's own id gives the same message, shown on the Ok page.
				Program.Execute("input 0 " + UserInfoClient.Instance.mUserId);
				Program.Execute("GuiPageFriends.OnFindFriend 0");
				Assert.Equal(LocalizeManager.GetText(EnumWordsId.ERROR_BAD_FRIEND_ID), GuiPageOk.Instance.mMessage.text);
				Program.Execute("GuiPageOk.SelectPrevPage");
				// The add/delete page must not open within a second: nothing was sent.
				Assert.False(EngineRun.RunUntil(() => GuiPageAddDeleteFriend.Instance.mIsSelected, 1));

				Program.Execute("input 0 " + friendId);
				Program.Execute("GuiPageFriends.OnFindFriend 0");
				Assert.True(EngineRun.RunUntil(() => GuiPageAddDeleteFriend.Instance.mIsSelected));
				Assert.Equal(friendId.ToString(), GuiPageAddDeleteFriend.Instance.mFriendPrefab.mUserIdText.text);
				Program.Execute("GuiPageAddDeleteFriend.OnAddFriend");
				Assert.True(GuiPageFriends.Instance.mIsSelected);

				// the page is left before each start in this process: its Select keeps a static event's handler till Unselect
				Program.Execute("GuiManager.SelectPage GAMES");
				SignInAgain(prefs);
				Program.Execute("GuiManager.SelectPage FRIENDS");
				FriendPrefab friend = null;
				Assert.True(EngineRun.RunUntil(() => (friend = GuiPageFriends.Instance.mFriendsList.GetComponentInChildren<FriendPrefab>()) != null
					&& friend.mUserIdText.text == friendId.ToString()));
				Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.GUEST), friend.mNameText.text);
				Assert.Equal("1", friend.mLevel.text);
				// The friend's client is not running, so the friend shows offline.
				Assert.Equal(FriendInfoPrefab.sOfflineColor, friend.mOnlineImage.color);

				Program.Execute("GuiPageFriends.OnSelectFriend 0");
				Program.Execute("GuiPageAddDeleteFriend.OnDeleteFriendConfirm");
				Program.Execute("GuiPageOkCancel.Ok");
				// true includes inactive rows, so no row remains even hidden.
				Assert.Null(GuiPageFriends.Instance.mFriendsList.GetComponentInChildren<FriendPrefab>(true));
				bool isLoaded = false;
				// Subscribed before the start so the load is not missed. It is removed before any
				// assert, so a failure leaves no handler on the static event.
				UserInfoClient.OnUserInfoChangedHandler onLoaded = () => isLoaded = true;
				UserInfoClient.OnFriendsLoaded += onLoaded;
				Program.Execute("GuiManager.SelectPage GAMES");
				SignInAgain(prefs);
				bool isReady = EngineRun.RunUntil(() => isLoaded);
				UserInfoClient.OnFriendsLoaded -= onLoaded;
				Assert.True(isReady);
				Assert.Empty(UserInfoClient.Instance.mFriends);

				// two friends, the first scrolled out of the list: the last one is deleted and the list checked again
				Program.Execute("GuiManager.SelectPage FRIENDS");
				AddFriend(friendId.ToString());
				AddFriend(secondId.ToString());
				FriendPrefab[] rows = GuiPageFriends.Instance.mFriendsList.GetComponentsInChildren<FriendPrefab>();
				// Moves the first row out of the list's visible area.
				rows[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 1000);
				// Checked once with both rows before the delete, and again after it.
				GuiPageFriends.Instance.OnCheckFriends();
				Program.Execute("GuiPageFriends.OnSelectFriend 1");
				Program.Execute("GuiPageAddDeleteFriend.OnDeleteFriendConfirm");
				Program.Execute("GuiPageOkCancel.Ok");
				GuiPageFriends.Instance.OnCheckFriends();
				// Only the first friend is left.
				Assert.Equal(new[] { friendId }, UserInfoClient.Instance.mFriends.Keys);
			}
		}

		// Job 7: the player cancels before the friend answers (944; 920 to the friend still invited), the friend
		// declines the next invitation (944; 920 to the player waiting), then accepts the third one (917, 943/919)
		// and the game starts for both (905, 909, the game server's deal). The page's info is the game type's rules;
		// the friend's answers mark the friend's shown place, not a hidden one left by an earlier game.
		[Fact]
		public void GameWithAFriendIsCancelledByEitherThenStartsForBoth()
		{
			string friendPrefs = Path.GetTempFileName();
			// The friend's prefs are written in the file's tab-separated form with the tests'
			// port, so its client uses these servers.
			File.WriteAllText(friendPrefs, "Port\t" + EngineRun.sPort + "\n");
			using (EngineRun.StartServers())
			using (ExampleProcess friend = new ExampleProcess(friendPrefs))
			{
				EngineRun.SignInAsGuest();
				Assert.True(friend.Shows("Title: " + LocalizeManager.GetGuiText(EnumGuiId.PAGE_FIRST_LOGIN)));
				friend.Type("GuiPageFirstLogin.OnGuest");
				Assert.True(friend.Shows("Title: " + LocalizeManager.GetGuiText(EnumGuiId.PAGE_GAME_RANDOM)));
				// The friend's client saves its id at sign-in. Substring(3) drops the three
				// characters of "Id" and the tab.
				string friendId = Array.Find(File.ReadAllLines(friendPrefs), _line => _line.StartsWith("Id\t")).Substring(3);
				Program.Execute("GuiManager.SelectPage FRIENDS");
				AddFriend(friendId);

				InviteFriend();
				friend.Type("GuiManager.ResetInfoPanel");	// the events' messages would come first
				string invitation = "Title: " + LocalizeManager.GetGuiText(EnumGuiId.TITLE_PLAY_WITH_FRIENDS);
				Assert.True(friend.Shows(invitation));
				Program.Execute("GuiPageGameWithFriends.OnCancelGame");
				Program.Execute("GuiPageOkCancel.Ok");
				Assert.True(EngineRun.RunUntil(() => GuiPageGames.Instance.mIsSelected));
				// The cancel reaches the friend while it is still invited. Its own cancel then
				// closes the invitation.
				Assert.True(friend.Shows("Text: " + LocalizeManager.GetGuiText(EnumGuiId.GAME_WITH_FRIENDS_CANCELED)));
				friend.Type("GuiPageGameWithFriends.OnCancelGame");
				Assert.True(friend.Shows("Title: " + LocalizeManager.GetGuiText(EnumGuiId.PAGE_GAME_RANDOM)));

				GuiPageGameWithFriends.Instance.mFriends[1].mInfo.mUserId = int.Parse(friendId);	// the hidden slot, as an earlier game of four leaves it
				InviteFriend();
				Program.Execute("GuiWindow.OnInfo");
				// The rules shown are those of the selected game type, read from the asset with
				// this prefix.
				Assert.Equal(LocalizeManager.LoadInfoAssets("rules_rus_"), GuiPageOk.Instance.mMessage.text);
				Program.Execute("GuiPageOk.SelectPrevPage");
				Assert.True(GuiPageGameWithFriends.Instance.mIsSelected);
				Assert.True(friend.Shows(invitation));
				friend.Type("GuiPageGameWithFriends.OnCancelGame");
				friend.Type("GuiPageOkCancel.Ok");
				// The decline marks slot 3, where the friend is shown, and not the hidden slot 1
				// set above.
				Assert.True(EngineRun.RunUntil(() => GuiPageGameWithFriends.Instance.mFriends[3].mCancel.activeSelf));
				Assert.True(friend.Shows("Title: " + LocalizeManager.GetGuiText(EnumGuiId.PAGE_GAME_RANDOM)));
				Program.Execute("GuiPageGameWithFriends.OnCancelGame");
				Assert.True(GuiPageGames.Instance.mIsSelected);

				InviteFriend();
				Assert.True(friend.Shows(invitation));
				friend.Type("GuiPageGameWithFriends.OnWaitGame");
				friend.Type("GuiManager.StartGame true");
				// Up to 20 seconds, since both clients must join before the deal.
				Assert.True(EngineRun.RunUntil(() => GameDominoClient.Instance.mPlayerMy != null && GameDominoClient.Instance.mPlayerMy.mDeck != null, 20));
				Assert.True(GameDominoClient.Instance.mIsWithFriends);
				Assert.True(GuiPageGameWithFriends.Instance.mFriends[3].mReady.activeSelf);
				Assert.Equal(friendId, GameDominoClient.Instance.mPlayers[1].mInfo.mUserId.ToString());
				// The same info object, not a copy.
				Assert.Same(GuiPageGameWithFriends.Instance.mFriends[3].mInfo, GameDominoClient.Instance.mPlayers[1].mInfo);
				// The friend's game screen shows its score at the start.
				Assert.True(friend.Shows("ScoreMy: 0"));
			}
		}

		//------------------------------------------------------------------------------

		// The player of _id found and added from the friends page.
		private static void AddFriend(string _id)
		{
			// Types the id into input field 0.
			Program.Execute("input 0 " + _id);
			Program.Execute("GuiPageFriends.OnFindFriend 0");
			Assert.True(EngineRun.RunUntil(() => GuiPageAddDeleteFriend.Instance.mIsSelected));
			Program.Execute("GuiPageAddDeleteFriend.OnAddFriend");
		}

		// A start with the account saved in _prefs.
		private static void SignInAgain(string _prefs)
		{
			EngineRun.Start(_prefs);
			Assert.True(EngineRun.RunUntil(() => GuiPageGames.Instance != null && GuiPageGames.Instance.mIsSelected));
		}

		// Kozel 1 vs 1 with the only friend: the game's page shows it waiting for the friend.
		private static void InviteFriend()
		{
			foreach (GuiGameTypeHelper helper in GuiPageGames.Instance.GetComponentsInChildren<GuiGameTypeHelper>(true))
			{
				if (helper.mIsWithFriends && helper.mPatternType == EnumGameType.KOZEL_RUS_1_VS_1)
				{
					GuiManager.Instance.OnGameSelect(helper);
				}
			}
			Program.Execute("GuiManager.StartGame true");
			// Row 0 is the only friend.
			Program.Execute("GuiPageFriends.OnSelectFriend 0");
			Program.Execute("GuiPageFriends.OnStartGame");
			// In 1 vs 1 the friend is shown in slot 3.
			Assert.True(EngineRun.RunUntil(() => GuiPageGameWithFriends.Instance.mIsSelected && GuiPageGameWithFriends.Instance.mFriends[3].mWait.activeSelf));
		}

		// The example as its own program with its own PlayerPrefs: typed lines in, what it prints kept.
		private sealed class ExampleProcess : IDisposable
		{
			private readonly Process mProcess;
			private readonly List<string> mLines = new List<string>();

			public ExampleProcess(string _prefs)
			{
				ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"));
				info.Environment["DOMINO_PLAYERPREFS"] = _prefs;
				info.RedirectStandardInput = true;
				info.RedirectStandardOutput = true;
				mProcess = Process.Start(info);
				// Output lines arrive on another thread, so mLines is locked on both sides.
				mProcess.OutputDataReceived += (_sender, _e) =>
				{
					lock (mLines)
					{
						mLines.Add(_e.Data);
					}
				};
				// Without this call no OutputDataReceived events are raised.
				mProcess.BeginOutputReadLine();
			}

			public void Type(string _line)
			{
				mProcess.StandardInput.WriteLine(_line);
			}

			// Types `screen` now and then until a line of it is _line; the frames of this process run meanwhile.
			public bool Shows(string _line)
			{
				// Not started, so the first pass types `screen` at once.
				Stopwatch watch = new Stopwatch();
				bool isShown = false;
				return EngineRun.RunUntil(() =>
				{
					lock (mLines)
					{
						// |= keeps a match seen before an earlier Clear.
						isShown |= mLines.Contains(_line);
						// At most every 500 ms the old lines are dropped and `screen` is typed
						// again. That is up to about 40 times in the 20 seconds.
						if (!isShown && (!watch.IsRunning || watch.ElapsedMilliseconds > 500))
						{
							mLines.Clear();
							Type("screen");
							watch.Restart();
						}
						return isShown;
					}
				}, 20);
			}

			public void Dispose()
			{
				// The example never ends by itself, so it is killed and awaited.
				mProcess.Kill();
				mProcess.WaitForExit();
			}
		}
	}
}
