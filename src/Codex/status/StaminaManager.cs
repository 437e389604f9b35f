using UniRx;
using UnityEngine;
using DATAPOOL = Datapool.DATAPOOL;

namespace Codex
{
	/// <summary>
	/// Stamina from userdata.ap as reactive values. Below max, timeleft counts down once a second
	/// of frame time and each time it runs out one point is recovered and it restarts at interval.
	/// </summary>
	public class StaminaManager : SingletonBase<StaminaManager>
	{
		readonly ReactiveProperty<int> current = new ReactiveProperty<int>();
		readonly ReactiveProperty<int> max = new ReactiveProperty<int>();
		float elapsed;

		// Reading either value first takes the latest userdata.
		public ReactiveProperty<int> CurrentStamina { get { Sync(); return current; } }
		public ReactiveProperty<int> MaxStamina { get { Sync(); return max; } }

		static bool HasAp
		{
			get { return DATAPOOL.ROOT != null && DATAPOOL.ROOT.userdata != null && DATAPOOL.ROOT.userdata.ap != null; }
		}

		void Update()
		{
			if (!HasAp)
			{
				return;
			}
			var ap = DATAPOOL.ROOT.userdata.ap;
			for (elapsed += Time.deltaTime; elapsed >= 1f; elapsed -= 1f)
			{
				if (ap.current >= ap.max)
				{
					ap.timeleft = ap.interval;
					continue;
				}
				if (--ap.timeleft <= 0)
				{
					ap.current++;
					ap.timeleft = ap.interval;
				}
			}
			Sync();
		}

		void Sync()
		{
			if (HasAp)
			{
				max.Value = DATAPOOL.ROOT.userdata.ap.max;
				current.Value = DATAPOOL.ROOT.userdata.ap.current;
			}
		}
	}
}
