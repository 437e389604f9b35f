// The host's part, in short: start the game-server stand-in, boot the game, open a common dialog
// from the master data, press its centre button and print what came back.
using System;
using System.Net;
using System.Net.Sockets;
using Codex;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static int Main()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		var server = GameServerStub.GameServer.Start(port);
		DatapoolApi.GAME_SERVER_URL = server.Url;
		try
		{
			ApplicationManager.Instance.StartCoroutine(ApplicationManager.Boot());
			while (!ApplicationManager.IsBooted)
				EngineHost.Step();

			DialogButton? pressed = null;
			ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.STAMINA_MAX).Subscribe(b => pressed = b);
			EngineHost.Step(0.5f);
			var dialog = UnityEngine.Object.FindObjectOfType<CommonDialog>();
			Console.WriteLine("Dialog: " + dialog.transform.Find("Message").GetComponent<Text>().text);
			dialog.transform.Find("CenterButton").GetComponent<Button>().onClick.Invoke();
			EngineHost.Step();
			Console.WriteLine("Pressed: " + pressed);
			return pressed == DialogButton.BUTTON_C ? 0 : 1;
		}
		finally
		{
			server.Stop();
		}
	}
}
