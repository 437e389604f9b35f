/*
 * Exercises the sprite-sheet cache through its public calls. Sheets load on behalf of user
 * objects, and each sprite's LoadCount follows how many users hold its sheet. Destroying users
 * releases entries, and UnloadUnusedAssets then drops the engine's copies. Each test boots a fresh
 * host, starts loads, then advances game time with EngineHost.Step so the asynchronous loads and
 * destroy handling finish before the asserts. Log redirects Console.Out to capture loader
 * messages, and Dispose restores the original writer for later tests.
 */
using System.IO;
using System.Linq;
using Codex;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SpriteLoaderTests : System.IDisposable
{
	/// <summary>
	/// Captured when xUnit constructs the class for a test, before any Log call can swap the
	/// writer.
	/// </summary>
	readonly TextWriter stdout = System.Console.Out;

	public void Dispose() { System.Console.SetOut(stdout); }

	static Object2D User() { return new GameObject().AddComponent<Object2D>(); }

	static int Count(string sprite) { return SpriteLoader.CachedSpriteInfo[sprite].LoadCount; }

	static T Get<T>(UniRx.IObservable<T> load) where T : class
	{
		T got = null;
		load.Subscribe(x => got = x);
		// Waits at most one second of game time, so a load that yields null returns null only
		// after that full second.
		TestHost.StepUntil(() => got != null, 1f);
		return got;
	}

	static StringWriter Log() { var log = new StringWriter(); System.Console.SetOut(log); return log; }

	[Fact]
	public void SheetOfTwoUsersStaysUntilTheLastIsDestroyedAndItsAssetsWaitForUnload()
	{
		TestHost.Start();
		var log = Log();
		Object2D a = User(), b = User();
		SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.BATTLEPARTS_AICHAT, a).Subscribe();
		EngineHost.Step(0.1f);
		// The lower-case name reaches the sheet the enum id already loaded for a, so icon's count
		// rises to 2 while the shared sheet's sprite starts at 1.
		SpriteLoader.LoadSpriteSheets(new[] { "battleparts_aichat", "SharedSheet" }, b).Subscribe();
		EngineHost.Step(0.1f);
		var icon = SpriteLoader.loadSprite("aichat_icon1");
		Assert.Equal(new[] { 2, 1 }, new[] { Count("aichat_icon1"), Count("share_x") });
		Assert.Equal("BattleParts_AIChat", SpriteLoader.MaskMat("aichat_icon1").name);
		Assert.Null(SpriteLoader.MaskMat("share_x"));
		Assert.Contains("[path]:sharedsheet.mat", log.ToString());

		// Destroying b drops only the sheet it alone held, while the sheet a still holds keeps the
		// same sprite instance with its count back to 1.
		Object.Destroy(b.gameObject);
		EngineHost.Step();
		Assert.Same(icon, SpriteLoader.loadSprite("aichat_icon1"));
		Assert.Equal(1, Count("aichat_icon1"));
		Assert.Null(SpriteLoader.loadSprite("share_x"));

		Object.Destroy(a.gameObject);
		EngineHost.Step();
		Assert.Null(SpriteLoader.loadSprite("aichat_icon1"));
		Assert.Null(SpriteLoader.MaskMat("aichat_icon1"));
		// Leaving the cache does not free the engine asset: Resources returns the same sprite
		// until UnloadUnusedAssets runs and a new one afterwards.
		Assert.Same(icon, Resources.LoadAll<Sprite>("SpriteSheet/BattleParts_AIChat")[0]);
		SpriteLoader.UnloadUnusedAssets();
		Assert.NotSame(icon, Resources.LoadAll<Sprite>("SpriteSheet/BattleParts_AIChat")[0]);
	}

	[Fact]
	public void ARequestDuringALoadWaitsForItAndASheetFreedWhileLoadingKeepsNothing()
	{
		TestHost.Start();
		var gone = User();
		SpriteLoader.LoadSpriteSheet("NormalItem", gone).Subscribe();
		// DestroyImmediate removes the user within this frame, so the pending load ends with no
		// live user and adds nothing to the cache.
		Object.DestroyImmediate(gone.gameObject); // its only user goes before the load ends
		EngineHost.Step(0.1f);
		Assert.False(SpriteLoader.CachedSpriteInfo.ContainsKey("item_coin"));

		gone = User();
		SpriteLoader.LoadSpriteSheet("NormalItem", gone).Subscribe();
		Object.DestroyImmediate(gone.gameObject);
		SpriteLoader.LoadSpriteSheet("NormalItem", User()).Subscribe(); // loads it again
		var cached = false;
		// The callback waits for the load still in flight and runs only once that load has filled
		// the cache, which the asserts check before and after the step.
		SpriteLoader.LoadSpriteSheet("NormalItem", User()).Subscribe(_ => cached = SpriteLoader.CachedSpriteInfo.ContainsKey("item_coin"));
		Assert.False(cached);
		EngineHost.Step(0.1f);
		Assert.True(cached);
		Assert.Equal(1, Count("item_coin"));
		Assert.Equal("NormalItem", SpriteLoader.MaskMat("item_coin").name);
	}

	[Fact]
	public void HighUseSheetIsRefusedToOtherUsersThanScreenManager()
	{
		TestHost.Start();
		// Only the request made by ScreenManager.Instance makes button_18 loadable; the same sheet
		// asked for by a plain user leaves it null.
		SpriteLoader.LoadSpriteSheet("COMMON", User()).Subscribe();
		EngineHost.Step(0.1f);
		Assert.Null(SpriteLoader.loadSprite("button_18"));

		SpriteLoader.LoadSpriteSheet("Common", ScreenManager.Instance).Subscribe();
		EngineHost.Step(0.1f);
		Assert.Equal("button_18", SpriteLoader.loadSprite("button_18").name);
	}

	[Fact]
	public void AssetLoaderLoadsFromBundlesAndResourcesAndReportsAWrongType()
	{
		TestHost.Start();
		var log = Log();
		Assert.NotNull(Get(AssetLoader.loadPrefab("CommonDialog")).GetComponent<CommonDialog>());
		Assert.Equal("NormalItem", Get(AssetLoader.loadMaterial("NormalItem")).mainTexture.name);
		Assert.Equal("icon_1", Get(AssetLoader.loadSprite("icon_1")).texture.name);
		Assert.NotNull(Get(AssetLoader.fromRes<GameObject>("CommonDialog")).GetComponent<CommonDialog>());
		Assert.Equal(new[] { "item_box", "item_coin", "item_pass", "item_stamina" },
			Get(AssetLoader.fromResAll<Sprite>("SpriteSheet/NormalItem")).Select(s => s.name).ToArray());

		// Asking for a Material where the bundle holds a prefab yields null, and the log names the
		// type actually found.
		Assert.Null(Get(AssetLoader.fromAB<Material>("CommonDialog.prefab")));
		Assert.Contains("[resultType]:UnityEngine.GameObject", log.ToString());
	}

	[Fact]
	public void PanelListsTheCacheInTheDropdownsOrderWritesTheLogAndCloses()
	{
		TestHost.Start();
		SpriteLoader.LoadSpriteSheet("NormalItem", User()).Subscribe();
		var panel = SpriteLoaderView.Instance.transform.Find("Panel");
		EngineHost.Step(0.1f);
		SpriteLoaderView.Instance.isEnable.Value = true;
		EngineHost.Step();

		var infos = SpriteLoader.CachedSpriteInfo.Values;
		// A cache row joins tpsheet, " / ", sprite name and count to match a cell's Name text
		// followed by its Count text, so item_coin with count 1 in normalitem reads "normalitem /
		// item_coin1".
		System.Func<SpriteInfo[], string[]> rows = l => l.Select(i => i.tpsheet + " / " + i.SpriteImage.name + i.LoadCount).ToArray();
		System.Func<string[]> cells = () => panel.Find("Container").gameObject.Children()
			.Select(c => c.transform.Find("Name").GetComponent<Text>().text + c.transform.Find("Count").GetComponent<Text>().text).ToArray();
		Assert.Contains("normalitem / item_coin1", cells());
		Assert.Equal(rows(infos.ToArray()), cells());
		Assert.Equal("【キャッシュ数】：" + infos.Count + "【Tpsheet種類】" + infos.Select(i => i.tpsheet).Distinct().Count(),
			panel.Find("InfoNum").GetComponent<Text>().text);

		// Dropdown value 4 orders by sprite name descending. The reload applies that order to the
		// list, and the output button writes it to cachedSpriteInfo.log, one bracketed line per
		// entry.
		panel.Find("SortType").GetComponent<CustomDropDown>().value = 4;
		panel.Find("ReloadButton").GetComponent<Button>().onClick.Invoke();
		panel.Find("OutputLogButton").GetComponent<Button>().onClick.Invoke();
		EngineHost.Step();
		var sorted = infos.OrderByDescending(i => i.SpriteImage.name).ToArray();
		Assert.Equal(rows(sorted), cells());
		Assert.Equal(sorted.Select(i => "【" + i.tpsheet + "】【" + i.SpriteImage.name + "】【" + i.LoadCount + "】"),
			File.ReadAllLines(Path.Combine(CodexUtil.OutputLogFolder, "cachedSpriteInfo.log")));

		// Closing hides the panel through its CanvasGroup, making it transparent and not blocking
		// raycasts, and setting isEnable again brings it back at full alpha.
		panel.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(0f, panel.GetComponent<CanvasGroup>().alpha);
		Assert.False(panel.GetComponent<CanvasGroup>().blocksRaycasts);
		SpriteLoaderView.Instance.isEnable.Value = true; // opened again
		Assert.Equal(1f, panel.GetComponent<CanvasGroup>().alpha);
	}
}
