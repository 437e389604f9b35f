// The game's connection to Photon (room network): offline mode, player properties, disconnect,
// battle actions and party chat as RPCs on the manager's PhotonView.
using ExitGames.Client.Photon;
using UniRx;
using UnityEngine;
using Datapool;
using Datapool.Staticdata;
using Structs;

namespace Codex
{
	public class PhotonManager : Photon.PunBehaviour
	{
		static PhotonManager instance;

		public static PhotonManager Instance
		{
			get
			{
				if (instance == null)
					instance = FindObjectOfType<PhotonManager>();
				if (instance == null)
					instance = new GameObject("PhotonManager").AddComponent<PhotonManager>();
				return instance;
			}
		}

		public class ActionMessage
		{
			public int series;
			public long uid;
			public int target;
		}

		Subject<ActionMessage> onAction = new Subject<ActionMessage>();

		void Awake()
		{
			instance = this;
			if (GetComponent<PhotonView>() == null)
				gameObject.AddComponent<PhotonView>();
			if (GetComponent<ChatRpcObject>() == null)
				gameObject.AddComponent<ChatRpcObject>();
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>Single play: no server, the local player is the room's master.</summary>
		public static void offlineMode()
		{
			if (PhotonNetwork.connected)
				PhotonNetwork.Disconnect();
			PhotonNetwork.offlineMode = true;
		}

		public void SetPlayerProperty()
		{
			var props = new Hashtable();
			props["uid"] = DATAPOOL.ROOT.uid;
			PhotonNetwork.player.SetCustomProperties(props);
		}

		public void PhotonDisconnect()
		{
			PhotonNetwork.Disconnect();
		}

		/// <summary>Actions received by the master (this client when offline).</summary>
		public IObservable<ActionMessage> ActionAsObservable() { return onAction; }

		public void SendAction(int series, long uid, int target)
		{
			photonView.RPC("ReceiveAction", PhotonTargets.MasterClient, series, uid, target);
		}

		[PunRPC]
		void ReceiveAction(int series, long uid, int target)
		{
			onAction.OnNext(new ActionMessage { series = series, uid = uid, target = target });
		}
	}

	/// <summary>Party chat stamps ("good job") sent to everyone in the room.</summary>
	public class ChatRpcObject : Photon.PunBehaviour
	{
		Subject<ChatMessage> onChat = new Subject<ChatMessage>();

		public IObservable<ChatMessage> ChatAsObservable() { return onChat; }

		public void SendChat(int index, int id)
		{
			photonView.RPC("ReceiveChat", PhotonTargets.All, index, id);
		}

		[PunRPC]
		void ReceiveChat(int index, int id)
		{
			onChat.OnNext(new ChatMessage { index = index, ID = id });
		}
	}
}
