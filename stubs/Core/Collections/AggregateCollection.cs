// Stand-in for the maker's core library: a read-only list that joins several collections end to end. Written from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Collections
{
	/// <summary>The items of each of <see cref="Collections"/> in turn, read live.</summary>
	public class AggregateCollection<T> : ReadOnlyListBase<T>
	{
		private IList<IEnumerable> _collections;

		public AggregateCollection(IList<IEnumerable> collections)
		{
			_collections = collections;
		}

		public IList<IEnumerable> Collections
		{
			get { return _collections; }
			set { _collections = value; }
		}

		public override int Count
		{
			get
			{
				int count = 0;

				foreach (IEnumerable list in this.Lists())
				{
					var collection = list as ICollection;

					if (collection != null)
						count += collection.Count;
					else
						foreach (object item in list)
							count++;
				}

				return count;
			}
		}

		protected override T GetItem(int index)
		{
			if (index >= 0)
			{
				foreach (IEnumerable list in this.Lists())
				{
					var indexed = list as IList;

					if (indexed != null)
					{
						if (index < indexed.Count)
							return (T)indexed[index];

						index -= indexed.Count;
						continue;
					}

					foreach (object item in list)
					{
						if (index-- == 0)
							return (T)item;
					}
				}
			}

			throw new ArgumentOutOfRangeException("index");
		}

		public override IEnumerator<T> GetEnumerator()
		{
			foreach (IEnumerable list in this.Lists())
			{
				foreach (object item in list)
					yield return (T)item;
			}
		}

		private IEnumerable<IEnumerable> Lists()
		{
			if (_collections != null)
			{
				foreach (IEnumerable list in _collections)
				{
					if (list != null)
						yield return list;
				}
			}
		}
	}
}
