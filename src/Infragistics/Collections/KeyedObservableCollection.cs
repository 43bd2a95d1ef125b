using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Collections;

namespace Infragistics.Collections
{
    #region KeyedObservableCollection<TItem, TKey> Class

    /// <summary>
    /// A generic <see cref="ObservableCollection{T}"/> class that also allows access by a key value to its members.
    /// </summary>
    /// <typeparam name="TItem">The type of the members of the collection.</typeparam>
    /// <typeparam name="TKey">The type of key by which the members may be accessed.</typeparam>
    public class KeyedObservableCollection<TItem, TKey> : ObservableCollection<TItem>, ISupportPropertyChangeNotifications, ITypedSupportPropertyChangeNotifications<object, string>, IKeyedList<TItem, TKey>
        where TItem : class
    {
        #region Member Variables

        private PropertyChangeListenerList _propChangeListeners;
        private IEnumerable<TKey> _disallowedKeys;
        private Func<TItem, TKey> _getKeyMethod;
        private string _keyPropertyName;
        private IEqualityComparer<TKey> _comparer;
        private PropertyChangedEventHandler _itemPropChangeHandler;
        private Dictionary<TKey, TItem> _keyTable;
		#endregion //Member Variables

		#region Constructor
		/// <summary>
		/// Creates a new instance of the <see cref="KeyedObservableCollection"/> class.
		/// </summary>
		/// <param name="keyPropertyName">The name of the property on items in the collection that returns a unique value by which the item is located in the collection.</param>
		/// <param name="getKeyMethod">An optional method that can be used to get the key for an item. If this is not specified then reflection will be used to expose a property that defines the key.</param>
		/// <param name="disallowedKeys">An optional collection of one or more key values that items cannot have.</param>
		/// <param name="comparer">An optional <see cref="IEqualityComparer{TKey}"/> used to compare key values that determines how keys will be looked up in the collection.</param>
		public KeyedObservableCollection(string keyPropertyName, Func<TItem, TKey> getKeyMethod = null, IEnumerable<TKey> disallowedKeys = null, IEqualityComparer<TKey> comparer = null)           
            : base()
        {
            CoreUtilities.ValidateNotNull(keyPropertyName, "keyPropertyName");

            if (getKeyMethod == null)
			{
				GetSetHelper<TItem, TKey> helper = GetSetHelper.Get<TItem, TKey>(keyPropertyName);
				getKeyMethod = helper.Getter;
			}

			_getKeyMethod = getKeyMethod;
            _keyPropertyName = keyPropertyName;
            _comparer = comparer ?? EqualityComparer<TKey>.Default;
            _disallowedKeys = disallowedKeys;

            _keyTable = new Dictionary<TKey, TItem>(_comparer);

			_propChangeListeners = new PropertyChangeListenerList();

			if (typeof(ISupportPropertyChangeNotifications).IsAssignableFrom(typeof(TItem)))
			{
				_propChangeListeners.Add(new PropertyChangeListener<KeyedObservableCollection<TItem, TKey>>(this, OnSubObjectPropertyChanged, true), false);
			}
			else if (typeof(INotifyPropertyChanged).IsAssignableFrom(typeof(TItem)))
			{
				_itemPropChangeHandler = new PropertyChangedEventHandler(OnItemPropertyChanged);
			}
        }

        #endregion //Constructor

        #region Base class overrides

        /// <summary>
        /// Removes all of the items from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (TItem item in this)
                this.OnItemRemoving(item);

            base.ClearItems();
        }

        /// <summary>
        /// Inserts an item at the specified index in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which the item should be inserted.</param>
        /// <param name="item">The item to add.</param>
        protected override void InsertItem(int index, TItem item)
        {
            this.VerifyCanAddItem(item);
            this.OnItemAdding(item);

            base.InsertItem(index, item);
        }

        /// <summary>
        /// Occurs after the CollectionChanged event has been fired.
        /// </summary>
        /// <param name="e">An instance of <see cref="NotifyCollectionChangedEventArgs"/> describing the change in the collection since the event was last fired.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            if (_propChangeListeners != null)
                _propChangeListeners.OnCollectionChanged(this, e);
        }

        /// <summary>
        /// Occurs after the PropertyChanged event has been fired.
        /// </summary>
        /// <param name="e">An instance of <see cref="PropertyChangedEventArgs"/> that describes the property that was changed.</param>
		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// SetItem should notify that the indexer is changed when an item is replaced in the collection, but this was not working prior
			// to .NET 4.0. It does work in .NET 4.0, but we should handle it here as well just for consistency in our implementation.
			if (_propChangeListeners != null)
				_propChangeListeners.OnPropertyValueChanged(this, e.PropertyName, null);
		}

		/// <summary>
        /// Removes the item at the specified index in the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        protected override void RemoveItem(int index)
        {
            this.OnItemRemoving(this[index]);
            base.RemoveItem(index);
        }

        /// <summary>
        /// Replaces the item at the specified index with a new item in the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the item to replace.</param>
        /// <param name="item">The new value for the item at the specified index.</param>
        protected override void SetItem(int index, TItem item)
        {
			if (index < 0 || index >= this.Count)
                throw new ArgumentOutOfRangeException();

			TItem itemCur = base[index];

            this.VerifyCanAddItem(item, itemCur);

            this.OnItemRemoving(itemCur);
            this.OnItemAdding(item);

            base.SetItem(index, item);
		}

        /// <summary>
        /// Gets the item in the collection with the specified key.
        /// </summary>
        /// <param name="key">The key of the member to locate.</param>
        /// <returns>The item with the specified key if it is found in the collection.</returns>
        /// <exception cref="KeyNotFoundException">If the specified key is null or is not found in the collection.</exception>
        public TItem this[TKey key]
        {
            get
            {
                TItem item;
				if (this.TryGetItem(key, out item))
				{
					return item;
				}
				else
				{
					// A string key that is not found may still be an index value,
					// so fall back on the index if it can be parsed.
					int index;
					if (key is string && int.TryParse(key as string, out index) && index >= 0 && index < this.Count)
						return this[index];

					throw new KeyNotFoundException();
				}
            }
        }

        #endregion //Base class overrides

        #region Properties

        #region PropChangeListeners

        /// <summary>
        /// Returns the <see cref="PropertyChangeListenerList"/> used for listening to the collection.
        /// </summary>
        internal PropertyChangeListenerList PropChangeListeners
		{
			get { return _propChangeListeners; }
		}

        #endregion //PropChangeListeners

        #endregion //Properties

        #region Methods

        #region ContainsKey

        /// <summary>
        /// Determines whether the collection contains an item with the specified key value.
        /// </summary>
        /// <param name="key">The key to locate in the collection.</param>
        /// <returns>True if the collection contains an item with the specified key, false otherwise.</returns>
        public bool ContainsKey(TKey key)
        {
            return key != null && _keyTable.ContainsKey(key);
        }

        #endregion //ContainsKey

        #region IndexOfKey

        /// <summary>
        /// Returns the zero-based index of the member with the specified key or -1 if the specified key is not found in the collection.
        /// </summary>
        /// <param name="key">The key to locate in the collection.</param>
        /// <returns>The index of the member with the specified key or -1 if the specified key is not found in the collection..</returns>
        public int IndexOfKey(TKey key)
        {
            TItem item;
            if (TryGetItem(key, out item))
				return this.IndexOf(item);

            return -1;
        }

        #endregion //IndexOfKey

        #region TryGetItem

        /// <summary>
        /// Tries to get the item from the collection with the specified key.
        /// </summary>
        /// <param name="key">The key of the member to locate.</param>
        /// <param name="item">This is set to the member in the collection with the specified key or null if the specified key is not found in the collection.</param>
        /// <returns>True if the item was found and the key is not null, false otherwise.</returns>
        public bool TryGetItem(TKey key, out TItem item)
        {
            if (key != null)
                return _keyTable.TryGetValue(key, out item);

            item = null;
            return false;
        }

        #endregion //TryGetItem

        #region OnItemAdding

        private void OnItemAdding(TItem item)
        {
            if (_itemPropChangeHandler != null)
			{
				((INotifyPropertyChanged)item).PropertyChanged += _itemPropChangeHandler;
			}
			else if (item is ISupportPropertyChangeNotifications)
			{
				((ISupportPropertyChangeNotifications)item).AddListener(_propChangeListeners, false);
			}

			TKey key = _getKeyMethod(item);
            if (key != null)
                _keyTable[key] = item;
        }

        #endregion //OnItemAdding

        #region OnItemPropertyChanged

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _keyPropertyName)
            {
                TItem item = sender as TItem;
                this.OnKeyChanged(item);
            }
        }

        #endregion //OnItemPropertyChanged

        #region OnItemRemoving

        private void OnItemRemoving(TItem item)
        {
            if (_itemPropChangeHandler != null)
			{
				((INotifyPropertyChanged)item).PropertyChanged -= _itemPropChangeHandler;
			}
			else if (item is ISupportPropertyChangeNotifications)
			{
				((ISupportPropertyChangeNotifications)item).RemoveListener(_propChangeListeners);
			}

			TKey key = _getKeyMethod(item);
            if (key != null)
                _keyTable.Remove(key);
        }

        #endregion //OnItemRemoving

        #region OnKeyChanged

        private void OnKeyChanged(TItem item)
        {
            this.VerifyCanAddItem(item, item);

            TKey key = _getKeyMethod(item);

            if (key == null || !_keyTable.ContainsKey(key))
			{
				foreach (var kvp in _keyTable)
				{
					if (object.ReferenceEquals(kvp.Value, item))
					{
						_keyTable.Remove(kvp.Key);
						break;
					}
				}

				if (key != null)
					_keyTable.Add(key, item);
			}
        }

        private static void OnSubObjectPropertyChanged(KeyedObservableCollection<TItem, TKey> group, object sender, string propName, object extraInfo)
		{
			if (sender is TItem)
			{
				if (String.IsNullOrEmpty(propName) || propName == group._keyPropertyName)
				{
					TItem item = sender as TItem;

					if (group.Contains(item))
						group.OnKeyChanged(item);
				}
			}
        }

        #endregion //OnKeyChanged	

        #region VerifyCanAddItem

        private void VerifyCanAddItem(TItem item, TItem itemToSkip = null)
        {
            CoreUtilities.ValidateNotNull(item);

            TKey key = _getKeyMethod(item);

            if (key == null)
                return;

            // disallow some values as keys
            if (_disallowedKeys != null && _disallowedKeys.Contains(key, _comparer))
                throw new InvalidOperationException("The key cannot be one of the built-in reserved keys.");

            TItem originalItem;
			if (_keyTable.TryGetValue(key, out originalItem) && !object.ReferenceEquals(originalItem, itemToSkip))
				throw new InvalidOperationException(String.Format("The specified item '{0}' has the same key '{1}' as an existing item '{2}'.", item, key, originalItem));
        }

		#endregion //VerifyCanAddItem

		#endregion //Methods

		#region ITypedSupportPropertyChangeNotifications<object,string> Members

		void ITypedSupportPropertyChangeNotifications<object, string>.AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			this.PropChangeListeners.Add(listener, useWeakReference);
		}

		void ITypedSupportPropertyChangeNotifications<object, string>.RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			this.PropChangeListeners.Remove(listener);
		}

		#endregion //ITypedSupportPropertyChangeNotifications<object,string> Members
	}

	#endregion // KeyedObservableCollection<TKey,TItem> Class

	#region ReadOnlyKeyedObservableCollection<TItem, TKey> Class

	/// <summary>
	/// A generic <see cref="ReadOnlyObservableCollection{T}"/> class that also allows access by a key value to its members.
	/// </summary>
	/// <typeparam name="TItem">The type of the members of the collection.</typeparam>
	/// <typeparam name="TKey">The type of key by which the members may be accessed.</typeparam>
	public class ReadOnlyKeyedObservableCollection<TItem, TKey> : ReadOnlyObservableCollection<TItem>, ISupportPropertyChangeNotifications, ITypedSupportPropertyChangeNotifications<object, string>, IKeyedList<TItem, TKey>
		where TItem : class, INotifyPropertyChanged
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ReadOnlyKeyedObservableCollection&lt;TItem, TKey&gt;"/> class.
		/// </summary>
		/// <param name="list">The underlying collection.</param>
		public ReadOnlyKeyedObservableCollection(KeyedObservableCollection<TItem, TKey> list)
			: base(list)
		{
		}

		#endregion // Constructor

		#region Properties

		#region Indexer

		/// <summary>
		/// Gets the item in the collection with the specified key.
		/// </summary>
		/// <param name="key">The key of the member to locate.</param>
		/// <returns>The item with the specified key if it is found in the collection.</returns>
		public TItem this[TKey key]
		{
			get { return this.KeyedCollection[key]; }
		}

		#endregion // Indexer 

		#region KeyedCollection

		private KeyedObservableCollection<TItem, TKey> KeyedCollection { get { return this.Items as KeyedObservableCollection<TItem, TKey>; } }

		#endregion // KeyedCollection

		#endregion // Properties

		#region Methods

		#region ContainsKey

		/// <summary>
		/// Determines whether the collection contains an item with the specified key value.
		/// </summary>
		/// <param name="key">The key to locate in the collection.</param>
		/// <returns>True if the collection contains an item with the specified key, false otherwise.</returns>
		public bool ContainsKey(TKey key)
		{
			return this.KeyedCollection.ContainsKey(key);
		}

		#endregion //ContainsKey

		#region IndexOfKey

		/// <summary>
		/// Returns the zero-based index of the member with the specified key or -1 if the specified key is not found in the collection.
		/// </summary>
		/// <param name="key">The key to locate in the collection.</param>
		/// <returns>The index of the member with the specified key or -1 if the specified key is not found in the collection..</returns>
		public int IndexOfKey(TKey key)
		{
			return this.KeyedCollection.IndexOfKey(key);
		}

		#endregion //IndexOfKey

		#region TryGetItem

		/// <summary>
		/// Tries to get the item from the collection with the specified key.
		/// </summary>
		/// <param name="key">The key of the member to locate.</param>
		/// <param name="item">This is set to the member in the collection with the specified key or null if the specified key is not found in the collection.</param>
		/// <returns>True if the item was found and the key is not null, false otherwise.</returns>
		public bool TryGetItem(TKey key, out TItem item)
		{
			return this.KeyedCollection.TryGetItem(key, out item);
		}

		#endregion //TryGetItem

		#endregion // Methods

		#region ITypedSupportPropertyChangeNotifications<object,string> Members

		void ITypedSupportPropertyChangeNotifications<object, string>.AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			this.KeyedCollection.PropChangeListeners.Add(listener, useWeakReference);
		}

		void ITypedSupportPropertyChangeNotifications<object, string>.RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			this.KeyedCollection.PropChangeListeners.Remove(listener);
		}

		#endregion //ITypedSupportPropertyChangeNotifications<object,string> Members

		#region IKeyedList<TItem,TKey> Members

		TItem IKeyedList<TItem, TKey>.this[int index]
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

		void IKeyedList<TItem, TKey>.Clear()
		{
			CoreUtilities.RaiseReadOnlyCollectionException();
		}

		#endregion // IKeyedList<TItem,TKey> Members
	}

	#endregion // ReadOnlyKeyedObservableCollection<TItem, TKey> Class
}
