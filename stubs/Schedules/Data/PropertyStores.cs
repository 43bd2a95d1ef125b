// Stand-in for the maker's schedule core library: property stores (one value per item) and property storages (a store per property key). Written from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Infragistics
{
	#region Interfaces

	/// <summary>Holds one value per item.</summary>
	public interface IPropertyStore
	{
		object GetValue(object item);
		void SetValue(object item, object value);
		bool HasValue(object item);
	}

	public interface IPropertyStore<TItem, TValue> : IPropertyStore
	{
		TValue GetValue(TItem item);
		void SetValue(TItem item, TValue value);
		bool HasValue(TItem item);
	}

	/// <summary>Holds the values of several properties (by key) per item.</summary>
	public interface IPropertyStorage<TItem, TKey>
	{
		T GetValue<T>(TItem item, TKey key);
		void SetValue<T>(TItem item, TKey key, T value);
		bool HasValue(TItem item, TKey key);
	}

	#endregion // Interfaces

	#region PropertyStoreBase

	/// <summary>Common part of the typed stores: the untyped access and the value-change listeners.</summary>
	public abstract class PropertyStoreBase<TItem, TValue> : IPropertyStore<TItem, TValue>, ISupportValueChangeNotifications<TItem>
	{
		internal readonly ValueChangeListenerList<TItem> Listeners = new ValueChangeListenerList<TItem>();

		public abstract TValue GetValue(TItem item);
		public abstract void SetValue(TItem item, TValue value);
		public abstract bool HasValue(TItem item);

		object IPropertyStore.GetValue(object item) { return this.GetValue((TItem)item); }
		void IPropertyStore.SetValue(object item, object value) { this.SetValue((TItem)item, value == null ? default(TValue) : (TValue)value); }
		bool IPropertyStore.HasValue(object item) { return this.HasValue((TItem)item); }

		public void AddListener(IValueChangeListener<TItem> listener) { this.Listeners.Add(listener); }
		public void RemoveListener(IValueChangeListener<TItem> listener) { this.Listeners.Remove(listener); }
	}

	/// <summary>Forwards a value change to every listener added.</summary>
	internal class ValueChangeListenerList<TItem> : IValueChangeListener<TItem>
	{
		private List<IValueChangeListener<TItem>> _list;

		internal void Add(IValueChangeListener<TItem> listener)
		{
			(_list ?? (_list = new List<IValueChangeListener<TItem>>())).Add(listener);
		}

		internal void Remove(IValueChangeListener<TItem> listener)
		{
			if (_list != null)
				_list.Remove(listener);
		}

		public void OnValueChanged(TItem item)
		{
			if (_list != null)
				foreach (var l in _list.ToArray())
					l.OnValueChanged(item);
		}
	}

	#endregion // PropertyStoreBase

	#region DelegatePropertyStore

	/// <summary>A store that reads and writes the value through delegates (usually a property of the item).</summary>
	public class DelegatePropertyStore<TItem, TValue> : PropertyStoreBase<TItem, TValue>
	{
		protected Func<TItem, TValue> _getter;
		protected Action<TItem, TValue> _setter;
		protected Func<TItem, bool> _hasValue;
		protected bool _raisePropertyChangeNotifications = true;
		protected IEqualityComparer<TValue> _equalityComparer = EqualityComparer<TValue>.Default;

		protected DelegatePropertyStore()
		{
		}

		public DelegatePropertyStore(Func<TItem, TValue> getter, Action<TItem, TValue> setter, Func<TItem, bool> hasValue = null, bool raisePropertyChangeNotifications = true)
		{
			CoreUtilities.ValidateNotNull(getter);
			_getter = getter;
			_setter = setter;
			_hasValue = hasValue;
			_raisePropertyChangeNotifications = raisePropertyChangeNotifications;
		}

		public override TValue GetValue(TItem item)
		{
			return _getter(item);
		}

		public override void SetValue(TItem item, TValue value)
		{
			if (_setter == null)
				throw new NotSupportedException("The property is read-only.");

			if (!_raisePropertyChangeNotifications)
			{
				_setter(item, value);
				return;
			}

			TValue old = _getter(item);
			_setter(item, value);

			if (!_equalityComparer.Equals(old, _getter(item)))
				this.Listeners.OnValueChanged(item);
		}

		public override bool HasValue(TItem item)
		{
			return _hasValue == null || _hasValue(item);
		}
	}

	#endregion // DelegatePropertyStore

	#region DictionaryPropertyStore

	/// <summary>A store that keeps the value of each item in a dictionary.</summary>
	public class DictionaryPropertyStore<TItem, TValue> : PropertyStoreBase<TItem, TValue>
	{
		private readonly Dictionary<TItem, TValue> _values = new Dictionary<TItem, TValue>();
		private readonly StoragePropsInfo.DefaultValueFactory<TItem, TValue> _defaultValueFactory;
		private readonly TValue _defaultValue;

		public DictionaryPropertyStore()
		{
		}

		public DictionaryPropertyStore(StoragePropsInfo.DefaultValueFactory<TItem, TValue> defaultValueFactory, TValue defaultValue)
		{
			_defaultValueFactory = defaultValueFactory;
			_defaultValue = defaultValue;
		}

		public override TValue GetValue(TItem item)
		{
			TValue value;
			if (item == null)
				return _defaultValue;

			if (_values.TryGetValue(item, out value))
				return value;

			if (_defaultValueFactory == null)
				return _defaultValue;

			// a created default (a collection, say) is kept so that changes made to it last
			value = _defaultValueFactory.CreateValue(item);
			_values[item] = value;
			return value;
		}

		public override void SetValue(TItem item, TValue value)
		{
			TValue old;
			if (!_values.TryGetValue(item, out old))
				old = _defaultValue;

			_values[item] = value;

			if (!EqualityComparer<TValue>.Default.Equals(old, value))
				this.Listeners.OnValueChanged(item);
		}

		public override bool HasValue(TItem item)
		{
			return item != null && _values.ContainsKey(item);
		}
	}

	#endregion // DictionaryPropertyStore

	#region PropertyStoreMap

	/// <summary>The stores of a <see cref="PropertyStorage{TItem, TKey}"/>: enumerates the keys, indexes the stores by key.</summary>
	public class PropertyStoreMap<TKey> : IEnumerable<TKey>
	{
		private readonly IMap<TKey, IPropertyStore> _map;

		internal PropertyStoreMap(IMap<TKey, IPropertyStore> map)
		{
			_map = map;
		}

		public IPropertyStore this[TKey key]
		{
			get { return _map[key]; }
		}

		public IEnumerator<TKey> GetEnumerator()
		{
			return _map.Select(kv => kv.Key).ToList().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}

	#endregion // PropertyStoreMap

	#region PropertyStorage

	/// <summary>A storage made of one store per property key; a value change of any store is passed to the listener with the key.</summary>
	public class PropertyStorage<TItem, TKey> : IPropertyStorage<TItem, TKey>
	{
		private readonly PropertyStoreMap<TKey> _stores;
		private readonly ITypedPropertyChangeListener<TItem, TKey> _listener;

		public PropertyStorage(IMap<TKey, IPropertyStore> stores, ITypedPropertyChangeListener<TItem, TKey> listener)
		{
			CoreUtilities.ValidateNotNull(stores);
			_stores = new PropertyStoreMap<TKey>(stores);
			_listener = listener;

			foreach (TKey key in _stores)
			{
				var vcn = _stores[key] as ISupportValueChangeNotifications<TItem>;
				if (vcn != null)
					vcn.AddListener(new KeyListener(this, key));
			}
		}

		public PropertyStoreMap<TKey> PropertyStores
		{
			get { return _stores; }
		}

		public T GetValue<T>(TItem item, TKey key)
		{
			return PropertyStorageHelper.GetValue<TItem, T>(_stores[key], item);
		}

		public void SetValue<T>(TItem item, TKey key, T value)
		{
			PropertyStorageHelper.SetValue(_stores[key], item, value);
		}

		public bool HasValue(TItem item, TKey key)
		{
			var store = _stores[key];
			return store != null && store.HasValue(item);
		}

		private class KeyListener : IValueChangeListener<TItem>
		{
			private readonly PropertyStorage<TItem, TKey> _owner;
			private readonly TKey _key;

			internal KeyListener(PropertyStorage<TItem, TKey> owner, TKey key)
			{
				_owner = owner;
				_key = key;
			}

			public void OnValueChanged(TItem item)
			{
				if (_owner._listener != null)
					_owner._listener.OnPropertyValueChanged(item, _key, _owner);
			}
		}
	}

	internal static class PropertyStorageHelper
	{
		internal static T GetValue<TItem, T>(IPropertyStore store, TItem item)
		{
			var typed = store as IPropertyStore<TItem, T>;
			if (typed != null)
				return typed.GetValue(item);

			object value = store == null ? null : store.GetValue(item);
			return value is T ? (T)value : default(T);
		}

		internal static void SetValue<TItem, T>(IPropertyStore store, TItem item, T value)
		{
			var typed = store as IPropertyStore<TItem, T>;
			if (typed != null)
				typed.SetValue(item, value);
			else if (store != null)
				store.SetValue(item, value);
		}
	}

	#endregion // PropertyStorage

	#region DictionaryPropertyStorage

	/// <summary>A storage that keeps every value in a dictionary; missing values come from the default value factories.</summary>
	public class DictionaryPropertyStorage<TItem, TKey> : IPropertyStorage<TItem, TKey>
	{
		private readonly Dictionary<(TItem, TKey), object> _values = new Dictionary<(TItem, TKey), object>();
		private readonly ITypedPropertyChangeListener<TItem, TKey> _listener;
		private readonly IDictionary<TKey, StoragePropsInfo.DefaultValueFactory> _defaultValueFactories;

		public DictionaryPropertyStorage(ITypedPropertyChangeListener<TItem, TKey> listener, IDictionary<TKey, StoragePropsInfo.DefaultValueFactory> defaultValueFactories)
		{
			_listener = listener;
			_defaultValueFactories = defaultValueFactories;
		}

		public T GetValue<T>(TItem item, TKey key)
		{
			var k = (item, key);
			object value;
			StoragePropsInfo.DefaultValueFactory factory;

			if (!_values.TryGetValue(k, out value)
				&& _defaultValueFactories != null && _defaultValueFactories.TryGetValue(key, out factory) && factory != null)
				_values[k] = value = factory.Create(item);

			return value is T ? (T)value : default(T);
		}

		public void SetValue<T>(TItem item, TKey key, T value)
		{
			_values[(item, key)] = value;

			if (_listener != null)
				_listener.OnPropertyValueChanged(item, key, this);
		}

		public bool HasValue(TItem item, TKey key)
		{
			return _values.ContainsKey((item, key));
		}
	}

	#endregion // DictionaryPropertyStorage

	#region MetadataPropertyValueStore

	/// <summary>Holds named extra values of an item.</summary>
	public abstract class MetadataPropertyValueStore
	{
		public abstract object this[string key] { get; set; }

		protected abstract IEnumerable<string> Keys { get; }

		public static bool HasSameValues(MetadataPropertyValueStore x, MetadataPropertyValueStore y)
		{
			if (x == y)
				return true;

			if (x == null || y == null)
				return false;

			var keys = new HashSet<string>(x.Keys.Concat(y.Keys));
			return keys.All(k => object.Equals(x[k], y[k]));
		}

		public static int GetHashCode(MetadataPropertyValueStore store)
		{
			return store == null ? 0 : store.Keys.Aggregate(0, (h, k) => h ^ k.GetHashCode());
		}
	}

	public class DictionaryMetadataPropertyValueStore : MetadataPropertyValueStore
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public override object this[string key]
		{
			get
			{
				object value;
				_values.TryGetValue(key, out value);
				return value;
			}
			set { _values[key] = value; }
		}

		protected override IEnumerable<string> Keys
		{
			get { return _values.Keys; }
		}
	}

	#endregion // MetadataPropertyValueStore
}
