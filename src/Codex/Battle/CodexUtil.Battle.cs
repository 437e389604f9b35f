// Battle sprites of CodexUtil (the game's utility class; SCREENS owns the main part).
using UnityEngine;

namespace Codex
{
	public static partial class CodexUtil
	{
		/// <summary>Element icon, for example "battle_element1" for fire.</summary>
		public static Sprite ElementSprite(int element)
		{
			return SpriteLoader.loadSprite("battle_element" + element);
		}

		/// <summary>Digit 0 to 9 of the enemy's turn countdown.</summary>
		public static Sprite TurnSprite(int digit)
		{
			return SpriteLoader.loadSprite("battle_turn_num" + digit);
		}
	}
}
