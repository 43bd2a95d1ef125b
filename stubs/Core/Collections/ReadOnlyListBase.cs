// Stand-in for the maker's core library: the read-only list base shared by the aggregate and view lists. Written from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Collections
{
	/// <summary>A read-only <see cref="IList{T}"/> over <see cref="Count"/> and <see cref="GetItem"/>; every change throws.</summary>
	public abstract class ReadOnlyListBase<T> : IList<T>, IList
	{
		public abstract int Count { get; }

		protected abstract T GetItem(int index);

		public T this[int index]
		{
			get { return this.GetItem(index); }
			set { throw ReadOnly(); }
		}

		public virtual int IndexOf(T item)
		{
			var comparer = EqualityComparer<T>.Default;

			for (int i = 0, count = this.Count; i < count; i++)
			{
				if (comparer.Equals(this.GetItem(i), item))
					return i;
			}

			return -1;
		}

		public bool Contains(T item)
		{
			return this.IndexOf(item) >= 0;
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			foreach (T item in this)
				array[arrayIndex++] = item;
		}

		public virtual IEnumerator<T> GetEnumerator()
		{
			for (int i = 0, count = this.Count; i < count; i++)
				yield return this.GetItem(i);
		}

		private static Exception ReadOnly()
		{
			return new NotSupportedException("The collection is read-only.");
		}

		#region Interfaces

		bool ICollection<T>.IsReadOnly { get { return true; } }
		void ICollection<T>.Add(T item) { throw ReadOnly(); }
		void ICollection<T>.Clear() { throw ReadOnly(); }
		bool ICollection<T>.Remove(T item) { throw ReadOnly(); }
		void IList<T>.Insert(int index, T item) { throw ReadOnly(); }
		void IList<T>.RemoveAt(int index) { throw ReadOnly(); }
		IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }

		object IList.this[int index]
		{
			get { return this.GetItem(index); }
			set { throw ReadOnly(); }
		}

		bool IList.IsReadOnly { get { return true; } }
		bool IList.IsFixedSize { get { return true; } }
		int IList.Add(object value) { throw ReadOnly(); }
		void IList.Clear() { throw ReadOnly(); }
		void IList.Insert(int index, object value) { throw ReadOnly(); }
		void IList.Remove(object value) { throw ReadOnly(); }
		void IList.RemoveAt(int index) { throw ReadOnly(); }
		bool IList.Contains(object value) { return value is T && this.Contains((T)value); }
		int IList.IndexOf(object value) { return value is T ? this.IndexOf((T)value) : -1; }
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return this; } }

		void ICollection.CopyTo(Array array, int index)
		{
			foreach (T item in this)
				array.SetValue(item, index++);
		}

		#endregion // Interfaces
	}
}
