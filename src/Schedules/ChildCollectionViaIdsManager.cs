/*
 * Keeps one child collection per parent filled with the children whose ids appear in that parent's
 * delimited id string, and keeps it current as the lists and stores change. The constructor builds
 * an index over the child list, hooks listeners on both lists and on the id and collection stores,
 * then populates every parent's existing collection. Two pieces of shared state drive the updates:
 * _childIdToParentMap maps each id to the parents that reference it, and _lastChildIdsStore
 * remembers the id string last applied to each parent. Child adds and removes go only to the
 * affected parents through that map, while other changes rebuild collections. All updates are
 * skipped while either list is a dirty ViewList and resume when its IsDirty notification arrives;
 * Dispose unhooks the listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Infragistics.Controls.Schedules
{
	internal class ChildCollectionViaIdsManager<TParent, TChild, TCollection> :
		Infragistics.IPropertyChangeListener, Infragistics.ITypedPropertyChangeListener<object, string>
		where TParent : class
		where TChild : class
		where TCollection : class, IList<TChild>
	{
		private readonly IList<TParent> _parentList;
		private readonly IList<TChild> _childList;
		private readonly Infragistics.IPropertyStore<TParent, string> _childIdsStore;
		private readonly Func<TChild, string> _idGetter;
		private readonly System.Collections.Generic.IComparer<string> _idComparer;
		private readonly IEqualityComparer<string> _idEqualityComparer;
		private readonly Infragistics.IPropertyStore<TParent, TCollection> _collectionStore;
		private readonly Infragistics.IPropertyStore<TParent, bool> _childCollectionInitializedStore;
		/// <summary>
		/// Ordered by _idComparer over the child list; child list collection changes reach this
		/// manager through its OnChildListChanged callback, not through OnPropertyValueChanged.
		/// </summary>
		private readonly Index<TChild, string> _index;
		private readonly Infragistics.ListParser _childIdsParser;
		private readonly Action<TCollection, IEnumerable<TChild>> _replaceChildCollectionContents;
		private ValueChangeListener<object, TParent> _childIdsListener;
		private ValueChangeListener<object, TParent> _collectionStoreListener;
		/// <summary>
		/// Reverse lookup built with _idEqualityComparer, so by default "T1" and "t1" share a key;
		/// a set left empty after removals stays in the dictionary.
		/// </summary>
		private readonly Dictionary<string, HashSet<TParent>> _childIdToParentMap;
		/// <summary>
		/// Holds the id string each parent was last populated from, so the old ids can be removed
		/// from the map even after the current string has changed.
		/// </summary>
		private readonly Infragistics.IPropertyStore<TParent, string> _lastChildIdsStore;
		/// <summary>
		/// Cached result of UpdateIsAnyListDirty, refreshed only on construction and on IsDirty
		/// notifications.
		/// </summary>
		private bool _isAnyListDirty;

		
		public ChildCollectionViaIdsManager(IList<TParent> parentList, IList<TChild> childList, Infragistics.IPropertyStore<TParent, string> childIdsStore, Infragistics.IPropertyStore<TParent, TCollection> collectionStore, Func<TChild, string> idGetter, IComparer<string> idComparer, IEqualityComparer<string> idEqualityComparer, Infragistics.IPropertyStore<TParent, bool> childCollectionInitializedStore = null, Action<TCollection, IEnumerable<TChild>> replaceChildCollectionContents = null, Infragistics.ListParser childIdsParser = null)
		{
			Infragistics.CoreUtilities.ValidateNotNull(parentList);
			Infragistics.CoreUtilities.ValidateNotNull(childList);
			Infragistics.CoreUtilities.ValidateNotNull(idGetter);
			Infragistics.CoreUtilities.ValidateNotNull(childIdsStore);
			Infragistics.CoreUtilities.ValidateNotNull(collectionStore);

			_parentList = parentList;
			_childList = childList;
			_childIdsStore = childIdsStore;
			_collectionStore = collectionStore;
			_idGetter = idGetter;
			_idComparer = idComparer ?? StringComparer.InvariantCultureIgnoreCase;
			_idEqualityComparer = idEqualityComparer ?? StringComparer.InvariantCultureIgnoreCase;
			// Without a supplied store, a private dictionary store whose default is false is used.
			_childCollectionInitializedStore = childCollectionInitializedStore ?? new Infragistics.DictionaryPropertyStore<TParent, bool>(null, false);
			_replaceChildCollectionContents = replaceChildCollectionContents;
			_childIdsParser = childIdsParser;
			_childIdToParentMap = new Dictionary<string, HashSet<TParent>>(_idEqualityComparer);
			_lastChildIdsStore = new Infragistics.DictionaryPropertyStore<TParent, string>(null, null);

			// By default, ids are split on commas.
			if (_childIdsParser == null)
				_childIdsParser = Infragistics.ListParser.CreateDefault(',');

			_index = new Index<TChild, string>(_childList, i => _idGetter(i), _idComparer, this.OnChildListChanged);

			// The dirty flag must be computed before populating, because
			// RepopulateChildCollections does nothing while it is set.
			this.HookUnhook(true);

			this.UpdateIsAnyListDirty();
			this.RepopulateChildCollections();
		}

		/// <summary>
		/// Only a ViewList can be dirty, so any other list type always counts as clean.
		/// </summary>
		private static bool IsViewListDirty<T>(IList<T> list) where T : class
		{
			var viewList = list as Infragistics.Collections.ViewList<T>;
			return viewList != null && viewList.IsDirty;
		}

		/// <summary>
		/// Objects that do not support property change notifications are ignored.
		/// </summary>
		private void HookUnhookHelper(object nccObj, bool hook)
		{
			var ncc = nccObj as Infragistics.ISupportPropertyChangeNotifications;

			if (ncc != null)
			{
				if (hook)
					ncc.AddListener(this, true);
				else
					ncc.RemoveListener(this);
			}
		}

		/// <summary>
		/// The listener is created once and kept in the field, so unhooking removes the same
		/// instance that was added; if none was ever created, unhook does nothing.
		/// </summary>
		private void HookUnhookHelper<T>(object vcnObj, ref ValueChangeListener<object, T> listener, Action<object, T> callback, bool hook)
		{
			var vcn = vcnObj as Infragistics.ISupportValueChangeNotifications<T>;

			if (vcn != null)
			{
				if (hook)
				{
					if (listener == null)
						listener = new ValueChangeListener<object, T>(this, callback);

					vcn.AddListener(listener);
				}
				else
				{
					if (listener != null)
						vcn.RemoveListener(listener);
				}
			}
		}

		private void HookUnhook(bool hook)
		{
			this.HookUnhookHelper(_parentList, hook);
			this.HookUnhookHelper(_childList, hook);
			this.HookUnhookHelper(_childIdsStore, ref _childIdsListener, ChildCollectionViaIdsManager<TParent, TChild, TCollection>.OnChildIdsChangedHandler, hook);
			this.HookUnhookHelper(_collectionStore, ref _collectionStoreListener, ChildCollectionViaIdsManager<TParent, TChild, TCollection>.OnCollectionInstanceChangedHandler, hook);
		}

		internal void Dispose()
		{
			this.HookUnhook(false);
		}

		/// <summary>
		/// Runs when a parent's id string changes; the manager arrives as the listener owner and is
		/// cast back.
		/// </summary>
		private static void OnChildIdsChangedHandler(object ownerObj, TParent parent)
		{
			var thisObj = ownerObj as ChildCollectionViaIdsManager<TParent, TChild, TCollection>;
			thisObj.RefreshChildCollection(parent);
		}

		/// <summary>
		/// A replaced collection instance is filled from scratch, but only if the store holds one,
		/// because allocateIfNecessary is false.
		/// </summary>
		private static void OnCollectionInstanceChangedHandler(object ownerObj, TParent parent)
		{
			var thisObj = ownerObj as ChildCollectionViaIdsManager<TParent, TChild, TCollection>;
			thisObj.PopulateChildCollection(parent, false);
		}

		/// <summary>
		/// Adding creates a parent set on demand, and because it is a HashSet an id repeated in one
		/// string adds the parent once; removing skips ids that have no set.
		/// </summary>
		private void UpdateChildIdToParentMapHelper(TParent parent, IEnumerable<string> childIds, bool add)
		{
			foreach (var id in childIds)
			{
				HashSet<TParent> parentSet;

				if (!_childIdToParentMap.TryGetValue(id, out parentSet))
				{
					if (add)
					{
						_childIdToParentMap[id] = parentSet = new HashSet<TParent>();
					}
				}

				if (parentSet != null)
				{
					if (add)
					{
						parentSet.Add(parent);
					}
					else
					{
						parentSet.Remove(parent);
					}
				}
			}
		}

		private void RemoveEntriesFromChildIdToParentMap(TParent parent)
		{
			var lastChildIdsStr = _lastChildIdsStore.GetValue(parent);

			if (!string.IsNullOrEmpty(lastChildIdsStr))
			{
				var childIds = this.ParseIds(lastChildIdsStr);
				this.UpdateChildIdToParentMapHelper(parent, childIds, false);
			}
		}

		private void AddEntriesFromChildIdToParentMap(TParent parent, IEnumerable<string> childIds)
		{
			this.UpdateChildIdToParentMapHelper(parent, childIds, true);
		}

		/// <summary>
		/// The check is a plain string comparison, so any textual difference, even a case or
		/// spacing change, repopulates the collection.
		/// </summary>
		private void RefreshChildCollection(TParent parent)
		{
			var lastChildIdsStr = _lastChildIdsStore.GetValue(parent);
			var curChildIdsStr = _childIdsStore.GetValue(parent);

			if (lastChildIdsStr != curChildIdsStr)
			{
				this.PopulateChildCollection(parent, false);
			}
		}

		/// <summary>
		/// When allocateIfNecessary is false and the store holds no value, the store is not read at
		/// all; a null collection means nothing is populated.
		/// </summary>
		private void PopulateChildCollection(TParent parent, bool allocateIfNecessary)
		{
			TCollection childTasks = !allocateIfNecessary && !_collectionStore.HasValue(parent)
				? default(TCollection)
				: _collectionStore.GetValue(parent);

			if (childTasks != null)
			{
				this.PopulateChildCollection(parent, childTasks);
			}
		}

		/// <summary>
		/// The old map entries must be removed before the new string is recorded, since removal
		/// parses the last recorded string.
		/// </summary>
		private void PopulateChildCollection(TParent parent, TCollection childColl)
		{
			this.RemoveEntriesFromChildIdToParentMap(parent);

			var idsStr = _childIdsStore.GetValue(parent);
			var ids = this.ParseIds(idsStr);

			this.AddEntriesFromChildIdToParentMap(parent, ids);

			_lastChildIdsStore.SetValue(parent, idsStr);

			// The query is lazy and follows id order, dropping ids with no matching child; for
			// example, "t1,t9,t2" with no child t9 yields the children for t1 and t2.
			var childNodes =
				from id in ids
				select new { id, task = _index.GetAnyMatchingItem(id) } into a
				where null != a.task
				select a.task;

			// The optional callback receives the new contents; otherwise the collection is cleared
			// and refilled.
			if (_replaceChildCollectionContents != null)
				_replaceChildCollectionContents(childColl, childNodes);
			else
			{
				childColl.Clear();

				foreach (var task in childNodes)
					childColl.Add(task);
			}
		}

		/// <summary>
		/// Only parents whose last applied ids include this child's id are touched, and an added
		/// child goes to the end of each collection through Add.
		/// </summary>
		private void OnChildAddedRemoved(TChild item, bool added)
		{
			var id = _idGetter(item);

			HashSet<TParent> parentSet;
			if (_childIdToParentMap.TryGetValue(id, out parentSet))
			{
				foreach (var parent in parentSet)
				{
					var tasks = _collectionStore.HasValue(parent)
						? _collectionStore.GetValue(parent)
						: default(TCollection);

					if (tasks != null)
					{
						if (added)
							tasks.Add(item);
						else
							tasks.Remove(item);
					}
				}
			}
		}

		private void UpdateIsAnyListDirty()
		{
			_isAnyListDirty = IsViewListDirty(_parentList) || IsViewListDirty(_childList);
		}

		/// <summary>
		/// Skipped while any list is dirty; the IsDirty notification calls it again once the lists
		/// are clean.
		/// </summary>
		internal void RepopulateChildCollections()
		{
			if (!_isAnyListDirty)
			{
				foreach (var parent in _parentList)
					this.PopulateChildCollection(parent, false);
			}
		}

		/// <summary>
		/// Populates existing collections for every parent in _parentList, never allocating new
		/// ones.
		/// </summary>
		internal void RepopulateChildCollectionsHelper(System.Collections.IList parents, bool allocateIfNecessary)
		{
			foreach (TParent parent in _parentList)
				this.PopulateChildCollection(parent, false);
		}

		private IList<string> ParseIds(string idsText)
		{
			// A null id string is parsed as empty, giving no ids.
			return _childIdsParser.ParseList(idsText ?? string.Empty, true);
		}

		private void OnChildListChanged(NotifyCollectionChangedEventArgs args)
		{
			if (_isAnyListDirty)
				return;

			// Add and Remove are applied incrementally through the map; Replace, Move and Reset
			// rebuild every existing collection.
			switch (args.Action)
			{
				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Remove:
					{
						bool add = NotifyCollectionChangedAction.Add == args.Action;

						var childItems = (IList)(add ? args.NewItems : args.OldItems);

						foreach (TChild item in childItems)
							this.OnChildAddedRemoved(item, add);

						break;
					}
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
				case NotifyCollectionChangedAction.Reset:
					this.RepopulateChildCollections();
					break;
			}
		}

		private void OnParentListChanged(NotifyCollectionChangedEventArgs args)
		{
			if (_isAnyListDirty)
				return;

			switch (args.Action)
			{
				case NotifyCollectionChangedAction.Add:
					this.RepopulateChildCollectionsHelper(args.NewItems, false);
					break;
				case NotifyCollectionChangedAction.Remove:
					{
						// Dropping the removed parent's map entries keeps later child changes away
						// from its collection; parents that were never populated have nothing to
						// remove.
						foreach (TParent parent in args.OldItems)
						{
							if (_lastChildIdsStore.HasValue(parent))
								this.RemoveEntriesFromChildIdToParentMap(parent);
						}
						break;
					}
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
				case NotifyCollectionChangedAction.Reset:
					// Only parents whose current id string differs from the last applied one are
					// repopulated.
					foreach (TParent parent in _parentList)
						this.RefreshChildCollection(parent);
					break;
			}
		}

		#region ITypedPropertyChangeListener<object,string> Members

		void Infragistics.ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged(object item, string property, object extraInfo)
		{
			var args = extraInfo as NotifyCollectionChangedEventArgs;

			// Collection change arguments are acted on only for the parent list; any other
			// notification from either list matters only when the property is IsDirty.
			if (args != null)
			{
				if (item == _parentList)
				{
					this.OnParentListChanged(args);
				} 
			}
			else if (_parentList == item || _childList == item)
			{
				if ("IsDirty" == property)
				{
					this.UpdateIsAnyListDirty();
					this.RepopulateChildCollections();
				}
			}
		}

		#endregion
	}	
}
