using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using ComponentModel = System.ComponentModel;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Contains <see cref="ProjectTaskResource"/> items that are assigned to a <see cref="ProjectTask"/>.
	/// </summary>
	public class ProjectTaskResourceCollection
		: ObservableCollection<ProjectTaskResource>
		, ISupportPropertyChangeNotifications
		, ITypedSupportPropertyChangeNotifications<object, string>
	{
		/// <summary>
		/// Contains the Project Task (Parent Task) for this ProjectResourceCollection.
		/// </summary>
		internal readonly ProjectTask _parent;

		private PropertyChangeListenerList _propChangeListeners;

		internal ProjectTaskResourceCollection(ProjectTask parent)
		{
			CoreUtilities.ValidateNotNull(parent);

			_parent = parent;
		} // ProjectTaskResourceCollection(...)

		/// <summary>
		/// Clears the items in the collection.
		/// </summary>
		/// <exception cref="InvalidOperationException">The parent <see cref="ProjectTask"/>.<see cref="ProjectTask.IsReadOnly"/> property is true.</exception>
		protected override void ClearItems()
		{
			using (var trans = _parent.CreateTransaction(true))
			{
				_parent.VerifyCanModify();

				base.ClearItems();

				trans.Commit();
			}
		} // ClearItems(...)

		/// <summary>
		/// Inserts an item in the collection at the specified index. If the item contains null or is a duplicate, the insert is ignored.
		/// </summary>
		/// <param name="index">The index at which the <paramref name="item"/> should be inserted.</param>
		/// <param name="item">The item to insert.</param>
		/// <exception cref="InvalidOperationException">Attempting to set an invalid duplicate task resource.</exception>
		/// <exception cref="InvalidOperationException">The parent <see cref="ProjectTask"/>.<see cref="ProjectTask.IsReadOnly"/> property is true.</exception>
		protected override void InsertItem(int index, ProjectTaskResource item)
		{
			// Validate before we being a transaction.
			if (false == this.VerifyCanAddItem(item))
				return;

			using (var trans = _parent.CreateTransaction(true))
			{
				base.InsertItem(index, item);

				trans.Commit();
			}
		} // InsertItem(...)

		/// <summary>
		/// Raises the <see cref="CollectionChanged"/> event.
		/// </summary>
		/// <param name="e">A <see cref="NotifyCollectionChangedEventArgs"/> instance that identifies details about the event.</param>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(e);

			if (_propChangeListeners != null)
				_propChangeListeners.OnCollectionChanged(this, e);

			// When the resource collection changes invalidate the ResourcesText property
			// since it is second order dependent on the collection.
			_parent.RaisePropertyChanged("ResourcesText");
		} // OnCollectionChanged(...)

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <param name="e">A <see cref="PropertyChangedEventArgs"/> instance that identifies details about the event.</param>
		protected override void OnPropertyChanged(ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (null != _propChangeListeners)
				_propChangeListeners.OnPropertyValueChanged(this, e.PropertyName, null);
		} // OnPropertyChanged(...)

		/// <summary>
		/// Removes an item at the zero-based index.
		/// </summary>
		/// <param name="index">The index of the item to remove.</param>
		/// <exception cref="InvalidOperationException">The parent <see cref="ProjectTask"/>.<see cref="ProjectTask.IsReadOnly"/> property is true.</exception>
		/// <exception cref="ArgumentOutOfRangeException">The index is less than zero or greater than the current length of the collection.</exception>
		protected override void RemoveItem(int index)
		{
			_parent.VerifyCanModify();

			using (var trans = _parent.CreateTransaction(true))
			{
				base.RemoveItem(index);

				trans.Commit();
			}
		} // RemoveItem(...)

		/// <summary>
		/// Sets the item at the specified zero-based index. If the item contains null or is a duplicate, the set is ignored.
		/// </summary>
		/// <param name="index">The index of the item to be set.</param>
		/// <param name="item">The item to set.</param>
		/// <exception cref="InvalidOperationException">Attempting to set an invalid duplicate task resource.</exception>
		/// <exception cref="InvalidOperationException">The parent <see cref="ProjectTask"/>.<see cref="ProjectTask.IsReadOnly"/> property is true.</exception>
		/// <exception cref="ArgumentOutOfRangeException">The index is less than zero or greater than the current length of the collection.</exception>
		protected override void SetItem(int index, ProjectTaskResource item)
		{
			// Validate before we being a transaction.
			if (false == this.VerifyCanAddItem(item, this[index]))
				return;

			using (var trans = _parent.CreateTransaction(true))
			{
				base.SetItem(index, item);

				trans.Commit();
			}
		} // SetItem(...)

		#region ISupportPropertyChangeNotifications Interface

		void ITypedSupportPropertyChangeNotifications<object, string>.AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			this.PropChangeListeners.Add(listener, useWeakReference);
		} // AddListener(...)

		void ITypedSupportPropertyChangeNotifications<object, string>.RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			this.PropChangeListeners.Remove(listener);
		} // RemoveListener(...)

		#endregion ISupportPropertyChangeNotifications Interface

		internal PropertyChangeListenerList PropChangeListeners
		{
			get
			{
				if (_propChangeListeners == null)
					_propChangeListeners = new PropertyChangeListenerList();

				return _propChangeListeners;
			}
		} // PropChangeListeners

		#region Names

		internal string Names
		{
			get
			{
				return this.ToNameString(CultureInfo.CurrentCulture);
			}
			set
			{
				if (_parent.IsInitializingData || _parent.IsTransactionCancelling)
					throw new InvalidOperationException(Project.GetString("LE_InvalidPropertySetWhileInitializing", "ResourcesText"));

				IList<ProjectTaskResource> rs = this.FromNameString(value, CultureInfo.CurrentCulture);

				if (rs == null)
					return;

				int oldCount = this.Count;
				int count = rs.Count;

				if (count == 0 && oldCount == 0)
					return;

				if (count == 0)
				{
					this.Clear();
					return;
				}

				if (count == 1)
				{
					if (oldCount == 1)
						this[0] = rs[0];
					else
						this.Add(rs[0]);

					return;
				}

				_parent.VerifyCanModify();

				this.Items.Clear();
				using (var trans = _parent.CreateTransaction(true))
				{
					foreach (ProjectTaskResource r in rs)
						this.Items.Add(r);

					trans.Commit();
				}
				this.OnCollectionChanged(ProjectUtilities.ResetArgs);
			}
		}

		private IList<ProjectTaskResource> FromNameString(string strValue, IFormatProvider formatProvider)
		{
			if (string.IsNullOrWhiteSpace(strValue))
				return new ProjectTaskResource[0];

			Project project = _parent.Project;
			CultureInfo culture = formatProvider as CultureInfo ?? CultureInfo.CurrentCulture;

			string[] elems = strValue.Split(new string[] { culture.TextInfo.ListSeparator }, StringSplitOptions.RemoveEmptyEntries);
			if (elems == null || elems.Length == 0)
				return new ProjectTaskResource[0];

			IList<ProjectTaskResource> rs = new List<ProjectTaskResource>();

			foreach (string t in elems)
			{
				ProjectTaskResource r = ProjectTaskResource.Parse(t, culture);
				if (r != null)
					rs.Add(r);
			}

			if (rs.Count > 1)
			{
				var uniqueResources = ProjectUtilities.GetUniqueItems(rs, IdOnlyComparer.Instance);
				if (uniqueResources != rs)
				{
					if (_parent.IsInitializingData)
						rs = uniqueResources;
					else
						throw new InvalidOperationException(Project.GetString("LE_InvalidDuplicateTaskResource"));
				}
			}

			if (project != null)
			{
				var nrs = project.ResourceItems;

				for (int i = rs.Count - 1; i >= 0; i--)
				{
					ProjectTaskResource r = rs[i];

					ProjectResource nr = nrs.FromName(r.ResourceId, StringComparer.CurrentCultureIgnoreCase);
					if (nr == null)
					{// Let's see if automatically adding resources is set to add resource that don't exist.
						if (project.SettingsResolved.AutoAddNewResources)
						{
							nr = new ProjectResource { UniqueId = Guid.NewGuid().ToString(), DisplayName = r.ResourceId };
							nrs.Add(nr);
						}
						else
						{
							MissingResourceWarningResult result = project.FireMissingResourceWarningEvent(_parent, r.ResourceId);
							if (result.IsCancelled)
								return null;
							else if (result.ShouldSkipResource)
							{
								rs.RemoveAt(i);
								continue;
							}

							nr = result.Resource;
							if (nr == null)
								throw new ArgumentException(Project.GetString("LE_UnrecognizedResourceName", r.ResourceId));
						}
					}

					rs[i] = new ProjectTaskResource(nr.UniqueId, r.Units);
				}
			}

			return rs;
		}

		private string GetResourceName(ProjectTaskResource resource)
		{
			Project project = _parent.Project;
			if (project != null)
			{
				ProjectResource pr = project.ResourceItems.FromUniqueId(resource.ResourceId);
				if (pr != null)
					return pr.DisplayName;
			}

			return resource.ResourceId;
		}

		private string ToNameString(IFormatProvider formatProvider)
		{
			int count = this.Count;
			if (count == 0)
				return null;

			var culture = formatProvider as CultureInfo ?? CultureInfo.CurrentCulture;

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < count; i++)
			{
				if (i > 0)
					sb.Append(culture.TextInfo.ListSeparator);
				this[i].ToString(sb, this.GetResourceName);
			}
			return sb.ToString();
		}

		private bool VerifyCanAddItem(ProjectTaskResource item, ProjectTaskResource resourceToSkip = null)
		{
			_parent.VerifyCanModify();

			CoreUtilities.ValidateNotNull(item);

			foreach (ProjectTaskResource existing in this)
			{
				if (existing != resourceToSkip && item.ResourceId == existing.ResourceId)
				{
					if (!_parent.IsInitializingData)
						throw new InvalidOperationException(Project.GetString("LE_InvalidDuplicateTaskResource"));

					return false;
				}
			}

			return true;
		}

		private class IdOnlyComparer : IEqualityComparer<ProjectTaskResource>
		{
			internal static readonly IEqualityComparer<ProjectTaskResource> Instance = new IdOnlyComparer();

			bool IEqualityComparer<ProjectTaskResource>.Equals(ProjectTaskResource x, ProjectTaskResource y)
			{
				if (x == y)
					return true;

				if (x == null || y == null)
					return false;

				return x.ResourceId == y.ResourceId;
			}

			int IEqualityComparer<ProjectTaskResource>.GetHashCode(ProjectTaskResource obj)
			{
				if (obj == null)
					return 0;

				return obj.ResourceId.GetHashCode();
			}
		}

		#endregion // Names	
	}
}
