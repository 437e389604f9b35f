/*
 * Tests small components and helpers one by one: flick detection, the device info clock and
 * network label, memory-warning counting, the web view dialog's insets and pause handling, letter
 * spacing, and UI and string extension helpers. Each test restarts the host and drives a component
 * by calling its handlers or properties, then stepping the engine.
 */
using System.Collections.Generic;
using System.Linq;
using Codex;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SmallComponentTests
{
	[Fact]
	public void FlickPastTheThresholdGivesItsSideAndLessGivesNothing()
	{
		TestHost.Start();
		var go = new GameObject("Flick");
		var flicks = new List<FlickDirection>();
		bool completed = false;
		go.AddComponent<FlickDetectorComponent>().FlickAsObservable().Subscribe(flicks.Add, e => { throw e; }, () => completed = true);
		// The step lets the observable attach its ObservableEventTrigger, which the swipes then
		// drive directly.
		EngineHost.Step();
		var trigger = go.GetComponent<ObservableEventTrigger>();
		IPointerDownHandler down = trigger;
		IPointerUpHandler up = trigger;
		System.Action<float, float> swipe = (dx, dy) =>
		{
			down.OnPointerDown(new PointerEventData(null) { position = new Vector2(100, 100) });
			up.OnPointerUp(new PointerEventData(null) { position = new Vector2(100 + dx, 100 + dy) });
		};
		swipe(-10, 0);
		swipe(5, 0);
		swipe(4, -4);
		swipe(0, -20);
		// Four swipes give three flicks: -10 gives left, 5 and (4,-4) give right, and the straight
		// downward 20 gives nothing.
		Assert.Equal(new[] { FlickDirection.FLICK_LEFT, FlickDirection.FLICK_RIGHT, FlickDirection.FLICK_RIGHT }, flicks.ToArray());

		Object.Destroy(go);
		EngineHost.Step();
		// Destroying the object completes the flick stream.
		Assert.True(completed);
	}

	[Fact]
	public void DeviceInfoShowsClockAndNetworkAtOnceAndEachSecond()
	{
		TestHost.Start();
		Application.internetReachability = NetworkReachability.NotReachable;
		var info = Object.Instantiate(Resources.Load<GameObject>("Scenes/DeviceInfo"));
		var net = info.transform.Find("Net").GetComponent<Text>();
		// Hour:mm; either the time before or after the step is accepted, in case the minute
		// changes.
		System.Func<string> clock = () => System.DateTime.Now.Hour + ":" + System.DateTime.Now.Minute.ToString("00");
		var before = clock();
		EngineHost.Step(0.05f);
		Assert.Contains(info.transform.Find("Time").GetComponent<Text>().text, new[] { before, clock() });
		Assert.Equal("<color=#FF0000FF>×</color>", net.text);

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		EngineHost.Step(0.5f);
		// Half a second later the label still shows the old state; after a full second it shows
		// Wi-Fi, so it refreshes once per second.
		Assert.Contains("×", net.text);
		EngineHost.Step(0.5f);
		Assert.Equal("<color=#FFFFFFFF>Wi-Fi</color>", net.text);
	}

	[Fact]
	public void MemoryWarningCountsIntoDebugInfo()
	{
		TestHost.Start();
		var warning = new GameObject("MemoryWarning").AddComponent<MemoryWarning>();
		var log = new System.IO.StringWriter();
		var console = System.Console.Out;
		// Console output is captured, and the finally block restores it even if the call throws.
		System.Console.SetOut(log);
		try { warning.DidReceiveMemoryWarning("low"); }
		finally { System.Console.SetOut(console); }
		Assert.Contains("Warning: <color=#FF0000FF>DidReceiveMemoryWarning</color>", log.ToString());
		int first = SingletonBase<DebugInfo>.Instance.WarningCount;
		warning.DidReceiveMemoryWarning("low");
		// Each warning adds one to the debug count.
		Assert.Equal(first + 1, SingletonBase<DebugInfo>.Instance.WarningCount);
		Assert.True(MemoryWarning.ExistsMemoryWarning());
	}

	[Fact]
	public void WebViewDialogShowsThePageInsetToItsRectAndCloses()
	{
		TestHost.Start();
		UnityEngine.Screen.width = 2272;
		UnityEngine.Screen.height = 1280;
		WebViewDialog dialog = null;
		ObservableDialog.CreateWebView("https://news.example/1", "News").Subscribe(d => dialog = d);
		Assert.True(TestHost.StepUntil(() => dialog != null, 2f));
		var view = dialog.GetComponentInChildren<UniWebView>();
		Assert.Equal("News", dialog.transform.Find("Title").GetComponent<Text>().text);
		Assert.Contains("url=https://news.example/1", view.html);
		Assert.True(view.shown);
		Assert.Equal(Color.clear, view.backgroundColor);
		// rect 960x480 at y -40 in a 1136x640 canvas: top 120, left 88, bottom 40; native pixels are twice that
		Assert.Equal(new[] { 240, 176, 80, 176 }, new[] { view.insets.top, view.insets.left, view.insets.bottom, view.insets.right });
		// Pausing hides the page and resuming shows it again.
		EngineHost.Pause(true);
		Assert.False(view.shown);
		EngineHost.Pause(false);
		Assert.True(view.shown);
		// SetHide makes the next resume leave the page hidden until showWebView shows it again.
		dialog.GetComponentInChildren<WebViewSizeSetting>().SetHide();
		EngineHost.Pause(true);
		EngineHost.Pause(false); // hidden by the game: the resume leaves it hidden
		Assert.False(view.shown || view == null);
		dialog.GetComponentInChildren<WebViewSizeSetting>().showWebView("<p>");
		Assert.True(view.shown);

		dialog.transform.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
		EngineHost.Pause(false); // hidden by the game: the resume leaves it hidden
		EngineHost.Step();
		Assert.False(view.shown);
		// Closing hides the page and destroys the dialog.
		Assert.True(dialog == null);
	}

	[Fact]
	public void LetterSpacingShiftsEachLineByItsAlignment()
	{
		TestHost.Start();
		var go = new GameObject("Label");
		var text = go.AddComponent<Text>();
		// Six characters, '\n' included, make six quads of six vertices each, so 36 vertices in
		// all.
		text.text = "ab\ncde";
		text.fontSize = 20;
		var spacing = go.AddComponent<LetterSpacing>();
		spacing.spacing = 10;
		// quads a, b, '\n', c, d, e; the '\n' quad stays where it is
		var expected = new Dictionary<TextAnchor, float[]>
		{
			{ TextAnchor.UpperLeft, new float[] { 0, 2, 0, 0, 2, 4 } },
			{ TextAnchor.MiddleCenter, new float[] { -1, 1, 0, -2, 0, 2 } },
			{ TextAnchor.LowerRight, new float[] { -2, 0, 0, -4, -2, 0 } },
		};
		foreach (var e in expected)
		{
			text.alignment = e.Key;
			spacing.enabled = false;
			var plain = text.Rebuild();
			spacing.enabled = true;
			var spaced = text.Rebuild();
			Assert.Equal(36, spaced.Count);
			Assert.Equal(e.Value, Enumerable.Range(0, 36).Select(i => spaced[i].position.x - plain[i].position.x).Where((d, i) => i % 6 == 0));
			// Every vertex of a quad moves by the same amount, to three decimal places.
			Assert.All(Enumerable.Range(0, 36), i => Assert.Equal(spaced[i / 6 * 6].position.x - plain[i / 6 * 6].position.x, spaced[i].position.x - plain[i].position.x, 3));
		}
	}

	[Fact]
	public void UiHelpersBadgeClickOnceAlphaAndSprite()
	{
		TestHost.Start();
		var cell = new GameObject("Cell");
		var original = new GameObject("Badge");
		new GameObject("Num").AddComponent<Text>().transform.SetParent(original.transform, false);
		var badge = cell.SetBagde(original, new Vector2(-420, 10), 3);
		Assert.Equal(new Vector2(-420, 10), badge.GetComponent<RectTransform>().anchoredPosition);
		// A second call returns the badge that already exists, keeping its number when none is
		// given.
		Assert.Same(badge, cell.SetBagde(original, Vector2.zero));
		Assert.Equal("3", badge.GetComponentInChildren<Text>().text);
		cell.SetBagde(original, Vector2.zero, 5);
		Assert.Equal("5", badge.GetComponentInChildren<Text>().text);
		Assert.Equal(1, cell.transform.childCount);
		cell.DeleteBagde();
		EngineHost.Step();
		// The badge is removed only after the step, when the destroy takes effect.
		Assert.Equal(0, cell.transform.childCount);

		var button = cell.AddComponent<Button>();
		int clicks = 0;
		bool done = false;
		button.OnClickAsObservableOnce().Subscribe(_ => clicks++, e => { throw e; }, () => done = true);
		button.onClick.Invoke();
		button.onClick.Invoke();
		Assert.Equal(1, clicks);
		// The button emits one click and completes, so the second click is ignored.
		Assert.True(done);

		var image = cell.AddComponent<Image>();
		image.color = Color.red;
		// Only alpha changes, and SetAlpha returns the same image for chaining.
		Assert.Equal(new Color(1, 0, 0, 0.5f), image.SetAlpha(0.5f).color);

		Assert.Null(((Texture2D)null).CreateSprite());
		var sprite = new Texture2D(64, 32) { name = "banner" }.CreateSprite();
		Assert.Equal("banner", sprite.name);
		// The sprite takes the texture's name and covers the whole texture.
		Assert.Equal(new Rect(0, 0, 64, 32), sprite.rect);
	}

	[Fact]
	public void StringHelpersJoinHashAndDetailUrls()
	{
		TestHost.Start();
		Assert.Equal("1, 2, 3", new[] { 1, 2, 3 }.toString());
		// The well-known MD5 digest of "abc", in lowercase hex.
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Crypt.GenerateMD5Hash("abc"));
		Assert.Equal("gachadetail/jp/", DatapoolApi.GACHA_DETAIL_URL);
		ApplicationManager.IsJpApp = false;
		// The detail URLs end in a language segment chosen by IsJpApp.
		Assert.Equal("rankingdetail/en/", DatapoolApi.RANKING_DETAIL_URL);
	}
}
