// Stand-in for Photon PUN (classic): network state kept locally (offline mode, connection, player
// properties); RPCs are recorded and run on the local view when the target includes this player.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}

	public class PunBehaviour : MonoBehaviour
	{
	}
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public class PhotonPlayer
{
	public readonly ExitGames.Client.Photon.Hashtable CustomProperties = new ExitGames.Client.Photon.Hashtable();

	// Merges the given properties; a null value removes the key.
	public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
	{
		foreach (var kv in propertiesToSet)
		{
			if (kv.Value == null)
			{
				CustomProperties.Remove(kv.Key);
			}
			else
			{
				CustomProperties[kv.Key] = kv.Value;
			}
		}
	}
}

public static class PhotonNetwork
{
	static bool offline;

	public static bool connected { get; private set; }
	public static readonly PhotonPlayer player = new PhotonPlayer();

	static PhotonNetwork()
	{
		UnityEngine.EngineHost.Resetting += () => { Disconnect(); player.CustomProperties.Clear(); };
	}

	// Offline mode counts as connected, with this player alone and as master client.
	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			offline = value;
			connected = value;
		}
	}

	public static void Disconnect()
	{
		offline = false;
		connected = false;
	}
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	/// <summary>Every RPC sent through this view: method name and parameters.</summary>
	public readonly List<KeyValuePair<string, object[]>> sentRpcs = new List<KeyValuePair<string, object[]>>();

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		sentRpcs.Add(new KeyValuePair<string, object[]>(methodName, parameters));
		var local = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered
			&& (target != PhotonTargets.MasterClient || PhotonNetwork.offlineMode);
		if (!local)
		{
			return;
		}
		foreach (var c in GetComponents<UnityEngine.MonoBehaviour>())
		{
			foreach (var m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (m.Name == methodName && m.GetParameters().Length == parameters.Length && m.IsDefined(typeof(PunRPC), true))
				{
					m.Invoke(c, parameters);
				}
			}
		}
	}
}
