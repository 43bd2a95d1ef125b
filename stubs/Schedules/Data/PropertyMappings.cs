// Stand-in for the maker's schedule core library: the mappings of an object's properties to the fields of bound data items. Written from its callers in src/.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Infragistics
{
	/// <summary>Maps a property (a member of the mapping enum) to a property of the data items.</summary>
	public abstract class PropertyMappingBase<TMappingKey>
	{
		public TMappingKey ScheduleProperty { get; set; }

		/// <summary>The name of the data item's property.</summary>
		public string DataObjectProperty { get; set; }
	}

	/// <summary>The mappings by mapping key.</summary>
	public interface IPropertyMappingCollection<TMappingKey> : INotifyCollectionChanged
	{
		/// <summary>Returns the data item's property mapped to the key, or null.</summary>
		string GetDataObjectProperty(TMappingKey key);
	}

	public class PropertyMappingCollection<TMappingKey, TMapping> : ObservableCollection<TMapping>, IPropertyMappingCollection<TMappingKey>
		where TMapping : PropertyMappingBase<TMappingKey>, new()
	{
		protected static TMapping CreateNew(TMappingKey key, string dataObjectProperty)
		{
			return new TMapping { ScheduleProperty = key, DataObjectProperty = dataObjectProperty };
		}

		public string GetDataObjectProperty(TMappingKey key)
		{
			for (int i = this.Count - 1; i >= 0; i--)
			{
				TMapping mapping = this[i];
				if (mapping != null && EqualityComparer<TMappingKey>.Default.Equals(mapping.ScheduleProperty, key))
					return mapping.DataObjectProperty;
			}

			return null;
		}
	}
}
