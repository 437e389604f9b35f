// Rows of the master-data tables, with the columns the game reads.
namespace Datapool.Staticdata
{
	public class Dialogcommon
	{
		/// <summary>
		/// Rows sit in a StaticTable keyed by this ID as a string, and findById converts whatever
		/// id it gets with ToString, so findById(3) reads key "3" and a missing key gives null.
		/// </summary>
		public int ID;
		public string title;
		public string message;
		public int dialog_size;
		public int font_size;
		public int is_button_left;
		public int is_button_right;
		public string button_center;
		public int is_close_button;
	}

	public class Result_code
	{
		/// <summary>
		/// A string ID, unlike the int IDs of the other rows; the same string-keyed lookup serves
		/// it unchanged.
		/// </summary>
		public string ID;
		public string name;
		public string message;
		public string[] param;
		public string back_key;
	}

	public class Playerrank
	{
		public int ID;
		public int total_exp;
	}

	public class Shop_sell
	{
		public class Item
		{
			public int id;
			/// <summary>
			/// Compared against Shop_sell_item_type, where 1 is STAMINA_MAX and 2 is FUNCTION_ITEM.
			/// </summary>
			public int type;
		}

		public int ID;
		public string coinName;
		public string message;
		public string icon;
		public string product_id;
		public int coin_use;
		public int is_jp;
		public int is_badge;
		public int tm_id;
		public Item[] item;
	}

	public class Functionitem
	{
		public int ID;
		public string name;
	}

	public class Timemanagement
	{
		public int ID;
		/// <summary>Unix seconds.</summary>
		public long start_time;
		/// <summary>
		/// start_time is the first second inside the period and end_time the first second after it:
		/// with start 100 and end 160, TimeUtils.CheckEvent gives 30 seconds left at 130, and -1 at
		/// 99 or at 160.
		/// </summary>
		public long end_time;
	}

	public class Spritesheet
	{
		public int ID;
		public string tpsheet;
	}

	public class Screensetting
	{
		public int ID;
		public int screen_key;
		public string prefab;
		public CONSTPARAM.Screensetting.ENUM_transition_type transition_type;
	}

	public class Screen_text
	{
		public int ID;
		/// <summary>
		/// TextLocalize.CreateText fills this text's placeholders by passing it to FormatMessage
		/// with the caller's arguments; a missing row logs an error and yields an empty string.
		/// </summary>
		public string text;
	}

	public class Ability
	{
		public int ID;
		public string name;
		public string description;
		public int is_passive;
		public int is_special;
		public int consume_mp;
		public int element;
		public int target;
		public int proc;
		public int buff;
	}

	public class Personalitybonus
	{
		public int ID;
		public string name;
		public string explain;
		/// <summary>Reborn count a guardian needs to take this personality.</summary>
		public int reincarnation;
	}

	public class Playerguardian_orb
	{
		public int ID;
		public string name;
	}

	public class Player_guardian
	{
		public int ID;
		public string name;
		public int element;
		public string prefab3d;
		public int hp;
		public int attack;
		public int defense;
		public int speed;
		/// <summary>Ability ids; index 0 is the EX ability.</summary>
		public int[] ability;
		/// <summary>Level at which ability[i] is learned.</summary>
		public int[] ability_level;
		public int[] passive;
	}

	public class Arealist
	{
		public int ID;
		public string name;
		public int[] appear_enemy;
		public int[] quest_enemy;
	}

	public class Tutorialsequence
	{
		public int ID;
	}
}

namespace Datapool
{
	/// <summary>Shop_sell.Item.type</summary>
	public enum Shop_sell_item_type
	{
		STAMINA_MAX = 1,
		FUNCTION_ITEM = 2,
	}
}
