using System;
using System.Collections.Generic;

namespace Infragistics.Collections
{
	/// <summary>
	/// A keyed list implementation
	/// </summary>
	internal class KeyedAggregateCollection<TItem, TKey> : AggregateCollection<TItem>, IKeyedList<TItem, TKey>
	{
		/// <summary>
		/// Initializes a new instace of <see cref="KeyedAggregateCollection{TItem, TKey}"/>
		/// </summary>
		public KeyedAggregateCollection()
			: base(new List<System.Collections.IEnumerable>())
		{
		}

		/// <summary>
        /// Gets the item that corresponds to the key provided or null
        /// </summary>
        public new TItem this[TKey key]
        {
            get
            {
                TItem item;
                if (this.TryGetItem(key, out item))
                    return item;

                int index;
				if (key is string && Int32.TryParse(key as string, out index)
					&& index >= 0 && index < this.Count)
				{
					return this[index];
				}

                throw new KeyNotFoundException();
            }
        }

		/// <summary>
		/// Returns true if the key exists in the list.
		/// </summary>
		/// <param name="key">
		/// The key
		/// </param>
		/// <returns>
		/// True if the key exists in the list
		/// </returns>
		public bool ContainsKey(TKey key)
		{
			TItem vt;
			return TryGetItem(key, out vt);
		}

		/// <summary>
		/// Returns the index of the  provided key or -1 if not found
		/// </summary>
		public int IndexOfKey(TKey key)
		{
			TItem vt;
			if (TryGetItem(key, out vt))
				return this.IndexOf(vt);

			return -1;
		}

		/// <summary>
		/// Implements IKeyedList.TryGetItem
		/// </summary>
        public bool TryGetItem(TKey key, out TItem item)
        {
            foreach (var list in this.Collections)
            {
                IKeyedList<TItem, TKey> keyedList = list as IKeyedList<TItem, TKey>;
                if (keyedList != null && keyedList.TryGetItem(key, out item))
                    return true;
            }

			item = default(TItem);
			return false;
        }

        void IKeyedList<TItem, TKey>.Clear()
        {
            CoreUtilities.RaiseReadOnlyCollectionException();
        }
    }
}
