// Stand-in for the game server: JSON-RPC 2.0 over HTTP POST on 127.0.0.1, serving the master-data
// tables (data/master.json) and the player's state (data/state.json, changed in memory by calls).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStub
{
	public class GameServer
	{
		/// <summary>An answer with a result code (a Result_code ID) instead of a result.</summary>
		class ResultCode : Exception
		{
			public readonly JToken Detail;
			public ResultCode(string code, JToken data = null) : base(code) { Detail = data; }
		}

		HttpListener listener;
		JObject master;
		JObject state;

		public string Url { get; private set; }

		public static GameServer Start(int port)
		{
			var dir = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameServer"), "data");
			var server = new GameServer
			{
				Url = "http://127.0.0.1:" + port + "/",
				master = JObject.Parse(File.ReadAllText(Path.Combine(dir, "master.json"))),
				state = JObject.Parse(File.ReadAllText(Path.Combine(dir, "state.json"))),
				listener = new HttpListener(),
			};
			server.listener.Prefixes.Add(server.Url);
			server.listener.Start();
			new Thread(server.Serve) { IsBackground = true }.Start();
			return server;
		}

		public void Stop()
		{
			listener.Close();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				JToken id = null;
				var answer = new JObject { { "jsonrpc", "2.0" } };
				try
				{
					using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					{
						var request = JObject.Parse(reader.ReadToEnd());
						id = request["id"];
						answer["result"] = Answer((string)request["method"], request["params"] as JObject ?? new JObject());
					}
				}
				catch (Exception e)
				{
					var code = e as ResultCode;
					answer["error"] = new JObject
					{
						{ "code", -32000 },
						{ "message", code != null ? code.Message : "rc_error" },
						{ "data", code != null ? code.Detail : JValue.CreateString(e.Message) },
					};
				}
				answer["id"] = id;
				var body = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
				context.Response.ContentType = "application/json";
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		/// <summary>
		/// state.json "fail" marks a call as failing, by "method" or "method:first parameter"; "times"
		/// limits how often, "message" goes with the code (the maintenance text).
		/// </summary>
		void CheckFail(string method, JObject param)
		{
			var first = param.Properties().FirstOrDefault();
			var fails = (JObject)state["fail"];
			var key = first != null && fails[method + ":" + first.Value] != null ? method + ":" + first.Value : method;
			var fail = fails[key] as JObject;
			if (fail == null)
				return;
			if (fail["times"] != null && (int)fail["times"] <= 1)
				fails.Remove(key);
			else if (fail["times"] != null)
				fail["times"] = (int)fail["times"] - 1;
			throw new ResultCode((string)fail["code"], fail["message"]);
		}

		JToken Answer(string method, JObject param)
		{
			lock (state)
			{
				CheckFail(method, param);
				var user = (JObject)state["userdata"];
				var ap = (JObject)user["ap"];
				switch (method)
				{
					case "master":
						return Need(master[(string)param["table"]]);
					case "state":
						var name = (string)param["name"];
						return name == "userdata" ? Userdata() : Need(state[name]);
					case "guardian_setformation":
						if ((int)param["use_deck"] < 0 || (int)param["use_deck"] >= ((JArray)user["formation"]).Count)
							throw new ResultCode("rc_error");
						if (param["deck"] != null)
						{
							var row = (JArray)user["formation"][(int)param["deck"]];
							var uniqueId = (string)param["uniqueId"];
							Guardian(uniqueId);
							Need(row[(int)param["column"] - 1]); // a column outside the deck is refused before anything changes
							// A guardian already in the deck moves to the new column.
							foreach (var slot in row.Where(s => (string)s == uniqueId).ToList())
								slot.Replace("");
							row[(int)param["column"] - 1] = uniqueId;
						}
						user["deck_index"] = (int)param["use_deck"] + 1;
						return Userdata();
					case "guardian_personal":
						var guardian = Guardian((string)param["uniqueId"]);
						var personal = Need(master["Personalitybonus"][(string)param["personalId"]]);
						if ((int)guardian["reborn"] < (int)personal["reincarnation"])
							throw new ResultCode("rc_personal_locked");
						guardian["personalId"] = personal["ID"];
						return guardian;
					case "stage_start":
						var stage = Need(state["stages"][(string)param["stage_id"]]);
						Need(state["helpers"].FirstOrDefault(h => (long)h["uid"] == (long)param["helper_uid"]));
						if ((int)ap["current"] < (int)stage["ap"])
							throw new ResultCode("rc_stamina_short");
						ap["current"] = (int)ap["current"] - (int)stage["ap"];
						return Userdata();
					case "use_coin":
						var sell = Need(master["Shop_sell"][(string)param["shop_sell_id"]]);
						int cost = (int)sell["coin_use"], free = (int)user["coin_free"], paid = (int)user["coin_paid"];
						if (free + paid < cost)
							throw new ResultCode("rc_coin_short");
						// Free coins are spent first.
						user["coin_free"] = Math.Max(0, free - cost);
						user["coin_paid"] = paid - Math.Max(0, cost - free);
						if (sell["item"].Any(i => (int)i["type"] == 1)) // Shop_sell_item_type.STAMINA_MAX
							ap["current"] = Math.Max((int)ap["current"], (int)ap["max"]);
						return Userdata();
					default:
						throw new ResultCode("rc_error", "unknown method " + method);
				}
			}
		}

		static JToken Need(JToken token)
		{
			if (token == null || token.Type == JTokenType.Null)
				throw new ResultCode("rc_error");
			return token;
		}

		JObject Guardian(string uniqueId)
		{
			return (JObject)Need(state["guardians"].FirstOrDefault(g => (string)g["uniqueId"] == uniqueId));
		}

		JToken Userdata()
		{
			state["userdata"]["ap"]["nowtime"] = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
			return state["userdata"];
		}
	}
}
