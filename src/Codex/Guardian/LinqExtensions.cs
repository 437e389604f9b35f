/*
 * Extension helpers for sequences: one wraps each element with its zero-based position, the other
 * tests for null or no elements.
 */
using System.Collections.Generic;

namespace System.Linq
{
	/// <summary>
	/// Small sequence helpers used beside LINQ.
	/// </summary>
	public static class IndexedExtensions
	{
		public static IEnumerable<IndexedItem<T>> Indexed<T>( this IEnumerable<T> source )
		{
			return source.Select( (x, i) => new IndexedItem<T>(x, i) );
		}

		public static bool NullOrEmpty<T>( this IEnumerable<T> source )
		{
			// A null source counts as empty, so callers need no separate null check.
			return source == null || !source.Any();
		}
	}
}
