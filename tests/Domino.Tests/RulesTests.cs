using DOMINO;
using DOMINO.SERVER.GAME_DOMINO;
using Xunit;

namespace DOMINO.TESTS
{
	// The rules through the project's own pattern and rules classes, as GameDominoServer joins them.
	public class RulesTests
	{
		/// <summary>
		/// Each hand is a flat list of pip pairs, so {6,6,5,5} gives 6|6 and 5|5. Players beyond
		/// _hands get no dominoes.
		/// </summary>
		private static GamePlayerServer[] Deal(GameRules _rules, params int[][] _hands)
		{
			GamePlayerServer[] players = new GameDominoServer().mPlayers;
			_rules.Init(players);
			_rules.GameStart(players);
			for (int i = 0; i < players.Length; ++i)
			{
				players[i].GameStart();
				for (int d = 0; i < _hands.Length && d < _hands[i].Length; d += 2)
					players[i].mDeck.DominoAdd(_hands[i][d], _hands[i][d + 1]);
			}
			return players;
		}

		private static GameRules CreateRules(int _type)
		{
			// Patterns 0 to 7 are filled every time, since sGamePatterns is static. The tests use
			// 0, 1, 3 and 4.
			for (int i = 0; i < 8; i++)
				GameManager.sGamePatterns[i] = GamePattern.Create(i);
			return GameManager.sGamePatterns[_type].CreateRules();
		}

		[Fact]
		public void KozelRusFirstStepIsTheStartDominoAndTheEnemyScoresTheirPips()
		{
			GameRules rules = CreateRules(0);
			GamePlayerServer[] players = Deal(rules, new[] { 1, 1 }, new[] { 6, 6, 5, 5 }, new[] { 0, 0 }, new[] { 4, 4 });
			rules.SetupStart(players[0], rules.mPattern.mDominoPatterns[rules.mPattern.mStartDominoId]);

			// The first step must be the start domino, so 6|6 is refused and 1|1 is taken.
			Assert.False(rules.IsDominoCanUsed(6, 6, 0));
			Assert.True(rules.IsDominoCanUsed(1, 1, 0));

			int stepScore = 0;
			TableDomino tableDomino;
			// Player 0's only domino leaves its hand, so the round ends and GetGameScore returns
			// true.
			players[0].mDeck.DominoRemove(1, 1);
			Assert.True(rules.PlayerStep(players[0], 1, 1, 0, ref stepScore, out tableDomino));
			Assert.True(rules.GetGameScore(players[0]));

			int recorded, remembered;
			bool isFish;
			rules.GetRoundEndScore(1, out recorded, out remembered, out isFish);
			// 30 is the enemy's pips: 6+6+5+5 = 22 from player 1 plus 4+4 = 8 from player 3.
			Assert.Equal(30, recorded);
			Assert.False(isFish);
			rules.GetRoundEndScore(0, out recorded, out remembered, out isFish);
			Assert.Equal(0, recorded);
		}

		// The first game of a Kozel EUR 1 vs 1 match starts with a random player: either of the two.
		[Fact]
		public void KozelEurFirstGameStartsWithEitherPlayer()
		{
			GameRules rules = CreateRules(3);
			GamePlayerServer[] players = Deal(rules);
			bool[] isStarter = new bool[2];
			// With 100 games, missing either of two players has odds of about 2 in 2^100.
			for (int i = 0; i < 100; i++)
			{
				rules.GameStart(players);
				isStarter[rules.mStartPlayer.mIdInGame] = true;
			}
			Assert.Equal(new[] { true, true }, isStarter);
		}

		// A pressured bot (Kozel RUS 1 vs 1) weighs each table end, and each domino for an end, by twice the
		// dominoes of that value in its hand plus those on the table.
		[Fact]
		public void PressuredBotWeighsEndsAndDominoesByItsHandAndTheTable()
		{
			// ends 2 (6) and 3 (7): end 0; for it 2|0 (4) or 2|4 (6)
			Assert.Equal("0: 2|4", BotStep(new[] { 2, 3, 2, 2, 3, 0, 0, 1, 1, 3 }, new[] { 0, 0, 1, 1, 1 }, 2, 0, 2, 4, 4, 5, 4, 6, 3, 5, 3, 6));
			// ends 2 (7) and 3 (5): end 1; for it 3|0 (4) or 3|4 (6)
			Assert.Equal("1: 3|4", BotStep(new[] { 2, 3, 2, 6, 6, 0, 0, 2 }, new[] { 0, 0, 0, 0 }, 2, 1, 2, 4, 3, 0, 3, 4, 4, 5));
			// the same table, ends 2 (5) and 3 (7): end 0
			Assert.Equal("0: 2|4", BotStep(new[] { 2, 3, 2, 6, 6, 0, 0, 2 }, new[] { 0, 0, 0, 0 }, 2, 4, 3, 4, 3, 5, 3, 6));
		}

		// The table laid by the first player (value pairs, each on its end), then the bot's step with _hand: "end: domino".
		private static string BotStep(int[] _table, int[] _ends, params int[] _hand)
		{
			GameRules rules = CreateRules(1);
			GamePlayerServer[] players = Deal(rules, new int[0], _hand);
			int stepScore = 0;
			TableDomino tableDomino;
			for (int i = 0; i < _ends.Length; i++)
				rules.PlayerStep(players[0], _table[2 * i], _table[2 * i + 1], _ends[i], ref stepScore, out tableDomino);
			int value1 = 0, value2 = 0;
			// The end is returned, and the chosen domino comes back through value1 and value2.
			int end = rules.GetPlayerStep(players[1], players, ref value1, ref value2);
			return end + ": " + value1 + "|" + value2;
		}

		[Fact]
		public void PhoneScoresWhenTheOpenEndsMakeAMultipleOfFive()
		{
			GameRules rules = CreateRules(4);
			GamePlayerServer[] players = Deal(rules, new[] { 2, 3, 3, 5 }, new[] { 2, 0, 6, 6 });
			rules.SetupStart(players[0], rules.mPattern.mDominoPatterns[rules.mPattern.mStartDominoId]);

			Assert.False(rules.IsDominoCanUsed(3, 5, 0));
			Assert.True(rules.IsDominoCanUsed(2, 3, 0));

			int stepScore = 0;
			TableDomino tableDomino;
			Assert.False(rules.PlayerStep(players[0], 2, 3, 0, ref stepScore, out tableDomino));
			Assert.Equal(0, stepScore);

			Assert.False(rules.IsDominoCanUsed(6, 6, 0));
			Assert.True(rules.IsDominoCanUsed(2, 0, 0));
			rules.PlayerStep(players[1], 2, 0, 0, ref stepScore, out tableDomino);
			Assert.Equal(0, stepScore);

			rules.PlayerStep(players[0], 3, 5, 1, ref stepScore, out tableDomino);
			Assert.Equal(1, stepScore);
		}
	}
}
