// Stand-in for LINQ to GameObject (Unity.Linq): hierarchy queries and add/move/destroy on GameObject
// (plus SafeAddComponent, get-or-add, which the game's FlickDetectorComponent calls).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Linq
{
	public enum TransformCloneType
	{
		KeepOriginal
	}

	public static class GameObjectExtensions
	{
		public static GameObject Parent(this GameObject origin)
		{
			var parent = origin.transform.parent;
			return parent != null ? parent.gameObject : null;
		}

		// Finds a child by name or by a path such as "Column1/Guardian"; null when missing.
		public static GameObject Child(this GameObject origin, string name)
		{
			var child = origin.transform.Find(name);
			return child != null ? child.gameObject : null;
		}

		// The direct children, read by index as the enumeration goes: destroying or moving one at once
		// while iterating shifts the children after it.
		public static IEnumerable<GameObject> Children(this GameObject origin)
		{
			var t = origin.transform;
			for (int i = 0; i < t.childCount; i++)
				yield return t.GetChild(i).gameObject;
		}

		// Every object below origin, depth first, parents before their children.
		public static IEnumerable<GameObject> Descendants(this GameObject origin)
		{
			foreach (var child in origin.Children())
			{
				yield return child;
				foreach (var d in child.Descendants())
					yield return d;
			}
		}

		public static IEnumerable<GameObject> Descendants(this IEnumerable<GameObject> source)
		{
			return source.SelectMany(go => go.Descendants());
		}

		public static IEnumerable<T> OfComponent<T>(this IEnumerable<GameObject> source) where T : Component
		{
			foreach (var go in source)
			{
				var component = go.GetComponent<T>();
				if (component != null)
					yield return component;
			}
		}

		// The object's component of type T, added when it has none.
		public static T SafeAddComponent<T>(this GameObject self) where T : Component
		{
			var component = self.GetComponent<T>();
			return component != null ? component : self.AddComponent<T>();
		}

		// Clones childOriginal as the last child of parent, keeping the original's name.
		public static GameObject Add(this GameObject parent, GameObject childOriginal, TransformCloneType cloneType = TransformCloneType.KeepOriginal, bool? setActive = null)
		{
			var child = (GameObject)Object.Instantiate(childOriginal, parent.transform, false);
			child.name = childOriginal.name;
			if (setActive.HasValue)
				child.SetActive(setActive.Value);
			return child;
		}

		// Moves child under parent (world position kept) as its last child.
		public static GameObject MoveToLast(this GameObject parent, GameObject child)
		{
			child.transform.SetParent(parent.transform, true);
			child.transform.SetAsLastSibling();
			return child;
		}

		public static void Destroy(this GameObject self, bool useDestroyImmediate = false)
		{
			if (self == null)
				return;
			if (useDestroyImmediate)
				Object.DestroyImmediate(self);
			else
				Object.Destroy(self);
		}

		public static void Destroy(this IEnumerable<GameObject> source, bool useDestroyImmediate = false)
		{
			foreach (var go in source.ToArray())
				go.Destroy(useDestroyImmediate);
		}
	}
}
