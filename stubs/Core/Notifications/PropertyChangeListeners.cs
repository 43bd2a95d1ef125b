// Stand-in for the maker's core library: the property-change listener interfaces, listeners and listener lists. Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Infragistics
{
	#region Interfaces

	public interface ITypedPropertyChangeListener<TItem, TProperty>
	{
		void OnPropertyValueChanged(TItem dataItem, TProperty property, object extraInfo);
	}

	public interface IPropertyChangeListener : ITypedPropertyChangeListener<object, string>
	{
	}

	public interface ITypedSupportPropertyChangeNotifications<TItem, TProperty>
	{
		void AddListener(ITypedPropertyChangeListener<TItem, TProperty> listener, bool useWeakReference);
		void RemoveListener(ITypedPropertyChangeListener<TItem, TProperty> listener);
	}

	public interface ISupportPropertyChangeNotifications : ITypedSupportPropertyChangeNotifications<object, string>
	{
	}

	#endregion // Interfaces

	#region PropertyChangeListener<TOwner>

	/// <summary>Forwards each notification to a static callback together with its owner.</summary>
	public class PropertyChangeListener<TOwner> : IPropertyChangeListener
	{
		private readonly TOwner _owner;
		private readonly Action<TOwner, object, string, object> _callback;

		// listenSubItems: the callback gets the notifications of sub-objects too; this list forwards all of them anyway.
		public PropertyChangeListener(TOwner owner, Action<TOwner, object, string, object> callback, bool listenSubItems = false)
		{
			if (callback == null)
				throw new ArgumentNullException("callback");

			_owner = owner;
			_callback = callback;
		}

		public void OnPropertyValueChanged(object dataItem, string property, object extraInfo)
		{
			_callback(_owner, dataItem, property, extraInfo);
		}
	}

	#endregion // PropertyChangeListener<TOwner>

	#region TypedPropertyChangeListenerList<TItem, TProperty>

	/// <summary>A list of listeners, each held strongly or weakly, that forwards every notification to all of them.</summary>
	public class TypedPropertyChangeListenerList<TItem, TProperty> : ITypedPropertyChangeListener<TItem, TProperty>
	{
		// each entry is the listener itself or a WeakReference to it
		private readonly List<object> _entries = new List<object>();

		public int Count
		{
			get { this.Prune(); return _entries.Count; }
		}

		public void Add(ITypedPropertyChangeListener<TItem, TProperty> listener, bool useWeakReference = false)
		{
			if (listener == null)
				throw new ArgumentNullException("listener");

			_entries.Add(useWeakReference ? new WeakReference(listener) : (object)listener);
		}

		public void Remove(ITypedPropertyChangeListener<TItem, TProperty> listener)
		{
			for (int i = 0; i < _entries.Count; i++)
			{
				if (Resolve(_entries[i]) == listener)
				{
					_entries.RemoveAt(i);
					break;
				}
			}

			this.Prune();
		}

		public void OnPropertyValueChanged(TItem dataItem, TProperty property, object extraInfo)
		{
			if (_entries.Count == 0)
				return;

			// a snapshot, so that listeners may add or remove listeners while being notified
			foreach (object entry in _entries.ToArray())
			{
				var listener = Resolve(entry);

				if (listener != null)
					listener.OnPropertyValueChanged(dataItem, property, extraInfo);
			}
		}

		private static ITypedPropertyChangeListener<TItem, TProperty> Resolve(object entry)
		{
			var weak = entry as WeakReference;

			return (weak != null ? weak.Target : entry) as ITypedPropertyChangeListener<TItem, TProperty>;
		}

		private void Prune()
		{
			_entries.RemoveAll(e => Resolve(e) == null);
		}
	}

	#endregion // TypedPropertyChangeListenerList<TItem, TProperty>

	#region PropertyChangeListenerList

	/// <summary>The listener list for (object, string) notifications; it is itself a listener so that it can be hooked into sub-objects.</summary>
	public class PropertyChangeListenerList : TypedPropertyChangeListenerList<object, string>, IPropertyChangeListener
	{
		/// <summary>Tells the listeners that the collection <paramref name="sender"/> changed (the action is the property, the args the extra info).</summary>
		public void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.OnPropertyValueChanged(sender, e.Action.ToString(), e);
		}

		/// <summary>Unhooks <paramref name="listener"/> from the old value of <paramref name="member"/>, stores <paramref name="newValue"/> and hooks it there.</summary>
		public static void ManageListenerHelper<T>(ref T member, T newValue, ITypedPropertyChangeListener<object, string> listener, bool useWeakReference = false) where T : class
		{
			if (member == newValue)
				return;

			var oldNotifier = member as ITypedSupportPropertyChangeNotifications<object, string>;

			if (oldNotifier != null)
				oldNotifier.RemoveListener(listener);

			member = newValue;

			var newNotifier = newValue as ITypedSupportPropertyChangeNotifications<object, string>;

			if (newNotifier != null)
				newNotifier.AddListener(listener, useWeakReference);
		}
	}

	#endregion // PropertyChangeListenerList

	#region ListenerList

	/// <summary>Helpers for a listener list held in an object field that stays null until a listener is added.</summary>
	public static class ListenerList
	{
		/// <summary>Adds the listener to <paramref name="list"/> (creating it when null) and returns the list.</summary>
		public static object Add(object list, ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			var listeners = list as PropertyChangeListenerList ?? new PropertyChangeListenerList();

			listeners.Add(listener, useWeakReference);
			return listeners;
		}

		/// <summary>Removes the listener; returns the list, or null once it is empty.</summary>
		public static object Remove(object list, ITypedPropertyChangeListener<object, string> listener)
		{
			var listeners = list as PropertyChangeListenerList;

			if (listeners == null)
				return list;

			listeners.Remove(listener);
			return listeners.Count > 0 ? listeners : null;
		}

		public static void RaisePropertyChanged(object list, object sender, string property, object extraInfo)
		{
			var listeners = list as ITypedPropertyChangeListener<object, string>;

			if (listeners != null)
				listeners.OnPropertyValueChanged(sender, property, extraInfo);
		}
	}

	#endregion // ListenerList
}
