using System.Net;
using System.Net.Sockets;
using Codex;
using UnityEngine;

/// <summary>
/// The host's part for the tests: for each test a fresh game-server stand-in (the player's state as
/// in its data files), a fresh engine (no objects, time 0) and the game booted from that server.
/// </summary>
public static class TestHost
{
	static GameServerStub.GameServer server;

	public static void Start()
	{
		if (server != null)
			server.Stop();
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		server = GameServerStub.GameServer.Start(port);
		DatapoolApi.GAME_SERVER_URL = server.Url;
		EngineHost.Reset();
		ApplicationManager.IsJpApp = true;
		var boot = ApplicationManager.Boot();
		while (boot.MoveNext())
			EngineHost.Step();
	}

	/// <summary>The component T of the object at path below c.</summary>
	public static T Part<T>(Component c, string path) where T : Component
	{
		return c.transform.Find(path).GetComponent<T>();
	}

	/// <summary>Steps the frame loop until the condition holds or the game time runs out.</summary>
	public static bool StepUntil(System.Func<bool> done, float seconds = 10f)
	{
		for (float t = 0; t < seconds && !done(); t += 1f / 60f)
			EngineHost.Step();
		return done();
	}

}
