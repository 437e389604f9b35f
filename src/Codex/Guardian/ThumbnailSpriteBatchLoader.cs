using System.Linq;
using UniRx;

namespace Codex
{
	/// <summary>
	/// Loads the thumbnail sheets of many guardians at once. Each thumbnail has a sheet of its own
	/// named like the sprite, for example "icon_101".
	/// </summary>
	public static class ThumbnailSpriteBatchLoader
	{
		public static string SpriteName( int id, GuardianThumnailType type )
		{
			return type.ToString().ToLower() + "_" + id;
		}

		public static IObservable<Unit> LoadGuardianThumbnailSprite( int id, GuardianThumnailType type, ISpriteUser user )
		{
			return LoadGuardianThumbnailSprite( new[] { id }, type, user );
		}

		public static IObservable<Unit> LoadGuardianThumbnailSprite( int[] ids, GuardianThumnailType type, ISpriteUser user )
		{
			return SpriteLoader.LoadSpriteSheets( ids.Select( id => SpriteName(id, type) ), user );
		}
	}
}
