using System.Collections.Generic;
using UnityEngine;
using DOMINO.CLIENT;
using DOMINO.EXAMPLE;
using Xunit;

namespace DOMINO.TESTS
{
	// Job 5: the pyramid solitaire, started from the games page of a signed-in lobby (stand-in servers).
	[Collection("Engine")]
	public class PyramidTests
	{
		// A non-matching pair only clears the selection; pairs of 12 found among the clickable dominoes are
		// removed, and the redeal of the rest deals them again when no pair is face up, until the pyramid is
		// cleared and won; then a redeal deals it again; capitulate returns to the lobby and leaves no domino
		// tappable for the next game.
		[Fact]
		public void PairsOfTwelveAreRemovedAndTheRestRedealtUntilWonThenTheRedealDealsAgain()
		{
			using (EngineRun.StartServers())
			{
				EngineRun.SignInAsGuest();

				Program.Execute("GuiManager.OnSolitaireGameSelect 0");
				Program.Execute("GuiManager.StartGame true");
				// A fresh pyramid shows exactly 8 clickables once input is taken.
				Assert.True(EngineRun.RunUntil(IsNewPyramidDealt, 15));

				List<string> dominoes = Clickables();
				int first = 0;
				// The second pick is the first other domino whose pips with the first do not make
				// 12.
				int second = dominoes.FindIndex(d => Pips(dominoes[first]) + Pips(d) != 12 && d != dominoes[first]);
				Program.Execute("click " + first);
				Program.Execute("click " + second);
				// The list is unchanged: a non-matching pair removes nothing.
				Assert.Equal(dominoes, Clickables());

				GuiSolitarePyramid buttons = GuiManager.Instance.mSolitarePyramid;
				// The loop ends only when no clickable dominoes remain, meaning the pyramid is
				// cleared.
				while (dominoes.Count > 0)
				{
					int[] pair = FindPair(dominoes);
					if (pair == null)
					{
						Assert.True(buttons.mRedealCurrentButton.interactable);
						Program.Execute("GuiSolitarePyramid.OnRedealCurrent");
						// The test waits until input is taken again after the redeal.
						Assert.True(EngineRun.RunUntil(() => GameDominoClient.Instance.mIsProcessInput, 20));
						dominoes = Clickables();
						continue;
					}
					string domino1 = dominoes[pair[0]];
					string domino2 = dominoes[pair[1]];
					Program.Execute("click " + pair[0]);
					Program.Execute("click " + pair[1]);
					dominoes = Clickables();
					Assert.DoesNotContain(domino1, dominoes);
					Assert.DoesNotContain(domino2, dominoes);
				}
				Assert.True(EngineRun.RunUntil(() => GuiManager.Instance.mInGameMessage.gameObject.activeInHierarchy, 3));
				Assert.Contains(LocalizeManager.GetGuiText(EnumGuiId.GAME_WIN), Program.ScreenText());
				Assert.True(buttons.mRedealButton.interactable);

				Program.Execute("GuiSolitarePyramid.OnRedeal");
				Assert.True(EngineRun.RunUntil(IsNewPyramidDealt, 15));

				Program.Execute("GuiManager.OnCapitulate");
				Assert.True(EngineRun.RunUntil(() => GuiPageGames.Instance.mIsSelected));
				// the next game deals the same dominoes: none of them may stay tappable
				Assert.All(GameDominoClient.Instance.mSceneDominos, d => Assert.False(d.GetComponent<BoxCollider>().enabled));
			}
		}

		// The top domino and the bottom line of seven are face up, and the clicks are taken.
		private static bool IsNewPyramidDealt()
		{
			// 8 clickables are the top domino plus the bottom line of seven.
			return GameDominoClient.Instance.mIsProcessInput && Clickables().Count == 8;
		}

		// The clickable dominoes as the screen lists them ("a|b"), in their click order.
		private static List<string> Clickables()
		{
			List<string> list = new List<string>();
			foreach (string line in Program.ScreenText().Split('\n'))
			{
				int at = line.IndexOf(": domino ");
				if (at >= 0)
				{
					// 9 is the length of ": domino ", so the rest is the "a|b" text.
					list.Add(line.Substring(at + 9).Trim());
				}
			}
			return list;
		}

		private static int Pips(string _domino)
		{
			// Characters 0 and 2 of "a|b" are read as digits, so "5|6" gives 11. This only works
			// for single-digit pips.
			return _domino[0] - '0' + _domino[2] - '0';
		}

		/// <summary>
		/// Returns the first pair i &lt; j that totals 12, or null when there is none. A lone "6|6"
		/// never pairs with itself.
		/// </summary>
		private static int[] FindPair(List<string> _dominoes)
		{
			for (int i = 0; i < _dominoes.Count; i++)
			{
				for (int j = i + 1; j < _dominoes.Count; j++)
				{
					if (Pips(_dominoes[i]) + Pips(_dominoes[j]) == 12)
					{
						return new int[] { i, j };
					}
				}
			}
			return null;
		}
	}
}
