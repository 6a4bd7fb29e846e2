// Stand-in for the game's servers: starts the lobby server and the game server on 127.0.0.1 (ports
// 7000 and 8000 + the client's additional port: the argument, default 1 as the client's) and waits.
using System;
using System.Threading;

namespace DOMINO.SERVER
{
	public static class Program
	{
		public static void Main(string[] _args)
		{
			// A non-numeric argument makes int.Parse throw, so the program stops before any server
			// starts.
			int addition = _args.Length > 0 ? int.Parse(_args[0]) : NetworkableConfig.ServerPortAddition;
			int lobbyPort = NetworkableConfig.ServerPortLobby + addition;
			LobbyServer lobby = new LobbyServer(lobbyPort);
			lobby.Start();
			Console.WriteLine("Lobby server listens on 127.0.0.1:" + lobbyPort);

			int gamePort = NetworkableConfig.ServerPortScene + addition;
			GameServer game = new GameServer(gamePort, lobby);
			game.Start();
			Console.WriteLine("Game server listens on 127.0.0.1:" + gamePort);

			Thread.Sleep(Timeout.Infinite);
		}
	}
}
