/*
 * Connects data lists of project views, resources, calendars and tasks to the scheduling objects
 * that show them. ProjectViewListManager builds a keyed view list whose items come from a
 * DelegateViewItemManager, and KeyedViewList adds key lookup either by a linear scan or through a
 * sorted index. EditableViewListHelper keeps a destination collection in step with a view list in
 * both directions. Two counters stop each direction from echoing the other. The resource and
 * calendar collections send their adding and removing hooks through that helper.
 * ProjectTaskItemManager creates task view items and refreshes its mapping flags when the list
 * manager's field accessors change.
 */
using System;
using System.Collections.Generic;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Manages the view data list; the base constructor gets the view storage info and a lambda
	/// that reads each item's DataItem.
	/// </summary>
	internal class ProjectViewListManager : ProjectListManager<ProjectView, ProjectViewProperty>
	{
		readonly ListBackedProjectViewProvider _provider;

		internal ProjectViewListManager(ListBackedProjectViewProvider provider)
			: base(ProjectView.StorageProps.Info.Instance, ii => ii.DataItem)
		{
			this._provider = provider;
		}

		internal override bool AutoHookIntoDataItemPropChanged
		{
			get { return true; }
		}

		internal override ProjectViewProperty[] MinimumRequiredFields
		{
			// A new array is built on every read, so no caller can change an instance another
			// caller holds.
			get { return new[] { ProjectViewProperty.Key, ProjectViewProperty.TableKey }; }
		}

		#region ProjectViewListManager Members

		protected override void CreateItemsCollection(ref Collections.ViewList<ProjectView> collection)
		{
			// Views are keyed by Key, and Project.KeyCollectionComparer serves as both the
			// equality comparer and the index comparer. Because useIndexForKeyLookup is true,
			// TryGetItem and ContainsKey go through the sorted index rather than a linear scan,
			// while IndexOfKey still scans.
			collection = new KeyedViewList<ProjectView, string>(
				// Source
				this.List,
				// View item factory
				this.ViewItemFactory,
				// keyGetter,
				view => view.Key,
				// keyEqualityComparer
				Project.KeyCollectionComparer,
				// useIndexForKeyLookup
				true,
				// keyComparerForIndex
				Project.KeyCollectionComparer,
				// hookIntoItems
				true,
				// preverifyCallback
				this.OnPreVerifyViewList);
		}

		/// <summary>
		/// Because both id token delegates are supplied, DelegateViewItemManager keeps tokens in
		/// each view's DataItem through a DelegatePropertyStore instead of a dictionary.
		/// </summary>
		protected override IViewItemFactory<ProjectView> CreateViewItemFactory(IFieldValueAccessor idField)
		{
			return new DelegateViewItemManager<ProjectView>(
				// propertyStorage
				this.PropertyStorage,
				// IdField
				idField,
				// dataListEventListener
				this.ListEventListener,
				// raisePropertyChangedCallback
				ProjectView.StorageProps.Info.RaisePropertyChangedEvent,
				// initializeStorageCallback
				(i, s) =>
				{
					// Storage is initialized only when the cached flag is false; otherwise the new
					// view item is left as allocated.
					if (!this._cachedIsListViewItemsList)
						i.InitializeStorage(s);
				},
				// idTokenGetter
				i => ProjectView.StorageProps.Info.GetDataItemInternal(i) as ViewItemManager<ProjectView>.IdToken,
				// idTokenSetter
				(i, v) => i.DataItem = v);
		}

		#endregion ProjectViewListManager Members
	}

	/// <summary>
	/// View list that finds items by a key computed on demand through the key getter; keys are not
	/// cached outside the optional index.
	/// </summary>
	internal class KeyedViewList<TItem, TKey> : Collections.ViewList<TItem>, Collections.IKeyedList<TItem, TKey>
		where TItem : class
	{
		private Func<TItem, TKey> _keyGetter;
		private Index<TItem, TKey> _index;
		private IEqualityComparer<TKey> _keyEqualityComparer;

		public KeyedViewList(
			// source
			System.Collections.IEnumerable source,
			// item factory
			IViewItemFactory<TItem> itemFactory,
			// key getter
			Func<TItem, TKey> keyGetter,
			// key equality comparer
			IEqualityComparer<TKey> keyEqualityComparer = null,
			// use index for key lookup
			bool useIndexForKeyLookup = false,
			// key comparer for key/value index
			IComparer<TKey> keyComparerForIndex = null,
			// hook into item property events
			bool hookIntoItems = true,
			// pre-verify callback
			Func<Collections.ViewList<TItem>, System.Collections.IEnumerable> preverifyCallback = null)
			: base(source, itemFactory, hookIntoItems, preverifyCallback)
		{
			CoreUtilities.ValidateNotNull(keyGetter);
			this._keyGetter = keyGetter;
			// A null equality comparer falls back to the default comparer for TKey.
			this._keyEqualityComparer = keyEqualityComparer ?? EqualityComparer<TKey>.Default;

			// The index is built only on request and is ordered by keyComparerForIndex, or by the
			// default Comparer when that is null. It reads keys through the _keyGetter field.
			this._index = useIndexForKeyLookup
				? new Index<TItem, TKey>(this,
					i => this._keyGetter(i),
					keyComparerForIndex ?? Comparer<TKey>.Default)
				: null;
		}

		public TItem this[TKey key]
		{
			get
			{
				TItem result;
				this.TryGetItem(key, out result);

				// TItem is a reference type, so a null result from TryGetItem means no match, and
				// the indexer throws instead of returning null.
				if (result == null)
					throw new ArgumentException(string.Format("Invalid key {0}", key));

				return result;
			}
		}

		public bool ContainsKey(TKey key)
		{
			// Without an index this is an O(n) scan using the equality comparer. With one, the
			// index's ordering comparer decides the match.
			return this._index == null
				? this.IndexOfKey(key) >= 0
				: null != this._index.GetAnyMatchingItem(key);
		}

		public int IndexOfKey(TKey key)
		{
			// Scans in list order and returns the first position whose key is equal, so for keys
			// a, b, a a lookup of a gives 0. An empty list or a key with no match gives -1.
			for (int i = 0, count = this.Count; i < count; i++)
			{
				TItem item = this[i];
				if (this._keyEqualityComparer.Equals(key, _keyGetter(item)))
					return i;
			}

			return -1;
		}

		public bool TryGetItem(TKey key, out TItem item)
		{
			if (this._index != null)
			{
				// With duplicate keys the index may return any of the matching items, not
				// necessarily the first by position.
				item = this._index.GetAnyMatchingItem(key);
				return null != item;
			}

			int index = this.IndexOfKey(key);
			if (index >= 0)
			{
				item = this[index];
				return true;
			}

			item = default(TItem);
			return false;
		}

		/// <summary>
		/// Casting to ICollection&lt;TItem&gt; routes the keyed-list Clear to the list's own
		/// collection clearing.
		/// </summary>
		void Collections.IKeyedList<TItem, TKey>.Clear()
		{
			((ICollection<TItem>)this).Clear();
		}
	}

	/// <summary>
	/// Links an edit list, its view list and a destination list so that edits on the destination
	/// reach the source, and view list changes are replayed onto the destination.
	/// </summary>
	internal class EditableViewListHelper<T> :
		IPropertyChangeListener,
		ITypedPropertyChangeListener<object, string>
		where T : class
	{
		internal readonly IEditList<T> _editList;
		internal readonly Collections.ViewList<T> _viewList;
		private readonly IList<T> _dest;
		/// <summary>
		/// Above zero while SyncDestHelper writes to the destination. The destination's hooks then
		/// call AddHelper or RemoveHelper, and those calls return at once so replayed changes are
		/// not pushed back into the source.
		/// </summary>
		private int _modifyingDest;
		/// <summary>
		/// Above zero while an add or remove is pushed into the edit list. The view list
		/// notifications this causes are ignored because the change began in the destination.
		/// </summary>
		private int _modifyingSource;

		internal EditableViewListHelper(IEditList<T> editList, Collections.ViewList<T> viewList, IList<T> dest)
		{
			this._editList = editList;
			PropertyChangeListenerList.ManageListenerHelper(ref this._viewList, viewList, this, true);
			this._dest = dest;
		}

		#region EditableViewListHelper Members

		internal DataErrorInfo AddHelper(T item)
		{
			// Null here means no error: the call is an echo of SyncDestHelper writing to the
			// destination.
			if (this._modifyingDest > 0)
				return null;

			if (!this._editList.AllowAdd)
			{
				// A null SourceItems gets its own message so the caller learns that no items
				// source was set, rather than that the source refuses additions.
				if (this._viewList.SourceItems == null)
					throw new InvalidOperationException("Corresponding ItemsSource is null. You must set the corresponding ItemsSource property to a modifiable collection, like an instance of ObservableCollection<T>.");
				throw new InvalidOperationException("Items source does not support adding.");
			}

			this._modifyingSource++;
			try
			{
				DataErrorInfo exception;
				// Add the new object
				this._editList.EndEdit(item, out exception);
				return exception;
			}
			finally
			{
				// The decrement in finally keeps the counter balanced even when EndEdit throws; a
				// counter stuck above zero would silence all later syncing.
				this._modifyingSource--;
			}
		}

		internal DataErrorInfo RemoveHelper(T item)
		{
			if (this._modifyingDest > 0)
				return null;

			if (!this._editList.AllowRemove)
				throw new InvalidOperationException("Items source does not support removing.");

			this._modifyingSource++;
			try
			{
				DataErrorInfo exception;
				// Remove the object
				this._editList.Remove(item, out exception);
				return exception;
			}
			finally
			{
				this._modifyingSource--;
			}
		}

		internal void Add(T item)
		{
			// Turns the DataErrorInfo from AddHelper into an exception, so a rejected add stops
			// the destination's own add.
			var error = this.AddHelper(item);
			if (error != null)
				this.RaiseException(error);
		}

		internal void Remove(T item)
		{
			var error = this.RemoveHelper(item);
			if (error != null)
				this.RaiseException(error);
		}

		private void RaiseException(DataErrorInfo error)
		{
			// Rethrows the wrapped exception when there is one; otherwise the user error text
			// becomes an InvalidOperationException.
			if (error.Exception != null)
				throw error.Exception;

			throw new InvalidOperationException(error.UserErrorText);
		}

		private void BeginUpdate()
		{
			// Only an ObservableCollectionExtended destination can batch changes; other lists take
			// them one by one.
			var observable = this._dest as Collections.ObservableCollectionExtended<T>;
			if (observable != null)
				observable.BeginUpdate();
		}

		private void EndUpdate()
		{
			var observable = this._dest as Collections.ObservableCollectionExtended<T>;
			if (observable != null)
				observable.EndUpdate();
		}

		/// <summary>
		/// Rebuilds the destination wholesale in the view list's order.
		/// </summary>
		private void PopulateDest()
		{
			this.BeginUpdate();
			this._dest.Clear();
			foreach (var item in this._viewList)
				this._dest.Add(item);
			this.EndUpdate();
		}

		private void SyncDestHelper(System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			if (this._modifyingSource > 0)
				return;

			this._modifyingDest++;
			try
			{
				// Change kinds not listed here leave the destination untouched.
				switch (args.Action)
				{
					case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
						{
							// New items are inserted one after another from the starting index, so
							// two items at index 3 land at 3 and 4.
							int index = args.NewStartingIndex;
							foreach (T item in args.NewItems)
								this._dest.Insert(index++, item);
						}
						break;
					case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
						{
							// Each RemoveAt shifts later items down, so removing at the same index
							// repeatedly drops a run; two items at 5 remove the original positions
							// 5 and 6.
							int index = args.OldStartingIndex;
							for (int i = 0; i < args.OldItems.Count; i++)
								this._dest.RemoveAt(index);
						}
						break;
					case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
						{
							int index = args.OldStartingIndex;
							// Replacements are copied from the view list at the same positions
							// rather than from NewItems.
							for (int i = 0; i < args.OldItems.Count; i++)
								this._dest[index + i] = this._viewList[index + i];
						}
						break;
					case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
					// Move and Reset carry no simple position mapping, so the whole destination is
					// rebuilt.
					case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
						this.PopulateDest();
						break;
				}
			}
			finally
			{
				this._modifyingDest--;
			}
		}
		#endregion EditableViewListHelper Members

		#region ITypedPropertyChangeListener<object,string> Members

		void ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged(
			object sender, string property, object extraInfo)
		{
			// Only notifications from this helper's own view list that carry collection change
			// arguments are replayed; every other sender or payload is ignored.
			if (sender == this._viewList)
			{
				var collection = extraInfo as System.Collections.Specialized.NotifyCollectionChangedEventArgs;
				if (collection != null)
					this.SyncDestHelper(collection);
			}
		}

		#endregion ITypedPropertyChangeListener<object,string> Members
	}

	/// <summary>
	/// Resource collection whose adds and removes are passed to the project's resource list
	/// manager. Initialize must run before any add or remove, or _editHelper is null.
	/// </summary>
	internal class ListBackedProjectResourceCollection : ProjectResourceCollection
	{
		EditableViewListHelper<ProjectResource> _editHelper;

		public ListBackedProjectResourceCollection(ListBackedProject project)
			: base(project)
		{
		}

		internal void Initialize()
		{
			var project = (ListBackedProject)this._project;
			this._editHelper = new EditableViewListHelper<ProjectResource>(project._resourceListManager, project._resourceListManager.Items, this);
		}

		protected override bool NotifyItemsChanged
		{
			get { return true; }
		}

		protected override void OnItemAdding(ProjectResource item)
		{
			// The edit list is updated before the base hook runs, so a rejected add throws before
			// the base records the item.
			this._editHelper.Add(item);
			base.OnItemAdding(item);
		}

		protected override void OnItemAdded(ProjectResource item)
		{
			base.OnItemAdded(item);
		}

		protected override void OnItemRemoving(ProjectResource item)
		{
			// Like adding, the source removal comes first and a failure throws before the base
			// hook runs.
			this._editHelper.Remove(item);
			base.OnItemRemoving(item);
		}

		protected override void OnItemRemoved(ProjectResource item)
		{
			base.OnItemRemoved(item);
		}
	}

	/// <summary>
	/// Calendar counterpart of the resource collection, backed by the project's calendar list
	/// manager; Initialize must also run before use.
	/// </summary>
	internal class ListBackedProjectCalendarCollection : ProjectCalendarCollection
	{
		EditableViewListHelper<ProjectCalendar> _editHelper;

		public ListBackedProjectCalendarCollection(ListBackedProject project)
			: base(project)
		{
		}

		internal void Initialize()
		{
			var project = (ListBackedProject)this._project;
			this._editHelper = new EditableViewListHelper<ProjectCalendar>(project._calendarListManager, project._calendarListManager.Items, this);
		}

		protected override bool NotifyItemsChanged
		{
			get { return true; }
		}

		protected override void OnItemAdding(ProjectCalendar item)
		{
			// The source is updated first, so a rejected add never reaches the base hook.
			this._editHelper.Add(item);
			base.OnItemAdding(item);
		}

		protected override void OnItemAdded(ProjectCalendar item)
		{
			base.OnItemAdded(item);
		}

		protected override void OnItemRemoving(ProjectCalendar item)
		{
			this._editHelper.Remove(item);
			base.OnItemRemoving(item);
		}

		protected override void OnItemRemoved(ProjectCalendar item)
		{
			base.OnItemRemoved(item);
		}
	}

	/// <summary>
	/// View item manager whose property-change raising and storage setup are supplied as delegates
	/// by the owning list manager.
	/// </summary>
	class DelegateViewItemManager<TViewItem> : ScheduleViewItemManagerBase<TViewItem>
		where TViewItem : class, new()
	{
		private IPropertyStore<TViewItem, ViewItemManager<TViewItem>.IdToken> _idTokenStore;
		private Action<TViewItem, string> _raisePropertyChangedCallback;
		private Action<TViewItem, IPropertyStorage<TViewItem, int>> _initializeStorageCallback;

		public DelegateViewItemManager(
			// Property Storage
			IPropertyStorage<TViewItem, int> propertyStorage,
			// Id Field
			IFieldValueAccessor idField,
			// Data List Event Listener
			Controls.Primitives.DataListEventListener dataListEventListener,
			// raisePropertyChangedCallback
			Action<TViewItem, string> raisePropertyChangedCallback,
			// initializeStorageCallback
			Action<TViewItem, IPropertyStorage<TViewItem, int>> initializeStorageCallback,
			// id token getter
			Func<TViewItem, ViewItemManager<TViewItem>.IdToken> idTokenGetter = null,
			// id token setter
			Action<TViewItem, ViewItemManager<TViewItem>.IdToken> idTokenSetter = null)
			: base(propertyStorage, idField, dataListEventListener)
		{
			this._raisePropertyChangedCallback = raisePropertyChangedCallback;
			this._initializeStorageCallback = initializeStorageCallback;
			// Tokens are stored through the delegates only when both are given. If either is
			// missing, a dictionary keyed by view item holds them instead.
			this._idTokenStore = idTokenGetter == null || idTokenSetter == null
				? new DictionaryPropertyStore<TViewItem, ViewItemManager<TViewItem>.IdToken>()
				: new DelegatePropertyStore<TViewItem, ViewItemManager<TViewItem>.IdToken>(
					idTokenGetter,
					idTokenSetter);
		}

		internal override TViewItem AllocateViewItem()
		{
			return new TViewItem();
		}

		protected override ViewItemManager<TViewItem>.IdToken GetIdToken(TViewItem item)
		{
			return this._idTokenStore.GetValue(item);
		}
		protected override void SetIdToken(TViewItem item, ViewItemManager<TViewItem>.IdToken idToken)
		{
			this._idTokenStore.SetValue(item, idToken);
		}

		internal override void NotifyDataItemChanged(TViewItem item)
		{
			ViewItemManager<TViewItem>.IdToken idToken = this.GetIdToken(item);
			// Only items that hold an id token get the notification. The empty property name
			// signals a change to the item as a whole.
			if (idToken != null)
				this._raisePropertyChangedCallback(item, string.Empty);
		}

		internal override void InitializeNewViewItem(TViewItem item)
		{
			// Passes the shared property storage to the callback, which decides whether the new
			// item's storage is initialized.
			this._initializeStorageCallback(item, this._propertyStorage);
		}
	}

	class DictionaryPropertyStoreWithDefaultValue<TItem, TValue> : DictionaryPropertyStore<TItem, TValue>
	{
		/// <summary>
		/// The factory returns the same default value for every item.
		/// </summary>
		public DictionaryPropertyStoreWithDefaultValue(TValue defaultValue) : base(CreateDefaultValueFactory(defaultValue), defaultValue) { }

		private static StoragePropsInfo.DefaultValueFactory<TItem, TValue> CreateDefaultValueFactory(
			TValue defaultValue)
		{
			return new StoragePropsInfo.DefaultValueFactory<TItem, TValue>(
				i => defaultValue);
		}

		public override bool HasValue(TItem item)
		{
			// We really do not want to the changed event to fire just because 
			// the item has been moved to a dictionary just because the value 
			// differs from the default value.
			return true;
		}
	}

	/// <summary>
	/// Creates task view items for the task list manager and tracks whether IsManual and
	/// IsEstimated are mapped to data fields.
	/// </summary>
	class ProjectTaskItemManager : ViewItemManager<ProjectTask>, IPropertyChangeListener, ITypedPropertyChangeListener<object, string>
	{
		protected readonly ProjectTaskListManager _listManager;
		protected readonly IPropertyStorage<ProjectTask, int> _propertyStorage;

		bool _hasManualPropertyMapping;
		bool _hasEstimatedPropertyMapping;

		public ProjectTaskItemManager(
			// list manager
			ProjectTaskListManager listManager,
			// PropertyStorage
			IPropertyStorage<ProjectTask, int> propertyStorage,
			// Id Field
			IFieldValueAccessor idField,
			// Data List Event Listener
			Controls.Primitives.DataListEventListener dataListEventListener)
			: base(idField, dataListEventListener, (IFieldValueAccessor)ProjectTask.StorageProps.Info.Instance.Props[0])
		{
			this._listManager = listManager;
			this._propertyStorage = propertyStorage;

			((Infragistics.PropertyChangeNotifierExtended)this._listManager).AddListener((ITypedPropertyChangeListener<object,string>)this, false);

			// The mapping flags are computed here and again whenever the list manager reports a
			// FieldValueAccessors change.
			this.InitHasPropertyMappings();
		}

		private void InitHasPropertyMappings()
		{
			this._hasManualPropertyMapping = this._listManager.HasMappedField(ProjectTaskProperty.IsManual, false, false);
			this._hasEstimatedPropertyMapping = this._listManager.HasMappedField(ProjectTaskProperty.IsEstimated, false, false);
		}


		#region ProjectTaskItemManager Members

		internal override ProjectTask AllocateViewItem()
		{
			return new ProjectTask();
		}

		internal override object CreateIdOverride(ProjectTask viewItem, object dataItem)
		{
			// The project may supply an id through its initializing event; otherwise a new Guid
			// string is generated. A null id stays null, and any other value is converted with
			// ToString.
			object id = this._listManager._listProject.RaiseTaskDataItemIdInitializing(viewItem, dataItem,
				() => Guid.NewGuid().ToString());

			return id == null
				? null
				: id.ToString();
		}

		protected override ViewItemManager<ProjectTask>.IdToken GetIdToken(ProjectTask task)
		{
			// Returns null when the task's internal data item is a real data object rather than an
			// id token.
			return task.DataItemInternal as ViewItemManager<ProjectTask>.IdToken;
		}

		protected override void SetIdToken(ProjectTask task, ViewItemManager<ProjectTask>.IdToken idToken)
		{
			task.SetDataItemHelper(idToken, false);
		}

		internal override void NotifyDataItemChanged(ProjectTask task)
		{
			ViewItemManager<ProjectTask>.IdToken idToken = this.GetIdToken(task);
			if (idToken != null)
				task.RaisePropertyChanged(string.Empty);
		}

		internal override void InitializeNewViewItem(ProjectTask task)
		{
			// A task that is its own data item gets no separate data item storage.
			if (task != task.DataItem)
			{
				task.InitializeDataItemStorage(
					this._propertyStorage,
					this._listManager._mappedProps,
					this.IsAddNewItem(task));
			}
		}

		#endregion // ProjectTaskItemManager Members

		#region ITypedPropertyChangeListener<object,string> Members

		void ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged(object dataItem, string property, object extraInfo)
		{
			// Reacts only to its own list manager and only to a FieldValueAccessors change, which
			// can add or remove mappings for IsManual and IsEstimated.
			if (dataItem == this._listManager)
			{
				switch (property)
				{
					case "FieldValueAccessors":
						{
							this.InitHasPropertyMappings();
						}
						break;
				}
			}
		}

		#endregion // ITypedPropertyChangeListener<object,string> Members
	} 
}
