// Stand-in for the maker's core library: a read-only view of an observable collection that passes its notifications on. Written from its callers in src/.
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Infragistics.Collections
{
	/// <summary>
	/// A read-only view of an <see cref="ObservableCollection{T}"/>. Its listeners get the source's collection changes with
	/// this collection as the sender, and the other notifications that the source passes on (such as its items' changes).
	/// </summary>
	public class ReadOnlyNotifyCollection<T> : ReadOnlyObservableCollection<T>, ISupportPropertyChangeNotifications, IPropertyChangeListener
	{
		private readonly ObservableCollection<T> _source;
		private readonly PropertyChangeListenerList _listeners = new PropertyChangeListenerList();

		public ReadOnlyNotifyCollection(ObservableCollection<T> source)
			: base(source)
		{
			_source = source;

			var notifier = source as ISupportPropertyChangeNotifications;

			if (notifier != null)
				notifier.AddListener(this, true);
		}

		public void AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			_listeners.Add(listener, useWeakReference);
		}

		public void RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			_listeners.Remove(listener);
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			base.OnCollectionChanged(args);
			_listeners.OnCollectionChanged(this, args);
		}

		void ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged(object dataItem, string property, object extraInfo)
		{
			// the source's own collection changes arrive through OnCollectionChanged
			if (dataItem == (object)_source && extraInfo is NotifyCollectionChangedEventArgs)
				return;

			_listeners.OnPropertyValueChanged(dataItem == (object)_source ? this : dataItem, property, extraInfo);
		}
	}
}
