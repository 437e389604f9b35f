/*
 * Tests the common dialog by opening it through an observable factory and recording each emitted
 * button and the completion in the instance fields. The engine is stepped so the dialog appears,
 * and its layout is then inspected. Later steps press its buttons or the back key, then check what
 * the stream emitted and whether the dialog object was destroyed. A test that opens a second
 * dialog reuses the same fields, so it clears the recorded buttons in between.
 */
using System.Collections.Generic;
using Codex;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestHost;
using DialogId = CONSTPARAM.Dialogcommon.ENUM_ID;

public class CommonDialogTests
{
	readonly List<DialogButton> pressed = new List<DialogButton>();
	bool completed;

	/// <summary>
	/// Restarts the host and rethrows stream errors so they fail the test. It then waits half a
	/// second and returns the first CommonDialog in the scene, which is null if none has appeared.
	/// </summary>
	CommonDialog Open(System.Func<UniRx.IObservable<DialogButton>> dialog)
	{
		TestHost.Start();
		dialog().Subscribe(pressed.Add, e => { throw e; }, () => completed = true);
		EngineHost.Step(0.5f);
		return Object.FindObjectOfType<CommonDialog>();
	}

	[Fact]
	public void DialogFromMasterDataFillsWordsAndEmitsTheFirstButtonOnce()
	{
		// The extra argument 120 is appended to the master-data message on a new line.
		var dialog = Open(() => ObservableDialog.Create(DialogId.NO_COIN, 120));

		Assert.Equal("コインが足りません。\n120", Part<Text>(dialog, "Message").text);
		Assert.Equal(30, Part<Text>(dialog, "Message").fontSize);
		Assert.Equal("dialog_title101", Part<Image>(dialog, "Title").sprite.name);
		Assert.True(Part<Button>(dialog, "LeftButton").gameObject.activeSelf);
		Assert.True(Part<Button>(dialog, "RightButton").gameObject.activeSelf);
		Assert.False(Part<Button>(dialog, "CenterButton").gameObject.activeSelf);
		Assert.False(Part<Button>(dialog, "CloseButton").gameObject.activeSelf);
		Assert.Equal(new Vector2(680, 420), dialog.GetComponent<RectTransform>().sizeDelta);

		// Right is pressed before left, yet only BUTTON_R is recorded and the stream completes, so
		// one dialog emits a single button.
		Part<Button>(dialog, "RightButton").onClick.Invoke();
		Part<Button>(dialog, "LeftButton").onClick.Invoke();
		EngineHost.Step();

		Assert.Equal(new[] { DialogButton.BUTTON_R }, pressed.ToArray());
		Assert.True(completed);
	}

	[Fact]
	public void SmallDialogHasTheSmallWindowAndClosesAfterThePress()
	{
		var dialog = Open(() => ObservableDialog.CreateSmall("dialog_title101", "message"));

		// The small window is 326 high, against 420 for the normal one.
		Assert.Equal(new Vector2(680, 326), dialog.GetComponent<RectTransform>().sizeDelta);
		Assert.Equal("button_18", Part<Button>(dialog, "CenterButton").image.sprite.name);

		Part<Button>(dialog, "CenterButton").onClick.Invoke();
		EngineHost.Step();

		Assert.Equal(new[] { DialogButton.BUTTON_C }, pressed.ToArray());
		// Unity's == null is true for a destroyed object, so this checks that the press closed the
		// dialog.
		Assert.True(dialog == null);
	}

	[Fact]
	public void CloseButtonClosesTheDialogAndBackKeyIsReported()
	{
		var dialog = Open(() => ObservableDialog.Create(DialogId.PIECE_INFO));
		Part<Button>(dialog, "CloseButton").onClick.Invoke();
		EngineHost.Step();
		Assert.Equal(new[] { DialogButton.BUTTON_RT }, pressed.ToArray());
		Assert.True(dialog == null);

		pressed.Clear();
		dialog = Open(() => ObservableDialog.Create("dialog_title101", "back"));
		// The back key emits BUTTON_BACK but leaves the dialog open.
		SingletonBase<ScreenManager>.Instance.OnBackPressed();
		EngineHost.Step();
		Assert.Equal(new[] { DialogButton.BUTTON_BACK }, pressed.ToArray());
		Assert.False(dialog == null);

		// Passing true opens a new small dialog in place of the open one: the old object is
		// destroyed, while a CommonDialog still exists.
		ObservableDialog.CreateSmall("dialog_title101", "next", true).Subscribe();
		EngineHost.Step(0.5f);
		Assert.True(dialog == null);
		Assert.NotNull(Object.FindObjectOfType<CommonDialog>());
	}

	[Fact]
	public void NullTitleHidesTheTitleAndMissingSettingLeavesThePrefab()
	{
		var dialog = Open(() => ObservableDialog.Create(null, "no title"));
		Assert.False(Part<Image>(dialog, "Title").enabled);
		Assert.Equal("no title", Part<Text>(dialog, "Message").text);
		SingletonBase<ScreenManager>.Instance.CloseDialog(true);

		GameObject shown = null;
		// With a null argument no dialog setting is applied, so the prefab's own title, left
		// button and 680x420 size stay.
		SingletonBase<ScreenManager>.Instance.ShowDialog("CommonDialog", null).Subscribe(go => shown = go);
		Assert.True(TestHost.StepUntil(() => shown != null, 2f));
		var plain = shown.GetComponent<CommonDialog>();
		Assert.True(Part<Image>(plain, "Title").enabled);
		Assert.True(Part<Button>(plain, "LeftButton").gameObject.activeSelf);
		Assert.Equal(new Vector2(680, 420), shown.GetComponent<RectTransform>().sizeDelta);
	}
}
