using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using DOMINO.EXAMPLE;

namespace DOMINO.TESTS
{
	// The start of the program as the example makes it, and its frames, for the tests that run the game.
	public static class EngineRun
	{
		// A fresh start through the example's builders, with PlayerPrefs in a file of the test's own.
		public static void Start(string _playerPrefs = null)
		{
			Environment.SetEnvironmentVariable("DOMINO_PLAYERPREFS", _playerPrefs ?? Path.GetTempFileName());
			EngineLoop.Reset();
			Scenes.Register();
			SceneManager.LoadSceneAsync(0);
		}

		// Runs frames until _condition holds, for at most _seconds.
		public static bool RunUntil(Func<bool> _condition, double _seconds = 10)
		{
			Stopwatch watch = Stopwatch.StartNew();
			EngineLoop.Run(() => _condition() || watch.Elapsed.TotalSeconds > _seconds);
			return _condition();
		}
	}
}
