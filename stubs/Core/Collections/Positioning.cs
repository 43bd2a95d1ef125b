// Stand-in for the maker's core library: ordering items by the keys that each must come before or after. Written from its callers in src/.
using System.Collections.Generic;
using System.Linq;

namespace Infragistics.Controls.Primitives
{
	/// <summary>An item with a key and the keys of the items it must come before and after.</summary>
	public interface ISupportPositioning
	{
		string Key { get; }
		IEnumerable<string> Before { get; }
		IEnumerable<string> After { get; }
	}

	public static class PositionSorter
	{
		/// <summary>
		/// Orders <paramref name="items"/> in place so that each comes after the items it names in After (or that name it
		/// in Before), taking the items in the comparer's order (else the list's) whenever several may come next; a cycle is
		/// broken at the first item left. <paramref name="allSortPrioritiesLost"/> is set when a cycle had to be broken.
		/// </summary>
		public static void Sort<T>(IList<T> items, out bool allSortPrioritiesLost, IComparer<T> comparer) where T : ISupportPositioning
		{
			var original = items.ToList();
			var pending = original.ToList();

			if (comparer != null)
				pending = pending.OrderBy(i => i, comparer).ToList();

			var byKey = original.Where(i => !string.IsNullOrEmpty(i.Key)).ToLookup(i => i.Key);
			var predecessors = original.ToDictionary(i => (object)i, i => new HashSet<object>());

			foreach (T item in original)
			{
				foreach (string key in item.After ?? Enumerable.Empty<string>())
					foreach (T other in byKey[key ?? string.Empty])
						predecessors[item].Add(other);

				foreach (string key in item.Before ?? Enumerable.Empty<string>())
					foreach (T other in byKey[key ?? string.Empty])
						predecessors[other].Add(item);
			}

			var placed = new HashSet<object>();
			var result = new List<T>();
			allSortPrioritiesLost = false;

			while (pending.Count > 0)
			{
				int index = pending.FindIndex(i => predecessors[i].All(p => p == (object)i || placed.Contains(p)));
				T next = pending[index < 0 ? 0 : index];
				allSortPrioritiesLost |= index < 0;

				pending.Remove(next);
				placed.Add(next);
				result.Add(next);
			}

			for (int i = 0; i < result.Count; i++)
				items[i] = result[i];
		}
	}
}
