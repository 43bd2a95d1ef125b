/*
 * Keeps a nullable extent per item in a weak dictionary and tells registered listeners when
 * extents change. The indexer setter writes only on a real change and raises "DesiredExtent" with
 * the item only for non-null values. Clear and ClearExcept drop entries and raise a single
 * notification with an empty property name and no extra info.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Infragistics
{
	#region ExtentTracker<T> Class
	internal class ExtentTracker<T>: ISupportPropertyChangeNotifications where T : class
	{
		Collections.WeakDictionary<T, double?> _extents;
		PropertyChangeListenerList _listeners;

		internal ExtentTracker()
		{
			this._extents = new Collections.WeakDictionary<T, double?>(true, false);
			this._listeners = new PropertyChangeListenerList();
		}

		#region Public Members

		#region Indexers

		[SuppressMessage("Microsoft.Design", "CA1043:UseIntegralOrStringArgumentForIndexers", Justification = "This usage is intentional.")]
		public double? this[T item]
		{
			get 
			{
				double? extent;
				this._extents.TryGetValue(item, out extent);
				return extent;
			}
			set 
			{
				double? extent;
				bool hasValue = this._extents.TryGetValue(item, out extent);

				// Writes when the item has no entry, when one side is null and the other is not,
				// or when both are values CoreUtilities.AreClose does not treat as equal; e.g.
				// stored 10.0 with new 10.0 does nothing, stored 10.0 with new null stores null.
				if (!hasValue || extent.HasValue != value.HasValue || (extent.HasValue && !CoreUtilities.AreClose(extent.Value, value.Value)))
				{
					this._extents[item] = value;

					// Setting an extent to null updates the entry but raises no notification.
					if (value.HasValue)
						this._listeners.OnPropertyValueChanged(this, "DesiredExtent", item);
				}
			}
		}
		#endregion //Indexers

		#region Methods

		public void Clear()
		{
			if (this._extents.Count > 0)
			{
				this._extents.Clear();

				this._listeners.OnPropertyValueChanged(this, string.Empty, null);
			}
		}

		internal void ClearExcept(ICollection<T> current)
		{
			// ToArray finishes the lazy Except before any Remove, so the loop never changes the
			// keys while Except is still reading them.
			T[] toBeRemoved = this._extents.Keys.Except(current).ToArray();

			if (toBeRemoved.Length > 0)
			{
				foreach (T target in toBeRemoved)
					this._extents.Remove(target);

				this._listeners.OnPropertyValueChanged(this, string.Empty, null);
			}
		}
		#endregion //Methods
		#endregion //Public Members

		#region ITypedSupportPropertyChangeNotifications<object,string> Members

		void Infragistics.ITypedSupportPropertyChangeNotifications<object, string>.AddListener(Infragistics.ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			this._listeners.Add(listener, useWeakReference);
		}

		void Infragistics.ITypedSupportPropertyChangeNotifications<object, string>.RemoveListener(Infragistics.ITypedPropertyChangeListener<object, string> listener)
		{
			this._listeners.Remove(listener);
		}
		#endregion
	}
	#endregion //ExtentTracker<T> Class
}
