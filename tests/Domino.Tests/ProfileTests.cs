using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using DOMINO.CLIENT;
using DOMINO.EXAMPLE;
using Xunit;

namespace DOMINO.TESTS
{
	// Jobs 10 to 14: the profile, the store, the options, the report and the languages, with the stand-in servers.
	[Collection("Engine")]
	public class ProfileTests
	{
		// Job 10: the profile keeps invite-only-from-friends (947), signing in answers with the sign-in
		// plug-in's error, and a language change ends the program, whose next start runs in that language.
		[Fact]
		public void ProfileKeepsItsChoicesAndTheLanguageChangeRestartsInRussian()
		{
			// The prefs file is shared with the restart, which reads the language and the invite
			// choice from it.
			string prefs = Path.GetTempFileName();
			using (EngineRun.StartServers())
			{
				EngineRun.SignInAsGuest(prefs);
				Program.Execute("GuiManager.SelectPage PROFILE");
				Assert.Equal(UserInfoClient.Instance.mUserId.ToString(), GuiPageProfile.Instance.mUserId.text);
				GuiPageProfile.Instance.mIsInviteOnlyFromFriends.isOn = true;
				Program.Execute("GuiPageProfile.SelectPrevPage");
				// Leaving the page and opening it again shows the value kept, not the one still on
				// the toggle.
				Program.Execute("GuiManager.SelectPage PROFILE");
				Assert.True(GuiPageProfile.Instance.mIsInviteOnlyFromFriends.isOn);

				Program.Execute("GuiPageProfile.OnSign");
				Assert.True(EngineRun.RunUntil(() => GuiPageOk.Instance.mIsSelected));
				// StartsWith is used because the plug-in's error text follows the localized
				// prefix.
				Assert.StartsWith(LocalizeManager.GetGuiText(EnumGuiId.AUTH_ERROR), GuiPageOk.Instance.mMessage.text);
				Program.Execute("GuiPageOk.SelectPrevPage");

				Program.Execute("GuiPageProfile.OnLanguage 0");
				// Confirming the language change ends the program.
				Program.Execute("GuiPageOkCancel.Ok");
				Assert.True(EngineRun.RunUntil(() => EngineLoop.IsQuitting));

				EngineRun.Start(prefs);
				Assert.True(EngineRun.RunUntil(() => GuiPageGames.Instance != null && GuiPageGames.Instance.mIsSelected));
				Assert.Equal(SystemLanguage.Russian, LocalizeManager.sLanguage);
				Assert.True(UserInfoClient.Instance.mIsInviteOnlyFromFriends);
				string[] english = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources/Text/gui_English.txt"));
				string[] russian = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources/Text/gui_Russian.txt"));
				foreach (GameObject root in EngineLoop.Roots())
				{
					foreach (Text text in root.GetComponentsInChildren<Text>())
					{
						// Both files have one line per EnumGuiId, in the same order. Any Text
						// still showing an English line passes only if the Russian line is the
						// same.
						int line = Array.IndexOf(english, text.text);
						Assert.True(line < 0 || russian[line] == english[line], text.text);
					}
				}
			}
		}

		// Job 11: a guest is asked to sign first (escape leaves it for the games page), then the store lists the
		// products with the billing's prices; the billing answers a purchase unpaid and the store shows its error.
		[Fact]
		public void StoreListsPricesAndAnUnpaidPurchaseShowsTheError()
		{
			using (EngineRun.StartServers())
			{
				EngineRun.SignInAsGuest();
				// The store must be initialized first, or the products would not have their prices
				// yet.
				Assert.True(EngineRun.RunUntil(() => Store.Instance.IsInitialized()));
				Program.Execute("GuiManager.SelectPage PROFILE");
				Program.Execute("GuiManager.GotoStore");
				Program.Execute("GuiPageOkCancel.OnEscPressed");		// the question's own cancel: the games page
				Assert.True(GuiPageGames.Instance.mIsSelected);
				Program.Execute("GuiManager.GotoStore");
				// The second GotoStore asks the guest again, because escaping did not sign it in.
				Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.STORE_NOT_SIGNED), GuiPageOkCancel.Instance.mMessage.text);
				Program.Execute("GuiPageOkCancel.Ok");
				Assert.True(GuiPageStore.Instance.mIsSelected);
				foreach (GuiStoreProduct product in GuiPageStore.Instance.mProducts)
				{
					Assert.True(product.gameObject.activeSelf);
					Assert.Equal(Store.Instance.GetLocalizedPrice(product.mProductType), product.mPriceText.text);
				}

				Program.Execute("GuiPageStore.OnPurchaseProduct 0");
				Assert.True(EngineRun.RunUntil(() => GuiPageOk.Instance.mIsSelected));
				// "PaymentDeclined" is the billing's answer, inserted into the error message.
				Assert.Equal(LocalizeManager.GetGuiText(EnumGuiId.STORE_INITIALIZE_ERROR, "PaymentDeclined"), GuiPageOk.Instance.mMessage.text);
			}
		}

		// The store is online only: offline (begun behind the VIP check), a store button leaves the page as it is.
		[Fact]
		public void StoreButtonOfflineKeepsThePage()
		{
			EngineRun.Start();
			Assert.True(EngineRun.RunUntil(() => GuiPageOk.Instance != null && GuiPageOk.Instance.mIsSelected));
			try
			{
				// Offline play is begun directly, without the VIP check.
				GuiManager.Instance.OnPlayOffline();
				Assert.True(GuiPageGames.Instance.mIsSelected);
				Program.Execute("GuiManager.GotoStore");
				// mCurPage is unchanged: offline, GotoStore opens no page.
				Assert.Equal(GuiPageGames.Instance, GuiManager.Instance.mCurPage);
			}
			finally
			{
				GameManagerClientLobby.sIsOffline = false;
			}
		}

		// Job 12: the options changed on the profile are sent on leaving it (933, 990) and come back with the
		// next sign-in (904).
		[Fact]
		public void OptionsAreSentOnLeavingAndComeBackWithTheNextSignIn()
		{
			string prefs = Path.GetTempFileName();
			using (EngineRun.StartServers())
			{
				EngineRun.SignInAsGuest(prefs);
				Program.Execute("GuiManager.SelectPage PROFILE");
				GuiTabOptions options = GuiPageProfile.Instance.mTabOptions;
				// Whatever mGdrp was, it is flipped, so the check sees a change either way.
				bool isGdrp = !options.mGdrp.isOn;
				options.mLowGraphics.isOn = true;
				options.mSoundLevel.value = 40;
				options.mVibration.isOn = true;
				options.mLoadAvatars.isOn = false;
				options.mGdrp.isOn = isGdrp;
				// Leaving the profile sends the options, before the restart.
				Program.Execute("GuiPageProfile.SelectPrevPage");

				EngineRun.Start(prefs);
				Assert.True(EngineRun.RunUntil(() => GuiPageGames.Instance != null && GuiPageGames.Instance.mIsSelected));
				Program.Execute("GuiManager.SelectPage PROFILE");
				options = GuiPageProfile.Instance.mTabOptions;
				Assert.True(options.mLowGraphics.isOn);
				Assert.Equal(40, options.mSoundLevel.value);
				Assert.True(options.mVibration.isOn);
				Assert.False(options.mLoadAvatars.isOn);
				Assert.Equal(isGdrp, options.mGdrp.isOn);
			}
		}

		// Job 13: an empty report asks for the text and sends nothing; a text is sent (948), REPORT_OK closes the page.
		[Fact]
		public void ReportIsSentAndClosesThePage()
		{
			using (EngineRun.StartServers())
			{
				EngineRun.SignInAsGuest();
				Program.Execute("GuiManager.SelectPage PROFILE");
				Program.Execute("GuiPageProfile.OnReport");
				// The info panel is cleared so that the ENTER_TEXT wait cannot match an earlier
				// text.
				GuiManager.Instance.ResetInfoPanel();
				Program.Execute("GuiPageSendReport.Ok");
				Assert.True(EngineRun.RunUntil(() => GuiManager.Instance.mInfoPanel.mText.text == LocalizeManager.GetGuiText(EnumGuiId.ENTER_TEXT)));
				Assert.True(GuiPageSendReport.Instance.mIsSelected);

				GuiPageSendReport.Instance.mMessage.text = "The tiles look blank";
				Program.Execute("GuiPageSendReport.Ok");
				Assert.True(EngineRun.RunUntil(() => GuiPageOk.Instance.mIsSelected));
				Assert.Equal(LocalizeManager.GetText(EnumWordsId.REPORT_OK), GuiPageOk.Instance.mMessage.text);
				Assert.False(GuiPageSendReport.Instance.mIsSelected);
				// Sending empties the message field for the next report.
				Assert.Equal(string.Empty, GuiPageSendReport.Instance.mMessage.text);
			}
		}

		// Job 14: every EnumGuiId and EnumWordsId line, the info texts and the user agreement in English and Russian.
		[Theory]
		[InlineData(SystemLanguage.English)]
		[InlineData(SystemLanguage.Russian)]
		public void EveryTextIsThereInTheLanguage(SystemLanguage _lang)
		{
			string[] gui = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources/Text/gui_" + _lang + ".txt"));
			string[] words = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources/Text/words_" + _lang + ".txt"));
			// Each file has exactly one line per id, with COUNT as the number of ids.
			Assert.Equal((int)EnumGuiId.COUNT, gui.Length);
			Assert.Equal((int)EnumWordsId.COUNT, words.Length);
			Assert.DoesNotContain(gui, string.IsNullOrWhiteSpace);
			// The first words line is the only one allowed to be blank.
			Assert.DoesNotContain(words[1..], string.IsNullOrWhiteSpace);

			LocalizeManager.LoadTextAssets(_lang);
			foreach (string info in new string[] { "page_events_", "page_store_", "rules_rus_", "rules_eur_", "rules_phone_", "game_score_" })
			{
				Assert.False(string.IsNullOrWhiteSpace(LocalizeManager.LoadInfoAssets(info)), info);
			}
			Assert.False(string.IsNullOrWhiteSpace(LocalizeManager.LoadUserAgreement()));
		}

		//------------------------------------------------------------------------------
	}
}
