// Stand-in for the maker's schedule core library: the list managers that turn a bound data list into view items through property mappings, read and write the mapped fields and follow the list's changes. Written from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Infragistics.Collections;
using Infragistics.Controls.Primitives;

namespace Infragistics
{
	/// <summary>Implemented by the list managers (their listeners tell them apart by it).</summary>
	public interface IListManager
	{
	}

	#region DataFieldAccessor

	/// <summary>Reads and writes a named property of the data items through reflection.</summary>
	internal class DataFieldAccessor : ISettableFieldValueAccessor
	{
		private PropertyInfo _property;
		internal readonly string Name;
		internal readonly bool IsExplicit;

		internal DataFieldAccessor(PropertyInfo property, bool isExplicit)
		{
			_property = property;
			this.Name = property.Name;
			this.IsExplicit = isExplicit;
		}

		internal bool CanWrite
		{
			get { return _property.CanWrite && _property.GetSetMethod() != null; }
		}

		internal Type PropertyType
		{
			get { return _property.PropertyType; }
		}

		internal static PropertyInfo FindProperty(Type type, string name)
		{
			try
			{
				return type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
			}
			catch (AmbiguousMatchException)
			{
				return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name && p.DeclaringType == type);
			}
		}

		private PropertyInfo GetProperty(object item)
		{
			// the items of a list may be of several types
			if (!_property.DeclaringType.IsInstanceOfType(item))
				return FindProperty(item.GetType(), this.Name);

			return _property;
		}

		public object GetValue(object item)
		{
			PropertyInfo property = item == null ? null : this.GetProperty(item);
			return property == null || !property.CanRead ? null : property.GetValue(item, null);
		}

		public void SetValue(object item, object value)
		{
			PropertyInfo property = item == null ? null : this.GetProperty(item);
			if (property != null && property.CanWrite)
				property.SetValue(item, value, null);
		}
	}

	/// <summary>Answers questions about the data items' type.</summary>
	internal class ListQueryManager
	{
		private readonly Type _itemType;

		internal ListQueryManager(Type itemType)
		{
			_itemType = itemType;
		}

		internal Type ItemType
		{
			get { return _itemType; }
		}

		internal bool HasProperty(string name)
		{
			return !string.IsNullOrEmpty(name) && DataFieldAccessor.FindProperty(_itemType, name) != null;
		}
	}

	#endregion // DataFieldAccessor

	#region ListManager

	/// <summary>
	/// Binds to a data list (<see cref="List"/>) and resolves, for each mappable property of the view items, the data item's
	/// property that holds it: the one named by <see cref="Mappings"/>, else the default mapping if the data items have it.
	/// </summary>
	public abstract class ListManager<TViewItem, TMappingKey> : PropertyChangeNotifierExtended, IListManager
		where TViewItem : class
	{
		internal readonly StoragePropsInfo _propsInfo;
		internal readonly Converter<TViewItem, object> _viewItemToDataItem;
		private readonly DataListEventListener _listEventListener = new DataListEventListener();
		private readonly Dictionary<int, DataFieldAccessor> _accessors = new Dictionary<int, DataFieldAccessor>();
		private readonly HashSet<TViewItem> _pendingUpdates = new HashSet<TViewItem>();
		private IEnumerable _list;
		private IPropertyMappingCollection<TMappingKey> _mappings;
		private Type _itemType;
		private ListQueryManager _queryManager;
		private bool _accessorsDirty = true;
		private DeferredOperation _commitOperation;

		protected ListManager(StoragePropsInfo propsInfo, Converter<TViewItem, object> viewItemToDataItemConverter)
		{
			CoreUtilities.ValidateNotNull(propsInfo);
			CoreUtilities.ValidateNotNull(viewItemToDataItemConverter);

			_propsInfo = propsInfo;
			_viewItemToDataItem = viewItemToDataItemConverter;
			_listEventListener.CollectionChanged += this.OnListCollectionChanged;
		}

		#region Properties

		/// <summary>The data items.</summary>
		public IEnumerable List
		{
			get { return _list; }
			set
			{
				if (_list == value)
					return;

				_list = value;
				_listEventListener.List = value;
				_itemType = GetItemType(value);
				_queryManager = null;
				_accessorsDirty = true;
				this.RecreateAllViewItems();
				this.OnPropertyChanged("List");
			}
		}

		internal bool HasList
		{
			get { return _list != null; }
		}

		/// <summary>The explicit mappings of the view items' properties to the data items' properties.</summary>
		public IPropertyMappingCollection<TMappingKey> Mappings
		{
			get { return _mappings; }
			set
			{
				if (_mappings == value)
					return;

				if (_mappings != null)
					_mappings.CollectionChanged -= this.OnMappingsChanged;

				_mappings = value;

				if (_mappings != null)
					_mappings.CollectionChanged += this.OnMappingsChanged;

				this.OnMappingsChanged(null, null);
			}
		}

		internal DataListEventListener ListEventListener
		{
			get { return _listEventListener; }
		}

		/// <summary>Tells about the data items' type; null while it is not known.</summary>
		internal ListQueryManager LinqQueryManager
		{
			get
			{
				if (_queryManager == null && _itemType != null)
					_queryManager = new ListQueryManager(_itemType);

				return _queryManager;
			}
		}

		/// <summary>True when the list holds view items rather than data items.</summary>
		internal bool IsListViewItemsList
		{
			get { return _itemType != null && typeof(TViewItem).IsAssignableFrom(_itemType); }
		}

		internal abstract TMappingKey[] MinimumRequiredFields { get; }

		/// <summary>True to raise a view item's change whenever a property of its data item changes.</summary>
		internal virtual bool AutoHookIntoDataItemPropChanged
		{
			get { return false; }
		}

		public bool AllowAdd
		{
			get
			{
				var list = _list as IList;
				return list != null && !list.IsReadOnly && !list.IsFixedSize
					&& _itemType != null && !_itemType.IsAbstract && _itemType.GetConstructor(Type.EmptyTypes) != null;
			}
		}

		public bool AllowRemove
		{
			get
			{
				var list = _list as IList;
				return list != null && !list.IsReadOnly && !list.IsFixedSize;
			}
		}

		#endregion // Properties

		#region Field accessors

		/// <summary>Returns the default data item property for the key (the name of the view item's property).</summary>
		protected virtual string GetDefaultPropertyMapping(TMappingKey key)
		{
			var prop = _propsInfo.GetMappedPropInfo(key);
			return prop == null ? null : prop._name;
		}

		internal void EnsureFieldValueAccessorsVerified()
		{
			if (!_accessorsDirty)
				return;

			_accessorsDirty = false;
			this.VerifyFieldValueAccessors();
			this.OnPropertyChanged("FieldValueAccessors");
			// the mapping errors (and the required mappings) change with the accessors: the listeners collect the errors again
			this.NotifyListeners(this, "InvalidateErrors", null);
		}

		/// <summary>Resolves the data item property of each mappable property.</summary>
		protected virtual void VerifyFieldValueAccessors()
		{
			_accessors.Clear();

			if (_itemType == null)
				_itemType = GetItemType(_list);

			if (_itemType == null)
				return;

			foreach (var kv in _propsInfo.Props)
			{
				if (!(kv.Value._mappingKey is TMappingKey))
					continue;

				var key = (TMappingKey)kv.Value._mappingKey;
				string explicitName = _mappings != null ? _mappings.GetDataObjectProperty(key) : null;
				string name = !string.IsNullOrEmpty(explicitName) ? explicitName : this.GetDefaultPropertyMapping(key);

				if (string.IsNullOrEmpty(name))
					continue;

				PropertyInfo property = DataFieldAccessor.FindProperty(_itemType, name);

				if (property != null)
					_accessors[kv.Key] = new DataFieldAccessor(property, !string.IsNullOrEmpty(explicitName));
				else if (!string.IsNullOrEmpty(explicitName))
					this.OnError(new DataErrorInfo(string.Format("The data items have no property '{0}' for the mapping of '{1}'.", explicitName, key)) { Context = this, Severity = ErrorSeverity.BlockingError });
			}
		}

		internal DataFieldAccessor GetAccessor(int propKey)
		{
			DataFieldAccessor accessor;
			_accessors.TryGetValue(propKey, out accessor);
			return accessor;
		}

		/// <summary>True when the key is mapped to a property of the data items (a writable one, if asked; an explicit mapping, if asked).</summary>
		public bool HasMappedField(TMappingKey key, bool requireWritable, bool requireExplicitMapping)
		{
			this.EnsureFieldValueAccessorsVerified();

			var prop = _propsInfo.GetMappedPropInfo(key);
			DataFieldAccessor accessor = prop != null ? this.GetAccessor(prop._key) : null;

			return accessor != null
				&& (!requireWritable || accessor.CanWrite)
				&& (!requireExplicitMapping || accessor.IsExplicit);
		}

		/// <summary>Sorts the keys into the mapped and the unmapped ones; returns whether all are mapped.</summary>
		public bool HasMappedFields(TMappingKey[] keys, bool requireWritable, bool requireExplicitMapping, List<TMappingKey> notMapped, List<TMappingKey> mapped)
		{
			bool all = true;

			foreach (TMappingKey key in keys)
			{
				bool has = this.HasMappedField(key, requireWritable, requireExplicitMapping);
				all &= has;

				var list = has ? mapped : notMapped;
				if (list != null)
					list.Add(key);
			}

			return all;
		}

		/// <summary>Adds a blocking error for each required key that is not mapped.</summary>
		internal void ValidateMinimumFieldMappings(List<DataErrorInfo> errors)
		{
			foreach (TMappingKey key in this.MinimumRequiredFields)
			{
				if (!this.HasMappedField(key, false, false))
				{
					errors.Add(new DataErrorInfo(string.Format("The required field '{0}' is not mapped to a property of the data items.", key))
					{
						Severity = ErrorSeverity.BlockingError,
						DiagnosticText = string.Format("{0}: no mapping for {1}.", this.GetType().Name, key),
						Context = this
					});
				}
			}
		}

		private static Type GetItemType(IEnumerable list)
		{
			if (list == null)
				return null;

			foreach (Type type in list.GetType().GetInterfaces())
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>) && type.GetGenericArguments()[0] != typeof(object))
					return type.GetGenericArguments()[0];
			}

			foreach (object item in list)
			{
				if (item != null)
					return item.GetType();
			}

			return null;
		}

		private void OnMappingsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			_accessorsDirty = true;
			this.RecreateAllViewItems();
		}

		#endregion // Field accessors

		#region Errors

		protected virtual void OnError(DataErrorInfo error)
		{
			this.NotifyListeners(this, "Error", error);
		}

		#endregion // Errors

		#region Pending updates

		/// <summary>Queues the item for <see cref="CommitPendingStoreUpdates()"/>, which runs soon after.</summary>
		protected void EnqueuePendingUpdate(TViewItem item)
		{
			_pendingUpdates.Add(item);

			if (_commitOperation == null)
				_commitOperation = new DeferredOperation(this.CommitPendingStoreUpdates);

			_commitOperation.StartAsyncOperation();
		}

		/// <summary>Writes what is pending for the item to the data source (the field values themselves are written at once).</summary>
		public virtual void CommitPendingStoreUpdates(TViewItem item)
		{
			_pendingUpdates.Remove(item);
		}

		public void CommitPendingStoreUpdates()
		{
			foreach (TViewItem item in _pendingUpdates.ToArray())
				this.CommitPendingStoreUpdates(item);
		}

		/// <summary>Called when a load of data ended: writes what the load left pending.</summary>
		public void MarkCleanPendingDirtyResults()
		{
			if (_commitOperation != null)
				_commitOperation.CancelPendingOperation();

			this.CommitPendingStoreUpdates();
		}

		#endregion // Pending updates

		#region View items

		/// <summary>Creates all view items anew the next time they are read.</summary>
		public abstract void RecreateAllViewItems();

		private void OnListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// an untyped list that was empty: its items tell the type now
			if (_itemType == null)
				_accessorsDirty = true;

			this.OnListChanged(e);
		}

		internal abstract void OnListChanged(NotifyCollectionChangedEventArgs e);

		#endregion // View items
	}

	#endregion // ListManager

	#region PropertyStorageListManager

	/// <summary>
	/// A list manager whose view items keep their values in <see cref="PropertyStorage"/>: a store per property that reads
	/// and writes the mapped property of the view item's data item, or keeps the value itself when the property is not mapped.
	/// </summary>
	public abstract class PropertyStorageListManager<TViewItem, TMappingKey> : ListManager<TViewItem, TMappingKey>, IPropInfoVisitor
		where TViewItem : class
	{
		public abstract class PropertyStoreWrapperBase : ISupportValueChangeNotifications<TViewItem>, IDataSourceStore
		{
			internal readonly PropertyStorageListManager<TViewItem, TMappingKey> _manager;
			internal readonly ValueChangeListenerList<TViewItem> _listeners = new ValueChangeListenerList<TViewItem>();
			internal DataFieldAccessor _accessor;

			internal PropertyStoreWrapperBase(PropertyStorageListManager<TViewItem, TMappingKey> manager, StoragePropsInfo.PropInfo propInfo)
			{
				_manager = manager;
				this.PropInfo = propInfo;
			}

			public StoragePropsInfo.PropInfo PropInfo { get; private set; }

			/// <summary>Reads the data items' property; null when the property is not mapped.</summary>
			public IFieldValueAccessor FieldAccessor
			{
				get { return _accessor; }
			}

			public bool DoesDataComeFromDataSource
			{
				get { return _accessor != null; }
			}

			public void AddListener(IValueChangeListener<TViewItem> listener) { _listeners.Add(listener); }
			public void RemoveListener(IValueChangeListener<TViewItem> listener) { _listeners.Remove(listener); }

			/// <summary>Writes the view item's own value (read through its props info) to its data item.</summary>
			internal abstract void PushToDataItem(TViewItem viewItem);

			protected object GetDataItem(TViewItem item)
			{
				return item == null ? null : _manager._viewItemToDataItem(item);
			}
		}

		public class PropertyStoreWrapper<TValue> : PropertyStoreWrapperBase, IPropertyStore<TViewItem, TValue>
		{
			private IPropertyStore<TViewItem, TValue> _internalStore;

			internal PropertyStoreWrapper(PropertyStorageListManager<TViewItem, TMappingKey> manager, StoragePropsInfo.PropInfo propInfo)
				: base(manager, propInfo)
			{
				_internalStore = (IPropertyStore<TViewItem, TValue>)propInfo.CreateStore();
			}

			/// <summary>Replaces the store that keeps the value when the property is not mapped.</summary>
			public void ReInitializeInternalStore(IPropertyStore<TViewItem, TValue> store)
			{
				CoreUtilities.ValidateNotNull(store);
				_internalStore = store;
			}

			public TValue GetValue(TViewItem item)
			{
				object dataItem = _accessor != null ? this.GetDataItem(item) : null;
				if (dataItem == null)
					return _internalStore.GetValue(item);

				object value = _accessor.GetValue(dataItem);
				if (value is TValue)
					return (TValue)value;

				if (value != null && this.PropInfo._converter != null)
					value = this.PropInfo._converter.Convert(value, typeof(TValue), null, CultureInfo.InvariantCulture);

				if (!(value is TValue))
					value = CoreUtilities.ConvertDataValue(value, typeof(TValue), CultureInfo.InvariantCulture, null);

				return value is TValue ? (TValue)value : default(TValue);
			}

			public void SetValue(TViewItem item, TValue value)
			{
				object dataItem = _accessor != null ? this.GetDataItem(item) : null;
				if (dataItem == null)
				{
					_internalStore.SetValue(item, value);
					return;
				}

				if (!_accessor.CanWrite)
					return;

				// a write to the field whose change is being passed on waits until that is done (the last one is kept)
				if (_manager._syncDataItem == dataItem && _manager._syncField == _accessor.Name)
				{
					_manager._pendingWrite = () => this.SetValue(item, value);
					return;
				}

				object current = _accessor.GetValue(dataItem);
				if (current is TValue && EqualityComparer<TValue>.Default.Equals((TValue)current, value))
					return;

				Type fieldType = _accessor.PropertyType;
				object fieldValue = value;

				if (value != null && !fieldType.IsInstanceOfType(value))
				{
					if (this.PropInfo._converter != null)
						fieldValue = this.PropInfo._converter.ConvertBack(value, fieldType, null, CultureInfo.InvariantCulture);

					if (fieldValue == null || !fieldType.IsInstanceOfType(fieldValue))
						fieldValue = CoreUtilities.ConvertDataValue(value, fieldType, CultureInfo.InvariantCulture, null);
				}

				if (fieldValue == null && fieldType.IsValueType && Nullable.GetUnderlyingType(fieldType) == null)
					fieldValue = Activator.CreateInstance(fieldType);

				if (!object.Equals(current, fieldValue))
					_accessor.SetValue(dataItem, fieldValue);
			}

			public bool HasValue(TViewItem item)
			{
				return (_accessor != null && this.GetDataItem(item) != null) || _internalStore.HasValue(item);
			}

			internal override void PushToDataItem(TViewItem viewItem)
			{
				var source = this.PropInfo as StoragePropsInfo.TypedPropInfo<TViewItem, TValue>;
				if (source != null && _accessor != null && _accessor.CanWrite && source.HasValue(viewItem))
					this.SetValue(viewItem, source.GetValue(viewItem));
			}

			object IPropertyStore.GetValue(object item) { return this.GetValue((TViewItem)item); }
			void IPropertyStore.SetValue(object item, object value) { this.SetValue((TViewItem)item, value == null ? default(TValue) : (TValue)value); }
			bool IPropertyStore.HasValue(object item) { return this.HasValue((TViewItem)item); }
		}

		private PropertyStorage<TViewItem, int> _propertyStorage;
		private readonly List<PropertyStoreWrapperBase> _wrappers = new List<PropertyStoreWrapperBase>();
		private object _syncDataItem;
		private string _syncField;
		private Action _pendingWrite;

		protected PropertyStorageListManager(StoragePropsInfo propsInfo, Converter<TViewItem, object> viewItemToDataItemConverter)
			: base(propsInfo, viewItemToDataItemConverter)
		{
			this.ListEventListener.ItemPropertyChanged += this.OnDataItemPropertyChanged;
		}

		/// <summary>The storage of the view items bound to data items: a wrapper store per property key.</summary>
		public PropertyStorage<TViewItem, int> PropertyStorage
		{
			get
			{
				if (_propertyStorage == null)
				{
					var stores = MapsFactory.CreateMapHelper<int, IPropertyStore>();

					foreach (var kv in _propsInfo.Props)
					{
						var wrapper = (PropertyStoreWrapperBase)kv.Value.Accept(this);
						wrapper._accessor = this.GetAccessor(kv.Key);
						_wrappers.Add(wrapper);
						stores[kv.Key] = (IPropertyStore)wrapper;
					}

					_propertyStorage = new PropertyStorage<TViewItem, int>(stores, _propsInfo as ITypedPropertyChangeListener<TViewItem, int>);
					this.OnPropertyStorageCreated();
				}

				return _propertyStorage;
			}
		}

		IPropertyStore IPropInfoVisitor.Visit<TItem, TValue>(StoragePropsInfo.TypedPropInfo<TItem, TValue> prop)
		{
			return new PropertyStoreWrapper<TValue>(this, prop);
		}

		/// <summary>Called once <see cref="PropertyStorage"/> was created.</summary>
		protected virtual void OnPropertyStorageCreated()
		{
		}

		protected override void VerifyFieldValueAccessors()
		{
			base.VerifyFieldValueAccessors();

			foreach (var wrapper in _wrappers)
				wrapper._accessor = this.GetAccessor(wrapper.PropInfo._key);
		}

		/// <summary>Writes the values of a view item made on the view side to its new data item.</summary>
		internal void PushToDataItem(TViewItem viewItem)
		{
			var storage = this.PropertyStorage; // creates the wrappers

			foreach (var wrapper in _wrappers)
				wrapper.PushToDataItem(viewItem);
		}

		/// <summary>The view item factory, once created.</summary>
		internal abstract ViewItemManager<TViewItem> ItemManager { get; }

		private void OnDataItemPropertyChanged(object dataItem, PropertyChangedEventArgs e)
		{
			TViewItem viewItem;
			var manager = this.ItemManager;

			if (manager == null || !manager.TryGetViewItem(dataItem, out viewItem))
				return;

			this.EnsureFieldValueAccessorsVerified();
			string name = e.PropertyName;

			foreach (var wrapper in _wrappers.ToArray())
			{
				if (wrapper._accessor == null || !string.IsNullOrEmpty(name) && wrapper._accessor.Name != name)
					continue;

				object oldDataItem = _syncDataItem;
				string oldField = _syncField;
				_syncDataItem = dataItem;
				_syncField = wrapper._accessor.Name;
				_pendingWrite = null;
				try
				{
					wrapper._listeners.OnValueChanged(viewItem);
				}
				finally
				{
					_syncDataItem = oldDataItem;
					_syncField = oldField;
				}

				Action write = _pendingWrite;
				_pendingWrite = null;
				if (write != null)
					write();
			}

			if (this.AutoHookIntoDataItemPropChanged)
				manager.NotifyDataItemChanged(viewItem);
		}
	}

	#endregion // PropertyStorageListManager

	#region ItemCollectionListManager

	/// <summary>
	/// A list manager whose <see cref="Items"/> hold one view item per data item of the list, made by the view item factory,
	/// and which adds and removes data items for view items made or deleted on the view side.
	/// </summary>
	public abstract class ItemCollectionListManager<TViewItem, TMappingKey> : PropertyStorageListManager<TViewItem, TMappingKey>, IEditList<TViewItem>
		where TViewItem : class
	{
		private IViewItemFactory<TViewItem> _viewItemFactory;
		private ViewList<TViewItem> _items;
		internal int _viewListVerificationSuspendedCount;

		protected ItemCollectionListManager(StoragePropsInfo propsInfo, Converter<TViewItem, object> viewItemToDataItemConverter)
			: base(propsInfo, viewItemToDataItemConverter)
		{
		}

		#region Properties

		/// <summary>The view items.</summary>
		public ViewList<TViewItem> Items
		{
			get
			{
				if (_items == null)
					this.CreateItemsCollection(ref _items);

				return _items;
			}
		}

		internal IViewItemFactory<TViewItem> ViewItemFactory
		{
			get
			{
				if (_viewItemFactory == null)
					_viewItemFactory = this.CreateViewItemFactory(new IdFieldAccessor(this));

				return _viewItemFactory;
			}
		}

		internal override ViewItemManager<TViewItem> ItemManager
		{
			get { return _viewItemFactory as ViewItemManager<TViewItem>; }
		}

		#endregion // Properties

		#region Overridables

		protected abstract void CreateItemsCollection(ref ViewList<TViewItem> collection);

		/// <param name="idField">Reads the id of a data item.</param>
		protected abstract IViewItemFactory<TViewItem> CreateViewItemFactory(IFieldValueAccessor idField);

		/// <summary>Called before <see cref="Items"/> are built; returns the data items to build them from.</summary>
		protected virtual IEnumerable OnPreVerifyViewList(ViewList<TViewItem> viewList)
		{
			this.EnsureFieldValueAccessorsVerified();
			return this.List;
		}

		public override void RecreateAllViewItems()
		{
			var manager = this.ItemManager;
			if (manager != null)
				manager.Clear();

			if (_items != null)
				_items.MarkDirty();
		}

		internal override void OnListChanged(NotifyCollectionChangedEventArgs e)
		{
			// the items watch the list they were made with; they are told of the changes of a list set later here
			if (_items != null && _items.SourceItems != this.List)
				_items.OnSourceCollectionChanged(this.List, e);
		}

		#endregion // Overridables

		#region Edit

		/// <summary>Adds a data item to the list for a view item made on the view side (nothing to do if it has one).</summary>
		public bool EndEdit(TViewItem item, ref DataErrorInfo error)
		{
			this.EnsureFieldValueAccessorsVerified();

			var manager = (ViewItemManager<TViewItem>)this.ViewItemFactory;
			object dataItem = _viewItemToDataItem(item);
			TViewItem existing;

			if (dataItem != null && manager.TryGetViewItem(dataItem, out existing) && existing == item
				|| this.IsListViewItemsList && this.Items.Contains(item))
			{
				this.CommitPendingStoreUpdates(item);
				return true;
			}

			if (!this.AllowAdd)
			{
				error = new DataErrorInfo("The items source does not support adding items.") { Context = item };
				return false;
			}

			IList list = (IList)this.List;
			_viewListVerificationSuspendedCount++;
			try
			{
				if (this.IsListViewItemsList)
				{
					list.Add(item);
					return true;
				}

				dataItem = Activator.CreateInstance(this.LinqQueryManager.ItemType);
				manager.AttachNewViewItem(item, dataItem, () => this.PushToDataItem(item));
				list.Add(dataItem);
			}
			catch (Exception ex) when (!(ex is OutOfMemoryException))
			{
				if (dataItem != null)
					manager.Release(dataItem);

				error = new DataErrorInfo(ex) { Context = item };
				return false;
			}
			finally
			{
				_viewListVerificationSuspendedCount--;
			}

			if (!(list is INotifyCollectionChanged) && _items != null)
				_items.MarkDirty();

			return true;
		}

		/// <summary>Removes the view item's data item from the list.</summary>
		public bool Remove(TViewItem item, ref DataErrorInfo error)
		{
			object dataItem = this.IsListViewItemsList ? item : _viewItemToDataItem(item);
			if (dataItem == null)
				return true;

			if (!this.AllowRemove)
			{
				error = new DataErrorInfo("The items source does not support removing items.") { Context = item };
				return false;
			}

			IList list = (IList)this.List;
			_viewListVerificationSuspendedCount++;
			try
			{
				list.Remove(dataItem);
			}
			catch (Exception ex) when (!(ex is OutOfMemoryException))
			{
				error = new DataErrorInfo(ex) { Context = item };
				return false;
			}
			finally
			{
				_viewListVerificationSuspendedCount--;
			}

			var manager = this.ItemManager;
			if (manager != null)
				manager.Release(dataItem);

			if (!(list is INotifyCollectionChanged) && _items != null)
				_items.MarkDirty();

			return true;
		}

		void IEditList<TViewItem>.EndEdit(TViewItem item, out DataErrorInfo error)
		{
			error = null;
			this.EndEdit(item, ref error);
		}

		void IEditList<TViewItem>.Remove(TViewItem item, out DataErrorInfo error)
		{
			error = null;
			this.Remove(item, ref error);
		}

		#endregion // Edit

		/// <summary>Reads the id of a data item through the current mapping of the view items' id property.</summary>
		private class IdFieldAccessor : ISettableFieldValueAccessor
		{
			private readonly ItemCollectionListManager<TViewItem, TMappingKey> _manager;

			internal IdFieldAccessor(ItemCollectionListManager<TViewItem, TMappingKey> manager)
			{
				_manager = manager;
			}

			private DataFieldAccessor Accessor
			{
				get
				{
					var info = _manager._propsInfo;
					string name = info.DataItemIdPropName;
					var prop = name != null ? info.GetPropInfoFromName(name) : info.Props[0];
					return prop != null ? _manager.GetAccessor(prop._key) : null;
				}
			}

			public object GetValue(object item)
			{
				var accessor = this.Accessor;
				return accessor != null ? accessor.GetValue(item) : null;
			}

			public void SetValue(object item, object value)
			{
				var accessor = this.Accessor;
				if (accessor != null && accessor.CanWrite)
					accessor.SetValue(item, CoreUtilities.ConvertDataValue(value, accessor.PropertyType, CultureInfo.InvariantCulture, null));
			}
		}
	}

	#endregion // ItemCollectionListManager
}
