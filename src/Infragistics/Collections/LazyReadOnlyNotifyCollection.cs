/*
 * Presents a read-only list whose contents a derived class rebuilds only when they are next read
 * after being marked dirty. Every read (indexer, Count, Contains, IndexOf, CopyTo and enumeration)
 * first calls VerifyList. VerifyList clears the dirty flag and passes the backing list to the
 * abstract VerifyList(IList<T>) to be brought up to date. DirtyCollection marks the list stale and
 * bumps a version number, so that open enumerators fail. It then sends a Reset plus Count and
 * Item[] change notices, both through the standard events and through the registered
 * property-change listeners. Every member that would change the list instead calls the read-only
 * exception helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;


namespace Infragistics.Collections
{
	internal abstract class LazyReadOnlyNotifyCollection<T> : IList<T>, IList, INotifyCollectionChanged, INotifyPropertyChanged, ITypedSupportPropertyChangeNotifications<object, string>
	{
		/// <summary>
		/// A Reset notice carries no items or indexes, so one shared instance serves every
		/// collection and every reset.
		/// </summary>
		private static readonly NotifyCollectionChangedEventArgs ResetArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

		private PropertyChangedEventHandler _propertyChangedHandler;
		private NotifyCollectionChangedEventHandler _collectionChangedHandler;

		/// <summary>
		/// Starts dirty so that the first read of any kind triggers the first build.
		/// </summary>
		private bool _isDirty = true;
		private List<T> _items;
		/// <summary>
		/// Only DirtyCollection changes this value; each enumerator records it when created and
		/// compares against it on every MoveNext and Reset.
		/// </summary>
		private int _version;

		/// <summary>
		/// Listeners that receive every collection and property notice via NotifyListeners, in
		/// addition to the CollectionChanged and PropertyChanged events.
		/// </summary>
		private PropertyChangeListenerList _propChangeListeners;

		protected LazyReadOnlyNotifyCollection()
        {
			_propChangeListeners = new PropertyChangeListenerList();
            _items = new List<T>();
        }

		public T this[int index]
		{
			get
			{
				// Rebuilds first if dirty; an out-of-range index then throws from the backing
				// List<T>.
				VerifyList();
				return _items[index];
			}
		}

		/// <summary>
		/// Returns the backing list without calling VerifyList, so its contents may be out of date
		/// while IsDirty is true.
		/// </summary>
		protected IList<T> Items
		{
			get { return _items; }
		}

		protected bool IsDirty
		{
			get { return this._isDirty; }
		}

		internal void NotifyListeners(object sender, string property, object extraInfo)
		{
			OnSubObjectPropertyChanged(sender, property, extraInfo);
		}

		/// <summary>
		/// Every notice raised by OnCollectionChanged and OnPropertyChanged passes through here, so
		/// an override sees them all.
		/// </summary>
		internal virtual void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
		{
			if (_propChangeListeners != null)
				ListenerList.RaisePropertyChanged(_propChangeListeners, sender, property, extraInfo);
		}

		/// <summary>
		/// The order matters: the version changes before the notices go out, so a handler that
		/// still holds an old enumerator gets an exception instead of stale items. The list itself
		/// is not rebuilt here; the first read after the notice does that.
		/// </summary>
		protected virtual void DirtyCollection()
		{
			this._version++;
			this._isDirty = true;
			this.NotifyReset();
		}

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			// Don't use an event delegate, since that would require a lock and we don't need a lock. We can just 
			// read the handler in a local variable instead.
			NotifyCollectionChangedEventHandler handler = this._collectionChangedHandler;

			if (handler != null)
			{
				handler(this, e);
			}

			// Listeners get the action name as the property, for example "Reset", with the full
			// event args as extra information.
			this.NotifyListeners(this, e.Action.ToString(), e);
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Don't use an event delegate, since that would require a lock and we don't need a lock. We can just 
			// read the handler in a local variable instead.
			PropertyChangedEventHandler handler = this._propertyChangedHandler;

			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}

			// Listeners get the property name with no extra information.
			this.NotifyListeners(this, propertyName, null);
		}

		/// <summary>
		/// "Count" and "Item[]" are the names WPF data binding watches for a collection's size and
		/// indexer, so bound views refresh.
		/// </summary>
		protected void NotifyReset()
		{
			this.OnCollectionChanged(ResetArgs);
			this.OnPropertyChanged("Count");
			this.OnPropertyChanged("Item[]");
		}

		protected void VerifyList()
		{
			// The flag is cleared before the rebuild, so reads made by the derived rebuild (Count,
			// the indexer) do not start another rebuild. If the rebuild throws, the collection
			// stays marked clean with whatever the list then holds.
			if (this._isDirty == true)
			{
				this._isDirty = false;
				this.VerifyList(this._items);
			}
		}

		/// <summary>
		/// Receives the backing list as it stands, without clearing it first; the implementation
		/// must make its contents current itself.
		/// </summary>
		protected abstract void VerifyList(IList<T> list);

		#region Enumerator

		/// <summary>
		/// Walks the list by index through the collection's public indexer and fails as soon as the
		/// collection has been dirtied since the enumerator was created.
		/// </summary>
		private class Enumerator : IEnumerator<T>
		{
			private LazyReadOnlyNotifyCollection<T> _collection;
			private int _version;
			private T _current;
			private int _index;

			#region Constructor

			internal Enumerator(LazyReadOnlyNotifyCollection<T> collection)
			{
				this._collection = collection;
				// Builds the list before recording the version; VerifyList does not change the
				// version, so the enumerator starts valid.
				this._collection.VerifyList();
				this._version = collection._version;
				Reset();
			}

			#endregion //Constructor

			#region Methods

			/// <summary>
			/// Compares against the collection's live version; any DirtyCollection call made after
			/// the constructor makes this throw.
			/// </summary>
			private void ThrowIfVersionChanged()
			{
				if (this._version != this._collection._version)
					throw new InvalidOperationException();
			}

			#endregion //Methods

			#region IEnumerator Members
			
			#region Current

			public T Current
			{
				get { return this._current; }
			}

			#endregion //Current

			#endregion //IEnumerator Members

			#region IDisposable Members

			public void Dispose() { }

			#endregion //IDisposable Members

			#region IEnumerator Members

			object IEnumerator.Current
			{
				get { return this._current; }
			}

			public bool MoveNext()
			{
				this.ThrowIfVersionChanged();

				// The version is checked before Count is read, so a dirty collection never gets
				// silently rebuilt in the middle of an enumeration.
				if (this._index < this._collection.Count)
				{
					this._current = this._collection[this._index];
					this._index++;
					return true;
				}

				// Pins the index at the end so further MoveNext calls keep returning false with
				// Current reset to the default value.
				this._index = this._collection.Count;
				this._current = default(T);
				return false;
			}

			/// <summary>
			/// Reset throws too once the collection has been dirtied, so an enumerator cannot be
			/// reused across a rebuild.
			/// </summary>
			public void Reset()
			{
				this.ThrowIfVersionChanged();
				this._index = 0;
				this._current = default(T);
			}
			#endregion //IEnumerator Members
		}
		#endregion //Enumerator

		#region IEnumerable<T> Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new LazyReadOnlyNotifyCollection<T>.Enumerator(this);
		}

		#endregion

		#region IEnumerator<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			return new LazyReadOnlyNotifyCollection<T>.Enumerator(this);
		}

		#endregion //IEnumerator<T> Members

        #region CollectionChanged

        /// <summary>
        /// Occurs when an item is added to or removed from the collection, or when the entire collection is refreshed
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                NotifyCollectionChangedEventHandler initialValue, comparand;
                // Lock-free subscribe: builds the combined delegate and retries until
                // CompareExchange confirms that no other thread replaced the handler in between.
                do
                {
                    initialValue = this._collectionChangedHandler;
                    NotifyCollectionChangedEventHandler newValue = (NotifyCollectionChangedEventHandler)Delegate.Combine(comparand = initialValue, value);
                    initialValue = System.Threading.Interlocked.CompareExchange(ref this._collectionChangedHandler, newValue, comparand);
                } while (initialValue != comparand);
            }
            remove
            {
                NotifyCollectionChangedEventHandler initialValue, comparand;
                // Same retry loop for unsubscribing; removing a handler that was never added
                // leaves the delegate unchanged.
                do
                {
                    initialValue = this._collectionChangedHandler;
                    NotifyCollectionChangedEventHandler newValue = (NotifyCollectionChangedEventHandler)Delegate.Remove(comparand = initialValue, value);
                    initialValue = System.Threading.Interlocked.CompareExchange(ref this._collectionChangedHandler, newValue, comparand);
                } while (initialValue != comparand);
            }
        }

        #endregion //CollectionChanged

		#region PropertyChangedEventHandler

		/// <summary>
		/// Unlike CollectionChanged, this event combines delegates with a plain assignment and no
		/// compare-exchange loop.
		/// </summary>
		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			add { this._propertyChangedHandler = Delegate.Combine(this._propertyChangedHandler, value) as PropertyChangedEventHandler; }
			remove { this._propertyChangedHandler = Delegate.Remove(this._propertyChangedHandler, value) as PropertyChangedEventHandler; }
		}

		void ITypedSupportPropertyChangeNotifications<object, string>.AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			// The weak-reference choice is passed to the listener list with the listener.
			_propChangeListeners.Add(listener, useWeakReference);
		}

		void ITypedSupportPropertyChangeNotifications<object, string>.RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			_propChangeListeners.Remove(listener);
		}

		#endregion //PropertyChangedEventHandler

		#region ICollection<T> Members

		void ICollection<T>.Add(T item)
		{
			// Every mutating member of both list interfaces raises the read-only exception.
			CoreUtilities.RaiseReadOnlyCollectionException();
		}

		void ICollection<T>.Clear()
		{
			CoreUtilities.RaiseReadOnlyCollectionException();
		}

		public bool Contains(T item)
		{
			this.VerifyList();
			return _items.Contains(item);
		}

		void ICollection<T>.CopyTo(T[] array, int arrayIndex)
		{
			this.VerifyList();
			_items.CopyTo(array, arrayIndex);
		}

		public virtual int Count
		{
			get
			{
				this.VerifyList();
				return _items.Count;
			}
		}

		/// <summary>
		/// Both IsReadOnly properties report true, consistent with the throwing mutators.
		/// </summary>
		bool ICollection<T>.IsReadOnly
		{
			get { return true; }
		}

		bool ICollection<T>.Remove(T item)
		{
			CoreUtilities.RaiseReadOnlyCollectionException();
			return false;
		}

		#endregion //ICollection<T> Members

		#region IList<T> Members

		public int IndexOf(T item)
		{
			this.VerifyList();
			return _items.IndexOf(item);
		}

		void IList<T>.Insert(int index, T item)
		{
			CoreUtilities.RaiseReadOnlyCollectionException();
		}

		void IList<T>.RemoveAt(int index)
		{
			CoreUtilities.RaiseReadOnlyCollectionException();
		}

		T IList<T>.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				CoreUtilities.RaiseReadOnlyCollectionException();
			}
		}

		#endregion //IList<T> Members

		#region ICollection Members

		void ICollection.CopyTo(Array array, int index)
		{
			this.VerifyList();
			((ICollection)_items).CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			// The backing list doubles as the sync root; IsSynchronized reports false, so nothing
			// here locks on it.
			get { return this._items; }
		}

		#endregion //ICollection Members

		#region IList Members

		int IList.Add(object value)
		{
			CoreUtilities.RaiseReadOnlyCollectionException();
			return -1;
		}

		void IList.Clear()
		{
			CoreUtilities.RaiseReadOnlyCollectionException();
		}

		bool IList.Contains(object value)
		{
			this.VerifyList();
			return ((IList)_items).Contains(value);
		}

		int IList.IndexOf(object value)
		{
			this.VerifyList();
			return ((IList)_items).IndexOf(value);
		}

		void IList.Insert(int index, object value)
		{
			CoreUtilities.RaiseReadOnlyCollectionException();
		}

		/// <summary>
		/// Reports false because a rebuild can change the number of items, even though callers
		/// themselves cannot add or remove.
		/// </summary>
		bool IList.IsFixedSize
		{
			get { return false; }
		}

		bool IList.IsReadOnly
		{
			get { return true; }
		}

		void IList.Remove(object value)
		{
			CoreUtilities.RaiseReadOnlyCollectionException();
		}

		void IList.RemoveAt(int index)
		{
			CoreUtilities.RaiseReadOnlyCollectionException();
		}

		object IList.this[int index]
		{
			get { return this[index]; }
			set { CoreUtilities.RaiseReadOnlyCollectionException(); }
		}

		#endregion //IList Members
	}
}
