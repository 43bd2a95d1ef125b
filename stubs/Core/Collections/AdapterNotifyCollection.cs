// Stand-in for the maker's core library: a live list that shows a source list's items through an adapter type. Written from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Infragistics.Collections
{
	/// <summary>
	/// Shows each item of a source list as <typeparamref name="TAdapter"/>; changes made here go to the source
	/// (through the reverse conversion) and the source's collection changes are raised here, converted.
	/// </summary>
	public class AdapterNotifyCollection<TAdapter, TSource> : IList<TAdapter>, INotifyCollectionChanged
	{
		private readonly IList<TSource> _source;
		private readonly Func<TSource, TAdapter> _toAdapter;
		private readonly Func<TAdapter, TSource> _fromAdapter;

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <param name="source">The source list; null for an empty, read-only one.</param>
		public AdapterNotifyCollection(IList<TSource> source, Func<TSource, TAdapter> toAdapter, Func<TAdapter, TSource> fromAdapter)
		{
			if (toAdapter == null)
				throw new ArgumentNullException("toAdapter");

			if (fromAdapter == null)
				throw new ArgumentNullException("fromAdapter");

			_source = source ?? new TSource[0];
			_toAdapter = toAdapter;
			_fromAdapter = fromAdapter;

			var ncc = source as INotifyCollectionChanged;

			if (ncc != null)
				ncc.CollectionChanged += this.OnSourceCollectionChanged;
		}

		public int Count
		{
			get { return _source.Count; }
		}

		public bool IsReadOnly
		{
			get { return _source.IsReadOnly; }
		}

		public TAdapter this[int index]
		{
			get { return _toAdapter(_source[index]); }
			set { _source[index] = this.ToSource(value); }
		}

		public int IndexOf(TAdapter item)
		{
			var comparer = EqualityComparer<TAdapter>.Default;

			for (int i = 0; i < _source.Count; i++)
			{
				if (comparer.Equals(_toAdapter(_source[i]), item))
					return i;
			}

			return -1;
		}

		public bool Contains(TAdapter item)
		{
			return this.IndexOf(item) >= 0;
		}

		public void Add(TAdapter item)
		{
			_source.Add(this.ToSource(item));
		}

		public void Insert(int index, TAdapter item)
		{
			_source.Insert(index, this.ToSource(item));
		}

		public bool Remove(TAdapter item)
		{
			int index = this.IndexOf(item);

			if (index < 0)
				return false;

			_source.RemoveAt(index);
			return true;
		}

		public void RemoveAt(int index)
		{
			_source.RemoveAt(index);
		}

		public void Clear()
		{
			_source.Clear();
		}

		public void CopyTo(TAdapter[] array, int arrayIndex)
		{
			foreach (TAdapter item in this)
				array[arrayIndex++] = item;
		}

		public IEnumerator<TAdapter> GetEnumerator()
		{
			return _source.ToArray().Select(_toAdapter).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		private TSource ToSource(TAdapter item)
		{
			TSource sourceItem = _fromAdapter(item);

			if (sourceItem == null)
				throw new ArgumentException("The item has no counterpart in the source.", "item");

			return sourceItem;
		}

		private IList Convert(IList items)
		{
			return items == null ? null : items.Cast<TSource>().Select(_toAdapter).ToList();
		}

		private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var handler = this.CollectionChanged;

			if (handler == null)
				return;

			NotifyCollectionChangedEventArgs args;

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					args = new NotifyCollectionChangedEventArgs(e.Action, this.Convert(e.NewItems), e.NewStartingIndex);
					break;
				case NotifyCollectionChangedAction.Remove:
					args = new NotifyCollectionChangedEventArgs(e.Action, this.Convert(e.OldItems), e.OldStartingIndex);
					break;
				case NotifyCollectionChangedAction.Replace:
					args = new NotifyCollectionChangedEventArgs(e.Action, this.Convert(e.NewItems), this.Convert(e.OldItems), e.NewStartingIndex);
					break;
				case NotifyCollectionChangedAction.Move:
					args = new NotifyCollectionChangedEventArgs(e.Action, this.Convert(e.NewItems), e.NewStartingIndex, e.OldStartingIndex);
					break;
				default:
					args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
					break;
			}

			handler(this, args);
		}
	}
}
