// Stand-in for the maker's schedule core library: the description of an item's stored properties (keys, names, mappings, how values are copied between storages). Written from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;

namespace Infragistics
{
	#region IFieldValueAccessor

	/// <summary>Reads a value of an item.</summary>
	public interface IFieldValueAccessor
	{
		object GetValue(object item);
	}

	public interface IFieldValueAccessor<TValue> : IFieldValueAccessor
	{
		new TValue GetValue(object item);
	}

	#endregion // IFieldValueAccessor

	/// <summary>How the contents of a value are merged when copied into an existing value.</summary>
	public enum MergeMethod
	{
		Replace
	}

	/// <summary>A store that may read and write a field of the data items.</summary>
	internal interface IDataSourceStore
	{
		bool DoesDataComeFromDataSource { get; }
	}

	internal interface IPropInfoVisitor
	{
		IPropertyStore Visit<TItem, TValue>(StoragePropsInfo.TypedPropInfo<TItem, TValue> prop);
	}

	/// <summary>Describes the stored properties of an item type: <see cref="Props"/> by key, filled by <see cref="Initialize"/>.</summary>
	public abstract class StoragePropsInfo
	{
		#region Nested types

		/// <summary>How a value is copied from one storage to another.</summary>
		public enum CopyMethod
		{
			UseSimpleCopy,
			Copy,
			Reference,
			ToExternal,
			SunkCostRefType,
			PossiblyMutableValueType,
			ClonableCreateSetBackWithRaise,
			/// <summary>Copies the contents into an existing destination value (a collection) when there is one.</summary>
			ClearAndAddItems,
			/// <summary>Lets the props info copy the contents (see CopyContentsOverride), else copies the value.</summary>
			Custom,
			/// <summary>Never copied.</summary>
			NoOp
		}

		public abstract class DefaultValueFactory
		{
			internal abstract object Create(object item);
		}

		public class DefaultValueFactory<TItem, TValue> : DefaultValueFactory
		{
			private readonly Func<TItem, TValue> _create;

			public DefaultValueFactory(Func<TItem, TValue> create)
			{
				CoreUtilities.ValidateNotNull(create);
				_create = create;
			}

			public TValue CreateValue(TItem item)
			{
				return _create(item);
			}

			internal override object Create(object item)
			{
				return _create((TItem)item);
			}
		}

		public class DelegateEqualityComparer<T> : IEqualityComparer<T>
		{
			private readonly Func<T, T, bool> _equals;
			private readonly Func<T, int> _hashCode;

			public DelegateEqualityComparer(Func<T, T, bool> equals, Func<T, int> hashCode)
			{
				_equals = equals;
				_hashCode = hashCode;
			}

			public bool Equals(T x, T y)
			{
				return _equals(x, y);
			}

			public int GetHashCode(T obj)
			{
				return _hashCode(obj);
			}
		}

		/// <summary>One stored property: its key, name, mapping key (the mapping enum member, if mappable) and converter.</summary>
		public abstract class PropInfo
		{
			public readonly int _key;
			public readonly string _name;
			public readonly IValueConverter _converter;
			internal readonly object _mappingKey;
			internal readonly CopyMethod _copyMethod;
			internal StoragePropsInfo _owner;

			internal PropInfo(int key, string name, object mappingKey, IValueConverter converter, CopyMethod copyMethod)
			{
				_key = key;
				_name = name;
				_mappingKey = mappingKey;
				_converter = converter;
				_copyMethod = copyMethod;
			}

			/// <summary>Copies this property's value of sourceItem in source to destItem in dest.</summary>
			public abstract void CopyValue<T>(T sourceItem, IPropertyStorage<T, int> source, T destItem, IPropertyStorage<T, int> dest);

			/// <summary>Creates a dictionary store holding this property's default value.</summary>
			public abstract IPropertyStore CreateStore();

			/// <summary>Replaces the items of dest with those of source.</summary>
			public bool CopyCollectionOfPropertyType(ICollection source, ICollection dest)
			{
				var list = dest as IList;
				if (list == null || list.IsReadOnly || list.IsFixedSize)
					return false;

				var items = new ArrayList(source);
				list.Clear();
				foreach (object item in items)
					list.Add(item);

				return true;
			}

			internal abstract DefaultValueFactory GetDefaultValueFactory();

			internal abstract IPropertyStore Accept(IPropInfoVisitor visitor);
		}

		public class TypedPropInfo<TItem, TValue> : PropInfo, IFieldValueAccessor<TValue>
		{
			private readonly Func<TItem, IPropertyStorage<TItem, int>> _storageRetriever;
			private readonly TValue _defaultValue;
			private readonly Func<TItem, TValue> _defaultValueFactory;
			internal readonly IEqualityComparer<TValue> _equalityComparer;

			public TypedPropInfo(int key, string name, Func<TItem, IPropertyStorage<TItem, int>> storageRetriever,
				object mappingKey = null, bool allowNull = false, IValueConverter converter = null,
				CopyMethod copyMethod = CopyMethod.UseSimpleCopy, TValue defaultValue = default(TValue),
				Func<TItem, TValue> defaultValueFactory = null, IEqualityComparer<TValue> equalityComparer = null,
				bool suppressDefault = false, bool isComplexValue = false)
				: base(key, name, mappingKey, converter, copyMethod)
			{
				_storageRetriever = storageRetriever;
				_defaultValue = defaultValue;
				_defaultValueFactory = defaultValueFactory;
				_equalityComparer = equalityComparer ?? EqualityComparer<TValue>.Default;
			}

			public TValue GetValue(object item)
			{
				var typedItem = (TItem)item;
				return _storageRetriever(typedItem).GetValue<TValue>(typedItem, _key);
			}

			object IFieldValueAccessor.GetValue(object item)
			{
				return this.GetValue(item);
			}

			/// <summary>True when the item's storage holds a value of this property.</summary>
			internal bool HasValue(object item)
			{
				var typedItem = (TItem)item;
				return _storageRetriever(typedItem).HasValue(typedItem, _key);
			}

			public override void CopyValue<T>(T sourceItem, IPropertyStorage<T, int> source, T destItem, IPropertyStorage<T, int> dest)
			{
				if (_copyMethod == CopyMethod.NoOp || !source.HasValue(sourceItem, _key))
					return;

				TValue sourceVal = source.GetValue<TValue>(sourceItem, _key);
				TValue destVal = dest.GetValue<TValue>(destItem, _key);

				// a value the destination does not hold yet is copied even when it equals the default (an edit's snapshot holds every value)
				if (dest.HasValue(destItem, _key) && _equalityComparer.Equals(sourceVal, destVal))
					return;

				// the contents go into the value that the destination holds (none is held by a data field, read anew each time)
				if ((_copyMethod == CopyMethod.Custom || _copyMethod == CopyMethod.ClearAndAddItems)
					&& destVal != null && !object.ReferenceEquals(sourceVal, destVal) && !IsDataField(dest, _key)
					&& _owner != null && _owner.CopyContentsOverride(this, sourceVal != null ? (object)sourceVal : new object[0], destVal, MergeMethod.Replace))
					return;

				dest.SetValue<TValue>(destItem, _key, sourceVal);
			}

			private static bool IsDataField<T>(IPropertyStorage<T, int> storage, int key)
			{
				var storages = storage as PropertyStorage<T, int>;
				var store = storages != null ? storages.PropertyStores[key] as IDataSourceStore : null;
				return store != null && store.DoesDataComeFromDataSource;
			}

			public override IPropertyStore CreateStore()
			{
				return new DictionaryPropertyStore<TItem, TValue>((DefaultValueFactory<TItem, TValue>)this.GetDefaultValueFactory(), _defaultValue);
			}

			internal override DefaultValueFactory GetDefaultValueFactory()
			{
				if (_defaultValueFactory != null)
					return new DefaultValueFactory<TItem, TValue>(_defaultValueFactory);

				TValue value = _defaultValue;
				return EqualityComparer<TValue>.Default.Equals(value, default(TValue)) ? null : new DefaultValueFactory<TItem, TValue>(i => value);
			}

			internal override IPropertyStore Accept(IPropInfoVisitor visitor)
			{
				return visitor.Visit(this);
			}
		}

		#endregion // Nested types

		private readonly IMap<int, PropInfo> _props = MapsFactory.CreateMapHelper<int, PropInfo>();

		protected StoragePropsInfo()
		{
			this.Initialize(_props);

			foreach (var kv in _props)
				kv.Value._owner = this;
		}

		/// <summary>The properties by key.</summary>
		public IMap<int, PropInfo> Props
		{
			get { return _props; }
		}

		/// <summary>The name of the property holding the data item's id (null: the property with key 0).</summary>
		internal virtual string DataItemIdPropName
		{
			get { return null; }
		}

		/// <summary>Fills <paramref name="map"/> with the properties (called once, from the constructor).</summary>
		protected abstract void Initialize(IMap<int, PropInfo> map);

		public static void FillMap(PropInfo[] props, IMap<int, PropInfo> map)
		{
			foreach (PropInfo prop in props)
				map[prop._key] = prop;
		}

		public static T CreateHelper<TItem, T>(TItem item) where T : new()
		{
			return new T();
		}

		public PropInfo GetPropInfoFromName(string name)
		{
			foreach (var kv in _props)
			{
				if (kv.Value._name == name)
					return kv.Value;
			}

			return null;
		}

		/// <summary>Returns the property mapped by the mapping key (a member of a mapping enum).</summary>
		public PropInfo GetMappedPropInfo(object mappingKey)
		{
			foreach (var kv in _props)
			{
				if (kv.Value._mappingKey != null && kv.Value._mappingKey.Equals(mappingKey))
					return kv.Value;
			}

			return null;
		}

		public IDictionary<int, DefaultValueFactory> GetDefaultValueFactories()
		{
			var factories = new Dictionary<int, DefaultValueFactory>();

			foreach (var kv in _props)
				factories[kv.Key] = kv.Value.GetDefaultValueFactory();

			return factories;
		}

		/// <summary>Copies the values of the properties (all, or those listed, less the exempted ones) from source to dest.</summary>
		public void CopyValues<TItem>(TItem sourceItem, IPropertyStorage<TItem, int> source, TItem destItem, IPropertyStorage<TItem, int> dest, int[] propsToCopy = null, IMap<int, bool> exemptions = null)
		{
			if (source == dest && object.Equals(sourceItem, destItem))
				return;

			var keys = new List<int>();
			if (propsToCopy != null)
				keys.AddRange(propsToCopy);
			else
				foreach (var kv in _props)
					keys.Add(kv.Key);

			foreach (int key in keys)
			{
				PropInfo prop = _props[key];
				if (prop != null && (exemptions == null || !exemptions[key]))
					prop.CopyValue(sourceItem, source, destItem, dest);
			}
		}

		/// <summary>Copies the contents of sourceVal into destVal; returns false when it cannot.</summary>
		protected virtual bool CopyContentsOverride(PropInfo propInfo, object sourceVal, object destVal, MergeMethod mergeMethod)
		{
			return false;
		}
	}
}

namespace Infragistics.Controls.Schedules
{
	/// <summary>The props info of the schedule objects.</summary>
	public abstract class ScheduleStoragePropsInfo : StoragePropsInfo
	{
	}
}
