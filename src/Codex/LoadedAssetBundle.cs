/*
 * Pairs a loaded AssetBundle with a reference count and an unload-all flag.
 */
using UnityEngine;


namespace Codex
{
	public class LoadedAssetBundle
	{
		public AssetBundle Ab;
		public int ReferenceCount;
		public bool unloadAllLoadedObjects = false;

		public LoadedAssetBundle()
		{
		}
	}
}
