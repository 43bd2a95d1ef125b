// Stand-in for the maker's core library: a key index over a list that keeps in step with the list's changes. Written from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Infragistics
{
	/// <summary>
	/// Finds the items of a source list by key. Any notification of the source (a collection change or an item change)
	/// drops the index, which is built again, sorted by the key comparer, at the next look-up.
	/// </summary>
	public class Index<TItem, TKey> : IEnumerable<TItem>, IPropertyChangeListener
	{
		private readonly IEnumerable<TItem> _source;
		private readonly Func<TItem, TKey> _keyGetter;
		private readonly IComparer<TKey> _comparer;
		private readonly Action<NotifyCollectionChangedEventArgs> _sourceChanged;
		private TKey[] _keys;
		private TItem[] _items;

		/// <param name="sourceChanged">Called after each collection change of the source.</param>
		public Index(IEnumerable<TItem> source, Func<TItem, TKey> keyGetter, IComparer<TKey> comparer = null, Action<NotifyCollectionChangedEventArgs> sourceChanged = null)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			if (keyGetter == null)
				throw new ArgumentNullException("keyGetter");

			_source = source;
			_keyGetter = keyGetter;
			_comparer = comparer ?? Comparer<TKey>.Default;
			_sourceChanged = sourceChanged;

			var notifier = source as ISupportPropertyChangeNotifications;
			var ncc = source as INotifyCollectionChanged;

			if (notifier != null)
				notifier.AddListener(this, true);
			else if (ncc != null)
				ncc.CollectionChanged += (s, e) => this.OnSourceChanged(_source, null, e);
		}

		/// <summary>Returns an item with the key, or the default value when there is none.</summary>
		public TItem GetAnyMatchingItem(TKey key)
		{
			int i = this.FindFirst(key);

			return i < _keys.Length && _comparer.Compare(_keys[i], key) == 0 ? _items[i] : default(TItem);
		}

		/// <summary>Returns every item with the key.</summary>
		public IEnumerable<TItem> GetMatchingItems(TKey key)
		{
			var matches = new List<TItem>();

			for (int i = this.FindFirst(key); i < _keys.Length && _comparer.Compare(_keys[i], key) == 0; i++)
				matches.Add(_items[i]);

			return matches;
		}

		public IEnumerator<TItem> GetEnumerator()
		{
			this.Verify();
			return ((IEnumerable<TItem>)_items).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		private int FindFirst(TKey key)
		{
			this.Verify();

			int low = 0, high = _keys.Length;

			while (low < high)
			{
				int mid = (low + high) / 2;

				if (_comparer.Compare(_keys[mid], key) < 0)
					low = mid + 1;
				else
					high = mid;
			}

			return low;
		}

		private void Verify()
		{
			if (_keys != null)
				return;

			var items = new List<TItem>(_source).ToArray();
			var keys = Array.ConvertAll(items, item => _keyGetter(item));

			Array.Sort(keys, items, _comparer);
			_items = items;
			_keys = keys;
		}

		private void OnSourceChanged(object sender, string property, object extraInfo)
		{
			_keys = null;
			_items = null;

			var args = extraInfo as NotifyCollectionChangedEventArgs;

			if (args != null && sender == (object)_source && _sourceChanged != null)
				_sourceChanged(args);
		}

		void ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged(object dataItem, string property, object extraInfo)
		{
			this.OnSourceChanged(dataItem, property, extraInfo);
		}
	}
}
