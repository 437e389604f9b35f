/*
 * Tests how a result code becomes the connection error dialog's texts and buttons, and what each
 * button does. Params resolve the title, message, button list, back key and exception from the
 * result-code table, falling back to generic rows and then to the raw code. Open either triggers a
 * server call that fails or shows the dialog directly with the given buttons. In the direct case
 * it wires a cancel action that counts into a field shared by every open within one test.
 */
using Codex;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Params = Codex.ConnectionErrorDialogParams;

public class ConnectionErrorDialogTests
{
	int cancels;

	// code null: the dialog comes from StageStart(9, ...), which the server answers with rc_maintenance.
	ConnectionErrorDialog Open(string code, params string[] buttons)
	{
		// The language flag is carried across the restart, so a test that switched it sees the
		// same setting in the reopened dialog.
		var jp = ApplicationManager.IsJpApp;
		TestHost.Start();
		ApplicationManager.IsJpApp = jp;
		if (code == null)
			ObservableJRpc.StageStart(9, 200001).Subscribe();
		else
		{
			var p = new Params(code);
			// Without explicit buttons, the list resolved from the code is kept.
			if (buttons.Length > 0)
				p.param = buttons;
			SingletonBase<ScreenManager>.Instance.ShowDialog("ConnectionErrorDialog", p)
				.Subscribe(go => go.GetComponent<ConnectionErrorDialog>().SetDialogObservable(() => cancels++).Subscribe());
		}
		EngineHost.Step(0.5f);
		return Object.FindObjectOfType<ConnectionErrorDialog>();
	}

	static Transform Part(Component d, string name) { return d.transform.Find(name); }

	static void Press(Component d, string name)
	{
		Part(d, name).GetComponent<Button>().onClick.Invoke();
		// The half-second step lets the dialog close and any screen change finish before the
		// asserts run.
		EngineHost.Step(0.5f);
	}

	[Fact]
	public void ParamsFallBackToGenericRowsThenToTheRawCodeAndFetchAMissingTable()
	{
		TestHost.Start();
		var known = new Params("rc_session");
		Assert.Equal(new[] { "home", "home", "rc_session" }, new[] { known.param[0], known.backkey, known.exception.Message });
		Assert.Equal("エラーが発生しました。", new Params("rc_unknown").message);
		// A code with the net_ prefix gets the retry and close buttons and an rc_error exception,
		// while the unknown rc_ code only takes the generic message.
		var net = new Params("net_Timeout");
		Assert.Equal(new[] { "retry", "close" }, net.param);
		Assert.Equal("rc_error", net.exception.Message);

		var table = DATAPOOL.ROOT.Result_code;
		// With an empty table, the raw code itself becomes the message, with a fixed title and
		// close as both the button and the back key.
		DATAPOOL.ROOT.Result_code = new Datapool.StaticTable<Datapool.Staticdata.Result_code>();
		var raw = new Params("net_Timeout");
		Assert.Equal(new[] { "dialog_title112", "net_Timeout", "close", "close" }, new[] { raw.title, raw.message, raw.param[0], raw.backkey });

		// A null table is fetched again and ends with as many rows as before.
		DATAPOOL.ROOT.Result_code = null;
		Assert.Equal("store", new Params("rc_version").backkey);
		Assert.Equal(table.Count, DATAPOOL.ROOT.Result_code.Count);
	}

	[Fact]
	public void OneButtonIsCentredTwoGoLeftAndRightAndCloseOrOkRunTheCancelAction()
	{
		// One button is centred at the bottom while the close button sits at the top right, and
		// closing runs the cancel action once.
		var d = Open("rc_connection_error");
		Assert.False(Part(d, "OkButton").gameObject.activeSelf);
		Assert.Equal(new Vector3(0, -140, 0), Part(d, "RetryButton").localPosition);
		Assert.Equal(new Vector3(310, 180, 0), Part(d, "CloseButton").localPosition);
		Press(d, "CloseButton");
		Assert.Equal(1, cancels);
		Assert.True(d == null);

		// Two buttons are placed at x -150 and 150, and OK also runs the cancel action, raising
		// the count to 2.
		d = Open("rc_error", "ok", "home");
		Assert.Equal(new Vector3(-150, -140, 0), Part(d, "OkButton").localPosition);
		Assert.Equal(new Vector3(150, -140, 0), Part(d, "HomeButton").localPosition);
		Press(d, "OkButton");
		Assert.Equal(2, cancels);
		Assert.True(d == null);
	}

	[Fact]
	public void StoreByPlatformAndBackKeyAndMaintenanceHalvesLeadingToTitleOrHome()
	{
		DatapoolApi.GOOGLE_PLAY_URL = "market://codex";
		DatapoolApi.APP_STORE_URL = "itms-apps://codex";
		var d = Open("rc_version");
		// The back key of rc_version opens the store URL: GOOGLE_PLAY_URL on the default platform,
		// APP_STORE_URL once the platform is iPhone.
		SingletonBase<ScreenManager>.Instance.OnBackPressed();
		EngineHost.Step();
		Assert.Equal("market://codex", Application.lastOpenedUrl);
		Assert.True(d == null);
		d = Open("rc_version");
		Application.platform = RuntimePlatform.IPhonePlayer;
		Press(d, "StoreButton");
		Assert.Equal("itms-apps://codex", Application.lastOpenedUrl);

		d = Open(null);
		Assert.Equal("ただいまメンテナンス中です。rc_maintenance", Part(d, "Message").GetComponent<Text>().text);
		// A child placed in the screen effect layer is destroyed when the title button leads back
		// to Login.
		var effect = new GameObject("Effect");
		effect.transform.SetParent(SingletonBase<ScreenManager>.Instance.ScreenEffectLayer.transform, false);
		Press(d, "TitleButton");
		Assert.True(effect == null);
		Assert.Equal("Login", SingletonBase<ScreenManager>.Instance.CurrentScreen.name);

		// Outside the Japanese app, the maintenance message is the English row without the code
		// appended, and home also turns on the tips view.
		ApplicationManager.IsJpApp = false;
		d = Open("rc_maintenance", "home");
		Assert.Equal("Under maintenance.", Part(d, "Message").GetComponent<Text>().text);
		Press(d, "HomeButton");
		Assert.Equal("Home", SingletonBase<ScreenManager>.Instance.CurrentScreen.name);
		Assert.True(SingletonBase<ScreenManager>.Instance.IsTipsView);
	}
}
