// The local player's side of a battle: the ability being used, target choice, the turn timer,
// the action sent through Photon, and the streams the party panels listen to.
using UniRx;
using UnityEngine;
using Datapool;
using Datapool.Staticdata;
using Structs;

namespace Codex
{
	public class BattlePlayer : MonoBehaviour
	{
		public static BattlePlayer Instance { get; private set; }

		/// <summary>The ability chosen for this turn; its series goes out with the action.</summary>
		public UseAbility useAbility;

		public bool IsTargetSelect { get; private set; }
		public int TargetIndex { get; private set; }
		public float RemainTime { get; private set; }
		public bool IsTimerRunning { get; private set; }

		Subject<EnterButtonInfo> onEnter = new Subject<EnterButtonInfo>();
		Subject<Unit> onExit = new Subject<Unit>();
		Subject<PlayerAfterInfo> onAfter = new Subject<PlayerAfterInfo>();

		void Awake()
		{
			Instance = this;
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
			onEnter.OnCompleted();
			onExit.OnCompleted();
			onAfter.OnCompleted();
		}

		public IObservable<EnterButtonInfo> OnEnterButtonAsObservable() { return onEnter; }
		public IObservable<Unit> OnExitAsObservable() { return onExit; }
		public IObservable<PlayerAfterInfo> UpdatePlayerAfterAsObservable() { return onAfter; }

		/// <summary>An ability button is pressed down (its target marks show).</summary>
		public void EnterButton(int abilityId)
		{
			onEnter.OnNext(new EnterButtonInfo { abilityId = abilityId });
		}

		/// <summary>The finger left the ability button.</summary>
		public void ExitButton()
		{
			onExit.OnNext(Unit.Default);
		}

		/// <summary>The ability needs a partner picked: the next panel tap sends it.</summary>
		public void StartTargetSelect(UseAbility ability)
		{
			useAbility = ability;
			IsTargetSelect = true;
		}

		public void ChangePlayerTarget(int index)
		{
			TargetIndex = index;
		}

		public void StartTimer(float seconds)
		{
			RemainTime = seconds;
			IsTimerRunning = true;
		}

		public void StopTimer()
		{
			IsTimerRunning = false;
		}

		/// <summary>When the time runs out the chosen ability goes out with the current target.</summary>
		void Update()
		{
			if (!IsTimerRunning)
				return;
			RemainTime = Mathf.Max(0f, RemainTime - Time.deltaTime);
			if (RemainTime > 0f)
				return;
			IsTimerRunning = false;
			if (useAbility != null)
				SendAction(useAbility.series, DATAPOOL.ROOT.uid);
		}

		/// <summary>Ends the target choice and sends the action to the room's master.</summary>
		public void SendAction(int series, long uid)
		{
			IsTargetSelect = false;
			PhotonManager.Instance.SendAction(series, uid, TargetIndex);
		}

		/// <summary>The server's state of the party after a turn.</summary>
		public void UpdatePlayerAfter(PlayerGuardian_Net[] after)
		{
			onAfter.OnNext(new PlayerAfterInfo { after = after });
		}
	}
}
