using UnityEngine;

namespace Codex
{
	public enum GuardianThumnailType
	{
		Icon,
	}

	public static class PrimitiveTypeExtensions
	{
		public static readonly Color CDX_Grey = new Color(0.5f, 0.5f, 0.5f, 1f);
	}

	/// <summary>
	/// What the battle screen (key 10) gets as its Argument.
	/// </summary>
	public class GameInitializeData
	{
		public string roomId;
		public int stageId;
	}
}
