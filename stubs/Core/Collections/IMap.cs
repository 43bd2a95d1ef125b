// Stand-in for the maker's core library: a key/value map and the factory that creates maps. Written from its callers in src/.
using System.Collections;
using System.Collections.Generic;

namespace Infragistics
{
	/// <summary>A key/value map whose indexer returns the default value for a key that holds none.</summary>
	public interface IMap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
	{
		TValue this[TKey key] { get; set; }
		int Count { get; }
		bool ContainsKey(TKey key);
		bool TryGetValue(TKey key, out TValue value);
	}

	public static class MapsFactory
	{
		public static IMap<TKey, TValue> CreateMapHelper<TKey, TValue>()
		{
			return new DictionaryMap<TKey, TValue>();
		}

		/// <summary>Sets <paramref name="value"/> for each of <paramref name="keys"/>.</summary>
		public static void SetValues<TKey, TValue>(IMap<TKey, TValue> map, IEnumerable<TKey> keys, TValue value)
		{
			foreach (TKey key in keys)
				map[key] = value;
		}

		private class DictionaryMap<TKey, TValue> : IMap<TKey, TValue>
		{
			private readonly Dictionary<TKey, TValue> _table = new Dictionary<TKey, TValue>();

			public TValue this[TKey key]
			{
				get
				{
					TValue value;
					_table.TryGetValue(key, out value);
					return value;
				}
				set { _table[key] = value; }
			}

			public int Count
			{
				get { return _table.Count; }
			}

			public bool ContainsKey(TKey key)
			{
				return _table.ContainsKey(key);
			}

			public bool TryGetValue(TKey key, out TValue value)
			{
				return _table.TryGetValue(key, out value);
			}

			public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
			{
				return _table.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return _table.GetEnumerator();
			}
		}
	}
}
