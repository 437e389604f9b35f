using System.Collections.Generic;
using System.Linq;
using Codex;
using Codex.Api;

namespace Datapool
{
	/// <summary>A master-data table as the server sends it: rows keyed by their ID as a string.</summary>
	public class StaticTable<T> : Dictionary<string, T>
	{
		public T findById(object id)
		{
			return DatapoolFinderEx.findById(this, id);
		}
	}

	/// <summary>
	/// Master data and the player's state read from the game server (ApplicationManager.Boot and
	/// ObservableJRpc fill it).
	/// </summary>
	public class DATAPOOL
	{
		public static DATAPOOL ROOT = new DATAPOOL();

		public StaticTable<Staticdata.Dialogcommon> Dialogcommon;
		public StaticTable<Staticdata.Result_code> Result_code;
		public StaticTable<Staticdata.Playerrank> Playerrank;
		public StaticTable<Staticdata.Shop_sell> Shop_sell;
		public StaticTable<Staticdata.Functionitem> Functionitem;
		public StaticTable<Staticdata.Timemanagement> Timemanagement;
		public StaticTable<Staticdata.Spritesheet> Spritesheet;
		public StaticTable<Staticdata.Screensetting> Screensetting;
		public StaticTable<Staticdata.Screen_text> Screen_text;
		public StaticTable<Staticdata.Ability> Ability;
		public StaticTable<Staticdata.Personalitybonus> Personalitybonus;
		public StaticTable<Staticdata.Playerguardian_orb> Playerguardian_orb;
		public StaticTable<Staticdata.Player_guardian> Player_guardian;
		public StaticTable<Staticdata.Arealist> Arealist;
		public StaticTable<Staticdata.Tutorialsequence> Tutorialsequence;

		public long uid;
		public int stageId;
		public userdata_t userdata;
		public people_get_t people_get;
		public List<PlayerGuardianInfo> guardians = new List<PlayerGuardianInfo>();
		public List<helper_list_t> helpers = new List<helper_list_t>();

		public IEnumerable<PlayerGuardianInfo> HaveGuardians()
		{
			return guardians;
		}

		/// <summary>Sets the personality the server sent on the guardian held with its uniqueId, so views holding it see the change.</summary>
		public PlayerGuardianInfo SetGuardian(PlayerGuardianInfo info)
		{
			var held = guardians.First(g => g.uniqueId == info.uniqueId);
			held.personalId = info.personalId;
			held.PersonalNameRP.Value = held.PersonalityBonus.name;
			return held;
		}
	}
}

namespace Codex
{
	/// <summary>The same pool for files in namespace Codex that do not import Datapool.</summary>
	public class DATAPOOL : Datapool.DATAPOOL { }

	public static class DatapoolFinderEx
	{
		/// <summary>The value keyed by id as a string; default when missing.</summary>
		public static T findById<T, K>(this Dictionary<string, T> table, K id)
		{
			T row = default(T);
			if (table != null && id != null)
				table.TryGetValue(id.ToString(), out row);
			return row;
		}
	}
}
