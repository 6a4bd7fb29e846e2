using DOMINO;
using DOMINO.SERVER.GAME_DOMINO;
using Xunit;

namespace DOMINO.TESTS
{
	// The rules through the project's own pattern and rules classes, as GameDominoServer joins them.
	public class RulesTests
	{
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

			Assert.False(rules.IsDominoCanUsed(6, 6, 0));
			Assert.True(rules.IsDominoCanUsed(1, 1, 0));

			int stepScore = 0;
			TableDomino tableDomino;
			players[0].mDeck.DominoRemove(1, 1);
			Assert.True(rules.PlayerStep(players[0], 1, 1, 0, ref stepScore, out tableDomino));
			Assert.True(rules.GetGameScore(players[0]));

			int recorded, remembered;
			bool isFish;
			rules.GetRoundEndScore(1, out recorded, out remembered, out isFish);
			Assert.Equal(30, recorded);
			Assert.False(isFish);
			rules.GetRoundEndScore(0, out recorded, out remembered, out isFish);
			Assert.Equal(0, recorded);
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
