// Stand-in for the maker's core library: collections that hold their items (or keys and values) through weak references. Written from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Infragistics.Collections
{
	#region WeakList<T>

	/// <summary>A list of weakly held items; the collected ones drop out.</summary>
	public class WeakList<T> : IEnumerable<T> where T : class
	{
		private readonly List<WeakReference> _items = new List<WeakReference>();

		public void Add(T item)
		{
			_items.Add(new WeakReference(item));
		}

		public bool Remove(T item)
		{
			int index = _items.FindIndex(r => r.Target == item);

			if (index >= 0)
				_items.RemoveAt(index);

			this.Compact();
			return index >= 0;
		}

		public void Clear()
		{
			_items.Clear();
		}

		public IEnumerator<T> GetEnumerator()
		{
			foreach (WeakReference r in _items.ToArray())
			{
				var item = r.Target as T;

				if (item != null)
					yield return item;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		private void Compact()
		{
			_items.RemoveAll(r => !r.IsAlive);
		}
	}

	#endregion // WeakList<T>

	#region WeakSet<T>

	/// <summary>A set of weakly held items (compared by reference); the collected ones drop out.</summary>
	public class WeakSet<T> : IEnumerable<T> where T : class
	{
		private readonly WeakDictionary<T, object> _items = new WeakDictionary<T, object>(true, false, WeakDictionary<T, object>.ReferenceComparer);

		/// <summary>Adds the item; returns false when the set held it already.</summary>
		public bool Add(T item)
		{
			object dummy;

			if (_items.TryGetValue(item, out dummy))
				return false;

			_items[item] = null;
			return true;
		}

		public void Clear()
		{
			_items.Clear();
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _items.Keys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}

	#endregion // WeakSet<T>

	#region WeakDictionary<TKey, TValue>

	/// <summary>A dictionary whose keys and/or values are held weakly; an entry whose key or value was collected drops out.</summary>
	public class WeakDictionary<TKey, TValue>
	{
		internal static readonly IEqualityComparer<TKey> ReferenceComparer = new RefComparer();

		private readonly bool _weakKeys;
		private readonly bool _weakValues;
		private readonly IEqualityComparer<TKey> _keyComparer;
		private readonly Dictionary<object, object> _table;

		public WeakDictionary(bool weakKeys, bool weakValues)
			: this(weakKeys, weakValues, null)
		{
		}

		internal WeakDictionary(bool weakKeys, bool weakValues, IEqualityComparer<TKey> keyComparer)
		{
			_weakKeys = weakKeys;
			_weakValues = weakValues;
			_keyComparer = keyComparer ?? EqualityComparer<TKey>.Default;
			_table = new Dictionary<object, object>(new EntryComparer(_keyComparer));
		}

		public TValue this[TKey key]
		{
			set
			{
				this.Compact();
				_table.Remove(key);
				_table[_weakKeys ? new WeakKey(key, _keyComparer.GetHashCode(key)) : (object)key] = _weakValues ? new WeakReference(value) : (object)value;
			}
		}

		public int Count
		{
			get { this.Compact(); return _table.Count; }
		}

		/// <summary>The keys that are still alive.</summary>
		public IEnumerable<TKey> Keys
		{
			get
			{
				this.Compact();

				return _table.Keys.Select(k => Unwrap(k)).Where(k => k is TKey).Cast<TKey>().ToArray();
			}
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			object stored;

			if (key != null && _table.TryGetValue(key, out stored))
			{
				object target = _weakValues ? ((WeakReference)stored).Target : stored;

				if (target != null || !_weakValues)
				{
					value = (TValue)target;
					return true;
				}

				_table.Remove(key);
			}

			value = default(TValue);
			return false;
		}

		public bool Remove(TKey key)
		{
			return key != null && _table.Remove(key);
		}

		public void Clear()
		{
			_table.Clear();
		}

		private void Compact()
		{
			var dead = _table.Where(e => (_weakKeys && !((WeakKey)e.Key).Ref.IsAlive) || (_weakValues && !((WeakReference)e.Value).IsAlive))
				.Select(e => e.Key).ToList();

			foreach (object key in dead)
				_table.Remove(key);
		}

		private static object Unwrap(object entryKey)
		{
			var weak = entryKey as WeakKey;

			return weak != null ? weak.Ref.Target : entryKey;
		}

		#region Nested types

		private class WeakKey
		{
			internal readonly WeakReference Ref;
			internal readonly int Hash;

			internal WeakKey(object key, int hash)
			{
				this.Ref = new WeakReference(key);
				this.Hash = hash;
			}
		}

		private class EntryComparer : IEqualityComparer<object>
		{
			private readonly IEqualityComparer<TKey> _comparer;

			internal EntryComparer(IEqualityComparer<TKey> comparer)
			{
				_comparer = comparer;
			}

			public new bool Equals(object x, object y)
			{
				if (x == y)
					return true;

				object a = Unwrap(x), b = Unwrap(y);

				// a collected key only equals its own entry
				return a is TKey && b is TKey && _comparer.Equals((TKey)a, (TKey)b);
			}

			public int GetHashCode(object obj)
			{
				var weak = obj as WeakKey;

				return weak != null ? weak.Hash : _comparer.GetHashCode((TKey)obj);
			}
		}

		private class RefComparer : IEqualityComparer<TKey>
		{
			public bool Equals(TKey x, TKey y)
			{
				return ReferenceEquals(x, y);
			}

			public int GetHashCode(TKey obj)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
			}
		}

		#endregion // Nested types
	}

	#endregion // WeakDictionary<TKey, TValue>
}
