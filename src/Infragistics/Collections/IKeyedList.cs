namespace Infragistics.Collections
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// An interface that extends IList&lt;TItem&gt; and adds support for mapping items to keys.
    /// </summary>
    /// <typeparam name="TItem">Type of item in the collection.</typeparam>
    /// <typeparam name="TKey">Type used as a key.</typeparam>
    public interface IKeyedList<TItem, TKey> : IList<TItem>, IList
    {
#pragma warning disable 1591

        /// <summary>
        /// Returns the number of items in the collection.
        /// </summary>
        new int Count { get; }

        /// <summary>
        /// Returns the item with the specified index.
        /// </summary>
        new TItem this[int index] { get; set; }

        /// <summary>
        /// Returns the item with the specified key.
        /// </summary>
        TItem this[TKey key] { get; }

        /// <summary>
        /// Returns a valud indicationg if the collection contains an item with the specified key
        /// </summary>
        /// <param name="key">The key to search for.</param>
        /// <returns>True if the the item was found.</returns>
        bool ContainsKey(TKey key);

        /// <summary>
        /// Returns the index of the item with the specified key.
        /// </summary>
        /// <param name="key">Key of the item to find.</param>
        int IndexOfKey(TKey key);

        /// <summary>
        /// Attempts to get the value with the specified key from the current instance.
        /// </summary>
        /// <param name="key">The key of the value to retrieve.</param>
        /// <param name="item">Variable to contain the retrieved value.</param>
        /// <returns>True if the value was retrieved.</returns>
        bool TryGetItem(TKey key, out TItem item);

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        new void Clear();

#pragma warning restore
    }
}
