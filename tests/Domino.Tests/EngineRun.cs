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
		// The client's additional port in the tests (the servers at 7000 and 8000 + it): not the default 1,
		// so that the tests meet only their own servers.
		public const int sPort = 2;

		// A fresh start through the example's builders, with PlayerPrefs in a file of the test's own.
		public static void Start(string _playerPrefs = null)
		{
			Environment.SetEnvironmentVariable("DOMINO_PLAYERPREFS", _playerPrefs ?? Path.GetTempFileName());
			if (!PlayerPrefs.HasKey("Port"))
			{
				PlayerPrefs.SetInt("Port", sPort);
				PlayerPrefs.Save();
			}
			EngineLoop.Reset();
			Scenes.Register();
			SceneManager.LoadSceneAsync(0);
		}

		// The stand-in servers, as their own program on this machine at the tests' ports; Dispose ends it.
		public static Servers StartServers()
		{
			return new Servers();
		}

		public sealed class Servers : IDisposable
		{
			private readonly Process mProcess;

			public Servers()
			{
				ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "DominoServer.dll") + " " + sPort);
				info.RedirectStandardOutput = true;
				mProcess = Process.Start(info);
				while (!mProcess.StandardOutput.ReadLine().StartsWith("Game server listens"))
				{
				}
			}

			public void Dispose()
			{
				mProcess.Kill();
				mProcess.WaitForExit();
			}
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
