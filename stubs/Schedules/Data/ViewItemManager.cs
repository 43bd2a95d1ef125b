// Stand-in for the maker's schedule core library: the listener of a bound data list and the managers that create one view item per data item. Written from its callers in src/.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Primitives
{
	/// <summary>Listens to a data list's CollectionChanged and to the PropertyChanged of each of its items.</summary>
	public class DataListEventListener
	{
		private IEnumerable _list;
		private readonly HashSet<INotifyPropertyChanged> _hookedItems = new HashSet<INotifyPropertyChanged>(DataItemReferenceComparer.Instance);

		/// <summary>Raised for a change of the list.</summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>Raised for a property change of one of the list's items (the sender is the item).</summary>
		public event PropertyChangedEventHandler ItemPropertyChanged;

		public IEnumerable List
		{
			get { return _list; }
			set
			{
				if (_list == value)
					return;

				var ncc = _list as INotifyCollectionChanged;
				if (ncc != null)
					ncc.CollectionChanged -= this.OnCollectionChanged;

				_list = value;

				ncc = _list as INotifyCollectionChanged;
				if (ncc != null)
					ncc.CollectionChanged += this.OnCollectionChanged;

				this.RehookAll();
			}
		}

		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
					this.HookItems(e.OldItems, false);
					this.HookItems(e.NewItems, true);
					break;
				case NotifyCollectionChangedAction.Reset:
					this.RehookAll();
					break;
			}

			var handler = this.CollectionChanged;
			if (handler != null)
				handler(this, e);
		}

		private void RehookAll()
		{
			foreach (var item in new List<INotifyPropertyChanged>(_hookedItems))
				item.PropertyChanged -= this.OnItemPropertyChanged;

			_hookedItems.Clear();

			if (_list != null)
				this.HookItems(_list, true);
		}

		private void HookItems(IEnumerable items, bool hook)
		{
			if (items == null)
				return;

			foreach (object item in items)
			{
				var npc = item as INotifyPropertyChanged;
				if (npc == null)
					continue;

				if (hook && _hookedItems.Add(npc))
					npc.PropertyChanged += this.OnItemPropertyChanged;
				else if (!hook && _hookedItems.Remove(npc))
					npc.PropertyChanged -= this.OnItemPropertyChanged;
			}
		}

		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var handler = this.ItemPropertyChanged;
			if (handler != null)
				handler(sender, e);
		}
	}

	/// <summary>Compares objects by reference (data items may override Equals).</summary>
	internal class DataItemReferenceComparer : IEqualityComparer<object>, IEqualityComparer<INotifyPropertyChanged>
	{
		internal static readonly DataItemReferenceComparer Instance = new DataItemReferenceComparer();

		bool IEqualityComparer<object>.Equals(object x, object y) { return x == y; }
		int IEqualityComparer<object>.GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
		bool IEqualityComparer<INotifyPropertyChanged>.Equals(INotifyPropertyChanged x, INotifyPropertyChanged y) { return x == y; }
		int IEqualityComparer<INotifyPropertyChanged>.GetHashCode(INotifyPropertyChanged obj) { return RuntimeHelpers.GetHashCode(obj); }
	}
}

namespace Infragistics
{
	/// <summary>
	/// Creates one view item per data item and keeps it for as long as the data item is in the list; the view item
	/// holds an <see cref="IdToken"/> that leads back to its data item.
	/// </summary>
	public abstract class ViewItemManager<TViewItem> : IViewItemFactory<TViewItem>
		where TViewItem : class
	{
		/// <summary>Held by a view item: its data item.</summary>
		public class IdToken
		{
			internal IdToken(object dataItem)
			{
				this.DataItem = dataItem;
			}

			public object DataItem { get; private set; }
		}

		private readonly IFieldValueAccessor _idField;
		private readonly IFieldValueAccessor _viewItemIdField;
		private readonly Dictionary<object, TViewItem> _viewItems = new Dictionary<object, TViewItem>(DataItemReferenceComparer.Instance);
		private TViewItem _addNewItem;

		protected ViewItemManager(IFieldValueAccessor idField, DataListEventListener dataListEventListener, IFieldValueAccessor viewItemIdField = null)
		{
			_idField = idField;
			_viewItemIdField = viewItemIdField;

			if (dataListEventListener != null)
				dataListEventListener.CollectionChanged += this.OnListChanged;
		}

		#region Overridables

		internal abstract TViewItem AllocateViewItem();

		protected abstract IdToken GetIdToken(TViewItem item);

		protected abstract void SetIdToken(TViewItem item, IdToken idToken);

		/// <summary>Called when the data item of the view item changed.</summary>
		internal abstract void NotifyDataItemChanged(TViewItem item);

		/// <summary>Called once the new view item holds its id token.</summary>
		internal abstract void InitializeNewViewItem(TViewItem item);

		/// <summary>Returns the id for a data item added for a view item, or null for none.</summary>
		internal virtual object CreateIdOverride(TViewItem viewItem, object dataItem)
		{
			return null;
		}

		#endregion // Overridables

		/// <summary>True while the view item is being added to the data list from the view side.</summary>
		internal bool IsAddNewItem(TViewItem item)
		{
			return item != null && item == _addNewItem;
		}

		public TViewItem CreateViewItem(object dataItem)
		{
			if (dataItem == null)
				return null;

			var viewItem = dataItem as TViewItem;
			if (viewItem != null)
				return viewItem;

			if (_viewItems.TryGetValue(dataItem, out viewItem))
				return viewItem;

			viewItem = this.AllocateViewItem();
			this.SetIdToken(viewItem, new IdToken(dataItem));
			_viewItems[dataItem] = viewItem;
			this.InitializeNewViewItem(viewItem);
			return viewItem;
		}

		internal bool TryGetViewItem(object dataItem, out TViewItem viewItem)
		{
			viewItem = null;
			return dataItem != null && _viewItems.TryGetValue(dataItem, out viewItem);
		}

		/// <summary>
		/// Joins a view item made on the view side to its new data item: lets <paramref name="pushValues"/> write the
		/// view item's values into it, gives it an id if it has none, then initializes the view item.
		/// </summary>
		internal void AttachNewViewItem(TViewItem viewItem, object dataItem, System.Action pushValues)
		{
			_viewItems[dataItem] = viewItem;
			_addNewItem = viewItem;
			try
			{
				this.SetIdToken(viewItem, new IdToken(dataItem));
				pushValues();

				var idField = _idField as ISettableFieldValueAccessor;
				if (idField != null && IsEmptyId(idField.GetValue(dataItem)))
				{
					object id = _viewItemIdField != null ? _viewItemIdField.GetValue(viewItem) : null;
					if (IsEmptyId(id))
						id = this.CreateIdOverride(viewItem, dataItem);

					if (id != null)
						idField.SetValue(dataItem, id);
				}

				this.InitializeNewViewItem(viewItem);
			}
			finally
			{
				_addNewItem = null;
			}
		}

		private static bool IsEmptyId(object id)
		{
			return id == null || id as string == string.Empty;
		}

		/// <summary>Forgets the view item of the data item.</summary>
		internal void Release(object dataItem)
		{
			if (dataItem != null)
				_viewItems.Remove(dataItem);
		}

		/// <summary>Forgets all view items so that they are created anew.</summary>
		internal void Clear()
		{
			_viewItems.Clear();
		}

		private void OnListChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if ((e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace) && e.OldItems != null)
			{
				foreach (object dataItem in e.OldItems)
					this.Release(dataItem);
			}
		}
	}

	/// <summary>A field accessor that can also write the field.</summary>
	internal interface ISettableFieldValueAccessor : IFieldValueAccessor
	{
		void SetValue(object item, object value);
	}
}

namespace Infragistics.Controls.Schedules
{
	/// <summary>A view item manager whose view items keep their values in a property storage.</summary>
	public abstract class ScheduleViewItemManagerBase<TViewItem> : ViewItemManager<TViewItem>
		where TViewItem : class
	{
		protected readonly IPropertyStorage<TViewItem, int> _propertyStorage;

		protected ScheduleViewItemManagerBase(IPropertyStorage<TViewItem, int> propertyStorage, IFieldValueAccessor idField, DataListEventListener dataListEventListener)
			: base(idField, dataListEventListener)
		{
			_propertyStorage = propertyStorage;
		}
	}
}
