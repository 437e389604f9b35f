using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Datapool.Staticdata;
using Codex.Api;

namespace Codex.Api
{
	// Records of the player's state as the game server sends them.
	public class ap_t
	{
		public int current;
		public int max;
		/// <summary>Seconds until the next point.</summary>
		public int timeleft;
		/// <summary>Seconds per point.</summary>
		public int interval;
		/// <summary>Server time, unix seconds.</summary>
		public long nowtime;
	}

	public class userdata_t
	{
		public long uid;
		public int rank;
		public int exp;
		public int skill_point;
		public int coin_paid;
		public int coin_free;
		public ap_t ap;
		/// <summary>1-based number of the deck in use.</summary>
		public int deck_index;
		/// <summary>Per deck, the uniqueId of the guardian in each column ("" when empty).</summary>
		public string[][] formation;
	}

	public class people_get_t
	{
		/// <summary>"yyyy-MM", null when not entered.</summary>
		public string birthYearMonth;
		public int chargeMoneyThisMonth;
	}

	/// <summary>A guardian lent by another player.</summary>
	public class helper_gd_t : PlayerGuardianInfo
	{
		/// <summary>The lending player's uid.</summary>
		public long uid;
	}

	public class helper_list_t
	{
		public long uid;
		public string name;
		public int rank;
		public helper_gd_t gd;
	}
}

namespace Codex.Utilities { }
namespace Codex.Operation { }
namespace APIRequestManagerExtend { }

namespace Codex
{
	/// <summary>A guardian the player owns (or a helper's), with its master-data row.</summary>
	public class PlayerGuardianInfo
	{
		public string uniqueId;
		/// <summary>Player_guardian ID.</summary>
		public int id;
		public int level = 1;
		public int personalId;
		public int reborn;
		public bool isHelper;

		ReactiveProperty<string> personalName;
		ReactiveProperty<int> rebornCount;

		public Player_guardian sd { get { return DATAPOOL.ROOT.Player_guardian.findById(id); } }
		public int Level { get { return level; } }
		public int PersonalId { get { return personalId; } }
		public Personalitybonus PersonalityBonus { get { return DATAPOOL.ROOT.Personalitybonus.findById(personalId); } }
		public ReactiveProperty<string> PersonalNameRP { get { return personalName ?? (personalName = new ReactiveProperty<string>(PersonalityBonus.name)); } }
		public ReactiveProperty<int> RebornCountRP { get { return rebornCount ?? (rebornCount = new ReactiveProperty<int>(reborn)); } }
		public string prefab3d { get { return sd.prefab3d; } }

		public int[] newAbility { get { return sd.ability; } }
		public Ability ExAbility { get { return DATAPOOL.ROOT.Ability.findById(sd.ability[0]); } }

		public IEnumerable<Ability> PsvAbility()
		{
			return sd.passive.Select(id => DATAPOOL.ROOT.Ability.findById(id)).ToArray();
		}

		/// <summary>-1 when newAbility[index] is learned at this level, else the level that learns it.</summary>
		public int LearnAbilityLevel(int index)
		{
			var lv = sd.ability_level[index];
			return level >= lv ? -1 : lv;
		}

		// Base values grow 5% per level above 1.
		int Grow(int value) { return value * (95 + 5 * level) / 100; }
		public int Hp { get { return Grow(sd.hp); } }
		public int Attack { get { return Grow(sd.attack); } }
		public int Defense { get { return Grow(sd.defense); } }
		public int Speed { get { return Grow(sd.speed); } }
	}

	public static class UserData
	{
		public static userdata_t data { get { return DATAPOOL.ROOT.userdata; } }

		public static int deckIndex { get { return data.deck_index; } }

		/// <summary>The formation of deck 1, the one with the leader rule.</summary>
		public static string[] formation { get { return data.formation[0]; } }

		public static int Coin()
		{
			return data.coin_paid + data.coin_free;
		}

		public static int FormationMax()
		{
			return data.formation.Length;
		}

		/// <summary>The guardians of deck deckNo (1-based) by column, null for an empty column.</summary>
		public static PlayerGuardianInfo[] getDeck(int deckNo)
		{
			return data.formation[deckNo - 1]
				.Select(u => string.IsNullOrEmpty(u) ? null : DATAPOOL.ROOT.guardians.FirstOrDefault(g => g.uniqueId == u))
				.ToArray();
		}

		/// <summary>A deck (0-based) can start a battle when its leader column is set.</summary>
		public static bool canDeckStart(int deckIndex)
		{
			return getDeck(deckIndex + 1)[0] != null;
		}
	}

	/// <summary>Sprites and materials of master-data rows.</summary>
	public static class StaticDataExt
	{
		public static UnityEngine.Sprite BuffIconSprite(Ability abi)
		{
			return SpriteLoader.loadSprite(abi.buff != 0 ? "battle_buff_icon" + abi.buff : "battle_abnormal_icon" + abi.proc);
		}

		public static UnityEngine.Sprite ActionSprite(Ability abi)
		{
			return CodexUtil.ElementSprite(abi.element);
		}

		static string Icon(int id) { return ThumbnailSpriteBatchLoader.SpriteName(id, GuardianThumnailType.Icon); }
		public static UnityEngine.Sprite thumbnail(this Player_guardian sd) { return SpriteLoader.loadSprite(Icon(sd.ID)); }
		public static UnityEngine.Material Material(this Player_guardian sd) { return SpriteLoader.MaskMat(Icon(sd.ID)); }
		public static UnityEngine.Sprite Sprite(this Playerguardian_orb orb) { return SpriteLoader.loadSprite(Icon(orb.ID)); }
		public static UnityEngine.Material Material(this Playerguardian_orb orb) { return SpriteLoader.MaskMat(Icon(orb.ID)); }
	}

	public class JRpcSession
	{
		public string resultcode;
	}

	/// <summary>State kept between screens.</summary>
	public static class TemporarilySaved
	{
		public static int battleResultGetCoin;
		/// <summary>The last call answered with an error.</summary>
		public static JRpcSession lastErrorSession;
		/// <summary>Japanese and English maintenance text, tab-separated.</summary>
		public static string maintenanceMessage = "\t";
	}

	/// <summary>Retry pressed on a ConnectionErrorDialog that has no retry action.</summary>
	public class RetryException : Exception { }
}
