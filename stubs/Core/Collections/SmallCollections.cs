// Stand-in for the maker's core library: small collection helpers (an immutable list, a re-entrance guard, the edit-list contract). Written from its callers in src/.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Infragistics.Collections
{
	/// <summary>A read-only copy of the items it is given.</summary>
	public class ImmutableCollection<T> : ReadOnlyCollection<T>
	{
		public ImmutableCollection(IEnumerable<T> items)
			: base(items.ToArray())
		{
		}
	}
}

namespace Infragistics
{
	/// <summary>Tracks the items that an operation is in progress for, so that the operation does not re-enter itself.</summary>
	public class AntiRecursionList
	{
		private readonly List<object> _inProgress = new List<object>();

		/// <summary>Marks the item as in progress; returns false (and marks nothing) when it already is.</summary>
		public bool Enter(object item)
		{
			if (this.InProgress(item))
				return false;

			_inProgress.Add(item);
			return true;
		}

		public void Exit(object item)
		{
			int index = _inProgress.FindLastIndex(i => Equals(i, item));

			if (index >= 0)
				_inProgress.RemoveAt(index);
		}

		public bool InProgress(object item)
		{
			return _inProgress.Exists(i => Equals(i, item));
		}
	}

	/// <summary>A list whose items are added and removed through its source, reporting the error if any.</summary>
	public interface IEditList<T>
	{
		bool AllowAdd { get; }
		bool AllowRemove { get; }

		/// <summary>Commits the new item to the source.</summary>
		void EndEdit(T item, out DataErrorInfo error);

		/// <summary>Removes the item from the source.</summary>
		void Remove(T item, out DataErrorInfo error);
	}
}
