using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Codex.Api;

namespace Codex
{
	/// <summary>
	/// The boot: loads the master data and the player's state from the game server. Its one
	/// instance also runs the game-server calls' coroutines.
	/// </summary>
	public class ApplicationManager : SingletonBase<ApplicationManager>
	{
		/// <summary>True for the Japanese build, false for the English one.</summary>
		public static bool IsJpApp = true;

		public static bool IsBooted { get; private set; }

		/// <summary>
		/// Fills a new DATAPOOL.ROOT with every table and the player's state, done on the frame after
		/// the call. A failure is thrown from the enumerator.
		/// </summary>
		public static IEnumerator Boot()
		{
			IsBooted = false;
			var pool = new Datapool.DATAPOOL();
			Func<string, JToken> state = name => jsonrpc_client.Call("state", new { name });
			var loader = jsonrpc_client.OnWorker(() =>
			{
				foreach (var field in typeof(Datapool.DATAPOOL).GetFields())
				{
					if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(Datapool.StaticTable<>))
						field.SetValue(pool, jsonrpc_client.Call("master", new { table = field.Name }).ToObject(field.FieldType));
				}
				pool.userdata = state("userdata").ToObject<userdata_t>();
				pool.people_get = state("people_get").ToObject<people_get_t>();
				pool.guardians = state("guardians").ToObject<List<PlayerGuardianInfo>>();
				pool.helpers = state("helpers").ToObject<List<helper_list_t>>();
				pool.uid = pool.userdata.uid;
			}, e => { if (e != null) throw e; });
			while (loader.MoveNext())
				yield return null;
			Datapool.DATAPOOL.ROOT = pool;
			IsBooted = true;
		}
	}
}
