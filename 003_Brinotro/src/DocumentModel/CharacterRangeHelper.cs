using System;
using System.Drawing;

namespace Brinotro.DocumentModel
{
	/// <summary>
	/// Arithmetic on character ranges, which run from First up to, not including, First + Length.
	/// </summary>
	public static class CharacterRangeHelper
	{
		public static int RangeEnd(CharacterRange range)
		{
			return range.First + range.Length;
		}

		public static bool InRange(int index, CharacterRange range)
		{
			return range.First <= index && index < RangeEnd(range);
		}

		public static bool Contains(CharacterRange outer, CharacterRange inner)
		{
			return outer.First <= inner.First && RangeEnd(inner) <= RangeEnd(outer);
		}

		/// <summary>
		/// The part both ranges cover; its length is 0 when they do not overlap.
		/// </summary>
		public static CharacterRange Intersection(CharacterRange a, CharacterRange b)
		{
			int first = Math.Max(a.First, b.First);
			return new CharacterRange(first, Math.Max(0, Math.Min(RangeEnd(a), RangeEnd(b)) - first));
		}

		/// <summary>
		/// Whether the ranges share a character. An empty range intersects a range whose start or
		/// end is its position or that holds it, and so an empty range at the same position.
		/// </summary>
		public static bool Intersects(CharacterRange a, CharacterRange b)
		{
			if (a.Length == 0)
				return b.First <= a.First && a.First <= RangeEnd(b);
			if (b.Length == 0)
				return a.First <= b.First && b.First <= RangeEnd(a);
			return a.First < RangeEnd(b) && b.First < RangeEnd(a);
		}
	}
}
