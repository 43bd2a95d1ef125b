// Stand-in for the maker's core library: a lazily built read-only list of view items for the data items of a source list. Written from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Infragistics.Collections
{
	/// <summary>
	/// Holds the view item (made by an <see cref="IViewItemFactory{T}"/>) for each data item of a source list. One added or removed
	/// data item adds or removes its view item (an Add or Remove for the listeners); any other change of the source makes the list
	/// dirty: its listeners are told ("IsDirty", then a Reset) and the items are built again when next read.
	/// </summary>
	public class ViewList<T> : ReadOnlyListBase<T>, ISupportPropertyChangeNotifications, IPropertyChangeListener
		where T : class
	{
		#region Member Variables

		private readonly IEnumerable _source;
		private readonly IViewItemFactory<T> _itemFactory;
		private readonly bool _hookIntoItems;
		private readonly Func<ViewList<T>, IEnumerable> _preverifyCallback;
		private readonly PropertyChangeListenerList _listeners = new PropertyChangeListenerList();
		private List<T> _items = new List<T>();
		private bool _isDirty = true;
		private bool _isVerifying;

		#endregion // Member Variables

		#region Constructor

		/// <param name="source">The data items.</param>
		/// <param name="itemFactory">Makes the view item for a data item.</param>
		/// <param name="hookIntoItems">True to pass the view items' notifications on to the listeners.</param>
		/// <param name="preverifyCallback">Called before the items are built; returns the data items to build from, or null to leave the list empty and dirty for now.</param>
		public ViewList(IEnumerable source, IViewItemFactory<T> itemFactory, bool hookIntoItems = true, Func<ViewList<T>, IEnumerable> preverifyCallback = null)
		{
			if (itemFactory == null)
				throw new ArgumentNullException("itemFactory");

			_source = source;
			_itemFactory = itemFactory;
			_hookIntoItems = hookIntoItems;
			_preverifyCallback = preverifyCallback;

			var ncc = source as INotifyCollectionChanged;

			if (ncc != null)
				ncc.CollectionChanged += this.OnSourceCollectionChanged;
		}

		#endregion // Constructor

		#region Properties

		/// <summary>True while the items have to be built again from the source.</summary>
		public bool IsDirty
		{
			get { return _isDirty; }
		}

		/// <summary>The source list of data items.</summary>
		public IEnumerable SourceItems
		{
			get { return _source; }
		}

		public override int Count
		{
			get
			{
				this.Verify();
				return _items.Count;
			}
		}

		#endregion // Properties

		#region Methods

		protected override T GetItem(int index)
		{
			this.Verify();
			return _items[index];
		}

		public override int IndexOf(T item)
		{
			this.Verify();
			return _items.IndexOf(item);
		}

		public override IEnumerator<T> GetEnumerator()
		{
			this.Verify();
			return ((IEnumerable<T>)_items.ToArray()).GetEnumerator();
		}

		/// <summary>
		/// Follows a change of the data items (<paramref name="sender"/>; its list manager passes on the changes of a list set later):
		/// the view item of one added or removed data item is added or removed at the same index and the listeners are told so;
		/// any other change, or one of a list the items are not built from, makes the list dirty.
		/// </summary>
		internal void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			bool add = e.Action == NotifyCollectionChangedAction.Add;
			IList changed = add ? e.NewItems : e.OldItems;
			int index = add ? e.NewStartingIndex : e.OldStartingIndex;
			var dataItems = sender as IList;

			if (_isDirty || (!add && e.Action != NotifyCollectionChangedAction.Remove) || changed == null || changed.Count != 1 || index < 0
				|| dataItems == null || dataItems.Count != _items.Count + (add ? 1 : -1)
				|| sender != (_preverifyCallback != null ? _preverifyCallback(this) : _source))
			{
				this.MarkDirty();
				return;
			}

			T item = add ? _itemFactory.CreateViewItem(changed[0]) : _items[index];

			if (item == null)
			{
				this.MarkDirty();
				return;
			}

			if (add)
				_items.Insert(index, item);
			else
				_items.RemoveAt(index);

			var notifier = _hookIntoItems ? item as ISupportPropertyChangeNotifications : null;

			if (notifier != null && add)
				notifier.AddListener(this, true);
			else if (notifier != null)
				notifier.RemoveListener(this);

			_listeners.OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(e.Action, item, index));
		}

		/// <summary>Makes the list build its items again when next read (for its list manager, when the way to read the data items changed).</summary>
		internal void MarkDirty()
		{
			if (!_isDirty)
			{
				_isDirty = true;
				_listeners.OnPropertyValueChanged(this, "IsDirty", null);
			}

			_listeners.OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		private void Verify()
		{
			if (!_isDirty || _isVerifying)
				return;

			_isVerifying = true;
			var newItems = new List<T>();
			try
			{
				IEnumerable dataItems = _preverifyCallback != null ? _preverifyCallback(this) : _source;

				if (dataItems == null)
				{
					// not to be built now: the list reads as empty and stays dirty
					this.ReplaceItems(newItems);
					return;
				}

				foreach (object dataItem in dataItems)
				{
					T viewItem = _itemFactory.CreateViewItem(dataItem);

					if (viewItem != null)
						newItems.Add(viewItem);
				}

				this.ReplaceItems(newItems);
				_isDirty = false;
			}
			finally
			{
				_isVerifying = false;
			}

			_listeners.OnPropertyValueChanged(this, "IsDirty", null);
		}

		private void ReplaceItems(List<T> newItems)
		{
			List<T> oldItems = _items;
			_items = newItems;

			if (!_hookIntoItems)
				return;

			foreach (T item in oldItems)
			{
				var notifier = item as ISupportPropertyChangeNotifications;

				if (notifier != null)
					notifier.RemoveListener(this);
			}

			foreach (T item in newItems)
			{
				var notifier = item as ISupportPropertyChangeNotifications;

				if (notifier != null)
					notifier.AddListener(this, true);
			}
		}

		#endregion // Methods

		#region Interfaces

		public void AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			_listeners.Add(listener, useWeakReference);
		}

		public void RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			_listeners.Remove(listener);
		}

		void ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged(object dataItem, string property, object extraInfo)
		{
			_listeners.OnPropertyValueChanged(dataItem, property, extraInfo);
		}

		#endregion // Interfaces
	}
}
