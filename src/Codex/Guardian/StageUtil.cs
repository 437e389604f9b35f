using System.Linq;
using Datapool.Staticdata;

namespace Codex
{
	public static class StageUtil
	{
		/// <summary>
		/// The guardians that appear in an area, each once in the area's order, and beside them
		/// (same index) their quest icon type: 1 when an area quest targets the guardian, else 0.
		/// </summary>
		public static UniRx.Tuple<int[], Player_guardian[]> GetAppearEnemys( Arealist area )
		{
			var guardians = area.appear_enemy.Distinct()
				.Select( id => DATAPOOL.ROOT.Player_guardian.findById(id) )
				.Where( g => g != null ).ToArray();
			var iconType = guardians.Select( g => area.quest_enemy.Contains(g.ID) ? 1 : 0 ).ToArray();
			return UniRx.Tuple.Create( iconType, guardians );
		}
	}
}
