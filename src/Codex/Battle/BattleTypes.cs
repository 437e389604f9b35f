// Battle data of the game: timeline events, guardians on both sides, rewards, resume data, and the
// ability rules (target kind, element compatibility) that the battle UI reads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Datapool;
using Datapool.Staticdata;
using Enums;
using Structs;

namespace Enums
{
	/// <summary>Bits of CDXTimeLine.flag.</summary>
	[Flags]
	public enum TimelineFlag
	{
		None = 0,
		Critical = 1,
		Avoid = 2,
		Chain = 4,
	}

	/// <summary>Ability.target values.</summary>
	public enum AbilityTarget
	{
		None = 0,
		Self = 1,
		OnePartner = 2,
		AllPartners = 3,
		OneEnemy = 4,
		AllEnemies = 5,
	}

	/// <summary>Ability.proc values that the UI treats specially.</summary>
	public enum Abnormality
	{
		None = 0,
		Seal = 3,
	}
}

namespace Structs
{
	public class UseAbility
	{
		public int series;
		public int abilityId;
	}

	public class EnterButtonInfo
	{
		public int abilityId;
	}

	public class ChatMessage
	{
		public int index;
		public int ID;
	}

	public class PlayerAfterInfo
	{
		public Codex.PlayerGuardian_Net[] after;
	}

	public class BuffState
	{
		public Ability ability;
	}
}

namespace cdx.battle.v20150427
{
	/// <summary>One event of a turn's timeline, as the battle server sends it.</summary>
	[Serializable]
	public class CDXTimeLine
	{
		/// <summary>Index of the guardian the event happens to.</summary>
		public int who;
		/// <summary>Amount or parameter of the event (damage, heal, source index...).</summary>
		public int what;
		public int? ability_id;
		public int before;
		public int after;
		/// <summary>TimelineFlag bits.</summary>
		public int flag;
		public Codex.SingleTurnbattleLogs.currentGuardianState gdata;
	}
}

namespace CDX.Util
{
	public static class TransformExt
	{
		public static void SetPositionY(this Transform self, float y)
		{
			var pos = self.localPosition;
			pos.y = y;
			self.localPosition = pos;
		}
	}
}

namespace Codex
{
	using cdx.battle.v20150427;

	public enum NullPartsType
	{
		Root,
		Body,
		Head,
	}

	public enum BattleRewardType
	{
		CLEAR,
		DROP,
		FIRST_CLEAR,
		HOST,
		NO_CONTINE,
		SPEED_CLEAR,
		FIRST_SPEED_CLEAR,
	}

	public static class CDXTimelineUtil
	{
		public static Ability SD_Ability(this CDXTimeLine t)
		{
			return DATAPOOL.ROOT.Ability.findById(t.ability_id.Value);
		}

		static bool Has(CDXTimeLine t, TimelineFlag f)
		{
			return (t.flag & (int)f) != 0;
		}

		public static bool IsCritical(this CDXTimeLine t) { return Has(t, TimelineFlag.Critical); }
		public static bool IsAvoid(this CDXTimeLine t) { return Has(t, TimelineFlag.Avoid); }
		public static bool IsChain(this CDXTimeLine t) { return Has(t, TimelineFlag.Chain); }

		/// <summary>A dodged hit deals nothing.</summary>
		public static int Damage(this CDXTimeLine t)
		{
			return t.IsAvoid() ? 0 : t.what;
		}

		public static int Before(this CDXTimeLine t) { return t.before; }
		public static int After(this CDXTimeLine t) { return t.after; }
	}

	public static class AbilityBattleExt
	{
		static AbilityTarget Target(Ability abi) { return (AbilityTarget)abi.target; }
		public static bool IsSelfTarget(this Ability abi) { return Target(abi) == AbilityTarget.Self; }
		public static bool IsOnePTNRTarget(this Ability abi) { return Target(abi) == AbilityTarget.OnePartner; }
		public static bool IsAllPTNRTarget(this Ability abi) { return Target(abi) == AbilityTarget.AllPartners; }
		public static bool IsFriendsTarget(this Ability abi)
		{
			return abi.IsSelfTarget() || abi.IsOnePTNRTarget() || abi.IsAllPTNRTarget();
		}

		public static bool IsBuffDebuff(this Ability abi) { return abi.buff != 0; }
		public static bool IsSeal(this Ability abi) { return abi.proc == (int)Abnormality.Seal; }
		public static Sprite BuffTextSprite(this Ability abi) { return SpriteLoader.loadSprite("battle_buff_moji" + abi.buff); }
		public static Sprite AbnormalityTextSprite(this Ability abi) { return SpriteLoader.loadSprite("battle_abnormal_moji" + abi.proc); }

		/// <summary>
		/// Element match of the ability against the target: 1 weak (the hit is strong), 2 neutral,
		/// 3 resist. Elements 1 fire, 2 wood, 3 water beat the next one in that cycle (water beats
		/// fire); 4 light and 5 dark are weak to each other; 0 has no element.
		/// </summary>
		public static int Compatibility(this Ability abi, Player_guardian target)
		{
			int a = abi.element, d = target.element;
			if (a == 0 || d == 0)
				return 2;
			if (a <= 3 && d <= 3)
			{
				if (a % 3 + 1 == d) return 1;
				if (d % 3 + 1 == a) return 3;
				return 2;
			}
			return (a >= 4 && d >= 4 && a != d) ? 1 : 2;
		}
	}

	[Serializable]
	public class EnemyGuardian_Net
	{
		public int index;
		public int guardian_id;
		public string name;
		public int element;
		public bool isQuest;
		public int hp;
		public int hp_max;

		public Player_guardian SD_Guardian { get { return DATAPOOL.ROOT.Player_guardian.findById(guardian_id); } }
	}

	[Serializable]
	public class PlayerGuardian_Net
	{
		public int index;
		public int guardian_id;
		public string name;
		public int hp;
		public int hp_max;
		public int sp;
		public int sp_max = 100;
		public int mp;
		/// <summary>State at the end of the last turn.</summary>
		public SingleTurnbattleLogs.currentGuardianState after;

		public Player_guardian SD_Guardian { get { return DATAPOOL.ROOT.Player_guardian.findById(guardian_id); } }

		public IEnumerable<BuffState> buffAbility()
		{
			var ids = (after != null && after.buffs != null) ? after.buffs : new int[0];
			return ids.Select(id => new BuffState { ability = DATAPOOL.ROOT.Ability.findById(id) });
		}
	}

	public class SingleTurnbattleLogs
	{
		[Serializable]
		public class currentGuardianState
		{
			public int hp;
			public int sp;
			public int mp;
			public int[] buffs;
		}
	}

	/// <summary>Answer to picking up a dropped item: the party's state after it.</summary>
	[Serializable]
	public class itemCatchResponse
	{
		public SingleTurnbattleLogs.currentGuardianState[] player_after;
	}

	/// <summary>What a resumed battle needs to redraw the party.</summary>
	public class BattleData
	{
		public PlayerGuardian_Net[] PlayerGuardians;
		public int NextGuardianIndex;
	}

	[Serializable]
	public class BattleRewardData
	{
		public CONSTPARAM.ENUM_reward_type rewardType;
		public BattleRewardType battleRewardType;
		public string name;
		public string nameplate;
		public string spriteName;
		public int rarity;
		public int num;

		public Sprite TreasureBox() { return SpriteLoader.loadSprite("result_item_box" + rarity); }
		public Sprite Sprite() { return SpriteLoader.loadSprite(spriteName); }
		public Material Material() { return SpriteLoader.MaskMat(spriteName); }
		public string Name() { return name; }
		public string NumStr() { return "x" + num; }

		public override string ToString()
		{
			return string.Format("{0}/{1} {2} x{3}", rewardType, battleRewardType, spriteName, num);
		}
	}
}
