using System.Net;
using System.Net.Sockets;
using Codex;
using UnityEngine;

/// <summary>
/// The host's part for the tests: one game-server stand-in for the run, the game booted from it
/// once, and a fresh engine (no objects, time 0) for each test.
/// </summary>
public static class TestHost
{
	static GameServerStub.GameServer server;

	public static void Start()
	{
		if (server == null)
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			server = GameServerStub.GameServer.Start(port);
			DatapoolApi.GAME_SERVER_URL = server.Url;
		}
		EngineHost.Reset();
		if (!ApplicationManager.IsBooted)
		{
			ApplicationManager.Instance.StartCoroutine(ApplicationManager.Boot());
			for (int i = 0; i < 3000 && !ApplicationManager.IsBooted; i++)
				EngineHost.Step();
		}
	}

	/// <summary>Steps the frame loop until the condition holds or the game time runs out.</summary>
	public static bool StepUntil(System.Func<bool> done, float seconds = 10f)
	{
		for (float t = 0; t < seconds && !done(); t += 1f / 60f)
			EngineHost.Step();
		return done();
	}

}
