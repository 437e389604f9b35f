using UnityEngine;

namespace Codex.shop
{
	/// <summary>
	/// Shop values kept on the device through PlayerPrefs.
	/// </summary>
	public static class PlayerPrefsData
	{
		const string GUARDIAN_PERMISSION_TIME_STAMP = "GuardianPermissionTimeStamp";

		/// <summary>When the guardian last consented (DateTime text), empty when never.</summary>
		public static string GuardianPermissionTimeStamp
		{
			get { return PlayerPrefs.GetString(GUARDIAN_PERMISSION_TIME_STAMP, string.Empty); }
			set { PlayerPrefs.SetString(GUARDIAN_PERMISSION_TIME_STAMP, value); }
		}
	}
}
