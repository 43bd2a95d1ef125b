// Stand-in for the maker's core library: general helpers (argument checks, double comparison, sorting, list wrappers). Written from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Infragistics
{
	/// <summary>General helpers shared by the controls.</summary>
	public static class CoreUtilities
	{
		#region Validation

		public static void ValidateNotNull(object value, string paramName = null)
		{
			if (value == null)
				throw new ArgumentNullException(paramName ?? "value");
		}

		public static void RaiseReadOnlyCollectionException()
		{
			throw new NotSupportedException("The collection is read-only.");
		}

		#endregion // Validation

		#region Double comparison

		private const double Epsilon = 1e-10;

		public static bool AreClose(double x, double y)
		{
			if (x == y)
				return true;

			double tolerance = (Math.Abs(x) + Math.Abs(y) + 10.0) * Epsilon;
			double delta = x - y;
			return -tolerance < delta && tolerance > delta;
		}

		public static bool GreaterThan(double x, double y)
		{
			return x > y && !AreClose(x, y);
		}

		public static bool LessThan(double x, double y)
		{
			return x < y && !AreClose(x, y);
		}

		public static bool LessThanOrClose(double x, double y)
		{
			return x < y || AreClose(x, y);
		}

		#endregion // Double comparison

		#region Collections

		public static bool HasItems(IEnumerable items)
		{
			if (items == null)
				return false;

			ICollection collection = items as ICollection;
			if (collection != null)
				return collection.Count > 0;

			IEnumerator e = items.GetEnumerator();
			try
			{
				return e.MoveNext();
			}
			finally
			{
				(e as IDisposable)?.Dispose();
			}
		}

		/// <summary>Compares two sequences item by item.</summary>
		public static bool AreEqual<T>(IEnumerable<T> x, IEnumerable<T> y, IEqualityComparer<T> comparer)
		{
			if (ReferenceEquals(x, y))
				return true;

			if (x == null || y == null)
				return false;

			ICollection<T> cx = x as ICollection<T>, cy = y as ICollection<T>;
			if (cx != null && cy != null && cx.Count != cy.Count)
				return false;

			return x.SequenceEqual(y, comparer ?? EqualityComparer<T>.Default);
		}

		public static IComparer<T> CreateComparer<T>(Comparison<T> comparison)
		{
			ValidateNotNull(comparison, "comparison");
			return Comparer<T>.Create(comparison);
		}

		/// <summary>Sorts the list in place with a stable merge sort.</summary>
		public static void SortMergeGeneric<T>(IList<T> list, IComparer<T> comparer)
		{
			ValidateNotNull(list, "list");
			comparer = comparer ?? Comparer<T>.Default;

			int count = list.Count;
			if (count < 2)
				return;

			T[] items = list.ToArray();
			T[] buffer = new T[count];
			MergeSort(items, buffer, 0, count, comparer);

			for (int i = 0; i < count; i++)
			{
				if (!ReferenceEquals(list[i], items[i]))
					list[i] = items[i];
			}
		}

		private static void MergeSort<T>(T[] items, T[] buffer, int start, int end, IComparer<T> comparer)
		{
			if (end - start < 2)
				return;

			int mid = (start + end) / 2;
			MergeSort(items, buffer, start, mid, comparer);
			MergeSort(items, buffer, mid, end, comparer);

			if (comparer.Compare(items[mid - 1], items[mid]) <= 0)
				return;

			int i = start, j = mid, k = start;
			while (i < mid && j < end)
				buffer[k++] = comparer.Compare(items[j], items[i]) < 0 ? items[j++] : items[i++];

			while (i < mid)
				buffer[k++] = items[i++];

			while (j < end)
				buffer[k++] = items[j++];

			Array.Copy(buffer, start, items, start, end - start);
		}

		public static void Swap<T>(ref T x, ref T y)
		{
			T temp = x;
			x = y;
			y = temp;
		}

		#endregion // Collections

		#region Misc

		public static object GetWeakReferenceTargetSafe(WeakReference reference)
		{
			if (reference == null)
				return null;

			try
			{
				return reference.Target;
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}

		/// <summary>Converts a value to the target type; returns null when it cannot be converted.</summary>
		public static object ConvertDataValue(object value, Type targetType, CultureInfo culture, string format)
		{
			ValidateNotNull(targetType, "targetType");

			if (value == null || value is DBNull)
				return null;

			Type underlying = Nullable.GetUnderlyingType(targetType) ?? targetType;

			if (underlying.IsInstanceOfType(value))
				return value;

			culture = culture ?? CultureInfo.CurrentCulture;

			try
			{
				string text = value as string;
				if (text != null)
				{
					TypeConverter converter = TypeDescriptor.GetConverter(underlying);
					if (converter.CanConvertFrom(typeof(string)))
						return converter.ConvertFromString(null, culture, text);
				}

				if (underlying == typeof(string))
				{
					IFormattable formattable = value as IFormattable;
					return formattable != null ? formattable.ToString(format, culture) : value.ToString();
				}

				if (underlying.IsEnum)
					return Enum.ToObject(underlying, value);

				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
					return Convert.ChangeType(value, underlying, culture);

				TypeConverter valueConverter = TypeDescriptor.GetConverter(value.GetType());
				if (valueConverter.CanConvertTo(underlying))
					return valueConverter.ConvertTo(null, culture, value, underlying);
			}
			catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is NotSupportedException || ex is ArgumentException)
			{
			}

			return null;
		}

		/// <summary>Builds the relative pack uri of a resource compiled into the assembly.</summary>
		public static Uri BuildEmbeddedResourceUri(Assembly assembly, string resourcePath)
		{
			ValidateNotNull(assembly, "assembly");
			ValidateNotNull(resourcePath, "resourcePath");

			return new Uri("/" + assembly.GetName().Name + ";component/" + resourcePath.Replace('\\', '/').TrimStart('/'), UriKind.Relative);
		}

		public static bool IsDebuggerLogging()
		{
			return Debugger.IsLogging();
		}

		public static void DebuggerLog(int level, string category, string message)
		{
			Debugger.Log(level, category, message);
		}

		#endregion // Misc

		#region TypedList

		/// <summary>Presents a non-generic list as a typed list.</summary>
		public class TypedList<T> : IList<T>
		{
			private readonly IList _list;

			public TypedList(IList list)
			{
				ValidateNotNull(list, "list");
				_list = list;
			}

			protected IList List { get { return _list; } }

			public T this[int index]
			{
				get { return (T)_list[index]; }
				set { _list[index] = value; }
			}

			public int Count { get { return _list.Count; } }

			public bool IsReadOnly { get { return _list.IsReadOnly; } }

			public void Add(T item) { _list.Add(item); }

			public void Clear() { _list.Clear(); }

			public bool Contains(T item) { return _list.Contains(item); }

			public void CopyTo(T[] array, int arrayIndex) { _list.CopyTo(array, arrayIndex); }

			public IEnumerator<T> GetEnumerator()
			{
				foreach (object item in _list)
					yield return (T)item;
			}

			public int IndexOf(T item) { return _list.IndexOf(item); }

			public void Insert(int index, T item) { _list.Insert(index, item); }

			public bool Remove(T item)
			{
				int index = _list.IndexOf(item);
				if (index < 0)
					return false;

				_list.RemoveAt(index);
				return true;
			}

			public void RemoveAt(int index) { _list.RemoveAt(index); }

			IEnumerator IEnumerable.GetEnumerator() { return _list.GetEnumerator(); }
		}

		/// <summary>A <see cref="TypedList{T}"/> that passes on the change notifications of its source.</summary>
		public class ObservableTypedList<T> : TypedList<T>, INotifyCollectionChanged
		{
			public ObservableTypedList(IList list)
				: base(list)
			{
			}

			public event NotifyCollectionChangedEventHandler CollectionChanged
			{
				add
				{
					INotifyCollectionChanged source = this.List as INotifyCollectionChanged;
					if (source != null)
						source.CollectionChanged += value;
				}
				remove
				{
					INotifyCollectionChanged source = this.List as INotifyCollectionChanged;
					if (source != null)
						source.CollectionChanged -= value;
				}
			}
		}

		#endregion // TypedList

		#region AggregateEnumerable

		/// <summary>Enumerates several sequences one after the other.</summary>
		public class AggregateEnumerable<T> : IEnumerable<T>
		{
			private readonly IEnumerable<T>[] _sources;

			public AggregateEnumerable(params IEnumerable<T>[] sources)
			{
				_sources = sources ?? new IEnumerable<T>[0];
			}

			public IEnumerator<T> GetEnumerator()
			{
				foreach (IEnumerable<T> source in _sources)
				{
					if (source == null)
						continue;

					foreach (T item in source)
						yield return item;
				}
			}

			IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }
		}

		#endregion // AggregateEnumerable
	}
}
