/*
 * Keeps a list of recycling adapters, one for each item of a source sequence, so a recycling
 * manager can attach and release visual containers for those items. Initialize turns the source
 * into an IList<TItem> and subscribes to its change notifications; any change marks the collection
 * dirty. VerifyList then rebuilds the adapter list in source order. It keeps the existing adapter
 * for an item that is still present, and releases the elements of adapters whose items are gone.
 * Each adapter calls the owner's attach and detach delegates as an element is attached to it or
 * released from it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Infragistics.Controls.Schedules;




namespace Infragistics.Collections
{
	/// <summary>
	/// A light wrapper class that allows us to hook into the recycling manager without creating a subclass in our assembly.  
	/// Certain scenarios were not possible due to static APIs on RecyclingManager.  There is not way to get at instance logic from outside
	/// the class.  In cases in other controls where we had similar scenarios in the past we just created a subclass.
	/// </summary>
	internal class RecyclingListWrapper<TItem, TContainer>
		: LazyReadOnlyNotifyCollection<ISupportRecycling>
		, IPropertyChangeListener
		, ITypedPropertyChangeListener<object, string>
		where TContainer : FrameworkElement, new()
	{
		#region Structures

		private class Adapter : RecyclingContainer<TContainer>
		{
			#region Member Variables

			/// <summary>
			/// The data item this adapter stands for; it is also the key VerifyList uses to match
			/// an existing adapter to a source item.
			/// </summary>
			private TItem _item;
			private RecyclingListWrapper<TItem, TContainer> _owner;

			#endregion Member Variables

			internal Adapter(TItem item, RecyclingListWrapper<TItem, TContainer> owner)
			{
				_owner = owner;
				_item = item;
			}

			protected override TContainer CreateInstanceOfRecyclingElement()
			{
				// Uses the static factory, which every wrapper with the same TContainer shares.
				return _containerFactory.Create();
			}

			protected override void OnElementAttached(TContainer element)
			{
				base.OnElementAttached(element);

				// Whatever the attach delegate returns becomes the adapter's dirty flag.
				this.IsDirty = _owner._containerAttach(element, _item);
			}

			protected override void OnElementReleased(TContainer element)
			{
				base.OnElementReleased(element);

				_owner._containerDetach(element, _item);
			}

			protected override bool OnElementReleasing(TContainer element)
			{
				return base.OnElementReleasing(element);
			}

			protected override Type RecyclingElementType
			{
				get { return _containerFactory.Type; }
			}

			public TItem Item { get { return _item; } }
		}
		#endregion Structures

		#region Constructor

		static RecyclingListWrapper()
		{
			_containerFactory = new Infragistics.ObjectFactory<TContainer>();
		}

		internal RecyclingListWrapper(IEnumerable<TItem> source, Func<TContainer, TItem, bool> containerAttach, Action<TContainer, TItem> containerDetach)
		{
			CoreUtilities.ValidateNotNull(containerAttach, "containerAttach");
			CoreUtilities.ValidateNotNull(containerDetach, "containerDetach");

			Initialize(source);

			_containerAttach = containerAttach;
			_containerDetach = containerDetach;
		}
		#endregion Constructor

		#region LazyReadonlyCollection Overrides

		protected override void VerifyList(IList<ISupportRecycling> items)
		{
			// Holds the adapters left from the last build, keyed by item. The cast in the next
			// loop works because VerifyList adds nothing but Adapter instances to the list.
			Dictionary<TItem, Adapter> attachedItems = new Dictionary<TItem, Adapter>();

			// cache up the "active" items so we don't release those
			foreach (Adapter adapter in items)
				attachedItems[adapter.Item] = adapter;

			// clear the current list
			items.Clear();

			foreach (TItem item in _source)
			{
				Adapter adapter;

				// An item that matches a cached adapter takes it out of the cache, so only
				// adapters for removed items remain. If the same item appears twice in the source,
				// the second one gets a new adapter.
				if (!attachedItems.TryGetValue(item, out adapter))
					adapter = new Adapter(item, this);
				else
					attachedItems.Remove(item);

				items.Add(adapter);
			}

			// Adapters still in the cache belong to items no longer in the source. An element is
			// released only if it exists and its visual parent is a Panel.
			foreach (ISupportRecycling recyclable in attachedItems.Values)
			{
				FrameworkElement element = recyclable.AttachedElement;

				if (null != element)
				{
					Panel parent = System.Windows.Media.VisualTreeHelper.GetParent(element) as Panel;

					if (null != parent)
						RecyclingManager.Manager.ReleaseElement(recyclable, parent);
				}
			}
		}
		#endregion // LazyReadonlyCollection Overrides -> Verify List

		#region Internal Interface

		internal TItem GetItem(int index)
		{
			// VerifyList runs before _source is read, so any pending rebuild happens first. The
			// index refers to a position in _source.
			VerifyList();

			return _source[index];
		}

		internal void Initialize(IEnumerable<TItem> source)
		{
			// Passing the current source again does nothing, so handlers are not subscribed twice.
			if (null != _source &&
				Object.ReferenceEquals(source, _source))
				return;

			if (null != _source)
			{
				if (_source is ISupportPropertyChangeNotifications)
					(_source as ISupportPropertyChangeNotifications).RemoveListener(this);
				else if (_source is INotifyCollectionChanged)
					(_source as INotifyCollectionChanged).CollectionChanged -= OnSourceCollectionChanged;
			}

			// A generic list is used as it is. A non-generic IList is wrapped, in an observable
			// wrapper if it raises collection changes. Any other sequence is copied into a List,
			// so later changes to it are not seen. A null source becomes an empty array.
			if (source is IList<TItem>)
				_source = source as IList<TItem>;
			else if (source is System.Collections.IList)
				if (source is INotifyCollectionChanged)
					_source = new Infragistics.CoreUtilities.ObservableTypedList<TItem>(source as System.Collections.IList);
				else
					_source = new Infragistics.CoreUtilities.TypedList<TItem>(source as System.Collections.IList);
			else if (null != source)
				_source = new List<TItem>(source);
			else
				_source = new TItem[0];

			// The listener interface is preferred, so a source that offers both mechanisms reports
			// each change only once.
			if (_source is ISupportPropertyChangeNotifications)
				(_source as ISupportPropertyChangeNotifications).AddListener(this, false);
			else if (_source is INotifyCollectionChanged)
				(_source as INotifyCollectionChanged).CollectionChanged += OnSourceCollectionChanged;

			DirtyCollection();
		}

		private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.DirtyCollection();
		}

		#endregion Internal Interface

		#region ITypePropertyChangeListener

		void ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged(object dataItem, string property, object extraInfo)
		{
			// Only collection changes raised by the source itself dirty the list; property changes
			// on items are ignored.
			if ((extraInfo is NotifyCollectionChangedEventArgs) &&
				(object)dataItem == (object)_source)
				this.OnSourceCollectionChanged(dataItem, extraInfo as NotifyCollectionChangedEventArgs);
		}

		#endregion ITypePropertyChangeListener

		#region Member Variables

		private static readonly IObjectFactory<TContainer> _containerFactory;
		private Func<TContainer, TItem, bool> _containerAttach;
		private Action<TContainer, TItem> _containerDetach;
		private IList<TItem> _source;

		#endregion Member Variables
	}
}
