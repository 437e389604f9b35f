using DATAPOOL = Datapool.DATAPOOL;

namespace Codex
{
	/// <summary>
	/// Settings of the header's count-up effects.
	/// </summary>
	public static class CountUp
	{
		public enum STATUS_UPDATE_EFFECT
		{
			NONE,
			STAMINA,
			COIN,
			RANK,
		}

		/// <summary>
		/// One value counted from fromValue to toValue. For RANK the values are exp totals and
		/// before/after are the ranks they reach in the Playerrank table; otherwise before/after
		/// equal from/to.
		/// </summary>
		public class CountUpSetting
		{
			public int fromValue;
			public int toValue;
			public int before;
			public int after;
			public STATUS_UPDATE_EFFECT type;

			public CountUpSetting(int fromValue, int toValue, STATUS_UPDATE_EFFECT type)
			{
				this.fromValue = fromValue;
				this.toValue = toValue;
				this.type = type;
				before = type == STATUS_UPDATE_EFFECT.RANK ? RankOf(fromValue) : fromValue;
				after = type == STATUS_UPDATE_EFFECT.RANK ? RankOf(toValue) : toValue;
			}

			// The highest rank whose total exp the given exp has reached.
			static int RankOf(int exp)
			{
				var rank = 1;
				foreach (var e in DATAPOOL.ROOT.Playerrank)
				{
					if (e.Value.total_exp <= exp && e.Value.ID > rank)
					{
						rank = e.Value.ID;
					}
				}
				return rank;
			}
		}

		/// <summary>
		/// Motion of the particle: icon pulse scale, start y and rise of the particle, fade in and
		/// out, one pulse's half length and the pause before each pulse (seconds).
		/// </summary>
		public class debug__
		{
			public float scale, offsetY, moveY, fadeIn_duration, fadeOut_duration, vibrato_duration, vibrato_interval;

			public debug__(float scale, float offsetY, float moveY, float fadeIn_duration, float fadeOut_duration, float vibrato_duration, float vibrato_interval)
			{
				this.scale = scale;
				this.offsetY = offsetY;
				this.moveY = moveY;
				this.fadeIn_duration = fadeIn_duration;
				this.fadeOut_duration = fadeOut_duration;
				this.vibrato_duration = vibrato_duration;
				this.vibrato_interval = vibrato_interval;
			}
		}
	}
}
