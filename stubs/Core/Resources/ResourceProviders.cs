// Stand-in for the maker's core library: providers of resources by enum id (default resources with per-id overrides) and a bindable resource string. Written from its callers in src/.
using System.ComponentModel;
using System.Windows;

namespace Infragistics.Controls.Primitives
{
	/// <summary>Provides a resource for each value of the id enumeration through its indexer.</summary>
	public abstract class ResourceProvider<TId> : INotifyPropertyChanged
		where TId : struct
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public object this[TId id]
		{
			get { return this.GetResource(id); }
		}

		protected abstract object GetResource(TId id);

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>Tells bindings to the indexer that the resources changed.</summary>
		protected void NotifyResourcesChanged()
		{
			this.OnPropertyChanged("Item[]");
		}
	}

	/// <summary>
	/// Looks a resource up in <see cref="ResourceOverrides"/> first, then in <see cref="DefaultResources"/>; the key is
	/// the id itself or its name.
	/// </summary>
	public abstract class ResourceProviderWithOverrides<TId> : ResourceProvider<TId>
		where TId : struct
	{
		private ResourceDictionary _defaultResources;
		private ResourceDictionary _resourceOverrides;

		public ResourceDictionary DefaultResources
		{
			get { return _defaultResources; }
			protected set
			{
				if (value != _defaultResources)
				{
					_defaultResources = value;
					this.OnPropertyChanged("DefaultResources");
					this.NotifyResourcesChanged();
				}
			}
		}

		public ResourceDictionary ResourceOverrides
		{
			get { return _resourceOverrides; }
			set
			{
				if (value != _resourceOverrides)
				{
					_resourceOverrides = value;
					this.OnPropertyChanged("ResourceOverrides");
					this.NotifyResourcesChanged();
				}
			}
		}

		protected override object GetResource(TId id)
		{
			object resource;

			if (TryGetResource(_resourceOverrides, id, out resource) && this.IsResourceValid(id, resource))
				return resource;

			return TryGetResource(_defaultResources, id, out resource) ? resource : null;
		}

		/// <summary>Indicates whether an overriding resource may be used for the id.</summary>
		protected virtual bool IsResourceValid(TId id, object resource)
		{
			return true;
		}

		private static bool TryGetResource(ResourceDictionary resources, TId id, out object resource)
		{
			resource = null;

			if (resources == null)
				return false;

			if (resources.Contains(id))
				resource = resources[id];
			else if (resources.Contains(id.ToString()))
				resource = resources[id.ToString()];
			else
				return false;

			return true;
		}
	}

	/// <summary>A string loaded by resource name; <see cref="Value"/> changes with <see cref="ResourceName"/>.</summary>
	public abstract class ResourceStringBase : INotifyPropertyChanged
	{
		private string _resourceName;

		public event PropertyChangedEventHandler PropertyChanged;

		public string ResourceName
		{
			get { return _resourceName; }
			set
			{
				if (value != _resourceName)
				{
					_resourceName = value;
					this.RaisePropertyChanged("ResourceName");
					this.RaisePropertyChanged("Value");
				}
			}
		}

		public string Value
		{
			get { return string.IsNullOrEmpty(_resourceName) ? null : this.LoadResourceString(); }
		}

		internal abstract string LoadResourceString();

		private void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
