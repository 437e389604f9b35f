/*
 * Turns any sequence into display text: each element becomes its own ToString result, the array is
 * joined by a separator that defaults to comma-space, and toString chains both, so {1, 2, 3} gives
 * "1, 2, 3".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Profiling;

using UnityEngine.UI;

namespace Codex
{
	public static class ExtensionUtils
	{
		/// <summary>
		/// The to strings.
		/// </summary>
		public static string[] ToStrings<TSource> (this IEnumerable<TSource> self)
		{
			return Array.ConvertAll<TSource, string> (self.ToArray (), ConvertToString);
		}

		public static string Join(this string[] stringArray, string separator = ", ")
		{
			return String.Join(separator, stringArray);
		}

        public static string toString<TSource>(this IEnumerable<TSource> self)
		{
			return self.ToStrings().Join();
		}

		/// <summary>
		/// ToString is called on the element directly, so a null element throws here.
		/// </summary>
		static string ConvertToString<TSource> (TSource o)
		{
			return o.ToString ();
		}
	}
}
