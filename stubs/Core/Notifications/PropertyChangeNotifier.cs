// Stand-in for the maker's core library: the base classes that raise PropertyChanged and notify property-change listeners. Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Infragistics
{
	#region PropertyChangeNotifier

	/// <summary>Raises <see cref="PropertyChanged"/> and notifies the listeners added through <see cref="AddListener"/>.</summary>
	public class PropertyChangeNotifier : INotifyPropertyChanged, ISupportPropertyChangeNotifications
	{
		private PropertyChangedEventHandler _propertyChanged;
		private PropertyChangeListenerList _listeners;

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				bool had = this.HasListeners;
				_propertyChanged += value;
				this.VerifyHasListeners(had);
			}
			remove
			{
				bool had = this.HasListeners;
				_propertyChanged -= value;
				this.VerifyHasListeners(had);
			}
		}

		/// <summary>True while a PropertyChanged handler or a listener is attached.</summary>
		public bool HasListeners
		{
			get { return _propertyChanged != null || (_listeners != null && _listeners.Count > 0); }
		}

		public void AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			bool had = this.HasListeners;

			if (_listeners == null)
				_listeners = new PropertyChangeListenerList();

			_listeners.Add(listener, useWeakReference);
			this.VerifyHasListeners(had);
		}

		public void RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			if (_listeners == null)
				return;

			bool had = this.HasListeners;
			_listeners.Remove(listener);
			this.VerifyHasListeners(had);
		}

		/// <summary>Passes a notification on to the listeners (not to PropertyChanged).</summary>
		protected internal void NotifyListeners(object sender, string property, object extraInfo)
		{
			if (_listeners != null)
				_listeners.OnPropertyValueChanged(sender, property, extraInfo);
		}

		/// <summary>Called when a property of this object changed.</summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			this.RaisePropertyChangedEvent(propertyName);
		}

		/// <summary>Raises PropertyChanged and notifies the listeners, bypassing <see cref="OnPropertyChanged"/>.</summary>
		protected internal void RaisePropertyChangedEvent(string propertyName)
		{
			this.RaisePropertyChangedEventOnly(propertyName);
			this.NotifyListeners(this, propertyName, null);
		}

		internal void RaisePropertyChangedEventOnly(string propertyName)
		{
			var handler = _propertyChanged;

			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>Called when <see cref="HasListeners"/> changed.</summary>
		protected virtual void OnHasListenersChanged()
		{
		}

		private void VerifyHasListeners(bool had)
		{
			if (had != this.HasListeners)
				this.OnHasListenersChanged();
		}
	}

	#endregion // PropertyChangeNotifier

	#region PropertyChangeNotifierExtended

	/// <summary>
	/// A notifier that is also a listener: the changes of its own properties and of the sub-objects it listens to
	/// all pass through <see cref="OnSubObjectPropertyChanged"/>, which passes them on to its listeners.
	/// </summary>
	public class PropertyChangeNotifierExtended : PropertyChangeNotifier, IPropertyChangeListener
	{
		/// <summary>Stores <paramref name="value"/> and raises the change when it differs; returns whether it did.</summary>
		protected virtual bool SetField<T>(ref T member, T value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(member, value))
				return false;

			member = value;
			this.OnPropertyChanged(propertyName);
			return true;
		}

		/// <summary>As SetField with the property named by an enum member.</summary>
		protected bool SetField<T>(ref T member, T value, Enum property)
		{
			return this.SetField(ref member, value, property.ToString());
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			this.RaisePropertyChangedEventOnly(propertyName);
			this.OnSubObjectPropertyChanged(this, propertyName, null);
		}

		/// <summary>Called for a change of this object (sender is this) or of a sub-object it listens to.</summary>
		internal virtual void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
		{
			this.NotifyListeners(sender, property, extraInfo);
		}

		void ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged(object dataItem, string property, object extraInfo)
		{
			this.OnSubObjectPropertyChanged(dataItem, property, extraInfo);
		}
	}

	#endregion // PropertyChangeNotifierExtended
}
