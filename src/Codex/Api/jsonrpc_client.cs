using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Codex
{
	/// <summary>An error result of the game server: code is a Result_code ID such as "rc_error".</summary>
	public class JsonRpcException : Exception
	{
		public readonly string code;
		public readonly JToken data;

		public JsonRpcException(string code, JToken data) : base(code)
		{
			this.code = code;
			this.data = data;
		}
	}

	/// <summary>JSON-RPC 2.0 over HTTP POST to DatapoolApi.GAME_SERVER_URL.</summary>
	public static class jsonrpc_client
	{
		static int lastId;

		/// <summary>Sends one call and waits for its answer; an error answer throws JsonRpcException.</summary>
		public static JToken Call(string method, object param)
		{
			var request = new JObject
			{
				{ "jsonrpc", "2.0" },
				{ "method", method },
				{ "params", param == null ? new JObject() : JObject.FromObject(param) },
				{ "id", Interlocked.Increment(ref lastId) },
			};
			JObject response;
			try
			{
				var http = (HttpWebRequest)WebRequest.Create(DatapoolApi.GAME_SERVER_URL);
				http.Method = "POST";
				http.ContentType = "application/json";
				http.KeepAlive = false;
				var body = Encoding.UTF8.GetBytes(request.ToString(Formatting.None));
				using (var stream = http.GetRequestStream())
					stream.Write(body, 0, body.Length);
				using (var answer = http.GetResponse())
				using (var reader = new StreamReader(answer.GetResponseStream(), Encoding.UTF8))
					response = JObject.Parse(reader.ReadToEnd());
			}
			catch (WebException e)
			{
				// Not a server result code: ConnectionErrorDialogParams shows it as a connection error.
				throw new JsonRpcException("net_" + e.Status, null);
			}
			var error = response["error"] as JObject;
			if (error != null)
				throw new JsonRpcException((string)error["message"], error["data"]);
			return response["result"];
		}

		/// <summary>Fetches a whole master-data table.</summary>
		public static Datapool.StaticTable<T> requestJsonSync<T>(string table)
		{
			return Call("master", new { table }).ToObject<Datapool.StaticTable<T>>();
		}

		/// <summary>
		/// Runs work on a worker thread; as a coroutine, on the next frame waits for it to end and
		/// calls done with its exception (null when it succeeded). So an answer always arrives on the
		/// frame after the call, however fast the host steps frames.
		/// </summary>
		public static IEnumerator OnWorker(Action work, Action<Exception> done)
		{
			Exception error = null;
			var thread = new Thread(() =>
			{
				try { work(); }
				catch (Exception e) { error = e; }
			});
			thread.IsBackground = true;
			thread.Start();
			yield return null;
			thread.Join();
			done(error);
		}
	}
}
