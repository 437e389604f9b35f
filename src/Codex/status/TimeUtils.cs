using System;
using Datapool.Staticdata;

namespace Codex
{
	/// <summary>
	/// Unix time conversion, the device's local date and sale-period checks.
	/// </summary>
	public static class TimeUtils
	{
		static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>Seconds since 1970-01-01 UTC; small values serve as durations ("mm:ss").</summary>
		public static DateTime Unix2DateTime(long unixTime)
		{
			return Epoch.AddSeconds(unixTime);
		}

		public static DateTime GetLocalDate()
		{
			return DateTime.Now;
		}

		/// <summary>
		/// -1 when there is no row or now is outside its period, else the seconds left until it ends.
		/// </summary>
		public static int CheckEvent(Timemanagement tm)
		{
			if (tm == null)
			{
				return -1;
			}
			var now = (long)(DateTime.UtcNow - Epoch).TotalSeconds;
			if (now < tm.start_time || tm.end_time <= now)
			{
				return -1;
			}
			return (int)(tm.end_time - now);
		}
	}
}
