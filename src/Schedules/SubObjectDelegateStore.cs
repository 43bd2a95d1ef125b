/*
 * Stores a property that lives on a lazily allocated sub-object as though it belonged to the item
 * itself. SubObjectStore reads through the item's sub-object, returns the default when there is
 * none, and allocates and attaches one only when a non-default value is set.
 * SubObjectDelegateStoreFactory builds one such store per property key, puts it in the destination
 * store map and records the key's PropInfo. It also listens to the sub-object store, so when an
 * item's sub-object instance is replaced from outside, the recorded properties are copied from the
 * default storage into the item's current storage. An AntiRecursionList stops the factory's own
 * attach of a new sub-object from triggering that copy.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules
{
	internal class SubObjectStore<TItem, TSubObject, TValue> : DelegatePropertyStore<TItem, TValue>
	{
		private Infragistics.IPropertyStore<TItem, TSubObject> _subObjectStore;
		private Func<TItem, TSubObject> _allocateSubObj;
		private Infragistics.IPropertyStore<TSubObject, TValue> _subObjectPropStore;
		private Action<TItem, TSubObject> _setNewSubObject;

		internal SubObjectStore(Infragistics.IPropertyStore<TItem, TSubObject> subObjectStore, 
				Func<TItem, TSubObject> allocateSubObj, Infragistics.IPropertyStore<TSubObject, TValue> subObjectPropStore,
				Action<TItem, TSubObject> setNewSubObject = null)
		{
			_subObjectStore = subObjectStore;
			_allocateSubObj = allocateSubObj;
			_subObjectPropStore = subObjectPropStore;
			_setNewSubObject = setNewSubObject;

			// base setup
			_getter = this.GetValueHelper;
			_setter = this.SetValueHelper;
			_hasValue = this.HasValueHelper;
			_raisePropertyChangeNotifications = false;

			// Forwarding the sub-object store's notifications to this store's listeners makes a
			// sub-object swap show up as a change of this value.
			var vcn = _subObjectStore as Infragistics.ISupportValueChangeNotifications<TItem>;
			if (vcn != null)
				vcn.AddListener(base.Listeners);
		}

		private TValue GetValueHelper(TItem item)
		{
			TSubObject subObj = _subObjectStore.GetValue(item);
			if (subObj == null)
				return default(TValue);

			return _subObjectPropStore.GetValue(subObj);
		}

		/// <summary>
		/// For an int value, setting 0 with no sub-object returns without allocating, while setting
		/// 5 allocates a sub-object, sets 5 on it, and only then attaches it, so the object is
		/// already filled in when it becomes visible.
		/// </summary>
		private void SetValueHelper(TItem item, TValue value)
		{
			bool newSubObjCreated = false;
			TSubObject subObj = _subObjectStore.GetValue(item);
			if (subObj == null)
			{
				// nothing to store when the value is the default value
				if (_equalityComparer.Equals(value, default(TValue)))
					return;

				// alloc new subobject only if value is different than default value
				subObj = _allocateSubObj(item);
				newSubObjCreated = true;
			}

			// assign to subObject prop
			_subObjectPropStore.SetValue(subObj, value);

			// only set new object if it was freshly allocated
			if (newSubObjCreated)
			{
				if (_setNewSubObject != null)
					_setNewSubObject(item, subObj);
				else
					_subObjectStore.SetValue(item, subObj);
			}
		}

		/// <summary>
		/// An item without a sub-object never has a value.
		/// </summary>
		private bool HasValueHelper(TItem item)
		{
			TSubObject subObj = _subObjectStore.GetValue(item);
			return subObj != null && _subObjectPropStore.HasValue(subObj);
		}
	}

	internal class SubObjectDelegateStoreFactory<TItem, TSubObject> : Infragistics.IValueChangeListener<TItem>
		where TItem : class
	{
		private readonly Controls.Schedules.GanttStoragePropsInfo<TItem> _propsInfo;
		private readonly Infragistics.IPropertyStore<TItem, TSubObject> _subObjectStore;
		private readonly Func<TItem, TSubObject> _allocateSubObj;
		private readonly Infragistics.IMap<int, Infragistics.IPropertyStore> _destinationStoreMap;
		/// <summary>
		/// The PropInfo of every key passed to Create, in order; CopySubObjectProperties copies
		/// exactly these.
		/// </summary>
		private readonly List<StoragePropsInfo.PropInfo> _props = new List<StoragePropsInfo.PropInfo>();
		private AntiRecursionList _newObjectBeingSet = new AntiRecursionList();

		internal SubObjectDelegateStoreFactory(Controls.Schedules.GanttStoragePropsInfo<TItem> propsInfo, Infragistics.IMap<int, Infragistics.IPropertyStore> destinationStoreMap, 
			Infragistics.IPropertyStore<TItem, TSubObject> subObjectStore, 
			Func<TItem, TSubObject> allocateSubObj)
		{
			_propsInfo = propsInfo;
			_destinationStoreMap = destinationStoreMap;
			_subObjectStore = subObjectStore;
			_allocateSubObj = allocateSubObj;

			// setup value change listeners
			var vcn = _subObjectStore as Infragistics.ISupportValueChangeNotifications<TItem>;
			if (vcn != null)
				vcn.AddListener(this);
		}

		#region Create

		internal void Create<TValue>(int propertyKey, Func<TSubObject, TValue> getter, Action<TSubObject, TValue> setter,
				Func<TSubObject, bool> hasValue = null, bool raisePropertyChangeNotifications = true)
		{
			var subObjPropStore = new DelegatePropertyStore<TSubObject, TValue>(getter, setter, hasValue, raisePropertyChangeNotifications);
			this.Create<TValue>(propertyKey, subObjPropStore);
		}

		/// <summary>
		/// Props is indexed by property key; calling this again for a key replaces its map entry
		/// but records its PropInfo a second time.
		/// </summary>
		internal void Create<TValue>(int propertyKey, Infragistics.IPropertyStore<TSubObject, TValue> subObjPropStore)
		{
			_props.Add(_propsInfo.Props[propertyKey]);
			_destinationStoreMap[propertyKey] = new SubObjectStore<TItem, TSubObject, TValue>(_subObjectStore, _allocateSubObj, subObjPropStore, this.SetNewSubObject);
		}

		#endregion // Create

		#region CopySubObjectProperties

		internal void CopySubObjectProperties(TItem sourceItem, 
			Infragistics.IPropertyStorage<TItem, int> source, 
			TItem destItem, 
			Infragistics.IPropertyStorage<TItem, int> dest)
		{
			// Copying between the same storage is skipped.
			if (source != dest)
			{
				for (int i = 0, count = _props.Count; i < count; i++)
				{
					StoragePropsInfo.PropInfo prop = _props[i];
					prop.CopyValue(sourceItem, source, destItem, dest);
				}
			}
		}

		#endregion // CopySubObjectProperties

		#region SetNewSubObject

		private void SetNewSubObject(TItem item, TSubObject o)
		{
			// Enter fails when the item is already being set, so a nested attach for the same item
			// is skipped; Exit runs in finally so the guard is released even if SetValue throws.
			if (_newObjectBeingSet.Enter(item))
			{
				try
				{
					_subObjectStore.SetValue(item, o);
				}
				finally
				{
					_newObjectBeingSet.Exit(item);
				}
			}
		}

		#endregion // SetNewSubObject

		#region OnSubObjectInstanceChanged

		internal void OnSubObjectInstanceChanged(TItem item)
		{
			// A change raised by this factory's own SetNewSubObject is ignored; any other instance
			// change copies the recorded properties from the default storage to the item's
			// storage.
			if (_newObjectBeingSet.InProgress(item))
				return;

			this.CopySubObjectProperties(item, _propsInfo._defaultStorage, item, _propsInfo._storageRetriever(item));
		}

		#endregion // OnSubObjectInstanceChanged
        
		#region IValueChangeListener<TItem> Members

		void Infragistics.IValueChangeListener<TItem>.OnValueChanged(TItem item)
		{
			this.OnSubObjectInstanceChanged(item);
		}

		#endregion
	}
}
