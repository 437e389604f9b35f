// Constants of the game: ids of master-data rows (Dialogcommon, Screen_text, Spritesheet),
// screen keys of the Screensetting table and enums kept in the data.
namespace CONSTPARAM
{
	public static class Dialogcommon
	{
		/// <summary>ID of a Dialogcommon row.</summary>
		public enum ENUM_ID
		{
			STAMINA_MAX = 1,
			STAMINA_HEAL = 2,
			NO_COIN = 3,
			MINOR_CHECK = 4,
			MINOR_ERROR = 5,
			PIECE_INFO = 6,
			UNSET_LEADER_GUARDIAN = 7,
		}
	}

	public static class Screen_text
	{
		/// <summary>ID of a Screen_text row.</summary>
		public enum ENUM_ID
		{
			BATTLE_C = 1,
			SHOP_A_04 = 2,
			SHOP_A_09 = 3,
			GUARDIAN_STATUS_C_01 = 4,
			GUARDIAN_ORGANIZATION_A_10 = 5,
			GUARDIAN_ORGANIZATION_A_11 = 6,
			GUARDIAN_ORGANIZATION_A_12 = 7,
			GUARDIAN_ORGANIZATION_A_17 = 8,
		}
	}

	public static class Spritesheet
	{
		/// <summary>ID of a Spritesheet row.</summary>
		public enum ENUM_ID
		{
			BATTLEPARTS_AICHAT = 1,
		}
	}

	public static class Screensetting
	{
		public enum ENUM_transition_type
		{
			NONE = 0,
			FADE = 1,
		}
	}

	public static class Screen
	{
		/// <summary>screen_key of a Screensetting row.</summary>
		public enum KEY_ID
		{
			SHOP = 15,
			BONUSSHOP = 16,
		}
	}

	public enum ENUM_reward_type
	{
		REWARD_NONE = 0,
		REWARD_POINT = 1,
		REWARD_QUEST = 2,
	}

	public static class Common { }
	public static class Api { }
	public static class Datapool { }
	public static class SPSheetInfo { }
}
