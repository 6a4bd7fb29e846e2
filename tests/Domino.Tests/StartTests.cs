using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using DOMINO.CLIENT;
using DOMINO.EXAMPLE;
using Xunit;

namespace DOMINO.TESTS
{
	// The engine's frame loop is one per process: the tests that run it share this collection.
	[Collection("Engine")]
	public class StartTests
	{
		// Job 1 without servers: the lobby scene comes up and ends on the bad-connection message with Exit,
		// whose button ends the program.
		[Fact]
		public void StartWithoutServerEndsOnBadConnectionMessage()
		{
			Environment.SetEnvironmentVariable("DOMINO_PLAYERPREFS", Path.GetTempFileName());
			EngineLoop.Reset();
			Scenes.Register();
			SceneManager.LoadSceneAsync(0);

			Assert.True(RunUntil(() => GuiPageOk.Instance != null && GuiPageOk.Instance.mIsSelected));
			string screen = EngineLoop.Screen();
			Assert.Contains(LocalizeManager.GetGuiText(EnumGuiId.ERROR_BAD_CONNECTION_TO_SERVER).Replace("\n", " / "), screen);
			Assert.Contains(LocalizeManager.GetGuiText(EnumGuiId.EXIT), screen);

			GuiPageOk.Instance.SelectPrevPage();
			Assert.True(RunUntil(() => EngineLoop.IsQuitting));
		}

		// Runs frames until _condition holds, for at most 10 seconds.
		private static bool RunUntil(Func<bool> _condition)
		{
			Stopwatch watch = Stopwatch.StartNew();
			EngineLoop.Run(() => _condition() || watch.Elapsed.TotalSeconds > 10);
			return _condition();
		}
	}
}
