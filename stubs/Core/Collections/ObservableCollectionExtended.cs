// Stand-in for the maker's core library: an observable collection with update batching, item hooks and property-change listeners. Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Infragistics.Collections
{
	/// <summary>
	/// An <see cref="ObservableCollection{T}"/> that can batch its notifications between <see cref="BeginUpdate"/> and
	/// <see cref="EndUpdate"/>, calls hooks around each added or removed item when <see cref="NotifyItemsChanged"/> is true,
	/// and passes its collection changes and its items' property-change notifications on to its listeners.
	/// </summary>
	public class ObservableCollectionExtended<T> : ObservableCollection<T>, ISupportPropertyChangeNotifications
	{
		#region Member Variables

		private readonly bool _allowNullItems;
		private readonly bool _allowResetEvents;
		private PropertyChangeListenerList _propChangeListeners;
		private int _updateCount;
		private bool _changedWhileUpdating;
		private List<NotifyCollectionChangedEventArgs> _pendingChanges;

		#endregion // Member Variables

		#region Constructor

		public ObservableCollectionExtended()
			: this(true, true)
		{
		}

		/// <param name="allowNullItems">False to refuse null items.</param>
		/// <param name="allowResetEvents">False to never raise a Reset: a batch then replays its changes one by one and Clear removes the items one by one.</param>
		public ObservableCollectionExtended(bool allowNullItems, bool allowResetEvents)
		{
			_allowNullItems = allowNullItems;
			_allowResetEvents = allowResetEvents;
		}

		#endregion // Constructor

		#region Properties

		/// <summary>True between <see cref="BeginUpdate"/> and the matching <see cref="EndUpdate"/>.</summary>
		public bool IsUpdating
		{
			get { return _updateCount > 0; }
		}

		/// <summary>When true, OnItemAdding, OnItemAdded, OnItemRemoving and OnItemRemoved are called for each item.</summary>
		protected virtual bool NotifyItemsChanged
		{
			get { return false; }
		}

		internal PropertyChangeListenerList PropChangeListeners
		{
			get
			{
				if (_propChangeListeners == null)
					_propChangeListeners = new PropertyChangeListenerList();

				return _propChangeListeners;
			}
		}

		#endregion // Properties

		#region Update batching

		public void BeginUpdate()
		{
			_updateCount++;
		}

		public void EndUpdate()
		{
			if (_updateCount == 0)
				throw new InvalidOperationException("EndUpdate was called without a matching BeginUpdate.");

			if (--_updateCount == 0)
				this.OnEndUpdate();
		}

		/// <summary>Called when the outermost update ends; raises what the batch held back.</summary>
		protected virtual void OnEndUpdate()
		{
			if (!_changedWhileUpdating || this.IsUpdating)
				return;

			_changedWhileUpdating = false;
			var pending = _pendingChanges;
			_pendingChanges = null;

			this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));

			if (_allowResetEvents)
				this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			else if (pending != null)
			{
				foreach (var e in pending)
					this.OnCollectionChanged(e);
			}
		}

		#endregion // Update batching

		#region Item hooks

		protected virtual void OnItemAdding(T itemAdded)
		{
		}

		protected virtual void OnItemAdded(T itemAdded)
		{
		}

		protected virtual void OnItemRemoving(T itemRemoved)
		{
		}

		protected virtual void OnItemRemoved(T itemRemoved)
		{
		}

		#endregion // Item hooks

		#region Base class overrides

		protected override void InsertItem(int index, T item)
		{
			this.CheckReentrancy();
			this.InsertCore(index, item);
		}

		protected override void RemoveItem(int index)
		{
			this.CheckReentrancy();
			this.RemoveCore(index);
		}

		protected override void SetItem(int index, T item)
		{
			this.CheckReentrancy();
			this.VerifyItem(item);

			T oldItem = this.Items[index];
			bool notify = this.NotifyItemsChanged;

			if (notify)
			{
				this.OnItemRemoving(oldItem);
				this.OnItemAdding(item);
			}

			this.Items[index] = item;
			this.HookItem(oldItem, false);
			this.HookItem(item, true);

			if (notify)
			{
				this.OnItemRemoved(oldItem);
				this.OnItemAdded(item);
			}

			this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
		}

		protected override void ClearItems()
		{
			this.CheckReentrancy();

			if (!_allowResetEvents)
			{
				for (int i = this.Count - 1; i >= 0; i--)
					this.RemoveCore(i);

				return;
			}

			var oldItems = new List<T>(this.Items);
			bool notify = this.NotifyItemsChanged;

			if (notify)
				oldItems.ForEach(this.OnItemRemoving);

			this.Items.Clear();
			oldItems.ForEach(item => this.HookItem(item, false));

			if (notify)
				oldItems.ForEach(this.OnItemRemoved);

			this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (this.IsUpdating)
			{
				// held back until the update ends
				_changedWhileUpdating = true;

				if (!_allowResetEvents)
				{
					if (_pendingChanges == null)
						_pendingChanges = new List<NotifyCollectionChangedEventArgs>();

					_pendingChanges.Add(e);
				}

				return;
			}

			base.OnCollectionChanged(e);

			if (_propChangeListeners != null)
				_propChangeListeners.OnCollectionChanged(this, e);
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (!this.IsUpdating)
				base.OnPropertyChanged(e);
		}

		#endregion // Base class overrides

		#region Ranges

		public void AddRange(IEnumerable<T> collection)
		{
			this.InsertRange(this.Count, collection);
		}

		/// <summary>Inserts the items at <paramref name="index"/> as one batch.</summary>
		public virtual void InsertRange(int index, IEnumerable<T> collection)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");

			this.CheckReentrancy();
			this.BeginUpdate();
			try
			{
				foreach (T item in new List<T>(collection))
					this.InsertCore(index++, item);
			}
			finally
			{
				this.EndUpdate();
			}
		}

		/// <summary>Removes <paramref name="count"/> items starting at <paramref name="index"/> as one batch.</summary>
		public virtual void RemoveRange(int index, int count)
		{
			if (index < 0 || count < 0 || index + count > this.Count)
				throw new ArgumentOutOfRangeException("index");

			this.CheckReentrancy();
			this.BeginUpdate();
			try
			{
				for (int i = index + count - 1; i >= index; i--)
					this.RemoveCore(i);
			}
			finally
			{
				this.EndUpdate();
			}
		}

		#endregion // Ranges

		#region Private Methods

		private void InsertCore(int index, T item)
		{
			this.VerifyItem(item);

			if (this.NotifyItemsChanged)
				this.OnItemAdding(item);

			this.Items.Insert(index, item);
			this.HookItem(item, true);

			if (this.NotifyItemsChanged)
				this.OnItemAdded(item);

			this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		private void RemoveCore(int index)
		{
			T item = this.Items[index];

			if (this.NotifyItemsChanged)
				this.OnItemRemoving(item);

			this.Items.RemoveAt(index);
			this.HookItem(item, false);

			if (this.NotifyItemsChanged)
				this.OnItemRemoved(item);

			this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
		}

		private void VerifyItem(T item)
		{
			if (!_allowNullItems && item == null)
				throw new ArgumentNullException("item");
		}

		private void HookItem(T item, bool hook)
		{
			var notifier = item as ISupportPropertyChangeNotifications;

			if (notifier == null)
				return;

			if (hook)
				notifier.AddListener(this.PropChangeListeners, false);
			else
				notifier.RemoveListener(this.PropChangeListeners);
		}

		#endregion // Private Methods

		#region ISupportPropertyChangeNotifications

		void ITypedSupportPropertyChangeNotifications<object, string>.AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			this.PropChangeListeners.Add(listener, useWeakReference);
		}

		void ITypedSupportPropertyChangeNotifications<object, string>.RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			this.PropChangeListeners.Remove(listener);
		}

		#endregion // ISupportPropertyChangeNotifications
	}
}
