using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UniRx;
using Codex.Api;

namespace Codex
{
	/// <summary>
	/// Game-server calls as observables. The request is sent at once; its answer arrives on the
	/// frame loop. An error answer opens ConnectionErrorDialog: retry sends the request again,
	/// close or ok fails the stream with that error, which stops a coroutine waiting on it.
	/// </summary>
	public static class ObservableJRpc
	{
		static IObservable<JToken> Request(string method, object param)
		{
			var subject = new AsyncSubject<JToken>();
			Send(method, param, subject);
			return subject;
		}

		static void Send(string method, object param, AsyncSubject<JToken> subject)
		{
			JToken result = null;
			ApplicationManager.Instance.StartCoroutine(jsonrpc_client.OnWorker(
				() => result = jsonrpc_client.Call(method, param),
				error =>
				{
					if (error == null)
					{
						subject.OnNext(result);
						subject.OnCompleted();
						return;
					}
					var rpcError = error as JsonRpcException;
					var code = rpcError != null ? rpcError.code : "rc_error";
					TemporarilySaved.lastErrorSession = new JRpcSession { resultcode = code };
					if (rpcError != null && rpcError.data != null && rpcError.data.Type == JTokenType.String)
						TemporarilySaved.maintenanceMessage = (string)rpcError.data;
					SingletonBase<ScreenManager>.Instance.ShowDialog("ConnectionErrorDialog", new ConnectionErrorDialogParams(code), false)
						.SelectMany(go => go.GetComponent<ConnectionErrorDialog>().SetDialogObservable(() => subject.OnError(error), () => Send(method, param, subject)))
						.Subscribe();
				}));
		}

		static userdata_t SetUserdata(JToken result)
		{
			return DATAPOOL.ROOT.userdata = result.ToObject<userdata_t>();
		}

		/// <summary>Changes a guardian's personality; emits the guardian as the server now has it.</summary>
		public static IObservable<PlayerGuardianInfo> GuardianPersonal(string uniqueId, int personalId)
		{
			return Request("guardian_personal", new { uniqueId, personalId })
				.Select(r => DATAPOOL.ROOT.SetGuardian(r.ToObject<PlayerGuardianInfo>()));
		}

		/// <summary>Puts a guardian into a column (1-based) of deck (0-based) and makes useDeck the deck in use.</summary>
		public static IObservable<Unit> GuardianSetformation(int useDeck, int deck, int column, string uniqueId)
		{
			return Request("guardian_setformation", new { use_deck = useDeck, deck, column, uniqueId })
				.Select(r => { SetUserdata(r); return Unit.Default; });
		}

		/// <summary>Makes useDeck (0-based) the deck in use.</summary>
		public static IObservable<Unit> GuardianSetformation(int useDeck)
		{
			return Request("guardian_setformation", new { use_deck = useDeck })
				.Select(r => { SetUserdata(r); return Unit.Default; });
		}

		/// <summary>Starts a stage with a helper; the server takes the stage's stamina.</summary>
		public static IObservable<Unit> StageStart(int stageId, long helperUid)
		{
			return Request("stage_start", new { stage_id = stageId, helper_uid = helperUid })
				.Select(r => { SetUserdata(r); DATAPOOL.ROOT.stageId = stageId; return Unit.Default; });
		}

		/// <summary>Buys a Shop_sell row with coins (stamina recovery).</summary>
		public static IObservable<userdata_t> UseCoinRequest(int shopSellId)
		{
			return Request("use_coin", new { shop_sell_id = shopSellId }).Select(r => SetUserdata(r));
		}
	}
}
