/*
 * Runs server calls against the test host and checks that their answers land in the datapool and
 * that a rejected call records its result code. It also checks that a failed call opens the
 * connection error dialog, whose retry sends the call again.
 */
using Codex;
using UniRx;
using UnityEngine;
using Xunit;

public class GameServerCallTests
{
	/// <summary>
	/// Fails unless the call completes within two seconds, and returns the last value emitted, or
	/// the default when nothing was emitted.
	/// </summary>
	static T Run<T>(UniRx.IObservable<T> call)
	{
		T value = default(T);
		bool done = false;
		call.Subscribe(v => value = v, e => { throw e; }, () => done = true);
		Assert.True(TestHost.StepUntil(() => done, 2f));
		return value;
	}

	[Fact]
	public void CallsGoToTheServerAndTheirAnswersComeBackIntoTheDatapool()
	{
		TestHost.Start();
		Run(ObservableJRpc.GuardianSetformation(1, 1, 2, "g3"));
		Assert.Equal(2, DATAPOOL.ROOT.userdata.deck_index);
		// This call is not passed to Run, because a rejected call is only expected to store its
		// error code.
		ObservableJRpc.GuardianSetformation(1, 1, 5, "g3").Subscribe(); // column 5 of a 4-column deck
		EngineHost.Step(0.1f);
		Assert.Equal("rc_error", TemporarilySaved.lastErrorSession.resultcode);
		Run(ObservableJRpc.GuardianSetformation(0));
		var user = DATAPOOL.ROOT.userdata;
		Assert.Equal(new object[] { 1, "g3" }, new object[] { user.deck_index, user.formation[1][1] });

		int coins = user.coin_free + user.coin_paid;
		// Request 11 costs 5 coins and leaves stamina at its max; stage 1 then takes 10, and
		// request 12 leaves that reduced amount unchanged.
		user = Run(ObservableJRpc.UseCoinRequest(11));
		Assert.Equal(coins - 5, user.coin_free + user.coin_paid);
		Assert.Equal(user.ap.max, user.ap.current);
		Run(ObservableJRpc.StageStart(1, 200001));
		Assert.Equal(user.ap.max - 10, DATAPOOL.ROOT.userdata.ap.current);
		Assert.Equal(user.ap.max - 10, Run(ObservableJRpc.UseCoinRequest(12)).ap.current);

		var g1 = Run(ObservableJRpc.GuardianPersonal("g1", 2));
		Assert.Equal(2, g1.personalId);
		// Same reference: the answer updates the guardian object already held in the list.
		Assert.Same(g1, DATAPOOL.ROOT.guardians.Find(g => g.uniqueId == "g1"));
	}

	[Fact]
	public void AnErrorOpensTheDialogAndRetrySendsTheCallAgain()
	{
		TestHost.Start();
		bool done = false;
		ObservableJRpc.StageStart(2, 200001).Subscribe(_ => done = true);
		EngineHost.Step(0.5f);
		var dialog = Object.FindObjectOfType<ConnectionErrorDialog>();
		Assert.Equal("rc_connection_error", TemporarilySaved.lastErrorSession.resultcode);
		Assert.False(done);

		// The retry resends StageStart(2), which succeeds this time, so the subscriber finally
		// gets its value.
		dialog.transform.Find("RetryButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.True(TestHost.StepUntil(() => done, 2f));
		Assert.True(dialog == null);
		Assert.Equal(2, DATAPOOL.ROOT.stageId);
	}
}
