using DATAPOOL = Datapool.DATAPOOL;

namespace Codex
{
	/// <summary>
	/// Texts of the Screen_text table, with their placeholders filled.
	/// </summary>
	public static class TextLocalize
	{
		public static string CreateText(CONSTPARAM.Screen_text.ENUM_ID id, params object[] args)
		{
			var row = DATAPOOL.ROOT.Screen_text.findById((int)id);
			if (row == null)
			{
				CodexUtil.ELog("Screen_text not found: " + id);
				return string.Empty;
			}
			return row.text.FormatMessage(args);
		}
	}
}
