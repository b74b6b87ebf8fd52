/*
 * Treats two NewsEnt values as equal when their Key values match, so hashed collections can
 * deduplicate news by key.
 */
using System.Collections.Generic;

using ElneRen.Entities;

namespace ElneRen.ViewModel
{
    public class NewsComparer : IEqualityComparer<NewsEnt>
    {
		public bool Equals(NewsEnt x, NewsEnt y)
		{
			// The same reference, or both null, counts as equal before the null check.
			if (x == y) return true;

			if (x == null || y == null) return false;

			return x.Key == y.Key;
		}

		public int GetHashCode(NewsEnt obj)
		{
			if (obj == null) return 0;

			var id = obj.Key == null ? 0 : obj.Key.GetHashCode();

			var hRef = obj.Key == null ? 0 : obj.Key.GetHashCode();

			return id ^ hRef;
		}
	}
}
