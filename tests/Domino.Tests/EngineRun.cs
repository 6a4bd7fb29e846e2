using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DOMINO.CLIENT;
using DOMINO.EXAMPLE;
using Xunit;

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
			// Set before PlayerPrefs is first read. A new temp file each call means a new account
			// unless the caller passes a file that is kept between starts.
			Environment.SetEnvironmentVariable("DOMINO_PLAYERPREFS", _playerPrefs ?? Path.GetTempFileName());
			// A reused file keeps the port it already has; only a file without it gets sPort, and
			// it is saved at once.
			if (!PlayerPrefs.HasKey("Port"))
			{
				PlayerPrefs.SetInt("Port", sPort);
				PlayerPrefs.Save();
			}
			// The loop is reset before the scenes are registered and scene 0 is loaded, so the new
			// start does not run in the frames of an earlier one.
			EngineLoop.Reset();
			Scenes.Register();
			SceneManager.LoadSceneAsync(0);
		}

		// The stand-in servers, as their own program on this machine at the tests' ports; Dispose ends it.
		// _isFast: the game server's clock runs ten times faster (DOMINO_SERVER_FAST).
		public static Servers StartServers(bool _isFast = false)
		{
			return new Servers(_isFast);
		}

		public sealed class Servers : IDisposable
		{
			private readonly Process mProcess;

			public Servers(bool _isFast)
			{
				// The server program adds sPort to its base ports: with 2 they are 7002 (lobby)
				// and 8002 (game).
				ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "DominoServer.dll") + " " + sPort);
				info.RedirectStandardOutput = true;
				if (_isFast)
				{
					info.Environment["DOMINO_SERVER_FAST"] = "1";
				}
				mProcess = Process.Start(info);
				// The game server prints its line after the lobby's, so both are listening when
				// this returns. If the process ends first, ReadLine gives null and this throws.
				while (!mProcess.StandardOutput.ReadLine().StartsWith("Game server listens"))
				{
				}
			}

			public void Dispose()
			{
				mProcess.Kill();
				// Waits until the process is gone, so its ports are released before the next test
				// starts servers.
				mProcess.WaitForExit();
			}
		}

		// A fresh start that signs in as a new guest, as the first-login page's button does, up to the games page.
		public static void SignInAsGuest(string _playerPrefs = null)
		{
			Start(_playerPrefs);
			Assert.True(RunUntil(() => GuiManager.Instance != null && GuiManager.Instance.mCurPage is GuiPageFirstLogin));
			Program.Execute("GuiPageFirstLogin.OnGuest");
			Assert.True(RunUntil(() => GuiPageGames.Instance.mIsSelected));
		}

		// The table's waits (bots' steps, between rounds, its animations) run on GameManager.sMilliseconds,
		// counted from the time origin that GameManager keeps: moving the origin back lets them pass sooner.
		private sealed class GameClock : GameManager
		{
			public static void Skip(double _milliseconds)
			{
				// Moving the origin back by 1000 makes sMilliseconds 1000 larger, as if a second
				// had passed.
				sGloabalTime = sGloabalTime.AddMilliseconds(-_milliseconds);
			}
		}

		// Plays at the table until the game ends with a win or a loss, for at most _seconds: each frame a second
		// of the game's time passes and the user clicks as the example's `click N` does, a table end when the
		// chosen domino asks for one, else a domino.
		public static bool PlayToGameEnd(double _seconds)
		{
			string win = LocalizeManager.GetGuiText(EnumGuiId.WIN);
			string loss = LocalizeManager.GetGuiText(EnumGuiId.LOOSE);
			Text message = GuiManager.Instance.mInGameMessage.mText;
			return RunUntil(() =>
			{
				GameClock.Skip(1000);
				string[] lines = Program.ScreenText().Split('\n');
				// A table end is preferred: while the chosen domino waits for an end, a click on
				// another domino would not place it.
				string pick = Array.Find(lines, _l => _l.Contains(": table end")) ?? Array.Find(lines, _l => _l.Contains(": domino"));
				if (pick != null)
				{
					// The second space-separated word, without its trailing colon, is the number
					// that `click` takes.
					Program.Execute("click " + pick.Split(' ')[1].TrimEnd(':'));
				}
				// Both the shown state and the text are checked, since the same message object
				// shows other texts during the game.
				return message.gameObject.activeInHierarchy && (message.text == win || message.text == loss);
			}, _seconds);
		}

		// Runs frames until _condition holds, for at most _seconds.
		public static bool RunUntil(Func<bool> _condition, double _seconds = 10)
		{
			Stopwatch watch = Stopwatch.StartNew();
			EngineLoop.Run(() => _condition() || watch.Elapsed.TotalSeconds > _seconds);
			// _condition runs once more here. A condition with side effects (PlayToGameEnd,
			// ExampleProcess.Shows) acts one extra time, and a timeout gives false.
			return _condition();
		}
	}
}
